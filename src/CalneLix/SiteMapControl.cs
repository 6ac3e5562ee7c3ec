/*
 * Renders the page tree as nested blocks inside an outer div. RenderContents walks PageManager's
 * sorted RootPages, and RenderSiteMapLevel recurses into each page's Children. Each page's block
 * therefore holds its own link followed by the blocks of all its descendants, and links follow
 * CMSGlobalSettings.FriendlyURL in the same way as PageChildren.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using CalneLix.Internals;

namespace CalneLix
{
    [DefaultProperty("Text"),
        ToolboxData("<{0}:SiteMapControl runat=server></{0}:SiteMapControl>")]
    public class SiteMapControl : CMSBaseControl
    {
        private String i_iconURL = String.Empty;
        public String IconURL
        {
            get { return i_iconURL; }
            set { i_iconURL = value; }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"");
            writer.Write(ID);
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
            foreach (PageDefinition page in PageManager.Instance.RootPages)
                RenderSiteMapLevel(writer, page);
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            writer.Write("</div>");
        }

        private void RenderSiteMapLevel(HtmlTextWriter writer, PageDefinition page)
        {
            // Each level opens its own div or span and closes it only after recursing. For
            // example, root A with child B gives <div class="pageLevel">…A…<div
            // class="pageLevel">…B…</div></div>.
            if (RenderAsDiv)
                writer.Write("<div ");
            else
                writer.Write("<span ");
            writer.Write("class=\"pageLevel\">");
            // The icon is written before every link only when IconURL is set, and the value is
            // used as given, without ResolveUrl.
            if (i_iconURL != String.Empty)
            {
                writer.Write("<img src=\"");
                writer.Write(i_iconURL);
                writer.Write("\" alt=\"\">");
            }
            writer.Write("<a href=\"");
            if (CMSGlobalSettings.FriendlyURL)
                writer.Write(page.FriendlyFileName);
            else
                writer.Write(Page.ResolveUrl("~/" + page.Template + ".aspx?id=" + page.ID.ToString()));
            writer.Write("\">");
            writer.WriteEncodedText(page.Title);
            writer.Write("</a><br />");
            // Children are visited in the order the Children array returns them, and an empty
            // array ends the recursion at that page.
            foreach (PageDefinition childPage in page.Children)
                RenderSiteMapLevel(writer, childPage);
            if (RenderAsDiv)
                writer.Write("</div>");
            else
                writer.Write("</span>");
        }
    }
}
