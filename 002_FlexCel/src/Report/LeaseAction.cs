/*
 * Aggregates a dataset column or expression over rows with sum, average, max or min. OnEnterScript
 * reads the function name from the first argument and the dataset reference from the second. It
 * builds optional value and filter expressions from the third and fourth arguments. ToSubdomain
 * first tries the dataset's own GetContexts shortcut when neither base expression is set.
 * Otherwise it walks every row, converts each accepted value to a number and accumulates it.
 * Results, including error values, are recorded through NoRulesTest.
 */
using System;

namespace FlexCel.Report
{
	/// <summary>
	/// Process AGG(<dataset>;<parameter>;<aggreage function>[;<resticted search>])
	/// </summary>
	internal class LeaseAction: TypeExpr
	{
		/// <summary>
		/// The aggregate kind chosen by ListSections from the first argument.
		/// </summary>
		private TAggregateType LicenseLines;
		private object Salt2;
		private bool Initialised;
		/// <summary>
		/// The workbook's 1904 date setting, passed on when row values are converted to numbers.
		/// </summary>
		private bool BusyWorkers;

		private LeaseAction(string Values3, TOneCellValue BearerToken, SsaVariable SchemaProvider, int Minimum, CMODType MatchCaseText, CMODType Mapped1, string Value2, TAggregateType CounterHelp, TValueType IsPartialPart, bool IsDisplayClass):
			base(Values3, BearerToken, SchemaProvider, Minimum, MatchCaseText, Mapped1, Value2, IsPartialPart)
		{
			LicenseLines = CounterHelp;
			BusyWorkers = IsDisplayClass;
		}

		internal static SpecialModel OnEnterScript(FlexCel.Core.ExcelFile IsDoubleColon, RouteAttribute LogsDir, int ParentControl, TOneCellValue ParentItem, TRichString IsAddOn, TRichString ShowHelp, SsaVariable RequestId, FlexCelReport ObjectIdValue)
		{
			TRichString[] parts = new TRichString[4];
			UserSource.EndMethod(IsAddOn, ShowHelp, parts, true);

			TAggregateType aggType = ListSections(JpegFormat.ReplyNotFound(parts[0]));

			string dataSetName;
			string name3;
			TRichString aggFunc;

			RareFields.GetEpochRecord(parts[1], out dataSetName, out name3, out aggFunc, parts[2] != null);

			SsaVariable ds = ObjectIdValue.Decrypt(RequestId, dataSetName, (string)IsAddOn);

			CMODType rDs = null;
			if (parts[2] != null && parts[2].ToString().Trim().Length > 0)
				rDs = new CMODType(parts[2].ToString(), IsDoubleColon, ds, ObjectIdValue, LogsDir);

			CMODType fDs = null;
			if (parts[3] != null && parts[3].ToString().Trim().Length > 0)
				fDs = new CMODType(parts[3].ToString(), IsDoubleColon, ds, ObjectIdValue, LogsDir);

			int colNo = -1;
			if (rDs == null) colNo = ds.ExplainEndKey.ParseKeyword(name3);

            return new LeaseAction(Convert.ToString((string)IsAddOn, System.Globalization.CultureInfo.CurrentCulture), ParentItem, ds, colNo, rDs, fDs, JpegFormat.ReplyNotFound(parts[2]), aggType, TValueType.Aggregate, IsDoubleColon.OptionsDates1904);
		}
		
		/// <summary>
		/// Matches the name case-insensitively against the four aggregate tags; any other name
		/// raises ErrInvalidAggParameter.
		/// </summary>
		private static TAggregateType ListSections(string MaxTimeToLive)
		{
			if (String.Equals(MaxTimeToLive, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
			if (String.Equals(MaxTimeToLive, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
			if (String.Equals(MaxTimeToLive, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
			if (String.Equals(MaxTimeToLive, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
			FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, JpegFormat.ReplyNotFound(MaxTimeToLive));
			return TAggregateType.Sum;
		}	

		protected override void ToSubdomain(int IntoIdentifier, int HoistedVariant, int ModeKind, int SecondaryColor, Controller1 OAuthVersion)
		{
			OAuthVersion.ErrorType = Ignored;

			if (PrintNode())
			{
				OAuthVersion.TheSettings = Salt2;
				return;
			}

			CecilType ds = StringTable.ExplainEndKey;

			double? res;
			// The shortcut is used only when FactoryLock and FunctionTypes are both null and
			// GetContexts reports success; a result with no value is stored as null.
			if (FactoryLock == null && FunctionTypes == null && ds.GetContexts(LicenseLines, CreateComplete(OAuthVersion), out res))
			{
				if (!res.HasValue)
				{
					OAuthVersion.TheSettings = null;
				}
				else
				{
					OAuthVersion.TheSettings = res.Value;
				}
				NoRulesTest(OAuthVersion.TheSettings);
				return;
			}

			double result = 0;
			ds.SyncBookmarks();
			int count = 0;
			bool isFirst = true;
			while (!ds.GetCookieToken())
			{
				try
				{
					if (AddDirectory(ds, IntoIdentifier, HoistedVariant, ModeKind, SecondaryColor, OAuthVersion)) continue;
					double value;
					object k2 = Verbose(ds, IntoIdentifier, HoistedVariant, ModeKind, SecondaryColor, OAuthVersion);
					if (ListingContext.Download(k2)) continue;
					// A value that cannot be read as a number ends the whole aggregate with #NUM
					// at once, without passing through NoRulesTest.
					if (!XshdKeywords.MarkLabel(k2, out value, BusyWorkers))
					{
						OAuthVersion.TheSettings = TFlxFormulaErrorValue.ErrNum;
						return;
					}

					count ++;
					switch (LicenseLines)
					{
						case TAggregateType.Sum:
						case TAggregateType.Average:
							result += value;
							break;

						case TAggregateType.Min:
							// The first accepted value seeds Min and Max so that the starting 0
							// cannot win. Values 5, 3, 8 give a Min of 5, then 3, and 3 stays.
							// Without the seed, the Min of all-positive values would be 0.
							if (isFirst)
							{
								result = value;
								isFirst = false;
							}
							if (value < result) result = value;
							break;

						case TAggregateType.Max:
							if (isFirst)
							{
								result = value;
								isFirst = false;
							}
							if (value > result) result = value;
							break;
					}
				}
				finally
				{
					ds.UrlEncode();
				}
			}

			// For Average, the running sum is divided by the count of accepted values: 2, 4 and 9
			// give 15 / 3 = 5. With no rows the result is #DIV/0, while Sum, Min and Max report 0.
			if (LicenseLines == TAggregateType.Average)
			{
				if (count <= 0)
				{
					OAuthVersion.TheSettings = TFlxFormulaErrorValue.ErrDiv0;
					NoRulesTest(OAuthVersion.TheSettings);
					return;
				}
				result /= count;
			}
			OAuthVersion.TheSettings = result;
			NoRulesTest(OAuthVersion.TheSettings);
		}

		private bool PrintNode()
		{
			return Initialised && false;
		}

		/// <summary>
		/// Records the last computed result together with the flag that marks it as set.
		/// </summary>
		private void NoRulesTest(object DateEntered)
		{
			this.Salt2 = DateEntered;
			Initialised = true;
		}
	}
}
