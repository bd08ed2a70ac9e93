/*
 * Turns shape drawing settings into rendering objects: solid, gradient, texture and hatch brushes,
 * line pens, and mirrored coordinates. Packed color values are decoded by GetColor and
 * GetRawColor, which dispatch on the high byte to direct RGB, a palette lookup or
 * GetModifiedColor, and GetModifiedColor can call back into GetColor to resolve references to
 * other colors of the same shape. An instance holds a workbook, shape properties, a rectangle, a
 * scale and mode data. DeleteAlice, CreateListener and BeforeRollback pass these to SetParameter,
 * which chooses image, gradient or solid fill; InlineInto and IsNegative pass them to SetValue2
 * for the pen. AsyncNewArray builds brushes from a separate fill style model without shape
 * options, and the static flip helpers mirror rectangles and point arrays inside a bounding box.
 */
#pragma warning disable 1591
#pragma warning disable 618
namespace FlexCel.Render
{
	using System;
	using System.IO;
	using FlexCel.Core;
	 

	/// <summary>
	/// Member Accessor class..
	/// </summary>
	internal class MemberAccessor
	{
		/// <summary>
		/// RenderSection calls AddNewJoin on this value to get the last argument of the texture
		/// brush.
		/// </summary>
		public FlexCel.Core.TypedArraySeq Basename;
		/// <summary>
		/// Workbook passed to every color lookup; its palette resolves palette-indexed colors.
		/// </summary>
		public FlexCel.Core.ExcelFile MouseDevice;
		/// <summary>
		/// Shape properties whose ShapeOptions supply the fill, line, shadow and image settings;
		/// ScanAndOrder also reads its ShapeType.
		/// </summary>
		public FlexCel.Core.TShapeProperties NullableRole;
		/// <summary>
		/// Its NormalCaret decides in SetParameter, TestObjectId and SetValue2 whether the fill or
		/// line is skipped and whether shadow colors replace the normal ones.
		/// </summary>
		public AddressOne Simple;
		/// <summary>
		/// Rectangle the fill covers: gradients are laid out over it, and texture matrices start at
		/// its top-left corner.
		/// </summary>
		public FlexCel.Core.TUIRectangle HiddenProperty;
		public FlexCel.Core.TClippingStyle ElementMap;
		/// <summary>
		/// Scale factor: it multiplies image sizes in ArrayMarshaler and becomes both texture
		/// scales for non-picture fills in LoadFullName.
		/// </summary>
		public double ProgramEnd;

		/// <summary>
		/// The arguments arrive in a different order from the field declarations: the double sixth
		/// argument becomes ProgramEnd and the clipping style, passed last, becomes ElementMap.
		/// </summary>
		public MemberAccessor(
			FlexCel.Core.TypedArraySeq UselessOption2,
			FlexCel.Core.ExcelFile Int32Property,
			FlexCel.Core.TShapeProperties UnsafeToken,
			AddressOne ModFlags,
			FlexCel.Core.TUIRectangle OrderOfLoading,
			double SharedSet,
			FlexCel.Core.TClippingStyle PrimaryKeySql
		)
		{
			this.Basename = UselessOption2;
			this.MouseDevice = Int32Property;
			this.NullableRole = UnsafeToken;
			this.Simple = ModFlags;
			this.HiddenProperty = OrderOfLoading;
			this.ProgramEnd = SharedSet;
			this.ElementMap = PrimaryKeySql;
		}

		/// <summary>Calculates the color considering the opacity too.</summary>
		private static TUIColor GetColor(FlexCel.Core.ExcelFile xls, FlexCel.Core.TShapeProperties shapeProps, uint colorValue, double opacity, bool isFill, out bool isAutomatic, int level)
		{
			// Resolves the packed value first and then applies opacity. The level argument counts
			// nested color references so that GetModifiedColor can stop deep chains.
			TUIColor result= GetRawColor(xls, shapeProps, colorValue, isFill, out isAutomatic, level);
			// An opacity of 1 or more keeps the raw color, including its own alpha. Below 1 the
			// alpha is replaced rather than combined: opacity 0.5 gives Math.Round(127.5), which
			// is 128.
			if (opacity < 1)
			{
				int alpha= (int)Math.Round(opacity * 255);
				return TUIColor.FromArgb(alpha, result.R, result.G, result.B);
			}
			else return result;

		}

		/// <summary>
		/// The high byte of colorValue picks how the value is read, tested in this order: bit 1
		/// means direct RGB, bit 8 a palette entry, bit 16 a modified color. If none of these bits
		/// is set, the low 24 bits are still read as RGB. A byte with several bits set takes the
		/// first match.
		/// </summary>
		private static TUIColor GetRawColor(FlexCel.Core.ExcelFile xls, FlexCel.Core.TShapeProperties shapeProps, uint colorValue, bool isFill, out bool isAutomatic, int level)
		{
			// isAutomatic becomes true only in the palette branch, and only for fills, so callers
			// that pass isFill false always get false back.
			isAutomatic = false;
			// ~0xFFFFFF clears the low 24 bits, so the shift leaves only the top byte, 0 to 255.
			// For example, 0x08000009 gives 8.
			int colorKind= (int)((colorValue & ~0xFFFFFF) >> 24);
			// The low, middle and high bytes of the 24-bit value become the three channel
			// arguments in that order; no alpha is taken from colorValue.
			if ((colorKind & 1) != 0) return TUIColor.FromArgb((int)(colorValue)&0xFF, (int)(colorValue & 0xFF00) >> 8, (int)(colorValue & 0xFF0000)>> 16);//RGB
			else if ((colorKind & 8) != 0)//pallete color.
			{
				// Palette entries are numbered from 1 after subtracting 7 from the low 16 bits. A
				// low word of 8 gives entry 1, and 7 or less gives 0 or a negative number, which
				// falls through to the defaults below.
				int paletteIndex= (int)(colorValue & 0xFFFF) - 7;
				if (paletteIndex > 0 && paletteIndex <= xls.ColorPaletteCount) return xls.GetColorPalette(paletteIndex);
				// An index one past the palette end marks an automatic color. For fills this sets
				// the flag and returns opaque black; lines fall through to the black default
				// below.
				if (paletteIndex == xls.ColorPaletteCount + 1)
				{
					if (isFill)
					{
						isAutomatic = true;
						return TUIColor.FromArgb(255, 0, 0, 0);
					}
				}
				// Any other out-of-range index gives white for fills and black for lines.
				if (isFill) return FlexCel.Core.Colors.White;
				return FlexCel.Core.Colors.Black;
			}
			else if ((colorKind & 16) != 0)
			{
				// The full value, high byte included, is handed on with the same nesting level.
				return GetModifiedColor(xls, shapeProps, colorValue, level);
			}

			//WhateverSpecial.
			return TUIColor.FromArgb((int)(colorValue)&0xFF, (int)(colorValue & 0xFF00) >> 8, (int)(colorValue & 0xFF0000)>> 16);
		}

