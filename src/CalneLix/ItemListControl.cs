/*
 * Renders the entries of one list from ListsManager as a ul: sorted by date direction, filtered
 * against the current time, capped at NumberItemsDisplayed, and laid out in the field order chosen
 * by Layout. Each field is written by one of three helper methods, so a layout is just a sequence
 * of those calls.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;

using CalneLix.Internals;

namespace CalneLix
{
	public class ItemListControl: CMSBaseControl
	{
		private int		i_listId = 0;
		/// <summary>
		/// -1 means no limit. The limit is checked only after an item is written, so 0 or any other
		/// value below 1 still shows one item.
		/// </summary>
		private int		i_numberItemsDisplayed = 5;
		private ItemListLayout	i_layout = ItemListLayout.DateThenTitle;
		private ItemsFiltering	i_itemsFilter = ItemsFiltering.DisplayAllItems;
		private string		i_noItemsMessage = string.Empty;
		private ItemSortOrder i_sortOrder = ItemSortOrder.OlderToYounger;

		public int ListId
		{
			get { return i_listId; }
			set { i_listId = value; }
		}

		public int NumberItemsDisplayed
		{
			get { return i_numberItemsDisplayed; }
			set { i_numberItemsDisplayed = value; }
		}

		public ItemListLayout Layout
		{
			get { return i_layout; }
			set { i_layout = value; }
		}

		public ItemsFiltering ItemsFilter
		{
			get { return i_itemsFilter; }
			set { i_itemsFilter = value; }
		}

		public string NoItemsMessage
		{
			get { return i_noItemsMessage; }
			set { i_noItemsMessage = value; }
		}

		public ItemSortOrder SortOrder
		{
			get { return i_sortOrder; }
			set { i_sortOrder = value; }
		}

		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			if (RenderAsDiv)
				writer.Write("<div id=\"");
			else
				writer.Write("<span id=\"");
			writer.Write(this.ID);
			writer.Write("\" class=\"item-list");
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

		public override void RenderEndTag(HtmlTextWriter writer)
		{
			if (RenderAsDiv)
				writer.Write("</div>");
			else
				writer.Write("</span>");
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			int itemsCounter = 0;
			ListEntryManager curList = ListsManager.Instance[i_listId];
			// An empty array stands in when no list is returned, so the sort below never sees
			// null.
			ListEntry[] items = curList == null ? new ListEntry[0] : curList.GetListEntries();

			if (i_sortOrder == ItemSortOrder.OlderToYounger)
				Array.Sort(items, new OlderToYoungerItemComparer());
			else
				Array.Sort(items, new YoungerToOlderItemComparer());

			// When the list is null, nothing at all is rendered between the wrapper tags, not even
			// the no-items message.
			if (curList != null)
			{
				writer.Write("<ul>");
				foreach (ListEntry currentItem in items)
				{
					// Future and past are judged against DateTime.Now. An entry whose date equals
					// the current moment passes neither of those two filters.
					if ((i_itemsFilter == ItemsFiltering.DisplayAllItems) ||
						(i_itemsFilter == ItemsFiltering.DisplayFutureItemsOnly && currentItem.Date > DateTime.Now) ||
						(i_itemsFilter == ItemsFiltering.DisplayPastItemsOnly && currentItem.Date < DateTime.Now))
					{
						writer.Write("<li class=\"");
						// itemsCounter counts written items, but the end position is checked
						// against curList.Count, the list's total entry count. A single-item list
						// gives that item both start-element and end-element.
						if (itemsCounter == 0)
							writer.Write("start-element ");
						if (itemsCounter == curList.Count - 1)
							writer.Write("end-element ");
						if (itemsCounter != 0 && itemsCounter != curList.Count - 1)
							writer.Write("inner-element");
						writer.Write("\">");

						// Each layout is built from these five checks in order. For example,
						// TitleThenDateThenDescription passes the title check, the middle date
						// check and the description check, giving title, date, description.
						if (i_layout == ItemListLayout.DateThenTitle || i_layout == ItemListLayout.DateThenTitleThenDescription || i_layout == ItemListLayout.DateThenDescription)
							AddDateValue(writer, currentItem); //we begin with the date

						if (i_layout != ItemListLayout.DescriptionThenDate && i_layout != ItemListLayout.DescriptionOnly)
							AddTitleValue(writer, currentItem);

						if (i_layout == ItemListLayout.TitleThenDateThenDescription)
							AddDateValue(writer, currentItem);

						if (i_layout != ItemListLayout.DateThenTitle && i_layout != ItemListLayout.TitleOnly && i_layout != ItemListLayout.TitleThenDate)
							AddDescriptionValue(writer, currentItem);

						if (i_layout == ItemListLayout.TitleThenDate || i_layout == ItemListLayout.DescriptionThenDate || i_layout == ItemListLayout.TitleThenDescriptionThenDate)
							AddDateValue(writer, currentItem);

						writer.Write("</li>");

						itemsCounter++;
						// Stopping here also stops filtering, so entries after the cap are never
						// examined.
						if (i_numberItemsDisplayed != -1 && itemsCounter >= i_numberItemsDisplayed)
							break;
					}
				}
				// The message is written as-is inside its own li when no entry passed the filter.
				if (itemsCounter == 0)
				{
					writer.Write("<li class=\"no-items-message-element\">");
					writer.Write(i_noItemsMessage);
					writer.Write("</li>");
				}
				writer.Write("</ul>");
			}
		}

		private void AddDescriptionValue(HtmlTextWriter writer, ListEntry entry)
		{
			writer.Write("<span class=\"list-description\">");
			// The contents are written without HTML encoding.
			writer.Write(entry.Contents);
			writer.Write("</span>");
		}

		private void AddTitleValue(HtmlTextWriter writer, ListEntry entry)
		{
			// Without a link, the title span is written bare. With a link, the anchor wraps the
			// span.
			if (entry.Link != string.Empty)
			{
				writer.Write("<a href=\"");
				writer.Write(entry.Link);
				writer.Write("\" >");
			}
			writer.Write("<span class=\"list-title\">");
			writer.Write(entry.Title);
			writer.Write("</span>");
			if (entry.Link != string.Empty)
				writer.Write("</a>");
		}

		private void AddDateValue(HtmlTextWriter writer, ListEntry entry)
		{
			writer.Write("<span class=\"list-date\">");
			// ToShortDateString follows the current thread culture, so the date format varies with
			// the server or request culture.
			writer.Write(entry.Date.ToShortDateString());
			writer.Write("</span>");
		}
	}
}
