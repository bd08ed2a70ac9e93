#region Using directives

using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Drawing;
#if (MONOTOUCH)
using FlxColor = MonoTouch.UIKit.UIColor;
using FlexCel.Render;
using FlxFont = MonoTouch.UIKit.UIFont;
#endif
#if (WPF)
using FlxColor = System.Windows.Media.Color;
using FlexCel.Render;
using FlxFont = System.Windows.Media.FontFamily;
#endif
#if(FRAMEWORK30)
using FlxColor = System.Windows.Media.Color;
using FlexCel.Render;
#endif
#if(COCOA)
using FlxColor = MonoMac.AppKit.NSColor;
using FlxFont = MonoMac.AppKit.NSFont;
using FlexCel.Render;
#endif
#if (SILVERLIGHT)
using FlxFont = System.Windows.Media.FontFamily;
using FlxColor = System.Windows.Media.Color;
using FlexCel.Render;
#endif
#if (METROSOFT)
using FlxFont = System.Object;
using FlxColor = Windows.UI.Color;
using FlexCel.Render;
#endif
#endregion

namespace FlexCel.Core
{
    internal sealed class NullOptimizer : ProcSym32
    {
        internal NullOptimizer(int argType, TParsedTokenKind cType, TFunctionAndCache toks)
            : base(argType, cType, toks)
        {

        }

        protected override object[,] LoadDefault(int DocumentSize, int IsComment)
        {
            return new object[DocumentSize, 1];
        }

        protected override object PrependTime(TFormulaCellContext MainBus, TEvalState UsingToken, TEvaluationId FavoriteNumber, TCellRef DefaultAnswer, TCellRef Tracking, object[,] JoinIdentifier, int ActiveEvals)
        {
            object[,] valuesToSum;
            int c;
            if (JoinIdentifier != null)
            {
                valuesToSum = new object[1, JoinIdentifier.GetLength(1)];
                for (c = 0; c < JoinIdentifier.GetLength(1); c = checked(c + 1))
                {
                    valuesToSum[0, c] = JoinIdentifier[ActiveEvals, c];
                }
                return valuesToSum;
            }

            valuesToSum = new object[1, checked(Tracking.Scrollable - DefaultAnswer.Scrollable + 1)];
            for (int c2 = 0; c2 < valuesToSum.GetLength(1); c2 = checked(c2 + 1))
            {
                object cellValue = checked(DefaultAnswer.Defaulto.Adjust(DefaultAnswer.FireMethod, checked(DefaultAnswer.GetterRole + ActiveEvals), checked(DefaultAnswer.Scrollable + c2), -1, UsingToken, FavoriteNumber));
                valuesToSum[0, c2] = cellValue;
            }
            return valuesToSum;
        }

        protected override void IsEmpty(object[,] Value1Array, int index, object computingError)
        {
            Value1Array[index, 0] = computingError;
        }
    }

}
