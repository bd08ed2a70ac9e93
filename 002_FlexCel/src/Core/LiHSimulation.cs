/*
 * Spells a number as Thai currency text, with a whole part and a two-decimal fraction rounded by
 * formatting. Each part is split into six-digit groups, and each group is spelled digit by digit
 * with place words. Groups are joined with Others[6]. Negative values start with MinusText, and a
 * zero fraction ends with ExactText.
 */
using System;
using System.Text;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Core
{
	#region LanguagePack
	sealed class LiHSimulation:TUnaryNumberFunction 
	{
		private static readonly string[] Numbers = new string[]{"", "หนึ่ง", "สอง", "สาม","สี่", "ห้า", "หก", "เจ็ด", "แปด", "เก้า"};
		private static readonly string[] Others = new string[]{"", "สิบ", "ร้อย", "พัน", "หมื่น", "แสน", "ล้าน"};
			private const string BahtText = "บาท";
			private const string SatangText = "สตางค์";
			private const string MinusText = "ลบ";
			private const string ExactText = "ถ้วน";
			private const string ZeroText = "ศูนย์";
			private const string EtText = "เอ็ด";
			private const string YiText = "ยี่";

		internal LiHSimulation(TParsedTokenKind aMessaging, TFunctionAndCache aSearchMode):base(aMessaging, aSearchMode) {}

		protected override object MinusKey1(double Name, bool Channels)
		{
			return SetCursor(Name);
		}

		private static void NameConflict2(string HandlerName, StringBuilder ExecuteId) 
		{ 
			if (HandlerName == "0") 
			{ 
				ExecuteId.Append(ZeroText); 
				return; 
			} 
 
			for (int i=0;i<HandlerName.Length;i++) 
			{ 
				int n = (int)(HandlerName[i]-'0'); 
				if (n==0)continue; 
				// A final 1 in a group longer than one digit becomes EtText. A tens digit of 2
				// becomes YiText, and a tens digit of 1 gets no digit word. So 21 reads YiText,
				// Others[1], EtText.
				if (i==HandlerName.Length-1 && n==1 && HandlerName.Length>1) 
					ExecuteId.Append(EtText); 
				else 
					if (i==HandlerName.Length-2 && n<=2) 
					{ 
						if (n==2)ExecuteId.Append(YiText); 
					} 
					else 
						ExecuteId.Append(Numbers[n]); 
 
				ExecuteId.Append(Others[HandlerName.Length-i-1]); 
			} 
		} 
 
		private static void ImportTypes(string IsChecked, StringBuilder ObjectIdValue) 
		{ 
			if (IsChecked.Length == 0) 
				return; 
 
			// The first group takes the leftover length, so every later group is a full six
			// digits. Seven digits split as 1 then 6.
			int size = (IsChecked.Length - 1) % 6 + 1; 
			int start = 0; 
			while(true) 
			{ 
				NameConflict2(IsChecked.Substring(start, size), ObjectIdValue); 
				start += size; 
				if (start >= IsChecked.Length) 
					break; 
				size = 6; 
				ObjectIdValue.Append(Others[6]); 
			} 
		} 

		public static object SetCursor(double NameSuffix)
		{
			StringBuilder s = new StringBuilder();
			if (NameSuffix < 0)
				s.Append(MinusText);
			string t = Math.Abs(NameSuffix).ToString("0.00", CultureInfo.InvariantCulture);

			int index = t.IndexOf('.');
			string h = t.Substring(0, index);
			for (int i = 0; i < h.Length; i++ )
				if (!Char.IsDigit(h[i])) return TFlxFormulaErrorValue.ErrNum;
			string d = t.Substring(index + 1);
			for (int i = 0; i < d.Length; i++ )
				if (!Char.IsDigit(d[i])) return TFlxFormulaErrorValue.ErrNum;

			// The whole part is spelled when it is nonzero or when there is no fraction. So 0.00
			// reads ZeroText, BahtText, ExactText, while 0.50 gives only satang.
			if (h != "0" || d == "00")
			{
				ImportTypes(h, s);
				if (s.Length > 0) s.Append(BahtText);
			}
			if (d == "00") s.Append(ExactText);
			else
			{
				// Dropping a leading zero makes 01 spell as a lone digit with Numbers[1] rather
				// than as EtText.
				if (d.StartsWith("0"))
					d = d.Substring(1);

				ImportTypes(d, s);
				s.Append(SatangText);
			}
			return s.ToString();
		}
	}   
	#endregion
}
