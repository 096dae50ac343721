using System;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace AtcTests
{
    /// <summary>
    /// 008 DeviceConfig: the registry change mode, run through the program's own entry point
    /// (argument checks, then RegistryEdit) on Mono's file-backed registry under a test-only key.
    /// </summary>
    public class DeviceConfigTests : IDisposable
    {
        private const string SubKey = @"SOFTWARE\AtcToolsTests";
        private const string Key = @"HKEY_LOCAL_MACHINE\" + SubKey;

        public DeviceConfigTests()
        {
            Registry.LocalMachine.DeleteSubKeyTree(SubKey, false);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(SubKey, false);
        }

        private static void Run(params string[] args)
        {
            try
            {
                Assembly.Load("DeviceConfig").EntryPoint.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void DWordIsWrittenAndAValueOfAnotherKindIsLeftAsItIs()
        {
            Run("2", "4", Key, "Count", "42");
            Assert.Equal(42, Registry.GetValue(Key, "Count", null));

            Registry.SetValue(Key, "Name", "text", RegistryValueKind.String);
            Assert.Throws<InvalidCastException>(() => Run("2", "4", Key, "Name", "7"));
            Assert.Equal("text", Registry.GetValue(Key, "Name", null));
        }

        [Fact]
        public void StringIsStoredAsTheArgumentsJoinedWithoutATrailingSpace()
        {
            Run("2", "1", Key, "Name", "hello", "world");
            Assert.Equal("hello world", Registry.GetValue(Key, "Name", null));
        }

        [Fact]
        public void BinaryStoresDecimalBytesAndRefusesAnythingElse()
        {
            Run("2", "3", Key, "Map", "1", "255", "0");
            Assert.Equal(new byte[] { 1, 255, 0 }, (byte[])Registry.GetValue(Key, "Map", null));

            Assert.Throws<ArgumentException>(() => Run("2", "3", Key, "Map", "256"));
            Assert.Equal(new byte[] { 1, 255, 0 }, (byte[])Registry.GetValue(Key, "Map", null));
        }

        [Fact]
        public void NoneDeletesTheValueWhenOneIsGivenElseTheSubkeyAndOnlyUnderHklmOrHkcr()
        {
            Registry.SetValue(Key, "Gone", 1, RegistryValueKind.DWord);
            Registry.SetValue(Key, "Kept", 2, RegistryValueKind.DWord);
            Registry.SetValue(Key + @"\Child", "Inner", 3, RegistryValueKind.DWord);

            Run("2", "-1", Key, "Gone", "0");
            Assert.Null(Registry.GetValue(Key, "Gone", null));
            Assert.Equal(2, Registry.GetValue(Key, "Kept", null));

            Assert.Throws<ArgumentException>(() => Run("2", "-1", "hkey_local_machine\\" + SubKey, "Child"));
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(SubKey + @"\Child"));

            Run("2", "-1", Key, "Child");
            Assert.Null(Registry.LocalMachine.OpenSubKey(SubKey + @"\Child"));
            Assert.Equal(2, Registry.GetValue(Key, "Kept", null));
        }

        [Fact]
        public void ModesAndKindsAreNumbersOfDefinedMembers()
        {
            Assert.Throws<ArgumentException>(() => Run("RegistryChange", "4", Key, "Count", "1"));
            Assert.Throws<ArgumentException>(() => Run("3"));
            Assert.Throws<ArgumentException>(() => Run("2", "99", Key, "Count", "1"));
            Assert.Throws<ArgumentNullException>(() => Run("2", "4", Key, "Count"));

            // QWord is a defined kind that RegistryEdit does not handle: refused there with an error, nothing written.
            Assert.Throws<NotImplementedException>(() => Run("2", "11", Key, "Count", "1"));
            Assert.Null(Registry.GetValue(Key, "Count", null));
        }
    }
}
