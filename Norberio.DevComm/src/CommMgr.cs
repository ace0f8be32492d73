#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

using System.IO.Ports;

// TCP/IP
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using System.Threading;
using System.Diagnostics;
using System.Timers;

#endregion

namespace Norberio.DevComm
{
	/// <summary>
	/// Provides support for WB communication via Serial, USB or Ethernet
	/// </summary>
	public class CommMgr
	{
		#region SLabs class

		/// <summary>
		/// Thin P/Invoke wrapper over the USBXpress library; every call returns one of the SI_
		/// status codes below, with SI_SUCCESS meaning the call worked.
		/// </summary>
		private class SLUSBXpressDLL
		{
			private const string DLLPath = "SiUSBXp.dll";

			public const int SI_SUCCESS = 0x00;
			public const int SI_DEVICE_NOT_FOUND = 0xFF;
			public const int SI_INVALID_HANDLE = 0x01;
			public const int SI_READ_ERROR = 0x02;
			public const int SI_RX_QUEUE_NOT_READY = 0x03;
			public const int SI_WRITE_ERROR = 0x04;
			public const int SI_RESET_ERROR = 0x05;
			public const int SI_INVALID_PARAMETER = 0x06;
			public const int SI_INVALID_REQUEST_LENGTH = 0x07;
			public const int SI_DEVICE_IO_FAILED = 0x08;
			public const int SI_INVALID_BAUDRATE = 0x09;
			public const int SI_FUNCTION_NOT_SUPPORTED = 0x0a;
			public const int SI_GLOBAL_DATA_ERROR = 0x0b;
			public const int SI_SYSTEM_ERROR_CODE = 0x0c;
			public const int SI_READ_TIMED_OUT = 0x0d;
			public const int SI_WRITE_TIMED_OUT = 0x0e;
			public const int SI_IO_PENDING = 0x0f;

			/* SI_GetProductString() function flags */
			public const int SI_RETURN_SERIAL_NUMBER = 0x00;
			public const int SI_RETURN_DESCRIPTION = 0x01;
			public const int SI_RETURN_LINK_NAME = 0x02;
			public const int SI_RETURN_VID = 0x03;
			public const int SI_RETURN_PID = 0x04;

			/* SI_GetRxQueueStatus return values */
			public const int SI_RX_NO_OVERRUN = 0x00;
			/* Queue empy lpdwNumBytesInQueue == 0 */
			public const int SI_RX_EMPTY = 0x00;	
			/* Overrun occured */
			public const int SI_RX_OVERRUN = 0x01;
			/* Queue not empty lpdwNumBytesInQueue > 0 */
			public const int SI_RX_READY = 0x02;

			public const int SI_MAX_DEVICE_STRLEN = 256;

			public const int SI_MAX_READ_SIZE = 4096;
			public const int SI_MAX_WRITE_SIZE = 4096;

			/* SI_GetPartNumber return codes */
			public const int SI_HELD_INACTIVE = 0x00;
			public const int SI_HELD_ACTIVE = 0x01;
			public const int SI_FIRMWARE_CONTROLLED = 0x02;
			public const int SI_RECEIVE_FLOW_CONTROL = 0x02;
			public const int SI_TRANSMIT_ACTIVE_SIGNAL = 0x03;
			public const int SI_STATUS_INPUT = 0x00;
			public const int SI_HANDSHAKE_LINE = 0x01;
			public const int SI_GPIO_0 = 0x01;
			public const int SI_GPIO_1 = 0x02;
			public const int SI_GPIO_2 = 0x04;
			public const int SI_GPIO_3 = 0x08;
			public const int SI_CP2101_VERSION = 0x01;
			public const int SI_CP2102_VERSION = 0x02;
			public const int SI_CP2103_VERSION = 0x03;

