#if (MONOTOUCH)
using FlexCel.Render;
using PointF = MonoTouch.CoreGraphics.CGPoint;
using RectangleF = MonoTouch.CoreGraphics.CGRect;
#elif (MONOANDROID)
using PointF = Android.Graphics.PointF;
using RectangleF = Android.Graphics.RectF;
using FlexCel.Render;
#else
using System.Drawing;
#endif

namespace FlexCel.Core
{
    internal sealed class Lifted: TFunctionToken
    {
        internal Lifted(int CellEditor, TParsedTokenKind AddComments, TFunctionAndCache IfToken)
            :base (CellEditor, AddComments, IfToken)
        {
        }

        internal override object Evaluate(TParsedTokenList Iterators, TFormulaCellContext PresetBorder, TRangeAggregator CommandLine, TEvalState UncheckedToken, TEvaluationId ExpiredMessage)
        {
            object arg1 = null;
            if (FArgCount > 1)
            {
                object res = Iterators.EvaluateNext(PresetBorder, UncheckedToken, ExpiredMessage);
                if (res is TFlxFormulaErrorValue) return res;
                arg1 = res;
            }

            object arg2 = Iterators.EvaluateNext(PresetBorder, UncheckedToken, ExpiredMessage);
            if (arg2 is TFlxFormulaErrorValue) return arg2;


            if (FArgCount > 1) return arg1;
            return arg2;
        }

    }
}
