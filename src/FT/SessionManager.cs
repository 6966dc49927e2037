using System.Web;

namespace FT
{
    public class SessionManager
    {
        /// <summary>
        /// Puts the value into the current ASP.NET session under the key.
        /// </summary>
        public static void AddSession(string strKey, object objValue)
        {
            // Throws NullReferenceException outside a request or where session state is off.
            HttpContext.Current.Session[strKey] = objValue;
        }
    }
}
