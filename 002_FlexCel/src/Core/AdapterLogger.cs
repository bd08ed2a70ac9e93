/*
 * Five type tests in the IsErr, IsLogical, IsNA, IsNonText and IsNumber regions, each a sealed
 * FileActions subclass that passes its token kind and function cache straight to the base
 * constructor and overrides BitCount to return a bool for one incoming value. IsErr and IsNA split
 * error values on ErrNA, while IsNonText and IsNumber test the value that TParsedToken.ReadFile
 * returns rather than the raw argument.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
#region IsErr

	internal sealed class NLogEvents: FileActions
	{
		internal NLogEvents(TParsedTokenKind BirthDate, TFunctionAndCache TrueExpr)
			: base(BirthDate, TrueExpr)
        {
        }

		protected override object BitCount(object ProxyUrl)
		{
			// True for every error value except ErrNA: ErrValue gives true, ErrNA gives false, and
			// a non-error such as 3.0 gives false.
			return ProxyUrl is TFlxFormulaErrorValue && ! ((TFlxFormulaErrorValue)ProxyUrl == TFlxFormulaErrorValue.ErrNA);
		}
    }

#endregion

#region IsLogical

	internal sealed class HomeView: FileActions
	{
		internal HomeView(TParsedTokenKind PropertyChain, TFunctionAndCache IsReadonly)
			: base(PropertyChain, IsReadonly)
        {
        }

		protected override object BitCount(object HasMarshalInfo)
		{
			// Only a boxed bool counts, so the number 1 or the string "TRUE" gives false.
			return HasMarshalInfo is bool;
		}
    }

#endregion

#region IsNA

	internal sealed class MixFixture: FileActions
	{
		internal MixFixture(TParsedTokenKind ILRange, TFunctionAndCache ZipCodePrompt)
			: base(ILRange, ZipCodePrompt)
        {
        }

		protected override object BitCount(object IgnoreIfNull)
		{
			// The complement of the IsErr test within error values: true only for ErrNA, false for
			// other errors and for non-errors.
			return IgnoreIfNull is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)IgnoreIfNull == TFlxFormulaErrorValue.ErrNA;
		}
    }

#endregion

#region IsNonText

	internal sealed class ElementRule: FileActions
	{
		internal ElementRule(TParsedTokenKind OnLabel, TFunctionAndCache RefundAmount)
			: base(OnLabel, RefundAmount)
        {
        }

		protected override object BitCount(object Terminal)
		{
			// Negates the string check, so numbers, bools and errors all give true.
			return ! (TParsedToken.ReadFile(Terminal, false) is string);
		}
    }

#endregion

#region IsNumber

	internal sealed class CharLiteral: FileActions
	{
		internal CharLiteral(TParsedTokenKind AllowDropOrder, TFunctionAndCache IsForwardRef)
			: base(AllowDropOrder, IsForwardRef)
        {
        }

		protected override object BitCount(object NumParams)
		{
			// True only when the value ReadFile returns is a double.
			return TParsedToken.ReadFile(NumParams, false) is double;
		}
    }

#endregion
}
