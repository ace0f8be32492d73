using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Ionic.Zip;

namespace Tests
{
    /// <summary>
    /// Builds a .upf firmware package as FwUpgradePkg reads it: a zip with a password holding one
    /// .xml (package info, firmware info, target rules), one .s19 and one .md5 for each ("hash *name").
    /// </summary>
    static class UpfPackage
    {
        /// <summary>The password FwUpgradePkg opens packages with (its _PakPassword).</summary>
        public const string Password = "<PACKAGE_PASSWORD>";

        /// <summary>One TARGET_RULES entry; empty lists are left out, as FwUpgradePkg then skips the check.</summary>
        public sealed class Rule
        {
            public string Model;
            public string[] Options = new string[0];
            public string[] HwRevs = new string[0];             // hex, as Verify reads them
            public string[] SerialsAllowed = new string[0];
            public string[] SerialsDenied = new string[0];
            public string[][] RangesAllowed = new string[0][];  // { start, stop }
            public string[][] RangesDenied = new string[0][];
            public string[] Warnings = new string[0];
        }

        public static string Write(string version, string s19, params Rule[] rules)
        {
            return Write(version, s19, "MSP430", Password, rules);
        }

        /// <summary>
        /// Writes the package into a new temporary file and returns its path.
        /// </summary>
        public static string Write(string version, string s19, string processor, string password, params Rule[] rules)
        {
            XElement xml = new XElement("UPGRADE_FW_PACKAGE",
                new XElement("PACKAGE_INFO",
                    new XElement("PK_REV", "1"),
                    new XElement("PK_DATE", "2024-01-01"),
                    new XElement("PK_FW_FILE", "fw.s19"),
                    new XElement("PK_FW_HASH", "fw.md5"),
                    new XElement("PK_XML_FILE", "pkg.xml"),
                    new XElement("PK_XML_HASH", "pkg.md5")),
                new XElement("FIRMWARE_INFO",
                    new XElement("FW_VER", version),
                    new XElement("FW_DATE", "2024-01-01"),
                    new XElement("FW_PROCESSOR", processor),
                    new XElement("FW_DESCRIPTION", "Test firmware " + version)),
                new XElement("TARGETS_LIST", rules.Select(r => new XElement("TARGET_RULES",
                    new XElement("MODEL", r.Model),
                    r.Options.Select(o => new XElement("OPTION", o)),
                    r.HwRevs.Select(h => new XElement("HW_REV", h)),
                    r.SerialsAllowed.Select(s => new XElement("SERIAL_ALLOWED", s)),
                    r.SerialsDenied.Select(s => new XElement("SERIAL_DENIED", s)),
                    r.RangesAllowed.Select(s => Range("SERIAL_RANGE_ALLOWED", s)),
                    r.RangesDenied.Select(s => Range("SERIAL_RANGE_DENIED", s)),
                    r.Warnings.Select(w => new XElement("WARNING_MESSAGE", w))))));

            byte[] xmlBytes = Encoding.UTF8.GetBytes(xml.ToString());
            byte[] s19Bytes = Encoding.ASCII.GetBytes(s19);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".upf");

            using (ZipFile zip = new ZipFile())
            {
                zip.Password = password;
                zip.AddEntry("pkg.xml", xmlBytes);
                zip.AddEntry("fw.s19", s19Bytes);
                zip.AddEntry("pkg.md5", Md5Line(xmlBytes, "pkg.xml"));
                zip.AddEntry("fw.md5", Md5Line(s19Bytes, "fw.s19"));
                zip.Save(path);
            }
            return path;
        }

        /// <summary>
        /// An S-record file: one S2 record (24-bit address) with the data, then the S8 end record.
        /// </summary>
        public static string S19(int address, byte[] data)
        {
            return Record("S2", (byte)(data.Length + 4), address, 3, data) + "\r\n" + Record("S8", 4, 0, 3, new byte[0]) + "\r\n";
        }

        static string Record(string type, byte count, int address, int adLen, byte[] data)
        {
            byte[] ad = BitConverter.GetBytes(address).Take(adLen).Reverse().ToArray();
            int sum = count + ad.Sum(b => b) + data.Sum(b => b);
            return type + count.ToString("X2") + string.Concat(ad.Concat(data).Select(b => b.ToString("X2"))) + ((byte)~sum).ToString("X2");
        }

        static XElement Range(string name, string[] startStop)
        {
            return new XElement(name, new XElement("SERIAL_START", startStop[0]), new XElement("SERIAL_STOP", startStop[1]));
        }

        static string Md5Line(byte[] content, string name)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(content)).Replace("-", "").ToLower() + " *" + name + "\n";
        }
    }
}
