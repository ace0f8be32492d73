/*
 * Reads or writes a device's channel memory, which holds groups with a header and channels plus
 * named channels in an expander, and tracks the replies until all have arrived. Each start method
 * resets the shared counters, sets the status and sends its commands, counting each one. The owner
 * then passes every received message to RxMsg. RxMsg stores the decoded data in the ChMem and
 * counts one reply per accepted message. When the reply count equals the sent count, it returns to
 * Idle and raises AllChMemRead or AllChMemWritten. Only one operation is tracked at a time,
 * because every operation uses the same status and counters.
 */
using System;
using System.Collections.Generic;

using Norberio.DevComm;

namespace SeldeVo
{
  /// <summary>
  /// One instance owns one ChMem sized grCount by chCount; replies overwrite its entries in place,
  /// and a new start resets the counters even if an earlier operation has not finished.
  /// </summary>
  public class ChMemWrRd
  {
    /// <summary>
    /// Both events are raised with the device as sender, not this object, once the reply count
    /// reaches the sent count.
    /// </summary>
    public event ActivityDoneEventHandler AllChMemRead   = null;
    public event ActivityDoneEventHandler AllChMemWritten = null;

    private WDevice _device;

    private Status _status;

    /// <summary>
    /// Device address passed with every command; it must be set through Address before any start
    /// method.
    /// </summary>
    private byte   _ad;
    /// <summary>
    /// Replies accepted for the running operation; compared with _nSentCmdCount to detect
    /// completion.
    /// </summary>
    private int    _nRecRespCount;
    private int    _nSentCmdCount;

    private int    _grCount;
    private int    _chCount;

    /// <summary>
    /// Used only when decoding frequencies from MEMCHANNEL replies, together with _endianess.
    /// </summary>
    private int    _freqBaseUnitHz;
    /// <summary>
    /// These three limits are read only by WriteChMem when verify is true.
    /// </summary>
    private int    _minFreqHz;
    private int    _maxFreqHz;
    private int    _pllStepHz;

    private ChMem  _chMem;

    private WDevice.Endianess _endianess;

    private bool _chNamesAccess;
    private bool _chMemAccess;
    public bool Running { get { return _status != Status.Idle;  } }



    public ChMemWrRd(WDevice device, int grCount, int chCount, int freqBaseUnitHz, WDevice.Endianess endianess)
    {
      if (device == null)
      {
        throw new SystemException("Null device passed to ChMemWrRd constructor");
      }

      _device = device;

      _status = Status.Idle;

      _grCount         = grCount;
      _chCount         = chCount;
      _freqBaseUnitHz  = freqBaseUnitHz;
      _endianess       = endianess;

      // Created once here; reads fill this object, and ChMem exposes the same instance to callers.
      _chMem = new ChMem(_grCount, _chCount);
    }



    public byte Address { set { _ad = value; } }



    public ChMem ChMem { get { return _chMem; } }



    public int FreqMinHz {set {_minFreqHz = value;}}
    public int FreqMaxHz {set {_maxFreqHz = value;}}
    public int PllStepHz {set {_pllStepHz = value;}}



