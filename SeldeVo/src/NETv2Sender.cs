/*
 * Adapts a CommMgr to ITransmitterDevice by switching it to the NETV2 protocol and re-raising its
 * traffic as this object's events. Outgoing messages are encoded as NETv2 packets. A timeout first
 * tries a resend and raises Timeout only if that resend is refused.
 */
using System;
using System.IO.Ports;
using System.Threading;

using Norberio.DevComm;

namespace SeldeVo
{
  public class NETv2Sender : ITransmitterDevice
  {
    public event WBMsgEventHandler RxByMe = null;
    public event WBMsgEventHandler TxMsg  = null;
    public event WBMsgEventHandler RxMsg  = null;
    public event EventHandler      Timeout = null;

    private CommMgr   _commMgr;

    public NETv2Sender(CommMgr commMgr)
    {
      _commMgr = commMgr;

      // With a null CommMgr nothing is subscribed, so no events are ever raised.
      if (_commMgr != null)
      {
        _commMgr.CommProtocol = CommMgr.Protocol.NETV2;
        _commMgr.RxMsg        += new WBMsgEventHandler(OnCommMgr_RxMsg);
        _commMgr.TxMsg        += new WBMsgEventHandler(OnCommMgr_TxMsg);
        _commMgr.Timeout      += new WBMsgEventHandler(OnCommMgr_Timeout);
      }
    }



    private void OnCommMgr_RxMsg(object sender, MsgEventArgs e)
    {
      OnRxMsg(e);
      // Every received message goes to both RxMsg and RxByMe, in that order.
      OnRxByMe(e.Message);
    }

    private void OnCommMgr_TxMsg(object sender, MsgEventArgs e)
    {
      OnTxMsg(e);
    }

    private void OnCommMgr_Timeout(object sender, MsgEventArgs e)
    {
      // Timeout reaches subscribers only when CommMgr reports that it could not resend.
      if (!_commMgr.ResendLastMsg())
      {
        OnTimeout();
      }
    }



    public void SendByMe(Msg msg)
    {
      // Only a WBMsg is expected here; it is wrapped as a NETv2 packet and sent through the shared
      // CommMgr.
      NETv2Pkt pkt = NETv2Pkt.Encode(msg as WBMsg);
      _commMgr.SendMsg(pkt);
    }

    public bool ResendLastMsg()
    {
      return _commMgr.ResendLastMsg();
    }



    // Events
    protected void OnTimeout()
    {
      if (Timeout != null)
      {
        Timeout(this, EventArgs.Empty);
      }
    }

    private void OnRxMsg(MsgEventArgs e)
    {
      if (RxMsg != null)
      {
        RxMsg(this, e);
      }
    }

    private void OnTxMsg(MsgEventArgs e)
    {
      if (TxMsg != null)
      {
        TxMsg(this, e);
      }
    }

    protected void OnRxByMe(Msg msg)
    {
      if (RxByMe != null)
      {
        RxByMe(this, new MsgEventArgs(msg));
      }
    }
    public CommMgr.Protocol Protocol { get { return CommMgr.Protocol.NETV2; } }
  }
}
