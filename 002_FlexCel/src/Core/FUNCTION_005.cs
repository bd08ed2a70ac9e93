/*
 * Three formula function tokens. StoreColor cuts a string to a maximum length. MemberName replaces
 * search text in a string, either every match or only the n-th one. OptionContext counts the days
 * between two dates as if every month had 30 days, with a US or European rule. Each Evaluate pulls
 * its arguments one at a time from the token list and returns any error value as the result.
 */
namespace FlexCel.Core
{
	#region using

	using System; 

	#endregion

	#region StoreColor
	internal sealed class StoreColor : ClipType
	{
		#region Constructors (1)

		internal StoreColor(int InvalidSlug, TParsedTokenKind LoadedScripts, TFunctionAndCache DeleteLayer):
			base(InvalidSlug, LoadedScripts, DeleteLayer)
		{}

        #endregion


		#region Methods

		internal override object InsertAll(string ToplevelTypes, int Params)
		{
			// Keeps the first Params characters, so "abcdef" with 3 gives "abc"; a string no
			// longer than Params comes back unchanged.
			if (ToplevelTypes.Length > Params) 
				return ToplevelTypes.Substring(0, Params);
			else
				return ToplevelTypes;
		}
		#endregion
	}
	#endregion

	#region MemberName
	internal sealed class MemberName : TFunctionToken
	{
		#region Constructors (1)

		internal MemberName(int RecursionLimit, TParsedTokenKind SelectionEnd, TFunctionAndCache CompiledType):
			base(RecursionLimit, SelectionEnd, CompiledType)
		{}

		#endregion


		#region Methods

		internal override object Evaluate(TParsedTokenList ScrolledWindow, TFormulaCellContext LogDate, TRangeAggregator EndpointFilter, TEvalState Street, TEvaluationId TypeExpression)
		{
			// Arguments come off the list in this order: instance (only with more than three
			// arguments), new text, old text, source text. An instance below 1 gives ErrValue.
			int Instance = 0;
			if (FArgCount > 3)
			{
				object InstanceArg = ScrolledWindow.EvaluateNext(LogDate, Street, TypeExpression);
				if (InstanceArg is TFlxFormulaErrorValue) return InstanceArg;

				TFlxFormulaErrorValue Err;
				if (!TParsedToken.InitHash(InstanceArg, out Instance, out Err)) return Err;
				if (Instance <= 0) return TFlxFormulaErrorValue.ErrValue;
			}

			object Arg = ScrolledWindow.EvaluateNext(LogDate, Street, TypeExpression);
			if (Arg is TFlxFormulaErrorValue) return Arg;
			string NewText = SparkleConfig.GetColumnsTest(Arg);

			Arg = ScrolledWindow.EvaluateNext(LogDate, Street, TypeExpression);
			if (Arg is TFlxFormulaErrorValue) return Arg;
			string OldText = SparkleConfig.GetColumnsTest(Arg);

			Arg = ScrolledWindow.EvaluateNext(LogDate, Street, TypeExpression);
			if (Arg is TFlxFormulaErrorValue) return Arg;
			string Text = SparkleConfig.GetColumnsTest(Arg);

			// Replace rejects an empty search string and IndexOf would match at every position, so
			// the source text is returned unchanged.
			if (string.IsNullOrEmpty(OldText)) return Text;

			if (FArgCount <= 3) return Text.Replace(OldText, NewText);

			// Steps to the Instance-th ordinal match, each search starting one past the previous
			// match, so overlapping matches count: in "aaa" the 2nd "aa" starts at index 1. Fewer
			// matches than Instance leave the text unchanged.
			int Position = -1;
			for (int i = 0; i < Instance; i++)
			{
				Position = Text.IndexOf(OldText, Position + 1, StringComparison.Ordinal);
				if (Position < 0) return Text;
			}

			if (Position >= 0) return Text.Substring(0, Position) + NewText + Text.Substring(Position + OldText.Length);
			return Text;
		}
		#endregion
	}
	#endregion

	#region OptionContext
	internal sealed class OptionContext : TFunctionToken
	{
		#region Constructors (1)

		internal OptionContext(int InExpression, TParsedTokenKind LChevronToken, TFunctionAndCache FavoriteNumber):
			base(InExpression, LChevronToken, FavoriteNumber)
		{}

		#endregion


		#region Methods

		internal override object Evaluate(TParsedTokenList BindingMode, TFormulaCellContext VisualColumn, TRangeAggregator CanWrite, TEvalState IsAutoLayout, TEvaluationId Forwarders)
		{
			bool European = false;
			if (FArgCount > 2)
			{
				object MethodArg = BindingMode.EvaluateNext(VisualColumn, IsAutoLayout, Forwarders);
				if (MethodArg is TFlxFormulaErrorValue) return MethodArg;
				if (!TParsedToken.FetchChildren(MethodArg, out European)) return TFlxFormulaErrorValue.ErrValue;
			}

			object EndArg = WithPriority(BindingMode, VisualColumn, IsAutoLayout, Forwarders);
			if (EndArg is TFlxFormulaErrorValue) return EndArg;
			DateTime EndDate = (DateTime)EndArg;

			object StartArg = WithPriority(BindingMode, VisualColumn, IsAutoLayout, Forwarders);
			if (StartArg is TFlxFormulaErrorValue) return StartArg;
			DateTime StartDate = (DateTime)StartArg;

			// Whole months count 30 days each, and the adjusted day difference is added. For
			// example, with the US rule, 31 Jan 2021 to 31 Mar 2021 gives Months 2, StartDay 30
			// and EndDay 30, so 60.
			int Months = EndDate.Month - StartDate.Month + 12 * (EndDate.Year - StartDate.Year);
			int EndDay = EndDate.Day;
			int StartDay = StartDate.Day;
			if (StartDay > 30) StartDay = 30;

			// US rule only: the last day of February counts as day 30, as with 28 Feb 2021 or 29
			// Feb 2024.
			if (!European && StartDate.Month == 2)
			{
				if (StartDate.Day == 29 || (StartDate.Day == 28 && !DateTime.IsLeapYear(StartDate.Year))) StartDay = 30;
			}

			// The US rule lowers an end day of 31 only when the start day is already 30; the
			// European rule always does. So 1 Jan to 31 Jan gives 30 under the US rule but 29
			// under the European one.
			if (EndDay > 30)
			{
				if (!European)
				{
					if (StartDay >= 30) EndDay = 30;
				}
				else
				{
					EndDay = 30;
				}
			}

			return Months * 30 + EndDay - StartDay;
		}

		/// <summary>
		/// Turns the next argument into a DateTime. Text is parsed with ArgumentHelper.SetTitle.
		/// Anything else must convert to a serial number in the workbook's 1900 or 1904 date
		/// system. A failure gives ErrValue.
		/// </summary>
		private static object WithPriority(TParsedTokenList IsStarted, TFormulaCellContext CanSet, TEvalState DefaultAccents, TEvaluationId LineNumber)
		{
			object Value = IsStarted.EvaluateNext(CanSet, DefaultAccents, LineNumber);
			if (Value is TFlxFormulaErrorValue) return Value;

			string DateText = Value as string;
			DateTime Date;
			if (DateText != null)
			{
				if (!ArgumentHelper.SetTitle(DateText, out Date)) return TFlxFormulaErrorValue.ErrValue;
				return Date;
			}

			double DateNumber;
			if (!TParsedToken.Whitespace(Value, out DateNumber, CanSet.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			return FlxDateTime.FromOADate(DateNumber, CanSet.Dates1904);
		}
		#endregion
	}
	#endregion
}