    /// <summary>
    /// Sends a header only for groups marked IsRead and a channel only when it is marked IsRead
    /// and, with verify, passes the checks. Rejected channels are neither sent nor counted, so
    /// completion still matches the number of replies expected.
    /// </summary>
    public void WriteChMem(ChMem chMem, bool verify, bool writeChNameExp)
    {
      _device.OnActivity(0, 1, "Writing channels memory...");
      _status = Status.Writing;

      // Counters are reset before sending so that responses left over from an earlier run do not
      // reach the new total. Each command is counted before it is sent, so that its reply is never
      // counted first.
      _nSentCmdCount = 0;
      _nRecRespCount = 0;
      for (int iGr = 0; iGr < _grCount; iGr++)
      {
        if (chMem.Groups[iGr].IsRead)
        {
          _nSentCmdCount ++;
          _device.SendCmd_WriteGrHeader(_ad, 
                                        iGr, 
                                        chMem.Groups[iGr].IsLocked, 
                                        chMem.Groups[iGr].IsHidden, 
                                        chMem.Groups[iGr].Name, 
                                        chMem.Groups[iGr].Descr);
        }

        for (int iCh = 0; iCh < _chCount; iCh++)
        {
          if (chMem.Groups[iGr].Channels[iCh].IsRead)
          {
            // Freq is in Hz here, while the command below carries MHz.
            double freqHz = chMem.Groups[iGr].Channels[iCh].Freq;
            bool   freqOk = true;

            // For example, with a 25000 Hz step, 433925000 Hz leaves remainder 0 and is sent,
            // while 433930000 Hz leaves 5000 and is skipped. If PllStepHz is 0, the double modulo
            // gives NaN, which is not 0, so every in-range channel is skipped.
            if (verify)
            {
              // Check verification
              if (freqHz < _minFreqHz)
              {
                freqOk = false;
              }
              else if (freqHz > _maxFreqHz)
              {
                freqOk = false;
              }
              else
              {
                double f = Math.Round(freqHz, 0);
                if ((f % _pllStepHz) != 0)
                {
                  freqOk = false;
                }
              }
            }

            if (freqOk)
            {
              // Converts to MHz at 1 kHz resolution; for example, 433925400 Hz becomes 433.925.
              double val = Math.Round((freqHz / 1000000), 3);
              _nSentCmdCount ++;
              _device.SendCmd_WriteCh(_ad, iGr, iCh, chMem.Groups[iGr].Channels[iCh].Flags, val);
            }
          }
        }
      }
      _chMemAccess = true;

      // Name writes are counted in the same total, so the activity ends only after their replies
      // as well.
      if (writeChNameExp)
      {
        // Write channel names in expander
        foreach (ChMem.ChNameExp chName in chMem.ChNamesExp.Values)
        {
          _nSentCmdCount ++;
          _device.SendCmd_WriteChName(_ad, chName.Channel, chName.Name, chName.Expander);
          _chNamesAccess = true;
        }
      }

    } // WriteChMem()
    
    
    
    /// <summary>
    /// Reads groups and channels only, without expander names.
    /// </summary>
    public void ReadChMem()
    { 
      ReadChMem(false); 
    }

    /// <summary>
    /// Sends one header read per group and one read per channel. For example, 2 groups of 4
    /// channels give 2 × (1 + 4) = 10 commands, plus 4 name reads with readChnameExp, for 14 in
    /// total.
    /// </summary>
    public void ReadChMem(bool readChnameExp)
    {
      _nSentCmdCount = 0;
      _nRecRespCount = 0;
      _status = Status.Reading;
      for (int iGr = 0; iGr < _grCount; iGr++)
      {
        _nSentCmdCount ++;
        _device.SendCmd_ReadGrHeader(_ad, iGr);
        for (int iCh = 0; iCh < _chCount; iCh++)
        {
          _nSentCmdCount ++;
          _device.SendCmd_ReadCh(_ad, iGr, iCh);
        }
      }
      
      if(readChnameExp)
      {
        // Read channel names in expander
        this.ChMem.ChNamesExp.Clear();
        for (int iCh = 0; iCh < _chCount; iCh++)
        {
          _nSentCmdCount ++;
          _device.SendCmd_ReadChName(_ad, iCh);
        }
        _chNamesAccess = true;
      }

      _chMemAccess = true;
      // Progress starts only after the loop, because the total is known only once all commands are
      // counted.
      _device.OnActivity(0, _nSentCmdCount, "Reading channels memory...");
    }

