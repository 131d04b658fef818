// Stand-in for BepInEx, the plug-in loader, which cannot be had here: the plug-in attributes, the
// plug-in base class with its log and settings, a log that writes to standard output, and a settings
// file that is really read, clamped and written. Only the members that the mod and the start call.
namespace BepInEx
{
    using System;
    using System.IO;
    using System.Reflection;
    using BepInEx.Configuration;
    using BepInEx.Logging;
    using UnityEngine;

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
            Version = version;
        }

        public string GUID { get; private set; }

        public string Name { get; private set; }

        public string Version { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string processName)
        {
            ProcessName = processName;
        }

        public string ProcessName { get; private set; }
    }

    /// <summary>
    ///     A plug-in's log and its settings file at BepInEx/config/GUID.cfg under the working folder,
    ///     both made from the class's BepInPlugin attribute.
    /// </summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; private set; }

        protected ConfigFile Config { get; private set; }
    }
}

namespace BepInEx.Logging
{
    using System;

    /// <summary>
    ///     Writes each line as [Level: Source] message to standard output.
    /// </summary>
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; private set; }

        public void LogInfo(object data)
        {
            Write("Info", data);
        }

        public void LogWarning(object data)
        {
            Write("Warning", data);
        }

        public void LogError(object data)
        {
            Write("Error", data);
        }

        private void Write(string level, object data)
        {
            Console.WriteLine("[" + level + ": " + SourceName + "] " + data);
        }
    }
}

namespace BepInEx.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    ///     A settings file of [Section] headers, Key = Value lines and # comments. Bind takes a value
    ///     from the file where it is set there, clamps it into its range, and writes the file again
    ///     with every setting bound so far, so that a user finds what there is to set.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<string, string> _read = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            if (!File.Exists(ConfigFilePath))
            {
                return;
            }

            string section = string.Empty;
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (!line.StartsWith("#") && equals > 0)
                {
                    _read[section + "." + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; private set; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue,
            ConfigDescription configDescription)
        {
            T value = defaultValue;
            string text;
            if (_read.TryGetValue(section + "." + key, out text))
            {
                try
                {
                    value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    // An unreadable value leaves the default in force, and the file is written
                    // again with it.
                }
            }

            if (configDescription.AcceptableValues != null)
            {
                value = (T)configDescription.AcceptableValues.Clamp(value);
            }

            var entry = new ConfigEntry<T>(section, key, configDescription, value);
            _entries.Add(entry);
            Save();
            return entry;
        }

        private void Save()
        {
            var text = new StringBuilder();
            foreach (IGrouping<string, ConfigEntryBase> section in _entries.GroupBy(e => e.Section))
            {
                text.AppendLine("[" + section.Key + "]");
                text.AppendLine();
                foreach (ConfigEntryBase entry in section)
                {
                    text.AppendLine("# " + entry.Description.Description);
                    if (entry.Description.AcceptableValues != null)
                    {
                        text.AppendLine("# " + entry.Description.AcceptableValues);
                    }

                    text.AppendLine(entry.Key + " = " + entry.ValueText);
                    text.AppendLine();
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(string section, string key, ConfigDescription description)
        {
            Section = section;
            Key = key;
            Description = description;
        }

        public string Section { get; private set; }

        public string Key { get; private set; }

        public ConfigDescription Description { get; private set; }

        internal abstract string ValueText { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        internal ConfigEntry(string section, string key, ConfigDescription description, T value)
            : base(section, key, description)
        {
            Value = value;
        }

        /// <summary>
        /// Setting Value here only stores it, neither clamping nor writing the file, unlike
        /// BepInEx, whose setter clamps into the acceptable range, raises SettingChanged and saves
        /// when SaveOnConfigSet is on.
        /// </summary>
        public T Value { get; set; }

        internal override string ValueText
        {
            // Every value is written lowercased here, strings and enum names too, unlike BepInEx,
            // which lowercases only booleans.
            get { return Convert.ToString(Value, CultureInfo.InvariantCulture).ToLowerInvariant(); }
        }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; private set; }

        public AcceptableValueBase AcceptableValues { get; private set; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// Nothing checks that the minimum lies below the maximum here, unlike BepInEx, which
        /// throws ArgumentException when it does not.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; private set; }

        public T MaxValue { get; private set; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0)
            {
                return MinValue;
            }

            return MaxValue.CompareTo(value) < 0 ? MaxValue : value;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Acceptable range: {0} to {1}", MinValue, MaxValue);
        }
    }
}
