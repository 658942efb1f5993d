/*
 * Asks for the old password and the new one twice. Accept checks the match locally, then asks the
 * server to change it. Any exception, such as a mismatch or a refusal, is shown by FieldsForm and
 * keeps the dialog open.
 */
using System;
using System.Windows.Forms;
using SelvoVan.AEObjects;
using SelvoVan.AlarmWatchManagerAPI;
using SelvoVan.CommonControls;

namespace SelvoVan.AlarmWatchManagerControls
{
    /// <summary>
    /// Changes the user's password at the server, which checks the old one.
    /// </summary>
    public class FormChangePassword : FieldsForm
    {
        readonly AdministrationQueue administrationQueue;
        readonly User user;
        internal readonly TextBox textBoxOldPassword, textBoxNewPassword, textBoxConfirmPassword;

        public FormChangePassword(AdministrationQueue administrationQueue, User user)
        {
            this.administrationQueue = administrationQueue;
            this.user = user;
            Text = "Change Password: " + user.Name;
            textBoxOldPassword = AddField("Old password:", true);
            textBoxNewPassword = AddField("New password:", true);
            textBoxConfirmPassword = AddField("Confirm password:", true);
            AddButtons();
        }

        protected override void Accept()
        {
            // Exact comparison. Two empty fields match and pass on an empty new password.
            if (textBoxNewPassword.Text != textBoxConfirmPassword.Text)
            {
                throw new ArgumentException("The new password and its confirmation differ.");
            }
            administrationQueue.ChangePassword(user.Name, textBoxOldPassword.Text, textBoxNewPassword.Text);
        }
    }
}
