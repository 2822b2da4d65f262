/*
 * App-wide pin manager from IAPIManager; PinManager implements it.
 */
namespace CurriculumAppAPI.Interfaces
{
	public interface IPinManager
	{
	}
}
