using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SelvoVan.AEObjects;

namespace SelvoVan.XmlObjectInterfaceVersion1_3
{
    /// <summary>
    /// An object of an alarm system, configured by the plug-in for its AWPIObjectType. Objects
    /// whose ParentId is Guid.Empty stand directly under the system.
    /// </summary>
    public class AWPIObject
    {
        [XmlAttribute]
        public Guid UniqueId { get; set; }

        [XmlAttribute]
        public Guid ParentId { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string AWPIObjectType { get; set; }

        public string Settings { get; set; }
    }

    public class AlarmWatchSystem
    {
        public List<User> Users = new List<User>();
        public List<AWPIObject> AWPIObjects = new List<AWPIObject>();
    }
}
