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
    internal sealed class GeoNearStats : NonceDataTable
    {
        internal GeoNearStats(int length, TParsedTokenKind InV1Conn, TFunctionAndCache posc)
            : base(length, InV1Conn, posc)
        {
        }

        protected override object[,] IsHtmlResponse(int rows)
        {
            return new object[rows, 1];
        }

        protected override void LogEventTypes(object[,] Value1Array, int index, object computingError)
        {
            Value1Array[index, 0] = computingError;
        }
    }
}
