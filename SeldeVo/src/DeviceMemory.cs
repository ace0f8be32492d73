/*
 * Describes one region of device memory by base address, size, memory type and erase sector size,
 * and tests whether a block of addresses lies wholly inside it.
 */
using System;

namespace SeldeVo
{
	public class DeviceMemory
	{
		private int _baseAd;
		private int _size;
		private WDevice.MemType _memType;
		private int _eraseSectorSize;
		private bool _eraseForUpgrade;

		public DeviceMemory(int baseAd, int size,WDevice.MemType memType, int eraseSectorSize, bool eraseForUpgrade)
		{
			_baseAd = baseAd;
			_size = size;
			_memType = memType;
			_eraseSectorSize = eraseSectorSize;
			_eraseForUpgrade = eraseForUpgrade;
		}

		/// <summary>
		/// The region runs from base up to base plus size, with the end excluded: with base 0x1000
		/// and size 0x100, a block at 0x10F0 of 0x10 bytes fits, but one of 0x11 bytes does not.
		/// </summary>
		public bool IsInRange(int ad, int size)
		{
			if (ad >= _baseAd && ad + size <= _baseAd + _size)
			{
				return true;
			}
			return false;
		}
		public bool IsInRange(int ad)
		{
			// A single address is a block of one byte, so the end address itself is outside.
			return IsInRange(ad, 1);
		}

		public int BaseAd
		{
			get { return _baseAd; }
		}
		public int Size
		{
			get { return _size; }
		}
		public WDevice.MemType Type
		{
			get { return _memType; }
		}
		public int EraseSectorSize
		{
			get { return _eraseSectorSize; }
		}
		public bool EraseForUpgrade
		{
			get { return _eraseForUpgrade; }
		}
	}
}
