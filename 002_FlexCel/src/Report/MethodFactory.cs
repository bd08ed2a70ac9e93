/*
 * Builds and evaluates aggregate tags: sum, average, max, min or count over a dataset's records.
 * The factory reads the aggregate kind from the first parameter, the dataset and column from the
 * second, and optional value and filter expressions from the third and fourth. When neither
 * expression is set, evaluation first tries MergeImpl directly on the column. Otherwise it walks
 * the records, skipping filtered rows and FindEventNode cells, and folds the converted numbers
 * into Result. The outcome goes into the caller's TimerMessage and is also kept through
 * OptionalAmount.
 */
using FlexCel.Core;
using System;


using FlexCel.Report;
using FlexCel.Render;


namespace FlexCel.Report
{
	internal class MethodFactory: LabelStatement
	{
		private readonly TAggregateType Alignment1;
		private object Disposable;
		private bool Stats;
		private readonly bool PathName;
		private MethodFactory(string Iterators, TOneCellValue MappedType, PowerSetting RetentionDays, int IsShadowing, UrlStatus ActiveArgument, UrlStatus DailyToken, string RawDocuments, TAggregateType TargetPort, TValueType CountryType, bool PreviousPath): base(Iterators, MappedType, RetentionDays, IsShadowing, ActiveArgument, DailyToken, RawDocuments, CountryType)

		{
			Alignment1 = TargetPort;
			// PathName is taken from the workbook's OptionsDates1904 and passed to LookupPrefix
			// whenever a cell is converted to a number.
			PathName = PreviousPath;
		}

		internal static SkipException TryEvaluateIf(ExcelFile NetworkWrites, FuncUtil AllAfter, int VisualTop, TOneCellValue SafeMode, TRichString ServiceUris, TRichString UtcInstance, PowerSetting BuiltInClient, FlexCelReport Sharing)
		{
			TRichString[] Parameters = new TRichString[4];
			
			MockBuilder.ClickAndWait(ServiceUris, UtcInstance, Parameters, true);			
			// The parameter order differs from the join tag: the aggregate kind comes first, then
			// dataset and column, then the value expression, then the filter.
			TAggregateType aggregateType = DeleteFold2(LogWriter.RemoveHandlers(Parameters[0]));

			string SensorType;
			string c;
			TRichString col;
			SpecialsBag.TestEndOfFile(Parameters[1], out SensorType, out c, out col, Parameters[2] != null);

            PowerSetting t = Sharing.TagSelector(BuiltInClient, SensorType, ServiceUris);
            UrlStatus cfContd = null;
			if (Parameters[2] != null)
				if (Parameters[2].ToString().Trim().Length > 0)
					cfContd = new UrlStatus(Parameters[2].ToString(), NetworkWrites, t, Sharing, AllAfter);

			UrlStatus startDate = null;
			if (Parameters[3] != null)
				if (Parameters[3].ToString().Trim().Length > 0)
					startDate = new UrlStatus(Parameters[3].ToString(), NetworkWrites, t, Sharing, AllAfter);

			int level = -1;
			// The column is resolved only when there is no value expression; otherwise level stays
			// -1 and CachePassword uses the expression.
			if (cfContd == null) level = t.Int32N.TestUsername(c);


            return new MethodFactory(Convert.ToString(ServiceUris, System.Globalization.CultureInfo.CurrentCulture), SafeMode, t, level, cfContd, startDate, LogWriter.RemoveHandlers(Parameters[2]), aggregateType, TValueType.Aggregate, NetworkWrites.OptionsDates1904);
		}



