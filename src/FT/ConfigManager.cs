using System.Configuration;

namespace FT
{
    /// <summary>
    /// The site's own settings in Web.config.
    /// </summary>
    public class ConfigManager
    {
        /// <summary>
        /// Null when appSettings lacks the key; the chat address starts with it.
        /// </summary>
        public static string LIVEZILLA_SUPPORT_URL
        {
            get { return ConfigurationManager.AppSettings["LIVEZILLA_SUPPORT_URL"]; }
        }
    }
}
