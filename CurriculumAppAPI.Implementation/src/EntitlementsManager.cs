/*
 * Answers entitlement queries from a table of EntitlementRecord rows keyed by string, inherited
 * from CloudDatabaseTable: a single lookup reads one row's HasEntitlement flag, and the listing
 * yields the keys of every row with that flag set.
 */
using System.Collections.Generic;
using System.Linq;
using CurriculumAppAPI.Implementation.Data;
using CurriculumAppAPI.Interfaces;
using CurriculumAppAPI.Interfaces.Model;
using MongoDB.Bson;

namespace CurriculumAppAPI.Implementation
{
	internal class EntitlementsManager : CloudDatabaseTable<string, EntitlementRecord>, IEntitlementsManager
	{
		public EntitlementsManager ()
			: base ("Entitlements", string.Empty)
		{
		}

		public bool HasEntitlement (string key)
		{
			return this [key].HasEntitlement;
		}

		public IEnumerable<string> Entitlements
		{
			get { return this.Where( e => e.Value.HasEntitlement).Select(e => e.Key); }
		}
	}
}
