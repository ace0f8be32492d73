/*
 * Holds a receiver's memory table of frequency groups and channels, plus optional per-channel
 * names with an expander setting, and moves it between device payloads, an INI-style file and an
 * XML names file. Each Group owns a fixed array of Channel objects, both sized when ChMem is
 * built. A Group or Channel counts as read once data reaches it. Validate checks frequencies only
 * on read items. Hidden and locked states are kept as inverted bits in a flags byte: a set bit
 * means visible or unlocked. The files store "0" for hidden or locked. Progress goes through a
 * static Activity event that all instances share.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Norberio.Common;
using Norberio.Common.File;

using System.Xml;



#endregion

namespace SeldeVo
{
    #region ChMem
    /// <summary>
    /// The group and channel counts are fixed at construction; GrNum and ChNum record them for the
    /// XML names file and for index checks.
    /// </summary>
    public class ChMem
    {
        /// <summary>
        /// Last percentage reported through Activity. It is static, so reads and writes on
        /// different instances share it. It is reset to -1 before each job so that the first report
        /// at 0 % is raised.
        /// </summary>
        private static int _percentage = 0;

        #region Activity event handler
        /// <summary>
        /// Raised by OnActivity with a null sender, because the reporting methods are static or
        /// share static state.
        /// </summary>
        public static event ActivityEventHandler Activity;
        #endregion

        #region Channel
        /// <summary>
        /// One memory slot: a frequency in Hz and a flags byte. Bit 0 set means visible and bit 1
        /// set means unlocked.
        /// </summary>
        public class Channel
        {
            private byte _flags;
            private int _freq;
            /// <summary>
            /// True once a frequency has been supplied, through the two-argument constructor or the
            /// Freq setter; Validate skips channels where this is false.
            /// </summary>
            private bool _read;

            /// <summary>
            /// Used when the flags and frequency come from a source, so the channel counts as read
            /// at once.
            /// </summary>
            public Channel(byte flags, int freq)
            {
                _flags = flags;
                _freq = freq;
                _read = true;
            }

            /// <summary>
            /// Flags 0x03 means visible and unlocked. The frequency is 0 and the channel is unread
            /// until Freq is set.
            /// </summary>
            public Channel()
            {
                _flags = 0x03;
                _freq = 0;
                _read = false;
            }

            /// <summary>
            /// Inverted bit: a clear bit 0 means hidden. Setting true clears the bit and setting
            /// false sets it, and the other bits stay as they are.
            /// </summary>
            public bool IsHidden
            {
                get
                {
                    return ((_flags & 0x01) != 0x01);
                }
                set
                {
                    if (value)
                    {
                        _flags = (byte)(_flags & ~0x01);
                    }
                    else
                    {
                        _flags = (byte)(_flags | 0x01);
                    }
                }
            }

            /// <summary>
            /// Same inverted scheme on bit 1: a clear bit means locked. For example, flags 0x01
            /// reads as visible and locked.
            /// </summary>
            public bool IsLocked
            {
                get
                {
                    return ((_flags & 0x02) != 0x02);
                }
                set
                {
                    if (value)
                    {
                        _flags = (byte)(_flags & ~0x02);
                    }
                    else
                    {
                        _flags = (byte)(_flags | 0x02);
                    }
                }
            }

            /// <summary>
            /// Setting a frequency, even 0, marks the channel as read, so Validate will then check
            /// it.
            /// </summary>
            public int Freq
            {
                get
                {
                    return _freq;
                }
                set
                {
                    _freq = value;
                    _read = true;
                }
            }

            public bool IsRead
            {
                get
                {
                    return _read;
                }
            }

            public byte Flags
            {
                get
                {
                    return _flags;
                }
            }
        }
        #endregion

        #region Group
        /// <summary>
        /// A named group with its own flags byte, using the same inverted bit scheme as Channel,
        /// and a fixed set of channels. Names come from 8-byte fields and descriptions from 32-byte
        /// fields in device payloads.
        /// </summary>
        public class Group
        {
            public const int NAME_SIZE = 8;
            public const int DESCR_SIZE = 32;

            private bool _read;
            private byte _flags;
            private string _name, _descr;
            /// <summary>
            /// Filled in full by the constructor, so no element is null afterwards.
            /// </summary>
            private Channel[] _channels = null;

            /// <summary>
            /// Starts unread, with flags 0x03 (visible and unlocked), empty texts, and nChannels
            /// default unread channels.
            /// </summary>
            public Group(int nChannels)
            {
                _read = false;
                _flags = 0x03;
                _name = "";
                _descr = "";

                _channels = new Channel[nChannels];

                for (int i = 0; i < nChannels; i++)
                {
                    _channels[i] = new Channel();
                }
            }

            /// <summary>
            /// Reads a group header: the flags come from data[1], the name from up to 8 bytes at
            /// data[2], and the description from up to 32 bytes at data[10]. Each byte becomes the
            /// char with the same code, and a zero byte ends a field early. A payload longer than
            /// 10 bytes must reach data[41], or hold a zero byte in the description, for the loop
            /// to stay in range. The channels are left untouched.
            /// </summary>
            public void SetHeaderFromPayload(Byte[] data)
            {
                _flags = data[1];

                // 8 byes name, 32 description
                // starting from data[2] & data[10]
                //
                char[] tmpCh = new char[NAME_SIZE];
                // j counts the chars before the first zero byte. For bytes 'A','B',0 it ends at 2,
                // so the name is "AB".
                int j = 0;
                for (int i = 0; i < tmpCh.Length; i++)
                {
                    tmpCh[i] = (char)data[2 + i];
                    if (tmpCh[i] == 0)
                    {
                        // string terminator
                        break;
                    }
                    j++;
                }
                 _name = new String(tmpCh, 0, j);
                // TrimEnd with an empty char array removes trailing white space, so space padding
                // in the fixed field is dropped.
                _name = _name.TrimEnd(new char[] { });

                // A payload of 10 bytes or fewer has no description field, so the description is
                // set to empty.
                if (data.Length > 10)
                {
                    tmpCh = new char[DESCR_SIZE];
                    j = 0;
                    for (int i = 0; i < tmpCh.Length; i++)
                    {
                        tmpCh[i] = (char)data[10 + i];
                        if (tmpCh[i] == 0)
                        {
                            // string terminator
                            break;
                        }
                        j++;
                    }
                    _descr = new String(tmpCh, 0, j);
                    _descr = _descr.TrimEnd(new char[] { });
                }
                else
                {
                    // for compatibility with old receivers
                    _descr = "";
                }

                _read = true;
            }

            /// <summary>
            /// Applies values read from a file. Empty values are treated as absent, and only when
            /// all four are empty is the group left as it was and marked unread. Otherwise the name
            /// and description are always overwritten, even with empty text, and each flag changes
            /// only when its value is non-empty. "0" means hidden or locked.
            /// </summary>
            public void SetFromFile(string name, string hidden, string locked,string descr)
            {
                if ((name=="") && (hidden=="") && (locked=="") && (descr==""))
                {
                    // This group wasn't read from file; leave it unchanged
                    _read = false;
                }
                else
                {
                    _name = name;
                    _descr = descr;

                    // An empty HIDDEN value keeps the current flag instead of turning into "not
                    // hidden" through ChMem.IsHidden.
                    if (hidden != "")
                    {
                        IsHidden = ChMem.IsHidden(hidden);
                    }

                    if (locked != "")
                    {
                        IsLocked = ChMem.IsLocked(locked);
                    }
                    _read = true;
                }
            }

            /// <summary>
            /// True when no channel is unlocked. It is also true for a group with no channels.
            /// </summary>
            public bool AllChannelsLocked()
            {
                for (int i = 0; i < _channels.Length; i++)
                {
                    if (!_channels[i].IsLocked) {
                        return false;
                    }
                }

                return true;
            }

            public bool AllChannelsHidden()
            {
                for (int i = 0; i < _channels.Length; i++)
                {
                    if (!_channels[i].IsHidden)
                    {
                        return false;
                    }
                }

                return true;
            }


            /// Properties

            public Channel[] Channels
            {
                // Returns the group's own array, so changes made through it reach this group
                // directly.
                get
                {
                    return _channels;
                }
            }

            /// <summary>
            /// Set by SetHeaderFromPayload or by a non-empty SetFromFile; Validate skips groups
            /// that are not read.
            /// </summary>
            public bool IsRead
            {
                get
                {
                    return _read;
                }
            }

            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                }
            }

            public string Descr{
                get
                {
                    return _descr;
                }
                set
                {
                    _descr = value;
                }
            }

            /// <summary>
            /// Bit 0 of the group flags, inverted as in Channel: a clear bit means hidden.
            /// </summary>
            public bool IsHidden
            {
                get
                {
                    return ((_flags & 0x01) != 0x01);
                }
                set
                {
                    if (value)
                    {
                        _flags = (byte)(_flags & ~0x01);
                    }
                    else
                    {
                        _flags = (byte)(_flags | 0x01);
                    }
                }
            }

            /// <summary>
            /// Bit 1 of the group flags, inverted: a clear bit means locked.
            /// </summary>
            public bool IsLocked
            {
                get
                {
                    return ((_flags & 0x02) != 0x02);
                }
                set
                {
                    if (value)
                    {
                        _flags = (byte)(_flags & ~0x02);
                    }
                    else
                    {
                        _flags = (byte)(_flags | 0x02);
                    }
                }
            }

            public byte Flags
            {
                get
                {
                    return _flags;
                }
            }
        }
        #endregion

        private Group[] _groups = null;

        #region Constructor(s)
        /// <summary>
        /// Builds nGroups groups with nChannels channels each, all unread and visible and unlocked.
        /// The names dictionary starts empty, and its capacity is set to the channel count.
        /// </summary>
        public ChMem(int nGroups, int nChannels)
        {
            _groups = new Group[nGroups];

            for (int i = 0; i < nGroups; i++)
            {
                _groups[i] = new Group(nChannels);
            }

            // Channel names are per channel index and not per group, so the dictionary is keyed by
            // the index from 0 to ChNum-1.
            ChNamesExp = new Dictionary<int, ChNameExp>(nChannels);

            GrNum = nGroups;
            ChNum = nChannels;            
        }
        #endregion

        public Group[] Groups
        {
            get {
                return _groups;
            }
        }

        /// <summary>
        /// Reads a 24-bit unsigned count from three bytes at index, in the given byte order, and
        /// scales it by unit_base. For example, bytes 0x01,0x02,0x03 in little-endian order give
        /// 0x030201 = 197121; with unit_base 1000 that is 197121000.
        /// </summary>
        public static int GetFreqFromMsgPayload(byte[] data, int index, int unit_base, WDevice.Endianess endianess)
        {
            int freq;

            if (endianess == WDevice.Endianess.Little)
            {
                // Each byte is promoted to int before the shift, so data[index + 2] << 16 keeps
                // its high bits.
                freq = (data[index + 2] << 16) + (data[index + 1] << 8) + data[index];
            }
            else
            {
                freq = (data[index] << 16) + (data[index + 1] << 8) + data[index + 2];
            }

            // The int multiply is not checked, so a large unit_base can wrap round.
            freq *= unit_base;
            
            return freq;
        }

        #region Groups management properties
        /// <summary>
        /// True when no group is unlocked, or when there are no groups at all.
        /// </summary>
        public bool AllGroupsLocked()
        {
            for (int i = 0; i < _groups.Length; i++)
            {
                if (!_groups[i].IsLocked)
                {
                    return false;
                }
            }

            return true;
        }

        public bool AllGroupsHidden()
        {
            for (int i = 0; i < _groups.Length; i++)
            {
                if (!_groups[i].IsHidden)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Hidden groups are skipped, so their channels do not count. The result is false only when
        /// some visible group has a visible channel.
        /// </summary>
        public bool AllChannelsHidden()
        {
            for (int i = 0; i < _groups.Length; i++)
            {
                if (!_groups[i].IsHidden)
                {
                    if (!_groups[i].AllChannelsHidden())
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion

        #region WDF file methods

        /// <summary>
        /// Writes the optional BYNAME names, a FILEINFO date, then one GROUPnn section per group
        /// with NAME, DESCRIPTION, LOCK, HIDDEN and CHnn entries. Frequencies are written in
        /// thousands of Hz, and flags as "0" for locked or hidden. Progress is reported per group,
        /// and IniClose ends the write.
        /// </summary>
        public void SaveToWDF(string fname)
        {

            #region IniFile declaration and opening
            IniFile extr = new IniFile(fname);
            #endregion
            
            string section;
            string temp;

            int grNum=_groups.Length;

            // Reset so that the 0 % report that follows is raised, even if an earlier job ended at
            // 0.
            _percentage = -1;
            OnActivity(0,grNum, "Writing wdf file...");

            // The BYNAME section is written only when some name exists, and each key uses the
            // entry's own Channel number, for example CH03_NAME and CH03_EXP.
            if (ChNamesExp.Count > 0)
            {
                section = "BYNAME";
                foreach (ChNameExp i in ChNamesExp.Values)
                {
                    temp = String.Format("CH{0:D2}", i.Channel);
                    extr.IniAppendValue(section, temp + "_NAME", i.Name);
                    extr.IniAppendValue(section, temp + "_EXP", i.ExpanderName);
                }
            }

            section = "FILEINFO";
            string date = String.Format("{0} @ {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString());
            extr.IniAppendValue(section, "DATE", date);

            

            for (int i = 0; i < grNum; i++)
            {
                section = String.Format("GROUP{0:D2}", i);

                extr.IniAppendValue(section, "NAME", this.Groups[i].Name);
                extr.IniAppendValue(section, "DESCRIPTION", this.Groups[i].Descr);
                // This is the inverse of ChMem.IsLocked: "0" when locked, "1" otherwise.
                // ReadFromWDF turns "0" back into locked.
                extr.IniAppendValue(section, "LOCK", this.Groups[i].IsLocked ? "0" : "1");
                extr.IniAppendValue(section, "HIDDEN", this.Groups[i].IsHidden ? "0" : "1");

                int chNum= this._groups[i].Channels.Length;

                for (int j = 0; j < chNum; j++)
                {
                    temp = String.Format("CH{0:D2}", j);

                    // Hz are divided by 1000 and rounded to a whole number, so 470125400 Hz is
                    // written as 470125. Math.Round uses banker's rounding, so exact halves go to
                    // the even number. Sub-kHz detail is lost on reload.
                    int f = (int)Math.Round(this.Groups[i].Channels[j].Freq / 1000.0,0);

                    extr.IniAppendValue(section, temp, String.Format("{0:D}",f));
                    extr.IniAppendValue(section, temp + "_LOCK", this.Groups[i].Channels[j].IsLocked ? "0" : "1");
                    extr.IniAppendValue(section, temp + "_HIDDEN", this.Groups[i].Channels[j].IsHidden ? "0" : "1");
                }

                // This reports after group i, so with 4 groups the events show 0, 25, 50 and 75 %.
                // The report after group 0 gives 0 % again, which is not raised a second time.
                OnActivity(i, grNum, "Writing wdf file...");
            }

            extr.IniClose();
            // The final call gives 100 % with an empty message to mark the end.
            OnActivity(grNum, grNum, "");
        }

        /// <summary>
        /// Builds a new ChMem of the given size from a file written by SaveToWDF. Groups and
        /// channels are looked up by index, so keys beyond the counts are ignored. Channel flags
        /// are always set from the file, while a channel's frequency, and with it its read state,
        /// is set only when its value is non-empty. BYNAME names are loaded last.
        /// </summary>
        public static ChMem ReadFromWDF(string fname, int grCount, int chCount)
        {
            if (!File.Exists(fname))
            {
                throw new Exception(String.Format("File '{0}' doesn't exist.", fname));
            }

            IniFile extr = new IniFile(fname);

            _percentage = -1;
            OnActivity(0,grCount, "Reading wdf file...");

            ChMem chem = new ChMem(grCount, chCount);

            string section;
            string header;
            string gName, gDescr;
            string name;

            for (int i = 0; i < grCount; i++)
            {
                section = String.Format("GROUP{0:D2}", i);
                gName = extr.IniReadValue(section, "NAME");
                gDescr = extr.IniReadValue(section, "DESCRIPTION");
                // HIDDEN and LOCK are passed so that SetFromFile can keep the group defaults when
                // they are empty.
                chem.Groups[i].SetFromFile(gName, extr.IniReadValue(section, "HIDDEN"), extr.IniReadValue(section, "LOCK"), gDescr);

                for (int j = 0; j < chCount; j++)
                {
                    header = String.Format("CH{0:D2}", j);

                    String tempStr = extr.IniReadValue(section, header);
                    // Unlike groups, an empty channel LOCK or HIDDEN value gives false, so the
                    // channel becomes unlocked or visible.
                    chem.Groups[i].Channels[j].IsLocked = ChMem.IsLocked(extr.IniReadValue(section, header + "_LOCK"));
                    chem.Groups[i].Channels[j].IsHidden = ChMem.IsHidden(extr.IniReadValue(section, header + "_HIDDEN"));

                    // A channel without a frequency key stays unread, and Validate will skip it.
                    if (!String.IsNullOrEmpty(tempStr))
                    {
                        double db = Convert.ToDouble(tempStr);
                        // The file holds thousands of Hz; 470125 becomes 470125000 Hz. The cast
                        // truncates any fraction left after the multiply.
                        chem.Groups[i].Channels[j].Freq = (int)(db * 1000.0);
                    }

                } // Channels
                OnActivity(i, grCount, "Reading wdf file...");
            } // Groups

            section = "BYNAME";
            // The dictionary is new and empty here, so clearing it has no effect on the result.
            chem.ChNamesExp.Clear();
            for (int j = 0; j < chCount; j++)
            {
                header = String.Format("CH{0:D2}", j);
                name = extr.IniReadValue(section, header + "_NAME");
                // A channel with an empty name gets no entry. Its expander text is turned into a
                // WDevice.NR through GetNrFromName.
                if (name!="")
                {
                    string expName = extr.IniReadValue(section, header + "_EXP");
                    WDevice.NR expander = WDevice.GetNrFromName(expName);
                    chem.ChNamesExp.Add(j, new ChNameExp(j, name, expander, expName));
                }
            } // Channels

            OnActivity(grCount, grCount, "");
            return chem;
        }

        /// <summary>
        /// Writes an XML file with a root element, then Device with the given ID, then ChMem with
        /// the GrNum and ChNum counts, then ChNames with one Name element per named channel.
        /// LoadChNamesFile reads this same layout back.
        /// </summary>
        public void SaveChNamesFile(string fname,string id)
        {
            XmlDocument doc = new XmlDocument();

            // Write down the XML declaration
            XmlDeclaration xmldecl;
            xmldecl = doc.CreateXmlDeclaration("1.0", Encoding.UTF8.WebName, null);

            // Add the new node to the document.
            doc.AppendChild(xmldecl);

            XmlElement root = doc.CreateElement("Norberio");
            root.SetAttribute("ver", "1.0");
            root.SetAttribute("Creation", DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString());
            doc.AppendChild(root);

            XmlElement devEl = doc.CreateElement("Device");
            devEl.SetAttribute("ID", id);
            devEl.SetAttribute("ver", "1.0");
            root.AppendChild(devEl);

            XmlElement chMemEl = doc.CreateElement("ChMem");
            chMemEl.SetAttribute("Groups", this.GrNum.ToString());
            chMemEl.SetAttribute("Channels", this.ChNum.ToString());
            devEl.AppendChild(chMemEl);

            XmlElement el;
            XmlElement nameEl = doc.CreateElement("ChNames");
            chMemEl.AppendChild(nameEl);

            // Walks indexes from 0 to ChNum-1, so entries are written in channel order whatever
            // the dictionary order is.
            for (int i = 0; i < this.ChNum; i++)
            {
                // A channel with no name gets no entry.
                if (!ChNamesExp.ContainsKey(i))
                {
                    continue;
                }
                el = doc.CreateElement("Name");
                el.SetAttribute("Index", i.ToString());
                // Names are trimmed on write, so leading or trailing spaces do not survive a save
                // and reload.
                el.SetAttribute("Name", ChNamesExp[i].Name.Trim());
                el.SetAttribute("Expander", ChNamesExp[i].ExpanderName);
                nameEl.AppendChild(el);
            }

            doc.Save(fname);
        }

        /// <summary>
        /// Replaces all channel names from a file laid out as SaveChNamesFile writes it. The file
        /// must pass schema validation, carry the same device ID, declare no more channels than
        /// ChNum, and use only indexes below the declared count. Any failure throws
        /// SystemException. Because the dictionary is cleared first, a failure part-way through
        /// leaves only the entries added so far.
        /// </summary>
        public void LoadChNamesFile(string fname,string id)
        {
            XmlSchemaValidator validator = new XmlSchemaValidator();

            if(validator.ValidateXml(fname, NorberioDeviceConfigFile.Schema))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources that the document refers to are not fetched
                // while it loads.
                doc.XmlResolver = null;
                doc.Load(fname);

                XmlNode norberioNd = doc.SelectSingleNode("Norberio");
                XmlNode devNd = norberioNd.SelectSingleNode("Device");

                // The file must belong to the device that asks for it; an ID mismatch is rejected
                // before any names change.
                if (devNd.Attributes["ID"].InnerText != id)
                {
                    throw new SystemException("Invalid device ID.");
                }

                XmlNode chMemNd = devNd.SelectSingleNode("ChMem");
                if (chMemNd == null)
                {
                    throw new SystemException("ChMem node missing.");
                }
                int chCount;
                chCount = Convert.ToInt32(chMemNd.Attributes["Channels"].InnerText);
                // The declared count may be smaller than ChNum. That count, and not ChNum, then
                // limits the indexes that are accepted.
                if (chCount > this.ChNum)
                {
                    throw new SystemException("Number of declared channes excedes device memory table.");
                }

                XmlNode chNamesNd = chMemNd.SelectSingleNode("ChNames");
                if (chNamesNd == null)
                {
                    throw new SystemException("ChNames node missing.");
                }
                this.ChNamesExp.Clear();
                int chIndex;
                string chName;
                WDevice.NR nameNr;
                string nameExp;
                foreach (XmlNode nameNd in chNamesNd.ChildNodes)
                {
                    chIndex = Convert.ToInt32(nameNd.Attributes["Index"].InnerText);
                    // For example, with Channels="16", Index 15 is accepted and Index 16 throws. A
                    // repeated Index makes Dictionary.Add throw ArgumentException.
                    if (chIndex < chCount)
                    {
                        chName = nameNd.Attributes["Name"].InnerText;
                        nameExp = nameNd.Attributes["Expander"].InnerText;
                        nameNr = WDevice.GetNrFromName(nameExp);
                        this.ChNamesExp.Add(chIndex, new ChNameExp(chIndex, chName, nameNr, nameExp));
                    }
                    else
                    {
                        throw new SystemException(String.Format("Invalid channel name index ({0}).",chIndex));
                    }
                }
            }
            else
            {
                throw new System.SystemException(validator.ValidationErrors);
            }
        }

        #endregion

        #region Min/max frequency validation

        /// <summary>
        /// Checks every read channel in every read group against the bounds in Hz and against the
        /// PLL step. It throws SystemException at the first failure, naming the group and channel,
        /// so it never returns false.
        /// </summary>
        public bool Validate(float minFreqHz, float maxFreqHz,int pllStep)
        {            
            float f;
            for (int i = 0; i < Groups.Length; i++)
            {
                // Unread groups and channels keep their default frequency of 0, which would fail
                // the minimum check, so they are skipped.
                if (Groups[i].IsRead)
                {
                    for (int j = 0; j < Groups[i].Channels.Length; j++)
                    {
                        if (Groups[i].Channels[j].IsRead)
                        {
                            // The int frequency is widened to float for the bound checks. Values
                            // above 16777216 can round to a nearby float, so a frequency very
                            // close to a bound may compare as equal to it.
                            f = Groups[i].Channels[j].Freq;

                            string msg;

                            if (f < minFreqHz)
                            {
                                msg = String.Format("GR[{0}] - CH[{1}]: frequency ({2:F3} MHz) lower than minimum ({3:F3} Hz)",
                                    i,
                                    j,
                                    System.Math.Round(f / 1000000.0f,3),
                                    System.Math.Round(minFreqHz / 1000000.0f,3)
                                );
                                throw new System.SystemException(msg);
                            }

                            if (f > maxFreqHz)
                            {
                                msg = String.Format("GR[{0}] - CH[{1}]: frequency ({2:F3} Hz) greater than maximun ({3:F3} Hz)",
                                    i,
                                    j,
                                    System.Math.Round(f / 1000000.0f, 3),
                                    System.Math.Round(maxFreqHz / 1000000.0f, 3)
                                );
                                throw new System.SystemException(msg);
                            }

                            double freq = Groups[i].Channels[j].Freq;			// frequenza in Hz
						    // The frequency is already a whole number of Hz, so the rounding
						    // leaves it as it is.
						    freq = System.Math.Round(freq,0);	// evito problemi di approssimazioni

						    // For example, 470125000 % 50000 = 25000, so the check fails, while
						    // 470100000 passes. A pllStep of 0 makes the double remainder NaN,
						    // which is never equal to 0, so every read channel fails.
						    if((freq % pllStep)!=0)				// step PLL: R11 - 50kHz, DSQPLL - 10kHz
						    {
							    msg = String.Format("GR[{0}] - CH[{1}]: invalid frequency for PLL step ({2} Hz)",
                                    i,
                                    j,
                                    pllStep
                                );
                                throw new System.SystemException(msg);
						    }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Scales MinFreq and MaxFreq by one million to get the Hz bounds that the other overload
        /// expects, and passes Step through unchanged. A null setup throws SystemException.
        /// </summary>
        public bool Validate(PllSetup pllSetup)
        {
            if (pllSetup != null)
            {
                return Validate(pllSetup.MinFreq * 1000000,pllSetup.MaxFreq * 1000000,pllSetup.Step);                
            }
            else
            {
                throw new System.SystemException("pllSetup is null");
            }
        }      

        #endregion

        #region Local functions

        /// <summary>
        /// Only the exact text "0" means hidden; "1", an empty string, white space and null all
        /// give false.
        /// </summary>
        static public bool IsHidden(string str)
        {
            switch (str)
            {
                case "0": 
                    return true;
            }
            
            return false;
        }

        /// <summary>
        /// Same rule as IsHidden: only "0" means locked, which matches the "0" that SaveToWDF
        /// writes for locked items.
        /// </summary>
        static public bool IsLocked(string str)
        {
            switch (str)
            {
                case "0": 
                    return true;
            }

            return false;
        }

        #endregion


        private int _grCount;

        public int GrNum
        {
            get
            {
                return _grCount;
            }
            private set
            {
                _grCount = value;
            }
        }


        private int _chCount;

        public int ChNum
        {
            get
            {
                return _chCount;
            }
            private set
            {
                _chCount = value;
            }
        }

        private Dictionary<int, ChNameExp> _chNamesExp;

        /// <summary>
        /// Keyed by channel index. The setter is private, but the dictionary itself is public, so
        /// callers can still add or remove entries directly and skip the index check in
        /// AddChNameExp.
        /// </summary>
        public Dictionary<int, ChNameExp> ChNamesExp
        {
            get
            {
                return _chNamesExp;
            }
            private set
            {
                _chNamesExp = value;
            }
        }

        /// <summary>
        /// Unlike LoadChNamesFile, this overwrites an existing entry instead of throwing on a
        /// duplicate. The dictionary key comes from index, not from chNameExp.Channel.
        /// </summary>
        public void AddChNameExp(int index, ChNameExp chNameExp)
        {
            // The index must be a channel of this memory; its entry is added or replaced.
            if (index < ChNum)
            {
                this.ChNamesExp[index] = chNameExp;
            }
            else
            {
                throw new System.SystemException("Invalid ChNameExp index");
            }
        }

        /// <summary>
        /// Converts progress to a whole percentage and raises Activity only when that value
        /// changes, so repeated calls at the same level stay quiet.
        /// </summary>
        private static void OnActivity(int idx, int max, String msg)
        {
            // Integer division truncates. For example, idx 2 of max 3 gives 66.
            int p = (idx*100)/max;
            if (p != _percentage)
            {
                _percentage = p;
                if (Activity != null)
                {
                    Activity(null, new ActivityEventArgs(_percentage,msg));
                }
            }
        }

        #region ChNameExp
        /// <summary>
        /// A channel's display name, capped at 8 chars, with an expander setting kept both as a
        /// WDevice.NR value and as its name text. The two are kept in step by the payload readers
        /// and by the ExpanderName setter.
        /// </summary>
        public class ChNameExp
        {
            public const int NAME_LEN = 8;
            private string _expanderName;

            public int Channel
            {
                get;
                private set;
            }
            public string Name
            {
                get;
                set;
            }
            public WDevice.NR Expander
            {
                get;
                private set;
            }

            /// <summary>
            /// Names longer than NAME_LEN are cut to their first 8 chars. The expander value and
            /// its name are stored exactly as given, with no check that they match.
            /// </summary>
            internal ChNameExp(int channel, string name, WDevice.NR expander, string expanderName)
            {
                if (name.Length > NAME_LEN)
                {
                    name = name.Substring(0,NAME_LEN);
                }
                this.Channel = channel;
                this.Name = name;
                this.Expander = expander;
                this._expanderName = expanderName;
            }

            /// <summary>
            /// Reads a names payload: the channel from data[1], up to 8 name bytes from data[2] (a
            /// zero byte ends the name early), and the expander from data[10]. The payload must be
            /// at least 11 bytes long.
            /// </summary>
            public static ChNameExp CreateFromPayload(Byte[] data)
            {
                char[] tmpCh;
                int j;
                int ch;
                String chName;
                WDevice.NR exp;
                String expName;

                // Channel numbers come from one byte, so they range from 0 to 255.
                ch = data[1];

                // 8 byes name starting from data[2],
                // expander in data[10]
                //
                tmpCh = new char[NAME_LEN];
                j = 0;
                for (int i = 0; i < tmpCh.Length; i++)
                {
                    tmpCh[i] = (char)data[2 + i];
                    if (tmpCh[i] == 0)
                    {
                        // string terminator
                        break;
                    }
                    j++;
                }
                chName = new String(tmpCh, 0, j);
                chName = chName.TrimEnd(new char[] { });

                // The byte is cast straight to the enum, and its name text is then taken from
                // WDevice.GetNrName.
                exp = (WDevice.NR)data[10];
                expName=WDevice.GetNrName(exp);

                return new ChNameExp(ch, chName, exp,expName);                
            }

            /// <summary>
            /// Parses the same layout as CreateFromPayload but updates this object in place,
            /// including its Channel number. The name is assigned through the property, so the
            /// 8-char cap in the constructor is not applied here; the field itself has only 8 bytes
            /// anyway.
            /// </summary>
            public void SetFromPayload(Byte[] data)
            {
                char[] tmpCh;
                int j;
                int ch;
                String chName;
                WDevice.NR exp;
                String expName;

                ch = data[1];

                // 8 byes name starting from data[2],
                // expander in data[10]
                //
                tmpCh = new char[NAME_LEN];
                j = 0;
                for (int i = 0; i < tmpCh.Length; i++)
                {
                    tmpCh[i] = (char)data[2 + i];
                    if (tmpCh[i] == 0)
                    {
                        // string terminator
                        break;
                    }
                    j++;
                }
                chName = new String(tmpCh, 0, j);
                chName = chName.TrimEnd(new char[] { });

                exp = (WDevice.NR)data[10];
                expName=WDevice.GetNrName(exp);

                this.Channel = ch;
                this.Name = chName;
                this.Expander = exp;
                _expanderName = expName;
            }

            public string ExpanderName
            {
                get { return _expanderName; }
                // Setting the name text also sets Expander through WDevice.GetNrFromName, so the
                // two stay in step.
                set { 
                    _expanderName = value;
                    this.Expander = WDevice.GetNrFromName(_expanderName);
                    
                }
            }
        }   
        #endregion
    }
    #endregion
}
