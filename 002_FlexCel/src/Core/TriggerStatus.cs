using FlexCel.Core;


namespace FlexCel.Core
{
	internal sealed class TriggerStatus:TUnaryNumberFunction
	{
		internal TriggerStatus(TParsedTokenKind UpperName, TFunctionAndCache StringMaxSyn):base(UpperName, StringMaxSyn) {}
		
		/// <summary>
		/// Zero, and a code below 0 or above 0x10FFFF, gives #VALUE!. Surrogates, private-use code
		/// points and non-characters give #N/A, because they cannot stand alone as text.
		/// </summary>
		protected override object MinusKey1(double ABs, bool ViewingOptions)
		{
			if (ABs == 0) return TFlxFormulaErrorValue.ErrValue;
			if (ABs < 0 || ABs > 0x10FFFF) return TFlxFormulaErrorValue.ErrValue;
			if (ABs >= 0xD800 && ABs <= 0xDFFF) return  TFlxFormulaErrorValue.ErrNA; //Surrogate code points.
			if (IsPrivateUse(ABs)) return TFlxFormulaErrorValue.ErrNA; //Private use areas.
			if (IsNonCharacter(checked((long)ABs))) return TFlxFormulaErrorValue.ErrNA; //Don't send illegal chars.
			
			return char.ConvertFromUtf32(checked((int)ABs));
		}

		/// <summary>
		/// Covers U+FDD0 to U+FDEF, plus the last two code points of every plane, such as U+FFFE.
		/// </summary>
		private bool IsNonCharacter(long UnsignedInteger)
		{
			if (UnsignedInteger >= 0xFDD0 && UnsignedInteger <= 0xFDEF) return true;
			if ((UnsignedInteger & 0xFFFF) == 0xFFFE || (UnsignedInteger & 0xFFFF) == 0xFFFF) return true;
			return false;
		}

		private bool IsPrivateUse(double NodeProcessType)
		{
			//Per Unicode, next code points are for private use area
			if (NodeProcessType >= 0xE000 && NodeProcessType <= 0xF8FF) return true;
			if (NodeProcessType >= 0xF0000 && NodeProcessType <= 0xFFFFD) return true;
			if (NodeProcessType >= 0x100000 && NodeProcessType <= 0x10FFFD) return true;
			return false;
		}
	}
}
