/*
 * Wraps WBMsg bytes in a start/command/end frame and unwraps them. Encode uses the IR command with
 * a length byte. Create builds a frame with any command byte and a payload but no length byte.
 * Decode accepts IR frames whose trailing byte is ACK or EOP and checks the contents through
 * WBMsg.CreateFromStream.
 */
namespace Norberio.DevComm
{
  public class Upk300Pkt : Msg
  {
    public enum CMD : byte
    {
      ID 		= 0x49, // 'I'
      IR		= 0x3D 	// '='
    }
    
    private const byte START_PACKET	= 0x55;
    public const byte TIMEOUT	= 0x15;
    private const byte EOP		= 0x04;
    public const byte ACK			= 0x06;
    
    public Upk300Pkt(int size)
		{
			_data = new byte[size];
		}
		
		public Upk300Pkt(byte[] stream, int size)
		{
			_data = new byte[size];
			for(int i = 0; i < size; i++)
			  _data[i] = stream[i];
		}
		
    public Upk300Pkt(byte size, byte cmd, byte[] payload) : this(size)
    {
      _data[0] = START_PACKET;
      _data[1] = cmd;

      if(payload != null)
			  for(int i = 0; i < payload.Length; i++)
          _data[2 + i] = payload[i];
			
      // Create sizes the array at the payload length plus 3, so EOP lands right after the payload;
      // for example, 2 payload bytes give 0x55, cmd, p0, p1, 0x04.
      _data[size-1] = EOP;
    }

    /// <summary>
    /// Layout is START, IR, length, the message bytes, then EOP. The array holds size+4 bytes, so
    /// the last byte is the EOP at 3+size. For a 7-byte
    /// message that is 11 bytes.
    /// </summary>
    public static Upk300Pkt Encode(WBMsg msg)
    {
      byte size = msg.Size;
      Upk300Pkt packet = new Upk300Pkt(size + 4);
			
      packet._data[0] = START_PACKET;
      packet._data[1] = (byte)CMD.IR;
			packet._data[2] = size;
      
			for(int i = 0; i < size; i++) 
				packet._data[3+i] = msg.Data[i];
      
      packet._data[3+size] = EOP;
      return packet;
    }
    
    public static WBMsg Decode(byte[] data, int size)
    { 
			WBMsg wbMsg = null;
			
			if(size > 4)
			{
				if(data[0] == START_PACKET && data[1] == (byte)CMD.IR)
				{
					int wbMsgSize = data[2];
					
					// With wbMsgSize 7 and size 11, index 10 must hold ACK or EOP, and the length
					// byte must keep that index inside both size and the array.
					if(size != 0 && 3 + wbMsgSize < size && 3 + wbMsgSize < data.Length && (data[3 + wbMsgSize] == ACK || data[3+wbMsgSize] == EOP))
				  {
					  byte[] stream = new byte[wbMsgSize];
					  
					  for(int i = 0; i < wbMsgSize; i++)
						  stream[i] = data[3+i];
					  
					  wbMsg = WBMsg.CreateFromStream(stream, wbMsgSize);
					}
				}
			}
      
      return wbMsg;
    }
		
    public static Upk300Pkt Create(byte cmd, byte[] payload)
    {
      byte size = 3;
      
      if(payload != null)
        size += (byte)payload.Length;
      
      return new Upk300Pkt(size, cmd, payload);
    }
  }
}
