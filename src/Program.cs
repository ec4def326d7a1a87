/*
 * Starts the application by fixing the culture to German, French or English according to the UI
 * culture the process started with. The culture is set on the main thread, as the default for new
 * threads, and for the application. The main form then runs only if Form1.CheckForAllRequiredFiles
 * returns true.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

namespace DoNotSpy11
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Matching is by prefix, so "de-AT" or "de-CH" become neutral "de" and "fr-CA" becomes
            // "fr". Anything else, such as "es-ES", becomes "en". Setting the DefaultThread values
            // as well makes threads started later use the same culture.
            if (Thread.CurrentThread.CurrentUICulture.ToString().StartsWith("de", StringComparison.OrdinalIgnoreCase))
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de");
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("de");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de");
                Application.CurrentCulture = new CultureInfo("de");
            }
            else if (Thread.CurrentThread.CurrentUICulture.ToString().StartsWith("fr", StringComparison.OrdinalIgnoreCase))
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fr");
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("fr");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fr");
                Application.CurrentCulture = new CultureInfo("fr");
            }
            else
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en");
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                Application.CurrentCulture = new CultureInfo("en");
            }
            // When the check returns false, Main returns without showing any window.
            if (Form1.CheckForAllRequiredFiles())
            {
                Application.Run(new Form1(args));
            }
        }
    }
}
