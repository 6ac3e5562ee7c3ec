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
				Dictionary<int, MenuItem> MItems = new Dictionary<int, MenuItem>();

				foreach (PageDefinition page in PageManager.Instance)
				{
					MenuItem curMItem = new MenuItem(HttpUtility.HtmlEncode(page.Title), page.ID.ToString());
					if (CMSGlobalSettings.FriendlyURL == true)
						curMItem.NavigateUrl = page.FriendlyFileName;
					else
						curMItem.NavigateUrl = page.Template + ".aspx?id=" + page.ID;

					MItems.Add(page.ID, curMItem);

					if (MItems.ContainsKey(page.ParentID))
						MItems[page.ParentID].ChildItems.Add(curMItem);
					else
						this.Items.Add(curMItem);
				}
			}
		}
	}
}
