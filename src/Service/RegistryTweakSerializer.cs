/*
 * Turns semicolon-separated tweak lines into RegistryTweak objects. The column count tells the two
 * line layouts apart: up to ColumnsOfSingleSettingTweak columns is a single-setting line, and more
 * is a multi-setting line whose first column gives the number of six-column setting blocks. The
 * small helpers pick the column index for the layout in use and parse numbers leniently. Every
 * enum field falls back to a default when its number is not a defined member. A line that fails to
 * parse becomes null in the result instead of ending the load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DoNotSpy11.Model;
using DoNotSpy11.global;

namespace DoNotSpy11.Service
{
    class RegistryTweakSerializer
    {
        public List<RegistryTweak> LoadArrayToRegistryTweaks(string[] dataArray, int os)
        {
            try
            {
                var registryTweaks = new List<RegistryTweak>();

                foreach (var line in dataArray)
                {
                    var splitTweak = line.Split(";".ToCharArray());      //Split one tweak at ";"
                    registryTweaks.Add(LoadRegistryTweakFromString(splitTweak));
                }
                return registryTweaks;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex, "");
                throw;
            }
        }

        private RegistryTweak LoadRegistryTweakFromString(string[] splitTweak)
        {
            try
            {
                // TryParse writes 0 on failure, so a non-numeric id yields 0 rather than -1. The
                // first field (column 1 in the multi layout, column 0 in the single layout) holds
                // the id and the build joined by '-'; for example, "12-22000" gives id 12.
                int id = -1;
                if (splitTweak.Length > GlobalSettings.ColumnsOfSingleSettingTweak) { int.TryParse(splitTweak[1].Split("-".ToCharArray())[0], out id); } else { int.TryParse(splitTweak[0].Split("-".ToCharArray())[0], out id); }


                // A field without '-' throws IndexOutOfRangeException here, and the catch below
                // turns that into a null result.
                string tweakBuild = (splitTweak.Length > GlobalSettings.ColumnsOfSingleSettingTweak ? splitTweak[1].Split("-".ToCharArray())[1] : splitTweak[0].Split("-".ToCharArray())[1]);
                int supportedBuildAfter = -1;
                int supportedBuildBefore = -1;
                GetOSBuildNumbersFromBuildString(tweakBuild, ref supportedBuildAfter, ref supportedBuildBefore);


                bool requiresReboot = false;
                bool showsGpoWarning = false;
                var registrySettings = new List<RegistrySetting>();
                bool needsAdmin = false;
                // In the multi layout, column 0 is the setting count. It is parsed strictly, so a
                // bad count throws and the line yields null.
                var numSettings = splitTweak.Length > GlobalSettings.ColumnsOfSingleSettingTweak ? int.Parse(splitTweak[0], CultureInfo.InvariantCulture) : 1;
                for (var i = 0; i < numSettings; i++)
                {
                    // In the multi layout, setting i uses columns 3+6i to 8+6i (key, value name,
                    // two data values, type, hive). The single layout uses columns 2 to 5, 7 and
                    // 8, and never reads column 6.
                    string registryKey = GetStringFromTweakTextLine(splitTweak, 2, 3 + (6 * i));
                    string registryValue = GetStringFromTweakTextLine(splitTweak, 3, 4 + (6 * i));
                    object valueDataSettingEnabled = GetStringFromTweakTextLine(splitTweak, 4, 5 + (6 * i));
                    object valueDataSettingDisabled = GetStringFromTweakTextLine(splitTweak, 5, 6 + (6 * i));
                    int valueType = -1;
                    // A type number that is not a defined member leaves None. An unparseable field
                    // becomes 0 and goes through the same check. The hive below follows the same
                    // pattern, with Coexisting as its fallback.
                    int.TryParse(GetStringFromTweakTextLine(splitTweak, 7, 7 + (6 * i)), out valueType);
                    RegistryValueType regValType = RegistryValueType.None;
                    if (Enum.IsDefined(typeof(RegistryValueType), valueType)) { regValType = (RegistryValueType)valueType; }
                    int overridingHive = -1;
                    int.TryParse(GetStringFromTweakTextLine(splitTweak, 8, 8 + (6 * i)), out overridingHive);
                    OverridingRegistryHive overRidHive = OverridingRegistryHive.Coexisting;
                    if (Enum.IsDefined(typeof(OverridingRegistryHive), overridingHive)) { overRidHive = (OverridingRegistryHive)overridingHive; }
                    var registrySetting = new RegistrySetting(registryKey, registryValue, valueDataSettingDisabled, valueDataSettingEnabled, regValType,overRidHive);
                    registrySettings.Add(registrySetting);
                }

                var recommendation = Recommendation.None;
                // The trailing fields sit after the last setting block. With n settings,
                // recommendation is at column 13+6(n-1), so n=2 puts it at 19 and the license at
                // 26. Columns 9+6(n-1) to 12+6(n-1) are not read. The single layout uses the fixed
                // columns 12 to 19.
                var recommendationEnum = GetIntFromTweakTextLine(splitTweak, 12, 13 + (numSettings - 1) * 6);
                if (Enum.IsDefined(typeof(Recommendation), recommendationEnum)) { recommendation = (Recommendation)recommendationEnum; }

                var category = Category.None;
                // Category has a fixed position in both layouts: column 1 in the single layout,
                // column 2 in the multi layout.
                var categoryEnum = GetIntFromTweakTextLine(splitTweak, 1, 2);
                if (Enum.IsDefined(typeof(Category), categoryEnum)) { category = (Category)categoryEnum; }

                // Only a field that parses to exactly 1 sets a flag. A value of 0, any other
                // number, or text leaves the flag false.
                if (GetIntFromTweakTextLine(splitTweak, 13, 14 + (numSettings - 1) * 6) == 1) { showsGpoWarning = true; }
                if (GetIntFromTweakTextLine(splitTweak, 14, 15 + (numSettings - 1) * 6) == 1) { needsAdmin = true; }
                if (GetIntFromTweakTextLine(splitTweak, 15, 16 + (numSettings - 1) * 6) == 1) { requiresReboot = true; }

                var registryPlatform = RegistryPlatform.Any;
                var registryPlatformEnum = GetIntFromTweakTextLine(splitTweak, 16, 17 + (numSettings - 1) * 6);
                if (Enum.IsDefined(typeof(RegistryPlatform), registryPlatformEnum)) { registryPlatform = (RegistryPlatform)registryPlatformEnum; }

                // A comma list such as "1,3" gives one SupportedSystem per entry, and each
                // undefined number maps to Any.
                var supportedSystemArray = GetIntArrayFromTweakTextLine(splitTweak, 17, 18 + (numSettings - 1) * 6);
                var supportedSystems = new SupportedSystem[supportedSystemArray.Length];

                for (var h = 0; h < supportedSystemArray.Length; h++)
                {
                    var supportedSystem = SupportedSystem.Any;
                    if (Enum.IsDefined(typeof(SupportedSystem), supportedSystemArray[h])) { supportedSystem = (SupportedSystem)supportedSystemArray[h]; }

                    supportedSystems[h] = supportedSystem;
                }

                var suppProduct = SupportedProduct.Any;
                var suppProductEnum = GetIntFromTweakTextLine(splitTweak, 18, 19 + (numSettings - 1) * 6);
                if (Enum.IsDefined(typeof(SupportedProduct), suppProductEnum)) { suppProduct = (SupportedProduct)suppProductEnum; }

                var suppLicense = SupportedUserLicense.Any;
                var suppLicenseEnum = GetIntFromTweakTextLine(splitTweak, 19, 20 + (numSettings - 1) * 6);
                if (Enum.IsDefined(typeof(SupportedUserLicense), suppLicenseEnum)) { suppLicense = (SupportedUserLicense)suppLicenseEnum; }



                var tweak = new RegistryTweak(id, category, supportedSystems, requiresReboot, showsGpoWarning, recommendation, registrySettings, needsAdmin, supportedBuildAfter, supportedBuildBefore, registryPlatform, suppProduct, suppLicense);
                return tweak;
            }
            catch (Exception ex)
            {
                // Returning null here instead of rethrowing lets the loop in
                // LoadArrayToRegistryTweaks go on with the next line.
                LogService.LogError(ex, "");
                return null;
            }
        }

        /// <summary>
        /// Splits a comma-separated field into integers. An entry that fails to parse becomes 0,
        /// and a field with no comma gives a one-element array.
        /// </summary>
        private int[] GetIntArrayFromTweakTextLine(string[] splitTweak, int indexSingleSetting, int indexMultiSetting)
        {
            try
            {
                var strResult = GetStringFromTweakTextLine(splitTweak, indexSingleSetting, indexMultiSetting);

                int[] resultArray;
                if (strResult.Contains(","))
                {
                    string[] splitString = strResult.Split(",".ToCharArray());
                    resultArray = new int[splitString.Length];

                    for (var i = 0; i < splitString.Length; i++)
                    {
                        int.TryParse(splitString[i], out resultArray[i]);
                    }

                }
                else
                {
                    resultArray = new int[1];
                    int.TryParse(strResult, out resultArray[0]);
                }
                return resultArray;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex, "");
                throw;
            }
        }
        /// <summary>
        /// Picks the multi-layout index when the line has more than ColumnsOfSingleSettingTweak
        /// columns, and the single-layout index otherwise. An index past the end of the line
        /// throws, and the exception is rethrown after logging.
        /// </summary>
        private string GetStringFromTweakTextLine(string[] splitTweak, int indexSingleSetting, int indexMultiSetting)
        {
            try
            {
                return splitTweak.Length > GlobalSettings.ColumnsOfSingleSettingTweak ? splitTweak[indexMultiSetting] : splitTweak[indexSingleSetting];
            }
            catch (Exception ex)
            {
                LogService.LogError(ex, "");
                throw;
            }
        }
        private int GetIntFromTweakTextLine(string[] splitTweak, int indexSingleSetting, int indexMultiSetting)
        {
            try
            {
                var stringResult = GetStringFromTweakTextLine(splitTweak, indexSingleSetting, indexMultiSetting);
                // The -1 start value is overwritten: TryParse stores 0 when parsing fails, so
                // callers see 0 for empty or non-numeric fields.
                int intResult = -1;
                int.TryParse(stringResult, out intResult);
                return intResult;

            }
            catch (Exception ex)
            {
                LogService.LogError(ex, "");
                throw;
            }
        }
        /// <summary>
        /// Converts a build expression into after and before bounds, leaving -1 for an open side.
        /// The cases are checked in this order: "22000&lt;&gt;22621" gives 22000 and 22621;
        /// "&lt;22621" gives -1 and 22621; "=22621" gives 22620 and 22622; "&gt;22000" gives 22000
        /// and -1; a bare "22000" gives 21999 and -1.
        /// </summary>
        private void GetOSBuildNumbersFromBuildString(string tweakBuild, ref int supportedBuildAfter, ref int supportedBuildBefore)
        {
            try
            {
                // This test must come before the single '<' and '>' tests, because a range
                // contains both characters.
                if (tweakBuild.Contains("<>"))
                {
                    // Splitting on either character leaves an empty middle element, so a
                    // well-formed range yields exactly three parts. Any other count leaves both
                    // bounds unchanged.
                    var splitTweakBuild = tweakBuild.Split("<>".ToCharArray());
                    if (splitTweakBuild.Length == 3)
                    {
                        int.TryParse(splitTweakBuild[0], out var tryInt);
                        supportedBuildAfter = tryInt;

                        int.TryParse(splitTweakBuild[2], out var tryInt2);
                        supportedBuildBefore = tryInt2;
                    }
                }
                else if (tweakBuild.Contains("<"))
                {
                    //backwards
                    int.TryParse(tweakBuild.Replace("<", ""), out var tryInt);
                    supportedBuildAfter = -1;
                    supportedBuildBefore = tryInt;
                }
                else if (tweakBuild.Contains("="))
                {
                    //equal
                    int.TryParse(tweakBuild.Replace("=", ""), out var tryInt);
                    supportedBuildAfter = tryInt - 1;
                    supportedBuildBefore = tryInt + 1;
                }
                else if (tweakBuild.Contains(">"))
                {
                    //starting at
                    int.TryParse(tweakBuild.Replace(">", ""), out var tryInt);
                    supportedBuildAfter = tryInt;
                    supportedBuildBefore = -1;
                }
                else
                {
                    //default forwards
                    int.TryParse(tweakBuild, out var tryInt);
                    supportedBuildAfter = tryInt - 1;
                    supportedBuildBefore = -1;
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex, "");
                throw;
            }
        }

    }
}
