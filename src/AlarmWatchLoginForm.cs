using System;
using System.Globalization;
using System.Windows.Forms;
using SelvoVan.AEObjects;
using SelvoVan.AlarmWatchManagerAPI;
using SelvoVan.CommonControls;

namespace SelvoVan.AlarmWatchStationControls
{
    /// <summary>
    /// Logs a user in at the alarm server of a machine. OK succeeds only for a known user with the
    /// right password and the required permission; a refusal is told on the dialog.
    /// </summary>
    public class AlarmWatchLoginForm : FieldsForm
    {
        readonly AlarmWatchPermission requiredPermission;
        internal readonly TextBox textBoxMachineName, textBoxUserName, textBoxPassword;

        public AlarmWatchLoginForm(AlarmWatchPermission requiredPermission, string queueName, int timeout, bool showMachineName, CultureInfo culture)
        {
            this.requiredPermission = requiredPermission;
            textBoxMachineName = AddField("Machine:", false);
            textBoxUserName = AddField("User name:", false);
            textBoxPassword = AddField("Password:", true);
            AddButtons();
            textBoxMachineName.Text = Environment.MachineName;
        }

        public string MachineName { get; private set; }
        public string UserName { get; private set; }
        public AdministrationQueue AdministrationQueue { get; private set; }

        public void ForceLocalhost()
        {
            textBoxMachineName.Text = "localhost";
            textBoxMachineName.Enabled = false;
        }

        protected override void Accept()
        {
            AdministrationQueue queue = new AdministrationQueue(textBoxMachineName.Text);
            queue.Login(textBoxUserName.Text, textBoxPassword.Text, requiredPermission);
            MachineName = textBoxMachineName.Text;
            UserName = textBoxUserName.Text;
            AdministrationQueue = queue;
        }
    }
}
