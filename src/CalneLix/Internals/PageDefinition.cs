/*
 * Holds a page record parsed from a "page" XML element: SectionDefinition reads the id, title and
 * contents, and this class adds the page's place in the site menu tree. The ParentID and MenuList
 * setters keep that tree in step. A page with MenuList 1 sits either in the PageManager root list
 * or in its parent's children, and moving it updates both sides. FriendlyFileName is built lazily
 * from the parent titles and cleared whenever the parent or menu changes, and Children come back
 * sorted by MenuOrder through CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace CalneLix.Internals
{
    /// <summary>
    /// Represents a definition of a page.
    /// Page is represented by  list of sections and pages belonging to its structure
    /// </summary>
    public class PageDefinition : SectionDefinition, IComparable<PageDefinition>
    {
        /// <summary>
        /// Empty means not yet generated; the getter fills it on first use.
        /// </summary>
        private string i_friendlyFileName = string.Empty;
        private string i_pageTitle = string.Empty;
        private string i_pageSummary = string.Empty;
        /// <summary>
        /// 0 means no parent, that is, a root page.
        /// </summary>
        private int i_parentId = 0;
        /// <summary>
        /// The setters treat 1 as shown in the menu tree and 0 as hidden.
        /// </summary>
        private int i_menuList = 0;
        /// <summary>
        /// Pages without a menuOrder value sort after pages that set a smaller one.
        /// </summary>
        private int i_menuOrder = 9999;
        private string i_template = string.Empty;
        /// <summary>
        /// Filled only through AddChild and RemoveChild, which the setters call for pages shown in
        /// the menu.
        /// </summary>
        private List<PageDefinition> i_children = new List<PageDefinition>();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PageDefinition()
            : base()
        {
        }

        /// <summary>
        /// Page parser
        /// </summary>
        /// <param name="node">Node representation of the page</param>
        internal PageDefinition(XmlNode node):base(node)
        {
            // Any other element name throws. pageTitle and pageSummary are optional; parentid,
            // menuOrder, menuList and template must be present as attributes, and the numeric ones
            // keep their defaults when empty.
            if (node.Name == "page")
            {
                if (node.Attributes["pageTitle"] != null && node.Attributes["pageTitle"].InnerText != string.Empty)
                    i_pageTitle = node.Attributes["pageTitle"].InnerText;
                if (node.Attributes["pageSummary"] != null && node.Attributes["pageSummary"].InnerText != string.Empty)
                    i_pageSummary = node.Attributes["pageSummary"].InnerText;
                if (node.Attributes["parentid"].InnerText != string.Empty)
                    i_parentId = int.Parse(node.Attributes["parentid"].InnerText);
                if (node.Attributes["menuOrder"].InnerText != string.Empty)
                    i_menuOrder = int.Parse(node.Attributes["menuOrder"].InnerText);
                if (node.Attributes["menuList"].InnerText != string.Empty)
                    i_menuList = int.Parse(node.Attributes["menuList"].InnerText);

                i_template = node.Attributes["template"].InnerText;
            }
            else
                throw new Exception();
        }


        /// <summary>
        /// The Title of the page, as displayed in the title of the browser window
        /// </summary>
        public string PageTitle
        {
            get { return i_pageTitle; }
            set { i_pageTitle = value; }
        }

        /// <summary>
        /// The friendly filename of the page
        /// </summary>
        public string FriendlyFileName
        {
            get
            {
                // Example: BaseFolder "/", a parent titled "About Us" and the title "Our Team!"
                // give "/about-us/our-team.aspx".
                if( i_friendlyFileName == string.Empty )
                {
                    i_friendlyFileName = GenerateFriendlyFilePath() + ".aspx";
                }
                return i_friendlyFileName;
            }
        }

        /// <summary>
        /// The page summary to be used as description of the page
        /// </summary>
        public string PageSummary
        {
            get { return i_pageSummary; }
            set { i_pageSummary = value; }
        }

        /// <summary>
        /// The identifier of the parent page
        /// </summary>
        public int ParentID
        {
            get { return i_parentId; }
            set 
            {
                if (i_parentId != value)
                {
                    // First detaches the page from where it sits now: from the root list when it
                    // has no parent or the parent is unknown, otherwise from the parent's
                    // children.
                    if (i_parentId == 0 || !PageManager.Instance.ContainsKey(i_parentId))
                        PageManager.Instance.RemovePageFromRootPageList(this);
                    else
                        PageManager.Instance[i_parentId].RemoveChild(this);

                    // Re-attaches only pages shown in the menu: to the root list for parent 0, or
                    // to the new parent's children.
                    if (i_menuList == 1)
                        if (value == 0)
                            PageManager.Instance.AddPageToRootPageList(this);
                        else
                            PageManager.Instance[value].AddChild(this);

                    i_parentId = value;
                    // Forces the friendly path to be regenerated under the new parent.
                    i_friendlyFileName = string.Empty;
                }
          }
        }

        /// <summary>
        /// THe template of the page
        /// </summary>
        public string Template
        {
            get { return i_template; }
            set { i_template = value; }
        }

        /// <summary>
        /// The order of the menu entry of the page
        /// </summary>
        public int MenuOrder
        {
            get { return i_menuOrder; }
            set { i_menuOrder = value; }
        }

        /// <summary>
        /// The menu in which the page should appear
        /// </summary>
        public int MenuList
        {
            get { return i_menuList; }
            set
            {
                if (i_menuList != value)
                {
                    // Only a switch between 0 and 1 moves the page in the tree; any other value is
                    // stored without touching it.
                    if (i_menuList == 0 && value == 1)
                    {
                        if (i_parentId == 0 || !PageManager.Instance.ContainsKey(i_parentId))
                            PageManager.Instance.AddPageToRootPageList(this);
                        else
                            PageManager.Instance[i_parentId].AddChild(this);
                    }
                    else if (i_menuList == 1 && value == 0)
                    {
                        if (i_parentId == 0 || !PageManager.Instance.ContainsKey(i_parentId))
                            PageManager.Instance.RemovePageFromRootPageList(this);
                        else
                            PageManager.Instance[i_parentId].RemoveChild(this);
                    }
                    i_menuList = value;
                    i_friendlyFileName = string.Empty;
                }
            }
        }

        public PageDefinition[] Children
        {
            get
            {
                // Sorting a copy leaves the stored order untouched, and each read sorts afresh by
                // MenuOrder.
                PageDefinition[] children = i_children.ToArray();
                Array.Sort(children);
                return children;
            }
        }

        internal void AddChild(PageDefinition child)
        {
            // The Contains check keeps a page from being listed twice under one parent.
            if (!i_children.Contains(child))
                i_children.Add(child);
        }

        internal void RemoveChild(PageDefinition child)
        {
            if (i_children.Contains(child))
                i_children.Remove(child);
        }

        public int CompareTo(PageDefinition other)
        {
            // Returns the difference of menu orders: 10 against 20 gives -10, so the page with 10
            // comes first.
            return this.MenuOrder - other.MenuOrder;
        }

        private string GenerateFriendlyFilePath()
        {
            return CMSGlobalSettings.BaseFolder + GenerateFriendlyFilePathElement(this) + GenerateFriendlyName( this.Title );
        }

        private string GenerateFriendlyFilePathElement(PageDefinition page)
        {
            string page_path = string.Empty;
            // Recurses up the parent chain, prepending each ancestor's friendly title and a '/',
            // and stops at a page with parent 0 or a parent not in the manager.
            if (page.ParentID != 0 && PageManager.Instance.ContainsKey(page.ParentID))
            {
                PageDefinition parent = PageManager.Instance[page.ParentID];
                page_path = GenerateFriendlyFilePathElement(parent) + GenerateFriendlyName(parent.Title) + "/";
            }
            return page_path;
        }

        private string GenerateFriendlyName(string title)
        {
            // Lowercases, then walks backwards so RemoveAt does not shift characters still to be
            // visited. Each whitespace character becomes '-' and every other non-letter, non-digit
            // is dropped: "Our Team!" becomes "our-team", and two spaces give two dashes.
            List<char> characters = new List<char>(title.ToLower().ToCharArray());
            for (int i = characters.Count - 1; i > -1; i--)
            {
                if (!char.IsLetterOrDigit(characters[i]))
                {
                    if (char.IsWhiteSpace(characters[i]))
                        characters[i] = '-';
                    else
                        characters.RemoveAt(i);
                }
            }
            return new string(characters.ToArray());
        }
    }
}
