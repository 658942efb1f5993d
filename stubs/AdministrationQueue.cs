// Stand-in for the alarm server's administration queue, which can't be had here. It serves this
// machine alone from an XML file of users (with passwords) and AWPI objects, read at each request
// and written after each change, and answers each request before it returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SelvoVan.AEObjects;
using SelvoVan.CommonClasses;
using SelvoVan.XmlObjectInterfaceVersion1_3;

namespace SelvoVan.AlarmWatchManagerAPI
{
    public class RemoveAWPIObjectResponseMessage
    {
    }

    public class AdministrationQueue
    {
        /// <summary>
        /// The data file; by default the one copied beside the program.
        /// </summary>
        public static string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlarmWatchSystem.xml");

        static readonly XmlSerializer serializer = new XmlSerializer(typeof(AlarmWatchSystem));

        public AdministrationQueue(string machineName)
        {
            if (!machineName.Equals("localhost", StringComparison.OrdinalIgnoreCase) &&
                !machineName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("No alarm server answers on " + machineName + ".");
            }
        }

        static AlarmWatchSystem Read()
        {
            using (FileStream stream = File.OpenRead(DataFile))
            {
                return (AlarmWatchSystem)serializer.Deserialize(stream);
            }
        }

        static void Write(AlarmWatchSystem system)
        {
            using (FileStream stream = File.Create(DataFile))
            {
                serializer.Serialize(stream, system);
            }
        }

        static User FindUser(AlarmWatchSystem system, string userName, string password)
        {
            User user = system.Users.Find(u => u.Name == userName && u.Password == password);
            if (user == null)
            {
                throw new UnauthorizedAccessException("Unknown user or wrong password.");
            }
            return user;
        }

        public void Login(string userName, string password, AlarmWatchPermission permission)
        {
            if (FindUser(Read(), userName, password).Permission < permission)
            {
                throw new UnauthorizedAccessException(userName + " lacks the " + permission + " permission.");
            }
        }

        public AlarmWatchSystem GetAlarmWatchSystem()
        {
            AlarmWatchSystem system = Read();
            system.Users.ForEach(u => u.Password = null);
            return system;
        }

        public void UpdateAWPIObject(GenericDelegate<AWPIObject> callback, AWPIObject awpiObject)
        {
            AlarmWatchSystem system = Read();
            system.AWPIObjects[system.AWPIObjects.FindIndex(o => o.UniqueId == awpiObject.UniqueId)] = awpiObject;
            Write(system);
            callback(awpiObject);
        }

        /// <summary>
        /// Removes the object together with its descendants.
        /// </summary>
        public void RemoveAWPIObject(GenericDelegate<RemoveAWPIObjectResponseMessage> callback, Guid uniqueId)
        {
            AlarmWatchSystem system = Read();
            List<Guid> removed = new List<Guid> { uniqueId };
            for (int i = 0; i < removed.Count; i++)
            {
                removed.AddRange(system.AWPIObjects.FindAll(o => o.ParentId == removed[i]).ConvertAll(o => o.UniqueId));
            }
            system.AWPIObjects.RemoveAll(o => removed.Contains(o.UniqueId));
            Write(system);
            callback(new RemoveAWPIObjectResponseMessage());
        }

        public void ChangePassword(string userName, string oldPassword, string newPassword)
        {
            AlarmWatchSystem system = Read();
            FindUser(system, userName, oldPassword).Password = newPassword;
            Write(system);
        }
    }
}
