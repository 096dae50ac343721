using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using AlriTra.Common;
using System.Xml;
using Common;

namespace ATC_Admin.BusinessClasses
{
    /// <summary>
    /// Loads and saves AtcAdminPreferences.xml from the current working directory.
    /// </summary>
    public static class AdminPreferencesManager
    {
        /// <summary>
        /// Returns false whenever defaults were used; preferences is always assigned, with English
        /// and one default service config as the fallback.
        /// </summary>
        public static bool GetAdminPreferences(out AdminPreferences preferences)
        {
            bool successful = false;

            try
            {
                using (FileStream fs = new FileStream("AtcAdminPreferences.xml", FileMode.Open, FileAccess.Read))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are forbidden and there is no resolver, so the file cannot pull in
                    // external entities.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;

                    using (XmlReader reader = XmlReader.Create(fs, settings))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(AdminPreferences));
                        preferences = (AdminPreferences)serializer.Deserialize(reader);
                    }

                }
                Languages lang;
                if (Enum.TryParse(preferences.AdminLanguage, out lang)) {
                    preferences.AdminLanguageSafe = lang;
                }
                else
                {
                    Log.Write(Log.Type.WARNING_LOG, "Could not parse language from config file, defaulting to english");
                    preferences.AdminLanguageSafe = Languages.English;
                }

                // Older files keep services as parallel comma-separated lists; entry idx of each
                // list forms one config. A shorter names or ports list throws, and the general
                // catch falls back to defaults.
                if (preferences.ServiceConnectionConfigs == null)
                {
                    // A null ServiceCommonNames, ServicePorts or ServiceMachineNames also throws
                    // here and leads to defaults.
                    var commonNames = preferences.ServiceCommonNames.Split(',').ToArray();
                    var ports = preferences.ServicePorts.Split(',').ToArray();

                    preferences.ServiceConnectionConfigs =
                        preferences.ServiceMachineNames.Split(',')
                            .Select((n, idx) =>
                            {
                                var config = new ServiceConnectionConfig();
                                config.LoadDefaults();
                                config.MachineName = n;
                                config.DisplayName = commonNames[idx];
                                config.Port = ports[idx];
                                return config;
                            })
                            .ToArray();
                }

                successful = true;
            }
            catch (FileNotFoundException fex)
            {
                Log.Write(fex);

                var defaultConfig = new ServiceConnectionConfig();
                defaultConfig.LoadDefaults();

                preferences = new AdminPreferences
                {
                    AdminLanguageSafe = Languages.English,
                    ServiceConnectionConfigs = new ServiceConnectionConfig[]
                        {
                            defaultConfig
                        }
                };

                // A missing file is created with defaults so the next load finds it; other read
                // errors do not overwrite the existing file.
                SaveAdminPreferences(preferences);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR_LOG, "Unable to read AtcAdminPreferences.xml file. {0}", ex);

                var defaultConfig = new ServiceConnectionConfig();
                defaultConfig.LoadDefaults();

                preferences = new AdminPreferences
                {
                    AdminLanguageSafe = Languages.English,
                    ServiceConnectionConfigs = new ServiceConnectionConfig[]
                        {
                            defaultConfig
                        }
                };
            }

            return successful;
        }

        public static bool SaveAdminPreferences(AdminPreferences newPreferences)
        {
            // Write the preferences to the preferences file
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(AdminPreferences));
                // This truncates and overwrites the file. If Serialize throws, the writer is not
                // closed, so the file can be left partial.
                System.IO.TextWriter xmlWriter = new System.IO.StreamWriter("AtcAdminPreferences.xml");
                serializer.Serialize(xmlWriter, newPreferences);
                xmlWriter.Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
            return true;
        }
    }
}
