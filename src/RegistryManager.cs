/*
 * Registers the running executable's file name under the browser emulation feature key, first in
 * the native key and then under Wow6432Node, writing 8000 wherever no non-negative integer entry
 * exists yet.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;


namespace BrightAuthorZoneConverter
{
    public class RegistryManager
    {
        public static void CheckKeys()
        {
            string processName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

            // A missing value gives the default -1, a missing key gives null, and a non-integer
            // value fails the cast; each of these ends as -1 and leads to the write.
            var value = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION", processName, -1) as int? ?? -1;

            if (value < 0)
            {
                try
                {
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION", processName, 8000);
                }
                catch (System.Exception)
                {
                    // A failed write ends the method quietly, so the Wow6432Node key is then
                    // neither read nor written.
                    return;
                }

            }

            var wow6432value = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION", processName, -1) as int? ?? -1;

            if (wow6432value < 0)
            {
                try
                {
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION", processName, 8000);
                }
                catch (System.Exception)
                {
                    return;
                }
            }
        }
    }
}
