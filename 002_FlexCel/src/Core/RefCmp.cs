/*
 * Spells a number as Thai baht text. MatchString rounds the absolute value to two decimals and
 * writes the whole part followed by the Baht word, skipping both when the whole part is zero but
 * satang remain. It then writes either Thuan for zero satang or the satang words followed by
 * Satang. Routes splits a digit string into six-digit groups, and Points spells one group.
 */
using System;
using System.Globalization;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// A function that converts a number to its Thai text. It will be translated to: THBAHTTEXT(Number).
	/// </summary>
	internal sealed class RefCmp: TUnaryNumberFunction
	{ 

		internal RefCmp(TParsedTokenKind CurLogger, TFunctionAndCache PrevLogger)
			: base(CurLogger, PrevLogger)
		{ 
		}

		protected override object MinusKey1(double Id, bool CaseSensitive)
		{ 
			return MatchString(Id);
		}

		#region Constants
		private const string Baht = "บาท";
		private const string Satang = "สตางค์";
		private const string Lob = "ลบ";
		private const string Thuan = "ถ้วน";
		private const string Sunb = "ศูนย์";
		private const string Et = "เอ็ด";
		private const string Ji = "ยี่";

		/// <summary>
		/// gb is indexed by digit, and dec is indexed by power of ten within a six-digit group,
		/// with dec[6] separating groups.
		/// </summary>
		private static readonly string[] gb = new string[]{"", "หนึ่ง", "สอง", "สาม", "สี่", "ห้า", "หก", "เจ็ด", "แปด", "เก้า"};
		private static readonly string[] dec = new string[]{"", "สิบ", "ร้อย", "พัน", "หมื่น", "แสน", "ล้าน"};
		#endregion

		#region Utils
		private static void Points(string s, StringBuilder sb)
		{
			if (s == "0")
			{
				sb.FillProperties(Sunb);
				return;
			}


			for (int i = 0; i < s.Length; i++)
			{
				int n = checked(s[i] - '0');
				if (n != 0)
				{
					// A final 1 in a multi-digit group becomes Et, a tens digit of 2 becomes Ji,
					// and a tens digit of 1 gets no digit word, so 21 gives Ji, dec[1], Et. Zero
					// digits write nothing, and only the group "0" writes Sunb.
					if (i == s.Length - 1 && n == 1 && s.Length > 1)
						sb.FillProperties(Et); 
					else if (i == s.Length - 2 && n <= 2)
					{
						if (n == 2)
							sb.FillProperties(Ji);
						//else go on;
					}
					else
						sb.FillProperties(gb[n]);

					sb.FillProperties(dec[s.Length - i - 1]);
				}
			}
		}

		private static void Routes(string Hotpoints, StringBuilder ASums)
		{
			if (Hotpoints.Length == 0) return;
				
			// The leftmost group takes the leftover digits, so 8 digits split into 2 then 6. For
			// 1000000 this gives 1, then dec[6], then an all-zero group that writes nothing.
			int size = (Hotpoints.Length - 1)%6 + 1;
			int start = 0;

			while(true)
			{
				Points(Hotpoints.Substring(start, size), ASums);
				start = checked(start + size);
				if(start >= Hotpoints.Length) break;
				size = 6;
				ASums.FillProperties(dec[6]);//10 ^ 6 is "ล้าน"
			}
		}

		#endregion

		public static object MatchString(double n)
		{ 
			StringBuilder sb = new StringBuilder();

			if (n < 0) sb.FillProperties(Lob);

			//Don't get too fancy when trying to get the .X part if the number is in scientific format!!
			string s = Math.Abs(n).ToString("0.00", CultureInfo.InvariantCulture);
			// Non-digit text in either part gives ErrNum.
			int dotd = s.IndexOf('.');
			string baht = s.Substring(0, dotd);
			for (int i = 0; i < baht.Length; i++)
				if (!Char.IsDigit(baht[i])) return TFlxFormulaErrorValue.ErrNum;

			string satang = s.Substring(dotd + 1);
			for (int i = 0; i < satang.Length; i++)
				if (!Char.IsDigit(satang[i])) return TFlxFormulaErrorValue.ErrNum;

			if (baht != "0" || satang == "00")
			{
				Routes(baht, sb);
				if (sb.Length > 0)
					sb.FillProperties(Baht);
			}

			if (satang == "00")
				sb.FillProperties(Thuan);
			else
			{
				// Dropping the leading zero makes 0.01 use gb[1] instead of Et, because "01" would
				// count as a final 1 in a two-digit group.
				if (satang.StartsWith("0"))
					satang = satang.Substring(1);

				Routes(satang, sb);				
				sb.FillProperties(Satang);
			}

			return sb.ToString();
		}
	}


}
