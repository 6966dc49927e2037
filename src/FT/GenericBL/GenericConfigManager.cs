using System;
using System.Configuration;

namespace FT.GenericBL
{
    /// <summary>
    /// The settings in Web.config that the FT business layer shares.
    /// </summary>
    public class GenericConfigManager
    {
        public static bool EXCEPTION_STACKTRACE_STATUS
        {
            // A missing key gives false; text other than true or false (case ignored) throws
            // FormatException.
            get { return Convert.ToBoolean(ConfigurationManager.AppSettings["EXCEPTION_STACKTRACE_STATUS"]); }
        }

        public static string WEBADMIN_CONN_STRING
        {
            // A missing entry throws NullReferenceException.
            get { return ConfigurationManager.ConnectionStrings["WEBADMIN_CONN_STRING"].ConnectionString; }
        }

        /// <summary>
        /// The log folder, relative to the site's root unless it is a full path.
        /// </summary>
        public static string LOG_FOLDER
        {
            get { return ConfigurationManager.AppSettings["LOG_FOLDER"]; }
        }

        /// <summary>
        /// The key of the query string cipher.
        /// </summary>
        public static string CRYPTO_KEY
        {
            // Changing it leaves every value encrypted earlier unreadable.
            get { return ConfigurationManager.AppSettings["CRYPTO_KEY"]; }
        }
    }
}
