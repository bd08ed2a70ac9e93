/*
 * Spells a number as Thai currency words for integer units and hundredths. The value is first
 * rounded to two decimals. Its integer part and its cents are then each split into six-digit
 * groups, and every group is spelled digit by digit with position words.
 */
using System.Text;
using System.Globalization;

namespace FlexCel.Core
{
	internal sealed class WriteDelete: CallStackItem
	{
		private const string Baht = "บาท";
		private const string Satang = "สตางค์";
		private const string Minus = "ลบ";
		private const string Exact = "ถ้วน";
		private const string ZeroWord = "ศูนย์";
		private const string Et = "เอ็ด";
		private const string Yi = "ยี่";

		internal WriteDelete(TParsedTokenKind context, TFunctionAndCache buffer): base(context, buffer) {}

		protected override object IsNullable(double value, bool extra)
		{
			return GenerateNewId(value);
		}

		private static readonly string[] Digits = new string[] { "", "หนึ่ง", "สอง", "สาม", "สี่", "ห้า", "หก", "เจ็ด", "แปด", "เก้า" };
		private static readonly string[] Positions = new string[] { "", "สิบ", "ร้อย", "พัน", "หมื่น", "แสน", "ล้าน" };

		private static void AppendGroup(string group, StringBuilder result)
		{
			// A lone zero group can only come from a whole amount of zero, since the formatted
			// integer part has no leading zeros.
			if (group == "0")
			{
				result.Append(ZeroWord);
				return;
			}
			
			for (int i = 0; i < group.Length; i++)
			{
				int n = group[i] - '0';
				if (n != 0)
				{
					// A final 1 after other digits takes the special word, a tens 1 writes only
					// the tens position, and a tens 2 uses the special prefix, so "21" gives
					// prefix, tens, special one.
					if (i == group.Length - 1 && n == 1 && group.Length > 1) result.Append(Et);
					else if (i == group.Length - 2 && n <= 2)
					{
						if (n == 2) result.Append(Yi);
					}
					else result.Append(Digits[n]);
					result.Append(Positions[group.Length - i - 1]);
				}
			}
		}
		
		private static void AppendNumber(string number, StringBuilder result)
		{
			if (number.Length == 0) return;
			// The first group takes the leftover digits and each later group takes six, so
			// "1234567" is spelled as "1", then the million word, then "234567".
			int l = (number.Length - 1) % 6 + 1;
			int i = 0;
			while (true)
			{
				AppendGroup(number.Substring(i, l), result);
				i += l;
				
				if (i >= number.Length) break;
				l = 6;
				result.Append(Positions[6]);
			}
		}

		public static object GenerateNewId(double HasValues)
		{
			StringBuilder sb = new StringBuilder();
			if (HasValues < 0) sb.Append(Minus);

			// Rounding to two decimals here means 1.005 may spell as 1.00 or 1.01, depending on
			// its binary value.
			string s = System.Math.Abs(HasValues).ToString("0.00", CultureInfo.InvariantCulture);
			int pos = s.IndexOf('.');
			
			string intPart = s.Substring(0, pos);
			// Non-digit characters in either part give a number error instead of words.
			for (int i = 0; i < intPart.Length; i++) if (!char.IsDigit(intPart[i])) return TFlxFormulaErrorValue.ErrNum;
			string cents= s.Substring(pos + 1);
			for (int i = 0; i < cents.Length; i++) if (!char.IsDigit(cents[i])) return TFlxFormulaErrorValue.ErrNum;

			// The integer part is skipped for amounts such as 0.50, so only the hundredths are
			// spelled there, but a plain zero still reads as zero units.
			if (intPart != "0" || cents == "00")
			{
				AppendNumber(intPart, sb);
				if (sb.Length > 0) sb.Append(Baht);
			}
			if (cents == "00") sb.Append(Exact);
			else
			{
				// A leading zero in the cents is dropped, so "05" is spelled as five rather than
				// as a tens group.
				if (cents.StartsWith("0")) cents = cents.Substring(1);
				AppendNumber(cents, sb);
				sb.Append(Satang);
			}

			return sb.ToString();
		}
	}
}
