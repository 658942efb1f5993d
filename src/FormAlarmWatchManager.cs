/*
 * Runs a Windows Forms administration window: a modal login yields an administration queue, which
 * fills a tree of the alarm system and feeds a configuration panel for the selected node. The
 * constructor queues control factory discovery on a thread pool thread, then blocks in the login
 * dialog, so discovery and login can overlap; the helpers that update controls marshal to the UI
 * thread with Invoke. The tree and the configuration view are linked only through this form's
 * handlers: a selection loads the view, view edits set the tree's Dirty flag, and applies or
 * removals rebuild the tree. A single-instance wrapper creates the form with a directory from the
 * command line, and a settings class keeps the splitter position and first-run state between
 * sessions.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Globalization;
using SelvoVan.CommonClasses;
using SelvoVan.CommonControls;
using SelvoVan.AlarmWatchManagerControls;
using SelvoVan.AlarmWatchManagerAPI;
using SelvoVan.AEObjects;
using SelvoVan.AWPIConfiguration.AWPIConfigurationControls;
using SelvoVan.AlarmWatchManager.Properties;
using SelvoVan.AlarmWatchStationControls;
using SelvoVan.XmlObjectInterfaceVersion1_3;
using System.Xml;

namespace SelvoVan.AlarmWatchManager
{
    public class FormAlarmWatchManager : Form
    {
        const string acknowledgementQueueName = "Administration Acknowledgement Queue";

        /// <summary>
        /// Assigned only when the login dialog returns OK; until then it is null, and the
        /// configuration view receives the same instance.
        /// </summary>
        AdministrationQueue administrationQueue;
        /// <summary>
        /// Bound to the form in Load and written out only when closing goes ahead.
        /// </summary>
        AlarmWatchManagerFormSettings formSettings = new AlarmWatchManagerFormSettings();
        /// <summary>
        /// Starts as the local machine name and is replaced by the machine chosen in a successful
        /// login.
        /// </summary>
        string machineName = Environment.MachineName;
        /// <summary>
        /// Carries the parent of a node being removed from the request to its asynchronous
        /// response, so the rebuilt tree reselects that parent.
        /// </summary>
        Guid selectedNode = Guid.Empty;
        /// <summary>
        /// Kept after login so the change-password command can look up the matching user in the
        /// tree.
        /// </summary>
        string userName;

        private IContainer components;
        private SplitContainer splitContainerMain;
        private GroupBox groupBoxAlarmWatchSystem;
        private AlarmWatchSystemTreeView alarmWatchSystemTreeView;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel toolStripStatusLabel;
        private ToolStripProgressBar toolStripProgressBar;
        private GroupBox groupBoxConfiguration;
        private ConfigurationView configurationView;
        private MenuStrip menuStrip;
        private ToolStripMenuItem loginToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem loginToolStripMenuItem1;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem changePasswordToolStripMenuItem;

        /// <summary>
        /// Invoke needs a delegate type matching the two-argument UpdateTreeView overload.
        /// </summary>
        private delegate void UpdateTreeViewDelegate(Guid selectedNodeId, string machineName);

        /// <summary>
        /// Controls must exist before handlers are attached, so InitializeComponent comes first;
        /// DoLogin runs last and shows its dialog before the main window appears.
        /// </summary>
        public FormAlarmWatchManager(string configurationObjectDirectory)
        {
            InitializeComponent();

            this.DoubleBuffered = true;

            // The directory travels as the work item's state object, which
            // DoAWPIConfigurationControlObjectFactoryDiscovery checks is a string.
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoAWPIConfigurationControlObjectFactoryDiscovery),configurationObjectDirectory);

            this.Load += new EventHandler(FormMain_Load);
            this.FormClosing += new FormClosingEventHandler(FormMain_FormClosing);

            alarmWatchSystemTreeView.OnTreeNodeSelectedEvent += new TreeNodeSelectedEvent(alarmWatchSystemTreeView_OnTreeNodeSelectedEvent);
            alarmWatchSystemTreeView.OnRemoveNodeClickedEvent += new RemoveSelectedNodeClickedEvent(alarmWatchSystemTreeView_OnRemoveNodeClickedEvent);
            alarmWatchSystemTreeView.OnSaveSettingsEvent += new SaveSettingsEvent(alarmWatchSystemTreeView_OnSaveSettingsEvent);

            alarmWatchSystemTreeView.OnAbandonSettingsEvent += new AbandonSettingsEvent(alarmWatchSystemTreeView_OnAbandonSettingsEvent);
            configurationView.OnSettingsChanged += new SettingsChangedEvent(configurationView_OnSettingsChanged);
            configurationView.OnSettingsApplied += new SettingsAppliedEvent(configurationView_OnSettingsApplied);
            configurationView.OnRemoveNode += new RemoveNodeEvent(configurationView_OnRemoveNode);

            DoLogin();
        }

        /// <summary>
        /// Discards the pending edits held by the configuration view when the tree asks to abandon
        /// them.
        /// </summary>
        private void alarmWatchSystemTreeView_OnAbandonSettingsEvent(object sender, EventArgs e)
        {
            configurationView.AbandonSettings();
            
        }

        private void alarmWatchSystemTreeView_OnRemoveNodeClickedEvent(object sender, RemoveSelectedNodeEventArgs e)
        {
            RemoveNode(e);
        }

        /// <summary>
        /// A removal requested from the configuration view is turned into the same arguments the
        /// tree would raise, built from its current selection.
        /// </summary>
        private void configurationView_OnRemoveNode(object sender, EventArgs e)
        {
            RemoveNode(alarmWatchSystemTreeView.GetSelectedNodeEventArgs());
        }
        
        /// <summary>
        /// Records the parent id first because the tree is rebuilt only when the queue answers, in
        /// RemoveAWPIObjectResponseReceived.
        /// </summary>
        private void RemoveNode(RemoveSelectedNodeEventArgs e)
        {
            selectedNode = e.ParentNodeId;
            // The response is handled by the callback, which may run off the UI thread.
            // The callback marshals for that case.
            administrationQueue.RemoveAWPIObject(RemoveAWPIObjectResponseReceived, e.UniqueId);
        }

        /// <summary>
        /// On the UI thread, clears the tree's dirty mark and rebuilds it with the parent saved in
        /// selectedNode selected.
        /// </summary>
        private void RemoveAWPIObjectResponseReceived(RemoveAWPIObjectResponseMessage responseMessage)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new GenericDelegate<RemoveAWPIObjectResponseMessage>(RemoveAWPIObjectResponseReceived), responseMessage);
                return;
            }

            alarmWatchSystemTreeView.Dirty = false;
            UpdateTreeView(selectedNode, machineName);
        }

        /// <summary>
        /// Hides the editing area and disables password change before the dialog, so a cancelled
        /// login leaves both hidden and disabled even after an earlier success, while the previous
        /// queue and user name stay assigned.
        /// </summary>
        void DoLogin()
        {
            splitContainerMain.Visible = false;
            changePasswordToolStripMenuItem.Enabled = false;

            using (AlarmWatchLoginForm login = new AlarmWatchLoginForm(AlarmWatchPermission.Administration, acknowledgementQueueName, 0, true, Thread.CurrentThread.CurrentCulture)) 
            {
                login.Icon = ResourcesAlarmWatchManager.AEConfig;
                login.Text = ResourcesAlarmWatchManager.AlarmWatchManagerLoginCaption;
                login.ForceLocalhost();

                if (DialogResult.OK == login.ShowDialog())
                {
                    machineName = login.MachineName;
                    splitContainerMain.Visible = true;
                    changePasswordToolStripMenuItem.Enabled = true;
                    administrationQueue = login.AdministrationQueue;
                    changePasswordToolStripMenuItem.Enabled = true;
                    userName = login.UserName;

                    // The tree is filled and the view gets a queue only when the login produced
                    // one.
                    if (administrationQueue != null)
                    {
                        configurationView.AdministrationQueue = administrationQueue;
                        UpdateTreeView(machineName);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree while keeping whatever node is currently selected.
        /// </summary>
        private void UpdateTreeView(string machineName)
        {
            if (this.InvokeRequired)
            {
                GenericDelegate<string> updateTreeViewMethod = new GenericDelegate<string>(UpdateTreeView);
                this.Invoke(updateTreeViewMethod, machineName);
                return;
            }

            // To prevent to InsertNodeHelper methods from being re-called, preserve the selectedNode before calling
            // Clear, because Clear will raise the selectednode event which should not be processed
            Guid currentSelectedNode = alarmWatchSystemTreeView.SelectedNodeGuid;
            alarmWatchSystemTreeView.Clear();
            // Add reloads the nodes from the queue and reselects the Guid captured before Clear.
            alarmWatchSystemTreeView.Add(administrationQueue, machineName, currentSelectedNode);
        }

        /// <summary>
        /// Rebuilds the tree selecting a caller-given node, used after a removal to land on the
        /// parent.
        /// </summary>
        private void UpdateTreeView(Guid selectedNodeId, string machineName)
        {
            if (this.InvokeRequired)
            {
                UpdateTreeViewDelegate updateTreeViewMethod = new UpdateTreeViewDelegate(UpdateTreeView);
                this.Invoke(updateTreeViewMethod, selectedNodeId, machineName);
                return;
            }

            alarmWatchSystemTreeView.Clear();
            alarmWatchSystemTreeView.Add(administrationQueue, machineName, selectedNodeId);
        }

        private void configurationView_OnSettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            // Handle Flag Settings changed event to change tree view icon
            alarmWatchSystemTreeView.Dirty = e.Dirty;
        }

        /// <summary>
        /// Saving from the tree applies the view's changes; completion returns through
        /// configurationView_OnSettingsApplied.
        /// </summary>
        private void alarmWatchSystemTreeView_OnSaveSettingsEvent(object sender, EventArgs e)
        {
            configurationView.ApplyChanges();
        }

        /// <summary>
        /// May be raised off the UI thread, so it re-invokes itself; afterwards the tree is no
        /// longer dirty and is rebuilt with its selection kept.
        /// </summary>
        private void configurationView_OnSettingsApplied(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SettingsAppliedEvent(configurationView_OnSettingsApplied), sender, e);
                return;
            }

            alarmWatchSystemTreeView.Dirty = false;
            UpdateTreeView(machineName);
        }

        /// <summary>
        /// Passes the selected node's control to the configuration view for display.
        /// </summary>
        private void alarmWatchSystemTreeView_OnTreeNodeSelectedEvent(object sender, TreeNodeSelectedEventArgs eventArgs)
        {
            configurationView.UpdateControl(eventArgs.Control);
        }

        /// <summary>
        /// ShowConfirmationDialog returning true cancels closing. Otherwise a validation error lets
        /// the user choose OK to close anyway or Cancel to stay, with Cancel as the default button;
        /// settings are saved only when closing goes ahead.
        /// </summary>
        void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = alarmWatchSystemTreeView.ShowConfirmationDialog();

            if (e.Cancel == true)
            {
                return;
            }
            else
            {
                try
                {
                    alarmWatchSystemTreeView.ValidateConfiguration();
                }
                catch (Exception ex)
                {
                    DialogResult result = MessageBox.Show(
                        String.Format(
                            ResourcesAlarmWatchManager.AWPIConfigurationValidationErrorMessage,
                            ex.Message ),
                        ResourcesAlarmWatchManager.AWPIConfigurationValidationErrorCaption,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button2 );

                    if (result == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // Validation is done, now save the data
                SetConfigurationFromFormSettings();
                // Persists the splitter distance and the Initialized flag set during the first
                // Load.
                formSettings.Save();
            }
        }

        void SetConfigurationFromFormSettings()
        {
            formSettings.MainSplitterDistance = splitContainerMain.SplitterDistance;
        }

        /// <summary>
        /// Settings are bound before the first-run check so Initialized reflects what was saved in
        /// earlier sessions.
        /// </summary>
        void FormMain_Load(object sender, EventArgs e)
        {
            // load form settings from file
            formSettings.BindSettings(this);

            if (!formSettings.Initialized)
            {
                // if the app is executed first time, we'll set default values for window size and position
                Rectangle screenSize = Screen.PrimaryScreen.WorkingArea;
                // On first run the window takes 80% of the primary working area, for example 1920
                // by 1040 gives 1536 by 832, then it is centred.
                Size = new Size((int)(screenSize.Width * 0.8), (int)(screenSize.Height * 0.8));
                this.CenterToScreen();
                formSettings.Initialized = true;
            }

            // Restores the splitter, which is 200 on first run from the setting's default.
            SetFormSettingsFromConfiguration();
        }

        private void SetFormSettingsFromConfiguration()
        {
            splitContainerMain.SplitterDistance = formSettings.MainSplitterDistance;
        }

        /// <summary>
        /// Sets the progress value, re-invoking on the UI thread when called from another thread.
        /// </summary>
        private void SetToolStripProgressBar(int value)
        {
            if (this.InvokeRequired)
            {
                GenericDelegate<int> setToolStripProgressBarMethod = new GenericDelegate<int>(SetToolStripProgressBar);
                this.Invoke(setToolStripProgressBarMethod, value);
                return;
            }

            toolStripProgressBar.Value = value;
        }

        /// <summary>
        /// Sets the status text on the UI thread, so the discovery worker can report progress.
        /// </summary>
        private void SetToolStripStatusLabel(string text)
        {
            if (this.InvokeRequired)
            {
                GenericDelegate<string> setToolStripStatusLabelMethod = new GenericDelegate<string>(SetToolStripStatusLabel);
                this.Invoke(setToolStripStatusLabelMethod, text);
                return;
            }

            toolStripStatusLabel.Text = text;
        }

        private delegate void SetToolStripItemVisibilityDelegate(ToolStripItem toolStripItem, bool visible);
        /// <summary>
        /// Shows or hides any tool strip item, marshalled to the UI thread when needed.
        /// </summary>
        private void SetToolStripItemVisibility( ToolStripItem toolStripItem, bool visible)
        {
            if (this.InvokeRequired)
            {
                SetToolStripItemVisibilityDelegate setToolStripItemVisibility = new SetToolStripItemVisibilityDelegate( SetToolStripItemVisibility );
                this.Invoke(setToolStripItemVisibility, toolStripItem, visible);
                return;
            }

            toolStripItem.Visible = visible;
        }

        /// <summary>
        /// Runs on a thread pool thread and throws ArgumentException unless the state object is a
        /// string.
        /// </summary>
        private void DoAWPIConfigurationControlObjectFactoryDiscovery(object state)
        {
            if( !(state is string ))
            {
                throw new ArgumentException(ResourcesAlarmWatchManager.ExceptionStateObject);
            }

            string awpiConfigurationControlObjectDirectory = (string) state;
            // Gives this worker thread the culture chosen at startup so the resource messages it
            // shows match the UI language.
            Program.SetCurrentCulture();
            // The progress bar is shown only while discovery runs and is hidden again afterwards,
            // whether discovery succeeds or fails.
            SetToolStripItemVisibility(toolStripProgressBar, true );
            SetToolStripStatusLabel(ResourcesAlarmWatchManager.AWPIConfigurationControlObjectDiscoveryStartingMessage);

            try
            {
                // Any exception from discovery or from handing the factories to the tree is caught
                // and reported in the status label rather than rethrown.
                alarmWatchSystemTreeView.SetAWPIConfigurationControlObjectFactories(AWPIConfigurationControlsDiscovery.GetAWPIConfigurationControlObjectFactories(awpiConfigurationControlObjectDirectory) );
                SetToolStripStatusLabel(ResourcesAlarmWatchManager.AWPIConfigurationControlObjectDiscoveryFinishedMessage);
            }
            catch( Exception ex )
            {
                SetToolStripStatusLabel(String.Format(ResourcesAlarmWatchManager.AWPIConfigurationControlObjectDiscoveryErrorMessage,ex.Message) );
            }

            SetToolStripItemVisibility( toolStripProgressBar,false );
        }

        #region File Menu Events

        /// <summary>
        /// Lets the user log in again, which repeats the whole login and tree rebuild.
        /// </summary>
        private void loginToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            DoLogin();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }
        
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The about dialog is modal and is disposed as soon as it closes.
            using (HelpForm helpForm = new HelpForm(this.Icon,ResourcesAlarmWatchManager.HelpCaption,ResourcesAlarmWatchManager.HelpProduct,ResourcesAlarmWatchManager.HelpVersion,"Copyright © 2009 Honeywell International Inc.",ResourcesAlarmWatchManager.HelpBuildNumber))
            {
                helpForm.ShowDialog();
            }
        }


        private void changePasswordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The user is found by the logged-in name; when the tree has no match, no dialog
            // opens.
            User user = alarmWatchSystemTreeView.GetUser(userName);

            if (user != null)
            {
                using (FormChangePassword formChangePassword = new FormChangePassword(administrationQueue, user))
                {
                    formChangePassword.ShowDialog();
                }
            }
        }

        #endregion

        /// <summary>
        /// Disposes the designer component container, if any, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout from the form's resources; the tree starts with an empty selected Guid
        /// and the view with no queue until login supplies one.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormAlarmWatchManager));
            this.splitContainerMain = new SplitContainer();
            this.groupBoxAlarmWatchSystem = new GroupBox();
            this.alarmWatchSystemTreeView = new AlarmWatchSystemTreeView();
            this.groupBoxConfiguration = new GroupBox();
            this.configurationView = new ConfigurationView();
            this.statusStrip = new StatusStrip();
            this.toolStripStatusLabel = new ToolStripStatusLabel();
            this.toolStripProgressBar = new ToolStripProgressBar();
            this.menuStrip = new MenuStrip();
            this.loginToolStripMenuItem = new ToolStripMenuItem();
            this.loginToolStripMenuItem1 = new ToolStripMenuItem();
            this.changePasswordToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.groupBoxAlarmWatchSystem.SuspendLayout();
            this.groupBoxConfiguration.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            resources.ApplyResources(this.splitContainerMain, "splitContainerMain");
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.groupBoxAlarmWatchSystem);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.groupBoxConfiguration);
            // 
            // groupBoxAlarmWatchSystem
            // 
            this.groupBoxAlarmWatchSystem.Controls.Add(this.alarmWatchSystemTreeView);
            resources.ApplyResources(this.groupBoxAlarmWatchSystem, "groupBoxAlarmWatchSystem");
            this.groupBoxAlarmWatchSystem.Name = "groupBoxAlarmWatchSystem";
            this.groupBoxAlarmWatchSystem.TabStop = false;
            // 
            // alarmWatchSystemTreeView
            // 
            this.alarmWatchSystemTreeView.Dirty = false;
            resources.ApplyResources(this.alarmWatchSystemTreeView, "alarmWatchSystemTreeView");
            this.alarmWatchSystemTreeView.Name = "alarmWatchSystemTreeView";
            this.alarmWatchSystemTreeView.SelectedNodeGuid = new Guid("00000000-0000-0000-0000-000000000000");
            // 
            // groupBoxConfiguration
            // 
            this.groupBoxConfiguration.Controls.Add(this.configurationView);
            resources.ApplyResources(this.groupBoxConfiguration, "groupBoxConfiguration");
            this.groupBoxConfiguration.Name = "groupBoxConfiguration";
            this.groupBoxConfiguration.TabStop = false;
            // 
            // configurationView
            // 
            this.configurationView.AdministrationQueue = null;
            resources.ApplyResources(this.configurationView, "configurationView");
            this.configurationView.Name = "configurationView";
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripProgressBar});
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] {
            this.loginToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.menuStrip, "menuStrip");
            this.menuStrip.Name = "menuStrip";
            // 
            // loginToolStripMenuItem
            // 
            this.loginToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.loginToolStripMenuItem1,
            this.changePasswordToolStripMenuItem,
            this.toolStripMenuItem1,
            this.exitToolStripMenuItem});
            this.loginToolStripMenuItem.Name = "loginToolStripMenuItem";
            resources.ApplyResources(this.loginToolStripMenuItem, "loginToolStripMenuItem");
            // 
            // loginToolStripMenuItem1
            // 
            this.loginToolStripMenuItem1.Name = "loginToolStripMenuItem1";
            resources.ApplyResources(this.loginToolStripMenuItem1, "loginToolStripMenuItem1");
            this.loginToolStripMenuItem1.Click += new EventHandler(this.loginToolStripMenuItem1_Click);
            // 
            // changePasswordToolStripMenuItem
            // 
            this.changePasswordToolStripMenuItem.Name = "changePasswordToolStripMenuItem";
            resources.ApplyResources(this.changePasswordToolStripMenuItem, "changePasswordToolStripMenuItem");
            this.changePasswordToolStripMenuItem.Click += new EventHandler(this.changePasswordToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // FormAlarmWatchManager
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FormAlarmWatchManager";
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.groupBoxAlarmWatchSystem.ResumeLayout(false);
            this.groupBoxConfiguration.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// With IsSingleInstance set, a second launch is routed to the running instance through
    /// OnStartupNextInstance instead of opening another window.
    /// </summary>
    class SingleInstanceApplication : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        /// <summary>
        /// Must be set before Run, because OnCreateMainForm reads it to construct the form.
        /// </summary>
        string configurationObjectDirectory = String.Empty;

        public SingleInstanceApplication()
        {
            this.IsSingleInstance = true;
            this.EnableVisualStyles = true;
        }

        public String ConfigurationObjectDirectory
        {
            get { return configurationObjectDirectory; }
            set { configurationObjectDirectory = value; }
        }

        protected override void OnCreateMainForm()
        {
            this.MainForm = new FormAlarmWatchManager(configurationObjectDirectory);
        }

        /// <summary>
        /// A repeated launch brings the existing window to the front.
        /// </summary>
        protected override void OnStartupNextInstance(
            Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs )
        {
            // Bring this to front when user double clicks or selects duplicate instance
            eventArgs.BringToForeground = true;
            
            base.OnStartupNextInstance( eventArgs );
        }
    }

    static class Program
    {
        /// <summary>
        /// Stored so worker threads can adopt the startup culture through SetCurrentCulture.
        /// </summary>
        static CultureInfo currentCulture;
        public static CultureInfo CurrentCulture { get { return currentCulture; } set { currentCulture = value; } }

        
        /// <summary>
        /// Captured when the class initialises, so it is the working directory at startup.
        /// </summary>
        static string defaultConfigurationObjectDirectory = Environment.CurrentDirectory;

        [STAThread]
        static void Main(string[] args)
        {
            Thread.CurrentThread.Name = "AlarmWatchManagerMain";
            // The parser recognises the names of the CommandLineArguments values.
            CommandLineParser parser = new CommandLineParser(Enum.GetValues(typeof(CommandLineArguments)), args);

            SingleInstanceApplication singleInstanceApplication = new SingleInstanceApplication();
            singleInstanceApplication.ConfigurationObjectDirectory = GetConfigurationObjectDirectory(parser);
            // The helper sets the application's culture from the Culture argument; it is read back
            // so later threads can use the same value.
            LocalizationHelper.SetCulture(singleInstanceApplication, parser[CommandLineArguments.Culture]);
            CurrentCulture = singleInstanceApplication.Culture;
            singleInstanceApplication.Run(args);
        }

        /// <summary>
        /// An empty string from the parser means the argument was absent, which falls back to the
        /// startup working directory.
        /// </summary>
        private static string GetConfigurationObjectDirectory(CommandLineParser commandLineParser)
        {
            string configurationObjectDirectory = commandLineParser[CommandLineArguments.ConfigurationObjectDirectory];
            
            return (configurationObjectDirectory != String.Empty) ? 
                   configurationObjectDirectory : 
                   defaultConfigurationObjectDirectory;
        }

        /// <summary>
        /// Does nothing when no culture was recorded; otherwise sets both the formatting and UI
        /// culture of the calling thread.
        /// </summary>
        internal static void SetCurrentCulture()
        {
            if (currentCulture != null)
            {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CurrentCulture;
            }
        }
    }

    /// <summary>
    /// Names the command-line arguments the parser looks for and the indexer reads.
    /// </summary>
    public enum CommandLineArguments { ConfigurationObjectDirectory, Culture };

    /// <summary>
    /// Persists per-user form state; each property reads and writes the settings entry of its own
    /// name.
    /// </summary>
    public class AlarmWatchManagerFormSettings : CommonFormSettings
    {
        public AlarmWatchManagerFormSettings():base()
        {
        }

        /// <summary>
        /// Defaults to 200 when no saved value exists.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("200")]
        public int MainSplitterDistance
        {
            // A settings value is keyed by its property's name.
            get { return (int)this["MainSplitterDistance"]; }
            set { this["MainSplitterDistance"] = value; }
        }

        /// <summary>
        /// False until the first Load sizes the window; it is stored only when closing saves the
        /// settings.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool Initialized
        {
            get { return (bool)this["Initialized"]; }
            set { this["Initialized"] = value; }
        }
    }
}
