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
    internal sealed class CallbackPair : DbResult
    {
        internal CallbackPair(int argType, TParsedTokenKind cType, TFunctionAndCache toks)
            : base(argType, cType, toks)
        {
        }

        protected override int GetSentences3(int step, int maxSize)
        {
            if (Math.Abs(step) >= maxSize)
            {
                return 0;
            }

            if (step > 0)
                return checked(step - maxSize);
            else
                return checked(maxSize + step);
        }
    }
}
