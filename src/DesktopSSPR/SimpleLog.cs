/*
 * Appends one timestamped line per call to SimpleLog.log in the application's base directory,
 * adding the exception's type name and message when one is passed.
 */
using System;
using System.IO;

namespace DesktopSSPR
{
    static class SimpleLog
    {
        private const string FileName = "SimpleLog.log";

        public static void Write(string message, Exception ex = null)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message;
            if (ex != null)
                line += " | " + ex.GetType().Name + ": " + ex.Message;
            File.AppendAllText(Path.Combine(AppContext.BaseDirectory, FileName), line + Environment.NewLine);
        }
    }
}
