/*
 * Three report value types that turn a template tag into a computed cell result, each overriding
 * ConvertTypeAs to write that result into the BsonString it is given. UIConstants is built by
 * WrapException from the tag's arguments. At each evaluation it either replaces every regex match
 * in an input value or returns the first match. CustomPolicy sets a fixed KeyComparer mode on the
 * output before running the base evaluation. SimpleSource decides once, in its constructor,
 * whether a name or dataset column is defined, and returns that boolean on every evaluation.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Report
{
    
internal class UIConstants : EraserTool
    {
        /// <summary>
        /// Built once in the constructor from the pattern and options, then reused for every
        /// evaluation.
        /// </summary>
        internal Regex DummyThis;
        /// <summary>
        /// Child value that yields the text to search; it is owned here and disposed with this
        /// object.
        /// </summary>
        internal TOneCellValue Credential;
        /// <summary>
        /// Optional replacement value; when null the tag runs in match mode instead of replace
        /// mode.
        /// </summary>
        internal TOneCellValue VaryBys;

        internal UIConstants(string HasFixedSize, TOneCellValue TypeOfToken, string ByteArray, RegexOptions AppDomainID,
            TOneCellValue EncodeMessage, TOneCellValue ResponseUri): base(HasFixedSize, TValueType.Regex, -1)
        {
            DummyThis = new Regex(ByteArray, AppDomainID);
            Credential = EncodeMessage;
            VaryBys = ResponseUri;
        }

        /// <summary>
        /// Parses 3 or 4 arguments: an ignore-case flag, the pattern, the input value and an
        /// optional replacement. Fewer than 3 or more than 4 throws before any argument is read.
        /// </summary>
        internal static UIConstants WrapException(ExcelFile RefNum, Protocol DeleteRole, int NullableEnum, SkipAttribute PaidDate, FlexCelReport SomeField1,
            TOneCellValue IsAttribute, TRichString TrackingCommit, TRichString GuidNull)
        {
            System.Collections.Generic.List<TRichString> Args = new System.Collections.Generic.List<TRichString>();

            CommonTypes.IsPrivate(TrackingCommit, GuidNull, Args);
            if (Args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, (object)TrackingCommit);
            if (Args.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, (object) TrackingCommit);

            RegexOptions options = RegexOptions.None;

            // The pattern is resolved to plain text once here, so it cannot change between
            // evaluations; only the input and the replacement stay as live values.
            string RegexPat = SomethingC.TestQueryNotIn(CommonTypes.AllWord(RefNum, Args[1], ref NullableEnum));
            int HiveId = -1;
            TOneCellValue Options = CommonTypes.TestInt32(CommonTypes.AllWord(RefNum, Args[2], ref HiveId), RefNum, 
                DeleteRole, HiveId, PaidDate, SomeField1);

            TOneCellValue Wait = null;
            // AllWord takes this by ref and may have written to it for the third argument, so it
            // is reset before the fourth one is parsed.
            HiveId = -1;
            if (Args.Count > 3) Wait = CommonTypes.TestInt32(CommonTypes.AllWord(RefNum, Args[3], ref HiveId), RefNum, DeleteRole, 
                HiveId, PaidDate, SomeField1);

            // Only the trimmed strings "1" and "0" are accepted: " 1 " turns on IgnoreCase, while
            // "true" throws ErrInvalidValue with the allowed range 0 to 1.
            string i = Args[0].ToString(CultureInfo.CurrentCulture).Trim();
            if (i == "1") options |= RegexOptions.IgnoreCase;
            else if (i == "0"){}
            else FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), i, 0, 1);
            return new UIConstants(TrackingCommit.ToString(), IsAttribute, RegexPat, options, Options, Wait);
        }
        
        /// <summary>
        /// Disposes the two child values only on an explicit dispose; the finally block makes sure
        /// the base class is still disposed if a child's Dispose throws.
        /// </summary>
        protected override void Dispose(bool HmacProvider)
        {
            try
            {
                if (HmacProvider)
                {
                    if (Credential != null) Credential.Dispose();
                    if (VaryBys != null) VaryBys.Dispose();
                }
            }
            finally
            {
                base.Dispose (HmacProvider);
            }
        }

        protected override void ConvertTypeAs(int PreRequest, int IsRunningDebug, int NoEncryption, int OperatorToken, BsonString NewImageHeight)
        {
            string t;
            // Each child writes into its own fresh BsonString that shares the output's
            // CachedFiles, so the output is not overwritten until the result is known.
            BsonString StringToMatch = new BsonString(NewImageHeight.CachedFiles);
            Credential.SetScope(PreRequest, IsRunningDebug,NoEncryption, OperatorToken, StringToMatch);
  
            // With pattern "a+" and input "baaad", a replacement "x" gives "bxd" because Replace
            // changes every match. With no replacement the result is "aaa", only the first match.
            if (VaryBys != null) 
            {
                BsonString ReplaceWith = new BsonString(NewImageHeight.CachedFiles);
                VaryBys.SetScope(PreRequest, IsRunningDebug, NoEncryption, OperatorToken, ReplaceWith);
                t = DummyThis.Replace(SomethingC.TestQueryNotIn(StringToMatch.StringCache), 
                    SomethingC.TestQueryNotIn(ReplaceWith.StringCache));
            }
            else
            {
                // When nothing matches, Match returns a failed Match whose text is empty, so the
                // cell gets an empty string rather than null.
                t = DummyThis.Match(SomethingC.TestQueryNotIn(StringToMatch.StringCache)).ToString();
            }
                
            NewImageHeight.StringCache = t;
            NewImageHeight.RefOutMask = DelegateTypes;
        }
    }

    internal class CustomPolicy: EraserTool
    {
        /// <summary>
        /// Set once by the constructor flag: MaxAge when true, Alignment3 when false.
        /// </summary>
        NullableType IsDestroyed;
        internal CustomPolicy(string LoadedAssembly, TOneCellValue AnotherThing, bool KeyString):base(LoadedAssembly, TValueType.Html, -1)
        {
            if (KeyString)
            {
                IsDestroyed = NullableType.MaxAge;
            }
            else
            {
                IsDestroyed = NullableType.Alignment3;
            }
        }

        /// <summary>
        /// Stamps the output with the chosen mode before handing the rest of the evaluation to the
        /// base class.
        /// </summary>
        protected override void ConvertTypeAs(int HasUsers, int DefaultObject, int PropertyMap, int ColonToken, BsonString ValueTwo)
        {
            ValueTwo.KeyComparer = IsDestroyed;
            base.ConvertTypeAs (HasUsers, DefaultObject, PropertyMap, ColonToken, ValueTwo);
        }


    }

    internal class SimpleSource: EraserTool
    {
        /// <summary>
        /// Computed once at construction, so each evaluation returns the same answer no matter how
        /// the data changes during the run.
        /// </summary>
        private bool ColumnJobName;

        /// <summary>
        /// Takes one or two arguments: the name to test and an optional scope word. The scope word
        /// matches the global or local keyword without regard to case, and global is the default.
        /// </summary>
        internal SimpleSource(TOneCellValue TraceOutput, TRichString LineTrackers, TRichString NewProxy, Protocol RoundingMode, FlexCelReport MessageCount, SkipAttribute ScriptPack)
            : base(LineTrackers.ToString(), TValueType.Defined, -1)
        {
            System.Collections.Generic.List<TRichString> Args = new System.Collections.Generic.List<TRichString>();

            string t = LineTrackers.ToString();
            CommonTypes.IsPrivate(LineTrackers, NewProxy, Args);
            if (Args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, t);
            if (Args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, t);

            bool DefinedGlobal = true;
            if (Args.Count >= 2)
            {
                string s = SomethingC.TestQueryNotIn(Args[1]);
                if (string.Equals(s, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) DefinedGlobal = true;
                else if (string.Equals(s, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) DefinedGlobal = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, s, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
            }
            this.ColumnJobName = GetJoinClauses(SomethingC.TestQueryNotIn(Args[0]), DefinedGlobal, RoundingMode, MessageCount, ScriptPack);
        }

        protected override void ConvertTypeAs(int FillColor, int StartMode, int PendingRequest, int ContextFactory, BsonString NetworkWrites)
        {
            NetworkWrites.RefOutMask = DelegateTypes;
            NetworkWrites.StringCache = ColumnJobName;
        }

        /// <summary>
        /// A name without DbSeparator counts as defined if its part before ParamDelim is a key in
        /// the protocol's Oldest map or in the report's LeaseIdMissing, Alternate or SetterRole
        /// collections. When there is no report, only Oldest is checked. A name with the separator
        /// is handed to GetCookies.
        /// </summary>
        private static bool GetJoinClauses(string Between, bool ExampleUrl, Protocol IsDefType, FlexCelReport ServerTimeout, SkipAttribute CairoColor)
        {
            if (Between.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
            {
                string t = Between;
                int i = t.IndexOf(ReportTag.ParamDelim);
                string s = i < 0 ? t : t.Substring(0, i);
                
                RegexCache Regexes = null;
                if (ServerTimeout != null) Regexes = ServerTimeout.Alternate;
                SparkleFolder SparkContext = null;
                if (ServerTimeout != null) SparkContext = ServerTimeout.LeaseIdMissing;
                BlobType FullImages = null;
                if (ServerTimeout != null) FullImages = ServerTimeout.SetterRole;

            
                if (IsDefType.Oldest != null && IsDefType.Oldest.ContainsKey(s))
                    return true;
                if (SparkContext != null && SparkContext.ContainsKey(s))
                    return true;
                if (Regexes != null && Regexes.ContainsKey(s))
                    return true;
                if (FullImages != null && FullImages.ContainsKey(s))
                    return true;

                return false;
            }

            return GetCookies(Between, ExampleUrl, CairoColor, ServerTimeout);
        }

        /// <summary>
        /// Splits at the last DbSeparator, so for "A&lt;sep&gt;B&lt;sep&gt;C" the dataset is
        /// "A&lt;sep&gt;B" and the column is "C", cut at ParamDelim. Global scope asks the report
        /// for the dataset. Local scope walks the HoistedReturn chain, comparing OnLabel without
        /// regard to case in the current culture.
        /// </summary>
        private static bool GetCookies(string DoFlowAnalysis, bool CopyFrom, SkipAttribute LastEvent,
             FlexCelReport HasImage)
        {
            SkipAttribute CurrentDs = LastEvent;

            int p = DoFlowAnalysis.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (p < 0) return false;
            string t = DoFlowAnalysis.Substring(0, p);
            string ColumnLocation = DoFlowAnalysis.Substring(p + 1);

            int i = ColumnLocation.IndexOf(ReportTag.ParamDelim);
            string s = i < 0 ? ColumnLocation : ColumnLocation.Substring(0, i);

            int xColIx = -1;

            if (CopyFrom)
            {
                MessagePart Ds = TestMapInt32(t, HasImage);
                if (Ds == null) return false;
                xColIx = Ds.IsMandatory.GetColumn(s);
            }
            else
            {
                while (CurrentDs != null)
                {
                    if (string.Equals(CurrentDs.OnLabel, t, StringComparison.CurrentCultureIgnoreCase)) break;
                    CurrentDs = CurrentDs.HoistedReturn;
                }

                // A dataset that is not found returns false before the special names below are
                // tested, so they count as defined only when their dataset exists.
                if (CurrentDs == null || CurrentDs.HasStackTrace == null) return false;
                xColIx = CurrentDs.HasStackTrace.TestAllTypes(s);
            }


            // These reserved column names always count as defined, even though they have no real
            // column index.
            if (string.Equals(s, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(s, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(s, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(s, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;
            return xColIx >= 0;
        }

        /// <summary>
        /// Returns null when there is no report; otherwise it returns whatever InsertMessage gives
        /// for the name, which the caller also treats as missing when null.
        /// </summary>
        private static MessagePart TestMapInt32(string IsFixedSize, FlexCelReport DefaultModel)
        {
            if (DefaultModel == null) return null;
            return DefaultModel.InsertMessage(IsFixedSize);
        }
    }
}
