/*
 * Drives a device with up to two receivers over a message transport: command methods build
 * payloads and pass them to the inherited Send, and replies come back through RxMsg, which stores
 * them in this object, in the receiver objects in _rx, in the channel memory manager or in the
 * nested Config, CopyAreaHeader and TopFeed types, then raises events. A browse is a chain of
 * replies. The base browse completes, OnBaseBrowseCompleted queues the device reads, the CONFIG
 * reply queues the per-receiver reads and then RXPWR, and the RXPWR reply ends the browse. Channel
 * memory can be read group by group, saved to an INI-style WDF file, or loaded from one; a load
 * checks every channel against the receivers' frequency ranges and PLL steps before any write goes
 * out, then counts replies to report completion. Debug items all share the DEBUG command, and the
 * first payload byte selects the item in both requests and replies.
 */
using Norberio.DevComm;

using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace SeldeVo.MCR42
{
    /// <summary>
    /// The SendCmd_ methods return nothing. Their results arrive later through RxMsg, which is the
    /// only place most of the state below is assigned. Public properties therefore show the last
    /// reply processed, or the field defaults if no reply has come yet.
    /// </summary>
    public class MCR42Device : WDevice, IUpgradable, IChMemManager
    {
        // ----------------------------------------------------
        //                       Costanti
        // ----------------------------------------------------

        public const Int32 GR_COUNT = 40;
        /// <summary>
        /// GR_COUNT and CH_COUNT are copied into the inherited _grCount and _chCount in the
        /// constructor, which gives 40 × 60 = 2400 channel slots. The loops in this class use
        /// CH_COUNT directly for channels.
        /// </summary>
        public const Int32 CH_COUNT = 60;
        /// <summary>
        /// Frequencies go over the wire as integer counts of 250 Hz. One MHz is 1e6 / 250 = 4000
        /// units, which is where the factor of 4000 in SendCmd_WriteCh and SendCmd_WriteTuneFreq
        /// comes from.
        /// </summary>
        public const Int32 FREQ_BASE_UNIT_HZ = 250;
        /// <summary>
        /// 32 bytes give 256 bits, one bit per NR index. This size is used for the NRSYSTEM
        /// enumeration reply, for the debug 0x0B mask reply and for SendCmd_WriteNrBitMask.
        /// </summary>
        public const Int32 NR_EN_BIT_MASK_BYTE_SIZE = 32;

        /// <summary>
        /// The top byte of an address selects the external memory. CombineAddress replaces that
        /// byte with one of these tags, and the three external DeviceMemory entries in the
        /// constructor start at these same values.
        /// </summary>
        private const int MB_EXT_MEM_VAD = 0x01000000;
        private const int RX1_EXT_MEM_VAD = 0x02000000;
        private const int RX2_EXT_MEM_VAD = 0x03000000;

        /// <summary>
        /// BrowseDevice compares the supplied password with this constant to choose the open mode.
        /// In advanced mode OnBaseBrowseCompleted also sends it with SendCmd_Open.
        /// </summary>
        private const string ADV_PSW = "<ADVANCED_PASSWORD>";

        /// <summary>
        /// SendCmd_WriteName cuts names down to this many characters.
        /// </summary>
        public const int RX_NAME_LENGTH = 12;

        /// <summary>
        /// There are three preset slots, indexed 0 to 2. Their names are at most PRESET_NAME_LEN
        /// characters, and a PRESET_NAME reply carries exactly that many name bytes.
        /// </summary>
        public const int PRESET_NUM = 3;
        public const int PRESET_NAME_LEN = 12;

        // ----------------------------------------------------
        //                    Tipi pubblici
        // ----------------------------------------------------

        public enum Base : int { Error, Philips, Ikegami, Sony, ComBattery, ComSupply, HpBattery, HpSupply }
        /// <summary>
        /// SendCmd_StartRemoteScan switches the detector to Max before a scan starts, and
        /// SendCmd_StopRemoteScan puts it back to Single.
        /// </summary>
        public enum RssiDetector : int { Single, Min, Max }
        /// <summary>
        /// The values serve both as the receiver address byte in outgoing messages and as indices
        /// into _rx, which is why reply handlers can index _rx with msg.Header.Source directly.
        /// </summary>
        public enum RxAd : int { Rx1 = 0, Rx2 = 1 }

        public enum OpenMode : int { User = 0, Advance}

        /// <summary>
        /// Bit 0 stands for receiver 1 and bit 1 for receiver 2, so 0x03 powers both.
        /// </summary>
        public enum RxPowerMode : int { Rx1 = 0x01, Rx2 = 0x02, Rx1Rx2 = 0x03 };
        public enum HpRxSel : int { Rx1_L_R = 0, Rx2_L_R, Rx1_L_Rx2_R };
        public enum HpSigSel : int { Line = 0, TSqLine }

        /// <summary>
        /// Sent as the third byte of the debug 0x17 diversity command. The reply is decoded by the
        /// receiver object's SetDiversityFromPayload.
        /// </summary>
        public enum DiversitySel : int { SquelchOn = 0, SelA = 1, SelB = 2, SelABMean = 3 }

        /// <summary>
        /// Only the three external types change an address in CombineAddress. Flash returns it
        /// unchanged.
        /// </summary>
        public enum MemoryType : int { Flash, ExtMb, ExtRx1, ExtRx2 }

        /// <summary>
        /// Sent as the index byte of debug 0x16. The flag byte in the reply, 1, 2 or 3, matches
        /// ExtMb, ExtRx1 and ExtRx2. A reply for IntMb is not stored.
        /// </summary>
        public enum MemIdx : int { IntMb = 0, ExtMb = 1, ExtRx1 = 2, ExtRx2 = 3}

        /// <summary>
        /// Holds the two 16-bit fields of one external-memory copy area, the CRC first and then the
        /// version. It is filled from debug 0x16 replies, and both fields stay 0 until such a reply
        /// arrives.
        /// </summary>
        public class CopyAreaHeader
        {
            private UInt16 _version;
            private UInt16 _crc;

            public CopyAreaHeader()
            {
                _version = 0;
                _crc = 0;
            }

            /// <summary>
            /// Each field is read in its own try block. If the array is too short for a field, that
            /// field keeps its previous value. BitConverter uses the platform byte order, so on a
            /// little-endian machine the bytes 34 12 02 00 give Crc 0x1234 and Version 2.
            /// </summary>
            public void SetFromPayload(byte[] data, int start)
            {
                try
                {
                    _crc = BitConverter.ToUInt16(data, start);
                }
                catch { }

                try
                {
                    _version = BitConverter.ToUInt16(data, start + 2);
                }
                catch { }
            }

            public UInt16 Version { get { return _version; } }
            public UInt16 Crc { get { return _crc; } }
        }

        /// <summary>
        /// A top-feed entry: one ID byte followed by a three-character name. Instances exist only
        /// through CreateFromPayload, so a non-null TopFeed always has an ID below COUNT.
        /// </summary>
        public class TopFeed
        {
            public enum ID
            { 
                NONE = 0,
                EL2 = 1,
                ELC = 2,
                ECL = 3,
                EC2 = 4,
                COUNT = 5
            }

            private ID _id;
            private string _name;

            /// <summary>
            /// NAME_SIZE is the number of name bytes after the ID byte. DATA_SIZE is the ID byte
            /// plus the name, 1 + 3 = 4.
            /// </summary>
            public const int NAME_SIZE = 3;
            public const int DATA_SIZE = 4;

            private TopFeed()
            { }

            /// <summary>
            /// Returns null if the ID byte is COUNT or higher, or if reading the bytes throws, for
            /// example when the array is too short. Each name byte becomes the char with the same
            /// numeric value.
            /// </summary>
            public static TopFeed CreateFromPayload(byte[] data, int start)
            {
                TopFeed topFeed = null;
                try
                {
                    ID id;
                    string name = "";

                    // IDs 0 through 4 are accepted. A byte of 5 or more leaves topFeed null.
                    if((data[start] >= 0)&&(data[start]<(int)ID.COUNT))
                    {
                        id = (ID)data[start];
                        for (int i = 0; i < NAME_SIZE; i++)
                        {
                            name += (char)data[start + 1 + i];
                        }
                        topFeed = new TopFeed();
                        topFeed._id = id;
                        topFeed._name = name;
                    }
                }
                catch { }
                return topFeed;
            }

            public ID Value { get { return _id; } }
            public string Name { get { return _name; } }
        }

        /// <summary>
        /// The device-level configuration from the CONFIG reply. It is all zeros until the first
        /// reply. RxNum controls how many receivers are browsed, which ranges WriteChMemFromWDF
        /// checks, the advanced-mode diversity read and the receiver re-read after a preset load.
        /// </summary>
        public class Config
        {
            private Int32 _rxNum;
            private Int32 _nGroups;
            private Int32 _nChannels;
            private MCR42Device.Base _base;

            // Public ------------------------------------------------------------------------------

            public Config() { }

            /// <summary>
            /// Needs at least 4 bytes: receiver count, group count, channel count and base type.
            /// The CONFIG handler checks PayloadSize before calling this.
            /// </summary>
            public void SetFromPayload(byte[] data)
            {
                _rxNum = data[0];
                _nGroups = data[1];
                _nChannels = data[2];
                // The base byte is cast without a range check. A byte above 7 gives an unnamed
                // Base value, for which ComPresent returns false.
                _base = (MCR42Device.Base)data[3];
            }

            public Int32 RxNum { get { return _rxNum; } }
            public Int32 GrCount { get { return _nGroups; } }
            public Int32 ChCount { get { return _nChannels; } }
            public MCR42Device.Base Base { get { return _base; } }
        }

        // ----------------------------------------------------
        //                    Evernti pubblici
        // ----------------------------------------------------
        #region Events

        public event EventHandler BrowseCompleted;
        /// <summary>
        /// ChMemRead and GrMemRead are raised only by ReadChGroup, and only for entries that are
        /// already cached. Fresh reads are answered through _chMemWrManager and DataChanged
        /// instead.
        /// </summary>
        public event ChMemReadEventHandler ChMemRead;
        public event GrMemReadEventHandler GrMemRead;
        /// <summary>
        /// Raised from DEBUG replies that fill a receiver's RfMem. The arguments give the receiver
        /// index, the memory type and, for per-index tables, the table index.
        /// </summary>
        public event RfMemReadEventHandler RfMemRead; 
        /// <summary>
        /// Raised only when a debug 0x13 reply carries ADC values that differ from the ones already
        /// stored for that receiver.
        /// </summary>
        public event RssiAdcChangedEventHandler RssiAdcChanged;
        public event EventHandler ProtocolChanged;
        public event EventHandler RssiCalibrationCompleted;
        /// <summary>
        /// Raised directly from the debug 0x15 reply with the 32-bit tick read from payload offset
        /// 1.
        /// </summary>
        public event TimerTickEventHandler TimerTick;
        public event EventHandler AllChMemRead;
        /// <summary>
        /// Raised by CheckForActivityCompleted after a WDF write. The IChMemManager.WrDone event is
        /// a separate event and is routed to the manager's own AllChMemWritten.
        /// </summary>
        public event EventHandler AllChMemWritten;
        #endregion
        // ----------------------------------------------------
        //                     Dati pubblici
        // ----------------------------------------------------

        public string[] PresetNames { get; private set; }
        /// <summary>
        /// Static, so it is shared by all device instances. It lists eleven NR values paired with
        /// positions 0 to 10. The per-device list of enabled NR systems is built separately from
        /// the NRSYSTEM enumeration reply.
        /// </summary>
        public static List<Nr> NrList { get; private set; }

        /// <summary>
        /// Runs once, before the first use of MCR42Device, so NrList is filled before any instance
        /// exists.
        /// </summary>
        static MCR42Device()
        {
            NrList = new List<Nr>();
            NrList.Add(new Nr(NR.MU_36, 0));
            NrList.Add(new Nr(NR.MU_38, 1));
            NrList.Add(new Nr(NR.MU_40, 2));
            NrList.Add(new Nr(NR.MU_42, 3));
            NrList.Add(new Nr(NR.MU_28, 4));
            NrList.Add(new Nr(NR.MU_30, 5));
            NrList.Add(new Nr(NR.MU_36HI, 6));
            NrList.Add(new Nr(NR.PIL_G7, 7));
            NrList.Add(new Nr(NR.PIL_G9, 8));
            NrList.Add(new Nr(NR.SONY_C, 9));
            NrList.Add(new Nr(NR.GEN, 10));
        }

        // ----------------------------------------------------
        //                     Membri privati
        // ----------------------------------------------------

        private MCR42Rx[] _rx;
        /// <summary>
        /// Receives BOOTLOADER erase, read and write replies while it is running and otherwise
        /// handles the IUpgradable calls.
        /// </summary>
        private Netv2FwUpgrader _upgrader;

        /// <summary>
        /// Created empty in the constructor and overwritten in place by each CONFIG reply, so
        /// references obtained through DeviceConfig keep showing the latest values.
        /// </summary>
        private Config _config;

        /// <summary>
        /// The fields from here to _hpSigSel are assigned only in RxMsg. A write command therefore
        /// changes a property only after the device answers with a reply of the expected size.
        /// </summary>
        private RxPowerMode _rxPower;
        private byte _lcdContrast;
        private byte _lcdTimeout;
        private sbyte _hpVol;
        private HpRxSel _hpRxSel;
        private HpSigSel _hpSigSel;
        /// <summary>
        /// Set by BrowseDevice and read in OnBaseBrowseCompleted, so a mode chosen on a call that
        /// skips the base browse takes effect on the next base browse.
        /// </summary>
        private OpenMode _openMode;

        /// <summary>
        /// Filled from the debug 0x0B reply. It stays all zeros until that reply arrives.
        /// </summary>
        private Byte[] _nrEnableBitMask;

        private bool _lineAnalog;

        /// <summary>
        /// Headers for the mainboard external memory, filled by a debug 0x16 reply whose flag byte
        /// is 0x01. The receivers' headers are kept on the MCR42Rx objects.
        /// </summary>
        private CopyAreaHeader _ExtMemCopyArea1;
        private CopyAreaHeader _ExtMemCopyArea2;

        /// <summary>
        /// One flag for the whole device, but a 0x17 reply comes per receiver, so the last reply
        /// processed decides its value.
        /// </summary>
        private bool _autoDiversity;

        /// <summary>
        /// Owns the channel memory model. MEMGROUP, MEMCHANNEL and CH_MEM2 replies are passed to
        /// it, and the IChMemManager members delegate to it.
        /// </summary>
        private ChMemWrRd _chMemWrManager;

        /// <summary>
        /// Null until a valid debug 0x33 reply arrives. It becomes null again if a later reply
        /// carries an out-of-range ID.
        /// </summary>
        private TopFeed _topFeed;

        // ----------------------------------------------------
        //                       Costruttori
        // ----------------------------------------------------

        public MCR42Device(ITransmitterDevice transmitter)
            : base(transmitter, 0x00, 
                new DeviceMemory[]
                    { 
                        new DeviceMemory(0x00001900, 128, MemType.IntFlash, 128, true ), // EEPROM
                        new DeviceMemory(0x00005c00, 0x00007400, MemType.IntFlash, 512, true ), // FLASH_IDS
                        new DeviceMemory(0x00010000, 0x00035c00, MemType.IntFlash, 512, true ), // FLASH_GEN_CH_MEM
                        new DeviceMemory(MB_EXT_MEM_VAD, 0x01004000, MemType.ExtFlash, 64, false ), // EXT_MEM_MB
                        new DeviceMemory(RX1_EXT_MEM_VAD, 0x02000100, MemType.ExtFlash, 8, false ), // EXT_MEM_RX1
                        new DeviceMemory(RX2_EXT_MEM_VAD, 0x03000100, MemType.ExtFlash, 8, false ) // EXT_MEM_RX2
                    })
        {
            // Both receiver objects are always created, whatever RxNum the device later reports.
            // Index 0 is Rx1 and index 1 is Rx2.
            _rx = new MCR42Rx[2];
            _rx[0] = new MCR42Rx(RxAd.Rx1);
            _rx[1] = new MCR42Rx(RxAd.Rx2);
            _upgrader = new Netv2FwUpgrader(this);

            // These must be set before the ChMemWrRd below is created, because it receives the
            // group and channel counts when it is constructed.
            _grCount = GR_COUNT;
            _chCount = CH_COUNT;

            // The manager also receives FREQ_BASE_UNIT_HZ and the inherited _endianess. Replies
            // reach it only through RxMsg.
            _chMemWrManager = new ChMemWrRd(this, _grCount, _chCount, FREQ_BASE_UNIT_HZ, _endianess);

            _config = new Config();
            _nrEnableBitMask = new Byte[NR_EN_BIT_MASK_BYTE_SIZE];
            _ExtMemCopyArea1 = new CopyAreaHeader();
            _ExtMemCopyArea2 = new CopyAreaHeader();
            // Handlers

            base.BrowseCompleted += new EventHandler(OnBaseBrowseCompleted);
            // Without a transmitter, RxMsg is not subscribed, so no reply ever updates this
            // object.
            if (_transmitter != null)
            {
                _transmitter.RxByMe += new WBMsgEventHandler(RxMsg);
            }
            // The three entries stay null until ReadPresetNames fills them or PRESET_NAME replies
            // arrive.
            PresetNames = new string[PRESET_NUM];
        }

        // ----------------------------------------------------
        //                    Membri pubblici
        // ----------------------------------------------------

        public static Int32 GetIndexFromAd(RxAd ad)
        {
            // Rx1 maps to 0 and Rx2 to 1. Any other value throws, and RxMsg relies on this for
            // every OK reply before it dispatches.
            Int32 index;
            switch (ad)
            {
                case RxAd.Rx1:
                    index = 0;
                    break;
                case RxAd.Rx2:
                    index = 1;
                    break;
                default:
                    throw new Exception("Invalid RX address.");
            }
            return index;
        }

        /// <summary>
        /// Keeps the low 24 bits and puts the memory tag in the top byte. For example, 0x00123456
        /// with ExtRx1 becomes 0x02123456, and 0x05001000 with ExtMb becomes 0x01001000. Flash
        /// addresses come back unchanged.
        /// </summary>
        public static Int32 CombineAddress(Int32 ad, MemoryType mem)
        {
            switch (mem)
            {
                case MemoryType.ExtMb:
                    ad &= 0x00FFFFFF;
                    ad |= MB_EXT_MEM_VAD;
                    break;
                case MemoryType.ExtRx1:
                    ad &= 0x00FFFFFF;
                    ad |= RX1_EXT_MEM_VAD;
                    break;
                case MemoryType.ExtRx2:
                    ad &= 0x00FFFFFF;
                    ad |= RX2_EXT_MEM_VAD;
                    break;
            }
            return ad;
        }

        /// <summary>
        /// Clears only the browse flags, so the next BrowseDevice runs the base browse again. Data
        /// already read stays in place until new replies overwrite it.
        /// </summary>
        public void ResetData()
        {
            _browsed = false;
            _browsing = false;
        }

        /// <summary>
        /// String.Compare returns 0 only on an exact, case-sensitive match. Any other password,
        /// null included, selects User mode. _browsing is set before the check, so replies handled
        /// afterwards are treated as part of a browse.
        /// </summary>
        public void BrowseDevice(string psw)
        {
            _browsing = true;
            if(String.Compare(psw,ADV_PSW)==0)
            {
                _openMode = OpenMode.Advance;
            }
            else
            {
                _openMode = OpenMode.User;
            }
            if (_browsed == false)
                base.BrowseDevice();

        }

        /// <summary>
        /// Queues the RF calibration reads for one receiver: two commands for each filter index and
        /// two for each RSSI index, then PLL, codec gain and the copy area header of that
        /// receiver's external memory. Each reply lands in RfMem through the DEBUG case of RxMsg
        /// and raises RfMemRead.
        /// </summary>
        public void BrowseDebugData(RxAd ad)
        {
            for (int i = 0; i < RfFilter.RF_FILTER_CAL_NUM; i++)
            {
                SendCmd_ReadRfMemFilterFreq(ad, i);
                SendCmd_ReadRfMemFilterDac(ad, i);
            }

            for (int i = 0; i < Rssi.RSSI_CAL_NUM; i++)
            {
                SendCmd_ReadRfMemRssiDbuV(ad, i);
                SendCmd_ReadRfMemRssiAdc(ad, i);
            }

            SendCmd_ReadRfMemPll(ad);
            SendCmd_ReadCodecGainMem(ad);

            // Rx1 reads the ExtRx1 header. Every other address reads ExtRx2.
            if (ad == RxAd.Rx1)
            {
                SendCmd_ReadCopyAreaHeader(MemIdx.ExtRx1);
            }
            else
            {
                SendCmd_ReadCopyAreaHeader(MemIdx.ExtRx2);
            }
        }

        /// <summary>
        /// Queues all per-receiver reads. The CONFIG response triggers this for each receiver
        /// during a browse, and a preset LOAD response triggers it again afterwards.
        /// </summary>
        public void BrowseReceiver(RxAd ad)
        {
            // The RXCONFIG reply fills RxConfig, which WriteChMemFromWDF later uses for its
            // frequency range and PLL step checks. A WDF load made before these replies arrive is
            // checked against whatever RxConfig holds at that time.
            SendCmd_ReadName(ad);
            SendCmd_ReadRxConfig(ad);
            SendCmd_ReadTuneCh(ad);
            SendCmd_ReadSquelch(ad);
            SendCmd_ReadSelectedNr(ad);
            SendCmd_ReadToneSquelch(ad);
            SendCmd_ReadSigInversion(ad);
            SendCmd_ReadComLevel(ad);
            SendCmd_ReadLineLevel(ad);
            SendCmd_ReadAes3Level(ad);
            SendCmd_ReadCalTone(ad);

        }

        /// <summary>
        /// Groups outside 0 to _grCount - 1 are ignored without any error. For a valid group the
        /// header and all 60 channels are each either requested from the device or, if already
        /// cached, announced at once through GrMemRead or ChMemRead.
        /// </summary>
        public void ReadChGroup(int gr)
        {
            if ((gr >= 0) && (gr < _grCount))
            {
                // Cached entries raise their events synchronously, before this method returns,
                // while requested entries are answered later through RxMsg.
                if (_chMemWrManager.ChMem.Groups[gr].IsRead == false)
                    SendCmd_ReadGrHeader(gr);
                else
                    OnGrMemRead(gr);

                for (int ch = 0; ch < CH_COUNT; ch++)
                {
                    if (_chMemWrManager.ChMem.Groups[gr].Channels[ch].IsRead == false)
                        SendCmd_ReadCh(gr, ch);
                    else
                        OnChMemRead(gr, ch);
                }
            }
        }

        // Salvataggio e caricamento file memoria canali

        public void SaveChMemToWDF(string fname)
        {
            // Writes a FILEINFO section with the date, then one section GROUPnn per group holding
            // NAME, DESCRIPTION, LOCK, HIDDEN and, for each channel, CHnn, CHnn_LOCK and
            // CHnn_HIDDEN. Progress is reported through OnActivity.
            Norberio.Common.File.IniFile f = new Norberio.Common.File.IniFile(fname);
            base.OnActivity(0, _grCount, "Writing wdf file...");

            // Scrittura informazioni generiche memoria

            string jobName = "FILEINFO";
            // The date uses the current culture's short date and long time formats, so the text
            // differs between machines.
            string dateString = String.Format("{0} @ {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString());
            f.IniAppendValue(jobName, "DATE", dateString);

            for (int gr = 0; gr < _grCount; gr++)
            {
                // Scrittura canali del gruppo

                jobName = string.Format("GROUP{0:D2}", gr);
                f.IniAppendValue(jobName, "NAME", _chMemWrManager.ChMem.Groups[gr].Name);
                f.IniAppendValue(jobName, "DESCRIPTION", _chMemWrManager.ChMem.Groups[gr].Descr);
                // A set flag is written as "0" and a clear flag as "1", for groups and for
                // channels. WriteChMemFromWDF reads these values back through ChMem.IsLocked and
                // ChMem.IsHidden.
                f.IniAppendValue(jobName, "LOCK", _chMemWrManager.ChMem.Groups[gr].IsLocked ? "0" : "1");
                f.IniAppendValue(jobName, "HIDDEN", _chMemWrManager.ChMem.Groups[gr].IsHidden ? "0" : "1");
                for (int ch = 0; ch < CH_COUNT; ch++)
                {
                    string key = string.Format("CH{0:D2}", ch);
                    // Integer division drops anything below one kHz. For example, 470125000 Hz is
                    // written as 470125, and the load path multiplies by 1000 again.
                    int freq = _chMemWrManager.ChMem.Groups[gr].Channels[ch].Freq / 1000;//KHz
                    f.IniAppendValue(jobName, key, string.Format("{0:D}", freq));
                    f.IniAppendValue(jobName, key + "_LOCK", _chMemWrManager.ChMem.Groups[gr].Channels[ch].IsLocked ? "0" : "1");
                    f.IniAppendValue(jobName, key + "_HIDDEN", _chMemWrManager.ChMem.Groups[gr].Channels[ch].IsHidden ? "0" : "1");
                }

                // Progress is reported after each group as gr out of _grCount, so the loop ends at
                // 39 of 40 and the call after IniClose reports 40 of 40.
                base.OnActivity(gr, _grCount, "Writing wdf file...");
            }

            f.IniClose();
            base.OnActivity(_grCount, _grCount, "");
        }

        public void WriteChMemFromWDF(string fname)
        {
            // The same limits are enforced in SendCmd_WriteGrHeader, which throws on longer text.
            // Truncating here keeps the write loop below from throwing partway through.
            const int GR_NAME_LEN = 8;
            const int GR_DESCR_LEN = 32;

            Norberio.Common.File.IniFile f = new Norberio.Common.File.IniFile(fname);
            base.OnActivity(0, 1, "Reading wdf file...");
            string jobName;
            double rDFreq;
            double wDFreq;
            int wDFreqHz;
            double min;
            double max;

            string log;

            string name;
            string descr;
            string sFreq;

            // A fresh model is built from the file. Channels with no frequency in the file, or
            // with a rejected one, keep the constructor's state, and the send loop skips every
            // channel whose IsRead is not set.
            ChMem chMem = new ChMem(_grCount, CH_COUNT);

            bool validFreq;

            // With two receivers only the overlap of their ranges is accepted. For example,
            // 470–542 MHz and 500–600 MHz give 500–542 MHz. With any other RxNum only receiver 1's
            // range is used.
            if (_config.RxNum == 2)
            {
                min = Math.Max(_rx[0].RxConfig.MinFreqMHz, _rx[1].RxConfig.MinFreqMHz);
                max = Math.Min(_rx[0].RxConfig.MaxFreqMHz, _rx[1].RxConfig.MaxFreqMHz);
            }
            else
            {
                min = _rx[0].RxConfig.MinFreqMHz;
                max = _rx[0].RxConfig.MaxFreqMHz;
            }

            // Lettura e memorizzazione informazioni canali memoria

            for (int gr = 0; gr < _grCount; gr++)
            {
                // Lettura e memorizzazione canali gruppo

                jobName = string.Format("GROUP{0:D2}", gr);

                name = f.IniReadValue(jobName, "NAME");

                // A name longer than eight characters is cut to the first eight and logged as a
                // warning. The file still loads.
                if (name.Length > GR_NAME_LEN)
                {
                    log = string.Format("Group {0:D2} name too long (max {1} characters).", gr, GR_NAME_LEN);
                    name = name.Substring(0, GR_NAME_LEN);
                    log += string.Format("\n    Group name will be truncated to '{0}'", name);
                    base.OnLogMessage(log, LogLevel.Warning);
                }

                descr = f.IniReadValue(jobName, "DESCRIPTION");
                if (descr.Length > GR_DESCR_LEN)
                {
                    log = string.Format("Group {0:D2} description too long (max {1} characters).", gr, GR_DESCR_LEN);
                    descr = descr.Substring(0, GR_DESCR_LEN);
                    log += string.Format("\n    Description will be truncated to '{0}'", descr);
                    base.OnLogMessage(log, LogLevel.Warning);
                }

                chMem.Groups[gr].Name = name;
                chMem.Groups[gr].Descr = descr;
                // The HIDDEN and LOCK strings are parsed by the ChMem helpers, using the same
                // "0"/"1" convention that SaveChMemToWDF writes.
                chMem.Groups[gr].IsHidden = SeldeVo.ChMem.IsHidden(f.IniReadValue(jobName, "HIDDEN"));
                chMem.Groups[gr].IsLocked = SeldeVo.ChMem.IsLocked(f.IniReadValue(jobName, "LOCK"));

                for (int ch = 0; ch < CH_COUNT; ch++)
                {
                    string key = string.Format("CH{0:D2}", ch);
                    sFreq = f.IniReadValue(jobName, key);

                    chMem.Groups[gr].Channels[ch].IsLocked = SeldeVo.ChMem.IsLocked(f.IniReadValue(jobName, key + "_LOCK"));
                    chMem.Groups[gr].Channels[ch].IsHidden = SeldeVo.ChMem.IsHidden(f.IniReadValue(jobName, key + "_HIDDEN"));
                    // A missing or empty CHnn entry leaves the channel out of the write. Its lock
                    // and hidden flags are still set in the model.
                    if (string.IsNullOrEmpty(sFreq) == false)
                    {
                        validFreq = true;

                        rDFreq = Convert.ToDouble(sFreq);//sFreq deve essere in kHz
                        wDFreq = rDFreq / 1000;//wDFreq deve essere in MHz
                        // Controllo data in range di frequenze del device
                        if (wDFreq < min)
                        {
                            validFreq = false;
                            log = string.Format("Group = {0}, Ch = {1}, Freq = {2} MHz.\n", gr, ch, wDFreq);
                            log += string.Format("    Frequency value is out of device frequency range [{0} - {1} MHz].", min, max );
                            log += "\n";
                            log += "    Channel frequency will not be programmed.";
                            base.OnLogMessage(log, LogLevel.Warning);
                        }
                        // Both bounds are inclusive. A frequency exactly equal to min or max
                        // passes, and one below min or above max is logged and rejected.
                        if (wDFreq > max)
                        {
                            validFreq = false;
                            log = string.Format("Group = {0}, Ch = {1}, Freq = {2} MHz.\n", gr, ch, wDFreq);
                            log += string.Format("    Frequency value is out of device frequency range [{0} - {1} MHz].", min, max);
                            log += "\n";
                            log += "    Channel frequency will not be programmed.";
                            base.OnLogMessage(log, LogLevel.Warning);
                        }

                        // Controllo che il dato in kHz sia multiplo dello step PLL
                            wDFreqHz = (int)rDFreq * 1000;
                        // The frequency must be a whole multiple of every present receiver's PLL
                        // step. With a 25000 Hz step, 470125 kHz gives 470125000 % 25000 = 0 and
                        // passes, while 470130 kHz leaves 5000 and is rejected.
                        for (int i = 0; i < _config.RxNum; i++)
                        {
                            if (wDFreqHz % _rx[i].RxConfig.PllStepHz != 0)
                            {
                                validFreq = false;
                                log = string.Format("Group = {0}, Ch = {1}, Freq = {2} KHz.\n", gr, ch, wDFreqHz / 1000);
                                log += string.Format("    Frequency value is not multiple of RX{0} Pll Step [{1} Hz]", i, _rx[i].RxConfig.PllStepHz);
                                log += "\n";
                                log += "    Channel frequency will not be programmed.";
                                base.OnLogMessage(log, LogLevel.Warning);
                            }
                        }

                        // il dato file wdf non passa i test almeno per uno dei receiver, non viene programmato
                        if (validFreq)
                        {
                            // conversione kHz memoria file a Hz memoria device
                            chMem.Groups[gr].Channels[ch].Freq = wDFreqHz;
                        }
                    }
                }

                // Progress is reported as gr out of _grCount while the file is read. The checks
                // after the loop reset it to 1 of 1 before they throw.
                base.OnActivity(gr, _grCount, "Reading wdf file...");
            }

            // Controlli sui dati letti

            if (chMem.AllGroupsHidden() == true)
            {
                log = "All groups are hidden. At least one group must be not hidden\n";
                log += "Can't load selected file.";
                base.OnActivity(1, 1, "");
                throw new Exception(log);
            }

            // Each visible group must also keep at least one visible channel. Hidden groups are
            // not checked.
            for (int gr = 0; gr < chMem.Groups.Length; gr++)
            {
                if (chMem.Groups[gr].IsHidden == false)
                {
                    if (chMem.Groups[gr].AllChannelsHidden() == true)
                    {
                        log = string.Format("All channels of not hidden group {0} are hidden.\n", gr);
                        log += "At least one channel must be not hidden\n";
                        log += "Can't load selected file.";
                        base.OnActivity(1, 1, "");
                        throw new Exception(log);
                    }
                }
            }

            // Scrittura memoria canali

            base.OnActivity(0, 1, "Writing channels memory...");

            // The counters are reset before sending. Each reply to MEMGROUP or MEMCHANNEL, error
            // replies to MEMCHANNEL included, increments _nRecRespCount, and
            // CheckForActivityCompleted ends the write when the two counts are equal. Each command
            // is counted before it is sent, and the sent count stays one ahead until the last
            // command is queued, so replies that come in meanwhile cannot end the write early.
            _chMemWriting = true;
            // The sent count starts at 1 as an extra guard and is taken back after the loop. This
            // pairs with _nRecRespCount starting at 0.
            _nSentCmdCount = 1;
            _nRecRespCount = 0;

            // Invia comandi di scrittura canali che ci sono nel file
            for (int gr = 0; gr < _grCount; gr++)
            {
                // Programma il gruppo: prima viene scritto l'header, poi i dati di ogni canale

                _nSentCmdCount++;
                // The header of every group is sent, whether it is hidden or not, so names,
                // descriptions and flags on the device are all replaced by the file's values.
                SendCmd_WriteGrHeader(gr, chMem.Groups[gr].IsLocked, chMem.Groups[gr].IsHidden, chMem.Groups[gr].Name, chMem.Groups[gr].Descr);

                for (int ch = 0; ch < CH_COUNT; ch++)
                {
                    // Only channels whose frequency was accepted and marked as read in the new
                    // model are written. Others keep whatever the device already holds.
                    if (chMem.Groups[gr].Channels[ch].IsRead == true)
                    {
                        // The Hz value goes back to MHz because SendCmd_WriteCh multiplies by
                        // 4000. For example, 470125000 Hz becomes 470.125, which is sent as
                        // 1880500.
                        wDFreq = chMem.Groups[gr].Channels[ch].Freq / 1e6;
                        _nSentCmdCount++;
                        SendCmd_WriteCh(gr, ch, chMem.Groups[gr].Channels[ch].Flags, wDFreq);
                    }
                }
            }
            _nSentCmdCount--;
            // If every reply has already arrived while the loop ran, this call reports completion.
            // Otherwise the last counted reply in RxMsg does.
            CheckForActivityCompleted();
        }

        // ------------------------ Comandi area funzioni -------------------------------

        // Lettura configurazione base
        public void SendCmd_ReadConfig()
        {
            // During a browse, the reply to this request triggers BrowseReceiver for each receiver
            // and then the RXPWR read. Outside a browse, it only updates DeviceConfig and raises
            // DataChanged.
            Send(WBMsg.Create(WBMsg.CMD.CONFIG));
        }

        public void SendCmd_ReadRxPower()
        {
            // During a browse, a one-byte reply to RXPWR ends the browse. At other times it
            // updates RxPower.
            Send(WBMsg.Create(WBMsg.CMD.RXPWR));
        }

        public void SendCmd_WriteRxPower(RxPowerMode sel)
        {
            // The RxPowerMode bits go out as a single byte. For example, Rx1Rx2 is sent as 0x03.
            Byte[] data = new Byte[1] { (Byte)sel };
            Send(WBMsg.Create(WBMsg.CMD.RXPWR, data: data));
        }

        public void SendCmd_ReadDisplay()
        {
            Send(WBMsg.Create(WBMsg.CMD.DISPLAY));
        }

        public void SendCmd_WriteDisplay(Byte contrast, Byte timeout)
        {
            // The reply is stored only if it carries exactly two bytes, contrast first and then
            // timeout.
            Byte[] data = new Byte[2] { contrast, timeout };
            Send(WBMsg.Create(WBMsg.CMD.DISPLAY, data: data));
        }

        public void SendCmd_ReadHpConfig()
        {
            Send(WBMsg.Create(WBMsg.CMD.HPCONFIG));
        }

        public void SendCmd_WriteHpConfig(int vol, HpRxSel rxSel, HpSigSel sigSel)
        {
            // The volume is cast to a byte, so a negative value goes out in two's complement. The
            // reply reads it back as sbyte, which means -10 is sent as 0xF6 and read back as -10.
            Byte[] data = new Byte[3] { (Byte)vol, (Byte)rxSel, (Byte)sigSel };
            Send(WBMsg.Create(WBMsg.CMD.HPCONFIG, data: data));
        }

        public void SendCmd_ReadLineMode()
        {
            Send(WBMsg.Create(WBMsg.CMD.LINE_MODE));
        }

        public void SendCmd_WriteLineMode(bool analog)
        {
            // Convert.ToByte turns true into 1 and false into 0. The reply treats any nonzero byte
            // as analog.
            Byte[] data = new Byte[1] { Convert.ToByte(analog) };
            Send(WBMsg.Create(WBMsg.CMD.LINE_MODE, data: data));
        }

        // Importa l'elenco dei nr abilitati
        public void SendCmd_ReadNrEnum()
        {
            // Subcommand 0 has no receiver address and asks for the enabled NR systems. The
            // 33-byte reply rebuilds the list of available NR systems.
            Byte[] data = new Byte[1] { 0 };
            Send(WBMsg.Create(WBMsg.CMD.NRSYSTEM, data: data));
        }

        // Importa le informazioni del gruppo
        public void SendCmd_ReadGrHeader(int gr)
        {
            // Only the low eight bits of gr are sent.
            Byte[] data = new Byte[1] { ((Byte)gr) };
            Send(WBMsg.Create(WBMsg.CMD.MEMGROUP, data: data));
        }

        // Scrive informazioni nome ,descrizione e stato locked e hidden di un gruppo
        public void SendCmd_WriteGrHeader(int gr, bool locked, bool hidden, string name, string descr)
        {
            const int GR_NAME_LEN = 8;
            const int GR_DESCR_LEN = 32;

            Byte[] data;
            Int32 chStart = 0; ;

            if (name.Length > GR_NAME_LEN)
            {
                throw new Exception(string.Format("Group name length exedes {0} chars", GR_NAME_LEN));
            }

            if (descr.Length > GR_DESCR_LEN)
            {
                throw new Exception(string.Format("Group description length exedes {0} chars", GR_DESCR_LEN));
            }

            // The payload is the group byte, a flags byte, the name space-padded to eight bytes,
            // then the description without padding. Name "Stage" with description "Main" gives 14
            // bytes, with the name sent as "Stage" followed by three spaces.
            data = new byte[10 + descr.Length];
            data[0] = (Byte)gr;
            // Both flag bits start set, and hidden clears bit 0 while locked clears bit 1. For
            // example, locked and not hidden gives 0x01, and both gives 0x00.
            data[1] = 0x03;

            if (hidden) data[1] = (Byte)(data[1] & ~0x01);
            if (locked) data[1] = (Byte)(data[1] & ~0x02);
            chStart = Math.Min(GR_NAME_LEN, name.Length);
            for (int i = 0; i < chStart; i++)
            {
                // Each char is cast to a byte, which keeps only its low eight bits, so characters
                // above 0xFF do not arrive unchanged.
                data[2 + i] = (Byte)name[i];
            }
            for (int i = chStart; i < GR_NAME_LEN; i++)
            {
                data[2 + i] = (Byte)' ';
            }

            // An empty description adds nothing, leaving a 10-byte payload, as the WriteGrHeader
            // wrapper below sends.
            if (descr.Length > 0)
            {
                for (int i = 0; i < descr.Length; i++)
                {
                    data[10 + i] = (byte)descr[i];
                }
            }

            Send(WBMsg.Create(WBMsg.CMD.MEMGROUP, data: data));
        }

        // Vecchia gestione scrittura lock e hidden, utilizzata in main form
        public void WriteGrHeader(int gr, bool locked, bool hidden, string name)
        {
            SendCmd_WriteGrHeader(gr, locked, hidden, name, "");
        }

        // Importa le informazioni di un canale di un gruppo
        public void SendCmd_ReadCh(int gr, int ch)
        {
            // The reply is passed to _chMemWrManager, which stores the channel in ChMem.
            Byte[] data = new Byte[2] { (Byte)gr, (Byte)ch };
            Send(WBMsg.Create(WBMsg.CMD.MEMCHANNEL, data: data));
        }

        // Scrive informazioni su un canale
        public void SendCmd_WriteCh(int gr, int ch, byte flags, double freq)
        {
            // The layout is group, channel, flags, then the frequency in three little-endian bytes
            // of 250 Hz units. The array has six bytes, and only the first three frequency bytes
            // are filled.
            Byte[] data = new Byte[6]; // Gruppo, canale, flags, freq 4 byte

            data[0] = (Byte)gr;
            data[1] = (Byte)ch;
            // Only the two low flag bits are kept. Any higher bits in the channel's Flags are
            // dropped.
            data[2] = (Byte)(flags & 0x03);
            // The MHz value times 4000 gives 250 Hz units, and the int cast drops any fraction.
            // For example, 470.125 MHz gives 1880500 = 0x1CB1B4, sent as B4 B1 1C. Three bytes
            // reach at most 0xFFFFFF.
            Decimal x = (Decimal)freq * 4000;
            int y = (int)x;
            data[3] = (Byte)(y & 0xff);
            data[4] = (Byte)((y >> 8) & 0xff);
            data[5] = (Byte)((y >> 16) & 0xff);

            Send(WBMsg.Create(WBMsg.CMD.MEMCHANNEL, data: data));
        }

        public void SendCmd_ReadChName(int ch)
        {
            base.SendCmd_ReadChName(0, ch);
        }

        public void SendCmd_WriteChName(int ch, string name, NR nr)
        {
            base.SendCmd_WriteChName(0, ch, name, nr);
        }

        // start, stop: range di freq in MHz
        // step: kHz, max 32767kHz
        // timeout: ms
        public void SendCmd_StartRemoteScan(RxAd ad, double start, double stop, double step, int timeout)
        {
            // The detector command is queued before the scan command, so the receiver is switched
            // to Max detection before the scan starts.
            SendCmd_WriteRssiDetector(ad, RssiDetector.Max);

            Byte[] data = new Byte[11];

            // Frequenze di start e stop scan
            Int32 freq_250Hz = (Int32)Math.Round(start * 1e6 / FREQ_BASE_UNIT_HZ, 0);
            // Start and stop are rounded to the nearest 250 Hz unit and packed little-endian. For
            // example, 470 MHz gives 1880000 = 0x1CAFC0, sent as C0 AF 1C, and a 25 kHz step gives
            // 100.
            data[0] = (Byte)((freq_250Hz) & 0xff);
            data[1] = (Byte)((freq_250Hz >> 8) & 0xff);
            data[2] = (Byte)((freq_250Hz >> 16) & 0xff);

            freq_250Hz = (Int32)Math.Round(stop * 1e6 / FREQ_BASE_UNIT_HZ, 0);
            data[3] = (Byte)((freq_250Hz) & 0xff);
            data[4] = (Byte)((freq_250Hz >> 8) & 0xff);
            data[5] = (Byte)((freq_250Hz >> 16) & 0xff);

            // The step goes from kHz to Hz, is divided by FREQ_BASE_UNIT_HZ and rounded, then
            // packed into three little-endian bytes like the frequencies above.
            freq_250Hz = (Int32)Math.Round(step * 1e3 / FREQ_BASE_UNIT_HZ, 0);
            data[6] = (Byte)((freq_250Hz) & 0xff);
            data[7] = (Byte)((freq_250Hz >> 8) & 0xff);
            data[8] = (Byte)((freq_250Hz >> 16) & 0xff);

            // The timeout keeps only its low 16 bits, which covers 0 to 65535 ms.
            data[9] = (Byte)(timeout & 0xff);
            data[10] = (Byte)((timeout >> 8) & 0xff);

            Send(WBMsg.Create(WBMsg.CMD.SCAN, (Byte)ad, data));
        }

        public void SendCmd_StopRemoteScan(RxAd ad)
        {
            // Stopping sends the same SCAN command with eleven zero bytes and then puts the
            // detector back to Single.
            Byte[] data = new Byte[11];
            Send(WBMsg.Create(WBMsg.CMD.SCAN, (Byte)ad, data));

            SendCmd_WriteRssiDetector(ad, RssiDetector.Single);
        }

        public void SendCmd_ReadStatus(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.STATUS, (Byte)ad));
        }

        // Scrive il nome personalizzato del ricevitore (Invia comandi modificati -> rx_cmd.c)
        public void SendCmd_WriteName(RxAd ad, string name)
        {
            // The name is cut to RX_NAME_LENGTH characters and is not padded, so a short name
            // sends a short payload. Each char keeps only its low byte.
            int iLen = Math.Min(name.Length, RX_NAME_LENGTH);
            Byte[] data = new Byte[iLen];

            for (int i = 0; i < iLen; i++)
            {
                data[i] = (Byte)name[i];
            }

            Send(WBMsg.Create(WBMsg.CMD.NAME, (Byte)ad, data));
        }

        // Importa il nome del ricevitore selezionato (Invia comandi modificati -> rx_cmd.c)
        public void SendCmd_ReadName(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.NAME, (Byte)ad));
        }

        public void SendCmd_ReadRxConfig(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.RXCONFIG, (Byte)ad));
        }

        public void SendCmd_ReadTuneCh(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.TUNECHANNEL, (Byte)ad));
        }

        public void SendCmd_WriteTuneCh(RxAd ad, int gr, int ch)
        {
            // Selects a stored channel by group and channel number on one receiver. The reply
            // updates that receiver's tuning state.
            Byte[] data = new Byte[2] { (Byte)gr, (Byte)ch };
            Send(WBMsg.Create(WBMsg.CMD.TUNECHANNEL, (Byte)ad, data));
        }

        public void SendCmd_ReadSelectedNr(RxAd ad)
        {
            // Subcommand 2 asks one receiver for its selected NR system. The reply goes to that
            // receiver's RespCmd_NrSelect.
            Byte[] data = new Byte[1] { 2 };
            Send(WBMsg.Create(WBMsg.CMD.NRSYSTEM, (Byte)ad, data));
        }

        public void SendCmd_WriteSelectNr(RxAd ad, int index)
        {
            Byte[] data = new Byte[2];
            // index is a position in the list of enabled NR systems, not an NR value, and the
            // NrIndex of that entry is what gets sent. Before the enumeration reply has filled the
            // list, any index throws ArgumentOutOfRangeException.
            var nr = _availableNr[index];
            data[0] = 2; // 2==Nr selezionato corrente
            data[1] = (Byte)nr.NrIndex;
            Send(WBMsg.Create(WBMsg.CMD.NRSYSTEM, (Byte)ad, data));
        }

        public void SendCmd_ReadSquelch(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.SQUELCH, (Byte)ad));
        }

        public void SendCmd_WriteSquelch(RxAd ad, int index)
        {
            Byte[] data = new Byte[1] { (Byte)index };
            Send(WBMsg.Create(WBMsg.CMD.SQUELCH, (Byte)ad, data));
        }

        public void SendCmd_ReadToneSquelch(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.PILOT_TONE, (Byte)ad));
        }

        public void SendCmd_WriteToneSquelch(RxAd ad, MCR42Rx.TSQ tsq, MCR42Rx.TsqConfig config)
        {
            Byte[] data;

            // Without a configuration only the tone-squelch byte is sent. With one, its two bytes
            // follow.
            if (config != null)
                data = new Byte[3];
            else
                data = new Byte[1];
            
            data[0] = (byte)tsq;
            if (config != null)
            {
                data[1] = config.Byte0;
                data[2] = config.Byte1;
            }

            Send(WBMsg.Create(WBMsg.CMD.PILOT_TONE, (Byte)ad, data));
        }

        public void SendCmd_ReadSigInversion(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.SIG_INVERSION, (Byte)ad));
        }

        public void SendCmd_WriteSigInversion(RxAd ad, bool invert)
        {
            Byte[] data = new Byte[1] { Convert.ToByte(invert) };
            Send(WBMsg.Create(WBMsg.CMD.SIG_INVERSION, (Byte)ad, data));
        }

        public void SendCmd_ReadComLevel(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.COM_LEVEL, (Byte)ad));
        }

        public void SendCmd_WriteComLevel(RxAd ad, int dbu)
        {
            // The level goes through sbyte, so it is sent in two's complement. -6 dBu becomes
            // 0xFA, and in the default unchecked context a value outside -128 to 127 wraps, so 200
            // becomes 0xC8. The line and AES3 writers below use the same conversion.
            Byte[] data = new Byte[1] { (Byte)((sbyte)dbu) };
            Send(WBMsg.Create(WBMsg.CMD.COM_LEVEL, (Byte)ad, data));
        }

        public void SendCmd_ReadLineLevel(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.LINE_LEVEL, (Byte)ad));
        }

        public void SendCmd_WriteLineLevel(RxAd ad, int dbu)
        {
            Byte[] data = new Byte[1] { (Byte)((sbyte)dbu) };
            Send(WBMsg.Create(WBMsg.CMD.LINE_LEVEL, (Byte)ad, data));
        }

        public void SendCmd_ReadAes3Level(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.AES3_LEVEL, (Byte)ad));
        }

        public void SendCmd_WriteAes3Level(RxAd ad, int dbfs)
        {
            Byte[] data = new Byte[1] { (Byte)((sbyte)dbfs) };
            Send(WBMsg.Create(WBMsg.CMD.AES3_LEVEL, (Byte)ad, data));
        }

        public void SendCmd_ReadTuneFreq(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.TUNEFREQUENCY, (Byte)ad));
        }

        public void SendCmd_WriteTuneFreq(RxAd ad, double freq)
        {
            Byte[] data = new Byte[3];

            // Frequenza centrale
            Decimal x = (Decimal)freq * 4000;
            int y = (int)x;
            data[0] = (Byte)(y & 0xff);
            data[1] = (Byte)((y >> 8) & 0xff);
            data[2] = (Byte)((y >> 16) & 0xff);
            Send(WBMsg.Create(WBMsg.CMD.TUNEFREQUENCY, (Byte)ad, data));
        }

        public void SendCmd_ReadCalTone(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.CAL_TONE, (Byte)ad));
        }

        public void SendCmd_WriteCalTone(RxAd ad, bool on)
        {
            Byte[] data = new Byte[1];
            // On is sent as 0x07 and off as 0x00.
            if (on)
                data[0] = 0x07;
            else
                data[0] = 0x00;
            Send(WBMsg.Create(WBMsg.CMD.CAL_TONE, (Byte)ad, data));
        }

        public void SendCmd_ReadRssiDetector(RxAd ad)
        {
            Send(WBMsg.Create(WBMsg.CMD.DETECTOR, (Byte)ad));
        }

        public void SendCmd_WriteRssiDetector(RxAd ad, RssiDetector detector)
        {
            Byte[] data = new Byte[1] { (Byte)detector };
            Send(WBMsg.Create(WBMsg.CMD.DETECTOR, (Byte)ad, data));
        }

        public void SendCmd_SavePreset(int index)
        {
            // The first PRESET byte is the subcommand: 0x00 save, 0x01 load, 0x02 name. The second
            // byte is the slot. The reply to a load re-reads the device settings and the
            // receivers.
            Byte[] data = new Byte[2] { 0x00, (Byte)index };
            Send(WBMsg.Create(WBMsg.CMD.PRESET, data: data));
        }

        public void SendCmd_LoadPreset(int index)
        {
            Byte[] data = new Byte[2] { 0x01, (Byte)index };
            Send(WBMsg.Create(WBMsg.CMD.PRESET, data: data));
        }

        public void SendCmd_ReadPresetName(int index)
        {
            Byte[] data = new Byte[2] { 0x02, (Byte)index };
            Send(WBMsg.Create(WBMsg.CMD.PRESET, data: data));
        }

        public void SendCmd_WritePresetName(int index, string name)
        {
            // The limit equals PRESET_NAME_LEN. Longer names are cut, and shorter ones are sent
            // unpadded, with the same 0x02 subcommand that a read uses but with name bytes after
            // the slot.
            const int MAX_LENGTH = 12;
            if (name.Length > MAX_LENGTH)
            {
                name = name.Substring(0, MAX_LENGTH); // cutt-off at maximum length
            }

            var nameLength = name.Length;

            var data = new Byte[2 + nameLength];
            data[0] = 0x02;
            data[1] = (Byte)index;

            for (int i = 0; i < nameLength; i++)
            {
                data[2 + i] = (byte)name[i];
            }
            Send(WBMsg.Create(WBMsg.CMD.PRESET, data: data));
        }

        public void ReadPresetNames()
        {
            // Names are requested only from firmware version 3.0.4 or later. Older firmware gets
            // the fixed names "1", "2" and "3" without any traffic.
            if(_appVersion >= new Version(3,0,4))
            {
                for (int i = 0; i < PRESET_NUM; i++)
                {
                    SendCmd_ReadPresetName(i);
                }
            }
            else
            {
                PresetNames[0] = "1";
                PresetNames[1] = "2";
                PresetNames[2] = "3";
            }
        }

        public void SendCmd_ReadDebugID()
        {
            // Every DEBUG request starts with an item byte, and the DEBUG case in RxMsg switches
            // on the same byte in the reply. 0x00 is the identity.
            Byte[] data = new Byte[1] { 0x00 };
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }

        public void SendCmd_WriteDebugID(ID id)
        {
            const int MODEL_SIZE = 7;

            // The payload is the item byte, the model padded with spaces to seven characters, then
            // the option, HWRev and HWClass bytes. The ID reply is read at the same offsets 1–7,
            // 8, 9 and 10.
            Byte[] data = new Byte[1 + ID.ID_MSG_SIZE];
            data[0] = 0x00;

            int size = Math.Min(id.Model.Length, MODEL_SIZE);
            for (int i = 0; i < size; i++)
                data[1 + i] = (Byte)id.Model[i];
            for (int i = size; i < MODEL_SIZE; i++)
                data[1 + i] = (Byte)' ';

            data[1 + MODEL_SIZE] = (Byte)id.Option;
            data[1 + MODEL_SIZE + 1] = id.HWRev;
            data[1 + MODEL_SIZE + 2] = id.HWClass;

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }

        public void SendCmd_ReadDebugSerial()
        {
            Byte[] data = new Byte[1] { 0x01 };
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }

        public void SendCmd_WriteDebugSerial(string serial)
        {
            // The serial is cut to SERIAL_FULL_SIZE characters or padded with spaces up to that
            // length.
            Byte[] data = new Byte[1 + SERIAL_FULL_SIZE];
            data[0] = 0x01;

            int size = Math.Min(SERIAL_FULL_SIZE, serial.Length);
            for (int i = 0; i < size; i++)
                data[1 + i] = (Byte)serial[i];
            for (int i = size; i < SERIAL_FULL_SIZE; i++)
                data[1 + i] = (Byte)' ';

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }

        public void SendCmd_ReadRfMemPll(RxAd ad)
        {
            Byte[] data = new Byte[1] { 0x03 };
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_WriteRfMemPll(RxAd ad, PllSetup pllSetup)
        {
            // The 11-byte layout is item 0x03, minimum frequency (2 bytes), maximum frequency (2),
            // crystal (4) and R divider (2). The 0x03 reply is decoded at the same offsets.
            // BitConverter gives platform byte order, which is little-endian on common hardware.
            Byte[] data = new Byte[11];
            data[0] = 0x03;

            // Fmin: 2byte little endian
            Byte[] fMin = BitConverter.GetBytes(pllSetup.MinFreq);
            data[1] = fMin[0];
            data[2] = fMin[1];

            // Fmax
            Byte[] fMax = BitConverter.GetBytes(pllSetup.MaxFreq);
            data[3] = fMax[0];
            data[4] = fMax[1];

            // xtal
            Byte[] xTal = BitConverter.GetBytes(pllSetup.xTal);
            data[5] = xTal[0];
            data[6] = xTal[1];
            data[7] = xTal[2];
            data[8] = xTal[3];

            // R Divider
            Byte[] rDiv = BitConverter.GetBytes(pllSetup.RDiv);
            data[9] = rDiv[0];
            data[10] = rDiv[1];

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_ReadCodecGainMem(RxAd ad)
        {
            // Item 0x0D reads the stored codec gains. A three-byte reply fills RfMem.Gain.
            Byte[] data = new Byte[1] { 0x0D };
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_WriteCodecGainMem(RxAd ad, Byte gainA, Byte gainB)
        {
            Byte[] data = new Byte[3];
            data[0] = 0x0D;
            data[1] = gainA;
            data[2] = gainB;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_WriteCodecGainCtrl(RxAd ad, Byte gainA, Byte gainB)
        {
            Byte[] data = new Byte[3];
            // Item 0x0E carries the same two gains as the 0x0D write but under a different item
            // code. Its reply is ignored.
            data[0] = 0x0E;
            data[1] = gainA;
            data[2] = gainB;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_ReadRfMemRssiDbuV(RxAd ad, int index)
        {
            Byte[] data = new Byte[2];
            // Item 0x0C reads one RSSI calibration point in dBµV. The reply stores it as a signed
            // byte at the index given in the reply.
            data[0] = 0x0C;
            data[1] = (byte)index;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_WriteRfMemRssiDbuV(RxAd ad, int index, sbyte dbUv)
        {
            Byte[] data = new Byte[2 + sizeof(sbyte)];
            data[0] = 0x0C;
            data[1] = (byte)index;
            data[2] = (byte)dbUv;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_ReadRfMemRssiAdc(RxAd ad, int index)
        {
            Byte[] data = new Byte[2];
            // Item 0x07 reads one RSSI calibration point as two raw ADC bytes, one for each of the
            // receiver's inputs A and B.
            data[0] = 0x07;
            data[1] = (byte)index;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_WriteRfMemRssiAdc(RxAd ad, int index, byte rxA, byte rxB)
        {
            Byte[] data = new Byte[2 + 2 * sizeof(byte)];
            data[0] = 0x07;
            data[1] = (byte)index;
            data[2] = rxA;
            data[3] = rxB;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_ReadRfMemFilterFreq(RxAd ad, int index)
        {
            Byte[] data = new Byte[2];
            // Item 0x04 reads one filter calibration frequency. The reply is a 16-bit value in
            // platform byte order at payload offset 2.
            data[0] = 0x04;
            data[1] = (byte)index;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_WriteRfMemFilterFreq(RxAd ad, int index, short freq)
        {
            Byte[] data = new Byte[2 + sizeof(short)];
            data[0] = 0x04;
            data[1] = (byte)index;
            Byte[] val = BitConverter.GetBytes(freq);
            data[2] = val[0];
            data[3] = val[1];

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_ReadRfMemFilterDac(RxAd ad, int index)
        {
            Byte[] data = new Byte[2];
            // Item 0x05 reads one filter DAC entry: two bytes for input A and two for input B.
            data[0] = 0x05;
            data[1] = (byte)index;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_WriteRfMemFilterDac(RxAd ad, int index, RfFilter.RfFilterDac dac)
        {
            Byte[] data = new Byte[2 + 2 * sizeof(byte) + 2 * sizeof(byte)];
            data[0] = 0x05;
            data[1] = (byte)index;
            data[2] = dac.DacRxA[0];
            data[3] = dac.DacRxA[1];

            data[4] = dac.DacRxB[0];
            data[5] = dac.DacRxB[1];

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_WriteRfMemFilterDacCtrl(RxAd ad, RfFilter.RfFilterDac dac)
        {
            Byte[] data = new Byte[1 + 2 * sizeof(byte) + 2 * sizeof(byte)];
            // Item 0x06 has the same DAC bytes as 0x05 but no index byte. Its reply is ignored.
            data[0] = 0x06;

            data[1] = dac.DacRxA[0];
            data[2] = dac.DacRxA[1];

            data[3] = dac.DacRxB[0];
            data[4] = dac.DacRxB[1];

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_ReadRssiAdc(RxAd ad)
        {
            // Item 0x13 polls the live RSSI ADC. RssiAdcChanged fires only when the value differs
            // from the last one stored.
            Byte[] data = new Byte[1] { 0x13 };
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_SwitchToDspDebugProtocol()
        {
            // The reply to item 0x14 only raises ProtocolChanged. Nothing else in this object
            // changes.
            Byte[] data = new Byte[1] { 0x14 };
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }

        public void SendCmd_ReadTimerTick()
        {
            Byte[] data = new Byte[1] { 0x15 };
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }

        public void SendCmd_ReadCopyAreaHeader(MemIdx memIdx)
        {
            // Item 0x16 with a MemIdx byte. The reply carries both copy-area headers of the
            // selected memory.
            Byte[] data = new Byte[2];
            data[0] = 0x16;
            data[1] = (Byte)memIdx;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }

        public void SendCmd_WriteDiversityCtrl(RxAd ad, bool autoDiversity, DiversitySel sel)
        {
            Byte[] data = new Byte[3];
            // Item 0x17 writes the auto-diversity flag as 1 or 0, followed by the DiversitySel
            // value.
            data[0] = 0x17;
            data[1] = autoDiversity ? (Byte)1 : (Byte)0;
            data[2] = (Byte)sel;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_ReadDiversityCtrl(RxAd ad)
        {
            Byte[] data = new Byte[1];
            data[0] = 0x17;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, (Byte)ad, data));
        }

        public void SendCmd_WriteDebugRssiCalibration(Byte index, Byte rxMask)
        {
            Byte[] data = new Byte[3];
            // Item 0x08 with an index and a receiver mask. Its reply raises
            // RssiCalibrationCompleted.
            data[0] = 0x08;
            data[1] = index;
            data[2] = rxMask;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }

        public void SendCmd_ReadNrEnBitMask()
        {
            Byte[] data = new Byte[1] { 0x0B };
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }

        public void SendCmd_WriteNrBitMask(Byte[] mask)
        {
            Byte[] data = new Byte[1 + NR_EN_BIT_MASK_BYTE_SIZE];             
            
            // The length is checked before anything is sent. A wrong-sized mask throws, and no
            // partial command goes out.
            if(mask.Length != NR_EN_BIT_MASK_BYTE_SIZE)
            {
                throw new Exception("Invalid nr enable bit mask array lenght.");
            }
            data[0] = 0x0B;
            for (int i = 0; i < NR_EN_BIT_MASK_BYTE_SIZE; i++)
            {
                data[1 + i] = mask[i];
            }
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }
        
        public void SendCmd_WriteDebugTopFeed(TopFeed.ID id, string name)
        {
            Byte[] data = new Byte[2 + TopFeed.NAME_SIZE];
            
            // Item 0x33 is followed by the ID and the name padded with spaces to three characters.
            // The reply is expected at 2 + NAME_SIZE = 5 bytes.
            data[0] = 0x33;

            data[1] = (Byte)id;

            int size = Math.Min(name.Length, TopFeed.NAME_SIZE);
            for(int i=0;i<size;i++)
            {
                data[2 + i] = (Byte)name[i];
            }
            for(int i=size;i<TopFeed.NAME_SIZE;i++)
            {
                data[2 + i] = (Byte)' ';
            }
            Send(WBMsg.Create(WBMsg.CMD.DEBUG,data: data));
        }

        public void SendCmd_ReadDebugTopFeed()
        {
            Byte[] data = new Byte[1];
            data[0] = 0x33;
            Send(WBMsg.Create(WBMsg.CMD.DEBUG, data: data));
        }

        #region Override

        private void OnBaseBrowseCompleted(object sender, EventArgs e)
        {

            // While the bootloader runs, no application reads are sent and the browse completes at
            // once. All fields keep their previous values.
            if (BootloaderRunning==false)
            {
                // CONFIG goes first because its reply starts the per-receiver browse and
                // RXPWR. The RXPWR reply is what ends the browse, so it must stay
                // last in that chain.
                SendCmd_ReadConfig();
                SendCmd_ReadDisplay();
                SendCmd_ReadHpConfig();
                SendCmd_ReadNrEnum();
                SendCmd_ReadLineMode();
                ReadPresetNames();

                if(_openMode == OpenMode.Advance)
                {
                    // Invio comando di apertura sezione riservata
                    base.SendCmd_Open(ADV_PSW);

                    // Invio richieste Browse dati oltre il normale funzionamento
                    SendCmd_ReadDebugID();
                    // Advanced mode also reads identity, serial, NR mask, the mainboard copy
                    // headers and the diversity settings. Their replies update state but take no
                    // part in ending the browse.
                    SendCmd_ReadDebugSerial();
                    SendCmd_ReadNrEnBitMask();
                    SendCmd_ReadCopyAreaHeader(MemIdx.ExtMb);
                    SendCmd_ReadDiversityCtrl(RxAd.Rx1);
                    // The second receiver is queried only when the config reports two receivers.
                    // This relies on the CONFIG reply having arrived first.
                    if (_config.RxNum == 2)
                    {
                        SendCmd_ReadDiversityCtrl(RxAd.Rx2);
                    }
                }
            }
            else
            {
                // This raises this class's BrowseCompleted right away and marks the device as
                // browsed.
                OnBrowseCompleted();
            }
        }

        public void RxMsg(object sender, MsgEventArgs e)
        {
            // A message that is not a WBMsg gives null, and the null access in the try block
            // throws NullReferenceException, which the catch traces.
            WBMsg msg = e.Message as WBMsg;

            try
            {
                Int32 i;
                Int32 nrCnt;
                Int32 nrSaved;

            if (msg.ResponseCode == WBMsg.RespCode.OK)
            {
                    // The receiver index is computed for every OK reply before the switch. A
                    // source other than 0 or 1 throws here, so no case runs for it.
                    Int32 rxIndex = GetIndexFromAd((RxAd)msg.Header.Source);

                switch (msg.Command)
                {

                    // Generic protocol commands are left to the base class.
                    case WBMsg.CMD.OPEN:
                    case WBMsg.CMD.WHO:
                    case WBMsg.CMD.CLOSE:
                    case WBMsg.CMD.UPGRADE_UPLOAD:
                    case WBMsg.CMD.UPGRADE_DOWNLOAD:
                    case WBMsg.CMD.BOOTVER:
                    case WBMsg.CMD.APPVER:
                    case WBMsg.CMD.ERRORS:
                    case WBMsg.CMD.PASSWD:
                    case WBMsg.CMD.RESET:
                    case WBMsg.CMD.ECHO:
                    case WBMsg.CMD.ID:
                    case WBMsg.CMD.SERIAL:
                    case WBMsg.CMD.EVENTS:
                        base.RxMsg(sender, e);
                        break;

                    case WBMsg.CMD.BOOTLOADER:
                        // BOOTLOADER erase, read and write replies go to the upgrader only while
                        // it is running. Other bootloader replies go to the base class.
                        switch (msg.SubCommand)
                        {
                            case WBMsg.SubCmd.BL_ERASE:
                            case WBMsg.SubCmd.BL_READ:
                            case WBMsg.SubCmd.BL_WRITE:
                                if (_upgrader.Running)
                                {
                                    _upgrader.RxMsg(msg);
                                }
                                else
                                {
                                    base.RxMsg(sender, e);
                                }
                                break;
                            default:
                                base.RxMsg(sender, e);
                                break;
                        }
                        break;
                        
                    // Per-receiver replies go to the receiver matching the reply's source, and
                    // then DataChanged is raised.
                    case WBMsg.CMD.STATUS:

                            _rx[rxIndex].RespCmd_Status(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.NAME:
                            _rx[rxIndex].RespCmd_Name(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.CONFIG:
                        // Replies with fewer than four bytes are ignored, and during a browse that
                        // also stops the browse chain.
                        if (msg.PayloadSize >= 4)
                        {
                            _config.SetFromPayload(msg.Payload);

                            // Comandi da inviare dopo il comando di configurazione base
                            if (_browsing == false)
                            {
                                OnDataChanged(msg);
                            }
                            else
                            {
                                // One receiver browses only Rx1. Two browse Rx1 and then Rx2. The
                                // RXPWR request is queued after all receiver reads.
                                for (int i_rx = 0; i_rx < _config.RxNum; i_rx++)
                                {
                                    BrowseReceiver((RxAd)i_rx);
                                }
                                SendCmd_ReadRxPower();
                            }
                        }
                        break;

                    case WBMsg.CMD.RXCONFIG:
                            _rx[rxIndex].RespCmd_RxConfig(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.RXPWR:
                        // Only a one-byte reply is accepted. During a browse it marks the end, so
                        // any other size leaves the browse open.
                        if (msg.PayloadSize == 1)
                        {
                            _rxPower = (RxPowerMode)msg.Payload[0];
                            if (_browsing == true)
                            {
                                OnBrowseCompleted();
                            }
                            else
                            {
                                OnDataChanged(msg);
                            }
                        }
                        break;

                    case WBMsg.CMD.PILOT_TONE:
                            _rx[rxIndex].RespCmd_ToneSquelch(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.TUNECHANNEL:
                            _rx[rxIndex].RespCmd_TuneCh(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.MEMCHANNEL:
                    case WBMsg.CMD.MEMGROUP:
                        // The channel model is updated first. During a WDF write the reply is then
                        // counted so CheckForActivityCompleted can detect the last one.
                        _chMemWrManager.RxMsg(msg);
                        OnDataChanged(msg);
                        if (_chMemWriting)
                        {
                            _nRecRespCount += 1;
                            CheckForActivityCompleted();
                        }
                        break;

                    case WBMsg.CMD.NRSYSTEM:

                        Byte cmdId = msg.Payload[0];

                        switch (cmdId)
                        {
                            case 0:

                                // Nr abilitati sul dispositivo
                                if (msg.PayloadSize == 33)
                                {
                                        nrCnt = 0;
                                        nrSaved = 0;
                                    // The list is cleared before it is refilled, so an NR system
                                    // disabled since the last reply drops out.
                                    _availableNr.Clear();

                                        for (i = 0; i < NR_EN_BIT_MASK_BYTE_SIZE; ++i)
                                    {
                                        for (int f = 0; f < 8; ++f)
                                        {
                                            Int32 f_mask = 1 << f;
                                            if ((msg.Payload[i + 1] & f_mask) == f_mask)
                                            {
                                                var nr = new Nr((NR)nrCnt, nrSaved);
                                                _availableNr.Add(nr);
                                                nrSaved++;
                                            }
                                            nrCnt++;
                                        }
                                    }

                                    // Both receivers are given the rebuilt list, whatever RxNum
                                    // is.
                                    for (i = 0; i < _rx.Length; ++i)
                                    {
                                        _rx[i].AvailableNr = _availableNr;
                                    }

                                    OnDataChanged(msg);
                                }
                                break;

                            case 2:

                                // Nr selezionato in ricevitore
                                _rx[rxIndex].RespCmd_NrSelect(msg);
                                OnDataChanged(msg);
                                break;
                        }
                        break;

                    case WBMsg.CMD.SCAN:
                        // Indexing by Source gives the same receiver as rxIndex, because
                        // GetIndexFromAd has already limited Source to 0 or 1.
                        _rx[msg.Header.Source].RespCmd_Scan(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.SQUELCH:
                            _rx[msg.Header.Source].RespCmd_Squelch(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.SIG_INVERSION:
                            _rx[msg.Header.Source].RespCmd_SigInversion(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.LINE_MODE:
                        if (msg.PayloadSize == 1)
                        {
                            // Any nonzero byte means analog.
                            _lineAnalog = !(msg.Payload[0] == 0);
                            OnDataChanged(msg);
                        }
                        break;

                    case WBMsg.CMD.COM_LEVEL:
                            _rx[rxIndex].RespCmd_ComLevel(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.LINE_LEVEL:
                            _rx[rxIndex].RespCmd_LineLevel(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.AES3_LEVEL:
                            _rx[rxIndex].RespCmd_Aes3Level(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.DETECTOR:
                            _rx[rxIndex].RespCmd_RssiDetector(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.DISPLAY:
                        if (msg.PayloadSize == 2)
                        {
                            _lcdContrast = msg.Payload[0];
                            _lcdTimeout = msg.Payload[1];

                            // During a browse the display settings are stored without raising
                            // DataChanged. The same holds for HPCONFIG and CONFIG.
                            if (_browsing == false)
                            {
                                OnDataChanged(msg);
                            }
                        }
                        break;

                    case WBMsg.CMD.HPCONFIG:
                        if (msg.PayloadSize == 3)
                        {
                            // The volume byte is read as signed, matching the two's complement
                            // that SendCmd_WriteHpConfig sends.
                            _hpVol = (sbyte)msg.Payload[0];
                            _hpRxSel = (HpRxSel)msg.Payload[1];
                            _hpSigSel = (HpSigSel)msg.Payload[2];

                            if (_browsing == false)
                            {
                                OnDataChanged(msg);
                            }
                        }
                        break;

                    case WBMsg.CMD.TUNEFREQUENCY:
                            _rx[rxIndex].RespCmd_TuneFreq(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.CAL_TONE:
                            _rx[rxIndex].RespCmd_CalTone(msg);
                        OnDataChanged(msg);
                        break;
                        
                    case WBMsg.CMD.PRESET:

                        switch (msg.SubCommand)
                        {
                            // A save reply needs no action.
                            case WBMsg.SubCmd.PRESET_SAVE:
                                break;
                            // After a load every setting may have changed, so device-level
                            // settings and the receivers are read again. Rx2 is re-read only when
                            // the config reports two receivers, and RXPWR here only raises
                            // DataChanged because no browse is running.
                            case WBMsg.SubCmd.PRESET_LOAD:

                                SendCmd_ReadDisplay();
                                SendCmd_ReadHpConfig();
                                SendCmd_ReadNrEnum();
                                SendCmd_ReadLineMode();
                                SendCmd_ReadRxPower();
                                BrowseReceiver(RxAd.Rx1);
                                if (_config.RxNum == 2)
                                {
                                    BrowseReceiver(RxAd.Rx2);
                                }
                                break;

                            case WBMsg.SubCmd.PRESET_NAME:

                                // Fourteen bytes: subcommand, slot index and twelve name bytes.
                                if (msg.PayloadSize == 14)
                                {
                                    var i_pre = msg.Payload[1];

                                    string presetName = "";

                                    // The name stops at the first zero byte and is then trimmed,
                                    // so "ABC" followed by zeros, or by spaces, becomes "ABC".
                                    for (i = 0; i < PRESET_NAME_LEN; ++i)
                                    { 
                                    if (msg.Payload[i + 2] != 0)
                                    {
                                        presetName += (char)msg.Payload[i + 2];
                                    }
                                    else
                                    break;
                                    }
                                    presetName = presetName.Trim();

                                    // The slot comes from the reply. A value of 3 or more throws
                                    // IndexOutOfRangeException, and the catch block traces it.
                                    PresetNames[i_pre] = presetName;
                                    OnDataChanged(msg);
                                }
                                break;
                        }
                        break;
                        
                    case WBMsg.CMD.CH_MEM2:
                        // CH_MEM2 replies go to the manager but are not counted toward a WDF
                        // write.
                        _chMemWrManager.RxMsg(msg);
                        OnDataChanged(msg);
                        break;

                    case WBMsg.CMD.DEBUG:
                            
                            if (msg.PayloadSize > 0)
                            {
                                Byte cmd = msg.Payload[0];
                                switch (cmd)
                                {
                                    case 0x00:
                                        // ID
                                        if (_id != null)
                                            _id = null;

                                        // Bytes 1–7 form the model. Bytes 8, 9 and 10 give the
                                        // option char, HWRev and HWClass.
                                        char[] idModel = new char[7];

                                        for (int j = 0; j < 7; j++)
                                                idModel[j] = (char)msg.Payload[1 + j];
                                        
                                        _id = new ID(new string(idModel), (char)msg.Payload[8], msg.Payload[9], msg.Payload[10]);
                                        OnDataChanged(msg);
                                        break;

                                    case 0x01:
                                        // Serial
                                        char[] serial = new char[SERIAL_SIZE];

                                        for (int j = 0; j < SERIAL_SIZE; j++)
                                            serial[j] = (char)msg.Payload[1 + j];

                                        _serial = new string(serial);
                                        OnDataChanged(msg);
                                        break;

                                    // Fields are decoded at offsets 1, 3, 5 and 9, matching
                                    // SendCmd_WriteRfMemPll. No size check comes first, and a
                                    // short payload throws inside BitConverter.
                                    case 0x03:
                                        // RF mem: PLL setup

                                        // 2byte little endian
                                        Int16 fMin = BitConverter.ToInt16(msg.Payload, 1);
                                        Int16 fMax = BitConverter.ToInt16(msg.Payload, 3);

                                        // 4 byte little endian
                                        int xTal = BitConverter.ToInt32(msg.Payload, 5);

                                        Int16 rDiv = BitConverter.ToInt16(msg.Payload, 9);

                                        _rx[msg.Header.Source].RfMem.PllSetup = new PllSetup(fMin, fMax, xTal, rDiv);

                                        OnRfMemRead(msg.Header.Source, RfMem.MemType.PLL);

                                        break;

                                    case 0x0D:
                                        // RF mem: Gains
                                        if (msg.PayloadSize == 3)
                                        {
                                            _rx[msg.Header.Source].RfMem.Gain = new Gain(msg.Payload[1], msg.Payload[2]);
                                            OnRfMemRead(msg.Header.Source, RfMem.MemType.GAIN);
                                        }
                                        break;

                                    case 0x0E:
                                        //RF mem Gains Ctrl
                                        break;
                                    case 0x0C:
                                        // RF mem: RSSI dBuV
                                        if (msg.PayloadSize == 3)
                                        {
                                            // The index in the reply picks the table slot. Only
                                            // payloads of exactly three bytes are stored.
                                            int idx = msg.Payload[1];
                                            var dbuv = (sbyte)msg.Payload[2];

                                            _rx[msg.Header.Source].RfMem.Rssi.DbuV[idx] = dbuv;

                                            OnRfMemRead(msg.Header.Source, RfMem.MemType.RSSI_DBUV, idx);
                                        }
                                        break;

                                    case 0x07:
                                        // RF mem: RSSI ADC
                                        if (msg.PayloadSize == 4)
                                        {
                                            int idx = msg.Payload[1];
                                            byte rxA = msg.Payload[2];
                                            byte rxB = msg.Payload[3];

                                            _rx[msg.Header.Source].RfMem.Rssi.Adc[idx, 0] = rxA;
                                            _rx[msg.Header.Source].RfMem.Rssi.Adc[idx, 1] = rxB;
                                            OnRfMemRead(msg.Header.Source, RfMem.MemType.RSSI_ADC, idx);
                                        }
                                        break;

                                    case 0x04:
                                        // RF mem: Frequency filter
                                        if (msg.PayloadSize == 4)
                                        {
                                            int idx = msg.Payload[1];
                                            Int16 val = BitConverter.ToInt16(msg.Payload, 2);

                                            _rx[msg.Header.Source].RfMem.Filter.Freq[idx] = val;
                                            OnRfMemRead(msg.Header.Source, RfMem.MemType.RF_FILTER_FREQ, idx);
                                        }
                                        break;

                                    case 0x05:
                                        // RF mem: RF Dac setup
                                        if (msg.PayloadSize == 6)
                                        {
                                            int idx = msg.Payload[1];

                                            _rx[msg.Header.Source].RfMem.Filter.RfDac[idx].DacRxA[0] = msg.Payload[2]; 
                                            _rx[msg.Header.Source].RfMem.Filter.RfDac[idx].DacRxA[1] = msg.Payload[3]; 

                                            _rx[msg.Header.Source].RfMem.Filter.RfDac[idx].DacRxB[0] = msg.Payload[4]; 
                                            _rx[msg.Header.Source].RfMem.Filter.RfDac[idx].DacRxB[1] = msg.Payload[5]; 

                                            OnRfMemRead(msg.Header.Source, RfMem.MemType.RF_FLTER_DAC, idx);
                                        }
                                        break;

                                    case 0x06:
                                        // RF mem: Rx Dac Ctrl
                                        break;

                                    case 0x13:
                                        if (msg.PayloadSize == 3)
                                        {
                                            byte a = msg.Payload[1];
                                            byte b = msg.Payload[2];
                                            // The stored values change, and the event fires, only
                                            // on a difference. Repeated polls with the same
                                            // reading are silent.
                                            if (a != _rx[msg.Header.Source].AdcRssiA || b != _rx[msg.Header.Source].AdcRssiB)
                                            {
                                                _rx[msg.Header.Source].AdcRssiA = a;
                                                _rx[msg.Header.Source].AdcRssiB = b;
                                                OnRssiAdcChanged((RxAd)msg.Header.Source);
                                            }
                                        }
                                        break;

                                    // Switch configuratro con protocollo DSP
                                    case 0x14:
                                        OnProtocolChanged();
                                        break;

                                    case 0x08:
                                        OnRssiCalibrationCompleted();
                                        break;

                                    case 0x15:

                                        // The 32-bit tick is read at payload offset 1. The event
                                        // is raised only if someone is subscribed.
                                        uint rxTimerTick = BitConverter.ToUInt32(msg.Payload, 1);
                                        if (TimerTick != null)
                                            TimerTick(this, new TimerTickEventArgs(rxTimerTick));
                                        break;

                                    case 0x0B:// Scrittura enable masking
                                        // The item byte plus 32 mask bytes. The mask is copied
                                        // into the existing array, so references obtained from
                                        // NrEnableBitMask see the new contents.
                                        if(msg.PayloadSize == 33)
                                        {
                                            for (int j = 0; j < NR_EN_BIT_MASK_BYTE_SIZE; j++)
                                            {
                                                _nrEnableBitMask[j] = msg.Payload[1 + j];
                                            }
                                            OnDataChanged(msg);
                                        }
                                        break;

                                    case 0x16://Ext copy area header
                                        // Ten bytes: item, flag, four bytes for copy area 1 at
                                        // offset 2 and four bytes for copy area 2 at offset 6.
                                        if(msg.PayloadSize==10)
                                        {
                                            Boolean handled = false;
                                            var addrFLag = msg.Payload[1];

                                            switch(addrFLag)
                                            {
                                                // Flag 0x01 is the mainboard memory, 0x02 receiver 1
                                                // and 0x03 receiver 2. Any other flag stores nothing
                                                // and raises no event.
                                                case 0x01:
                                                    _ExtMemCopyArea1.SetFromPayload(msg.Payload,2);
                                                    _ExtMemCopyArea2.SetFromPayload(msg.Payload,6);
                                        handled = true;
                                                    break;
                                                case 0x02:
                                                    _rx[0].ExtMemCopy1Header.SetFromPayload(msg.Payload, 2);
                                                    _rx[0].ExtMemCopy2Header.SetFromPayload(msg.Payload, 6);
                                                    handled = true; 
                                                    break;
                                                case 0x03:
                                                    _rx[1].ExtMemCopy1Header.SetFromPayload(msg.Payload, 2);
                                                    _rx[1].ExtMemCopy2Header.SetFromPayload(msg.Payload, 6);
                                                    handled = true;
                                                    break;
                                            }

                                            if (handled)
                                            {
                                                OnDataChanged(msg);
                                            }
                                        }
                                        break;

                                        case 0x17:// Auto diversity config
                                        if(msg.PayloadSize==3)
                                        {
                                            // Every receiver's reply overwrites the single
                                            // device-wide flag. The diversity selection is stored
                                            // per receiver.
                                            _autoDiversity = Convert.ToBoolean(msg.Payload[1]);
                                            _rx[msg.Header.Source].SetDiversityFromPayload(msg.Payload, 2);
                                            OnDataChanged(msg);
                                        }
                                        break;

                                    case 0x33:// TopFeed name info
                                        if(msg.PayloadSize==TopFeed.NAME_SIZE+2)
                                        {
                                        // A reply with an invalid ID sets _topFeed to null but
                                        // still raises DataChanged.
                                        _topFeed = TopFeed.CreateFromPayload(msg.Payload, 1);
                                            OnDataChanged(msg);
                    }
                                        break;

                                    // Altri codici per DSP testing

                                    case 0x09: 
                                        break;

                                    case 0x0A: 
                                        break;

                                    case 0x0F: 
            break;

                                    case 0x10: 
                                        break;

                                    case 0x11: 
                                        break;

                                    case 0x12: 
                                        break;

                                    default:
                                        break;
                                }

                            }
                        break;

                    // These OK replies are accepted and ignored.
                    case WBMsg.CMD.ERROR:
                        break;

                    case WBMsg.CMD.MEMORY_RAW_READ:
                        break;

                    case WBMsg.CMD.MEM_WRITE:
                        break;

                    case WBMsg.CMD.BAND:
                        break;

                    default:
                        break;
                }
            }
            else
            {
                    switch (msg.Command)
                {
                    // For these commands the error is reported together with the first payload
                    // byte, which is the subcommand or debug item.
                    case WBMsg.CMD.NRSYSTEM:
                    case WBMsg.CMD.PRESET:
                    case WBMsg.CMD.DEBUG:

                            OnError(msg.Command, msg.Payload[0], msg.ResponseCode);
                        break;

                    case WBMsg.CMD.MEMCHANNEL:

                        // During a WDF write a MEMCHANNEL error counts as an answer, so one failed
                        // channel still lets the write reach completion.
                        if (_chMemWriting)
                        {
                            _nRecRespCount += 1;
                            OnActivity(_nRecRespCount, _nSentCmdCount, "Writing channels memory: received error response");
                                CheckForActivityCompleted();
                            }
                        break;

                    default:
                            // Other error replies are reported with the command and response code
                            // only.
                            OnError(msg.Command, msg.ResponseCode);
                        break;
                }
            }
             }
             catch(SystemException se)
            {
                // System exceptions raised while a reply is handled are traced and swallowed. The
                // reply is dropped, and the transport's event handler does not see the exception.
                Trace.WriteLine("Exception on MCR43Device.RxMsg: "+se.Message);
            }
        }

        #endregion

        #region Private_methods

        /// <summary>
        /// Fires only when the received count equals the sent count exactly, and it clears
        /// _chMemWriting so completion is reported once, whether the reply thread or the
        /// sending thread gets here last.
        /// </summary>
        void CheckForActivityCompleted()
        {
            lock (this)
            {
                if (_chMemWriting && (_nRecRespCount == _nSentCmdCount))
                {
                    _chMemWriting = false;
                    OnActivity(1, 1, "Channels memory written.");
                    OnAllChMemWritten();
                }
            }
        }

        #endregion
        // ----------------------------------------------------
        //                     Notifiche eventi
        // ----------------------------------------------------

        private void OnBrowseCompleted()
        {
            // The flags change before the event is raised, so handlers see the device as browsed,
            // and a handler that calls BrowseDevice skips the base browse.
            _browsing = false;
            _browsed = true;
            if (BrowseCompleted != null)
                BrowseCompleted(this, EventArgs.Empty);
        }

        private void OnGrMemRead(int gr)
        {
            // GrMemRead and ChMemRead are raised here only for cached entries requested through
            // ReadChGroup.
            if (GrMemRead != null)
                GrMemRead(this, new GrMemReadEventArgs(gr));
        }

        private void OnChMemRead(int gr, int ch)
        {
            if (ChMemRead != null)
                ChMemRead(this, new ChMemReadEventArgs(gr, ch));
        }

        private void OnRfMemRead(int rx, RfMem.MemType type)
        {
            if (RfMemRead != null)
                RfMemRead(this, new RfMemEventArgs(rx, type));
        }

        private void OnRfMemRead(int rx, RfMem.MemType type, int index)
        {
            if (RfMemRead != null)
                RfMemRead(this, new RfMemEventArgs(rx, type, index));
        }

        private void OnRssiAdcChanged(RxAd ad)
        {
            if (RssiAdcChanged != null)
                RssiAdcChanged(this, new MCR42RxEventArgs(ad));
        }

        private void OnProtocolChanged()
        {
            if (ProtocolChanged != null)
                ProtocolChanged(this, EventArgs.Empty);
        }

        private void OnRssiCalibrationCompleted()
        {
            if (RssiCalibrationCompleted != null)
                RssiCalibrationCompleted(this, EventArgs.Empty);
        }

        private void OnAllChMemRead()
        {
            if (AllChMemRead != null)
                AllChMemRead(this, EventArgs.Empty);
        }

        private void OnAllChMemWritten()
        {
            if (AllChMemWritten != null)
                AllChMemWritten(this, EventArgs.Empty);
        }

        //Preset File

        public void SavePresetToFile(string fname)
        {
            // Only the three preset names are saved, tagged with the device name. Entries that
            // were never read are passed as they are, possibly null.
            Norberio.Common.File.NorberioDeviceConfigFile cfgFile = new Norberio.Common.File.NorberioDeviceConfigFile();
            cfgFile.SavePreset(fname, "MCR42", PresetNames);
        }

        public void LoadPresetFile(string fname)
        {
            Norberio.Common.File.NorberioDeviceConfigFile cfgFile = new Norberio.Common.File.NorberioDeviceConfigFile();

            // The loaded names are sent one write per slot. PresetNames changes only when the
            // names are read back.
            var names = cfgFile.LoadPreset(fname, "MCR42", PRESET_NUM);

            for (int i = 0; i < PRESET_NUM; i++)
            {
                SendCmd_WritePresetName(i, names[i]);
            }
        }
        
        public void SaveChNamesFile(string fname)
        {
            _chMemWrManager.ChMem.SaveChNamesFile(fname, "MCR42");
        }

        public void LoadChNameFile(string fname)
        {
            // The file is loaded into ChMem before the check, so when an expander is not enabled,
            // the names are already loaded by the time the exception reports the first such
            // channel.
            _chMemWrManager.ChMem.LoadChNamesFile(fname, "MCR42");

            // controllo che gli expander dei canali letti siano stati configurati sul dispositivo
            foreach (var chNameExp in _chMemWrManager.ChMem.ChNamesExp.Values)
            {
                if (!IsNrEnabled(chNameExp.Expander))
                {
                    string msg = String.Format("Channel {0} contains not enabled expander on this device: {1}.\n\n", chNameExp.Channel, GetNrName(chNameExp.Expander));
                    throw new SystemException(msg);
                }
            }
        }

        /// <summary>
        /// Upgrade calls and their Done event are delegated to the upgrader, which also receives
        /// the matching BOOTLOADER replies from RxMsg.
        /// </summary>
        void IUpgradable.FwUpgrade(string fileName, WrMemFile fileType, bool check)
        {
            _upgrader.FwUpgrade(fileName, fileType, check);
        }
        event ActivityDoneEventHandler IUpgradable.Done
        {
            add
            {
                _upgrader.Done += value;
            }
            remove
            {
                _upgrader.Done -= value;
            }
        }

        #region IChMemManager
        /// <summary>
        /// The IChMemManager members delegate to _chMemWrManager, independent of the WDF path and
        /// its reply counters.
        /// </summary>
        void IChMemManager.WriteChMem(ChMem chMem, bool verify, bool writeChNameExp)
        {
            _chMemWrManager.WriteChMem(chMem, verify, writeChNameExp);
        }

        void IChMemManager.ReadChMem(bool readChnameExp)
        {
            _chMemWrManager.ReadChMem(readChnameExp);
        }

        void IChMemManager.ReadChNamesExp()
        {
            _chMemWrManager.ReadChNamesExp();
        }

        void IChMemManager.WriteChNamesExp(Dictionary<int, ChMem.ChNameExp> chNamesExp)
        {
            _chMemWrManager.WriteChNamesExp(chNamesExp);
        }

        ChMem IChMemManager.ChMem { get { return _chMemWrManager.ChMem; } }

        /// <summary>
        /// RdDone and WrDone subscribe directly to the manager's events, not to this class's
        /// AllChMemRead and AllChMemWritten.
        /// </summary>
        event ActivityDoneEventHandler IChMemManager.RdDone
        {
            add 
            {
                _chMemWrManager.AllChMemRead += value;
            }
            remove
            {
                _chMemWrManager.AllChMemRead -= value;
            }
        }

        event ActivityDoneEventHandler IChMemManager.WrDone
        {
            add
            {
                _chMemWrManager.AllChMemWritten += value;
            }
            remove
            {
                _chMemWrManager.AllChMemWritten -= value;
            }
        }

        #endregion

        #region Public_Properties

        /// <summary>
        /// The same ChMem that ReadChGroup checks and the manager updates from replies.
        /// </summary>
        public ChMem ChMem
        {
            get
            {
                return _chMemWrManager.ChMem;
            }
        }

        /// <summary>
        /// Returns the internal array itself. Index 0 is Rx1 and index 1 is Rx2.
        /// </summary>
        public MCR42Rx[] RX
        {
            get
            {
                return _rx;
            }
        }

        public Config DeviceConfig
        {
            get
            {
                return _config;
            }
        }

        public RxPowerMode RxPower
        {
            get
            {
                return _rxPower;
            }
        }

        public Byte LcdContrast
        {
            get
            {
                return _lcdContrast;
            }
        }

        public Byte LcdTimeout
        {
            get
            {
                return _lcdTimeout;
            }
        }

        public Boolean LineAnalog
        {
            get { return _lineAnalog; }
        }

        public sbyte HpVolume
        {
            get
            {
                return _hpVol;
            }
        }

        public HpRxSel HpRxSelection
        {
            get
            {
                return _hpRxSel;
            }
        }

        public HpSigSel HpSigSelection
        {
            get
            {
                return _hpSigSel;
            }
        }

        /// <summary>
        /// Returns the stored array, not a copy. It is updated in place by each debug 0x0B reply.
        /// </summary>
        public Byte[] NrEnableBitMask
        {
            get
            {
                return _nrEnableBitMask;
            }
        }

        /// <summary>
        /// True only for ComBattery or ComSupply. Before any CONFIG reply the base is Error, so it
        /// returns false.
        /// </summary>
        public Boolean ComPresent
        {
            get 
            {
                return ((_config.Base == Base.ComBattery) || (_config.Base == Base.ComSupply));
            }
        }

        /// <summary>
        /// The mainboard headers, filled by debug 0x16 replies with flag 0x01. The receivers'
        /// headers are on the MCR42Rx objects.
        /// </summary>
        public CopyAreaHeader MbMemCopy1Header
        {
            get
            {
                return _ExtMemCopyArea1;
            }
        }

        public CopyAreaHeader MbMemCopy2Header
        {
            get
            {
                return _ExtMemCopyArea2;
            }
        }


        /// <summary>
        /// The value from the most recent 0x17 reply, whichever receiver sent it.
        /// </summary>
        public bool AutoDiversity
        {
            get
            {
                return _autoDiversity;
            }
        }

        /// <summary>
        /// Null until a 0x33 reply with a valid ID arrives.
        /// </summary>
        public TopFeed TopFeedData
        {
            get
            {
                return _topFeed;
            }
        }

        #endregion
    }
}
