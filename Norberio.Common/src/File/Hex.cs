/*
 * Reads and writes Intel HEX style text files, where each line is one record: a colon followed by
 * hex digit pairs for length, 16-bit load offset, record type, data bytes and checksum. Load turns
 * each line into a Record through Record.Create, which checks the checksum, and fills the
 * inherited _records list in file order. Save rebuilds each line from the stored fields. Records
 * built in code get their checksum from the constructor, and Split and UpdateChecksum recompute it
 * after fields change, so Save writes the stored value without recalculating it.
 */
using System;
using System.IO;

namespace Norberio.Common.File
{
    public class Hex : UpgradeFile
    {
        #region HexRecord (Inner class)

        public class Record : UpgradeRecord
        {
            #region RecordType Enum

            /// <summary>
            /// Values match the record type byte in a line; Create casts the parsed byte without
            /// checking that it is one of these.
            /// </summary>
            public enum Type
            {
                Data = 0x00,
                EndOfFile = 0x01,
                ExtSegmentAd = 0x02,
                StartSegmentAd = 0x03,
                ExtLinearAd = 0x04,
                StartLinearAd = 0x05
            }

            #endregion

            private Type _type;

            /// <summary>
            /// Used by Create, which fills the fields one by one while parsing.
            /// </summary>
            private Record()
            {}

            public Record(Byte len, UInt32 loadOffset, Type type, byte[] data)
                : base(len, loadOffset, data)
            {
                this._type = type;
                // Computed after _type is set because the type byte is part of the sum.
                this._checksum = this.CalculateChecksum();
            }

            public Record(Record record)
                : base(record)
            {
                this._type = record._type;
            }

            /// <summary>
            /// Parses a single line of the hex file and returns an HexRecord.
            /// </summary>
            /// <param name="line">A line from the hex file</param>
            /// <returns></returns>
            public static Record Create(string line)
            {
                line = line.Trim();

                string errorMessage;


                // Fields are fixed-width hex pairs after the colon: length at index 1, offset at
                // 3, type at 7, data from 9, checksum last. For ":0300300002337A1E" that gives
                // length 3, offset 0x0030, type Data, data 02 33 7A and checksum 0x1E.
                if (line[0] == ':')
                {
                    int index;
                    Record hexRec = new Record();

                    //try to parse the record
                    try
                    {
                        index = 0x01;
                        string temp = line.Substring(index, 2);
                        hexRec._dataLen = Convert.ToByte(temp, 16);
                        // The array is sized from the length field, so a line shorter than that
                        // length makes Substring throw and ends in the catch below.
                        hexRec._data = new Byte[hexRec._dataLen];
                        index += 2;

                        temp = line.Substring(index, 4);
                        hexRec._loadOffset = Convert.ToUInt16(temp, 16);
                        index += 4;

                        temp = line.Substring(index, 2);
                        hexRec._type = (Type)(Convert.ToByte(temp, 16));
                        index += 2;
                        for (int i = 0; i < hexRec._dataLen; i++)
                        {
                            temp = line.Substring(index, 2);
                            hexRec._data[i] = Convert.ToByte(temp, 16);
                            index += 2;
                        }

                        temp = line.Substring(index, 2);
                        byte checksum = Convert.ToByte(temp, 16);
                        byte calculatedChecksum = hexRec.CalculateChecksum();

                        // A checksum mismatch and any exception from Substring or Convert both end
                        // as one thrown Exception carrying the line text.
                        if (checksum == calculatedChecksum)
                        {
                            hexRec._checksum = checksum;
                            return hexRec;
                        }
                        else
                        {
                            errorMessage = "Invalid checksum on line:\n";
                            errorMessage += line + "\n";
                            errorMessage += string.Format("Calculated value: {0:X02}.", calculatedChecksum);
                        }
                    }
                    catch (System.Exception e)
                    {
                        errorMessage = "An error occured parsing hex file line:\n";
                        errorMessage += line + "\n\n";
                        errorMessage += "Error: " + e.Message;
                    }
                }
                else
                {
                    errorMessage = "Line doesn't start with ':' character.";
                }

                //we got to this point, we got a problem...
                throw new System.Exception(errorMessage);
            }

