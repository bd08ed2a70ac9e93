using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// What a drawing object stands for besides its shape, kept with the object's properties while it is
	/// added to a sheet: the chart it shows (<see cref="TXlsxChartSpace"/>), or a slicer or timeline. The sheet's
	/// drawing reads the kind to decide which records the object gets.
	/// </summary>
	internal abstract class TDrawingObjectData
	{
		/// <summary>
		/// The kind of object: a chart, a slicer, a table slicer or a timeline.
		/// </summary>
		internal abstract CopyStatus ResultAt { get; }
	}
}
