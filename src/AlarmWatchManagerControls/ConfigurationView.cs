/*
 * Hosts the current AWPIConfigurationControl and turns its edits into OnSettingsChanged(true).
 * Apply stores the fields into the object and sends it through AdministrationQueue, which must be
 * set first; OnSettingsApplied is raised from the update callback. Abandon reloads the fields and
 * reports the view clean. Remove only raises OnRemoveNode.
 */
using System;
using System.Windows.Forms;
using SelvoVan.AlarmWatchManagerAPI;
using SelvoVan.AWPIConfiguration.AWPIConfigurationControls;
using SelvoVan.CommonClasses;
using SelvoVan.XmlObjectInterfaceVersion1_3;

namespace SelvoVan.AlarmWatchManagerControls
{
    /// <summary>
    /// Hosts the configuration control of the selected node, with Apply, Abandon and Remove.
    /// </summary>
    public class ConfigurationView : UserControl
    {
        readonly Panel panelControl = new Panel();
        readonly Button buttonApply = new Button();
        readonly Button buttonAbandon = new Button();
        readonly Button buttonRemove = new Button();
        AWPIConfigurationControl control;

        public event SettingsChangedEvent OnSettingsChanged;
        public event SettingsAppliedEvent OnSettingsApplied;
        public event RemoveNodeEvent OnRemoveNode;

        public ConfigurationView()
        {
            buttonApply.Text = "Apply";
            buttonApply.Click += delegate { ApplyChanges(); };
            buttonAbandon.Text = "Abandon";
            buttonAbandon.Click += delegate { AbandonSettings(); };
            buttonRemove.Text = "Remove";
            buttonRemove.Click += delegate { OnRemoveNode(this, EventArgs.Empty); };
            FlowLayoutPanel panelButtons = new FlowLayoutPanel();
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.FlowDirection = FlowDirection.RightToLeft;
            panelButtons.Height = 35;
            panelButtons.Controls.AddRange(new Control[] { buttonRemove, buttonAbandon, buttonApply });
            panelControl.Dock = DockStyle.Fill;
            Controls.AddRange(new Control[] { panelControl, panelButtons });
            // Starts empty, with all three buttons disabled.
            UpdateControl(null);
        }

        public AdministrationQueue AdministrationQueue { get; set; }

        /// <summary>
        /// Shows the control, loaded from its object, in place of the previous one; null shows none.
        /// </summary>
        public void UpdateControl(AWPIConfigurationControl control)
        {
            if (this.control != null)
            {
                // Disposing the previous control also takes it out of the panel, so only one
                // control is hosted at a time.
                this.control.Dispose();
            }
            this.control = control;
            buttonApply.Enabled = buttonAbandon.Enabled = buttonRemove.Enabled = control != null;
            if (control != null)
            {
                // Fields are loaded before the handler is attached, so change events raised while
                // filling them do not mark the view dirty.
                control.LoadSettings();
                control.SettingsChanged += new EventHandler(control_SettingsChanged);
                control.Dock = DockStyle.Fill;
                panelControl.Controls.Add(control);
            }
        }

        /// <summary>
        /// Stores the fields into the object and sends it to the server.
        /// </summary>
        public void ApplyChanges()
        {
            // Needs a hosted control. The buttons that call this are disabled when there is none.
            control.SaveSettings();
            AdministrationQueue.UpdateAWPIObject(new GenericDelegate<AWPIObject>(AWPIObjectUpdated), control.AWPIObject);
        }

        public void AbandonSettings()
        {
            // Reloading can itself raise SettingsChanged(true) through the attached handler. The
            // false event must come after it so the view ends clean.
            control.LoadSettings();
            OnSettingsChanged(this, new SettingsChangedEventArgs(false));
        }

        void AWPIObjectUpdated(AWPIObject awpiObject)
        {
            OnSettingsApplied(this, EventArgs.Empty);
        }

        void control_SettingsChanged(object sender, EventArgs e)
        {
            OnSettingsChanged(this, new SettingsChangedEventArgs(true));
        }
    }
}
