namespace CalneLix.Internals
{
    /// <summary>
    /// SectionDefinition represents a section of the content to be output on screen
    /// </summary>
    public class SectionDefinition
    {
        private int i_id = 0;
        private string i_title = string.Empty;
        private string i_contents = string.Empty;

        /// <summary>
        /// Default constructor
        /// </summary>
        public SectionDefinition()
        {
        }

        /// <summary>
        /// Sectioon parser
        /// </summary>
        /// <param name="node">The node representing the section</param>
        internal SectionDefinition(System.Xml.XmlNode node)
        {
            // The id and title attributes are required. A missing one makes InnerText throw, and a
            // non-numeric id makes int.Parse throw.
            i_id = int.Parse(node.Attributes["id"].InnerText);
            i_title = node.Attributes["title"].InnerText;

            // A leading CDATA child is used as is. Otherwise all text of the node is joined, and a
            // node with no children gives an empty string.
            System.Xml.XmlNode contentNode = node.ChildNodes[0];
            if (contentNode is System.Xml.XmlCDataSection)
                i_contents = contentNode.Value;
            else
                i_contents = node.InnerText;
        }

        /// <summary>
        /// Unique identifier of the section
        /// </summary>
        public int ID
        {
            get { return i_id; }
            set { i_id = value; }
        }

        /// <summary>
        /// Title of the section
        /// </summary>
        public string Title
        {
            get { return i_title; }
            set { i_title = value; }
        }

        /// <summary>
        /// Contents of the secion
        /// </summary>
        public string Contents
        {
            get { return i_contents; }
            set { i_contents = value; }
        }

        /// <summary>
        /// Overridden output method  displaying the contents of the section as output
        /// </summary>
        /// <returns>The conetnts of the section</returns>
        public override string ToString()
        {
            return Contents;
        }
    }
}
