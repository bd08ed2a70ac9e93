/*
 * Builds and evaluates a token that aggregates a column as sum, average, max, min or count.
 * RenewLease reads the aggregate name from the first part of the tag and the source and column
 * from the second. It takes two optional filter expressions from the third and fourth parts and
 * records the workbook's OptionsDates1904 setting. CtorNullStore first tries TestPullQuery when
 * HeaderLength and Steps are both null. Otherwise it walks every entry, converts each value to a
 * double and folds it into a running result. TestInc keeps the last result in HoldItemPrompt.
 */
using System;
using System.Globalization;

namespace FlexCel.Report
{
	internal class ReaderWorkItem : BufferPage
	{
		private readonly TAggregateType ClassLayouts;

		private object HoldItemPrompt;
		private bool RefKeywordRole;
		/// <summary>
		/// Copied from OptionsDates1904 and passed to every value-to-double conversion.
		/// </summary>
		private readonly bool VERSION;

		private ReaderWorkItem(string WrappedProxy, TOneCellValue OhlohUser, SeatUnassigned ColonToken, int DoubleN, HtmlElement RecentData, HtmlElement SomeDate,
			string IsGeneral, TAggregateType CaretOffset, TValueType LoginRequired, bool SqlFilter)
			: base(WrappedProxy, OhlohUser, ColonToken, DoubleN, RecentData, SomeDate, IsGeneral,  LoginRequired)
		{
			ClassLayouts = CaretOffset;
			VERSION = SqlFilter;
		}

		internal static Endpoint RenewLease(FlexCel.Core.ExcelFile ResponseNonce, Enable AddDupTask, int IsEmptyChanged, TOneCellValue UseRegex, FlexCel.Core.TRichString UsingAliases,
			FlexCel.Core.TRichString NewAction, SeatUnassigned ServiceTypes, FlexCelReport SubtypeId)
		{
			var rstrSplit = new FlexCel.Core.TRichString[4];
			DefaultImpl.ReadObjectId(UsingAliases, NewAction, rstrSplit, true);

            // An unknown aggregate name throws here, before any other part is parsed.
            var FR = IA64Module(FlexCel.Core.ReturnSym.SendPlotPoints((rstrSplit[0])));

			string sVar1;
			string sVar2;
			FlexCel.Core.TRichString rstrCond;
			LineRange.EvalNested(rstrSplit[1], out sVar1, out sVar2, out rstrCond, rstrSplit[2] != null);

			var columnFrom = SubtypeId.SiteResource(ServiceTypes, sVar1, (string)UsingAliases);
			HtmlElement whereEvalD = null;
			if (rstrSplit[2] != null && rstrSplit[2].ToString().Trim().Length > 0)
			{
				whereEvalD = new HtmlElement(rstrSplit[2].ToString(), ResponseNonce, columnFrom, SubtypeId, AddDupTask);
			}

			HtmlElement whereEvalALT = null;
			if (rstrSplit[3] != null && rstrSplit[3].ToString().Trim().Length > 0)
			{
				whereEvalALT = new HtmlElement(rstrSplit[3].ToString(), ResponseNonce, columnFrom, SubtypeId, AddDupTask);
			}

			int intVal = -1;
			if (whereEvalD == null)
			{
				// Only without a first filter expression is the column resolved by name; otherwise
				// -1 is passed on.
				intVal = columnFrom.ShouldBeMapped.PrintIntOctHex(sVar2);
			}

			return new ReaderWorkItem(
				Convert.ToString((string)UsingAliases, CultureInfo.CurrentCulture),
                UseRegex,
				columnFrom, intVal, whereEvalD, whereEvalALT,
                FlexCel.Core.ReturnSym.SendPlotPoints((rstrSplit[2])),
				FR,
                TValueType.Aggregate, ResponseNonce.OptionsDates1904);
		}

