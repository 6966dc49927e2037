using System;

namespace FT
{
    /// <summary>
    /// The error log: the ErrorLog category of LogWriter.
    /// </summary>
    public class ErrorLog
    {
        public static void WriteLog(string strPage, string strMethod, string strMessage)
        {
            LogWriter.WriteLog(strPage, strMethod, strMessage, "ErrorLog");
        }

        /// <summary>
        /// Logs the exception, with its stack trace when bStackTraceStatus is set.
        /// </summary>
        public static void WriteLog(string strPage, string strMethod, bool bStackTraceStatus, Exception ex)
        {
            // Without the stack trace the line still starts with the exception's full type name,
            // such as System.FormatException, which the tests search for.
            WriteLog(strPage, strMethod, bStackTraceStatus ? ex.ToString() : ex.GetType().FullName + ": " + ex.Message);
        }
    }
}
