using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;

namespace SelvoVan.CommonClasses
{
    public delegate void GenericDelegate<T>(T value);

    /// <summary>
    /// Reads arguments of the form /Name:value, for the names of an enum.
    /// </summary>
    public class CommandLineParser
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public CommandLineParser(Array names, string[] args)
        {
            foreach (object name in names)
            {
                string prefix = "/" + name + ":";
                foreach (string arg in args)
                {
                    if (arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        values[name.ToString()] = arg.Substring(prefix.Length);
                    }
                }
            }
        }

        /// <summary>
        /// The value given for the name, or String.Empty when the argument is absent.
        /// </summary>
        public string this[Enum name]
        {
            get
            {
                string value;
                return values.TryGetValue(name.ToString(), out value) ? value : String.Empty;
            }
        }
    }

    public static class LocalizationHelper
    {
        /// <summary>
        /// Sets the culture and UI culture of the application. An empty name leaves them as they are.
        /// </summary>
        public static void SetCulture(WindowsFormsApplicationBase application, string name)
        {
            if (name != String.Empty)
            {
                application.ChangeCulture(name);
                application.ChangeUICulture(name);
            }
        }
    }

    /// <summary>
    /// Per-user window location and size, bound to the form so that Save stores the current bounds.
    /// </summary>
    public class CommonFormSettings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        [DefaultSettingValue("0, 0")]
        public Point FormLocation
        {
            get { return (Point)this["FormLocation"]; }
            set { this["FormLocation"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("800, 600")]
        public Size FormSize
        {
            get { return (Size)this["FormSize"]; }
            set { this["FormSize"] = value; }
        }

        public void BindSettings(Form form)
        {
            form.DataBindings.Add(new Binding("Location", this, "FormLocation", true, DataSourceUpdateMode.OnPropertyChanged));
            form.DataBindings.Add(new Binding("Size", this, "FormSize", true, DataSourceUpdateMode.OnPropertyChanged));
        }
    }
}
