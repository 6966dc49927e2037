using System;
using System.Data;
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
        /// The e-mail as stored: compressed (GenericMethods.UnCompress).
        /// </summary>
        public string EMailId { get; private set; }

        public User(string strUserId, string strGroupId)
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            using (IDataReader reader = db.ExecuteReader("stp_WAGetUser", strUserId, strGroupId))
            {
                if (reader.Read())
                {
                    EMailId = Convert.ToString(reader["EMailId"]);
                }
            }
        }
    }
}
