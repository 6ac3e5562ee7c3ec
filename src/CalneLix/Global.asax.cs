/*
 * Maps between friendly URLs and id-based page URLs at the start of each request, but only when
 * CMSGlobalSettings.FriendlyURL is set. A request without an id is matched against every page's
 * FriendlyFileName and rewritten internally to the page's template with its id. A request with a
 * known numeric id is instead redirected to the page's friendly name, except for CMS_RSS.aspx.
 */
using System;
using System.Web;
using System.IO;
using System.Web.Security;
using System.Security.Principal;
using CalneLix.Internals;

namespace CalneLix
{
    public class Global : HttpApplication
    {
        public Global()
        {
            // Subscribing in the constructor attaches the handler to each HttpApplication instance
            // ASP.NET creates.
            this.BeginRequest += new EventHandler(Global_BeginRequest);
        }



        void Global_BeginRequest(object sender, EventArgs e)
        {
            if (CMSGlobalSettings.FriendlyURL)
            {
                if (String.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    // GetComponents with UriComponents.Path returns the path without its leading
                    // slash, so one is added. Comparison ignores case, so a request for
                    // /About.aspx matches a FriendlyFileName of "/about.aspx".
                    String friendlyUrl = "/" + Request.Url.GetComponents(UriComponents.Path,
                        UriFormat.Unescaped);
                    foreach (PageDefinition page in PageManager.Instance)
                    {
                        if (page.FriendlyFileName.ToUpper() == friendlyUrl.ToUpper())
                        {
                            Context.RewritePath(CMSGlobalSettings.BaseFolder + page.Template + ".aspx?id=" + page.ID);
                            // The first matching page wins; with no match, the request goes on
                            // unchanged.
                            break;
                        }
                    }
                }
                else if (!Request.Path.EndsWith("/CMS_RSS.aspx", StringComparison.OrdinalIgnoreCase))
                {
                    Int32 id;
                    // Only an id that parses and is loaded in PageManager causes the redirect; any
                    // other id leaves the request as it is.
                    if (Int32.TryParse(Request.QueryString["id"], out id) && PageManager.Instance.ContainsKey(id))
                        Response.Redirect(PageManager.Instance[id].FriendlyFileName);
                }
            }
        }
    }
}
