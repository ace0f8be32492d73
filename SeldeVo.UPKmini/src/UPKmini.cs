/*
 * Wraps a transmitter as a device: it subscribes to the transmitter's received and sent messages,
 * sorts each received reply by command and response code, and re-raises the results through its
 * own events. Raw by-me packets go to RxMsg and RxByMe listeners, with the leading sub-command
 * byte stripped; a CRC failure triggers a resend through the transmitter, or Timeout if the resend
 * fails. Other OK replies either update local state (IR timeout, versions) or go to the base
 * device handler, and bootloader data replies go to the firmware upgrader while it runs. Outgoing
 * commands put a sub-command byte before their data and send it as CMD_ACT_OR_BYME to address _ad.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using Norberio.DevComm;

namespace SeldeVo.UPKmini
{
    public class UPKmini : WDevice, IUpgradable, ITransmitterDevice
    {
        #region Members
        /// <summary>
        /// Backing delegates for the four events below; the On* methods invoke them with this
        /// device as sender.
        /// </summary>
        WBMsgEventHandler _byMe = null;
        WBMsgEventHandler _txMsg = null;
        WBMsgEventHandler _rxMsg = null;
        EventHandler _timeout = null;

        /// <summary>
        /// Filled only from an 8-byte CMD_VERSION reply; null until one arrives.
        /// </summary>
        Version _verProd;
        Version _verMicro;
        /// <summary>
        /// Destination address for every command this class sends; the constructor sets it to 0.
        /// </summary>
        byte _ad;

        /// <summary>
        /// Created in the constructor and given this device; all IUpgradable calls and Done
        /// subscriptions are forwarded to it.
        /// </summary>
        Netv2FwUpgrader _upgrader;

        /// <summary>
        /// Last value read from a NET_TIMEOUT reply; 0 until one arrives.
        /// </summary>
        ushort _irTimeout;
        #endregion

        #region events
        public event WBMsgEventHandler RxByMe
        {
            add
            {
                // Lock-free subscribe: if another thread swaps the field between the read and
                // CompareExchange, the returned value differs and the loop retries on the fresh
                // list. The other accessors below follow the same pattern.
                WBMsgEventHandler eh = _byMe;
                WBMsgEventHandler eh2;
                do
                {
                    eh2 = eh;
                    WBMsgEventHandler eh3 = (WBMsgEventHandler)Delegate.Combine(eh2, value);
                    eh = Interlocked.CompareExchange<WBMsgEventHandler>(ref _byMe, eh3, eh2);
                } while (eh != eh2);
            }
            remove
            {
                WBMsgEventHandler eh = _byMe;
                WBMsgEventHandler eh2;
                do
                {
                    eh2 = eh;
                    WBMsgEventHandler eh3 = (WBMsgEventHandler)Delegate.Remove(eh2, value);
                    eh = Interlocked.CompareExchange<WBMsgEventHandler>(ref _byMe, eh3, eh2);
                } while (eh != eh2);
            }
        }

        public event WBMsgEventHandler TxMsg
        {
            add
            {
                WBMsgEventHandler eh = _txMsg;
                WBMsgEventHandler eh2;
                do
                {
                    eh2 = eh;
                    WBMsgEventHandler eh3 = (WBMsgEventHandler)Delegate.Combine(eh2, value);
                    eh = Interlocked.CompareExchange<WBMsgEventHandler>(ref _txMsg, eh3, eh2);
                } while (eh != eh2);
            }
            remove
            {
                WBMsgEventHandler eh = _txMsg;
                WBMsgEventHandler eh2;
                do
                {
                    eh2 = eh;
                    WBMsgEventHandler eh3 = (WBMsgEventHandler)Delegate.Remove(eh2, value);
                    eh = Interlocked.CompareExchange<WBMsgEventHandler>(ref _txMsg, eh3, eh2);
                } while (eh != eh2);
            }
        }

        public event WBMsgEventHandler RxMsg
        {
            add
            {
                WBMsgEventHandler eh = _rxMsg;
                WBMsgEventHandler eh2;
                do
                {
                    eh2 = eh;
                    WBMsgEventHandler eh3 = (WBMsgEventHandler)Delegate.Combine(eh2, value);
                    eh = Interlocked.CompareExchange<WBMsgEventHandler>(ref _rxMsg, eh3, eh2);
                } while (eh != eh2);
            }
            remove
            {
                WBMsgEventHandler eh = _rxMsg;
                WBMsgEventHandler eh2;
                do
                {
                    eh2 = eh;
                    WBMsgEventHandler eh3 = (WBMsgEventHandler)Delegate.Remove(eh2, value);
                    eh = Interlocked.CompareExchange<WBMsgEventHandler>(ref _rxMsg, eh3, eh2);
                } while (eh != eh2);
            }
        }



        public event EventHandler Timeout
        {
            add
            {
                EventHandler eh = _timeout;
                EventHandler eh2;
                do
                {
                    eh2 = eh;
                    EventHandler eh3 = (EventHandler)Delegate.Combine(eh2, value);
                    eh = Interlocked.CompareExchange<EventHandler>(ref _timeout, eh3, eh2);
                } while (eh != eh2);
            }
            remove
            {
                EventHandler eh = _timeout;
                EventHandler eh2;
                do
                {
                    eh2 = eh;
                    EventHandler eh3 = (EventHandler)Delegate.Remove(eh2, value);
                    eh = Interlocked.CompareExchange<EventHandler>(ref _timeout, eh3, eh2);
                } while (eh != eh2);
            }
        }
        #endregion

        public UPKmini(ITransmitterDevice transmitter)
            : base(transmitter, 0,
            new DeviceMemory(0x1900, 0x80, WDevice.MemType.IntFlash, 0x80, true),
            new DeviceMemory(0x4400, 0x7000, WDevice.MemType.IntFlash, 0x200, true),
            new DeviceMemory(0x10000, 0x14400, WDevice.MemType.IntFlash, 0x200, true))
        {
            // Without a transmitter no replies reach RxMessage and no sent messages are re-raised.
            if (_transmitter != null)
            {
                // Intercept all message so we can parse them
                _transmitter.RxByMe += new WBMsgEventHandler(RxMessage);
                // Sent messages are re-raised through TxMsg with this device as sender.
                _transmitter.TxMsg += new WBMsgEventHandler(OnTransmitter_TxMsg);
            }

            _ad = 0;

            _upgrader = new Netv2FwUpgrader(this);

            _memIdAdRemap.Add(MemID.INFO2, 0x00);
        }

        void OnTransmitter_TxMsg(object sender, MsgEventArgs e)
        {
            if (_txMsg != null)
                _txMsg(this, e);
        }

        #region RF interface

        /// <summary>
        /// A message that is not a WBMsg leaves msg null, and the first property access throws a
        /// NullReferenceException, which is a SystemException and ends in the catch below, as do
        /// payload index errors.
        /// </summary>
        public void RxMessage(object sender, MsgEventArgs e)
        {
            WBMsg msg = e.Message as WBMsg;
            try
            {
                // Checked before the response code, so raw packets with any code, including
                // INVALID_CRC, reach OnRxByMe, which deals with the CRC case itself.
                if ((msg.Command == WBMsg.CMD.CMD_ACT_OR_BYME) && (msg.SubCommand == WBMsg.SubCmd.NET_RAW))
                {
                    OnRxMsg(e);
                    OnRxByMe(e.Message);
                    return;
                }
                if (msg.ResponseCode == WBMsg.RespCode.OK)
                {
                    switch (msg.Command)
                    {
                        // These commands need no local parsing and go straight to the base device
                        // handler.
                        case WBMsg.CMD.OPEN:            // 0 READ
                        case WBMsg.CMD.CLOSE:           // 1 WRITE
                        case WBMsg.CMD.ID:              // 2 CONFIG_RD
                        case WBMsg.CMD.SERIAL:          // 3 CONFIG_WR
                        case WBMsg.CMD.WHO:             // 4 PERMIT_WR
                        case WBMsg.CMD.PASSWD:          // 5 LOCK_RD
                        case WBMsg.CMD.BOOTVER:         // 7 PING
                        case WBMsg.CMD.ECHO:            // 8 FACTORY_OP
                        case WBMsg.CMD.EVENTS:          // 14 AES_SK
                        case WBMsg.CMD.ERRORS:          // 15 ENCRYPT
                            base.RxMsg(sender, e);
                            break;

                        case WBMsg.CMD.CMD_ACT_OR_BYME:
                            if (msg.SubCommand == WBMsg.SubCmd.NET_TIMEOUT)
                                _irTimeout = BitConverter.ToUInt16(msg.Payload, 1);
                            break;

                        case WBMsg.CMD.CMD_VERSION:
                            // Replies of any other size are ignored. Version(major, minor):
                            // Payload[2]=1 and Payload[1]=3 give product version 1.3; the micro
                            // version comes from bytes 6 and 5 the same way.
                            if (msg.PayloadSize  == 0x08)
                            {
                                _verProd = new Version(msg.Payload[0x02], msg.Payload[0x01]);
                                _verMicro = new Version(msg.Payload[0x06], msg.Payload[0x05]);

                                // Set before OnDataChanged so listeners already see the new
                                // version.
                                _appVersion = _verProd;
                                OnDataChanged(msg);
                            }
                            break;

                        case WBMsg.CMD.BOOTLOADER:
                            // The first payload byte selects the bootloader reply type; types 2 to
                            // 4 reach the upgrader only while it runs, otherwise the base handler
                            // gets them.
                            switch (msg.Payload[0x00])
                            {
                                case 0x02:  // FW UPGRADE REQUEST FW DATA
                                case 0x03:
                                case 0x04:
                                    if (_upgrader.Running)
                                        _upgrader.RxMsg(msg);
                                    else
                                        base.RxMsg(sender, e);
                                    break;

                                default:
                                    base.RxMsg(sender, e);
                                    break;
                            }
                            break;
                    }
                }
                else
                {
                    switch (msg.Command)
                    {
                        // For these commands the first payload byte is reported with the error as
                        // well; an empty payload throws and is only traced.
                        case WBMsg.CMD.CMD_ACT_OR_BYME:
                        case WBMsg.CMD.CMD_ADVANCED_OP:
                        case WBMsg.CMD.CMD_CUSTOM_SETTINGS:
                        case WBMsg.CMD.CMD_INVALID:
                            OnError(msg.Command, msg.Payload[0x00], msg.ResponseCode);
                            break;

                        default:
                            OnError(msg.Command, msg.ResponseCode);
                            break;
                    }
                }
            }
            catch (SystemException ex)
            {
                // Failures raise no event; they only produce a trace line.
                Trace.WriteLine("Exception on UPKmini.RxMsg: " + ex.Message);
            }
        }

        void OnCommMgr_TxMsg(object sender, MsgEventArgs e)
        {
            if (_txMsg != null)
                _txMsg(this, e);
        }
        #endregion

        #region IUpgradable Members
        /// <summary>
        /// Subscribers attach straight to the upgrader, so completion is reported by it.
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

        public void SendCmd_WriteIrTimeout(ushort ms)
        {
            // Three bytes: sub-command 5, then the value. On a little-endian host, 1000 ms goes
            // out as 05 E8 03, or 05 03 E8 for a big-endian device.
            byte[] p = new byte[0x03];
            byte[] temp = BitConverter.GetBytes(ms);
            // The value goes out as two bytes after sub-command 5, in the device's byte order as
            // the reply is read: reversed only for a big-endian device.
            if (_endianess == Endianess.Big)
                Array.Reverse(temp);

            p[0x00] = 0x05;

            for (int i = 0; i < temp.Length; i++)
            {
                p[1 + i] = temp[i];
            }

            Send(WBMsg.Create(WBMsg.CMD.CMD_ACT_OR_BYME, _ad, p));
        }

        public void SendCmd_ReadIrTimeout()
        {
            // Same sub-command 5 with no value; IrTimeout changes only when a NET_TIMEOUT reply is
            // later handled in RxMessage.
            byte[] p = new byte[0x01];

            p[0x00] = 0x05;
            Send(WBMsg.Create(WBMsg.CMD.CMD_ACT_OR_BYME, _ad, p));
        }

        public void SendByMe(Msg msg)
        {
            // Sub-command 6 followed by the message's data bytes, so 4 data bytes give a 5-byte
            // payload.
            byte[] p = new byte[0x01 + msg.Data.Length];

            p[0x00] = 0x06;
            for (int i = 0; i < msg.Data.Length; i++)
                p[1 + i] = msg.Data[i];

            Send(WBMsg.Create(WBMsg.CMD.CMD_ACT_OR_BYME, _ad, p));
        }

        public bool ResendLastMsg()
        {
            // Its result decides in OnRxByMe whether a CRC failure is retried or raised as
            // Timeout.
            return _transmitter.ResendLastMsg(); // Resend on transmitter
        }

        protected void OnRxByMe(Msg msg)
        {
            // With no RxByMe handler the packet is dropped, and a CRC failure is not resent
            // either.
            if (_byMe != null)
            {
                WBMsg msgIn = msg as WBMsg;
                if (msgIn.ResponseCode == WBMsg.RespCode.INVALID_CRC)
                {
                    if (!ResendLastMsg())
                        OnTimeout();    // In this way we avoid the handling of retries in the high level, the high level is more suitable for exceptions
                }
                else
                {
                    WBMsg remoteMsg = null;
                    // Drops the first payload byte: a 5-byte payload yields 4 data bytes from
                    // offsets 1 to 4. A zero-size payload makes the length -1, and the array
                    // allocation throws, which RxMessage catches when it is the caller.
                    int payloadSize = msgIn.PayloadSize - 1;
                    byte[] data = new byte[payloadSize];
                    for (int i = 0; i < payloadSize; i++)
                    {
                        data[i] = msgIn.Payload[1 + i];
                    }

                    // The inner bytes are built into a WBMsg of their own, which RxByMe listeners
                    // receive.
                    remoteMsg = new WBMsg(data, payloadSize);

                    if (remoteMsg != null)
                        _byMe(this, new MsgEventArgs(remoteMsg));
                }
            }
        }

        /// <summary>
        /// Raised when a CRC failure cannot be resent.
        /// </summary>
        protected void OnTimeout()
        {
            if (_timeout != null)
                _timeout(this, EventArgs.Empty);
        }

        void OnRxMsg(MsgEventArgs e)
        {
            if (_rxMsg != null)
                _rxMsg(this, e);
        }

        /// <summary>
        /// Finds UPKmini connected to COM ports.
        /// </summary>
        /// <returns>
        /// List of COM port numbers.
        /// </returns>
        public static List<Int16> FindUPKminiConnected()
        {
            List<Int16> lst = new List<Int16>();
            List<COMPortInfo> ports = null;

            // Get COM port list
            try
            {
                // Any exception while listing ports is swallowed, and the caller gets the matches
                // found so far, possibly none.
                ports = COMPortInfo.GetCOMPortsInfo();
                if (ports.Count > 0)
                {
                    foreach (COMPortInfo port in ports)
                    {
                        // Case-sensitive substring match on the port description.
                        if (port.Description.Contains("UPKmini"))
                        {
                            lst.Add(port.COM);
                        }
                    }
                }
            }
            catch
            {
            }

            return lst;
        }
        #region Properties
        public ushort IrTimeout { get { return _irTimeout; } }

        public CommMgr.Protocol Protocol
        {
            // Fixed value; it does not depend on the transmitter.
            get { return CommMgr.Protocol.UPKmini; }
        }
        #endregion
    }
}
