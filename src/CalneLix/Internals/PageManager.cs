/*
 * Loads every page from Content/content.xml under the CMS_SiteFilePath setting once, in a static
 * constructor, and exposes that single instance through Instance. Pages are held in an id-sorted
 * dictionary. Pages with MenuList 1 are also linked into a tree: each is attached to its parent's
 * children or, when the parent id is not loaded, added to the root list behind RootPages and
 * DefaultPageId. UpdateContent writes the dictionary back to the same file through a temporary
 * file and keeps the previous file as a timestamped backup.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Configuration;
using System.IO;

namespace CalneLix.Internals
{
    public class PageManager : IEnumerable
    {
        /// <summary>
        /// Set by the static constructor, so the XML is read the first time the class is used. A
        /// failed load then surfaces as TypeInitializationException on that use and on every later
        /// one.
        /// </summary>
        private static PageManager i_instance;
        /// <summary>
        /// Holds pages with MenuList 1 whose parent id is not loaded. It is kept unsorted and
        /// sorted on each read.
        /// </summary>
        private List<PageDefinition> i_rootPages = new List<PageDefinition>();
        private SortedDictionary<Int32, PageDefinition> i_data = new SortedDictionary<Int32, PageDefinition>();

        static PageManager()
        {
            i_instance = new PageManager();
        }

        public static PageManager Instance
        {
            get { return i_instance; }
        }

        internal PageManager()
        {
            LoadPageMap();
        }

        /// <summary>
        /// Returns the id of the default (first) page
        /// </summary>
        public Int32 DefaultPageId
        {
            get
            {
                // Sorts a copy using PageDefinition's own ordering, so the root list itself is
                // left as it is. With no root pages, indexing [0] throws IndexOutOfRangeException.
                PageDefinition[] defPages = i_rootPages.ToArray();
                Array.Sort<PageDefinition>(defPages);
                return defPages[0].ID;
            }
        }

        /// <summary>
        /// Returns the list of root pages, properly sorted
        /// </summary>
        public PageDefinition[] RootPages
        {
            get
            {
                PageDefinition[] pages = i_rootPages.ToArray();
                Array.Sort<PageDefinition>(pages);
                return pages;
            }
        }

        /// <summary>
        /// Returns the list of pages from the page-passed parameter, until one of the root pages (zero parent id)
        /// </summary>
        /// <param name="pageId">Page Id</param>
        /// <returns>Path</returns>
        public PageDefinition[] GetPagePath(Int32 pageId)
        {
            // Starts at the page and inserts each parent at the front, so the result runs from the
            // root down. For example, page 7 with parent 3, whose parent id is 0, gives [3, 7]. An
            // unknown id gives an empty array, and the walk also stops at a parent id that is not
            // loaded.
            List<PageDefinition> path = new List<PageDefinition>();
            if (i_data.ContainsKey(pageId))
            {
                path.Add(i_data[pageId]);
                while (path[0].ParentID != 0 && i_data.ContainsKey(path[0].ParentID))
                    path.Insert(0, i_data[path[0].ParentID]);
            }
            return path.ToArray();
        }

        /// <summary>
        /// Returns the first hole in the page sequence, usefull when creating a new page
        /// </summary>
        /// <returns>First hole</returns>
        public Int32 GetUnassignPageId()
        {
            // Walks the keys in ascending order until one differs from the running count. Keys 1,
            // 2 and 4 give 3, keys 1, 2 and 3 give 4, and an empty set or one starting at 2 gives
            // 1.
            Int32 id = 1;
            foreach (Int32 pageId in i_data.Keys)
            {
                if (id != pageId)
                    break;
                id++;
            }
            return id;
        }

        /// <summary>
        /// Updates content.xml file with the current PageManaget contents
        /// </summary>
        public void UpdateContent()
        {
            // Re-reading the file keeps everything outside content/pages. RemoveAll clears that
            // node's children and its attributes before the pages are rewritten. If the node is
            // absent, the file is saved back unchanged.
            XmlDocument doc = new XmlDocument();
            doc.Load(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + @"Content/content.xml");
            XmlNode pages = doc.SelectSingleNode("content/pages");
            if (pages != null)
            {
                pages.RemoveAll();
                foreach (PageDefinition page in i_data.Values)
                {
                    pages.AppendChild(CreateXmlNodeFromPage(page, doc));
                }
            }
            doc.Save(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + @"Content/content.xml.new");
            File.Replace(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + @"Content/content.xml.new", ConfigurationManager.AppSettings["CMS_SiteFilePath"] + @"Content/content.xml",
                ConfigurationManager.AppSettings["CMS_SiteFilePath"] + @"Content/content_" + DateTime.Now.ToFileTime() + ".xml");
        }

        /// <summary>
        /// Adds an element
        /// </summary>
        /// <param name="key">Element key</param>
        /// <param name="value">Element object</param>
        public void Add(Int32 key, PageDefinition value)
        {
            // This only adds to the dictionary and does not link the page into the tree or the
            // root list. A duplicate key throws ArgumentException.
            i_data.Add(key, value);
        }

        /// <summary>
        /// Removes an element
        /// </summary>
        /// <param name="key">Element key</param>
        public void Remove(Int32 key)
        {
            // Unlinks the page from its parent's children when the parent is loaded, otherwise
            // from the root list. The removed page's own children stay in the dictionary, and an
            // absent key is ignored.
            if (i_data.ContainsKey(key))
            {
                PageDefinition page = i_data[key];
                i_data.Remove(key);
                if (i_data.ContainsKey(page.ParentID))
                    i_data[page.ParentID].RemoveChild(page);
                else
                    i_rootPages.Remove(page);
            }
        }
        /// <summary>
        /// Return the element count
        /// </summary>
        public Int32 Count
        {
            get { return i_data.Count; }
        }
        /// <summary>
        /// Whether a page has the given key
        /// </summary>
        /// <param name="key">Element key</param>
        public bool ContainsKey(Int32 key)
        {
            return i_data.ContainsKey(key);
        }
        /// <summary>
        /// Return the specified element
        /// </summary>
        /// <param name="key">Element key</param>
        public PageDefinition this[Int32 key]
        {
            // An absent key throws KeyNotFoundException, so callers check ContainsKey first when
            // the id comes from outside.
            get { return i_data[key]; }
        }

        public IEnumerator GetEnumerator()
        {
            return i_data.Values.GetEnumerator();
        }

        internal void AddPageToRootPageList(PageDefinition page)
        {
            // The Contains check keeps the root list free of duplicates.
            if (!i_rootPages.Contains(page))
                i_rootPages.Add(page);
        }

        internal void RemovePageFromRootPageList(PageDefinition page)
        {
            i_rootPages.Remove(page);
        }

        private void LoadPageMap()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + @"Content/content.xml");
            XmlNodeList pages = doc.SelectNodes("content/pages/page");
            foreach (XmlNode page in pages)
            {
                PageDefinition element = new PageDefinition(page);
                // A duplicate id in the file makes Add throw, which fails the whole load.
                i_data.Add(element.ID, element);
            }
            // Linking runs after every page is loaded, so a parent is found whatever order the
            // file lists pages in. Children are attached in ascending id order. Pages with any
            // other MenuList value can be reached by id but appear in neither the tree nor the
            // root list.
            foreach (PageDefinition element in i_data.Values)
                if (element.MenuList == 1)
                    if (i_data.ContainsKey(element.ParentID))
                        i_data[element.ParentID].AddChild(element);
                    else
                        i_rootPages.Add(element);
        }

        /// <summary>
        /// Writes each page property as an attribute and Contents as a CDATA child, under the page
        /// names that LoadPageMap selects.
        /// </summary>
        private XmlElement CreateXmlNodeFromPage(PageDefinition page, XmlDocument doc)
        {
            XmlElement node = doc.CreateElement("page");
            XmlAttribute attribute = doc.CreateAttribute("id");
            attribute.InnerText = page.ID.ToString();
            node.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("parentid");
            attribute.InnerText = page.ParentID.ToString();
            node.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("title");
            attribute.InnerText = page.Title.ToString();
            node.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("pageTitle");
            attribute.InnerText = page.PageTitle.ToString();
            node.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("pageSummary");
            attribute.InnerText = page.PageSummary.ToString();
            node.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("template");
            attribute.InnerText = page.Template.ToString();
            node.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("menuOrder");
            attribute.InnerText = page.MenuOrder.ToString();
            node.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("menuList");
            attribute.InnerText = page.MenuList.ToString();
            node.Attributes.Append(attribute);
            node.AppendChild(doc.CreateCDataSection(page.Contents));
            return node;
        }
    }
}
