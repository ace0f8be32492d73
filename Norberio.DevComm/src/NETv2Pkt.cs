/*
 * Frames WBMsg bytes for a serial byte stream and recovers them from it. Encode brackets the
 * message with begin and end markers and escapes any marker byte inside it. Decode is a state
 * machine whose state, buffer and escape flag persist between calls, so a frame split across reads
 * is rebuilt on the same instance. Each finished frame goes to WBMsg.CreateFromStream, and frames
 * that method rejects are dropped.
 */
namespace Norberio.DevComm
{
  public class NETv2Pkt: Msg
  {
    private enum DecodeStatus
    {
      IDLE,
      RX
    }
    
    private const byte WP_BOF	= 0xC0;
    private const byte WP_EOF	= 0xC1;
    private const byte WP_ESC	= 0x7D;
    private const byte WP_XOR	= 0x20;
    
    private const int PKT_MAX_SIZE = 128;
    private byte  _size;
    private byte[] _rxData;
    private int   _rxIdx;
    private DecodeStatus _decStatus;
    private bool _bByteStuffing;
    
    public NETv2Pkt()
    {
      _data = new byte[PKT_MAX_SIZE];
      _rxData = new byte[PKT_MAX_SIZE];
      _rxIdx = 0;
      _decStatus = DecodeStatus.IDLE;
    }

    public static NETv2Pkt Encode(WBMsg msg)
    {
      NETv2Pkt packet = new NETv2Pkt();
      
      packet._data[0] = WP_BOF;
      byte idx = 1;
      
      byte b;
      
      for(int i = 0; i < msg.Size; ++i)
      {
        b = msg.Data[i];
        switch(b)
        {
          case WP_ESC:
          case WP_BOF:
          case WP_EOF:
            // A marker byte inside the message becomes an escape byte followed by the byte XOR
            // 0x20; for example, 0xC0 is sent as 0x7D 0xE0.
            packet._data[idx++] = WP_ESC;
            b ^= WP_XOR;
            packet._data[idx++] = b;
            break;
          default:
            packet._data[idx++] = b;
            break;
        }
      }
      
      packet._data[idx++] = WP_EOF;
      // Size reports this framed length rather than the 128-byte buffer length, so ToString shows
      // only the frame.
      packet._size = idx;
      
      return packet;
    }
    
		public WBMsg Decode(byte[] data, int size, ref int start)
		{
      bool exit = true;
      WBMsg msg = null;
      int i;
      
      // The loop stops after the iteration that completes a message, but the increment still runs
      // first, so start ends just past the end marker, or at size if no message finished.
      for(i = start; (i < size) && exit; ++i)
      {
        byte b = data[i];
        
        switch(_decStatus)
        {
          case DecodeStatus.IDLE:
            if (b == WP_BOF)
            {
              _rxIdx = 0;
              _bByteStuffing = false;
              _decStatus = DecodeStatus.RX;
            }
            break;
          
          case DecodeStatus.RX:
            
            // don't store WP_BOF and WP_EOF
            switch(b)
            {
              // A begin marker in the middle of a frame discards the partial frame and starts a
              // new one.
              case WP_BOF:
                _rxIdx = 0;
                _bByteStuffing = false;
                break;
              
              case WP_EOF:
                // complete packet
                msg = WBMsg.CreateFromStream(_rxData, _rxIdx);
                
                _decStatus = DecodeStatus.IDLE;
                
                if (msg != null)
                {
                  exit = false;
                }
                break;
                
              default:
                if (ByteStuffed(ref b))
                {
                  if (_rxIdx < PKT_MAX_SIZE)
                  {
                    _rxData[_rxIdx++] = b;
                  }
                  else
                  {
                    // A frame longer than the buffer is abandoned, and bytes are ignored until the
                    // next begin marker.
                    _decStatus = DecodeStatus.IDLE;
                  }
                }
                break;
            }
            break;
        }
      }
      
      start = i;
      
      return msg;
    }
    
		public WBMsg Decode(byte[] data, int size)
		{
      int i = 0;
      
      return Decode(data, size, ref i);
    }    
    
    /// <summary>
    /// Returns false for an escape marker, which is not stored. Otherwise returns true and unmasks
    /// the byte if an escape came before it; for example, 0x7D then 0xE1 yields 0xC1.
    /// </summary>
    private bool ByteStuffed(ref byte data)
    {
			bool check = true;
			
      if (_bByteStuffing == false)
      {
        if (data == WP_ESC)
        {
          _bByteStuffing = true;
          check = false;
        }
      }
      else
      {
        data = (byte)( data ^ WP_XOR );
        _bByteStuffing = false;
        check = true;
      }
      
      return check;
    }
    
    public override byte Size
    {
      get { return _size; }
    }
  }
}
