using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Base of the pens the renderers draw lines with. <see cref="Create(TUIColor, double)"/>
	/// returns the pen of this build's graphics (GDI+). Dispose a pen when done with it.
	/// </summary>
	public abstract class TUIPen: IDisposable
	{
		#region Create
		/// <summary>
		/// Creates a pen of width 0, drawn one pixel wide.
		/// </summary>
		public static TUIPen Create(TUIColor aColor)
		{
			return Create(aColor, 0);
		}

		/// <summary>
		/// Creates a solid pen of this build's graphics. A width of 0 is drawn one pixel wide.
		/// </summary>
		public static TUIPen Create(TUIColor aColor, double aWidth)
		{
			return new FlexCel.Draw.TGdipUIPen(aColor, aWidth);
		}
		#endregion

		#region Abstract members
		/// <summary>
		/// Color of the line.
		/// </summary>
		public abstract TUIColor Color { get; set; }

		/// <summary>
		/// Width of the line. 0 is drawn one pixel wide.
		/// </summary>
		public abstract double Width { get; set; }

		/// <summary>
		/// Dash pattern of the line.
		/// </summary>
		public abstract TUIDashStyle DashStyle { get; set; }

		/// <summary>
		/// Shape of the ends of the line.
		/// </summary>
		public abstract TLineCap LineCap { get; set; }

		/// <summary>
		/// Shape of the corners of the line.
		/// </summary>
		public abstract TLineJoin LineJoin { get; set; }

		/// <summary>
		/// Limit of mitered corners, as a multiple of the width.
		/// </summary>
		public abstract double MiterLimit { get; set; }

		/// <summary>
		/// Arrow at the start of the line.
		/// </summary>
		public abstract TLineArrow HeadArrow { get; set; }

		/// <summary>
		/// Arrow at the end of the line.
		/// </summary>
		public abstract TLineArrow TailArrow { get; set; }
		#endregion

		#region Zoom
		/// <summary>
		/// Zoom the pen was made for (1 is 100%). Arrows at the ends of the line are sized from the
		/// larger of this and half the width.
		/// </summary>
		public double Zoom100 { get; set; } = 1;
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Frees the native pen.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Derived pens free their native objects here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}
