/*
 * Shared dialogs. HelpForm shows four text lines with a single OK. FieldsForm stacks label and
 * text box rows from the top by a running offset. AddButtons must follow every AddField, because
 * it places the message, the buttons and the window height at the current offset. For example,
 * three fields move top from 12 to 96, put the buttons at 134 and make the client area 169 high.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelvoVan.CommonControls
{
    /// <summary>
    /// The About dialog.
    /// </summary>
    public class HelpForm : Form
    {
        public HelpForm(Icon icon, string caption, string product, string version, string copyright, string buildNumber)
        {
            Icon = icon;
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(342, 130);
            Label labelAbout = new Label();
            labelAbout.Name = "labelAbout";
            labelAbout.SetBounds(12, 12, 318, 72);
            labelAbout.Text = String.Join(Environment.NewLine, product, version, copyright, buildNumber);
            Button buttonOk = new Button();
            buttonOk.Text = "OK";
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(255, 95);
            Controls.AddRange(new Control[] { labelAbout, buttonOk });
            // One button serves both Enter and Esc.
            AcceptButton = CancelButton = buttonOk;
        }
    }

    /// <summary>
    /// A dialog of labelled text boxes with OK and Cancel. OK closes it only when Accept does not
    /// throw; otherwise the exception's message is told on the dialog, which stays open.
    /// </summary>
    public abstract class FieldsForm : Form
    {
        internal readonly Label labelMessage = new Label();
        /// <summary>
        /// The y position of the next row.
        /// </summary>
        int top = 12;

        protected FieldsForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        protected TextBox AddField(string caption, bool password)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(12, top + 3, 115, 20);
            TextBox textBox = new TextBox();
            textBox.SetBounds(130, top, 200, 20);
            textBox.UseSystemPasswordChar = password;
            Controls.AddRange(new Control[] { label, textBox });
            // Each row takes 28 pixels.
            top += 28;
            return textBox;
        }

        protected void AddButtons()
        {
            labelMessage.SetBounds(12, top, 318, 32);
            labelMessage.ForeColor = Color.Red;
            Button buttonOk = new Button();
            buttonOk.Text = "OK";
            buttonOk.Location = new Point(174, top + 38);
            // OK has no DialogResult, so clicking it closes the dialog only when the handler sets
            // one.
            buttonOk.Click += new EventHandler(buttonOk_Click);
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            // Cancel closes the dialog without calling Accept.
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(255, top + 38);
            Controls.AddRange(new Control[] { labelMessage, buttonOk, buttonCancel });
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            ClientSize = new Size(342, top + 73);
        }

        protected abstract void Accept();

        internal void buttonOk_Click(object sender, EventArgs e)
        {
            try
            {
                Accept();
                // Reached only when Accept did not throw. Setting DialogResult on the modal dialog
                // closes it.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // The message of any exception is shown, replacing the previous one.
                labelMessage.Text = ex.Message;
            }
        }
    }
}
