using System;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.iNetNet
{
    public class CommonMethods
    {
        /// <summary>
        /// The user's session id in the WebAdmin database (stp_WAInsertDietSession registers it); empty when there is none.
        /// The page passes 0 as nSessionType, and the WebAdmin schema keeps one session a user: it selects nothing.
        /// </summary>
        public static string GetSessionId(string strUserId, string strGroupId, int nSessionType)
        {
            // This is also what comes back when the query throws, so an empty result may mean a
            // failure.
            string strSessionId = string.Empty;
            try
            {
                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                strSessionId = Convert.ToString(db.ExecuteScalar("stp_WAGetDietSession", strUserId, strGroupId));
            }
            catch (Exception ex)
            {
                // The exception is only logged, never rethrown; the stack trace setting applies.
                ErrorLog.WriteLog("CommonMethods", "GetSessionId", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return strSessionId;
        }
    }
}
