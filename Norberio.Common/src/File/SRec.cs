/*
 * Loads and saves S-record text files, one record per line, as a list of SRec.Record objects held
 * by the UpgradeFile base. Record.Create parses one line and checks its checksum, and Save formats
 * each record back into hex text. Split moves the tail of a record's data into a new record at the
 * following address and recomputes the checksum on both. The byte count kept in _len covers the
 * address, data and checksum bytes, while the base DataLen holds only the data length; the
 * checksum is right only while the two agree.
 */
using System;
using System.Text;
using System.IO;

namespace Norberio.Common.File
{
    public class SRec : UpgradeFile
    {
        public override void Load(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            
            if (fileInfo.Exists)
            {
                StreamReader sr = null;
                
                try
                {
                    sr = new StreamReader(fileName);
                    // The list is cleared only after the file has opened; if a later line fails to
                    // parse, the records read before it stay in the list and the exception goes to
                    // the caller.
                    _records.Clear();
                    string line = sr.ReadLine();
                    while (line != null)
                    {
                        _records.Add(Record.Create(line));
                        line = sr.ReadLine();
                    }
                    sr.Close();
                }
                catch (Exception e)
                {
                    if (sr != null) sr.Close();
                    throw e;
                }
            }
            else
            {
                throw new Exception(String.Format("File: {0} doesn't exist.", fileName));
            }
        }

        public override void Save(string fileName)
        {
            StreamWriter streamWriter = new StreamWriter(fileName, false);
            
            try
            {
                string line;
                Record record;
                for (int index = 0; index < this.Records.Count; ++index)
                {
                    record = this.Records[index] as Record;
                    line = record.RecordType.ToString();
                    switch (record.RecordType)
                    {
                        case Record.Type.S0:
                        case Record.Type.S1:
                        case Record.Type.S5:
                        case Record.Type.S9:
                            // The count field is the data bytes plus the address bytes plus one
                            // checksum byte: an S1 record with 16 data bytes writes 13 in hex,
                            // then a four-digit address.
                            line += string.Format("{0:X2}{1:X4}", record.DataLen + 2 + 1, record.LoadOffset);
                            break;
                        case Record.Type.S2:
                        case Record.Type.S8:
                            line += string.Format("{0:X2}{1:X6}", record.DataLen + 3 + 1, record.LoadOffset);
                            break;
                        case Record.Type.S3:
                        case Record.Type.S7:
                            line += string.Format("{0:X2}{1:X8}", record.DataLen + 4 + 1, record.LoadOffset);
                            break;
                    }
                    // Data is null only for a record built from a null array, and such a record
                    // writes no data bytes.
                    if (record.Data != null)
                    {
                        for (int i = 0; i < record.Data.Length; ++i)
                        {
                            line += string.Format("{0:X2}", record.Data[i]);
                        }
                    }
                    // The stored checksum is written as it is, so a record whose bytes were
                    // changed in place needs UpdateChecksum first.
                    line += string.Format("{0:X2}", record.Checksum);
                    streamWriter.WriteLine(line);
                }
            }
            catch (Exception ex)
            {
                // A failed write closes the stream and deletes the partial file before rethrowing.
                streamWriter.Close();
                FileInfo fileInfo = new FileInfo(fileName);
                fileInfo.Delete();
                throw ex;
            }
            streamWriter.Close();
        }

        public class Record : UpgradeRecord
        {
            /// <summary>
            /// The S-record byte count: address length plus data length plus one for the checksum.
            /// </summary>
            protected byte _len;
            private SRec.Record.Type _type;

            private Record()
            {
            }

            public Record(byte len, uint loadOffset, Record.Type type, byte[] data)
                : base(len, loadOffset, data)
            {
                this._type = type;
                // Here len is the data length, so for S2 with 10 data bytes _len becomes 10 + 3 +
                // 1 = 14.
                this._len = (byte)(len + AddressLength(type) + 1);
                this._checksum = this.CalculateChecksum();
            }

            public Record(Record record)
                : base(record)
            {
                this._type = record._type;
                this._len = record._len;
            }

