/*
 * The parent's child profiles, which one of them is selected, and a way to change that selection.
 */
using System.Collections.Generic;
using CurriculumAppAPI.Interfaces.Model;

namespace CurriculumAppAPI.Interfaces
{
	public interface IChildProfileManager
	{
		IEnumerable<IChildProfile> ChildProfiles { get; }
		IChildProfile SelectedChildProfile { get; }
		void SelectChildProfile(IChildProfile childProfile);
	}
}
