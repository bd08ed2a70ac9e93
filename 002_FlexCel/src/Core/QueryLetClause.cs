namespace FlexCel.Core
{
	/// <summary>
	/// Determines the MAX function
	/// </summary>
	internal sealed class QueryLetClause: MongoCursor
	{
		internal QueryLetClause(Hresult range, SchemaHelper expression): base(range, expression)
		{
		}

		protected override object PlusEq(object value, Int64Enum state)
		{
			if (value is TFlxFormulaErrorValue) return value;
			if (value is double)
			{
				// While Launching is set, the first number is stored unconditionally, so it is
				// never compared against the starting ImportSym.
				if (state.Launching || (double)(value) > state.ImportSym)
				{
					state.ImportSym = (double)(value);
					state.Launching = false;
				}
			}
			return null;
		}

		internal override object PrimitiveType(TimerData data, Product invariant, GetQuery checker, SettingsModule manager, CV_SourceFile workbook)
		{
			Int64Enum state = new Int64Enum();
			object ret = ValidateSecret(data, state, invariant, manager, workbook);
			// A non-null result from ValidateSecret is returned unchanged instead of the maximum.
			if (ret != null) return ret;

			return state.ImportSym;
		}
	}
}
