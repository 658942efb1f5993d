using System.Xml.Serialization;

namespace SelvoVan.AEObjects
{
    /// <summary>
    /// Rights of an alarm system user, each greater one including those below it.
    /// </summary>
    public enum AlarmWatchPermission { None, Operation, Administration }

    public class User
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Kept by the server; empty in the systems it hands out.
        /// </summary>
        [XmlAttribute]
        public string Password { get; set; }

        [XmlAttribute]
        public AlarmWatchPermission Permission { get; set; }
    }
}
