/*
 * Stores child profiles in a cloud database table and tracks which profile is selected on this
 * device. The selected profile's id lives in the settings manager under a key built from the
 * device identifier. When a parent is logged in and no id is stored, the first profile's id is
 * saved and used. Lookups scan the table's values and compare CyteraId.Id, and a lookup by an
 * unknown id yields a placeholder profile instead of null.
 */
using System.Collections.Generic;
using System.Linq;
using CurriculumAppAPI.Implementation;
using CurriculumAppAPI.Implementation.Data;
using CurriculumAppAPI.Interfaces;
using CurriculumAppAPI.Interfaces.Model;
using MongoDB.Bson.Serialization.Attributes;
using UnityEngine;

namespace CurriculumAppAPI.Implementation
{
    internal class ChildProfileManager : CloudDatabaseTable<string, ChildProfile>,  IChildProfileManager
    {
        public ChildProfileManager() : base("ChildProfiles", string.Empty){}

        IEnumerable<IChildProfile> IChildProfileManager.ChildProfiles { get { return this.AsEnumerable().Select(c => c.Value); } }

        /// <summary>
        /// Per-device settings key: each device keeps its own selection, and this same key is read,
        /// filled in and overwritten by the members below.
        /// </summary>
        private string _SettingIDForChildProfile {
            get 
            {
                return "SelectedChildProfile_" + SystemInfo.deviceUniqueIdentifier;
            }
        }

        IChildProfile IChildProfileManager.SelectedChildProfile {
            get 
            {
                // Without a logged-in parent the getter returns null and reads or writes no
                // setting.
                if(APIManager.Instance.GetParentFunctionalityManager().IsParentLoggedIn)
                {
                    string selectedChildId = APIManager.Instance.GetSettingsManager().GetSetting<string>(_SettingIDForChildProfile, null);
                    if(selectedChildId == null)
                    {
                        // With an empty table this stays null, nothing is saved, and the lookup
                        // below returns null.
                        selectedChildId = ((IChildProfileManager) this).ChildProfiles.Select(c=>c.CyteraId.Id).FirstOrDefault();
                        if(selectedChildId != null)
                        {
                            APIManager.Instance.GetSettingsManager().SetSetting(_SettingIDForChildProfile, selectedChildId);
                        }
                    }

                    // A stored id that matches no profile also yields null, and that id stays in
                    // settings.
                    return ((IChildProfileManager) this).ChildProfiles.FirstOrDefault(c => c.CyteraId.Id == selectedChildId);
                }

                return null;
            }
        }

        internal string SelectedChildProfileId {
            get {
                IChildProfile childProfile = ((IChildProfileManager)this).SelectedChildProfile;
                // Gives an empty string, not null, when no profile is selected.
                return childProfile != null ? childProfile.CyteraId.Id : string.Empty;
            }
        }

        internal ChildProfile GetChildProfileWithId(string id)
        {
            ChildProfile childProfile = ((IChildProfileManager)this).ChildProfiles.FirstOrDefault(c => c.CyteraId.Id == id) as ChildProfile;

            if (childProfile != null)
            {
                return childProfile;
            }
            else
            {
                // A new placeholder is built on each miss and is not added to the table, so
                // callers never receive null.
                return new ChildProfile()
                {
                    AvatarUrl = "http://cdn.example/cdn_assets/default-avatar.png",
                    DateOfBirth = "",
                    FirstName = "Child",
                    Gender = ChildProfileGender.Unspecified,
                    Key = System.Guid.Empty.ToString()
                };
            }
        }

        void IChildProfileManager.SelectChildProfile(IChildProfile childProfile)
        {
            // Only the id is stored and it is not checked against the table, so the getter above
            // may later return null for it.
            APIManager.Instance.GetSettingsManager().SetSetting(_SettingIDForChildProfile, childProfile.CyteraId.Id);
        }
    }

    /// <summary>
    /// Unknown BSON fields are skipped on deserialization and only Cohort is mapped;
    /// DefaultsManager reads it per record.
    /// </summary>
    [BsonIgnoreExtraElements]
    class ABTestingInfo
    {
        public string Cohort { get; set; }
    }
}
