using FlexCel.Core;


namespace FlexCel.Render
{
	/// <summary>
	/// Declares two members: one returns a rectangle from a cell range, a rectangle and an anchor;
	/// the other updates two rectangles by reference.
	/// </summary>
	internal interface HslaFunction
	{
        TUIRectangle IdSelectors(TXlsCellRange IsFire, TUIRectangle FillColor, TClientAnchor OmitRootObject);
        void MiDarkRed(int ThisName, int FrameworkName, InputModel1 Instance, Friend CompileUnits, ref TUIRectangle IsDebugEnabled, ref TUIRectangle ThrowToken);
    }
}
