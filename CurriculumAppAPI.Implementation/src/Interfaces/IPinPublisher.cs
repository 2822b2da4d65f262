/*
 * Per-game pin publisher from IGameAPIManager; PinManager implements it too.
 */
namespace CurriculumAppAPI.Interfaces
{
	public interface IPinPublisher
	{
	}
}
