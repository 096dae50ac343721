/*
 * Reads a numeric mode from the first command-line argument, checks the arguments that mode needs,
 * and runs one of four device setup actions: a registry edit, network adapter setup, hook timeout
 * confirmation, or disk write cache setup. For registry mode, Main packs the arguments into a
 * RegistryEditData, and RegistryEdit reads the current value, then writes it or deletes a key or
 * value through Microsoft.Win32.Registry. Every message goes through the Write overloads, which
 * all end in the one that prints to the console and writes and flushes the log. A failure is
 * logged, the log is flushed, and the exception is rethrown, so the process ends with an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AlriTra.Common;
using Microsoft.Win32;

namespace DeviceConfig
{
    class Program
    {
        static void Main(string[] args)
        {
            // Uses the folder of the executing assembly as the working directory, so relative
            // paths resolve there wherever the tool is started from.
            Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Runs before the first Write, since every Write also passes its text to Log.
            Log.SelfHost();

            Write("");
            Write("***********************************************************************");
            Write("Starting DRADETO Device Config (Version {0})", "8.12.0.0");
            Write("***********************************************************************");

            // These checks run before the try block, so Main's catch does not log them; Write
            // still flushes each message.
            if (args.Count() == 0)
            {
                Write(Log.Type.Error, "No input arguments detected");
                throw new ArgumentNullException("At least one input argument is required.");
            }

            int configMode;
            // Each argument gets a trailing space, so the logged line ends with a space.
            StringBuilder receivedArgs = new StringBuilder();
            foreach (string arg in args)
            {
                receivedArgs.Append(string.Format("{0} ", arg));
            }
            Write("Received arguments: {0}", receivedArgs);

            // The mode must parse as an int and match a defined value of DeviceOSConfigModes;
            // "abc" or an undefined number throws here.
            if (!int.TryParse(args[0], out configMode) || !Enum.IsDefined(typeof(DeviceOSConfigModes), configMode))
            {
                Write(Log.Type.Error, "Invalid config mode detected: {0}", args[0]);
                throw new ArgumentException("Invalid config mode requested");
            }

            try
            {
                // A defined mode with no case below matches nothing, so the run only flushes the
                // log and ends normally.
                switch ((DeviceOSConfigModes)configMode)
                {
                    case DeviceOSConfigModes.RegistryChange:


                        int iValueKind;
                        // Argument layout for registry mode: args[1] is the RegistryValueKind
                        // number (for example 4 for DWord, 1 for String, 3 for Binary, -1 for
                        // None), args[2] is the full key path, args[3] is the value name, and
                        // args[4] onward is the value.
                        if (args.Count() < 2 || !int.TryParse(args[1], out iValueKind) || !Enum.IsDefined(typeof(RegistryValueKind), iValueKind))
                        {
                            Write(Log.Type.Error, "Invalid RegistryValueKind detected: {0}", args.Count() > 1 ? args[1] : string.Empty);
                            throw new ArgumentException("Invalid RegistryValueKind requested");
                        }

                        // Four arguments are always needed, and a fifth is needed unless the kind
                        // is None. For None, leaving out the value deletes a subkey tree, for
                        // example "mode -1 HKEY_LOCAL_MACHINE\Software\X Sub".
                        if (args.Count() < 4 || (iValueKind != (int)RegistryValueKind.None && args.Count() < 5))
                        {
                            Write(Log.Type.Error, "Not enough input arguments detected for registry change");
                            throw new ArgumentNullException("Insufficient input arguments for registry change");
                        }


                        // Every argument from index 4 on is joined with single spaces, so "1 2
                        // 3" becomes "1 2 3". No trailing space is added, so a String value is
                        // stored exactly as given.
                        StringBuilder sb = new StringBuilder();
                        for (int i = 4; i < args.Count(); i++)
                        {
                            sb.Append(string.Format(i > 4 ? " {0}" : "{0}", args[i]));
                        }

                        // The returned flag is ignored, so only an exception changes the outcome.
                        RegistryEdit(new RegistryEditData
                        {
                            KeyName = args[2],
                            ValueName = args[3],
                            Value = sb.ToString(),
                            ValueKind = (RegistryValueKind)iValueKind
                        });

                        break;

                    case DeviceOSConfigModes.NetworkChange:
                        // -1 marks "no hardware type given" until args[1] is parsed.
                        int hwTypeInt = -1;
                        bool isLockBoardPI = false;
                        if (args.Count() > 1)
                        {
                            if (!int.TryParse(args[1], out hwTypeInt) || !Enum.IsDefined(typeof(DeviceHardwareTypes), hwTypeInt))
                            {
                                Write(Log.Type.Error, "Invalid hardware type detected: {0}", args[1]);
                                throw new ArgumentException("Invalid hardware type");
                            }
                        }
                        // With exactly two arguments, the hardware type is validated first, and
                        // then this branch throws for the missing third argument.
                        if(args.Length > 2)
                        {
                            // bool.TryParse accepts only "true" or "false", in any letter case, so
                            // "1" or "0" is rejected.
                            if (!bool.TryParse(args[2], out isLockBoardPI))
                            {
                                Write(Log.Type.Error, "Could not parse isLockBoardPI arg");
                                throw new ArgumentException("Invalid isLockBoardPI parameter");
                            }
                        }
                        else
                        {
                            throw new ArgumentException("Need 3 params (mode, hw type, is lock board pi)");
                        }
                        

                        if (hwTypeInt < 0)
                        {
                            throw new Exception("Valid Hardware Type Required");
                        }

                        OperatingSystemConfig.ConfigureNetAdapters((DeviceHardwareTypes)hwTypeInt, isLockBoardPI);

                        break;

                    case DeviceOSConfigModes.HookTimeoutConfig:
                        if (args.Count() < 2)
                        {
                            Write(Log.Type.Error, "Not enough input arguments detected for hook timeout configuration");
                            throw new ArgumentNullException("Insufficient input arguments for hook timeout configuration");
                        }

                        // The raw text of args[1] is passed unparsed, and any further arguments
                        // are ignored.
                        OperatingSystemConfig.ConfirmHookTimeout(args[1]);

                        break;

                    // This mode takes no further arguments, and any extras are ignored.
                    case DeviceOSConfigModes.DiskWriteCacheSetup:
                        OperatingSystemConfig.DiskWriteCacheSetup();

                        break;
                }

            }
            catch (Exception e)
            {
                Write(Log.Type.Error, "Failed: {0}", e);
                Log.Flush();
                // A bare throw keeps the original stack trace, so the process ends with the first
                // exception after the log has been flushed.
                throw;
            }

            Log.Flush();
        }

        /// <summary>
        /// Returns true only when a value was written. Deletions and unchanged values return false.
        /// Every exception is logged and rethrown, so a failed edit ends the run with an error.
        /// </summary>
        private static bool RegistryEdit(RegistryEditData change)
        {
            Write("Beginning registry edit for key {0} valuename {1} kind {2}", change.KeyName, change.ValueName, change.ValueKind.ToString());

            bool Success = false;

            try
            {
                switch (change.ValueKind)
                {
                    case RegistryValueKind.DWord:

                        // -1 is returned when the value is missing and null when the key is
                        // missing; both lead to a write. A value that exists but is not a DWord
                        // makes the cast throw, which is then logged and rethrown.
                        var currentValueDword = Registry.GetValue(change.KeyName, change.ValueName, -1);
                        // int.Parse throws on non-integer text or on numbers outside Int32. A
                        // DWord above 0x7FFFFFFF must therefore be given as a negative number:
                        // "-1" stores 0xFFFFFFFF, while "4294967295" overflows.
                        int newValueDword = int.Parse(change.Value);
                        if (currentValueDword == null || (int)currentValueDword != newValueDword)
                        {
                            Write("Making registry change: {0} - {1} = {2}", change.KeyName, change.ValueName, change.Value);
                            Registry.SetValue(change.KeyName, change.ValueName, newValueDword, change.ValueKind);
                            Success = true;
                        }
                        break;
                    case RegistryValueKind.String:
                        // The default for a missing value is picked so it never equals the new
                        // value: "EMPTY" when the new value is empty, and an empty string
                        // otherwise. A missing value is therefore always written. An existing
                        // value that is not a string makes the cast below throw.
                        var defaultValueString = string.IsNullOrEmpty(change.Value) ? "EMPTY" : string.Empty;
                        var currentValueString = Registry.GetValue(change.KeyName, change.ValueName, defaultValueString);
                        var newValueString = change.Value;
                        if (currentValueString == null || (string)currentValueString != newValueString)
                        {
                            Write("Making registry change: {0} - {1} = {2}", change.KeyName, change.ValueName, change.Value);
                            Registry.SetValue(change.KeyName, change.ValueName, newValueString, change.ValueKind);
                            Success = true;
                        }

                        break;
                    case RegistryValueKind.Binary:

                        var currentValueBinary = Registry.GetValue(change.KeyName, change.ValueName, new byte[0]);
                        // The value is split on single spaces, and each token must be a decimal
                        // byte from 0 to 255. For example, "1 2 255" becomes {1, 2, 255}, while
                        // "256" or "0x1F" throws. Doubled spaces produce empty tokens, which are
                        // skipped with a warning.
                        string[] args = change.Value.Split(new char[]{ ' ' });
                        List<byte> byteList = new List<byte>();
                        foreach (string val in args)
                        {
                            if (string.IsNullOrWhiteSpace(val)) { Write(Log.Type.Warning, "Empty argument found"); continue; }
                            byte thebyte;
                            if (byte.TryParse(val, out thebyte)) { byteList.Add(thebyte); }
                            else { throw new ArgumentException("Value must be valid byte format"); }
                        }

                        // This branch does no comparison before writing, so it returns true
                        // whenever every token parses.
                        Write("Making registry change: {0} - {1} = {2}", change.KeyName, change.ValueName, change.Value);
                        Registry.SetValue(change.KeyName, change.ValueName, byteList.ToArray(), change.ValueKind);
                        Success = true;

                        break;
                    case RegistryValueKind.None:

                        // Kind None means deletion. Only paths under these two hives are accepted,
                        // and the prefix match is case-sensitive, so
                        // "HKEY_LOCAL_MACHINE\Software\X" opens "Software\X" under LocalMachine
                        // for writing.
                        const string hcr = @"HKEY_CLASSES_ROOT\";
                        const string hklm = @"HKEY_LOCAL_MACHINE\";
                        var regKeyToEdit = string.Empty;
                        RegistryKey rootKey;

                        if (change.KeyName.StartsWith(hcr))
                        {
                            regKeyToEdit = change.KeyName.Substring(hcr.Length);
                            rootKey = Registry.ClassesRoot.OpenSubKey(regKeyToEdit, true);
                        }
                        else if (change.KeyName.StartsWith(hklm))
                        {
                            regKeyToEdit = change.KeyName.Substring(hklm.Length);
                            rootKey = Registry.LocalMachine.OpenSubKey(regKeyToEdit, true);
                        }
                        else
                        {
                            Write(Log.Type.Error, "Unsupported key: {0}", change.KeyName);
                            throw new ArgumentException("Unsupported");
                        }

                        // OpenSubKey returns null for a key that does not exist, so a missing key
                        // is skipped with no log and no error.
                        if (rootKey != null)
                        {
                            // An empty value deletes the subkey tree named by ValueName. Any
                            // non-empty value deletes the named value instead, and its text is not
                            // used. Both deletions throw if the target is missing.
                            if (string.IsNullOrEmpty(change.Value))
                            {
                                Write("Deleting registry key: {0} - {1}", regKeyToEdit, change.ValueName, change.Value);
                                rootKey.DeleteSubKeyTree(change.ValueName);
                            }
                            else
                            {
                                Write("Deleting registry value: {0} - {1}", regKeyToEdit, change.ValueName, change.Value);
                                rootKey.DeleteValue(change.ValueName);
                            }
                        }

                        break;
                    // Kinds with no case above, such as QWord, ExpandString or MultiString, end
                    // here.
                    default:

                        Write(Log.Type.Error, "Attempt to edit non-implemented registry type.");
                        throw new NotImplementedException("Registry type not implemented");
                }
            }
            catch (Exception e)
            {
                Write(Log.Type.Error, "Failed to check/update/delete registry value {0}/{1}: {2}", change.KeyName, change.ValueName, e);
                // Main's catch logs the same failure a second time before it rethrows.
                throw;
            }

            return Success;
        }


        /// <summary>
        /// Every Write overload eventually calls Write(Log.Type, string), which does the console
        /// and log output.
        /// </summary>
        public static void Write(object arg)
        {
            Write(Log.Type.Information, arg);
        }

        public static void Write(Exception e)
        {
            Write(Log.Type.Error, e);
        }

        public static void Write(Log.Type logType, object arg)
        {
            // A null arg throws NullReferenceException here.
            Write(logType, arg.ToString());
        }

        public static void Write(string format, params object[] args)
        {
            Write(Log.Type.Information, format, args);
        }

        public static void Write(Log.Type logType, string format, params object[] args)
        {
            StringBuilder sb = new StringBuilder();
            // A format with more placeholders than arguments throws FormatException. Extra
            // arguments, as in the deletion messages, are ignored.
            sb.AppendFormat(format, args);
            Write(logType, sb.ToString());
        }

        public static void Write(string message)
        {
            Write(Log.Type.Information, message);
        }

        public static void Write(Log.Type logType, string text)
        {
            // The log is flushed after every message, so lines written before a crash are kept.
            Console.WriteLine(text);
            Log.Write(logType, text);
            Log.Flush();
        }

    }
}
