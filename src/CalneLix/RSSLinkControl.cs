/*
 * Publishes an RSS feed for one list in two optional ways: a link element added to the page head
 * and a visible anchor inside the control. Both are built in OnInit from the properties, so
 * properties set after Init no longer affect them. The wrapper tags appear only when the visible
 * anchor is shown.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;

using CalneLix.Internals;

namespace CalneLix
{
	public class RSSLinkControl: CMSBaseControl
	{
		bool i_displayMetaLink = true;
		bool i_displayHyperLink = true;
		string i_iconURL = string.Empty;
		string i_title = string.Empty;
		int i_listId;

		public bool DisplayMetaLink
		{
			get { return i_displayMetaLink; }
			set { i_displayMetaLink = value; }
		}

		public bool DisplayHyperLink
		{
			get { return i_displayHyperLink; }
			set { i_displayHyperLink = value; }
		}

		public string IconURL
		{
			get { return i_iconURL; }
			set { i_iconURL = value; }
		}

		public int ListId
		{
			get { return i_listId; }
			set { i_listId = value; }
		}

		public string Title
		{
			get { return i_title; }
			set { i_title = value; }
		}

		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			// With DisplayHyperLink off, the control writes no wrapper tags at all. Unlike the
			// other controls here, the class attribute is omitted when CssClass is empty.
			if (i_displayHyperLink)
			{
				if (RenderAsDiv)
					writer.Write("<div id=\"");
				else
					writer.Write("<span id=\"");
				writer.Write(this.ID);
				if (CssClass != string.Empty && CssClass != null)
				{
					writer.Write("\" class=\"");
					writer.Write(CssClass);
				}
				if (ToolTip != string.Empty && ToolTip != null)
				{
					writer.Write("\" title=\"");
					writer.Write(ToolTip);
				}
				writer.Write("\" >");
			}
		}

		protected override void OnInit(EventArgs e)
		{
			string currentFullURL = this.Page.Request.Url.AbsoluteUri;

			if (i_displayMetaLink)
			{
				HtmlLink rssLink = new HtmlLink();
				// The current address is cut after its last slash and the feed page is appended
				// there. A page at folder/page.aspx with ListId 3 gives folder/CMS_RSS.aspx?id=3.
				rssLink.Href = currentFullURL.Substring(0, currentFullURL.LastIndexOf("/")) + "/CMS_RSS.aspx?id=" + i_listId.ToString();
				rssLink.Attributes.Add("rel", "alternate");
				rssLink.Attributes.Add("type", "application/rss+xml");
				// An empty Title falls back to the list's own title from ListsManager.
				if (i_title == string.Empty)
					rssLink.Attributes.Add("title", ListsManager.Instance[i_listId].Title);
				else
					rssLink.Attributes.Add("title", i_title);
				// Page.Header is non-null only when the page has a head element marked
				// runat=server.
				this.Page.Header.Controls.Add(rssLink);
			}
			
			if (i_displayHyperLink)
			{
				HtmlAnchor rssAnchor = new HtmlAnchor();
				rssAnchor.HRef = currentFullURL.Substring(0, currentFullURL.LastIndexOf("/")) + "/CMS_RSS.aspx?id=" + i_listId.ToString();
				// Without an icon, the anchor shows Title as its text. With an icon, Title becomes
				// the image's alt text instead.
				if (i_iconURL == string.Empty)
				{
					rssAnchor.InnerText = i_title;
					rssAnchor.Title = i_title;
				}
				else
				{
					HtmlImage icon = new HtmlImage();
					icon.Src = i_iconURL;
					icon.Alt = i_title;
					rssAnchor.Controls.Add(icon);
				}
				this.Controls.Add(rssAnchor);
			}
		}

		public override void RenderEndTag(HtmlTextWriter writer)
		{
			if (i_displayHyperLink)
			{
				if (RenderAsDiv)
					writer.Write("</div>");
				else
					writer.Write("</span>");
			}
		}
	}
}
