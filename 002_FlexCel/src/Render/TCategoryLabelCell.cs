using FlexCel.Core;

namespace FlexCel.Render
{
	#region TCategoryLabelCell
	/// <summary>
	/// One cell of the grid of multi-level category labels of a chart axis: its text and colour, the
	/// rectangle it spans along the axis, the rectangle of its fitted text and the measured lines.
	/// A class, so that the layout passes can change the rectangles in place inside the array.
	/// </summary>
	internal class TCategoryLabelCell
	{
		/// <summary>Text of the label; null or empty when the cell holds no label.</summary>
		internal string Text;
		/// <summary>Font colour of the label.</summary>
		internal TUIColor Color;
		/// <summary>Rectangle the label spans; a zero coordinate along the axis means not placed yet.</summary>
		internal TUIRectangle Rect;
		/// <summary>Outer bounds of the fitted text.</summary>
		internal TUIRectangle TextRect;
		/// <summary>Size of the text.</summary>
		internal TUISize TextSize;
		/// <summary>Lines the text breaks into.</summary>
		internal TTextLines Lines;
		/// <summary>Descent of each line.</summary>
		internal TLineDescents Descents;
		/// <summary>X offsets of the lines.</summary>
		internal double[] XOffsets;
		/// <summary>Y offsets of the lines.</summary>
		internal double[] YOffsets;
	}
	#endregion
}
