/*
 * Reads, writes and deletes registry values, mostly under RootKey in the current user hive.
 * Relative subfolder names are resolved against RootKey by GetPath. Reads try the 64-bit view
 * first and then the 32-bit view. Writes use the default view. The typed readers (ReadBoolean,
 * ReadString, HasFlag) turn a missing or unusable value into a caller-supplied fallback.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools
{
    public static class RegistryHelper
    {
        public const string RootKey = "SOFTWARE\\ZenleZa\\ZenleZa Nexo";

        /// <summary>
        /// Collects the values of key and then recurses into each subkey, depth first; a missing
        /// key yields an empty list rather than an exception.
        /// </summary>
        public static List<RegistryValue> GetAllValues(RegistryHive registryHive, RegistryView registryView, string key)
        {
            var result = new List<RegistryValue>();
            using (var rootKey = RegistryKey.OpenBaseKey(registryHive, registryView))
            using (var folder = rootKey.OpenSubKey(key))
            {
                if (folder == null)
                    return result;

                {
                    foreach (var name in folder.GetValueNames())
                    {
                        var valueKind = folder.GetValueKind(name);
                        var value = folder.GetValue(name);

                        result.Add(new RegistryValue
                        {
                            RegistryHive = registryHive,
                            RegistryView = registryView,
                            Key = folder.Name,
                            Name = name,
                            Type = valueKind,
                            Data = value
                        });
                    }

                    foreach (var subFolder in folder.GetSubKeyNames())
                    {
                        List<RegistryValue> subfolderResults = GetAllValues(registryHive, registryView,
                            key + "\\" + subFolder);
                        if(subfolderResults.Count > 0)
                            result.AddRange(subfolderResults);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null both when the subkey does not exist and when the value is absent.
        /// </summary>
        public static object Read(RegistryHive registryHive, RegistryView view, string subKey, string keyName)
        {
            using (var rootKey = RegistryKey.OpenBaseKey(registryHive, view))
            using (var folder = rootKey.OpenSubKey(subKey))
            {
                if (folder == null)
                {
                    return null;
                }

                return folder.GetValue(keyName);
            }
        }

        /// <summary>
        /// keyName is the value name and subfolder is resolved by GetPath, as in the other
        /// overloads.
        /// </summary>
        public static object Read(string keyName, string subfolder = null)
        {
            return Read(RegistryHive.CurrentUser, keyName, subfolder);
        }

        public static object Read(RegistryHive registryHive, string keyName, string subfolder = null)
        {
            var subKey = GetPath(subfolder);
            // The 32-bit view is only consulted when the 64-bit view gives null, so a value
            // present in both views is read from the 64-bit one.
            return Read(registryHive, RegistryView.Registry64, subKey, keyName) ?? Read(registryHive, RegistryView.Registry32, subKey, keyName);
        }

        /// <summary>
        /// CreateSubKey creates the folder if it is missing, and DeleteValue with false does not
        /// throw when the value is absent.
        /// </summary>
        public static void Delete(string keyName, string subfolder = "")
        {
            using (var folder = Registry.CurrentUser.CreateSubKey(GetPath(subfolder)))
                folder?.DeleteValue(keyName, false);
        }

        /// <summary>
        /// The stored value is converted to text and parsed, so "True" or "false" work but a DWORD
        /// 1 becomes "1" and returns the fallback.
        /// </summary>
        public static bool ReadBoolean(string key, string subfolder = "", bool fallbackValue = false)
        {
            var value = Read(key, subfolder);
            if (value != null && bool.TryParse(value.ToString(), out bool result))
                return result;

            return fallbackValue;
        }

        public static string ReadString(string key, string subfolder = "", string fallbackValue = null)
        {
            return ReadString(RegistryHive.CurrentUser, key, subfolder, fallbackValue);
        }

        public static string ReadString(RegistryHive registryHive, string key, string subfolder = "", string fallbackValue = null)
        {
            var value = Read(registryHive, key, subfolder);
            return value is null ? fallbackValue : value.ToString();
        }

        public static bool HasFlag(string name, bool defaultValue = false)
        {
            return HasFlag(RegistryHive.CurrentUser, name, defaultValue);
        }

        /// <summary>
        /// Only a numeric value exactly equal to 1 counts as set: 0 or 2 return false, while
        /// strings or a missing value return defaultValue.
        /// </summary>
        public static bool HasFlag(RegistryHive registryHive, string name, bool defaultValue = false)
        {
            object value = Read(registryHive, name, null);
            if (value is byte byteValue)
                return byteValue == (byte) 1;
            else
            if (value is short shortValue)
                return shortValue == (short) 1;
            else if (value is int intValue)
                return intValue == 1;
            else if (value is long longValue)
                return longValue == (long) 1;

            return defaultValue;
        }

        public static void Write(string keyName, object value, RegistryValueKind valueKind, string subfolder = "")
        {
            Write(RegistryHive.CurrentUser, keyName, value, valueKind, subfolder);
        }

        /// <summary>
        /// Unlike Read, this writes only through RegistryView.Default and creates the subfolder
        /// path if it does not exist.
        /// </summary>
        public static void Write(RegistryHive registryHive, string keyName, object value, RegistryValueKind valueKind, string subfolder = "")
        {
            using (var rootKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Default))
            using (var folder = rootKey.CreateSubKey(GetPath(subfolder)))
            {
                folder.SetValue(keyName, value, valueKind);
            }
        }

        /// <summary>
        /// Null or empty gives RootKey; "\\X" is appended directly; "X" gets a separating
        /// backslash, so both forms give RootKey followed by \X.
        /// </summary>
        private static string GetPath(string subfolder)
        {
            if (string.IsNullOrEmpty(subfolder))
            {
                return RootKey;
            }
            if (subfolder.StartsWith("\\"))
            {
                return RootKey + subfolder;
            }
            return "SOFTWARE\\ZenleZa\\ZenleZa Nexo\\" + subfolder;
        }
    }

    /// <summary>
    /// One registry value as reported by GetAllValues, with the hive, view, full key path and value
    /// kind it was read from.
    /// </summary>
    public class RegistryValue
    {
        public object Data { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public RegistryHive RegistryHive { get; set; }
        public RegistryView RegistryView { get; set; }
        public RegistryValueKind Type { get; set; }
    }
}
