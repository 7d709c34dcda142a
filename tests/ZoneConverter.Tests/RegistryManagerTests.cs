/*
 * Checks that RegistryManager.CheckKeys writes the IE8 browser-emulation value, 8000, for this
 * process's executable name under the local machine key.
 */
using System.Diagnostics;
using System.IO;
using BrightAuthorZoneConverter;
using Microsoft.Win32;
using Xunit;

namespace ZoneConverter.Tests
{
    public class RegistryManagerTests
    {
        internal const string EmulationKey = @"SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION";

        /// <summary>
        /// Emulation values are keyed by the executable's file name.
        /// </summary>
        internal static readonly string ProcessName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

        internal static void RemoveEmulation()
        {
            // Clears the value from both the native and the 32-bit Wow6432Node views; DeleteValue
            // with false ignores a value that is missing.
            foreach (var key in new[] { EmulationKey, EmulationKey.Replace(@"SOFTWARE\", @"SOFTWARE\Wow6432Node\") })
            {
                using (var opened = Registry.LocalMachine.CreateSubKey(key))
                {
                    opened.DeleteValue(ProcessName, false);
                }
            }
        }

        [Fact]
        public void CheckKeysRegistersTheProcessForIE8Mode()
        {
            RemoveEmulation();
            RegistryManager.CheckKeys();
            Assert.Equal(8000, Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + EmulationKey, ProcessName, null));
        }
    }
}