		/// <summary>
		/// Compares the text with the ReportTag names, ignoring case; any other text raises
		/// ErrInvalidAggParameter with the cleaned text.
		/// </summary>
		private static TAggregateType DeleteFold2(string SubCategory)
		{
			if (string.Equals(SubCategory, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) 
                return TAggregateType.Sum;
			if (string.Equals(SubCategory, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) 
                return TAggregateType.Average;
			if (string.Equals(SubCategory, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) 
                return TAggregateType.Max;
			if (string.Equals(SubCategory, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) 
                return TAggregateType.Min;
			if (string.Equals(SubCategory, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase)) 
                return TAggregateType.Count;

			FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, LogWriter.RemoveHandlers(SubCategory));

			return TAggregateType.Sum;
		}


		protected override void ExecuteResult(int TopFrames, int BindableWidth, int RouteIterator, int DataType, TimerMessage OperationType)
		{
            OperationType.ConvertVisitor = AdtTokenHeader;
			
			if (ComputeIndex()) 
                {OperationType.Committed2 = Disposable; 
				return;}

			AccessToken vt = ExeFileName.Int32N;
			object val;
			// The shortcut is used only with no value or filter expression, because it works on
			// the column alone at CreateArgNames' shifted index; if MergeImpl returns false, the
			// loop below runs.
			if (ClaimedId == null && CustomList == null && vt.MergeImpl(Alignment1, CreateArgNames(OperationType), out val))
            {
                OperationType.Committed2 = val;
                OptionalAmount(OperationType.Committed2);
                return;
            }

			double Result = 0;
			
			vt.ThrowFormat();
			vt.IsOverridden();
			int rc = 0;
			bool first = true;

            while (!vt.WrapAccessor())
            {
            	try
                {
	                if (DependsOnMsSql(vt, TopFrames, BindableWidth, RouteIterator, DataType, OperationType)) continue;
	                double Value = 0.0;

	                // Count never reads cells, so every unfiltered record counts; the other kinds
	                // skip FindEventNode cells before rc is incremented, so those cells do not
	                // count toward the average.
	                if (Alignment1 != TAggregateType.Count)
	                {
		                object cell = CachePassword(vt, TopFrames, BindableWidth, RouteIterator, DataType, OperationType);
		                if (FlexCel.Core.KVPair.FindEventNode(cell)) continue;
		                
		                // One cell that cannot be converted ends the whole aggregate with #NUM!;
		                // the finally block still calls CreateTeam on the way out.
		                if (!NotFound.LookupPrefix(cell, out Value, PathName))
	                    {
	                        OperationType.Committed2 = TFlxFormulaErrorValue.ErrNum;
	                        return;
		                }
	                }
	                // rc counts the records that contributed, and only Average reads it.
	                rc ++;
	                switch(Alignment1)
	                {
		                case TAggregateType.Count:
			            	++Result;
			                break;

		                case TAggregateType.Sum:
		                case TAggregateType.Average:
							Result += Value;
			                break;

		                case TAggregateType.Min:
			                // first seeds Min and Max with the first value, so the starting 0
			                // never wins: values 5, 3, 8 give Min 3, not 0. With no contributing
			                // records, Min and Max return 0.
			                if (first) {Result = Value; first = false;}
			                if (Value < Result) Result = Value;
			                break;

		                case TAggregateType.Max:
			                if (first) {Result = Value; first = false;}
			                if (Value > Result) Result = Value;
			                break;
	                }
                }
                finally
					{vt.CreateTeam();}
            }

            // For example, values 2, 4 and 9 give 15 / 3 = 5; when no record contributed, the
            // result is #DIV/0! instead.
            if (Alignment1 == TAggregateType.Average)
            {
            	if (rc <= 0)
				{
                    OperationType.Committed2 = TFlxFormulaErrorValue.ErrDiv0;
                    OptionalAmount(OperationType.Committed2);
                    return;
				}
            	Result /= rc;
            }
            
            OperationType.Committed2 = Result;
            OptionalAmount(OperationType.Committed2);
		}




		private bool ComputeIndex()
		{
			return false;
		}

		/// <summary>
		/// Keeps the last result in Disposable and sets Stats.
		/// </summary>
		private void OptionalAmount(object MaxCount)
		{
			Disposable = MaxCount;
			Stats = true;
		}
	}
}
