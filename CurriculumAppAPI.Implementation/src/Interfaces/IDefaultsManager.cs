/*
 * Reads server-set default values by id as typed values, each with a fallback the caller supplies,
 * and gives the A/B cohort of a value's id.
 */
namespace CurriculumAppAPI.Interfaces
{
	public interface IDefaultsManager
	{
		TValue GetDefaultValue<TValue>(string defaultID, TValue valueIfNotFound);
		bool GetBool(string defaultID, bool defaultValue);
		int GetInt(string defaultID, int defaultValue);
		float GetFloat(string defaultID, float defaultValue);
		string GetString(string defaultID, string defaultValue);
		string GetActiveCohortIdForValue(string defaultID);
	}
}
