// Stand-in for SharePoint's site context (the host is not rebuilt): the site is the request's host,
// and whether the current user is a site admin is the appSettings value "IsSiteAdmin" of web.config.
using System;
using System.Configuration;
using System.Web;

namespace Microsoft.SharePoint
{
    public sealed class SPContext
    {
        public static SPContext Current
        {
            get { return new SPContext(); }
        }

        public SPSite Site
        {
            get { return new SPSite(HttpContext.Current.Request.Url.Host); }
        }
    }

    public sealed class SPSite
    {
        public SPSite(string hostName)
        {
            HostName = hostName;
        }

        public string HostName { get; private set; }
    }

    public sealed class SPWeb
    {
        public SPUser CurrentUser
        {
            get { return new SPUser(); }
        }
    }

    public sealed class SPUser
    {
        public bool IsSiteAdmin
        {
            get { return string.Equals(ConfigurationManager.AppSettings["IsSiteAdmin"], "true", StringComparison.OrdinalIgnoreCase); }
        }
    }
}
