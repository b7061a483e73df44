/*
 * Converts configuration values between numeric, binary, hex, float-bit, time and text forms, one
 * helper per formula. Each conversion takes a dictionary of named variables, reads its inputs
 * through RangeCalculator.GetValue and returns the result; if an input cannot be read it returns
 * null or, for the two plain parsers, 0. Most conversions have a companion method ending in
 * "Variables" that seeds the dictionary with the expected keys set to null. Some conversions also
 * write a cleared or rebuilt "Description", or put their real result in "_Return" and return 0.
 * Parse errors are caught, and the value stays 0.
 */
using System;
using System.Collections.Generic;
using Configuration;

namespace Utils
{
	/// <summary>
	/// Кастомные функции для преобразования значений, сосланных в конфигурации.
	/// </summary>
	public static class Conversion
	{
		//Входная текстовая строка из параметров определения вводов
		public static void BinaryStringToByteVariables(IDictionary<string, object> variables)
		{
		}
		//Преобразование Бинарной строки в байт
		public static object BinaryStringToByte(IDictionary<string, object> variables)
		{
			string binaryString = null;
			// A missing "_BinaryString" yields 0 here, not null as in most other conversions.
			if (!RangeCalculator.GetValue("_BinaryString", variables, ref binaryString)) return 0;

			byte ret = 0;
			try
			{
				// Base-2 parsing throws on any character other than 0 or 1, or on more than eight
				// significant bits; the catch leaves ret at 0. For example, "101" gives 5.
				ret = Convert.ToByte(binaryString, 2);
			}
			catch (Exception)
			{ }

			// The byte is returned boxed as an int, so callers see an Int32.
			return (int)ret;
		}

		//Входная целочисленная
		public static void BinaryStringToByteAdaptationFunctionVariables(IDictionary<string, object> variables)
		{
			// Seeds the input "Value" and the output "Description" that the adaptation function
			// fills in.
			variables["Value"] = null;
			variables["Description"] = null;
		}
		//Преобразование Бинарной строки в байт с адаптацией вывода
		public static object BinaryStringToByteAdaptationFunction(IDictionary<string, object> variables)
		{
			string value = "";
			// The raw input is normalised below into a canonical eight-digit binary string.
			if (!RangeCalculator.GetValue("Value", variables, ref value)) return null;

			//Убираем лидирующие символы 0
			string binaryString = value;
			while (binaryString.StartsWith("0")) binaryString = binaryString.Substring(1);
			
			string createdString = "";
			// Leading zeros are stripped before this filter, so for "00a101" the strip gives
			// "a101" and the filter gives "101".
			for (int i = 0; i < binaryString.Length; i++)
			{
				if (((binaryString[i] == '1') || (binaryString[i] == '0')))
				{
					createdString += binaryString[i].ToString();
				}
			}
			// Keeping at most eight digits stops Convert.ToByte from overflowing. For example,
			// "1111111101" becomes "11111111", which is 255.
			if (createdString.Length > 8) createdString = createdString.Substring(0, 8);

			byte ret = 0;
			if (!String.IsNullOrEmpty(createdString))
			{
				try
				{
					ret = Convert.ToByte(createdString, 2);
				}
				catch (Exception)
				{ }
			}

			// The byte is written back as exactly eight binary digits. For example, 5 becomes
			// "00000101", and an empty or unparsable input gives "00000000".
			string highString = Convert.ToString(ret, 2).PadLeft(8, '0');

			variables["Description"] = "";
			
			return highString;
		}

		//Входная текстовая строка из параметров определения вводов
		public static void HexStringToIntVariables(IDictionary<string, object> variables)
		{
		}
		//Преобразование HEX-строки в число
		public static object HexStringToInt(IDictionary<string, object> variables)
		{
			string hexString = null;
			// As with the binary parser, a missing input yields 0 rather than null.
			if (!RangeCalculator.GetValue("_HexString", variables, ref hexString)) return 0;

			int ret = 0;
			try
			{
				// More than eight hex digits overflow and give 0. Exactly eight digits wrap as
				// two's complement, so "FFFFFFFF" gives -1.
				ret = Convert.ToInt32(hexString, 16);
			}
			catch (Exception)
			{ }

