/*
 * Renders a breadcrumb trail from the page path that PageManager returns for the requested id.
 * Every entry except the last is written as a link, optionally followed by a divider, and the last
 * entry is plain text. RenderAsDiv chooses a div or span wrapper, and RenderBeginTag and
 * RenderEndTag must make the same choice so the tags match.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using CalneLix.Internals;

namespace CalneLix
{
	/// <summary>
	/// DEFAULT PURPOSE & FUNCTION : This control displays a breadcrumb menu that displays the current page section. 
	/// </summary>
	/// <remarks>
	/// The page is taken from the 'id' query string. Each ancestor page is linked to the page it represents.
	/// </remarks>
	public class BreadcrumbControl: CMSBaseControl
	{
		private string i_dividerImageUrl = string.Empty;
		private string i_dividerString = string.Empty;

		public string DividerString
		{
			get	{ return i_dividerString; }
			set	{ i_dividerString = value; }
		}

		public string DividerImageUrl
		{
			get	{ return i_dividerImageUrl; }
			set	{ i_dividerImageUrl = value; }
		}

		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			if (RenderAsDiv)
				writer.Write("<div id=\"");
			else
				writer.Write("<span id=\"");
			writer.Write(this.ID);
			writer.Write("\" class=\"");
			// CssClass is added after a leading space inside the class attribute. An empty or null
			// CssClass leaves the attribute empty.
			if (CssClass != string.Empty && CssClass != null)
			{
				writer.Write(" ");
				writer.Write(CssClass);
			}
			if (ToolTip != string.Empty && ToolTip != null)
			{
				writer.Write("\" title=\"");
				writer.Write(ToolTip);
			}
			writer.Write("\" >");
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			PageDefinition[] pagePath = null;
			PageDefinition currentPage = null;
			int id;

			try
			{
				// A missing, non-numeric or out-of-range id makes int.Parse throw, and the catch
				// then falls back to 0.
				id = int.Parse(this.Page.Request.QueryString["id"]);
			}
			catch
			{
				id = 0;
			}

			pagePath = PageManager.Instance.GetPagePath(id);

			// An empty path renders nothing between the wrapper tags.
			if (pagePath.Length > 0)
			{
				// The loop stops one short of the end so that the last entry is written unlinked
				// after the loop. For example, a path of three pages gives two links, two dividers
				// and one plain span.
				for (int i = 0; i < pagePath.Length - 1; i++)
				{
					currentPage = pagePath[i];
					writer.Write("<a href=\"");
					if (CMSGlobalSettings.FriendlyURL)
						writer.Write(currentPage.FriendlyFileName);
					else
						writer.Write(this.Page.ResolveUrl("~/" + currentPage.Template + ".aspx?id=" + currentPage.ID.ToString()));
					if (currentPage.PageSummary != string.Empty)
					{
						writer.Write("\" title=\"");
						writer.Write(HttpUtility.HtmlAttributeEncode(currentPage.PageSummary));
					}
					writer.Write("\" >");
					writer.WriteEncodedText(currentPage.Title);
					writer.Write("</a>");
					// The divider is written only after linked entries. If both a string and an
					// image are set, the string wins.
					if (i_dividerImageUrl != string.Empty || i_dividerString != string.Empty)
					{
						writer.Write("<span>");
						if (i_dividerString == string.Empty)
						{
							writer.Write("<img src=\"");
							writer.Write(i_dividerImageUrl);
							writer.Write("\" alt=\"\" >");
						}
						else
							writer.Write(i_dividerString);
						writer.Write("</span>");
					}
				}
				// The final title is text-encoded just as the link titles are.
				writer.Write("<span>");
				writer.WriteEncodedText(pagePath[pagePath.Length - 1].Title);
				writer.Write("</span>");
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
