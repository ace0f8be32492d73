/*
 * Drives one wireless device over the messaging layer. The constructor registers the device's
 * memory regions, sets the shared group and channel counts, and creates the firmware upgrader and
 * the channel-memory read/write manager. RxMsg sorts each incoming reply by response code and
 * command. A reply either goes to the base class, goes to the upgrader or channel-memory manager,
 * or is parsed into fields (versions, PLL setup, antenna suggestion data) that the properties
 * expose. The SendCmd_ methods build DEBUG payloads whose first byte selects the sub-command, and
 * the interface members delegate straight to the upgrader and the manager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using Norberio.DevComm;

namespace SeldeVo.MPR30Eng
{
    // ----------------------------------------------------

    public class MPR30Eng : WDevice, IUpgradable, IChMemManager
    {
        // ------------------------------------------------

        public const int GR_COUNT = 40; // group count is 40
        public const int CH_COUNT = 60; // ch count is 60

        /// <summary>
        /// Size of the noise-reduction enable mask in bytes (256 bits); SendCmd_WriteNrBitMask
        /// accepts only a mask of exactly this length.
        /// </summary>
        public const int NR_EN_BIT_MASK_BYTE_SIZE = 32;

        // ------------------------------------------------

        System.Version _verProd;
        /// <summary>
        /// These fields and _verProd stay null until a VERSIONS reply with a 16-byte payload
        /// arrives, so the version properties return null before that.
        /// </summary>
        System.Version _verMicro;
        System.Version _verDspDec;
        System.Version _verDspE2;

        /// <summary>
        /// Set only from a DEBUG reply with sub-command 0x03; null until one arrives.
        /// </summary>
        PllSetup _pllSetup;

        ChMem _chMem;

        /// <summary>
        /// Destination address used by most of the DEBUG commands below; the constructor sets it to
        /// 0.
        /// </summary>
        byte _ad;

        /// <summary>
        /// Replaced with a new object on each valid 14-byte antenna suggestion reply; null before
        /// the first one.
        /// </summary>
        public AntennaSuggestionData _antennaSuggestionData;

        // ------------------------------------------------
        Netv2FwUpgrader _upgrader;
        /// <summary>
        /// Receives MEMGROUP and MEMCHANNEL replies from RxMsg and backs every IChMemManager
        /// member.
        /// </summary>
        ChMemWrRd _chMemWrManager;

        // ------------------------------------------------

        public MPR30Eng(ITransmitterDevice transmitter)
            : base (transmitter, 0,
                new DeviceMemory[]{
                new DeviceMemory(0x1900, 0x80, WDevice.MemType.Serial, 128, true),
                new DeviceMemory(0x4400, 0x7000, WDevice.MemType.Serial, 512, true),
                new DeviceMemory(0x10000, 0x14400, WDevice.MemType.Serial, 512, true),
                new DeviceMemory(0x1000000, 0x20000, WDevice.MemType.NorFlash, 256, false),
                }
            )
        {
            // Subscribing is what routes replies into RxMsg; without a transmitter, no reply
            // reaches this object through this path.
            if (_transmitter != null)   // direct connection via local server
            {
                _transmitter.RxByMe += new WBMsgEventHandler(RxMsg);
            }

            // if reference to serv is null, there is no direct connection to device, commands has to be sent via server

            WDevice._grCount = GR_COUNT;
            // The counts are written to static WDevice fields, so they must be set before ChMem
            // and ChMemWrRd are constructed just below.
            WDevice._chCount = CH_COUNT;

            _chMem = new ChMem(WDevice._grCount, WDevice._chCount);

            _ad = 0; // break device address

            _upgrader = new Netv2FwUpgrader(this);
            _chMemWrManager = new ChMemWrRd(this, WDevice._grCount, WDevice._chCount, FREQ_BASE_UNIT_HZ, _endianess);

            this._memIdAdRemap.Add(MemID.Parameters, 0);
            this._memIdAdRemap.Add(MemID.SoftwareAppData, 1);
            
        }

        // ------------------------------------------------

        public void RxMsg(object sender, MsgEventArgs e)
        {
            // A message that is not a WBMsg becomes null here; the next line then throws a
            // NullReferenceException, which the SystemException catch below logs.
            WBMsg msg = e.Message as WBMsg;

            try
            {

                if (msg.ResponseCode == WBMsg.RespCode.OK)
                {
                    switch (msg.Command)
                    {
                    case WBMsg.CMD.NET_SAVE_CHANNEL_CFG:
                    case WBMsg.CMD.NET_SET_ib_audio_out_sensitivity:
                    case WBMsg.CMD.ECHO:
                    case WBMsg.CMD.NET_SET_RF_POWER:
                    case WBMsg.CMD.NET_SET_RF_ENABLE:
                    case WBMsg.CMD.NET_SET_ib_audio_mute:
                    case WBMsg.CMD.NET_SET_RF_CHANNEL:
                    case WBMsg.CMD.NET_SET_AUDIO_COMP_LEVEL:
                    case WBMsg.CMD.NET_SET_AUDIO_COMP_ENABLE:
                    case WBMsg.CMD.NET_SET_RF_IF_FILTER:
                        // These commands need no device-specific handling, so the base class
                        // processes them.
                        base.RxMsg(sender, e);
                        break;

                    case WBMsg.CMD.VERSIONS:
                        // The payload holds four 4-byte groups in which byte 0 is the build, byte
                        // 1 the minor and byte 2 the major number, and the fourth byte is ignored.
                        // For example, 05 01 02 xx gives 2.1.5. A reply of any other size is
                        // dropped without an event.
                        if (msg.PayloadSize == 16)
                        {
                            _verProd = new Version(msg.Payload[2], msg.Payload[1], msg.Payload[0]);
                            _verMicro = new Version(msg.Payload[6], msg.Payload[5], msg.Payload[4]);
                            _verDspDec = new Version(msg.Payload[10], msg.Payload[9], msg.Payload[8]);
                            _verDspE2 = new Version(msg.Payload[14], msg.Payload[13], msg.Payload[12]);

                            OnDataChanged(msg);
                        }

                        break;

                    case WBMsg.CMD.BOOTLOADER:
                        // Bootloader sub-replies 0x02 to 0x04 go to the upgrader only while an
                        // upgrade is running; otherwise the base class handles them.
                        switch (msg.Payload[0])
                        {
                        case 0x02:
                        case 0x03:
                        case 0x04:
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

                    case WBMsg.CMD.MEMGROUP:
                        // Group and channel memory replies both go to the manager, which tracks
                        // the progress of a full read or write.
                        this._chMemWrManager.RxMsg(msg);
                        break;

                    case WBMsg.CMD.MEMCHANNEL:
                        this._chMemWrManager.RxMsg(msg);
                        break;

                    case WBMsg.CMD.DEBUG:
                        if (msg.PayloadSize > 0)
                        {
                            // The first payload byte is the debug sub-command, matching the byte
                            // the SendCmd_ methods put at index 0.
                            switch (msg.Payload[0])
                            {
                            case 0x03:
                                // The layout is min (2 bytes), max (2), xtal (4) and rdiv (2) from
                                // offset 1, so 11 bytes are needed. A shorter payload makes
                                // BitConverter throw, and the catch below traces it.
                                short minFreq = BitConverter.ToInt16(msg.Payload, 1);
                                short maxFreq = BitConverter.ToInt16(msg.Payload, 3);
                                int xtal = BitConverter.ToInt32(msg.Payload, 5);
                                short rdiv = BitConverter.ToInt16(msg.Payload, 9);

                                _pllSetup = new PllSetup(minFreq, maxFreq, xtal, rdiv);
                                break;

                            case 0x23:  // PDA Debug - antenna suggestion values
                                // 14 bytes = 1 sub-command byte + two 2-byte frequencies + three
                                // 3-character strings, the same layout
                                // SendCmd_WriteAntennaSuggestionData sends.
                                if (msg.PayloadSize == 14)
                                {
                                    char[] c = new char[3];

                                    UInt16 fr1 = BitConverter.ToUInt16(msg.Payload, 1);

                                    UInt16 fr2 = BitConverter.ToUInt16(msg.Payload, 3);

                                    // Each byte is widened to a char one to one, so every string
                                    // is always exactly 3 characters long.
                                    c[0] = (char)msg.Payload[5]; c[1] = (char)msg.Payload[6]; c[2] = (char)msg.Payload[7];
                                    string s1 = new string(c);

                                    c[0] = (char)msg.Payload[8]; c[1] = (char)msg.Payload[9]; c[2] = (char)msg.Payload[10];
                                    string s2 = new string(c);

                                    c[0] = (char)msg.Payload[11]; c[1] = (char)msg.Payload[12]; c[2] = (char)msg.Payload[13];
                                    string s3 = new string(c);

                                    _antennaSuggestionData = new AntennaSuggestionData(fr1, fr2, s1, s2, s3);

                                    base.OnDataChanged(msg);
                                }
                                else
                                {
                                    // A wrong-sized reply is reported as a WRONG_SIZE error, and
                                    // the stored data is left unchanged.
                                    base.OnError(WBMsg.CMD.DEBUG, 0x23, WBMsg.RespCode.WRONG_SIZE);
                                }

                                break;
                                
                            }
                        }
                        break;
                    
                    default:

                        // Any other OK reply is ignored.
                        break;
                    }
                }
                else // response code not OK
                {
                    switch (msg.Command)
                    {
                    case WBMsg.CMD.NET_SET_RF_FREQ:
                    case WBMsg.CMD.NET_SET_AS2_CHANNEL:
                    case WBMsg.CMD.DEBUG:
                        // Payload[0] is passed as the sub-code. An empty payload throws here, and
                        // the catch below logs it.
                        base.OnError(msg.Command, msg.Payload[0], msg.ResponseCode);
                        break;

                    case WBMsg.CMD.MEMGROUP:
                        // Only MEMGROUP failures are handed to the manager; a MEMCHANNEL failure
                        // falls to the default error report.
                        this._chMemWrManager.RxMsg(msg);
                        break;

                    default:
                        base.OnError(msg.Command, msg.ResponseCode);
                        break;
                    }
                }
            }
            catch (SystemException ex)
            {
                // The exception is only traced and not rethrown, so a bad reply never stops the
                // receive event.
                System.Diagnostics.Trace.WriteLine("Exception on MPR30-ENG.RxMsg: " + ex.Message);
            }
            
        }

        // -----------------------------------------------------------

        public void SendCmd_DebugCalAdcVBat(float value)
        {
            byte[] payload = new byte[1 + 2];

            payload[0] = 0x22; // debug command type

            // The value is scaled to thousandths and rounded. For example, 3.7 becomes 3700
            // (0x0E74), which is sent as bytes 0x74, 0x0E on a little-endian machine.
            short val12bit = (short)Math.Round(value * 1000f);
            byte[] bvals = BitConverter.GetBytes(val12bit);

            payload[1] = bvals[0];
            payload[2] = bvals[1];

            this.Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, payload));
        }

        public void SendCmd_SwitchToDspDebugProtocol()
        {
            byte[] payload = new byte[1];

            payload[0] = 0x14; // debug command type

            // Sent to the literal address 0x00 rather than _ad; the two are equal only while _ad
            // stays 0.
            this.Send(WBMsg.Create(WBMsg.CMD.DEBUG, 0x00, payload));
        }
        
        public void SendCmd_WriteNrBitMask(byte[] mask)
        {
            byte[] payload = new byte[1 + NR_EN_BIT_MASK_BYTE_SIZE];

            // A null mask throws a NullReferenceException here, before the length check.
            if (mask.Length != NR_EN_BIT_MASK_BYTE_SIZE)
            {
                throw new Exception("Invalid nr enable bit mask array lenght.");
            }

            payload[0] = 0x0B; // debug command type

            for (int i = 0; i < NR_EN_BIT_MASK_BYTE_SIZE; i++)
            {
                payload[1 + i] = mask[i];
            }

            this.Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, payload));
        }

        public void SendCmd_ReadAntennaSuggestionData()
        {
            byte[] payload = new byte[1];

            payload[0] = 0x23; // debug command type

            this.Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, payload));
        }

        public void SendCmd_WriteAntennaSuggestionData(int freq1MHz, int freq2MHz, string str1, string str2, string str3)
        {
            // Uses the same 14-byte layout that RxMsg parses for the 0x23 reply, so a value
            // written can be read back in the same form.
            byte[] payload = new byte[1 + 2+ 2 + 3 + 3 + 3];

            payload[0] = 0x23;

            // The cast keeps only the low 16 bits, so 70000 is sent as 4464.
            byte[] bytes = BitConverter.GetBytes((UInt16)freq1MHz);
            payload[1] = bytes[0];
            payload[2] = bytes[1];
            bytes = BitConverter.GetBytes((UInt16)freq2MHz);
            payload[3] = bytes[0];
            payload[4] = bytes[1];

            // Each char is cut to its low 8 bits. A string shorter than 3 characters throws
            // IndexOutOfRangeException, and characters after the third are not sent.
            payload[5] = (byte)str1[0];
            payload[6] = (byte)str1[1];
            payload[7] = (byte)str1[2];
            payload[8] = (byte)str2[0];
            payload[9] = (byte)str2[1];
            payload[10] = (byte)str2[2];
            payload[11] = (byte)str3[0];
            payload[12] = (byte)str3[1];
            payload[13] = (byte)str3[2];

            this.Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, payload));
        }

        public void SendCmd_ResetE2Error()
        {
            byte[] payload = new byte[1];

            payload[0] = 0x24; // debug command type

            this.Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, payload));

        }

        #region IUpgradable Members

        /// <summary>
        /// Subscribers attach directly to the upgrader's event, so they are notified when the
        /// upgrader finishes.
        /// </summary>
        event ActivityDoneEventHandler IUpgradable.Done
        {
            add { _upgrader.Done += value; }
            remove { _upgrader.Done -= value; }
        }

        void IUpgradable.FwUpgrade(string fileName, WDevice.WrMemFile fileType, bool check)
        {
            _upgrader.FwUpgrade(fileName, fileType, check);
        }

        #endregion

        #region IChMemManager Members

        /// <summary>
        /// Read and write completion map to the manager's AllChMemRead and AllChMemWritten events.
        /// </summary>
        event ActivityDoneEventHandler IChMemManager.RdDone
        {
            add { _chMemWrManager.AllChMemRead += value; }
            remove { _chMemWrManager.AllChMemRead -= value; }
        }

        event ActivityDoneEventHandler IChMemManager.WrDone
        {
            add { _chMemWrManager.AllChMemWritten += value; }
            remove { _chMemWrManager.AllChMemWritten -= value; }
        }

        void IChMemManager.WriteChMem(ChMem chMem, bool verify, bool writeChNameExp)
        {
            _chMemWrManager.WriteChMem(chMem, verify, writeChNameExp);
        }

        void IChMemManager.ReadChMem(bool readChnameExp)
        {
            _chMemWrManager.ReadChMem(readChnameExp);
        }

        /// <summary>
        /// Returns the manager's channel memory, which is the data filled by ReadChMem.
        /// </summary>
        ChMem IChMemManager.ChMem
        {
            get 
            {
                return _chMemWrManager.ChMem; 
            }
        }

        /// <summary>
        /// This device has no channel name table, so both name-table operations always throw.
        /// </summary>
        void IChMemManager.ReadChNamesExp()
        {
            throw new SystemException("This device doesn't support channels name data table.");
        }

        void IChMemManager.WriteChNamesExp(Dictionary<int, ChMem.ChNameExp> chNamesExp)
        {
            throw new SystemException("This device doesn't support channels name data table.");
        }

        #endregion

        #region SoftwareVersions

        /// <summary>
        /// These values come from the most recent VERSIONS and DEBUG 0x03 replies.
        /// </summary>
        public Version ProdVersion { get { return _verProd; } }

        public Version MicroVersion { get { return _verMicro; } }

        public Version DspDecVersion { get { return _verDspDec; } }

        public Version DspE2Version { get { return _verDspE2; } }

        public PllSetup PllSetup { get { return _pllSetup; } }

        #endregion

        // -----------------------------------------------------------

        public class AntennaSuggestionData
        {
            /// <summary>
            /// Frequencies are in MHz as sent by the device; each string holds the 3 characters
            /// taken from the reply.
            /// </summary>
            public UInt16 freq1MHz;
            public UInt16 freq2MHz;
            public string str1;
            public string str2;
            public string str3;

            public AntennaSuggestionData(UInt16 freq1MHz, UInt16 freq2MHz, string str1, string str2, string str3)
            {
                this.freq1MHz = freq1MHz;
                this.freq2MHz = freq2MHz;
                this.str1 = str1;
                this.str2 = str2;
                this.str3 = str3;
            }

        }   // public class AntennaSuggestionData
    }
}
