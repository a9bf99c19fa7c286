// Stand-in for SharePoint's SPControl and SPEncode: the web of the request, and HTML encoding handed on to System.Web.
using System.Web;

namespace Microsoft.SharePoint.WebControls
{
    public static class SPControl
    {
        public static SPWeb GetContextWeb(HttpContext context)
        {
            return new SPWeb();
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPEncode
    {
        public static string HtmlEncode(string keyword)
        {
            return HttpUtility.HtmlEncode(keyword);
        }
    }
}
