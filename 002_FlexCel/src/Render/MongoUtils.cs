/*
 * Builds the brushes, pens and images used to paint a shape's fill and outline, either from the
 * shape's option table or from a TFillStyle. Colors arrive as packed 32-bit values. CloseLayout
 * reads flag bits in the top byte and turns them into a direct RGB color, a palette entry, or a
 * reference to another of the shape's colors, which GetUtcOffset can then darken, lighten, shift,
 * threshold or invert. The instance fields hold the workbook, shape properties, NullProcessor,
 * target rectangle and scale, and the instance methods pass them to the static builders.
 * OpenFolder chooses between a texture, gradient or solid brush from Chain1 and the fillType
 * option. Helpers at the end mirror rectangles and point arrays for flipped shapes.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Render
{
	internal class MongoUtils
	{
		/// <summary>
		/// Passed to OpenFolder; its LoggerTest() result is handed to every texture brush created
		/// from it.
		/// </summary>
		public SourceWithList TheResource;
		public ExcelFile HTBOTTOM;
		public TShapeProperties CompilePathVar;
		/// <summary>
		/// Its Chain1 and Original values decide whether fills and lines take the shadow colors and
		/// whether the fill-type dispatch runs.
		/// </summary>
		public NullProcessor HiddenProperty;
		public TUIRectangle NoSpecInt;
		public TClippingStyle StateLocked;
		/// <summary>
		/// Scale factor that OpenFolder and GetArgNames pass to the texture code.
		/// </summary>
		public double OriginalChild;
		/// <summary>
		/// Parameters do not follow field order: EpochId goes to OriginalChild and ReadLocalTime
		/// goes to StateLocked.
		/// </summary>
		public MongoUtils(SourceWithList ReadSymbols, ExcelFile ChannelType, TShapeProperties TestDatabase, NullProcessor AfterRequest, TUIRectangle NotSerialized, double EpochId, TClippingStyle ReadLocalTime)
		{
			TheResource = ReadSymbols;
			HTBOTTOM = ChannelType;
			CompilePathVar = TestDatabase;
			HiddenProperty = AfterRequest;
			NoSpecInt = NotSerialized;
			OriginalChild = EpochId;
			StateLocked = ReadLocalTime;
		}
		/// <summary>
		/// Decodes the packed color and then applies opacity only when it is below 1. For example,
		/// 0.5 gives alpha Math.Round(127.5) = 128 with the R, G and B values kept. At 1 or above,
		/// the decoded color's own alpha stays. CurrentChar is the reference-nesting depth, passed
		/// through unchanged.
		/// </summary>
		private static TUIColor IsSimpleWord(ExcelFile SourceCodeLine, TShapeProperties IsAnsiClass, uint ViewCache, double NestedDocument, bool ConnectFailure, out bool ParameterName, int CurrentChar)
		{
			TUIColor Color = CloseLayout(SourceCodeLine, IsAnsiClass, ViewCache, ConnectFailure, out ParameterName, CurrentChar);
			if (NestedDocument < (double)1)
			{
				int A = (int)Math.Round(NestedDocument * 255.0);
				return TUIColor.FromArgb(A, (int)Color.R, (int)Color.G, (int)Color.B);
			}
			return Color;
		}
		/// <summary>
		/// The top byte holds flag bits, tested in the order 1, 8, 16, so a value with several
		/// flags set takes the first match. Example: 0x08000009 has flag 8, so it becomes palette
		/// index 9 - 7 = 2. Negotiate is passed through as the nesting depth for GetUtcOffset.
		/// </summary>
		private static TUIColor CloseLayout(ExcelFile TimerService, TShapeProperties EmitCount, uint DaysExcluded, bool Object2, out bool InstructFile, int Negotiate)
		{
			uint Backgrouundxff = (((uint)DaysExcluded & (uint)4278190080L) >> 24);
			InstructFile = false;
			if ((Backgrouundxff & 1) != 0)
			{
				// Red comes from the low byte, green from the second byte and blue from the third.
				return TUIColor.FromArgb((int)DaysExcluded & 255, ((int)DaysExcluded & 65280) >> 8, ((int)DaysExcluded & 16711680) >> 16);
			}
			if ((Backgrouundxff & 8) != 0)
			{
				// The palette is addressed from 1 upward, so a raw index of 8 selects the first
				// entry.
				int excelIndex = ((int)DaysExcluded & 65535) - 7;
				if (excelIndex > 0 && excelIndex <= TimerService.ColorPaletteCount) return TimerService.GetColorPalette(excelIndex);
				// The index just past the palette means "no color". With Object2 set, the caller
				// is told so through InstructFile and gets opaque black.
				if (excelIndex == TimerService.ColorPaletteCount + 1)
				{
					if (Object2)
					{
						InstructFile = true;
						return TUIColor.FromArgb(255, 0, 0, 0);
					}
				}
				return Object2 ? Colors.White : Colors.Black;
			}
			if ((Backgrouundxff & 16) != 0)
			{
				return GetUtcOffset(TimerService, EmitCount, DaysExcluded, Negotiate);
			}
			// When none of the tested flags is set, the value is read the same way as the flag-1
			// case.
			return TUIColor.FromArgb((int)DaysExcluded & 255, ((int)DaysExcluded & 65280) >> 8, ((int)DaysExcluded & 16711680) >> 16);
		}
		/// <summary>
		/// Maps indexes 0 to 19 to fixed colors in HostMetaProxy. Any other value, including 20,
		/// returns TUIColor.Empty.
		/// </summary>
		private static TUIColor SetContentType(long BackTitle)
		{
			switch (BackTitle)
			{
				case 0: return HostMetaProxy.DBDatabase;
				case 1: return HostMetaProxy.FieldCount;
				case 2: return HostMetaProxy.IsAutoClass;
				case 3: return HostMetaProxy.HasNext;
				case 4: return HostMetaProxy.ItemChanging;
				case 5: return HostMetaProxy.GrantType;
				case 6: return HostMetaProxy.TryEnd;
				case 7: return HostMetaProxy.Expires;
				case 8: return HostMetaProxy.KnownTypeCode;
				case 9: return HostMetaProxy.RequestTraces;
				case 10: return HostMetaProxy.InSend;
				case 11: return HostMetaProxy.Targets;
				case 12: return HostMetaProxy.WrappedObject;
				case 13: return HostMetaProxy.ReturnTo;
				case 14: return HostMetaProxy.Unchecked;
				case 15: return HostMetaProxy.Implementation;
				case 16: return HostMetaProxy.ParameterTypes;
				case 17: return HostMetaProxy.DefaultSchema;
				case 18: return HostMetaProxy.SubType;
				case 19: return HostMetaProxy.DownloadedPath;
				default: return TUIColor.Empty;
			}
		}
		/// <summary>
		/// Adds and clamps to 0..255. For example, 200 + 100 gives 255 and 10 - 30 gives 0.
		/// </summary>
		private static int ArrayDecimal(int DetailKey, int CloseInput)
		{
			int Result = DetailKey + CloseInput;
			if (Result < 0) Result = 0;
			if (Result > 255) Result = 255;
			return Result;
		}
		/// <summary>
		/// Adds the same offset to each color channel and keeps alpha.
		/// </summary>
		private static TUIColor TestPull(TUIColor Valufffff, int PreField)
		{
			return TUIColor.FromArgb((int)Valufffff.A, ArrayDecimal(Valufffff.R, PreField), ArrayDecimal(Valufffff.G, PreField), ArrayDecimal(Valufffff.B, PreField));
		}
		/// <summary>
		/// Adds a separate offset to each channel, clamped, and keeps alpha.
		/// </summary>
		private static TUIColor MinusEq(TUIColor VisitorPlugins, int NumParams, int MimeType, int OnMono)
		{
			return TUIColor.FromArgb((int)VisitorPlugins.A, ArrayDecimal(VisitorPlugins.R, NumParams), ArrayDecimal(VisitorPlugins.G, MimeType), ArrayDecimal(VisitorPlugins.B, OnMono));
		}
		/// <summary>
		/// Multiplies, truncates toward zero with the int cast, then clamps. For example, 200 * 0.6
		/// gives 120.
		/// </summary>
		private static int StartSSH(int Blocks, double XriResolver)
		{
			int res = ((int)(Blocks * XriResolver));
			if (res < 0) return 0;
			if (res > 255) return 255;
			return res;
		}
		/// <summary>
		/// Scales each channel toward 0, which darkens the color. A factor of 1 leaves it
		/// unchanged.
		/// </summary>
		private static TUIColor FindSection(TUIColor CodeString, double Address)
		{
			return TUIColor.FromArgb((int)CodeString.A, StartSSH(CodeString.R, Address), StartSSH(CodeString.G, Address), StartSSH(CodeString.B, Address));
		}
		/// <summary>
		/// Scales each channel's distance from 255, which lightens the color. For example, R = 55
		/// with factor 0.6 gives 255 - 120 = 135.
		/// </summary>
		private static TUIColor GetFolder(TUIColor Saturation, double IsPaused)
		{
			return TUIColor.FromArgb((int)Saturation.A, 255 - StartSSH(255 - Saturation.R, IsPaused), 255 - StartSSH(255 - Saturation.G, IsPaused), 255 - StartSSH(255 - Saturation.B, IsPaused));
		}
		/// <summary>
		/// Resolves a color that refers to another of the shape's colors. FullNameCache counts
		/// nesting, because each lookup below goes back through IsSimpleWord and CloseLayout and
		/// can land here again. Past depth 20 the result is Empty, which bounds that recursion.
		/// </summary>
		private static TUIColor GetUtcOffset(ExcelFile PropertyMaps, TShapeProperties EmailValidator, long ReleaseNotes, int FullNameCache)
		{
			if (FullNameCache > 20) return TUIColor.Empty;
			if (ReleaseNotes <= 20) return SetContentType(ReleaseNotes);
			TUIColor WorkOut = TUIColor.Empty;
			// Bit 15 sets a gray starting color, used when the low byte selects no base color.
			if ((ReleaseNotes & 32768) != 0) WorkOut = Colors.Gray;
			// Bits 16 to 23 hold the modifier amount for the second switch.
			int Offset = ((int)(ReleaseNotes & 16711680) >> 16);
			switch (ReleaseNotes & 255)
			{
				// The low byte picks the base color. Each option keeps its paired opacity, and the
				// depth is passed on plus one.
				case 240:
					WorkOut = IsSimpleWord(PropertyMaps, EmailValidator, (uint)EmailValidator.ShapeOptions.AsLong(TShapeOption.fillColor, 0), EmailValidator.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out bool _, FullNameCache + 1);
					break;
				case 241:
					// 241 takes the fill color when the line flag read with argument 3 is false,
					// and otherwise the line color, which defaults to 0x808080.
					if (!EmailValidator.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3)) WorkOut = IsSimpleWord(PropertyMaps, EmailValidator, (uint)EmailValidator.ShapeOptions.AsLong(TShapeOption.fillColor, 0), EmailValidator.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out bool _, FullNameCache + 1);
					else WorkOut = IsSimpleWord(PropertyMaps, EmailValidator, (uint)EmailValidator.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), EmailValidator.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out bool _, FullNameCache + 1);
					break;
				case 242:
					WorkOut = IsSimpleWord(PropertyMaps, EmailValidator, (uint)EmailValidator.ShapeOptions.AsLong(TShapeOption.lineColor, 0), EmailValidator.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out bool _, FullNameCache + 1);
					break;
				case 243:
					WorkOut = IsSimpleWord(PropertyMaps, EmailValidator, (uint)EmailValidator.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), EmailValidator.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out bool _, FullNameCache + 1);
					break;
				case 245:
					WorkOut = IsSimpleWord(PropertyMaps, EmailValidator, (uint)EmailValidator.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), EmailValidator.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out bool _, FullNameCache + 1);
					break;
				case 246:
					// 246 uses opacity 1 rather than reading an opacity option.
					WorkOut = IsSimpleWord(PropertyMaps, EmailValidator, (uint)EmailValidator.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out bool _, FullNameCache + 1);
					break;
				case 247:
					WorkOut = IsSimpleWord(PropertyMaps, EmailValidator, (uint)EmailValidator.ShapeOptions.AsLong(TShapeOption.fillColor, 0), EmailValidator.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out bool _, FullNameCache + 1);
					break;
				case 255:
					// 255 carries the color itself one byte higher: red from bits 8 to 15, green
					// from bits 16 to 23, blue from bits 24 to 31.
					WorkOut = TUIColor.FromArgb((int)((ReleaseNotes & 65280) >> 8), (int)((ReleaseNotes & 16711680) >> 16), (int)((ReleaseNotes & 4278190080L) >> 24));
					break;
			}
			// Bits 8 to 11 choose how Offset modifies the base. For example, 256 with Offset 102
			// scales by 0.4, so R = 200 becomes 80. 768 and 1024 add or subtract Offset. 1536 sets
			// each channel to 0 or 255 depending on whether it is below Offset.
			switch (ReleaseNotes & 3840)
			{
				case 256:
					WorkOut = FindSection(WorkOut, Offset / 255.0);
					break;
				case 512:
					WorkOut = GetFolder(WorkOut, Offset / 255.0);
					break;
				case 768:
					WorkOut = TestPull(WorkOut, Offset);
					break;
				case 1024:
					WorkOut = TestPull(WorkOut, -Offset);
					break;
				case 1280:
					// Starts from gray (Offset, Offset, Offset) and takes each base channel from it,
					// with clamping.
					WorkOut = MinusEq(TUIColor.FromArgb(Offset, Offset, Offset), -WorkOut.R, -WorkOut.G, -WorkOut.B);
					break;
				case 1536:
					int R = WorkOut.R < Offset ? 0 : 255;
					int G = WorkOut.G < Offset ? 0 : 255;
					int B = WorkOut.B < Offset ? 0 : 255;
					WorkOut = TUIColor.FromArgb((int)WorkOut.A, R, G, B);
					break;
			}

			// Bit 14 XORs each channel with 128, and bit 13 then inverts it. Both rebuild the
			// color from R, G and B only, without passing the current A.
			if ((ReleaseNotes & 16384) != 0) WorkOut = TUIColor.FromArgb((WorkOut.R ^ 128), (WorkOut.G ^ 128), (WorkOut.B ^ 128));
			if ((ReleaseNotes & 8192) != 0) WorkOut = TUIColor.FromArgb((255 - WorkOut.R), (255 - WorkOut.G), (255 - WorkOut.B));
			return WorkOut;
		}
		/// <summary>
		/// Returns true when Chain1 is 0 or when the argument is false.
		/// </summary>
		protected bool ConvertCharset(bool PathAndQuery)
		{
			return HiddenProperty.Chain1 == 0 || !PathAndQuery;
		}
		/// <summary>
		/// Mirrors a blend around StreamsToSend to make 2L-1 stops. The first half takes the stops
		/// reversed and squeezed into [0, focus], and the second half spreads them over [focus, 1].
		/// Index L-1 is written twice, and the second write stays. Example: stops c0 at 0 and c1 at
		/// 1 with focus 0.5 give c1 at 0, c0 at 0.5 and c1 at 1.
		/// </summary>
		private static TUIColorBlend ForEachFormat(TUIColorBlend CorEval, double StreamsToSend)
		{
			var L = CorEval.Count;
			var Result = new TUIColorBlend(L * 2 - 1);
			for (int I = 0; I < L; I++)
			{
				Result[I] = new TUIGradientStop((1 - CorEval[L - I - 1].Position) * StreamsToSend, CorEval[L - 1 - I].Color);
				Result[L * 2 - 2 - I] = new TUIGradientStop(StreamsToSend + CorEval[L - I - 1].Position * (1 - StreamsToSend), CorEval[L - 1 - I].Color);
			}
			return Result;
		}
		/// <summary>
		/// Reads shade entries from ObjectId after a 6-byte header, 8 bytes per entry. Integer
		/// division ignores any trailing partial entry. Opacity runs linearly from TestCollection
		/// at the first entry to Millis at the last.
		/// </summary>
		private static TUIColorBlend JsonOnly(ExcelFile RouteName, TShapeProperties HasProperties, byte[] ObjectId, double Millis, double TestCollection, double AllHidden, bool ValueInt, TUIColor VarCallsites, TUIColor Metadata)
		{
			var HandlerCount = (ObjectId.Length - 6) / 8;
			var Result = new TUIColorBlend(HandlerCount);
			int Pos = 6;
			for (int I = 0; I < HandlerCount; I++)
			{
				var Color = IsSimpleWord(RouteName, HasProperties, BitConverter.ToUInt32(ObjectId, Pos), TestCollection + (Millis - TestCollection) * I / (HandlerCount - 1.0), true, out bool _, 0);
				// The 16-bit value 5 bytes into the entry sets the position as 1 - value/256.
				// Entries are stored in reverse order into Result.
				var POS = 1 - BitConverter.ToUInt16(ObjectId, Pos + 5) / 256.0;
				Result[HandlerCount - 1 - I] = new TUIGradientStop(POS, Color);
				Pos += 8;
			}
			// After the end colors are ensured, the blend is inverted if requested. It is then
			// mirrored only when the focus is strictly between 0 and 1.
			Result.EnsureMinimumAndMaximum(VarCallsites, Metadata);
			if (ValueInt) Result.InvertColorBlend();
			if (AllHidden > 0 && AllHidden < 1) Result = ForEachFormat(Result, AllHidden);
			return Result;
		}
		/// <summary>
		/// Builds a gradient brush. Returns null when the rectangle has no area, either the one
		/// given or the one from the fillRect options when the flag read with argument 1 is set.
		/// </summary>
		internal static TUIBrush UpdateTreeFrom(ExcelFile DefaultCursor, TShapeProperties LocalVarToken, TUIRectangle ClrType, TFillType Member5)
		{
			TUIRectangle R = ClrType;
			if (LocalVarToken.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
			{
				R = TUIRectangle.FromLTRB(LocalVarToken.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), LocalVarToken.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0), LocalVarToken.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0), LocalVarToken.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
			}
			if (R.Width <= 0 || R.Height <= 0) return null;
			bool _;
			double FillOpacity = LocalVarToken.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			// Both colors are read with uint.MaxValue as the default.
			TUIColor FillColor = IsSimpleWord(DefaultCursor, LocalVarToken, LocalVarToken.ShapeOptions.RunWithTimeout(TShapeOption.fillColor, uint.MaxValue), FillOpacity, true, out _, 0);
			double FillBackOpacity = LocalVarToken.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
			TUIColor FillBackColor = IsSimpleWord(DefaultCursor, LocalVarToken, LocalVarToken.ShapeOptions.RunWithTimeout(TShapeOption.fillBackColor, uint.MaxValue), FillBackOpacity, true, out _, 0);
			double Angle = LocalVarToken.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
			while (Angle <= -360) Angle += 360;
			while (Angle >= 360) Angle -= 360;

			// Focus is clamped to -100..100. Negative values are shifted by 100 and mark the
			// colors as swapped, then the value is mapped to 1 - Focus/100. For example, 50 and
			// -50 both give 0.5, but -50 swaps the colors.
			double Focus = LocalVarToken.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
			bool InvertColors = false;
			if (Focus < -100) Focus = -100;
			if (Focus > 100) Focus = 100;
			if (Focus < 0)
			{
				Focus += 100;
				InvertColors = true;
			}
			Focus = 1 - Focus / 100;
			// A focus of 1, from an input of 0 or -100, becomes 0 and toggles the swap, so -100
			// ends up unswapped.
			if (Focus == 1)
			{
				Focus = 0;
				InvertColors = !InvertColors;
			}
			// A negative angle is turned by 180, for example -90 to 90. With a focus strictly
			// between 0 and 1, this also toggles the swap.
			if (Angle < 0)
			{
				Angle += 180;
				if (Focus > 0 && Focus < 1) InvertColors = !InvertColors;
			}
			// The swap must happen before JsonOnly receives the colors and opacities, because
			// JsonOnly interpolates opacity between them.
			if (InvertColors) EnableTimer(ref FillOpacity, ref FillColor, ref FillBackOpacity, ref FillBackColor);
			var ShadeColors = LocalVarToken.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			bool Lwa = true;
			switch (Member5)
			{
				case TFillType.ShadeShape:
					var PGB = TUIPathGradientBrush.SplitAndTrim(R);
					PGB.CenterColor = FillColor;
					PGB.SurroundColor = FillBackColor;
					// With no shade-color array, path brushes call SetSigmaBellShape with 1 -
					// Focus, while the linear brush uses Focus directly.
					if (ShadeColors != null && ShadeColors.Length > 0) PGB.InterpolationColors = JsonOnly(DefaultCursor, LocalVarToken, ShadeColors, FillOpacity, FillBackOpacity, Focus, InvertColors, FillBackColor, FillColor);
					else PGB.SetSigmaBellShape(1 - Focus);
					return PGB;
				case TFillType.ShadeCenter:
					var PGBC = TUIPathGradientBrush.SplitAndTrim(R);
					PGBC.CenterColor = FillColor;
					PGBC.SurroundColor = FillBackColor;
					var ToLeft = LocalVarToken.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
					var ToTop = LocalVarToken.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
					// ToLeft and ToTop are fractions of the width and height that place the center
					// point.
					PGBC.CenterPoint = new TPointF(ClrType.Left + ToLeft * ClrType.Width, ClrType.Top + ToTop * ClrType.Height);
					if (ShadeColors != null && ShadeColors.Length > 0) PGBC.InterpolationColors = JsonOnly(DefaultCursor, LocalVarToken, ShadeColors, FillOpacity, FillBackOpacity, Focus, InvertColors, FillBackColor, FillColor);
					else PGBC.SetSigmaBellShape(1 - Focus);
					return PGBC;
				default:
					// Every type other than the two path-gradient types ends here, with the angle
					// passed as -Angle - 90.
					var LGB = TUILinearGradientBrush.Create(R, FillColor, FillBackColor, -Angle - 90, Lwa);
					if (ShadeColors != null && ShadeColors.Length > 0) LGB.InterpolationColors = JsonOnly(DefaultCursor, LocalVarToken, ShadeColors, FillOpacity, FillBackOpacity, Focus, InvertColors, FillBackColor, FillColor);
					else LGB.SetSigmaBellShape(Focus);
					return LGB;
			}
		}
		/// <summary>
		/// Swaps the two colors and the two opacities together, so each color keeps its own
		/// opacity.
		/// </summary>
		private static void EnableTimer(ref double ErrorImagePath, ref TUIColor ExternAliases, ref double Asserts, ref TUIColor CommandScript)
		{
			TUIColor TempC = ExternAliases;
			ExternAliases = CommandScript;
			CommandScript = TempC;
			double TempD = Asserts;
			Asserts = ErrorImagePath;
			ErrorImagePath = TempD;
		}
		/// <summary>
		/// Instance form of BitNotTest that uses the stored workbook, shape properties and scale.
		/// </summary>
		internal TUIImage GetArgNames(TFillType TopMessage, out TUIImageAttributes CorModule2, out double Performers, out double PackingJsFile)
		{
			return BitNotTest(HTBOTTOM, CompilePathVar, TopMessage, out CorModule2, out Performers, out PackingJsFile, OriginalChild);
		}
		/// <summary>
		/// Returns null when Escape yields no stream. The stream is disposed when this method
		/// returns.
		/// </summary>
		internal static TUIImage BitNotTest(ExcelFile IsImported, TShapeProperties EscapedValue, TFillType Exhaust, out TUIImageAttributes OnDeserialized, out double RenewalDate, out double IsElevated, double TheProperty)
		{
			using (var MS = EscapedValue.Escape(IsImported, Exhaust, out OnDeserialized, out RenewalDate, out IsElevated))
			{
				if (MS == null) return null;
				var BackgroundImage = TUIImage.FromStream(MS);
				// Sizes are scaled. If either one ends up 0, both are replaced with the image's
				// unscaled point size.
				IsElevated = IsElevated * TheProperty;
				RenewalDate = RenewalDate * TheProperty;
				if (RenewalDate == 0 || IsElevated == 0)
				{
					RenewalDate = BackgroundImage.WidthInPoints;
					IsElevated = BackgroundImage.HeightInPoints;
				}

				double FillOpacity = EscapedValue.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
				// A pattern image is recolored with the back and fore colors. Other images get
				// only a transparency adjustment, and only when opacity is below 1.
				if (Exhaust == TFillType.Pattern)
				{
					var FillBackColor = IsSimpleWord(IsImported, EscapedValue, EscapedValue.ShapeOptions.RunWithTimeout(TShapeOption.fillBackColor, uint.MaxValue), FillOpacity, true, out bool _, 0);
					var FillColor = IsSimpleWord(IsImported, EscapedValue, EscapedValue.ShapeOptions.RunWithTimeout(TShapeOption.fillColor, uint.MaxValue), FillOpacity, true, out bool _, 0);
					TUIImageAttributes.ColorImage(ref OnDeserialized, FillBackColor, FillColor);
				}
				else if (FillOpacity < 1) TUIImageAttributes.MakeTransparent(ref OnDeserialized, FillOpacity);
				return BackgroundImage;
			}
		}
		/// <summary>
		/// OnDeserialized is disposed in the finally block, so it is released on a null return,
		/// after the brush is built, or on an exception.
		/// </summary>
		internal static TUIBrush ParseThenBy(SourceWithList ObjectCount, ExcelFile IsFooBarred, TShapeProperties Bundle, TFillType IndexCounters, TUIRectangle PhotoId, double DetailColumn)
		{
			TUIImageAttributes OnDeserialized = null;
			try
			{
				using (var RawImage = BitNotTest(IsFooBarred, Bundle, IndexCounters, out OnDeserialized, out double RenewalDate, out double IsElevated, DetailColumn))
				{
					if (RawImage == null) return null;
					// The derived image is disposed after TUITextureBrush.Create returns, and the
					// raw image after that.
					using (var BackgroundImage = RawImage.ParseBooleanOr(OnDeserialized))
					{
						var SS = MixedGeneric(IndexCounters, ref PhotoId, DetailColumn, BackgroundImage);
						return TUITextureBrush.Create(BackgroundImage, SS, ObjectCount.LoggerTest());
					}
				}
			}
			finally
			{
				if (OnDeserialized != null) OnDeserialized.Dispose();
			}
		}
		/// <summary>
		/// Returns six values: elements 0 and 3 are scales, elements 4 and 5 are the rectangle's
		/// left and top, and elements 1 and 2 stay 0. IsBoundary is passed by ref but never
		/// changed.
		/// </summary>
		public static double[] MixedGeneric(TFillType Threads, ref TUIRectangle IsBoundary, double IsGetter, TUIImage SendCallbacks)
		{
			var Result = new double[6];
			Result[4] = IsBoundary.Left;
			Result[5] = IsBoundary.Top;
			// Picture fills stretch to the rectangle. For example, a 200-wide rectangle over a
			// 100-wide image gives 2. Other types use IsGetter on both axes. A picture with a zero
			// dimension gets 1.
			if (Threads == TFillType.Picture && SendCallbacks.Width > 0 && SendCallbacks.Height > 0 && IsBoundary.Height > 0 && IsBoundary.Width > 0)
			{
				Result[0] = IsBoundary.Width / SendCallbacks.Width;
				Result[3] = IsBoundary.Height / SendCallbacks.Height;
			}
			else if (Threads != TFillType.Picture)
			{
				Result[0] = IsGetter;
				Result[3] = IsGetter;
			}
			else
			{
				Result[0] = 1;
				Result[3] = 1;
			}
			return Result;
		}
		/// <summary>
		/// Builds a solid brush, or returns null when the chosen color is marked as none.
		/// </summary>
		internal static TUIBrush GetDatabase(ExcelFile Verify, TShapeProperties IsEmbeded, NullProcessor SomeProperty, LeafSkip ReadBufferFull)
		{
			double FillOpacity = IsEmbeded.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			var FillColor = IsSimpleWord(Verify, IsEmbeded, IsEmbeded.ShapeOptions.RunWithTimeout(TShapeOption.fillColor, uint.MaxValue), FillOpacity, true, out bool ColorIsNone, 0);
			// When Chain1 is Checksum, a fill marked as none is not rejected here.
			if (SomeProperty.Chain1 != ResourceName.Checksum)
			{
				if (ColorIsNone) return null;
			}
			// With a nonzero Chain1, the color switches to shadowColor when Original is at most 1,
			// and to shadowHighlight otherwise, with a default of 0x808080.
			if (SomeProperty.Chain1 != 0)
			{
				var Option = (SomeProperty.Original <= 1) ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
				FillColor = IsSimpleWord(Verify, IsEmbeded, (uint)IsEmbeded.ShapeOptions.AsLong(Option, 0x808080), IsEmbeded.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out ColorIsNone, 0);
				if (ColorIsNone) return null;
			}
			// HasSetter suppresses the brush. SubMissing and ReferenceId lighten the color with
			// GetFolder, and Settings and FromDate darken it with FindSection. Any other value
			// leaves it unchanged.
			switch (ReadBufferFull)
			{
				case LeafSkip.HasSetter:
					return null;
				case LeafSkip.SubMissing:
					FillColor = GetFolder(FillColor, .6);
					break;
				case LeafSkip.ReferenceId:
					FillColor = GetFolder(FillColor, .8);
					break;
				case LeafSkip.Settings:
					FillColor = FindSection(FillColor, .6);
					break;
				case LeafSkip.FromDate:
					FillColor = FindSection(FillColor, .8);
					break;
			}
			return TUISolidBrush.Create(FillColor);
		}
		/// <summary>
		/// TestOneSecond, OnCreating and MatchThis chain down to OpenFolder with the stored fields.
		/// LeafSkip.RouteValues is none of the cases that GetDatabase adjusts.
		/// </summary>
		internal TUIBrush TestOneSecond()
		{
			return OnCreating(false);
		}
		internal TUIBrush OnCreating(bool ShouldIgnore)
		{
			return MatchThis(ShouldIgnore, LeafSkip.RouteValues);
		}
		internal TUIBrush MatchThis(bool KeyToken, LeafSkip BackingField)
		{
			return OpenFolder(TheResource, HTBOTTOM, NoSpecInt, CompilePathVar, HiddenProperty, OriginalChild, KeyToken, BackingField);
		}
		/// <summary>
		/// Returns null when the shape has no options.
		/// </summary>
		protected static TUIBrush OpenFolder(SourceWithList ElseBlock, ExcelFile PresetValues, TUIRectangle RootDirectory, TShapeProperties QueueId, NullProcessor AsBsonNull, double BlobName, bool ReplaceMode, LeafSkip StartColumn)
		{
			if (QueueId.ShapeOptions == null) return null;
			// When Chain1 is 0, or is TestEvents without ReplaceMode, the fill is drawn only if
			// the flag read with argument 4 (default !ReplaceMode) is true.
			if (AsBsonNull.Chain1 == 0 || (AsBsonNull.Chain1 == ResourceName.TestEvents && !ReplaceMode))
			{
				if (!QueueId.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !ReplaceMode, 4)) return null;
			}

			// Texture and gradient brushes are considered only when Chain1 is 0. Other fill types
			// and any nonzero Chain1 fall through to a solid brush.
			if (AsBsonNull.Chain1 == 0)
			{
				int FillTypeEnum = QueueId.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
				switch ((TFillType)FillTypeEnum)
				{
					case TFillType.Pattern:
					case TFillType.Texture:
					case TFillType.Picture:
						return ParseThenBy(ElseBlock, PresetValues, QueueId, (TFillType)FillTypeEnum, RootDirectory, BlobName);
					case TFillType.Shade:
					case TFillType.ShadeCenter:
					case TFillType.ShadeShape:
					case TFillType.ShadeScale:
					case TFillType.ShadeTitle:
						return UpdateTreeFrom(PresetValues, QueueId, RootDirectory, (TFillType)FillTypeEnum);
				}
			}
			return GetDatabase(PresetValues, QueueId, AsBsonNull, StartColumn);
		}
		/// <summary>
		/// Builds a brush from a TFillStyle. A null style, NoFill, Group and unlisted types all
		/// give null.
		/// </summary>
		public static TUIBrush UseAlias(TUIRectangle StatusUrl, SourceWithList ToolbarIcon, ExcelFile HasFiles, TFillStyle CountChanging, double AppVirtualPath)
		{
			if (CountChanging == null) return null;
			switch (CountChanging.FillStyleType)
			{
				case TFillStyleType.NoFill:
					return null;
				case TFillStyleType.Solid:
					return TUISolidBrush.Create(((TSolidFill)CountChanging).Color.ToColor(HasFiles));
				case TFillStyleType.Gradient:
					var gf = (TGradientFill)CountChanging;
					var lg = gf.GradientDef as TDrawingLinearGradient;
					var st = gf.GradientStops;
					// A gradient with no stops gives null.
					if (st == null || st.Length < 1) return null;
					if (lg != null)
					{
						var Start = st[0].Color.ToColor(HasFiles);
						var End = st[st.Length - 1].Color.ToColor(HasFiles);
						// A linear gradient starts from the first and last stop colors. An
						// interpolation blend is set only when there are more than two stops.
						var GB = TUILinearGradientBrush.Create(StatusUrl, Start, End, lg.Angle, gf.RotateWithShape);
						if (st.Length > 2) GB.InterpolationColors = OnQueryCursor(st, HasFiles, false);
						return GB;
					}
					else
					{
						var PGB = TUIPathGradientBrush.SplitAndTrim(StatusUrl);
						// A non-linear gradient always uses the blend, built in reverse order with
						// flipped positions.
						PGB.InterpolationColors = OnQueryCursor(st, HasFiles, true);
						return PGB;
					}
				case TFillStyleType.Blip:
					var BlipFill = (TBlipFill)CountChanging;
					using (var Image = GetLocation(BlipFill.Blip.PictureData))
					{
						if (Image == null) return null;
						const TFillType Ftype = TFillType.Picture;
						// Picture stretches the image to StatusUrl, so AppVirtualPath has no
						// effect here.
						return TUITextureBrush.Create(Image, MixedGeneric(Ftype, ref StatusUrl, AppVirtualPath, Image), ToolbarIcon.LoggerTest());
					}
				case TFillStyleType.Pattern:
					var PatternFill = (TPatternFill)CountChanging;
					return TUIHatchBrush.Create(GetFakeUser(PatternFill.Pattern), PatternFill.FgColor.ToColor(HasFiles), PatternFill.BgColor.ToColor(HasFiles));
				case TFillStyleType.Group:
					return null;
				default:
					return null;
			}
		}
		/// <summary>
		/// Returns null for null bytes. The stream is disposed when the image has been read.
		/// </summary>
		private static TUIImage GetLocation(byte[] IsInDesignTool)
		{
			if (IsInDesignTool == null) return null;
			using (var MS = new System.IO.MemoryStream(IsInDesignTool))
			{
				return TUIImage.FromStream(MS);
			}
		}
		/// <summary>
		/// Maps each preset pattern to a hatch style. Some presets share a style, and any unlisted
		/// one falls back to Percent90.
		/// </summary>
		private static TUIHatchStyle GetFakeUser(TDrawingPattern StagedEvents)
		{
			switch (StagedEvents)
			{
				case TDrawingPattern.pct5: return TUIHatchStyle.Percent05;
				case TDrawingPattern.pct10: return TUIHatchStyle.Percent10;
				case TDrawingPattern.pct20: return TUIHatchStyle.Percent20;
				case TDrawingPattern.pct25: return TUIHatchStyle.Percent25;
				case TDrawingPattern.pct30: return TUIHatchStyle.Percent30;
				case TDrawingPattern.pct40: return TUIHatchStyle.Percent40;
				case TDrawingPattern.pct50: return TUIHatchStyle.Percent50;
				case TDrawingPattern.pct60: return TUIHatchStyle.Percent60;
				case TDrawingPattern.pct70: return TUIHatchStyle.Percent70;
				case TDrawingPattern.pct75: return TUIHatchStyle.Percent75;
				case TDrawingPattern.pct80: return TUIHatchStyle.Percent80;
				case TDrawingPattern.pct90: return TUIHatchStyle.Percent90;
				case TDrawingPattern.horz: return TUIHatchStyle.Horizontal;
				case TDrawingPattern.vert: return TUIHatchStyle.Vertical;
				case TDrawingPattern.ltHorz: return TUIHatchStyle.LightHorizontal;
				case TDrawingPattern.ltVert: return TUIHatchStyle.LightVertical;
				case TDrawingPattern.dkHorz: return TUIHatchStyle.DarkHorizontal;
				case TDrawingPattern.dkVert: return TUIHatchStyle.DarkVertical;
				case TDrawingPattern.narHorz: return TUIHatchStyle.NarrowHorizontal;
				case TDrawingPattern.narVert: return TUIHatchStyle.NarrowVertical;
				case TDrawingPattern.dashHorz: return TUIHatchStyle.DashedHorizontal;
				case TDrawingPattern.dashVert: return TUIHatchStyle.DashedVertical;
				case TDrawingPattern.cross: return TUIHatchStyle.Cross;
				case TDrawingPattern.dnDiag: return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.upDiag: return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.ltDnDiag: return TUIHatchStyle.LightDownwardDiagonal;
				case TDrawingPattern.ltUpDiag: return TUIHatchStyle.LightUpwardDiagonal;
				case TDrawingPattern.dkDnDiag: return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.dkUpDiag: return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.wdDnDiag: return TUIHatchStyle.WideDownwardDiagonal;
				case TDrawingPattern.wdUpDiag: return TUIHatchStyle.WideUpwardDiagonal;
				case TDrawingPattern.dashDnDiag: return TUIHatchStyle.DashedDownwardDiagonal;
				case TDrawingPattern.dashUpDiag: return TUIHatchStyle.DashedUpwardDiagonal;
				case TDrawingPattern.diagCross: return TUIHatchStyle.DiagonalCross;
				case TDrawingPattern.smCheck: return TUIHatchStyle.SmallCheckerBoard;
				case TDrawingPattern.lgCheck: return TUIHatchStyle.LargeCheckerBoard;
				case TDrawingPattern.smGrid: return TUIHatchStyle.SmallGrid;
				case TDrawingPattern.lgGrid: return TUIHatchStyle.SmallGrid;
				case TDrawingPattern.dotGrid: return TUIHatchStyle.DottedGrid;
				case TDrawingPattern.smConfetti: return TUIHatchStyle.SmallConfetti;
				case TDrawingPattern.lgConfetti: return TUIHatchStyle.LargeConfetti;
				case TDrawingPattern.horzBrick: return TUIHatchStyle.HorizontalBrick;
				case TDrawingPattern.diagBrick: return TUIHatchStyle.DiagonalBrick;
				case TDrawingPattern.solidDmnd: return TUIHatchStyle.SolidDiamond;
				case TDrawingPattern.openDmnd: return TUIHatchStyle.OutlinedDiamond;
				case TDrawingPattern.dotDmnd: return TUIHatchStyle.DottedDiamond;
				case TDrawingPattern.plaid: return TUIHatchStyle.Plaid;
				case TDrawingPattern.sphere: return TUIHatchStyle.Sphere;
				case TDrawingPattern.weave: return TUIHatchStyle.Weave;
				case TDrawingPattern.divot: return TUIHatchStyle.Divot;
				case TDrawingPattern.shingle: return TUIHatchStyle.Shingle;
				case TDrawingPattern.wave: return TUIHatchStyle.Wave;
				case TDrawingPattern.trellis: return TUIHatchStyle.Trellis;
				case TDrawingPattern.zigZag: return TUIHatchStyle.ZigZag;
				default: return TUIHatchStyle.Percent90;
			}
		}
		/// <summary>
		/// Copies stops into a blend. With MidName set, order and positions are reversed. For
		/// example, positions 0, 0.3 and 1 become 0, 0.7 and 1, with the last stop's color first.
		/// </summary>
		private static TUIColorBlend OnQueryCursor(TDrawingGradientStop[] Bipart, ExcelFile NotIncluded, bool MidName)
		{
			var Result = new TUIColorBlend(Bipart.Length);
			for (int I = 0; I < Bipart.Length; I++)
			{
				var pos = MidName ? 1 - Bipart[I].Position : Bipart[I].Position;
				int newPos = MidName ? Bipart.Length - I - 1 : I;
				Result[newPos] = new TUIGradientStop(pos, Bipart[I].Color.ToColor(NotIncluded));
			}
			return Result;
		}
		/// <summary>
		/// TestOfTypeC and FlushAsync reach PageUp with the stored fields.
		/// </summary>
		internal TUIPen TestOfTypeC()
		{
			return FlushAsync(true);
		}
		internal TUIPen FlushAsync(bool CurrentChunk)
		{
			return PageUp(HTBOTTOM, CompilePathVar, HiddenProperty, CurrentChunk);
		}
		internal static TUIPen PageUp(ExcelFile CurrentVal, TShapeProperties InDocument, NullProcessor FillSelection, bool IndentBlocks)
		{
			// The default 0xFF000000 has flag 1 in its top byte and zero low bytes, so it decodes
			// to black.
			uint lineColor = InDocument.ShapeOptions.RunWithTimeout(TShapeOption.lineColor, 0xFF000000);
			// Unless Chain1 is Checksum, a line is drawn only when the flag read with argument 3
			// (default IndentBlocks) is true.
			if (FillSelection.Chain1 != ResourceName.Checksum && !InDocument.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, IndentBlocks, 3)) return null;
			double lineWidth = InDocument.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
			var Color = IsSimpleWord(CurrentVal, InDocument, lineColor, 1, false, out bool ColorIsNone, 0);
			if (FillSelection.Chain1 != ResourceName.Checksum)
			{
				if (ColorIsNone) return null;
			}
			if (FillSelection.Chain1 != 0)
			{
				var Option = (FillSelection.Original <= 1) ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
				Color = IsSimpleWord(CurrentVal, InDocument, (uint)InDocument.ShapeOptions.AsLong(Option, 0x808080), InDocument.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out ColorIsNone, 0);
				if (ColorIsNone) return null;
			}
			// Pen width is lineWidth / 12700. For example, the default 9525 gives 0.75.
			var P = TUIPen.Create(Color, lineWidth / 12700.0);
			try
			{
				// Dash style is changed only when the option is present with Properties set.
				// Unlisted dashing values keep the pen's default.
				var LD = InDocument.ShapeOptions[TShapeOption.lineDashing];
				if (LD != null && LD.Properties)
				{
					switch ((TLineDashing)LD.SnapshotTime)
					{
						case TLineDashing.DashDotDotSys: P.DashStyle = TUIDashStyle.DashDotDot; break;
						case TLineDashing.DashDotSys:
						case TLineDashing.DashDotGEL: P.DashStyle = TUIDashStyle.DashDot; break;
						case TLineDashing.DashSys:
						case TLineDashing.DashGEL: P.DashStyle = TUIDashStyle.Dash; break;
						case TLineDashing.DotSys:
						case TLineDashing.DotGEL: P.DashStyle = TUIDashStyle.Dot; break;
						case TLineDashing.LongDashDotDotGEL: P.DashStyle = TUIDashStyle.DashDotDot; break;
						case TLineDashing.LongDashDotGEL: P.DashStyle = TUIDashStyle.DashDot; break;
						case TLineDashing.LongDashGEL: P.DashStyle = TUIDashStyle.Dash; break;
					}
				}
			}
			catch
			{
				// The pen is disposed before the exception is rethrown, so it does not leak when
				// the dashing setup fails.
				P.Dispose();
				throw;
			}
			return P;
		}
		/// <summary>
		/// FlipH mirrors BlockStack horizontally inside ModeKind and FlipV mirrors it vertically.
		/// Both apply when both are set.
		/// </summary>
		internal static void EnableTracing(ref TUIRectangle BlockStack, TUIRectangle ModeKind, TShapeProperties IsBsonDocument)
		{
			if (IsBsonDocument.FlipH) SetName(ref BlockStack, ref ModeKind);
			if (IsBsonDocument.FlipV) OnOrderExpired(ref BlockStack, ref ModeKind);
		}
		private static void SetName(ref TUIRectangle YieldToken, ref TUIRectangle CustomerName)
		{
			// Example: container Left 0 and Right 100, with X 10 and Width 20, gives X = 100 - 10
			// - 20 = 70.
			YieldToken.X = CustomerName.Right - (YieldToken.X - CustomerName.Left) - YieldToken.Width;
		}
		private static void OnOrderExpired(ref TUIRectangle SkipDbVerify, ref TUIRectangle LogsDir)
		{
			SkipDbVerify.Y = LogsDir.Bottom - (SkipDbVerify.Y - LogsDir.Top) - SkipDbVerify.Height;
		}
		/// <summary>
		/// Mirrors each point in place inside CaseSensitive, horizontally for FlipH and vertically
		/// for FlipV.
		/// </summary>
		internal static void CutToSecond(ref TPointF[] CamelCaseText, TUIRectangle CaseSensitive, TShapeProperties Created)
		{
			if (Created.FlipH) StartReaders(ref CamelCaseText, CaseSensitive);
			if (Created.FlipV) Indentation(ref CamelCaseText, CaseSensitive);
		}
		protected static void Indentation(ref TPointF[] DefaultLocator, TUIRectangle ToolbarOrder)
		{
			for (int I = 0; I < DefaultLocator.Length; I++)
				DefaultLocator[I].Y = ToolbarOrder.Bottom - (DefaultLocator[I].Y - ToolbarOrder.Top);
		}
		private static void StartReaders(ref TPointF[] Duration, TUIRectangle SchedulerName)
		{
			for (int I = 0; I < Duration.Length; I++)
				Duration[I].X = SchedulerName.Right - (Duration[I].X - SchedulerName.Left);
		}
		/// <summary>
		/// Shape type of the stored shape properties.
		/// </summary>
		public TShapeType KeyValue
		{
			get { return CompilePathVar.ShapeType; }
		}
	}
}
