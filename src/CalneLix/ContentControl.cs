/*
 * Renders a div whose contents come from one of several sources, chosen in RenderContents in this
 * order: an explicit SectionId, then the Text property, then the session preview when the query
 * string has pre=1, and otherwise the page named by the id query parameter or PageManager's
 * default page. RenderBeginTag and RenderEndTag write their own markup in place of WebControl's
 * tag output, using only ID, CssClass and ToolTip.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using CalneLix.Internals;

namespace CalneLix
{
    [DefaultProperty("Text"),
        ToolboxData("<{0}:ContentControl runat=server></{0}:ContentControl>")]
    public class ContentControl : WebControl
    {
        private string i_text = string.Empty;

        public string Text
        {
            get { return i_text; }
            set { i_text = value; }
        }

        /// <summary>
        /// -1 means no section is set, and it is the value RenderContents tests to choose between
        /// section content and page content.
        /// </summary>
        private Int32 i_sectionId = -1;
        public Int32 SectionId
        {
            get { return i_sectionId; }
            set { i_sectionId = value; }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"");
            writer.Write(ID);
            // Each optional attribute closes the quote of the one before it and opens its own; the
            // final write closes whichever attribute came last.
            if (CssClass != String.Empty && CssClass != null)
            {
                writer.Write("\" class=\"");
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
            // A SectionId other than -1 takes precedence over Text, preview and query-string
            // lookup.
            if (i_sectionId == -1)
            {
                if (i_text == string.Empty)
                {
                    // Preview mode writes the "preview" session value as it is.
                    if (Page.Request.QueryString["pre"] == "1")
                    {
                        writer.Write(Page.Session["preview"].ToString());
                    }
                    else
                    {
                        string q = Page.Request.QueryString["id"];
                        // An empty or absent id falls back to PageManager.DefaultPageId; for
                        // example, ?id=7 loads page 7, and a bare request loads the first root
                        // page.
                        if (q == string.Empty || q == null)
                            i_sectionId = PageManager.Instance.DefaultPageId;
                        else
                            i_sectionId = Int32.Parse(q);

                        PageDefinition page = PageManager.Instance[i_sectionId];
                        writer.Write(page.Contents);

                    }
                }
                else
                    writer.Write(i_text);
            }
            else
            {
                SectionDefinition section = SectionManager.Instance[i_sectionId];
                writer.Write(section.Contents);
            }
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            writer.Write("</div>");
        }
    }
}
