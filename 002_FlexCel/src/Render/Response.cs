/*
 * Turns shape drawing properties into brushes and pens for rendering, and mirrors rectangles and
 * point lists when a shape is flipped. A Response instance keeps a render type, workbook, shape,
 * an OrderDTO, bounds, a ShapeOpacity value and a clipping style, and its instance methods pass
 * those fields to static builders. Fill requests go through BinaryOperator, which picks an image
 * brush (VerifyMatches), a gradient brush (SimpleComment) or a solid brush (Branch) from the
 * shape's fill type. Colors read from shape options pass through NumberToColor, which decodes the
 * packed 32-bit value and can recurse through FromSystemColor when a color refers to another shape
 * option. DoRegistration builds brushes from a TFillStyle object instead of from shape options.
 */
using System;
using FlexCel.Core;
using System.IO;

 namespace FlexCel.Render
{
	#region Response
	internal class Response
	{
		/// <summary>
		/// Stores each argument in a public field without checks; a null Shape or Ref only fails
		/// later, when instance methods dereference ProcID or Observable.
		/// </summary>
		public Response(SC_ACTION_TYPE RenderType, ExcelFile Workbook, TShapeProperties Shape, OrderDTO Ref, TUIRectangle Bounds, double ShapeOpacity, TClippingStyle ExternalClipping)
		{
			this.ResponseBytes = RenderType;
			this.MaxAgeToken = Workbook;
			this.ProcID = Shape;
			this.Observable = Ref;
			this.OnStage = Bounds;
			this.DefaultDebug = ShapeOpacity;
			this.InvalidSecond = ExternalClipping;
		}

		public SC_ACTION_TYPE ResponseBytes;
		public ExcelFile MaxAgeToken;
		public TShapeProperties ProcID;
		/// <summary>
		/// Its LineBottom and StartPos decide whether fill and line colors are replaced by shadow
		/// colors in Branch and InitLookup.
		/// </summary>
		public OrderDTO Observable;
		public TUIRectangle OnStage;
		/// <summary>
		/// Passed as ShapeOpacity; Test2x3 multiplies image width and height by it and NoPrefix
		/// uses it as the texture scale for non-picture fills.
		/// </summary>
		public double DefaultDebug;

		public TClippingStyle InvalidSecond;

		/// <summary>
		/// Decodes the color, then replaces its alpha with round(Opacity*255) when Opacity is below
		/// 1; for example 0.5 gives 128, since Math.Round(127.5) rounds to even. At 1 or above the
		/// decoded color is returned unchanged.
		/// </summary>
		private static TUIColor NumberToColor(ExcelFile Workbook, TShapeProperties InitialShape, UInt32 BaseColor, double Opacity, bool DefaultBlack, out bool IsNull, int Depth)
		{
			TUIColor ret = NumberToColor(Workbook, InitialShape, BaseColor, DefaultBlack, out IsNull, Depth);
			if (Opacity < 1)
			{
				return TUIColor.FromArgb((int)System.Math.Round(Opacity*255), ret.R, ret.G, ret.B);
			}
			return ret;
		}

		private static TUIColor NumberToColor(ExcelFile Workbook, TShapeProperties InitialShape, UInt32 BaseColor, bool DefaultBlack, out bool IsNull, int Depth)
		{
			IsNull = false;

            // The top byte selects how the rest is read; its flag bits are tested in the order
            // 0x01, 0x08, 0x10, so a value with several bits set takes the first branch that
            // matches.
            Int32 baseNum = (Int32)((BaseColor & 0xFF000000) >> 24);
			if ((baseNum & 0x01) != 0)
			{
				// Literal color with red in the lowest byte: 0x010000FF gives R=255, G=0, B=0.
				return TUIColor.FromArgb((int)BaseColor & 0xFF, ((int)BaseColor & 0xFF00) >> 8, ((int)BaseColor & 0xFF0000) >> 16);
			}
			else if ((baseNum & 0x08) != 0)
			{
				// The palette index is the low 16 bits minus 7, so 0x08000009 gives index 2, which
				// is looked up when it lies from 1 to ColorPaletteCount.
				int sccColorIndex = ((int)BaseColor & 0xFFFF) - 7;
				if (sccColorIndex > 0 && sccColorIndex <= Workbook.ColorPaletteCount)
				{
					return Workbook.GetColorPalette(sccColorIndex);
				}

                // One past the palette count with DefaultBlack set yields opaque black and sets
                // IsNull, which Branch uses to drop the brush.
                if (sccColorIndex == Workbook.ColorPaletteCount + 1 && DefaultBlack)
                {
                    IsNull = true;
                    return TUIColor.FromArgb(255, 0, 0, 0);
                }
                
                // Any other out-of-range index gives white when DefaultBlack is true and black
                // when it is false.
                if (DefaultBlack)
				{
					return Colors.White;
				}
				return Colors.Black;
			}
			else if ((baseNum & 0x10) != 0)
			{
				// The whole value, flags included, goes to FromSystemColor with the current Depth
				// so nested lookups stay bounded.
				return FromSystemColor(Workbook, InitialShape, BaseColor, Depth);
			}
			else
			{
				// With none of the three flag bits set, the low three bytes are read the same way
				// as the literal branch above.
				return TUIColor.FromArgb((int)BaseColor & 0xFF, ((int)BaseColor & 0xFF00) >> 8, ((int)BaseColor & 0xFF0000) >> 16);
			}
		}

