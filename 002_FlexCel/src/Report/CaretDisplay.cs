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
    internal class CaretDisplay : TemplateFile
    {
        TOneCellValue Ignore;
        SomeRegistry PtMaxSize;

        private CaretDisplay(string LibraryAssembly, TOneCellValue LibraryID, TOneCellValue MakeConversion, SomeRegistry DeestGltf)
            : base(LibraryAssembly, TValueType.DefinedFormat, -1)
        {
            Ignore = MakeConversion;
            PtMaxSize = DeestGltf;
        }

        internal static CaretDisplay TestCleanup(string PluginName, TOneCellValue HookServices, TOneCellValue EntryPath, SomeRegistry ServicesKey)
        {
            return new CaretDisplay(PluginName, HookServices, EntryPath, ServicesKey);
        }

        protected override void WriteMinKey(int RowNr, int ColNr, int RowCount, int ColCount, PluginLoader text)
        {
            PluginLoader LibraryAssembly = new PluginLoader();
            Ignore.GetUnchecked(RowNr, ColNr, RowCount, ColCount, LibraryAssembly);

            bool Ok = PtMaxSize.Flipbit(FlexCel.Core.CascadeMode.GetBase(LibraryAssembly.LazyGrid));

            text.Label5 = InferredTypes;
            text.LazyGrid = Ok;
        }
    }
}
