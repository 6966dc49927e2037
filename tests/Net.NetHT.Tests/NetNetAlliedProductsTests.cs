/*
 * Drives the hand-off page end to end over HTTP. Each test sends a terminal's parameters by query
 * string or by form, stops at the 302 the page answers with, and checks the Location header, the
 * text the site appended to a log during the call, or rows in the WebAdmin database. Appended
 * measures a file before and after an action, so parallel runs are switched off; this keeps one
 * test's log lines out of another's.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using FT;
using FT.GenericBL;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Net.NetHT.Tests
{
    /// <summary>
    /// The hand-off page through HTTP, against the site that start.sh runs; each test has a new user.
    /// </summary>
    public class NetNetAlliedProductsTests
    {
        private const string PAGE = "http://127.0.0.1:8090/Trading/NetNetAlliedProducts.aspx";
        /// <summary>
        /// The compiler fills in RepositoryRoot's strPath with this source file's path at build
        /// time, so the root is the checkout where the tests were built.
        /// </summary>
        private static readonly string ROOT = RepositoryRoot();
        private static readonly string ERROR_LOG = Path.Combine(ROOT, "src", "Net.NetHT", "Logs", "ErrorLog.log");

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own 13-character id and
        /// finds no database rows left by earlier tests or runs.
        /// </summary>
        private readonly string strUserId = "U" + Guid.NewGuid().ToString("N").Substring(0, 12);

        private static string RepositoryRoot([CallerFilePath] string strPath = "")
        {
            // This goes two levels up from this file's folder, so
            // /r/tests/Net.NetHT.Tests/NetNetAlliedProductsTests.cs gives /r.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(strPath), "..", ".."));
        }

        /// <summary>
        /// The terminal's parameters for the test's user.
        /// </summary>
        private string HandOff(int nMenuId, string strOCToken = "TOK1")
        {
            // The values are not URL-encoded, so they must stay plain text. Callers append
            // Product, BrowserURL or Encrypt.
            return "MenuId=" + nMenuId + "&UserID=" + strUserId + "&GroupId=G1&UserCode=D1&GroupCode=GC1&OCToken=" + strOCToken + "&ManagerId=M1";
        }

        private static HttpWebResponse Send(string strQuery, string strForm = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(PAGE + (strQuery == null ? "" : "?" + strQuery));
            // This keeps the 302 and its Location header instead of fetching the target page.
            request.AllowAutoRedirect = false;
            if (strForm != null)
            {
                byte[] arrForm = Encoding.ASCII.GetBytes(strForm);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(arrForm, 0, arrForm.Length);
                }
            }
            // GetResponse throws WebException on an error status such as 500, which fails the
            // calling test. A 302 returns normally because redirects are off.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                return response;
            }
        }

        private static string Location(string strQuery, string strForm = null)
        {
            HttpWebResponse response = Send(strQuery, strForm);
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            return response.Headers["Location"];
        }

        /// <summary>
        /// What the action appends to the file.
        /// </summary>
        private static string Appended(string strFile, Action action)
        {
            // A missing file counts as empty, so the result holds everything the action writes.
            long nStart = File.Exists(strFile) ? new FileInfo(strFile).Length : 0;
            action();
            // FileMode.Open throws if the action created no file. ReadWrite sharing lets the open
            // succeed while another process holds the file for writing.
            using (FileStream stream = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(nStart, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        private static string Parameter(string strLocation, string strName)
        {
            // This takes the text after the last '?' and needs exactly one name= pair, or Single
            // throws. Values come back raw, not URL-decoded, and Base64 padding survives because
            // only the name and its first '=' are cut: ('/X.aspx?Key=ab==&A=1', 'Key') gives
            // 'ab=='.
            return strLocation.Split('?').Last().Split('&').Single(s => s.StartsWith(strName + "=")).Substring(strName.Length + 1);
        }

        private static object Scalar(string strSql, params object[] arrValues)
        {
            // The connection string comes from this test process's configuration, so it must name
            // the database the site uses, or the row checks miss.
            using (MySqlConnection connection = new MySqlConnection(GenericConfigManager.WEBADMIN_CONN_STRING))
            {
                connection.Open();
                MySqlCommand command = new MySqlCommand(strSql, connection);
                for (int i = 0; i < arrValues.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, arrValues[i]);
                }
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void HandOffByQueryStringAndByFormRedirectsToTheBackOfficePage()
        {
            // Key and OCTokenID both carry TOK1 because, for a new user, the first hand-off's
            // OCToken becomes the session key. DealerCode repeats UserCode.
            string strExpected = "/BackOffice/Order.aspx?UserID=" + strUserId + "&UserCode=D1&GroupId=G1&Product=Net.NetHT&Key=TOK1"
                + "&OCTokenID=TOK1&DealerCode=D1&GroupCode=GC1&ManagerId=M1&FromSL=1&Link=1&Encrypt=1";
            string strParameters = HandOff(246) + "&Product=Net.NetHT&BrowserURL=BackOffice/Order.aspx";
            Assert.Equal(strExpected, Location(strParameters));

            // The query-string call has already registered the session, so the form call must give
            // the same Location.
            string strBackOfficeLog = Appended(Path.Combine(ROOT, "src", "Net.NetHT", "Logs", "BackOffice.log"),
                () => Assert.Equal(strExpected, Location(null, strParameters)));
            // Only the form call's log lines are captured here, and they hold the raw parameters.
            Assert.Contains("Request: " + strParameters, strBackOfficeLog);
        }

        [Fact]
        public void MenusRouteAsThePageWritesThem()
        {
            // This is the stretch shared by most redirects, right after DealerCode. Each assertion
            // pins one menu id to the tail the page writes.
            string strTail = "&DealerCode=D1&GroupCode=GC1&ManagerId=M1";
            Assert.EndsWith(strTail + "&FromSL=1&Link=20&Encrypt=1", Location(HandOff(313) + "&BrowserURL=Order.aspx"));
            Assert.EndsWith(strTail + "&FromSL=1&Link=1&Encrypt=1", Location(HandOff(382) + "&BrowserURL=Order.aspx"));
            // This route puts MenuId=561 first, in place of the menu that was sent.
            Assert.StartsWith("/Forms/View.aspx?MenuId=561&UserID=" + strUserId + "&", Location(HandOff(12) + "&BrowserURL=Forms/View.aspx"));

            // With no BrowserURL, the menu alone picks the page, and the extra parameters pass
            // through in order.
            string strNews = Location(HandOff(1011) + "&1=NSE&7=22&ISIN=INE002A01018");
            Assert.StartsWith("/Trading/NewsFeeder.aspx?UserID=", strNews);
            Assert.EndsWith(strTail + "&FromSL=1&MenuId=1011&1=NSE&7=22&ISIN=INE002A01018&Encrypt=1", strNews);

            Assert.EndsWith("&FromSL=1&MenuId=5&SubMenuId=MenuUC1_DivLvl2_38&FromHTML5=1&Encrypt=1", Location(HandOff(274) + "&BrowserURL=Html5.aspx"));
            Assert.EndsWith("&FromSL=1&MenuId=5&SubMenuId=MenuUC1_DivLvl2_539&FromHTML5=1&Encrypt=1", Location(HandOff(294) + "&BrowserURL=Html5.aspx"));
            // A menu of -1 leaves MenuId empty and drops FromSL.
            Assert.EndsWith(strTail + "&FromHTML5=1&MenuId=&Encrypt=1", Location(HandOff(-1) + "&BrowserURL=Html5.aspx"));
            Assert.EndsWith(strTail + "&FromSL=1&MenuId=100&Encrypt=1", Location(HandOff(100) + "&BrowserURL=Report.aspx"));

            string strMobile = "&Product=Net.Net%20HT%20Mobile&BrowserURL=Mobile.aspx";
            // Menu 249 gives ReportType=6 and menu 100 gives 1. Both send the OCToken as SessionId
            // with SSO=Y.
            Assert.EndsWith("&FromSL=1&SessionId=TOK1&SSO=Y&ReportType=6&Encrypt=1", Location(HandOff(249) + strMobile));
            Assert.EndsWith("&FromSL=1&SessionId=TOK1&SSO=Y&ReportType=1&Encrypt=1", Location(HandOff(100) + strMobile));
        }

        [Fact]
        public void Encrypt2TransfersToTheBrowserUrl()
        {
            // The page transfers to itself here: the transferred request logs the query that it was given.
            string strLog = Appended(ERROR_LOG, () => Assert.Equal(HttpStatusCode.OK,
                Send(null, HandOff(247) + "&Product=Net.NetHT&BrowserURL=Trading/NetNetAlliedProducts.aspx&Encrypt=2").StatusCode));
            // Encrypt=2 answers 200 without a redirect, and of the parameters sent, the transfer
            // keeps only Product and Link=2.
            Assert.Contains("NETNETallied url~/Trading/NetNetAlliedProducts.aspx?Product=Net.NetHT&Link=2", strLog);
            Assert.Contains("QueryString: Product=Net.NetHT&Link=2", strLog);
        }

        [Fact]
        public void RequestsWithoutAUserOrWithABadMenuAreLoggedAndNotRedirected()
        {
            string strQuery = HandOff(246).Replace("&OCToken=TOK1", "");
            string strLog = Appended(ERROR_LOG, () => Assert.Equal(HttpStatusCode.OK, Send(strQuery).StatusCode));
            // The stack-trace setting only decides what follows the exception's type name, so this
            // check holds either way.
            Assert.Contains("System.NullReferenceException", strLog);

            strLog = Appended(ERROR_LOG, () => Assert.Equal(HttpStatusCode.OK, Send(HandOff(246).Replace("MenuId=246", "MenuId=abc")).StatusCode));
            Assert.Contains("System.FormatException", strLog);
        }

        [Fact]
        public void FirstHandOffRegistersTheOCTokenAsTheSessionKeyAndLaterOnesReuseIt()
        {
            Assert.Equal("TOK1", Parameter(Location(HandOff(246) + "&BrowserURL=Order.aspx"), "Key"));
            // The token is stored as this user's row in WADietSession.
            Assert.Equal("TOK1", Scalar("SELECT SessionId FROM WADietSession WHERE UserId = @p0 AND GroupId = 'G1'", strUserId));
            // A later token for the same user gives way to the stored one.
            Assert.Equal("TOK1", Parameter(Location(HandOff(246, "TOK2") + "&BrowserURL=Order.aspx"), "Key"));

            // Appending B makes a user with no row, so that user's own token is registered.
            string strOtherUser = HandOff(246, "TOK3").Replace(strUserId, strUserId + "B");
            Assert.Equal("TOK3", Parameter(Location(strOtherUser + "&BrowserURL=Order.aspx"), "Key"));
        }

        [Fact]
        public void EncryptedHandOffDecryptsTheValuesAndEncryptsThemAgainForTheBackOffice()
        {
            string[] arrNames = { "UserID", "GroupId", "UserCode", "GroupCode", "OCToken", "ManagerId", "AliasID" };
            string[] arrValues = { strUserId, "G1", "D1", "GC1", "TOK1", "M1", "A1" };
            // Each value is encrypted on its own, and a new random IV each time makes the text
            // differ even for equal values.
            string strQuery = "Encrypt=1&BrowserURL=Order.aspx" + string.Concat(arrNames.Select((strName, i) =>
                "&" + strName + "=" + GenericMethods.EncryptQueryString(arrValues[i])));

            string strLocation = Location("MenuId=246&" + strQuery);
            string[] arrSent = { "UserID", "GroupId", "UserCode", "GroupCode", "OCTokenID", "ManagerId", "AliasID", "DealerCode" };
            // Decrypting every sent parameter gives back the originals, with OCToken renamed
            // OCTokenID and UserCode repeated as DealerCode.
            Assert.Equal(arrValues.Concat(new[] { "D1" }), arrSent.Select(strName => CommonMethods.Decryption(Parameter(strLocation, strName), 512)));
            Assert.Equal("TOK1", Parameter(strLocation, "Key"));
            // Both decrypt to D1, so differing cipher texts show they were encrypted separately.
            Assert.NotEqual(Parameter(strLocation, "UserCode"), Parameter(strLocation, "DealerCode"));

            strLocation = Location("MenuId=12&" + strQuery);
            // Menu 12 sends the same values as plain text.
            Assert.Equal(arrValues.Concat(new[] { "D1" }), arrSent.Select(strName => Parameter(strLocation, strName)));
        }

        [Fact]
        public void SupportChatRedirectsToLiveZillaWithTheUsersNameAndEMail()
        {
            byte[] arrEMail = Encoding.UTF8.GetBytes(strUserId + "@example.com");
            MemoryStream compressed = new MemoryStream();
            // Disposing the GZip stream writes its trailer before ToArray, which still works on
            // the closed MemoryStream.
            using (GZipStream zip = new GZipStream(compressed, CompressionMode.Compress))
            {
                zip.Write(arrEMail, 0, arrEMail.Length);
            }
            // The e-mail is stored as Base64 of the GZip bytes, the form GenericMethods.UnCompress
            // reads back.
            Scalar("INSERT INTO WAUser (UserId, GroupId, EMailId) VALUES (@p0, 'G1', @p1)", strUserId, Convert.ToBase64String(compressed.ToArray()));

            // A third hand-off too: each one's calls to LiveZilla must give their connection back.
            string strLocation = null;
            string strTracked = Appended(Path.Combine(ROOT, ".run", "livezilla-track.log"), () =>
            {
                for (int i = 0; i < 3; i++)
                {
                    strLocation = Location(HandOff(1010));
                }
            });
            // en is the Base64 of the user id and ee the Base64 of the uncompressed e-mail.
            // Product is empty because HandOff sends none.
            Assert.Equal(ConfigManager.LIVEZILLA_SUPPORT_URL + "/chat.php??en=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(strUserId))
                + "&ee=" + Convert.ToBase64String(arrEMail) + "&amp;mp=1?UserID=" + strUserId + "&UserCode=D1&GroupId=G1&Product=&Key=TOK1"
                + "&OCTokenID=TOK1&DealerCode=D1&GroupCode=GC1&ManagerId=M1&FromSL=1&MenuId=1010&Encrypt=1", strLocation);
            // There is one track line per hand-off: three calls, three lines.
            Assert.Equal(3, strTracked.Split('\n').Count(strLine => strLine.Contains("request=track")));
        }
    }
}
