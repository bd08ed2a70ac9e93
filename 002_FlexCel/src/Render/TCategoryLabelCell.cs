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
		internal string DataFilters;
		/// <summary>Font colour of the label.</summary>
		internal TUIColor UIntLogTable;
		/// <summary>Rectangle the label spans; a zero coordinate along the axis means not placed yet.</summary>
		internal TUIRectangle QueryOridinal;
		/// <summary>Outer bounds of the fitted text.</summary>
		internal TUIRectangle OriginalEnd;
		/// <summary>Size of the text.</summary>
		internal TUISize AadInstance;
		/// <summary>Lines the text breaks into.</summary>
		internal TTextLines NoBuffering;
		/// <summary>Descent of each line.</summary>
		internal TLineDescents MemoizedStats;
		/// <summary>X offsets of the lines.</summary>
		internal double[] ColumnEndTime;
		/// <summary>Y offsets of the lines.</summary>
		internal double[] UnquotedString;
	}
	#endregion
}
