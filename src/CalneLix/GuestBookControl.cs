/*
 * Builds a guest book form and message list as child controls of a CMS control. OnInit creates the
 * entry text boxes, their required and pattern validators that report only through a validation
 * summary, a save button wired to saveButton_Click, and two containers whose order follows
 * MessagesAtTop. On a valid postback the click handler stores a new HTML-encoded entry in the
 * shared GuestBookManager under a lock and rewrites the content file. Click events run before
 * PreRender, so OnPreRender then lists every stored entry, the new one included.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CalneLix.Internals;

namespace CalneLix
{
    /// <summary>
    /// A custom control for a Guest Book
    /// </summary>
    public class GuestBookControl : CMSBaseControl
    {
        private TextBox i_nameText = null;
        private TextBox i_emailText = null;
        private TextBox i_messageText = null;
        private Button i_saveButton = null;
        private HtmlGenericControl i_messageListArea = null;
        private HtmlGenericControl i_controlListArea = null;

        /// <summary>
        /// Read only in OnInit, so it must be set before the control initialises to affect the
        /// layout.
        /// </summary>
        private bool i_messagesAtTop = true;

        /// <summary>
        /// Whether the messages shuold be at the top of the control or at the bottom
        /// </summary>
        public bool MessagesAtTop
        {
            get { return i_messagesAtTop; }
            set { i_messagesAtTop = value; }
        }

        /// <summary>
        /// Overridden method for outputing the begin tag
        /// </summary>
        /// <param name="writer">The output stream</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // Writes the tag by hand. Each optional attribute starts by closing the previous
            // quote, and the final write closes the last one, so ID "gb" with CssClass "x" gives
            // <div id="gb" class="x" >.
            if (RenderAsDiv)
                writer.Write("<div id=\"");
            else
                writer.Write("<span id=\"");
            writer.Write(this.ID);
            if (this.CssClass != string.Empty && this.CssClass != null)
            {
                writer.Write("\" class=\"");
                writer.Write(this.CssClass);
            }
            if (this.ToolTip != string.Empty && this.ToolTip != null)
            {
                writer.Write("\" title=\"");
                writer.Write(this.ToolTip);
            }
            writer.Write("\" >");
        }

        /// <summary>
        /// retruns the closing tag base on whether it is a div or a span
        /// </summary>
        /// <param name="writer">The output stream</param>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            // Must match the element chosen in RenderBeginTag, which reads the same RenderAsDiv
            // flag.
            if (RenderAsDiv)
                writer.Write("</div>");
            else
                writer.Write("</span>");
        }

        /// <summary>
        /// Base controls are also parsed in this function and setup of its various controls created
        /// </summary>
        /// <param name="e">No arguments specified</param>
        protected override void OnInit(EventArgs e)
        {
            // Create the main containers
            i_messageListArea = new HtmlGenericControl();
            i_messageListArea.TagName = "div";
            i_messageListArea.Attributes.Add("class", "guest-message-area");
            i_messageListArea.ID = "guest_message_area";

            i_controlListArea = new HtmlGenericControl();
            i_controlListArea.TagName = "div";
            i_controlListArea.Attributes.Add("class", "guest-control-area");
            i_controlListArea.ID = "guest_control_area";

            // Collects the messages of all validators below; they use Display None, so nothing
            // appears beside the fields.
            ValidationSummary valSummary = new ValidationSummary();
            valSummary.CssClass = "error-text";
            valSummary.DisplayMode = ValidationSummaryDisplayMode.BulletList;
            valSummary.ID = "guest_val_summary";

            // Create the entry controls

            i_nameText = new TextBox();
            // The label and validators find this text box by its ID string, so it must stay in
            // step with AssociatedControlID and ControlToValidate below.
            i_nameText.ID = "guest_name_text";
            i_nameText.CssClass = "guest-name-text";
            Label nameLabel = new Label();
            nameLabel.Text = "Name:";
            nameLabel.AssociatedControlID = "guest_name_text";
            RequiredFieldValidator nameVal = new RequiredFieldValidator();
            nameVal.ID = "guest_name_val";
            nameVal.ErrorMessage = "Please provide a valid name.";
            nameVal.Display = ValidatorDisplay.None;
            nameVal.ControlToValidate = "guest_name_text";
            Literal nameLit = new Literal();
            nameLit.Text = "<br />";
            
            i_emailText = new TextBox();
            i_emailText.ID = "guest_email_text";
            i_emailText.CssClass = "guest-email-text";
            Label emailLabel = new Label();
            emailLabel.Text = "Email Address:";
            emailLabel.AssociatedControlID = "guest_email_text";
            // Empty addresses are caught here, because the regular expression validator below
            // passes empty input.
            RequiredFieldValidator emailReqVal = new RequiredFieldValidator();
            emailReqVal.ID = "guest_email_req_val";
            emailReqVal.ErrorMessage = "Please provide a valid email address.";
            emailReqVal.Display = ValidatorDisplay.None;
            emailReqVal.ControlToValidate = "guest_email_text";
            RegularExpressionValidator emailVal = new RegularExpressionValidator();
            emailVal.ID = "guest_email_val";
            emailVal.ErrorMessage = "Please provide a valid email address.";
            emailVal.Display = ValidatorDisplay.None;
            emailVal.ControlToValidate = "guest_email_text";
            emailVal.ValidationExpression = "^[\\w-\\.]+@([\\w-]+\\.)+[\\w-]{2,4}$";
            Literal emailLit = new Literal();
            emailLit.Text = "<br />";

            i_messageText = new TextBox();
            // MultiLine renders a textarea.
            i_messageText.TextMode = TextBoxMode.MultiLine;
            i_messageText.ID = "guest_message_text";
            i_messageText.CssClass = "guest-message-text";
            RequiredFieldValidator messageVal = new RequiredFieldValidator();
            messageVal.ID = "guest_message_val";
            messageVal.ErrorMessage = "Please provide a valid message.";
            messageVal.Display = ValidatorDisplay.None;
            messageVal.ControlToValidate = "guest_message_text";
            Literal messageLitPre = new Literal();
            messageLitPre.Text = "<br />";
            Label messageLabel = new Label();
            messageLabel.Text = "Message:";
            messageLabel.AssociatedControlID = "guest_message_text";

            Literal messageLitPost = new Literal();
            messageLitPost.Text = "<br />";

            i_saveButton = new Button();
            i_saveButton.Text = "Save";
            i_saveButton.ToolTip = "Save";
            i_saveButton.ID = "guest_save_button";
            i_saveButton.CssClass = "guest-save-button";
            i_saveButton.CommandName = "save";
            // The handler runs only for postbacks raised by this button.
            i_saveButton.Click += new EventHandler(saveButton_Click);
            // PageId is set by the page's OnPreInit, which runs before this OnInit. With friendly
            // URLs on and a page resolved, the form posts back to the page's friendly file name.
            // With pre=1, PageId is still -1 here, so no PostBackUrl is set.
            if (CMSGlobalSettings.FriendlyURL && this.Page is CMSBasePage && ((CMSBasePage)this.Page).PageId != -1)
                i_saveButton.PostBackUrl = PageManager.Instance[((CMSBasePage)this.Page).PageId].FriendlyFileName;

            // Place into hierarchy
            i_controlListArea.Controls.Add(valSummary);
            // The order of these Add calls is the rendered order: for each field a label, its
            // validators, the field and a line break, then the button.
            i_controlListArea.Controls.Add(nameLabel);
            i_controlListArea.Controls.Add(nameVal);
            i_controlListArea.Controls.Add(i_nameText);
            i_controlListArea.Controls.Add(nameLit);

            i_controlListArea.Controls.Add(emailLabel);
            i_controlListArea.Controls.Add(emailVal);
            i_controlListArea.Controls.Add(emailReqVal);
            i_controlListArea.Controls.Add(i_emailText);
            i_controlListArea.Controls.Add(emailLit);

            i_controlListArea.Controls.Add(messageLabel);
            i_controlListArea.Controls.Add(messageVal);
            i_controlListArea.Controls.Add(messageLitPre);
            i_controlListArea.Controls.Add(i_messageText);
            i_controlListArea.Controls.Add(messageLitPost);

            i_controlListArea.Controls.Add(i_saveButton);

            // The message list is placed before or after the form depending on MessagesAtTop.
            if (i_messagesAtTop)
                this.Controls.Add(i_messageListArea);
            this.Controls.Add(i_controlListArea);
            if (!i_messagesAtTop)
                this.Controls.Add(i_messageListArea);
            base.OnInit(e);
        }

        /// <summary>
        /// Overriden method for setting up the conntrols before rendering
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // The placeholders are author, short date and contents; they are inserted without
            // further encoding and rely on the encoding done when saving.
            string messageFormat = @"<div class=""guest-message""><div class=""guest-message-author"">{0}</div><div class=""guest-message-date"">{1}</div><div class=""guest-message-content"">{2}</div></div>";

            // Clearing first means the list is rebuilt from the manager on each render, with no
            // leftover literals.
            i_messageListArea.Controls.Clear();
            Literal lit;
            // The manager enumerates its sorted dictionary values, so messages appear in ascending
            // ID order.
            foreach (GuestBookEntry message in GuestBookManager.Instance)
            {
                lit = new Literal();
                lit.Text = string.Format(messageFormat, message.Author, message.Date.ToShortDateString(), message.Contents);
                i_messageListArea.Controls.Add(lit);
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Click event used to handle the submit button submission
        /// </summary>
        /// <param name="sender">Standard sender</param>
        /// <param name="e">Standard event arguments</param>
        private void saveButton_Click(object sender, EventArgs e)
        {
            // The button causes validation before this handler runs, so IsValid reflects the
            // validators above; invalid input saves nothing and the summary shows the errors.
            if (Page.IsValid)
            {
                GuestBookEntry entry;

                // Locking the shared singleton keeps id allocation, insertion and the file rewrite
                // together across concurrent requests, so two saves cannot take the same id.
                lock (GuestBookManager.Instance)
                {
                    entry = new GuestBookEntry();
                    // The next id is the largest key so far plus one: with entries up to 7 this is
                    // 8, and Add then raises the maximum to 8.
                    entry.ID = GuestBookManager.Instance.GetNextMessageId();
                    // Encoding here is what makes the raw insertion in OnPreRender show text
                    // rather than markup.
                    entry.Author = this.Page.Server.HtmlEncode(i_nameText.Text);
                    entry.Email = this.Page.Server.HtmlEncode(i_emailText.Text);
                    entry.Contents = this.Page.Server.HtmlEncode(i_messageText.Text);

                    GuestBookManager.Instance.Add(entry.ID, entry);
                    // Rewrites the whole guestbook entries section of content.xml from the entries
                    // held in memory.
                    GuestBookManager.Instance.UpdateContent();

                    // Clears the form so the next render shows empty fields.
                    i_nameText.Text = string.Empty;
                    i_emailText.Text = string.Empty;
                    i_messageText.Text = string.Empty;
                }
              
            }
        }
    }
}
