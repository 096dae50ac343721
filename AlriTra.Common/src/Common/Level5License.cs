/*
 * Reads, merges and writes XML device licences: each feature keeps its devices sorted into active,
 * inactive, expired and invalid-key arrays. Loading resets the features and passes every device in
 * each file through AddLicenseFeature, which checks keys and expiry, drops repeats and marks
 * devices replaced by newer or transferred ones as inactive. Device supplies CombinedText, the
 * identity used both for de-duplication and as input to the derived key. Lookups such as
 * IsLicensed and the ForDevice helpers then only read the merged arrays.
 */
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Common
{
    [Serializable]
    [XmlRoot("Level5Licensing")]
    public class Level5License
    {
        [XmlArray]
        [XmlArrayItem(typeof(Feature), ElementName = "Feature")]
        public Feature[] Features { get; set; }

        public Level5License()
        {
            Features = new Feature[0];
        }

        /// <summary>
        /// Builds one line per feature listing device serial numbers by category; a null category
        /// prints as an empty list.
        /// </summary>
        public string LogInfo()
        {
            StringBuilder sb = new StringBuilder();
            if (Features.Count() == 0)
            {
                sb.Append("No Licensed Features");
            }
            else
            {
                foreach(Feature feature in Features)
                {
                    sb.AppendLine(string.Format("Feature = {0}; ActiveDevices = {1}; ExpiredDevices = {2}; InactiveDevices = {3}; InvalidDevices = {4}",
                        feature.Name,
                        feature.ActiveDevices == null? string.Empty : string.Join(", ", feature.ActiveDevices.Select(d => d.SerialNumber)),
                        feature.ExpiredDevices == null? string.Empty : string.Join(", ", feature.ExpiredDevices.Select(d => d.SerialNumber)),
                        feature.InactiveDevices == null? string.Empty : string.Join(", ", feature.InactiveDevices.Select(d => d.SerialNumber)),
                        feature.InvalidKeyDevices == null? string.Empty : string.Join(", ", feature.InvalidKeyDevices.Select(d => d.SerialNumber))));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Serializes first and only then stamps devices lacking a SourceFileName with the full
        /// path, so the stamp never reaches the written XML, where it is ignored anyway. AllDevices
        /// returns new lists holding the same Device objects, so the stamp lands on the stored
        /// devices.
        /// </summary>
        public virtual void SaveToFile(DirectoryInfo fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName.FullName))
            {
                XmlSerializer xmlGeneratorSettings = new XmlSerializer(this.GetType());
                xmlGeneratorSettings.Serialize(writer, this);
            }
            foreach(Feature feature in Features)
            {
                feature.AllDevices.Where(d => string.IsNullOrWhiteSpace(d.SourceFileName)).ToList().ForEach(d =>
                {
                    d.SourceFileName = fileName.FullName;
                });
            }
        }

        /// <summary>
        /// Clears the features, then merges every *.xml file in the directory in the order
        /// Directory.GetFiles returns them. A file that fails to open or parse is logged and
        /// skipped, so features from earlier files remain.
        /// </summary>
        public void LoadFromFilePath(DirectoryInfo filePath)
        {
            string[] fileNames = Directory.GetFiles(filePath.FullName, "*.xml");

            Features = new Feature[0];

            foreach (string fileName in fileNames)
            {
                try
                {
                    AddFromFile(new DirectoryInfo(fileName));
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.Error, "Filename = {0}; {1}", fileName, ex);
                }
            }
        }

        /// <summary>
        /// Unlike LoadFromFilePath, any read or parse error propagates to the caller after the
        /// features have already been cleared.
        /// </summary>
        public void LoadFromFile(DirectoryInfo fileName)
        {
            Features = new Feature[0];
            AddFromFile(fileName);
        }

        private void AddFromFile(DirectoryInfo fileName)
        {
            Level5License newLicense = null;
            using (FileStream fs = new FileStream(fileName.FullName, FileMode.Open, FileAccess.Read))
            {
                XmlReaderSettings settings = new XmlReaderSettings();

                // Documents containing a DTD are rejected, and with no resolver no external
                // resources are fetched.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(fs, settings))
                {
                    XmlSerializer xmlGeneratorSettings = new XmlSerializer(typeof(Level5License));
                    newLicense = (Level5License)xmlGeneratorSettings.Deserialize(reader);
                }
            }

            if (newLicense != null)
            {
                foreach (Feature newFeature in newLicense.Features)
                {
                    // Only the file's short name is recorded as the source here, whereas
                    // SaveToFile records the full path.
                    AddLicenseFeature(newFeature, fileName.Name);
                }
            }
        }

        /// <summary>
        /// Merges one feature's devices into the feature of the same name, creating it if needed.
        /// The check is an ordinal name match, so a repeated name in one file is merged rather than
        /// duplicated.
        /// </summary>
        protected void AddLicenseFeature(Feature newFeature, string sourceFileName)
        {
            List<Feature> features = Features.ToList();

            Feature previousFeature = features.FirstOrDefault(f => f.Name == newFeature.Name);
            if (previousFeature == null)
            {
                previousFeature = new Feature { Name = newFeature.Name };
                features.Add(previousFeature);
            }

            // Earlier inactive devices rejoin the candidates, so a device can become active again
            // once nothing newer supersedes it. Devices already in the expired or invalid-key
            // lists stay there and are not re-checked.
            List<Device> activeDevices = (previousFeature.ActiveDevices ?? new Device[0]).ToList();
            activeDevices.AddRange((previousFeature.InactiveDevices ?? new Device[0]));
            List<Device> expiredDevices = (previousFeature.ExpiredDevices ?? new Device[0]).ToList();
            List<Device> invalidKeyDevices = (previousFeature.InvalidKeyDevices ?? new Device[0]).ToList();

            List<Device> newDevices = newFeature.AllDevices;

            newDevices.ForEach(d => d.SourceFileName = sourceFileName);

            foreach (Device dev in newDevices)
            {
                // The key is checked before expiry, so an expired device with a bad key is filed
                // as invalid-key. A device is skipped if a device with the same CombinedText is
                // already in that list.
                if (!dev.IsKeyValid(newFeature.Name))
                {
                    if (!invalidKeyDevices.Any (d=>string.Equals(d.CombinedText, dev.CombinedText)))
                        invalidKeyDevices.Add(dev);
                }
                else if (dev.IsExpired(DateTime.UtcNow))
                {
                    if (!expiredDevices.Any (d=>string.Equals(d.CombinedText, dev.CombinedText)))
                        expiredDevices.Add(dev);
                }
                else
                {
                    if (!activeDevices.Any(d => string.Equals(d.CombinedText, dev.CombinedText)))
                        activeDevices.Add(dev);
                }
            }

            List<Device> find = new List<Device>(); // To check for duplicates in sn or transferred SN.
            List<Device> inactiveDevices = new List<Device>(); // duplicates are inactive

            // Newest issue date wins. For example, if device B, serial Y, is issued later than
            // device A, serial X, and lists X as transferred, B is kept first; A then matches B's
            // transfer list and becomes inactive. A later-processed device with the same serial as
            // a kept one is also made inactive. Serial comparisons here are case-sensitive.
            foreach (Device dev in activeDevices.OrderByDescending(d => d.IssuedDate))
            {
                if (!find.Any(d => string.Equals(d.CombinedText, dev.CombinedText)))
                {
                    if (find.Any(d => string.Equals(d.SerialNumber, dev.SerialNumber)))
                    {
                        if (!inactiveDevices.Any(d => string.Equals(d.CombinedText, dev.CombinedText)))
                            inactiveDevices.Add(dev);
                    }
                    else if (find.Where(d => d.TransferredFrom != null).SelectMany(d => d.TransferredFrom).Distinct().ToList().Any(sn => string.Equals(sn, dev.SerialNumber)))
                    {
                        if (!inactiveDevices.Any(d => string.Equals(d.CombinedText, dev.CombinedText)))
                            inactiveDevices.Add(dev);
                    }
                    else
                    {
                        find.Add(dev);
                    }
                }
            }

            activeDevices = find;

            // Your're done dances - put devices related to feature back in
            previousFeature.ActiveDevices = activeDevices.Count() == 0 ? null : activeDevices.ToArray();
            previousFeature.ExpiredDevices = expiredDevices.Count() == 0 ? null : expiredDevices.ToArray();
            previousFeature.InactiveDevices = inactiveDevices.Count() == 0 ? null : inactiveDevices.ToArray();
            previousFeature.InvalidKeyDevices = invalidKeyDevices.Count() == 0 ? null : invalidKeyDevices.ToArray();

            Features = features.ToArray();
        }

        /// <summary>
        /// The copy shares the same array and Feature objects. Merging into the original replaces
        /// that array but changes existing Feature objects in place, so the copy sees new device
        /// arrays for existing features but not newly added features.
        /// </summary>
        public Level5License ShallowCopy()
        {
            return new Level5License
            {
                Features = this.Features
            };
        }

        /// <summary>
        /// The enum's ToString must match the stored name exactly; only active devices count.
        /// </summary>
        public bool IsLicensed (FeatureNames featureName, string serialNumber)
        {
            Feature feature = Features.FirstOrDefault(f => f.Name == featureName.ToString());
            return feature != null && feature.IsLicensed (serialNumber);
        }
    }

    [Serializable]
    public class Feature
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlArray]
        [XmlArrayItem(typeof(Device), ElementName = "Device")]
        public Device[] ActiveDevices { get; set; }

        [XmlArray]
        [XmlArrayItem(typeof(Device), ElementName = "Device")]
        public Device[] InvalidKeyDevices { get; set; }

        [XmlArray]
        [XmlArrayItem(typeof(Device), ElementName = "Device")]
        public Device[] InactiveDevices { get; set; }

        [XmlArray]
        [XmlArrayItem(typeof(Device), ElementName = "Device")]
        public Device[] ExpiredDevices { get; set; }

        /// <summary>
        /// Concatenates active, expired, invalid-key and inactive devices into a fresh list on
        /// every read; the Device objects themselves are shared.
        /// </summary>
        [XmlIgnore]
        public List<Device> AllDevices
        {
            get
            {
                List<Device> all = (ActiveDevices??new Device[0]).ToList();
                all.AddRange (ExpiredDevices ?? new Device[0]);
                all.AddRange (InvalidKeyDevices ?? new Device[0]);
                all.AddRange (InactiveDevices ?? new Device[0]);
                return all;
            }
        }

        /// <summary>
        /// Serial match ignores case; transferred serials do not count here.
        /// </summary>
        public bool IsLicensed (string serialNumber)
        {
            return (ActiveDevices != null && ActiveDevices.Any(d=>string.Equals(d.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Matches a device by its own serial or by any serial it was transferred from, ignoring
        /// case; a null category yields null rather than an empty array.
        /// </summary>
        private Device[] ForDevice (Device [] devices, string serialNumber)
        {
            if (devices != null)
                return devices.Where(d => string.Equals(d.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase) || (d.TransferredFrom != null && d.TransferredFrom.Any(t => string.Equals(t, serialNumber, StringComparison.OrdinalIgnoreCase)))).ToArray();
            return null;
        }

        public Device[] InactiveForDevice(string serialNumber)
        {
            return ForDevice(InactiveDevices, serialNumber);
        }

        public Device[] ExpiredForDevice(string serialNumber)
        {
            return ForDevice(ExpiredDevices, serialNumber);
        }

        public Device[] InvalidKeyForDevice(string serialNumber)
        {
            return ForDevice(InvalidKeyDevices, serialNumber);
        }

        /// <summary>
        /// Matches only the device's own serial, unlike ForDevice; pair with
        /// ActiveButTransferredFromDevice to cover transfers.
        /// </summary>
        public Device[] ActiveForDevice (string serialNumber)
        {
            if (ActiveDevices != null)
                return ActiveDevices.Where(d => string.Equals(d.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase)).ToArray();
            return null;
        }

        public Device[] ActiveButTransferredFromDevice(string serialNumber)
        {
            if (ActiveDevices != null)
                return ActiveDevices.Where(d => d.TransferredFrom != null && d.TransferredFrom.Any(t => string.Equals(t, serialNumber, StringComparison.OrdinalIgnoreCase))).ToArray();
            return null;
        }
    }

    [Serializable]
    public class Device
    {
        [XmlAttribute]
        public string SerialNumber { get; set; }

        [XmlElement("Issued")]
        public DateTime IssuedDate { get; set; }

        [XmlElement("Expires")]
        public DateTime ExpirationDate { get; set; }

        [XmlElement ("Transferred")]
        public string [] TransferredFrom { get; set; }

        [XmlElement("Key")]
        public string Key { get; set; }

        [XmlIgnore]
        public string SourceFileName { get; set; }

        /// <summary>
        /// Serial plus issue and expiry dates as eight-digit yyyyMMdd plus the transferred serials
        /// joined with no separator. Time of day and Key are excluded, so devices differing only in
        /// those count as duplicates.
        /// </summary>
        public string CombinedText 
        { 
            get 
            { 
                string text = SerialNumber + IssuedDate.ToString("yyyyMMdd") + ExpirationDate.ToString("yyyyMMdd"); 
                if (TransferredFrom != null) 
                    text += string.Join("", TransferredFrom); 
                return text; 
            } 
        }

        /// <summary>
        /// Expired only when strictly before the given instant; AddLicenseFeature passes UtcNow,
        /// and ExpirationDate is compared without kind conversion.
        /// </summary>
        public bool IsExpired (DateTime currentDateTime)
        {
            return ExpirationDate < currentDateTime;
        }

        public bool IsKeyValid (string featureName)
        {
            // A blank key is always invalid; otherwise the stored key must equal the derived
            // string exactly.
            return !string.IsNullOrWhiteSpace(Key) && Key == GetKey(featureName);
        }

        protected string GetKey (string featureName)
        {
            // The feature name is part of the input, so a key issued for one feature fails for
            // another. Any change to CombinedText's format also invalidates existing keys.
            string keyLiteral = featureName + CombinedText;
            byte [] salt = Encoding.UTF8.GetBytes("LICENSE_SALT_PLACEHOLDER");

            // PBKDF2 with the class's default iteration count and hash; 64 derived bytes encode to
            // an 88-character Base64 string.
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(keyLiteral, salt))
            {
                return Convert.ToBase64String (pbkdf2.GetBytes (64));
            }
        }

        /// <summary>
        /// The TransferredFrom array is shared with the original, and SourceFileName is not copied.
        /// </summary>
        public Device ShallowCopy()
        {
            return new Device()
            {
                SerialNumber = SerialNumber,
                TransferredFrom = TransferredFrom,
                IssuedDate = IssuedDate,
                ExpirationDate = ExpirationDate,
                Key = Key
            };
        }
    }
}
