/*
 * Turns drawing-object shape options into rendering colors, brushes, pens and texture images, and
 * flips rectangles and points for mirrored shapes. Option color values go through ConvertColor.
 * That call either decodes them directly, looks them up in the workbook palette, or goes to
 * GetModifiedColor, which can re-enter ConvertColor with a depth counter. OnItemAdded picks a
 * texture, gradient or solid brush from the fill type and the HostLogger's ClassProps, and
 * AddChildUnsafe builds pens the same way. Instance members only forward the fields set by the
 * constructor to the static versions, so a BsonTrieNode is just the bundled context for one
 * rendered shape.
 */
#region Uses

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

using FlexCel.Core;
using FlexCel.XlsAdapter;

#endregion


namespace FlexCel.Render
{
	#region Public

	/// <summary> 
	/// This is an internal class. It is subject to change, and should not be used in code. 
	/// </summary>
	internal class BsonTrieNode
	{
		/// <summary>
		/// Per-shape context set once by the constructor; the instance wrappers below read these
		/// instead of taking parameters.
		/// </summary>
		public GoodSource DefaultWeight;
		public ExcelFile Finished;
		public TShapeProperties Executors;
		public HostLogger ClrNamespace;
		public TUIRectangle TcpClient;
		public TClippingStyle XmlData2;
		public double UpperBounds;

		public BsonTrieNode(
			GoodSource goodSource,
			ExcelFile excelFile,
			TShapeProperties shapeProperties, //shape properties at the point where the drawing object is being rendered.
			HostLogger hostLogger,
			TUIRectangle shapeBounds, //Bounds of the shape/picture/whatever is being rendered
			double dpiX,
			TClippingStyle clippingStyle)
		{
			DefaultWeight = goodSource;
			Finished = excelFile;
			Executors = shapeProperties;
			ClrNamespace = hostLogger;
			TcpClient = shapeBounds;
			UpperBounds = dpiX;
			XmlData2 = clippingStyle;
		}

		#endregion

		#region GDI

		/// <summary>
		/// Resolves a shape color against this node's workbook and shape properties.
		/// </summary>
		private TUIColor GetColor(uint color, double alpha, bool useAlpha, out bool sameAs, int depth)
		{
			return ConvertColor(Finished, Executors, color, alpha, useAlpha, out sameAs, depth);
		}

		/// <summary>
		/// Applies opacity on top of ConvertColorNoAlpha. An alpha of 1 or more keeps whatever
		/// alpha the decoded color has. Otherwise alpha is rescaled to 0..255 and rounded, so 0.5
		/// gives Math.Round(127.5) = 128.
		/// </summary>
		private static TUIColor ConvertColor(ExcelFile excel, TShapeProperties shapeProperties, uint color, double alpha, bool useAlpha, out bool sameAs, int depth)
		{
			TUIColor convertedColor = ConvertColorNoAlpha(excel, shapeProperties, color, useAlpha, out sameAs, depth);
			if (alpha >= 1)
				return convertedColor;

			// Values below 0 are not clamped here, so callers are expected to pass alpha in 0..1.
			int alphaInt = (int)Math.Round(alpha * 255);
			return TUIColor.FromArgb(alphaInt, convertedColor.R, convertedColor.G, convertedColor.B);
		}

		/// <summary>
		/// The top byte of origColor, masked to its low five bits, selects how the rest is read.
		/// The checks are ordered, so bit 0x01 wins over 0x08, which wins over 0x10. sameAs is
		/// reset first and is set true only on the palette overflow path when useAlpha is true.
		/// </summary>
		private static TUIColor ConvertColorNoAlpha(ExcelFile excel, TShapeProperties shapeProperties, uint origColor, bool useAlpha, out bool sameAs, int depth)
		{
			sameAs = false;
			int index = (int)(((origColor & 0xFF000000) >> 24) & 0x1F);
			// Direct RGB with red in the low byte. For example, 0xFF000000 has index 0x1F, so bit
			// 0x01 is set and it decodes to black.
			if ((index & 0x01) != 0) return TUIColor.FromArgb((int)(origColor & 0xFF), (int)((origColor & 0xFF00) >> 8), (int)((origColor & 0xFF0000) >> 16));
			if ((index & 0x08) != 0)
			{

				// Palette indexes are offset by 7 in the low 16 bits; 0x08000009 gives palIndex 2
				// and so the workbook's palette entry 2.
				int palIndex = ((int)origColor & 0xFFFF) - 0x07;
				if (palIndex > 0 && palIndex <= excel.ColorPaletteCount) return excel.GetColorPalette(palIndex);
				// One past the last palette entry is reported back through sameAs as black when
				// alpha is used. Any other out-of-range index falls back to white with alpha, or
				// black without it.
				if (palIndex == excel.ColorPaletteCount + 1)
				{
					if (useAlpha)
					{
						sameAs = true;
						return Colors.Black;
					}
				}
				return useAlpha ? Colors.White : Colors.Black;
			}
			// Modified or scheme colors need the shape options and a recursion depth, because they
			// can refer to other colors of the same shape.
			if ((index & 0x10) != 0) return GetModifiedColor(excel, shapeProperties, origColor, depth);
			return TUIColor.FromArgb((int)(origColor & 0xFF), (int)((origColor & 0xFF00) >> 8), (int)((origColor & 0xFF0000) >> 16));
		}

