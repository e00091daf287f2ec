/*
 * Keeps a persisted list of profiles, each pairing a key with a data identifier, and makes sure
 * every configured profile is in it. Initialize must run first to supply the configured profiles
 * and the container key. The list is loaded on the first access of CreatedProfiles, any missing
 * configured profiles are added to it, and it is saved only if something was added. New
 * identifiers come from SimpleGuid.NextGuid applied to the identifier that sorts last, and the
 * queries return an empty list, null or false when no container key was given.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Valtanix.Utility;
using UnityEngine;

namespace Valtanix.Data.Config
{    
    public class Profiles
    {
        private const string ProfilesPropertyKey = "coreDataProfiles";
        /// <summary>
        /// With a null or empty key, CreatedProfiles logs an error and returns null on every
        /// access, because profiles then stays unloaded.
        /// </summary>
        private string internalContainerKey;
        List<ProfileConfig> predefinedProfiles;
        SmartProperty<List<Profile>> profiles;

        /// <summary>
        /// Loads once and caches. profiles is assigned before InitializeProfilesList runs, so the
        /// CreatedProfiles accesses inside it return the cached property without loading again. A
        /// later Initialize call does not reload an already loaded list.
        /// </summary>
        private SmartProperty<List<Profile>> CreatedProfiles
        {
            get
            {
                if (profiles == null)
                {
                    if (string.IsNullOrEmpty(internalContainerKey))
                    {
                        Log.Error(new System.Exception(
                            $"Undefined internal container. Profiles functionality unavailable. Check data config."));
                        return null;
                    }
                    
                    profiles = Core.Data.GetProperty<List<Profile>>(ProfilesPropertyKey,
                        internalContainerKey);
                    InitializeProfilesList();
                }

                return profiles;
            }
        }
        
        public void Initialize(List<ProfileConfig> configuredProfiles, string containerKey)
        {
            predefinedProfiles = configuredProfiles;
            internalContainerKey = containerKey;
        }

        private void InitializeProfilesList()
        {
            bool hasDataChanged = false;
            if (CreatedProfiles == null)
            {
                return;
            }
            
            if (CreatedProfiles.Value == null)
            {
                CreatedProfiles.Value = new List<Profile>();
            }

            // Only configured keys not yet in the list are added. Example: a stored list of [a, b]
            // with configs for b and c adds only c, with the identifier that follows the last
            // existing one. The identifier advances only after a profile is added.
            string currentIdentifier = GetNextValidIdentifier();
            foreach (ProfileConfig predefinedProfile in predefinedProfiles)
            {
                if (CreatedProfiles.Value.All(p => p.key != predefinedProfile.key))
                {
                    CreatedProfiles.Value.Add(new Profile
                    {
                        key = predefinedProfile.key,
                        dataIdentifier = currentIdentifier
                    });

                    currentIdentifier = SimpleGuid.NextGuid(currentIdentifier);
                    hasDataChanged = true;
                }
            }

            if (hasDataChanged)
            {
                Core.Data.SaveProperty(ProfilesPropertyKey);
            }
        }

        private string GetNextValidIdentifier()
        {
            // Returns null when the list is empty, so the first profile created on an empty list
            // gets a null identifier. Otherwise it returns NextGuid of the identifier that comes
            // last in sorted order.
            return profiles.Value.Count == 0 ? null : SimpleGuid.NextGuid(profiles.Value.Select(p => p.dataIdentifier).OrderBy(id => id).Last());
        }

        public void CreateProfile(string profileKey)
        {
            if (CreatedProfiles == null)
            {
                Log.Error("Profile creation is unavailable. Make sure internalContainerKey is properly set up DataConfig.");
                return;
            }
            
            // Keys are unique: a duplicate only logs a warning and nothing is saved.
            if (CreatedProfiles.Value.Any(p => p.key == profileKey))
            {
                Log.WarningFormat("Profile with key '{0}' is already defined.", profileKey);
                return;
            }

            string nextIdentifier = GetNextValidIdentifier();
            CreatedProfiles.Value.Add(new Profile
            {
                key = profileKey,
                dataIdentifier = nextIdentifier
            });

            // The whole profiles property is saved after each successful creation.
            Core.Data.SaveProperty(ProfilesPropertyKey);
        }

        public List<string> GetProfilesKeys()
        {
            return CreatedProfiles == null ? new List<string>() : CreatedProfiles.Value.Select(p => p.key).ToList();
        }
        
        public Profile GetProfile(string profileKey)
        {
            return CreatedProfiles == null ? null : CreatedProfiles.Value.FirstOrDefault(p => p.key == profileKey);
        }

        public bool ProfileExists(string profileKey)
        {
            return CreatedProfiles != null && CreatedProfiles.Value.Any(p => p.key == profileKey);
        }
    }
}
