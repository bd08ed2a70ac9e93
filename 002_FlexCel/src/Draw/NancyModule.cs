/*
 * Draws onto an in-memory 32-bit ARGB bitmap through a GDI+ Graphics that is created for it in the
 * constructor. The constructor applies the optional background fill, smoothing, interpolation and
 * text settings, and sets points as the page unit. The other members wrap that Graphics or that
 * bitmap for callers. GetFiles hands the bitmap over and clears the field, so Dispose then
 * releases only the Graphics.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using FlexCel.Core;

namespace FlexCel.Draw
{
	internal class NancyModule : LevelsEffect
	{
		#region Private Members

		private System.Drawing.Bitmap Unauthorized;
		private System.Drawing.Graphics TypeInference;

		#endregion

		#region Constructors

		internal NancyModule(double SelectionEnd, FlexCel.Core.TUISmoothingMode OwnerName, bool Payload, FlexCel.Core.TUIInterpolationMode IsDefaultValue, 
			FlexCel.Core.TUIColor HasMethods, Int32 ReservedSeats, Int32 OutputCache)
		{
			// ReservedSeats and OutputCache are the pixel width and height. SelectionEnd is passed
			// as both of the last two arguments.
			Unauthorized = GdipBitmapConstructor.CreateBitmap(ReservedSeats, OutputCache, PixelFormat.Format32bppArgb,
				SelectionEnd, SelectionEnd);

			TypeInference = System.Drawing.Graphics.FromImage(Unauthorized);

			if (!HasMethods.IsEmpty)
			{
				using (FlexCel.Core.TUIBrush Brush = FlexCel.Core.TUISolidBrush.Create(HasMethods))
				{
					// The fill goes one unit past the width and height so the edge pixels are
					// covered too. An empty colour skips the fill and leaves the bitmap as
					// CreateBitmap made it.
					TypeInference.FillRectangle(((IGdipUIBrush)Brush).Handle, 0, 0, ReservedSeats + 1, OutputCache + 1);
				}
			}

			// Direct enum casts, so the values of the UI enums must match the GDI+ ones.
			TypeInference.SmoothingMode = (SmoothingMode)OwnerName;
			TypeInference.InterpolationMode = (InterpolationMode)IsDefaultValue;
			if (Payload)
				TypeInference.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			// From here on, drawing coordinates are in points, not pixels.
			TypeInference.PageUnit = GraphicsUnit.Point;
		}

		#endregion

		#region Methods

		internal override TypedArraySeq GetTuple()
		{
			return new PendingEvent(TypeInference);
		}
		
		internal override TUIGraphics SetAsIncoming()
		{
			// The Graphics stays owned by this object, which disposes it in Dispose.
			return new TGdipUIGraphics(TypeInference,false); 
		}

		internal override TUIImage GetFiles()
		{
			TUIImage Res = new TGdipUIImage(Unauthorized, true);
			// The image now owns the bitmap. Clearing the field stops Dispose from disposing it as
			// well, so calling this a second time passes on null.
			Unauthorized = null;
			return Res;
		}

		#endregion

		#region Properties

		internal override TUISmoothingMode Supported
		{
			get
			{
				return (TUISmoothingMode)TypeInference.SmoothingMode;
			}
			set
			{
				TypeInference.SmoothingMode = (SmoothingMode)value;
			}
		}

		#endregion Properties

		protected override void Dispose(bool AcceptWildcard)
		{
			// Both GDI+ objects are released only on explicit disposal, and the base class is
			// always called.
			if (AcceptWildcard)
			{
				if (Unauthorized != null) Unauthorized.Dispose();
				Unauthorized = null;

				if (TypeInference != null) TypeInference.Dispose();
				TypeInference = null;
			}

			base.Dispose(AcceptWildcard);
		}
	}
}