        /// <summary>
        /// Maps scheme indexes 0 through 19 to fixed SspiPackage colors; any other value gives
        /// TUIColor.Empty.
        /// </summary>
        private static TUIColor GetSchemeColor(long fillType)
        {
            switch (fillType)
            {
                case 0:
                    return SspiPackage.ConsumerSecret;
                case 1:
                    return SspiPackage.NumberOfErrors;
                case 2:
                    return SspiPackage.ArgumentCount;
                case 3:
                    return SspiPackage.NoSpellCheck;
                case 4:
                    return SspiPackage.FixedInstances;
                case 5:
                    return SspiPackage.IsSpecialCss;
                case 6:
                    return SspiPackage.WholeSalePrice;
                case 7:
                    return SspiPackage.RootVisual;
                case 8:
                    return SspiPackage.IsLcid;
                case 9:
                    return SspiPackage.SomeString;
                case 10:
                    return SspiPackage.ExceptionRef;
                case 11:
                    return SspiPackage.LastFinished;
                case 12:
                    return SspiPackage.CorThread;
                case 13:
                    return SspiPackage.LineItems;
                case 14:
                    return SspiPackage.TaggerFactory;
                case 15:
                    return SspiPackage.NamedArguments;
                case 16:
                    return SspiPackage.SessionMode;
                case 17:
                    return SspiPackage.DefaultTag;
                case 18:
                    return SspiPackage.IsSynthetic;
                case 19:
                    return SspiPackage.CurrentNode;
                default:
                    return TUIColor.Empty;
            }
        }
		#endregion

		#region Color modif

		/// <summary>
		/// Adds to one channel and clamps to 0..255, e.g. 250 + 10 gives 255 and 5 - 10 gives 0.
		/// </summary>
		private static int AddClamped(int val1, int val2)
		{
			int ret = val1 + val2;
			if (ret < 0) ret = 0;
			if (ret > 255) ret = 255;
			return ret;
		}

		private static TUIColor AddToColor(TUIColor col, int value)
		{
			return TUIColor.FromArgb(col.A, AddClamped(col.R, value), AddClamped(col.G, value), AddClamped(col.B, value));
		}

		private static TUIColor AddToChannels(TUIColor col, int R, int G, int B)
		{
			return TUIColor.FromArgb(col.A, AddClamped(col.R, R), AddClamped(col.G, G), AddClamped(col.B, B));
		}

		/// <summary>
		/// Multiplies and truncates toward zero before clamping, e.g. 200 * 0.6 gives 120.
		/// </summary>
		private static int MultiplyClamped(int val1, double Factor)
		{
			int tmp = (int)(val1 * Factor);
			if (tmp < 0) return 0;
			if (tmp > 255) return 255;
			return tmp;
		}

		private static TUIColor Darken(TUIColor col, double Factor)
		{
			return TUIColor.FromArgb(col.A, MultiplyClamped(col.R, Factor), MultiplyClamped(col.G, Factor), MultiplyClamped(col.B, Factor));
		}

		/// <summary>
		/// Scales the distance to white instead of the channel itself. With factor 0.6, R = 200
		/// becomes 255 - (int)(55 * 0.6) = 222, and alpha is kept.
		/// </summary>
		private static TUIColor Lighten(TUIColor col, double Factor)
		{
			return TUIColor.FromArgb(col.A, 255 - MultiplyClamped(255 - col.R, Factor), 255 - MultiplyClamped(255 - col.G, Factor), 255 - MultiplyClamped(255 - col.B, Factor));
		}

