using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using FlexCel.Core;
#if(!COREFX && !WPF)
using System.Runtime.Versioning;
#endif

namespace FlexCel.Draw
{
#if(!COREFX && !WPF)
	[SupportedOSPlatform("windows")]
#endif
	internal static class TypeToken
	{
		public static PointF[] aeaa8cb19d2ba48b29a0b20d0d1c921c5(TPointF[] p)
		{
			bool AllInsidePage = true;

			PointF[] Result = new PointF[p.Length];
			for (int i = 0; i < p.Length; i++)
			{
				if (!PointOutside.Check(ref p[i]))
					AllInsidePage = false;
				Result[i] = new PointF((float)p[i].X, (float)p[i].Y);
			}
			if (AllInsidePage) return null;

			return Result;
		}

		internal static double[] s098b14d879ba4b2694d4a37c40703c0a(float[] Value)
		{
			if (Value == null) return Tracer.PhaseOne<double>();

			double[] Result = new double[Value.Length];

			for (int i = 0; i < Value.Length; i++)
				Result[i] = Value[i];
			return Result;
		}

		internal static Color[] zbc73264aa327497d9bad072888540237(TUIColor[] Entries)
		{
			if (Entries == null) return Tracer.PhaseOne<Color>();
			Color[] Colors = new Color[Entries.Length];
			for (int i = 0; i < Entries.Length; i++)
				Colors[i] = Entries[i];

			return Colors;
		}


		internal static TUIColor[] n21b3b9480b45406b94e2dfbb27e6eb9f(Color[] Colors)
		{
			if (Colors == null) return Tracer.PhaseOne<TUIColor>();
			TUIColor[] UColors = new TUIColor[Colors.Length];
			for (int i = 0; i < Colors.Length; i++)
				UColors[i] = Colors[i];

			return UColors;
		}

		internal static ColorBlend f280a99243e5e402fa3c8af53a41f77b7(TUIColorBlend cb)
		{
			ColorBlend Result = new ColorBlend(cb.Count);
			for (int i = 0; i < cb.Count; i++)
			{
				Result.Positions[i] = (float)cb[i].Position;
				Result.Colors[i] = cb[i].Color;
			}

			return Result;
		}

		internal static TUIColorBlend yb55f3fc6066f407794219c01610f9e89(ColorBlend cb)
		{
			TUIColorBlend Result = new TUIColorBlend(cb.Positions.Length);
			for (int i = 0; i < cb.Positions.Length; i++)
			{
				Result[i] = new TUIGradientStop(cb.Positions[i], cb.Colors[i]);
			}
			return Result;
		}
	}

#if(!COREFX && !WPF)
	[SupportedOSPlatform("windows")]
#endif
	internal class GetSubstring: IDisposable
	{
		public readonly PrivateFontCollection ActiveEdges;
		public readonly IntPtr ShowModifiers;
		bool Disposed = false;


		[System.Security.SecurityCritical]
		public GetSubstring(byte[] FontData)
		{
			ActiveEdges = new PrivateFontCollection();

			ShowModifiers = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(FontData.Length);
			System.Runtime.InteropServices.Marshal.Copy(FontData, 0, ShowModifiers, FontData.Length);

			ActiveEdges.AddMemoryFont(ShowModifiers, FontData.Length);
		}

		protected virtual void Dispose(bool Disposing)
		{
			if (!Disposed)
			{
				if (Disposing)
				{
					ActiveEdges.Dispose();
				}

				if (ShowModifiers != IntPtr.Zero) System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ShowModifiers);

				Disposed = true;
			}
		}

#if (!COREFX && !WPF)
		~GetSubstring()
		{
			Dispose(false);
		}
#endif

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

#if(!COREFX && !WPF)
	[SupportedOSPlatform("windows")]
#endif
	internal static class ChildClass
	{
		private static readonly System.Collections.Generic.Dictionary<byte[], GetSubstring> FontCache = new System.Collections.Generic.Dictionary<byte[], GetSubstring>(new Core.MemberCache());
		private static readonly object FontCacheLock = new object();

		[System.Security.SecurityCritical]
		public static FontCollection id5a9dd9c71fb45caaa4f841273a83ecb(byte[] FontData)
		{
			lock (FontCacheLock)
			{
				GetSubstring Fonts;
				if (FontCache.TryGetValue(FontData, out Fonts))
				{
					return Fonts.ActiveEdges;
				}

				Fonts = new GetSubstring(FontData);
				FontCache.Add(FontData, Fonts);
				return Fonts.ActiveEdges;
			}
		}
	}



#if(!COREFX && !WPF)
		[SupportedOSPlatform("windows")]
#endif
	internal class EpochRecord : TUIGraphicsCreator

	{

		private Bitmap Bmp;
		private System.Drawing.Graphics Gr;

		internal EpochRecord(double dpi, TUISmoothingMode smoothingMode, bool antiAliasText, TUIInterpolationMode interpolationMode, TUIColor backColor, int width, int height)
		{
			Bmp = GdipBitmapConstructor.CreateBitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb, dpi, dpi);



			Gr = System.Drawing.Graphics.FromImage(Bmp);
			if (!backColor.IsEmpty)
			{
				using (TUIBrush BrushBack = TUISolidBrush.Create(backColor))
				{
					if (BrushBack != null) Gr.FillRectangle(((IGdipUIBrush)BrushBack).Handle, 0, 0, width + 1, height + 1);
				}
			}
			Gr.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)smoothingMode;
			Gr.InterpolationMode = (InterpolationMode)interpolationMode;
			if (antiAliasText) Gr.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			Gr.PageUnit = GraphicsUnit.Point;
		}

		internal override IFlxGraphics GetCanvas()
		{
			return new NodeLocation(Gr);
		}

		internal override TUIGraphics GetGraphics()
		{
			return new TGdipUIGraphics(Gr, false);
		}

		internal override TUIImage UnlockImage()
		{
			TGdipUIImage Result = new TGdipUIImage(Bmp, true);
			Bmp = null;
			return Result;
		}

		internal override FlexCel.Core.TUISmoothingMode SmoothingMode
		{
			get { return (FlexCel.Core.TUISmoothingMode)Gr.SmoothingMode; }
			set { Gr.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)value; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Gr != null) Gr.Dispose();
				Gr = null;
				if (Bmp != null) Bmp.Dispose();
				Bmp = null;
			}

			base.Dispose(disposing);
		}
	}
}
