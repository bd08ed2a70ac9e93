/*
 * Evaluates a tag made of condition and value pairs. It returns the value of the first pair whose
 * condition holds, or #N/A when none does. Building splits the arguments, checks that they come in
 * pairs, and parses each condition into an expression and each value into a child cell value. This
 * node owns and disposes the child values.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class LevelsData : NodeList
    {
        private readonly LeafOEM[] Conditions;

        internal LevelsData(string aCaption, TOneCellValue aParent, LeafOEM[] aConditions)
            : base(aCaption, TValueType.IFS, -1)
        {
            Conditions = aConditions;
        }

        internal static LevelsData RenderFont(ExcelFile aXls, RegExNode aRegExNode, int aPosition, CorpubPublish aDataSources,
            FlexCelReport aReport, TOneCellValue aParent, TRichString aTag, TRichString aParams)
        {
            List<TRichString> args = new List<TRichString>();
            MvxAppStart.MakeLevelsAuto(aTag, aParams, args);
            // At least one pair is needed and the count must be even, so six arguments make three
            // conditions.
            if (args.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, aTag.ToString());
            if (args.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, aTag.ToString());

            LeafOEM[] conds = new LeafOEM[args.Count / 2];

            for (int i = 0; i < conds.Length; i++)
            {
                conds[i].AddToCatalog = args[i * 2].ToString();
                conds[i].DocumentType = new NamespaceEntry(args[i * 2].ToString(), aXls, aDataSources, aReport, aRegExNode);

                // Each value's parse starts again from aPosition, not from where the previous pair
                // ended.
                int lastPos = aPosition;
                conds[i].MsgAddEvent = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(aXls, args[i * 2 + 1], ref lastPos), aXls, aRegExNode, lastPos, aDataSources, aReport);
            }
            return new LevelsData(aTag.ToString(), aParent, conds);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && Conditions != null)
                {
                    for (int i = 0; i < Conditions.Length; i++)
                    {
                        if (Conditions[i].MsgAddEvent != null) Conditions[i].MsgAddEvent.Dispose();
                    }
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
            if (evaluated == null)
            {
                aResult.HTTOPRIGHT = TFlxFormulaErrorValue.ErrNA;
                return;
            }

            // The chosen value writes straight into aResult, so its evaluation becomes this node's
            // result.
            evaluated.ToProper(aRow, aCol, aRowOffset, aColOffset, aResult);
        }

        internal override TOneCellValue AddFolder(int aRow, int aCol, int aRowOffset,
            int aColOffset, NewTypeContext aContext, int aLevel)
        {
            // Conditions run in order and stop at the first true one, so later conditions are not
            // evaluated. The text of the chosen condition is passed to the context's GetChars
            // together with true.
            for (int i = 0; i < Conditions.Length; i++)
            {
                if (Conditions[i].DocumentType.AddGotoOrigin(aRow, aCol, aRowOffset, aColOffset, aContext, aLevel))
                {
                    aContext?.GetChars(Conditions[i].AddToCatalog, true);
                    return Conditions[i].MsgAddEvent;
                }
            }

            return null;
        }
    }
}
