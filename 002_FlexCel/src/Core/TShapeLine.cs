using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The outline of a shape: whether it has one.
	/// </summary>
	public partial class TShapeLine : ICloneable
	{
		/// <summary>
		/// Creates the outline of a shape with a line.
		/// </summary>
		public TShapeLine()
			: this(true)
		{
		}

		/// <summary>
		/// Creates the outline of a shape.
		/// </summary>
		public TShapeLine(bool hasLine)
		{
			HasLine = hasLine;
		}

		/// <summary>True when the shape has an outline.</summary>
		public bool HasLine { get; set; }

		/// <summary>
		/// Returns a copy of this outline.
		/// </summary>
		public TShapeLine Clone()
		{
			return (TShapeLine)MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
