/*
 * Holds PLL frequency limits, a crystal value and a reference divider, read from a 10-byte device
 * payload, and derives the step size from them.
 */
using System;
using System.Linq;

namespace SeldeVo
{
	public class PllSetup
	{
		private Int16 _minFreq;
		private Int16 _maxFreq;
		private int _xtal;
		private Int16 _rdiv;
		private int _step;

		public PllSetup(Int16 minFreq, Int16 maxFreq, int xtal, Int16 rdiv)
		{
			_minFreq = minFreq;
			_maxFreq = maxFreq;
			_xtal = xtal;
			_rdiv = rdiv;
			// Integer division drops the remainder, so 12800000 / 1024 gives 12500; an rdiv of
			// zero throws DivideByZeroException.
			_step = _xtal / _rdiv;
		}

		public static PllSetup CreateFromPayload(byte[] data,int index,WDevice.Endianess endianess)
		{
			PllSetup pll = null;

			// Big-endian fields are byte-reversed in place, which changes the caller's array,
			// before BitConverter reads them at offsets 0, 2, 4 and 8.
			if (endianess==WDevice.Endianess.Big)
			{
				Array.Reverse(data, index, 2);
				Array.Reverse(data, (index + 2), 2);
				Array.Reverse(data, (index + 4), 4);
				Array.Reverse(data, (index + 8), 2);
			}
			Int16 minFreq = BitConverter.ToInt16(data, index);
			Int16 maxFreq = BitConverter.ToInt16(data, index+2);
			int xTal = BitConverter.ToInt32(data, index+4);
			Int16 rDiv = BitConverter.ToInt16(data, index+8);
			pll = new PllSetup(minFreq, maxFreq, xTal, rDiv);
			return pll;
		}

		public Int16 MinFreq {
			get { return _minFreq; }
		}
		public Int16 MaxFreq
		{
			get { return _maxFreq; }
		}
		public int xTal
		{
			get { return _xtal; }
		}
		public Int16 RDiv
		{
			get { return _rdiv; }
		}
		public int Step
		{
			get { return _step; }
		}
	}
}
