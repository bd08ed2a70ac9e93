/*
 * Evaluates a tag that calls a user function. Each argument of the tag is parsed into a child cell
 * value, and this node owns and disposes those children. On evaluation every child is evaluated in
 * order and the results are gathered into an object array. The array is passed to the user
 * function, whose return value becomes the node's value. The function object is only held, not
 * disposed.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class CookieState : NodeList
    {
        [Borrower] internal readonly TFlexCelUserFunction JobField;
        internal readonly TOneCellValue[] CntUsage;

        internal CookieState(string aCaption, TOneCellValue aParent, TFlexCelUserFunction aFunction, TOneCellValue[] aArgs,
            int aFontIndex)
            : base(aCaption, TValueType.Array, aFontIndex)
        {
            // A missing function is rejected here, so MarkAsChanged can call JobField.Evaluate
            // without a null check.
            if (aFunction == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
            JobField = aFunction;
            CntUsage = aArgs;
        }

        internal static CookieState EvalException(ExcelFile aXls, RegExNode aRegExNode,
            CorpubPublish aDataSources, FlexCelReport aReport, TFlexCelUserFunction aFunction, TOneCellValue aParent, TRichString aTag, TRichString aParams,
            int aFontIndex)
        {
            List<TRichString> args = new List<TRichString>();
            // lastPos goes by reference into every argument's parse, and its updated value is
            // handed to GetStartOffset, so positions carry over from one argument to the next.
            int lastPos = -1;
            MvxAppStart.MakeLevelsAuto(aTag, aParams, args);

            TOneCellValue[] children = new TOneCellValue[args.Count];
            for (int i = 0; i < children.Length; i++)
            {
                children[i] = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(aXls, args[i], ref lastPos), aXls, aRegExNode, lastPos, aDataSources, aReport);
            }

            return new CookieState(aTag.ToString(), aParent, aFunction, children, aFontIndex);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    foreach (var child in CntUsage)
                    {
                        if (child != null) child.Dispose();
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
            // One IndexedNode is reused for all arguments. Before each evaluation it takes the
            // current PopReceipt, GreenLevels and SchemeField of aResult, so an argument sees any
            // PopReceipt and GreenLevels raised by an earlier one.
            object?[] evaluated = new object[CntUsage.Length];
            IndexedNode child = new IndexedNode();

            for (int i = 0; i < evaluated.Length; i++)
            {
                child.AddBaseType();
                child.PopReceipt = aResult.PopReceipt;
                child.GreenLevels = aResult.GreenLevels;
                child.SchemeField = aResult.SchemeField;

                CntUsage[i].ToProper(aRow, aCol, aRowOffset, aColOffset, child);
                evaluated[i] = child.HTTOPRIGHT;

                // A positive PopReceipt from an argument is copied back to aResult with its
                // GreenLevels, so the caller still sees it after the function runs.
                if (child.PopReceipt > 0)
                {
                    aResult.PopReceipt = child.PopReceipt;
                    aResult.GreenLevels = child.GreenLevels;
                }
            }

            aResult.HTTOPRIGHT = JobField.Evaluate(evaluated);
            aResult.FindDuration = MultiPolygon;
        }
    }
}
