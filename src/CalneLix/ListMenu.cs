/*
 * Renders one level of the page tree as a ul of links. The level is chosen by MenuDepth and the
 * current page taken from the id query string. The path from PageManager both selects which page's
 * children are listed and marks the entry on that path as selected.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;

using CalneLix.Internals;

namespace CalneLix
{
	/// <summary>
	/// DEFAULT PURPOSE & FUNCTION : This control displays a menu by displaying an unsorted list of links. 
	/// </summary>
	/// <remarks>
	/// The styling of the list and its elements is left up to the user. The class of the each individual
	/// list element includes the word "start-element" or "inner-element" or "end-element", depending upon its position in the list.
	/// </remarks>
	public class ListMenu: CMSBaseControl
	{
		/// <summary>
		/// 0 lists the root pages. N lists the children of the path entry at index N-1.
		/// </summary>
		private int i_menuDepth = 1;
		private Orientation i_orientation = Orientation.Horizontal;

		/// <summary>
		/// Only changes the CSS class written on the wrapper.
		/// </summary>
		public Orientation Orientation
		{
			get { return i_orientation; }
			set { i_orientation = value; }
		}

		public int MenuDepth
		{
			get { return i_menuDepth; }
			set { i_menuDepth = value; }
		}

		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			if (RenderAsDiv)
				writer.Write("<div id=\"");
			else
				writer.Write("<span id=\"");
			writer.Write(this.ID);
			if (i_orientation == Orientation.Horizontal)
				writer.Write("\" class=\"list-menu-horizontal");
			else
				writer.Write("\" class=\"list-menu-vertical");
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
			PageDefinition[] children = null;
			int id;
			int activeId = 0;

			try
			{
				// A missing or invalid id falls back to 0, as in the breadcrumb.
				id = int.Parse(this.Page.Request.QueryString["id"]);
			}
			catch
			{
				id = 0;
			}
			if (id > 0)
			{
				PageDefinition[] pagePath = PageManager.Instance.GetPagePath(id);
				// The path entry one level below the listed parent is highlighted. With depth 1
				// and path [A, B, C], the children of A are listed and B is selected.
				if (pagePath.Length > i_menuDepth)
					activeId = pagePath[i_menuDepth].ID;

				if (i_menuDepth == 0)
					children = PageManager.Instance.RootPages;
				else
				{
					// A path shorter than the depth leaves nothing to list. For example, depth 2
					// needs at least two entries to reach pagePath[1].
					if (pagePath.Length >= i_menuDepth)
						children = pagePath[i_menuDepth - 1].Children;
					else
						children = null;
				}
			}
			else
			{
				// Without a current page, only depth 0 renders anything.
				if (i_menuDepth == 0)
					children = PageManager.Instance.RootPages;
			}

			if (children != null && children.Length > 0)
			{
				writer.Write("<ul>");
				for (int i = 0; i < children.Length; i++)
				{
					PageDefinition currentChild = children[i];
					writer.Write("<li class=\"");
					// start-element is tested first, so a single child gets start-element and
					// never end-element.
					if (i == 0)
						writer.Write("start-element");
					else if (i == children.Length - 1)
						writer.Write("end-element");
					else
						writer.Write("inner-element");
					// activeId stays 0 when no path entry exists at that depth, so no item is
					// selected unless a page has ID 0.
					if (currentChild.ID == activeId)
						writer.Write(" selected-element");
					writer.Write("\"><a href=\"");
					if (CMSGlobalSettings.FriendlyURL)
						writer.Write(currentChild.FriendlyFileName);
					else
						writer.Write(this.Page.ResolveUrl("~/" + currentChild.Template + ".aspx?id=" + currentChild.ID.ToString()));
					if (currentChild.PageSummary != string.Empty)
					{
						writer.Write("\" title=\"");
						writer.Write(HttpUtility.HtmlAttributeEncode(currentChild.PageSummary));
					}
					writer.Write("\" >");
					writer.WriteEncodedText(currentChild.Title);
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
