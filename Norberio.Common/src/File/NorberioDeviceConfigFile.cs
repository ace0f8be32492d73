/*
 * Reads and writes an XML file that stores the names of a device's presets. A static constructor
 * loads an XML schema embedded in the assembly once for the type. SavePreset builds a Norberio /
 * Device / Presets / Preset element tree from an array of names. LoadPreset checks a file against
 * that schema, then walks the same tree back into an array, throwing SystemException when the
 * device ID, the preset count or an index does not match.
 */
using System;
using System.Text;

using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using System.IO;

namespace Norberio.Common.File
{
    public class NorberioDeviceConfigFile
    {
        /// <summary> XML schema used for validaation </summary>
        private static XmlSchema _schema;

        /// <summary> XML schema public access through a property </summary>
        public static XmlSchema Schema { get { return _schema; } private set { _schema = value; } }


        static NorberioDeviceConfigFile()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The resource name must match the embedded .xsd exactly; warnings and errors raised
            // while reading the schema go to a handler that discards them.
            Stream file = assembly.GetManifestResourceStream("Norberio.Common.File.NorberioDeviceConfig.xsd");
            Schema = XmlSchema.Read(file, IgnoreSchemaReadEvent);
        }

        private static void IgnoreSchemaReadEvent(object sender, ValidationEventArgs e) { }

        public void SavePreset(string fname, string id, string[] presetNames)
        {
            if (presetNames == null) throw new SystemException("Prset name array is null");
            if (presetNames.Length == 0) throw new SystemException("Prset name array is empty");

            XmlDocument document = new XmlDocument();

            // Write down the XML declaration
            XmlDeclaration xmldecl = document.CreateXmlDeclaration("1.0", Encoding.UTF8.WebName, null);
                
            // Add the new node to the document.
            document.AppendChild(xmldecl);

            // Node: Norberio
            XmlElement norberio = document.CreateElement("Norberio");
            norberio.SetAttribute("ver", "1.0");
            // The timestamp uses local time and the current culture's short date and long time
            // formats, so the text differs between machines.
            norberio.SetAttribute("Creation", DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString());
            document.AppendChild(norberio);

            // Node: Device
            XmlElement device = document.CreateElement("Device");
            device.SetAttribute("ID", id);
            device.SetAttribute("ver", "1.0");
            norberio.AppendChild(device);

            // Node: Presets
            XmlElement presets = document.CreateElement("Presets");
            // User records how many presets there are; LoadPreset compares it with the count its
            // caller expects.
            presets.SetAttribute("User", presetNames.Length.ToString());
            device.AppendChild(presets);

            // Node: Preset
            for(int i = 0; i < presetNames.Length; i++)
            {
                XmlElement preset = document.CreateElement("Preset");
                // Index is the position in presetNames, which LoadPreset uses to put each name
                // back into the same slot.
                preset.SetAttribute("Index", i.ToString());
                preset.SetAttribute("Name", presetNames[i]);
                presets.AppendChild(preset);
            }

            document.Save(fname);
        }

        public string[] LoadPreset(string fname, string id, int num)
        {
            string[] names = null;
            XmlSchemaValidator validator = new XmlSchemaValidator();

            if (validator.ValidateXml(fname, Schema))
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, Load does not fetch external resources, such as a DTD, that
                // the file refers to.
                document.XmlResolver = null;
                int index;
                document.Load(fname);
                XmlNode norberio = document.SelectSingleNode("Norberio");
                XmlNode device = norberio.SelectSingleNode("Device");
                // A file saved for another device is rejected before any preset is read.
                if (device.Attributes["ID"].InnerText != id) throw new SystemException("Invalid device ID.");
                XmlNode presets = device.SelectSingleNode("Presets");
                if (presets == null) throw new SystemException("Presets node missing.");
                // The count is compared as text: for num 8, User must be exactly "8".
                if (presets.Attributes["User"].InnerText == num.ToString())
                {
                    names = new string[num];
                    // Names are placed by Index, not by node order; a repeated index overwrites
                    // the earlier name, and an index that never appears leaves null in its slot.
                    foreach (XmlNode node in presets.ChildNodes)
                    {
                        index = Convert.ToInt32(node.Attributes["Index"].InnerText);
                        if (index < num)
                        {
                            names[index] = node.Attributes["Name"].InnerText;
                        }
                        else
                            throw new SystemException(string.Format("Invalid preset index ({0}).", index));
                    }
                }
                else
                {
                    string line = "Selected file contains an invalid number of presets nodes.\n";
                    line += "It must contains " + num.ToString() + " nodes.";
                    throw new SystemException(line);
                }
            }
            else
                throw new SystemException(validator.ValidationErrors);

            return names;
        }

    }
}
