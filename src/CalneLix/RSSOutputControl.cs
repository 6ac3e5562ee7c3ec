/*
 * Writes an RSS 2.0 document, built with XmlDocument, for the list whose id is in the query
 * string. It holds a channel with the list's title, the folder URL and the list's description,
 * then one item per entry of that list. The begin and end tags are empty, so the control outputs
 * only the feed markup. Any exception, such as from a missing or non-numeric id, is swallowed and
 * leaves the output empty, as does an unknown id.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CalneLix
{
    /// <summary>
    /// A web control designed to provide rss xml for a given list
    /// </summary>
    public class RSSOutputControl : WebControl
    {
        /// <summary>
        /// Output method for rendering an XML document of an RSS feed of a list
        /// </summary>
        /// <param name="writer">The output writer</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            string id_string = this.Page.Request.QueryString["id"];
            try
            {
                int lastIndex =this.Page.Request.Url.AbsoluteUri.LastIndexOf("/");
                string server_root = this.Page.Request.Url.AbsoluteUri.Substring(0,lastIndex+1);

                int id = int.Parse(id_string);
                // The indexer returns null for an unknown id, so nothing is written.
                Internals.ListEntryManager lem = Internals.ListsManager.Instance[id];
                if (lem != null)
                {
                    System.Xml.XmlDocument rss = new System.Xml.XmlDocument();
                    System.Xml.XmlNode root = rss.CreateElement("rss");
                    rss.AppendChild(root);
                    System.Xml.XmlAttribute versionAtt = rss.CreateAttribute("version");
                    versionAtt.InnerText = "2.0";
                    root.Attributes.Append(versionAtt);

                    System.Xml.XmlNode channel = rss.CreateElement("channel");
                    root.AppendChild(channel);

                    System.Xml.XmlNode element = rss.CreateElement("title");
                    element.InnerText = lem.Title;
                    channel.AppendChild(element);
                    
                    element = rss.CreateElement("link");
                    element.InnerText = server_root;
                    channel.AppendChild(element);
                    
                    element = rss.CreateElement("description");
                    element.InnerText = lem.Description;
                    channel.AppendChild(element);

                    System.Xml.XmlNode itemNode;
                    foreach (Internals.ListEntry le in lem)
                    {
                        itemNode = rss.CreateElement("item");
                        channel.AppendChild(itemNode);
                        element = rss.CreateElement("title");
                        element.InnerText = le.Title;
                        itemNode.AppendChild(element);
                        element = rss.CreateElement("description");
                        element.InnerText = le.Contents;
                        itemNode.AppendChild(element);
                        element = rss.CreateElement("pubDate");
                        // Converted to UTC and written with the "r" pattern, the RFC 1123 form
                        // that RSS uses for pubDate.
                        element.InnerText = le.Date.ToUniversalTime().ToString("r");
                        itemNode.AppendChild(element);
                        element = rss.CreateElement("link");
                        // Entry links are appended to the folder URL, so they are read as relative
                        // to it.
                        element.InnerText = server_root + le.Link;
                        itemNode.AppendChild(element);
                    }

                    // No XML declaration node is created, so the output starts at the rss element.
                    writer.WriteLine(rss.InnerXml);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Overridden method for outputing the begin tag
        /// </summary>
        /// <param name="writer">The output writer</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Overridden method for outputing the end tag
        /// </summary>
        /// <param name="writer">The output writer</param>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }
    }
}
