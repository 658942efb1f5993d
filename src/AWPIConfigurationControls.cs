using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SelvoVan.XmlObjectInterfaceVersion1_3;

namespace SelvoVan.AWPIConfiguration.AWPIConfigurationControls
{
    /// <summary>
    /// Implemented by a configuration plug-in for each AWPI object type that it configures.
    /// </summary>
    public interface IAWPIConfigurationControlObjectFactory
    {
        string AWPIObjectType { get; }

        AWPIConfigurationControl CreateAWPIConfigurationControl(AWPIObject awpiObject);
    }

    /// <summary>
    /// Edits the settings of one AWPI object and raises SettingsChanged on each edit.
    /// </summary>
    public abstract class AWPIConfigurationControl : UserControl
    {
        protected AWPIConfigurationControl(AWPIObject awpiObject)
        {
            AWPIObject = awpiObject;
        }

        public AWPIObject AWPIObject { get; private set; }

        public event EventHandler SettingsChanged;

        /// <summary>
        /// Fills the fields from the object.
        /// </summary>
        public abstract void LoadSettings();

        /// <summary>
        /// Stores the fields into the object.
        /// </summary>
        public abstract void SaveSettings();

        protected void OnSettingsChanged(object sender, EventArgs e)
        {
            if (SettingsChanged != null)
            {
                SettingsChanged(this, e);
            }
        }
    }

    public static class AWPIConfigurationControlsDiscovery
    {
        /// <summary>
        /// Creates every public concrete factory of the assemblies in the directory.
        /// </summary>
        public static List<IAWPIConfigurationControlObjectFactory> GetAWPIConfigurationControlObjectFactories(string directory)
        {
            List<IAWPIConfigurationControlObjectFactory> factories = new List<IAWPIConfigurationControlObjectFactory>();
            foreach (string file in Directory.GetFiles(directory, "*.dll"))
            {
                foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                {
                    if (!type.IsAbstract && typeof(IAWPIConfigurationControlObjectFactory).IsAssignableFrom(type))
                    {
                        factories.Add((IAWPIConfigurationControlObjectFactory)Activator.CreateInstance(type));
                    }
                }
            }
            return factories;
        }
    }
}
