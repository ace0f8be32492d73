/*
 * Caches the state of one receiver of an MCR42 device as decoded from device reply messages. Each
 * internal RespCmd_ method checks the reply's payload, decodes its bytes into fields or into the
 * nested Config, Status and TsqConfig objects, and throws SystemException when the check fails.
 * The public properties return whatever the last decoded reply held, and until a reply arrives the
 * values keep their defaults, such as zero, false or null. RfMem, PllSetup, Gain, Rssi and
 * RfFilter hold RF calibration data. The event-args classes and delegates carry a receiver address
 * or a memory location to event handlers.
 */
using System;
using System.Collections.Generic;
using Norberio.DevComm;

namespace SeldeVo.MCR42
{
    // MCR42 device event class (output voltage changes)
    public class MCR42RxEventArgs : System.EventArgs
    {
        private MCR42Device.RxAd _ad;

        /// <summary>
        /// Carries the receiver address whose state changed; the address is fixed at construction
        /// and is read-only afterwards.
        /// </summary>
        public MCR42RxEventArgs(MCR42Device.RxAd ad)
        {
            _ad = ad;
        }

        public MCR42Device.RxAd Ad
        {
            get { return _ad; }
        }
    }

    // MCR42 device receiver class
    public class MCR42Rx
    {
        public const int SQUELCH_TAB_SIZE = 15;
        /// <summary>
        /// Index 0 means squelch off, and indices 1 to 14 map to thresholds in dBuV, rising in
        /// steps of 3 up to 24 and then in larger steps. The array length must equal
        /// SQUELCH_TAB_SIZE, because GetSquelchLevel and RespCmd_Squelch bound indices by that
        /// constant and not by the array.
        /// </summary>
        static string[] SQUELCH_TAB = { "OFF", "0", "3", "6", "9", "12", "15", "18", "21", "24", "28", "32", "36", "40", "46" };  // dBuV

        // Receiver enums, subclasses
        public enum TSQ : int { OFF = 0, ON = 1, ADV = 2 }

        /// <summary>
        /// Holds the receiver's frequency limits and PLL step as reported by the RxConfig reply;
        /// all three stay zero until SetFromPayload runs.
        /// </summary>
        public class Config
        {
            private int _freqMin;
            private int _freqMax;
            private int _pllStepHz;

            public Config()
            {
            }

            public void SetFromPayload(byte[] data)
            {
                // Reads three 16-bit fields at offsets 0, 2 and 4. BitConverter uses the host's
                // byte order and sign-extends, so a raw value above 32767 comes out negative. The
                // data needs at least 6 bytes, which RespCmd_RxConfig checks.
                _freqMin = BitConverter.ToInt16(data, 0);
                _freqMax = BitConverter.ToInt16(data, 2);
                _pllStepHz = BitConverter.ToInt16(data, 4);
            }

            public int MinFreqMHz
            {
                get { return _freqMin; }
            }

            public int MaxFreqMHz
            {
                get { return _freqMax; }
            }

            public int PllStepHz
            {
                get { return _pllStepHz; }
            }
        } // Config

        /// <summary>
        /// Snapshot of receiver flags, RSSI and battery value, rebuilt in full by each
        /// SetFromPayload call.
        /// </summary>
        public class Status
        {
            /// <summary>
            /// Expected payload length checked by RespCmd_Status; SetFromPayload reads only bytes 0
            /// to 4, so byte 5 is not decoded here.
            /// </summary>
            public const int SIZE = 6;

            private bool _eventsPending;
            private bool _errorsPending;
            private bool _pllLocked;
            private bool _remoteLock;
            private bool _busy;
            private bool _scanRunning;
            private bool _rxA;
            private bool _rxB;
            private bool _lineOn;
            private bool _hpComOn;
            private bool _tsqActive;
            private bool _subCarrier;
            private bool _batteryActive;
            private bool _batteryRx;
            private sbyte _rssiA;
            private sbyte _rssiB;
            private byte _batteryValue;

            public Status()
            {
            }

