/*
 * Evaluates a call to a user-defined function. It collects the argument values, evaluates the
 * function name, and has the workbook run the function through EvaluateUserDefinedFunction with a
 * TUdfEventArgs built from the calling cell's context. Finally blocks restore the active sheet and
 * pair AddTaskAsync with GetNullType, so an exception from the function changes neither. ParseLong
 * reduces a returned range to one cell's value.
 */
namespace FlexCel.Core
{
	internal sealed class CookieEndpoint: TFunctionToken
	{
        internal CookieEndpoint(int IsCount, TParsedTokenKind IsByRef, TFunctionAndCache IsFatalEnabled) : base(IsCount, IsByRef, IsFatalEnabled)
		{
		}

        internal override object Evaluate(TParsedTokenList Highlight, TFormulaCellContext EnumValue, TRangeAggregator SubProp, TEvalState VolumeInfo, TEvaluationId ClientType)
		{
			if (FArgCount < 1) return TFlxFormulaErrorValue.ErrNA;
			// One token is the name, so only FArgCount - 1 values reach the function. The loop
			// fills args from the top index down: with FArgCount 3 it fills args[1] and then
			// args[0], and the name is evaluated last.
			object[] args = new object[FArgCount - 1];
			for (int i = FArgCount - 2; i >= 0; i--)
			{
                // The AssignTest value is handed back to FillProperties after the argument is
                // evaluated. If Retrieve then returns false, the call ends with #N/A.
                int macroNameStackSize = Highlight.AssignTest();
                args[i] = TParsedToken.TestOkZero(Highlight.EvaluateNextWith(EnumValue, ErrorViewModel.KeepCursor, VolumeInfo, ClientType), EnumValue.Dates1904);
                Highlight.FillProperties(macroNameStackSize);
				if (!Highlight.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
			}

			// Tolerance is set only while the name token is evaluated.
			VolumeInfo.Tolerance = true;
			object v = Highlight.EvaluateNext(EnumValue, VolumeInfo, ClientType);
			VolumeInfo.Tolerance = false;
			if (v is TFlxFormulaErrorValue) return v;
			
            string fName = ReactiveList.ValueToText(v);
			int oldActiveSheet = EnumValue.Workbook.ActiveSheet;
			object ret;
            try
            {
                EnumValue.Workbook.AddTaskAsync(VolumeInfo, ClientType);
                try
                {
                    ret = ParseLong(EnumValue.Workbook, VolumeInfo, ClientType, EnumValue.Workbook.EvaluateUserDefinedFunction(fName,
                     new TUdfEventArgs(EnumValue.Workbook, EnumValue.ProperName, EnumValue.Emails + 1 + EnumValue.MissingType, EnumValue.Bucket + 1 + EnumValue.Builders), args), EnumValue.Dates1904);
                }
                finally
                {
                    EnumValue.Workbook.GetNullType();
                }

            }
            finally
            {
                EnumValue.Workbook.ActiveSheet = oldActiveSheet;
            }
            return ret;
		}

        /// <summary>
        /// A one-cell range comes back as that cell's value, read through Adjust, and a larger
        /// range yields #VALUE!. Any other result goes through TestOkZero.
        /// </summary>
        private object ParseLong(ExcelFile SourceMember, TEvalState Conferences, TEvaluationId Corlib, object Properties, bool OperationId)
		{
			TXls3DRange r = Properties as TXls3DRange;
			if (r != null)
			{
				if (r.IsOneCell) return SourceMember.Adjust(r.Sheet1, r.Top, r.Left, -1, Conferences, Corlib);
				return TFlxFormulaErrorValue.ErrValue;
			}

			return TParsedToken.TestOkZero(Properties, OperationId);
		}
        internal override object GetValues(TParsedTokenList DependencyType, TFormulaCellContext NancyEngine, TEvalState RandomBytes, TEvaluationId Surname)
        {
            return Evaluate(DependencyType, NancyEngine, AbstractParser.Ascending, RandomBytes, Surname);
        }
	}
}