            public override UpgradeRecord Split(int remSize)
            {
                // The checksum is recomputed after InitSplit, so this record's stored checksum
                // matches its fields as InitSplit leaves them.
                byte[] newData = this.InitSplit(remSize);
                this._checksum = this.CalculateChecksum();

                // The new record starts right after the bytes this record keeps: offset 0x0030
                // keeping 0x10 bytes gives 0x0040. The UInt16 cast wraps sums above 0xFFFF.
                UInt16 newOffset = (UInt16)(this._loadOffset + this._dataLen);

                return new Record((byte)remSize, newOffset, this._type, newData);
            }

            /// <summary>
            /// Calculates the record checksum (two's complement of the byte sum).
            /// </summary>
            /// <returns></returns>
            private byte CalculateChecksum()
            {
                // The sum is kept in a byte, so it stays modulo 256. Only the low 16 bits of
                // _loadOffset are added, high byte then low byte.
                byte checksum = this._dataLen;
                checksum += (byte)(this._loadOffset >> 8);
                checksum += (byte)(this._loadOffset & 0xff);
                checksum += (byte)(this._type);

                if (this._data != null)
                {
                    for (int i = 0; i < this._data.Length; i++)
                    {
                        checksum += _data[i];
                    }
                }

                // Negating and truncating gives the two's complement, so all bytes plus the
                // checksum sum to zero modulo 256. For the example line, the sum 0xE2 gives 0x100
                // - 0xE2 = 0x1E.
                checksum = (byte)(-checksum);

                return checksum;
            }

            public override void UpdateChecksum()
            {
                this._checksum = this.CalculateChecksum();
            }

            public Type RecordType
            {
                get 
                { 
                    return _type;
                }
            }
        }

        #endregion

        public override void Load(string fileName)
        {
            // if the file doesn't exit, no point going further
            FileInfo fInfo = new FileInfo(fileName);
            if (fInfo.Exists)
            {
                StreamReader reader = null;

                try
                {
                    reader = new StreamReader(fileName);

                    //clear the array before using it.
                    this._records.Clear();

                    //parse the file line by line
                    string line = reader.ReadLine();
                    // Every line must parse. The first bad line throws out of Load, leaving
                    // _records with only the records parsed before it.
                    while (line != null)
                    {
                        _records.Add(Hex.Record.Create(line));
                        line = reader.ReadLine();
                    }

                    reader.Close();
                }
                catch (System.Exception e)
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }

                    //better luck next time...
                    throw e;
                }
            }
            else
            {
                throw new Exception(string.Format("File: {0} doesn't exist.", fileName));
            }
        }

        public override void Save(string fileName)
        {
            StreamWriter writer = new StreamWriter(fileName, false);

            try
            {
                string line;
                Hex.Record rec;

                for (int index = 0; index < Records.Count; index++)
                {
                    // as yields null for a record that is not a Hex.Record. The resulting
                    // exception lands in the catch, which deletes the partly written file.
                    rec = Records[index] as Hex.Record;

                    // Mirrors the layout Create reads: two digits for length, four for offset and
                    // two for type, in uppercase hex.
                    line = string.Format(":{0:X02}{1:X04}{2:X02}", rec.DataLen, rec.LoadOffset, (int)rec.RecordType);

                    for (int i = 0; i < rec.DataLen; i++)
                    {
                        line += string.Format("{0:X02}", rec.Data[i]);
                    } 

                    // The stored checksum is written as is, so a record whose fields changed needs
                    // UpdateChecksum first or the line will fail Create's check.
                    line += string.Format("{0:X02}", rec.Checksum);
                    writer.WriteLine(line);
                }
            }
            catch (System.Exception e)
            {
                // The writer is closed before the delete so the file handle is released. The file
                // is then removed so no partial output remains, and the exception is rethrown.
                writer.Close();

                //there was a problem saving, so delete the file
                FileInfo fInfo = new FileInfo(fileName);
                fInfo.Delete();

                //data is lost, silly programmer!
                throw e;
            }

            writer.Close();
        }
    }
}