            public void SetFromPayload(byte[] data)
            {
                // Byte 0 holds eight single-bit flags, bit 0 to bit 7, and a flag is true when its
                // bit is set; for example, 0x44 sets PllLocked and RxA and clears the rest.
                _eventsPending = !((data[0] & 0x01) == 0x00);
                _errorsPending = !((data[0] & 0x02) == 0x00);
                _pllLocked = !((data[0] & 0x04) == 0x00);
                _remoteLock = !((data[0] & 0x08) == 0x00);
                _busy = !((data[0] & 0x10) == 0x00);
                _scanRunning = !((data[0] & 0x20) == 0x00);
                _rxA = !((data[0] & 0x40) == 0x00);
                _rxB = !((data[0] & 0x80) == 0x00);

                // Byte 1 uses bits 0 to 5 only; bits 6 and 7 are ignored.
                _lineOn = !((data[1] & 0x01) == 0x00);
                _hpComOn = !((data[1] & 0x02) == 0x00);
                _tsqActive = !((data[1] & 0x04) == 0x00);
                _subCarrier = !((data[1] & 0x08) == 0x00);
                _batteryActive = !((data[1] & 0x10) == 0x00);
                _batteryRx = !((data[1] & 0x20) == 0x00);

                // The RSSI bytes are reinterpreted as signed, so 0xF6 reads as -10 and 0x7F as
                // 127; the battery byte stays unsigned.
                _rssiA = (sbyte)data[2];
                _rssiB = (sbyte)data[3];
                _batteryValue = data[4];
            }

            public bool EventsPending
            {
                get { return _eventsPending; }
            }

            public bool ErrorsPending
            {
                get { return _errorsPending; }
            }

            public bool PllLocked
            {
                get { return _pllLocked; }
            }

            public bool RemoteLock
            {
                get { return _remoteLock; }
            }

            public bool Busy
            {
                get { return _busy; }
            }

            public bool ScanRunning
            {
                get { return _scanRunning; }
            }

            public bool RxA
            {
                get { return _rxA; }
            }

            public bool RxB
            {
                get { return _rxB; }
            }

            public bool LineOn
            {
                get { return _lineOn; }
            }

            public bool HpComOn
            {
                get { return _hpComOn; }
            }

            public bool TsqActive
            {
                get { return _tsqActive; }
            }

            public bool SubCarrier
            {
                get { return _subCarrier; }
            }

            public bool BatteryActive
            {
                get { return _batteryActive; }
            }

            public bool BatteryRx
            {
                get { return _batteryRx; }
            }

            public sbyte RssiA
            {
                get { return _rssiA; }
            }

            public sbyte RssiB
            {
                get { return _rssiB; }
            }

            public byte BatteryValue
            {
                get { return _batteryValue; }
            }
        } // Status

        /// <summary>
        /// Holds two raw tone squelch setting bytes, with flag properties that read and write
        /// single bits in place. Setting a flag changes Byte0 or Byte1 directly and leaves the
        /// other bits untouched.
        /// </summary>
        public class TsqConfig
        {
            private byte[] _data;

            public TsqConfig()
            {
                // Allocated once; SetFromPayload overwrites the contents rather than replacing the
                // array.
                _data = new byte[2];
            }

            public void SetFromPayload(byte[] data, int index)
            {
                // Copies the bytes at index and index+1, so data must hold at least index+2 bytes;
                // RespCmd_ToneSquelch passes index 1 of a 3-byte payload.
                _data[0] = data[index];
                _data[1] = data[index+1];
            }

            public bool OffLine
            {
                // Byte 0 uses bits 0 and 1 for the Off flags and bits 4 and 5 for the On flags;
                // for example, 0x21 reads as OffLine and OnCom set.
                get { return !((_data[0] & 0x01) == 0x00); }
                set {
                    // The clear mask is the complement of the bit, 0xFE for 0x01, so only bit 0
                    // changes; the other setters follow the same pattern.
                    if (value)
                        _data[0] |= 0x01;
                    else
                        _data[0] &= 0xFE;
                }
            }

            public bool OffCom
            {
                get { return !((_data[0] & 0x02) == 0x00); }
                set
                {
                    if (value)
                        _data[0] |= 0x02;
                    else
                        _data[0] &= 0xFD;
                }
            }

            public bool OnLine
            {
                get { return !((_data[0] & 0x10) == 0x00); }
                set
                {
                    if (value)
                        _data[0] |= 0x10;
                    else
                        _data[0] &= 0xEF;
                }
            }

            public bool OnCom
            {
                get { return !((_data[0] & 0x20) == 0x00); }
                set
                {
                    if (value)
                        _data[0] |= 0x20;
                    else
                        _data[0] &= 0xDF;
                }
            }

            public bool AdvLinePttRel
            {
                // Byte 1 follows the same layout as byte 0: bits 0 and 1 hold the release flags
                // and bits 4 and 5 the push flags.
                get { return !((_data[1] & 0x01) == 0x00); }
                set
                {
                    if (value)
                        _data[1] |= 0x01;
                    else
                        _data[1] &= 0xFE;
                }
            }

