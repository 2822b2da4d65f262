using System;

namespace CurriculumAppAPI.Interfaces
{
	public interface IParentFunctionalityManager
	{
		bool IsParentLoggedIn { get; }

		/// <summary>
		/// Opens the parent area; closeCallback runs when the parent closes it.
		/// </summary>
		void OpenParentUI(Action closeCallback);
	}
}
