/*
 * Renders the site menu as nested ul lists, starting from the PageManager root pages. The page id
 * in the query string selects a path of pages. At each level only the page on that path is marked
 * selected and expanded into its children, so the menu opens along the current branch and stays
 * collapsed elsewhere.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CalneLix.Internals;

namespace CalneLix
{
    /// <summary>
    /// Represents a menu where sub-pages are included recursively based of the current page path
    /// </summary>
    public class TreeListMenu : CMSBaseControl
    {
        /// <summary>
        /// Overridden method for outputing the begin tag
        /// </summary>
        /// <param name="writer">The output writer</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            if (RenderAsDiv)
                writer.Write("<div id=\"");
            else
                writer.Write("<span id=\"");
            writer.Write(this.ID);
            // The fixed class always comes first, with CssClass appended after a space: CssClass
            // "side" gives class="tree-list-menu-vertical side".
            writer.Write("\" class=\"tree-list-menu-vertical");
            if (this.CssClass != string.Empty && this.CssClass != null)
            {
                writer.Write(" ");
                writer.Write(this.CssClass);
            }
            if (this.ToolTip != string.Empty && this.ToolTip != null)
            {
                writer.Write("\" title=\"");
                writer.Write(this.ToolTip);
            }
            writer.Write("\" >");
        }

        /// <summary>
        /// Outputs the unordered list structure resembling the menu
        /// </summary>
        /// <param name="writer">The output writer</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            PageDefinition[] pagePath = null;
            int id;
            try
            {
                // A missing or non-numeric id falls to 0 in the catch, and only a positive id
                // looks up a path; otherwise nothing is selected and only the root level is drawn.
                id = int.Parse(this.Page.Request.QueryString["id"]);
            }
            catch
            {
                id = 0;
            }
            if (id > 0)
            {
                pagePath = PageManager.Instance.GetPagePath(id);
            }

            // Starts at level 0 with the root pages.
            BuildMenuLevel(writer, PageManager.Instance.RootPages, pagePath, 0);
        }

        private void BuildMenuLevel(HtmlTextWriter writer, PageDefinition[] pageDefinitions, PageDefinition[] pagePath, int level)
        {
            // The level number in the class lets each depth be styled, e.g. menu-level-0 for the
            // root pages.
            writer.Write("<ul class=\"menu-level-" + level.ToString() + "\">");
            for (int i = 0; i < pageDefinitions.Length; i++)
            {
                PageDefinition pg = pageDefinitions[i];
                writer.Write("<li class=\"");
                // The first item is start-element, the last end-element and the others
                // inner-element: three items give start, inner, end, and a single item is only
                // start-element.
                if (i == 0)
                    writer.Write("start-element");
                else if (i == (pageDefinitions.Length - 1))
                    writer.Write("end-element");
                else
                    writer.Write("inner-element");
                // The path is compared by position, its entry at index level against this page's
                // ID: with a path of ids 1 and 5, id 1 is selected at level 0 and id 5 at level 1.
                if (pagePath != null && pagePath.Length > level && pg.ID == pagePath[level].ID)
                    writer.Write(" selected-element");
                writer.Write("\"><a href=\"");
                // Links to the friendly file name, or to the template URL with the id query string
                // resolved against the application root.
                if (CMSGlobalSettings.FriendlyURL)
                    writer.Write(pg.FriendlyFileName);
                else
                    writer.Write(this.Page.ResolveUrl("~/" + pg.Template + ".aspx?id=" + pg.ID.ToString()));
                if (pg.PageSummary != String.Empty)
                {
                    writer.Write("\" title=\"");
                    writer.Write(HttpUtility.HtmlAttributeEncode(pg.PageSummary));
                }
                writer.Write("\" >");
                // The title text, like the summary attribute above, is HTML-encoded.
                writer.WriteEncodedText(pg.Title);
                writer.Write("</a>");
                // Only the selected page recurses into its MenuOrder-sorted children; a selected
                // page without children still writes an empty ul.
                if (pagePath != null && pagePath.Length > level && pg.ID == pagePath[level].ID)
                    BuildMenuLevel(writer, pg.Children, pagePath, level+1);

                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }

        /// <summary>
        /// Overridden method for outputing the end tag
        /// </summary>
        /// <param name="writer">The output writer</param>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            if (RenderAsDiv)
                writer.Write("</div>");
            else
                writer.Write("</span>");
        }
    }
}
