// Stand-in for Plugin.Settings.CrossSettings of Xam.Plugins.Settings (not the real package). The real
// one keeps values in the device's preferences; this one keeps them in a JSON file,
// <LocalApplicationData>/SOLMEREX/Settings.json (~/.local/share/SOLMEREX unless XDG_DATA_HOME is set;
// made when missing), so that they outlast a restart. The path is worked out at each read and write (a
// test that points HOME or XDG_DATA_HOME elsewhere gets a file of its own) and the file is read at each
// read: nothing is cached. A key that is missing, or whose value does not read as the type asked for,
// gives the default. A null string removes the key, as the real plugin does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static readonly ISettings ms_isCurrent = new FileSettings();

        public static ISettings Current
        {
            get { return ms_isCurrent; }
        }
    }

    internal class FileSettings : ISettings
    {
        private readonly object m_objLock = new object();

        private static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "SOLMEREX", "Settings.json"); }
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            string strValue;
            return TryGet(key, out strValue) ? strValue : defaultValue;
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            string strValue;
            int intValue;
            return TryGet(key, out strValue) && int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue) ? intValue : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            string strValue;
            bool blnValue;
            return TryGet(key, out strValue) && bool.TryParse(strValue, out blnValue) ? blnValue : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            return Set(key, value);
        }

        public bool AddOrUpdateValue(string key, int value)
        {
            return Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public bool AddOrUpdateValue(string key, bool value)
        {
            return Set(key, value ? "True" : "False");
        }

        private bool TryGet(string strKey, out string strValue)
        {
            lock (m_objLock)
            {
                return Load(FilePath).TryGetValue(strKey, out strValue);
            }
        }

        private bool Set(string strKey, string strValue)
        {
            lock (m_objLock)
            {
                string strPath = FilePath;
                Dictionary<string, string> dicValues = Load(strPath);
                if (strValue == null)
                    dicValues.Remove(strKey);
                else
                    dicValues[strKey] = strValue;
                Directory.CreateDirectory(Path.GetDirectoryName(strPath));
                File.WriteAllText(strPath, JsonSerializer.Serialize(dicValues, new JsonSerializerOptions { WriteIndented = true }));
                return true;
            }
        }

        private static Dictionary<string, string> Load(string strPath)
        {
            if (!File.Exists(strPath))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(strPath)) ?? new Dictionary<string, string>();
        }
    }
}
