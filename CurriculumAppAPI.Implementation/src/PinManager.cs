/*
 * Pin manager and per-game pin publisher, built from a game's id.
 */
using CurriculumAppAPI.Interfaces;

namespace CurriculumAppAPI.Implementation
{
	internal class PinManager : IPinManager, IPinPublisher
	{
		public PinManager(string gameID)
		{
		}
	}
}
