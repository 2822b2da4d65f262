/*
 * Reads and writes application settings kept in a cloud database table named "Settings", keyed by
 * setting ID. SetSetting stores each value as a string record and calls Push right after, and
 * GetSetting converts that string back. The typed getters instead read an untyped "value" entry
 * from the record's extra elements, returning the caller's default when that entry is absent or of
 * another type.
 */
namespace CurriculumAppAPI.Implementation
{
    using CurriculumAppAPI.Implementation.Data;

    internal class SettingsManager : CloudDatabaseTable<string, SettingsRecord>
    {
        public SettingsManager() : base("Settings", string.Empty) { }

        public TValue GetSetting<TValue>(string settingID, TValue valueIfNotFound)
        {
            return Utilities.ConvertFromString(this[settingID].Value, valueIfNotFound);
        }

        public void SetSetting<TValue>(string settingID, TValue value)
        {
            // The whole record is replaced, and Key repeats the ID so the stored record matches
            // its indexer key.
            this[settingID] = new SettingsRecord() { Key = settingID, Value = value.ToString() };
            Push();
        }

        public bool GetBool(string settingID, bool defaultValue)
        {
            const string valueKey = "value";
            object valueObject = null;

            // A record without a "value" entry yields defaultValue.
            if(!this[settingID].ExtraElements.TryGetValue(valueKey, out valueObject))
                return defaultValue;

            if(valueObject is bool)
                return (bool)valueObject;

            return defaultValue;
        }

        public int GetInt(string settingID, int defaultValue)
        {
            const string valueKey = "value";
            object valueObject = null;

            if(!this[settingID].ExtraElements.TryGetValue(valueKey, out valueObject))
                return defaultValue;

            // Only an exact boxed int matches, so a stored long 5L or double 5.0 returns
            // defaultValue.
            if(valueObject is int)
                return (int)valueObject;

            return defaultValue;
        }

        public float GetFloat(string settingID, float defaultValue)
        {
            const string valueKey = "value";
            object valueObject = null;

            if(!this[settingID].ExtraElements.TryGetValue(valueKey, out valueObject))
                return defaultValue;

            if(valueObject is float)
                return (float)valueObject;

            return defaultValue;
        }

        public string GetString(string settingID, string defaultValue)
        {
            const string valueKey = "value";
            object valueObject = null;

            if(!this[settingID].ExtraElements.TryGetValue(valueKey, out valueObject))
                return defaultValue;

            if(valueObject is string)
                return (string)valueObject;

            return defaultValue;
        }
    }
}