		/// <summary>
		/// Decodes a modified color in three stages: the low byte picks a base color, bits 0x0F00
		/// pick an adjustment using byte 2 as the amount, and bits 0x4000 and 0x2000 post-process
		/// the result.
		/// </summary>
		private static TUIColor GetModifiedColor(ExcelFile excel, TShapeProperties shapeProperties, long orColor, int depth)
		{
			// Stops recursion when a referenced color keeps pointing back through more modified
			// colors; past 20 levels the result is Empty.
			if (depth > 20) return TUIColor.Empty;
			if (orColor <= 20) return GetSchemeColor(orColor); //There is a color scheme entry, and not a color.

			TUIColor color = TUIColor.Empty;
			// Gray is only a starting value: any matched base selector below overwrites it.
			if ((orColor & 0x8000) != 0) color = Colors.Gray;

			// Byte 2 is the adjustment amount for the 0x0F00 operations; the 0xFF base case also
			// reads it as green.
			int hueOffset = (int)((orColor & 0xFF0000) >> 16);
			bool dummy;

			// Selectors 0xF0 to 0xF7 take the base from another color option of the same shape,
			// each with its own opacity (0xF6 uses full opacity). Each call passes depth + 1 so
			// that the check above can end cycles.
			switch (orColor & 0xFF)
			{
				case 0xF0:
					color = ConvertColor(excel, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.fillColor, 0x00L), shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1.0), true, out dummy, depth + 1);
					break;
				case 0xF1:
					color = shapeProperties.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3) ? ConvertColor(excel, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080L), shapeProperties.ShapeOptions.As1616(TShapeOption.lineOpacity, 1.0), true, out dummy, depth + 1) :
						ConvertColor(excel, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.fillColor, 0x00L), shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1.0), true, out dummy, depth + 1);
					break;
				case 0xF2:
					color = ConvertColor(excel, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.lineColor, 0x00L), shapeProperties.ShapeOptions.As1616(TShapeOption.lineOpacity, 1.0), true, out dummy, depth + 1);
					break;
				case 0xF3:
					color = ConvertColor(excel, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.shadowColor, 0x00L), shapeProperties.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1.0), true, out dummy, depth + 1);
					break;
				case 0xF5:
					color = ConvertColor(excel, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0x00L), shapeProperties.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1.0), true, out dummy, depth + 1);
					break;
				case 0xF6:
					color = ConvertColor(excel, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0x00L), 1, true, out dummy, depth + 1);
					break;
				case 0xF7:
					color = ConvertColor(excel, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.fillColor, 0x00L), shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1.0), true, out dummy, depth + 1);
					break;
				// Literal RGB packed in bytes 1 to 3, with red in byte 1.
				case 0xFF:
					{
						color = TUIColor.FromArgb(
							(int)((orColor & 0x00FF00L) >> 8),
							(int)((orColor & 0xFF0000L) >> 16),
							(int)((orColor & 0xFF000000L) >> 24)
							);
					}
					break;
				default: break;
			}


			// Darken and Lighten use hueOffset as a fraction of 255, while the add, subtract and
			// threshold cases use it as a raw channel amount.
			switch (orColor & 0x0F00)
			{
				case 0x00:
					break;
				case 0x100:
					color = Darken(color, hueOffset / 255.0);
					break;
				case 0x200:
					color = Lighten(color, hueOffset / 255.0);
					break;
				case 0x300:
					color = AddToColor(color, hueOffset);
					break;
				case 0x400:
					color = AddToColor(color, -hueOffset);
					break;
				case 0x500:
					// Takes the base color from a gray of level hueOffset, clamped at 0. The result
					// is opaque because the gray has no alpha set.
					color = AddToChannels(TUIColor.FromArgb(hueOffset, hueOffset, hueOffset), -color.R, -color.G, -color.B);
					break;
				case 0x600:
					// Threshold: each channel becomes 0 below hueOffset and 255 at or above it,
					// keeping alpha.
					int r = color.R < hueOffset ? 0 : 255;
					int g = color.G < hueOffset ? 0 : 255;
					int b = color.B < hueOffset ? 0 : 255;
					color = TUIColor.FromArgb(color.A, r, g, b);
					break;
				default:
					break;
			}

			// Like the gray in the 0x500 branch, these two post-steps build the color from R, G
			// and B only, without copying color's alpha.
			if ((orColor & 0x4000) != 0) color = TUIColor.FromArgb(color.R ^ 0x80, color.G ^ 0x80, color.B ^ 0x80);
			if ((orColor & 0x2000) != 0) color = TUIColor.FromArgb(255 - color.R, 255 - color.G, 255 - color.B);
			return color;
		}

		#endregion

		#region Fills

		/// <summary>
		/// True when the logger's ClassProps is NegotiateMessageLength, or whenever SpName is
		/// false.
		/// </summary>
		protected bool OnUpdate(bool SpName)
		{
			return ClrNamespace.ClassProps == MessageSender.NegotiateMessageLength || !SpName;
		}


		/// <summary>
		/// Builds a symmetric blend of 2*cnt-1 stops: the reversed original is squeezed into 0..f0
		/// and the original into f0..1, sharing the middle stop. With stops A at 0 and B at 1 and
		/// f0 = 0.4, the result is B at 0, A at 0.4 and B at 1.
		/// </summary>
		private static TUIColorBlend MirrorColorBlend(TUIColorBlend sg, double f0)
		{
			int cnt = sg.Count;
			TUIColorBlend newSg = new TUIColorBlend(cnt * 2 - 1);
			for (int i = 0; i < cnt; i++)
			{
				// When i = cnt-1 both assignments hit index cnt-1 with the same stop at f0, which
				// is why the count is odd.
				newSg[i] = new TUIGradientStop((1 - sg[cnt - i - 1].Position) * f0, sg[cnt - 1 - i].Color);
				newSg[cnt * 2 - 2 - i] = new TUIGradientStop(f0 + sg[cnt - i - 1].Position * (1 - f0), sg[cnt - 1 - i].Color);
			}
			return newSg;
		}

		/// <summary>
		/// sh holds a 6-byte header followed by 8-byte entries: a 4-byte color at the entry start
		/// and a 16-bit position at offset 5.
		/// </summary>
		private static TUIColorBlend GetShadeColors(ExcelFile excel, TShapeProperties shapeProperties, byte[] sh, double alpha, double alpha2, double f0, bool invert, TUIColor c1, TUIColor c2)
		{
			// Trailing bytes that do not fill a whole entry are ignored, e.g. a length of 22 gives
			// two entries at offsets 6 and 14.
			int step = (sh.Length - 6) / 8;
			TUIColorBlend cb = new TUIColorBlend(step);
			int idx = 6;
			for (int i = 0; i < step; i++)
			{
				bool sameAs;
				// Opacity is interpolated across the entries, from alpha2 at the first one to
				// alpha at the last.
				TUIColor col = ConvertColor(excel, shapeProperties, BitConverter.ToUInt32(sh, idx), alpha2 + (alpha - alpha2) * i / ((double)step - 1), true, out sameAs, 0);
				// Positions are read as fractions of 256 and then reversed, and the stop is stored
				// at the mirrored slot, so the blend runs from the last entry to the first.
				double pos = 1 - BitConverter.ToUInt16(sh, idx + 5) / 256.0;
				cb[step - 1 - i] = new TUIGradientStop(pos, col);
				idx += 8;
			}
			cb.EnsureMinimumAndMaximum(c1, c2);
			if (invert) cb.InvertColorBlend();
			// Mirroring only applies for a focus strictly inside 0..1; at 0 or 1 the blend stays
			// one-sided.
			if (f0 > 0 && f0 < 1) cb = MirrorColorBlend(cb, f0);
			return cb;
		}



		/// <summary>
		/// Builds a gradient brush from the fill options. The fill rectangle comes from the
		/// fillRect options when the fNoFillHitTest flag asks for it, otherwise from rect. The
		/// focus and angle decide the color order and whether the gradient is mirrored.
		/// </summary>
		internal static TUIBrush TestAsDateTime(ExcelFile excel, TShapeProperties shapeProperties, TUIRectangle rect, TFillType tFillType)
		{
			TUIRectangle rect2;
			if (shapeProperties.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
			{
				rect2 = TUIRectangle.FromLTRB(
					shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
					shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
					shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
					shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
			}
			else rect2 = rect;

			// A degenerate fill rectangle yields no brush, so callers must handle null.
			if (rect2.Width <= 0 || rect2.Height <= 0) return null;
			bool sameAs;

			double alpha = shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor fill1 = ConvertColor(excel, shapeProperties, shapeProperties.ShapeOptions.PrintDecimal(TShapeOption.fillColor, 0xFFFFFFFFU), alpha, true, out sameAs, 0);

			double alpha2 = shapeProperties.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
			TUIColor fill2 = ConvertColor(excel, shapeProperties, shapeProperties.ShapeOptions.PrintDecimal(TShapeOption.fillBackColor, 0xFFFFFFFFU), alpha2, true, out sameAs, 0);

			// The modulo keeps the sign, so -90 stays negative here and is folded into 0..180
			// further down.
			double fillAngle = shapeProperties.ShapeOptions.As1616(TShapeOption.fillAngle, 0) % 360;
			double fillFocus = shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
			bool invert = false;
			if (fillFocus < -100) fillFocus = -100;
			if (fillFocus > 100) fillFocus = 100;
			// Focus is clamped to -100..100, and a negative value flips the colors. For example,
			// -30 becomes 70 with invert set, and then 1 - 0.7 = 0.3.
			if (fillFocus < 0)
			{
				fillFocus = fillFocus + 100;
				invert = true;
			}

			fillFocus = 1 - fillFocus / 100;
			// A focus of 0 maps to 1, which is turned into 0 with the inversion toggled, so the
			// color order carries that case instead of a full mirror.
			if (fillFocus == 1)
			{
				fillFocus = 0;
				invert = !invert;
			}
			// Adding 180 to a negative angle points the gradient the opposite way. For a mirrored
			// focus, the inversion is toggled to compensate.
			if (fillAngle < 0)
			{
				fillAngle += 180;
				if (fillFocus > 0 && fillFocus < 1) invert = !invert;
			}
			// The alphas are swapped with the colors, so the later shade interpolation still pairs
			// each opacity with its color.
			if (invert) SwapColors(ref alpha, ref fill1, ref alpha2, ref fill2);
			byte[] shade = shapeProperties.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			switch (tFillType)
			{
				case TFillType.ShadeShape:
					TUIPathGradientBrush br = TUIPathGradientBrush.ColumnString(rect2);
					br.CenterColor = fill1;
					br.SurroundColor = fill2;
					// Without shade stops, path gradients use 1 - fillFocus for the bell shape,
					// while the linear case below uses fillFocus directly.
					if (shade != null && shade.Length > 0) br.InterpolationColors = GetShadeColors(excel, shapeProperties, shade, alpha, alpha2, fillFocus, invert, fill2, fill1);
					else br.SetSigmaBellShape(1 - fillFocus);
					return br;
				case TFillType.ShadeCenter:
					TUIPathGradientBrush br2 = TUIPathGradientBrush.ColumnString(rect2);
					br2.CenterColor = fill1;
					br2.SurroundColor = fill2;
					double fillToLeft = shapeProperties.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
					double fillToTop = shapeProperties.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
					// The 16.16 fractions scale the size of rect to place the center. This uses rect,
					// not rect2.
					br2.CenterPoint = new TPointF(rect.Left + fillToLeft * rect.Width, rect.Top + fillToTop * rect.Height);
					if (shade != null && shade.Length > 0) br2.InterpolationColors = GetShadeColors(excel, shapeProperties, shade, alpha, alpha2, fillFocus, invert, fill2, fill1);
					else br2.SetSigmaBellShape(1 - fillFocus);
					return br2;
				default:
					// The option angle is negated and offset by -90 to suit the linear brush's
					// angle convention.
					TUILinearGradientBrush br3 =
						TUILinearGradientBrush.Create(rect2, fill1, fill2, -fillAngle - 90, true);
					if (shade != null && shade.Length > 0) br3.InterpolationColors = GetShadeColors(excel, shapeProperties, shade, alpha, alpha2, fillFocus, invert, fill2, fill1);
					else br3.SetSigmaBellShape(fillFocus);
					return br3;
			}

		}

		private static void SwapColors(ref double alpha, ref TUIColor fill1, ref double alphaBg, ref TUIColor fillBg)
		{
			TUIColor tmp = fill1;
			fill1 = fillBg;
			fillBg = tmp;
			double d = alphaBg;
			alphaBg = alpha;
			alpha = d;
		}

		/// <summary>
		/// Recognises the picture format from the first 16-bit word shifted right by 4. Unknown
		/// signatures or buffers under 4 bytes return false and leave the stream untouched.
		/// </summary>
		private static bool LoadBlipImage(byte[] p, Stream image)
		{
			TXlsImgType imgType = TXlsImgType.Unknown;
			if (p.Length < 4) return false;

			int m = BitConverter.ToUInt16(p, 0) >> 4;
			switch (m)
			{
				case 0x216: imgType = TXlsImgType.Wmf; break;
				case 0x3D4: imgType = TXlsImgType.Emf; break;
				case 0x46A: imgType = TXlsImgType.Jpeg; break;
				case 0x6E0: imgType = TXlsImgType.Png; break;
				case 0x7A8: imgType = TXlsImgType.Bmp; break;
			}

			if (imgType != TXlsImgType.Unknown)
			{
				PortsHelper.ZoomToSpan(p, 0, image, imgType);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Instance form of Test3655 using this node's workbook, shape and resolution.
		/// </summary>
		internal TUIImage GetGcStats(TFillType tFillType, out TUIImageAttributes ia, out double width, out double height)
		{
			TUIImageAttributes ida;
			TUIImage img = Test3655(Finished, Executors, tFillType, out ida, out width, out height, UpperBounds);
			ia = ida;
			return img;
		}

		/// <summary>
		/// Loads the fill image and works out its tile size and color attributes. It returns null
		/// when there is no blip, the image index is not positive, or nothing was written to the
		/// stream. ia stays null unless a pattern recolor or partial opacity is needed.
		/// </summary>
		internal static TUIImage Test3655(ExcelFile excel, TShapeProperties shapeProperties, TFillType tFillType, out TUIImageAttributes ia, out double width, out double height, double defResX)
		{
			width = 0;
			height = 0;
			TXlsImgType imgType = TXlsImgType.Unknown;
			TUIImage bmp;
			ia = null;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				Shopper fillBlip = shapeProperties.ShapeOptions[TShapeOption.fillBlip];
				// An embedded blip is decoded from its own bytes; otherwise the option's numeric
				// value is used as the workbook image index.
				if (fillBlip != null && fillBlip.Verified)
				{
					if (!LoadBlipImage(fillBlip.HasFixedSize, memoryStream)) return null;
				}
				else
				{
					int img = 0;
					if (fillBlip != null && fillBlip.PrivateWrite) img = (int)fillBlip.SomeStrings;
					if (img <= 0) return null;
					excel.GetImage(img, shapeProperties.ObjectPath, ref imgType, memoryStream);
				}

				if (memoryStream.Length == 0) return null;
				// The stream must be rewound, because writing leaves its position at the end.
				memoryStream.Position = 0;
				bmp = TUIImage.FromStream(memoryStream);
			}

			// The option size is divided by 12700 and scaled by defResX. If either dimension is 0,
			// the bitmap's own pixel size is used instead.
			width = shapeProperties.ShapeOptions.AsLong(TShapeOption.fillWidth, 0) / 12700.0 * defResX;
			height = shapeProperties.ShapeOptions.AsLong(TShapeOption.fillHeight, 0) / 12700.0 * defResX;

			if (width == 0 || height == 0)
			{
				width = bmp.Width;
				height = bmp.Height;
			}
			double alpha = shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			// Pattern fills recolor the image with the back and fore fill colors; other fills only
			// get transparency, when opacity is below 1.
			if (tFillType == TFillType.Pattern)
			{
				bool sameAs;
				TUIColor backColor = ConvertColor(excel, shapeProperties, shapeProperties.ShapeOptions.PrintDecimal(TShapeOption.fillBackColor, 0xFFFFFFFFU), alpha, true, out sameAs, 0);
				TUIColor foreColor = ConvertColor(excel, shapeProperties, shapeProperties.ShapeOptions.PrintDecimal(TShapeOption.fillColor, 0xFFFFFFFFU), alpha, true, out sameAs, 0);
				TUIImageAttributes.ColorImage(ref ia, backColor, foreColor);
			}
			else if (alpha < 1) TUIImageAttributes.MakeTransparent(ref ia, alpha);

			return bmp;
		}

		/// <summary>
		/// Creates a texture brush from the fill image. Both the loaded bitmap and the derived
		/// image are disposed in finally blocks, including on early return or exception, together
		/// with any image attributes.
		/// </summary>
		internal static TUIBrush AutoScrollTest(GoodSource goodSource, ExcelFile excel, TShapeProperties shapeProperties, TFillType tFillType, TUIRectangle rect, double defResX)
		{
			TUIImage bmp = null;
			TUIImageAttributes ia = null;
			try
			{
				double width, height;
				bmp = Test3655(excel, shapeProperties, tFillType, out ia, out width, out height, defResX);
				if (bmp == null) return null;

				TUIImage img = bmp.MultiplyTest(ia);
				try
				{
					// A six-element transform: entries 0 and 3 are the X and Y scale, entries 4
					// and 5 move the texture to the rectangle's top-left, and the shear entries
					// stay 0.
					double[] scale = new double[6];
					scale[4] = rect.Left;
					scale[5] = rect.Top;

					// Pictures are stretched to fill rect, e.g. a 50-wide image in a 200-wide rect
					// gets scale 4. Patterns and textures tile at defResX. A picture with a zero
					// size is left at scale 1.
					if (tFillType == TFillType.Picture && img.Width > 0 && img.Height > 0 && rect.Height > 0 && rect.Width > 0)
					{
						scale[0] = rect.Width / img.Width;
						scale[3] = rect.Height / img.Height;
					}
					else if (tFillType != TFillType.Picture)
					{
						scale[0] = defResX;
						scale[3] = defResX;
					}
					else
					{
						scale[0] = 1;
						scale[3] = 1;
					}

					return TUITextureBrush.Create(img, new TUIRectangle(0, 0, width, height), scale, goodSource.ShouldBe());
				}
				finally
				{
					if (img != null) img.Dispose();
				}
			}
			finally
			{
				if (bmp != null) bmp.Dispose();
				if (ia != null) ia.Dispose();
			}
		}

		/// <summary>
		/// Builds the solid brush used when no texture or gradient applies. The shadow color
		/// replaces the fill color unless ClassProps is NegotiateMessageLength, and job then
		/// lightens or darkens it; Complete yields no brush.
		/// </summary>
		internal static TUIBrush StopRunner(ExcelFile excel, TShapeProperties shapeProperties, HostLogger gc, WorkerRole job)
		{
			double alpha = shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			bool sameAs;
			TUIColor col = ConvertColor(excel, shapeProperties, shapeProperties.ShapeOptions.PrintDecimal(TShapeOption.fillColor, uint.MaxValue), alpha, true, out sameAs, 0);
			// sameAs from the fill color suppresses the brush, except when ClassProps is
			// CausedByTag.
			if (gc.ClassProps != MessageSender.CausedByTag)
			{
				if (sameAs) return null;
			}

			if (gc.ClassProps != MessageSender.NegotiateMessageLength)
			{
				// LastStage chooses between the two shadow color options, both defaulting to mid
				// gray.
				TShapeOption op = gc.LastStage <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowColorExt;
				col = ConvertColor(excel, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(op, 0x808080L),
					 shapeProperties.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out sameAs, 0);
				if (sameAs) return null;
			}


			switch (job)
			{
				case WorkerRole.Complete:
					return null;
				case WorkerRole.Upsert:
					col = Lighten(col, 0.6);
					break;
				case WorkerRole.CachedChunks:
					col = Lighten(col, 0.8);
					break;
				case WorkerRole.GssymStream:
					col = Darken(col, 0.6);
					break;
				case WorkerRole.MessageQueue:
					col = Darken(col, 0.8);
					break;
				case WorkerRole.HashVal:
				default:
					break;
			}

			return TUISolidBrush.Create(col);
		}

		#endregion

		#region getBrush

		/// <summary>
		/// Shorthand for the default brush: formatProvider false and an unchanged color.
		/// </summary>
		internal TUIBrush RemoveRange()
		{
			return Test2x1x2(false);
		}

		internal TUIBrush Test2x1x2(bool AsBsonSymbol)
		{
			return OnNewLine(AsBsonSymbol, WorkerRole.HashVal);
		}

		internal TUIBrush OnNewLine(bool formatProvider, WorkerRole job)
		{
			return OnItemAdded(DefaultWeight, Finished, TcpClient, Executors, ClrNamespace, UpperBounds, formatProvider, job);
		}


		/// <summary>
		/// Entry point for fill brushes. It returns null when there are no shape options or when
		/// the fill flag is off for the current ClassProps. For NegotiateMessageLength,
		/// picture-like fill types get texture brushes and shade types get gradients. Every other
		/// case falls back to StopRunner.
		/// </summary>
		protected static TUIBrush OnItemAdded(GoodSource searchValue, ExcelFile fieldSource, TUIRectangle cols, TShapeProperties shapeType, HostLogger gc, double defResX, bool formatProvider, WorkerRole job)
		{
			if (shapeType.ShapeOptions == null) return null;
			// The default passed for the fill flag is !formatProvider, so a missing option enables
			// the fill only when formatProvider is false.
			if (gc.ClassProps == MessageSender.NegotiateMessageLength || (gc.ClassProps == MessageSender.JobKey && !formatProvider))
				if (!shapeType.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !formatProvider, 4)) return null;

			if (gc.ClassProps == MessageSender.NegotiateMessageLength)
			{
				int fillType = shapeType.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
				switch ((TFillType)fillType)
				{
					case TFillType.Pattern:
					case TFillType.Texture:
					case TFillType.Picture:
						return AutoScrollTest(searchValue, fieldSource, shapeType, (TFillType)fillType, cols, defResX);

					case TFillType.Shade:
					case TFillType.ShadeCenter:
					case TFillType.ShadeShape:
					case TFillType.ShadeScale:
					case TFillType.ShadeTitle:
						return TestAsDateTime(fieldSource, shapeType, cols, (TFillType)fillType);
					default:
						break;
				}
			}

			return StopRunner(fieldSource, shapeType, gc, job);
		}
		#endregion

		#region Pens
		
		internal TUIPen MakeShort()
		{
			return CreateMultiple(true);
		}

		internal TUIPen CreateMultiple(bool UseDBLocks)
		{
			return AddChildUnsafe(Finished, Executors, ClrNamespace, UseDBLocks);
		}

		/// <summary>
		/// Creates the outline pen, or null when the line flag is off (unless ClassProps is
		/// CausedByTag) or the color resolves to the palette overflow entry. The shadow color is
		/// used instead of the line color when ClassProps is not NegotiateMessageLength.
		/// </summary>
		internal static TUIPen AddChildUnsafe(ExcelFile excel, TShapeProperties shapeProperties, HostLogger gc, bool isLiteral)
		{
			// The default 0xFF000000 decodes to opaque black through the direct RGB path.
			uint origColor = shapeProperties.ShapeOptions.PrintDecimal(TShapeOption.lineColor, 0xFF000000U);
			if (gc.ClassProps != MessageSender.CausedByTag && !shapeProperties.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, isLiteral, 0x03)) return null;

			// The width defaults to 9525 and is divided by 12700 for the pen, giving 0.75.
			double lineWidth = shapeProperties.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);

			bool sameAs;
			TUIColor col = ConvertColor(excel, shapeProperties, origColor, 1, false, out sameAs, 0);
			if (gc.ClassProps != MessageSender.CausedByTag)
			{
				if (sameAs) return null;
			}

			if (gc.ClassProps != MessageSender.NegotiateMessageLength)
			{
				TShapeOption op = gc.LastStage <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowColorExt;
				col = ConvertColor(excel, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(op, 0x808080L),
					 shapeProperties.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out sameAs, 0);
				if (sameAs) return null;
			}
			var ret = TUIPen.Create(col, lineWidth / 12700.0);
			// The pen is disposed if setting the dash style throws, so a failure does not leak it;
			// the exception is rethrown.
			try
			{
				Shopper shp = shapeProperties.ShapeOptions[TShapeOption.lineDashing];
				if (shp != null && shp.PrivateWrite)
					switch ((TLineDashing)(int)shp.SomeStrings)
					{
						case TLineDashing.DashDotDotSys:
							ret.DashStyle = TUIDashStyle.DashDotDot;
							break;
						case TLineDashing.DashDotGEL:
						case TLineDashing.DashDotSys:
							ret.DashStyle = TUIDashStyle.DashDot;
							break;
						case TLineDashing.DashGEL:
						case TLineDashing.DashSys:
							ret.DashStyle = TUIDashStyle.Dash;
							break;
						case TLineDashing.DotGEL:
						case TLineDashing.DotSys:
							ret.DashStyle = TUIDashStyle.Dot;
							break;
						case TLineDashing.LongDashDotDotGEL:
							ret.DashStyle = TUIDashStyle.DashDotDot;
							break;
						case TLineDashing.LongDashDotGEL:
							ret.DashStyle = TUIDashStyle.DashDot;
							break;
						case TLineDashing.LongDashGEL:
							ret.DashStyle = TUIDashStyle.Dash;
							break;
					}
			}
			catch
			{
				ret.Dispose();
				throw;
			}
			return ret;
		}
		#endregion

		#region ShapeTransforms
		
		/// <summary>
		/// Mirrors rect inside the container worksheets, horizontally and/or vertically as the
		/// shape's flip flags say.
		/// </summary>
		internal static void IsCopyComplete(ref TUIRectangle rect, TUIRectangle worksheets, TShapeProperties shapeType)
		{
			if (shapeType.FlipH) FlipRectH(ref rect, ref worksheets);
			if (shapeType.FlipV) FlipRectV(ref rect, ref worksheets);
		}

		/// <summary>
		/// Keeps the same distance to the opposite edge. With container 0..100, X = 10 and width
		/// 20, the new X is 100 - 10 - 20 = 70.
		/// </summary>
		private static void FlipRectH(ref TUIRectangle r, ref TUIRectangle cols)
		{
			r.X = cols.Right - (r.X - cols.Left) - r.Width;
		}

		private static void FlipRectV(ref TUIRectangle r, ref TUIRectangle cols)
		{
			r.Y = cols.Bottom - (r.Y - cols.Top) - r.Height;
		}

		/// <summary>
		/// Mirrors the points in place across rect, using the shape's flip flags.
		/// </summary>
		internal static void SwitchMode3(ref TPointF[] points, TUIRectangle rect, TShapeProperties shapeType)
		{
			if (shapeType.FlipH) FlipPointsH(ref points, rect);
			if (shapeType.FlipV) GetVariable(ref points, rect);
		}

		/// <summary>
		/// Vertical mirror of each point; with Top 0 and Bottom 100, Y = 30 becomes 70.
		/// </summary>
		protected static void GetVariable(ref TPointF[] points, TUIRectangle rect)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i].Y = rect.Bottom - (points[i].Y - rect.Top);
			}
		}

		private static void FlipPointsH(ref TPointF[] points, TUIRectangle rect)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i].X = rect.Right - (points[i].X - rect.Left);
			}
		}
		#endregion

		#region Functions and Properties
		/// <summary>
		/// Exposes the shape type of the stored shape properties.
		/// </summary>
		public TShapeType SequentialId
		{
			get { return Executors.ShapeType; }
		}
		#endregion

	}

}