			/// <summary>
			/// These entry points are looked up by name in SiUSBXp.dll on first call, so a missing
			/// DLL surfaces only then, as an exception.
			/// </summary>
			[DllImport(DLLPath, EntryPoint="SI_GetNumDevices")] public static extern int SI_GetNumDevices(ref Int32 lpdwNumDevices);
			[DllImport(DLLPath, EntryPoint="SI_GetProductString")] public static extern int SI_GetProductString(Int32 dwDeviceNum, System.Text.StringBuilder lpvDeviceString, Int32 dwFlags);
			[DllImport(DLLPath, EntryPoint="SI_Open")] public static extern int SI_Open(Int32 dwDevice, ref UInt32 cyHandle);
			[DllImport(DLLPath, EntryPoint="SI_Close")] public static extern int SI_Close(UInt32 cyHandle);
			[DllImport(DLLPath, EntryPoint="SI_Read")] public static extern int SI_Read(UInt32 cyHandle, ref byte lpBuffer, Int32 dwBytesToRead, ref Int32 lpdwBytesReturned, Int32 lpOverlapped);
			[DllImport(DLLPath, EntryPoint="SI_Write")] public static extern int SI_Write(UInt32 cyHandle, ref byte lpBuffer, Int32 dwBytesToWrite, ref Int32 lpdwBytesWritten, Int32 lpOverlapped);
			[DllImport(DLLPath, EntryPoint="SI_FlushBuffers")] public static extern int SI_FlushBuffers(UInt32 cyHandle, byte FlushTransmit, byte FlushReceive);
			[DllImport(DLLPath, EntryPoint="SI_SetTimeouts")] public static extern int SI_SetTimeouts(Int32 dwReadTimeout, Int32 dwWriteTimeout);
			[DllImport(DLLPath, EntryPoint="SI_GetTimeouts")] public static extern int SI_GetTimeouts(ref Int32 dwReadTimeout, ref Int32 dwWriteTimeout);
			[DllImport(DLLPath, EntryPoint="SI_CheckRXQueue")] public static extern int SI_CheckRXQueue(UInt32 cyHandle, ref UInt32 lpdwNumBytesInQueue, ref UInt32 lpdwQueueStatus);
			[DllImport(DLLPath, EntryPoint="SI_GetDLLVersion")] public static extern int SI_GetDLLVersion(ref UInt32 dwHigh, ref UInt32 dwLow);
			[DllImport(DLLPath, EntryPoint="SI_GetDriverVersion")] public static extern int SI_GetDriverVersion(ref UInt32 dwHigh, ref UInt32 dwLow);
		}

		#endregion

		#region Socket state class

		/// <summary>
		/// Per-connection receive state handed through BeginReceive; the decoder instance lives
		/// here so it stays with the socket across callbacks.
		/// </summary>
		private class StateObject
		{
			public const int BufferSize = 256;
			public int start;
			public Socket workSocket = null;
			public byte[] buffer = new byte[BufferSize];
			public NETv2Pkt netv2 = new NETv2Pkt();
		}

		#endregion

		#region Constants and Types

		/// <summary>
		/// CommMgr communication interfaces
		/// </summary>
		public enum CommPort : int { Serial, USB, Ethernet, UPKmini };
		private enum Status : int { Idle, Busy };

		/// <summary>
		/// CommMgr communication Protocols
		/// </summary>
		public enum Protocol : int { NETV2, UPK300, UPKmini };

		private const int MAX_SEND_TRIES = 3;
		private const int SUSPEND_READ_THREAD_MS = 5;

		#endregion

		#region Fields

		private MsgQueue _msgQueue;
		private Msg _lastSentMsg;

		private CommPort _commPort = CommPort.Serial;
		private Int16 _comIdx = 0;
		private Int32 _siUsbDevIndex = 0;
		private Protocol _protocol = Protocol.NETV2;
		/// <summary>
		/// USB handle of this instance; zero means no device is open and IsOpen relies on that.
		/// </summary>
		private UInt32 _hSiUSBDevice = 0;
		private Socket _socket = null;

		private Status _status = Status.Idle;
		private System.Timers.Timer _timer = null;
		private int _respTimeout = 2000;

		private System.Threading.Thread readSerialThread;
		private System.Threading.Thread readSiUSBThread;

		private int _sendTry = 0;
		private int _sendMaxTries = MAX_SEND_TRIES;

