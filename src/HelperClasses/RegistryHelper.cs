/*
 * Reads one value under HKEY_LOCAL_MACHINE\SOFTWARE, going through Wow6432Node on a 64-bit OS, and
 * returns it as a string, or an empty string when the key or the value is absent.
 */
using System;
using Microsoft.Win32;

namespace ShewhartControlCards.HelperClasses
{
    public static class RegistryHelper
    {
        public static string GetRegistryValue(string regPath, string regValue)
        {
            using var key = Registry.LocalMachine.OpenSubKey((Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\") + regPath);
            if (key == null || key.GetValue(regValue) == null)
                return "";

            return key.GetValue(regValue).ToString();
        }
    }
}
