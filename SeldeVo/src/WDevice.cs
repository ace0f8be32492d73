/*
 * Drives one device over an ITransmitterDevice. Command methods build byte payloads and pass them
 * to Send, which hands them to the transmitter. RxMsg decodes replies into cached fields that the
 * properties expose, passes each good reply to DataChanged and reports wrong sizes on
 * ErrorResponse. BrowseDevice queues the identity queries, and a WHO reply ends a browse when
 * _browsing is set. FwUpgrade loads a hex file and starts erasing the first address range marked
 * EraseForUpgrade. Multi-byte address, size and frequency fields follow _endianess, which is
 * Little unless a subclass changes it.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Norberio.DevComm;
using Norberio.Common.File;

namespace SeldeVo
{
    /// <summary>
    /// Abstract base for devices. RxMsg has an event-handler signature but is protected and is not
    /// attached here, so a derived class has to route incoming messages to it before any cached
    /// state fills in.
    /// </summary>
    public abstract class WDevice
    {
        // Sub commands
        #region Bootloader sub commands
        public enum BL_SUB_CMD
        {
            RESET = 0x00,
            MICRO = 0x01,
            ERASE = 0x02,
            READ = 0x03,
            WRITE = 0x04,
        }
        #endregion

        #region Device type
        public enum Device
        {
            Unknown = -1,
            MCR42 = 0,
            MPR30_ENG = 1,
            MPR30_IEM = 2,
            MTK952 = 3,
            MRK960 = 4,
            MRK950 = 5,
            MFL = 6,
            UPKmini = 7
        }
        #endregion

        #region Node type
        /// <summary>
        /// Decoded from the first byte of a WHO reply by a plain cast, so a byte outside these four
        /// values still casts without an error.
        /// </summary>
        public enum NodeType
	    {
	        Generic = 0,
            Rack = 1,
            Receiver = 2,
            Transmitter = 3
	    }
        #endregion

        #region Processor
        /// <summary>
        /// Set from the second byte of a BOOTLOADER MICRO reply. Unknown (0) is also the field's
        /// default before any such reply arrives.
        /// </summary>
        public enum Processor
        {
            Unknown = 0,
            Freescale_HC12A = 1,
            Freescale_HC08DZ = 2,
            Silabs_F34X = 3,
            TI_MSP430F543X = 4,
            TI_MSP430FX5XX = 5  
        }
        #endregion

        #region Memory ID
        /// <summary>
        /// Keys of _memIdAdRemap. ReadMemory, WriteMemory and EraseMemory accept only the IDs that
        /// have been added to that map.
        /// </summary>
        public enum MemID
        {
            Flash = 0,
            Ram = 1,
            IntE2 = 2,
            ExtE2_Mb = 3,
            ExtE2_d1 = 4,
            ExtE2_d2 = 5,
            FW = 6,
            CH_MEM_FACTORY_00 = 7,
            CH_MEM_PANASONIC_00 = 8,
            CH_NAMES_EXP = 9,
            Parameters = 10,
            SoftwareAppData = 11,
            INFO2 = 12
        }
        #endregion

        #region Memory Type
        public enum MemType
        {
            IntFlash = 0,
            IntRam = 1,
            IntRom = 2,
            IntE2 = 3,
            ExtFlash = 4,
            ExtRam = 5,
            ExtRom = 6,
            ExtE2 = 7,
            Flash = 8,
            Flash4EraseSector = 9,
            Serial = 10,
            NorFlash = 11
        }
        #endregion

        #region Endianess
        /// <summary>
        /// Sets the byte order of outgoing addresses, sizes, frequencies and PLL values, and of the
        /// 4-byte boot version reply. The constructor sets Little.
        /// </summary>
        public enum Endianess
        {
            Little = 0,
            Big = 1
        }

        #endregion

        #region Write memory
        public enum WrMemFile
        {
            Hex = 0,
            SRec = 1
        }

        /// <summary>
        /// FwUpgrade moves the status from Idle to Erasing.
        /// </summary>
        public enum WrMemStatus
        {
            Idle = 0,
            Erasing = 1,
            Writing = 2,
            Reading = 3
        }
        #endregion

        #region NR DEFINE

        /// <summary>
        /// Each code travels as one byte; for example, SendCmd_WriteChName casts it into
        /// payload[10]. GetNrName and GetNrFromName convert between these codes and their display
        /// text.
        /// </summary>
        public enum NR
        {
            A_FLAT		= 0x00,	// flat response
            A_NONE		= 0x01,	// noise reduction not active
            A_75us		= 0x02,	// pre-emphasis with max. 22kHz dev.
            A_NR		= 0x0a,	// compressor, single-band
            A_ENR		= 0x0b,	// compressor, triple-band

            // MCR42 expanders, in the analog codes left free above.
            MU_36	= 0x03,
            MU_38	= 0x04,
            MU_40	= 0x05,
            MU_42	= 0x06,
            MU_28	= 0x07,
            MU_30	= 0x08,
            MU_36HI	= 0x09,
            PIL_G7	= 0x0c,
            PIL_G9	= 0x0d,
            SONY_C	= 0x0e,
            GEN	= 0x0f,

            // 1.0 set.
            D_DSP_FLAT	= 0x010,	// flat response
            D_DSP_NONE	= 0x011,	// noise reduction not active
            D_DSP_75us	= 0x012,	// pre-emphasis with max. 22kHz dev.
            D_DSP_JNR	= 0x018,	// compressor, five-band
		    D_DSP_JNC	= 0x019,	// decompressor, five-band
            D_DSP_NR	= 0x01a,	// compressor, single-band
		    D_DSP_ENR	= 0x01b,	// compressor, three-band
		    D_DSP_ENR_C	= 0x01c,	// decompressor, three-band

            D_DSP_ENR_V1_2	= 0x01d,    // enhanced NR for V1.2
            D_DSP_ENC_V1_2  = 0x01e,    // enhanced NC for V1.2

            // 1.1 set
            D_DSP_SEN	= 0x20,	// SEnR version
            D_DSP_SU	= 0x21,	// decompressor single band
            D_DSP_SK	= 0x22,	// compressor single band
            D_DSP_SR	= 0x23,	// SR type (noise reduction)

            // 1.2 set
            D_DSP_AL    = 0x24, // active limiter
            D_DSP_AT    = 0x25, // available tone
		    D_DSP_EVO	= 0x26,	// Evolution wireless

            // 1.5 USER CURVES
            D_USER0		= 0xF0, // USER CURVE 1
            D_USER1		= 0xF1, // USER CURVE 2
            D_USER2		= 0xF2, // USER CURVE 3
            D_USER3		= 0xF3, // USER CURVE 4

            /// <summary>
            /// GetNrFromName also returns this value for any name it does not recognise.
            /// </summary>
            UNAVAILABLE = 0xFF,
        }

        #endregion

        #region ID
        /// <summary>
        /// Immutable identity record laid out as a 10-byte block: 7 model characters, the option
        /// character, the hardware class byte and the hardware revision byte. RxMsg decodes this
        /// layout and SendCmd_WriteID encodes it.
        /// </summary>
        public class ID
        {
            /// <summary>
            /// Expected length of an ID reply, also used to size the SendCmd_WriteID buffer. The
            /// offsets used with it (0-6, 7, 8, 9) are fixed, so the layout fills exactly 10 bytes.
            /// </summary>
            public static int ID_MSG_SIZE = 10;

            private string _model;
            private char _option;
            private byte _hwRev;
            private byte _hwClass;

            public ID(string model, char option, byte hwClass, byte hwRev)
            {
                _model = model;
                _option = option;
                _hwClass = hwClass;
                _hwRev = hwRev;
            }

            public string Model { get { return _model; } }
            public char Option { get { return _option; } }
            public byte HWClass { get { return _hwClass; } }
            public byte HWRev { get { return _hwRev; } }
        }
        #endregion

        #region Nr
        /// <summary>
        /// Pairs an NR code with an index and caches the display name from GetNrName when it is
        /// built. IsNrEnabled matches on NrIndex only.
        /// </summary>
        public class Nr
        {
            private NR _nr;
            private int _index;
            private string _name;

            public Nr(NR nr, int index)
            {
                _nr = nr;
                _index = index;
                _name = WDevice.GetNrName(_nr);
            }

            public WDevice.NR NrIndex { get { return _nr; } }
            public int Index { get { return _index; } }
            public string Name { get { return _name; } }
        }
        #endregion

        #region ScanData
        /// <summary>
        /// A scan range and timeout. CreateFromPayload fills it from an 11-byte slice of a reply.
        /// </summary>
        public class ScanData
        {
            private double _start;
            private double _stop;
            private double _step;
            private int _timeout;

            public ScanData(double start, double stop, double step, int timeout)
            {
                _start = start;
                _stop = stop;
                _step = step;
                _timeout = timeout;
            }

            /// <summary>
            /// Reads three little-endian 24-bit counts at index, index+3 and index+6, plus a
            /// little-endian 16-bit timeout at index+9, so data must hold at least index+11 bytes.
            /// Each count is multiplied by unit_base, divided by 1,000,000 and rounded to 3
            /// decimals. With unit_base 250, the bytes 0x40 0x42 0x0F (count 1,000,000) give
            /// 250,000,000 / 1e6 = 250.0.
            /// </summary>
            public static ScanData CreateFromPayload(byte[] data, int index, int unit_base)
            {
                // The byte order here is always low byte first, whatever _endianess holds.
                int ftmp = (data[index + 2] << 16) + (data[index + 1] << 8) + data[index + 0];
                ftmp *= unit_base;
                double start = Math.Round(ftmp / 1000000.0, 3);

                ftmp = (data[index + 5] << 16) + (data[index + 4] << 8) + data[index + 3];
                ftmp *= unit_base;
                double stop = Math.Round(ftmp / 1000000.0, 3);

                ftmp = (data[index + 8] << 16) + (data[index + 7] << 8) + data[index + 6];
                ftmp *= unit_base;
                double step = Math.Round(ftmp / 1000000.0, 3);

                // The timeout is taken raw, with no unit_base scaling.
                ftmp = (data[index + 10] << 8) + data[index + 9];
                int timeout = ftmp;

                return new ScanData(start, stop, step, timeout);
            }

            public double Start { get { return _start; } }
            public double Stop { get { return _stop; } }
            public double Step { get { return _step; } }
            public int Timeout { get { return _timeout; } }

            /// <summary>
            /// A start value of 0 counts as not running; stop and step are not looked at.
            /// </summary>
            public bool IsRunning { get { return _start != 0; } }
        }
        #endregion

        public event EventHandler FwUpgradeCompleted;
        /// <summary>
        /// OnDataChanged raises this for every reply that RxMsg accepts, and for messages passed to
        /// OnError(WBMsg).
        /// </summary>
        public event WBMsgResponseEventHandler DataChanged;
        /// <summary>
        /// Raised only by the OnError(cmd, subCmd, code) overload, which builds its own event args
        /// with source 0x00.
        /// </summary>
        public event WBMsgResponseEventHandler ErrorResponse;
        /// <summary>
        /// Response to Flash read, RAM read or EEPROM read
        /// </summary>
        public event WBMsgEventHandler MemoryRawRead;
        public event ActivityEventHandler Activity;
        public event LogMsgEventHandler LogMessage;
        /// <summary>
        /// Raised from RxMsg when a valid WHO reply arrives while _browsing is true.
        /// </summary>
        protected event EventHandler BrowseCompleted;
        public event ChMemReadEventHandler ChMemRead;
        public event GrMemReadEventHandler GrMemRead;
        public event EventHandler AllChMemRead;
        /// <summary>
        /// Raised by CheckForActivityCompleted once the reply count equals the sent count.
        /// </summary>
        public event EventHandler AllChMemWritten;

        /// <summary>
        /// Stays empty until a SERIAL reply of exactly SERIAL_SIZE bytes arrives.
        /// </summary>
        protected string _serial = "";

        /// <summary>
        /// The address ranges are stored as given and drive erasing, IsInRange and the Memories
        /// property. With no ranges passed, params yields an empty array.
        /// </summary>
        public WDevice(ITransmitterDevice transmitter, byte ad, params DeviceMemory[] flashAddressRange)
        {
            _transmitter = transmitter;
            _ad = ad;

            _addressRange = flashAddressRange;            

            _hex = new Hex();
            _wrMemStatus = WrMemStatus.Idle;

            _errors = new ArrayList();
            _events = new ArrayList();

            _availableNr = new List<Nr>();

            _browsed = false;
            _browsing = false;

            _endianess = Endianess.Little;

            // Left empty here. Until entries are added, ReadMemory, WriteMemory and EraseMemory
            // throw for every MemID.
            _memIdAdRemap = new Dictionary<MemID, int>();

            // Set max size
            switch (transmitter.Protocol)
            {
                case CommMgr.Protocol.NETV2: _rxDevBuffSize = 64; break;
                case CommMgr.Protocol.UPK300: _rxDevBuffSize = 64; break;
                case CommMgr.Protocol.UPKmini: _rxDevBuffSize = 64; break; // Buffer Size not checked
            }
        }

        #region event sender
        /// <summary>
        /// Casts every message to WBMsg, so a message of another type throws InvalidCastException.
        /// Each handled command first checks the exact payload size, then updates cached fields and
        /// forwards the message through OnDataChanged. A size mismatch goes to ErrorResponse as
        /// WRONG_SIZE with sub-command 0xFF. Commands not listed are ignored without any event.
        /// </summary>
        protected void RxMsg(object sender, MsgEventArgs e)
        {
            WBMsg rxMsg = (WBMsg)e.Message;

            switch (rxMsg.Command)
            {
                case WBMsg.CMD.OPEN:
                    // Bit 0 clear in the single status byte means opened. For example, 0x00 sets
                    // _opened and raises DataChanged, while 0x01 clears it and raises nothing.
                    if (rxMsg.PayloadSize == 1)
                    {
                        // Set Open flag
                        _opened = ((rxMsg.Payload[0] & 0x01) == 0x00);
                        if (_opened == true)
                        {
                            OnDataChanged(rxMsg);
                        }
                    }
                    else OnError(WBMsg.CMD.OPEN, WBMsg.RespCode.WRONG_SIZE);
                    break;
                case WBMsg.CMD.CLOSE:
                    if (rxMsg.PayloadSize == 0)
                    {
                        // Clear Open flag
                        _opened = false;
                        OnDataChanged(rxMsg);
                    }
                    else OnError(WBMsg.CMD.CLOSE, WBMsg.RespCode.WRONG_SIZE);
                    break;
                case WBMsg.CMD.ID:
                    // Bytes 0-6 become the model string one char per byte, with no trimming, so
                    // the space padding that SendCmd_WriteID adds comes back unchanged.
                    if (rxMsg.PayloadSize == ID.ID_MSG_SIZE)
                    {
                        // Get model + options
                        if (_id != null)
                        {
                            _id = null;
                        }

                        char[] mod = new char[7];
                        for (int i = 0; i < 7; i++)
                        {
                            mod[i] = (char)rxMsg.Payload[i];
                        }
                        _id = new ID(new string(mod), (char)rxMsg.Payload[7], rxMsg.Payload[8], rxMsg.Payload[9]);

                        OnDataChanged(rxMsg);                        
                    }
                    else OnError(WBMsg.CMD.ID, WBMsg.RespCode.WRONG_SIZE);
                    break;
                case WBMsg.CMD.SERIAL:
                    // Each byte is widened to a char as it is, giving a string of exactly
                    // SERIAL_SIZE characters.
                    if (rxMsg.PayloadSize == SERIAL_SIZE)
                    {
                        // Get serial id
                        char[] ser = new char[SERIAL_SIZE];
                        for (int i = 0; i < SERIAL_SIZE; i++)
                        {
                            ser[i] = (char)rxMsg.Payload[i];
                        }
                        _serial = new string(ser);

                        OnDataChanged(rxMsg);
                    }
                    else OnError(WBMsg.CMD.SERIAL, WBMsg.RespCode.WRONG_SIZE);
                    break;
                case WBMsg.CMD.WHO: 
                    // Byte 0 is the node type. Byte 1 is a bit set: bit 0 bootloader supported,
                    // bit 1 bootloader running, bit 2 virtual node, bit 3 network commands. For
                    // example, 0x03 sets supported and running.
                    if (rxMsg.PayloadSize == 2)
                    {
                        // Get device info
                        _nodeType = (NodeType)rxMsg.Payload[0];
                        _blSupported = ((rxMsg.Payload[1] & 0x01) != 0x00);
                        _blRunning = ((rxMsg.Payload[1] & 0x02) != 0x00);
                        _virtualNode = ((rxMsg.Payload[1] & 0x04) != 0x00);
                        _netCmdSupported = ((rxMsg.Payload[1] & 0x08) != 0x00);
                        
                        // While the bootloader runs, the processor type is queried at once. Its
                        // MICRO reply fills _processor but raises no DataChanged.
                        if (_blRunning)
	                    {
                            SendCmd_ReadBlMicro();
	                    }

                        OnDataChanged(rxMsg);

                        // RxMsg treats a WHO reply as the end of a browse, and BrowseDevice queues
                        // WHO last. _browsing is not cleared here, so each later WHO reply raises
                        // BrowseCompleted again.
                        if (_browsing)
                        {
                            _browsed = true;
                            if (BrowseCompleted != null)
                            {
                                BrowseCompleted(this, EventArgs.Empty);
                            }
                        }
                    }
                    else OnError(WBMsg.CMD.WHO, WBMsg.RespCode.WRONG_SIZE);
                    break;
                case WBMsg.CMD.APPVER:
                    if (rxMsg.PayloadSize == 3)
                    {
                        // Get device Application Version
                        _appVersion = new Version(rxMsg.Payload[0], rxMsg.Payload[1], rxMsg.Payload[2]);

                        OnDataChanged(rxMsg);
                    }
                    else OnError(WBMsg.CMD.APPVER, WBMsg.RespCode.WRONG_SIZE);
                    break;
                case WBMsg.CMD.BOOTVER:
                    // A 3-byte reply is read in order. A 4-byte reply uses the first three bytes,
                    // reversed when little-endian, and ignores the fourth. For example,
                    // little-endian 0x05 0x02 0x01 0x00 gives 1.2.5.
                    if (rxMsg.PayloadSize == 3)
                    {
                        // Get device Bootloader Version
                        _blVersion = new Version(rxMsg.Payload[0], rxMsg.Payload[1], rxMsg.Payload[2]);

                        OnDataChanged(rxMsg);
                    }
                    else if (rxMsg.PayloadSize == 4)
                    {
                        // Get device Bootloader Version
                        if (_endianess == Endianess.Little)
                        {
                            _blVersion = new Version(rxMsg.Payload[2], rxMsg.Payload[1], rxMsg.Payload[0]);
                        }
                        else
                        {
                            _blVersion = new Version(rxMsg.Payload[0], rxMsg.Payload[1], rxMsg.Payload[2]);
                        }

                        OnDataChanged(rxMsg);
                    }
                    else OnError(WBMsg.CMD.BOOTVER, WBMsg.RespCode.WRONG_SIZE);
                    break;
                // Forwarded without a size check.
                case WBMsg.CMD.RESET:
                    // NO response expected
                    OnDataChanged(rxMsg);
                    break;                
                // Any payload length is accepted. Zero bytes leave the list empty, and each byte
                // is stored boxed in the ArrayList.
                case WBMsg.CMD.ERRORS:
                    _errors.Clear();
                    for (int i = 0; i < rxMsg.PayloadSize; i++)
                    {
                        _errors.Add(rxMsg.Payload[i]);
                    }
                    OnDataChanged(rxMsg);
                    break;
                case WBMsg.CMD.EVENTS:
                    _events.Clear();
                    for (int i = 0; i < rxMsg.PayloadSize; i++)
                    {
                        _events.Add(rxMsg.Payload[i]);
                    }
                    OnDataChanged(rxMsg);
                    break;
                // Reads Payload[0] with no size check. RESET replies are forwarded. MICRO sets
                // _processor from byte 1 without raising DataChanged. READ, ERASE and WRITE
                // replies fall through with no action here.
                case WBMsg.CMD.BOOTLOADER:
                    switch (rxMsg.Payload[0])
                    {
                        case (byte)BL_SUB_CMD.RESET:                            
                            OnDataChanged(rxMsg);                            
                            break;
                        case (byte)BL_SUB_CMD.MICRO:
                            _processor = (Processor)rxMsg.Payload[1];
                            break;                        
                    }
                    break;
            }            
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Reports an error found locally. The args carry source 0x00 and no payload.
        /// </summary>
        protected void OnError(WBMsg.CMD cmd, byte subCmd, WBMsg.RespCode code)
        {
            if (ErrorResponse != null)
            {
                ErrorResponse(this, new WBMsgResponseEventArgs(0x00, cmd, subCmd, code));
            }
        }

        /// <summary>
        /// Uses 0xFF as the sub-command, the same value OnDataChanged gives commands that have
        /// none.
        /// </summary>
        protected void OnError(WBMsg.CMD cmd, WBMsg.RespCode code)
        {
            OnError(cmd, 0xFF, code);
        }

        /// <summary>
        /// Goes to DataChanged, not ErrorResponse, so the message reaches listeners with its own
        /// response code and payload.
        /// </summary>
        protected void OnError(WBMsg msg)
        {
            OnDataChanged(msg);
        }

        private void OnFwUpgradeCompleted()
        {
            if (FwUpgradeCompleted != null)
            {
                FwUpgradeCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// For these commands, where Payload[0] picks the operation, that byte is reported as the
        /// sub-command; all other commands report 0xFF. Nothing is built when no listener is
        /// attached.
        /// </summary>
        protected void OnDataChanged(WBMsg msg)
        {
            // pass to the upper layer
            if (DataChanged != null)
            {
                byte subCmd = 0xff;
                switch (msg.Command)
                {
                    case WBMsg.CMD.BOOTLOADER:
                    case WBMsg.CMD.MEMORY_RAW_READ:
                    case WBMsg.CMD.NRSYSTEM:
                    case WBMsg.CMD.CH_MEM2:
                    case WBMsg.CMD.DEBUG:
                        subCmd = msg.Payload[0];
                    break;
                }

                DataChanged(this, new WBMsgResponseEventArgs(msg.Header.Source, msg.Command, subCmd, msg.ResponseCode,  msg.Payload));
            }
        }

        /// <summary>
        /// Converts a step count into a whole percentage and raises Activity only when the value
        /// changes, so repeated calls for the same step stay quiet. For example, idx 3 of max 8
        /// gives 300/8 = 37. A max of 0 throws DivideByZeroException. FwUpgrade resets _percentage
        /// to 0 first, so the 0% call from EraseDeviceMemories raises no event.
        /// </summary>
        internal protected void OnActivity(int idx, int max, string msg)
        {
            int percentage = idx * 100 / max;
            if (percentage != _percentage)
            {
                _percentage = percentage;
                if (Activity != null)
                {
                    Activity(this, new ActivityEventArgs(_percentage, msg));
                }
            }
        }

        /// <summary>
        /// Shares _percentage with the step overload, so a value already reported through either
        /// one is not raised again.
        /// </summary>
        internal protected void OnActivity(int percentage, string msg)
        {
            if (percentage != _percentage)
            {
                _percentage = percentage;
                if (Activity != null)
                {
                    Activity(this, new ActivityEventArgs(_percentage, msg));
                }
            }
        }

        protected void OnLogMessage(string msg, LogLevel level)
        {
            if (LogMessage != null)
            {
                LogMessage(this, new LogMsgEventArgs(msg, level));
            }
        }

        #endregion

        /// <summary>
        /// The one path every command takes to the transmitter.
        /// </summary>
        protected void Send(Msg msg)
        {
            _transmitter.SendByMe(msg);
        }

        #region Send Commands
        public void SendCmd_Open(string psw, CommMgr.Protocol protocol)
        {
            SendCmd_Open(psw);
        }

        /// <summary>
        /// Each password char is cut to its low byte. A null or empty password sends OPEN with a
        /// null payload.
        /// </summary>
        protected void SendCmd_Open(string psw)
        {
            byte[] pswB = null;
            if (!string.IsNullOrEmpty(psw))
            {
                pswB = new byte[psw.Length];
                for (int i = 0; i < pswB.Length; i++)
                {
                    pswB[i] = (byte)psw[i];
                }
            }
            
            Send(WBMsg.Create(WBMsg.CMD.OPEN, _ad, pswB));
        }

        public void SendCmd_Close()
        {
            Send(WBMsg.Create(WBMsg.CMD.CLOSE, _ad, null));
        }

        public void SendCmd_ReadID()
        {
            Send(WBMsg.Create(WBMsg.CMD.ID, _ad, null));
        }

        /// <summary>
        /// Builds an 11-byte DEBUG payload: sub-command 0x00, then the same 10-byte layout that
        /// RxMsg decodes for ID replies. The model is cut to 7 chars or padded with spaces; for
        /// example, "AB" becomes 'A', 'B' and five 0x20 bytes. Chars are cut to their low byte.
        /// </summary>
        public void SendCmd_WriteID(ID id)
        {
            int i;
            byte[] buf = new byte[1 + ID.ID_MSG_SIZE];
            buf[0] = (byte)0x00;

            int len = Math.Min(id.Model.Length, 7);
            for (i = 0; i < len; i++)
            {
                buf[1 + i] = (byte)id.Model[i];
            }
            for (; i < 7; i++)
            {
                buf[1 + i] = (byte)0x20;    // Empty space
            }

            buf[1 + 7] = (byte)id.Option;
            buf[1 + 8] = id.HWClass;
            buf[1 + 9] = id.HWRev;

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, buf));
        }

        public void SendCmd_ReadSerial()
        {
            Send(WBMsg.Create(WBMsg.CMD.SERIAL, _ad, null));
        }

        public void SendCmd_ReadWho()
        {
            Send(WBMsg.Create(WBMsg.CMD.WHO, _ad, null));
        }

        public void SendCmd_ReadBlMicro()
        {
            byte[] payload = new byte[1] { (byte)BL_SUB_CMD.MICRO };
            Send(WBMsg.Create(WBMsg.CMD.BOOTLOADER, _ad, payload));
        }

        public void SendCmd_ReadAppVer()
        {
            Send(WBMsg.Create(WBMsg.CMD.APPVER, _ad, null));
        }

        public void SendCmd_ReadBlVer()
        {
            Send(WBMsg.Create(WBMsg.CMD.BOOTVER, _ad, null));
        }

        public void SendCmd_ReadErrors()
        {
            Send(WBMsg.Create(WBMsg.CMD.ERRORS, _ad, null));
        }

        public void SendCmd_ReadEvents()
        {
            Send(WBMsg.Create(WBMsg.CMD.EVENTS, _ad, null));
        }

        /// <summary>
        /// Puts the mapped memory-space number in bits 24-31 and keeps the low 24 bits of ad. For
        /// example, space 2 with ad 0x12345678 gives 0x02345678. An unmapped ID throws
        /// SystemException before anything is sent.
        /// </summary>
        public void ReadMemory(MemID memId, int ad, int size)
        {
            if (_memIdAdRemap.ContainsKey(memId))
            {
                int memSpace = _memIdAdRemap[memId];
                ad &= 0x00FFFFFF;
                ad |= (memSpace << 24);

                SendCmd_ReadMemory(ad, size);
            }
            else
            {
                throw new SystemException("Invalid memory ID");
            }
        }

        /// <summary>
        /// Packs the address the same way as ReadMemory, then sends the buffer in one WRITE
        /// command.
        /// </summary>
        public void WriteMemory(MemID memId, int ad, byte[] buffer)
        {
            if (_memIdAdRemap.ContainsKey(memId))
            {
                int memSpace = _memIdAdRemap[memId];
                ad &= 0x00FFFFFF;
                ad |= (memSpace << 24);

                SendCmd_WriteMemory(ad, buffer);
            }
            else
            {
                throw new SystemException("Invalid memory ID");
            }
        }

        /// <summary>
        /// The payload is READ, then 4 address bytes in device byte order, then a one-byte length.
        /// The cast keeps only the low 8 bits of size, so the size must lie in 0-255.
        /// </summary>
        public void SendCmd_ReadMemory(int ad, int size)
        {
            byte[] payload = new byte[6];
            payload[0] = (byte)BL_SUB_CMD.READ;

            // BitConverter returns host byte order, which on little-endian hosts already matches
            // Little; Big reverses it.
            byte[] adBytes = BitConverter.GetBytes(ad);
            if (_endianess == Endianess.Big)
            {
                Array.Reverse(adBytes);
            }

            payload[1] = adBytes[0];
            payload[2] = adBytes[1];
            payload[3] = adBytes[2];
            payload[4] = adBytes[3];

            payload[5] = (byte)size;
            
            Send(WBMsg.Create(WBMsg.CMD.BOOTLOADER, _ad, payload));
        }

        /// <summary>
        /// Packs the address the same way as ReadMemory, then sends a single ERASE command for the
        /// whole size.
        /// </summary>
        public void EraseMemory(MemID memId, int ad, int size)
        {
            if (_memIdAdRemap.ContainsKey(memId))
            {
                int memSpace = _memIdAdRemap[memId];
                ad &= 0x00FFFFFF;
                ad |= (memSpace << 24);

                SendCmd_EraseMemory(ad, size);
            }
            else
            {
                throw new SystemException("Invalid memory ID");
            }
        }

        /// <summary>
        /// A 9-byte payload: ERASE, a 4-byte address and a 4-byte size, both in device byte order.
        /// </summary>
        public void SendCmd_EraseMemory(int ad, int size)
        {
            byte[] payload = new byte[9];
            payload[0] = (byte)BL_SUB_CMD.ERASE;

            byte[] adBytes = BitConverter.GetBytes(ad);
            if (_endianess == Endianess.Big)
            {
                Array.Reverse(adBytes);
            }
            payload[1] = adBytes[0];
            payload[2] = adBytes[1];
            payload[3] = adBytes[2];
            payload[4] = adBytes[3];

            adBytes = BitConverter.GetBytes(size);
            if (_endianess == Endianess.Big)
            {
                Array.Reverse(adBytes);
            }
            payload[5] = adBytes[0];
            payload[6] = adBytes[1];
            payload[7] = adBytes[2];
            payload[8] = adBytes[3];

            Send(WBMsg.Create(WBMsg.CMD.BOOTLOADER, _ad, payload));
        }

        /// <summary>
        /// A 6-byte header followed by the data. The length byte is buffer.Length cast to byte, so
        /// a buffer longer than 255 bytes sends a wrapped length. A null buffer throws.
        /// ExceedsDeviceRxBuffer can check the framed size beforehand.
        /// </summary>
        public void SendCmd_WriteMemory(int ad, byte[] buffer)
        {
            byte[] payload = new byte[6 + buffer.Length];
            payload[0] = (byte)BL_SUB_CMD.WRITE;

            byte[] adBytes = BitConverter.GetBytes(ad);            
            if (_endianess == Endianess.Big)
            {
                Array.Reverse(adBytes);
            }
            payload[1] = adBytes[0];
            payload[2] = adBytes[1];
            payload[3] = adBytes[2];
            payload[4] = adBytes[3];

            payload[5] = (byte)buffer.Length;

            for (int i = 0; i < buffer.Length; i++)
            {
                payload[6 + i] = buffer[i];
            }

            Send(WBMsg.Create(WBMsg.CMD.BOOTLOADER, _ad, payload));
        }

        /// <summary>
        /// The second byte is 0x01 when startBootloader is true and 0x00 otherwise.
        /// </summary>
        public void SendCmd_Reset(bool startBootloader)
        {
            byte[] payload = new byte[2];
            payload[0] = (byte)BL_SUB_CMD.RESET;
            payload[1] = startBootloader ? (byte)0x01 : (byte)0x00;

            Send(WBMsg.Create(WBMsg.CMD.BOOTLOADER, _ad, payload));
        }

        /// <summary>
        /// Sent to the ad argument, not to the _ad field that device-level commands use.
        /// </summary>
        public void SendCmd_ReadGrHeader(byte ad, int gr)
        {
            byte[] payload = new byte[1];
            payload[0] = (byte)gr;

            Send(WBMsg.Create(WBMsg.CMD.MEMGROUP, ad, payload));
        }

        /// <summary>
        /// Both length checks throw before anything is sent. The payload is SERIAL_SIZE (10) bytes
        /// plus the description length, the name starts at byte 2 and the description at byte 10.
        /// So the name area fits only when NAME_SIZE is at most 8.
        /// </summary>
        public void SendCmd_WriteGrHeader(byte ad, int gr, bool locked, bool hidden, string name, string descr)
        {
            if (name.Length > ChMem.Group.NAME_SIZE)
            {
                throw new Exception(string.Format("Group name length exedes {0} chars", ChMem.Group.NAME_SIZE));
            }
            if (descr.Length > ChMem.Group.DESCR_SIZE)
            {
                throw new Exception(string.Format("Group description length exedes {0} chars", ChMem.Group.DESCR_SIZE));
            }

            byte[] payload = new byte[SERIAL_SIZE + descr.Length];
            payload[0] = (byte)gr;
            payload[1] = 0x03;

            // The flag byte starts at 0x03; hidden clears bit 0 and locked clears bit 1. For
            // example, hidden and unlocked gives 0x02, and both give 0x00.
            if (hidden) payload[1] &= 0xFE;
            if (locked) payload[1] &= 0xFD;

            int i;
            int end_idx = Math.Min(ChMem.Group.NAME_SIZE, name.Length);
            for (i = 0; i < end_idx; i++)
            {
                payload[2 + i] = (byte)name[i];
            }

            for (i = end_idx; i < ChMem.Group.NAME_SIZE; i++)
            {
                payload[2 + i] = (byte)0x20;
            }

            if(descr.Length > 0)
            {
                for (i = 0; i < descr.Length; i++)
                {
                    payload[10 + i] = (byte)descr[i];
                }
            }

            Send(WBMsg.Create(WBMsg.CMD.MEMGROUP, ad, payload));
        }

        /// <summary>
        /// Sends the header with an empty description, so the payload holds only the group, flag
        /// and name bytes.
        /// </summary>
        public void WriteGrHeader(byte ad, int gr, bool locked, bool hidden, string name)
        {
            SendCmd_WriteGrHeader(ad, gr, locked, hidden, name, string.Empty);
        }

        public void SendCmd_ReadCh(byte ad, int gr, int ch)
        {
            byte[] payload = new byte[2];
            payload[0] = (byte)gr;
            payload[1] = (byte)ch;

            Send(WBMsg.Create(WBMsg.CMD.MEMCHANNEL, ad, payload));
        }

        /// <summary>
        /// Only the low 2 bits of flags are sent. The frequency is multiplied by 4000, since 4000
        /// steps of FREQ_BASE_UNIT_HZ make 1 MHz, and truncated to 3 bytes. For example, 612.125
        /// gives 2,448,500 = 0x255C74, sent as 0x74 0x5C 0x25 when little-endian.
        /// </summary>
        public void SendCmd_WriteCh(byte ad, int gr, int ch, byte flags, double freq)
        {
            byte[] payload = new byte[6];
            payload[0] = (byte)gr;
            payload[1] = (byte)ch;
            payload[2] = (byte)(flags & 0x03);

            // Converting to decimal first rounds the double to 15 significant digits, so a value
            // such as 612.1 does not truncate one unit low after the multiply.
            decimal f = (decimal)freq * 4000;
            int tmp = (int)f;

            if (_endianess == Endianess.Little)
            {
                payload[3] = (byte)((tmp >> 0) & 0xFF);
                payload[4] = (byte)((tmp >> 8) & 0xFF);
                payload[5] = (byte)((tmp >> 16) & 0xFF);
            }
            else
            {
                payload[5] = (byte)((tmp >> 0) & 0xFF);
                payload[4] = (byte)((tmp >> 8) & 0xFF);
                payload[3] = (byte)((tmp >> 16) & 0xFF);
            }

            Send(WBMsg.Create(WBMsg.CMD.MEMCHANNEL, ad, payload));
        }

        /// <summary>
        /// CH_MEM2 sub-command 0x00 with the channel number as the only argument.
        /// </summary>
        public void SendCmd_ReadChName(byte ad, int ch)
        {
            byte[] payload = new byte[2];
            payload[0] = 0x00;
            payload[1] = (byte)ch;

            Send(WBMsg.Create(WBMsg.CMD.CH_MEM2, ad, payload));
        }

        /// <summary>
        /// An 11-byte payload: sub-command 0, the channel, NAME_LEN name bytes from index 2, and
        /// the NR code at index 10. The name is padded with spaces or cut to exactly NAME_LEN, so
        /// the layout fits only when NAME_LEN is at most 8.
        /// </summary>
        public void SendCmd_WriteChName(byte ad, int ch, string name, NR nr)
        {
            byte[] payload = new byte[SERIAL_SIZE + 1];
            payload[0] = 0x00;
            payload[1] = (byte)ch;

            if (name.Length < ChMem.ChNameExp.NAME_LEN)
            {
                for (int i = name.Length; i < ChMem.ChNameExp.NAME_LEN; i++)
                {
                    name += " ";
                }
            }
            else if (name.Length > ChMem.ChNameExp.NAME_LEN)
            {
                name = name.Substring(0, ChMem.ChNameExp.NAME_LEN);
            }

            for (int i = 0; i < ChMem.ChNameExp.NAME_LEN; i++)
            {
                payload[2 + i] = (byte)name[i];
            }

            payload[10] = (byte)nr;

            Send(WBMsg.Create(WBMsg.CMD.CH_MEM2, ad, payload));
        }

        /// <summary>
        /// DEBUG sub-command 0x01 followed by exactly 16 chars, padded with spaces or cut. This
        /// differs from the 10-byte SERIAL reply that RxMsg accepts.
        /// </summary>
        public void SendCmd_WriteDebugSerial(string serial)
        {
            int i;
            byte[] buf = new byte[1 + SERIAL_FULL_SIZE];
            buf[0] = 0x01;

            int len = Math.Min(SERIAL_FULL_SIZE, serial.Length);
            for (i = 0; i < len; i++)
            {
                buf[1 + i] = (byte)serial[i];
            }
            for (; i < SERIAL_FULL_SIZE; i++)
            {
                buf[1 + i] = 0x20;    // Empty space
            }

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, buf));
        }

        /// <summary>
        /// Same sub-command as the write form but with no data after it.
        /// </summary>
        public void SendCmd_ReadDebugSerial()
        {
            byte[] buf = new byte[1];
            buf[0] = 0x01;

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, buf));
        }

        public void SendCmd_ReadRfMemPll()
        {
            byte[] buf = new byte[1];
            buf[0] = 0x03;

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, buf));
        }

        /// <summary>
        /// The read and write forms share sub-command 0x10 and differ only in length: 3 bytes here,
        /// 4 with the value byte.
        /// </summary>
        public void SendCmd_ReadHwPorts(byte port, byte mask)
        {
            byte[] buf = new byte[3];
            buf[0] = 0x10;
            buf[1] = port;
            buf[2] = mask;

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, buf));
        }

        public void SendCmd_WriteHwPorts(byte port, byte mask, byte value )
        {
            byte[] buf = new byte[4];
            buf[0] = 0x10;
            buf[1] = port;
            buf[2] = mask;
            buf[3] = value;

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, buf));
        }

        /// <summary>
        /// After sub-command 0x03, packs MinFreq, MaxFreq, xTal and RDiv into 2, 2, 4 and 2 bytes.
        /// The leading bytes of each BitConverter result are taken after any big-endian reversal,
        /// so each width here must match that property's type size for the reversed bytes to be the
        /// value's bytes.
        /// </summary>
        public void SendCmd_WriteRfMemPll(PllSetup pllSetup)
        {
            byte[] buf = new byte[11];
            buf[0] = 0x03;

            // Min freq in MHz
            byte[] tmp = BitConverter.GetBytes(pllSetup.MinFreq);
            if (_endianess == Endianess.Big)
            {
                Array.Reverse(tmp);
            }
            buf[1] = tmp[0];
            buf[2] = tmp[1];
            // Max freq in MHz
            tmp = BitConverter.GetBytes(pllSetup.MaxFreq);
            if (_endianess == Endianess.Big)
            {
                Array.Reverse(tmp);
            }
            buf[3] = tmp[0];
            buf[4] = tmp[1];
            // xTal in KHz
            tmp = BitConverter.GetBytes(pllSetup.xTal);
            if (_endianess == Endianess.Big)
            {
                Array.Reverse(tmp);
            }
            buf[5] = tmp[0];
            buf[6] = tmp[1];
            buf[7] = tmp[2];
            buf[8] = tmp[3];
            // R Counter
            tmp = BitConverter.GetBytes(pllSetup.RDiv);
            if (_endianess == Endianess.Big)
            {
                Array.Reverse(tmp);
            }
            buf[9] = tmp[0];
            buf[10] = tmp[1];

            Send(WBMsg.Create(WBMsg.CMD.DEBUG, _ad, buf));
        }
        #endregion
        
        /// <summary>
        /// Searches _addressRange from _erasingMemIdx for the next range with EraseForUpgrade,
        /// sends one erase for it and returns true; it returns false when none is left. The choice
        /// is kept in _erasingMemIdx, _erasingAd, _erasingSize and _erasingBlocks, and _pktIdx
        /// restarts at 0.
        /// </summary>
        private bool EraseDeviceMemories()
        {
           for (int i = _erasingMemIdx; i < _addressRange.Length; i++)
            {
                if (_addressRange[i].EraseForUpgrade)
	            {
                    int size;
                    // A range larger than one sector first erases up to the next sector boundary.
                    // For example, BaseAd 0x1100, sector 0x200 and Size 0x1000 give 8 blocks and a
                    // first size of 0x200 - 0x100 = 0x100. A sector size of 0 with a positive Size
                    // throws DivideByZeroException.
                    if (_addressRange[i].Size > _addressRange[i].EraseSectorSize)
                    {
                        _erasingBlocks = _addressRange[i].Size / _addressRange[i].EraseSectorSize;
                        size = _addressRange[i].EraseSectorSize - (_addressRange[i].BaseAd % _addressRange[i].EraseSectorSize);
                    }
                    else
                    {
                        size = _addressRange[i].Size;
                        _erasingBlocks = 1;
                    }

                    // Set erasing values
                    _erasingSize = size;
                    _erasingAd = _addressRange[i].BaseAd;

                    // init variables
                    _pktIdx = 0;                    

                    _erasingMemIdx = i;

                    SendCmd_EraseMemory(_addressRange[i].BaseAd, size);

                    string msg = string.Format("Erasing {0} memory [0x{1:X8} - 0x{2:X8}]",
                    _addressRange[i].Type,
                    _addressRange[i].BaseAd,
                    _addressRange[i].BaseAd + _addressRange[i].Size - 1);

                    // Reports step 0, so the percentage is 0.
                    OnActivity(_pktIdx, _erasingBlocks, msg);
                    
                    return true;
	            }
            }

            return false;
        }

        /// <summary>
        /// Only Hex files go ahead; any other type returns before anything changes. The method
        /// loads the file, sets the status to Erasing, resets progress and starts erasing from
        /// range 0. If no range is marked EraseForUpgrade, nothing is sent and the status stays
        /// Erasing. Any exception, including one from sending, is rethrown wrapped in the loading
        /// message.
        /// </summary>
        public void FwUpgrade(string fileName, WrMemFile fileType, bool check)
        {
            try
            {
                // Set write file type
                switch (fileType)
                {
                    case WrMemFile.Hex: _wrMemFileType = WrMemFile.Hex; break;
                    default: return;
                }

                // Set verify file
                _wrMemCheck = check;

                // Try to load file
                _hex.Load(fileName);

                _wrMemStatus = WrMemStatus.Erasing;

                // init variables
                _pktIdx = 0;
                _percentage = 0;

                _erasingMemIdx = 0;

                EraseDeviceMemories();
            }
            catch (Exception ex)
            {
                throw new Exception("Error occurred loading upgrade file.", ex);
            }
        }

        /// <summary>
        /// Sends one erase per range back to back without waiting for replies. A null range array
        /// sends nothing.
        /// </summary>
        private void EraseDeviceFlash()
        {
            if (_addressRange != null)
            {
                for (int i = 0; i < _addressRange.Length; i++)
                {
                    // Erase full flash for application -> CAUTION
                    int size = (_addressRange[i].Size - _addressRange[i].BaseAd + 1);
                    SendCmd_EraseMemory(_addressRange[i].BaseAd, size);
                }
            }
        }

        /// <summary>
        /// Queues five queries without waiting for replies. It does not set _browsing itself, and
        /// BrowseCompleted fires only if _browsing is already true when the WHO reply arrives.
        /// </summary>
        protected void BrowseDevice()
        {
            SendCmd_ReadID();
            SendCmd_ReadSerial();
            SendCmd_ReadAppVer();
            SendCmd_ReadBlVer();
            SendCmd_ReadWho();
        }

        /// <summary>
        /// Returns true as soon as any range accepts the span. A null or empty range array gives
        /// false.
        /// </summary>
        internal bool IsInRange(int ad, int size)
        {
            if (_addressRange != null)
            {
                for (int i = 0; i < _addressRange.Length; i++)
                {
                    if (_addressRange[i].IsInRange(ad, size))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        internal bool IsInRange(int ad)
        {
            return IsInRange(ad, 1);
        }

        /// <summary>
        /// Returns the framed packet size minus the device receive buffer. A positive result is the
        /// number of bytes over the limit. For example, 10 unescaped bytes on NETV2 give 8
        /// + 6 + 10 - 64 = -40.
        /// </summary>
        internal int ExceedsDeviceRxBuffer(byte[] data, CommMgr.Protocol protocol)
        {
            int size = 0;

            // Calculate sent packet size with header and footer
            int packetSize = 0;
            switch (protocol)
            {
                                
                // NETV2 counts 14 bytes of framing and UPKmini 21, plus one extra byte for each
                // 0x7D, 0xC0 or 0xC1 byte; UPKmini also adds one for each 0xFF. For example,
                // UPKmini with 0x7D 0xFF 0x01 gives 21 + 2 + 2 + 1 = 26.
                case CommMgr.Protocol.NETV2:
                case CommMgr.Protocol.UPKmini:
                    packetSize = 8;	// calculate header and crc size
                    if (protocol == CommMgr.Protocol.UPKmini) packetSize += 7;
                    packetSize += 6;	// command, size and crc bytes
                    for (int i = 0; i < data.Length; i++)
                    {
                        switch (data[i])
                        {
                            case 0x7d:
                            case 0xc0:
                            case 0xc1:
                                packetSize += 1;
                                break;
                        }
                        
                        // Extra escapes here 
                        if (protocol == CommMgr.Protocol.UPKmini)
                        {
                            if (data[i] == 0xFF) packetSize += 1;
                        }

                        packetSize += 1;
                    }
                break;
                // UPK300 adds a fixed 17 bytes and counts the data without escapes.
                case CommMgr.Protocol.UPK300:
                    packetSize = 7;	// calculate header and crc size
                    packetSize += 6;	// command, size and crc bytes
                    packetSize += 4;	// USB packet start, command, size and end bytes
                    packetSize += data.Length;	// Upk300Pkt escapes no byte
                break;
            }            

            // _rxDevBuffSize follows the transmitter's protocol at construction, while packetSize
            // follows the protocol argument. A protocol not listed leaves packetSize at 0, so the
            // result is minus the buffer size.
            size = packetSize - _rxDevBuffSize;
            return size;
        }

        protected void OnGrMemRead(int gr)
        {
            if (GrMemRead != null)
            {
                GrMemRead(this, new GrMemReadEventArgs(gr));
            }
        }

        protected void OnChMemRead(int gr, int ch)
        {
            if (ChMemRead != null)
            {
                ChMemRead(this, new ChMemReadEventArgs(gr, ch));
            }
        }

        /// <summary>
        /// Treats the channel-memory write as finished when the reply and sent counts are equal. It
        /// then clears _chMemWriting, reports 1 of 1 (100%) and raises AllChMemWritten. Both counts
        /// start at 0, so a call before anything is sent also completes, and because the test is
        /// equality, counts that pass each other never match.
        /// </summary>
        protected void CheckForActivityCompleted()
        {
            if (_nRecRespCount == _nSentCmdCount)
            {
                _chMemWriting = false;
                OnActivity(1, 1, "Channels memory written.");
                OnAllChMemWritten();
            }
        }

        protected void OnAllChMemRead()
        {
            if (AllChMemRead != null)
            {
                AllChMemRead(this, EventArgs.Empty);
            }
        }
        protected void OnAllChMemWritten()
        {
            if (AllChMemWritten != null)
            {
                AllChMemWritten(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Names differ from the enum identifiers. Analog codes take an AN_ prefix and DSP codes a
        /// DSP_ prefix, ENR_C maps to DSP_ENC, all four user curves share USER, and UNAVAILABLE
        /// reads INVALID. Codes not listed return the fallback string set first.
        /// </summary>
        public static string GetNrName(NR nrIndex)
        {
            string name = "Unkonwn";

            switch (nrIndex)
            {
                case NR.A_FLAT: name = "AN_FLAT"; break;
                case NR.A_NONE: name = "AN_NONE"; break;
                case NR.A_75us: name = "AN_75us"; break;
                case NR.A_NR:   name = "AN_NR";   break;
                case NR.A_ENR:  name = "AN_ENR";  break;
                case NR.MU_36: name = "MU_36"; break;
                case NR.MU_38: name = "MU_38"; break;
                case NR.MU_40: name = "MU_40"; break;
                case NR.MU_42: name = "MU_42"; break;
                case NR.MU_28: name = "MU_28"; break;
                case NR.MU_30: name = "MU_30"; break;
                case NR.MU_36HI: name = "MU_36HI"; break;
                case NR.PIL_G7: name = "PIL_G7"; break;
                case NR.PIL_G9: name = "PIL_G9"; break;
                case NR.SONY_C: name = "SONY_C"; break;
                case NR.GEN: name = "GEN"; break;
                
                case NR.D_DSP_FLAT:   name = "DSP_FLAT";   break;
                case NR.D_DSP_NONE:   name = "DSP_NONE";   break;
                case NR.D_DSP_75us:   name = "DSP_75us";   break;
                case NR.D_DSP_JNR:    name = "DSP_JNR";    break;
                case NR.D_DSP_JNC:    name = "DSP_JNC";    break;
                case NR.D_DSP_NR:     name = "DSP_NR";     break;
                case NR.D_DSP_ENR:    name = "DSP_ENR";    break;
                case NR.D_DSP_ENR_C:  name = "DSP_ENC";    break;
                case NR.D_DSP_ENR_V1_2: name = "DSP_ENR_1.2"; break;
                case NR.D_DSP_ENC_V1_2: name = "DSP_ENC_1.2"; break;
                case NR.D_DSP_SEN:    name = "DSP_SEN";    break;
                case NR.D_DSP_SU:     name = "DSP_SU";     break;
                case NR.D_DSP_SK:     name = "DSP_SK";     break;
                case NR.D_DSP_SR:     name = "DSP_SR";     break;
                case NR.D_DSP_EVO:    name = "DSP_EVO";    break;
                case NR.D_DSP_AL:     name = "DSP_AL";     break;
                case NR.D_DSP_AT:     name = "DSP_AT";     break;

                case NR.D_USER0:
                case NR.D_USER1:
                case NR.D_USER2:
                case NR.D_USER3:
                    name = "USER";
                    break;
                case NR.UNAVAILABLE: name = "INVALID"; break;

                default:
                    // No Exception
                    break;
            }

            return name;
        }

        /// <summary>
        /// Inverse of GetNrName, made case-insensitive by ToUpper, which is why the 75us names are
        /// matched as 75US. USER always returns D_USER0, so which user curve it was is lost.
        /// INVALID and unknown names give UNAVAILABLE, and a null name throws.
        /// </summary>
        public static NR GetNrFromName(string name)
        {
            NR nr = NR.UNAVAILABLE;

            switch (name.ToUpper())
            {
                case "AN_FLAT": nr = NR.A_FLAT; break;
                case "AN_NONE": nr = NR.A_NONE; break;
                case "AN_75US": nr = NR.A_75us; break;
                case "AN_NR": nr = NR.A_NR; break;
                case "AN_ENR": nr = NR.A_ENR; break;
                case "MU_36": nr = NR.MU_36; break;
                case "MU_38": nr = NR.MU_38; break;
                case "MU_40": nr = NR.MU_40; break;
                case "MU_42": nr = NR.MU_42; break;
                case "MU_28": nr = NR.MU_28; break;
                case "MU_30": nr = NR.MU_30; break;
                case "MU_36HI": nr = NR.MU_36HI; break;
                case "PIL_G7": nr = NR.PIL_G7; break;
                case "PIL_G9": nr = NR.PIL_G9; break;
                case "SONY_C": nr = NR.SONY_C; break;
                case "GEN": nr = NR.GEN; break;

                case "DSP_FLAT": nr = NR.D_DSP_FLAT; break;
                case "DSP_NONE": nr = NR.D_DSP_NONE; break;
                case "DSP_75US": nr = NR.D_DSP_75us; break;
                case "DSP_JNR": nr = NR.D_DSP_JNR; break;
                case "DSP_JNC": nr = NR.D_DSP_JNC; break;
                case "DSP_NR": nr = NR.D_DSP_NR; break;
                case "DSP_ENR": nr = NR.D_DSP_ENR; break;
                case "DSP_ENC": nr = NR.D_DSP_ENR_C; break;
                case "DSP_ENR_1.2": nr = NR.D_DSP_ENR_V1_2; break;
                case "DSP_ENC_1.2": nr = NR.D_DSP_ENC_V1_2; break;
                case "DSP_SEN": nr = NR.D_DSP_SEN; break;
                case "DSP_SU": nr = NR.D_DSP_SU; break;
                case "DSP_SK": nr = NR.D_DSP_SK; break;
                case "DSP_SR": nr = NR.D_DSP_SR; break;
                case "DSP_EVO": nr = NR.D_DSP_EVO; break;
                case "DSP_AL": nr = NR.D_DSP_AL; break;
                case "DSP_AT": nr = NR.D_DSP_AT; break;

                case "USER":
                    nr = NR.D_USER0;
                    break;
            }

            return nr;
        }

        /// <summary>
        /// A linear search of _availableNr, which starts empty. It compares only the NR code and
        /// ignores each entry's Index.
        /// </summary>
        public bool IsNrEnabled(NR nr)
        {
            foreach(Nr n in _availableNr)
            {
                if (n.NrIndex == nr)
                {
                    return true;
                }
            }

            return false;
        }

        #region Properties
        /// <summary>
        /// Reflects the latest OPEN or CLOSE reply, and is false before either arrives.
        /// </summary>
        public bool IsOpened { get { return _opened; } }

        /// <summary>
        /// Null until a valid ID reply arrives; each new reply replaces it.
        /// </summary>
        public ID DeviceID { get { return _id; } }
        public string Serial { get { return _serial; } }

        public bool BootloaderSupported { get { return _blSupported; } }
        public bool BootloaderRunning { get { return _blRunning; } }

        /// <summary>
        /// Both are null until their version replies arrive.
        /// </summary>
        public Version AppVer { get { return _appVersion; } }
        public Version BootVer { get { return _blVersion; } }

        /// <summary>
        /// Return the live lists, which RxMsg clears and refills on every ERRORS or EVENTS reply.
        /// </summary>
        public ArrayList Errors { get { return _errors; } }
        public ArrayList Events { get { return _events; } }

        public List<Nr> AvailableNr { get { return _availableNr; } }

        /// <summary>
        /// Unknown until a BOOTLOADER MICRO reply arrives.
        /// </summary>
        public Processor ProcessorType { get { return _processor; } }

        // Properties
        internal DeviceMemory[] Memories { get { return _addressRange; } }

        public ITransmitterDevice Transmitter { get { return _transmitter; } }
        public CommMgr.Protocol Protocol { get { return _transmitter.Protocol; } }
        #endregion

        // Attributes
        private byte _ad;
        
        protected ITransmitterDevice _transmitter;

        protected bool _opened = false;

        // Room attributes
        private NodeType _nodeType;

        private Processor _processor;

        protected ID _id;

        private bool _blSupported;
        private bool _blRunning;

        private bool _virtualNode;

        private bool _netCmdSupported;
        
        protected Version _appVersion;
        private Version _blVersion;

        private ArrayList _errors;
        private ArrayList _events;

        protected bool _browsing;
        /// <summary>
        /// Set to true by RxMsg on a WHO reply that arrives while _browsing is true.
        /// </summary>
        protected bool _browsed;

        /// <summary>
        /// Stored from the constructor as given; also exposed through Memories.
        /// </summary>
        private DeviceMemory[] _addressRange;

        /// Writing members
        private Hex _hex;
        /// <summary>
        /// Set only by FwUpgrade.
        /// </summary>
        private WrMemStatus _wrMemStatus;
        private int _pktIdx;

        private WrMemFile _wrMemFileType;
        private int _wrMemAdH;
        private bool _wrMemCheck;
        private Hex.Record _lastWrRecord;
        /// <summary>
        /// The last percentage raised; both OnActivity overloads compare against it so that each
        /// value is raised only once.
        /// </summary>
        private int _percentage;

        /// <summary>
        /// Index in _addressRange where EraseDeviceMemories starts searching; FwUpgrade resets it
        /// to 0.
        /// </summary>
        private int _erasingMemIdx;
        private int _erasingAd;
        private int _erasingSize;
        /// <summary>
        /// Number of sectors in the range being erased, used as the OnActivity maximum.
        /// </summary>
        private int _erasingBlocks;

        protected List<Nr> _availableNr;

        /// <summary>
        /// Stays 0 unless the transmitter's protocol matched in the constructor.
        /// </summary>
        protected int _rxDevBuffSize;

        /// <summary>
        /// Static, so the same counts are shared by every WDevice instance.
        /// </summary>
        protected static int _grCount = 0;
        protected static int _chCount = 0;

        protected bool _chMemReading = false;
        protected bool _chMemWriting = false;

        /// <summary>
        /// CheckForActivityCompleted compares these two counts.
        /// </summary>
        protected int _nRecRespCount;
        protected int _nSentCmdCount;

        protected Endianess _endianess;

        /// <summary>
        /// Maps a MemID to the number placed in bits 24-31 of the memory address.
        /// </summary>
        protected Dictionary<MemID, int> _memIdAdRemap;

        // Const
        protected const int SERIAL_SIZE = 10;
        /// <summary>
        /// Length written by SendCmd_WriteDebugSerial; SERIAL replies in RxMsg use SERIAL_SIZE
        /// instead.
        /// </summary>
        protected const int SERIAL_FULL_SIZE = 16;
        protected const int NR_ENUMERATE_BYTES = 32; 

        /// <summary>
        /// 4000 of these units make 1 MHz, the factor that SendCmd_WriteCh applies.
        /// </summary>
        public const int FREQ_BASE_UNIT_HZ = 250;

    }
}
