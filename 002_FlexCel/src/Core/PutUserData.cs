using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Returns the character for a Unicode code point, as text.
	/// </summary>
	internal sealed class PutUserData : TUnaryNumberFunction
	{
		#region Constructors
		internal PutUserData(TParsedTokenKind EmptyTemplate, TFunctionAndCache QueryProtocol) : base(EmptyTemplate, QueryProtocol)
		{
		}
		#endregion

		#region Overrides
		protected override object MinusKey1(double DefaultTag, bool Exterior)
		{
			if (DefaultTag == 0) return TFlxFormulaErrorValue.ErrValue;
			// A code below 0 or above 0x10FFFF, the last code point, is #VALUE! too.
			if (DefaultTag < 0 || DefaultTag > 0x10FFFF) return TFlxFormulaErrorValue.ErrValue;
			// Surrogate code points cannot stand alone, so they give N/A.
			if (DefaultTag >= 0xD800 && DefaultTag <= 0xDfff) return TFlxFormulaErrorValue.ErrNA;

			// Private-use code points give N/A.
			if (TestOutInline(DefaultTag)) return TFlxFormulaErrorValue.ErrNA;
			// Noncharacters give N/A: U+FDD0 to U+FDEF, and any code point ending in FFFE or FFFF.
			if (ReadPIMapping(checked((long)DefaultTag))) return TFlxFormulaErrorValue.ErrNA; //Noncharacters
			// A fraction is truncated by the cast.
			return Char.ConvertFromUtf32(checked((int)DefaultTag));
		}


		private bool ReadPIMapping(long Pixels)
		{
			if (Pixels >= 0xfdd0 && Pixels <= 0xfdef) return true;
			if ((Pixels & 0xffff) == 0xfffe || (Pixels & 0xffff) == 0xffff) return true;
			return false;
		}

		private bool TestOutInline(double Uppercase)
		{
			if (Uppercase >= 0xE000 && Uppercase <= 0xF8FF) return true;
			if (Uppercase >= 0xF0000 && Uppercase <= 0xFFFFD) return true; //PUA Super-A per Unicode and XL
			if (Uppercase >= 0x100000 && Uppercase <= 0x10FFFD) return true; //PUA Super-B per Unicode and XL
			return false;
		}
		#endregion


	}
}