            public bool AdvLinePttPush
            {
                get { return !((_data[1] & 0x10) == 0x00); }
                set
                {
                    if (value)
                        _data[1] |= 0x10;
                    else
                        _data[1] &= 0xEF;
                }
            }

            public bool AdvComPttRel
            {
                get { return !((_data[1] & 0x02) == 0x00); }
                set
                {
                    if (value)
                        _data[1] |= 0x02;
                    else
                        _data[1] &= 0xFD;
                }
            }

            public bool AdvComPttPush
            {
                get { return !((_data[1] & 0x20) == 0x00); }
                set
                {
                    if (value)
                        _data[1] |= 0x20;
                    else
                        _data[1] &= 0xDF;
                }
            }

            /// <summary>
            /// Returns the raw byte, including any changes made through the flag setters.
            /// </summary>
            public byte Byte0
            {
                get
                {
                    return _data[0];
                }
            }

            public byte Byte1
            {
                get
                {
                    return _data[1];
                }
            }

        } // TsqConfig

        /// <summary>
        /// The receiver address given at construction; nothing in the class changes it.
        /// </summary>
        private MCR42Device.RxAd _ad;
        private Config _config;
        private int _squelchIdx;
        /// <summary>
        /// Holds the Index of the AvailableNr entry whose NrIndex matched the last NrSelect reply,
        /// not the raw byte from the device.
        /// </summary>
        private int _nrIndex;
        private int _ch;
        private int _gr;
        private int _freq;
        private bool _sigInversion;
        private sbyte _comLevel;
        private sbyte _lineLevel;
        private sbyte _aes3Level;
        private TSQ _tsq;
        /// <summary>
        /// The raw ADC RSSI values are set only from outside, through AdcRssiA and AdcRssiB; no
        /// reply handler here writes them.
        /// </summary>
        private byte _adcRssiA;
        private byte _adcRssiB;
        private Status _status;
        private RfMem _rfMem;
        private TsqConfig _tsqConfig;
        private bool _calToneOn;
        /// <summary>
        /// Supplied through AvailableNr. RespCmd_NrSelect walks this list, so it must be set before
        /// that reply is handled.
        /// </summary>
        private List<WDevice.Nr> _availableNr;

        private MCR42Device.CopyAreaHeader _ExtMemCopyArea1;
        private MCR42Device.CopyAreaHeader _ExtMemCopyArea2;

        private MCR42Device.DiversitySel _selDiv;
        private string _name;
        private WDevice.ScanData _scanData;
        private MCR42Device.RssiDetector _rssiDetector;

        /// <summary>
        /// Creates the nested containers up front, so RxConfig, RxStatus, RfMem, ToneSquelchConfig
        /// and both copy area headers are never null. Name, ScanData and the NR list stay null
        /// until they are filled.
        /// </summary>
        public MCR42Rx(MCR42Device.RxAd ad)
        {
            _ad = ad;
            _config = new Config();
            _status = new Status();
            _rfMem = new RfMem();
            _tsqConfig = new TsqConfig();
            _ExtMemCopyArea1 = new MCR42Device.CopyAreaHeader();
            _ExtMemCopyArea2 = new MCR42Device.CopyAreaHeader();
        }

        internal void SetDiversityFromPayload(byte[] data, int start)
        {
            // Reads one byte at start and casts it to the enum without a range check, so an
            // unknown byte value is kept as an unnamed enum value.
            _selDiv = (MCR42Device.DiversitySel)data[start];
        }

        /// <summary>
        /// Turns a squelch index into display text: 0 gives OFF and 3 gives 6 dBuV. Any index
        /// outside 0 to 14 returns the text Invalid index! instead of throwing.
        /// </summary>
        public static string GetSquelchLevel(int index)
        {
            if (index >= 0 && index < SQUELCH_TAB_SIZE)
            {
                string squelch = SQUELCH_TAB[index];
                if (index > 0)
                    squelch += " dBuV";
                return squelch;
            }
            else
                return "Invalid index!";
        }