		private static string _strSilabsDllVer;
		private static string _strSilabsDriverVer;

		// TCP/IP
		private string _ip;
		private int _ipPort = 0;

		#endregion

		#region Constructor

		/// <summary>
		/// Default Constructor
		/// </summary>
		public CommMgr()
		{
			_msgQueue = new MsgQueue();
			_hSiUSBDevice = 0;
			
			// create and configure the timer
			_timer = new System.Timers.Timer();
			// Default response timeout of 2 s; RespTimeout overrides it and a value of 0 or less
			// stops the timer from ever starting.
			_timer.Interval = 2000.0D;
			_timer.Elapsed += new ElapsedEventHandler(OnTimer_Tick);

			_sendMaxTries = MAX_SEND_TRIES;

			UInt32 high = 0, low = 0;

			try
			{
				// Wrapped in try because the call throws when the DLL is absent; the version
				// strings then stay null.
				SLUSBXpressDLL.SI_GetDLLVersion(ref high, ref low);
				_strSilabsDllVer = String.Format("v{0}.{1}.{2}.{3}", (high>>16), high&0xFFFF, low>>16, low&0xFFFF);
			}
			catch { }

			try
			{
				SLUSBXpressDLL.SI_GetDriverVersion(ref high, ref low);
				_strSilabsDriverVer = String.Format("v{0}.{1}.{2}.{3}", (high>>16), high&0xFFFF, low>>16, low&0xFFFF);
			}
			catch { }
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Opens communication with the device
		/// </summary>
		/// <returns>true if communication interface has successfully been opened, false otherwise</returns>
		public Boolean Open(CommPort commPort)
		{
			Boolean ret = false;

			// Configure Communication Port
			switch (commPort)
			{
				case CommPort.Serial:
				case CommPort.UPKmini:
					// The serial port object is reused across Open calls, so only its settings are
					// refreshed here.
					if (_serial==null) _serial = new SerialPort();
					// Port name is built from ComIndex, so index 3 opens COM3; the default index 0
					// gives COM0.
					_serial.PortName = "COM"+_comIdx.ToString();
					_serial.BaudRate = 115200;
					_serial.Parity = Parity.None;
					_serial.DataBits = 8;
					_serial.StopBits = StopBits.One;
					// DataReceived would fire only after 6 bytes, but the read thread polls
					// BytesToRead and does not use that event.
					_serial.ReceivedBytesThreshold = 6;	// min size to read
					_serial.DtrEnable = true;
					_serial.Handshake = Handshake.None;
					_serial.ReadTimeout = 5000;

					try
					{
						_serial.Open();
						// Stale bytes left from before the open are dropped so the first decoded
						// reply belongs to this session.
						_serial.DiscardInBuffer();
						_serial.DiscardOutBuffer();

						readSerialThread = new System.Threading.Thread(SerialReadThread);
						// Background so a running read loop does not keep the process alive on
						// exit.
						readSerialThread.IsBackground = true;
						readSerialThread.Start();

						ret = true;
					}
					catch{}
					break;

				case CommPort.USB:
					// On success the driver writes the handle into this instance's field; on
					// failure it is forced back to 0 so IsOpen stays false.
					Int32 ReturnCode = SLUSBXpressDLL.SI_Open(_siUsbDevIndex, ref _hSiUSBDevice);
					if (ReturnCode == CommMgr.SLUSBXpressDLL.SI_SUCCESS)
					{
						// Sets library-wide read and write timeouts of 10 s, not timeouts for this
						// handle alone.
						CommMgr.SLUSBXpressDLL.SI_SetTimeouts(10000, 10000);
						readSiUSBThread = new System.Threading.Thread(SiUSBReadThread);
						// Background so a running read loop does not keep the process alive on
						// exit.
						readSiUSBThread.IsBackground = true;
						readSiUSBThread.Start();

						ret = true;
					}
					else
					{
						_hSiUSBDevice = 0;
					}
					break;

                case CommPort.Ethernet:
                    if (_socket==null)
                    {
                        _socket = new Socket(AddressFamily.InterNetwork,
                                                    SocketType.Stream, ProtocolType.IP);
                        _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    }
                    try
                    {
                        IPAddress ipAddress = IPAddress.Parse(_ip);
                        IPEndPoint remoteEP = new IPEndPoint(ipAddress, _ipPort);

					    _socket.Connect(remoteEP);
						// Starts the asynchronous receive chain, which keeps calling
						// ReceiveCallback until an error ends it.
						Receive(_socket);
						ret = true;
                    }
                    catch (SocketException e)
                    {
                        throw e;
                    }
                    catch (SystemException e)
                    {
                        throw e;
                    }
					break;
			}

			if (ret == true)
			{
				// The port is recorded only after a successful open, so IsOpen and Close still
				// refer to the old interface if this open fails.
				_commPort = commPort;

				_status = Status.Idle;
				_msgQueue.Flush();			// flush the messages queue

				OnOpened();
			}
			else
			{
				// Failure is reported by exception, so callers never see a false return value.
				throw new Exception("Can't open selected port.");
			}

			return ret;
		}

		/// <summary>
		/// Close interface with the device
		/// </summary>
		public void Close()
		{
			int ReturnCode;
			
			// IsOpen checks the interface stored by the last Open, so Close acts on that
			// interface; a socket whose peer has dropped the connection is closed too.
			if ((IsOpen==true) || ((_commPort == CommPort.Ethernet) && (_socket != null)))
			{
				_msgQueue.Flush();			// flush the messages queue
				_lastSentMsg = null;

				switch (_commPort)
				{
					case CommPort.Serial:
					case CommPort.UPKmini:
						try
						{
							if (readSerialThread != null)
							{
								try
								{
									// Abort the read thread
									readSerialThread.Abort();
								}
								catch{}
								finally
								{
									readSerialThread = null;
								}

							}
						
							// The serial read thread is aborted before the port is closed so it
							// does not read from a closed port.
							_serial.DiscardOutBuffer();
							_serial.Close();
						}
						catch{}
						finally
						{
							_msgQueue.Flush();			// flush the messages queue
							OnClosed();
						}
						break;

					case CommPort.USB:
						
						try
						{
							if (readSiUSBThread != null)
							{
								if (readSiUSBThread.IsAlive == true)
								{
									// Abort the read thread
									readSiUSBThread.Abort();
									// Join waits for the aborted USB read loop to end before its
									// handle is flushed and closed.
									readSiUSBThread.Join();
								}
								readSiUSBThread = null;
							}
						}
						catch(Exception e)
						{
							throw e;
						}

						ReturnCode = CommMgr.SLUSBXpressDLL.SI_FlushBuffers(_hSiUSBDevice, 1, 1);
						
						ReturnCode = CommMgr.SLUSBXpressDLL.SI_Close(_hSiUSBDevice);
						if (ReturnCode == CommMgr.SLUSBXpressDLL.SI_SUCCESS)
						{
							// The handle is cleared only when SI_Close succeeds, so after a failed
							// close IsOpen still reports the port as open.
							_hSiUSBDevice = 0;
						}

						OnClosed();
						break;

                    case CommPort.Ethernet:
                        if (_socket != null)
                        {
                            if (_socket.Connected)
                            {
                                _socket.Shutdown(SocketShutdown.Both);
                                _socket.Disconnect(true);
                            }
                            _socket.Close();
                            _socket.Dispose();
                            _socket = null;

                            // OnClosed also clears the TxMsg, RxMsg and Timeout subscribers,
                            // so callers must subscribe again after reopening.
                            OnClosed();
                        }
                        break;
                }
			}
		}

		/// <summary>
		/// Flush CommMgr queue, TX and RX buffers
		/// </summary>
		public void Flush()
		{
			_msgQueue.Flush();			// flush the messages queue
			_lastSentMsg = null;
			switch (_commPort)
			{
				case CommPort.Serial:
				case CommPort.UPKmini:
					_serial.DiscardOutBuffer();
					_serial.DiscardInBuffer();
					break;

				case CommPort.USB:
					CommMgr.SLUSBXpressDLL.SI_FlushBuffers(_hSiUSBDevice, 1, 1);
					break;

				case CommPort.Ethernet:
					// The receive chain keeps running; only the queue and the last message are
					// cleared.
					break;
			}
		}

		/// <summary>
		/// Send a message the the Device
		/// </summary>
		/// <param name="msg">UPK300 Packet to send</param>
		public void SendMsg(Msg msg)
		{
			if (IsOpen==true)
			{
				lock (this) 
				{   
					// Only one message is in flight at a time; Busy lasts from Send until a reply,
					// a timeout or a resend clears it.
					if (_status == Status.Idle)
					{
						if (_msgQueue.Count>0)
						{
							// If messages are waiting, the oldest goes out first and the new one
							// joins the back of the queue, which keeps the sending order.
							ContinueSend();
							_msgQueue.Put(msg);
						}
						else
						{
							// A fresh message starts its try count at 1; ResendLastMsg raises it
							// up to SendMaxTries.
							_sendTry = 1;
							Send(msg);
						}
					}
					else
					{
						// status is busy, enqueue the message
						_msgQueue.Put(msg);
					}
				}
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Set the COM port index
		/// </summary>
		public Int16 ComIndex { get { return _comIdx; } set{ _comIdx = value; } }

		/// <summary>
		/// Set the SiUSB port device index
		/// </summary>
		public Int32 SiUsbDevIndex { get { return _siUsbDevIndex; } set{ _siUsbDevIndex = value; } }

		/// <summary>
		/// Returns the communication interface currently used
		/// </summary>
		public CommPort Port { get { return _commPort; } }

		/// <summary>
		/// Sets the communication protocol
		/// </summary>
		public Protocol CommProtocol { get { return _protocol; } set{ _protocol = value; } }

		/// <summary>
		/// Returns true if the communication is open, false otherwise
		/// </summary>
		public Boolean IsOpen { get
			{
				Boolean ret = false;

				switch (_commPort)
				{
					case CommPort.Serial:
					case CommPort.UPKmini:
						if (_serial!=null) ret = _serial.IsOpen;
						break;
					case CommPort.USB:
						ret = (_hSiUSBDevice != 0);
						break;
					case CommPort.Ethernet:
						if (_socket!=null) ret = _socket.Connected;
						break;
				}

				return ret;
			}
		}

		/// <summary>
		/// Sets the response timeout (ms) before considering that the device
		/// is not responding
		/// </summary>
		public int RespTimeout
		{
			get { return _respTimeout; }
			set { _respTimeout = value; if (value > 0) _timer.Interval = value; }
		}

		/// <summary>
		/// Gets the last sent message
		/// </summary>
		public Msg LastSentMsg
		{
			get { return _lastSentMsg; }
		}

		/// <summary>
		/// Returns collection of available COM ports
		/// </summary>
		public string[] AvailableCOMPorts
		{
			get { return SerialPort.GetPortNames(); }
		}

		/// <summary>
		/// Sets the maximum number of send tries for a message
		/// </summary>
		public int SendMaxTries { get { return _sendMaxTries; } set{ _sendMaxTries = value; } }

		/// <summary>
		/// Sets the IP address of the device
		/// </summary>
		public string IP { get { return _ip; } set{ _ip = value; } }

		/// <summary>
		/// Sets the IP port of the device
		/// </summary>
		public int IpPort { get { return _ipPort; } set{ _ipPort = value; } }
		#endregion

		#region SLABs Properties

		/// <summary>
		/// Get Silabs DLL Version
		/// </summary>
		public string SilabsDllVer { get { return _strSilabsDllVer; } }
		/// <summary>
		/// Get Silabs driver version
		/// </summary>
		public string SilabsDriverVer { get { return _strSilabsDriverVer; } }

		#endregion

		#region Private Methods

		/// <summary>
		/// Send a message the the device
		/// </summary>
		/// <param name="msg">UPK300 Packet to send</param>
		private void Send(Msg msg)
		{
			// Start timer before sending
			StartTimer();
			Int32 dwBytesSent;
			Int32 ret;

			// Set before the write: a reply can be read and handled before the write returns.
			_status = Status.Busy;
			// Cleared on timeout or resend, so the USB read thread lets the next reply through
			// without sending the next queued message.
			_continueSend = true;
			_lastSentMsg = msg;

			switch (_commPort)
			{
				case CommPort.Serial:
				case CommPort.UPKmini:
					_serial.Write(msg.Data, 0, msg.Size);
					LogTxRx(true, "COM", msg.ToString());
					break;
				case CommPort.USB:
					dwBytesSent = 0;
					// USB sends the whole Data array while serial and Ethernet send only Size
					// bytes.
					ret = SLUSBXpressDLL.SI_Write(_hSiUSBDevice, ref msg.Data[0], msg.Data.Length, ref dwBytesSent, 0);
					LogTxRx(true, "UPK", msg.ToString());
					if ((ret != SLUSBXpressDLL.SI_SUCCESS) || (dwBytesSent != msg.Data.Length))
					{
						// On a failed USB write the timer is stopped so no timeout event follows
						// the exception.
						StopTimer();
						throw new Exception("Can't send UPK300 packet over USB");
					}
					break;
				case CommPort.Ethernet:
					_socket.Send(msg.Data, 0, msg.Size, SocketFlags.None);
					LogTxRx(true, "ETH", msg.ToString());
					break;
			}
			
			OnTxMsg(msg);
		}

		Boolean _continueSend = false;
		private void ContinueSend()
		{
			// Runs on the read thread; the lock keeps it from overlapping with SendMsg.
			lock(this)
			{
			// Marks the link idle before taking the next message, so an empty queue leaves it
			// idle.
			_status = Status.Idle;

			if (_msgQueue.Count > 0)
			{
				Msg msg = null;

				try
				{
					msg = _msgQueue.Get() as Msg;
				}
				catch{}
				
				if (msg!=null)
				{
					_sendTry = 1;
					Send(msg);
				}
			}
			}
		}

		public Boolean ResendLastMsg()
		{
			// Runs on the read threads too; the lock keeps it from overlapping with SendMsg.
			lock(this)
			{
			_status = Status.Idle;

			// With the default of 3 tries, the first send and two resends are allowed before this
			// returns false.
			if ((_sendTry < _sendMaxTries) && (_lastSentMsg != null))
			{
				this._sendTry++;
				Send(_lastSentMsg);
				// Set after Send, which sets it true, so the next USB reply does not move the
				// queue on.
				_continueSend = false;
				Trace.WriteLine(String.Format("Resend ({0}): {1}", _sendTry, _lastSentMsg.ToString()));

				return true;
			}
			else
			{
				return false;
			}
			}
		}
		/// <summary>
		/// Send timeout handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTimer_Tick(object sender, ElapsedEventArgs e)
		{
			// Runs on a thread-pool thread; the lock keeps it from overlapping with SendMsg
			// changing the status.
			lock(this)
			{
				StopTimer();
				_status = Status.Idle;
				OnTimeout();
			}
		}

		/// <summary>
		/// Stop timer
		/// </summary>
		private void StopTimer()
		{
			lock(this)
			{
				_timer.Stop();
			}
		}

		/// <summary>
		/// Start timer
		/// </summary>
		private void StartTimer()
		{
			lock(this)
			{
				// A zero timeout turns response timeouts off.
				if (_respTimeout > 0)
				{
					_timer.Start();
				}
			}
		}

		/// <summary>
		/// Serial Read thread
		/// </summary>
		private void SerialReadThread()
		{
			Byte[] buffer = new Byte[256];
			Int32 nbOfByteToRead, pos;
			Msg msg = null;
			NETv2Pkt netv2 = new NETv2Pkt();

			while(true)
			{
				try
				{
					nbOfByteToRead = _serial.BytesToRead;
	
					if (nbOfByteToRead > 0)
					{
						// Reads at most 256 bytes per pass; the rest stays in the driver for the
						// next loop.
						nbOfByteToRead = _serial.Read(buffer, 0, Math.Min(nbOfByteToRead, buffer.Length));

						// log rx data
						string str = "";
						for (int i=0; i<nbOfByteToRead; i++)
						{
							str += String.Format("{0:X2} ", buffer[i]);
						}
						LogTxRx(false, "COM", str);

						// The decoder moves pos forward, so one read can yield several messages;
						// UPK300 is not decoded on a serial port and its bytes are dropped.
						for (pos = 0; pos < nbOfByteToRead; )
						{
							msg = null;
							switch (_protocol)
							{
								case Protocol.NETV2:
								case Protocol.UPKmini:
									msg = netv2.Decode(buffer, nbOfByteToRead, ref pos);
									break;
								case Protocol.UPK300:
									pos = nbOfByteToRead;
									break;
							}

							if (msg != null)
							{
								OnRxMsg(msg);
								// Each decoded reply releases the next queued message.
								ContinueSend();
							}
						}
                    }
				}
				catch(TimeoutException e)
				{
					Trace.WriteLine("SerialReadThread - TimeoutException - " + e.Message);
					ResendLastMsg();
				}
				catch(ThreadAbortException e)
				{
					Trace.WriteLine(e.Message);
				}
				catch
				{
					Trace.WriteLine("SerialReadThread - GenericException");
					ResendLastMsg();
				}
				// A 5 ms pause keeps the polling loop from spinning a CPU core.
				Thread.Sleep(SUSPEND_READ_THREAD_MS);
			}
		}

		/// <summary>
		/// SiUSB Read thread
		/// </summary>
		private void SiUSBReadThread()
		{
			Byte[] readBuffer = new Byte[64];
			Int32 bytesRead = 0;
			Msg msg;
			UInt32 queue = 0, queueStatus = 0;
			int ret;
			NETv2Pkt netv2 = new NETv2Pkt();
			
			while(true)
			{
				try
				{
					ret = CommMgr.SLUSBXpressDLL.SI_CheckRXQueue(_hSiUSBDevice, ref queue, ref queueStatus);
			
					if ((ret == SLUSBXpressDLL.SI_SUCCESS && queue > 0))
					{
						// Reads at most 64 bytes per poll, the size of the local buffer.
						CommMgr.SLUSBXpressDLL.SI_Read(_hSiUSBDevice, ref readBuffer[0], 64, ref bytesRead, 0);
						if (bytesRead > 0)
						{
							// log rx data
							string str = "";
							for (int i=0; i<bytesRead; i++)
							{
								str += String.Format("{0:X2} ", readBuffer[i]);
							}
							LogTxRx(false, "UPK", str);

							msg = null;
							switch (_protocol)
							{
								case Protocol.NETV2:
								case Protocol.UPKmini:
									// This overload takes no position, so each read is decoded
									// once.
									msg = netv2.Decode(readBuffer, bytesRead);
									break;
								case Protocol.UPK300:
									msg = new Upk300Pkt(readBuffer, bytesRead);
									break;
							}

							if (msg != null)
							{
								OnRxMsg(msg);

								if (_continueSend)
								{
									ContinueSend();
								}
								else
								{
									// The reply to a resent message re-arms queue advancement
									// instead of sending, so the next message waits for the
									// following reply.
									_continueSend = true;
								}
							}
						}
					}
                }
                catch (ThreadAbortException)
                {
                    //Read Thread aborted
                    return;
                }
				catch
				{
					ResendLastMsg();
				}
				Thread.Sleep(SUSPEND_READ_THREAD_MS);
			}
		}

        private void Receive(Socket client)
        {
            try
            {
                // Create the state object.
				StateObject state = new StateObject();
                state.workSocket = client;

                // Begin receiving the data from the remote device.
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private void ReceiveCallback( IAsyncResult ar )
        {
            try
            {
                Msg msg;
				StateObject state = (StateObject) ar.AsyncState;
                Socket client = state.workSocket;

                // Read data from the remote device.
                int readBytes = client.EndReceive(ar);

                if (readBytes > 0)
                {
					// log rx data
					string str = "";
					for (int i=0; i<readBytes; i++)
					{
						str += String.Format("{0:X2} ", state.buffer[i]);
					}
					LogTxRx(false, "ETH", str);

					// Decoding starts at the buffer start each time; every message in the
					// receive is passed on.
					for (state.start = 0; state.start < readBytes; )
					{
						msg = state.netv2.Decode(state.buffer, readBytes, ref state.start);

						if (msg != null)
						{
							OnRxMsg(msg);
							ContinueSend();
						}
					}
					// Continue receiving; a receive of zero bytes means the peer closed the
					// connection, which ends the chain.
					client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
						new AsyncCallback(ReceiveCallback), state);
				}
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

		/// <summary>
		/// Dump rx/tx packets to Trace console
		/// </summary>
		/// <param name="tx">True if packet is Tx, False if it is Rx</param>
		/// <param name="port">Port name to be displayed in the data</param>
		/// <param name="data">Data to be displayed</param>
		private void LogTxRx(bool tx, String port, String data)
		{
			DateTime now = DateTime.Now;
			string strTime = String.Format("{0:D2}:{1:D2}:{2:D2}:{3:D3}", 
				now.Hour, now.Minute, now.Second, now.Millisecond);
                
			string strDir;
			if (tx)
				strDir = "TX";
			else
				strDir = "RX";


			Trace.WriteLine(strTime + " - " + strDir + " (" + port +") - " + data);
		}

		/// <summary>
		/// Search for available SiUSB device
		/// </summary>
		/// <returns>string array of identified ports or null if any error</returns>
		public string[] FindSiUSBDevices()
		{
			int NumDevices = 0;
			StringBuilder sb = new StringBuilder(SLUSBXpressDLL.SI_MAX_DEVICE_STRLEN);
			string [] SilabsDevs = null;

			try
			{
				int ReturnCode = CommMgr.SLUSBXpressDLL.SI_GetNumDevices(ref NumDevices);
				if (ReturnCode == CommMgr.SLUSBXpressDLL.SI_SUCCESS)
				{
					// Entries stay in driver index order, so an entry's position is the value to
					// put in SiUsbDevIndex.
					SilabsDevs = new string[NumDevices];
					for(int i=0; i<NumDevices; i++)
					{
						// A failed call leaves this entry empty.
						ReturnCode = CommMgr.SLUSBXpressDLL.SI_GetProductString(i, sb, CommMgr.SLUSBXpressDLL.SI_RETURN_SERIAL_NUMBER);
						SilabsDevs[i] = (ReturnCode == CommMgr.SLUSBXpressDLL.SI_SUCCESS) ? sb.ToString() : "";
					}
				}
			}
			catch
			{
			}

			return SilabsDevs;
		}
		#endregion

		#region Events

		public event EventHandler Opened = null;
		public event EventHandler Closed = null;
		public event WBMsgEventHandler Timeout = null;
		public event WBMsgEventHandler RxMsg = null;
		public event WBMsgEventHandler TxMsg = null;

		private System.IO.Ports.SerialPort _serial = null;

		private void OnOpened()
		{
			if (Opened != null)
				Opened(this, EventArgs.Empty);
		}

		private void OnClosed()
		{
			// Subscribers are cleared before Closed is raised, so a Closed handler can subscribe
			// again for the next open.
			TxMsg = null;
			RxMsg = null;
			Timeout = null;

			if (Closed != null)
                    Closed(this, EventArgs.Empty);
		}

		private void OnTimeout()
		{
			// After a timeout the next reply on USB does not advance the queue by itself.
			_continueSend = false;
            if (Timeout != null)
				Timeout(this, new MsgEventArgs(_lastSentMsg));
		}

		private void OnRxMsg(Msg msg)
		{
			// Any decoded reply stops the response timer, even one that does not answer the last
			// sent message.
			StopTimer();
			if (RxMsg != null)
				RxMsg(this, new MsgEventArgs(msg));
		}

		private void OnTxMsg(Msg msg)
		{
            if (TxMsg != null)
				TxMsg(this, new MsgEventArgs(msg));
		}

		#endregion
	}
}
