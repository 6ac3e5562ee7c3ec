/*
 * Resolves which CMS page a request shows before the page builds its controls, and records its
 * numeric id in PageId for later stages and for controls such as the guest book. OnPreInit reads
 * the id query string and redirects to the default page when it is absent. It answers 404 for
 * unknown ids, sets the HTML-encoded browser title, and redirects when the requested file name
 * differs from the page's template. OnLoad fills in the id when OnPreInit skipped the lookup, and
 * can add a description meta tag taken from the page summary.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CalneLix.Internals;

namespace CalneLix
{
    /// <summary>
    /// Abstract base class used for all pages in a CMS website
    /// </summary>
    public abstract class CMSBasePage : System.Web.UI.Page
    {
        /// <summary>
        /// -1 means no page has been resolved yet; OnLoad checks for this value.
        /// </summary>
        private int i_id = -1;

        /// <summary>
        /// Numerical identtifier of the current page
        /// </summary>
        public int PageId
        {
            get { return i_id; }
        }

        /// <summary>
        /// Overridden initialisation of the page
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreInit(EventArgs e)
        {
            string urlPart = Request.Url.LocalPath;
            // Keeps the file name without folder or extension: "/site/home.aspx" has its last '/'
            // at 5 and its last '.' at 10, so Substring(6, 4) gives "home", which is compared with
            // the template name below.
            urlPart = urlPart.Substring(urlPart.LastIndexOf('/') + 1, urlPart.LastIndexOf('.') - (urlPart.LastIndexOf('/') + 1));
            PageDefinition pageDefinition = null;
            string id;
            string newUrl;
            // With pre=1 the whole lookup, the title and both redirects are skipped, and i_id
            // stays -1 until OnLoad.
            if (this.Page.Request.QueryString["pre"] != "1")
            {
                id = this.Page.Request.QueryString["id"];
                if (id == string.Empty || id == null)
                {
                    pageDefinition = PageManager.Instance[PageManager.Instance.DefaultPageId];
                    if (CMSGlobalSettings.FriendlyURL)
                        newUrl = pageDefinition.FriendlyFileName;
                    else
                        newUrl = pageDefinition.Template + ".aspx?id=" + pageDefinition.ID.ToString();
                        
                    // Redirect with true ends the response, so this branch never reaches the uses
                    // of pageDefinition below while it is still null.
                    Response.Redirect(newUrl, true);
                }
                else if (!PageManager.Instance.ContainsKey(int.Parse(id)))
                {
                    Response.StatusCode = 404;
                    Response.End();
                }
                else
                    pageDefinition = PageManager.Instance[int.Parse(id)];
                // PageTitle is used when it is set; otherwise the section Title is used.
                if (pageDefinition.PageTitle == string.Empty)
                    this.Page.Title = HttpUtility.HtmlEncode(pageDefinition.Title);
                else
                    this.Page.Title = HttpUtility.HtmlEncode(pageDefinition.PageTitle);

                // A page id requested through the wrong template file is sent to its own template:
                // "/site/Home.aspx?id=3" with template "news" becomes "/site/news.aspx?id=3", and
                // the whole URL is lowercased.
                if (urlPart != pageDefinition.Template)
                {
                    newUrl = Request.Url.ToString().ToLower().Replace(urlPart.ToLower(), pageDefinition.Template);
                    Response.Redirect(newUrl, true);
                }

                if (id == string.Empty || id == null)
                    i_id = PageManager.Instance.DefaultPageId;
                else
                    i_id = int.Parse(id);
            }
            base.OnPreInit(e);
        }

        /// <summary>
        /// Overridden page load method to setup the conetnts based on the friendly filename
        /// </summary>
        /// <param name="e">No arguments specified</param>
        protected override void OnLoad(EventArgs e)
        {
            PageDefinition pageDefinition;
            string id;

            // Covers requests where OnPreInit did no lookup.
            if (i_id == -1)
            {
                id = this.Page.Request.QueryString["id"];
                if (id == string.Empty || id == null)
                    i_id = PageManager.Instance.DefaultPageId;
                else
                    i_id = int.Parse(id);
            }

            if (i_id != -1)
            {
                pageDefinition = PageManager.Instance[i_id];
                // The summary is added as a description meta tag only when the global setting asks
                // for it.
                if (CMSGlobalSettings.SummaryAsDescription)
                {
                    HtmlMeta meta = new HtmlMeta();
                    meta.Name = "description";
                    meta.Content = pageDefinition.PageSummary;
                    Header.Controls.Add(meta);
                }
            }
 
            base.OnLoad(e);
        }
   }
}
