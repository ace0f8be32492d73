namespace Norberio.DevComm
{
	/// <summary>
	/// Five-byte header: source, destination, token, payload size and status; the low 6 bits of
	/// status hold the response code.
	/// </summary>
	public class WBMsgHeader
	{
		public const int SIZE			= 5;
    public const int RESP_CODE_MASK = 0x3F;
    
		private byte _src;
		private byte _dest;
		private byte _token;
		private byte _size;
		private byte _status;
		
		public WBMsgHeader(byte src, byte dest, byte token, byte size, byte status)
		{
			_src = src;
			_dest = dest;
			_token = token;
			_size = size;
			_status = status;
		}
		
    public byte Source
    {
      get { return _src; }
    }
    
    public byte Dest
    {
      get { return _dest; }
    }
    
    public byte Token
    {
      get { return _token; }
    }

    public byte Size
    {
      get { return _size; }
    }

    public byte Status
    {
      get { return _status; }
    }
	}
  
  /// <summary>
  /// Wire layout is the 5 header bytes, a command byte, header.Size payload bytes, then an XOR
  /// checksum. For example, 3 payload bytes give 5+1+3+1 = 10 bytes.
  /// </summary>
  public class WBMsg : Msg
  {
    public enum RespCode 
    { 
      OK = 0x00, 
      NET_ERROR,
      NET_BUSY,
      INVALID_SIZE,
      WRONG_SIZE,
      INVALID_CRC,
      UNKNOWN_CMD,
      NOT_SUPPORTED,
      INVALID_PARAM,
      CLOSED,
      ERROR_EXEC,
      BUSY,
      RX_NOT_PRESENT,
      TIMEOUT,
      WRONG_MSG_SIZE
    };
    
    public enum CMD
    {
			OPEN				 = 0,
      CLOSE				 = 0x01,
      ID					 = 0x02,
			SERIAL			 = 0x03,
			WHO					 = 0x04,
			PASSWD     	 = 0x05, 
			APPVER			 = 0x06,
			BOOTVER     	 = 0x07,
      ECHO            = 0x08, 
      RESET           = 0x09,
      MEMORY_RAW_READ = 0x0A,

      
      STATUS				 = 0x0D,
      EVENTS				 = 0x0E,
      ERRORS				 = 0x0F,
      BOOTLOADER     	 = 0x10,
      NET						 = 0x11,
      FIRST_APP_CODE	 = 0x20,
      NAME			     = 0x20, 
      AUDIOMATRIX		   = 0x21, 
      TUNECHANNEL    	 = 0x22, 
			TUNEFREQUENCY		 = 0x23, 
			CONFIG         	 = 0x24,
			MEMCHANNEL     	 = 0x25,
      MEMGROUP    	   = 0x26, 
			DISPLAY        	 = 0x27,
			LOCK           	 = 0x28,
      DETECTOR       	 = 0x29, 
			OUTPUT      	   = 0x2A,
      MESSAGE         = 0x2B, 
			NRSYSTEM    	   = 0x2C, 
			SCAN        	   = 0x2D,
			SQUELCH     	   = 0x2E, 
			TEMP        	   = 0x2F,
			RXCONFIG    	   = 0x30,
      RXPWR       	   = 0x31, 
			COM_LEVEL    	   = 0x32,
			LINE_LEVEL  	   = 0x33,
			HPCONFIG     	   = 0x34, 
			SIG_INVERSION    = 0x35,
      LINE_MODE        = 0x36, 
			AES3_LEVEL	     = 0x37, 
			CAL_TONE    	   = 0x38, 
			PRESET     	     = 0x39, 
			FREQ_DIV 	       = 0x3A,
			DISPLAY_OFF_TIMEOUT = 0x3B,
			ANTENNA_CURRENT  = 0x3C,
			LED_MODE       	 = 0x3D,
			RF_PWR				   = 0x3E,
			READ_PWR			   = 0x3F,
			MODE         	   = 0x40,
			INT_GEN      	   = 0x41,
			AUDIO_SRC  			 = 0x42,
			INPUT_LEVEL 		 = 0x43,
			V_MONITOR   		 = 0x44,
			IP          		 = 0x45,
			PILOT_TONE    	 = 0x46, 
			EQ              = 0x47, 
			PWR_LIMIT    	   = 0x48,
			VOL_BOOST    	   = 0x49, 
			MIX          	   = 0x4A, 
			OUT_MODE     	   = 0x4B, 
			BALANCE      	   = 0x4C,
			OUT_LOAD     	   = 0x4D,
			MONO_CONFIG  	   = 0x4E,
      CLONE        	   = 0x4F, 
			SCAN_DATA    	   = 0x50, 
			HEAD_JACK    	   = 0x51, 
			MASTER_SLAVE 	   = 0x52, 
			EXT_ATT_MEAS 	   = 0x53, 
      TUNE_ATT    	   = 0x54, 
			LINK         	   = 0x55,  
			OPT_CON      	   = 0x56, 
			DATE_TIME    	   = 0x57,	 
			WORK_TIME    	   = 0x58, 
			SAVE_PARAM   	   = 0x59,
			EV_MEM           = 0x5A, 
			CH_MEM2   	   	 = 0x5B,
			UPGRADE_UPLOAD = 0x60,
			UPGRADE_DOWNLOAD = 0x61,
			ERROR = 0x62,
			MEM_WRITE = 0x63,
			BAND = 0x64,
			CMD_ACT_OR_BYME = 0x65,
			CMD_VERSION = 0x66,
			CMD_ADVANCED_OP = 0x67,
			CMD_CUSTOM_SETTINGS = 0x68,
			CMD_INVALID = 0x69,
			VERSIONS = 0x80,
			ADDR = 0x81,
			SCANNER = 0x82,
			LOCKKEY = 0x83,
			SIGNAL_QUALITY = 0x84,
			PILOT = 0x85,
			PRODCODE = 0x86,
			HEADER_GAIN = 0x87,
			SIGNAL_CLIP = 0x88,
			RD_CH_NAME_EXP_TABLE = 0x89,
			WR_CH_NAME_EXP_TABLE = 0x8A,
			WRITE_MEM = 0x8B,
			NET_SAVE_CHANNEL_CFG = 0x8C,
			NET_SET_ib_audio_out_sensitivity = 0x8D,
			NET_SET_RF_POWER = 0x8E,
			NET_SET_RF_ENABLE = 0x8F,
			NET_SET_ib_audio_mute = 0x90,
			NET_SET_RF_CHANNEL = 0x91,
			NET_SET_AUDIO_COMP_LEVEL = 0x92,
			NET_SET_AUDIO_COMP_ENABLE = 0x93,
			NET_SET_RF_IF_FILTER = 0x94,
			NET_SET_RF_FREQ = 0x95,
			NET_SET_AS2_CHANNEL = 0x96,
			INTERDATA    	   = 0xFC,
			DEBUG					   = 0xFD,
    };
		
		public enum DBG_SUB_CMD
		{
			ID									= 0x00, 	// empty 			      - Get HW ID and FW version 									 (return 4 bytes)
			SERIAL							= 0x01, 	// empty				      - Get device serial number					 (return 4 bytes)
																// 3[sub-cmd] 0x07 [status] 0x02 
			CONFIG							= 0x02,		//	empty					      - Get debug configuration   				 (return 2 bytes)
			PLL									= 0x03,		//	empty					      - Get and reset PLL                   		 (return 4 bytes)
			RF_FILTER_FREQ			= 0x04,		//	empty					      - Get pre-filter frequency             (return 2 bytes)
			RF_FILTER_MEM				= 0x05,		// 3 byte             - Get and reset memory						 			(return 2 bytes)
																// [sub-cmd][address][value]
			RF_FILTER_CTRL			= 0x06,		// 2 byte             - Get and reset transceiver registers     (return 4 bytes)
																// [sub-cmd][value]
			RSSI_MEM						= 0x07,		// 5 byte			      - Get and reset data in RSSI table     (return 4 bytes)
																// [sub-cmd][address][bitmap][value][value]
																// bitmap b0-b1 = value select 00=off 01=rssi 10=rssi_mov 11=residual	
			RSSI_CAL						= 0x08,		//	5 byte				      - Get and reset calibration value           (return 4 bytes)
																// [sub-cmd][address][bitmap][value][value]
															 
			DEV_MEM             = 0x09,   // 5 byte              - Get and reset deviation table	         (return 6 bytes)
                                // [sub-cmd][address][bitmap][value][value][uchar]

																// bitmap: b0 = enable uchar
																//				 b1 = enable value
																//				 b2 = enable value
																//				 b3 = enable reserved 
			DEV_CAL				      = 0x0A,		//	5 byte				      - Get and reset deviation calibration value (return 4 bytes)
																// [sub-cmd][address][bitmap][value][value]

			NR_ENABLED					=	0x0B, 	// 2 byte			      - Get and set DBG NR Enabled                (return 2 bytes)
																// [sub-cmd][eable]
																// enable: 0 = default  (set), 1 = custom (set), 2 = raw
																
			RSSI_DBUV						=	0x0C,		// 2 byte				      - Disabled
	  	
		  CODEC_GAIN_MEM			=	0x0D,		// 5 byte			        - Get and reset data in codec gain Table		(return 4 bytes)
																// [sub-cmd][addr/level][bitmap][byteL][byteR]
																// bitmap b0 = enable value left 
																// 				b1 = enable value right

																// AGC type  |  addr
																// -----------------         
																// IN				|  0x00
																// MAX				|  0x01
																//	DIS				| 	 0x02
																// MIN				|	 0x03
		
		  CODEC_GAIN_CTRL			=	0x0E,		// 2 byte		 	       - Get and reset ADC/DAC gain 									(return 2 bytes)
																// [sub-cmd][value]

																// value type
																// -----------------
																// ADC gain left 		| 0x00
																// ADC gain right		| 0x01
																// DAC gain left 		| 0x02
																// DAC gain right 		| 0x03

			HW_PORTS						=	0x10,		// 3 byte 			      - Get value		  	            				(return 1 byte)
																// [sub-cmd][port na][tipo na]
		
		  DSP_CMD             =  0x11,   // 4 byte
                                // [sub-cmd][CMD][ADDR][DATA]

					

			ADC									=	0x12,		//	2 byte				      - Get and reset input on ADC						(return 2 bytes)
																// [sub-cmd][pin]					

			READ_RSSI_ADC				= 0x13,		// empty				      - Read value on RSSI ADC  						(return 4 bytes)
																

			SWITCH_TO_DD_PROTOCOL 	= 0x14,
      TICK = 0x15,
      COPY_AREA_HEADER = 0x16,
	    DIVERSITY_CTRL = 0x17,

			CAL_ADC_VBAT				= 0x22,		//	2 byte					    - Get and reset CAL value						  (return 4 bytes)
			ANTENNA_SUGGESTION_DATA	= 0x23,		// empty				        - Get antenna suggestion data			(return 96 byte)

			RESET_ERRORS				= 0x24,		// 2 byte                - reset error list 									(return 2 bytes)
                                // [sub-cmd][value]
                                
                                // BIT0 = reset boot errors counter  
                                // BIT1 = reset APP errors counter  
                                // BIT2 = reset net errors counter  
                                // BIT3 = reset APP sections protection  
                                
      TOP_FEED  = 0x33,
		};
    
    public enum NR_SUB_CMD
    {
      ENUM = 0,
      PARAM,
      SELECT
    }
    
		public enum PRS_SUB_CMD
		{
			SAVE = 0,
			LOAD,
			DATA
		}

		/// <summary>
		/// Values overlap on purpose across command groups, so a value only has meaning together
		/// with the CMD it belongs to.
		/// </summary>
		public enum SubCmd
		{
			UNDEF = -1,
			BL_RESET = 0,
			BL_MICRO,
			BL_ERASE,
			BL_READ,
			BL_WRITE,

			NET_STATUS = 0,
			NET_RESET,
			NET_ASSIGN,
			NET_QUERY,
			NET_BUILD,
			NET_TIMEOUT,
			NET_RAW,
			
			DEBUG_ID						         	= 0,		// empty 								      - Get HW ID and FW version 									 (return 4 bytes)
			DEBUG_SERIAL						     	= 1,		// empty								      - Get device serial number					 (return 4 bytes)
																			// 3[sub-cmd] 0x07 [status] 0x02 

			DEBUG_CONFIG						     = 2,		//empty									      - Get debug configuration   				 (return 2 bytes)

			DEBUG_PLL								     = 3,		//empty									      - Get and reset PLL                   		 (return 4 bytes)
			DEBUG_RF_FILTER_FREQ		   	 = 4,		//empty									      - Get pre-filter frequency             (return 2 bytes)
			DEBUG_RF_FILTER_MEM			   	 = 5,		// 3 byte                             - Get and reset memory						 			(return 2 bytes)
																			// [sub-cmd][address][value]
			DEBUG_RF_FILTER_CTRL		   	 = 6,		// 2 byte                             - Get and reset transceiver registers     (return 4 bytes)
																			// [sub-cmd][value]

			DEBUG_RSSI_MEM					     = 7,		// 5 byte				       						- Get and reset data in RSSI table     (return 4 bytes)
																			// [sub-cmd][address][bitmap][value][value]
																			// bitmap b0-b1 = value select 00=off 01=rssi 10=rssi_mov 11=residual	
			DEBUG_RSSI_CAL					     = 8,		//	5 byte													- Get and reset calibration value           (return 4 bytes)
																			// [sub-cmd][address][bitmap][value][value]
															 
			DEBUG_DEV_MEM               = 9,   // 5 byte                       - Get and reset deviation table	         (return 6 bytes)
                                      // [sub-cmd][address][bitmap][value][value][uchar]

																			// bitmap: b0 = enable uchar
																			//				 b1 = enable value
																			//				 b2 = enable value
																			//				 b3 = enable reserved 

			DEBUG_DEV_CAL				        = 10,		//	5 byte													- Get and reset deviation calibration value (return 4 bytes)
																			// [sub-cmd][address][bitmap][value][value]

			DEBUG_NR_ENABLED					 =	11, 	// 2 byte										  - Get and set DBG NR Enabled                (return 2 bytes)
																			// [sub-cmd][eable]
																			// enable: 0 = default  (set), 1 = custom (set), 2 = raw
																
			DEBUG_RSSI_DBUV						= 12,		// 2 byte										  - Disabled
	  	
		  DEBUG_CODEC_GAIN_MEM		    =	13,		// 5 byte										  - Get and reset data in codec gain Table		(return 4 bytes)
																			// [sub-cmd][addr/level][bitmap][byteL][byteR]
																			// bitmap b0 = enable value left 
																			// 				b1 = enable value right

																			// AGC type  |  addr
																			// -----------------         
																			// IN				|  0x00
																			// MAX			|  0x01
																			//	DIS			| 	 0x02
																			// MIN			|	 0x03
		
		  DEBUG_CODEC_GAIN_CTRL		  =	14,		// 2 byte										  - Get and reset ADC/DAC gain 							(return 2 bytes)
																			// [sub-cmd][value]

																			// value type
																			// -----------------
																			// ADC gain left 		| 0x00
																			// ADC gain right		| 0x01
																			// DAC gain left 		| 0x02
																			// DAC gain right 		| 0x03

			DEBUG_HW_PORTS				      =	0x10,		// 3 byte 										  - Get value		  				            (return 1 byte)
																// [sub-cmd][port na][tipo na]
		
		  DEBUG_DSP_CMD             =  0x11,    // 4 byte
                                  // [sub-cmd][CMD][ADDR][DATA]

					

			DEBUG_ADC				            =	0x12,		//	2 byte										  - Get and reset input on ADC				         (return 2 bytes)
																			// [sub-cmd][pin]					

			DEBUG_READ_RSSI_ADC			    = 0x13,		// empty			      							- Read value on RSSI ADC  				        (return 4 bytes)
																

			DEBUG_SWITCH_TO_DD_PROTOCOL = 0x14,
      DEBUG_TICK                  = 0x15,
      DEBUG_COPY_AREA_HEADER      = 0x16,

	    DEBUG_DIVERSITY_CTRL        = 0x17,

			DEBUG_CAL_ADC_VBAT			    = 0x22,		//	2 byte										  - Get and reset CAL value						  (return 4 bytes)
			DEBUG_ANTENNA_SUGGESTION_DATA = 0x23,		// empty												- Get antenna suggestion data			(return 96 byte)

			DEBUG_RESET_ERRORS			     = 0x24,		// 2 byte                   - reset error list 					(return 2 bytes)
                                    // [sub-cmd][value]
                                    
                                    // BIT0 = reset boot errors counter  
                                    // BIT1 = reset APP errors counter  
                                    // BIT2 = reset net errors counter  
                                    // BIT3 = reset APP sections protection  


      DEBUG_CAL_PWR_TX                = 0x25,
      DEBUG_CAL_PWR_RFL               = 0x26,
      DEBUG_RF_PWR_MEM                = 0x27,
      DEBUG_RF_PWR_FREQ_MEM           = 0x28,
      DEBUG_FILTER_OUT_EN_FREQ_MEM    = 0x29,
      //COMMAND TO CALIBRATE TX/RFL POWER MEAS
      DEBUG_CAL_PWR_TX_MEM            = 0x2A,
      DEBUG_CAL_PWR_RFL_MEM           = 0x2B,
      DEBUG_OUT_PROT                  = 0x2C,
      DEBUG_RF_ATT                    = 0x2D,
      DEBUG_SET_MI                    = 0x2E,
      DEBUG_MODE                      = 0x2F,
      DEBUG_MAX_POT_CAL               = 0x30,
      DEBUG_MAX_POT_CAL_MEM           = 0x31,
      
			NRSYSTEM_ENUM				= 0,
			NRSYSTEM_PARAM			= 1,
			NRSYSTEM_SELECT			= 2,

			PRESET_SAVE					= 0,
			PRESET_LOAD					= 1,
			PRESET_NAME					= 2,

      CHMEM2_NAME					= 0,
		}
    
    
    /// <summary>
    /// header.Size sets the layout; payload must hold at least that many bytes. When payload is
    /// null the bytes stay zero and Payload stays null.
    /// </summary>
    public WBMsg(  WBMsgHeader header, CMD cmd, byte[] payload)
    {
      int size = WBMsgHeader.SIZE + 1 + header.Size + 1;
      _data = new byte[size];
      
      _header = header;
      _data[0] = _header.Source;
      _data[1] = _header.Dest;
      _data[2] = _header.Token;
      _data[3] = _header.Size;
      _data[4] = _header.Status;
      
      _cmd = cmd;
      _data[5] = (byte)_cmd;
      
      if(payload != null)
      {
        _payload = new byte[_header.Size];
        for(int i = 0; i < _header.Size; i++)
          _payload[i] = _data[6 + i] = payload[i];
      }
      
      // The checksum is computed last, over every byte before it, so it must follow all other
      // writes.
      _data[6 + _header.Size] = Checksum();
    }

    /// <summary>
    /// Rebuilds from raw bytes, keeping the received checksum so that CreateFromStream can check it
    /// through IsValid; length must cover 7 plus the payload size.
    /// </summary>
    public WBMsg(byte[] data, int length)
    {
      _data = new byte[length];
      
      for(int i = 0; i < length; i++)
        _data[i] = data[i];

      _header = new WBMsgHeader(_data[0], _data[1], _data[2], _data[3], _data[4]);

      _cmd = (CMD)_data[5];
      
      _payload = new byte[_header.Size];
      for(int i = 0; i < _header.Size; i++)
        _payload[i] = _data[6 + i];
    }
    
		/// <summary>
		/// Each call takes the current shared token and then advances it, so consecutive messages
		/// carry different tokens. The byte wraps from 255 to 0; the mask changes nothing for a
		/// byte.
		/// </summary>
		public static WBMsg Create(CMD cmd, byte dest, byte[] payload)
		{
      WBMsgHeader header;
			
			if(payload != null)
			  header = new WBMsgHeader(0, dest, _token, (byte)payload.Length, 0);
			else
				header = new WBMsgHeader(0, dest, _token, 0, 0);
			
      _token++;
      _token &= 0xFF;

      return new WBMsg(header, cmd, payload);
    }

    /// <summary>
    /// Shorter forms of Create: the destination defaults to address 0 and the payload to none.
    /// </summary>
    public static WBMsg Create(CMD cmd) { return Create(cmd, 0, null); }
    public static WBMsg Create(CMD cmd, byte dest) { return Create(cmd, dest, null); }
    public static WBMsg Create(CMD cmd, byte[] data) { return Create(cmd, 0, data); }
    
    /// <summary>
    /// Rejects streams shorter than the 7-byte minimum or shorter than the header's stated payload
    /// requires, before any indexing, and returns null instead of throwing.
    /// </summary>
    public static WBMsg CreateFromStream(byte[] stream, int length)
		{
			if(length < WBMsgHeader.SIZE + 2 || length > stream.Length)
				return null;
			
			// stream[3] is the header size byte.
			if(length < WBMsgHeader.SIZE + 2 + stream[3])
				return null;
			
			WBMsg wbMsg = new WBMsg(stream, length);
			
			if(wbMsg.IsValid())
        return wbMsg;
      else
        return null;
		}
		
		private byte Checksum()
    {
      byte sum = 0;
      
      // XOR of all bytes except the final checksum byte. The count comes from the header, so it
      // matches the data only when length equals 7 plus the payload size.
      for(int i = 0, byteCount = WBMsgHeader.SIZE + 1 + _header.Size; i < byteCount; i++)
        sum ^= _data[i];
        
      return sum;
    }
    
    private bool IsValid()
    {
      byte sum = Checksum();
      
      return _data[6 + _header.Size] == sum;
    }
    
    public WBMsgHeader Header
    {
      get { return _header; }
    }
    
    public CMD Command
    {
      get { return _cmd; }
    }
    
    public override byte Size
    {
      // Derived from the header and truncated to a byte, so payloads over 248 bytes wrap.
      get { return (byte)(WBMsgHeader.SIZE + 1 + _header.Size + 1); }
    }
    
    public byte[] Payload
    {
      get { return _payload; }
    }
    
    public int PayloadSize
    {
      get { return (_payload != null) ? _payload.Length : 0;}
    }
    
    public RespCode ResponseCode
    {
      // Masks off the top two status bits, which are not part of the code.
      get { return (RespCode)(Header.Status & WBMsgHeader.RESP_CODE_MASK);}
    }

    public SubCmd SubCommand 
    { 
      get 
      { 
	      if ((_payload != null) && (_payload.Length > 0))
		      return (SubCmd)_payload[0];
	      else
          return SubCmd.UNDEF; 
      } 
    }
    
    
    private WBMsgHeader _header;
    private CMD         _cmd;
    private byte[] _payload;
		/// <summary>
		/// Shared across all callers and never synchronised.
		/// </summary>
		private static byte _token;
		
		static WBMsg()
		{
			_token = 0;
		}
  }
}
