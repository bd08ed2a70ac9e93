/*
 * Contract of three methods over cell ranges, client anchors and rectangles.
 */
namespace FlexCel.Render
{
	internal interface SetHandler
	{
		FlexCel.Core.TUIRectangle GetLocalized(FlexCel.Core.TXlsCellRange ConnectionPool, FlexCel.Core.TUIRectangle Confirmed, FlexCel.Core.TClientAnchor IsToken);
		/// <summary>
		/// Nullable result, so callers check HasValue before reading the point.
		/// </summary>
		System.Nullable<FlexCel.Core.TPointF> TryHandleCut(FlexCel.Core.TXlsCellRange WatermarkText, FlexCel.Core.TUIRectangle SubString, int IntProperty3, int AtLineStart);
		/// <summary>
		/// Both rectangles are passed by ref, so implementations may overwrite the caller's copies.
		/// </summary>
		void TestInnerEnum(int Value2fff, int UselessOption1, SetRemove Antonym, DockFrame ScheduledAt, ref FlexCel.Core.TUIRectangle Palette, ref FlexCel.Core.TUIRectangle InvalidScheme);
	}
}
