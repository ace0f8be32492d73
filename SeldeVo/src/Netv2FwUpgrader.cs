/*
 * Runs a firmware upgrade as a state machine driven by bootloader replies passed to RxMsg.
 * FwUpgrade loads a Hex or SRec file and sends the erase commands. Once every erase block is
 * acknowledged, records are written one at a time. With verify, each write acknowledgement
 * triggers a read-back that is compared with the record; otherwise it moves straight to the next
 * record. The upgrade ends with Done when the file's end record is reached or a comparison fails,
 * and progress is reported as a percentage only when it changes.
 */
using System;
using Norberio.DevComm;
using Norberio.Common.File;

namespace SeldeVo
{
  public class Netv2FwUpgrader
  {
    private const string ERASING_DEVICE       = "Erasing device...";
    private const string PROGRAMMING_DEVICE   = "Programming device...";
    public event ActivityDoneEventHandler Done = null;

    private Status _status;

    private WDevice _device;

    /// <summary>
    /// Selects how record types and addresses are interpreted, both when writing and when reading
    /// back.
    /// </summary>
    private WDevice.WrMemFile _wrMemFileType;
    /// <summary>
    /// Upper 16 bits of the address for Hex data records, set by extended linear address records.
    /// </summary>
    private int               _wrMemAdH;
    private bool              _verify;

    private UpgradeRecord _lastRecord;
    private UpgradeFile   _upgFile;
    /// <summary>
    /// Counts erase acknowledgements while erasing, then becomes the index into the file's records
    /// while writing.
    /// </summary>
    private int _pktIdx;
    private int _erasingBlocks;
    /// <summary>
    /// Starts as the file's record count and grows by one whenever a record is split, so progress
    /// stays in step.
    /// </summary>
    private int _recordsCount;
    /// <summary>
    /// Last percentage sent to the device, used to suppress repeated identical reports.
    /// </summary>
    private int _percentage;



    public bool Running { get { return _status != Status.Idle; } }



    public Netv2FwUpgrader(WDevice device)
    {
      if (device == null)
      {
        throw new SystemException("Null device passed to Netv2FwUpgrader constructor");
      }

      _status = Status.Idle;

      _device = device;
    }



    /// <summary>
    /// Any failure while creating or loading the file is rethrown wrapped. In that case the status
    /// is not set to Erasing, so replies keep being ignored.
    /// </summary>
    public void FwUpgrade(string fileName, WDevice.WrMemFile fileType, bool check)
    {
      try
      {
        // Load file
        if (_upgFile != null)
        {
          _upgFile = null;
        }
        switch (fileType)
        {
          case WDevice.WrMemFile.Hex:
            _upgFile = new Hex();
            break;
          case WDevice.WrMemFile.SRec:
            _upgFile = new SRec();
            break;
          default:
            throw new Exception("Invalid upgrade file format");
        }
        _upgFile.Load(fileName);

        // Start erasing flash in device(s)
        _recordsCount  = _upgFile.Records.Count;
        _wrMemFileType = fileType;
        _verify        = check;
        // Set before any erase is sent, because RxMsg ignores every reply while Idle.
        _status        = Status.Erasing;
        _pktIdx        = 0;
        _percentage    = 0;
        EraseDeviceMemories();
      }
      catch (Exception ex)
      {
        throw new Exception("Error occurred loading upgrade file.", ex);
      }
    }
    
    /// <summary>
    /// Each memory flagged EraseForUpgrade is split into erase commands no larger than
    /// EraseSectorSize; for example, a size of 10000 with 4096-byte sectors gives 4096, 4096 and
    /// 1808, which is 3 blocks. _erasingBlocks is the number of acknowledgements to wait for.
    /// </summary>
    private void EraseDeviceMemories()
    {
      _erasingBlocks = 0;
      _pktIdx = 0;
      // All blocks are counted before the first is sent, as its answer can come back while this
      // method still sends.
      for (int i = 0; i < _device.Memories.Length; i++)
      {
        if (_device.Memories[i].EraseForUpgrade)
        {
          _erasingBlocks += (_device.Memories[i].Size + _device.Memories[i].EraseSectorSize - 1) / _device.Memories[i].EraseSectorSize;
        }
      }
      for (int i = 0; i < _device.Memories.Length; i++)
      {
        if (_device.Memories[i].EraseForUpgrade)
        {
          int sizeToErase = _device.Memories[i].Size;
          int baseAd      = _device.Memories[i].BaseAd;
          while (sizeToErase > 0)
          {
            // Erasing sector per sector
            int sectorSizeToErase = Math.Min(_device.Memories[i].EraseSectorSize, sizeToErase);
            _device.SendCmd_EraseMemory(baseAd, sectorSizeToErase);
            baseAd += sectorSizeToErase;
            sizeToErase -= sectorSizeToErase;
          }
        }
      }
    }

