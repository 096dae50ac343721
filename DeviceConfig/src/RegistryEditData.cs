using Microsoft.Win32;

namespace DeviceConfig
{
    /// <summary>
    /// One registry change requested on the command line: the full key name (with its hive), the
    /// value name, the value as text and its kind (None deletes).
    /// </summary>
    class RegistryEditData
    {
        public string KeyName { get; set; }
        public string ValueName { get; set; }
        public string Value { get; set; }
        public RegistryValueKind ValueKind { get; set; }
    }
}
