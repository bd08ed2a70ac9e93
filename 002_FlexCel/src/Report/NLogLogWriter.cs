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
	internal class NLogLogWriter: TemplateFile
	{
        private BecomeMaster WriteToLogFile;
		internal NLogLogWriter(string Path, TOneCellValue Url, bool Asynchronous)
            : base(Path, TValueType.Html, -1)
        {
            if (Asynchronous) WriteToLogFile = BecomeMaster.OriginalFile; else WriteToLogFile = BecomeMaster.Receiving;
		}

        protected override void WriteMinKey(int RowNr, int ColNr, int RowCount, int ColCount, PluginLoader text)
        {
            text.Field1 = WriteToLogFile;

            base.WriteMinKey(RowNr, ColNr, RowCount, ColCount, text);
        }
	}
}
