/*
 * Describes a font by name, size in points and style, and builds Android Typeface and Paint
 * objects from it for each measurement or drawing request. Nothing native is cached, so the object
 * holds only the three values and needs no cleanup.
 */
using FlexCel.Core;
using FlexCel.Render;
using Android.Text;
using Android.Graphics;
using System;

namespace FlexCel.Draw
{
	public class TDroidUIFont : TUIFont 
	{
		#region PrivateMembers
		readonly TUIFontStyle FFontStyle;
		readonly float FFontSize;
        readonly string FFontName;
		#endregion

		internal TDroidUIFont(string aName, double aSize, TUIFontStyle aFontStyle)
		{
			FFontStyle = aFontStyle;
			FFontSize = (float)aSize;
			FFontName = aName;
		}

		/// <summary>
		/// Fonts loaded from raw data are not supported here; this constructor always throws.
		/// </summary>
		internal TDroidUIFont(byte[] aFontData, double aSize, TUIFontStyle aFontStyle, int aFontIndex)
		{
            throw new Exception("TUIFont.CreateFromMemory/CreateFromFile are not supported in Android.");
        }

		internal static TUIFont CreateSimilarFontInternal(string FontName, double FontSize, TUIFontStyle Style)
		{
			return new TDroidUIFont(FontName, FontSize, Style);
		}

		/// <summary>
		/// Maps the style flags to an Android style. Italic is checked first, so Bold together with
		/// Italic gives BoldItalic; other flags are ignored.
		/// </summary>
		private TypefaceStyle GetTypefaceStyle()
		{
			if ((FFontStyle & TUIFontStyle.Italic) != 0)
			{
				if ((FFontStyle & TUIFontStyle.Bold) != 0)
					return TypefaceStyle.BoldItalic;
				else
					return TypefaceStyle.Italic;
			}

			if ((FFontStyle & TUIFontStyle.Bold) != 0) return TypefaceStyle.Bold;
			return TypefaceStyle.Normal;

		}

		/// <summary>
		/// Measures in points and scales by dpi/72; at dpi 96 every value is multiplied by about
		/// 1.333. The height adds the line gap (leading) to ascent plus descent. Ascent is negated
		/// because Android reports it as a negative offset above the baseline.
		/// </summary>
		private TUISize MeasureHW(string s, double dpi)
		{
            using (Typeface t = Typeface.Create(FFontName, GetTypefaceStyle()))
            using (Paint pnt = new Paint())
            {
                pnt.SetTypeface(t);
                pnt.TextSize = FFontSize;
                double width = pnt.MeasureText(s);
                using (Paint.FontMetrics m = pnt.GetFontMetrics())
                {
                    return new TUISize(width * dpi / 72.0, (-pnt.Ascent() + pnt.Descent() + m.Leading) * dpi / 72.0);
                }
            }
		}

		public override string Name { get { return FFontName; } }
		public override double SizeInPoints { get { return FFontSize; } }
		public override TUIFontStyle Style { get { return FFontStyle; } }

		public override double GetHeight(int dpi)
		{
			return MeasureHW("Mg", dpi).Height;
		}

	
		public override double GetWidth(string aText, int dpi, TFlxReadingOrder aReadingOrder)
		{
			return MeasureHW(aText, dpi).Width;
		}

		/// <summary>
		/// Returns the descent in points, not scaled by any dpi, from a fresh typeface and paint.
		/// </summary>
		public override double FontDescent()
		{
            using (Typeface t = Typeface.Create(FFontName, GetTypefaceStyle()))
            {
                using (Paint pnt = new Paint())
                {
                    pnt.SetTypeface(t);
                    pnt.TextSize = FFontSize;
                    using (Paint.FontMetrics m = pnt.GetFontMetrics())
                    {
                        return m.Descent;
                    }
                }
            }
        }

        /// <summary>
        /// Returns only the font's leading, the extra gap between lines, in points.
        /// </summary>
        public override double FontLinespacing()
        {
            using (Typeface t = Typeface.Create(FFontName, GetTypefaceStyle()))
            {
                using (Paint pnt = new Paint())
                {
                    pnt.SetTypeface(t);
                    pnt.TextSize = FFontSize;
                    using (Paint.FontMetrics m = pnt.GetFontMetrics())
                    {
                            return m.Leading;
                    }
                }
            }
		}

		public override bool SupportsTTFTables()
		{
			return false;
		}

		public override byte[] GetTTFTable(long tableName)
		{
			return null;
		}

		protected override void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Builds a text Paint that the caller owns and must dispose; DroidGraphics wraps every use
		/// in a using block. Underline and strike-through are set as paint flags rather than drawn
		/// separately.
		/// </summary>
		internal Paint CreatePaint(bool Antialias, TUITextDecoration aTextDecoration)
		{
			Android.Graphics.PaintFlags pf = Android.Graphics.PaintFlags.FilterBitmap | Android.Graphics.PaintFlags.SubpixelText;
			if (aTextDecoration.Underline != 0) pf |= Android.Graphics.PaintFlags.UnderlineText;
			if (aTextDecoration.Strikeout != 0) pf |= Android.Graphics.PaintFlags.StrikeThruText;


            Paint pnt = new Paint(pf);
            pnt.AntiAlias = Antialias;
            pnt.SetTypeface(Typeface.Create(FFontName, GetTypefaceStyle()));
            pnt.TextSize = FFontSize;
            return pnt;
        }
	}
}
