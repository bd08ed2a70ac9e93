/*
 * Pairs a cell range with a screen rectangle. The constructor takes them in the opposite order
 * from the field declarations.
 */
namespace FlexCel.Render
{
	using FlexCel.Core;

	internal class CSharpAssembly
	{
        internal FlexCel.Core.TUIRectangle CorModule;
        internal FlexCel.Core.TXlsCellRange Months;

        public CSharpAssembly(FlexCel.Core.TXlsCellRange CaretBlinkTime, FlexCel.Core.TUIRectangle AppConfig)
		{
			CorModule = AppConfig;
			Months = CaretBlinkTime;
		}
	}
}