    /// <summary>
    /// Reads only the expander names, one command per channel index, and ends through the CH_MEM2
    /// branch of RxMsg.
    /// </summary>
    public void ReadChNamesExp()
    {
      _nSentCmdCount = 0;
      _nRecRespCount = 0;
      _status = Status.Reading;

      // Read channel names in expander
      this.ChMem.ChNamesExp.Clear();
      for (int iCh = 0; iCh < _chCount; iCh++)
      {
        _nSentCmdCount ++;
        _device.SendCmd_ReadChName(_ad, iCh);
      }
      _chNamesAccess = true;

      _device.OnActivity(0, _nSentCmdCount, "Reading channel names memory...");
    }

    /// <summary>
    /// The names come from the argument, not from ChMem; one write is counted and sent per
    /// dictionary entry.
    /// </summary>
    public void WriteChNamesExp(Dictionary<int, ChMem.ChNameExp> chNamesExp)
    {
      _nSentCmdCount = 0;
      _nRecRespCount = 0;
      _status = Status.Writing;

      // Write channel names in expander
      foreach (ChMem.ChNameExp chName in chNamesExp.Values)
      {
        _nSentCmdCount ++;
        _device.SendCmd_WriteChName(_ad, chName.Channel, chName.Name, chName.Expander);
      }
      _chNamesAccess = true;

      _device.OnActivity(0, _nSentCmdCount, "Writing channel names memory...");
    }



