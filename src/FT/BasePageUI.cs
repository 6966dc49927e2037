namespace FT
{
    /// <summary>
    /// The base page of the site's pages.
    /// </summary>
    public class BasePageUI : System.Web.UI.Page
    {
    }
}
