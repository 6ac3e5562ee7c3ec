/*
 * Holds one guest-book entry and can build itself from an "entry" XML element. The id and date
 * attributes are parsed only when non-empty, author and email are copied, and the text comes from
 * a leading CDATA child or else from the element's whole inner text. The defaults are id 0, the
 * time of construction, and empty strings.
 */
using System;
using System.Xml;

namespace CalneLix.Internals
{
    public class GuestBookEntry
    {
        private Int32 i_id = 0;
        public Int32 ID
        {
            get { return i_id; }
            set { i_id = value; }
        }

        /// <summary>
        /// Defaults to the moment the object is built, and keeps that value when the XML date
        /// attribute is empty.
        /// </summary>
        private DateTime i_date = DateTime.Now;
        public DateTime Date
        {
            get { return i_date; }
            set { i_date = value; }
        }

        private String i_author = String.Empty;
        public String Author
        {
            get { return i_author; }
            set { i_author = value; }
        }

        private String i_email = String.Empty;
        public String Email
        {
            get { return i_email; }
            set { i_email = value; }
        }

        private String i_contents = String.Empty;
        public String Contents
        {
            get { return i_contents; }
            set { i_contents = value; }
        }

        public GuestBookEntry()
        {
        }

        internal GuestBookEntry(XmlNode node)
        {
            // Any other element name throws a plain Exception. The id, date, author and email
            // attributes must all be present, because a missing one makes Attributes return null
            // and the InnerText access throws.
            if (node.Name == "entry")
            {
                if (node.Attributes["id"].InnerText != String.Empty)
                    i_id = Int32.Parse(node.Attributes["id"].InnerText);
                if (node.Attributes["date"].InnerText != String.Empty)
                    i_date = DateTime.Parse(node.Attributes["date"].InnerText);
                i_author = node.Attributes["author"].InnerText;
                i_email = node.Attributes["email"].InnerText;
                // Only the first child is checked. For example, <entry><![CDATA[Hi]]></entry>
                // gives "Hi". An element with no children gets a null first child and ends up with
                // empty contents.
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
