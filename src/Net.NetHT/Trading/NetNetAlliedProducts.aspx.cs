/*
 * Takes a user's identity and a menu choice, optionally decrypts them, stores a user object in
 * session, and sends the browser to the page chosen for that menu. Page_Load reads parameters from
 * the query string or, if that is empty, from the posted form. It decrypts them when Encrypt is
 * "1" and builds a "NetNetUser" session object. It then gets a session key from GetSessionId,
 * falling back to the OC token recorded through WASetSessionID. Finally it assembles per-menu
 * parameters, using GetBackOfficeLink for order menus, and either transfers or redirects.
 * GetBankPageQueryString and GetEncryptedPGQueryString separately build a bank or payment-gateway
 * parameter string and encrypt it; they share no fields with Page_Load.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Web;
using System.Collections.Specialized;
using FT;
using FT.GenericBL;
using FT.UserBL;
using FT.TradingBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

public partial class NetNetAlliedProducts : FT.BasePageUI
{
   /// <summary>
   /// Builds the parameter string for a bank or payment-gateway page and returns it encrypted by
   /// GetEncryptedPGQueryString. BankID and AgencyID come from the queryString argument; every
   /// other input is read from the current request's query string, and user, group and manager ids
   /// come from the caller. A missing key leaves its value empty, so the key is still emitted with
   /// nothing after '='.
   /// </summary>
   private string GetBankPageQueryString(string sUserId,string sGroupId,string sManagerId,NameValueCollection queryString)
    {
        // Declared outside the try so the catch path can return it: on an exception the method
        // logs and returns the string as far as it had been built at that point.
        string sQryString = string.Empty;
        
        try
        {
            string sBankId = string.Empty;          
            string sAgencyId = string.Empty;
            string sProductId = string.Empty;
            string sProductName = string.Empty;
            string sAmount = string.Empty;
            string sBankGroupId = string.Empty;           
            string sBankAcctNo = string.Empty;
            string sBlockThirdParty = string.Empty;
            string sBankBrokerCode = string.Empty;
            string sS2SAccNoCustomerId = string.Empty;
            string sMappedBankId = string.Empty;
            string isHold = string.Empty;
            string isRelease = string.Empty;
            string hdfcbankName = string.Empty;
            string expiryDate = string.Empty;
            // Read from the request key "Product", which is separate from the "ProductId" key read
            // into sProductId.
            string sProductIdDietPage = string.Empty;


            if (queryString["BankID"] != null)
                sBankId = queryString["BankID"].ToString();

            if (queryString["AgencyID"] != null)
            {
                sAgencyId = queryString["AgencyID"].ToString();
            }
            
            if (base.Request.QueryString["ProductId"] != null)
            {
                sProductId = base.Request.QueryString["ProductId"].ToString();
            }

           if (base.Request.QueryString["ProductName"] != null)
            {
                sProductName = base.Request.QueryString["ProductName"].ToString();
            }

            if (base.Request.QueryString["Amount"] != null)
                sAmount = base.Request.QueryString["Amount"].ToString();

            if (base.Request.QueryString["BankGroupId"] != null)
            {
                sBankGroupId = base.Request.QueryString["BankGroupId"].ToString();
            }

            if (base.Request.QueryString["Product"] != null)
            {
                sProductIdDietPage = base.Request.QueryString["Product"].ToString();
            }

            if (base.Request.QueryString["BankAcctNo"] != null)
            {
                sBankAcctNo = base.Request.QueryString["BankAcctNo"].ToString();
            }

            if (base.Request.QueryString["BlockThirdParty"] != null)
            {
                sBlockThirdParty = base.Request.QueryString["BlockThirdParty"].ToString();
            }

            if (base.Request.QueryString["BankBrokerCode"] != null)
            {
                sBankBrokerCode = base.Request.QueryString["BankBrokerCode"].ToString();
            }

            if (base.Request.QueryString["S2SAccNoCustid"] != null)
            {
                sS2SAccNoCustomerId = base.Request.QueryString["S2SAccNoCustid"].ToString();
            }

            if (base.Request.QueryString["MappedBankId"] != null)
            {
                sMappedBankId = base.Request.QueryString["MappedBankId"].ToString();
            }

            if (base.Request.QueryString["IsHold"] != null)
            {
                isHold = base.Request.QueryString["IsHold"].ToString();
            }


            if (base.Request.QueryString["IsRelease"] != null)
            {
                isRelease = base.Request.QueryString["IsRelease"].ToString();
            }


            if (base.Request.QueryString["BankName"] != null)
            {
                hdfcbankName = base.Request.QueryString["BankName"].ToString();
            }


            if (base.Request.QueryString["ExpiryDate"] != null)
            {
                expiryDate = base.Request.QueryString["ExpiryDate"].ToString();
            }

            // Used only by the TECHVIEW branch below, where it is sent as BankId.
            string selectedBank = string.Empty;
            if (base.Request.QueryString["SelectedBank"] != null)
            {
                selectedBank = base.Request.QueryString["SelectedBank"].ToString();
            }


            #region Add Bank Page to the Query String

            // ToUpper makes the match case-insensitive, so "techview" also takes this branch. This
            // branch sends a smaller set: the SelectedBank value as BankId, a session key, and
            // ProductId reused as Periodicity. It skips the interface type and hold/release logic
            // entirely.
            if (sMappedBankId.ToUpper().Equals("TECHVIEW"))
            {
                sQryString = "BankId=" + selectedBank;
                sQryString = sQryString + "&UserID=" + sUserId;
                sQryString = sQryString + "&Product=" + sProductIdDietPage;//Done as per NNF-28
                sQryString = sQryString + "&GroupId=" + sGroupId.Trim();
                // The key is looked up on each call from user and group id with third argument 0,
                // the same call Page_Load makes.
                sQryString = sQryString + "&Key=" + FT.iNetNet.CommonMethods.GetSessionId(sUserId, sGroupId, 0);
                sQryString = sQryString + "&ManagerId=" + sManagerId;
                sQryString = sQryString + "&NavigatefromSendData=Y";
                sQryString = sQryString + "&Periodicity=" + sProductId;
            }
            else
            {
                string sInterfaceType = "";
                string sTranId = "";
                // Trimmed and upper-cased before the split below, so "hdfcs2s " gives
                // InterfaceType S2S and TranId 1. Any other value, including empty, gives EPI and
                // TranId 0.
                if (sMappedBankId.ToUpper().Trim() == "HDFCS2S")
                {
                    sInterfaceType = "S2S";
                    sTranId = "1";
                }
                else
                {
                    sInterfaceType = "EPI";
                    sTranId = "0";
                }

                // Only the second dash-separated part survives: "A-B" becomes "B" and "A-B-C" also
                // becomes "B". This runs after the interface type is chosen, so the full value
                // decides S2S versus EPI, and the shortened value is what goes out as
                // MappedBankId.
                if (sMappedBankId.IndexOf("-") != -1)
                {
                    string[] aBank = sMappedBankId.Split('-');
                    sMappedBankId = aBank[1].ToString();
                }
                sQryString = sQryString + "BankID=" + sBankId;
                sQryString = sQryString + "&AgencyID=" + sAgencyId;
                sQryString = sQryString + "&ProductId=" + sProductId;
                sQryString = sQryString + "&ProductName=" + sProductName;
                sQryString = sQryString + "&Amount=" + sAmount;
                sQryString = sQryString + "&BankGroupId=" + sBankGroupId;
                sQryString = sQryString + "&InterfaceType=" + sInterfaceType;
                sQryString = sQryString + "&UserID=" + sUserId;
                sQryString = sQryString + "&UserGroupID=" + sGroupId.Trim();
                sQryString = sQryString + "&TranId=" + sTranId;
                sQryString = sQryString + "&Product=" + sProductIdDietPage;
                sQryString = sQryString + "&ManagerId=" + sManagerId;
                sQryString = sQryString + "&BankAcctNo=" + sBankAcctNo;
                sQryString = sQryString + "&BlockThirdParty=" + sBlockThirdParty;
                sQryString = sQryString + "&BankBrokerCode=" + sBankBrokerCode;
                sQryString = sQryString + "&S2SAccNoCustid=" + sS2SAccNoCustomerId;
                sQryString = sQryString + "&MappedBankId=" + sMappedBankId;

                // Only the exact string "True" counts as release; anything else, including an
                // absent IsRelease, yields HOLD. As a result, each of the three hold banks in the
                // switch below always gets a value.
                string strHoldRelease = string.Empty;
                if (isRelease == "True")
                {
                    strHoldRelease = "RELEASE";
                }
                else
                {
                    strHoldRelease = "HOLD";
                }

                // Each hold bank uses its own parameter name, and only INGHOLD also carries
                // ExpiryDate and BankName. Any other BankID adds nothing here.
                switch (sBankId)
                {
                    case "PNBHOLD":
                        sQryString = sQryString + "&PNBHoldRelease=" + strHoldRelease;
                        break;
                    case "INGHOLD":
                        sQryString = sQryString + "&INGHoldRelease=" + strHoldRelease + "&ExpiryDate=" + expiryDate + "&BankName=" + hdfcbankName;
                        break;
                    case "CBIHOLD":
                        sQryString = sQryString + "&HoldRelease=" + strHoldRelease;
                        break;
                    default:
                        break;
                }

               // Adds the generic HoldRelease flag for every bank except INDIAN and INGHOLD,
               // checking IsHold before IsRelease. The Contains check prevents a second
               // HoldRelease: for CBIHOLD with IsRelease=True the switch already appended
               // "&HoldRelease=RELEASE", so nothing is added. "&PNBHoldRelease" does not contain
               // "&HoldRelease", so PNBHOLD with IsHold=True ends up with both PNBHoldRelease=HOLD
               // and HoldRelease=HOLD.
               if (sBankId != "INDIAN" && sBankId != "INGHOLD")
               {
                 if (isHold == "True")
                 {
                     if (!sQryString.Contains("&HoldRelease"))
                        sQryString = sQryString + "&HoldRelease=" + "HOLD";
                 }
                 else if (isRelease == "True")
                 {
                     if (!sQryString.Contains("&HoldRelease"))
                         sQryString = sQryString + "&HoldRelease=" + "RELEASE";
                 }
             }  

            }
                #endregion

            // Values above are concatenated raw; URL encoding happens only inside
            // GetEncryptedPGQueryString, when each pair is split apart again.
            sQryString = GetEncryptedPGQueryString(sQryString);
        }
        catch (Exception e)
        {
            ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "GetBankPageQueryString", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, e);
        }
        return sQryString;
    }
   
    /// <summary>
    /// Encrypt the query strings for the payment gateway.
    /// </summary>
    /// <param name="strNormalPGURL"></param>
    /// <returns></returns>
    private string GetEncryptedPGQueryString(string strNormalPGURL)
    {
        string sQryString = string.Empty;

        try
        {
            // Parses the plain string back into pairs: split on '&', then split each non-empty
            // piece that contains '=' on '='. "BankID=X&AgencyID=" yields BankID→"X" and
            // AgencyID→"", so empty values are kept, while a piece with no '=' is dropped.
            string[] arrQryString = strNormalPGURL.Split('&');
            NameValueCollection collQueryStrings = new NameValueCollection();
            for (int i = 0; i < arrQryString.Length; i++)
            {
                string[] strQryString = null;

                if (arrQryString[i] != string.Empty && arrQryString[i].Contains("="))
                {
                    strQryString = arrQryString[i].Split('=');

                    // Each value is URL-encoded with the system default encoding before
                    // encryption. NameValueCollection.Add on a repeated key appends, so a
                    // duplicated key becomes one entry holding comma-joined values.
                    collQueryStrings.Add(strQryString[0], HttpUtility.UrlEncode(strQryString[1], Encoding.Default));
                }
            }

            //Encrypt the Query String
            sQryString = CryptoQueryStringHandler.EncryptQueryStrings(collQueryStrings,"<PG_QUERYSTRING_KEY>");
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("NetNetAlliedProducts.aspx", "GetEncryptedPGQueryString", e.ToString(),"PG");
        }
        return sQryString;
    }

    /// <summary>
    /// Reads identity and navigation parameters, builds the target URL, and then either transfers
    /// or redirects. Any exception, including a non-numeric MenuId or a missing user, ends in the
    /// outer catch: it is logged and no navigation takes place.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            int nMenuId = 0;
            string strUserID = string.Empty;
            string strGroupId = string.Empty;
            string strOCTokenID = string.Empty;
            string strManagerId = string.Empty;
            string strDealerCode = string.Empty;
            string strGroupCode = string.Empty;
            string strProduct = string.Empty;
            string strBrowserURL = string.Empty;
            // Encryption mode: "0" (default) treats values as plain, "1" decrypts incoming
            // identity values, and "2" switches the end of the method to a server-side transfer.
            string sEncrypt = "0";
            string strAliasID = string.Empty;
            FT.TradingBL.User objUser = null;
            // Starts as an empty collection so the user-construction check further down can index
            // it even when the query-string branch was taken.
            NameValueCollection nform = new NameValueCollection();
            ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "Page_Load", "NETNETallied start");
            // If the query string holds any key, the form is ignored entirely; the form is read
            // only when the query string is empty.
            if (base.Request.QueryString.Count > 0)
            {
                ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "PageLoad:", "QueryString: " + Convert.ToString(base.Request.QueryString));
                if (base.Request.QueryString["MenuId"] != null)
                {
                    // Convert.ToInt32 throws on non-numeric text, which aborts the whole load
                    // through the outer catch; an absent MenuId stays 0.
                    nMenuId = Convert.ToInt32(base.Request.QueryString["MenuId"]);
                }

                if (base.Request.QueryString["UserID"] != null)
                {
                    strUserID = base.Request.QueryString["UserID"].ToString();
                }

                if (base.Request.QueryString["GroupId"] != null)
                {
                    strGroupId = base.Request.QueryString["GroupId"].ToString().Trim();
                }

                if (base.Request.QueryString["OCToken"] != null)
                {
                    strOCTokenID = base.Request.QueryString["OCToken"].ToString();
                }

                if (base.Request.QueryString["ManagerId"] != null)
                {
                    strManagerId = base.Request.QueryString["ManagerId"].ToString();
                }

                if (base.Request.QueryString["UserCode"] != null)
                {
                    strDealerCode = base.Request.QueryString["UserCode"].ToString();
                }

                if (base.Request.QueryString["GroupCode"] != null)
                {
                    strGroupCode = base.Request.QueryString["GroupCode"].ToString();
                }

                if (base.Request.QueryString["Product"] != null)
                {
                    strProduct = base.Request.QueryString["Product"].ToString();
                }

                if (base.Request.QueryString["BrowserURL"] != null)
                {
                    strBrowserURL = base.Request.QueryString["BrowserURL"].ToString();
                }
                if (base.Request.QueryString["AliasID"] != null)
                {
                    strAliasID = base.Request.QueryString["AliasID"].ToString();
                }
            }
            else if (base.Request.Form != null && base.Request.Form.Keys.Count > 0)
            {
                // Unlike the query-string branch, form values are trimmed (except Encrypt and
                // AliasID), and absent keys are set to empty explicitly.
                nform = base.Request.Form;

                // added as a workaround for receiving form parameters
                // which maps to query params in iFrame.Net.Net
                // ideally form params have to redirect to this page and processed but couldn't find anyway to do it
                LogWriter.WriteLog("NetNetAlliedProducts.aspx", "Page_Load", "Request: " + string.Join("|", nform), "BackOffice");
                ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "Page_Load", "Request: " + string.Join("|", nform));

                if (nform["MenuId"] != null)
                    nMenuId = Convert.ToInt32(nform["MenuId"].Trim());
                if (nform["UserID"] != null)
                    strUserID = nform["UserID"].Trim();
                else
                    strUserID = "";

                if (nform["UserCode"] != null)
                    strDealerCode = nform["UserCode"].Trim();
                else
                    strDealerCode = "";
                if (nform["GroupId"] != null)
                    strGroupId = nform["GroupId"].Trim();
                else
                    strGroupId = "";
                if (nform["GroupCode"] != null)
                    strGroupCode = nform["GroupCode"].Trim();
                else
                    strGroupCode = "";
                if (nform["ManagerId"] != null)
                    strManagerId = nform["ManagerId"].Trim();
                else
                    strManagerId = "";
                if (nform["Product"] != null)
                    strProduct = nform["Product"].Trim();
                else
                    strProduct = "";
                if (nform["OCToken"] != null)
                    strOCTokenID = nform["OCToken"].Trim();
                else
                    strOCTokenID = "";
                if (nform["BrowserURL"] != null)
                    strBrowserURL = nform["BrowserURL"].Trim();
                else
                    strBrowserURL = "";
                if (nform["Encrypt"] != null)
                    sEncrypt = nform["Encrypt"].ToString();
                if (nform["AliasID"] != null)
                    strAliasID = nform["AliasID"].ToString();
            }
            ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "Page_Load", "NETNETallied loaded parmenter sEncrypt" + sEncrypt);
            // Menu ids whose outgoing identity values are re-encrypted when sEncrypt is "1". These
            // are the same twenty ids GetBackOfficeLink maps to links 1 to 20, so keep this list,
            // the switch cases and GetBackOfficeLink in step.
            int[] intMenuId = new int[] { 246, 247, 248, 275, 276, 277, 278, 279, 280, 281, 282, 283, 284, 285, 286, 287, 288, 289, 312, 313 };

            // Read after both branches, so a query-string Encrypt overrides one taken from the
            // form.
            if (base.Request.QueryString["Encrypt"] != null)
            {
                sEncrypt = base.Request.QueryString["Encrypt"].ToString();
            }

            // URL decoding turns '+' into a space, so spaces are turned back into '+' before
            // decrypting. Empty values skip decryption and stay empty, and Product and BrowserURL
            // are never decrypted.
            if (sEncrypt == "1")
            {
                strUserID = strUserID.Replace(" ", "+");
                strDealerCode = strDealerCode.Replace(" ", "+");
                strGroupId = strGroupId.Replace(" ", "+");
                strGroupCode = strGroupCode.Replace(" ", "+");
                strOCTokenID = strOCTokenID.Replace(" ", "+");
                strManagerId = strManagerId.Replace(" ", "+");
                strAliasID = strAliasID.Replace(" ", "+");
                if (strUserID != "")
                {
                    strUserID = CommonMethods.Decryption(strUserID, 512);
                }
                if (strDealerCode != "")
                {
                    strDealerCode = CommonMethods.Decryption(strDealerCode, 512);
                }
                if (strGroupId != "")
                {
                    strGroupId = CommonMethods.Decryption(strGroupId, 512);
                }
                if (strGroupCode != "")
                {
                    strGroupCode = CommonMethods.Decryption(strGroupCode, 512);
                }
                if (strOCTokenID != "")
                {
                    strOCTokenID = CommonMethods.Decryption(strOCTokenID, 512);
                }
                if (strManagerId != "")
                {
                    strManagerId = CommonMethods.Decryption(strManagerId, 512);
                }
                if (strAliasID != "")
                {
                    strAliasID = CommonMethods.Decryption(strAliasID, 512);
                }
            }

            // The session user is built only when all five identity keys are present in one
            // source, with the query string checked first. If neither source has all five, objUser
            // stays null and the GetSessionId call below throws, so the load ends in the catch
            // with no redirect.
            if (base.Request.QueryString["UserID"] != null && base.Request.QueryString["GroupId"] != null
                && base.Request.QueryString["UserCode"] != null && base.Request.QueryString["GroupCode"] != null
                && base.Request.QueryString["OCToken"] != null)
            {

                objUser = new FT.TradingBL.User(strUserID, strGroupId, strDealerCode, strGroupCode, strOCTokenID, "Net.NetHT", false);
                objUser.AliasId = strAliasID;
                // Stored under "NetNetUser"; the transfer path below stores the same object again
                // just before Server.Transfer.
                SessionManager.AddSession("NetNetUser", objUser);

            }
            else if (nform["UserID"] != null && nform["GroupId"] != null
                && nform["UserCode"] != null && nform["GroupCode"] != null
                && nform["OCToken"] != null)
            {
                objUser = new FT.TradingBL.User(strUserID, strGroupId, strDealerCode, strGroupCode, strOCTokenID, "Net.NetHT", false);
                objUser.AliasId = strAliasID;
                if (objUser == null)
                {
                    ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "Page_Load", " objUser is null");
                }
                else
                {
                    SessionManager.AddSession("NetNetUser", objUser);
                    ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "Page_Load", "AliasId :" + objUser.AliasId);
                }
                
            }

            string strURL = string.Empty;
            string strURLparameters = string.Empty;
            

            // For the listed order menus in mode "1", outgoing identity values are re-encrypted
            // with GenericMethods.EncryptQueryString; otherwise the now-decrypted values go out as
            // plain text. Product is always sent plain, and AliasID is added only when it is
            // non-empty.
            if ((Array.IndexOf(intMenuId, nMenuId) >= 0) && sEncrypt == "1")
            {
                strURLparameters = strURLparameters + "UserID=" + GenericMethods.EncryptQueryString(strUserID);
                strURLparameters = strURLparameters + "&UserCode=" + GenericMethods.EncryptQueryString(strDealerCode);
                strURLparameters = strURLparameters + "&GroupId=" + GenericMethods.EncryptQueryString(strGroupId.Trim());
                strURLparameters = strURLparameters + "&Product=" + strProduct;
                strURLparameters += string.IsNullOrEmpty(strAliasID) ? "" : "&AliasID=" + GenericMethods.EncryptQueryString(strAliasID);
            }
            else
            {
                strURLparameters = strURLparameters + "UserID=" + strUserID;
                strURLparameters = strURLparameters + "&UserCode=" + strDealerCode;
                strURLparameters = strURLparameters + "&GroupId=" + strGroupId.Trim();
                strURLparameters = strURLparameters + "&Product=" + strProduct;
                strURLparameters += string.IsNullOrEmpty(strAliasID) ? "" : "&AliasID=" + strAliasID;
            }

            // Looks up an existing session key for the user. If there is none, the OC token is
            // recorded as the session through WASetSessionID and used as Key. The Key is appended
            // whether or not that insert succeeded, because WASetSessionID swallows its own
            // errors.
            string sessionId = FT.iNetNet.CommonMethods.GetSessionId(objUser.UserId, objUser.GroupId, 0);

            if (string.IsNullOrEmpty(sessionId))// NNF-41
            {
                WASetSessionID(strUserID.Trim(), strGroupId.Trim(), strOCTokenID);
                sessionId = strOCTokenID;
            }

            strURLparameters = strURLparameters + "&Key=" + sessionId;

            // Same menu-and-mode test as above, applied to the second group of identity values.
            if ((Array.IndexOf(intMenuId, nMenuId) >= 0) && sEncrypt == "1")
            {
                strURLparameters = strURLparameters + "&OCTokenID=" + GenericMethods.EncryptQueryString(strOCTokenID);
                strURLparameters = strURLparameters + "&DealerCode=" + GenericMethods.EncryptQueryString(strDealerCode);
                strURLparameters = strURLparameters + "&GroupCode=" + GenericMethods.EncryptQueryString(strGroupCode);
                strURLparameters = strURLparameters + "&ManagerId=" + GenericMethods.EncryptQueryString(strManagerId);

            }
            else
            {
                strURLparameters = strURLparameters + "&OCTokenID=" + strOCTokenID;
                strURLparameters = strURLparameters + "&DealerCode=" + strDealerCode;
                strURLparameters = strURLparameters + "&GroupCode=" + strGroupCode;
                strURLparameters = strURLparameters + "&ManagerId=" + strManagerId;
            }
            

            // MenuId 0 and above gets FromSL=1; an absent MenuId counts as 0. Exactly -1 gets
            // FromHTML5=1, and values below -1 get neither. Cases 274 and 294 add FromHTML5=1 on
            // top of FromSL=1.
            if (nMenuId > -1)
            {
                strURLparameters += "&FromSL=1";
            }
            else if (nMenuId == -1)
            {
                strURLparameters += "&FromHTML5=1";
            }

            // Picks the target page and extra parameters for each menu. Most targets are "~/" plus
            // BrowserURL, so an empty BrowserURL points at "~/?".
            switch (nMenuId)
            {
                case 246:
                case 247:
                case 248:
                case 275:
                case 276:
                case 277:
                case 278:
                case 279:
                case 280:
                case 281:
                case 282:
                case 283:
                case 284:
                case 285:
                case 286:
                case 287:
                case 288:
                case 289:
                case 312:
                case 313:
                case 382:
                    #region OrderProcessing
                    // Maps the menu to a back-office link number, e.g. 246 → Link=1 and 313 →
                    // Link=20. 382 is in this case list but not in GetBackOfficeLink, so it gets
                    // the default Link=1. Because 382 is also absent from intMenuId, its values
                    // are never re-encrypted.
                    int intLink = GetBackOfficeLink(nMenuId);
                    strURLparameters = strURLparameters + "&Link=" + intLink;
                    strURL = "~/" + strBrowserURL + "?";
                    #endregion
                    break;
                case 12:
                    #region View Forms

                    // MenuId=561 is fixed in the base URL, and the trailing '&' lets the
                    // parameters appended at the end follow directly. No MenuId from the request
                    // is added for this case.
                    strURL = "~/" + strBrowserURL + "?MenuId=561&";

                    #endregion
                    break;

                case 1010:
                    #region Support
                    strURLparameters = strURLparameters + "&MenuId=" + nMenuId;
                    // Stays empty if the user lookup throws or has no email, since failures here
                    // are swallowed.
                    string strEmailId = "";
                    try
                    {
                        FT.UserBL.User usr = new FT.UserBL.User(strUserID, strGroupId);
                        if (usr != null)
                        {
                            if ((usr.EMailId != null) && (usr.EMailId != ""))
                            {
                                // The stored email is decompressed before being used as a chat
                                // parameter.
                                strEmailId = GenericMethods.UnCompress(usr.EMailId);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // "2" is the fallback when the status request fails; only a response body of
                    // exactly "0" adds the name and email parameters below.
                    string strChatStatus = "2";
                    try
                    {
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(ConfigManager.LIVEZILLA_SUPPORT_URL + "/docs/ChatStatus.php");
                        HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                        Stream stream = resp.GetResponseStream();
                        StreamReader reader = new StreamReader(stream);
                        strChatStatus = reader.ReadToEnd();


                        if (stream != null)
                            stream.Close();
                        if (reader != null)
                            reader.Close();
                    }
                    catch (Exception)
                    {
                    }


                    strURL = ConfigManager.LIVEZILLA_SUPPORT_URL + "/chat.php?";
                    if (strChatStatus == "0")
                    {
                        Base64Encoder b64enc = new Base64Encoder();
                        // objUser is non-null here, because the GetSessionId call above would
                        // already have thrown otherwise.
                        strURL = strURL + "?en=" + b64enc.GetEncodedString(objUser.UserName);
                        strURL = strURL + "&ee=" + b64enc.GetEncodedString(strEmailId);
                        strURL = strURL + "&amp;mp=1?";
                    }

                    try
                    {
                        // A separate request to the support server whose response is closed
                        // unread. Each call carries a new random number, so the URL differs every
                        // time, and failures are ignored without affecting strURL.
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(ConfigManager.LIVEZILLA_SUPPORT_URL + "/server.php?request=track&output=jcrpt&nse=\"" + (new Random()).Next());
                        HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                        resp.Close();
                    }
                    catch (Exception)
                    {
                    }

                    #endregion
                    break;

                case 1011:
                    #region NewsFeeder
                    // Convert.ToString turns a missing key into an empty string. The three news
                    // parameters are forwarded only when key "1" is present, and then all three go
                    // together even if "7" or "ISIN" is empty.
                    string strOne = Convert.ToString(base.Request.QueryString["1"]);
                    string strSeven = Convert.ToString(base.Request.QueryString["7"]);
                    string strISIN = Convert.ToString(base.Request.QueryString["ISIN"]);
                    strURLparameters = strURLparameters + "&MenuId=" + nMenuId;
                    strURL = "~/Trading/NewsFeeder.aspx?";
                    if (base.Request.QueryString["1"] != null)
                    {
                        strURLparameters = strURLparameters + "&1=" + strOne;
                        strURLparameters = strURLparameters + "&7=" + strSeven;
                        strURLparameters = strURLparameters + "&ISIN=" + strISIN;

                    }
                    #endregion
                    break;

                // Cases 274 and 294 both send MenuId 5 and differ only in SubMenuId.
                case 274:
                    strURLparameters += "&MenuId=5";
                    strURLparameters += "&SubMenuId=MenuUC1_DivLvl2_38";
                    strURLparameters += "&FromHTML5=1";
                    strURL = "~/" + strBrowserURL + "?";
                    break;

                case 294:
                    strURLparameters += "&MenuId=5";
                    strURLparameters += "&SubMenuId=MenuUC1_DivLvl2_539";
                    strURLparameters += "&FromHTML5=1";
                    strURL = "~/" + strBrowserURL + "?";
                    break;

                default:

                    // Mobile requests are recognised by the trimmed, upper-cased product name.
                    // They get the OC token as SessionId, SSO=Y and a ReportType instead of a
                    // MenuId: 244→1, 249→6, 245→11, and any other menu→1.
                    if ((strProduct.ToUpper().Trim() == "NET.NET HT MOBILE"))
                    {
                        //New code for dashboard reports onward
                        strURLparameters = strURLparameters + "&SessionId=" + strOCTokenID; //for android - gives OC token
                        strURLparameters += "&SSO=Y";//added for iphone and ipad
                        switch (nMenuId)
                        {
                            case 244: //TradeBook
                                strURLparameters += "&ReportType=1";
                                break;
                            case 249://Net Position
                                strURLparameters += "&ReportType=6";
                                break;
                            case 245://Trade Confirmation
                                strURLparameters += "&ReportType=11";
                                break;
                            default:
                                strURLparameters += "&ReportType=1";//tradebook
                                break;
                        }
                    }
                    else
                    {
                        // A MenuId of -1 is sent as "MenuId=" with an empty value.
                        strURLparameters = strURLparameters + "&MenuId=" + (nMenuId == -1 ? "" : nMenuId.ToString());
                    }

                    strURL = "~/" + strBrowserURL + "?";
                    break;
            }
            // Transfer mode builds the URL from only Product and Link and ignores
            // strURLparameters, so identity reaches the target only through the "NetNetUser"
            // session entry. GetBackOfficeLink returns 1 for any menu outside its list, and
            // Session.Timeout is in minutes.
            if (sEncrypt == "2")
            {
                int intLink = GetBackOfficeLink(nMenuId);
                strURL = strURL + "Product=" + strProduct + "&Link=" + intLink;
                ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "Page_Load", "NETNETallied url" + strURL);
                // The transfer happens only when a user was built; otherwise the problem is logged
                // and the page responds without navigating.
                if (objUser != null)
                {
                    SessionManager.AddSession("NetNetUser", objUser);
                    this.Session.Timeout = 10;
                    base.Server.Transfer(strURL);
                }
                else
                {
                    ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "Page_Load", "Issue in session user");
                }


            }
            else
            {
                // Encrypt=1 is appended in every non-transfer case. Redirect with false does not
                // end the response, so page processing continues after this call.
                strURLparameters = strURLparameters + "&Encrypt=1";
                strURL = strURL + strURLparameters;
                ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "Page_Load", "url" + strURL);
                base.Response.Redirect(strURL, false);
            }

        }
        catch (Exception exception)
        {
            ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "Page_Load", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exception);
        }
    }

    /// <summary>
    /// Integrated with Backoffice to get the WeridUrlLink with a prefilled Query String
    /// </summary>
    /// <param name="nMenuId"></param>
    /// <returns></returns>
    private int GetBackOfficeLink(int nMenuId)
    {
        // Link numbers 1 to 20 follow the order of intMenuId in Page_Load; any other id, including
        // 382 and 0, returns 1.
        switch (nMenuId)
        {
            case 246:
                return 1; //New Order
            case 247:
                return 2; //Existing Order
            case 248:
                return 3; //Backup Order
            case 275:
                return 4;//Buy Back
            case 276:
                return 5;//Modify
            case 277:
                return 6;//Brocking
            case 278:
                return 7;//Security Share
            case 279:
                return 8;//Re-Certification
            case 280:
                return 9; //Cancell Cheque
            case 281:
                return 10; //Status
            case 282:
                return 11; //Consolidated Status
            case 283:
                return 12; //Provare Rights
            case 284:
                return 13; //Exercise Rights
            case 285:
                return 14; //Cheque Details
            case 286:
                return 15; //Secure Serial No
            case 287:
                return 16; //Move Transaction
            case 288:
                return 17; //BNF
            case 289:
                return 18; //Change Password
            case 312:
                return 19; //Open Issue
            case 313:
                return 20; //View Order; 
            default:
                return 1;
        }


    }

   


    /// <summary>
    /// Records strSessionId as the session for this user and group in the web admin database
    /// through a stored procedure. Enterprise Library's ExecuteNonQuery with a procedure name and
    /// values assigns the values to the procedure's parameters by position, so the order user id,
    /// session id, group id must match the procedure. Errors are logged and swallowed, and the
    /// caller gets no signal.
    /// </summary>
    private void WASetSessionID(string strUserId, string strGroupId, string strSessionId)
    {
        try
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

            db.ExecuteNonQuery("stp_WAInsertDietSession", strUserId.Trim(), strSessionId, strGroupId.Trim());
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("NetNetAlliedProducts.aspx", "WASetSessionID", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    
}
