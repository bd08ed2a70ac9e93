/*
 * Turns a number into text. TParsedToken.ApplyInputType converts it to an int, and values outside
 * 1 to 255 give #VALUE!. The byte is then mapped by InsertedNode.ReadOperator, whose result is
 * converted to a string with the invariant culture.
 */
using System.Globalization;
namespace FlexCel.Core
{
	internal sealed class ReadPreference : TUnaryNumberFunction
	{
		#region Constructors
		internal ReadPreference(TParsedTokenKind MenuBar, TFunctionAndCache InputDateTime) : base(MenuBar, InputDateTime)
		{
		}

		#endregion

		#region Overrides
		protected override object MinusKey1(double IsHoisted, bool LeftOperand)
		{
			TFlxFormulaErrorValue err;
			int Value;
			if (!TParsedToken.ApplyInputType(IsHoisted, out Value, out err)) return err;

			if (Value < 1 || Value > 255) return TFlxFormulaErrorValue.ErrValue;
			return InsertedNode.ReadOperator((byte)Value).ToString(CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
