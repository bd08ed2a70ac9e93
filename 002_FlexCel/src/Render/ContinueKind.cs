/*
 * Turns a shape's stored drawing options into UI brushes, pens and images for rendering, and
 * mirrors rectangles and points for flipped shapes. A color value read from the options goes
 * through NonJsonPartial, which applies opacity on top of AddToNamespace; that decodes the value's
 * flag byte into a direct RGB value, a palette entry or a scheme reference, and EndInvoke resolves
 * a scheme reference by recursing into other shape colors and then applying a modification step.
 * ReplyUpdated picks the fill brush: texture through GetPrimaryKeys and ForFolder, gradient
 * through GetSizeInBytes, otherwise solid through ConvertText, while ToCode does the same for
 * DrawingML fill styles. ConstantAnswer builds the outline pen. The instance methods only forward
 * the fields set by the constructor to these static workers.
 */
using System;
using System.IO;
using FlexCel.Core;

using RectangleF = FlexCel.Core.TUIRectangle;
using Rectangle = FlexCel.Core.TUIRectangle;
using Color = FlexCel.Core.TUIColor;
using Bitmap = FlexCel.Core.TUIImage;
using PointF = FlexCel.Core.TPointF;
using DashStyle = FlexCel.Core.TUIDashStyle;
using Brush = FlexCel.Core.TUIBrush;
using Pen = FlexCel.Core.TUIPen;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds one shape's drawing context; the instance methods pass these fields to the static
	/// methods, which can also be called directly with other values.
	/// </summary>
	internal class ContinueKind
	{

		/// <summary>
		/// Supplies the FeatureSetup value given to texture brushes built through TestDateTime.
		/// </summary>
		public FlexCel.Core.BulkUpdater MaxBlobSize;

		/// <summary>
		/// Workbook used to look up palette colors and to load fill images.
		/// </summary>
		public FlexCel.Core.ExcelFile LineEnd;

		/// <summary>
		/// Shape whose options are read by the instance methods for fills, pens and images.
		/// </summary>
		public FlexCel.Core.TShapeProperties BackendError;

		/// <summary>
		/// Selects shadow drawing: a nonzero CoreQueues makes fills and pens take the shadow color,
		/// and AssignSym chooses between shadowColor and shadowHighlight.
		/// </summary>
		public ParentSource BindingType;

		/// <summary>
		/// Rectangle the fill brushes are laid out in.
		/// </summary>
		public FlexCel.Core.TUIRectangle MetadataHeader;

		public FlexCel.Core.TClippingStyle Neutral;

		/// <summary>
		/// Scale that multiplies fill image sizes and is the uniform texture scale for pattern and
		/// texture fills.
		/// </summary>
		public double BreakSession;
		/// <summary>
		/// Stores each argument without checks; nothing is built until a brush, pen or image method
		/// is called.
		/// </summary>
		public ContinueKind(FlexCel.Core.BulkUpdater ContextInfo, FlexCel.Core.ExcelFile KeyContainer, FlexCel.Core.TShapeProperties HmacProvider, ParentSource PreviousLine, FlexCel.Core.TUIRectangle DateTimeField, double Workspaces, FlexCel.Core.TClippingStyle AStringArray)
		{
			MaxBlobSize = ContextInfo;
			LineEnd = KeyContainer;
			BackendError = HmacProvider;
			BindingType = PreviousLine;
			MetadataHeader = DateTimeField;
			BreakSession = Workspaces;
			Neutral = AStringArray;
		}


		#region Color Methods

		//Returns a color from a given color definition.
		private static FlexCel.Core.TUIColor NonJsonPartial(FlexCel.Core.ExcelFile ParameterTypes, FlexCel.Core.TShapeProperties FailureReason, uint RoutePattern, double RenewalDate, bool XapFile, out bool ItemChanging, int EqualValidator)
		{
			// Resolves the base color first, so palette and scheme lookups are done before opacity
			// is applied.
			Color c = AddToNamespace(ParameterTypes, FailureReason, RoutePattern, XapFile, out ItemChanging, EqualValidator);

			// Only opacities below one replace the alpha; one or more keeps the alpha of the
			// resolved color. For example 0.5 gives Math.Round(127.5), which is 128.
			if (RenewalDate < 1.0)
			{
				int toAlpha = (int)Math.Round(RenewalDate * 255);
				return FlexCel.Core.TUIColor.FromArgb(toAlpha, (int)c.R, (int)c.G, (int)c.B);
			}
			return c;
		}

		//Returns a color from a given color definition.
		private static FlexCel.Core.TUIColor AddToNamespace(FlexCel.Core.ExcelFile MainModule, FlexCel.Core.TShapeProperties IsLarge, uint Optimisation, bool Restarted, out bool HeaderText, int RefireCount)
		{
			// The flag is raised only in the palette branch below; every other path leaves it
			// false.
			HeaderText = false;
			// The top byte holds the flags. The arithmetic shift sign-extends when bit 31 is set,
			// but the tests below only look at the low bits, so the result is unaffected.
			int blue = ((int)Optimisation & unchecked((int)0xFF000000)) >> 24;
			// Bit 0 of the flag byte means the low three bytes are the channels, red in the lowest
			// byte; for example 0x010000FF gives red 255, green 0, blue 0.
			if ((blue & 0x01) != 0)
			{
				return FlexCel.Core.TUIColor.FromArgb((int)Optimisation & 0xFF, ((int)Optimisation & 0xFF00) >> 8, ((int)Optimisation & 0x00FF0000) >> 16);
			}
			else if ((blue & 8) != 0)
			{
				// Palette branch: the low 16 bits minus 7 is a one-based palette index, so
				// 0x08000009 picks entry 2; only 1 to ColorPaletteCount is a real entry.
				int blue3 = ((int)Optimisation & 0xFFFF) - 7; //see description of color parsing in Word file format. pag: 1724
				if (blue3 > 0 && blue3 <= MainModule.ColorPaletteCount)
				{
					return MainModule.GetColorPalette(blue3);
				}

				// The index just past the palette is accepted only for fills: it returns opaque
				// black and raises the flag, which makes ConvertText return no brush.
				if (blue3 == MainModule.ColorPaletteCount + 1)
				{
					if (Restarted)
					{
						HeaderText = true;
						return FlexCel.Core.TUIColor.FromArgb(255, 0, 0, 0); //system black.
					}
				}

				// Any other out-of-range index falls back to white for fills and black for lines.
				if (Restarted)
				{
					return FlexCel.Core.Colors.White;
				}
				return FlexCel.Core.Colors.Black;
			}
			else if ((blue & 16) != 0)
			{
				// Scheme branch: the whole value and the recursion depth go to EndInvoke, which
				// may resolve other shape colors from it.
				return EndInvoke(MainModule, IsLarge, Optimisation, RefireCount);
			}

			// With no flag bit the value is read the same way as the bit 0 branch.
			return FlexCel.Core.TUIColor.FromArgb((int)Optimisation & 0xFF, ((int)Optimisation & 0xFF00) >> 8, ((int)Optimisation & 0x00FF0000) >> 16);
		}

		/// <summary>
		/// Maps the values 0 to 19 to fixed colors of LoadExample; 20 and every other value give an
		/// empty color.
		/// </summary>
		private static FlexCel.Core.TUIColor EmitFieldSize(long DefaultCharset)
		{
			switch (DefaultCharset)
			{
				case 0:
					return FlexCel.Core.LoadExample.IsConditional;
				case 1:
					return FlexCel.Core.LoadExample.LowerBound;
				case 2:
					return FlexCel.Core.LoadExample.WhiteSpaceText;
				case 3:
					return FlexCel.Core.LoadExample.Nester;
				case 4:
					return FlexCel.Core.LoadExample.IsUnicodeClass;
				case 5:
					return FlexCel.Core.LoadExample.DisplayName;
				case 6:
					return FlexCel.Core.LoadExample.WriteConcern;
				case 7:
					return FlexCel.Core.LoadExample.KeysPerIndex;
				case 8:
					return FlexCel.Core.LoadExample.ExecuteId;
				case 9:
					return FlexCel.Core.LoadExample.ExtentCount;
				case 10:
					return FlexCel.Core.LoadExample.MockDatabase;
				case 11:
					return FlexCel.Core.LoadExample.AnIEnumerable;
				case 12:
					return FlexCel.Core.LoadExample.JoinConditions;
				case 13:
					return FlexCel.Core.LoadExample.Standalone;
				case 14:
					return FlexCel.Core.LoadExample.ViewData;
				case 15:
					return FlexCel.Core.LoadExample.Successor;
				case 16:
					return FlexCel.Core.LoadExample.WasDisposed;
				case 17:
					return FlexCel.Core.LoadExample.Negotiate;
				case 18:
					return FlexCel.Core.LoadExample.SchemaProvider;
				case 19:
					return FlexCel.Core.LoadExample.ContentMd5;
				case 20:
					return FlexCel.Core.TUIColor.Empty;
			}
			return FlexCel.Core.TUIColor.Empty;
		}

		/// <summary>
		/// Adds the delta and clamps to the channel range; 200 plus 100 gives 255, and 30 minus 50
		/// gives 0.
		/// </summary>
		private static int CreateBuilder(int ReceivedEvents, int ShouldBeMapped)
		{
			int cc = ReceivedEvents + ShouldBeMapped;
			if (cc < 0) cc = 0;
			if (cc > 255) cc = 255;
			return cc;
		}

		/// <summary>
		/// Shifts all three channels by the same amount and keeps alpha.
		/// </summary>
		private static FlexCel.Core.TUIColor SetColumns(FlexCel.Core.TUIColor Buttons, int DummyParameter)
		{
			return Color.FromArgb(Buttons.A, CreateBuilder(Buttons.R, DummyParameter), CreateBuilder(Buttons.G, DummyParameter), CreateBuilder(Buttons.B, DummyParameter));
		}

		/// <summary>
		/// Like SetColumns but with a separate delta for each channel.
		/// </summary>
		private static FlexCel.Core.TUIColor TraceData(FlexCel.Core.TUIColor FixedLength, int NominalType, int NormalMode, int IsPreserveSig)
		{
			return Color.FromArgb(FixedLength.A, CreateBuilder(FixedLength.R, NominalType), CreateBuilder(FixedLength.G, NormalMode), CreateBuilder(FixedLength.B, IsPreserveSig));
		}

		/// <summary>
		/// Multiplies, truncates toward zero and clamps to 0 to 255; 200 times 0.6 gives 120.
		/// </summary>
		private static int NoPrefix(int StagedEvents, double LastKey)
		{
			int result = (int)(StagedEvents * LastKey);
			if (result < 0)
			{
				return 0;
			}
			else
			{
				return result > 255 ? 255 : result;
			}
		}


		/// <summary>
		/// Scales each channel toward zero, which darkens; factor 0.6 turns 200, 100, 50 into 120,
		/// 60, 30. Alpha is kept.
		/// </summary>
		private static FlexCel.Core.TUIColor InferWithType(FlexCel.Core.TUIColor UtcNow, double UnitPrice)
		{
			return Color.FromArgb(UtcNow.A, NoPrefix(UtcNow.R, UnitPrice), NoPrefix(UtcNow.G, UnitPrice), NoPrefix(UtcNow.B, UnitPrice));
		}

		/// <summary>
		/// Scales each channel's distance from 255, which lightens; channel 55 with factor 0.6
		/// gives 255 minus 120, that is 135.
		/// </summary>
		private static FlexCel.Core.TUIColor WriteHeader(FlexCel.Core.TUIColor StartsLine, double Modifier)
		{
			return Color.FromArgb(StartsLine.A, 255 - (NoPrefix(255 - StartsLine.R, Modifier)), 255 - (NoPrefix(255 - StartsLine.G, Modifier)), 255 - (NoPrefix(255 - StartsLine.B, Modifier)));
		}

		// Technical details:
		// --------------------
		// (1) Definition of colors:
		// 	[31...24]	[23...16]	[15...8]	[7...0]
		// 	   "1"       "Blue"       Green      Red
		// 	  "10100"    "CTEntry"    "Index"    "None"
		//
		// The "^" operator is "exclusive or".
		private static FlexCel.Core.TUIColor EndInvoke(FlexCel.Core.ExcelFile Queues, FlexCel.Core.TShapeProperties CamelCased, long IsImported, int ParentProperty)
		{
			// Depth guard: each nested NonJsonPartial call below passes the depth plus one, so
			// colors that refer back to each other stop with an empty color after 20 levels.
			if (ParentProperty > 20) return FlexCel.Core.TUIColor.Empty;
			// Small values go to the fixed color table and skip the flag handling below.
			if (IsImported <= 20 /*smSysColorsStart*/) return EmitFieldSize(IsImported);

			FlexCel.Core.TUIColor result = FlexCel.Core.TUIColor.Empty;

			// Bit 0x8000 presets gray, which remains the result when the low byte matches none of
			// the cases below.
			if ((IsImported & 0x8000) != 0)
			{
				result = Colors.Gray;
			}

			// The modification parameter sits in bits 16 to 23; for 0x106601F0 it is 0x66, which
			// is 102.
			int alpha = (int)(IsImported & 0xFF0000L) >> 16;

			//Get the system color from the List
			switch (IsImported & 0xFF)
			{
				// Each of these cases resolves another color of the same shape with its own
				// opacity; the low byte only selects which option is read.
				case 0xF0:
					{
						bool displayDashing;
						result = NonJsonPartial(Queues, CamelCased, (uint)CamelCased.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillColor, 0), CamelCased.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1), true, out displayDashing, ParentProperty + 1);
						break;
					}
				case 0xF1:
					{
						bool displayDashing;
						// 0xF1 uses the line color when the line option reads true, with true as
						// the default, and otherwise the fill color.
						if (CamelCased.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoLineDrawDash, true, 3))
							result = NonJsonPartial(Queues, CamelCased, (uint)CamelCased.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineColor, 8421504), CamelCased.ShapeOptions.As1616(FlexCel.Core.TShapeOption.lineOpacity, 1), true, out displayDashing, ParentProperty + 1);
						else 
							result = NonJsonPartial(Queues, CamelCased, (uint)CamelCased.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillColor, 0), CamelCased.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1), true, out displayDashing, ParentProperty + 1);
						break;
					}
				case 0xF2:
					{
						bool displayDashing;
						result = NonJsonPartial(Queues, CamelCased, (uint)CamelCased.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineColor, 0), CamelCased.ShapeOptions.As1616(FlexCel.Core.TShapeOption.lineOpacity, 1), true, out displayDashing, ParentProperty + 1);
						break;
					}
				case 0xF3:
					{
						bool displayDashing;
						result = NonJsonPartial(Queues, CamelCased, (uint)CamelCased.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.shadowColor, 0), CamelCased.ShapeOptions.As1616(FlexCel.Core.TShapeOption.shadowOpacity, 1), true, out displayDashing, ParentProperty + 1);
						break;
					}
				case 0xF5:
					{
						bool displayDashing;
						result = NonJsonPartial(Queues, CamelCased, (uint)CamelCased.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillBackColor, 0), CamelCased.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillBackOpacity, 1), true, out displayDashing, ParentProperty + 1);
						break;
					}
				case 0xF6:
					{
						bool displayDashing;
						// The line back color has no opacity option here, so it is passed a fixed
						// opacity of one.
						result = NonJsonPartial(Queues, CamelCased, (uint)CamelCased.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineBackColor, 0), 1, true, out displayDashing, ParentProperty + 1);
						break;
					}
				case 0xF7:
					{
						bool displayDashing;
						result = NonJsonPartial(Queues, CamelCased, (uint)CamelCased.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillColor, 0), CamelCased.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1), true, out displayDashing, ParentProperty + 1);
						break;
					}
				case 0xFF:
					// 0xFF reads the channels one byte higher than the usual layout: red from bits
					// 8 to 15, green from 16 to 23 and blue from 24 to 31.
					result = Color.FromArgb((int)((IsImported & 0xFF00L) >> 8), (int)((IsImported & 0xFF0000L) >> 16), (int)((IsImported & 0xFF000000L) >> 24));
					break;
			}


			// Bits 8 to 11 choose how the parameter modifies the color. Traced for 0x106601F0: the
			// fill color 200, 100, 50 is darkened by 102 divided by 255, that is 0.4, giving 80,
			// 40, 20.
			switch (IsImported & 0xF00)
			{
				case 0x100:
					result = InferWithType(result, alpha / (double)0xFF);
					break;
				case 0x200:
					result = WriteHeader(result, alpha / (double)0xFF);
					break;
				case 0x300:
					// 0x300 adds the raw parameter to every channel and 0x400 subtracts it, both
					// clamped.
					result = SetColumns(result, alpha);
					break;
				case 0x400:
					result = SetColumns(result, -alpha);
					break;
				case 0x500:
					// Takes the base colour's channels from a gray made from the parameter, clamped;
					// for example base red 100 with parameter 200 gives 100.
					result = TraceData(Color.FromArgb(alpha, alpha, alpha), -result.R, -result.G, -result.B);
					break;
				case 0x600:
					// Thresholds each channel against the parameter; with 128, a channel of 127
					// becomes 0 and one of 128 becomes 255.
					int r = result.R < alpha ? 0 : 255;
					int g = result.G < alpha ? 0 : 255;
					int b = result.B < alpha ? 0 : 255;
					result = Color.FromArgb(result.A, r, g, b);
					break;
			}

			// Flips the top bit of each channel, so 200 becomes 72; this runs before the inversion
			// below when both bits are set.
			if ((IsImported & 0x4000) != 0)
			{
				result = Color.FromArgb(result.R ^ 0x80, result.G ^ 0x80, result.B ^ 0x80);
			}

			if ((IsImported & 0x2000) != 0)
			{
				// Inverts each channel, so 72 becomes 183.
				result = Color.FromArgb(255 - result.R, 255 - result.G, 255 - result.B);
			}

			return result;
		}
		#endregion

		#region Brushes and Pens
		/// <summary>
		/// True when CoreQueues is zero or when the argument is false.
		/// </summary>
		protected bool CreateFolding(bool ResultUrl)
		{
			return (int)BindingType.CoreQueues == 0 || !ResultUrl;
		}
		/// <summary>
		/// Creates a new color blend with the same colors as the original, but backwards.
		/// </summary>
		/// <param name="EventName">Original colorblend</param>
		/// <param name="Inventory">For how much time to keep the first color unaffected.</param>
		/// <returns>The same colorblend.</returns>
		private static FlexCel.Core.TUIColorBlend DeleteText(FlexCel.Core.TUIColorBlend EventName, double Inventory)
		{
			// Builds 2l minus 1 stops by mirroring. With stops c0 at 0 and c1 at 1 and Inventory
			// 0.5: c1 at 0, c0 at 0.5, c1 at 1. The middle index is written by both assignments,
			// and the second write wins.
			int l = EventName.Count;
			FlexCel.Core.TUIColorBlend ret = new Core.TUIColorBlend(l * 2 - 1);
			for (int i = 0; i < l; i++)
			{
				ret[i] = new TUIGradientStop((1 - EventName[l - i - 1].Position) * Inventory, EventName[l - 1 - i].Color);
				ret[l * 2 - 2 - i] = new TUIGradientStop(Inventory + EventName[l - i - 1].Position * (1 - Inventory), EventName[l - 1 - i].Color);
			}

			return ret;
		}

		private static FlexCel.Core.TUIColorBlend RemoveParent(FlexCel.Core.ExcelFile Forename, FlexCel.Core.TShapeProperties RequestResults, byte[] AnotherInt, double AliasToken, double Uptime, double LastExpr, bool VersionMinor, FlexCel.Core.TUIColor ViewBag, FlexCel.Core.TUIColor Counter6)
		{
			// Each entry is 8 bytes; arrays shorter than 14 bytes give no entries.
			int l = (AnotherInt.Length - 6) / 8; //AnotherInt has the complete property. We will ignore the first 6 bytes.
			FlexCel.Core.TUIColorBlend ret = new Core.TUIColorBlend(l);
			int pos = 6;
			for (int i = 0; i < l; i++)
			{
				bool displayDashing;
				// Opacity runs linearly from Uptime at the first entry to AliasToken at the last.
				// With front 1 and back 0.5 and three entries it is 0.5, 0.75 and 1. With a single
				// entry 0 divided by 0.0 gives NaN, which fails the below-one test in
				// NonJsonPartial, so that color keeps its own alpha.
				Color c = NonJsonPartial(Forename, RequestResults, BitConverter.ToUInt32(AnotherInt, pos), Uptime + (AliasToken - Uptime) * i / (l - 1.0), true, out displayDashing, 0);
				// The position is read from bytes 5 and 6 of the entry and turned around as 1
				// minus value over 256.
				double p = (1 - BitConverter.ToUInt16(AnotherInt, pos + 5) / 256.0);
				// Entries are stored in reverse order to match the turned-around positions.
				ret[l - 1 - i] = new TUIGradientStop(p, c);
				pos += 8;
			}
			ret.EnsureMinimumAndMaximum(ViewBag, Counter6);


			// The blend is inverted only after the end colors are fixed, then split in two when
			// the focus lies strictly between 0 and 1.
			if (VersionMinor)
				ret.InvertColorBlend();

			if (LastExpr > 0 && LastExpr < 1)
				ret = DeleteText(ret, LastExpr);

			return ret;
		}




		/// <summary>
		/// Builds a gradient brush from the shape's fill colors, opacities, angle and focus;
		/// returns null when the fill rectangle is empty.
		/// </summary>
		internal static FlexCel.Core.TUIBrush GetSizeInBytes(FlexCel.Core.ExcelFile RouteLength, FlexCel.Core.TShapeProperties ClassType, FlexCel.Core.TUIRectangle TypeParsers, FlexCel.Core.TFillType Required)
		{
			Rectangle RectF = TypeParsers;
			// When this fill option reads true, the brush rectangle comes from the fillRect
			// options instead of the passed rectangle.
			if (ClassType.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoFillHitTest, false, 1))
				RectF = FlexCel.Core.TUIRectangle.FromLTRB(ClassType.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectLeft, 0), ClassType.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectTop, 0), ClassType.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectRight, 0), ClassType.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectBottom, 0));

			// A zero or negative size means no brush, so callers draw no fill.
			if (RectF.Width <= 0 || RectF.Height <= 0) return null;

			bool displayDashing;

			double fillFrontOp = ClassType.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1);
			// A missing color defaults to uint.MaxValue, whose flag byte has bit 0 set, so it
			// resolves to channels 255, 255, 255.
			Color colorFill = NonJsonPartial(RouteLength, ClassType, ClassType.ShapeOptions.OnInlineType(FlexCel.Core.TShapeOption.fillColor, uint.MaxValue), fillFrontOp, true, out displayDashing, 0);

			double fillBackOp = ClassType.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillBackOpacity, 1);
			Color colorBack = NonJsonPartial(RouteLength, ClassType, ClassType.ShapeOptions.OnInlineType(FlexCel.Core.TShapeOption.fillBackColor, uint.MaxValue), fillBackOp, true, out displayDashing, 0);

			// The angle is 16.16 fixed point; the loops bring it into the open range from -360 to
			// 360, so 450 becomes 90 and -400 becomes -40.
			double angle = ClassType.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillAngle, 0);

			while (angle <= -360) angle += 360;
			while (angle >= 360) angle -= 360;

			// Focus is clamped to -100..100, a negative focus is moved up by 100 with the colors
			// swapped, and the result turned into a fraction. Traces: 50 gives 0.5; -30 gives 0.3
			// swapped; 0 gives 0 swapped; 100 gives 0 unswapped; -100 toggles twice and gives 0
			// unswapped.
			double Focus = ClassType.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillFocus, 0);
			bool Invert = false;
			if (Focus < -100) Focus = -100;
			if (Focus > 100) Focus = 100;
			if (Focus < 0)
			{
				Focus = Focus + 100;
				Invert = !Invert;
			}
			Focus = 1 - (Focus / 100);
			if (Focus == 1)
			{
				Focus = 0;
				Invert = !Invert;
			}

			// A negative angle is turned by 180 to point the other way; the colors are swapped for
			// this only when the focus lies strictly inside 0 and 1. For example -40 becomes 140.
			if (angle < 0)
			{
				angle += 180;
				if (Focus > 0 && Focus < 1)
				{
					Invert = !Invert;
				}
			}

			if (Invert)
			{
				// Swapping both colors and opacities keeps each opacity with its color.
				ItemQuestion2(ref fillFrontOp, ref colorFill, ref fillBackOp, ref colorBack);
			}

			byte[] ExtraData = ClassType.ShapeOptions.AsByteArray(FlexCel.Core.TShapeOption.fillShadeColors);
			{
				bool isSASheet = true; //Should be the same for other systems

				// Only ShadeShape and ShadeCenter build a path brush; all other fill types
				// reaching here fall through to the linear brush.
				switch (Required)
				{
					case FlexCel.Core.TFillType.ShadeShape:
						{
							TUIPathGradientBrush path = FlexCel.Core.TUIPathGradientBrush.PersistChanges(RectF);
							path.CenterColor = colorFill;
							path.SurroundColor = colorBack;

							if (ExtraData != null && ExtraData.Length > 0)
							{
								// A color list in fillShadeColors replaces the two-color gradient;
								// without it the path brush uses 1 minus Focus while the linear
								// brush uses Focus.
								path.InterpolationColors = RemoveParent(RouteLength, ClassType, ExtraData, fillFrontOp, fillBackOp, Focus, Invert, colorBack, colorFill);
							}
							else path.SetSigmaBellShape(1-Focus);

							return path;
						}
					case FlexCel.Core.TFillType.ShadeCenter:
						{
							TUIPathGradientBrush path = FlexCel.Core.TUIPathGradientBrush.PersistChanges(RectF);
							path.CenterColor = colorFill;
							path.SurroundColor = colorBack;

							// Both offsets are 16.16 fractions; the centre is placed on the passed
							// rectangle, not on the fill rectangle.
							double l = ClassType.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillToLeft, 0);
							double t = ClassType.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillToTop, 0);

							// The offsets are fractions of the width and height, so one half
							// places the centre in the middle.
							path.CenterPoint = new FlexCel.Core.TPointF(TypeParsers.Left + l * TypeParsers.Width, TypeParsers.Top + t * TypeParsers.Height);

							if (ExtraData != null && ExtraData.Length > 0)
							{
								path.InterpolationColors = RemoveParent(RouteLength, ClassType, ExtraData, fillFrontOp, fillBackOp, Focus, Invert, colorBack, colorFill);
							}
							else path.SetSigmaBellShape(1-Focus);

							return path;
						}

				}


				// The stored angle is turned into the brush's direction as minus the angle minus
				// 90, so 0 gives -90 and 90 gives -180.
				TUILinearGradientBrush br = FlexCel.Core.TUILinearGradientBrush.Create(RectF, colorFill, colorBack, -angle - 90, isSASheet);
				if (ExtraData != null && ExtraData.Length > 0)
				{
					br.InterpolationColors = RemoveParent(RouteLength, ClassType, ExtraData, fillFrontOp, fillBackOp, Focus, Invert, colorBack, colorFill);
				}
				else br.SetSigmaBellShape(Focus);

				return br;
			}
		}

		/// <summary>
		/// Swaps the two colors and the two opacities in one step.
		/// </summary>
		private static void ItemQuestion2(ref double PageCount, ref FlexCel.Core.TUIColor ShowModifiers, ref double Value2, ref FlexCel.Core.TUIColor CurrentProcess)
		{
			Core.TUIColor tempColor = ShowModifiers;
			ShowModifiers = CurrentProcess;
			CurrentProcess = tempColor;

			double tempOp = Value2;
			Value2 = PageCount;
			PageCount = tempOp;

		}

		/// <summary>
		/// Loads the fill image for this shape with the stored workbook, shape and scale.
		/// </summary>
		internal FlexCel.Core.TUIImage Activated(FlexCel.Core.TFillType Classification, out FlexCel.Core.TUIImageAttributes Insertions, out double ReturnToUrl, out double StartColumn)
		{
			return ForFolder(LineEnd, BackendError, Classification, out Insertions, out ReturnToUrl, out StartColumn, BreakSession);

		}
		internal static TUIImage ForFolder(FlexCel.Core.ExcelFile ThisName, FlexCel.Core.TShapeProperties BindName, TFillType HasThis, out FlexCel.Core.TUIImageAttributes OpenWindows, out double CodeSize, out double CanSetText, double PauseRequested)
		{
			// The stream also yields the image attributes and the stored size; a null stream means
			// no image. The stream is disposed once the image is loaded.
			using (Stream str = BindName.TransformLock(ThisName, HasThis, out OpenWindows, out CodeSize, out CanSetText))
			{
				if (str == null)
				{
					return null;
				}
				Bitmap Result = Core.TUIImage.FromStream(str);
				// Both sizes are scaled; if either ends up zero, both fall back to the image's
				// unscaled size in points. For example width 100 with scale 2 gives 200.
				CanSetText = CanSetText * PauseRequested;
				CodeSize = CodeSize * PauseRequested;
				if (CodeSize == 0 || CanSetText == 0)
				{
					CodeSize = Result.WidthInPoints;
					CanSetText = Result.HeightInPoints;
				}
                double OpOp = BindName.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1);
				// Pattern fills are recolored with the back and fore colors, each with the fill
				// opacity, and return before the transparency step below.
				if (HasThis == FlexCel.Core.TFillType.Pattern)
				{
					bool displayDashing;
					Color BackColor = NonJsonPartial(ThisName, BindName, BindName.ShapeOptions.OnInlineType(FlexCel.Core.TShapeOption.fillBackColor, uint.MaxValue), OpOp, true, out displayDashing, 0);
					Color ForeColor = NonJsonPartial(ThisName, BindName, BindName.ShapeOptions.OnInlineType(FlexCel.Core.TShapeOption.fillColor, uint.MaxValue), OpOp, true, out displayDashing, 0);
					TUIImageAttributes.ColorImage(ref OpenWindows, BackColor, ForeColor);
					return Result;
				}

				// Other fills get transparency only when the opacity is below one.
				if (OpOp < 1)
				{
					TUIImageAttributes.MakeTransparent(ref OpenWindows, OpOp);
				}
				return Result;
			}
		}

		/// <summary>
		/// Builds a texture brush from the fill image; returns null when no image can be loaded.
		/// </summary>
		internal static TUIBrush GetPrimaryKeys(FlexCel.Core.BulkUpdater PushedToken, FlexCel.Core.ExcelFile DownloadedPath, FlexCel.Core.TShapeProperties Topics, TFillType ExtraParsers, TUIRectangle TraceLog, double ParameterType)
		{
			FlexCel.Core.TUIImageAttributes Attr = null;
			try
			{
				double w, h;
				using (TUIImage OriginalBitmap = ForFolder(DownloadedPath, Topics, ExtraParsers, out Attr, out w, out h, ParameterType))
				{
					if (OriginalBitmap == null)
					{
						return null;
					}
					// Both images are disposed when their using blocks end, after the brush has
					// been created.
					using (TUIImage AdjBitmap = OriginalBitmap.GetJsonText(Attr))
					{
						double[] Transform;

						Transform = HttpUrl4(ExtraParsers, ref TraceLog, ParameterType, AdjBitmap);
						return TUITextureBrush.Create(AdjBitmap, Transform, PushedToken.FeatureSetup());
					}
				}
			}
			finally
			{
				// Runs even when the image is null or an exception is thrown, so the attributes
				// from ForFolder are always released.
				if (Attr != null) Attr.Dispose();
			}
		}

		/// <summary>
		/// Returns six transform elements: 0 and 3 scale, 4 and 5 move the texture to the
		/// rectangle's top left, and 1 and 2 stay zero.
		/// </summary>
		public static double[] HttpUrl4(TFillType ImportAction, ref TUIRectangle Employer, double Steppers, TUIImage InterfaceType)
		{
			double[] Transform = new double[6];
			Transform[4] = Employer.Left;
			Transform[5] = Employer.Top;
			// Pictures are stretched to the rectangle; a 200 by 100 rectangle with a 50 by 50
			// image gives scales 4 and 2.
			if (ImportAction == TFillType.Picture && InterfaceType.Width > 0 && InterfaceType.Height > 0 && Employer.Height > 0 && Employer.Width > 0)
			{
				Transform[0] = Employer.Width / InterfaceType.Width;
				Transform[3] = Employer.Height / InterfaceType.Height;
			}
			else if (ImportAction != TFillType.Picture) //fill
			{
				Transform[0] = Steppers;
				Transform[3] = Steppers;
			}
			else //picture with empty size.
			{
				Transform[0] = 1;
				Transform[3] = 1;
			}
			return Transform;
		}


		/// <summary>
		/// Builds a solid brush from the fill color, or the shadow color, then applies the
		/// requested lightening or darkening.
		/// </summary>
		internal static TUIBrush ConvertText(FlexCel.Core.ExcelFile LogFile, FlexCel.Core.TShapeProperties MaxDocuments, ParentSource SourceVersion, FlexCel.Core.TcpCommand ImportsClauses)
		{
			double op = MaxDocuments.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1);
			bool displayDashing;
			FlexCel.Core.TUIColor FillColor = NonJsonPartial(LogFile, MaxDocuments, MaxDocuments.ShapeOptions.OnInlineType(FlexCel.Core.TShapeOption.fillColor, uint.MaxValue), op, true, out displayDashing, 0);
			// Outside the MaximumAge mode a fill color that raised the flag gives no brush.
			if (SourceVersion.CoreQueues != ImportFixture.MaximumAge)
			{
				if (displayDashing) return null; //It is dashing
			}

			// A nonzero CoreQueues replaces the fill color with the shadow color and shadow
			// opacity, and a flagged shadow color always gives no brush.
			if ((int) SourceVersion.CoreQueues != 0)
			{
				var ShadowProp = (SourceVersion.AssignSym <= 1) ? FlexCel.Core.TShapeOption.shadowColor : FlexCel.Core.TShapeOption.shadowHighlight;
				FillColor = NonJsonPartial(LogFile, MaxDocuments, (uint)MaxDocuments.ShapeOptions.AsLong(ShadowProp, 8421504), MaxDocuments.ShapeOptions.As1616(FlexCel.Core.TShapeOption.shadowOpacity, 1), true, out displayDashing, 0);
				if (displayDashing) return null; //It is dashing
			}

			// Static gives no brush; the others lighten or darken by 0.6 or 0.8, and
			// IsOriginalFile and any unlisted value keep the color.
			switch (ImportsClauses)
			{
				case FlexCel.Core.TcpCommand.Static:
					return null;
				case FlexCel.Core.TcpCommand.FieldParts:
					FillColor = WriteHeader(FillColor, 0.6);
					break;
				case FlexCel.Core.TcpCommand.DwReserved1:
					FillColor = WriteHeader(FillColor, 0.8);
					break;
				case FlexCel.Core.TcpCommand.Applicables:
					FillColor = InferWithType(FillColor, 0.6);
					break;
				case FlexCel.Core.TcpCommand.NotIntercepted:
					FillColor = InferWithType(FillColor, 0.8);
					break;
				case FlexCel.Core.TcpCommand.IsOriginalFile:
					break;
			}

			return FlexCel.Core.TUISolidBrush.Create(FillColor);
		}

		/// <summary>
		/// Shorthand for GlobalIsAlias with false.
		/// </summary>
		internal FlexCel.Core.TUIBrush ChannelGetter()
		{
			return GlobalIsAlias(false);
		}

		/// <summary>
		/// Uses the IsOriginalFile adjustment, which keeps the color unchanged.
		/// </summary>
		internal FlexCel.Core.TUIBrush GlobalIsAlias(bool SelectionBrush)
		{
			return TestDateTime(SelectionBrush, FlexCel.Core.TcpCommand.IsOriginalFile);
		}

		internal FlexCel.Core.TUIBrush TestDateTime(bool AsBsonSymbol, FlexCel.Core.TcpCommand KeyMap)
		{
			return ReplyUpdated(MaxBlobSize, LineEnd, MetadataHeader, BackendError, BindingType, BreakSession, AsBsonSymbol, KeyMap);
		}

		/// <summary>
		/// Chooses the kind of fill brush for a shape, or null when nothing is to be filled.
		/// </summary>
		protected static TUIBrush ReplyUpdated(FlexCel.Core.BulkUpdater NumJobsFired, FlexCel.Core.ExcelFile IsConnected, TUIRectangle IsInt32, FlexCel.Core.TShapeProperties ImportFromFile, ParentSource IsDefType, double InfoMessages, bool Append, FlexCel.Core.TcpCommand InnerContent)
		{
			if (ImportFromFile.ShapeOptions == null) return null;
			// With CoreQueues zero, or JobtypeField when Append is false, the fill option must
			// read true, defaulting to the inverse of Append; otherwise there is no fill.
			if ((int)IsDefType.CoreQueues == 0 || (IsDefType.CoreQueues == ImportFixture.JobtypeField && !Append))
			{
				if (!ImportFromFile.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoFillHitTest, !Append, 4)) return null;
			}

			// Only CoreQueues zero looks at the fill type, defaulting to Solid; any other value
			// goes straight to the solid shadow brush.
			if ((int)IsDefType.CoreQueues == 0)
			{
				int fillType = ImportFromFile.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillType, (int)FlexCel.Core.TFillType.Solid);

				switch ((FlexCel.Core.TFillType)fillType)
				{
					case FlexCel.Core.TFillType.Pattern:
					case FlexCel.Core.TFillType.Texture:
					case FlexCel.Core.TFillType.Picture:
						return GetPrimaryKeys(NumJobsFired, IsConnected, ImportFromFile, (FlexCel.Core.TFillType)fillType, IsInt32, InfoMessages);
					case FlexCel.Core.TFillType.Shade:
					case FlexCel.Core.TFillType.ShadeCenter:
					case FlexCel.Core.TFillType.ShadeShape:
					case FlexCel.Core.TFillType.ShadeScale:
					case FlexCel.Core.TFillType.ShadeTitle:
						return GetSizeInBytes(IsConnected, ImportFromFile, IsInt32, (FlexCel.Core.TFillType)fillType);
				}
			}

			// Solid and any fill type not listed above also end here.
			return ConvertText(IsConnected, ImportFromFile, IsDefType, InnerContent);
		}

		#region DrawingMLBrushes
		/// <summary>
		/// Builds a brush from a DrawingML fill style; null input and no-fill styles give null.
		/// </summary>
		public static Brush ToCode(FlexCel.Core.TUIRectangle NumberOfFiles, FlexCel.Core.BulkUpdater IsReachable, FlexCel.Core.ExcelFile TestStreamName, FlexCel.Core.TFillStyle PersistIfNull, double LongValue)
		{
			if (PersistIfNull == null) return null;

			switch (PersistIfNull.FillStyleType)
			{
				case FlexCel.Core.TFillStyleType.NoFill:
					return null;

				case FlexCel.Core.TFillStyleType.Solid:
					var fillColor = ((FlexCel.Core.TSolidFill)PersistIfNull).Color.ToColor(TestStreamName);
					return FlexCel.Core.TUISolidBrush.Create(fillColor);

				case FlexCel.Core.TFillStyleType.Gradient:
					var Gradient = (FlexCel.Core.TGradientFill)PersistIfNull;
					var Lin = Gradient.GradientDef as FlexCel.Core.TDrawingLinearGradient;
					var steps = Gradient.GradientStops;
					// A gradient without stops gives no brush.
					if (steps == null || steps.Length < 1) return null;

                    if (Lin != null)
					{
                        // The first and last stops set the two end colors; the full stop list
                        // replaces them only when there are more than two.
                        var cF = steps[0].Color.ToColor(TestStreamName);
                        var cB = steps[steps.Length - 1].Color.ToColor(TestStreamName);
                        var br = FlexCel.Core.TUILinearGradientBrush.Create(NumberOfFiles, cF, cB, Lin.Angle, Gradient.RotateWithShape);
						if (steps.Length > 2)
						{
							br.InterpolationColors = FromFile(steps, TestStreamName, false);
						}
							return br;
					}
					else
					{
						TUIPathGradientBrush br = FlexCel.Core.TUIPathGradientBrush.PersistChanges(NumberOfFiles);
						// Non-linear gradients always get the stop list, passed turned around for
						// the path brush.
						br.InterpolationColors = FromFile(steps, TestStreamName, true);
						return br;
					}

				case FlexCel.Core.TFillStyleType.Blip:
					var blip = (FlexCel.Core.TBlipFill)PersistIfNull;
					// Uses the Picture transform, so the picture is stretched to the rectangle;
					// the bitmap is disposed after the brush is created.
					using (Bitmap bmp = RemoveDocument(blip.Blip.PictureData))
					{
						if (bmp == null) return null;
						return TUITextureBrush.Create(bmp, HttpUrl4(FlexCel.Core.TFillType.Picture, ref NumberOfFiles, LongValue, bmp), IsReachable.FeatureSetup());
					}
					
				case FlexCel.Core.TFillStyleType.Pattern:
					var PatternFill = (FlexCel.Core.TPatternFill)PersistIfNull;
					return FlexCel.Core.TUIHatchBrush.Create(FormatLabel(PatternFill.Pattern), PatternFill.FgColor.ToColor(TestStreamName), PatternFill.BgColor.ToColor(TestStreamName));

				case FlexCel.Core.TFillStyleType.Group:
					//GroupFills are for groups only and should not been seen here.
					return null;

				default:
					//Should never reach here as long as we enumerate all fill types.
					return null;
			}
		}

		/// <summary>
		/// Returns null for null data; the memory stream is disposed once the image has been read.
		/// </summary>
		private static Bitmap RemoveDocument(byte[] Printer)
		{
			if (Printer == null) return null;
			using (MemoryStream bms = new MemoryStream(Printer))
			{
				return Core.TUIImage.FromStream(bms);
			}
		}

		/// <summary>
		/// Maps DrawingML pattern kinds to hatch styles; any pattern not listed maps to Percent90.
		/// </summary>
		private static FlexCel.Core.TUIHatchStyle FormatLabel(FlexCel.Core.TDrawingPattern HasBeenFlushed)
		{
			switch (HasBeenFlushed)
			{
				case FlexCel.Core.TDrawingPattern.pct5:
					return TUIHatchStyle.Percent05;
                case FlexCel.Core.TDrawingPattern.pct10:
					return TUIHatchStyle.Percent10;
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
		/// When turning around, each position becomes 1 minus position and is stored at the
		/// mirrored index, so ascending order is kept: stops at 0, 0.3 and 1 become 0, 0.7 and 1
		/// with the colors reversed.
		/// </summary>
		private static FlexCel.Core.TUIColorBlend FromFile(FlexCel.Core.TDrawingGradientStop[] OrderbyToken, FlexCel.Core.ExcelFile Gender, bool UserErrorIcon)
		{
			TUIColorBlend result= new Core.TUIColorBlend(OrderbyToken.Length);
			for (int i = 0; i < OrderbyToken.Length; i++)
			{
				var colorPos = UserErrorIcon? 1-OrderbyToken[i].Position: OrderbyToken[i].Position;
				var dest = UserErrorIcon ? OrderbyToken.Length - i - 1 : i;
				result[dest] = new FlexCel.Core.TUIGradientStop(colorPos, OrderbyToken[i].Color.ToColor(Gender));
			}

			return result;
		}

		#endregion

		/// <summary>
		/// Shorthand for ConnectSslTo with true as the line option default.
		/// </summary>
		internal FlexCel.Core.TUIPen BuildLambda()
		{
			return ConnectSslTo(true);
		}

		internal FlexCel.Core.TUIPen ConnectSslTo(bool NullObject)
		{
			return ConstantAnswer(LineEnd, BackendError, BindingType, NullObject);
		}

		/// <summary>
		/// Builds the outline pen, or null when the shape has no line.
		/// </summary>
		internal static FlexCel.Core.TUIPen ConstantAnswer(FlexCel.Core.ExcelFile LocationImage, FlexCel.Core.TShapeProperties DateOfBirth, ParentSource SomeSource, bool ValueInt)
		{
			// The default 0xFF000000 has bit 0 of the flag byte set, so a missing line color
			// resolves to channels 0, 0, 0.
			uint lineColor = DateOfBirth.ShapeOptions.OnInlineType(FlexCel.Core.TShapeOption.lineColor, 0xFF000000);
			// Outside the MaximumAge mode a shape whose line option reads false, defaulting to the
			// argument, gets no pen.
			if (SomeSource.CoreQueues != ImportFixture.MaximumAge && !DateOfBirth.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoLineDrawDash, ValueInt, 3)) return null;

			// Widths are stored in units of 1/12700 point, so the default 9525 gives 0.75 point in
			// the division below.
			double lineWidth = DateOfBirth.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineWidth, 9525); //0.75pt
			bool displayDashing;
			// Lines resolve their color with fill mode off and opacity one, so an out-of-range
			// palette index gives black.
			FlexCel.Core.TUIColor LineColor = NonJsonPartial(LocationImage, DateOfBirth, lineColor, 1, false, out displayDashing, 0);
			if (SomeSource.CoreQueues != ImportFixture.MaximumAge)
			{
				if (displayDashing) return null;
			}

			// In shadow mode the pen takes the shadow color and shadow opacity instead, and a
			// flagged shadow color gives no pen.
			if ((int) SomeSource.CoreQueues != 0)
			{
				var ShadowProp = (SomeSource.AssignSym <= 1) ? FlexCel.Core.TShapeOption.shadowColor : FlexCel.Core.TShapeOption.shadowHighlight;
				LineColor = NonJsonPartial(LocationImage, DateOfBirth, (uint)DateOfBirth.ShapeOptions.AsLong(ShadowProp, 8421504), DateOfBirth.ShapeOptions.As1616(FlexCel.Core.TShapeOption.shadowOpacity, 1), true, out displayDashing, 0);
				if (displayDashing) return null;
			}

			TUIPen Result = FlexCel.Core.TUIPen.Create(LineColor, lineWidth / 12700);
			try
			{
                FlexCel.Core.JToken ld = DateOfBirth.ShapeOptions[FlexCel.Core.TShapeOption.lineDashing];
				if (ld != null && ld.ReleaseNotes)
				{
                    // The system and other variants of a dash map to the same style, and the long
                    // variants reuse the short ones; unlisted values keep the pen's default style.
                    switch ((FlexCel.Core.TLineDashing)(int)ld.ScheduledAt)
					{
						case FlexCel.Core.TLineDashing.DashDotDotSys:
							Result.DashStyle = DashStyle.DashDotDot;
							break;
						case FlexCel.Core.TLineDashing.DashDotSys:
						case FlexCel.Core.TLineDashing.DashDotGEL:
							Result.DashStyle = DashStyle.DashDot;
							break;
						case FlexCel.Core.TLineDashing.DashSys:
						case FlexCel.Core.TLineDashing.DashGEL:
							Result.DashStyle = DashStyle.Dash;
							break;
						case FlexCel.Core.TLineDashing.DotSys:
						case FlexCel.Core.TLineDashing.DotGEL:
							Result.DashStyle = DashStyle.Dot;
							break;
						case FlexCel.Core.TLineDashing.LongDashDotDotGEL:
							Result.DashStyle = DashStyle.DashDotDot;
							break;
						case FlexCel.Core.TLineDashing.LongDashDotGEL:
							Result.DashStyle = DashStyle.DashDot;
							break;
						case FlexCel.Core.TLineDashing.LongDashGEL:
							Result.DashStyle = DashStyle.Dash;
							break;
					}
				}
			}
			catch
			{
				// Disposes the pen before rethrowing so a failure while reading the dash option
				// does not leave it undisposed.
				Result.Dispose();
				throw;
			}
			return Result;
		}

		/// <summary>
		/// Mirrors a rectangle inside the bounds for each flip set on the shape, horizontal first.
		/// </summary>
		internal static void ToSnakeCase(ref TUIRectangle SomeOtherValue, TUIRectangle IsTryCast, FlexCel.Core.TShapeProperties CacheFilename)
		{
			if (CacheFilename.FlipH)
			{
				ShowAll(ref SomeOtherValue, ref IsTryCast);
			}

			if (CacheFilename.FlipV)
			{
				AddWidget(ref SomeOtherValue, ref IsTryCast);
			}
		}

		private static void ShowAll(ref TUIRectangle BookName, ref TUIRectangle GrantType)
		{
			// Keeps the same distance from the opposite edge; with bounds 0 to 100, X 10 and width
			// 20 the new X is 70.
			BookName.X = GrantType.Right - (BookName.X - GrantType.Left) - BookName.Width;
		}

		private static void AddWidget(ref TUIRectangle Separator, ref TUIRectangle MessageCounter)
		{
			// Same mirroring on the vertical axis, measured from the bottom edge.
			Separator.Y = MessageCounter.Bottom - (Separator.Y - MessageCounter.Top) - Separator.Height;
		}

		/// <summary>
		/// Mirrors an array of points inside the rectangle for each flip set on the shape,
		/// horizontal first.
		/// </summary>
		internal static void OpenMaster(ref PointF[] FieldDirection, TUIRectangle LastChangeDate, FlexCel.Core.TShapeProperties ValueAsInt)
		{
			if (ValueAsInt.FlipH)
			{
				ExecuteSync(ref FieldDirection, LastChangeDate);
			}

			if (ValueAsInt.FlipV)
			{
				InternalCancel(ref FieldDirection, LastChangeDate);
			}
		}

		protected static void InternalCancel(ref PointF[] Handled, TUIRectangle AsDateTime)
		{
			// Reflects each Y across the rectangle's middle; without subtracting a size, a point
			// at Top plus 10 moves to Bottom minus 10.
			for (int i = 0; i < Handled.Length; i++)
				Handled[i].Y = AsDateTime.Bottom - (Handled[i].Y - AsDateTime.Top);
		}

		private static void ExecuteSync(ref FlexCel.Core.TPointF[] TestString, FlexCel.Core.TUIRectangle MessageVersion)
		{
			// Reflects each X across the rectangle's middle; with Left 0 and Right 100, X 10
			// becomes 90.
			for (int i = 0; i < TestString.Length; i++)
				TestString[i].X = MessageVersion.Right - (TestString[i].X - MessageVersion.Left);
		}
		#endregion

		/// <summary>
		/// Shape type of the stored shape properties.
		/// </summary>
		public FlexCel.Core.TShapeType IntProperty2
		{
			get
			{
				return BackendError.ShapeType;
			}
		}
	}
}
