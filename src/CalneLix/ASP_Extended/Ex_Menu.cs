/*
 * Builds an ASP.NET Menu from the pages held by PageManager, and only on the first, non-post-back
 * request. Each page becomes an item whose text is its HTML-encoded title, whose value is its ID,
 * and whose link follows the friendly-URL setting.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using CalneLix.Internals;
using System.Collections.Generic;

namespace CalneLix.ASP_Extended
{
	public class Ex_Menu : Menu
	{
		protected override void OnPagePreLoad(object sender, EventArgs e)
		{
			base.OnPagePreLoad(sender, e);
			if (!this.Page.IsPostBack)
			{
				Dictionary<int, MenuItem> menuItems = new Dictionary<int, MenuItem>();

				foreach (PageDefinition page in PageManager.Instance)
				{
					MenuItem menuItem = new MenuItem(HttpUtility.HtmlEncode(page.Title), page.ID.ToString());
					if (CMSGlobalSettings.FriendlyURL)
						menuItem.NavigateUrl = page.FriendlyFileName;
					else
						menuItem.NavigateUrl = page.Template + ".aspx?id=" + page.ID;

					// Page IDs must be unique, because Dictionary.Add throws on a repeated key.
					menuItems.Add(page.ID, menuItem);

					// A page is nested only if its parent was enumerated earlier. Otherwise it
					// becomes a top-level item, including when its ParentID matches no page.
					if (menuItems.ContainsKey(page.ParentID))
						menuItems[page.ParentID].ChildItems.Add(menuItem);
					else
						this.Items.Add(menuItem);
				}
			}
		}
	}
}
