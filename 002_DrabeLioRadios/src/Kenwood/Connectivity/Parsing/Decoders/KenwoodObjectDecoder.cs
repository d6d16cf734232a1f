/*
 * Converts a raw byte field into a value of the requested type. Bool, int and int-based enums are
 * read as ASCII text, byte-based enums use the first raw byte, and strings use the system default
 * encoding. Any other type throws KenwoodDecodeErrorException.
 */
using System;
using System.Text;
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
	public class KenwoodObjectDecoder
	{
		public static object DecodeObject(byte[] data, Type type)
		{
			object obj = null;

			if(type == typeof(bool))
			{
				// The ASCII digits are parsed as an integer; "0" gives false and any other number,
				// such as "2", gives true.
				int val = Convert.ToInt32(Encoding.ASCII.GetString(data));
				obj = Convert.ToBoolean(val);
			}
			else if(type == typeof(int))
			{
				string str = Encoding.ASCII.GetString(data);
				obj = Convert.ToInt32(str);
			}
			else if(type == typeof(string))
			{
				obj = Encoding.Default.GetString(data);
			}
			else if(type.IsEnum && Enum.GetUnderlyingType(type) == typeof(int))
			{
				string str = Encoding.ASCII.GetString(data);
				// Convert.ToInt32 on a char yields its character code rather than its digit value,
				// so the text "1" makes val 49 and Enum.Parse receives "49".
				int val = Convert.ToInt32(str[0]);
				obj = Enum.Parse(type, val.ToString());
			}
			else if(type.IsEnum && Enum.GetUnderlyingType(type) == typeof(byte))
			{
				obj = Enum.Parse(type, data[0].ToString());
			}
			else
			{
				throw new KenwoodDecodeErrorException("There was a problem decoding the data. The given type is not supported.");
			}

			return obj;
		}
	}
}
