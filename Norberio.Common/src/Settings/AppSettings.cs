using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace Norberio.Common.Settings
{
	/// <summary>
	/// Keeps sections of named values in an XML file; each value is read back as the type it was stored with.
	/// </summary>
	public class AppSettings
	{
		private readonly List<IniSection> sections = new List<IniSection>();
		private string fileName;

		public AppSettings()
		{
		}

		public AppSettings(string file)
		{
			fileName = file;
		}

		/// <summary> Reads the file given to the constructor; the sections held so far are replaced. </summary>
		public void Load()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			RemoveAll();
			foreach (XmlElement sect in doc.DocumentElement.SelectNodes("Section"))
			{
				foreach (XmlElement set in sect.SelectNodes("Setting"))
				{
					Type type = Type.GetType(set.GetAttribute("Type"), true);
					SetVal(sect.GetAttribute("Name"), set.GetAttribute("Name"),
						TypeDescriptor.GetConverter(type).ConvertFromInvariantString(set.InnerText));
				}
			}
		}

		public void Save()
		{
			Save(fileName);
		}

		public void Save(string file)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("AppSettings"));
			foreach (IniSection section in sections)
			{
				XmlElement sect = (XmlElement)root.AppendChild(doc.CreateElement("Section"));
				sect.SetAttribute("Name", section.Name);
				for (int i = 0; i < section.Settings.Count; i++)
				{
					IniSetting setting = section[i];
					XmlElement set = (XmlElement)sect.AppendChild(doc.CreateElement("Setting"));
					set.SetAttribute("Name", setting.Name);
					set.SetAttribute("Type", setting.Value.GetType().AssemblyQualifiedName);
					set.InnerText = TypeDescriptor.GetConverter(setting.Value).ConvertToInvariantString(setting.Value);
				}
			}
			doc.Save(file);
			fileName = file;
		}

		/// <summary> The stored value, or defaultValue where the section or key is absent. </summary>
		public object GetVal(string section, string key, object defaultValue)
		{
			IniSection sect = sections.Find(s => s.Name == section);
			IniSetting setting = sect == null ? null : sect[key];
			return setting == null ? defaultValue : setting.Value;
		}

		public void SetVal(string section, string key, object value)
		{
			IniSection sect = sections.Find(s => s.Name == section);
			if (sect == null)
			{
				sect = new IniSection(section, this);
				sections.Add(sect);
			}
			sect[key] = new IniSetting(key, value);
		}

		public void RemoveAll()
		{
			sections.Clear();
		}
	}

	/// <summary> The settings of one section, by position and by name. </summary>
	public class IniSettings
	{
		private readonly List<IniSetting> items = new List<IniSetting>();
		private readonly AppSettings owner;

		public IniSettings(AppSettings topObject)
		{
			owner = topObject;
		}

		public int Count
		{
			get { return items.Count; }
		}

		public IniSetting this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		/// <summary> null where no setting has that name; setting a name replaces or adds it. </summary>
		public IniSetting this[string name]
		{
			get { return items.Find(s => s.Name == name); }
			set
			{
				int i = items.FindIndex(s => s.Name == name);
				if (i < 0)
					items.Add(value);
				else
					items[i] = value;
			}
		}
	}

	/// <summary> One named value. </summary>
	public class IniSetting
	{
		public IniSetting(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }

		public object Value { get; private set; }
	}
}
