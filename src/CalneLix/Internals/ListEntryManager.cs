/*
 * Keeps a titled list of ListEntry items keyed by integer id, and converts the whole list to and
 * from a "list" XML element with an "items" child holding one "item" per entry. i_maxKeyValue
 * tracks the highest key seen, so Add(value) can hand out the next id. Loading from XML goes
 * through Add(key, value), so ids read from the file raise that counter too. Enumeration,
 * GetListEntries and serialisation all walk the entries in ascending id.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;

namespace CalneLix.Internals
{
    public class ListEntryManager : IEnumerable
    {
        private Int32 i_id = 0;

        public Int32 ID
        {
            get { return i_id; }
            set { i_id = value; }
        }

        private String i_title = String.Empty;

        public String Title
        {
            get { return i_title; }
            set { i_title = value; }
        }

        private String i_description = String.Empty;

        public String Description
        {
            get { return i_description; }
            set { i_description = value; }
        }

        /// <summary>
        /// Sorted by key, so entries come out in ascending id whatever order they were added in.
        /// </summary>
        private SortedDictionary<Int32, ListEntry> i_data = new SortedDictionary<Int32, ListEntry>();
        /// <summary>
        /// Only ever raised, never lowered by Remove, so Add(value) does not reuse removed ids. For
        /// example, with keys 1, 2 and 3, after Remove(3) the next Add(value) gets 4.
        /// </summary>
        private int i_maxKeyValue = 0;

        public ListEntryManager()
        {
        }

        internal ListEntryManager(XmlNode node)
        {
            if (node.Name == "list")
            {
                // An empty id leaves the list id at 0. The title attribute must exist, while
                // description is optional.
                if (node.Attributes["id"].InnerText != String.Empty)
                    i_id = Int32.Parse(node.Attributes["id"].InnerText);
                i_title = node.Attributes["title"].InnerText;
                if (node.Attributes["description"] != null)
                    i_description = node.Attributes["description"].InnerText;
                CreateListEntries(node);
            }
            else
                throw new Exception();
        }

        public void Add(ListEntry value)
        {
            // The counter is at least every existing key, so the incremented value is always free.
            // The entry's own ID is overwritten with the new key.
            i_maxKeyValue++;
            i_data.Add(i_maxKeyValue, value);
            value.ID = i_maxKeyValue;
        }

        /// <summary>
        /// Adds an element
        /// </summary>
        /// <param name="key">Element key</param>
        /// <param name="value">ListEntry object</param>
        public void Add(Int32 key, ListEntry value)
        {
            // Raising the counter here keeps later Add(value) calls above this key; for example,
            // loading items 2 and 5 makes the next automatic id 6. The entry's ID is not changed,
            // and a key already present makes SortedDictionary.Add throw ArgumentException.
            if (i_maxKeyValue < key)
                i_maxKeyValue = key;
            i_data.Add(key, value);
        }
        /// <summary>
        /// Removes an element
        /// </summary>
        /// <param name="key">Element key</param>
        public void Remove(Int32 key)
        {
            // Removing an absent key does nothing.
            if (i_data.ContainsKey(key))
                i_data.Remove(key);
        }
        /// <summary>
        /// Return the element count
        /// </summary>
        public Int32 Count
        {
            get { return i_data.Count; }
        }
        /// <summary>
        /// Return the specified element
        /// </summary>
        /// <param name="key">Element key</param>
        public ListEntry this[Int32 key]
        {
            // An absent key throws KeyNotFoundException.
            get { return i_data[key]; }
        }

        public IEnumerator GetEnumerator()
        {
            return i_data.Values.GetEnumerator();
        }

        public ListEntry[] GetListEntries()
        {
            // Returns a new array in ascending id order; the array holds the same ListEntry
            // objects the manager keeps.
            ListEntry[] entries = new ListEntry[i_data.Count];
            i_data.Values.CopyTo(entries, 0);
            return entries;
        }

        internal XmlNode CreateXmlNodeFromList(XmlDocument doc)
        {
            // The nodes are created by the doc passed in, so the result can only be appended to
            // that document.
            XmlElement list = doc.CreateElement("list");
            XmlElement items = doc.CreateElement("items");
            XmlAttribute attribute = doc.CreateAttribute("id");
            attribute.InnerText = ID.ToString();
            list.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("title");
            attribute.InnerText = Title;
            list.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("description");
            attribute.InnerText = Description;
            list.Attributes.Append(attribute);
            foreach (ListEntry entry in i_data.Values)
            {
                items.AppendChild(CreateXmlNodeFromEntry(entry, doc));
            }
            list.AppendChild(items);
            return list;
        }

        private XmlNode CreateXmlNodeFromEntry(ListEntry entry, XmlDocument doc)
        {
            XmlElement item = doc.CreateElement("item");
            XmlAttribute attribute = doc.CreateAttribute("id");
            attribute.InnerText = entry.ID.ToString();
            item.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("title");
            attribute.InnerText = entry.Title;
            item.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("date");
            // ToShortDateString drops the time of day and follows the current culture, and
            // ListEntry reads the value back with DateTime.Parse, so only the day survives a round
            // trip.
            attribute.InnerText = entry.Date.ToShortDateString();
            item.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("link");
            attribute.InnerText = entry.Link;
            item.Attributes.Append(attribute);
            // Contents go in a CDATA first child, which is the form ListEntry(XmlNode) checks
            // first when reading.
            item.AppendChild(doc.CreateCDataSection(entry.Contents));
            return item;
        }

        private void CreateListEntries(XmlNode node)
        {
            // The relative path picks only item elements inside an items element directly under
            // this list node.
            XmlNodeList items = node.SelectNodes("items/item");
            foreach (XmlNode entry in items)
            {
                ListEntry element = new ListEntry(entry);
                // The id stored in the XML becomes the key, so an item with an empty id gets key
                // 0, and two items with the same id throw.
                Add(element.ID, element);
            }
        }
    }

    /// <summary>
    /// One dated list item with a link, title and contents. It can be built empty or from an "item"
    /// element, which must carry id, date, link and title attributes. Its text is read from a
    /// leading CDATA child or else from the element's inner text.
    /// </summary>
    public class ListEntry
    {
        private Int32 i_id = 0;
        public Int32 ID
        {
            get { return i_id; }
            set { i_id = value; }
        }

        private DateTime i_date = DateTime.Now;
        public DateTime Date
        {
            get { return i_date; }
            set { i_date = value; }
        }

        private String i_link = String.Empty;
        public String Link
        {
            get { return i_link; }
            set { i_link = value; }
        }

        private String i_title = String.Empty;
        public String Title
        {
            get { return i_title; }
            set { i_title = value; }
        }

        private String i_contents = String.Empty;
        public String Contents
        {
            get { return i_contents; }
            set { i_contents = value; }
        }

        public ListEntry()
        {
        }

        internal ListEntry(XmlNode node)
        {
            if (node.Name == "item")
            {
                if (node.Attributes["id"].InnerText != String.Empty)
                    i_id = Int32.Parse(node.Attributes["id"].InnerText);
                if (node.Attributes["date"].InnerText != String.Empty)
                    i_date = DateTime.Parse(node.Attributes["date"].InnerText);
                i_link = node.Attributes["link"].InnerText;
                i_title = node.Attributes["title"].InnerText;
                XmlNode contentNode = node.ChildNodes[0];
                if (contentNode is XmlCDataSection)
                    i_contents = contentNode.Value;
                else
                    i_contents = node.InnerText;
            }
            else
                throw new Exception();
        }
    }
}
