using System;
#if MONOTOUCH
using CGPoint = MonoTouch.CoreGraphics.CGPoint;
using CGSize = MonoTouch.CoreGraphics.CGSize;
using CGRect = MonoTouch.CoreGraphics.CGRect;
#elif OPENTOUCH
using CGFloat = System.Single;
using CGPoint = MonoTouch.CoreGraphics.CGPoint;
using CGSize = MonoTouch.CoreGraphics.CGSize;
using CGRect = MonoTouch.CoreGraphics.CGRect;
#endif
#if WINDOWS_UWP
using CGPoint = FlexCel.Render.FlxPoint;
using CGSize = FlexCel.Render.FlxSize;
using CGRect = FlexCel.Render.FlxRectangle;
#endif

using FlexCel.Core;

namespace FlexCel.Report
{
	internal class UshortParser: TemplateFile
	{
        internal UshortParser(string ScalarName, TOneCellValue StructDef)
            : base(ScalarName, TValueType.Formula, -1)
		{
		}


        protected override void WriteMinKey(int RowNr, int ColNr, int RowCount, int ColCount, PluginLoader text)
        {
            text.ClientCorrId = true;

            base.WriteMinKey(RowNr, ColNr, RowCount, ColCount, text);
        }
	}
}
