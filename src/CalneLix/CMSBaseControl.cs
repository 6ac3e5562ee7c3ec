using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CalneLix
{
    /// <summary>
    /// Abstract base class for all web controsl and custom controls
    /// </summary>
    public abstract class CMSBaseControl : WebControl
    {
        private string i_contentControlId = string.Empty;
        private string i_baseUrlPath = string.Empty;

        /// <summary>
        /// Defaults to true. GuestBookControl and TreeListMenu read it in both RenderBeginTag and
        /// RenderEndTag, so changing it between the two calls leaves the tags mismatched.
        /// </summary>
        private bool i_renderAsDiv = true;

        /// <summary>
        /// Identifier of the content control
        /// </summary>
        public string ContentControlId
        {
            get { return i_contentControlId; }
            set { i_contentControlId = value; }
        }

        /// <summary>
        /// Whetehr the conetnts should be rendere as a div
        /// </summary>
        public bool RenderAsDiv
        {
            get { return i_renderAsDiv; }
            set { i_renderAsDiv = value; }
        }
    }
}
