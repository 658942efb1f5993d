// Stand-in for a configuration plug-in from another maker, which can't be had here: it configures
// the AWPI types of stubs/AlarmWatchSystem.xml with a name and a settings text box.
using System;
using System.Windows.Forms;
using SelvoVan.AWPIConfiguration.AWPIConfigurationControls;
using SelvoVan.XmlObjectInterfaceVersion1_3;

namespace ConfigurationPlugin
{
    public class NameSettingsControl : AWPIConfigurationControl
    {
        readonly TextBox textBoxName = new TextBox();
        readonly TextBox textBoxSettings = new TextBox();

        public NameSettingsControl(AWPIObject awpiObject) : base(awpiObject)
        {
            Label labelName = new Label();
            labelName.Text = "Name:";
            labelName.SetBounds(8, 11, 70, 20);
            textBoxName.SetBounds(80, 8, 250, 20);
            Label labelSettings = new Label();
            labelSettings.Text = "Settings:";
            labelSettings.SetBounds(8, 39, 70, 20);
            textBoxSettings.SetBounds(80, 36, 250, 20);
            textBoxName.TextChanged += new EventHandler(OnSettingsChanged);
            textBoxSettings.TextChanged += new EventHandler(OnSettingsChanged);
            Controls.AddRange(new Control[] { labelName, textBoxName, labelSettings, textBoxSettings });
        }

        public override void LoadSettings()
        {
            textBoxName.Text = AWPIObject.Name;
            textBoxSettings.Text = AWPIObject.Settings;
        }

        public override void SaveSettings()
        {
            AWPIObject.Name = textBoxName.Text;
            AWPIObject.Settings = textBoxSettings.Text;
        }
    }

    public abstract class NameSettingsFactory : IAWPIConfigurationControlObjectFactory
    {
        public abstract string AWPIObjectType { get; }

        public AWPIConfigurationControl CreateAWPIConfigurationControl(AWPIObject awpiObject)
        {
            return new NameSettingsControl(awpiObject);
        }
    }

    public class AreaFactory : NameSettingsFactory
    {
        public override string AWPIObjectType { get { return "Area"; } }
    }

    public class DetectorFactory : NameSettingsFactory
    {
        public override string AWPIObjectType { get { return "Detector"; } }
    }
}
