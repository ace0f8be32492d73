/*
 * Event data for a device response: the address, command, raw sub-command byte, response code and
 * an optional payload. The constructor sets all of them once through private setters.
 */
using System;
namespace Norberio.DevComm
{	
	public class WBMsgResponseEventArgs : EventArgs
	{
    private byte _address;
    private WBMsg.CMD _command;
    private byte _subCmd;
    private WBMsg.RespCode _errorCode;
    private byte[] _payload;

    public byte Address
    {
      get { return _address; }
      private set { _address = value; }
    }

    public WBMsg.CMD Command
    {
      get { return _command; }
      private set { _command = value; }
    }

    public byte SubCommand
    {
      get { return _subCmd; }
      private set { _subCmd = value; }
    }

    public WBMsg.RespCode ErrorCode
    {
      get { return _errorCode; }
      private set { _errorCode = value; }
    }

    public byte[] Payload
    {
      get { return _payload; }
      private set { _payload = value; }
    }

    /// <summary>
    /// Shorter form for responses without data; it chains to the full constructor with a null
    /// payload.
    /// </summary>
    public WBMsgResponseEventArgs(byte ad, WBMsg.CMD cmd, byte subCmd, WBMsg.RespCode code) : this(ad, cmd, subCmd, code, null)
    {}
    public WBMsgResponseEventArgs(byte ad, WBMsg.CMD cmd, byte subCmd, WBMsg.RespCode code, byte[] payload)
		{
      Address = ad;
      Command = cmd;
      SubCommand = subCmd;
      ErrorCode = code;
      // Stores a reference to the caller's array, not a copy, so later changes to that array show
      // through Payload.
      Payload = payload;
		}
	}
}
