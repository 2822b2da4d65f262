/*
 * Implements IHigh5Manager, an interface that declares no members.
 */
using CurriculumAppAPI.Interfaces;

namespace CurriculumAppAPI.Implementation
{
	internal class High5Manager : IHigh5Manager
	{
	}
}