			return ret;
		}

		//Входная целочисленная
		public static void HexStringToIntAdaptationFunctionVariables(IDictionary<string, object> variables)
		{
			variables["Value"] = null;
			variables["Description"] = null;
		}
		//Преобразование HEX-строки в число с адаптацией вывода
		public static object HexStringToIntAdaptationFunction(IDictionary<string, object> variables)
		{
			string value = "";
			if (!RangeCalculator.GetValue("Value", variables, ref value)) return null;
			value = value.Trim();

			string createdString = "";
			// Only hex digits are kept, so "0x1F" becomes "01F", which is 31. Nothing is
			// truncated, so more than eight digits fall into the catch and give 0.
			for (int i = 0; i < value.Length; i++)
			{
				if (((value[i] >= '0') && (value[i] <= '9')) ||
					((value[i] >= 'a') && (value[i] <= 'f')) ||
					((value[i] >= 'A') && (value[i] <= 'F')))
				{
					createdString += value[i].ToString();
				}
			}

			int ret = 0;
			if (!String.IsNullOrEmpty(createdString))
			{
				try
				{
					ret = Convert.ToInt32(createdString, 16);
				}
				catch (Exception)
				{ }
			}

			// The result is printed as uppercase hex without padding. For example, 31 gives "1F",
			// and a negative value prints its two's-complement digits.
			string highString = Convert.ToString(ret, 16).ToUpper();

			variables["Description"] = "";

			return highString;
		}



		//Входная целочисленная
		public static void IntegerAdaptationFunctionVariables(IDictionary<string, object> variables)
		{
			variables["Value"] = null;
			variables["Description"] = null;
			variables["Unit"] = null;
		}
		//Адаптация вывода целочисленных значений
		public static object IntegerAdaptationFunction(IDictionary<string, object> variables)
		{
			double value = 0;
			if (!RangeCalculator.GetValue("Value", variables, ref value)) return null;
			string unit = "";
			// Both "Value" and "Unit" are required; if either is missing, the result is null.
			if (!RangeCalculator.GetValue("Unit", variables, ref unit)) return null;

			// The cast truncates toward zero, so 3.7 becomes 3 and -3.7 becomes -3; the result is
			// kept as a double.
			double createdValue = (int)value;

			// The description is built from the original value, the adapted value and the unit.
			variables["Description"] = RangeCalculator.GetLocalizedValueWasAdaptedToString(variables, value, createdValue, unit);
			
			return createdValue;
		}

		//*******************Reverse float value
		public static object ReverseFloat(IDictionary<string, object> variables)
		{
			double tmpValue = 0;
			if (!RangeCalculator.GetValue("_FloatValue", variables, ref tmpValue)) return null;
			
			// The value is narrowed to a 32-bit float, which may lose precision, and its bytes are
			// taken in machine order.
			byte[] val = BitConverter.GetBytes(Convert.ToSingle(tmpValue));
			// Bytes 0 and 2, and then 1 and 3, are swapped, which exchanges the two 16-bit halves.
			// On a little-endian machine, 1.0 has bytes 00 00 80 3F, which become 80 3F 00 00, so
			// the method returns 16256.
			byte temp = val[0];
			val[0] = val[2];
			val[2] = temp;
			temp = val[1];
			val[1] = val[3];
			val[3] = temp;

			return BitConverter.ToInt32(val, 0);
		}
		//Входная целочисленная
		public static void ReverseFloatVariables(IDictionary<string, object> variables)
		{
			variables["_FloatValue"] = null;
		}


		//*******************Float value to bytes
		public static object FloatToBytes(IDictionary<string, object> variables)
		{
			double floatValue = 0;
			if (!RangeCalculator.GetValue("_FloatValue", variables, ref floatValue)) return null;

			// Returns the raw IEEE bit pattern of the single-precision value. For example, 1.0
			// gives 0x3F800000, which is 1065353216.
			return BitConverter.ToInt32(BitConverter.GetBytes(Convert.ToSingle(floatValue)), 0);
		}
		//Входная целочисленная
		public static void FloatToBytesVariables(IDictionary<string, object> variables)
		{
			variables["_FloatValue"] = null;
		}





