/*
 * Holds three boolean settings read from XML elements that share their names. ReadXml walks the
 * whole reader and sets a field for each matching element. Other elements are ignored, and a
 * setting that is missing keeps its default: ShutdownOS true, the two override flags false.
 */
using System;
using System.Xml;

namespace ATCGUI.BusinessClasses
{
    [Serializable]
    class ConfigFileReader
    {
        private bool mShutdownOS = true;
        private bool mOverrideNetworkConfig;
        private bool mOverrideDiskWriteCacheConfig;

        public bool ShutdownOS
        {
            get { return mShutdownOS; }
        }

        public bool OverrideNetworkConfig
        {
            get 
            { 
                return mOverrideNetworkConfig; 
            }
        }

        public bool OverrideDiskWriteCacheConfig
        {
            get 
            { 
                return mOverrideDiskWriteCacheConfig; 
            }
        }

        public void ReadXml(XmlTextReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "ShutdownOS":
                            // ReadElementContentAsBoolean accepts true, false, 1 or 0, throws on
                            // any other text, and moves the reader past the element.
                            mShutdownOS = reader.ReadElementContentAsBoolean();
                            break;
                        case "OverrideNetworkConfig":
                            mOverrideNetworkConfig = reader.ReadElementContentAsBoolean();
                            break;
                        case "OverrideDiskWriteCacheConfig":
                            mOverrideDiskWriteCacheConfig = reader.ReadElementContentAsBoolean();
                            break;
                      
                    }
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Only ShutdownOS is written, as lowercase text; the two override flags are not
            // written.
            writer.WriteElementString("ShutdownOS", mShutdownOS ? "true" : "false");
            writer.WriteEndElement();
        }
    }
}
