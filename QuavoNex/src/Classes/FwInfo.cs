/*
 * Holds one firmware description as read-only values. The constructor parses the version string
 * into a Version, keeps the date and description as given, and maps the processor name to a
 * WDevice.Processor value.
 */
using System;

using SeldeVo;

namespace QuavoNex.Classes
{
	public class FwInfo
	{
		private Version _version;
		private string _date;
		private WDevice.Processor _processor;
		private string _descr;

		public FwInfo(string ver, string date, string processor, string descr) 
		{
			// Version's constructor throws on a null or malformed string, including one with a
			// single component such as "1", so the whole FwInfo construction fails.
			_version = new Version(ver);
			_date = date;

			switch (processor)
			{
				case "MSP430": _processor = WDevice.Processor.TI_MSP430FX5XX; break;
				// Any processor name other than the exact, case-sensitive "MSP430" maps to Unknown
				// instead of failing.
				default:	   _processor = WDevice.Processor.Unknown;   break;
			}

			_descr = descr;
		}
		//----------------------------------------------------------------


		public Version Version
		{
			get { return _version; }
		}

		public string Date
		{
			get { return _date; }
		}

		public WDevice.Processor Processor
		{
			get { return _processor; }
		}

		public string Descr
		{
			get { return _descr; }
		}
	}
}
