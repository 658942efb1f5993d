/*
 * Delegates and argument types that link the tree view with the configuration view and its host.
 * SettingsChangedEventArgs.Dirty is true after an edit and false after an abandon.
 */
using System;
using SelvoVan.AWPIConfiguration.AWPIConfigurationControls;

namespace SelvoVan.AlarmWatchManagerControls
{
    public delegate void TreeNodeSelectedEvent(object sender, TreeNodeSelectedEventArgs e);
    public delegate void RemoveSelectedNodeClickedEvent(object sender, RemoveSelectedNodeEventArgs e);
    public delegate void SaveSettingsEvent(object sender, EventArgs e);
    public delegate void AbandonSettingsEvent(object sender, EventArgs e);
    public delegate void SettingsChangedEvent(object sender, SettingsChangedEventArgs e);
    public delegate void SettingsAppliedEvent(object sender, EventArgs e);
    public delegate void RemoveNodeEvent(object sender, EventArgs e);

    public class TreeNodeSelectedEventArgs : EventArgs
    {
        public TreeNodeSelectedEventArgs(AWPIConfigurationControl control)
        {
            Control = control;
        }

        /// <summary>
        /// The configuration control of the selected node, or null when it has none.
        /// </summary>
        public AWPIConfigurationControl Control { get; private set; }
    }

    public class RemoveSelectedNodeEventArgs : EventArgs
    {
        public RemoveSelectedNodeEventArgs(Guid uniqueId, Guid parentNodeId)
        {
            UniqueId = uniqueId;
            ParentNodeId = parentNodeId;
        }

        public Guid UniqueId { get; private set; }
        /// <summary>
        /// Guid.Empty for an object directly under the machine root.
        /// </summary>
        public Guid ParentNodeId { get; private set; }
    }

    public class SettingsChangedEventArgs : EventArgs
    {
        public SettingsChangedEventArgs(bool dirty)
        {
            Dirty = dirty;
        }

        public bool Dirty { get; private set; }
    }
}
