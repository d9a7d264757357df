// Stand-in for BepInEx (BepInEx, BepInEx.Configuration), written for this project from what the
// plug-in calls; not BepInEx's code. A plug-in's Config is BepInEx/config/<GUID>.cfg under the
// current directory: Bind reads a setting from it, and writes the file with the defaults when the
// setting is missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public string GUID, Name, Version;
		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.GUID = GUID;
			this.Name = Name;
			this.Version = Version;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class BepInDependency : Attribute
	{
		public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
		public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { }
	}

	public static class Paths
	{
		public static string ConfigPath => Path.Combine("BepInEx", "config");
	}

	public class BaseUnityPlugin : UnityEngine.MonoBehaviour
	{
		public ConfigFile Config { get; }

		protected BaseUnityPlugin()
		{
			Config = new ConfigFile(Path.Combine(Paths.ConfigPath, GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
		}
	}
}

namespace BepInEx.Configuration
{
	public class ConfigDefinition
	{
		public string Section { get; }
		public string Key { get; }
		public ConfigDefinition(string section, string key)
		{
			Section = section;
			Key = key;
		}
	}

	public class ConfigDescription
	{
		public string Description { get; }
		public ConfigDescription(string description) { Description = description; }
	}

	public abstract class ConfigEntryBase
	{
		public ConfigDefinition Definition { get; protected set; }
		public ConfigDescription Description { get; protected set; }
		public abstract string GetSerializedValue();
		public abstract void SetSerializedValue(string value);
	}

	public class ConfigEntry<T> : ConfigEntryBase
	{
		public T Value { get; set; }
		internal ConfigEntry(ConfigDefinition definition, T defaultValue, ConfigDescription description)
		{
			Definition = definition;
			Description = description;
			Value = defaultValue;
		}
		public override string GetSerializedValue() => Value is bool b ? (b ? "true" : "false") : Value.ToString();
		public override void SetSerializedValue(string value) =>
			Value = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), value, true) : (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
	}

	// The file holds "[Section]" headers, "## description" comments and "Key = value" lines.
	public class ConfigFile
	{
		private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
		private Dictionary<(string, string), string> fileValues;
		public string ConfigFilePath { get; }

		public ConfigFile(string configPath)
		{
			ConfigFilePath = configPath;
			fileValues = ReadFile();
		}

		public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
		{
			var entry = new ConfigEntry<T>(configDefinition, defaultValue, configDescription);
			entries.Add(entry);
			if (fileValues.TryGetValue((configDefinition.Section, configDefinition.Key), out string value)) entry.SetSerializedValue(value);
			else Save();
			return entry;
		}

		// Host's part as in BepInEx: the values are read again from the file.
		public void Reload()
		{
			fileValues = ReadFile();
			foreach (ConfigEntryBase entry in entries)
				if (fileValues.TryGetValue((entry.Definition.Section, entry.Definition.Key), out string value)) entry.SetSerializedValue(value);
		}

		private Dictionary<(string, string), string> ReadFile()
		{
			var values = new Dictionary<(string, string), string>();
			string section = null;
			foreach (string raw in File.Exists(ConfigFilePath) ? File.ReadAllLines(ConfigFilePath) : new string[0])
			{
				string line = raw.Trim();
				if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
				else if (line.Contains("=") && !line.StartsWith("#"))
					values[(section, line.Substring(0, line.IndexOf('=')).Trim())] = line.Substring(line.IndexOf('=') + 1).Trim();
			}
			return values;
		}

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
			File.WriteAllLines(ConfigFilePath, entries.GroupBy(e => e.Definition.Section).SelectMany(g => new[] { "[" + g.Key + "]", "" }
				.Concat(g.SelectMany(e => new[] { "## " + e.Description?.Description, e.Definition.Key + " = " + e.GetSerializedValue(), "" }))));
		}
	}
}
