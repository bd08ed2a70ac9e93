/*
 * Evaluates a two-way conditional tag. The condition expression picks either the true value or the
 * false value, and the picked value is evaluated into the result. The condition text and its
 * outcome are reported to the result's context. This node owns and disposes both branch values.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class MvxFileStore : NodeList
    {
        private readonly string ConditionText;
        private readonly NamespaceEntry Condition;
        private readonly TOneCellValue TrueValue;
        private readonly TOneCellValue FalseValue;

        internal MvxFileStore(string aCaption, TOneCellValue aParent, string aConditionText, NamespaceEntry aCondition,
            TOneCellValue aTrueValue, TOneCellValue aFalseValue)
            : base(aCaption, TValueType.IF, -1)
        {
            Condition = aCondition;
            TrueValue = aTrueValue;
            FalseValue = aFalseValue;
            ConditionText = aConditionText;
        }

        internal static MvxFileStore AddNullValue(ExcelFile aXls, RegExNode aRegExNode, int aPosition,
            CorpubPublish aDataSources, FlexCelReport aReport, TOneCellValue aParent, TRichString aTag,
            TRichString aParams)
        {
            TRichString[] vars = new TRichString[3];
            MvxAppStart.WriteModifiers(aTag, aParams, vars, true);

            // Only the condition is required, and a blank or missing first argument raises
            // ErrMissingArgs.
            if (vars[0] == null || string.IsNullOrEmpty(vars[0].ToString().Trim()))
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, aTag.ToString());


            // Each branch gets its own position variable starting at aPosition, so parsing one
            // branch does not move the start of the other.
            int TrueOrFalseIndex = aPosition;
            int FalseOrTrueIndex = aPosition;

            return new MvxFileStore(aTag.ToString(), aParent, vars[0].ToString(), new NamespaceEntry(vars[0].ToString(), aXls, aDataSources, aReport, aRegExNode),
                MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(aXls, vars[1], ref TrueOrFalseIndex), aXls, aRegExNode, TrueOrFalseIndex, aDataSources, aReport),
                MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(aXls, vars[2], ref FalseOrTrueIndex), aXls, aRegExNode, FalseOrTrueIndex, aDataSources, aReport)
                );
        }

        /// <summary>
        /// Only the two branch values are disposed here, not Condition.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (TrueValue != null) TrueValue.Dispose();
                    if (FalseValue != null) FalseValue.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void MarkAsChanged(int aRow, int aCol, int aRowOffset, int aColOffset, IndexedNode aResult)
        {
            base.MarkAsChanged(aRow, aCol, aRowOffset, aColOffset, aResult);

            var evaluated = AddFolder(aRow, aCol, aRowOffset, aColOffset, aResult.SchemeField, aResult.GreenLevels);
            // A reference comparison tells which branch AddFolder chose, so the condition is not
            // evaluated a second time.
            aResult.SchemeField?.GetChars(ConditionText, evaluated == TrueValue);
            evaluated.ToProper(aRow, aCol, aRowOffset, aColOffset, aResult);
        }

        internal override TOneCellValue AddFolder(int aRow, int aCol, int aRowOffset, int aColOffset,
            NewTypeContext aContext, int aLevel)
        {
            // Condition is evaluated with the caller's context and level, and a false outcome
            // selects FalseValue.
            if (Condition.AddGotoOrigin(aRow, aCol, aRowOffset, aColOffset, aContext, aLevel)) return TrueValue;
            return FalseValue;
        }
    }
}