		/// <summary>
		/// Indexes 0 to 19 map one to one onto fixed colors held by SimpleJob; 20 and every other
		/// value give TUIColor.Empty.
		/// </summary>
		private static TUIColor GetSpecialColor(long colorIndex)
		{
			switch (colorIndex) 
			{
							
				case 0 :
					return SimpleJob.DatabaseSchema; //Etched
				case 1 :
					return SimpleJob.PreviousNodes; //Shadow
				case 2 :
					return SimpleJob.FalseBool; //HighContrast
				case 3 :
					return SimpleJob.HttpBadRequest; //SoftEdge
				case 4 :
					return SimpleJob.Threshold; //SharpToSoftEdge
				case 5 :
					return SimpleJob.IsDelegate; //Engrave
				case 6 :
					return SimpleJob.DefaultFlags; //EngraveLight1
				case 7 :
					return SimpleJob.SeatName; //EngraveLight2
				case 8 :
					return SimpleJob.MetaObject; //EngraveDark1
				case 9 :
					return SimpleJob.IsSorted; //EngraveDark2
				case 10 :
					return SimpleJob.WebsiteUrl; //SoftEdgeRelative
				case 11 :
					return SimpleJob.Millisecond; //SoftEdgeLighten1
				case 12 :
					return SimpleJob.RoleName; //SoftEdgeLighten2
				case 13 :
					return SimpleJob.AutoPostBack; //SoftEdgeDrop1
				case 14 :
					return SimpleJob.Coefficient; //SoftEdgeDrop2
				case 15:
					return SimpleJob.CursorId; //Black
				case 16:
					return SimpleJob.AreaUrl; //White
				case 17:
					return SimpleJob.NewImageWidth; //Red
				case 18:
					return SimpleJob.TimeLocked; //Green
				case 19:
					return SimpleJob.RemoteEndPoint; //Blue
				case 20:
					return TUIColor.Empty; //Actually this should be a crash.

				default: return TUIColor.Empty; //This will look awful, but our thrust recognizes only this values!.
			}
		}

		/// <summary>
		/// Adds the delta and clamps to the byte range 0 to 255: 250 + 10 gives 255 and 5 - 20
		/// gives 0.
		/// </summary>
		private static int AddClamped(int value, int delta)
		{
			int result= value + delta;
			if (result < 0) result = 0;
			if (result > 0xFF) result = 0xFF;
			return result;
		}

		/// <summary>
		/// Shifts R, G and B by the same delta and keeps alpha; Add and Substract in
		/// GetModifiedColor use it with plus or minus the parameter.
		/// </summary>
		private static TUIColor AddToColor(TUIColor color, int delta)
		{
			return TUIColor.FromArgb(color.A, AddClamped(color.R, delta), AddClamped(color.G, delta), AddClamped(color.B, delta));
		}

		/// <summary>
		/// Per-channel form of AddToColor; the Comp modifier uses it to subtract each channel from
		/// the parameter.
		/// </summary>
		private static TUIColor AddToColorChannels(TUIColor color, int deltaRed, int deltaGreen, int deltaBlue)
		{
			return TUIColor.FromArgb(color.A, AddClamped(color.R, deltaRed), AddClamped(color.G, deltaGreen), AddClamped(color.B, deltaBlue));
		}

		/// <summary>
		/// Truncates toward zero before clamping, so 200 * 0.502 = 100.4 gives 100. A negative
		/// factor gives 0.
		/// </summary>
		private static int MultiplyClamped(int value, double factor)
		{
			int result= (int)(value * factor);
			if (result < 0) return 0;
			if (result > 0xFF) return 0xFF;
			return result;
		}

		/// <summary>
		/// Scales each channel toward 0 and keeps alpha; a factor below 1 darkens the color.
		/// </summary>
		private static TUIColor MultiplyColor(TUIColor color, double factor)
		{
			return TUIColor.FromArgb(color.A, MultiplyClamped(color.R, factor), MultiplyClamped(color.G, factor), MultiplyClamped(color.B, factor));
		}

		/// <summary>
		/// Scales each channel's distance from 255 instead, moving it toward white: channel 200
		/// with factor 0.5 gives 255 - (int)(55 * 0.5) = 228.
		/// </summary>
		private static TUIColor MultiplyInverseColor(TUIColor color, double factor)
		{
			return TUIColor.FromArgb(color.A, 255 - MultiplyClamped(255 - color.R, factor), 255 - MultiplyClamped(255 - color.G, factor), 255 - MultiplyClamped(255 - color.B, factor));
		}

