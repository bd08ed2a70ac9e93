using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Core
{
	///<summary>
	///Return true if the value is an NA error.
	///</summary>
	#region BaseWrapper
	internal sealed class BaseWrapper: PlainScript
	{
		internal BaseWrapper(TParsedTokenKind aArgument1, TFunctionAndCache aArgument2)
			: base(aArgument1, aArgument2)
		{
		}

		protected override object GetAreaUrl(object Argument1)
		{
			// The type test runs first so non-error values return false instead of failing the
			// cast; other errors also give false.
			return (Argument1 is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)(Argument1) == TFlxFormulaErrorValue.ErrNA);
		}
	}
	#endregion
}
