namespace CalneLix
{
	/// <summary>
	/// Each name lists the fields shown for an item, top to bottom. Members are numbered by
	/// position, so inserting one renumbers those that follow.
	/// </summary>
	public enum ItemListLayout
	{
		/// <summary>
		/// Date,
		/// description
		/// </summary>
		DateThenDescription,
		/// <summary>
		/// Date
		/// Title
		/// </summary>
		DateThenTitle,
		/// <summary>
		/// Date,
		/// Title
		/// Description
		/// </summary>
		DateThenTitleThenDescription,
		/// <summary>
		/// Description
		/// </summary>
		DescriptionOnly,
		/// <summary>
		/// Description,
		/// Date
		/// </summary>
		DescriptionThenDate,
		/// <summary>
		/// Title
		/// Date
		/// </summary>
		TitleThenDate,
		/// <summary>
		/// Title
		/// Date
		/// Description
		/// </summary>
		TitleThenDateThenDescription,
		/// <summary>
		/// Title
		/// Description
		/// </summary>
		TitleThenDescription,
		/// <summary>
		/// Title,
		/// Description
		/// Date
		/// </summary>
		TitleThenDescriptionThenDate,
		/// <summary>
		/// Title
		/// </summary>
		TitleOnly
	}

	public enum ItemsFiltering
	{
		DisplayAllItems,
		DisplayFutureItemsOnly,
		DisplayPastItemsOnly
	}

	public enum ItemSortOrder
	{
		OlderToYounger,
		YoungerToOlder
	}
}
