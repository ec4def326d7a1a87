/*
 * Describes one tweak as parsed from a data line or from JSON: its id and category, one or more
 * RegistrySetting entries, and the conditions under which it applies (systems, build range,
 * platform, product, license), plus flags for reboot, group policy warning and admin rights.
 */
using System.Collections.Generic;

namespace DoNotSpy11.Model
{
    class RegistryTweak
    {
        public int Id { get; set; }
        public Category Category { get; set; }
        public SupportedSystem[] OperatingSystem { get; set; }
        public bool RequiresReboot { get; set; }
        public bool ShowsGpoWarning { get; set; }
        public Recommendation Recommendation { get; set; }
        public List<RegistrySetting> RegistrySettings { get; set; }
        /// <summary>
        /// The constructor leaves TweakEnabled, Title, Text and SupportedOnThisMachine at their
        /// defaults. SaveCurrentSettings reads TweakEnabled and SupportedOnThisMachine.
        /// </summary>
        public bool TweakEnabled { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public bool RequiresAdminRights { get; set; }

        /// <summary>
        /// These are build bounds as the serializer writes them: -1 means that side is open, and an
        /// exact build n is stored as n-1 and n+1, so both bounds look exclusive.
        /// </summary>
        public int SupportedBuildAfter { get; set; }
        public int SupportedBuildBefore { get; set; }


        public bool SupportedOnThisMachine { get; set; }

        public RegistryPlatform RegistryPlatform { get; set; }
        public SupportedProduct SupportedProduct { get; set; }
        public SupportedUserLicense SupportedUserLicense { get; set; }

        public RegistryTweak(int id, Category category, SupportedSystem[] operatingSystems, bool requiresReboot, bool showsGpoWarning, Recommendation recommendation,
            List<RegistrySetting> registrySettings, bool requiresAdminRights, int supportedBuildAfter, int supportedBuildBefore, RegistryPlatform registryPlatform,
            SupportedProduct supportedProduct, SupportedUserLicense supportedUserLicense)
        {
            Id = id;
            Category = category;
            OperatingSystem = operatingSystems;
            RequiresReboot = requiresReboot;
            ShowsGpoWarning = showsGpoWarning;
            Recommendation = recommendation;
            RegistrySettings = registrySettings;
            RequiresAdminRights = requiresAdminRights;
            SupportedBuildAfter = supportedBuildAfter;
            SupportedBuildBefore = supportedBuildBefore;
            RegistryPlatform = registryPlatform;
            SupportedProduct = supportedProduct;
            SupportedUserLicense = supportedUserLicense;
        }
    }
}