		//Вычисление косинуса (значения входа в радианах)
		public static object Cos(IDictionary<string, object> variables)
		{
			double value = 0;
			if (!RangeCalculator.GetValue("_Value", variables, ref value)) return null;

			// The input is in radians, so pi gives -1.
			return Math.Cos(value);
		}
		//Входная целочисленная
		public static void CosVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
		}



		//Округление значения (N-e кол-во знаков после запятой)
		public static object SimpleRound(IDictionary<string, object> variables)
		{
			double val = 0;
			if (!RangeCalculator.GetValue("_Value", variables, ref val)) return null;
			double decimalPlaces = 0;
			if (!RangeCalculator.GetValue("_DecimalPlaces", variables, ref decimalPlaces)) return null;

			// The decimal-place count is truncated to int. Math.Round rounds midpoints to even, so
			// 2.5 with 0 places gives 2. A count outside 0–15 makes Math.Round throw.
			return Math.Round(val, (int)decimalPlaces);
		}
		//Входная целочисленная
		public static void SimpleRoundVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
			variables["_DecimalPlaces"] = null;
		}




		public static string EpochTimeToString(IDictionary<string, object> variables)
		{
			uint val = 0;
			// Reading into a uint limits the input to 0..4294967295 seconds.
			if (!RangeCalculator.GetValue("_Value", variables, ref val)) return null;

			string format = "HH:mm:ss   dd.MM.yyyy";

			// Seconds are added to the Unix epoch in UTC. For example, 90061 gives "01:01:01
			// 02.01.1970".
			DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			dt = dt.AddSeconds(val);
			return dt.ToString(format);
		}
		public static void EpochTimeToStringVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
		}


		public static string RunTimeToString(IDictionary<string, object> variables)
		{
			uint val = 0;
			if (!RangeCalculator.GetValue("_Value", variables, ref val)) return null;

			// Days are not limited, and the hours, minutes and seconds are unpadded. For example,
			// 90061 gives "1d 1h 1m 1s".
			return TimeSpan.FromSeconds(val).ToString("d'd 'h'h 'm'm 's's'");
		}
		public static void RunTimeToStringVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
		}



		public static string LongToFloatToString(IDictionary<string, object> variables)
		{
			uint val = 0;
			if (!RangeCalculator.GetValue("_Value", variables, ref val)) return null;

			// Applies the same half-swap as ReverseFloat and then reads the bytes as a float. For
			// example, 16256 becomes 80 3F 00 00, then 00 00 80 3F, which is 1.0 and prints as
			// "1".
			byte[] inputValueBytes = BitConverter.GetBytes(val);
			byte temp = inputValueBytes[0];
			inputValueBytes[0] = inputValueBytes[2];
			inputValueBytes[2] = temp;
			temp = inputValueBytes[1];
			inputValueBytes[1] = inputValueBytes[3];
			inputValueBytes[3] = temp;

			// float.ToString uses the current culture, so the decimal separator can vary.
			return BitConverter.ToSingle(inputValueBytes, 0).ToString();
		}
		public static void LongToFloatToStringVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
		}

		public static object HexESItoString(IDictionary<string, object> variables)
		{
			uint inputParam = 0;
			if (!RangeCalculator.GetValue("_Value", variables, ref inputParam)) return null;

			// "X8" always gives eight uppercase digits for a uint.
			string input = inputParam.ToString("X8");
			string retString;
			// "High" holds the last four digits and "Low" the first four. Each half then has its
			// two-digit pairs swapped, which reverses all four bytes: 0x12345678 gives "78563412".
			string High = input.Remove(0, 4); //обрезали лево
			string Low = input.Remove(4, 4);//обрезали право

			string Low1 = High.Remove(0, 2); //обрезали лево
			string Low2 = High.Remove(2, 2);//обрезали право
			High = Low1 + Low2;

			string High1 = Low.Remove(0, 2); //обрезали лево
			string High2 = Low.Remove(2, 2);//обрезали право
			Low = High1 + High2;
			retString = High + Low; //byte swap

			// The string result goes into "_Return"; the returned 0 is not the converted value.
			variables["_Return"] = retString;
			return 0;
		}

		public static void HexESItoStringVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
			variables["_Return"] = null;
		}


		public static object HexESItoString2Byte(IDictionary<string, object> variables)
		{
			uint inputParam = 0;
			if (!RangeCalculator.GetValue("_Value", variables, ref inputParam)) return null;

			// For values up to 0xFFFF, "X4" gives exactly four digits and the two pairs are
			// swapped, so 0x1234 gives "3412".
			string input = inputParam.ToString("X4");
			string retString;
			string High = input.Remove(0, 2);//обрезали лево
			string Low = input.Remove(2, 2);//обрезали право
			retString = High + Low; //byte swap

			variables["_Return"] = retString;
			return 0;
		}

		public static void HexESItoString2ByteVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
			variables["_Return"] = null;
		}

		public static object HexESItoString1Byte(IDictionary<string, object> variables)
		{
			uint inputParam = 0;
			if (!RangeCalculator.GetValue("_Value", variables, ref inputParam)) return null;

			// "X2" pads to two digits, so 5 gives "05"; larger values give more digits.
			string input = inputParam.ToString("X2");
			string retString;
			retString = input;

			variables["_Return"] = retString;
			return 0;
		}

		public static void HexESItoString1ByteVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
			variables["_Return"] = null;
		}

		public static object IntToLORRITORString(IDictionary<string, object> variables)
		{
			uint inputParam = 0;
			if (!RangeCalculator.GetValue("_Value", variables, ref inputParam)) return null;
			
			// Unpadded uppercase hex with a "#x" prefix, so 255 gives "#xFF".
			string input = inputParam.ToString("X");
			
			input = "#x" + input;
			variables["_Return"] = input;

			return 0;
		}

		public static void IntToLORRITORStringVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
			variables["_Return"] = null;
		}

		//short! to byte array out order
		public static void ShortToByteArrayOrderVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
		}
		public static object ShortToByteArrayOrder(IDictionary<string, object> variables)
		{
			int val = 0;
			if (!RangeCalculator.GetValue("_Value", variables, ref val)) return null;


			// Swaps the low two bytes and drops any higher bits. For example, 0x1234 gives 0x3412,
			// and 0x12345 gives 0x4523.
			return ((val & 0xFF) << 8) | ((val & 0xFF00) >> 8);
		}



		//long! to byte array out order
		public static void LongToByteArrayOrderVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
		}
		public static object LongToByteArrayOrder(IDictionary<string, object> variables)
		{
			int val = 0;
			if (!RangeCalculator.GetValue("_Value", variables, ref val)) return null;


			// The uint mask 0xFF000000 promotes that term and the whole expression to long. As a
			// result, the top byte shifts down without sign fill, and the cast back to int keeps
			// the low 32 bits. This reverses all four bytes, so 0x12345678 gives 0x78563412, and
			// negative inputs work too.
			return (int)(((val & 0xFF) << 24) | ((val & 0xFF00) << 8) | ((val & 0xFF0000) >> 8) | ((val & 0xFF000000) >> 24));
		}


		public static void TimestampInMSVariables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
		}


		public static object TimestampInMS(IDictionary<string, object> variables)
		{
			// The result depends only on the clock.
			DateTime time = DateTime.Now;
			time = time.ToUniversalTime();

			// Gives milliseconds since UTC midnight, from 0 to 86,399,999, which fits an int. For
			// example, 12:00:00.5 UTC gives 43200500.
			int ret = (int)(time.TimeOfDay.TotalSeconds * 1000);
			
			return ret;
		}


		public static void DaysSince1972Variables(IDictionary<string, object> variables)
		{
			variables["_Value"] = null;
		}


		public static object DaysSince1972(IDictionary<string, object> variables)
		{
			DateTime now = DateTime.Now.ToUniversalTime();
			// The reference date has an Unspecified kind, and subtraction ignores the kind, so it
			// is treated as UTC midnight.
			DateTime previous = new DateTime(1972, 1, 1);

			// Partial days are truncated. For example, 1972-01-02 12:00 UTC gives 1.
			int difference = (int)(now - previous).TotalDays;

			return difference;
		}
	}
}
