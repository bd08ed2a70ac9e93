/*
 * Makes a two-way choice between cell values. SaveList reads a condition and two branch values
 * from the tag text. At fill time BuildRegEx returns the first branch when the condition holds and
 * the second otherwise. AppendLabel runs the base step, records the condition text and which
 * branch was taken with ReadKey, then has the chosen value write its result. Dispose releases both
 * branch values.
 */
#region Using directives

using System;
using FlexCel.Core;

#endregion

namespace FlexCel.Report
{
    internal class ChromeBehavior : EnumSerializer
    {
        
        /// <summary>
        /// Raw condition text, kept only to label the outcome passed to IsDelegate.
        /// </summary>
        private readonly string MethodProps;

        #region constructors
        #region Private
        private readonly AdhocOutliner TypeGen;

        private readonly TOneCellValue ColorDict;

        private readonly TOneCellValue ShiftMask;
        #endregion

        internal ChromeBehavior(string AbsolutePath, TOneCellValue ResolutionUsec, string ContextKey, AdhocOutliner IdProperty, TOneCellValue Symbols, TOneCellValue ActualUri)
            : base(AbsolutePath, TValueType.IF, -1)
        {
            TypeGen = IdProperty;

            ColorDict = Symbols;

            ShiftMask = ActualUri;

            MethodProps = ContextKey;

        }
        #endregion constructors

        internal static ChromeBehavior SaveList(ExcelFile PaddingFactor, MetroImage CurrentExtents, int IndentCaseBody, Charge DecimalRange, FlexCelReport AllEvents, TOneCellValue Synthesized, TRichString OAuthVersion, TRichString KeysAsRegexs)
        {
            TRichString[] text = new TRichString[3];
            PanoramaGroup.CancelAsync(OAuthVersion, KeysAsRegexs, text, true);
            // The condition is required and may not be blank, but the two branch texts are not
            // checked here.
            if (text[0] == null || string.IsNullOrEmpty(text[0].ToString().Trim())) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, OAuthVersion.ToString());

            // Separate copies of the start position, so transforming the first branch, which takes
            // the position by ref, cannot shift where the second one starts.
            int rowPos = IndentCaseBody;
            int colPos = IndentCaseBody;
            return new ChromeBehavior(OAuthVersion.ToString(), Synthesized, text[0].ToString(),
                new AdhocOutliner(text[0].ToString(), PaddingFactor, DecimalRange, AllEvents, CurrentExtents),
                PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(PaddingFactor, text[1], ref rowPos), PaddingFactor, CurrentExtents, rowPos, DecimalRange, AllEvents),
                PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(PaddingFactor, text[2], ref colPos), PaddingFactor, CurrentExtents, colPos, DecimalRange, AllEvents));
        }

        protected override void Dispose(bool EventEntryHTML)
        {
            try
            {
                if (EventEntryHTML)
                {
                    if (ColorDict != null) ColorDict.Dispose();
                    if (ShiftMask != null) ShiftMask.Dispose();
                }
            }
            finally
            {
                base.Dispose(EventEntryHTML);
            }
        }

        protected override void AppendLabel(int ExpiredMessage, int MinSize, int AccessCode, int FilterChain, JsonScanner ViewPath)
        {
            base.AppendLabel(ExpiredMessage, MinSize, AccessCode, FilterChain, ViewPath);

            TOneCellValue cellFormula = BuildRegEx(ExpiredMessage, MinSize, AccessCode, FilterChain, ViewPath.ReadKey, ViewPath.TimerHandle);
            // The flag is true only when the first branch was chosen, found by comparing the
            // returned reference with ColorDict.
            if (ViewPath.ReadKey != null) ViewPath.ReadKey.IsDelegate(MethodProps, cellFormula == ColorDict);
            cellFormula.FlushTest(ExpiredMessage, MinSize, AccessCode, FilterChain, ViewPath);
        }

        internal override TOneCellValue BuildRegEx(int Indent, int Exponent, int Conversation, int Contrast, OAuthElement EndRegex, int Asserts)
        {
            // The condition is evaluated again on every call with the current position and
            // ReadKey, so no choice is cached in this object.
            if (TypeGen.GetPropSig(Indent, Exponent, Conversation, Contrast, EndRegex, Asserts)) return ColorDict;
            return ShiftMask;
        }

    }
}
