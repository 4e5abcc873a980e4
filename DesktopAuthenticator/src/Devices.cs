using System.Collections;
using System.Data;

namespace DesktopAuthenticator
{
    /// <summary>
    /// The program-wide settings and the device list.
    /// A device is the key "Device&lt;n&gt;" with its friendly name as value;
    /// its own values stand in the section of that key (see LocalStorage).
    /// </summary>
    public class Devices : LocalStorage
    {
        public const string LabelTextColor = "LabelTextColor";
        public const string CountdownTextColor = "CountdownTextColor";
        public const string CountdownWaitTextColor = "CountdownWaitTextColor";
        public const string DevicesLastDeviceUsed = "DevicesLastDeviceUsed";
        public const string DevicesStartMinimized = "DevicesStartMinimized";
        public const string DevicesProvisionLastUsername = "DevicesProvisionLastUsername";
        public const string DevicesProvisionLastPassword = "DevicesProvisionLastPassword";
        public const string DevicesProvisionLastUrl = "DevicesProvisionLastUrl";

        private const string Section = "Devices";
        private const string DeviceKeyPrefix = "Device";

        /// <summary>
        /// Each device's own values sit in a section named after its key, so "Device0" is both a
        /// key here and a section name.
        /// </summary>
        public Devices(string schema) : base(Section, schema)
        {
        }

        /// <summary>
        /// Value of the key, null when the file lacks it; a missing color gives its default color
        /// </summary>
        public override string GetByKey(string key)
        {
            string value = base.GetByKey(key);

            // Defaults apply only when the key is absent; a stored value, even an unexpected one,
            // is returned unchanged.
            if (value == null)
            {
                switch (key)
                {
                    case LabelTextColor:
                    case CountdownTextColor:
                        return "Black";
                    case CountdownWaitTextColor:
                        return "Red";
                }
            }
            return value;
        }

        /// <summary>
        /// Friendly names of all devices
        /// </summary>
        public ArrayList GetDeviceList()
        {
            ArrayList list = new ArrayList();

            foreach (DataRow row in Load().Tables["Setting"].Rows)
            {
                if (IsDeviceKey(row))
                {
                    list.Add(row["Value"]);
                }
            }
            return list;
        }

        /// <summary>
        /// Key of the device with this friendly name, or null
        /// </summary>
        public string FindDevice(string friendlyName)
        {
            foreach (DataRow row in Load().Tables["Setting"].Rows)
            {
                // With duplicate friendly names, the first matching row in table order wins.
                if (IsDeviceKey(row) && row["Value"].Equals(friendlyName))
                {
                    return (string)row["Key"];
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a device with this friendly name
        /// </summary>
        /// <returns>the new device key</returns>
        public string AddDevice(string friendlyName)
        {
            int n = 0;

            // Takes the lowest free number, so gaps are reused: with Device0 and Device2 present,
            // the new key is Device1.
            while (base.GetByKey(DeviceKeyPrefix + n) != null)
            {
                n++;
            }

            string key = DeviceKeyPrefix + n;
            AddNew(key, friendlyName);
            return key;
        }

        /// <summary>
        /// Drops the device with this friendly name and all its values
        /// </summary>
        public void RemoveDevice(string friendlyName)
        {
            string key = FindDevice(friendlyName);

            if (key == null)
            {
                return;
            }

            DataSet data = Load();
            DataTable settings = data.Tables["Setting"];

            // Walks backwards so RemoveAt does not shift rows that have not been visited yet.
            for (int i = settings.Rows.Count - 1; i >= 0; i--)
            {
                DataRow row = settings.Rows[i];
                // Matches both the device's own section and its name entry in the Devices section.
                if (key.Equals(row["Section"]) || (Section.Equals(row["Section"]) && key.Equals(row["Key"])))
                {
                    settings.Rows.RemoveAt(i);
                }
            }
            // Nothing is written when no device has this name, because of the early return above.
            Save(data);
        }

        private static bool IsDeviceKey(DataRow row)
        {
            string key = (string)row["Key"];

            // The numeric suffix keeps settings such as "DevicesLastDeviceUsed" out of the list:
            // "sLastDeviceUsed" is not a number.
            return Section.Equals(row["Section"]) && key.StartsWith(DeviceKeyPrefix)
                && int.TryParse(key.Substring(DeviceKeyPrefix.Length), out _);
        }
    }
}
