/*
 * Represents one comparison criterion, an operator plus a value, and tests cell values against it.
 * GetAllServers is the entry point: PrintDateTime strips a leading operator from text, then
 * TestElement picks a concrete JoinInfo subclass by the value's kind. GetStackRange reads a cell
 * through ExcelFile.Adjust and passes the converted value to TestDropIndex. TestDropIndex turns
 * the subclass's EmbedResources and SplitAndTrim results into a yes or no for the stored operator.
 */
using System.Globalization;
using System;

namespace FlexCel.Core
{
    internal abstract class RequestBase
    {
        internal abstract bool GetStackRange(ExcelFile TaskIndexes, TEvalState Postcode, TEvaluationId Accuracy, int Cancel, int ErrorException);
    }

    internal abstract class JoinInfo : RequestBase
    {
        internal JoinInfo(HoganSettings TokenAccessKey, int StartYear)
        {
            AcquireResult = TokenAccessKey;
            BackButton = StartYear;
        }

        /// <summary>
        /// Text such as "&gt;=10" leaves with operator CommentRegEx and text "10"; non-text values
        /// keep the default EventMessage.
        /// </summary>
        internal static JoinInfo GetAllServers(object MemberNames, int PrivateSetter, bool InnerSelector)
        {
            HoganSettings LocalOperator = HoganSettings.EventMessage;
            string ServerVar;
            if ((ServerVar = MemberNames as string) != null)
            {
                PrintDateTime(ref ServerVar, out LocalOperator);
                MemberNames = ServerVar;
            }

            return TestElement(LocalOperator, PrivateSetter, MemberNames, InnerSelector);
        }


        internal override bool GetStackRange(ExcelFile TimeToLive, TEvalState Posted, TEvaluationId Deleted, int IsConstructor, int FlushTimeout)
        {
            // BackButton is passed as the third Adjust argument, after the caller's two ints. The
            // value read is converted with the file's 1904 date setting before comparing.
            object Value = TExcelTypes.ConvertToAllowedObject(TimeToLive.Adjust(IsConstructor, FlushTimeout, BackButton, -1, Posted, Deleted), TimeToLive.OptionsDates1904);
            return TestDropIndex(Value);
        }

        internal static JoinInfo TestElement(HoganSettings NamespaceName, int DefaultOffset, object AccessorAdd, bool RealObject)
        {
            // A null value gets its own subclass, LogReader.
            if (AccessorAdd == null) return new LogReader(NamespaceName, DefaultOffset);

            string S = ReactiveList.ValueToText(AccessorAdd);
            double d = 0;

            // Numbers are tried before booleans, so text that parses as a number after trimming,
            // under the current culture, becomes a numeric criterion.
            if (AccessorAdd is double) return new SspiPackage(NamespaceName, DefaultOffset, (double)AccessorAdd);
            if (BaseType.RestartProcess(S.Trim(), CultureInfo.CurrentCulture, out d)) return new SspiPackage(NamespaceName, DefaultOffset, d);

            if (AccessorAdd is bool) return new RadialBlurData(NamespaceName, DefaultOffset, (bool)AccessorAdd);
            // Text equal to the fmTrue or fmFalse token text, ignoring case, also counts as a
            // boolean.
            if (String.Equals(S, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) return new RadialBlurData(NamespaceName, DefaultOffset, true);
            if (String.Equals(S, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) return new RadialBlurData(NamespaceName, DefaultOffset, false);

            // Anything left is text, and RealObject chooses ParameterData over OptionSet.
            if (RealObject) return new ParameterData(NamespaceName, DefaultOffset, S);
            return new OptionSet(NamespaceName, DefaultOffset, S);
        }

        internal static void PrintDateTime(ref string Polygons, out HoganSettings IsLastPage)
        {
            IsLastPage = HoganSettings.EventMessage;

            string s = Polygons;

            // Null or empty text leaves both the string and the EventMessage operator unchanged.
            if (s == null || s.Length <= 0) return;

            // A leading fmEQ is stripped and keeps the default operator.
            if (s[0] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
            {
                IsLastPage = HoganSettings.EventMessage;
                Polygons = s.Substring(1);
                return;
            }

            // After fmLT, a following fmGT gives SpeechRegion and a following fmEQ gives
            // VimDataImpl, each stripping two characters; otherwise Filename strips one. For
            // example, "<>abc" becomes SpeechRegion with "abc".
            if (s[0] == TFormulaMessages.TokenChar(TFormulaToken.fmLT))
            {
                if (s.Length > 1)
                {
                    if (s[1] == TFormulaMessages.TokenChar(TFormulaToken.fmGT))
                    {
                        IsLastPage = HoganSettings.SpeechRegion;
                        Polygons = s.Substring(2);
                        return;
                    }

                    if (s[1] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
                    {
                        IsLastPage = HoganSettings.VimDataImpl;
                        Polygons = s.Substring(2);
                        return;
                    }
                }

                IsLastPage = HoganSettings.Filename;
                Polygons = s.Substring(1);
                return;
            }

            // A leading fmGT gives CommentRegEx when fmEQ follows, stripping two characters, or
            // Regex, stripping one. Any other first character leaves the text whole.
            if (s[0] == TFormulaMessages.TokenChar(TFormulaToken.fmGT))
            {
                if (s.Length > 1 && s[1] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
                {
                    IsLastPage = HoganSettings.CommentRegEx;
                    Polygons = s.Substring(2);
                    return;
                }
                else
                {
                    IsLastPage = HoganSettings.Regex;
                    Polygons = s.Substring(1);
                    return;

                }
            }
        }

        internal virtual bool ObjectEquals(object PublishedDate)
        {

            // This inequality test counts values that cannot be compared as different.
            int cmp = 0;
            return !EmbedResources(PublishedDate, ref cmp) || cmp != 0;
        }


        internal bool TestDropIndex(object GroupKeyword)
        {
            int cmp = 0;
            // The comparison sign reads reversed from the operator: for the > case a negative cmp
            // is a match, for < a positive one. A failed comparison, or an operator outside these
            // cases, gives false.
            switch (AcquireResult)
            {
                case HoganSettings.EventMessage:
                    return SplitAndTrim(GroupKeyword);

                case HoganSettings.SpeechRegion:
                    return ObjectEquals(GroupKeyword);

                case HoganSettings.Regex:	//>
                    if (EmbedResources(GroupKeyword, ref cmp) && cmp < 0) return true;
                    break;

                case HoganSettings.CommentRegEx:	//>=
                    if (EmbedResources(GroupKeyword, ref cmp) && cmp <= 0) return true;
                    break;

                case HoganSettings.Filename:	//<
                    if (EmbedResources(GroupKeyword, ref cmp) && cmp > 0) return true;
                    break;

                case HoganSettings.VimDataImpl:	//<=
                    if (EmbedResources(GroupKeyword, ref cmp) && cmp >= 0) return true;
                    break;
            }

            return false;
        }

        private readonly HoganSettings AcquireResult;
        private readonly int BackButton;

        /// <summary>
        /// Subclasses report through the return value whether a comparison was possible and through
        /// MemberFinder its order; SplitAndTrim alone decides the EventMessage case.
        /// </summary>
        internal abstract bool EmbedResources(object ReturnTo, ref int MemberFinder);
        internal abstract bool SplitAndTrim(object ButtonWidget);
    }
}
