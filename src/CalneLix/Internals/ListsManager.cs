using System.Collections.Generic;
using System.Xml;
using System.Configuration;

namespace CalneLix.Internals
{
    /// <summary>
    /// ListsManager is a manager of all the lists used. it represents a dictionary of ListEntriesManager
    /// </summary>
    public class ListsManager : System.Collections.IEnumerable
    {
        private static ListsManager i_instance;

        /// <summary>
        /// As with the guest book, the content file is read once here, and a failure makes every
        /// later use of Instance throw.
        /// </summary>
        static ListsManager()
        {
            i_instance = new ListsManager();
        }

        /// <summary>
        /// Singleton instance of the ListsManager
        /// </summary>
        public static ListsManager Instance
        {
            get { return i_instance; }
        }

        private System.Collections.Generic.SortedDictionary<int, ListEntryManager> i_data = new SortedDictionary<int, ListEntryManager>();
        private int i_maxKeyValue = 0;

        internal ListsManager()
        {
            LoadLists();
        }

        /// <summary>
        /// Obtains the next unique identifier to be used for a new list entry definition
        /// </summary>
        /// <returns></returns>
        public int GetNextListId()
        {
            // With list ids 1 and 4 loaded, this returns 5. The id is only reserved once Add is
            // called.
            return i_maxKeyValue + 1;
        }

        /// <summary>
        /// Updates the content of the managed site by inserting an entire list definition
        /// </summary>
        public void UpdateContent()
        {
            // Only the lists node is rebuilt; the rest of the file is kept as loaded.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml");
            XmlNode node = doc.SelectSingleNode("content/lists");
            if (node != null)
            {
                node.RemoveAll();
                foreach (ListEntryManager list in i_data.Values)
                {
                    node.AppendChild(list.CreateXmlNodeFromList(doc));
                }
            }
            // Saves to a .new file and then swaps it in with File.Replace, so a failed save leaves
            // content.xml as it was. The null argument means no backup copy is kept, and
            // File.Replace requires content.xml to exist.
            doc.Save(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml.new");
            System.IO.File.Replace(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml.new", ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml", null);
        }

        /// <summary>
        /// Adds a new entry to the dictionary
        /// </summary>
        /// <param name="key">The numerical value of the new entry</param>
        /// <param name="value">The instance of the class being added</param>
        public void Add(int key, ListEntryManager value)
        {
            if (i_maxKeyValue < key)
                i_maxKeyValue = key;
            i_data.Add(key, value);
        }

        /// <summary>
        /// Removes an item from the list based on a given key being requested
        /// </summary>
        /// <param name="key"></param>
        public void Remove(int key)
        {
            // Unknown keys are ignored, and the max key is not lowered.
            if (i_data.ContainsKey(key))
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
        public ListEntryManager this[int key]
        {
            // Returns null for an unknown id instead of throwing. RSSOutputControl checks for
            // this.
            get { return i_data.ContainsKey(key) ? i_data[key] : null; }
        }

        /// <summary>
        /// Returns an enumerator of the current list of page entries
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return i_data.Values.GetEnumerator();
        }

        private void LoadLists()
        {
            XmlDocument doc = new XmlDocument();
            // No resolver, so external DTDs and entities are not fetched.
            doc.XmlResolver = null;
            doc.Load(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml");
            XmlNodeList nodes = doc.SelectNodes("content/lists/list");
            foreach (XmlNode node in nodes)
            {
                ListEntryManager list = new ListEntryManager(node);
                Add(list.ID, list);
            }
        }
    }
}
