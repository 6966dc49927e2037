using System;
using System.IO;
using FT.GenericBL;

namespace FT
{
    /// <summary>
    /// Appends time-stamped lines to the log files in the LOG_FOLDER of Web.config, a file per category.
    /// </summary>
    public class LogWriter
    {
        /// <summary>
        /// One lock for all categories keeps concurrent requests in this process from interleaving
        /// their lines.
        /// </summary>
        private static readonly object objLock = new object();

        public static void WriteLog(string strPage, string strMethod, string strMessage, string strCategory)
        {
            // A rooted LOG_FOLDER replaces the base directory in Path.Combine.
            string strFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GenericConfigManager.LOG_FOLDER);
            string strLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " | " + strPage + " | " + strMethod + " | " + strMessage;
            lock (objLock)
            {
                Directory.CreateDirectory(strFolder);
                File.AppendAllText(Path.Combine(strFolder, strCategory + ".log"), strLine + Environment.NewLine);
            }
        }
    }
}
