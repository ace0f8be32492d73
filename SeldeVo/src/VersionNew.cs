/*
 * Turns device payload bytes or a dotted string into a four-field version number with a display
 * string. The payload layout and the print format depend on the device and on whether a boot
 * loader reported the version. Comparison and equality use only the numbers, so unused fields
 * count as zero.
 */
using System;

namespace SeldeVo
{
	public class VersionNew
	{
		public const string NULL_VERSION = "0.0.0.0";
		private const int FIELDS = 4;

		private string _str;
		private int[] _numbers;
		private int _size;
		private bool _new;
		private bool _isProd;

		private VersionNew()
		{
		}

		public static VersionNew CreateFromPayload(bool isBL, byte[] payload, int start, WDevice.Device device, bool prod)
		{
			if (null == payload)
			{
				throw new ArgumentNullException("Null data parameter creating VersionNew class.");
			}

			VersionNew v = new VersionNew();
			v._numbers = new int[FIELDS];
			//Program and ai-32 boot loader report version differntly, set by order 
			switch (device)
			{
				// For these devices the first three bytes are taken in order; a program version
				// also takes its fourth field from start+5 and skips the two bytes between.
				case WDevice.Device.MRK960:
				case WDevice.Device.MRK950:
					if (isBL)
					{
						v._numbers[0] = payload[start];
						v._numbers[1] = payload[start + 1];
						v._numbers[2] = payload[start + 2];
						v._size = 3;
					}
					else
					{
						v._numbers[0] = payload[start];
						v._numbers[1] = payload[start + 1];
						v._numbers[2] = payload[start + 2];
						v._numbers[3] = payload[start + 5];
						v._size = 4;
					}
					v._new = false;
					break;
				// These devices store the fields in reverse byte order: bytes 5, 2, 1 at start
				// give fields 1, 2, 5.
				case WDevice.Device.MPR30_ENG:
				case WDevice.Device.MPR30_IEM:
					v._numbers[0] = payload[start + 2];
					v._numbers[1] = payload[start + 1];
					v._numbers[2] = payload[start];
					v._size = 3;
					v._new = true;
					break;
				case WDevice.Device.MTK952:
					v._numbers[0] = payload[start + 2];
					v._numbers[1] = payload[start + 1];
					v._numbers[2] = payload[start];
					v._size = 3;
					v._new = true;
					// Only this device honours the prod flag, which changes how the third field is
					// printed.
					v._isProd = prod;
					break;
				case WDevice.Device.MCR42:
					v._numbers[0] = payload[start];
					v._numbers[1] = payload[start + 1];
					v._numbers[2] = payload[start + 2];
					v._numbers[3] = payload[start + 3];
					v._size = 4;
					v._new = false;
					break;
			}
			// Any other device leaves every field at zero and _size at 0, so the string is just
			// "v".
			v.CreateString();
			return v;
		}

		public static VersionNew CreateFromString(string str)
		{
			VersionNew v = new VersionNew();
			v._numbers = new int[FIELDS];
			if (!String.IsNullOrEmpty(str))
			{
				int num;
				int i = 0;
				// Fields are parsed as decimal, as CreateString prints them, so "1.10" yields 1 and
				// 10; a field starting with a non-digit stores that character's code. More than four
				// fields overflow the array and throw.
				foreach (string s in str.Split('.', '-'))
				{
					string str2 = s;
					if (str2.StartsWith("rc"))
					{
						str2 = s.Substring(2);
					}
					// An empty field, as in "1..2", throws here because it has no first character.
					if (str2[0] >= '0' && str2[0] <= '9')
					{
						num = Convert.ToInt32(str2, 10);
					}
					else
					{
						num = str2[0];
					}
					v._numbers[i++] = num;
				}
				v._str = str;
			}
			else
			{
				v._str = VersionNew.NULL_VERSION;
			}

			return v;
		}

		private void CreateString()
		{
			_str = "v";
			switch (_size)
			{
				case 3:
					_str += _numbers[0].ToString();
					_str += ".";
					_str += _numbers[1].ToString();
					// Fields 1, 2 and 0x61 print as "v1.2a" when prod is not set; with prod set
					// they print as "v1.2-rc97", or as "v1.2" when the third field is 0xff.
					if (_new)
					{
						if (_isProd)
						{
							if (_numbers[2] == 0xff)
							{
							}
							else
							{
								_str += "-rc";
								_str += _numbers[2].ToString();
							}
						}
						else
						{
							_str += (char)_numbers[2];
						}
					}
					else
					{
						_str += ".";
						_str += _numbers[2].ToString();
					}
					break;
				case 4:
					_str += (char)_numbers[0];
					_str += ".";
					_str += (char)_numbers[1];
					_str += ".";
					_str += (char)_numbers[2];
					_str += ".";
					_str += (char)_numbers[3];
					break;
			}
		}

		public override string ToString()
		{
			return _str;
		}

		static public bool operator >(VersionNew ver1, VersionNew ver2)
		{
			// Fields are compared left to right and the first difference decides, so "1.2" is less
			// than "1.10"; equal versions return false.
			for (int i = 0; i < FIELDS; i++)
			{
				if (ver1._numbers[i] > ver2._numbers[i])
				{
					return true;
				}
				if (ver1._numbers[i] < ver2._numbers[i])
				{
					return false;
				}
			}
			return false;
		}

		static public bool operator <(VersionNew ver1, VersionNew ver2)
		{
			return ver2 > ver1;
		}

		static public bool operator >=(VersionNew ver1, VersionNew ver2)
		{
			return !(ver1 < ver2);
		}

		static public bool operator <=(VersionNew ver1, VersionNew ver2)
		{
			return !(ver1 > ver2);
		}

		public override bool Equals(object obj)
		{
			// A null or non-VersionNew argument is unequal; the display string is ignored, so a
			// payload version and a string version with the same fields are equal.
			VersionNew v = obj as VersionNew;
			if (null != v)
			{
				for (int i = 0; i < FIELDS; i++)
				{
					if (_numbers[i] != v._numbers[i])
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}
}
