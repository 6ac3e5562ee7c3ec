/*
 * Keeps a single, process-wide, in-memory map of content sections keyed by ID, filled at type
 * initialization from the sections in Content/content.xml under the CMS_SiteFilePath setting. Add
 * and Remove change only memory; UpdateContent writes the whole map back to the file. Because the
 * map is a SortedDictionary, enumeration, ID allocation and the saved file all follow ascending ID
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Configuration;
using System.IO;

namespace CalneLix.Internals
{
	public class SectionManager : IEnumerable
	{
		//singleton object
		private static SectionManager i_instance;
		/// <summary>
		/// Sorted by key, so GetUnassignSectionId can scan IDs in ascending order.
		/// </summary>
		private SortedDictionary<int, SectionDefinition> i_data = new SortedDictionary<int, SectionDefinition>();

		static SectionManager()
		{
			i_instance = new SectionManager();
		}

		//Singleton instance accessor
		public static SectionManager Instance
		{
			get {return i_instance;}
		}


		internal SectionManager()
		{
			LoadSectionMap();
		}

		//public methods
		public int GetUnassignSectionId()
		{
			// Returns the first gap counting up from 1. With keys 1, 2, 4 the scan reaches 4 while
			// Id is 3 and returns 3. With keys 2, 3 it stops at once and returns 1. An empty map
			// gives 1.
			int Id = 1;

			//
			// Iterate through section IDs until we find one that's unassigned
			//
			foreach (int key in i_data.Keys)
				if (Id == key)
					Id++;
				else
					break;

			return Id;
		}

		public void UpdateContent()
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml");

			string fileName = ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml";

			XmlNode sectionsNode = xmlDoc.SelectSingleNode("content/sections");

			if (sectionsNode != null)
			{
				// RemoveAll clears the sections element's children and attributes, and the loop
				// then rebuilds the children from memory. If no sections element exists, the file
				// is saved back without section changes.
				sectionsNode.RemoveAll();

				foreach (SectionDefinition curSec in i_data.Values)
					sectionsNode.AppendChild(CreateXmlNodeFromSection(curSec, xmlDoc));
			}

			// The new content is written to a side file first, and File.Replace then swaps it in.
			// The previous file is kept as a backup whose name includes the current file time.
			xmlDoc.Save(fileName + ".new");
			File.Replace(fileName + ".new", fileName, ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content_" + DateTime.Now.ToFileTime() + ".xml");

		}

		/// <summary>
		/// Throws on a duplicate key, as SortedDictionary.Add does.
		/// </summary>
		public void Add(int key, SectionDefinition value)
		{
			i_data.Add(key, value);
		}

		/// <summary>
		/// A missing key is ignored rather than treated as an error.
		/// </summary>
		public void Remove(int key)
		{
			if (i_data.ContainsKey(key))
				i_data.Remove(key);
		}

		public int Count
		{
			get {return i_data.Count;}
		}

		public SectionDefinition this[int key]
		{
			// A missing key throws KeyNotFoundException.
			get {return i_data[key];}
		}

		public IEnumerator GetEnumerator()
		{
			return i_data.Values.GetEnumerator();
		}


		private void LoadSectionMap()
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(ConfigurationManager.AppSettings["CMS_SiteFilePath"] + "Content/content.xml");

			XmlNodeList nodes = xmlDoc.SelectNodes("content/sections/section");

			// A duplicate section ID in the XML makes Add throw here, which fails the static
			// initialization of the whole type.
			foreach (XmlNode sectionNode in nodes)
			{
				SectionDefinition section = new SectionDefinition(sectionNode);
				Add(section.ID, section);
			}
		}

		private XmlElement CreateXmlNodeFromSection(SectionDefinition section, XmlDocument doc)
		{
			// Writes the id and title as attributes and the contents as a CDATA child, the shape
			// LoadSectionMap reads back through SectionDefinition.
			XmlElement newNode = doc.CreateElement("section");

			XmlAttribute newAtt = doc.CreateAttribute("id");
			newAtt.InnerText = section.ID.ToString();

			newNode.Attributes.Append(newAtt);

			newAtt = doc.CreateAttribute("title");
			newAtt.InnerText = section.Title.ToString();

			newNode.Attributes.Append(newAtt);

			newNode.AppendChild(doc.CreateCDataSection(section.Contents));

			return newNode;
		}
	}
}
