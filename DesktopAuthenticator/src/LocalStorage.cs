using System;
using System.Data;
using System.IO;
using System.Reflection;

namespace DesktopAuthenticator
{
    /// <summary>
    /// The values of one section of the program's settings.
    /// They are kept in ApplicationData.xml, in a DesktopAuthenticator folder under the user's
    /// application data folder, read and written through the embedded schema.
    /// A LocalStorage of a device key ("Device0", ...) holds that device's values.
    /// </summary>
    public class LocalStorage
    {
        public const string DeviceFriendlyName = "DeviceFriendlyName";
        public const string DeviceCompanyName = "DeviceCompanyName";
        public const string DeviceUsername = "DeviceUsername";
        public const string DevicePassword = "DevicePassword";
        public const string DeviceCounter = "DeviceCounter";
        public const string DeviceUniqueIdentifier = "DeviceUniqueIdentifier";
        public const string DeviceOtpLength = "DeviceOtpLength";
        public const string DeviceOtpType = "DeviceOtpType";
        public const string DeviceSecretKey = "DeviceSecretKey";
        public const string DeviceSecretKeyOcraClient = "DeviceSecretKeyOcraClient";
        public const string DeviceSecretKeyOcraServer = "DeviceSecretKeyOcraServer";
        public const string Protected = "Protected";
        public const string DeviceOtpWindowSize = "DeviceOtpWindowSize";
        public const string DeviceStartingCounter = "DeviceStartingCounter";
        public const string DevicePrintedSerialNumber = "DevicePrintedSerialNumber";
        public const string DeviceProvisionDate = "DeviceProvisionDate";
        public const string DeviceAuthServerUrl = "DeviceAuthServerUrl";
        public const string DeviceExpiration = "DeviceExpiration";

        /// <summary>
        /// Every key is stored under this section, so the same key in two sections is two separate
        /// rows.
        /// </summary>
        private readonly string _mSection;
        private readonly string _mSchema;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="section">the device key, or the section of program-wide values</param>
        /// <param name="schema">name of the embedded schema resource</param>
        public LocalStorage(string section, string schema)
        {
            _mSection = section;
            _mSchema = schema;
        }

        /// <summary>
        /// The settings file
        /// </summary>
        public static string FileName
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "DesktopAuthenticator", "ApplicationData.xml");
            }
        }

        /// <summary>
        /// Value of the key in this section, null when the file lacks it
        /// </summary>
        public virtual string GetByKey(string key)
        {
            // Each call rereads the whole file. Values written by any other instance are therefore
            // seen at once.
            DataRow row = FindRow(Load(), _mSection, key);

            // A DBNull value also yields null.
            return (row == null) ? null : row["Value"] as string;
        }

        public void UpdateByKey(string key, string value)
        {
            AddNew(key, value);
        }

        /// <summary>
        /// Adds the key with its value, or replaces the value of a key already there
        /// </summary>
        public void AddNew(string key, string value)
        {
            // Each call loads and rewrites the whole file, so a series of AddNew calls means one
            // file write per call.
            DataSet data = Load();
            DataRow row = FindRow(data, _mSection, key);

            if (row == null)
            {
                // The values are given in column order, which relies on the schema's Setting table
                // having Section, Key, Value in that order.
                data.Tables["Setting"].Rows.Add(_mSection, key, value);
            }
            else
            {
                row["Value"] = value;
            }
            Save(data);
        }

        protected DataSet Load()
        {
            DataSet data = new DataSet();

            // The schema is read first so that ReadXml with IgnoreSchema fills these tables. The
            // resource name must match the embedded name exactly.
            using (Stream schema = Assembly.GetExecutingAssembly().GetManifestResourceStream(_mSchema))
            {
                data.ReadXmlSchema(schema);
            }

            // With no file the tables stay empty. The first GetByKey then returns null and the
            // first AddNew creates the file.
            if (File.Exists(FileName))
            {
                // Data in the file that does not fit the schema is dropped and is lost at the next
                // Save.
                data.ReadXml(FileName, XmlReadMode.IgnoreSchema);
            }
            return data;
        }

        protected static void Save(DataSet data)
        {
            // Needed before the first write. It does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            data.WriteXml(FileName);
        }

        protected static DataRow FindRow(DataSet data, string section, string key)
        {
            // Linear scan that returns the first match. With duplicate rows, only the first one is
            // ever read or updated.
            foreach (DataRow row in data.Tables["Setting"].Rows)
            {
                if (Equals(section, row["Section"]) && Equals(key, row["Key"]))
                {
                    return row;
                }
            }
            return null;
        }
    }
}
