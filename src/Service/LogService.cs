using System;
using System.IO;

namespace DoNotSpy11.Service
{
    /// <summary>
    /// Appends errors with their time and an optional text to one log file beside the program.
    /// </summary>
    public static class LogService
    {
        private static readonly object LogLock = new object();

        public static void LogError(Exception exception)
        {
            LogError(exception, "");
        }

        public static void LogError(Exception exception, string text)
        {
            try
            {
                lock (LogLock)
                {
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DoNotSpy11-Errors.log"),
                        DateTime.Now + ": " + text + Environment.NewLine + exception + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // A log that cannot be written must not stop the program.
            }
        }
    }
}
