/*
 * Holds one block of image data with its load address and checksum, and provides the
 * data-splitting step that subclasses use to implement Split; the checksum rules belong to
 * subclasses.
 */
using System;

namespace Norberio.Common.File
{
    public class UpgradeRecord
    {
        public UpgradeRecord() { }

        public UpgradeRecord(byte len, uint loadOffset, byte[] data)
        {
            _dataLen = len;
            _loadOffset = loadOffset;
            if (data != null)
            {
                // Only the first len bytes are kept, so a longer data array is cut down to len.
                _data = new byte[_dataLen];
                if (_dataLen == data.Length)
                    _data = (byte[])data.Clone();
                else
                {
                    for (int i = 0; i < _dataLen; i++)
                        _data[i] = data[i];
                }
            }
        }

        public UpgradeRecord(UpgradeRecord record)
        {
            _dataLen = record._dataLen;
            _loadOffset = record._loadOffset;
            if (record._data != null)
                _data = (byte[])record._data.Clone();
                
            _checksum = record._checksum;
        }

        public virtual UpgradeRecord Split(int remSize)
        {
            throw new SystemException("UpgradeRecord::UpgradeRecord() must be overriden in derived class!");
        }

        protected byte[] InitSplit(int remSize)
        {
            int i;
            // The first DataLen - remSize bytes stay with this record and the last remSize bytes
            // are returned; remSize must not exceed DataLen.
            byte[] cuttedData = new byte[_dataLen - remSize];
            byte[] remData = new byte[remSize];
            for (i = 0; i < (_dataLen - remSize); i++)
                cuttedData[i] = _data[i];
            for (int j = 0; j < remSize; j++, i++)
                remData[j] = _data[i];

            // Update Self values
            _data = (byte[])cuttedData.Clone();
            _dataLen -= (byte)remSize;

            return remData;
        }

        public virtual void UpdateChecksum() { }

        /// <summary>
        /// Returns the internal array, so a caller that changes its bytes must then call
        /// UpdateChecksum.
        /// </summary>
        public byte[] Data
        {
            get { return _data; }
        }

        public byte DataLen
        {
            get { return _dataLen; }
        }

        public uint LoadOffset
        {
            get { return _loadOffset; }
        }

        public byte Checksum
        {
            get { return _checksum; }
        }


        protected byte _dataLen;
        protected byte[] _data;
        protected uint _loadOffset;
        protected byte _checksum;
    }
}