        /// <summary>
        /// Compares case-insensitively against the ReportTag aggregate names. Any other text raises
        /// ErrInvalidAggParameter; the final return is reached only if ThrowException returns.
        /// </summary>
        private static TAggregateType IA64Module(string DecimalValue)
        {
                if (string.Equals(DecimalValue, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
                if (string.Equals(DecimalValue, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
                if (string.Equals(DecimalValue, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
                if (string.Equals(DecimalValue, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
                if (string.Equals(DecimalValue, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Count;
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAggParameter, FlexCel.Core.ReturnSym.SendPlotPoints(DecimalValue));
                return TAggregateType.Sum;
        }

		#region Overrides of Token
        protected override void CtorNullStore(int FSyncTrue, int PrivateBinPath, int GetIsSpecified, int IsReturnValue, FieldGetter SkillEvents)
		{
			SkillEvents.Function = CurrentStatus;
			
				// PropertyValues returns false, so this branch is never taken and every evaluation
				// recomputes.
				if(PropertyValues())
				{
					SkillEvents.SatFactor=HoldItemPrompt;
					return;
				}

				ExprClass exprClass= EndOfArray.ShouldBeMapped;

			{
				object fmlAns;
				// TestPullQuery is tried only when HeaderLength and Steps are both null; when it
				// supplies an answer the loop is skipped.
				if (HeaderLength == null && Steps == null && exprClass.TestPullQuery(ClassLayouts, HasNewUrl(SkillEvents), out fmlAns))
				{
					SkillEvents.SatFactor = fmlAns;
					TestInc(SkillEvents.SatFactor);
					return;
				}
			}


			double FR = 0;
			exprClass.MergeImpl();
			exprClass.GetLastLine3();
			int elemCount = 0;
			bool firstTime = true;
			while(!exprClass.FromPosition()){
				try
				{
					if (EqualityEnum(exprClass, FSyncTrue, PrivateBinPath, GetIsSpecified, IsReturnValue, SkillEvents)) continue;

					double dVal = 0;

					// Count never reads values, so every pass not rejected by EqualityEnum is
					// counted, even one whose value would be skipped.
					if (ClassLayouts != TAggregateType.Count)
					{
						object value = OnInlineSByte(exprClass, FSyncTrue, PrivateBinPath, GetIsSpecified, IsReturnValue, SkillEvents);
						if (FlexCel.Core.StatsStorage.TestIsColor(value)) continue;

						// A value that cannot be converted ends the whole aggregate with #NUM!,
						// and TestInc is not called for it.
						if (!FlexCel.Core.LeafUOct.GetURL(value, out dVal, VERSION))
						{
							SkillEvents.SatFactor=FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
							return;
						}
					}

					// Only counted values reach this point, so values skipped above do not enter
					// the divisor of an average.
					elemCount++;
					switch(ClassLayouts)
					{
						case TAggregateType.Count:
							FR++;
							break;
					
						case TAggregateType.Sum:
						case TAggregateType.Average:							
							FR+=dVal;
							break;
						
						case TAggregateType.Min:
							// The first value seeds the result; without this, a Min over 3 and 5
							// would stay at the starting 0. With no values at all, Min and Max
							// yield 0.
							if (firstTime)
							{
								FR = dVal;
								firstTime = false;
							}
							if (dVal<FR)
							{
								FR = dVal;
							}
							break;

						case TAggregateType.Max:
							if (firstTime)
							{
								FR = dVal;
								firstTime = false;
							}
							if (dVal>FR)
							{
								FR = dVal;
							}
							break;
					}
				}						
				finally
				{
					exprClass.AddPropertyMap();
				}
			}
				
			// Average divides the sum by the counted values: 2, 4 and 9 give 15 / 3 = 5. With none
			// counted the result is #DIV/0!.
			if (ClassLayouts == TAggregateType.Average)
			{
				if (elemCount <= 0)
				{
					SkillEvents.SatFactor = FlexCel.Core.TFlxFormulaErrorValue.ErrDiv0;
					TestInc(SkillEvents.SatFactor);
					return;
				}
				FR /= elemCount;
			}

			SkillEvents.SatFactor=FR;
			TestInc(SkillEvents.SatFactor);
		}

		#endregion


		#region EquCacheValue

		private bool PropertyValues()
		{
			return false;
		}

		private void TestInc(object Counter1)
		{
			HoldItemPrompt = Counter1;
			RefKeywordRole = true;
		}

		#endregion
	}
}
