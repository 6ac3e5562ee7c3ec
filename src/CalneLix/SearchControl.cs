/*
 * Builds a search box in OnInit from a text box and either a text button or, when ImageButtonURI
 * is set, an image button. Either button's click stores the entered text in session under
 * "SearchString" and redirects to CMS_SearchResults.aspx. When friendly URLs are on and the
 * hosting CMSBasePage has a page id other than -1, the button posts back to that page's
 * FriendlyFileName. Only one of the two button fields is ever set for a given control instance.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using CalneLix.Internals;

namespace CalneLix
{
    [DefaultProperty("Text"),
        ToolboxData("<{0}:SearchControl runat=server></{0}:SearchControl>")]
    public class SearchControl : CMSBaseControl
    {
        /// <summary>
        /// Created in OnInit; the click handlers read the text from it.
        /// </summary>
        private TextBox i_text = null;
        private Button i_searchButton = null;
        private ImageButton i_imageSearchButton = null;
        /// <summary>
        /// Must be set before OnInit runs, as markup attributes are, because OnInit reads it to
        /// choose the button type. An empty value selects the text button.
        /// </summary>
        private string i_imageButtonURI = String.Empty;

        public string ImageButtonURI
        {
            get { return i_imageButtonURI; }
            set { i_imageButtonURI = value; }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            if (RenderAsDiv)
                writer.Write("<div id=\"");
            else
                writer.Write("<span id=\"");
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

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            if (RenderAsDiv)
                writer.Write("</div>");
            else
                writer.Write("</span>");
        }

        protected override void OnInit(EventArgs e)
        {
            i_text = new TextBox();
            // The fixed child IDs keep the posted text box value bound to the same control on
            // postback. Both button types use "search_button", since only one of them is created.
            i_text.ID = "search_text";
            i_text.CssClass = "search-text";
            this.Controls.Add(i_text);
            if (i_imageButtonURI == String.Empty)
            {
                i_searchButton = new Button();
                i_searchButton.Text = "Search";
                i_searchButton.ToolTip = "Search";
                i_searchButton.ID = "search_button";
                i_searchButton.CssClass = "search-button";
                i_searchButton.Click += new EventHandler(searchButton_Click);
                if (CMSGlobalSettings.FriendlyURL)
                {
                    if (this.Page is CMSBasePage && ((CMSBasePage)this.Page).PageId != -1)
                        i_searchButton.PostBackUrl = PageManager.Instance[((CMSBasePage)this.Page).PageId].FriendlyFileName;
                }
                this.Controls.Add(i_searchButton);
            }
            else
            {
                i_imageSearchButton = new ImageButton();
                i_imageSearchButton.ToolTip = "Search";
                // ResolveUrl turns "~/" paths into application-rooted URLs.
                i_imageSearchButton.ImageUrl = Page.ResolveUrl(i_imageButtonURI);
                i_imageSearchButton.ID = "search_button";
                i_imageSearchButton.CssClass = "search-button";
                if (CMSGlobalSettings.FriendlyURL)
                {
                    if (this.Page is CMSBasePage && ((CMSBasePage)this.Page).PageId != -1)
                        i_imageSearchButton.PostBackUrl = PageManager.Instance[((CMSBasePage)this.Page).PageId].FriendlyFileName;
                }
                i_imageSearchButton.Click += new ImageClickEventHandler(i_imageSearchButton_Click);
                this.Controls.Add(i_imageSearchButton);
            }
            // The base call comes after the children are added, so they already exist when the
            // Init event is raised.
            base.OnInit(e);
        }

        void i_imageSearchButton_Click(object sender, ImageClickEventArgs e)
        {
            Page.Session["SearchString"] = i_text.Text;
            // Passing true ends the response after the redirect, so nothing later in the request
            // runs.
            Page.Response.Redirect(Page.ResolveUrl("~/CMS_SearchResults.aspx"), true);
        }

        /// <summary>
        /// Handles the click event from the search button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void searchButton_Click(Object sender, EventArgs e)
        {
            // Same effect as the image button handler, so either button behaves the same way.
            Page.Session["SearchString"] = i_text.Text;
            Page.Response.Redirect(Page.ResolveUrl("~/CMS_SearchResults.aspx"), true);
        }
    }
}
