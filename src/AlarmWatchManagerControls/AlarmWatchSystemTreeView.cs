/*
 * Shows the alarm system read from an AdministrationQueue as a tree built from the ParentId links,
 * and turns selection into a configuration control: the factory whose AWPIObjectType matches the
 * node's object creates it, and OnTreeNodeSelectedEvent hands it on. Dirty is set from outside
 * after edits and guards moving away, because BeforeSelect cancels the move and asks whether to
 * save, abandon or stay. Remove only raises OnRemoveNodeClickedEvent with the selected and parent
 * ids; the tree changes nothing itself. Nodes are looked up by Name, which holds a Guid string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SelvoVan.AEObjects;
using SelvoVan.AlarmWatchManagerAPI;
using SelvoVan.AWPIConfiguration.AWPIConfigurationControls;
using SelvoVan.XmlObjectInterfaceVersion1_3;

namespace SelvoVan.AlarmWatchManagerControls
{
    /// <summary>
    /// The alarm system of a machine as a tree: the machine at the root, its AWPI objects nested by
    /// parent. Each node is named by its object's UniqueId, the root by Guid.Empty.
    /// </summary>
    public class AlarmWatchSystemTreeView : UserControl
    {
        readonly TreeView treeView = new TreeView();
        readonly ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
        /// <summary>
        /// Replaced as a whole by SetAWPIConfigurationControlObjectFactories. While it is empty,
        /// every selection yields a null control.
        /// </summary>
        List<IAWPIConfigurationControlObjectFactory> factories = new List<IAWPIConfigurationControlObjectFactory>();
        /// <summary>
        /// Replaced on each Add. GetUser and ValidateConfiguration read this system, not the nodes,
        /// and Clear leaves it as it is.
        /// </summary>
        AlarmWatchSystem alarmWatchSystem = new AlarmWatchSystem();
        bool dirty;

        /// <summary>
        /// OnSaveSettingsEvent, OnAbandonSettingsEvent and OnRemoveNodeClickedEvent are raised
        /// without a null check, so they need subscribers before a prompt or a Remove can happen.
        /// </summary>
        public event TreeNodeSelectedEvent OnTreeNodeSelectedEvent;
        public event RemoveSelectedNodeClickedEvent OnRemoveNodeClickedEvent;
        public event SaveSettingsEvent OnSaveSettingsEvent;
        public event AbandonSettingsEvent OnAbandonSettingsEvent;

        public AlarmWatchSystemTreeView()
        {
            contextMenuStrip.Items.Add("Remove", null, new EventHandler(removeToolStripMenuItem_Click));
            contextMenuStrip.Opening += new CancelEventHandler(contextMenuStrip_Opening);
            treeView.ContextMenuStrip = contextMenuStrip;
            treeView.Dock = DockStyle.Fill;
            // Keeps the selection visible while the focus is in the configuration control.
            treeView.HideSelection = false;
            treeView.BeforeSelect += new TreeViewCancelEventHandler(treeView_BeforeSelect);
            treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);
            treeView.MouseDown += new MouseEventHandler(treeView_MouseDown);
            Controls.Add(treeView);
        }

        /// <summary>
        /// Marks the selected node as edited.
        /// </summary>
        public bool Dirty
        {
            get { return dirty; }
            set
            {
                dirty = value;
                // Only the selected node is marked. The root has no tag and never gets the star.
                // An object named Door shows "Door *" while dirty, and its current Name again once
                // dirty is cleared.
                TreeNode node = treeView.SelectedNode;
                AWPIObject awpiObject = node == null ? null : node.Tag as AWPIObject;
                if (awpiObject != null)
                {
                    node.Text = value ? awpiObject.Name + " *" : awpiObject.Name;
                }
            }
        }

        public Guid SelectedNodeGuid
        {
            // The root and "no selection" both give Guid.Empty.
            get { return treeView.SelectedNode == null ? Guid.Empty : new Guid(treeView.SelectedNode.Name); }
            set
            {
                // Searches the whole tree. An id with no node leaves the selection unchanged. A
                // found node is selected through the normal BeforeSelect and AfterSelect path.
                TreeNode[] nodes = treeView.Nodes.Find(value.ToString(), true);
                if (nodes.Length > 0)
                {
                    treeView.SelectedNode = nodes[0];
                }
            }
        }

        /// <summary>
        /// Called from the discovery's pool thread.
        /// </summary>
        public void SetAWPIConfigurationControlObjectFactories(List<IAWPIConfigurationControlObjectFactory> factories)
        {
            this.factories = factories;
        }

        public void Clear()
        {
            treeView.Nodes.Clear();
        }

        public void Add(AdministrationQueue administrationQueue, string machineName, Guid selectedNodeId)
        {
            // Add does not clear the nodes; the caller calls Clear first.
            alarmWatchSystem = administrationQueue.GetAlarmWatchSystem();
            TreeNode root = treeView.Nodes.Add(Guid.Empty.ToString(), machineName);
            AddChildren(root, Guid.Empty);
            root.ExpandAll();
            // This restores the node that was selected before a reload. If that object is gone,
            // selection falls back to the root.
            SelectedNodeGuid = selectedNodeId;
            if (treeView.SelectedNode == null)
            {
                treeView.SelectedNode = root;
            }
        }

        void AddChildren(TreeNode parent, Guid parentId)
        {
            // Depth first, with siblings in list order. For example, A under Guid.Empty and B
            // under A give machine > A > B. An object whose ParentId names no loaded object is
            // never shown.
            foreach (AWPIObject awpiObject in alarmWatchSystem.AWPIObjects.FindAll(o => o.ParentId == parentId))
            {
                TreeNode node = parent.Nodes.Add(awpiObject.UniqueId.ToString(), awpiObject.Name);
                // The tag is the loaded object itself, so a control created from it edits the same
                // instance that ValidateConfiguration checks.
                node.Tag = awpiObject;
                AddChildren(node, awpiObject.UniqueId);
            }
        }

        public RemoveSelectedNodeEventArgs GetSelectedNodeEventArgs()
        {
            // Needs a selected node. Objects directly under the root get Guid.Empty as their
            // parent id too, because the root's Name is Guid.Empty.
            TreeNode parent = treeView.SelectedNode.Parent;
            return new RemoveSelectedNodeEventArgs(SelectedNodeGuid, parent == null ? Guid.Empty : new Guid(parent.Name));
        }

        public User GetUser(string userName)
        {
            // Exact, case-sensitive name match; null when there is no such user.
            return alarmWatchSystem.Users.Find(u => u.Name == userName);
        }

        /// <summary>
        /// Throws when an AWPI object of the loaded system has no name, or a name that a sibling has too.
        /// </summary>
        public void ValidateConfiguration()
        {
            foreach (AWPIObject awpiObject in alarmWatchSystem.AWPIObjects)
            {
                if (String.IsNullOrEmpty(awpiObject.Name))
                {
                    throw new InvalidOperationException(String.Format("The {0} object {1} has no name.", awpiObject.AWPIObjectType, awpiObject.UniqueId));
                }
                // Quadratic in the object count. It stops at the first fault, so a nameless object
                // is reported before any duplicate. Two objects named Door under one parent fail
                // here.
                if (alarmWatchSystem.AWPIObjects.Exists(o => o != awpiObject && o.ParentId == awpiObject.ParentId && o.Name == awpiObject.Name))
                {
                    throw new InvalidOperationException(String.Format("More than one object under the same parent is named {0}.", awpiObject.Name));
                }
            }
        }

        /// <summary>
        /// While edits are unsaved, asks whether to save them: Yes saves, No abandons them.
        /// Returns true when the user chose Cancel, to stay where he is.
        /// </summary>
        public bool ShowConfirmationDialog()
        {
            // When nothing is dirty, it returns false without asking.
            if (dirty)
            {
                switch (MessageBox.Show("The settings of the selected object have changed. Save them?", "Unsaved settings", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                {
                    case DialogResult.Yes:
                        OnSaveSettingsEvent(this, EventArgs.Empty);
                        break;
                    case DialogResult.No:
                        OnAbandonSettingsEvent(this, EventArgs.Empty);
                        break;
                    default:
                        return true;
                }
            }
            return false;
        }

        void treeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (dirty)
            {
                // Saving rebuilds the tree, so the move is made afresh by the node's id once the
                // question is answered.
                e.Cancel = true;
                Guid target = new Guid(e.Node.Name);
                // Cancel leaves the selection where it was. After Yes or No the same move is tried
                // again. It passes only if the handlers have cleared Dirty; otherwise the question
                // comes back.
                if (!ShowConfirmationDialog())
                {
                    SelectedNodeGuid = target;
                }
            }
        }

        void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            AWPIConfigurationControl control = null;
            AWPIObject awpiObject = e.Node == null ? null : e.Node.Tag as AWPIObject;
            if (awpiObject != null)
            {
                // First factory whose type string matches exactly. The root, or an object with no
                // matching factory, gives a null control.
                IAWPIConfigurationControlObjectFactory factory = factories.Find(f => f.AWPIObjectType == awpiObject.AWPIObjectType);
                if (factory != null)
                {
                    // A new control is created on each selection.
                    control = factory.CreateAWPIConfigurationControl(awpiObject);
                }
            }
            if (OnTreeNodeSelectedEvent != null)
            {
                OnTreeNodeSelectedEvent(this, new TreeNodeSelectedEventArgs(control));
            }
        }

        void treeView_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode node = treeView.GetNodeAt(e.Location);
            if (e.Button == MouseButtons.Right && node != null)
            {
                // Right-clicking first selects the node under the cursor, so the menu acts on it.
                // This also goes through the unsaved-settings prompt. A right-click on empty space
                // keeps the current selection.
                treeView.SelectedNode = node;
            }
        }

        void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Suppresses the menu for the root or when nothing is selected, so only objects can be
            // removed.
            e.Cancel = SelectedNodeGuid == Guid.Empty;
        }

        void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OnRemoveNodeClickedEvent(this, GetSelectedNodeEventArgs());
        }
    }
}
