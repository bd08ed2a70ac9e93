namespace FlexCel.Core
{
	/// <summary>
	/// Determines the AVERAGE function
	/// </summary>
	internal sealed class DotChildA: MongoCursor
	{
		internal DotChildA(Hresult range, SchemaHelper expression): base(range, expression)
		{
		}

		protected override object PlusEq(object value, Int64Enum state)
		{
			if (value is TFlxFormulaErrorValue) return value;

			if (value is double)
			{
				// Checked, so an overflowing count throws instead of wrapping to zero or a
				// negative divisor.
				state.EmptyBuffer = checked(state.EmptyBuffer + 1);
				state.ImportSym += (double)(value);
			}
			return null;
		}

		internal override object PrimitiveType(TimerData data, Product invariant, GetQuery checker, SettingsModule manager, CV_SourceFile workbook)
		{
			Int64Enum state = new Int64Enum();
			object ret = ValidateSecret(data, state, invariant, manager, workbook);
			if (ret != null) return ret;

			// No numbers gives the division-by-zero error value, not 0/0.
			if (state.EmptyBuffer == 0) return TFlxFormulaErrorValue.ErrDiv0;

			// For example, 2, 4 and 9 give 15 / 3 = 5.
			return state.ImportSym / state.EmptyBuffer;
		}
	}
}