    /// <summary>
    /// Compares the read-back payload from byte 1 onward with the last written record; byte 0 is
    /// not compared.
    /// </summary>
    private bool CheckWriteLastRecord(WBMsg rxMsg)
    {
      // Received data
      for (int i = 0; i < _lastRecord.DataLen; i++)
      {
        if (rxMsg.Payload[1 + i] != _lastRecord.Data[i])
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Reads back the same address the write used and moves to Reading, so only the next BL_READ
    /// reply is accepted.
    /// </summary>
    private void VerifyLastRecord()
    {
      int reqAd;
      // Verify record
      switch (_wrMemFileType)
      {
        case WDevice.WrMemFile.Hex:
          reqAd = (_wrMemAdH << 16) + (ushort)_lastRecord.LoadOffset;
          break;
        case WDevice.WrMemFile.SRec:
          reqAd = (int)_lastRecord.LoadOffset;
          break;
        default:
          return;
      }
      _device.SendCmd_ReadMemory(reqAd, _lastRecord.DataLen);
      _status = Status.Reading;
    }

    private enum Status
    {
      Idle,
      Erasing,
      Writing,
      Reading
    }

    /// <summary>
    /// Replies are ignored while Idle, and so are subcommands that do not match the current status.
    /// </summary>
    public void RxMsg(WBMsg msg)
    {
      if (Running)
      {   
        switch (msg.Command)
        {
          case WBMsg.CMD.BOOTLOADER:
            switch (msg.SubCommand)
            {
              case WBMsg.SubCmd.BL_ERASE:
                
                if (_status == Status.Erasing)
                {
                  // Each BL_ERASE reply counts one block; programming starts with the reply that
                  // reaches _erasingBlocks.
                  _pktIdx++;

                  if (_pktIdx < _erasingBlocks)
                  {
                    // progress bar
                    OnActivity(_pktIdx, _erasingBlocks, ERASING_DEVICE);
                  }
                  else
                  {
                    // Start programming
                    _pktIdx = 0;
                    // Hex addresses start in the lowest 64 KB until an extended linear address
                    // record changes the upper part.
                    _wrMemAdH = 0;
                    // A file with no writable data record before its end record finishes at once
                    // with Success.
                    if (!LoadAndWriteNextRecord())
                    {
                      OnActivity(1, 1, "Write memory completed");
                      OnDone(ActivityResultCode.Success);
                    }
                  }
                }
                break;

              case WBMsg.SubCmd.BL_READ:
                if ( (_status == Status.Reading) )
                {
                  // Verify values read
                  bool dataVerified = true;
                  if (_verify)
                  {
                    dataVerified = CheckWriteLastRecord(msg);
                  }

                  if (dataVerified)
                  {
                    _pktIdx++;
                    if( ! LoadAndWriteNextRecord() )
                    {         
                      OnActivity(1, 1, "Write memory completed");
                      OnDone(ActivityResultCode.Success);
                    }
                    else
                    {   // progress bar
                      OnActivity(_pktIdx, _recordsCount, PROGRAMMING_DEVICE);
                    }
                  }
                  else
                  {
                    OnActivity(1, 1, "Write memory varify failed");
                    OnDone(ActivityResultCode.WrVerifyFailed, "Write memory varify failed");
                  }
                }
                break;
              case WBMsg.SubCmd.BL_WRITE:
                if ( (_status == Status.Writing) )
                {
                  // With verify, a write acknowledgement only starts the read-back; the record
                  // index advances after the BL_READ reply matches.
                  if (_verify)
                  {
                    VerifyLastRecord();
                  }
                  else
                  {
                    _pktIdx++;
                    if (!LoadAndWriteNextRecord())
                    {
                      OnActivity(1, 1, "Write memory completed");
                      OnDone(ActivityResultCode.Success);
                    }
                    else
                    { // progress bar
                      OnActivity(_pktIdx, _recordsCount, PROGRAMMING_DEVICE);
                    }
                  }
                }
                break;
            }
            break;
        }
      }
    }



    /// <summary>
    /// Walks from _pktIdx, skipping non-data records and data records outside any defined memory,
    /// and sends the first writable one. Returns false when the end record is reached. The file
    /// must contain an end record, or the index runs past Records.
    /// </summary>
    private bool LoadAndWriteNextRecord()
    {
      bool result = true;
      bool goNext = true;
      int  reqAd;

      // Skip record until next write record is found
      switch (_wrMemFileType)
      {
        case WDevice.WrMemFile.Hex:

          while (goNext)
          {
            Hex.Record record = _upgFile.Records[_pktIdx] as Hex.Record;

            switch (record.RecordType)
            {
              case Hex.Record.Type.Data:
                // The ushort cast keeps the low 16 bits of the offset; for example, upper part
                // 0x0001 with offset 0x2000 gives 0x12000.
                reqAd = (_wrMemAdH << 16) + (ushort)record.LoadOffset;
                if (WriteRecord(reqAd, record))
                {
                  goNext = false;
                }
                else
                {
                  _pktIdx++;
                }
                break;

              case Hex.Record.Type.ExtLinearAd:
                // Read big-endian from two bytes; for example, data 0x00, 0x08 gives 8, so the
                // following addresses start at 0x80000.
                _wrMemAdH = (record.Data[0] << 8) + record.Data[1];
                _pktIdx++;
                break;

              case Hex.Record.Type.EndOfFile:
                goNext = false;
                result = false;
                break;

              default:
                _pktIdx++;
                break;
            }
          }
          break;

        case WDevice.WrMemFile.SRec:

          while (goNext)
          {
            SRec.Record record = _upgFile.Records[_pktIdx] as SRec.Record;

            switch (record.RecordType)
            {
              case SRec.Record.Type.S1:
              case SRec.Record.Type.S2:
              case SRec.Record.Type.S3:
                // SRec data records carry the full address, so no upper part is combined.
                reqAd = (int)record.LoadOffset;
                if (WriteRecord(reqAd, record))
                {
                  goNext = false;
                }
                else
                {
                  _pktIdx++;
                }
                break;

              case SRec.Record.Type.S7:
              case SRec.Record.Type.S8:
              case SRec.Record.Type.S9:
                goNext = false;
                result = false;
                break;

              case SRec.Record.Type.S4:
              case SRec.Record.Type.S6:
              default:
                _pktIdx++;
                break;
            }
          }
          break;
      }
      return result;
    }

    /// <summary>
    /// Returns false for a record outside every defined memory so that the caller skips it. When
    /// the record exceeds the device receive buffer, the part split off is inserted right after it
    /// and written next.
    /// </summary>
    private bool WriteRecord(int ad, UpgradeRecord record)
    {
      // Check if in range of a defined memory
      if (_device.IsInRange(ad, record.DataLen))
      {
        // Split into smaller records if too large
        int diff = _device.ExceedsDeviceRxBuffer(record.Data, _device.Protocol);
        if (diff >= 0)
        {
          // A result of 0 still means one byte too many, so at least one byte is cut.
          diff++;
          // The overflow already counts escaped bytes, and each data byte cut takes at least one
          // byte off the packet, so cutting diff bytes is enough.
          BreakLongRecord(record, _pktIdx, diff);
        }

        // Write record
        _lastRecord = record;
        _device.SendCmd_WriteMemory(ad, _lastRecord.Data);
        _status = Status.Writing;
        return true;
      }
      return false;
    }

    internal UpgradeRecord BreakLongRecord(UpgradeRecord record, int idx, int exRxBuffSize)
    {
      // Check if the upgradeRecord is too long and fragment it into upto device rx buffer sized
      if (exRxBuffSize % 2 != 0)
      {
        // Rounded up to an even count; for example, 3 becomes 4.
        exRxBuffSize++;
      }
      UpgradeRecord truncRecord = record.Split(exRxBuffSize);

      // The piece is inserted only when a file is loaded and idx is a valid index, and
      // _recordsCount is kept equal to the record list.
      if (_upgFile != null && _upgFile.Records.Count > idx)
      {
        _upgFile.Records.Insert(idx + 1, truncRecord);
        _recordsCount++;
      }

      return truncRecord;
    }

    private void OnDone(ActivityResultCode result)
    {
      OnDone(result, "");
    }

    /// <summary>
    /// Idle is set before the handlers run, so any late bootloader reply is ignored.
    /// </summary>
    private void OnDone(ActivityResultCode result, string msg)
    {
      // Bootloader answers after the end are no longer the upgrader's.
      _status = Status.Idle;
      if (Done != null)
      {
        Done(_device, new ActivityDoneEventArgs(result, msg));
      }
    }
    
    private void OnActivity(int index, int max, string text)
    {
      // Integer percentage; for example, record 3 of 8 gives 300 / 8 = 37. A value equal to the
      // last one is not sent again.
      int percentage = (index * 100) / max;
      if (percentage != _percentage)
      {
        _percentage = percentage;
        _device.OnActivity(_percentage, text);
      }
    }
  }
}
