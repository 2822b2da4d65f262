/*
 * Per-game child activity publisher that IGameAPIManager hands out.
 */
namespace CurriculumAppAPI.Interfaces
{
	public interface IChildActivityPublisher
	{
	}
}
