/*
 * Turns a dataset reference (dataset, DbSeparator, column, with optional StrDbStart/StrDbEnd
 * wrapping around the dataset) into an evaluator. OverloadName parses the text and chooses
 * EventStore for full captions, or a SpecialsBag for row count, row position, full dataset or a
 * plain column. When the column cannot be resolved and a trailing expression exists, it returns
 * ConnectionData built from that expression. The dataset is looked for along the EventTimestamp
 * chain, then among Ethnicity entries, and in some cases created and added to Ethnicity.
 * ExecuteResult reads the value from the dataset's AccessToken.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Data;



namespace FlexCel.Report
{
	internal class SpecialsBag: SkipException
	{
		[Borrower]
		private readonly PowerSetting LockObject;
		private readonly int ThunkFields;
		private readonly int ArithmeticMask;

		internal override PowerSetting MakeText()
		{
			return LockObject;
		}

		private SpecialsBag(string Fronttrack, TOneCellValue ShouldRefresh, PowerSetting CounterName, int PagePos, int IgnoreProxy, TValueType FilterString, int RParToken): base(Fronttrack, FilterString, IgnoreProxy)
		{
            this.LockObject = CounterName;
			this.ThunkFields = PagePos;
			// ThunkFields is the column index, -1 for row count or -2 for row position;
			// ArithmeticMask holds OnDomainUnload's result for FullDataSet and 0 otherwise.
			this.ArithmeticMask = RParToken;
		}



		internal static PowerSetting ReadSingle(PowerSetting MaxResults, string IsNonUserCode)
		{
			// Only direct Ethnicity entries are searched; the first one whose name matches
			// ignoring case and that has an Int32N is returned.
			if (MaxResults == null || MaxResults.Ethnicity == null)
                return null;

			for (int i = 0; i < MaxResults.Ethnicity.MinRange; i++)
			{
				PowerSetting NewProxy = MaxResults.Ethnicity[i];
				if (NewProxy != null && NewProxy.Int32N != null && string.Equals(NewProxy.DataForSpan, IsNonUserCode, StringComparison.OrdinalIgnoreCase))
					return NewProxy;
			}
			return null;
		}

		internal static void TestEndOfFile(TRichString InputCount, out string MessageCount, out string IdentifierType, out TRichString GetOnly, bool Sprites)
		{
			string s = InputCount.ToString();
			// delta adds up the marker characters GetWikiById strips, so positions found in the
			// plain text can be mapped back onto the rich InputCount.
			int delta = 0;
			int pos = s.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

			GetWikiById(ReportTag.DbSeparator, ref s, ref pos, ref delta);

			if (pos < 0)
			{
				// With no separator, the whole text is the dataset name; that is accepted only
				// when Sprites is true, otherwise ErrMemberNotFound is raised.
				if (!Sprites)
					FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, s);
				MessageCount = s;
				IdentifierType = null;
				GetOnly = null;
				return;
			}
			MessageCount = s.Substring(0, pos);
			string after = s.Substring(pos + 1);

			int parpos = after.IndexOf(ReportTag.ParamDelim);
			GetWikiById(ReportTag.ParamDelim.ToString(), ref after, ref parpos, ref delta);

			IdentifierType = parpos < 0 ? after : after.Substring(0, parpos);
			// The rest after ParamDelim is cut from the original rich text: with delta 0, pos 2
			// and parpos 3 it starts at 0 + 2 + 1 + 3 + 1 = 7.
			GetOnly = parpos < 0 ? null : InputCount.Substring(delta + pos + 1 + parpos + 1);
		}

		private static void GetWikiById(string LeftExpression, ref string SensorType, ref int Accept, ref int IncrementValue)
		{
			// If the text starts with StrDbStart and StrDbEnd appears right before the delimiter,
			// both markers are stripped and Accept becomes the delimiter's index in the shorter
			// text. With one-character markers, "[ab].c" becomes "ab.c" and Accept = 3 - 1 - 1 + 1
			// = 2.
			if (SensorType.StartsWith(ReportTag.StrDbStart))
			{
				int db = SensorType.IndexOf(ReportTag.StrDbEnd + LeftExpression, StringComparison.Ordinal);
				if (db > 0)
				{
					SensorType = SensorType.Remove(db, ReportTag.StrDbEnd.Length);
					SensorType = SensorType.Substring(ReportTag.StrDbStart.Length);
					Accept = db - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;
					IncrementValue += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
                    return;
				}

				// If the markers enclose the whole text with no delimiter after them, they are
				// stripped and Accept becomes -1, meaning no delimiter.
				if (SensorType.EndsWith(ReportTag.StrDbEnd))
				{
					SensorType = SensorType.Substring(ReportTag.StrDbStart.Length, SensorType.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
					Accept = -1;
					IncrementValue += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
				}
			}
		}


		internal static SkipException OverloadName(ExcelFile Editing, FuncUtil StatusValue, int PROMPT, TOneCellValue NotAString, TRichString IsPositive, PowerSetting SomeField1, int SessionType, FlexCelReport DefaultOffset, bool HasOutModifier)
		{
			TRichString s = FlxUtils.UnQuoteRich(IsPositive, ReportTag.StrQuote);
			string str = s.ToString();

			string SensorType;
            string c;
            TRichString col;
			TestEndOfFile(s, out SensorType, out c, out col, false);

			// Full captions are checked before any dataset lookup, because EventStore resolves the
			// dataset itself by name.
			if (string.Equals(c, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) ||
				c.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return new EventStore(str, NotAString, SensorType, SessionType, DefaultOffset, c);

			PowerSetting python = FocusItem(SomeField1, SensorType);

			if (string.Equals(c, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
			{
				// Row count first falls back to the Ethnicity search. If that also fails, it
				// builds a holder through IsAccessible with a 1x1 range and adds it to Ethnicity
				// so later lookups find it.
				if (python == null || python.Int32N == null)
					python = ReadSingle(SomeField1, SensorType);

				if (python == null || python.Int32N == null)
				{
					ViewController o = DefaultOffset.IsAccessible(SensorType, str);
					python = new PowerSetting(MvcApplication.GetLambda(DefaultOffset), o.ArrayOfString(SomeField1, DefaultOffset.MethodDefOrRef, DefaultOffset.Interfaces), SomeField1, new TXlsCellRange(1, 1, 1, 1), SensorType, PdbFunction.EntityTooLarge, false, SensorType, false);
                    if (SomeField1 != null)
                        SomeField1.Ethnicity.SpecTestSub(python);
				
				}
				return new SpecialsBag(str, NotAString, python, -1, SessionType, TValueType.DataSet, 0);
			}

            if (python == null || python.Int32N == null)
			{
				// For other columns, a missing dataset is created only when HasOutModifier is
				// true.
				if (HasOutModifier)
				{
					ViewController o = DefaultOffset.IsAccessible(SensorType, str);
					python = new PowerSetting(MvcApplication.GetLambda(DefaultOffset), o.ArrayOfString(SomeField1, DefaultOffset.MethodDefOrRef, DefaultOffset.Interfaces), SomeField1, new TXlsCellRange(1, 1, 1, 1), SensorType, PdbFunction.EntityTooLarge, false, SensorType, false);
					if (SomeField1 != null) SomeField1.Ethnicity.SpecTestSub(python);
				}
			}
            bool flag = string.Equals(c, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			bool flag2 = string.Equals(c, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || c.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);

			int index = -1;
			if (python != null && python.Int32N != null)
			{
				index = python.Int32N.Test2x1x0(c);
			}

			// If the dataset or column cannot be resolved and this is neither row position nor
			// full dataset, the trailing expression is evaluated instead. Without one, the error
			// matches the first failure: dataset not found, dataset not in range, or column not
			// found.
			if (python == null || python.Int32N == null || (index < 0 && !flag && !flag2))
			{
				if (col == null)
				{
					if (python == null)
						FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, SensorType, str);

					if (python.Int32N == null)
                        FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, str);

					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, c, python.Int32N.IsChecked);
				}

				return new ConnectionData(str, NotAString, MockBuilder.ReadGuid(MockBuilder.ShowMenu(Editing, col, ref PROMPT), Editing, StatusValue, PROMPT, SomeField1, DefaultOffset), SessionType);
			}

			if (flag)
				return new SpecialsBag(str, NotAString, python, -2, SessionType, TValueType.DataSet, 0);

			if (flag2)
				return new SpecialsBag(str, NotAString, python, 0, SessionType, TValueType.FullDataSet, python.Int32N.OnDomainUnload(c));

			return new SpecialsBag(str, NotAString, python, index, SessionType, TValueType.DataSet, 0);
		}

		private static PowerSetting FocusItem(PowerSetting RealmUrl, string Collections)
		{
			PowerSetting python = RealmUrl;
			// Follows EventTimestamp links until a name matches, ignoring case; returns null once
			// the chain ends.
			while (python != null && !string.Equals(python.DataForSpan, Collections, StringComparison.OrdinalIgnoreCase))
				python = python.EventTimestamp;
			return python;
		}

		protected override void ExecuteResult(int LoginLabel, int RegexValidator, int IsCustom, int SubFlowMode, TimerMessage StickyVisible)
		{
			int forallnodes = ThunkFields;
			// && binds tighter than ||, so the index goes through DropDatabase for FullDataSet
			// only when ThunkFields >= 0, and for FullDataSetCaptions always. For FullDataSet,
			// ThunkFields is 0, so EqualTo 4 passes 4.
			if (ThunkFields >= 0 && AdtTokenHeader == TValueType.FullDataSet || AdtTokenHeader == TValueType.FullDataSetCaptions) 
                forallnodes = LockObject.Int32N.DropDatabase(ThunkFields + StickyVisible.EqualTo, ArithmeticMask);

			object res = LockObject.Int32N.ReturnPort(forallnodes);

            string c = res as string;
            if (c != null && c.IndexOf('\r') >= 0)
                res = c.Replace('\r', ' ');

			// Only FullDataSet sets Floating, from DeleteUser's count.
			if (AdtTokenHeader == TValueType.FullDataSet)
				StickyVisible.Floating = LockObject.Int32N.DeleteUser(ArithmeticMask);

			StickyVisible.Committed2 = res;
			StickyVisible.ConvertVisitor = AdtTokenHeader;
		}
	}
}
