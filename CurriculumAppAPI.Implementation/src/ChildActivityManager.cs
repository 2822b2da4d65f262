/*
 * Per-game publisher of child activity, built from the game's id.
 */
using CurriculumAppAPI.Interfaces;

namespace CurriculumAppAPI.Implementation
{
	internal class ChildActivityManager : IChildActivityPublisher
	{
		public ChildActivityManager(string gameID)
		{
		}
	}
}
