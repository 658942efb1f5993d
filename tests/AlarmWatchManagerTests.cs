/*
 * Tests for the alarm watch manager's forms, login and password dialogs, settings and
 * administration queue, run against a temporary copy of the AlarmWatchSystem.xml data file. Each
 * test gets a fresh copy from the constructor, and Dispose deletes it. The data file path is
 * static and shared, so the tests run one at a time. Tests reach private fields and handlers
 * through Get and Call. Modal dialogs are answered by timers, so an Answer or Login call must come
 * before the call that shows its dialog.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SelvoVan.AEObjects;
using SelvoVan.AlarmWatchManager.Properties;
using SelvoVan.AlarmWatchManagerAPI;
using SelvoVan.AlarmWatchManagerControls;
using SelvoVan.AlarmWatchStationControls;
using SelvoVan.AWPIConfiguration.AWPIConfigurationControls;
using SelvoVan.CommonClasses;
using SelvoVan.CommonControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelvoVan.AlarmWatchManager.Tests
{
    public class AlarmWatchManagerTests : IDisposable
    {
        /// <summary>
        /// The trailing separator is trimmed so that GetDirectoryName returns the parent folder
        /// rather than the base folder itself.
        /// </summary>
        static readonly string binDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// Takes the build configuration from the test's own output path, so the stub plugin is
        /// loaded from the same configuration. For example, a base of ".../bin/Release/net48/"
        /// gives "Release".
        /// </summary>
        static readonly string pluginDirectory = Path.Combine(binDirectory, "../../../../stubs/ConfigurationPlugin/bin",
            Path.GetFileName(Path.GetDirectoryName(binDirectory)), "net48");
        /// <summary>
        /// The tests rely on these objects: lobby is the "Lobby Smoke Detector" object, and
        /// building is its parent node.
        /// </summary>
        static readonly Guid building = new Guid("11111111-0000-0000-0000-000000000001");
        static readonly Guid lobby = new Guid("11111111-0000-0000-0000-000000000002");
        /// <summary>
        /// Public is left out, so Get and Call find only non-public members. A public name makes
        /// GetField or GetMethod return null, and the next call then throws a
        /// NullReferenceException.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

        public AlarmWatchManagerTests()
        {
            // Set before any form or queue is built. A queue created later (see StoredName) reads
            // the form's applied edits from this same file.
            AdministrationQueue.DataFile = Path.GetTempFileName();
            // Overwrite must be true because GetTempFileName has already created an empty file at
            // this path.
            File.Copy(Path.Combine(binDirectory, "AlarmWatchSystem.xml"), AdministrationQueue.DataFile, true);
        }

        public void Dispose()
        {
            // Removals and password changes die with the copy, so the next test starts from the
            // original data.
            File.Delete(AdministrationQueue.DataFile);
        }

        static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, Any).GetValue(owner);
        }

        static object Call(object owner, string method, params object[] args)
        {
            // If a Type is passed, the method is looked up as a static method and invoked with a
            // null target, as in Call(typeof(Program), ...).
            Type type = owner as Type ?? owner.GetType();
            return type.GetMethod(method, Any).Invoke(owner is Type ? null : owner, args);
        }

        // Answers the next modal dialog of type T from the message loop that shows it.
        static void Answer<T>(Action<T> answer) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread's message loop. It therefore still
            // fires while ShowDialog runs its own modal loop and blocks the caller.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // Only modal forms match. With T as Form, the first modal dialog of any kind gets
                // the answer.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal);
                if (dialog != null)
                {
                    // The timer is disposed before answering, so each queued answer is used once
                    // and cannot tick again while the dialog closes.
                    timer.Dispose();
                    answer(dialog);
                }
            };
            timer.Start();
        }

        static void Answer(DialogResult result)
        {
            // Setting DialogResult on a modal form closes it, and ShowDialog returns that value.
            Answer<Form>(dialog => dialog.DialogResult = result);
        }

        static void Login(string userName, string password)
        {
            Answer<AlarmWatchLoginForm>(login =>
            {
                login.textBoxUserName.Text = userName;
                login.textBoxPassword.Text = password;
                // The OK handler is called directly, so the login runs the same checks as a button
                // click.
                login.buttonOk_Click(null, EventArgs.Empty);
            });
        }

        // The main window, logged in as the administrator or with the login cancelled, once the discovery has ended.
        static FormAlarmWatchManager Start(string directory, bool login = true)
        {
            // The login dialog opens inside the constructor below, so its answer must be queued
            // first.
            if (login)
            {
                Login("admin", "admin");
            }
            else
            {
                Answer(DialogResult.Cancel);
            }
            FormAlarmWatchManager form = new FormAlarmWatchManager(directory);
            // Pumps messages while the progress bar is visible, for up to 200 × 50 ms, about 10
            // seconds. The form is returned even if discovery has not ended by then.
            for (int i = 0; i < 200 && Get<ToolStripItem>(form, "toolStripProgressBar").Available; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return form;
        }

        static AlarmWatchSystemTreeView SystemTree(FormAlarmWatchManager form)
        {
            return Get<AlarmWatchSystemTreeView>(form, "alarmWatchSystemTreeView");
        }

        static TreeView Tree(FormAlarmWatchManager form)
        {
            return Get<TreeView>(SystemTree(form), "treeView");
        }

        static TextBox NameBox(FormAlarmWatchManager form)
        {
            // The configuration view's control holds the plugin editor for the selected object.
            // The tests use its first TextBox as the name field.
            return Get<Control>(Get<ConfigurationView>(form, "configurationView"), "control").Controls.OfType<TextBox>().First();
        }

        static string StoredName(Guid uniqueId)
        {
            // A fresh queue reads what was written to the data file. An unknown id makes Find
            // return null, and reading Name then throws.
            return new AdministrationQueue("localhost").GetAlarmWatchSystem().AWPIObjects.Find(o => o.UniqueId == uniqueId).Name;
        }

        [Fact]
        public void StartTakesTheDirectoryOrTheWorkingDirectoryAndTheCulture()
        {
            Array names = Enum.GetValues(typeof(CommandLineArguments));
            CommandLineParser parser = new CommandLineParser(names, new[] { "/ConfigurationObjectDirectory:plugins", "/Culture:de-DE" });
            // The method is private and static, so it is called through the Program type.
            Assert.Equal("plugins", Call(typeof(Program), "GetConfigurationObjectDirectory", parser));
            // With no /ConfigurationObjectDirectory argument, the current working directory is
            // used.
            Assert.Equal(Environment.CurrentDirectory, Call(typeof(Program), "GetConfigurationObjectDirectory", new CommandLineParser(names, new string[0])));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            SingleInstanceApplication application = new SingleInstanceApplication();
            // An empty culture name leaves the current culture in place.
            LocalizationHelper.SetCulture(application, String.Empty);
            Assert.Equal(culture, application.Culture);
            LocalizationHelper.SetCulture(application, parser[CommandLineArguments.Culture]);
            Assert.Equal("de-DE", application.UICulture.Name);
            // Restores both thread cultures that SetCulture changed, so later tests keep the
            // original formatting.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
        }

        [Fact]
        public void LoginAcceptsOnlyAnAdministratorWithHisPassword()
        {
            AlarmWatchLoginForm login = new AlarmWatchLoginForm(AlarmWatchPermission.Administration, "queue", 0, true, CultureInfo.CurrentCulture);
            // After this call the dialog reports "localhost" as its machine name.
            login.ForceLocalhost();
            foreach (string userName in new[] { "nobody", "operator" })
            {
                // Each user name is also tried as its own password. A refusal leaves DialogResult
                // at None, which keeps the dialog open, and puts a reason in labelMessage.
                login.textBoxUserName.Text = login.textBoxPassword.Text = userName;
                login.buttonOk_Click(null, EventArgs.Empty);
                Assert.Equal(DialogResult.None, login.DialogResult);
                Assert.NotEqual(String.Empty, login.labelMessage.Text);
            }
            login.textBoxUserName.Text = login.textBoxPassword.Text = "admin";
            login.buttonOk_Click(null, EventArgs.Empty);
            Assert.Equal(DialogResult.OK, login.DialogResult);
            Assert.Equal("localhost", login.MachineName);
        }

        [Fact]
        public void CancelledLoginHidesThePaneUntilFileLogin()
        {
            // Passing false cancels the login that the constructor shows.
            using (FormAlarmWatchManager form = Start(pluginDirectory, false))
            {
                form.Show();
                Assert.False(Get<SplitContainer>(form, "splitContainerMain").Visible);
                Assert.False(Get<ToolStripItem>(form, "changePasswordToolStripMenuItem").Enabled);
                // Queued before the menu click, because that click shows the login dialog again.
                Login("admin", "admin");
                Call(form, "loginToolStripMenuItem1_Click", null, EventArgs.Empty);
                Assert.True(Get<SplitContainer>(form, "splitContainerMain").Visible);
                // The root node of the tree is the machine name.
                Assert.Equal("localhost", Tree(form).Nodes[0].Text);
            }
        }

        [Fact]
        public void DiscoveryFindsThePluginAndShowsAMissingFolderInTheStatusLabel()
        {
            // The names are sorted because discovery order is not fixed.
            Assert.Equal(new[] { "Area", "Detector" }, AWPIConfigurationControlsDiscovery.GetAWPIConfigurationControlObjectFactories(pluginDirectory).Select(f => f.AWPIObjectType).OrderBy(t => t));
            using (FormAlarmWatchManager form = Start(Path.Combine(binDirectory, "missing")))
            {
                ToolStripItem label = Get<ToolStripItem>(form, "toolStripStatusLabel");
                // Formatting with an empty argument leaves the message text around the
                // placeholder. The label text must start with that text.
                Assert.StartsWith(String.Format(ResourcesAlarmWatchManager.AWPIConfigurationControlObjectDiscoveryErrorMessage, ""), label.Text);
                Assert.True(label.Available);
            }
        }

        [Fact]
        public void TheTreeNestsTheObjectsUnderTheMachineAndShowsTheSelectedOne()
        {
            using (FormAlarmWatchManager form = Start(pluginDirectory))
            {
                TreeNode root = Tree(form).Nodes[0];
                // The machine node's direct children are the top-level objects, and the first one
                // holds two children.
                Assert.Equal(new[] { "Main Building", "Warehouse" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(2, root.Nodes[0].Nodes.Count);
                Tree(form).SelectedNode = root.Nodes[0].Nodes[0];
                // Selecting a node loads that object into the configuration view.
                Assert.Equal("Lobby Smoke Detector", NameBox(form).Text);
            }
        }

        [Fact]
        public void ApplyStoresTheEditAndAbandonBringsBackTheStoredValues()
        {
            using (FormAlarmWatchManager form = Start(pluginDirectory))
            {
                AlarmWatchSystemTreeView tree = SystemTree(form);
                ConfigurationView view = Get<ConfigurationView>(form, "configurationView");
                tree.SelectedNodeGuid = lobby;
                NameBox(form).Text = "Lobby";
                // An unsaved edit adds " *" to the node text and keeps the stored name.
                Assert.Equal("Lobby Smoke Detector *", Tree(form).SelectedNode.Text);
                view.ApplyChanges();
                Assert.Equal("Lobby", StoredName(lobby));
                Assert.Equal("Lobby", Tree(form).SelectedNode.Text);
                NameBox(form).Text = "Hall";
                // Abandoning reloads the last applied values and clears the tree's dirty flag.
                view.AbandonSettings();
                Assert.Equal("Lobby", NameBox(form).Text);
                Assert.False(tree.Dirty);
            }
        }

        [Fact]
        public void MovingOffAnEditedNodeAsksToStayOrSave()
        {
            using (FormAlarmWatchManager form = Start(pluginDirectory))
            {
                AlarmWatchSystemTreeView tree = SystemTree(form);
                tree.SelectedNodeGuid = lobby;
                NameBox(form).Text = "Lobby";
                // Cancel on the save question undoes the move, so the edited node stays selected.
                Answer(DialogResult.Cancel);
                tree.SelectedNodeGuid = building;
                Assert.Equal(lobby, tree.SelectedNodeGuid);
                // Yes saves the edit and then lets the selection move.
                Answer(DialogResult.Yes);
                tree.SelectedNodeGuid = building;
                Assert.Equal(building, tree.SelectedNodeGuid);
                Assert.Equal("Lobby", StoredName(lobby));
            }
        }

        [Fact]
        public void RemoveTakesTheObjectWithItsChildrenAndSelectsTheParent()
        {
            using (FormAlarmWatchManager form = Start(pluginDirectory))
            {
                AlarmWatchSystemTreeView tree = SystemTree(form);
                tree.SelectedNodeGuid = lobby;
                // Removing lobby leaves its parent, building, selected.
                Call(form, "configurationView_OnRemoveNode", null, EventArgs.Empty);
                Assert.Equal(building, tree.SelectedNodeGuid);
                Call(tree, "removeToolStripMenuItem_Click", null, EventArgs.Empty);
                // Removing building takes its remaining child with it and leaves no selection.
                Assert.Equal(Guid.Empty, tree.SelectedNodeGuid);
                Assert.Equal(new[] { "Warehouse" }, new AdministrationQueue("localhost").GetAlarmWatchSystem().AWPIObjects.Select(o => o.Name));
                // The server answers on its own thread.
                form.Show();
                Tree(form).SelectedNode = Tree(form).Nodes[0].Nodes[0];
                NameBox(form).Text = "Store";
                Exception error = null;
                // With this check on, touching a control from the server thread throws. The
                // response handler therefore has to marshal its work to the UI thread.
                Control.CheckForIllegalCrossThreadCalls = true;
                Thread server = new Thread(() =>
                {
                    try { Call(form, "RemoveAWPIObjectResponseReceived", new RemoveAWPIObjectResponseMessage()); }
                    catch (Exception e) { error = e; }
                });
                server.Start();
                while (server.IsAlive) Application.DoEvents();
                // The flag is static and affects every control, so it is turned off again.
                Control.CheckForIllegalCrossThreadCalls = false;
                Assert.Null(error);
            }
        }

        [Fact]
        public void ChangePasswordNeedsTheOldPasswordAndAMatchingConfirmation()
        {
            AdministrationQueue queue = new AdministrationQueue("localhost");
            FormChangePassword dialog = new FormChangePassword(queue, new User { Name = "admin" });
            // The first pair has the right old password but a confirmation that does not match.
            // The second pair has a wrong old password.
            foreach (string[] refused in new[] { new[] { "admin", "other" }, new[] { "wrong", "new" } })
            {
                dialog.textBoxOldPassword.Text = refused[0];
                dialog.textBoxNewPassword.Text = "new";
                dialog.textBoxConfirmPassword.Text = refused[1];
                dialog.buttonOk_Click(null, EventArgs.Empty);
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                // The old password still logs in after each refusal, which shows it was not
                // changed.
                queue.Login("admin", "admin", AlarmWatchPermission.Administration);
            }
            // The new and confirm boxes still hold "new" from the last refused pair, so only the
            // old password needs correcting.
            dialog.textBoxOldPassword.Text = "admin";
            dialog.buttonOk_Click(null, EventArgs.Empty);
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            // After the change the old password is refused.
            Assert.Throws<UnauthorizedAccessException>(() => queue.Login("admin", "admin", AlarmWatchPermission.Administration));
            queue.Login("admin", "new", AlarmWatchPermission.Administration);
        }

        [Fact]
        public void AboutShowsTheProductAndBuildFromTheResources()
        {
            using (FormAlarmWatchManager form = Start(pluginDirectory))
            {
                string about = null;
                Answer<HelpForm>(help =>
                {
                    about = help.Controls["labelAbout"].Text;
                    // Closing the form ends its modal loop, so the menu handler returns.
                    help.Close();
                });
                Call(form, "aboutToolStripMenuItem_Click", null, EventArgs.Empty);
                // The about text starts with the product and version lines and ends with the build
                // number.
                Assert.StartsWith(ResourcesAlarmWatchManager.HelpProduct + Environment.NewLine + ResourcesAlarmWatchManager.HelpVersion, about);
                Assert.EndsWith(ResourcesAlarmWatchManager.HelpBuildNumber, about);
            }
        }

        [Fact]
        public void ClosingAsksAboutEditsAndValidatesTheNames()
        {
            using (FormAlarmWatchManager form = Start(pluginDirectory))
            {
                SystemTree(form).SelectedNodeGuid = lobby;
                NameBox(form).Text = "Server Room Heat Detector";
                FormClosingEventArgs closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                // Cancel on the question about unsaved edits stops the close.
                Answer(DialogResult.Cancel);
                Call(form, "FormMain_FormClosing", null, closing);
                Assert.True(closing.Cancel);
                // Yes saves the edit, and the dialog that follows is cancelled, which also stops
                // the close.
                Answer(DialogResult.Yes);
                Answer(DialogResult.Cancel);
                Call(form, "FormMain_FormClosing", null, closing);
                Assert.True(closing.Cancel);
                NameBox(form).Text = "";
                Get<ConfigurationView>(form, "configurationView").ApplyChanges();
                // An applied empty name fails validation with a message that contains "no name".
                Assert.Contains("no name", Assert.Throws<InvalidOperationException>(() => SystemTree(form).ValidateConfiguration()).Message);
                // The closing args still have Cancel set to true from the calls above. The handler
                // must set it back to false for the close to go ahead after this OK.
                Answer(DialogResult.OK);
                Call(form, "FormMain_FormClosing", null, closing);
                Assert.False(closing.Cancel);
            }
        }

        [Fact]
        public void WindowSettingsAreSavedUnderTheirNames()
        {
            AlarmWatchManagerFormSettings settings = new AlarmWatchManagerFormSettings();
            settings.MainSplitterDistance = 321;
            settings.FormSize = new System.Drawing.Size(640, 480);
            // The values are saved, so a new settings instance reads them back.
            settings.Save();
            AlarmWatchManagerFormSettings restored = new AlarmWatchManagerFormSettings();
            Assert.Equal(321, restored.MainSplitterDistance);
            Assert.Equal(settings.FormSize, restored.FormSize);
            // Resetting puts the defaults back, so the saved values do not carry into later runs.
            restored.Reset();
        }
    }
}
