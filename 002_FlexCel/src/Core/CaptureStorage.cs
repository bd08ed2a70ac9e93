using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Schema;

namespace FlexCel.Core
{
	internal sealed class CaptureStorage: TBaseClass
	{
		internal CaptureStorage(TParsedTokenKind Bundle, TFunctionAndCache MojePrezime) : base(2, Bundle, MojePrezime){}

		protected override object OnGotFocus(double[] Translations, bool MapValue)
		{
			// The second argument mod the first; the result takes the sign of the divisor
			// (n - d*INT(n/d)), and a zero divisor gives #DIV/0!.
			if (Translations[0] == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return Translations[1] - Translations[0] * System.Math.Floor(Translations[1] / Translations[0]);
		}
	}
}