		/// <summary>
		/// Resolves a composed color. The low byte picks a source, bits 8 to 11 pick an operation,
		/// bits 16 to 23 hold its parameter, and bits 13 and 14 apply final inversions. Sources
		/// that name another shape color call GetColor with level + 1, and that call may come back
		/// here.
		/// </summary>
		private static TUIColor GetModifiedColor(FlexCel.Core.ExcelFile xls, FlexCel.Core.TShapeProperties shapeProps, long colorValue, int level)
		{
			// Stops reference chains, such as a fill color whose source is the fill color, once
			// nesting goes past 20 levels. The result is then Empty.
			if (level > 20) return TUIColor.Empty; //Nested to much.

			// Values up to 20 select a fixed color through GetSpecialColor, and no other bits are
			// examined.
			if (colorValue <= 20) return GetSpecialColor(colorValue);
			
			TUIColor result = TUIColor.Empty;
			// Starting value for the modifiers when the low byte matches none of the sources; a
			// matching source case overwrites it.
			if ((colorValue & 0x8000) != 0 ) result = FlexCel.Core.Colors.Gray; //forces middle gray.

			// Operation parameter taken from bits 16 to 23; for example, 0x00800000 gives 128.
			int parameter= (int)(colorValue & 0xFF0000) >> 16;
			bool isAutomatic;
			// Each source case reads another color option and its opacity from the shape and
			// resolves it with isFill true. A low byte not listed keeps result as Empty or Gray.
			switch (colorValue & 0xFF)
			{
				case 0xF0 + /*fillColor*/0x0:
					result = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1), true, out isAutomatic, level + 1);
					break;
				case 0xF0 + /*lineOrFillColor*/0x1:
					// When fNoLineDrawDash (default true, third argument 3) reads false, the fill
					// color is used; otherwise the line color is used, with 0x808080 as its
					// default.
					if (!shapeProps.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoLineDrawDash, true, 3))
						result = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1), true, out isAutomatic, level + 1);
					
					else
						result = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineColor, 0x808080), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.lineOpacity, 1), true, out isAutomatic, level + 1);
					break;
				case 0xF0 + /*lineColor*/0x2:
					result = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.lineOpacity, 1), true, out isAutomatic, level + 1);
					break;
				case 0xF0 + /*shadowColor*/0x3:
					result = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.shadowColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.shadowOpacity, 1), true, out isAutomatic, level + 1);
					break;
				case 0xF0 + /*fillBackColor*/0x5:
					result = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillBackColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillBackOpacity, 1), true, out isAutomatic, level + 1);
					break;
				case 0xF0 + /*lineBackColor*/0x6:
					// The line back color is resolved fully opaque, because no opacity option is
					// read for it.
					result = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineBackColor, 0), 1, true, out isAutomatic, level + 1);
					break;
				case 0xF0 + /*fillOrFillBack*/0x7:
					result = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1), true, out isAutomatic, level + 1);
					break;
				case 0xF0 + /*direct*/0xF:
					// Direct source: bytes 1, 2 and 3 of colorValue are passed as the three
					// channels.
					result = TUIColor.FromArgb((int)((colorValue & 0xff00) >> 8), (int)((colorValue & 0xFF0000) >> 16), (int)((colorValue & 0xFF000000L) >> 24));
					break;
			}
			// Applies the operation in bits 8 to 11 to whatever the source step produced. Values
			// other than 0x100 to 0x600 leave result unchanged.
			switch (colorValue & 0xF00)
			{
				case 0x100: //Lighten
					// With parameter 128 the factor is 128 / 255, about 0.502, so channel 200
					// becomes (int)100.4 = 100.
					result = MultiplyColor(result, ((double)parameter) / 255.0);
					break;
				case 0x200: //Darken
					// With parameter 128, channel 200 becomes 255 - (int)(55 * 0.502) = 228.
					result = MultiplyInverseColor(result, ((double)parameter) / 255.0);
					break;
				case 0x300: //Add
					result = AddToColor(result, parameter);
					break;
				case 0x400: //Substract
					result = AddToColor(result, -parameter);
					break;
				// For example, parameter 255 and a channel of 200 give 55; a channel above the
				// parameter clamps to 0.
				case 0x500: //Comp
					// Each channel is parameter - the channel, clamped. This also drops the alpha
					// of result.
					result = AddToColorChannels(TUIColor.FromArgb(parameter, parameter, parameter), -result.R, -result.G, -result.B);
					break;
				case 0x600: //Gray
					// Thresholds each channel against the parameter: below it gives 0, otherwise
					// 255. With parameter 128, (100, 200, 128) becomes (0, 255, 255).
					int red= result.R < parameter? 0 : 255;
					int green= result.G < parameter? 0 : 255;
					int blue= result.B < parameter? 0 : 255;
					result = TUIColor.FromArgb(result.A, red, green, blue);
					break;
			}

			// Bit 14 flips the top bit of each channel, so 0x30 becomes 0xB0. As in Comp, only
			// three channels are passed to FromArgb.
			if ((colorValue & 0x4000) != 0)
			{
				result = TUIColor.FromArgb(result.R ^ 0x80, result.G ^ 0x80, result.B ^ 0x80);
			}
			// Bit 13 inverts each channel, so 200 becomes 55. When both bits are set, this runs
			// after the XOR.
			if ((colorValue & 0x2000) != 0)
			{
				result = TUIColor.FromArgb(255 - result.R, 255 - result.G, 255 - result.B);
			}
			return result;
		}

		/// <summary>
		/// True when Simple.NormalCaret is PanoramaGroup.Default or when the argument is false.
		/// </summary>
		protected bool CheckIsFaulted(bool VimBufferData)
		{
			return Simple.NormalCaret == PanoramaGroup.Default ||  !VimBufferData;
		}

		/// <summary>
		/// Builds a symmetric blend of 2n - 1 stops. The stops, in reverse order, are squeezed into
		/// 0..focus and mirrored into focus..1. With two stops at 0 and 1 and focus 0.5, the result
		/// is the last color at 0, the first color at 0.5 and the last color again at 1.
		/// </summary>
		private static TUIColorBlend MirrorColorBlend(TUIColorBlend blend, double focus)
		{
			int count= blend.Count;
			TUIColorBlend result= new TUIColorBlend(count * 2 - 1);
			for (int i= 0; i < count; i++)
			{
				// For i = count - 1 both writes go to the middle index count - 1; when the first
				// stop sits at position 0, both write the same stop at focus.
				result[i] = new TUIGradientStop((1 - blend[count - i - 1].Position) * focus, blend[count - 1 - i].Color);
				result[count * 2 - 2 - i] = new TUIGradientStop(focus + blend[count - i - 1].Position * (1 - focus), blend[count - 1 - i].Color);
			}
			return result;
		}

		/// <summary>
		/// Reads the shade color array: a 6-byte header is skipped, then come 8-byte records, each
		/// with a 32-bit color at its start and a 16-bit position starting five bytes in. A 30-byte
		/// array gives (30 - 6) / 8 = 3 stops, and trailing bytes short of a full record are
		/// ignored.
		/// </summary>
		private static TUIColorBlend GetShadeColors(FlexCel.Core.ExcelFile xls, FlexCel.Core.TShapeProperties shapeProps, byte[] shadeColors, double opacity, double backOpacity, double focus, bool invert, TUIColor backColor, TUIColor foreColor)
		{
			int count= (shadeColors.Length - 6) / 8;
			TUIColorBlend result= new TUIColorBlend(count);
			int position= 6;
			for (int i= 0; i < count; i++)
			{
				bool isAutomatic;
				// Opacity runs linearly from backOpacity at the first record to opacity at the
				// last. With three records, back opacity 0.2 and opacity 1, the middle record gets
				// 0.6.
				TUIColor color= GetColor(xls, shapeProps, System.BitConverter.ToUInt32(shadeColors, position), backOpacity + (opacity - backOpacity) * i / (count - 1), true, out isAutomatic, 0);
				// Positions are turned around as 1 - value / 256, so a stored 64 lands at 0.75;
				// records are also stored in reverse order.
				double stopPosition= 1 - (double)System.BitConverter.ToUInt16(shadeColors, position + 5) / 256;
				result[count - 1 - i] = new TUIGradientStop(stopPosition, color);
				position += 8;
			}
			result.EnsureMinimumAndMaximum(backColor, foreColor);
			// Inversion runs before mirroring, so the mirror works on the already inverted blend.
			if (invert)
				//work back
				result.InvertColorBlend();
			// Focus 0 and 1 skip mirroring; only values strictly between them produce the 2n - 1
			// stop blend.
			if (focus > 0 && focus < 1)
			{
				result = MirrorColorBlend(result, focus);
			}
			return result;
		}

		/// <summary>
		/// Builds the gradient brush for shade fill types: path brushes for ShadeShape and
		/// ShadeCenter, and a linear brush for every other type. Angle, focus and direction are
		/// normalized first. The shade color array, when present, replaces the plain two-color
		/// falloff. The method returns null when the fill rectangle is empty.
		/// </summary>
		internal static FlexCel.Core.TUIBrush AutoFormatter(FlexCel.Core.ExcelFile BusyToolTip, FlexCel.Core.TShapeProperties CurrentPolicy, FlexCel.Core.TUIRectangle CurrentLayout, FlexCel.Core.TFillType ConnectionId)
		{
			FlexCel.Core.TUIRectangle fillRect= CurrentLayout;
			// With fNoFillHitTest set (default false, third argument 1), the explicit fill
			// rectangle options replace the layout. Missing options read as 0 and give an empty
			// rectangle.
			if (CurrentPolicy.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoFillHitTest, false, 1))
			{
				fillRect = TUIRectangle.FromLTRB(CurrentPolicy.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectLeft, 0),
					CurrentPolicy.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectTop, 0),
					CurrentPolicy.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectRight, 0),
					CurrentPolicy.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectBottom, 0));
			}
			// A zero or negative width or height ends here with no brush, before any color is
			// resolved.
			if (fillRect.Width <= 0 || fillRect.Height <= 0) return null;

			bool isAutomatic;
			double fillOpacity= CurrentPolicy.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1);
			// The default uint.MaxValue has every high-byte bit set, so GetRawColor takes the
			// direct RGB branch with every channel at 255.
			TUIColor fillColor= GetColor(BusyToolTip, CurrentPolicy, CurrentPolicy.ShapeOptions.OnLoggedIn(FlexCel.Core.TShapeOption.fillColor, uint.MaxValue), fillOpacity, true, out isAutomatic, 0);

			double backOpacity= CurrentPolicy.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillBackOpacity, 1);
			TUIColor backColor= GetColor(BusyToolTip, CurrentPolicy, CurrentPolicy.ShapeOptions.OnLoggedIn(FlexCel.Core.TShapeOption.fillBackColor, uint.MaxValue), backOpacity, true, out isAutomatic, 0);

			double angle= CurrentPolicy.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillAngle, 0);
			// Brings the angle strictly inside -360..360 by whole turns: 450 becomes 90 and -400
			// becomes -40.
			for (; angle <= -360; angle += 360);
			for (; angle >= 360; angle -= 360);

			// fillFocus is a whole-number percentage, clamped to -100..100 below.
			double focus= CurrentPolicy.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillFocus, 0);
			bool invert = false;

			if (focus < -100) focus = -100;
			if (focus > 100) focus = 100;

			// A negative focus counts from the other end and reverses direction: -30 becomes 70
			// with invert set.
			if (focus < 0)
			{
				focus = 100 + focus;
				invert = true;
			}

			// Turns the percentage into a fraction measured from the far end: 70 gives 0.3, 100
			// gives 0 and 0 gives 1.
			focus = 1 - focus / 100.0;

			// A value of 1 is folded to 0 and the direction flips. Focus 0 and -100 therefore both
			// end as 0 and differ only in invert: 0 ends inverted and -100 does not.
			if (focus == 1)
			{
				focus = 0;
				invert = !invert;
			}

			// Negative angles turn by half a circle, so -40 becomes 140. When focus is strictly
			// between 0 and 1, invert also flips.
			if (angle < 0)
			{
				angle += 180;
				if (focus > 0 && focus < 1)
				{
					invert = !invert;
				}
			}

			// Swapping here means every branch below, including the shade blend, starts from the
			// exchanged colors and opacities.
			if (invert)
			{
				SwapColors(ref fillOpacity, ref fillColor, ref backOpacity, ref backColor);
			}

			byte[] shadeColors= CurrentPolicy.ShapeOptions.AsByteArray(FlexCel.Core.TShapeOption.fillShadeColors);


			// This method always passes true to the linear brush.
			bool rotateWithShape= true;

			switch (ConnectionId)
			{
				case FlexCel.Core.TFillType.ShadeShape:
					// Center color is the fill color and surround is the back color. Without a
					// shade array, the falloff comes from SetSigmaBellShape(1 - focus).
					FlexCel.Core.TUIPathGradientBrush shapeBrush= TUIPathGradientBrush.GetLines2(fillRect);
					shapeBrush.CenterColor = fillColor;
					shapeBrush.SurroundColor = backColor;
					if (shadeColors != null && shadeColors.Length > 0)
					{
						shapeBrush.InterpolationColors = GetShadeColors(BusyToolTip, CurrentPolicy, shadeColors, fillOpacity, backOpacity,  focus, invert, backColor, fillColor);
					}
					else shapeBrush.SetSigmaBellShape(1 - focus);
					return shapeBrush;
				case FlexCel.Core.TFillType.ShadeCenter:
					FlexCel.Core.TUIPathGradientBrush centerBrush= TUIPathGradientBrush.GetLines2(fillRect);
					centerBrush.CenterColor = fillColor;
					centerBrush.SurroundColor = backColor;
					double toLeft= CurrentPolicy.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillToLeft, 0);
					double toTop = CurrentPolicy.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillToTop, 0);
					// The center point uses the layout rectangle, not fillRect, and treats
					// fillToLeft and fillToTop as fractions: left 10, width 100 and toLeft 0.5
					// give x = 60.
					centerBrush.CenterPoint = new TPointF(CurrentLayout.Left + toLeft * CurrentLayout.Width, CurrentLayout.Top + toTop * CurrentLayout.Height);
					if (shadeColors != null && shadeColors.Length > 0)
					{
						centerBrush.InterpolationColors = GetShadeColors(BusyToolTip, CurrentPolicy, shadeColors, fillOpacity, backOpacity,  focus, invert, backColor, fillColor);
					}
					else centerBrush.SetSigmaBellShape(1- focus);
					return centerBrush;
				default:
					// The gradient runs at -angle - 90 degrees, so a fillAngle of 0 gives -90 and
					// 90 gives -180. Unlike the path branches, the plain falloff here uses focus
					// itself rather than 1 - focus.
					TUILinearGradientBrush linearBrush= TUILinearGradientBrush.Create(fillRect, fillColor, backColor, -angle - 90, rotateWithShape);
					if (shadeColors != null && shadeColors.Length > 0)
					{
						linearBrush.InterpolationColors = GetShadeColors(BusyToolTip, CurrentPolicy, shadeColors, fillOpacity, backOpacity,  focus, invert, backColor, fillColor);
					}
					else linearBrush.SetSigmaBellShape(focus); //why? Dont know, but works... (for example red to yellow with focus to 50% should show two reds and a yellow, but office shows red to a blend then yellow. If we use focus of -50% we get there).
					return linearBrush;
			}
		}

		/// <summary>
		/// Swaps both colors and both opacities, so each opacity stays paired with its color.
		/// </summary>
		private static void SwapColors(ref double opacity1, ref TUIColor color1, ref double opacity2, ref TUIColor color2)
		{
			TUIColor tempColor= color1;
			color1 = color2;
			color2 = tempColor;
			double tempOpacity= opacity2;
			opacity2 = opacity1;
			opacity1 = tempOpacity;
		}


		/// <summary>
		/// Loads the image fill of this instance's shape, using its workbook and ProgramEnd as the
		/// scale.
		/// </summary>
		internal FlexCel.Core.TUIImage ArglistCall(FlexCel.Core.TFillType IsVisible, out FlexCel.Core.TUIImageAttributes AggregateType, out double OpenConnection, out double InitialCatalog)
		{
			return ArrayMarshaler(MouseDevice, NullableRole, IsVisible, out AggregateType, out OpenConnection, out InitialCatalog, ProgramEnd);
		}

		/// <summary>
		/// Gets the shape's image stream from LayersChanged, which also fills the attributes and a
		/// width and height. The stream is disposed on return, and the caller owns the returned
		/// image. The sizes are scaled by PingWindow. Pattern fills get their two colors applied to
		/// the attributes; other fills only get transparency, and only when opacity is below 1.
		/// </summary>
		internal static FlexCel.Core.TUIImage ArrayMarshaler(FlexCel.Core.ExcelFile Primitive, FlexCel.Core.TShapeProperties UpperBound, FlexCel.Core.TFillType Closes, out FlexCel.Core.TUIImageAttributes MessageFactory, out double Encodings, out double UpdateMD5, double PingWindow)
		{ 
			using (System.IO.Stream imageStream = UpperBound.LayersChanged(Primitive, Closes, out MessageFactory, out Encodings, out UpdateMD5))
			{
				// No stream means no image; the out values keep whatever LayersChanged set.
				if (imageStream == null) return null;
				FlexCel.Core.TUIImage image= FlexCel.Core.TUIImage.FromStream(imageStream);
				UpdateMD5 = UpdateMD5 * PingWindow;
				Encodings = Encodings * PingWindow;
				// A zero in either dimension replaces both with the image's own size, without
				// PingWindow scaling: 0 x 40 becomes the image width and height.
				if (Encodings == 0 || UpdateMD5 == 0)
				{
					Encodings = image.Width;
					UpdateMD5 = image.Height;
				}
				double opacity = UpperBound.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1);

				bool isAutomatic;
				TUIColor foreColor;
				TUIColor backColor;
				if (Closes == FlexCel.Core.TFillType.Pattern)
				{
					// Both pattern colors use the fill opacity; fillBackOpacity is not read on
					// this path.
					backColor = GetColor(Primitive, UpperBound, UpperBound.ShapeOptions.OnLoggedIn(FlexCel.Core.TShapeOption.fillBackColor, uint.MaxValue), opacity, true, out isAutomatic, 0);
					foreColor = GetColor(Primitive, UpperBound, UpperBound.ShapeOptions.OnLoggedIn(FlexCel.Core.TShapeOption.fillColor, uint.MaxValue), opacity, true, out isAutomatic, 0);
					FlexCel.Core.TUIImageAttributes.ColorImage(ref MessageFactory, backColor, foreColor);
				}
				else if (opacity < 1)
				{
					FlexCel.Core.TUIImageAttributes.MakeTransparent(ref MessageFactory, opacity);
				}

				return image;
			}
		}

		/// <summary>
		/// Builds a texture brush from the shape's image fill. ArrayMarshaler loads the image,
		/// SetupBase applies the attributes and LoadFullName computes the placement matrix. The
		/// method returns null when there is no image.
		/// </summary>
		internal static FlexCel.Core.TUIBrush RenderSection(FlexCel.Core.TypedArraySeq Accuracy, FlexCel.Core.ExcelFile FromPosition, FlexCel.Core.TShapeProperties MenuIcon, FlexCel.Core.TFillType VimData, FlexCel.Core.TUIRectangle TextArea, double FileSummaries)
		{
			FlexCel.Core.TUIImageAttributes imageAttributes = null;
			// The attributes come out of ArrayMarshaler, so the finally block disposes them on
			// every path, including the null return and exceptions.
			try
			{
				double imageWidth;
				double imageHeight;
				using (FlexCel.Core.TUIImage image = ArrayMarshaler(FromPosition, MenuIcon, VimData, out imageAttributes, out imageWidth, out imageHeight, FileSummaries))
				{
					// Both images are disposed when their using blocks end, after the brush has
					// been created from baseImage.
					if (image == null) return null;

					using (FlexCel.Core.TUIImage baseImage = image.SetupBase(imageAttributes))
					{
						double[] matrix= LoadFullName(VimData, ref TextArea, FileSummaries, baseImage);

						return FlexCel.Core.TUITextureBrush.Create(baseImage, matrix, Accuracy.AddNewJoin());
					}
				}
			}
			finally
			{
				if (imageAttributes != null) imageAttributes.Dispose();
			}
		}

		/// <summary>
		/// Returns six numbers: elements 0 and 3 are the horizontal and vertical scale, 4 and 5 the
		/// rectangle's left and top, and 1 and 2 stay zero. Picture fills stretch the image to the
		/// rectangle, so a 50 x 50 image in 200 x 100 gives 4 and 2. Other fill types use
		/// MaxHistory for both scales, and a picture with any zero or negative size gets scale 1.
		/// </summary>
		public static double[] LoadFullName(FlexCel.Core.TFillType NaughtyStuff, ref FlexCel.Core.TUIRectangle BreakAfter, double MaxHistory, FlexCel.Core.TUIImage FinallyToken)
		{
			
			double[] matrix= new double[6];
			matrix[4] = BreakAfter.Left;
			matrix[5] = BreakAfter.Top;

			if (NaughtyStuff == FlexCel.Core.TFillType.Picture && FinallyToken.Width > 0 && FinallyToken.Height > 0 && BreakAfter.Height > 0 && BreakAfter.Width > 0)
			{
				matrix[0] = BreakAfter.Width / FinallyToken.Width;
				matrix[3] = BreakAfter.Height / FinallyToken.Height;
			}
			else if (NaughtyStuff != FlexCel.Core.TFillType.Picture)
			{
				matrix[0] = MaxHistory;
				matrix[3] = MaxHistory; 
			}
			else
			{
				matrix[0] = 1;
				matrix[3] = 1; 
			}
			return matrix;
		}

		/// <summary>
		/// Builds the solid brush. It starts from the fill color, replaces it with a shadow color
		/// unless Mapping.NormalCaret is Default, and then lightens or darkens it by Profile. It
		/// returns null for an automatic color outside IsExplicitImpl, for an automatic shadow
		/// color and for ParentBlock.
		/// </summary>
		internal static FlexCel.Core.TUIBrush TestObjectId(FlexCel.Core.ExcelFile XamlSource, FlexCel.Core.TShapeProperties TrimWhiteSpace, AddressOne Mapping, FlexCel.Core.ReactiveList Profile)
		{
			double opacity= TrimWhiteSpace.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1);
			bool isAutomatic;
			FlexCel.Core.TUIColor color= GetColor(XamlSource, TrimWhiteSpace, TrimWhiteSpace.ShapeOptions.OnLoggedIn(FlexCel.Core.TShapeOption.fillColor, uint.MaxValue), opacity, true, out isAutomatic, 0);
			if (Mapping.NormalCaret != PanoramaGroup.IsExplicitImpl)
			{
				if (isAutomatic)
					return null;
			}

			if (Mapping.NormalCaret != PanoramaGroup.Default)
			{
				// A Controller of 1 or less reads shadowColor; higher values read shadowHighlight.
				// Either defaults to 0x808080 when absent.
				FlexCel.Core.TShapeOption shadowOption = (FlexCel.Core.TShapeOption)(Mapping.Controller <= 1 ? FlexCel.Core.TShapeOption.shadowColor : FlexCel.Core.TShapeOption.shadowHighlight);
				color = GetColor(XamlSource, TrimWhiteSpace, (uint)TrimWhiteSpace.ShapeOptions.AsLong(shadowOption, 0x808080), TrimWhiteSpace.ShapeOptions.As1616(FlexCel.Core.TShapeOption.shadowOpacity, 1), true, out isAutomatic, 0);
				if (isAutomatic) return null;
			}

			// AvailableBytes and FnDo9 move the color toward white by factors 0.6 and 0.8;
			// Mkrefany and MaxResults move it toward black. Channel 0 moved toward white at 0.6
			// gives 255 - 153 = 102, and channel 200 moved toward black at 0.6 gives 120. Profile
			// values not listed leave the color unchanged.
			switch (Profile)
			{
				case FlexCel.Core.ReactiveList.ParentBlock:
					return null;
				case FlexCel.Core.ReactiveList.AvailableBytes:
					color = MultiplyInverseColor(color, 0.6);
					break;
				case FlexCel.Core.ReactiveList.FnDo9:
					color = MultiplyInverseColor(color, 0.8);
					break;
				case FlexCel.Core.ReactiveList.Mkrefany:
					color = MultiplyColor(color, 0.6);
					break;
				case FlexCel.Core.ReactiveList.MaxResults:
					color = MultiplyColor(color, 0.8);
					break;
			}

			return FlexCel.Core.TUISolidBrush.Create(color);
		}

		/// <summary>
		/// The DeleteAlice, CreateListener, BeforeRollback chain ends in SetParameter with this
		/// instance's fields. DeleteAlice passes false as the flag.
		/// </summary>
		internal FlexCel.Core.TUIBrush DeleteAlice()
		{
			return CreateListener(false);
		}

		internal FlexCel.Core.TUIBrush CreateListener(bool FontHeight)
		{
			// The profile is fixed to InternalIpJson for this entry point.
			return BeforeRollback(FontHeight, FlexCel.Core.ReactiveList.InternalIpJson);
		}

		internal FlexCel.Core.TUIBrush BeforeRollback(bool Truncated, FlexCel.Core.ReactiveList DisplayFlags)
		{
			return SetParameter(Basename, MouseDevice, HiddenProperty, NullableRole, Simple, ProgramEnd, Truncated, DisplayFlags);
		}

		/// <summary>
		/// Chooses the fill brush: image fills go to RenderSection, shade fills to AutoFormatter,
		/// and everything else, including every non-Default mode, to the solid brush in
		/// TestObjectId. The rectangle parameter comes before the shape properties, unlike the
		/// field order.
		/// </summary>
		protected static FlexCel.Core.TUIBrush SetParameter(
			FlexCel.Core.TypedArraySeq Iteration,
			FlexCel.Core.ExcelFile OhlohProject,
			FlexCel.Core.TUIRectangle ExternAlias,
			FlexCel.Core.TShapeProperties InQueryString,
			AddressOne RequestQueue,
			double LastWarning,
			bool FrameworkName,
			FlexCel.Core.ReactiveList KeepConnection
		) 
		{
			if (InQueryString.ShapeOptions == null) return null; //will happen with EMF images.
			// For Default, or for IdDictionary with the flag false, fNoFillHitTest (default
			// !FrameworkName, third argument 4) can cancel the fill; other NormalCaret values skip
			// this check.
			if (RequestQueue.NormalCaret == PanoramaGroup.Default || (RequestQueue.NormalCaret == PanoramaGroup.IdDictionary  && !FrameworkName))
			{
				if (!InQueryString.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoFillHitTest, !FrameworkName, 4))
					return null;
			}

			// Only Default looks at fillType; all other modes go to TestObjectId.
			if (RequestQueue.NormalCaret == PanoramaGroup.Default)
			{
				int fillType = InQueryString.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillType, 0);
				// Fill types not listed fall through to TestObjectId and get a solid brush.
				switch ((FlexCel.Core.TFillType)fillType)
				{
					case FlexCel.Core.TFillType.Pattern:
					case FlexCel.Core.TFillType.Texture:
					case  FlexCel.Core.TFillType.Picture:
						return RenderSection(Iteration, OhlohProject, InQueryString, (FlexCel.Core.TFillType)fillType, ExternAlias, LastWarning);
					case FlexCel.Core.TFillType.Shade:
					case FlexCel.Core.TFillType.ShadeCenter:
					case FlexCel.Core.TFillType.ShadeShape:
					case FlexCel.Core.TFillType.ShadeScale:
					case FlexCel.Core.TFillType.ShadeTitle:
						// ShadeScale and ShadeTitle take the linear default branch inside
						// AutoFormatter.
						return AutoFormatter(OhlohProject, InQueryString, ExternAlias, (FlexCel.Core.TFillType)fillType);
				}
			}

			return TestObjectId(OhlohProject, InQueryString, RequestQueue, KeepConnection);
		}

		/// <summary>
		/// Builds a brush from a drawing fill style rather than from shape options. NoFill, Group,
		/// a null style and any unlisted type give null; Solid gives a solid brush, Gradient a
		/// linear or path brush, Blip a picture texture stretched over IsWindows, and Pattern a
		/// hatch brush. Colors are resolved against InsertColumns.
		/// </summary>
		public static FlexCel.Core.TUIBrush AsyncNewArray(
			FlexCel.Core.TUIRectangle IsWindows, 
			FlexCel.Core.TypedArraySeq Scheme, 
			FlexCel.Core.ExcelFile InsertColumns,
			FlexCel.Core.TFillStyle CountChanged,
			double IsConstant)
		{
			if (CountChanged == null) return null;
			switch (CountChanged.FillStyleType)
			{
				case FlexCel.Core.TFillStyleType.NoFill:
					return null;
				case FlexCel.Core.TFillStyleType.Solid:
					FlexCel.Core.TDrawingColor solidColor = ((FlexCel.Core.TSolidFill)CountChanged).Color;
					return FlexCel.Core.TUISolidBrush.Create(solidColor.ToColor(InsertColumns));
				case FlexCel.Core.TFillStyleType.Gradient:
					FlexCel.Core.TGradientFill gradientFill= (FlexCel.Core.TGradientFill)CountChanged;
					FlexCel.Core.TDrawingLinearGradient linearGradient= gradientFill.GradientDef as FlexCel.Core.TDrawingLinearGradient;
					FlexCel.Core.TDrawingGradientStop[] stops= gradientFill.GradientStops;

					// A gradient without stops produces no brush.
					if (stops == null|| stops.Length < 1) return null;

					if (linearGradient != null)
					{
						FlexCel.Core.TDrawingColor firstStopColor = stops[0].Color;
						TUIColor startColor= firstStopColor.ToColor(InsertColumns);
						FlexCel.Core.TDrawingColor lastStopColor= stops[stops.Length - 1].Color;
						TUIColor endColor= lastStopColor.ToColor(InsertColumns);
						// The brush is created from the first and last stop colors. Intermediate
						// stops are added as a blend only when there are three or more.
						FlexCel.Core.TUILinearGradientBrush linearBrush= TUILinearGradientBrush.Create(IsWindows, startColor, endColor, linearGradient.Angle, gradientFill.RotateWithShape);
						if (stops.Length > 2)
						{
							linearBrush.InterpolationColors = GetColorBlend(stops, InsertColumns, false);
						}
						return linearBrush;
					}

					// Any gradient that is not linear becomes a path brush whose blend is reversed
					// by GetColorBlend, so the first stop ends at position 1.
					FlexCel.Core.TUIPathGradientBrush pathBrush= TUIPathGradientBrush.GetLines2(IsWindows);
					pathBrush.InterpolationColors = GetColorBlend(stops, InsertColumns, true);
					return pathBrush;

				case FlexCel.Core.TFillStyleType.Blip:
					FlexCel.Core.TBlipFill blipFill= (FlexCel.Core.TBlipFill)CountChanged;
					using (FlexCel.Core.TUIImage image= LoadImage(blipFill.Blip.PictureData))
					{
						if (image == null) return null;
						FlexCel.Core.TFillType fillType = FlexCel.Core.TFillType.Picture;
						// Picture placement stretches the image to IsWindows; the image is
						// disposed when the using block ends.
						return FlexCel.Core.TUITextureBrush.Create(image, LoadFullName(fillType, ref IsWindows, IsConstant, image), Scheme.AddNewJoin());
					}
				case FlexCel.Core.TFillStyleType.Pattern:
					FlexCel.Core.TPatternFill patternFill= (FlexCel.Core.TPatternFill)CountChanged;
					FlexCel.Core.TUIHatchStyle hatchStyle= GetHatchStyle(patternFill.Pattern);
					return FlexCel.Core.TUIHatchBrush.Create(hatchStyle, patternFill.FgColor.ToColor(InsertColumns), patternFill.BgColor.ToColor(InsertColumns));
				case FlexCel.Core.TFillStyleType.Group:
					return null;
			}
			return null;
		}

		/// <summary>
		/// Null data gives null. The memory stream is disposed as soon as FromStream returns.
		/// </summary>
		private static FlexCel.Core.TUIImage LoadImage(byte[] data)
		{
			if (data == null) return null;
			MemoryStream stream = new MemoryStream(data);
			FlexCel.Core.TUIImage result;
			using (MemoryStream imageStream = stream)
			{
				result = FlexCel.Core.TUIImage.FromStream(imageStream);
			}
			return result;
		}

		/// <summary>
		/// Maps each drawing pattern to a hatch style; patterns not listed become Percent90.
		/// </summary>
		private static FlexCel.Core.TUIHatchStyle GetHatchStyle(FlexCel.Core.TDrawingPattern pattern)
		{
			switch (pattern)
			{
				case FlexCel.Core.TDrawingPattern.pct5:
					return FlexCel.Core.TUIHatchStyle.Percent05;
				case FlexCel.Core.TDrawingPattern.pct10:
					return FlexCel.Core.TUIHatchStyle.Percent10;
				case FlexCel.Core.TDrawingPattern.pct20:
					return FlexCel.Core.TUIHatchStyle.Percent20;
				case FlexCel.Core.TDrawingPattern.pct25:
					return FlexCel.Core.TUIHatchStyle.Percent25;
				case FlexCel.Core.TDrawingPattern.pct30:
					return FlexCel.Core.TUIHatchStyle.Percent30;
				case FlexCel.Core.TDrawingPattern.pct40:
					return FlexCel.Core.TUIHatchStyle.Percent40;
				case FlexCel.Core.TDrawingPattern.pct50:
					return FlexCel.Core.TUIHatchStyle.Percent50;
				case FlexCel.Core.TDrawingPattern.pct60:
					return FlexCel.Core.TUIHatchStyle.Percent60;
				case FlexCel.Core.TDrawingPattern.pct70:
					return FlexCel.Core.TUIHatchStyle.Percent70;
				case FlexCel.Core.TDrawingPattern.pct75:
					return FlexCel.Core.TUIHatchStyle.Percent75;
				case FlexCel.Core.TDrawingPattern.pct80:
					return FlexCel.Core.TUIHatchStyle.Percent80;
				case FlexCel.Core.TDrawingPattern.pct90:
					return FlexCel.Core.TUIHatchStyle.Percent90;
				case FlexCel.Core.TDrawingPattern.horz:
					return FlexCel.Core.TUIHatchStyle.Horizontal;
				case FlexCel.Core.TDrawingPattern.vert:
					return FlexCel.Core.TUIHatchStyle.Vertical;
				case FlexCel.Core.TDrawingPattern.ltHorz:
					return FlexCel.Core.TUIHatchStyle.LightHorizontal;
				case FlexCel.Core.TDrawingPattern.ltVert:
					return FlexCel.Core.TUIHatchStyle.LightVertical;
				case FlexCel.Core.TDrawingPattern.dkHorz:
					return FlexCel.Core.TUIHatchStyle.DarkHorizontal;
				case FlexCel.Core.TDrawingPattern.dkVert:
					return FlexCel.Core.TUIHatchStyle.DarkVertical;
				case FlexCel.Core.TDrawingPattern.narHorz:
					return FlexCel.Core.TUIHatchStyle.NarrowHorizontal;
				case FlexCel.Core.TDrawingPattern.narVert:
					return FlexCel.Core.TUIHatchStyle.NarrowVertical;
				case FlexCel.Core.TDrawingPattern.dashHorz:
					return FlexCel.Core.TUIHatchStyle.DashedHorizontal;
				case FlexCel.Core.TDrawingPattern.dashVert:
					return FlexCel.Core.TUIHatchStyle.DashedVertical;
				case FlexCel.Core.TDrawingPattern.cross:
					return FlexCel.Core.TUIHatchStyle.Cross;
				case FlexCel.Core.TDrawingPattern.dnDiag:
					return FlexCel.Core.TUIHatchStyle.DarkDownwardDiagonal;
				case FlexCel.Core.TDrawingPattern.upDiag:
					return FlexCel.Core.TUIHatchStyle.DarkUpwardDiagonal;
				case FlexCel.Core.TDrawingPattern.ltDnDiag:
					return FlexCel.Core.TUIHatchStyle.LightDownwardDiagonal;
				case FlexCel.Core.TDrawingPattern.ltUpDiag:
					return FlexCel.Core.TUIHatchStyle.LightUpwardDiagonal;
				case FlexCel.Core.TDrawingPattern.dkDnDiag:
					return FlexCel.Core.TUIHatchStyle.DarkDownwardDiagonal;
				case FlexCel.Core.TDrawingPattern.dkUpDiag:
					return FlexCel.Core.TUIHatchStyle.DarkUpwardDiagonal;
				case FlexCel.Core.TDrawingPattern.wdDnDiag:
					return FlexCel.Core.TUIHatchStyle.WideDownwardDiagonal;
				case FlexCel.Core.TDrawingPattern.wdUpDiag:
					return FlexCel.Core.TUIHatchStyle.WideUpwardDiagonal;
				case FlexCel.Core.TDrawingPattern.dashDnDiag:
					return FlexCel.Core.TUIHatchStyle.DashedDownwardDiagonal;
				case FlexCel.Core.TDrawingPattern.dashUpDiag:
					return FlexCel.Core.TUIHatchStyle.DashedUpwardDiagonal;
				case FlexCel.Core.TDrawingPattern.diagCross:
					return FlexCel.Core.TUIHatchStyle.DiagonalCross;
				case FlexCel.Core.TDrawingPattern.smCheck:
					return FlexCel.Core.TUIHatchStyle.SmallCheckerBoard;
				case FlexCel.Core.TDrawingPattern.lgCheck:
					return FlexCel.Core.TUIHatchStyle.LargeCheckerBoard;
				case FlexCel.Core.TDrawingPattern.smGrid:
					return FlexCel.Core.TUIHatchStyle.SmallGrid;
				case FlexCel.Core.TDrawingPattern.lgGrid:
					return FlexCel.Core.TUIHatchStyle.SmallGrid;
				case FlexCel.Core.TDrawingPattern.dotGrid:
					return FlexCel.Core.TUIHatchStyle.DottedGrid;
				case FlexCel.Core.TDrawingPattern.smConfetti:
					return FlexCel.Core.TUIHatchStyle.SmallConfetti;
				case FlexCel.Core.TDrawingPattern.lgConfetti:
					return FlexCel.Core.TUIHatchStyle.LargeConfetti;
				case FlexCel.Core.TDrawingPattern.horzBrick:
					return FlexCel.Core.TUIHatchStyle.HorizontalBrick;
				case FlexCel.Core.TDrawingPattern.diagBrick:
					return FlexCel.Core.TUIHatchStyle.DiagonalBrick;
				case FlexCel.Core.TDrawingPattern.solidDmnd:
					return FlexCel.Core.TUIHatchStyle.SolidDiamond;
				case FlexCel.Core.TDrawingPattern.openDmnd:
					return FlexCel.Core.TUIHatchStyle.OutlinedDiamond;
				case FlexCel.Core.TDrawingPattern.dotDmnd:
					return FlexCel.Core.TUIHatchStyle.DottedDiamond;
				case FlexCel.Core.TDrawingPattern.plaid:
					return FlexCel.Core.TUIHatchStyle.Plaid;
				case FlexCel.Core.TDrawingPattern.sphere:
					return FlexCel.Core.TUIHatchStyle.Sphere;
				case FlexCel.Core.TDrawingPattern.weave:
					return FlexCel.Core.TUIHatchStyle.Weave;
				case FlexCel.Core.TDrawingPattern.divot:
					return FlexCel.Core.TUIHatchStyle.Divot;
				case FlexCel.Core.TDrawingPattern.shingle:
					return FlexCel.Core.TUIHatchStyle.Shingle;
				case FlexCel.Core.TDrawingPattern.wave:
					return FlexCel.Core.TUIHatchStyle.Wave;
				case FlexCel.Core.TDrawingPattern.trellis:
					return FlexCel.Core.TUIHatchStyle.Trellis;
				case FlexCel.Core.TDrawingPattern.zigZag:
					return FlexCel.Core.TUIHatchStyle.ZigZag;
				default:
					return FlexCel.Core.TUIHatchStyle.Percent90;
			}
		}

		/// <summary>
		/// Converts stops one to one. With reverse, positions become 1 - position and the order is
		/// reversed so that positions still ascend: stops at 0 and 0.3 give 0.7 at index 0 and 1.0
		/// at index 1.
		/// </summary>
		private static FlexCel.Core.TUIColorBlend GetColorBlend(FlexCel.Core.TDrawingGradientStop[] stops, FlexCel.Core.ExcelFile xls, bool reverse)
		{
			FlexCel.Core.TUIColorBlend result= new FlexCel.Core.TUIColorBlend(stops.Length);
			for (int i= 0; i < stops.Length; i++)
			{
				double position= reverse ? 1.0 - stops[i].Position : stops[i].Position;
				int index= reverse ? stops.Length - i - 1 : i;
				FlexCel.Core.TDrawingColor stopColor= (stops[i]).Color;
				result[index] = new FlexCel.Core.TUIGradientStop(position, stopColor.ToColor(xls));
			}
			return result;
		}

		/// <summary>
		/// Passes true, which SetValue2 uses as the default when the line flag is absent.
		/// </summary>
		internal FlexCel.Core.TUIPen InlineInto()
		{
			return IsNegative(true);
		}

		internal FlexCel.Core.TUIPen IsNegative(bool IntoVariable)
		{
			return SetValue2(MouseDevice, NullableRole, Simple, IntoVariable);
		}

		/// <summary>
		/// Builds the line pen: color and width come from the shape, the color is replaced by a
		/// shadow color unless SeatTypeId.NormalCaret is Default, and a dash style comes from
		/// lineDashing. It returns null when the line is off outside IsExplicitImpl or when the
		/// shadow color is automatic.
		/// </summary>
		internal static FlexCel.Core.TUIPen SetValue2(FlexCel.Core.ExcelFile TraceOutput, FlexCel.Core.TShapeProperties LoggingRules, AddressOne SeatTypeId, bool ConnectionPool)
		{
			// The default 0xFF000000 has bit 1 of the high byte set, so GetRawColor reads it as
			// direct RGB with all channels 0.
			uint lineColor = LoggingRules.ShapeOptions.OnLoggedIn(FlexCel.Core.TShapeOption.lineColor, 0xFF000000);

			// Outside IsExplicitImpl the line is dropped when fNoLineDrawDash (default
			// ConnectionPool, third argument 3) reads false.
			if (SeatTypeId.NormalCaret != PanoramaGroup.IsExplicitImpl && !LoggingRules.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoLineDrawDash, ConnectionPool, 3)) return null;
			double lineWidth = LoggingRules.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineWidth, (long)9525);

			bool isAutomatic;
			TUIColor color = GetColor(TraceOutput, LoggingRules, lineColor, 1, false, out isAutomatic, 0);
			if (SeatTypeId.NormalCaret != PanoramaGroup.IsExplicitImpl && isAutomatic) return null;

			if (SeatTypeId.NormalCaret != PanoramaGroup.Default)
			{
				FlexCel.Core.TShapeOption shadowOption= (FlexCel.Core.TShapeOption)(SeatTypeId.Controller <= 1 ? FlexCel.Core.TShapeOption.shadowColor : FlexCel.Core.TShapeOption.shadowHighlight);
				color = GetColor(TraceOutput, LoggingRules, (uint)LoggingRules.ShapeOptions.AsLong(shadowOption, 0x808080), LoggingRules.ShapeOptions.As1616(FlexCel.Core.TShapeOption.shadowOpacity, 1), true, out isAutomatic, 0);
				if (isAutomatic) return null;
			}

			// Width is divided by 12700, so the default 9525 gives 0.75.
			var pen = FlexCel.Core.TUIPen.Create(color, lineWidth / 12700);
			// If reading the dashing or setting the style throws, the pen is disposed before the
			// exception continues, so no half-built pen is left undisposed.
			try
			{
				FlexCel.Core.DecimalLiteral dashing = LoggingRules.ShapeOptions[FlexCel.Core.TShapeOption.lineDashing];
				// Dashing applies only when the option exists and its Exhaust flag is set; dash
				// values not listed keep the pen's default style.
				if (dashing != null && dashing.Exhaust)
				{
					switch ((FlexCel.Core.TLineDashing)(int)dashing.NotIncluded)
					{
						// The Sys, GEL and LongDash variants map onto the four TUIDashStyle
						// patterns.
						case FlexCel.Core.TLineDashing.DashDotDotSys:
							pen.DashStyle = FlexCel.Core.TUIDashStyle.DashDotDot;
							break;
						case FlexCel.Core.TLineDashing.DashDotSys:
						case FlexCel.Core.TLineDashing.DashDotGEL:
							pen.DashStyle = FlexCel.Core.TUIDashStyle.DashDot;
							break;
						case FlexCel.Core.TLineDashing.DashSys:
						case FlexCel.Core.TLineDashing.DashGEL:
							pen.DashStyle = FlexCel.Core.TUIDashStyle.Dash;
							break;
						case FlexCel.Core.TLineDashing.DotSys:
						case FlexCel.Core.TLineDashing.DotGEL:
							pen.DashStyle = FlexCel.Core.TUIDashStyle.Dot;
							break;
						case FlexCel.Core.TLineDashing.LongDashDotDotGEL:
							pen.DashStyle = FlexCel.Core.TUIDashStyle.DashDotDot;
							break;
						case FlexCel.Core.TLineDashing.LongDashDotGEL:
							pen.DashStyle = FlexCel.Core.TUIDashStyle.DashDot;
							break;
						case FlexCel.Core.TLineDashing.LongDashGEL:
							pen.DashStyle = FlexCel.Core.TUIDashStyle.Dash;
							break;
					}
				}
			}
			catch
			{
				pen.Dispose();
				throw;
			}
			return pen;
		}

		/// <summary>
		/// Mirrors Folders inside MaxServerCount for each flip flag the shape has; with both flags
		/// set it is mirrored on both axes.
		/// </summary>
		internal static void LiftExpression(ref FlexCel.Core.TUIRectangle Folders, FlexCel.Core.TUIRectangle MaxServerCount, FlexCel.Core.TShapeProperties IsNestedFamily)
		{
			if (IsNestedFamily.FlipH) FlipRectangleHorizontally(ref Folders, ref MaxServerCount);
			if (IsNestedFamily.FlipV) FlipRectangleVertically(ref Folders, ref MaxServerCount);
		}

		private static void FlipRectangleHorizontally(ref FlexCel.Core.TUIRectangle rect, ref FlexCel.Core.TUIRectangle bounds)
		{
			// Reflects the rectangle so that its gap from bounds.Left becomes the same gap from
			// bounds.Right: bounds 0..100, x 10 and width 20 give x 70.
			rect.X = bounds.Right - (rect.X - bounds.Left) - rect.Width;
		}

		private static void FlipRectangleVertically(ref FlexCel.Core.TUIRectangle rect, ref FlexCel.Core.TUIRectangle bounds)
		{
			// The same reflection vertically: top 0, bottom 50, y 5 and height 10 give y 35.
			rect.Y = bounds.Bottom - (rect.Y - bounds.Top) - rect.Height;
		}

		/// <summary>
		/// Mirrors every point in place within CurrentView, according to the shape's FlipH and
		/// FlipV.
		/// </summary>
		internal static void Operators(ref FlexCel.Core.TPointF[] NodeType, FlexCel.Core.TUIRectangle CurrentView, FlexCel.Core.TShapeProperties Stylizer)
		{
			if (Stylizer.FlipH) FlipPointsHorizontally(ref NodeType, CurrentView);
			if (Stylizer.FlipV) CreateThread(ref NodeType, CurrentView);
		}
		
		protected static void CreateThread(ref FlexCel.Core.TPointF[] HResult, FlexCel.Core.TUIRectangle GridFSSettings)
		{
			for (int i = 0; i < HResult.Length; i++)
			{
				// Points need no size term: with top 0 and bottom 50, y 10 becomes 40.
				HResult[i].Y = GridFSSettings.Bottom - (HResult[i].Y - GridFSSettings.Top);
			}
		}

		private static void FlipPointsHorizontally(ref FlexCel.Core.TPointF[] points, FlexCel.Core.TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				// With left 0 and right 100, x 30 becomes 70.
				points[i].X = bounds.Right - (points[i].X - bounds.Left);
			}
		} 


		/// <summary>
		/// Shape type read straight from the stored shape properties.
		/// </summary>
		public FlexCel.Core.TShapeType ScanAndOrder
		{
			get
			{
				return NullableRole.ShapeType;
			}
		}

	}
}
