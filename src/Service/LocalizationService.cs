using System;
using System.Globalization;
using System.Threading;
using DoNotSpy11.Properties;

namespace DoNotSpy11.Service
{
    /// <summary>
    /// Reads the texts of the program from Properties/Resources.resx and its German and French
    /// translations.
    /// </summary>
    public static class LocalizationService
    {
        /// <summary>
        /// Gets the text for a key in the current UI culture.
        /// </summary>
        public static string GetTranslation(string key)
        {
            return GetTranslation(key, Thread.CurrentThread.CurrentUICulture);
        }

        /// <summary>
        /// Gets the text for a key in the given culture.
        /// </summary>
        public static string GetTranslation(string key, CultureInfo culture)
        {
            try
            {
                return Resources.ResourceManager.GetString(key, culture);
            }
            catch (Exception ex)
            {
                LogService.LogError(ex, key);
                throw;
            }
        }
    }
}
