/*
 * Reads typed default values from the "Defaults" cloud table, where each record holds its value as
 * a string plus optional A/B testing info. Each getter looks up the record by id and parses its
 * string, returning the caller's fallback when parsing fails.
 */
using CurriculumAppAPI.Implementation.Data;
using CurriculumAppAPI.Interfaces;

namespace CurriculumAppAPI.Implementation
{
    internal class DefaultsManager : CloudDatabaseTable<string, DefaultRecord>, IDefaultsManager
    {
        public DefaultsManager() : base("Defaults", string.Empty){}

        /// <summary>
        /// Conversion is delegated to Utilities.ConvertFromString, which also receives the
        /// fallback.
        /// </summary>
        public TValue GetDefaultValue<TValue>(string defaultID, TValue valueIfNotFound)
        {
            return Utilities.ConvertFromString(this[defaultID].Value, valueIfNotFound);
        }

        public bool GetBool(string defaultID, bool defaultValue)
        {
            var result = false;
            // "True" or "false" parse in any letter case; a null or other string such as "yes"
            // returns defaultValue.
            if (bool.TryParse(this[defaultID].Value, out result))
            {
                return result;
            }
            return defaultValue;
        }
        public int GetInt(string defaultID, int defaultValue)
        {
            var result = defaultValue;
            // TryParse overwrites result even on failure, hence the explicit fallback return: "12"
            // gives 12, "12.5" gives defaultValue.
            if (int.TryParse(this[defaultID].Value, out result))
            {
                return result;
            }
            return defaultValue;
        }
        public float GetFloat(string defaultID, float defaultValue)
        {
            var result = defaultValue;
            // Parsing follows the current culture's number format; a failed parse returns
            // defaultValue.
            if (float.TryParse(this[defaultID].Value, out result))
            {
                return result;
            }
            return defaultValue;
        }
        public string GetString(string defaultID, string defaultValue)
        {
            var value = this[defaultID].Value;
            // Only null falls back; an empty string is returned as it is.
            if (value != null)
            {
                return value;
            }
            return defaultValue;
        }

        public string GetActiveCohortIdForValue(string defaultID)
        {
            var testingInfo = this[defaultID].ABTestingInfo;
            if (testingInfo != null)
            {
                // Empty string both when the record has no testing info and when its cohort is
                // null.
                return testingInfo.Cohort ?? string.Empty;
            }
            return string.Empty;
        }
    }
}
