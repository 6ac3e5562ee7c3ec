/*
 * Renders links to the child pages of the current page as an unordered list inside a div or span,
 * chosen by RenderAsDiv. The current page is the id query parameter, or PageManager's default page
 * when that parameter is missing or not a number. Each link points to the friendly file name or to
 * the template URL with the id, depending on CMSGlobalSettings.FriendlyURL. Orientation chooses
 * the base CSS class, and CssClass is appended to it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CalneLix.Internals;

namespace CalneLix
{
    [ToolboxData("<{0}:PageChildren runat=server></{0}:PageChildren>")]
    public class PageChildren : CMSBaseControl
    {
        private Orientation i_orientation = Orientation.Horizontal;
        public Orientation Orientation
        {
            get { return i_orientation; }
            set { i_orientation = value; }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            if (RenderAsDiv)
                writer.Write("<div id=\"");
            else
                writer.Write("<span id=\"");
            writer.Write(ID);
            // For example, Vertical with CssClass "menu" gives class="page-children-vertical
            // menu".
            if (i_orientation == System.Web.UI.WebControls.Orientation.Horizontal)
                writer.Write("\" class=\"page-children-horizontal");
            else
                writer.Write("\" class=\"page-children-vertical");
            if (CssClass != String.Empty && CssClass != null)
            {
                writer.Write(" ");
                writer.Write(CssClass);
            }
            if (ToolTip != String.Empty && ToolTip != null)
            {
                writer.Write("\" title=\"");
                writer.Write(ToolTip);
            }
            writer.Write("\" >");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            PageDefinition[] children = null;
            Int32 id;
            try
            {
                // Int32.Parse throws on a null, empty or non-numeric id, and the catch turns every
                // such case into the default page.
                id = Int32.Parse(Page.Request.QueryString["id"]);
            }
            catch
            {
                id = PageManager.Instance.DefaultPageId;
            }

            // An id that parses but is not a loaded page makes the indexer throw
            // KeyNotFoundException. A null or empty Children array writes no list at all.
            children = PageManager.Instance[id].Children;
            if (children != null && children.Length > 0)
            {
                writer.Write("<ul>");
                for (Int32 i = 0; i < children.Length; i++)
                {
                    PageDefinition page = children[i];
                    writer.Write("<li class=\"");
                    // Three children get start-element, inner-element and end-element. A single
                    // child gets only start-element, because the first test wins.
                    if (i == 0)
                        writer.Write("start-element");
                    else if (i == children.Length - 1)
                        writer.Write("end-element");
                    else
                        writer.Write("inner-element");
                    writer.Write("\"><a href=\"");
                    if (CMSGlobalSettings.FriendlyURL)
                        writer.Write(page.FriendlyFileName);
                    else
                        writer.Write(Page.ResolveUrl("~/" + page.Template + ".aspx?id=" + page.ID.ToString()));
                    writer.Write("\" >");
                    // The title is HTML-encoded as it is written.
                    writer.WriteEncodedText(page.Title);
                    writer.Write("</a></li>");
                }
                writer.Write("</ul>");
            }
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            if (RenderAsDiv)
                writer.Write("</div>");
            else
                writer.Write("</span>");
        }
    }
}
