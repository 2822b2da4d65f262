/*
 * Which shop items the parent is entitled to, looked up by key.
 */
using System.Collections.Generic;

namespace CurriculumAppAPI.Interfaces
{
	public interface IEntitlementsManager
	{
		bool HasEntitlement(string key);
		IEnumerable<string> Entitlements { get; }
	}
}