		/// <summary>
		/// Maps indices 0 through 19 to fixed colors held in Derived; 20 and every other value give
		/// TUIColor.Empty.
		/// </summary>
		private static TUIColor ColorToRgb(long SysColor)
		{
			switch (SysColor)
			{
				case 0:
					return Derived.SubSource;
				case 1:
					return Derived.TheGuid2;
				case 2:
					return Derived.Whitespace;
				case 3:
					return Derived.IsBsonDocument;
				case 4:
					return Derived.ArrayItemCount;
				case 5:
					return Derived.PaddingRight;
				case 6:
					return Derived.EqualValidator;
				case 7:
					return Derived.HasDynamic;
				case 8:
					return Derived.MsgTypeId;
				case 9:
					return Derived.ShowWarnings;
				case 10:
					return Derived.BinaryNull;
				case 11:
					return Derived.StringA;
				case 12:
					return Derived.FallbackValue;
				case 13:
					return Derived.UpdateObject;
				case 14:
					return Derived.AccountKey;
				case 15:
					return Derived.LastCallToGo;
				case 16:
					return Derived.SASToken;
				case 17:
					return Derived.IsPassive;
				case 18:
					return Derived.Radius;
				case 19:
					return Derived.InnerScheduler;
				case 20:
					return TUIColor.Empty;
			}
			return TUIColor.Empty;
		}

		/// <summary>
		/// Adds a signed amount and clamps to 0..255: 200 plus 100 gives 255, and 30 minus 50 gives
		/// 0.
		/// </summary>
		private static int AdjustColor(int baseVal, int add)
		{
			int ret = baseVal + add;
			if (ret < 0) ret = 0;
			if (ret > 0xFF) ret = 0xFF;
			return ret;
		}

		/// <summary>
		/// Adds the same signed amount to R, G and B and keeps alpha; a positive amount lightens
		/// and a negative one darkens, each channel clamped separately.
		/// </summary>
		private static TUIColor BrightnessDecrease(TUIColor c, int ColorTransformVal)
		{
			return TUIColor.FromArgb(c.A,
				AdjustColor(c.R, ColorTransformVal),
				AdjustColor(c.G, ColorTransformVal),
				AdjustColor(c.B, ColorTransformVal));
		}

		private static TUIColor AddToColor(TUIColor c, int addR, int addG, int addB)
		{
			return TUIColor.FromArgb(c.A,
				AdjustColor(c.R, addR),
				AdjustColor(c.G, addG),
				AdjustColor(c.B, addB));
		}

		/// <summary>
		/// Multiplies, truncates toward zero and clamps to 0..255; 200 times 0.6 gives 120.
		/// </summary>
		private static int MakeByte(int baseVal, double percentile)
		{
			int ret = (int)(baseVal * percentile);
			if (ret < 0) return 0;
			if (ret > 0xFF) return 0xFF;
			return ret;
		}

		/// <summary>
		/// Scales each channel toward black: factor 0.6 on (200,100,50) gives (120,60,30).
		/// </summary>
		private static TUIColor CompositeColorOver(TUIColor c, double percentile)
		{
			return TUIColor.FromArgb(c.A, MakeByte(c.R, percentile), MakeByte(c.G, percentile), MakeByte(c.B, percentile));
		}

		/// <summary>
		/// Scales each channel's distance from white instead, so it lightens: factor 0.6 on R=200
		/// gives 255 minus (int)(55*0.6)=33, which is 222.
		/// </summary>
		private static TUIColor CompositeColorUnder(TUIColor c, double percentile)
		{
			return TUIColor.FromArgb(c.A, 255 - MakeByte(255 - c.R, percentile), 255 - MakeByte(255 - c.G, percentile), 255 - MakeByte(255 - c.B, percentile));
		}

		/// <summary>
		/// Each nested lookup calls NumberToColor with Depth+1; past 20 it returns Empty, which
		/// stops cycles such as a fillColor option holding 0x100000F0 that would re-enter the 0xF0
		/// case indefinitely.
		/// </summary>
		private static TUIColor FromSystemColor(ExcelFile Workbook, TShapeProperties InitialShape, long BaseColor, int Depth)
		{
			if (Depth > 20) return TUIColor.Empty;

			//Base system color
			if (BaseColor <= 20) return ColorToRgb(BaseColor);

			//Take base system color
			TUIColor ret = TUIColor.Empty;
			// The low byte acts as a base index only when it is 20 or less; for the 0xF0 to 0xFF
			// cases below it is larger, so ret stays Empty until a case sets it.
			long SchemeValueIndex = BaseColor & 0xFF;
			if (SchemeValueIndex <= 20) ret = ColorToRgb(SchemeValueIndex);

			//Special flags
			if ((BaseColor & 0x8000) != 0)
				ret = Colors.Gray;

			// Bits 16 to 23 are the transform amount, used raw for brightness and threshold and
			// divided by 255 for the scaling modes.
			int ColorTransformVal = (int)((BaseColor & 0x00FF0000) >> 16); //Will convert it to double later.
			bool IsNull;
			// These cases replace any base or gray color with a color read from the shape's own
			// options, decoded with that option's opacity and DefaultBlack set.
			switch (BaseColor & 0xFF)
			{
				case 0xF0:
					ret = NumberToColor(Workbook, InitialShape, (uint)InitialShape.ShapeOptions.AsLong(TShapeOption.fillColor, 0), InitialShape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsNull, Depth + 1);
					break;

				case 0xF1:
					{
						// When this AsBool call on fNoLineDrawDash returns false the fill color is
						// used, otherwise the line color with a 0x808080 default.
						if (!InitialShape.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
							ret = NumberToColor(Workbook, InitialShape, (uint)InitialShape.ShapeOptions.AsLong(TShapeOption.fillColor, 0), InitialShape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsNull, Depth + 1);
						else
							ret = NumberToColor(Workbook, InitialShape, (uint)InitialShape.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), InitialShape.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out IsNull, Depth + 1);
					break;
					}

				case 0xF2:
					ret = NumberToColor(Workbook, InitialShape, (uint)InitialShape.ShapeOptions.AsLong(TShapeOption.lineColor, 0), InitialShape.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out IsNull, Depth + 1);
					break;

				case 0xF3:
					ret = NumberToColor(Workbook, InitialShape, (uint)InitialShape.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), InitialShape.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsNull, Depth + 1);
					break;

				case 0xF5:
					ret = NumberToColor(Workbook, InitialShape, (uint)InitialShape.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), InitialShape.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out IsNull, Depth + 1);
					break;

