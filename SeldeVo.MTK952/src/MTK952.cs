/*
 * Models one transmitter-attached device, sorting each reply from the transmitter by command.
 * Replies go to the base handler, the firmware upgrader, the channel-memory helper, or local
 * version and PLL state. The constructor passes the base a fixed memory map and subscribes RxMsg
 * to the transmitter. It also sets the shared group and channel counts before building the helpers
 * that read them. The IUpgradable and IChMemManager members are thin forwards to the upgrader and
 * the channel-memory helper, so their events and results come from those objects.
 */
#region using

using System;
using System.Diagnostics;
using Norberio.DevComm;

#endregion

namespace SeldeVo.MTK952
{
    /// <summary>
    /// Class represents the device with its properties and methods.
    /// It inherits the base abstract device class. It implements 2 additional interfaces for the
    /// upgrading service and for the channel memory management
    /// </summary>
    public class MTK952 : WDevice, IUpgradable, IChMemManager
    {
        #region members

        /// <summary>
        /// Copied into the static WDevice._grCount and _chCount in the constructor, so the values
        /// are set on the base type for every instance rather than per object.
        /// </summary>
        public const int GR_COUNT = 40;
        public const int CH_COUNT = 60;

        /// <summary>
        /// These three stay null until an OK VERSIONS reply with exactly 12 payload bytes arrives,
        /// and so do the matching public properties.
        /// </summary>
        private Version _verProd;
        private Version _verMicro;
        private Version _verDsp;
        
        /// <summary>
        /// Replaced by each OK DEBUG reply whose first payload byte is 0x03, and left unchanged by
        /// every other DEBUG sub-command.
        /// </summary>
        private PllSetup _pllSetup;
       
        /// <summary>
        /// Built with this device, and receives bootloader sub-commands 0x02 to 0x04 only while its
        /// Running flag is true.
        /// </summary>
        private Netv2FwUpgrader _upgrader;
        /// <summary>
        /// Receives every OK MEMCHANNEL and MEMGROUP reply, and backs all the IChMemManager members
        /// that do not throw.
        /// </summary>
        private ChMemWrRd _chMemWrManager;

        private ChMem _chMem;

        #endregion

