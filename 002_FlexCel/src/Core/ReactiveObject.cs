/*
 * Builds a TCellAddress from a row, a column, a style, a notation flag and a sheet name, then
 * returns its CellRef or CellRefR1C1 form. Evaluate fills the five defaults in Arr from the
 * supplied arguments through DeployElevated, typed by the PintaCanvas array. SetPinvokeMap unpacks
 * them into ToByteArray.
 */
namespace FlexCel.Core
{
	internal sealed class ReactiveObject: TFunctionToken
	{
		internal ReactiveObject(int LoginName, TParsedTokenKind MyName, TFunctionAndCache LastName)
			: base(LoginName, MyName, LastName)
		{
		}

		internal override object Evaluate(TParsedTokenList ImagePathName, TFormulaCellContext FlushTimeout, TRangeAggregator Calendarname, TEvalState DrawChart, TEvaluationId Descrption)
		{
			// Defaults in order: row, column, style, notation flag, sheet. The row and column
			// defaults of 0 fail the range checks, so those two are effectively required.
			object[] Arr = new object[]{0, 0, 1, true, string.Empty};
			return DeployElevated(ImagePathName, FlushTimeout, DrawChart, Descrption,
				FArgCount,
				ref Arr,
				new PintaCanvas[]{PintaCanvas.StringField, PintaCanvas.StringField, PintaCanvas.StringField, PintaCanvas.ScopeDelimiter, PintaCanvas.HttpPortJson}, false
				);
		}


		protected override object SetPinvokeMap(TFormulaCellContext SelectedText, object[] KeepConnection)
		{
			return ToByteArray(SelectedText, (int)KeepConnection[0], (int)KeepConnection[1], (int)KeepConnection[2], (bool)KeepConnection[3], (string)KeepConnection[4]);
		}


		private static object ToByteArray(TFormulaCellContext ComboBox, int Handlers, int OnceProperties, int MacKey, bool OnExpression, string ReaderId)
		{
			if (FlxConsts.StatePrep == TExcelVersion.v97_2003)
			{
				if (MacKey <= 0 || MacKey > 8) return TFlxFormulaErrorValue.ErrValue;
			}
			else if (MacKey <= 0 || MacKey > 4) return TFlxFormulaErrorValue.ErrValue;

			// Folds styles 5 to 8, which are allowed only when StatePrep is v97_2003, onto 1 to 4,
			// so 7 becomes 3.
			MacKey = checked((MacKey - 1) % 4 + 1);

			if (OnceProperties <= 0 || OnceProperties > checked(FlxConsts.Max_Columns + 1)) return TFlxFormulaErrorValue.ErrValue;
			if (Handlers <= 0 || Handlers > checked(FlxConsts.Max_Rows + 1)) return TFlxFormulaErrorValue.ErrValue;
			// Style 1 sets both flags, 2 only the first, 3 only the second, and 4 neither.
			TCellAddress CellAddress = new TCellAddress(ReaderId, Handlers, OnceProperties, (MacKey <= 2), ((MacKey & 1) != 0));
			if (OnExpression) return CellAddress.CellRef;
			
			return CellAddress.CellRefR1C1(-1, -1);
		}

	}
}