    /// <summary>
    /// Replies update ChMem even when Idle, but they are counted and reported only while an
    /// operation runs. Messages with an unexpected size or an out-of-range index are ignored and
    /// not counted.
    /// </summary>
    public void RxMsg(WBMsg msg)
    {
      switch (msg.Command)
      {
        // CH
        case WBMsg.CMD.MEMCHANNEL:
          // Payload layout: byte 0 is the group, byte 1 the channel, byte 2 the flags, and from
          // byte 3 the frequency decoded with the base unit and endianness.
          if (msg.PayloadSize == 6)
          {
            // Get CH parameters
            int    grNum = msg.Payload[0];
            int    chNum = msg.Payload[1];
            byte   flags = msg.Payload[2];
            int    freq  = ChMem.GetFreqFromMsgPayload(msg.Payload, 3, _freqBaseUnitHz, _endianess);

            if ((grNum >= 0) && (grNum < _grCount) && 
                (chNum >= 0) && (chNum < _chCount) )
            {
              // The whole channel entry is replaced by a new object, both after a read and after a
              // write reply.
              _chMem.Groups[grNum].Channels[chNum] = new ChMem.Channel(flags, freq);

              if (_status == Status.Reading)
              {
                string txt = "Reading channels memory...";
                _nRecRespCount ++;
                _device.OnActivity(_nRecRespCount, _nSentCmdCount, txt);
                if (_nRecRespCount == _nSentCmdCount)
                {
                  _status = Status.Idle;

                  // Check for any missed CH
                  for (int iGr = 0; iGr < _grCount; iGr++)
                  {
                    // Read missed CH header
                    if (!_chMem.Groups[iGr].IsRead)
                    {
                      _device.SendCmd_ReadGrHeader(_ad, iGr);
                    }

                    // Read missed CH
                    for (int iCh = 0; iCh < _chCount; iCh++)
                    {
                      if (_chMem.Groups[iGr].Channels[iCh].Freq == 0)
                      {
                        _device.SendCmd_ReadCh(_ad, iGr, iCh);
                      }
                    }
                  }

                  // Call event
                  _device.OnActivity(1, 1, "Channels memory read.");
                  OnAllChMemRead(ActivityResultCode.Success, "");
                }
              }
              else if (_status == Status.Writing)
              {
                _nRecRespCount ++;
                string txt = "Writing channels memory...";
                _device.OnActivity(_nRecRespCount, _nSentCmdCount, txt);
                if (_nRecRespCount == _nSentCmdCount)
                {
                  _status = Status.Idle;

                  // Call event
                  _device.OnActivity(1, 1, "Channels memory written.");
                  OnAllChMemWritten(ActivityResultCode.Success, "");
                }
              }
            }
          }
        break;
      
        // GR_HDR
        case WBMsg.CMD.MEMGROUP:
          // Header payloads from 10 to 42 bytes are accepted; byte 0 is the group, and
          // SetHeaderFromPayload parses the payload.
          if ((msg.PayloadSize >= 10) && 
              (msg.PayloadSize <= 42))
          {
            // Get group header
            int grNum = msg.Payload[0];
            if ((grNum >= 0) && (grNum < _grCount))
            {
              _chMem.Groups[grNum].SetHeaderFromPayload(msg.Payload);

              // Header replies count toward the total in both reads and writes.
              if (_status != Status.Idle)
              {
                // Update progress bar
                _nRecRespCount ++;
                string txt;
                if (_status == Status.Reading)
                {
                  txt = "Reading ";
                }
                else
                {
                  txt = "Writing ";
                }
                txt += "channels memory...";
                _device.OnActivity(_nRecRespCount, _nSentCmdCount, txt);
                // A group with no channels sent ends the activity on its header.
                if (_nRecRespCount == _nSentCmdCount)
                {
                  _device.OnActivity(1, 1, "Channels memory " + (_status == Status.Reading ? "read." : "written."));
                  EndActivity();
                }
              }
            }
          }
        break;

        // Serial number | Subcmd GET_CHNAME
        case WBMsg.CMD.CH_MEM2:
          // Only the CHMEM2_NAME subcommand is handled; its 11-byte payload carries the channel
          // number in byte 1.
          WBMsg.SubCmd subCmd = msg.SubCommand;
          if (subCmd == WBMsg.SubCmd.CHMEM2_NAME)
          {
            if (msg.PayloadSize == 11)
            {
              int chNum = msg.Payload[1];
              if (chNum < _chCount)
              {
                // A missing entry is created from the payload; an existing one is updated in
                // place.
                if (!(_chMem.ChNamesExp.ContainsKey(chNum) && (_chMem.ChNamesExp[chNum] != null)))
                {
                  // Create chNameExp
                  _chMem.ChNamesExp.Add(chNum, ChMem.ChNameExp.CreateFromPayload(msg.Payload));
                }
                else
                {
                  // Update chNameExp
                  _chMem.ChNamesExp[chNum].SetFromPayload(msg.Payload);
                }

                if (_status != Status.Idle)
                {
                  _nRecRespCount ++;
                  // End of memory read operation ?
                  if (_nRecRespCount == _nSentCmdCount)
                  {
                    string msg1 = "Channels memory ";
                    if (_status == Status.Reading)
                    {
                      msg1 += "read";
                    }
                    else
                    {
                      msg1 += "written";
                    }
                    _device.OnActivity(1, 1, msg1);
                    EndActivity();
                  }
                  else
                  {
                    // Still waiting for acknowledgement
                    string text1;
                    if (_status == Status.Reading)
                    {
                      text1 = "Reading ";
                    }
                    else
                    {
                      text1 = "Writing ";
                    }
                    text1 += "channels memory...";
                    _device.OnActivity(_nRecRespCount, _nSentCmdCount, text1);
                  }
                }
              }
            }
          }
          break;
      }
    }

    /// <summary>
    /// Ends the running read or write. Idle is set before the event handlers run, so one of them
    /// may start a new read or write.
    /// </summary>
    private void EndActivity()
    {
      Status done = _status;
      _status = Status.Idle;
      if (done == Status.Reading)
      {
        OnAllChMemRead(ActivityResultCode.Success, "");
      }
      else
      {
        OnAllChMemWritten(ActivityResultCode.Success, "");
      }
    }

    // Events
    protected void OnAllChMemRead(ActivityResultCode result, string msg)
    {
      if (AllChMemRead != null)
      {
        AllChMemRead(_device, new ActivityDoneEventArgs(result, msg));
      }
    }

    protected void OnAllChMemWritten(ActivityResultCode result, string msg)
    {
      if (AllChMemWritten != null)
      {
        AllChMemWritten(_device, new ActivityDoneEventArgs(result, msg));
      }
    }



    private enum Status
    {
      Idle,
      Writing,
      Reading
    }
  }
}