            public static Record Create(string line)
            {
                line = line.Trim();
                string errorMessage;
                if (line[0] == 'S')
                {
                    Record record = new Record();
                    try
                    {
                        int pos = 1;
                        string hex = line.Substring(pos, 1);
                        // A type with no case below (such as S4 or S6) converts without error but
                        // matches no case, leaving dataLen 0.
                        record._type = (Record.Type)Convert.ToByte(hex, 16);
                        pos++;
                        hex = line.Substring(pos, 2);
                        record._len = Convert.ToByte(hex, 16);
                        pos += 2;
                        byte dataLen = 0;
                        switch (record._type)
                        {
                            case Record.Type.S0:
                            case Record.Type.S1:
                            case Record.Type.S5:
                            case Record.Type.S9:
                                hex = line.Substring(pos, 4);
                                record._loadOffset = Convert.ToUInt16(hex, 16);
                                pos += 4;
                                // For a two-byte address, the data length is the count minus two
                                // address bytes and one checksum byte: a count of 0x13 gives 16
                                // data bytes.
                                dataLen = (byte)(record._len - 3);
                                break;
                            case Record.Type.S2:
                            case Record.Type.S8:
                                hex = line.Substring(pos, 6);
                                record._loadOffset = Convert.ToUInt32(hex, 16);
                                pos += 6;
                                dataLen = (byte)(record._len - 4);
                                break;
                            case Record.Type.S3:
                            case Record.Type.S7:
                                hex = line.Substring(pos, 8);
                                record._loadOffset = Convert.ToUInt32(hex, 16);
                                dataLen = (byte)(record._len - 5);
                                pos += 8;
                                break;
                        }
                        record._dataLen = dataLen;
                        record._data = new byte[dataLen];
                        for (int index = 0; index < record._data.Length; ++index)
                        {
                            // A line shorter than its count requires makes Substring throw, and
                            // the catch turns that into a parse error that quotes the line.
                            hex = line.Substring(pos, 2);
                            record._data[index] = Convert.ToByte(hex, 16);
                            pos += 2;
                        }
                        hex = line.Substring(pos, 2);
                        byte readChecksum = Convert.ToByte(hex, 16);
                        byte calculatedChecksum = record.CalculateChecksum();
                        // On a mismatch the code leaves the try and reaches the throw at the end,
                        // with the computed value in the message.
                        if (readChecksum == calculatedChecksum)
                        {
                            record._checksum = readChecksum;
                            return record;
                        }
                        errorMessage = "Invalid checksum on line:\n";
                        errorMessage = errorMessage + line + "\n";
                        errorMessage += string.Format("Calculated value: {0:X2}.", calculatedChecksum);
                    }
                    catch (Exception ex)
                    {
                        errorMessage = "An error occured parsing srec file line:\n";
                        errorMessage = errorMessage + line + "\n\n";
                        errorMessage = errorMessage + "Error: " + ex.Message;
                    }
                }
                else
                {
                    errorMessage = "Line doesn't start with 'S' character.";
                }
                throw new Exception(errorMessage);
            }

            public override UpgradeRecord Split(int remSize)
            {
                // InitSplit moves the last remSize data bytes out and shrinks DataLen, so the
                // count and checksum are updated to match. Example: 16 bytes at 0x1000 split with
                // remSize 6 keep 10 bytes at 0x1000 and return a record of 6 bytes at 0x100A.
                byte[] data = this.InitSplit(remSize);
                this._len -= (byte)remSize;
                this._checksum = this.CalculateChecksum();
                uint newOffset = this.LoadOffset + this.DataLen;
                return new Record((byte)remSize, newOffset, this._type, data);
            }

            private static int AddressLength(Record.Type type)
            {
                switch (type)
                {
                    case Record.Type.S2:
                    case Record.Type.S8:
                        return 3;
                    case Record.Type.S3:
                    case Record.Type.S7:
                        return 4;
                    default:
                        return 2;
                }
            }

            private byte CalculateChecksum()
            {
                // The checksum sums the count, each byte of the address and each data byte, then
                // takes the ones' complement of the low byte.
                int val = this._len;
                int i;
                // GetBytes on a uint always yields four bytes; the unused high bytes of a two- or
                // three-byte address are zero and add nothing to the sum.
                byte[] bytes = BitConverter.GetBytes(this._loadOffset);
                for (i = 0; i < bytes.Length; ++i)
                    val += bytes[i];
                if (this._data != null)
                {
                    for (i = 0; i < this._data.Length; ++i)
                        val += this._data[i];
                }
                // -(v) - 1 equals ~v, so a sum of 0x18 gives 0xE7.
                return (byte)(-(val & 255) - 1);
            }

            public void UpdateChecksum()
            {
                this._checksum = this.CalculateChecksum();
            }

            public Record.Type RecordType
            {
                get
                {
                    return this._type;
                }
            }

            /// <summary>
            /// Each value matches the digit after 'S', so ToString yields the record prefix and
            /// Create can cast the parsed digit directly.
            /// </summary>
            public enum Type
            {

                S0 = 0,
                S1 = 1,
                S2 = 2,
                S3 = 3,
                S4 = 4,
                S5 = 5,
                S6 = 6,
                S7 = 7,
                S8 = 8,
                S9 = 9,
            }
        }
    }
}
