using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Line and fill of the underline of a run of text in a drawing. A part that is null follows the text:
	/// the underline then takes the outline or the fill of the characters. This class is immutable.
	/// </summary>
	public class TDrawingUnderline
	{
		/// <summary>
		/// Creates an underline.
		/// </summary>
		/// <param name="aLine">Line of the underline, or null to use the one of the text.</param>
		/// <param name="aFill">Fill of the underline, or null to use the one of the text.</param>
		public TDrawingUnderline(TLineStyle aLine, TFillStyle aFill)
		{
			Line = aLine;
			Fill = aFill;
		}

		/// <summary>Line of the underline, or null if it follows the text.</summary>
		public TLineStyle Line { get; }

		/// <summary>Fill of the underline, or null if it follows the text.</summary>
		public TFillStyle Fill { get; }

		/// <summary>Two underlines are equal when their line and fill are.</summary>
		public override bool Equals(object obj)
		{
			TDrawingUnderline o = obj as TDrawingUnderline;
			return o != null && Equals(Line, o.Line) && Equals(Fill, o.Fill);
		}

		/// <summary>Hash code of the underline.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(Line, Fill);
		}
	}
}
