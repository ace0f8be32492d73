/*
 * Declares a contract for sending Msg objects and resending the last one under a CommMgr.Protocol.
 * It raises events for transmitted messages, received messages and timeouts.
 */
using Norberio.DevComm;
using System;

namespace SeldeVo
{
    /// <summary>
    /// Interface for WDevice communications
    /// </summary>
    public interface ITransmitterDevice
    {
        #region Methods

        void SendByMe(Msg msg);
        
        bool ResendLastMsg();

        #endregion

        #region Events

        event WBMsgEventHandler TxMsg;

        event WBMsgEventHandler RxMsg;

        event EventHandler Timeout;

        event WBMsgEventHandler RxByMe;

        #endregion

        #region Props & Vars

        CommMgr.Protocol Protocol { get; }

        #endregion
    }
}
