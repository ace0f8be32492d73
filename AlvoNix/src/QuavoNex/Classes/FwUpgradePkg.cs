/*
 * Unpacks a password-protected zip firmware upgrade package into the configured work directory and
 * checks that it holds exactly four top-level files: one .xml, one .s19 and two .md5. Each .md5
 * file names a file whose MD5 is recomputed and compared, and the XML description is then parsed
 * into package info, firmware info and a list of target rules. Once the files named in the XML are
 * confirmed present, every extracted file except the .s19 firmware is deleted. Open must run
 * before Verify, because Verify matches a device's model, option, hardware revision and serial
 * against the parsed rules and stores the rule that passes.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using Ionic.Zip;

using SeldeVo;

using AlvoNix.Classes;

namespace QuavoNex.Classes
{
    /// <summary>
    /// One instance can open packages repeatedly: every Open first empties the work directory, and
    /// ReadXml resets all parsed state, so nothing from an earlier package survives a later
    /// successful Open.
    /// </summary>
    public class FwUpgradePkg
    {
        /// <summary>
        /// Top-level element names of the description XML; ReadXml requires the root to be
        /// UPGRADE_FW_PACKAGE with exactly three children, one of each of the following.
        /// </summary>
        private const string XML_ROOT = "UPGRADE_FW_PACKAGE";
        private const string XML_PKG_INFO = "PACKAGE_INFO";
        private const string XML_FW_INFO = "FIRMWARE_INFO";
        private const string XML_TARGETS_LIST = "TARGETS_LIST";
        //
        private const string XML_PKG_INFO_REV = "PK_REV";
        /// <summary>
        /// Children of PACKAGE_INFO; every one except PK_DATE must be present and non-empty, and
        /// the four file and hash names are checked against the extracted files by Open.
        /// </summary>
        private const string XML_PKG_INFO_DATE = "PK_DATE";
        private const string XML_PKG_INFO_FW_FILE = "PK_FW_FILE";
        private const string XML_PKG_INFO_FW_HASH = "PK_FW_HASH";
        private const string XML_PKG_INFO_XML_FILE = "PK_XML_FILE";
        private const string XML_PKG_INFO_XML_HASH = "PK_XML_HASH";
        //
        private const string XML_FW_INFO_VER = "FW_VER";
        /// <summary>
        /// Children of FIRMWARE_INFO; FW_DATE is optional, while the other three must be present
        /// and non-empty.
        /// </summary>
        private const string XML_FW_INFO_DATE = "FW_DATE";
        private const string XML_FW_INFO_PROCESSOR = "FW_PROCESSOR";
        private const string XML_FW_INFO_FW_DESCRIPTION = "FW_DESCRIPTION";
        //
        private const string XML_TARGET_RULES = "TARGET_RULES";
        /// <summary>
        /// Children of one TARGET_RULES element; only MODEL is required and may appear once, while
        /// the other tags may repeat and each occurrence adds a value.
        /// </summary>
        private const string XML_TR_MODEL = "MODEL";
        private const string XML_TR_OPTION = "OPTION";
        private const string XML_TR_SERIAL_ALLOWED = "SERIAL_ALLOWED";
        private const string XML_TR_SERIAL_DENIED = "SERIAL_DENIED";
        private const string XML_TR_SERIAL_RANGE_ALLOWED = "SERIAL_RANGE_ALLOWED";
        private const string XML_TR_SERIAL_RANGE_DENIED = "SERIAL_RANGE_DENIED";
        /// <summary>
        /// Required children of a SERIAL_RANGE_ALLOWED or SERIAL_RANGE_DENIED element, one of each.
        /// </summary>
        private const string XML_TR_SERIAL_START = "SERIAL_START";
        private const string XML_TR_SERIAL_STOP = "SERIAL_STOP";
        private const string XML_TR_HW_REV = "HW_REV";
        private const string XML_TR_WARNING_MESSAGE = "WARNING_MESSAGE";

        /// <summary>
        /// Assigned to the zip before extraction so that password-protected entries can be
        /// decrypted.
        /// </summary>
        private const string _PakPassword = "<PACKAGE_PASSWORD>";

        /// <summary>
        /// Null until ReadXml has parsed a PACKAGE_INFO node; Open reads its file names right after
        /// ReadXml returns.
        /// </summary>
        private PkgInfo _pkgInfo;
        private FwInfo _fwInfo;
        /// <summary>
        /// Holds TargetRule objects in document order, one per TARGET_RULES element; Verify uses
        /// the first one whose model matches.
        /// </summary>
        private ArrayList _alTargetRules;
        /// <summary>
        /// Null until Verify succeeds; a failed Verify leaves the previous value in place, and
        /// ReadXml clears it.
        /// </summary>
        private TargetRule _runningRule;
        /// <summary>
        /// A single MD5 instance, reused by every VerifyHash call.
        /// </summary>
        private MD5 _md5;
        /// <summary>
        /// Read once in the constructor, so later changes to Settings.WorkDir are not seen by this
        /// instance.
        /// </summary>
        private string _workDir;

        public FwUpgradePkg()
        {
            this._workDir = Settings.WorkDir;

            this._md5 = new MD5CryptoServiceProvider();

            // Starts with no package info and an empty rule list, so the properties return null or
            // an empty list before Open.
            this.Reset();
        }

        /// <summary>
        /// Clears all parsed state; called from the constructor and at the start of ReadXml, so a
        /// failing parse never keeps half of an older package's data.
        /// </summary>
        private void Reset()
        {
            this._pkgInfo = null;
            this._fwInfo = null;
            this._alTargetRules = new ArrayList();
            this._runningRule = null;
        }

        /// <summary>
        /// Throws SystemException on every failure: unreadable zip, an entry resolving outside the
        /// work directory, a wrong file count or extension mix, a hash mismatch, an invalid XML, or
        /// a named file that is missing. Files already extracted stay in the work directory when an
        /// exception is thrown.
        /// </summary>
        public void Open(string fileName)
        {
            string file;

            // The directory is emptied first so that leftovers from an earlier package cannot
            // change the file counts checked below.
            this.RemoveAllFiles();

            // extraggo il file
            ZipFile zip;
            try
            {
                // A ZipException while reading the archive is turned into a generic
                // SystemException, so callers only need to handle that one type.
                zip = ZipFile.Read(fileName);
            }
            catch (ZipException)
            {
                throw new SystemException("Error occurred extracting data from upgrade packet file.");
            }

            // The using block disposes the archive once extraction ends, even if a later entry
            // throws.
            using (zip)
            {
                // set password
                zip.Password = _PakPassword;
                //
                foreach (ZipEntry e in zip)
                {
                    try
                    {
                        // Each entry is checked before it is written. For example, an entry named
                        // "../x.s19" resolves to the parent of the work directory and is rejected.
                        if (!this.IsInsideWorkDir(e.FileName))
                        {
                            throw new SystemException("Error occurred extracting data from upgrade packet file.");
                        }

                        // Existing files with the same name are overwritten without prompting,
                        // which cannot collide with earlier packages because the directory was
                        // emptied above.
                        e.Extract(this._workDir, ExtractExistingFileAction.OverwriteSilently);
                    }
                    catch (ZipException)
                    {
                        throw new SystemException("Error occurred extracting data from upgrade packet file.");
                    }
                    catch (SystemException ex)
                    {
                        // The SystemException thrown by the path check above lands here as well,
                        // so every extraction failure surfaces with the same message.
                        throw new SystemException("Error occurred extracting data from upgrade packet file.");
                    }
                }
            }

            // tutto ok
            // controllo se nella directory sono presenti 4 file 
            // - 1 file con estensione .xml
            // - 1 file con estensione .s19
            // - 2 file con estensione .md5

            string[] signatureFiles;
            //
            signatureFiles = Directory.GetFiles(this._workDir, "*.*");
            // Directory.GetFiles searches only the top level of the work directory, so these
            // counts cover files there and not in any subfolders an entry may have created.
            if (signatureFiles.Length != 4)
            {
                throw new SystemException("Selected upgrade packet file contains more than four file!");
            }
            //
            signatureFiles = Directory.GetFiles(this._workDir, "*.xml");
            if (signatureFiles.Length != 1)
            {
                throw new SystemException("Selected upgrade packet file contains more than one description file!");
            }
            //
            signatureFiles = Directory.GetFiles(this._workDir, "*.s19");
            if (signatureFiles.Length != 1)
            {
                throw new SystemException("Selected upgrade packet file contains more than one FW file!");
            }
            //
            signatureFiles = Directory.GetFiles(this._workDir, "*.md5");
            // With four files in total, one .xml and one .s19, this leaves exactly two .md5 files,
            // normally one each for the firmware and the XML.
            if (signatureFiles.Length != 2)
            {
                throw new SystemException("Selected upgrade packet file contains more than one FW file!");
            }
            //
            foreach (string md5File in signatureFiles)
            {
                //
                file = md5File;
                //
                try
                {
                    // Each .md5 file names the file it covers, so both the firmware and the XML
                    // are hash-checked before the XML is parsed; VerifyHash also throws if the
                    // named file is absent.
                    if (!this.VerifyHash(file))
                    {
                        throw new SystemException("Selected upgrade packet file contains a corrupted fw file!");
                    }
                }
                catch (SystemException ex)
                {
                    throw ex;
                }
            }

            // se sono presenti i file
            // - calcolo hash per file
            // - verifico che sia uguale a quello riportato nel inf_file
            // - se tutto ok !!!
            // - leggo informazioni da inf__file
            // - verifico che il file indicato sia uguale a quello dichiarato
            // - se la verifica è ok

            // leggo informazioni dal file xml
            file = Directory.GetFiles(this._workDir, "*.xml")[0];

            // ReadXml resets all parsed state and fills _pkgInfo, _fwInfo and _alTargetRules, or
            // throws; _pkgInfo is therefore non-null in the checks that follow.
            this.ReadXml(file);

            // verifico che nella directory siano presenti i file necessari

            if (!File.Exists(Path.Combine(this._workDir, this._pkgInfo.FwFile)))
            {
                // The four names declared in PACKAGE_INFO are resolved against the work directory,
                // and each must name a file that was actually extracted, not merely one that
                // passed the count checks.
                throw new SystemException(string.Format(
                    "Selected upgrade packet file doesn't contain {0} file",
                    this._pkgInfo.FwFile));
            }

            if (!File.Exists(Path.Combine(this._workDir, this._pkgInfo.FwHash)))
            {
                throw new SystemException(string.Format(
                    "Selected upgrade packet file doesn't contain {0} file",
                    this._pkgInfo.FwHash));
            }

            if (!File.Exists(Path.Combine(this._workDir, this._pkgInfo.XmlFile)))
            {
                throw new SystemException(string.Format(
                    "Selected upgrade packet file doesn't contain {0} file",
                    this._pkgInfo.XmlFile));
            }

            if (!File.Exists(Path.Combine(this._workDir, this._pkgInfo.XmlHash)))
            {
                throw new SystemException(string.Format(
                    "Selected upgrade packet file doesn't contain {0} file",
                    this._pkgInfo.XmlHash));
            }

            ////////////////////////////// rimozione file ///////////////////////////

            // rimuovo i file che non servono più

            signatureFiles = Directory.GetFiles(this._workDir, "*.*");

            // Every file whose extension is not .s19 is removed, so after a successful Open the
            // work directory holds only the firmware file.
            foreach (string w in signatureFiles)
            {
                file = w;

                // The comparison is lowercased, so ".S19" is kept as well.
                if (Path.GetExtension(file).ToLower() != ".s19")
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Returns true only when the entry name, combined with the work directory and normalised
        /// by Path.GetFullPath, still lies under that directory.
        /// </summary>
        private bool IsInsideWorkDir(string entryName)
        {
            // An empty or null work directory falls back to the process's current directory.
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(this._workDir) ? "." : this._workDir);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // The trailing separator prevents a prefix match on a sibling folder: without it,
                // "C:\work2\a" would pass as being inside "C:\work".
                baseDir += Path.DirectorySeparatorChar;
            }

            string target = Path.GetFullPath(Path.Combine(baseDir, entryName));

            // The comparison ignores case, matching case-insensitive file systems.
            return target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the first line of an md5 file in the form "hash*name" and returns whether the MD5
        /// of the named file equals that hash. For example, a line "0A1B2C *fw.s19" checks fw.s19
        /// against "0a1b2c". It throws if the named file does not exist, if the file is empty
        /// (ReadLine returns null) or if the line contains no '*' (split[1] does not exist).
        /// </summary>
        private bool VerifyHash(string md5File)
        {
            string strHash, strMd5Hash, fileName;
            string[] split = null;
            char[] splitChar = { '*' };

            StreamReader sr;
            FileStream fs;
            byte[] bf;

            // leggo i dati da inf_file
            using (sr = new StreamReader(md5File))
            {
                // Splitting into at most two parts keeps any further '*' characters inside the
                // file name.
                split = sr.ReadLine().Split(splitChar, 2);

                // Trim removes the space that comes before '*', and lowercasing lets uppercase hex
                // in the file match the computed hash.
                strMd5Hash = split[0].Trim().ToLower();
                // The named file is resolved relative to the md5 file's own directory, which is
                // the work directory.
                fileName = Path.Combine(
                    Path.GetDirectoryName(md5File),
                    split[1]);
            }

            // verifico che il file esiste
            if (!File.Exists(fileName))
            {
                throw new SystemException(string.Format(
                    "Selected upgrade packet file doesn't contain {0} file!", split[1]));
            }

            // calcolo md5 sul file appena estratto
            fs = new FileStream(fileName, FileMode.Open);

            // The stream is hashed from its start to its end.
            bf = this._md5.ComputeHash(fs);

            fs.Close();

            // BitConverter gives "0A-1B-2C"; removing the dashes and lowercasing turns it into
            // "0a1b2c", the same form as the stored hash.
            strHash = BitConverter.ToString(bf);
            strHash = strHash.Replace("-", "").ToLower();

            return (strHash == strMd5Hash);
        }

        /// <summary>
        /// Deletes every top-level file in the work directory and does nothing if the directory
        /// does not exist; subfolders and their contents are left in place.
        /// </summary>
        public void RemoveAllFiles()
        {
            string[] files;

            if (Directory.Exists(this._workDir))
            {
                files = Directory.GetFiles(this._workDir, "*.*");

                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
        }

        // Read XML file methods

        private void ReadXml(string fileName)
        {
            // Each flag records whether its section has already been read, so a repeated section
            // throws and a missing one is caught after the loop.
            bool bPackageInfoOk = false;
            bool bFwInfoOk = false;
            bool bTargetsOk = false;

            XmlDocument xmlFile = new XmlDocument();

            // Parsed state is cleared before loading, so a parse that throws leaves null info and
            // an empty rule list rather than data from a previous package.
            this.Reset();

            // load document
            xmlFile.Load(fileName);

            // ottengo il root node
            XmlElement root = xmlFile.DocumentElement;

            // The root element name is compared exactly, so the match is case-sensitive.
            if (root.Name == XML_ROOT)
            {
                XmlNodeList nodes = root.ChildNodes;

                // ChildNodes includes every child node, including comments. A comment counts
                // toward the three but matches no case below, so one of the required sections is
                // then missing and the flag check throws.
                if (nodes.Count == 3)
                {
                    foreach (XmlNode node_1 in nodes)
                    {
                        switch (node_1.Name)
                        {
                            // Each section may be read only once; a second occurrence throws
                            // before anything is overwritten.
                            case XML_PKG_INFO:
                                if (!bPackageInfoOk)
                                {
                                    bPackageInfoOk = true;

                                    // leggo package info
                                    this.ReadPkgInfo(node_1);
                                }
                                else
                                {
                                    throw new SystemException(string.Format(
                                        "Error: xml node {0} duplicated.", node_1.Name));
                                }

                                break;
                            case XML_FW_INFO:
                                if (!bFwInfoOk)
                                {
                                    bFwInfoOk = true;

                                    // leggo FW Info
                                    this.ReadFwInfo(node_1);
                                }
                                else
                                {
                                    throw new SystemException(string.Format(
                                        "Error: xml node {0} duplicated.", node_1.Name));
                                }

                                break;
                            case XML_TARGETS_LIST:
                                if (!bTargetsOk)
                                {
                                    bTargetsOk = true;

                                    // leggo target rules
                                    foreach (XmlNode node_2 in node_1.ChildNodes)
                                    {
                                        // Every child of TARGETS_LIST must be a TARGET_RULES
                                        // element, and each one appends one rule. An empty
                                        // TARGETS_LIST is accepted and yields no rules, in which
                                        // case Verify rejects every device.
                                        if (node_2.Name == XML_TARGET_RULES)
                                        {
                                            this.ReadTargetRules(node_2);
                                        }
                                        else
                                        {
                                            throw new SystemException(string.Format(
                                                "Error: {0} - invalid target rule tag.", node_2.Name));
                                        }
                                    }
                                }
                                else
                                {
                                    throw new SystemException(string.Format(
                                        "Error: xml node {0} duplicated.", node_1.Name));
                                }

                                break;
                            default:
                                break;
                        }
                    }

                    // Reached when all three children were present but at least one had an unknown
                    // name, for example three PACKAGE_INFO-like nodes where one name is
                    // misspelled.
                    if (!(bPackageInfoOk && bFwInfoOk && bTargetsOk))
                    {
                        throw new SystemException("Error: xml file contains invalid nodes number");
                    }
                }
                else
                {
                    throw new SystemException("Error: xml file contains invalid nodes number");
                }
            }
            else
            {
                throw new SystemException("Error: xml file doesn't contain valid root node");
            }
        }

        /// <summary>
        /// Duplicates are detected by the value being non-empty, so a first element with empty text
        /// does not count as defined and a second one is accepted. Unknown child tags are ignored,
        /// and PK_DATE is the only field allowed to stay empty.
        /// </summary>
        private void ReadPkgInfo(XmlNode root)
        {
            XmlNodeList children = root.ChildNodes;

            string pkgRev = "";
            string pkgDate = "";
            string fwFile = "";
            string fwHash = "";
            string xmlFile = "";
            string xmlHash = "";

            foreach (XmlNode node in children)
            {
                switch (node.Name)
                {
                    case XML_PKG_INFO_REV:
                        // The same empty-string test is used here, after the loop, to report a
                        // required field as missing.
                        if (pkgRev == "")
                        {
                            pkgRev = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    case XML_PKG_INFO_DATE:
                        if (pkgDate == "")
                        {
                            pkgDate = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    case XML_PKG_INFO_FW_FILE:
                        if (fwFile == "")
                        {
                            fwFile = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    case XML_PKG_INFO_FW_HASH:
                        if (fwHash == "")
                        {
                            fwHash = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    case XML_PKG_INFO_XML_FILE:
                        if (xmlFile == "")
                        {
                            xmlFile = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    case XML_PKG_INFO_XML_HASH:
                        if (xmlHash == "")
                        {
                            xmlHash = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    default:
                        break;
                }
            }

            // controllo che tutte le variabili siano state riempite

            if (pkgRev == "")
            {
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_PKG_INFO_REV, XML_PKG_INFO));
            }

            //
            if (fwFile == "")
            {
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_PKG_INFO_FW_FILE, XML_PKG_INFO));
            }

            //
            if (fwHash == "")
            {
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_PKG_INFO_FW_HASH, XML_PKG_INFO));
            }

            if (xmlFile == "")
            {
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_PKG_INFO_XML_FILE, XML_PKG_INFO));
            }

            //
            if (xmlHash == "")
            {
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_PKG_INFO_XML_HASH, XML_PKG_INFO));
            }

            // imposto info
            this._pkgInfo = new PkgInfo(pkgRev, pkgDate, fwFile, fwHash, xmlFile, xmlHash);
        }

        /// <summary>
        /// Follows the same pattern as ReadPkgInfo: each tag may appear once, unknown tags are
        /// ignored, and every field except FW_DATE must end up non-empty.
        /// </summary>
        private void ReadFwInfo(XmlNode root)
        {
            XmlNodeList children = root.ChildNodes;

            string fwVer = "";
            string fwDate = "";
            string fwProcessor = "";
            string fwDescription = "";

            foreach (XmlNode node in children)
            {
                switch (node.Name)
                {
                    case XML_FW_INFO_VER:
                        if (fwVer == "")
                        {
                            fwVer = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    case XML_FW_INFO_DATE:
                        if (fwDate == "")
                        {
                            fwDate = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    case XML_FW_INFO_PROCESSOR:
                        if (fwProcessor == "")
                        {
                            fwProcessor = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    case XML_FW_INFO_FW_DESCRIPTION:
                        if (fwDescription == "")
                        {
                            fwDescription = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    default:
                        break;
                }
            }

            // controllo che tutte le variabili siano state riempite

            if (fwVer == "")
            {
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_FW_INFO_VER, XML_FW_INFO));
            }

            //
            if (fwProcessor == "")
            {
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_FW_INFO_PROCESSOR, XML_FW_INFO));
            }

            //
            if (fwDescription == "")
            {
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_FW_INFO_FW_DESCRIPTION, XML_FW_INFO));
            }

            // imposto info
            this._fwInfo = new FwInfo(fwVer, fwDate, fwProcessor, fwDescription);
        }

        /// <summary>
        /// Builds one TargetRule from a TARGET_RULES element and appends it to _alTargetRules.
        /// MODEL is single and required; every other tag adds one entry to its list each time it
        /// appears, and unknown tags are ignored.
        /// </summary>
        private void ReadTargetRules(XmlNode root)
        {
            string model = "";
            int serial;
            StringCollection options = new StringCollection();
            StringCollection serialAllowed = new StringCollection();
            StringCollection serialDenied = new StringCollection();
            ArrayList serialRangeAllowed = new ArrayList();
            ArrayList serialRangeDenied = new ArrayList();
            StringCollection hwRev = new StringCollection();
            StringCollection warningMessages = new StringCollection();

            XmlNodeList children = root.ChildNodes;

            foreach (XmlNode node in children)
            {
                switch (node.Name)
                {
                    case XML_TR_MODEL:
                        if (model == "")
                        {
                            model = node.InnerText;
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    // Options are stored as raw text; Verify compares them exactly against the
                    // device option's string form.
                    case XML_TR_OPTION:
                        options.Add(node.InnerText);
                                
                        break;
                    case XML_TR_SERIAL_ALLOWED:
                        try
                        {
                            // The conversion result is discarded and serves only to validate the
                            // text, while the original string is what gets stored. Any exception
                            // from the conversion is reported as an invalid serial number.
                            serial = SerialRange.SerialToNumber(node.InnerText);

                            serialAllowed.Add(node.InnerText);
                        }
                        catch
                        {
                            throw new SystemException(string.Format(
                                "Invalid serial number: {0}", node.InnerText));
                        }

                        break;
                    case XML_TR_SERIAL_DENIED:
                        try
                        {
                            serial = SerialRange.SerialToNumber(node.InnerText);

                            serialDenied.Add(node.InnerText);
                        }
                        catch
                        {
                            throw new SystemException(string.Format(
                                "Invalid serial number: {0}", node.InnerText));
                        }

                        break;
                    case XML_TR_SERIAL_RANGE_ALLOWED:
                        // ReadSerialRange throws if either bound is missing or not a valid serial,
                        // so only complete ranges are stored.
                        serialRangeAllowed.Add(this.ReadSerialRange(node));

                        break;
                    case XML_TR_SERIAL_RANGE_DENIED:
                        serialRangeDenied.Add(this.ReadSerialRange(node));

                        break;
                    case XML_TR_HW_REV:
                        hwRev.Add(node.InnerText);
                                
                        break;
                    case XML_TR_WARNING_MESSAGE:
                        warningMessages.Add(node.InnerText);
                                
                        break;
                    default:
                        break;
                }
            }

            // controllo che tutte le variabili siano state riempite

            if (model == "")
            {
                // The error message names TARGETS_LIST as the enclosing tag, although the missing
                // MODEL belongs to a TARGET_RULES element.
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_TR_MODEL, XML_TARGETS_LIST));
            }

            // The lists are handed to the new rule after being filled; an empty list means no
            // restriction for that check in Verify.
            this._alTargetRules.Add(new TargetRule(model, options,
                serialAllowed, serialDenied, serialRangeAllowed, serialRangeDenied,
                hwRev, warningMessages));
        }

        /// <summary>
        /// Reads one range element, requiring exactly one SERIAL_START and one SERIAL_STOP, each a
        /// valid serial. Unknown children are ignored, and the error messages name the range
        /// element itself.
        /// </summary>
        private SerialRange ReadSerialRange(XmlNode root)
        {
            string start = "";
            string stop = "";
            int serial;

            XmlNodeList children = root.ChildNodes;

            foreach (XmlNode node in children)
            {
                switch (node.Name)
                {
                    case XML_TR_SERIAL_START:
                        if (start == "")
                        {
                            // As in ReadTargetRules, the conversion only validates the text; the
                            // string is kept as written and passed to the SerialRange constructor.
                            try
                            {
                                serial = SerialRange.SerialToNumber(node.InnerText);

                                start = node.InnerText;
                            }
                            catch
                            {
                                throw new SystemException(string.Format(
                                    "Invalid serial number: {0}", node.InnerText));
                            }
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }
                        break;
                    case XML_TR_SERIAL_STOP:
                        if (stop == "")
                        {
                            try
                            {
                                serial = SerialRange.SerialToNumber(node.InnerText);

                                stop = node.InnerText;
                            }
                            catch
                            {
                                throw new SystemException(string.Format(
                                    "Invalid serial number: {0}", node.InnerText));
                            }
                        }
                        else
                        {
                            throw new SystemException(String.Format("Error: {0} node already defined.",
                                node.Name));
                        }

                        break;
                    default:
                        break;
                }
            }

            // controllo che tutte le variabili siano state riempite

            if (start == "")
            {
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_TR_SERIAL_START, root.Name));
            }

            //
            if (stop == "")
            {
                throw new SystemException(String.Format("Error: node '{0}' not defined in '{1}' tag.",
                    XML_TR_SERIAL_STOP, root.Name));
            }

            return new SerialRange(start, stop);
        }

        /// <summary>
        /// Checks the device against the parsed rules in a fixed order: model, option, hardware
        /// revision, allowed serials, denied serials, allowed ranges, denied ranges. The first
        /// check that fails throws a SystemException with its own message. Each check after the
        /// model applies only when its list is non-empty. On success the matched rule becomes
        /// RunningTargetRule.
        /// </summary>
        public void Verify(WDevice.ID id, string serial)
        {
            TargetRule target = null;
            // Only the device serial is trimmed; the serials in the rules are passed to
            // SerialRange.AreEqual as stored.
            string current = serial.Trim();
            bool found = false;
            int idx;

            // verifico modello
            for (idx = 0; idx < this._alTargetRules.Count; idx++)
            {
                // Rules are scanned in document order, and the loop stops at the first model
                // match, so later rules with the same model are never used.
                target = this._alTargetRules[idx] as TargetRule;

                // Model names are trimmed and compared without case, so " abc " matches "ABC".
                if (target.Model.Trim().ToLower() == id.Model.Trim().ToLower())
                {
                    found = true;
                    break;
                }
            }

            // When no model matches, target still refers to the last rule in the list, so this
            // flag, not target, decides the outcome.
            if (!found)
            {
                throw new SystemException("Package selected doesn't match connected device.");
            }

            // verifico opzioni
            if (target.Options.Count > 0)
            {
                found = false;

                foreach (string option in target.Options)
                {
                    // The comparison is exact and case-sensitive against id.Option.ToString().
                    if (option == id.Option.ToString())
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    throw new SystemException("Device option not supported by selected package.");
                }
            }

            // verifico hw rev
            if (target.HwRev.Count > 0)
            {
                found = false;

                foreach (string r in target.HwRev)
                {
                    // Revisions are stored as hexadecimal text: "1A" converts to 26 and is
                    // compared with id.HWRev. Text that is not valid hex, or that exceeds one byte
                    // such as "100", makes Convert.ToByte throw, and that exception is not
                    // wrapped.
                    byte rev = Convert.ToByte(r, 16);

                    if (rev == id.HWRev)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    throw new SystemException("Device HW Rev not supported by selected package.");
                }
            }

            // verifico serial allowed
            if (target.SerialAllowed.Count > 0)
            {
                // If any allowed serials are listed, the device serial must equal one of them
                // according to SerialRange.AreEqual.
                found = false;

                foreach (string s in target.SerialAllowed)
                {
                    string str = s;

                    if (SerialRange.AreEqual(str, current))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    throw new SystemException("Device serial number not supported by selected package.");
                }
            }

            // verifico serial denied
            if (target.SerialDenied.Count > 0)
            {
                // Unlike the allowed list, a match here rejects the device.
                found = false;

                foreach (string s in target.SerialDenied)
                {
                    string str = s;

                    if (SerialRange.AreEqual(str, current))
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    throw new SystemException("Device serial number not allowed to be upgraded by selected package.");
                }
            }

            // verifico serial range allowed
            if (target.SerialRangeAllowed.Count > 0)
            {
                // If any allowed ranges exist, the serial must fall inside at least one of them,
                // as decided by SerialRange.IsInRange.
                found = false;

                foreach (object o in target.SerialRangeAllowed)
                {
                    SerialRange range = (SerialRange)o;

                    if (range.IsInRange(current) == true)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    throw new SystemException(
                        "Device serial number out of allowed serials range upgradable by selected package.");
                }
            }

            // verifico serial range denied
            if (target.SerialRangeDenied.Count > 0)
            {
                // A serial inside any denied range is rejected, even when it also passed the
                // allowed checks above.
                found = false;

                foreach (object o in target.SerialRangeDenied)
                {
                    SerialRange range = (SerialRange)o;

                    if (range.IsInRange(current) == true)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    throw new SystemException(
                        "Device serial number is in serials range not upgradable by selected package.");
                }
            }

            // Set only after every check has passed.
            this._runningRule = target;
        }

        // Get/Set

        public PkgInfo PkgInfo
        {
            get
            {
                // Null until a successful Open, and also after a failed one.
                return this._pkgInfo;
            }
        }

        public FwInfo FwInfo
        {
            get
            {
                return this._fwInfo;
            }
        }

        public ArrayList TargetRules
        {
            get
            {
                // Returns the same list object the class uses, so changes made by callers affect
                // later Verify calls.
                return this._alTargetRules;
            }
        }

        public TargetRule RunningTargetRule
        {
            get
            {
                // Null until Verify succeeds after the most recent parse.
                return this._runningRule;
            }
        }
    }
}
