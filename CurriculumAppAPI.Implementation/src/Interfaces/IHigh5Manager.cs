/*
 * App-wide manager that IAPIManager hands out; it declares no members.
 */
namespace CurriculumAppAPI.Interfaces
{
	public interface IHigh5Manager
	{
	}
}