        internal void RespCmd_Status(WBMsg msg)
        {
            // The payload must be exactly Status.SIZE bytes. The same Status object is updated in
            // place, so references taken earlier from RxStatus see the new values.
            if (msg.PayloadSize == Status.SIZE)
            {
                _status.SetFromPayload(msg.Payload);
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_Name(WBMsg msg)
        {
            // Accepts any payload up to RX_NAME_LENGTH bytes, including an empty one, which yields
            // an empty name.
            if (msg.PayloadSize <= MCR42Device.RX_NAME_LENGTH)
            {
                char[] ch = new char[msg.PayloadSize];
                int nameSize = 0;
                // Each byte is widened to a char one to one, and copying stops at the first zero
                // byte, so a payload of A, B, 0, C gives the name AB. Without a zero byte the
                // whole payload is used.
                for (int i = 0; i < ch.Length; i++)
                {
                    ch[i] = (char)msg.Payload[i];
                    if (ch[i] == 0)
                        break;
                    else
                        nameSize++;
                }
                _name = new string(ch, 0, nameSize);
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_RxConfig(WBMsg msg)
        {
            // Requires exactly 6 bytes, matching the three 16-bit fields that Config decodes.
            if (msg.PayloadSize == 6)
            {
                _config.SetFromPayload(msg.Payload);
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        /// <summary>
        /// Payload layout is group, channel, then the frequency field starting at offset 2. It uses
        /// the same unit and byte order as RespCmd_TuneFreq, so both replies give the same value
        /// for Freq.
        /// </summary>
        internal void RespCmd_TuneCh(WBMsg msg)
        {
            if (msg.PayloadSize == 5)
            {
                // Bytes 0 and 1 are taken as unsigned values, so group and channel each range from
                // 0 to 255.
                _gr = msg.Payload[0];
                _ch = msg.Payload[1];
                _freq = ChMem.GetFreqFromMsgPayload(msg.Payload, 2, MCR42Device.FREQ_BASE_UNIT_HZ, WDevice.Endianess.Little);
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_Squelch(WBMsg msg)
        {
            // Checks the squelch index held in byte 0 rather than the payload length. Indices 0 to
            // 14 are stored and any other value throws.
            if (msg.Payload[0] >= 0 && msg.Payload[0] < SQUELCH_TAB_SIZE)
            {
                _squelchIdx = msg.Payload[0];
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_RssiDetector(WBMsg msg)
        {
            if (msg.PayloadSize == 1)
            {
                _rssiDetector = (MCR42Device.RssiDetector)msg.Payload[0];
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_NrSelect(WBMsg msg)
        {
            // Byte 1 carries the NR value and byte 0 is not read. When no entry in AvailableNr
            // matches, NrIndex keeps its previous value.
            if (msg.PayloadSize == 2)
            {
                for (int i = 0; i < _availableNr.Count; i++)
                {
                    WDevice.Nr nr = _availableNr[i];
                    if ((byte)nr.NrIndex == msg.Payload[1])
                    {
                        _nrIndex = nr.Index;
                        break;
                    }
                }
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_Scan(WBMsg msg)
        {
            // Each 11-byte reply replaces the previous ScanData object, so callers still holding
            // the old object keep the old values.
            if (msg.PayloadSize == 11)
            {
                if (_scanData != null)
                {
                    _scanData = null;
                }
                _scanData = WDevice.ScanData.CreateFromPayload(msg.Payload, 0, MCR42Device.FREQ_BASE_UNIT_HZ);
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_ToneSquelch(WBMsg msg)
        {
            if (msg.PayloadSize == 3)
            {
                // Byte 0 is the tone squelch mode, cast without a range check; bytes 1 and 2 are
                // the two TsqConfig bytes.
                _tsq = (TSQ)msg.Payload[0];
                _tsqConfig.SetFromPayload(msg.Payload, 1);
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_SigInversion(WBMsg msg)
        {
            if (msg.PayloadSize == 1)
            {
                // Any nonzero byte counts as true.
                _sigInversion = Convert.ToBoolean(msg.Payload[0]);
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_ComLevel(WBMsg msg)
        {
            if (msg.PayloadSize == 1)
            {
                // The byte is reinterpreted as signed, so 0xFA gives -6.
                _comLevel = (sbyte)msg.Payload[0];
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_LineLevel(WBMsg msg)
        {
            if (msg.PayloadSize == 1)
            {
                // Uses the same signed reading as ComLevel.
                _lineLevel = (sbyte)msg.Payload[0];
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_Aes3Level(WBMsg msg)
        {
            if (msg.PayloadSize == 1)
            {
                // Uses the same signed reading as ComLevel.
                _aes3Level = (sbyte)msg.Payload[0];
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_TuneFreq(WBMsg msg)
        {
            if (msg.PayloadSize == 3)
            {
                // Sets only the frequency; group and channel keep the values from the last TuneCh
                // reply. Whichever of the two replies arrives last decides Freq.
                _freq = ChMem.GetFreqFromMsgPayload(msg.Payload, 0, MCR42Device.FREQ_BASE_UNIT_HZ, WDevice.Endianess.Little);
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        internal void RespCmd_CalTone(WBMsg msg)
        {
            if (msg.PayloadSize == 1)
            {
                // Any nonzero byte means the tone is on.
                _calToneOn = !(msg.Payload[0] == 0);
            }
            else
            {
                throw new SystemException(string.Format("Invalid payload size for {0} response message.", msg.Command));
            }
        }

        public Config RxConfig
        {
            get { return _config; }
        }

        public MCR42Device.RxAd Address
        {
            get { return _ad; }
        }

        public Status RxStatus
        {
            get { return _status; }
        }

        /// <summary>
        /// Unlike most properties here this one is writable, because no reply handler in this class
        /// fills it.
        /// </summary>
        public byte AdcRssiA
        {
            get { return _adcRssiA; }
            set { _adcRssiA = value; }
        }

        public byte AdcRssiB
        {
            get { return _adcRssiB; }
            set { _adcRssiB = value; }
        }

        public RfMem RfMem
        {
            get { return _rfMem; }
        }

        public int SquelchIndex
        {
            get { return _squelchIdx; }
        }

        public int NrIndex
        {
            get { return _nrIndex; }
        }

        public TSQ ToneSquelch
        {
            get { return _tsq; }
        }

        public int Group
        {
            get { return _gr; }
        }

        public int Channel
        {
            get { return _ch; }
        }

        public int Freq
        {
            get { return _freq; }
        }

        public bool SignalInversion
        {
            get { return _sigInversion; }
        }

        public sbyte ComLevel
        {
            get { return _comLevel; }
        }

        public sbyte LineLevel
        {
            get { return _lineLevel; }
        }

        public sbyte Aes3Level
        {
            get { return _aes3Level; }
        }

        public TsqConfig ToneSquelchConfig
        {
            get { return _tsqConfig; }
        }

        /// <summary>
        /// Write-only. The list is kept by reference, so later changes to it affect
        /// RespCmd_NrSelect.
        /// </summary>
        public List<WDevice.Nr> AvailableNr
        {
            set { _availableNr = value; }
        }

        public MCR42Device.CopyAreaHeader ExtMemCopy1Header
        {
            get { return _ExtMemCopyArea1; }
        }

        public MCR42Device.CopyAreaHeader ExtMemCopy2Header
        {
            get { return _ExtMemCopyArea2; }
        }

        public MCR42Device.DiversitySel DiversitySel
        {
            get { return _selDiv; }
        }

        public bool CalToneOn
        {
            get { return _calToneOn; }
        }

        /// <summary>
        /// Null until the first Name reply.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Null until the first Scan reply.
        /// </summary>
        public WDevice.ScanData ScanData
        {
            get { return _scanData; }
        }
    } // MCR42Rx

    // Rx memory event class
    public class RfMemEventArgs : System.EventArgs
    {
        /// <summary>
        /// Identifies which receiver and which kind of RF memory an event refers to; Index selects
        /// an entry within that memory type.
        /// </summary>
        private int _rx;
        private RfMem.MemType _type;
        private int _index;

        public RfMemEventArgs(int rx, RfMem.MemType type, int index)
        {
            _rx = rx;
            _type = type;
            _index = index;
        }

        /// <summary>
        /// Used for memory types addressed as a whole; Index reads as 0.
        /// </summary>
        public RfMemEventArgs(int rx, RfMem.MemType type)
        {
            _rx = rx;
            _type = type;
            _index = 0;
        }

        public int Rx { get { return _rx; } }
        public RfMem.MemType Type { get { return _type; } }
        public int Index { get { return _index; } }
    }

    // Rx memory
    public class PllSetup
    {
        /// <summary>
        /// Holds PLL setup values; all four are fixed at construction and have no setters.
        /// </summary>
        private short _minFreq;
        private short _maxFreq;
        private int _xtal;
        private short _rdiv;

        public PllSetup(short minFreq, short maxFreq, int xtal, short rdiv)
        {
            _minFreq = minFreq;
            _maxFreq = maxFreq;
            _xtal = xtal;
            _rdiv = rdiv;
        }

        public short MinFreq { get { return _minFreq; } }
        public short MaxFreq { get { return _maxFreq; } }
        public int xTal { get { return _xtal; } }
        public short RDiv { get { return _rdiv; } }
    }

    /// <summary>
    /// Holds two gain bytes fixed at construction; RfMem replaces the whole object to change them.
    /// </summary>
    public class Gain
    {
        private byte _gainA;
        private byte _gainB;

        public Gain(byte gainA, byte gainB)
        {
            _gainA = gainA;
            _gainB = gainB;
        }

        public byte GainA { get { return _gainA; } }
        public byte GainB { get { return _gainB; } }
    }

    public class Rssi
    {
        /// <summary>
        /// Number of RSSI calibration points. It is read only when the arrays are sized, so
        /// changing it later does not resize existing Rssi objects.
        /// </summary>
        public static int RSSI_CAL_NUM = 10;
        private sbyte[] _dbuV;
        private byte[,] _adc;

        public Rssi()
        {
            _dbuV = new sbyte[RSSI_CAL_NUM];
            // Holds one dBuV value per calibration point and two ADC bytes per point, one in each
            // column.
            _adc = new byte[RSSI_CAL_NUM, 2];
        }

        public sbyte[] DbuV { get { return _dbuV; } }

        public byte[,] Adc { get { return _adc; } }
    }

    public class RfFilter
    {
        /// <summary>
        /// Number of filter calibration points. Like RSSI_CAL_NUM, it is read only when the arrays
        /// are sized.
        /// </summary>
        public static int RF_FILTER_CAL_NUM = 8;

        public class RfFilterDac
        {
            private byte[] _dacRxA;
            private byte[] _dacRxB;

            public RfFilterDac()
            {
                // Holds two DAC bytes for each of RxA and RxB at every calibration point.
                _dacRxA = new byte[2];
                _dacRxB = new byte[2];
            }

            public byte[] DacRxA
            {
                get { return _dacRxA; }
            }

            public byte[] DacRxB
            {
                get { return _dacRxB; }
            }
        }

        private short[] _freq;
        private RfFilterDac[] _dac;

        public RfFilter()
        {
            _freq = new short[RF_FILTER_CAL_NUM];

            // Every slot is filled here, so callers can write into RfDac entries without checking
            // for null.
            _dac = new RfFilterDac[RF_FILTER_CAL_NUM];
            for (int i = 0; i < RF_FILTER_CAL_NUM; i++)
                _dac[i] = new RfFilterDac();
        }

        public short[] Freq { get { return _freq; } }

        public RfFilterDac[] RfDac { get { return _dac; } }
    }

    /// <summary>
    /// Groups a receiver's RF calibration data: PLL setup, gain, RSSI table and filter table.
    /// </summary>
    public class RfMem
    {
        // RF Mem types
        public enum MemType : int { PLL = 0, RF_FILTER_FREQ, RF_FLTER_DAC, RSSI_DBUV, RSSI_ADC, GAIN }

        private PllSetup _pllSetup;
        private Gain _gain;
        private Rssi _rssi;
        private RfFilter _filter;

        /// <summary>
        /// Rssi and Filter exist from construction and are filled in place. PllSetup and Gain stay
        /// null until they are assigned whole.
        /// </summary>
        public RfMem()
        {
            _rssi = new Rssi();
            _filter = new RfFilter();
        }

        public PllSetup PllSetup
        {
            get
            {
                return _pllSetup;
            }
            set
            {
                if (_pllSetup != null)
                {
                    _pllSetup = null;
                }
                _pllSetup = value;
            }
        }

        public Gain Gain
        {
            get
            {
                return _gain;
            }
            set
            {
                if (_gain != null)
                {
                    _gain = null;
                }
                _gain = value;
            }
        }

        public Rssi Rssi { get { return _rssi; } }

        public RfFilter Filter { get { return _filter; } }
    }

    /// <summary>
    /// Handler signature for RF memory notifications; RfMemEventArgs carries the receiver, the
    /// memory type and the index.
    /// </summary>
    public delegate void RfMemReadEventHandler(object sender, RfMemEventArgs e);

    /// <summary>
    /// Handler signature that receives the affected receiver address in MCR42RxEventArgs.
    /// </summary>
    public delegate void RssiAdcChangedEventHandler(object sender, MCR42RxEventArgs e);

    public delegate void TimerTickEventHandler(object sender, TimerTickEventArgs e);

} // SeldeVo.MCR42
