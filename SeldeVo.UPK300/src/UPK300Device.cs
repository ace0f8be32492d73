/*
 * Drives a UPK300 device through a shared CommMgr, whose protocol the constructor sets before it
 * subscribes to the manager's transmit, receive and timeout events. The SendCmd methods wrap a
 * command byte and optional payload in a Upk300Pkt and pass it to the manager. Replies whose last
 * byte is ACK are dispatched on the command byte at Data[1]: ID replies are parsed and cached, IR
 * timeout replies are converted to milliseconds, and both raise DataChanged, while IR replies are
 * decoded and raised as RxByMe when decoding succeeds. A reply ending in TIMEOUT asks the manager
 * to resend, and Timeout fires only when no resend happens.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Norberio.DevComm;

namespace SeldeVo.UPK300
{
  /// <summary>
  /// Provides a managed interface to the UPK300 device
  /// </summary>
  public class UPK300Device : ITransmitterDevice
  {
    #region Types

    /// <summary>
    /// Each value is both the command byte sent in a request and the value matched against Data[1]
    /// of a reply; reading and writing the IR timeout use separate codes.
    /// </summary>
    public enum CMD
    {
      ID = 0x49,
      IR = 0x3D,
      IRSPEED_R = 0x54,
      IRSPEED_W = 0xD4,
    }

    public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);

    public class DataChangedEventArgs : EventArgs
    {
      private CMD _cmd;

      public DataChangedEventArgs(CMD cmd)
      {
        _cmd = cmd;
      }

      public CMD Command { get { return _cmd; } }
    }

    public class ID
    {
      private string _model;
      private string _optHW;
      private string _revHW;
      private string _ver;
      private string _optFW;
      private string _revDHW;
      private string _build;

      /// <summary>
      /// Fields sit at fixed offsets: bytes 2 to 8 are the model, 9 and 15 are single-byte options,
      /// 10 and 11 are the hardware revision, 12 to 14 the version, and 16 and 17 are one byte
      /// each, so data shorter than 18 bytes makes GetString throw.
      /// </summary>
      public ID(byte[] data)
      {
        _model = Encoding.ASCII.GetString(data, 2, 7);
        _optHW = Encoding.ASCII.GetString(data, 9, 1);
        _revHW = Encoding.ASCII.GetString(data, 10, 2);
        _ver = Encoding.ASCII.GetString(data, 12, 3);
        _optFW = Encoding.ASCII.GetString(data, 15, 1);
        _revDHW = Encoding.ASCII.GetString(data, 16, 1);
        _build = Encoding.ASCII.GetString(data, 17, 1);
      }

      public string Model { get { return _model; } }
      public string OptHW { get { return _optHW; } }
      public string RevHW { get { return _revHW; } }
      public string Ver { get { return _ver; } }
      public string OptFW { get { return _optFW; } }
      public string RevDHW { get { return _revDHW; } }
      public string Build { get { return _build; } }
    }

    #endregion

    #region Variables

    /// <summary>
    /// Private backing delegates for the public events below; a null field means no subscribers,
    /// which each raise helper checks before invoking.
    /// </summary>
    event DataChangedEventHandler _DataChanged = null;
    event WBMsgEventHandler _TxMsg = null;
    event WBMsgEventHandler _RxMsg = null;
    event EventHandler _Timeout = null;
    event WBMsgEventHandler _RxByMe = null;

    CommMgr _commMgr;
    ID _id;
    /// <summary>
    /// Stays 0 until an IRSPEED_R reply has been handled.
    /// </summary>
    int _irTimeoutMS;

    #endregion

    #region Constructor

    public UPK300Device(CommMgr commMgr)
    {
      _commMgr = commMgr;
      _commMgr.CommProtocol = CommMgr.Protocol.UPK300;

      _commMgr.TxMsg += OnCommMgr_TxMsg;
      _commMgr.RxMsg += OnCommMgr_RxMsg;
      _commMgr.Timeout += OnCommMgr_Timeout;
    }

    #endregion

    public void SendCmd_ReadID()
    {
      _commMgr.SendMsg(Upk300Pkt.Create((byte)CMD.ID, null));
    }

    public void SendCmd_ReadIrTimeout()
    {
      _commMgr.SendMsg(Upk300Pkt.Create((byte)CMD.IRSPEED_R, null));
    }

    public void SendCmd_WriteIrTimeout(int ms)
    {
      byte[] data = new byte[1];
      // Integer division drops the remainder, so 250 ms sends 2, which a later read reports as 200
      // ms.
      data[0] = (byte)(ms / 100);
      _commMgr.SendMsg(Upk300Pkt.Create((byte)CMD.IRSPEED_W, data));
    }

    public void SendCmd_Ir(Msg msg)
    {
      // SendByMe also ends here; Msg objects that are not WBMsg reach Encode as null through the
      // as cast.
      _commMgr.SendMsg(Upk300Pkt.Encode(msg as WBMsg));
    }

    /// <summary>
    /// Called when a response message is received
    /// </summary>
    private void OnCommMgr_RxMsg(object sender, MsgEventArgs e)
    {
      Upk300Pkt m = e.Message as Upk300Pkt;

      // The last byte of every reply carries the status, so it is checked before the payload is
      // read.
      if (m.Data[m.Data.Length - 1] == Upk300Pkt.ACK)
      {
        switch ((CMD)m.Data[1])
        {
          case CMD.ID:
            _id = new ID(m.Data);
            OnDataChanged(CMD.ID);
            break;

          case CMD.IRSPEED_R:
            // The device counts in 100 ms steps, as SendCmd_WriteIrTimeout sends them.
            _irTimeoutMS = m.Data[2] * 100;
            OnDataChanged(CMD.IRSPEED_R);
            break;

          case CMD.IR:
            // Decode is given the raw reply bytes and their full length; a null result raises no
            // RxByMe.
            WBMsg wbMsg = Upk300Pkt.Decode(e.Message.Data, e.Message.Data.Length);
            if (wbMsg != null)
            {
              OnRxByMe(wbMsg);
            }
            break;
        }
        // Raised for every ACK reply, unknown command bytes included, and only after DeviceID or
        // IRTimeoutMS has been updated.
        OnRxMsg(e);
      }
      else if (m.Data[m.Data.Length - 1] == Upk300Pkt.TIMEOUT) // NAK
      {
        // False means the manager did not resend, so the failure is reported as a timeout; status
        // bytes other than ACK and TIMEOUT are ignored.
        if (_commMgr.ResendLastMsg() == false)
        {
          OnTimeout();
        }
      }
    }

    private void OnCommMgr_TxMsg(object sender, MsgEventArgs e)
    {
      if (_TxMsg != null)
      {
        // Forwards the manager's event with this device as sender.
        _TxMsg(this, e);
      }
    }

    /// <summary>
    /// Called if a message timeout occurrs.
    /// </summary>
    private void OnCommMgr_Timeout(object sender, MsgEventArgs e)
    {
      // A timeout from the manager is reported the same way as a TIMEOUT reply that could not be
      // resent.
      OnTimeout();
    }


    protected void OnDataChanged(CMD cmd)
    {
      if (_DataChanged != null)
      {
        _DataChanged(this, new DataChangedEventArgs(cmd));
      }
    }

    protected void OnTimeout()
    {
      if (_Timeout != null)
      {
        _Timeout(this, EventArgs.Empty);
      }
    }

    private void OnRxMsg(MsgEventArgs e)
    {
      if (_RxMsg != null)
      {
        _RxMsg(this, e);
      }
    }

    protected void OnRxByMe(Msg msg)
    {
      if (_RxByMe != null)
      {
        _RxByMe(this, new MsgEventArgs(msg));
      }
    }

    #region Public

    public event DataChangedEventHandler DataChanged
    {
      // Delegate.Combine appends the handler; removing one that was never added leaves the list
      // unchanged.
      add { _DataChanged = (DataChangedEventHandler)Delegate.Combine(_DataChanged, value); }
      remove { _DataChanged = (DataChangedEventHandler)Delegate.Remove(_DataChanged, value); }
    }

    public event WBMsgEventHandler TxMsg
    {
      add { _TxMsg = (WBMsgEventHandler)Delegate.Combine(_TxMsg, value); }
      remove { _TxMsg = (WBMsgEventHandler)Delegate.Remove(_TxMsg, value); }
    }

    public event WBMsgEventHandler RxMsg
    {
      add { _RxMsg = (WBMsgEventHandler)Delegate.Combine(_RxMsg, value); }
      remove { _RxMsg = (WBMsgEventHandler)Delegate.Remove(_RxMsg, value); }
    }

    public event EventHandler Timeout
    {
      add { _Timeout = (EventHandler)Delegate.Combine(_Timeout, value); }
      remove { _Timeout = (EventHandler)Delegate.Remove(_Timeout, value); }
    }

    public event WBMsgEventHandler RxByMe
    {
      add { _RxByMe = (WBMsgEventHandler)Delegate.Combine(_RxByMe, value); }
      remove { _RxByMe = (WBMsgEventHandler)Delegate.Remove(_RxByMe, value); }
    }

    public CommMgr.Protocol Protocol
    {
      // Constant, matching the protocol the constructor assigns to the manager.
      get { return CommMgr.Protocol.UPK300; }
    }

    public void SendByMe(Msg msg)
    {
      SendCmd_Ir(msg);
    }

    public bool ResendLastMsg()
    {
      return _commMgr.ResendLastMsg();
    }

    public ID DeviceID
    {
      // Null until the first ID reply with ACK has been handled.
      get { return _id; }
    }

    public int IRTimeoutMS
    {
      get { return _irTimeoutMS; }
    }

    #endregion
  }
}