        /// <summary>
        /// Constructor requires an ITransmitterDevice type of object as parameter
        /// </summary>
        /// <param name="transmitter"></param>
        public MTK952(ITransmitterDevice transmitter)
            : base(transmitter, 0x00,
                new DeviceMemory[]
                    {
                        new DeviceMemory(0x004000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_FIRMW
                        ,new DeviceMemory(0x00c000, 0x2000, MemType.Flash, 0x2000, true) // MEM_ID_CFG
                        ,new DeviceMemory(0xE08000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_00
                        ,new DeviceMemory(0xE18000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_01
                        ,new DeviceMemory(0xE28000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_02
                        ,new DeviceMemory(0xE38000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_03
                        ,new DeviceMemory(0xE48000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_04
                        ,new DeviceMemory(0xE58000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_05
                        ,new DeviceMemory(0xE68000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_06
                        ,new DeviceMemory(0xE78000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_07
                        ,new DeviceMemory(0xF88000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_08
                        ,new DeviceMemory(0xF98000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_09
                        ,new DeviceMemory(0xFA8000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_10
                        ,new DeviceMemory(0xFB8000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_11
                        ,new DeviceMemory(0xFC8000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_PAN_12
                        ,new DeviceMemory(0xFD8000, 0x4000, MemType.Flash, 0x4000, false) // MEM_ID_CH_MEM_FACTORY_00
                        ,new DeviceMemory(0xFE8000, 0x4000, MemType.Flash, 0x4000, true) // MEM_ID_CH_MEM_FACTORY_01
                        ,new DeviceMemory(0xFF8000, 0x4000, MemType.Flash, 0x2000, false) // MEM_ID_CH_NAMES_EXP

                        ,new DeviceMemory(0xFC0800, 0x0800, MemType.Flash4EraseSector, 0x0800, false) // MEM_ID_OPERATIONS_01
                        ,new DeviceMemory(0xFD0800, 0x0800, MemType.Flash4EraseSector, 0x0800, false) // MEM_ID_OPERATIONS_02 
                        ,new DeviceMemory(0xFE0800, 0x0800, MemType.Flash4EraseSector, 0x0800, false) // MEM_ID_OPERATIONS_CH_NAMES_EXP 
                        ,new DeviceMemory(0xFF0800, 0x0800, MemType.Flash4EraseSector, 0x0800, false) // MEM_ID_OPERATIONS_RESERVED  
                    }
            )
        {
            // With no transmitter, nothing subscribes RxMsg, so the version, PLL and helper state
            // is never filled in by replies.
            if (_transmitter != null)
                _transmitter.RxByMe += RxMsg;

            // Must come before the ChMem and ChMemWrRd constructions below, which read these
            // counts.
            WDevice._grCount = GR_COUNT;
            WDevice._chCount = CH_COUNT;
            
            // Set before the helper is built, because the helper gets _endianess at construction
            // and PLL parsing in RxMsg uses it too.
            _endianess = Endianess.Big;

            _chMem = new ChMem(_grCount, _chCount);
            _upgrader = new Netv2FwUpgrader(this);
            _chMemWrManager = new ChMemWrRd(this, WDevice._grCount, WDevice._chCount, FREQ_BASE_UNIT_HZ, _endianess);

            // Mem id remap
            _memIdAdRemap.Add(MemID.FW, 0x00);
            _memIdAdRemap.Add(MemID.CH_MEM_FACTORY_00, 0x01);
            _memIdAdRemap.Add(MemID.CH_MEM_PANASONIC_00, 0x02);
            _memIdAdRemap.Add(MemID.CH_NAMES_EXP, 0x03);
        }

        /// <summary>
        /// Handles the messages received from the transmitter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RxMsg(Object sender, MsgEventArgs e)
        {
            // The `as` cast gives null for a message that is not a WBMsg. The first member access
            // then throws a NullReferenceException, a SystemException, which the catch below only
            // traces.
            WBMsg msg = e.Message as WBMsg;

            try
            {
                // Only OK replies are dispatched by command. Any other response code goes to the
                // error branch, which raises OnError or drops the reply.
                if (msg.ResponseCode == WBMsg.RespCode.OK)
                {
                    switch (msg.Command)
                    {
                        // These commands end exactly like the default case and are handed to the
                        // base handler unchanged.
                        case WBMsg.CMD.ADDR:
                        case WBMsg.CMD.SCANNER:
                        case WBMsg.CMD.LOCKKEY:
                        case WBMsg.CMD.SIGNAL_QUALITY:
                        case WBMsg.CMD.PILOT:
                        case WBMsg.CMD.PRODCODE:
                        case WBMsg.CMD.HEADER_GAIN:
                        case WBMsg.CMD.SIGNAL_CLIP:

                        case WBMsg.CMD.RD_CH_NAME_EXP_TABLE:
                        case WBMsg.CMD.WR_CH_NAME_EXP_TABLE:
                            base.RxMsg(sender, e);
                            break;

                        case WBMsg.CMD.VERSIONS:
                            // The payload holds three 4-byte groups. Each version takes bytes 2, 1
                            // and 0 of its group as major, minor and build, and byte 3 is unused.
                            // Example: bytes 05 02 01 xx give 1.2.5. Any other size is ignored
                            // silently, with no change event.
                            if (msg.PayloadSize == 12)
                            {
                                _verProd = new Version(msg.Payload[2], msg.Payload[1], msg.Payload[0]);
                                _verMicro = new Version(msg.Payload[6], msg.Payload[5], msg.Payload[4]);
                                _verDsp = new Version(msg.Payload[10], msg.Payload[9], msg.Payload[8]);

                                // Raised once, after all three versions are stored, so listeners
                                // see a consistent set.
                                OnDataChanged(msg);
                            }

                            break;

                        case WBMsg.CMD.BOOTLOADER:
                            // Payload[0] is the bootloader sub-command. 0x02 to 0x04 go to the
                            // upgrader only while an upgrade runs, and otherwise reach the base
                            // handler like every other sub-command.
                            switch (msg.Payload[0])
                            {
                                case 0x02:
                                case 0x03:
                                case 0x04:
                                    if (_upgrader.Running == true)
                                    {
                                        _upgrader.RxMsg(msg);
                                        return;
                                    }

                                    base.RxMsg(sender, e);
                                    break;
                                default:
                                    base.RxMsg(sender, e);
                                    break;
                            }
                            break;

                        case WBMsg.CMD.MEMCHANNEL:
                        case WBMsg.CMD.MEMGROUP:
                            // Channel and group memory replies never reach the base handler. The
                            // helper alone tracks read and write progress.
                            _chMemWrManager.RxMsg(msg);
                            break;

                        case WBMsg.CMD.DEBUG:
                            // Checks the size before reading Payload[0] so that an empty DEBUG
                            // reply is ignored instead of throwing.
                            if (msg.PayloadSize > 0)
                                switch (msg.Payload[0])
                                {
                                    case 0x03:
                                        // Parsing starts at offset 1 to skip the sub-command byte,
                                        // and uses the device's big-endian setting.
                                        _pllSetup = PllSetup.CreateFromPayload(msg.Payload, 1, _endianess);
                                        break;
                                }

                            break;

                        default:
                            base.RxMsg(sender, e);
                            break;
                    }
                }
                else // local error
                {
                    switch (msg.Command)
                    {
                        // A failed MEMCHANNEL reply is dropped here with no OnError call.
                        case WBMsg.CMD.MEMCHANNEL:
                            break;

                        case WBMsg.CMD.DEBUG:
                        case WBMsg.CMD.WRITE_MEM:
                        case WBMsg.CMD.MEMORY_RAW_READ:
                            // These error replies carry Payload[0] into OnError. An empty payload
                            // throws here and ends in the catch block instead.
                            OnError(msg.Command, msg.Payload[0], msg.ResponseCode);
                            break;

                        default:
                            OnError(msg.Command, msg.ResponseCode);
                            break;
                    }
                }
            }
            catch (SystemException e1)
            {
                Trace.WriteLine("Exception on MPR30-ENG.RxMsg: " + e1.Message);
            }
        }

        # region IUpgradable

        /// <summary>
        /// Explicit interface members, reachable only through an IUpgradable reference. Handlers
        /// attach directly to the upgrader's event, so it is the upgrader that raises Done.
        /// </summary>
        event ActivityDoneEventHandler IUpgradable.Done
        {
            add { _upgrader.Done += value; }
            remove { _upgrader.Done -= value; }
        }

        /// <summary>
        /// While this upgrade runs, the upgrader's Running flag diverts bootloader replies 0x02 to
        /// 0x04 to it in RxMsg.
        /// </summary>
        void IUpgradable.FwUpgrade(string fileName, WrMemFile fileType, bool check)
        {
            _upgrader.FwUpgrade(fileName, fileType, check);
        }

        # endregion

        # region IChMemManager

        /// <summary>
        /// Read completion maps to the helper's AllChMemRead event, and write completion below maps
        /// to AllChMemWritten.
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

        /// <summary>
        /// The verify and name-table flags pass through unchanged. The helper receives the
        /// MEMCHANNEL and MEMGROUP replies that this operation produces.
        /// </summary>
        void IChMemManager.WriteChMem(ChMem chMem, bool verify, bool writeChNameExp)
        {
            _chMemWrManager.WriteChMem(chMem, verify, writeChNameExp);
        }

        void IChMemManager.ReadChMem(bool readChnameExp)
        {
            _chMemWrManager.ReadChMem(readChnameExp);
        }

        /// <summary>
        /// Both name-table members always throw a SystemException, so callers of IChMemManager must
        /// not rely on them for this device.
        /// </summary>
        void IChMemManager.ReadChNamesExp()
        {
            throw new SystemException("This device doesn't support channels name data table.");
        }

        void IChMemManager.WriteChNamesExp(System.Collections.Generic.Dictionary<int, ChMem.ChNameExp> chNamesExp)
        {
            throw new SystemException("This device doesn't support channels name data table.");
        }

        /// <summary>
        /// Returns the object held by the channel-memory helper, so it reflects whatever the helper
        /// last read or was given.
        /// </summary>
        ChMem IChMemManager.ChMem
        {
            get { return _chMemWrManager.ChMem; }
        }

        # endregion

        /// <summary>
        /// Null until a 12-byte VERSIONS reply has been handled; MicroVersion and DspVersion behave
        /// the same way.
        /// </summary>
        public Version ProdVersion
        {
            get { return _verProd; }
        }

        public Version MicroVersion
        {
            get { return _verMicro; }
        }

        public Version DspVersion
        {
            get { return _verDsp; }
        }

        /// <summary>
        /// Stays null until a DEBUG reply with sub-command 0x03 arrives.
        /// </summary>
        public PllSetup PllSetup
        {
            get { return _pllSetup; }
        }
    }
}
