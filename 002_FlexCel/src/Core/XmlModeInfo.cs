/*
 * Turns the number into an int with TParsedToken.ApplyInputType, returning its error value if that
 * fails. Values outside 1 to 255 give #VALUE!; others are converted through
 * InsertedNode.ReadOperator and returned as text.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class XmlModeInfo:TUnaryNumberFunction
	{
		internal XmlModeInfo(TParsedTokenKind AuthorEmail, TFunctionAndCache DevText):base(AuthorEmail, DevText){}

		protected override object MinusKey1(double Val, bool Count)
		{
			TFlxFormulaErrorValue Text;
			int N;
			if (!TParsedToken.ApplyInputType(Val, out N, out Text)) return Text;
			if (N < 1 || N > 255) return TFlxFormulaErrorValue.ErrValue;
			return InsertedNode.ReadOperator(checked((byte)N)).ToString(CultureInfo.InvariantCulture);
		}
	}
}
