using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// GDI+ pen. Dash styles that GDI+ doesn't have are drawn with a custom dash pattern, in units of
	/// the pen width.
	/// </summary>
	public class TGdipUIPen: TUIPen
	{
		#region Variables
		private Pen FHandle;
		private TUIDashStyle FDashStyle;
		private TLineArrow FHeadArrow;
		private TLineArrow FTailArrow;
		#endregion

		#region Constructors
		internal TGdipUIPen(TUIColor aColor, double aWidth)
		{
			FHandle = new Pen(aColor, (float)aWidth);
			FDashStyle = TUIDashStyle.Solid;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Color of the line.
		/// </summary>
		public override TUIColor Color
		{
			get { return FHandle.Color; }
			set { FHandle.Color = value; }
		}

		/// <summary>
		/// Width of the line. 0 is drawn one pixel wide.
		/// </summary>
		public override double Width
		{
			get { return FHandle.Width; }
			set { FHandle.Width = (float)value; }
		}

		/// <summary>
		/// Dash pattern of the line.
		/// </summary>
		public override TUIDashStyle DashStyle
		{
			get { return FDashStyle; }
			set
			{
				FDashStyle = value;
				switch (value)
				{
					case TUIDashStyle.SmallDash: SetPattern(2, 2); break;
					case TUIDashStyle.LongDash: SetPattern(8, 3); break;
					case TUIDashStyle.LongDashDot: SetPattern(8, 3, 1, 3); break;
					case TUIDashStyle.LongDashDotDot: SetPattern(8, 3, 1, 3, 1, 3); break;
					default: FHandle.DashStyle = (System.Drawing.Drawing2D.DashStyle)value; break;
				}
			}
		}

		private void SetPattern(params float[] pattern)
		{
			FHandle.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
			FHandle.DashPattern = pattern;
		}

		/// <summary>
		/// Shape of both ends of the line.
		/// </summary>
		public override TLineCap LineCap
		{
			get { return (TLineCap)FHandle.StartCap; }
			set
			{
				FHandle.StartCap = (System.Drawing.Drawing2D.LineCap)value;
				FHandle.EndCap = (System.Drawing.Drawing2D.LineCap)value;
				FHandle.DashCap = value == TLineCap.Round ? DashCap.Round : DashCap.Flat;
			}
		}

		/// <summary>
		/// Shape of the corners of the line.
		/// </summary>
		public override TLineJoin LineJoin
		{
			get { return (TLineJoin)FHandle.LineJoin; }
			set { FHandle.LineJoin = (System.Drawing.Drawing2D.LineJoin)value; }
		}

		/// <summary>
		/// Limit of mitered corners, as a multiple of the width.
		/// </summary>
		public override double MiterLimit
		{
			get { return FHandle.MiterLimit; }
			set { FHandle.MiterLimit = (float)value; }
		}

		/// <summary>
		/// Arrow at the start of the line. The renderers draw the arrows themselves.
		/// </summary>
		public override TLineArrow HeadArrow
		{
			get { return FHeadArrow; }
			set { FHeadArrow = value; }
		}

		/// <summary>
		/// Arrow at the end of the line. The renderers draw the arrows themselves.
		/// </summary>
		public override TLineArrow TailArrow
		{
			get { return FTailArrow; }
			set { FTailArrow = value; }
		}

		/// <summary>
		/// The GDI+ pen.
		/// </summary>
		public Pen Handle { get { return FHandle; } }
		#endregion

		/// <summary>
		/// Frees the GDI+ pen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && FHandle != null)
			{
				FHandle.Dispose();
				FHandle = null;
			}
			base.Dispose(disposing);
		}
	}
}
