/*
 * Builds and evaluates an aggregate (sum, average, max or min) over a data source. SetOption
 * splits the tag into up to four parts: the aggregate name, the table-and-column reference, an
 * optional value expression and an optional filter expression. It resolves the source with
 * BuildParameter and looks up the column only when no value expression is given. ConvertTypeAs
 * first tries a ready result from GetMemberNames when neither expression is set. Otherwise it
 * loops over the source itself, skips filtered or ignored values, and stores the result through
 * SeekRandomly.
 */
using System;
using FlexCel.Core;
using System.Data.Common;


namespace FlexCel.Report
{
	internal class RequestFixture: FormatFlags
	{
		private TAggregateType FixedValue;
		private object UnaryNegation;
		private bool Optimized;

		private RequestFixture(string ProfileName, TOneCellValue IsProbingOnly, SkipAttribute InstructFile, int IsOther, CommentBug RequestUrl, CommentBug RealmUrl, string Values1, TAggregateType AsBytes, TValueType IconFile)
			: base(ProfileName, IsProbingOnly, InstructFile, IsOther, RequestUrl, RealmUrl, Values1, IconFile)
		{
			FixedValue = AsBytes;
		}

		internal static EraserTool SetOption(ExcelFile ConceptId, Protocol CodeMappings, int WrittenEvents, TOneCellValue NumberOfYields, TRichString RequestData, TRichString IsGenericTask, SkipAttribute UnsafeToken, FlexCelReport SessionType)
		{
			TRichString[] ar = new TRichString[4];
			CommonTypes.AsJEnumerable(RequestData, IsGenericTask, ar, true);
            TAggregateType AggType = AddValidator(SomethingC.TestQueryNotIn(ar[0]));

			string TableName;
			string ColumnName;
			TRichString Params;
			// The column may be omitted only when a value expression (ar[2]) is present, which is
			// why that check is passed as SortChildren's last argument.
			MvxParser.SortChildren(ar[1], out TableName, out ColumnName, out Params, ar[2] != null);
			SkipAttribute dr = SessionType.BuildParameter(UnsafeToken, TableName, (string)RequestData);

			CommentBug Expr = null;
			if (ar[2] != null && ar[2].ToString().Trim().Length > 0)
			{
				 Expr = new CommentBug(ar[2].ToString(), ConceptId, dr, SessionType, CodeMappings);
			}

			CommentBug Format = null;
			if (ar[3] != null && ar[3].ToString().Trim().Length > 0)
			{
				Format = new CommentBug(ar[3].ToString(), ConceptId, dr, SessionType, CodeMappings);
			}

			int ColumnNum = -1;
			if (Expr == null)
			{
				ColumnNum = dr.HasStackTrace.PrepareText(ColumnName);
			}

			return new RequestFixture(System.Convert.ToString((string)RequestData, System.Globalization.CultureInfo.CurrentCulture), NumberOfYields, dr, ColumnNum, Expr, Format, SomethingC.TestQueryNotIn(ar[2]), AggType, TValueType.Aggregate);
		}

		/// <summary>
		/// Matches the aggregate name ignoring case. Any other name raises ErrInvalidAggParameter.
		/// </summary>
		private static TAggregateType AddValidator(string MemberMaps)
		{
			if (string.Equals(MemberMaps, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
			if (string.Equals(MemberMaps, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
			if (string.Equals(MemberMaps, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
			if (string.Equals(MemberMaps, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
            FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, SomethingC.TestQueryNotIn(MemberMaps));
			return TAggregateType.Sum;
		}

		#region Virtuals
        protected override void ConvertTypeAs(int Millis, int TotalAmount, int RequestTraces, int Projects, BsonString DefaultCreator)
		{
			DefaultCreator.RefOutMask = DelegateTypes;
			if (MapProperty())
			{
				DefaultCreator.StringCache = UnaryNegation;
				return;
			}
			Service2 ios = InternalCorrId.HasStackTrace;
            double? vv;

			// The shortcut is only tried when there is no value or filter expression. A null
			// result from it is stored as null rather than zero.
			if (LocalSettings == null && SWithMeta == null && ios.GetMemberNames(FixedValue, PrimInterface(DefaultCreator), out vv))
			{
				if (!vv.HasValue)
				{
					DefaultCreator.StringCache = null;
				}
				else
				{
					DefaultCreator.StringCache = vv.Value;
				}
				SeekRandomly(DefaultCreator.StringCache);
				return;
			}


			double Result = 0;
            ios.IsKnownType();
			int max = 0;
			bool FirstValue = true;

			while (!ios.SetWeights())
			{
			    try
			    {
			        if (ItemStar1(ios, Millis, TotalAmount, RequestTraces,
			            Projects, DefaultCreator)) continue;

			        double d;
			        object ov = ValidateFloat(ios, Millis, TotalAmount, RequestTraces, Projects, DefaultCreator);
			        // Values for which RemoveConneg returns true are skipped and not counted. A
			        // value that cannot be read as a number makes the whole result ErrNum straight
			        // away.
			        if (ExitProcessor.RemoveConneg(ov)) continue;

			        if (!NoCodec.ReaderRead(ov, out d))
			        {
			            DefaultCreator.StringCache = TFlxFormulaErrorValue.ErrNum;
			            return;
			        }

			        // max counts accepted values for the average: 2, 4 and 9 give Result 15 and
			        // max 3, so the average is 5.
			        max++;
			        switch (FixedValue)
			        {
			            case TAggregateType.Sum:
			            case TAggregateType.Average:
			                Result += d;
			                break;

			            case TAggregateType.Min:
			                // Min and Max seed Result with the first accepted value so that the
			                // initial 0 cannot win. With no accepted values, both give 0.
			                if (FirstValue)
			                {
			                    Result = d;
			                    FirstValue = false;
			                }

			                if (d < Result) Result = d;
			                break;

			            case TAggregateType.Max:
			                if (FirstValue)
			                {
			                    Result = d;
			                    FirstValue = false;
			                }

			                if (d > Result) Result = d;
			                break;
			        }
			    }
			    finally
			    {
			        // OnPreviewKeyUp runs after every iteration, including iterations left by
			        // continue or by the ErrNum return.
			        ios.OnPreviewKeyUp();
			    }
			}

		    if (FixedValue == TAggregateType.Average)
			{
				// An average over zero accepted values gives the division-by-zero error value
				// instead of dividing.
				if (max <= 0)
				{
					DefaultCreator.StringCache = TFlxFormulaErrorValue.ErrDiv0;
					SeekRandomly(DefaultCreator.StringCache);
					return;
				}
				Result /= max;
			}

			DefaultCreator.StringCache = Result;
			SeekRandomly(DefaultCreator.StringCache);
		}

		private bool MapProperty()
		{
			if (!Optimized) return false;
			return false;
		}

		private void SeekRandomly(object IsUserDefined)
		{
			UnaryNegation = IsUserDefined;
			Optimized = true;
		}
		#endregion
	}
}