				case 0xF6:
					// Unlike the other cases, the line back color is decoded with opacity fixed at
					// 1.
					ret = NumberToColor(Workbook, InitialShape, (uint)InitialShape.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out IsNull, Depth + 1);
					break;

				case 0xF7:
					ret = NumberToColor(Workbook, InitialShape, (uint)InitialShape.ShapeOptions.AsLong(TShapeOption.fillColor, 0), InitialShape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsNull, Depth + 1);
					break;

				case 0xFF:
					// Builds RGB from bytes 1, 2 and 3 of the value, so the green channel comes
					// from the same byte that is read as ColorTransformVal.
					ret = TUIColor.FromArgb((int)((BaseColor & 0xFF00) >> 8), (int)((BaseColor & 0x00FF0000) >> 16), (int)((BaseColor & 0xFF000000) >> 24));
					break;
			}

			//Transform.
			double ColorTransf = (ColorTransformVal / 255d);

			// Bits 8 to 11 pick a transform; 0 and any value not listed leave the color unchanged.
			switch (BaseColor & 0x0F00)
			{
				case 0x0100:
					// For example an amount of 0x80 gives a factor of about 0.502, roughly halving
					// each channel.
					ret = CompositeColorOver(ret, ColorTransf);
					break;
				case 0x0200:
					ret = CompositeColorUnder(ret, ColorTransf);
					break;
				case 0x0300:
					ret = BrightnessDecrease(ret, ColorTransformVal); //Brightness increase
					break;
				case 0x0400:
					ret = BrightnessDecrease(ret, -ColorTransformVal); //Brightness decrease
					break;
				case 0x0500:
					// Mode 0x0500 takes the base color from a gray of the transform amount; the
					// result is clamped at 0 per channel and rebuilt without the original alpha.
					ret = AddToColor(TUIColor.FromArgb(ColorTransformVal, ColorTransformVal, ColorTransformVal), -ret.R, -ret.G, -ret.B);
					break;
				case 0x0600:
					// Threshold: each channel becomes 0 below the amount and 255 otherwise, so
					// amount 128 turns (100,200,128) into (0,255,255).
					int r = ret.R < ColorTransformVal ? 0 : 255;
					int g = ret.G < ColorTransformVal ? 0 : 255;
					int b = ret.B < ColorTransformVal ? 0 : 255;
					ret = TUIColor.FromArgb(ret.A, r, g, b);
					break;
			}
			// XOR with 128 flips the top bit of each channel, so 200 becomes 72 and 50 becomes
			// 178; the original alpha is not passed on.
			if ((BaseColor & 0x4000) != 0)
			{
				ret = TUIColor.FromArgb(ret.R ^ 128, ret.G ^ 128, ret.B ^ 128); //negative
			}
			// Applied after the XOR step, so with both flags set 200 goes to 72 and then to 183.
			if ((BaseColor & 0x2000) != 0)
			{
				ret = TUIColor.FromArgb(255 - ret.R, 255 - ret.G, 255 - ret.B); //Invert
			}

