using System;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.UserBL
{
    /// <summary>
    /// A user's record in the WebAdmin users table.
    /// </summary>
    public class User
    {
        /// <summary>
        /// The e-mail as stored: compressed (GenericMethods.UnCompress); empty when there is no record.
        /// </summary>
        public string EMailId { get; private set; }

        public User(string strUserId, string strGroupId)
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            // Convert.ToString gives the empty string for no row (null) or DBNull, so EMailId is
            // never null.
            EMailId = Convert.ToString(db.ExecuteScalar("stp_WAGetUser", strUserId, strGroupId));
        }
    }
}
