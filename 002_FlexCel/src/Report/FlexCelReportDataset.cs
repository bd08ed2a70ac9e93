/*
 * Builds two kinds of report expression nodes from a tag's text parameters. Each one computes its
 * value in ToSubdomain by writing into the Controller1 it is given. PairingHeap evaluates an input
 * expression and either returns the first regular-expression match or replaces every match with a
 * second evaluated expression. ResourceAsset decides once, when it is constructed, whether a name
 * is defined. It looks the name up in the route's and the report's name tables, or resolves a
 * dataset and column, and then always returns that stored boolean.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

using FlexCel.Core;

namespace FlexCel.Report
{
    internal class PairingHeap: SpecialModel
    {
        /// <summary>
        /// Compiled once in the constructor from the pattern and options, then reused for every
        /// evaluation.
        /// </summary>
        internal Regex SendQueue;
        /// <summary>
        /// Expression whose evaluated text is searched; owned by this node and disposed with it.
        /// </summary>
        internal TOneCellValue TextEncoding;
        /// <summary>
        /// Optional replacement expression; when null, ToSubdomain returns the match instead of
        /// replacing.
        /// </summary>
        internal TOneCellValue StagedEvents;

        internal PairingHeap(string ArrowToken, TOneCellValue Default, string LastPoint, RegexOptions AcceptUrl, TOneCellValue ValueAsInt, TOneCellValue IgnoreFailures)
            : base(ArrowToken, TValueType.Regex, -1)
        {
            SendQueue = new Regex(LastPoint, AcceptUrl);
            TextEncoding = ValueAsInt;
            StagedEvents = IgnoreFailures;
        }

        /// <summary>
        /// Parses 3 or 4 parameters in order: the ignore-case flag, the pattern, the input
        /// expression and an optional replacement expression.
        /// </summary>
        internal static PairingHeap QueueResize(ExcelFile Escaped, RouteAttribute CustomMapper, int PreviousNodes, SsaVariable FormKey, FlexCelReport MenuBar, TOneCellValue Duration, TRichString SubSomething, TRichString OffsetTable)
        {
            List<TRichString> Parameters = new List<TRichString>();
            UserSource.HasValidRule(SubSomething, OffsetTable, Parameters);

            if (Parameters.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, SubSomething);
            if (Parameters.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, SubSomething);

            // The pattern is taken as literal text, not evaluated per record, so it is fixed for
            // the life of the node.
            string myPattern = JpegFormat.ReplyNotFound(UserSource.ToMont(Escaped, Parameters[1], ref PreviousNodes));

            RegexOptions AcceptUrl = RegexOptions.None;
            // ToMont takes this by reference, so it starts at -1 before each parameter that is
            // compiled.
            int ErrCode = -1;
            TOneCellValue RecordId = UserSource.Decompile(UserSource.ToMont(Escaped, Parameters[2], ref ErrCode), Escaped, CustomMapper, ErrCode, FormKey, MenuBar);

            TOneCellValue IgnoreFailures = null;
            ErrCode = -1;
            if (Parameters.Count > 3)
                IgnoreFailures = UserSource.Decompile(UserSource.ToMont(Escaped, Parameters[3], ref ErrCode), Escaped, CustomMapper, ErrCode, FormKey, MenuBar);

            // Only the exact trimmed texts "1" and "0" are accepted; "1" adds
            // RegexOptions.IgnoreCase, and anything else, such as "true", throws.
            string Ignore = Parameters[0].ToString(CultureInfo.CurrentCulture).Trim();
            if (Ignore == "1")
                AcceptUrl |= RegexOptions.IgnoreCase;
            else if (Ignore != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), Ignore, 0, 1);
            return new PairingHeap(SubSomething.ToString(), Duration, myPattern, AcceptUrl, RecordId, IgnoreFailures);
        }

		/// <summary>
		/// Disposes the owned expressions. The base disposal runs in the finally block, so it still
		/// happens if disposing a child expression throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (TextEncoding != null) TextEncoding.Dispose();
					if (StagedEvents != null) StagedEvents.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

        /// <summary>
        /// Evaluates the expression for the given record position and stores the string result,
        /// with ErrorType set to Ignored.
        /// </summary>
        protected override void ToSubdomain(int XPIdToFind, int IdToFind, int Id3ToFind, int Id2ToFind, Controller1 ScrollToCorrect)
        {
            string myInput = null;

            // A fresh Controller1 holds the input's value, so evaluating the child does not
            // overwrite the caller's result holder.
            Controller1 State = new Controller1(ScrollToCorrect.StatsPeriodEnv);
            TextEncoding.Success(XPIdToFind, IdToFind, Id3ToFind, Id2ToFind, State);

            if (StagedEvents != null)
            {
                Controller1 Replacement = new Controller1(ScrollToCorrect.StatsPeriodEnv);
                StagedEvents.Success(XPIdToFind, IdToFind, Id3ToFind, Id2ToFind, Replacement);

                // Regex.Replace substitutes every match, not only the first one.
                myInput = SendQueue.Replace(JpegFormat.ReplyNotFound(State.TheSettings), JpegFormat.ReplyNotFound(Replacement.TheSettings));
            }
            else
            {
                // Match returns only the first match; with no match its text is the empty string.
                myInput = SendQueue.Match(JpegFormat.ReplyNotFound(State.TheSettings)).ToString();
            }

            ScrollToCorrect.TheSettings = myInput;
            ScrollToCorrect.ErrorType = Ignored;
        }

    }

	internal class ResourceAsset: SpecialModel
	{
		/// <summary>
		/// Computed once by the constructor; every evaluation returns this same value.
		/// </summary>
		private bool Importable;

        /// <summary>
        /// Accepts one or two parameters: the name to test, then an optional scope word matched
        /// without regard to case. The scope defaults to global.
        /// </summary>
        internal ResourceAsset(TOneCellValue WindowCommands, TRichString GrandChildInt,  TRichString ConfigPath, RouteAttribute HasOutput, FlexCelReport AdditionalKeys, SsaVariable CursorPosition)
            : base(GrandChildInt.ToString(), TValueType.Defined, -1)
        {
            List<TRichString> Parameters = new List<TRichString>();
            string BaseTag = GrandChildInt.ToString();
            UserSource.HasValidRule(GrandChildInt, ConfigPath, Parameters);
            if (Parameters.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, BaseTag);
            if (Parameters.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, BaseTag);

            bool Global = true;
            if (Parameters.Count >= 2)
            {
                string ShrunkVar = JpegFormat.ReplyNotFound(Parameters[1]);
                if (string.Equals(ShrunkVar, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) Global = true;
                else if (string.Equals(ShrunkVar, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) Global = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, ShrunkVar, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
            }

            Importable = Chained(JpegFormat.ReplyNotFound(Parameters[0]), Global, HasOutput, AdditionalKeys, CursorPosition);
        }

        protected override void ToSubdomain(int TempId1, int TempId2, int errListOffset2, int openParenExpLevel, Controller1 setups)
        {
            setups.ErrorType = Ignored;
            setups.TheSettings = Importable;
        }

        /// <summary>
        /// A name without the dataset separator is stripped of anything from ParamDelim onward. It
        /// is then checked against the route's VersionKey table and the report's Pushr4, Wildcard
        /// and Faults tables, and any hit returns true. Names containing the separator are resolved
        /// as dataset and column.
        /// </summary>
        private static bool Chained(string RecordId, bool screenId, RouteAttribute argFrom, FlexCelReport group_id, SsaVariable Range)
        {
            if (RecordId.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
            {
                string RouteLocator = RecordId;
                int MaxDepth = RouteLocator.IndexOf(ReportTag.ParamDelim);
                string LocatorBase = MaxDepth < 0 ? RouteLocator : RouteLocator.Substring(0, MaxDepth);

                States EntityParam = null;
                // With no report, only the route's table can match.
                if (group_id != null) EntityParam = group_id.Wildcard;

                StatusForDto AnalysisType = null;
                if (group_id != null) AnalysisType = group_id.Pushr4;

                MyBehavior ChooserType = null;
                if (group_id != null) ChooserType = group_id.Faults;

                if (argFrom.VersionKey != null && argFrom.VersionKey.ContainsKey(LocatorBase)) return true;
                if (AnalysisType != null && AnalysisType.ContainsKey(LocatorBase)) return true;
                if (EntityParam != null && EntityParam.ContainsKey(LocatorBase)) return true;
                if (ChooserType != null && ChooserType.ContainsKey(LocatorBase)) return true;

                return false;
            }

            return BoolValueBasic(RecordId, screenId, Range, group_id);
        }

        /// <summary>
        /// Splits at the last separator, so for A&lt;sep&gt;B&lt;sep&gt;C the dataset is
        /// "A&lt;sep&gt;B" and the column is "C", cut at ParamDelim if present.
        /// </summary>
        private static bool BoolValueBasic(string TheParam, bool MemberToFind, SsaVariable Basis, FlexCelReport TargetsFactory)
        {
            SsaVariable AaseArtId = Basis;

            int TypeInstance = TheParam.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (TypeInstance < 0) return false;
            string AaseDataBaseId = TheParam.Substring(0, TypeInstance);
            string AaseSessMoid = TheParam.Substring(TypeInstance + 1);
            int Frame6Mask = AaseSessMoid.IndexOf(ReportTag.ParamDelim);
            string AlgorithmKey = Frame6Mask < 0 ? AaseSessMoid : AaseSessMoid.Substring(0, Frame6Mask);

            int FoundRecordIndex = -1;

            // Global scope asks the report for the dataset by name. Local scope walks the
            // Callstack chain for a variable whose JsonConvert matches, ignoring case.
            if (MemberToFind)
            {
                ChaserCaughtUp PingPeriod = BytesToHex(AaseDataBaseId, TargetsFactory);
                if (PingPeriod == null) return false;
                FoundRecordIndex = PingPeriod.Writers.GetColumn(AlgorithmKey);
            }
            else
            {
                while (AaseArtId != null && !string.Equals(AaseArtId.JsonConvert, AaseDataBaseId, StringComparison.CurrentCultureIgnoreCase))
                    AaseArtId = AaseArtId.Callstack;

                if (AaseArtId == null || AaseArtId.ExplainEndKey == null) return false;
                FoundRecordIndex = AaseArtId.ExplainEndKey.ToTuplePairs(AlgorithmKey);
            }

            // These special column names count as defined whenever the dataset was found, even
            // when the column lookup returned a negative index.
            if (string.Equals(AlgorithmKey, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(AlgorithmKey, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(AlgorithmKey, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(AlgorithmKey, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;

            return FoundRecordIndex >= 0;
        }

        /// <summary>
        /// Returns null when there is no report, which BoolValueBasic treats as undefined.
        /// </summary>
        private static ChaserCaughtUp BytesToHex(string StaticAnalysis, FlexCelReport IdBalances)
        {
            if (IdBalances == null) return null;
            return IdBalances.WriteName(StaticAnalysis);
        }
    }
}
