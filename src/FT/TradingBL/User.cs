namespace FT.TradingBL
{
    /// <summary>
    /// The user of a trading session, kept in the ASP.NET session.
    /// </summary>
    public class User
    {
        public string UserId { get; private set; }
        public string GroupId { get; private set; }
        /// <summary>
        /// This is the only member that can change after construction.
        /// </summary>
        public string AliasId { get; set; }

        /// <summary>
        /// The user's login id.
        /// </summary>
        public string UserName
        {
            // Always equal to UserId; there is no separate name.
            get { return UserId; }
        }

        public User(string strUserId, string strGroupId, string strUserCode, string strGroupCode, string strOCToken, string strProduct, bool bLoad)
        {
            UserId = strUserId;
            GroupId = strGroupId;
        }
    }
}
