using System;

namespace QuavoNex.Classes
{
	/// <summary>
	/// An inclusive range of serial numbers. The numeric form is only the last five digits.
	/// </summary>
	internal class SerialRange
	{
		private string _start;
		private string _end;
		private int _nStart;
		private int _nStop;

		public SerialRange(string start, string stop) 
		{
			_start = start;
			_end = stop;

			// преобразовываем серийный номер в числовой формат (последние 5 цифр)
			_nStart = SerialToNumber(start);
			// Both ends must be eight characters after trimming, and their last five characters
			// must be decimal digits. Otherwise this throws.
			_nStop = SerialToNumber(stop);

			// The start must be strictly below the end, so a range that holds a single serial is
			// rejected.
			if (_nStart >= _nStop)
			{
				throw new SystemException(string.Format("Invalid serial range: {0} - {1}.", start, stop));
			}
		}
		//----------------------------------------------------------------

		// возвращает числовое значение серийного номера для сравнения (последние 5 цифр)
		public static int SerialToNumber(string serial)
		{
			// Leading and trailing spaces are ignored before the length check.
			string sNum = serial.Trim();

			if (sNum.Length != 8)
			{
				throw new SystemException("Invalid serila length.");
			}

			// оставляем последние 5 символов
			sNum = sNum.Substring(sNum.Length - 5, 5);

			// For example, "AB012345" gives "12345", which becomes 12345. Non-digit characters
			// make Convert throw a FormatException.
			return Convert.ToInt32(sNum, 10);
		}
		//------------------------------------------------------------

		/// <summary>
		/// Проверяет, входит ли серийный номер в диапазон
		/// </summary>
		/// <param name="serial"></param>
		/// <returns></returns>
		public bool IsInRange(string serial)
		{
			int serNum = SerialToNumber(serial);
			// Both bounds are inclusive.
			return ((_nStart <= serNum) && (serNum <= _nStop));
		}
		//------------------------------------------------------------

		/// <summary>
		/// Сравнение серийных номеров
		/// </summary>
		/// <param name="s1"></param>
		/// <param name="s2"></param>
		/// <returns></returns>
		public static bool AreEqual(string s1, string s2)
		{
			// Serials are equal when their last five digits match, even if their first three
			// characters differ.
			int n1 = SerialToNumber(s1);
			int n2 = SerialToNumber(s2);
			return (n1 == n2);
		}
		//------------------------------------------------------------

		public string Start
		{
			get { return _start; }
		}

		public string End
		{
			get { return _end; }
		}
	}
}