			return ret;
		}

		/// <summary>
		/// True when Observable.LineBottom is Consumable, or when Flag is false.
		/// </summary>
		protected bool OnRowChanging(bool Flag)
		{
			return Observable.LineBottom == BehaviorSpec.Consumable || !Flag;
		}

		/// <summary>
		/// Mirrors a blend of n stops into 2n-1 stops around delta: the first half places reversed
		/// stops at (1-p)*delta, the second at delta+p*(1-delta). With stops (0,c0),(1,c1) and
		/// delta 0.5 the result is c1 at 0, c0 at 0.5, c1 at 1; the middle slot is written twice
		/// with the same position. An empty blend would request a size of -1.
		/// </summary>
		private static TUIColorBlend GetSimetrical(TUIColorBlend baseColorBlend, double delta)
		{
			int count = baseColorBlend.Count;
			TUIColorBlend ret = new TUIColorBlend(count * 2 - 1);
			for (int i = 0; i < count; i++)
			{
				ret[i] = new TUIGradientStop((1 - baseColorBlend[count - i - 1].Position) * delta, baseColorBlend[count - 1 - i].Color);
				ret[count * 2 - 2 - i] = new TUIGradientStop(delta + baseColorBlend[count - i - 1].Position * (1 - delta), baseColorBlend[count - 1 - i].Color);
			}

			return ret;
		}

		private static TUIColorBlend ModifyColorsFromString(ExcelFile Workbook, TShapeProperties Shape, Byte[] colorVals, double Opacity, double BackOpacity, Byte[] ApplyAlpha, double FocusPos, bool ColorsInverted, TUIColor Start, TUIColor End)
		{
			// Data is a 6-byte header followed by 8-byte records, one per stop; 22 bytes give 2
			// stops, and trailing bytes short of a full record are ignored.
			int stops = (colorVals.Length - 6) / 8;

			TUIColorBlend blend = new TUIColorBlend(stops);
			int ip = 6;
			for (int k = 0; k < stops; k++)
			{
				bool IsNull;
				double Pos;
				// Without a per-stop alpha list of matching length, alpha runs linearly from
				// BackOpacity at the first record to Opacity at the last.
				if (ApplyAlpha == null || ApplyAlpha.Length != stops)
				{
					Pos = BackOpacity + (Opacity - BackOpacity) * k / (stops - 1);
				}
				else
				{
					Pos = ApplyAlpha[k] / 255d;
				}

				// The first four bytes of each record are the packed color, and Pos is passed as
				// its opacity, so it becomes the stop's alpha.
				TUIColor Color = NumberToColor(Workbook, Shape, (UInt32)BitConverter.ToUInt32(colorVals, ip), Pos, true, out IsNull, 0);
				// Reads the 16-bit value at record bytes 5 and 6 and flips it: 128 gives 0.5, and
				// 256 gives 0.
				double SortPos = 1 - BitConverter.ToUInt16(colorVals, ip+5) / 256d;

				// Records are stored back to front, pairing with the flipped positions so the
				// first record ends near position 1.
				blend[stops - 1 - k] = new TUIGradientStop(SortPos, Color);

				ip += 8;
			}

			// Callers pass EndingColor as Start and StartingColor as End.
			blend.EnsureMinimumAndMaximum(Start, End);

			if (ColorsInverted)
				blend.InvertColorBlend();

			// Only a focus strictly between 0 and 1 mirrors the blend around that point.
			if (FocusPos > 0 && FocusPos < 1)
				blend = GetSimetrical(blend, FocusPos);
			return blend;
		}

		/// <summary>
		/// Builds the gradient brush for fill types 4 to 8, returning null when the fill rectangle
		/// is empty.
		/// </summary>
		internal static TUIBrush SimpleComment(ExcelFile Workbook, TShapeProperties Shape, TUIRectangle DstBounds, TFillType FillMode)
		{
			TUIRectangle fillBounds = DstBounds;
			// When this AsBool call returns true the fill rectangle comes from the fillRect
			// options instead of DstBounds; missing options default to 0, giving an empty
			// rectangle and a null brush.
			if (Shape.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
				fillBounds = TUIRectangle.FromLTRB(
					Shape.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
					Shape.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
					Shape.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
					Shape.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));

			if (fillBounds.Width <= 0 || fillBounds.Height <= 0) return null;

			bool IsNull;
			double Opacity = Shape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor StartingColor = NumberToColor(Workbook, Shape, Shape.ShapeOptions.ScriptEngine(TShapeOption.fillColor, 0xFFFFFFFF), Opacity, true, out IsNull, 0);
			double BackOpacity = Shape.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
			TUIColor EndingColor = NumberToColor(Workbook, Shape, Shape.ShapeOptions.ScriptEngine(TShapeOption.fillBackColor, 0xFFFFFFFF), BackOpacity, true, out IsNull, 0);

			// The loops bring the angle into the open range -360..360, so 450 becomes 90 and -400
			// becomes -40.
			double Angle = Shape.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
			while (Angle <= -360) Angle += 360;
			while (Angle >= 360) Angle -= 360;

			#region Proccess Foc
			// Focus is clamped to -100..100; a negative value gets 100 added and inverts the
			// colors, then Focus becomes 1-Focus/100. So 50 gives 0.5, -30 gives 0.3 inverted, and
			// 0 gives 1, which is reset to 0 with the inversion toggled; -100 ends at 0 and not
			// inverted.
			double Focus = Shape.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
			bool ColorsInverted = false;
			if (Focus < -100)
			{
				Focus = -100;
			}
			if (Focus > 100)
			{
				Focus = 100;
			}
			if (Focus < 0)
			{
				Focus += 100;
				ColorsInverted = true;
			}
			Focus = 1 - Focus / 100;
			if (Focus == 1)
			{
				Focus = 0;
				ColorsInverted = !ColorsInverted;
			}
			// Negative angles shift by 180 into -180..180, and the inversion toggles only when the
			// focus lies strictly between 0 and 1.
			if (Angle < 0)
			{
				Angle += 180;

				if (Focus > 0 && Focus < 1)
				{
					ColorsInverted = !ColorsInverted;
				}
			}
			// Swapping opacity together with color keeps each color's alpha attached to it in the
			// interpolated blend as well.
			if (ColorsInverted) SwapColors(ref Opacity, ref StartingColor, ref BackOpacity, ref EndingColor);


			#endregion

			Byte[] ColorVals = Shape.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			Byte[] ApplyAlpha = Shape.ShapeOptions.GetGradientStopAlpha();

			bool Simmetrical = true;

			switch (FillMode)
			{
				// The center point is computed from DstBounds even when fillBounds came from the
				// fillRect options.
				case TFillType.ShadeCenter:
					{
						TUIPathGradientBrush ret=TUIPathGradientBrush.NormalIf3(fillBounds);
						ret.CenterColor = StartingColor;
						ret.SurroundColor = EndingColor;
						double XToCenter = Shape.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
						double YToCenter = Shape.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
						// The fill-to fractions scale the width and height, so 0.5 puts the center
						// in the middle.
						ret.CenterPoint = new TPointF(DstBounds.Left + XToCenter * DstBounds.Width, DstBounds.Top + YToCenter * DstBounds.Height);
						if (ColorVals != null && ColorVals.Length > 0)
							ret.InterpolationColors = ModifyColorsFromString(Workbook, Shape, ColorVals, Opacity, BackOpacity, ApplyAlpha, Focus, ColorsInverted, EndingColor, StartingColor);
						else
						{
							// Path brushes receive 1-Focus, while the linear brush below receives
							// Focus itself.
							ret.SetSigmaBellShape(1 - Focus);
						}

						return ret;
					}
				// Same as the centered shade but the center point is left to
				// TUIPathGradientBrush.NormalIf3.
				case TFillType.ShadeShape:
					{
						TUIPathGradientBrush ret = TUIPathGradientBrush.NormalIf3(fillBounds);
						ret.CenterColor = StartingColor;
						ret.SurroundColor = EndingColor;
						if (ColorVals != null && ColorVals.Length > 0)
							ret.InterpolationColors = ModifyColorsFromString(Workbook, Shape, ColorVals, Opacity, BackOpacity, ApplyAlpha, Focus, ColorsInverted, EndingColor, StartingColor);
						else
						{
							ret.SetSigmaBellShape(1 - Focus);
						}

						return ret;
					}

				default:
					{
						// Handles every other fill type; an angle of 0 becomes -90 and 90 becomes
						// -180 before being passed on.
						TUILinearGradientBrush ret = TUILinearGradientBrush.Create(fillBounds, StartingColor, EndingColor, -Angle - 90, Simmetrical);

						if (ColorVals != null && ColorVals.Length != 0)
							ret.InterpolationColors = ModifyColorsFromString(Workbook, Shape, ColorVals, Opacity, BackOpacity, ApplyAlpha, Focus, ColorsInverted, EndingColor, StartingColor);
						else
							ret.SetSigmaBellShape(Focus);

						return ret;
					}
			}
		}

		/// <summary>
		/// Exchanges both the colors and their opacities so each pair stays matched.
		/// </summary>
		private static void SwapColors(ref double Opacity1, ref TUIColor Color1, ref double Opacity2, ref TUIColor Color2)
		{
			TUIColor tmpColor = Color1;
			Color1 = Color2;
			Color2 = tmpColor;
			double tmpOpacity = Opacity2;
			Opacity2 = Opacity1;
			Opacity1 = tmpOpacity;
		}

		/// <summary>
		/// Uses the stored workbook, shape and ShapeOpacity value.
		/// </summary>
		internal TUIImage IsStale(TFillType FillMode, out TUIImageAttributes Attributes, out double Width, out double Height)
		{
			return Test2x3(MaxAgeToken, ProcID, FillMode, out Attributes, out Width, out Height, DefaultDebug);
		}

		/// <summary>
		/// Returns null when Shape.Process1 yields no stream; otherwise the stream is disposed on
		/// exit from the using block and the loaded image is the caller's to dispose.
		/// </summary>
		internal static TUIImage Test2x3(ExcelFile Workbook, TShapeProperties Shape, TFillType FillMode, out TUIImageAttributes attributes, out double Width, out double Height, double ShapeOpacity)
		{
			using (Stream fs = Shape.Process1(Workbook, FillMode, out attributes, out Width, out Height))
			{
				if (fs == null)
				{
					return null;
				}

				TUIImage i = TUIImage.FromStream(fs);
				// The reported size is multiplied by ShapeOpacity; if either side is then 0, the
				// image's own size in points replaces both.
				Height = Height*ShapeOpacity;
				Width = Width*ShapeOpacity;

				if (Width == 0 || Height == 0)
				{
					Width = i.WidthInPoints;
					Height = i.HeightInPoints;
				}

				double Opacity = Shape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);

				// Pattern fills recolor the image with the back and fore fill colors, both using
				// the fill opacity; other modes only add transparency when opacity is below 1.
				if (FillMode == TFillType.Pattern)
				{
					bool IsNull;
					TUIColor BkColor = NumberToColor(Workbook, Shape, Shape.ShapeOptions.ScriptEngine(TShapeOption.fillBackColor, 0xFFFFFFFF), Opacity, true, out IsNull, 0);
					TUIColor PatColor = NumberToColor(Workbook, Shape, Shape.ShapeOptions.ScriptEngine(TShapeOption.fillColor, 0xFFFFFFFF), Opacity, true, out IsNull, 0);

					TUIImageAttributes.ColorImage(ref attributes, BkColor, PatColor);
				}
				else
				{
					if (Opacity < 1)
						TUIImageAttributes.MakeTransparent(ref attributes, Opacity);
				}
				return i;
			}
		}


		/// <summary>
		/// The finally block disposes the loaded image and attributes after the brush is made from
		/// the merged image, and the merged image is disposed on leaving its using block, so the
		/// brush is created before any of them is released.
		/// </summary>
		internal static TUIBrush VerifyMatches(SC_ACTION_TYPE EffectiveRenderMode, ExcelFile Workbook, TShapeProperties Shape, TFillType FillMode, TUIRectangle DstBounds, double ShapeOpacity)
		{
			TUIImage i = null;

			TUIImageAttributes attributes = null;
			try
			{
				double Width;
				double Height;
				i = Test2x3(Workbook, Shape, FillMode, out attributes, out Width, out Height, ShapeOpacity);
				if (i == null) return null;

				using (TUIImage MergedImage = i.AddOverrides(attributes))
				{
					double[] localScale = NoPrefix(FillMode, ref DstBounds, ShapeOpacity, MergedImage);
					return TUITextureBrush.Create(MergedImage, localScale, EffectiveRenderMode.TextSpecBasics());
				}
			}
			finally 
			{
				if (i != null) i.Dispose();
				if (attributes != null) attributes.Dispose();
			}
		}

		/// <summary>
		/// Returns six values: indices 0 and 3 are x and y scale, 4 and 5 the bounds' left and top,
		/// and 1 and 2 stay 0. A picture of 100x50 in bounds of 200x100 scales by 2 and 2; a
		/// picture with a zero size falls back to 1, and other fill modes use ShapeOpacity.
		/// DstBounds is not changed here.
		/// </summary>
		public static double[] NoPrefix(TFillType FillMode, ref TUIRectangle DstBounds, double ShapeOpacity, TUIImage UserImage)
		{
			double[] localScale = new double[6];
			localScale[4] = DstBounds.Left;
			localScale[5] = DstBounds.Top;
			if (FillMode == TFillType.Picture && UserImage.Width > 0 && UserImage.Height > 0 && DstBounds.Height > 0 && DstBounds.Width > 0)
			{
				localScale[0] = (double)DstBounds.Width / UserImage.Width;
				localScale[3] = (double)DstBounds.Height / UserImage.Height;
			}
			else if (FillMode != TFillType.Picture)
			{
				localScale[0] = ShapeOpacity;
				localScale[3] = ShapeOpacity;
			}
			else
			{
				localScale[0] = 1;
				localScale[3] = 1;
			}

			return localScale;
		}

		/// <summary>
		/// Solid brush from the fill color, optionally replaced by a shadow color and lightened or
		/// darkened by PatternType.
		/// </summary>
		internal static TUIBrush Branch(ExcelFile Workbook, TShapeProperties Shape, OrderDTO Ref, AnyPattern PatternType)
		{
			double Opacity = Shape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			bool IsNull;
			TUIColor Color = NumberToColor(Workbook, Shape, Shape.ShapeOptions.ScriptEngine(TShapeOption.fillColor, 0xFFFFFFFF), Opacity, true, out IsNull, 0);

			// A fill color decoded with IsNull set drops the brush unless LineBottom is
			// GroupLocked.
			if (!(Ref.LineBottom == BehaviorSpec.GroupLocked) && IsNull) return null;

			// Outside Consumable the color is replaced by shadowColor when StartPos is at most 1,
			// otherwise by shadowColor2, with shadow opacity; IsNull here drops the brush in every
			// case.
			if (Ref.LineBottom != BehaviorSpec.Consumable)
			{
				TShapeOption ColorType = Ref.StartPos <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowColor2;
				Color = NumberToColor(Workbook, Shape, (uint)Shape.ShapeOptions.AsLong(ColorType, 0x808080), Shape.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsNull, 0);
				if (IsNull) return null;
			}

			// LocalId gives no brush; Under lightens more at 0.6 than at 0.8, Over darkens more at
			// 0.6; Tagger and unlisted values keep the color.
			switch (PatternType)
			{
				case AnyPattern.LocalId:
					return null;
				case AnyPattern.EndOffset:
					Color = CompositeColorUnder(Color, 0.6);
					break;
				case AnyPattern.Adapter:
					Color = CompositeColorUnder(Color, 0.8);
					break;
				case AnyPattern.Substitution:
					Color = CompositeColorOver(Color, 0.6);
					break;
				case AnyPattern.EntityFactory:
					Color = CompositeColorOver(Color, 0.8);
					break;
				case AnyPattern.Tagger:
					break;
			}

			return TUISolidBrush.Create(Color);
		}

		/// <summary>
		/// Chains through LoadDefinition(false) and ParseNumber(false, Tagger) into BinaryOperator
		/// with the stored fields.
		/// </summary>
		internal TUIBrush BuildUp()
		{
			return LoadDefinition(false);
		}

		internal TUIBrush LoadDefinition(bool ApplyAlphaProps)
		{
			return ParseNumber(ApplyAlphaProps, AnyPattern.Tagger);
		}

		internal TUIBrush ParseNumber(bool UseFillColor, AnyPattern PatternType)
		{
			return BinaryOperator(ResponseBytes, MaxAgeToken, OnStage, ProcID, Observable, DefaultDebug, UseFillColor, PatternType);
		}

		protected static TUIBrush BinaryOperator(SC_ACTION_TYPE RenderType, ExcelFile Workbook, TUIRectangle Bounds, TShapeProperties Shape, OrderDTO Ref, double ShapeOpacity, bool UseFillColor, AnyPattern PatternType)
		{
            if (Shape.ShapeOptions == null) return null;

            // For Consumable, or CorPublish without UseFillColor, this AsBool call with default
            // !UseFillColor must return true or no brush is made.
            if (Ref.LineBottom == BehaviorSpec.Consumable || (Ref.LineBottom == BehaviorSpec.CorPublish && !UseFillColor))
            {
                if (!Shape.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !UseFillColor, 4)) 
                    return null;
            }

            if (Ref.LineBottom == BehaviorSpec.Consumable)
			{
				int fillType = Shape.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
				// Fill types outside 1 to 8, and every LineBottom other than Consumable, fall
				// through to the solid brush.
				if (fillType >= 1 && fillType <= 3) //image based fills
				{
					return VerifyMatches(RenderType, Workbook, Shape, (TFillType)fillType, Bounds, ShapeOpacity);
				}
				else if (fillType >= 4 && fillType <= 8) //gradient fills
				{ 
					return SimpleComment(Workbook, Shape, Bounds, (TFillType)fillType);
				}
			}
			return Branch(Workbook, Shape, Ref, PatternType);
		}

		#region Drawing fills
		/// <summary>
		/// Builds a brush from a TFillStyle object; NoFill, null styles and unlisted style types
		/// give null.
		/// </summary>
		public static TUIBrush DoRegistration(TUIRectangle DstBounds, SC_ACTION_TYPE ObjRenderType, ExcelFile Workbook, TFillStyle FillStyle, double ShapeOpacity)
		{ 
			if (FillStyle == null) return null;

			TFillStyleType fillType = FillStyle.FillStyleType;
			switch (fillType)
			{
				case TFillStyleType.NoFill:
					return null;
				case TFillStyleType.Solid:
				{
					TSolidFill f = (TSolidFill)FillStyle;
					return TUISolidBrush.Create(f.Color.ToColor(Workbook));
				}
				case TFillStyleType.Gradient:
				{
					TGradientFill gf = (TGradientFill)FillStyle;
					TDrawingLinearGradient gradLin = gf.GradientDef as TDrawingLinearGradient;
					TDrawingGradientStop[] Stops = gf.GradientStops;
					// A gradient without stops gives no brush.
					if (Stops == null || Stops.Length < 1) return null;

					if (gradLin != null)
					{
						// The first and last stops become the end colors; interpolation colors are
						// set only when there are more than two stops.
						TUIColor start = Stops[0].Color.ToColor(Workbook);
						TUIColor end = Stops[Stops.Length - 1].Color.ToColor(Workbook);

						TUILinearGradientBrush ret = TUILinearGradientBrush.Create(DstBounds, start, end, gradLin.Angle, gf.RotateWithShape);
						if (Stops.Length > 2)
							ret.InterpolationColors = GetColorBlend(Stops, Workbook, false);
						return ret;
					}
					else
					{
						// Any non-linear gradient definition becomes a path brush with the stop
						// order reversed.
						TUIPathGradientBrush ret = TUIPathGradientBrush.NormalIf3(DstBounds);
						ret.InterpolationColors = GetColorBlend(Stops, Workbook, true);
						return ret;
					}
				}
				case TFillStyleType.Blip:
				{
					// The image is disposed on leaving the using block, after the texture brush
					// has been created from it.
					using (TUIImage img = GetPictureFromFile(((TBlipFill)FillStyle).Blip.PictureData))
					{
						if (img == null) return null;
						TFillType FillMode = TFillType.Picture;

						return TUITextureBrush.Create(img, NoPrefix(FillMode, ref DstBounds, ShapeOpacity, img), ObjRenderType.TextSpecBasics());
					}
				}
				case TFillStyleType.Pattern:
				{
					TPatternFill pf = (TPatternFill)FillStyle;
					TUIHatchStyle hs = GetTUIHatchStyle(pf.Pattern);
					TUIColor FgColor = pf.FgColor.ToColor(Workbook);
					TUIColor BgColor = pf.BgColor.ToColor(Workbook);
					return TUIHatchBrush.Create(hs, FgColor, BgColor);
				}
			}

			return null;
		}

		/// <summary>
		/// The memory stream is disposed once TUIImage.FromStream returns.
		/// </summary>
		private static TUIImage GetPictureFromFile(byte[] RawImage)
		{
			if (RawImage == null) return null;

			using (MemoryStream ms = new MemoryStream(RawImage))
			{
				return TUIImage.FromStream(ms);
			}

		}

		/// <summary>
		/// Several patterns share a hatch style, for example dnDiag and dkDnDiag; unlisted patterns
		/// give Percent90.
		/// </summary>
		private static TUIHatchStyle GetTUIHatchStyle(TDrawingPattern Pattern)
		{
			switch (Pattern)
			{
				case TDrawingPattern.pct5:
					return TUIHatchStyle.Percent05;
				case TDrawingPattern.pct10:
					return TUIHatchStyle.Percent10;
				case TDrawingPattern.pct20:
					return TUIHatchStyle.Percent20;
				case TDrawingPattern.pct25:
					return TUIHatchStyle.Percent25;
				case TDrawingPattern.pct30:
					return TUIHatchStyle.Percent30;
				case TDrawingPattern.pct40:
					return TUIHatchStyle.Percent40;
				case TDrawingPattern.pct50:
					return TUIHatchStyle.Percent50;
				case TDrawingPattern.pct60:
					return TUIHatchStyle.Percent60;
				case TDrawingPattern.pct70:
					return TUIHatchStyle.Percent70;
				case TDrawingPattern.pct75:
					return TUIHatchStyle.Percent75;
				case TDrawingPattern.pct80:
					return TUIHatchStyle.Percent80;
				case TDrawingPattern.pct90:
					return TUIHatchStyle.Percent90;
				case TDrawingPattern.horz:
					return TUIHatchStyle.Horizontal;
				case TDrawingPattern.vert:
					return TUIHatchStyle.Vertical;
				case TDrawingPattern.ltHorz:
					return TUIHatchStyle.LightHorizontal;
				case TDrawingPattern.ltVert:
					return TUIHatchStyle.LightVertical;
				case TDrawingPattern.dkHorz:
					return TUIHatchStyle.DarkHorizontal;
				case TDrawingPattern.dkVert:
					return TUIHatchStyle.DarkVertical;
				case TDrawingPattern.narHorz:
					return TUIHatchStyle.NarrowHorizontal;
				case TDrawingPattern.narVert:
					return TUIHatchStyle.NarrowVertical;
				case TDrawingPattern.dashHorz:
					return TUIHatchStyle.DashedHorizontal;
				case TDrawingPattern.dashVert:
					return TUIHatchStyle.DashedVertical;
				case TDrawingPattern.cross:
					return TUIHatchStyle.Cross;
				case TDrawingPattern.dnDiag:
					return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.upDiag:
					return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.ltDnDiag:
					return TUIHatchStyle.LightDownwardDiagonal;
				case TDrawingPattern.ltUpDiag:
					return TUIHatchStyle.LightUpwardDiagonal;
				case TDrawingPattern.dkDnDiag:
					return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.dkUpDiag:
					return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.wdDnDiag:
					return TUIHatchStyle.WideDownwardDiagonal;
				case TDrawingPattern.wdUpDiag:
					return TUIHatchStyle.WideUpwardDiagonal;
				case TDrawingPattern.dashDnDiag:
					return TUIHatchStyle.DashedDownwardDiagonal;
				case TDrawingPattern.dashUpDiag:
					return TUIHatchStyle.DashedUpwardDiagonal;
				case TDrawingPattern.diagCross:
					return TUIHatchStyle.DiagonalCross;
				case TDrawingPattern.smCheck:
					return TUIHatchStyle.SmallCheckerBoard;
				case TDrawingPattern.lgCheck:
					return TUIHatchStyle.LargeCheckerBoard;
				case TDrawingPattern.smGrid:
					return TUIHatchStyle.SmallGrid;
				case TDrawingPattern.lgGrid:
					return TUIHatchStyle.SmallGrid;
				case TDrawingPattern.dotGrid:
					return TUIHatchStyle.DottedGrid;
				case TDrawingPattern.smConfetti:
					return TUIHatchStyle.SmallConfetti;
				case TDrawingPattern.lgConfetti:
					return TUIHatchStyle.LargeConfetti;
				case TDrawingPattern.horzBrick:
					return TUIHatchStyle.HorizontalBrick;
				case TDrawingPattern.diagBrick:
					return TUIHatchStyle.DiagonalBrick;
				case TDrawingPattern.solidDmnd:
					return TUIHatchStyle.SolidDiamond;
				case TDrawingPattern.openDmnd:
					return TUIHatchStyle.OutlinedDiamond;
				case TDrawingPattern.dotDmnd:
					return TUIHatchStyle.DottedDiamond;
				case TDrawingPattern.plaid:
					return TUIHatchStyle.Plaid;
				case TDrawingPattern.sphere:
					return TUIHatchStyle.Sphere;
				case TDrawingPattern.weave:
					return TUIHatchStyle.Weave;
				case TDrawingPattern.divot:
					return TUIHatchStyle.Divot;
				case TDrawingPattern.shingle:
					return TUIHatchStyle.Shingle;
				case TDrawingPattern.wave:
					return TUIHatchStyle.Wave;
				case TDrawingPattern.trellis:
					return TUIHatchStyle.Trellis;
				case TDrawingPattern.zigZag:
					return TUIHatchStyle.ZigZag;

				default:
					return TUIHatchStyle.Percent90;
			}
		}

		/// <summary>
		/// With returnInvert, positions become 1-p and the order is reversed so they stay
		/// ascending: stops at 0, 0.3, 1 become 0, 0.7, 1, carrying the colors of the stops
		/// originally at 1, 0.3 and 0.
		/// </summary>
		private static TUIColorBlend GetColorBlend(TDrawingGradientStop[] BaseStops, ExcelFile Workbook, bool returnInvert)
		{
			TUIColorBlend ret = new TUIColorBlend(BaseStops.Length);
			for (int i = 0; i < BaseStops.Length; i++)
			{
				double pos = returnInvert ? 1 - BaseStops[i].Position : BaseStops[i].Position;
				int rIndex = returnInvert ? BaseStops.Length - i - 1 : i;
				ret[rIndex] = new TUIGradientStop(pos, BaseStops[i].Color.ToColor(Workbook));
			}

			return ret;
		}
		#endregion

		/// <summary>
		/// Chains through OnLoggedIn(true) into InitLookup with the stored workbook, shape and Ref.
		/// </summary>
		internal TUIPen BindWhere()
		{
			return OnLoggedIn(true);
		}

		internal TUIPen OnLoggedIn(bool DefaultHasLine)
		{
			return InitLookup(MaxAgeToken, ProcID, Observable, DefaultHasLine);
		}

		internal static TUIPen InitLookup(ExcelFile Workbook, TShapeProperties Shape, OrderDTO Ref, bool DefaultHasLine)
		{
			// The line color is read before the visibility check, so it is fetched even when no
			// pen results.
			UInt32 Color = (uint)Shape.ShapeOptions.ScriptEngine(TShapeOption.lineColor, 0xFF000000);
			// Unless LineBottom is GroupLocked, a false result from this AsBool call, with
			// DefaultHasLine as its default, means no pen.
			if (!(Ref.LineBottom == BehaviorSpec.GroupLocked) && !Shape.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, DefaultHasLine, 3)) return null;

			// The default of 9525 gives a 0.75 point pen after the division below.
			double lineWidth = Shape.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
			bool IsNull;
			// DefaultBlack is false here, so an out-of-range palette index gives black and never
			// sets IsNull.
			TUIColor c = NumberToColor(Workbook, Shape, Color, 1, false, out IsNull, 0);

			if (!(Ref.LineBottom == BehaviorSpec.GroupLocked) && IsNull) return null;

			// Same shadow substitution as Branch: shadowColor when StartPos is at most 1,
			// otherwise shadowColor2.
			if (Ref.LineBottom != BehaviorSpec.Consumable)
			{
				TShapeOption ColorType = Ref.StartPos <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowColor2;
				c = NumberToColor(Workbook, Shape, (uint)Shape.ShapeOptions.AsLong(ColorType, 0x808080), Shape.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsNull, 0);
				if (IsNull) return null;
			}

			TUIPen ret = TUIPen.Create(c, lineWidth / 12700d); //EMUs to points
			// If reading the dash setting throws, the pen is disposed before the exception is
			// rethrown, so it does not leak.
			try
			{
				ProjectedList lineStyle = Shape.ShapeOptions[TShapeOption.lineDashing];
				// Dashing applies only when DayEntryHTML is true; unlisted dash values keep the
				// pen's default style.
				if (lineStyle != null && lineStyle.DayEntryHTML)
				{
					switch ((TLineDashing)lineStyle.YadisLocation)
					{
						case TLineDashing.DashDotDotSys:
							ret.DashStyle = TUIDashStyle.DashDotDot;
							break;
						case TLineDashing.DashDotSys:
						case TLineDashing.DashDotGEL:
							ret.DashStyle = TUIDashStyle.DashDot;
							break;
						case TLineDashing.DashSys:
						case TLineDashing.DashGEL:
						case TLineDashing.LongDashGEL:
							ret.DashStyle = TUIDashStyle.Dash;
							break;
						case TLineDashing.DotSys:
						case TLineDashing.DotGEL:
							ret.DashStyle = TUIDashStyle.Dot;
							break;
						case TLineDashing.LongDashDotDotGEL:
							ret.DashStyle = TUIDashStyle.DashDotDot;
							break;
						case TLineDashing.LongDashDotGEL:
							ret.DashStyle = TUIDashStyle.DashDot;
							break;
					}
				}
			}
			catch
			{
				ret.Dispose();
				throw;
			}
			return ret; 
		}

		/// <summary>
		/// Mirrors Rect inside Bounds for each flip the shape has set, horizontal first.
		/// </summary>
		internal static void TestMinKey(ref TUIRectangle Rect, TUIRectangle Bounds, TShapeProperties Shape)
		{
			if (Shape.FlipH)
				FlipHInternal(ref Rect, ref Bounds);

			if (Shape.FlipV)
				FlipVInternal(ref Rect, ref Bounds);
		}

		private static void FlipHInternal(ref TUIRectangle Rect, ref TUIRectangle Bounds)
		{
			// With Bounds 0..100, X=10 and Width=20 give a new X of 70, keeping the same distance
			// from the opposite edge.
			Rect.X = Bounds.Right - (Rect.X - Bounds.Left) - Rect.Width;
		}

		private static void FlipVInternal(ref TUIRectangle Rect, ref TUIRectangle Bounds)
		{
			Rect.Y = Bounds.Bottom - (Rect.Y - Bounds.Top) - Rect.Height;
		}

		/// <summary>
		/// Mirrors each point in place across Bounds for the shape's flips.
		/// </summary>
		internal static void IsValidName(ref TPointF[] Points, TUIRectangle Bounds, TShapeProperties Shape)
		{
			if (Shape.FlipH)
				FlipPointsH(ref Points, Bounds);

			if (Shape.FlipV)
				MatchThis(ref Points, Bounds);
		}

		protected static void MatchThis(ref TPointF[] Points, TUIRectangle Bounds)
		{
			for (int i = 0; i < Points.Length; i++)
				Points[i].Y = Bounds.Bottom - (Points[i].Y - Bounds.Top);
		}

		private static void FlipPointsH(ref TPointF[] Points, TUIRectangle Bounds)
		{
			for (int i = 0; i < Points.Length; i++)
				Points[i].X = Bounds.Right - (Points[i].X - Bounds.Left);
		}

		/// <summary>
		/// Reads the shape type from the stored shape.
		/// </summary>
		public TShapeType ComboBox
		{
			get { return ProcID.ShapeType; }
		}
	}
	#endregion

}
