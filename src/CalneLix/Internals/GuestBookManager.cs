using System.Collections.Generic;
using System.Xml;
using System.Configuration;

namespace CalneLix.Internals
{
    /// <summary>
    /// Managr of all the messages of a guest book
    /// </summary>
    public class GuestBookManager : System.Collections.IEnumerable
    {
        private static GuestBookManager i_instance;

        /// <summary>
        /// The static constructor reads the content file once. If that fails, the type initializer
        /// fails and every later use of Instance throws.
        /// </summary>
        static GuestBookManager()
        {
            i_instance = new GuestBookManager();
        }

        /// <summary>
        /// Singleton instance of the manager
        /// </summary>
        public static GuestBookManager Instance
        {
            get { return i_instance; }
        }

        private System.Collections.Generic.SortedDictionary<int, GuestBookEntry> i_data = new SortedDictionary<int,GuestBookEntry>();
        /// <summary>
        /// Highest key ever added. Remove never lowers it, so removed ids are not reused.
        /// </summary>
        private int i_maxKeyValue = 0;

        internal GuestBookManager()
        {
            LoadMessageLists();
        }

        /// <summary>
        /// Returns the identifier of the next message entry to be used
        /// </summary>
        /// <returns></returns>
        public int GetNextMessageId()
        {
            // With keys 1, 2 and 7 loaded, this returns 8. The id is not reserved: two calls
            // without an Add in between return the same value.
            return i_maxKeyValue + 1;
        }

        /// <summary>
        /// Updates the content of the website by inserting the entire collection of current messags in the guest book
        /// </summary>
        public void UpdateContent()
        {
            // Loads the current file so that other sections are kept; only the entries node is
            // replaced. If that node is absent, the file is saved back with the same content.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml");
            XmlNode node = doc.SelectSingleNode("content/guestbook/entries");
            if (node != null)
            {
                // RemoveAll also drops any attributes of the entries node.
                node.RemoveAll();
                foreach (GuestBookEntry entry in i_data.Values)
                {
                    node.AppendChild(CreateXmlNodeFromEntry(entry, doc));
                }
            }
            doc.Save(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml");
        }

        /// <summary>
        /// Adds a new entry to the dictionary
        /// </summary>
        /// <param name="key">The numerical value of the new entry</param>
        /// <param name="value">The instance of the class being added</param>
        public void Add(int key, GuestBookEntry value)
        {
            if (i_maxKeyValue < key)
                i_maxKeyValue = key;
            // SortedDictionary.Add throws on an existing key, so a duplicate id in the file stops
            // loading.
            i_data.Add(key, value);
        }

        /// <summary>
        /// Removes an item from the list based on a given key being requested
        /// </summary>
        /// <param name="key"></param>
        public void Remove(int key)
        {
            // The indexer throws KeyNotFoundException for an unknown key, so removing a missing id
            // fails.
            GuestBookEntry entry = i_data[key];
            i_data.Remove(key);
        }

        /// <summary>
        /// Counts the number of elemetns currently listed in the manager
        /// </summary>
        public int Count
        {
            get { return i_data.Count; }
        }

        /// <summary>
        /// Accessor properties to obtain a specific list based on its key
        /// </summary>
        /// <param name="key">Key of the class being obtained</param>
        /// <returns></returns>
        public GuestBookEntry this[int key]
        {
            get { return i_data[key]; }
        }

        /// <summary>
        /// Returns an enumerator of the current list of page entries
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return i_data.Values.GetEnumerator();
        }

        private XmlNode CreateXmlNodeFromEntry(GuestBookEntry entry, XmlDocument doc)
        {
            XmlElement node = doc.CreateElement("entry");

            XmlAttribute att = doc.CreateAttribute("id");
            att.InnerText = entry.ID.ToString();
            node.Attributes.Append(att);

            att = doc.CreateAttribute("author");
            att.InnerText = entry.Author;
            node.Attributes.Append(att);

            att = doc.CreateAttribute("date");
            // Only the date part is stored, in the current culture's short format.
            att.InnerText = entry.Date.ToShortDateString();
            node.Attributes.Append(att);

            att = doc.CreateAttribute("email");
            att.InnerText = entry.Email;
            node.Attributes.Append(att);

            // Contents are stored as a CDATA child, not as an attribute.
            node.AppendChild(doc.CreateCDataSection(entry.Contents));

            return node;
        }

        private void LoadMessageLists()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            doc.XmlResolver = null;
            doc.Load(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml");
            XmlNodeList nodes = doc.SelectNodes("content/guestbook/entries/entry");
            foreach (XmlNode node in nodes)
            {
                GuestBookEntry gbe = new GuestBookEntry(node);
                Add(gbe.ID, gbe);
            }
        }
    }
}
