/*
 * Builds the brushes and pens that paint a shape's fill, outline and shadow. It reads the shape's
 * stored option values, or its fill-style objects when it has them, and produces solid, gradient,
 * hatch or texture brushes, and pens with dash, cap, join and arrow settings. An instance holds
 * the graphics target, workbook, shape properties, bounds and zoom, and its instance methods pass
 * these to static builders. Packed 32-bit color values are decoded by AddSpace and AddAfterSelf. A
 * value may refer to another of the shape's colors and apply a modifier to it. Gradient stops come
 * from AsWithEndCount or MixedMethod, and IsSystemStream may expand them into many interpolated
 * stops.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render;

/// <summary>
/// Holds one shape's rendering inputs so the parameterless brush and pen methods (TestMod,
/// TryCombine) can reach the static builders with the right workbook, shape, bounds and zoom.
/// </summary>
internal class CsvColumn
{
	/// <summary>
	/// Graphics target; GetTodoHtml passes it on, and texture brushes are created with its current
	/// matrix.
	/// </summary>
	[Borrower]
    public IFlxGraphics StateLocked;
	[Borrower]
    public ExcelFile RegisterMap;
    /// <summary>
    /// Bounds used as the fill rectangle when GetTodoHtml builds the brush.
    /// </summary>
    public TUIRectangle Forwarders;
    public readonly TUIRectangle ExpectedJson;
	/// <summary>
	/// Shape whose options, fill objects, line and effects drive every brush and pen built from
	/// this instance.
	/// </summary>
	[Borrower]
    public TShapeProperties AcceptLanguage;
    public TClippingStyle Password;
	/// <summary>
	/// Its HttpPrefixes mode decides between a normal pass and a shadow pass, and whether the
	/// shadow color replaces the fill or line color.
	/// </summary>
	[Borrower]
    public BirthDate PrettyBody;
    /// <summary>
    /// Zoom factor: scales pen width and the texture matrix of tiled fills.
    /// </summary>
    public double UiDispatcher;
    public bool ProbingMode;
    public bool InitOnly;
    public bool Explicit;
	public CsvColumn(IFlxGraphics CultureName, ExcelFile BaseDate, TShapeProperties Telescope, BirthDate SkipFinally, TUIRectangle RequestQueue, TUIRectangle AtLineStart, double RawBytes, TClippingStyle NamespaceUri, bool VarCallsites, bool IsProtected, bool NullableInt)
	{
		StateLocked = CultureName;
		RegisterMap = BaseDate;
		AcceptLanguage = Telescope;
		PrettyBody = SkipFinally;
		Forwarders = RequestQueue;
		ExpectedJson = AtLineStart;
		UiDispatcher = RawBytes;
		Password = NamespaceUri;
		ProbingMode = VarCallsites;
		InitOnly = IsProtected;
		Explicit = NullableInt;
	}

	/// <summary>
	/// Shape type of the stored shape properties, read straight from AcceptLanguage.
	/// </summary>
	public TShapeType TableEndpoint
	{
		get
		{
			return AcceptLanguage.ShapeType;
		}
	}

	#region Colors

	/// <summary>
	/// Decodes a packed color and then applies an opacity. With Metrics 0.5 the alpha becomes
	/// Math.Round(127.5) = 128 and the RGB is kept. At 1 or above, the decoded color's own alpha is
	/// left untouched.
	/// </summary>
	private static TUIColor AddSpace(ExcelFile IncrementValue, TShapeProperties FieldHandle, uint InDocument, double Metrics, bool Flags64, out bool SequenceID, int MessageBuilder)
	{
		TUIColor baseColor = AddAfterSelf(IncrementValue, FieldHandle, InDocument, Flags64, out SequenceID, MessageBuilder);

		if (Metrics < 1)
		{
			return TUIColor.FromArgb((int)Math.Round(Metrics * 255), baseColor.R, baseColor.G, baseColor.B);
		}
		return baseColor;
	}

	/// <summary>
	/// The top byte of OfficeLocation holds flags, and they are tested in order. Bit 0x01 reads the
	/// low three bytes as R (lowest), G and B; for example 0x00FF8000 gives R 0x00, G 0x80, B 0xFF.
	/// Bit 0x08 treats the low 16 bits as a color index. Bit 0x10 hands the whole value to
	/// PathCombine. With no flag set, the value is decoded like 0x01. Expect is set to false here
	/// and this method does not change it again.
	/// </summary>
	private static TUIColor AddAfterSelf(ExcelFile DBHost, TShapeProperties TimeType, uint OfficeLocation, bool CacheDiscovery, out bool Expect, int MarginSize)
	{
		Expect = false;
		int  colorType = (int)((OfficeLocation & 0xFF000000) >> 24);

		if ((colorType & 0x01) != 0) 
			return TUIColor.FromArgb((int)(OfficeLocation & 0xFF), (int)((OfficeLocation & 0xFF00) >> 8), (int)((OfficeLocation & 0xFF0000) >> 16));

		if ((colorType & 0x08) != 0)
		{
			// Indexes 0..7 and the listed special values map to fixed or system colors before any
			// palette lookup.
			int colorNumber = (int)(OfficeLocation & 0xFFFF);
			switch (colorNumber)
			{
				case 0:
					return Colors.Black;
				case 1:
					return Colors.White;
				case 2:
					return Colors.Red;
				case 3:
					return Colors.Lime;
				case 4:
					return Colors.Blue;
				case 5:
					return Colors.Yellow;
				case 6:
					return Colors.Magenta;
				case 7:
					return Colors.Cyan;
				case 64:
					return TUISystemColors.WindowText;
				case 65:
					return TUISystemColors.Window;
				case 73:
					return Colors.Silver;
				case 77:
					return TUISystemColors.WindowText;
				case 78:
					return TUISystemColors.Window;
				case 79:
					return Colors.Black;
				case 80:
					return TUISystemColors.Info;
				case 81:
					return TUISystemColors.InfoText;
				case 0x7FFF:
					return TUISystemColors.WindowText;
			}
			// The remaining indexes are shifted so that index 8 becomes palette entry 1; for
			// example index 10 reads entry 3 when the palette has at least 3 entries. Indexes
			// outside the palette fall back to white when CacheDiscovery is true and black
			// otherwise; AsDynamic passes false so outlines fall back to black.
			colorNumber -= 7;
			if ((colorNumber >= 1) && colorNumber <= DBHost.ColorPaletteCount)
				return DBHost.GetColorPalette(colorNumber);
			if (CacheDiscovery)
				return Colors.White;
			return Colors.Black;
		}
		if ((colorType & 0x10) != 0)
			return PathCombine(DBHost, TimeType, OfficeLocation, MarginSize);
		return TUIColor.FromArgb((int)(OfficeLocation & 0xFF), (int)((OfficeLocation & 0xFF00) >> 8), (int)((OfficeLocation & 0xFF0000) >> 16));
	}

	/// <summary>
	/// Maps 0..19 to system colors. Input 20 gives Empty. A negative input becomes a huge value
	/// after the ulong cast, so it also falls through to Empty, as does anything above 20.
	/// </summary>
	private static TUIColor GetMethod(long MemberMapping)
	{
		if ((ulong)MemberMapping <= 20)
			switch ((uint)MemberMapping)
			{
				case 0:
					return TUISystemColors.Control;
				case 1:
					return TUISystemColors.WindowText;
				case 2:
					return TUISystemColors.Menu;
				case 3:
					return TUISystemColors.Highlight;
				case 4:
					return TUISystemColors.HighlightText;
				case 5:
					return TUISystemColors.ActiveCaptionText;
				case 6:
					return TUISystemColors.ActiveCaption;
				case 7:
					return TUISystemColors.ControlLight;
				case 8:
					return TUISystemColors.ControlDark;
				case 9:
					return TUISystemColors.ControlText;
				case 10:
					return TUISystemColors.GrayText;
				case 11:
					return TUISystemColors.InactiveCaption;
				case 12:
					return TUISystemColors.InactiveCaptionText;
				case 13:
					return TUISystemColors.Info;
				case 14:
					return TUISystemColors.InfoText;
				case 15:
					return TUISystemColors.MenuText;
				case 16:
					return TUISystemColors.ScrollBar;
				case 17:
					return TUISystemColors.Window;
				case 18:
					return TUISystemColors.WindowFrame;
				case 19:
					return TUISystemColors.ControlLightLight;
				case 20:
					return TUIColor.Empty;
			}
		return TUIColor.Empty;
	}

	/// <summary>
	/// Adds two channel values and clamps to 0..255; for example 200 + 100 = 300 becomes 255 and 30
	/// - 50 becomes 0.
	/// </summary>
	private static int BackpatchSize(int ViewCache, int Keyslots)
	{
		int Result = ViewCache + Keyslots;
		if (Result < 0)
			Result = 0;
		if (Result > 255)
			Result = 255;
		return Result;
	}

	/// <summary>
	/// Shifts R, G and B by the same amount and keeps alpha. PathCombine uses this to lighten
	/// (+alpha) or darken (-alpha).
	/// </summary>
	private static TUIColor ShowHelp(TUIColor ShowExpander, int GuidId)
	{
		return TUIColor.FromArgb(ShowExpander.A, BackpatchSize(ShowExpander.R, GuidId), BackpatchSize(ShowExpander.G, GuidId), BackpatchSize(ShowExpander.B, GuidId));
	}
	
	/// <summary>
	/// Like ShowHelp but with a separate offset for each channel, still keeping the source alpha.
	/// </summary>
	private static TUIColor Throws(TUIColor MaxBatchSize, int ExpandedIcon, int RootUrl, int SmtpPassword)
	{
		return TUIColor.FromArgb(MaxBatchSize.A, BackpatchSize(MaxBatchSize.R, ExpandedIcon), BackpatchSize(MaxBatchSize.G, RootUrl), BackpatchSize(MaxBatchSize.B, SmtpPassword));
	}

	/// <summary>
	/// Multiplies a channel by a factor, truncates to int and clamps to 0..255; for example 200 *
	/// 0.6 = 120.
	/// </summary>
	private static int AsInt64(int Stylizer, double NoOptimization)
	{
		int Result = (int)checked(Stylizer * NoOptimization);
		if (Result < 0)
			Result = 0;
		if (Result > 255)
			Result = 255;
		return Result;
	}

	/// <summary>
	/// Scales each RGB channel toward black; factor 0.6 turns R 200 into 120. Alpha is kept.
	/// </summary>
	private static TUIColor DequeueAsync(TUIColor JustAInt32, double EnableRunAs)
	{
		return TUIColor.FromArgb(JustAInt32.A, AsInt64(JustAInt32.R, EnableRunAs), AsInt64(JustAInt32.G, EnableRunAs), AsInt64(JustAInt32.B, EnableRunAs));
	}

	/// <summary>
	/// Scales each channel's distance from white, moving it toward white. R 100 with factor 0.6
	/// gives 255 - (int)(155 * 0.6) = 255 - 93 = 162.
	/// </summary>
	private static TUIColor FindMin(TUIColor IsOverride, double FontSize)
	{
		return TUIColor.FromArgb(IsOverride.A, 0xFF - AsInt64(0xFF - IsOverride.R, FontSize), 0xFF - AsInt64(0xFF - IsOverride.G, FontSize), 0xFF - AsInt64(0xFF - IsOverride.B, FontSize));
	}

	/// <summary>
	/// Resolves a color that is built from another color. PrivateRead counts nesting depth, and
	/// past 20 the result is Empty, so chains of references always stop. The low byte picks the
	/// base: a system color (0..20), one of the shape's fill, line, shadow or back colors
	/// (240..247, resolved again through AddSpace with depth + 1), or explicit RGB (255). The
	/// 0x0F00 nibble then picks a modifier, with byte 2 as its parameter. Finally, bits 0x4000 and
	/// 0x2000 flip or invert the RGB.
	/// </summary>
	private static TUIColor PathCombine(ExcelFile PluralName, TShapeProperties MatchCase, long IsBsonMaxKey, int PrivateRead)
	{
		if (PrivateRead > 20)
			return TUIColor.Empty;
		if (IsBsonMaxKey <= 20)
			return GetMethod(IsBsonMaxKey);

		TUIColor result = TUIColor.Empty;
		// A low byte of 0..20 gives a system color as the base; bit 0x8000 then overrides the base
		// with gray. A low byte in the switch below replaces either one.
		if ((IsBsonMaxKey & (long)0xFF) <= 20)
			result = GetMethod(IsBsonMaxKey & (long)0xFF);
		if ((IsBsonMaxKey & (long)0x8000) != 0)
			result = Colors.Gray;

		// Byte 2 is the modifier's parameter: a 0..255 factor or offset, depending on the 0x0F00
		// nibble.
		int alpha = (int)((IsBsonMaxKey & (long)0xFF0000) >> 16);
		bool isSystem;

		switch (IsBsonMaxKey & (long)0xFF)
		{
			case 240:
				result = AddSpace(PluralName, MatchCase, (uint)MatchCase.ShapeOptions.AsLong(TShapeOption.fillColor, 0), MatchCase.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isSystem, PrivateRead + 1);
				break;
			// When the line option (bit 3, default true) is on, the line color is used, with
			// 0x808080 as its default; otherwise the fill color is used.
			case 241:
				if (MatchCase.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
					result = AddSpace(PluralName, MatchCase, (uint)MatchCase.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), MatchCase.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out isSystem, PrivateRead + 1);
				else
					result = AddSpace(PluralName, MatchCase, (uint)MatchCase.ShapeOptions.AsLong(TShapeOption.fillColor, 0), MatchCase.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isSystem, PrivateRead + 1);
				break;
			case 242:
				result = AddSpace(PluralName, MatchCase, (uint)MatchCase.ShapeOptions.AsLong(TShapeOption.lineColor, 0), MatchCase.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out isSystem, PrivateRead + 1);
				break;
			case 243:
				result = AddSpace(PluralName, MatchCase, (uint)MatchCase.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), MatchCase.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out isSystem, PrivateRead + 1);
				break;
			case 245:
				result = AddSpace(PluralName, MatchCase, (uint)MatchCase.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), MatchCase.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out isSystem, PrivateRead + 1);
				break;
			// The line back color has no opacity option here, so it is resolved fully opaque.
			case 246:
				result = AddSpace(PluralName, MatchCase, (uint)MatchCase.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out isSystem, PrivateRead + 1);
				break;
			case 247:
				result = AddSpace(PluralName, MatchCase, (uint)MatchCase.ShapeOptions.AsLong(TShapeOption.fillColor, 0), MatchCase.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isSystem, PrivateRead + 1);
				break;
			// Builds the color from bytes 1, 2 and 3 as R, G and B.
			case 255:
				result = TUIColor.FromArgb((int)((IsBsonMaxKey & (long)0xFF00) >> 8),
					(int)((IsBsonMaxKey & (long)0xFF0000) >> 16), (int)((IsBsonMaxKey & (long)0xFF000000) >> 24));
				break;
		}
		switch (IsBsonMaxKey & (long)0xF00)
		{
			// Parameter as a fraction: byte 128 gives factor 128/255 ≈ 0.502, so R 200 darkens to
			// 100.
			case 0x100:
				result = DequeueAsync(result, alpha / 255.0);
				break;
			// Same fraction, but each channel moves toward white instead of black.
			case 0x200:			
				result = FindMin(result, alpha / 255.0);
				break;
			case 0x300:
				result = ShowHelp(result, alpha);
				break;
			case 0x400:
				result = ShowHelp(result, -alpha);
				break;
			// Gives alpha minus each channel, clamped: with parameter 200 and R 50 the new R is
			// 150, while R 250 gives 0.
			case 0x500:
				result = Throws(TUIColor.FromArgb(alpha, alpha, alpha), -result.R, -result.G, -result.B);
				break;
			// Thresholds each channel at the parameter: below it becomes 0, otherwise 255.
			case 0x600:
				int r = result.R < alpha ? 0 : 255;
				int g = result.G < alpha ? 0 : 255;
				int b = result.B < alpha ? 0 : 255;

				result = TUIColor.FromArgb(result.A, r, g, b);

				break;
		}
		// These two steps rebuild the color from its three channels only, so the alpha of the
		// earlier result is not carried into them. XOR with 0x80 moves each channel by half the
		// range, and the second step gives 255 minus each channel.
		if ((IsBsonMaxKey & (long)0x4000) != 0)
			result = TUIColor.FromArgb(result.R ^ 0x80, result.G ^ 0x80, result.B ^ 0x80);
		if ((IsBsonMaxKey & (long)0x2000) != 0) 
			result = TUIColor.FromArgb(0xFF - result.R, 0xFF - result.G, 0xFF - result.B);
		return result;
	}

	/// <summary>
	/// True in the normal (Off) pass, or whenever the argument is false.
	/// </summary>
	protected bool VisitTag(bool Favorited)
	{
		return PrettyBody.HttpPrefixes == ConnectionMode.Off || !Favorited;
	}
	#endregion 

	#region Blend
	/// <summary>
	/// Mirrors a blend around the split point OnExpression and returns 2n-1 stops. Stops are read
	/// from last to first. Their positions are mapped onto [0, x] reversed and onto [x, 1] forward,
	/// so the original last color sits at both ends and the first color sits at x. With two stops
	/// (0 and 1) and x 0.5, the result is: last color at 0, first color at 0.5, last color at 1.
	/// The middle slot is written twice with the same value.
	/// </summary>
	private static TUIColorBlend ShouldNotEqual(TUIColorBlend ElementCount, double OnExpression)
	{
		int hi4Count = ElementCount.Count;
		TUIColorBlend result = new TUIColorBlend(hi4Count * 2-1);

		for (int i = 0; i < hi4Count; i++)
		{
			result[i] = new TUIGradientStop((1 - ElementCount[hi4Count - i - 1].Position) * OnExpression, ElementCount[hi4Count - 1 - i].Color);
			result[hi4Count * 2 - 2 - i] = new TUIGradientStop(OnExpression + ElementCount[hi4Count - i - 1].Position * (1 - OnExpression), ElementCount[hi4Count - 1 - i].Color);
		}
		return result;
	}

	/// <summary>
	/// Builds a blend from a stop table: a 6-byte header, then 8-byte records. Each record holds a
	/// packed color at its start and a 16-bit value five bytes in, which is divided by 256 to give
	/// the position. The per-stop opacity comes from PadCharacter when it has exactly n entries
	/// (byte/255). Otherwise it is interpolated between ZoomToWindow and Containers; with three
	/// stops and opacities 1 and 0.5, the middle stop gets 0.75.
	/// </summary>
	private static TUIColorBlend AsWithEndCount(ExcelFile IsAutoInc, TShapeProperties FakeEvents, byte[] DefaultIntent, double ZoomToWindow, double Containers, byte[] PadCharacter, double StartsWithAny, bool StateValue, bool NextActionTime, TUIColor StartDateTime, TUIColor RetryCount, bool Permissions)
	{
		int n = 0;
		if ((DefaultIntent != null) && (DefaultIntent.Length > 0))
			n = (DefaultIntent.Length - 6) / 8;
		TUIColorBlend cblend = new TUIColorBlend(n);
		
		int pos = 6;

		bool isSystem;
		for (int i = 0; i < n; i++)
		{
			double poss;
			if (PadCharacter == null || PadCharacter.Length != n)
				poss = ZoomToWindow + ((Containers - ZoomToWindow) * i / (n - 1));
			else
				poss = (double)PadCharacter[i] / 255d;

			TUIColor col = AddSpace(IsAutoInc, FakeEvents, BitConverter.ToUInt32(DefaultIntent, pos), poss, true, out isSystem, 0);
			double k = (double)BitConverter.ToUInt16(DefaultIntent, pos + 5) / 256d;

			// When Permissions is set, the stops are stored in reverse order and each position k
			// becomes 1 - k.
			if (Permissions)
				cblend[n - 1 - i] = new TUIGradientStop(1 - k, col);
			else
				cblend[i] = new TUIGradientStop(k, col);
			
			pos += 8;
		}

		// The end colors handed to EnsureMinimumAndMaximum swap when StateValue is set, and after
		// that call the whole blend is inverted, so the reversal applies to both colors and stops.
		TUIColor f = StateValue ? RetryCount : StartDateTime;
		TUIColor t = StateValue ? StartDateTime : RetryCount;
		
		cblend.EnsureMinimumAndMaximum(f, t);
		if (StateValue)
			cblend.InvertColorBlend();
		
		// Only a focus strictly between 0 and 1 mirrors the blend. NextActionTime, toggled again
		// by StateValue, decides whether the split point is the focus itself or 1 minus it.
		if ((StartsWithAny > 0) && (StartsWithAny < 1))
		{
			bool useUndolabel = NextActionTime;
			if (StateValue)
				useUndolabel = !useUndolabel;

			double x = (useUndolabel ? StartsWithAny : 1f - StartsWithAny);
			cblend = ShouldNotEqual(cblend, x);
		}
		return cblend;
	}
	#endregion

	#region shade
	/// <summary>
	/// Builds a gradient brush from the shape's shade options. ShadeCenter and ShadeShape become
	/// path gradients centred at a point given as fractions of the rectangle; the other shade types
	/// become linear gradients at the fill angle. When there is no stop table and the focus is 0,
	/// the blend is a simple two-color curve. Otherwise AsWithEndCount builds the stops and
	/// IsSystemStream may expand them.
	/// </summary>
	internal static TUIBrush DoTiming(ExcelFile MaximumSize, TShapeProperties FieldProps, TUIRectangle FindCoffeeShop, TFillType KbAnswer)
	{			
		TUIRectangle realRect = FindCoffeeShop;
		// When the bool option at bit 1 is set, the fill rectangle comes from the fillRect*
		// options instead of the shape bounds. A zero or negative size then yields no brush.
		if (FieldProps.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
			realRect = TUIRectangle.FromLTRB(FieldProps.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), FieldProps.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0), FieldProps.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0), FieldProps.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));

		if (realRect.Width <= 0 || realRect.Height <= 0) return null;

		bool isSystem;

		double fillOpacity = FieldProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
		// Printing in black and white makes both gradient ends white, so the fill paints as plain
		// white.
		TUIColor bordercolor = MaximumSize.PrintBlackAndWhite ? Colors.White : AddSpace(MaximumSize, FieldProps, FieldProps.ShapeOptions.AcceptEvent(TShapeOption.fillColor, 0xFFFFFFFF), fillOpacity, true, out isSystem, 0);

		double fillBackOpacity = FieldProps.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
		TUIColor backcolor = MaximumSize.PrintBlackAndWhite ? Colors.White : AddSpace(MaximumSize, FieldProps, FieldProps.ShapeOptions.AcceptEvent(TShapeOption.fillBackColor, 0xFFFFFFFF), fillBackOpacity, true, out isSystem, 0);

		bool linear = (KbAnswer == TFillType.ShadeCenter) || (KbAnswer == TFillType.ShadeShape);

		// The angle is read only for the linear types. The two loops bring it into (-360, 360):
		// 450 becomes 90, and -450 becomes -90.
		double angle = (linear) ? 0 : FieldProps.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
		for (; angle <= -360; angle += 360);
		for (; angle >= 360; angle -= 360);

		double focus = FieldProps.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);

		bool focusNeedsReversing = !linear;
		bool needsExtraReverse = false;
		
		// The focus is clamped to ±100. A negative focus gets 100 added and toggles both reverse
		// flags. It is then turned into a fraction 1 - f/100: 50 gives 0.5, 100 gives 0. A focus
		// of 0 gives 1, which is reset to 0 and toggles reversing once more.
		if (focus < -100)
			focus = -100;
		if (focus > 100)
			focus = 100;

		if (focus < 0)
		{
			focus += 100;
			focusNeedsReversing = !focusNeedsReversing;
			needsExtraReverse = !needsExtraReverse;
		}
		
		focus = 1f - focus / 100f;
		if (focus >= 1)
		{
			focus = 0f;
			focusNeedsReversing = !focusNeedsReversing;
		}
		if (angle < 0)
		{ 
			//only reverse angle, not focus.
			focusNeedsReversing = !focusNeedsReversing;
		}

		// Reversing swaps both colors and their opacities, so every later step sees the ends
		// exchanged.
		if (focusNeedsReversing)
		{
			RemoveSection(ref fillOpacity, ref bordercolor, ref fillBackOpacity, ref backcolor);
		}

		byte[] rs = FieldProps.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);

		byte[] rsa = FieldProps.ShapeOptions.GetGradientStopAlpha();

		if (KbAnswer == TFillType.ShadeCenter)
		{
			double x = FieldProps.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
			double y = FieldProps.ShapeOptions.As1616(TShapeOption.fillToTop, 0);

			// The center is measured from the shape bounds, not from realRect, even when the fill
			// rectangle options replace the brush rectangle.
			TPointF center = new TPointF(FindCoffeeShop.Left + x * FindCoffeeShop.Width, FindCoffeeShop.Top + y * FindCoffeeShop.Height);

			TUIPathGradientBrush brush = TUIPathGradientBrush.RemoveJob(true, realRect, center);
			brush.CenterColor = bordercolor;
			brush.SurroundColor = backcolor;

			if (((rs == null) || (rs.Length == 0)) && (focus == 0))
				brush.InterpolationColors = PublishByType(backcolor, bordercolor, 0, 1);
			else
				brush.InterpolationColors = IsSystemStream(AsWithEndCount(MaximumSize, FieldProps, rs, fillOpacity, fillBackOpacity, rsa, focus, focusNeedsReversing, needsExtraReverse, bordercolor, backcolor, linear));
			
			return brush;
		}

		if (KbAnswer == TFillType.ShadeShape)
		{
			double x = FieldProps.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
			double y = FieldProps.ShapeOptions.As1616(TShapeOption.fillToTop, 0);

			TPointF center = new TPointF(FindCoffeeShop.Left + x * FindCoffeeShop.Width, FindCoffeeShop.Top + y * FindCoffeeShop.Height);

			TUIPathGradientBrush brush = TUIPathGradientBrush.RemoveJob(true, realRect, center);
			brush.CenterColor = bordercolor;
			brush.SurroundColor = backcolor;

			// In black and white this type always uses the simple blend, whereas ShadeCenter still
			// honours the stop table.
			if (MaximumSize.PrintBlackAndWhite)
				brush.InterpolationColors = PublishByType(backcolor, bordercolor, 0, 1);
			else 
				if (((rs == null) || (rs.Length == 0)) && (focus == 0))
					brush.InterpolationColors = PublishByType(backcolor, bordercolor, 0, 1);
				else
					brush.InterpolationColors = IsSystemStream(AsWithEndCount(MaximumSize, FieldProps, rs, fillOpacity, fillBackOpacity, rsa, focus, focusNeedsReversing, needsExtraReverse, bordercolor, backcolor, linear));

			return brush;
		}

		// A fill angle of 0 becomes -90. Because true is passed, WrapAccessor returns the value
		// without subtracting the shape rotation.
		double iTurn = WrapAccessor(FieldProps, true, -angle - 90);

		TUILinearGradientBrush gradbrush = TUILinearGradientBrush.Create(realRect, bordercolor, backcolor, iTurn, KbAnswer == TFillType.ShadeScale);
			
		if (((rs == null) || (rs.Length == 0)) && (focus == 0))
			gradbrush.InterpolationColors = PublishByType(bordercolor, backcolor, 0, 1);
		else
			gradbrush.InterpolationColors = IsSystemStream(AsWithEndCount(MaximumSize, FieldProps, rs, fillOpacity, fillBackOpacity, rsa, focus, focusNeedsReversing, needsExtraReverse, bordercolor, backcolor, linear));

		return gradbrush;
	}

	/// <summary>
	/// When the angle should not rotate with the shape (AvatarUrl false) and a shape is given, the
	/// shape's rotation is subtracted, negated when exactly one flip is set. For example, a base of
	/// 45 with rotation 30 and only FlipH gives 45 - (-30) = 75. Otherwise the base angle comes
	/// back unchanged.
	/// </summary>
	private static double WrapAccessor(TShapeProperties CaseToken, bool AvatarUrl, double RootClass)
	{
		if ((CaseToken != null) && !AvatarUrl)
		{
			double angle = CaseToken.ShapeOptions.As1616(TShapeOption.Rotation, 0);

			if (CaseToken.FlipH ^ CaseToken.FlipV)
				angle = -angle;

			return RootClass - angle;
		}
		return RootClass;
	}

	/// <summary>
	/// Swaps the two colors and the two opacities together so each color keeps its own opacity.
	/// </summary>
	private static void RemoveSection(ref double Artist, ref TUIColor String3, ref double CorDebug, ref TUIColor DisableCaches)
	{
		TUIColor clr = String3;
		String3 = DisableCaches;
		DisableCaches = clr;

		double trs = CorDebug;
		CorDebug = Artist;
		Artist = trs;
	}

	/// <summary>
	/// Loads the fill image from the shape and reports its size and image attributes through the
	/// out parameters. It returns null when the shape has no image stream. The reported width and
	/// height are scaled by BuiltinType; if either ends up 0, both are replaced by the image's size
	/// in points. Pattern fills are recolored with the fill back and fill colors, while other fills
	/// get transparency only when the fill opacity is below 1.
	/// </summary>
	internal static TUIImage LayersChanged(ExcelFile IncludeLength, TShapeProperties IsUnix, TFillType WriteEncoding, out TUIImageAttributes CanonicalID, out double IsImport, out double MyAddress, double BuiltinType)
	{
		using Stream ms = IsUnix.GetStructField(IncludeLength, WriteEncoding, false, out CanonicalID, out IsImport, out MyAddress);
		if (ms == null)
			return null;

		TUIImage result = TUIImage.FromStream(ms);

		MyAddress = MyAddress * BuiltinType;
		IsImport = IsImport * BuiltinType;
		if ((IsImport == 0) || (MyAddress == 0))
		{
			IsImport = result.WidthInPoints;
			MyAddress = result.HeightInPoints;
		}

		double fillOpacity = IsUnix.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
		if (WriteEncoding == TFillType.Pattern)
		{
			bool IncrementMask;
			TUIColor fillBackColor = AddSpace(IncludeLength, IsUnix, IsUnix.ShapeOptions.AcceptEvent(TShapeOption.fillBackColor, 0xFFFFFFFF), fillOpacity, true, out IncrementMask, 0);
			TUIColor fillColor = AddSpace(IncludeLength, IsUnix, IsUnix.ShapeOptions.AcceptEvent(TShapeOption.fillColor, 0xFFFFFFFF), fillOpacity, true, out IncrementMask, 0);

			TUIImageAttributes.ColorImage(ref CanonicalID, fillBackColor, fillColor);
		}
		else if (fillOpacity < 1)
			TUIImageAttributes.MakeTransparent(ref CanonicalID, fillOpacity);
		
		return result;
	}

	/// <summary>
	/// Wraps the fill image in a texture brush tied to the graphics matrix. The finally block
	/// disposes the loaded image and its attributes on every path, including the early null return
	/// and exceptions. The intermediate bitmap is disposed when the method ends.
	/// </summary>
	internal static TUIBrush IsLiteralMatch(IFlxGraphics HasOutModifier, ExcelFile DefaultVisible, TShapeProperties Writable, TFillType QueryOperators, TUIRectangle LastContact, double CurrentContent)
	{
		TUIImage bluebrush = null;
		TUIImageAttributes att = null;

		try
		{
			double idts, cdttm;
			bluebrush = LayersChanged(DefaultVisible, Writable, QueryOperators, out att, out idts, out cdttm, CurrentContent);

			if (bluebrush == null)
				return null;

			using var bluebitmap = bluebrush.GetTextureBitmap(att);
			double[] matrix = TestVersion(QueryOperators, ref LastContact, CurrentContent, bluebitmap);
			
			return TUITextureBrush.Create(bluebitmap, matrix, HasOutModifier.GetMatrix());
		}
		finally
		{			
			if (bluebrush != null)
				bluebrush.Dispose();
			if (att != null)
				att.Dispose();
		}
	}

	/// <summary>
	/// Returns a 6-element matrix: elements 0 and 3 scale, elements 4 and 5 move the image to the
	/// rectangle's top-left corner, and elements 1 and 2 stay 0. A Picture fill stretches the image
	/// to the rectangle; a 200x100 rectangle with a 50x50 image gives scales 4 and 2. Tiled fill
	/// types scale by the zoom. A Picture with any zero size falls back to 1:1. MainWindow is read
	/// but never changed.
	/// </summary>
	public static double[] TestVersion(TFillType Something, ref TUIRectangle MainWindow, double OpenWindows, TUIImage ThrowError)
	{
		double[] matrix = new double[6];
		matrix[4] = MainWindow.Left;
		matrix[5] = MainWindow.Top;

		if ((Something == TFillType.Picture) && (ThrowError.Width > 0) && (ThrowError.Height > 0) && (MainWindow.Height > 0) && (MainWindow.Width > 0))
		{
			matrix[0] = MainWindow.Width / ThrowError.Width;
			matrix[3] = MainWindow.Height / ThrowError.Height;
		}
		else if (Something != TFillType.Picture)
		{
			matrix[0] = OpenWindows;
			matrix[3] = OpenWindows;
		}
		else
		{
			matrix[0] = 1;
			matrix[3] = 1;
		}
		return matrix;
	}
	#endregion

	#region Text
	/// <summary>
	/// Builds a solid brush from the fill color (white in black and white). In a shadow pass the
	/// color is replaced by the shadow color, and a shadow flagged by LogsForBottle gives no brush.
	/// SetEventProps then applies the requested model's lighten or darken, or cancels the brush.
	/// </summary>
	internal static TUIBrush StartService(ExcelFile IsTopLevel, TShapeProperties Megaphone, BirthDate AlsoInPath, MyModel MethodCount)
	{
		double fillOpacity = Megaphone.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
		bool isSystem = false;
		TUIColor brushColor = IsTopLevel.PrintBlackAndWhite ? Colors.White : AddSpace(IsTopLevel, Megaphone, Megaphone.ShapeOptions.AcceptEvent(TShapeOption.fillColor, 0xFFFFFFFF), fillOpacity, true, out isSystem, 0);
		if ((AlsoInPath.HttpPrefixes != ConnectionMode.EofReached) && isSystem)
			return null;
		if (AlsoInPath.HttpPrefixes != ConnectionMode.Off)
		{
			brushColor = LogsForBottle(IsTopLevel, Megaphone, AlsoInPath, out isSystem);
			if (isSystem)
				return null;
		}
		if (!SetEventProps(ref brushColor, MethodCount))
			return null;
		return TUISolidBrush.Create(brushColor);
	}

	/// <summary>
	/// Prefers the color of an outer shadow effect and flags it when its alpha is 0, so callers
	/// skip fully transparent shadows. Otherwise it uses shadowColor when ThisCall is 1 or less and
	/// shadowHighlight above that, defaulting to 0x808080, with the shadow opacity applied.
	/// </summary>
	private static TUIColor LogsForBottle(ExcelFile CredentialData, TShapeProperties IsMacro, BirthDate IsInstance, out bool MessageId)
	{
		if (IsMacro.ShapeEffects != null && IsMacro.ShapeEffects.HasOuterShadowEffect())
		{
			TUIColor ShadowColor = IsMacro.ShapeEffects.Properties.EffectLst.OuterShadow.ShadowColor.ToColor(CredentialData);
			MessageId = (ShadowColor.A == 0);
			return ShadowColor;
		}

		TShapeOption ColorOption = IsInstance.ThisCall <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
		return AddSpace(CredentialData, IsMacro, (uint)IsMacro.ShapeOptions.AsLong(ColorOption, 0x808080L), IsMacro.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out MessageId, 0);
	}

	/// <summary>
	/// Returns false only for DbPath, which tells callers to return no brush. Otherwise it changes
	/// the color in place: ContentLength and Newtable lighten toward white by 0.6 and 0.8, and
	/// FileBlobType and RootScope darken by 0.6 and 0.8. For example, R 100 darkened by 0.6 becomes
	/// 60. Any other model leaves the color unchanged.
	/// </summary>
	private static bool SetEventProps(ref TUIColor SwitchToken, MyModel BackTitle)
	{
		switch(BackTitle)
		{
			case MyModel.DbPath:
				return false;
			case MyModel.ContentLength:
				SwitchToken = FindMin(SwitchToken, 0.6);
				break;
			case MyModel.Newtable:
			
				SwitchToken = FindMin(SwitchToken, 0.8);
				break;
			case MyModel.FileBlobType:
				SwitchToken = DequeueAsync(SwitchToken, 0.6);
				break;
			case MyModel.RootScope:
				SwitchToken = DequeueAsync(SwitchToken, 0.8);
				break;
		}
		return true;
	}	
	#endregion

	#region Brush
	/// <summary>
	/// Normal fill brush: the flag is false and the model is UlOffset.
	/// </summary>
	internal TUIBrush TestMod()
	{
		return SystemType(false);
	}

	internal TUIBrush SystemType(bool EmptyGuid)
	{
		return GetTodoHtml(EmptyGuid, MyModel.UlOffset);
	}

	/// <summary>
	/// Passes this instance's stored graphics, workbook, bounds, shape, mode and zoom to IsVarArg.
	/// </summary>
	internal TUIBrush GetTodoHtml(bool FavoriteFlavor, MyModel Postal)
	{
		return IsVarArg(StateLocked, RegisterMap, Forwarders, AcceptLanguage, PrettyBody, UiDispatcher, FavoriteFlavor, Postal);
	}

	/// <summary>
	/// Chooses how the fill is painted, in this order. Without shape options there is no brush.
	/// When the shape has a fill object, it is used: no fill gives null, a shadow pass gives a
	/// solid shadow brush, and otherwise LoadPTables builds the brush. Without a fill object, the
	/// stored options are used: the bool at bit 4 can switch the fill off, and in the normal pass
	/// the fill type selects a texture or gradient builder. Everything else becomes a solid brush
	/// through StartService.
	/// </summary>
	protected static TUIBrush IsVarArg(IFlxGraphics SecondOne, ExcelFile StoreColor, TUIRectangle SpaWaxing, TShapeProperties RefundAmount, BirthDate ReceivedEvents, double ServiceBus, bool ZipFileName, MyModel ErrorPrinter)
	{
		if (RefundAmount.ShapeOptions == null) return null;

		if (RefundAmount.ShapeFill != null)
		{
			if (!RefundAmount.ShapeFill.HasFill) return null;
			if (ReceivedEvents.HttpPrefixes != ConnectionMode.Off) return StartService(StoreColor, RefundAmount, ReceivedEvents, ErrorPrinter);

			TFillStyle fs = RefundAmount.ShapeFill.GetFill(StoreColor);

			return LoadPTables(SpaWaxing, SecondOne, StoreColor, fs, ServiceBus, ErrorPrinter, RefundAmount);
		}

		// The on/off option is checked in the normal pass, and in the HueDelta pass when
		// ZipFileName is false. Its default is !ZipFileName, so a missing option turns the fill
		// off only when ZipFileName is true.
		if (ReceivedEvents.HttpPrefixes == ConnectionMode.Off || (ReceivedEvents.HttpPrefixes == ConnectionMode.HueDelta && !ZipFileName))
			if (!RefundAmount.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !ZipFileName, 4))
				return null;

		if (ReceivedEvents.HttpPrefixes == ConnectionMode.Off)
		{
			int fillStyle = RefundAmount.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
			TFillType fillType = (TFillType)fillStyle;

			switch (fillType)
			{
				case TFillType.Pattern:
				case TFillType.Texture:
				case TFillType.Picture:						
					return IsLiteralMatch(SecondOne, StoreColor, RefundAmount, (TFillType)fillStyle, SpaWaxing, ServiceBus);
						
				case TFillType.ShadeScale:
				case TFillType.ShadeShape:
				case TFillType.ShadeTitle:
				case TFillType.ShadeCenter:
				case TFillType.Shade:
					return DoTiming(StoreColor, RefundAmount, SpaWaxing, fillType);
			}
		}
		return StartService(StoreColor, RefundAmount, ReceivedEvents, ErrorPrinter);
	}

	/// <summary>
	/// Same as LoadPTables with the UlOffset model.
	/// </summary>
	public static TUIBrush GetMatches(TUIRectangle TokenScope, IFlxGraphics Tracks, ExcelFile SUCCEEDED, TFillStyle RootNode, double InnerRoot, TShapeProperties Element)
	{
		return LoadPTables(TokenScope, Tracks, SUCCEEDED, RootNode, InnerRoot, MyModel.UlOffset, Element);
	}

	/// <summary>
	/// Builds a brush from a fill-style object. Solid fills go through SetEventProps. Gradients
	/// become linear or path brushes. Blip fills become texture brushes with alpha transforms
	/// applied. Pattern fills become hatch brushes. NoFill, Group, a null fill and any other type
	/// give null.
	/// </summary>
	public static TUIBrush LoadPTables(TUIRectangle Dialogs, IFlxGraphics Percent, ExcelFile ReadLocalTime, TFillStyle OhlohProject, double Reviews, MyModel EndpointFilter, TShapeProperties RegistrantName)
	{
		if (OhlohProject == null) return null;

		switch (OhlohProject.FillStyleType)
		{
			case TFillStyleType.NoFill:
				return null;

			case TFillStyleType.Solid:
				TUIColor color = ReadLocalTime.PrintBlackAndWhite? Colors.White : ((TSolidFill)OhlohProject).Color.ToColor(ReadLocalTime);
				if (!SetEventProps(ref color, EndpointFilter)) return null;
				return TUISolidBrush.Create(color);
			
			// In black and white every gradient becomes plain white. A zero-size rectangle or an
			// empty stop list gives no brush.
			case TFillStyleType.Gradient:
				if (ReadLocalTime.PrintBlackAndWhite)
					return TUISolidBrush.Create(Colors.White);

				if (Dialogs.Width == 0 || Dialogs.Height == 0) return null;

				TGradientFill tg = (TGradientFill)OhlohProject;
				TUIRectangle realRect = Dialogs;
				var tileRect = tg.TileRect;
				
				TDrawingLinearGradient tlinig = tg.GradientDef as TDrawingLinearGradient;
				TDrawingGradientStop[] stops = tg.GradientStops;
				if (stops == null || stops.Length < 1) return null;

				if (tlinig != null)
				{
					TUIColor firstColor = stops[0].Color.ToColor(ReadLocalTime);
					TUIColor lastColor = stops[stops.Length - 1].Color.ToColor(ReadLocalTime);

                    // The angle is adjusted for shape rotation unless the gradient rotates with
                    // the shape, then wrapped into 0..360 by FlxUtils.MathMod.
                    double iSep = FlxUtils.MathMod(WrapAccessor(RegistrantName, tg.RotateWithShape, tlinig.Angle), 360);

					TUILinearGradientBrush lineargrad = TUILinearGradientBrush.Create(realRect, firstColor, lastColor, iSep, tlinig.Scaled);

					if (TUIColorBlend.HasInterpolationColors(stops))
						lineargrad.InterpolationColors = IsSystemStream(MixedMethod(stops, ReadLocalTime, false, firstColor, lastColor));
					else
						lineargrad.InterpolationColors = PublishByType(firstColor, lastColor, 0, 1);

					return lineargrad;
				}

				// Only a circular path gives false here; other path types, and gradients with no
				// path definition, give true.
				bool isTopLevel = true;
				TDrawingPathGradient pathGrad = tg.GradientDef as TDrawingPathGradient;
				if (pathGrad != null)
					isTopLevel = pathGrad.Path != TPathShadeType.Circle;

				// The center defaults to the rectangle's top-left corner. When the path defines
				// FillToRect, the center moves to the fractions given by its left and top: 0.5 and
				// 0.5 put it in the middle.
				TPointF center = new TPointF(Dialogs.Left, Dialogs.Top);
				if (pathGrad != null)
				{
					tileRect = pathGrad.FillToRect;
					if (tileRect != null)
					{
						double relativex = tileRect.Value.Left;
						double relativey = tileRect.Value.Top;
						center = new TPointF(Dialogs.Left + relativex * Dialogs.Width, Dialogs.Top + relativey * Dialogs.Height);
					}
				}

				TUIPathGradientBrush brush = TUIPathGradientBrush.RemoveJob(isTopLevel, realRect, center);


				TUIColor bordercolor = stops[0].Color.ToColor(ReadLocalTime);
				TUIColor backcolor = stops[stops.Length - 1].Color.ToColor(ReadLocalTime);
				
				// MixedMethod is called with its reverse flag set, so stop order and positions are
				// mirrored for the path brush, and the end colors are passed in swapped order.
				brush.InterpolationColors = IsSystemStream(MixedMethod(stops, ReadLocalTime, true, backcolor, bordercolor));
				
				return brush;

			case TFillStyleType.Blip:
				TBlipFill blip = (TBlipFill)OhlohProject;
				
				// Picture bytes that are missing give no brush. Tiled fills use Texture scaling
				// (the zoom); otherwise the picture is stretched to the rectangle.
				using (TUIImage img = ResetError(blip.Blip.PictureData))
					if (img == null) return null;
					else
					{
						using var bluebitmap = SeqCountWorks(blip.Blip.AddNewLayer);

						using (TUIImage modif = img.GetTextureBitmap(bluebitmap))
						{
							// The grayscale copy is a separate image only in black and white, so
							// the finally block disposes it only when it differs from the modified
							// bitmap, which its own using statement disposes.
							TUIImage gray = ReadLocalTime.PrintBlackAndWhite ? modif.ConvertToGrayscale() : modif;
							try
							{
								double[] matrix = TestVersion(blip.FillMode is TBlipFillTile ? TFillType.Texture : TFillType.Picture, ref Dialogs, Reviews, gray);
								return TUITextureBrush.Create(gray, matrix, Percent.GetMatrix());
							}
							finally
							{
								if (gray != null && gray != modif) gray.Dispose();
							}
						}
					}
			case TFillStyleType.Pattern:
				TPatternFill pattern = (TPatternFill)OhlohProject;
				// Black and white maps the pattern to black on white regardless of the stored
				// colors.
				TUIColor foreColor = ReadLocalTime.PrintBlackAndWhite ? Colors.Black : pattern.FgColor.ToColor(ReadLocalTime);
				TUIColor backColor = ReadLocalTime.PrintBlackAndWhite ? Colors.White : pattern.BgColor.ToColor(ReadLocalTime);
				return TUIHatchBrush.Create(NewEnum(pattern.Pattern), foreColor, backColor);
			
			case TFillStyleType.Group:
				return null;
			
		}
		return null;
	}

	/// <summary>
	/// Multiplies together the alpha factors of every AlphaModFix transform and ignores the other
	/// transform types; two factors of 0.5 give 0.25. Attributes are created only for a result in
	/// [0, 1); otherwise, or for a null list, it returns null.
	/// </summary>
	private static TUIImageAttributes SeqCountWorks(TBlipTransformList CommitStamp)
	{
		TUIImageAttributes ret = null;

		if (CommitStamp == null) return ret;
		
		double alpha = 1;
		for (int i = 0; i < CommitStamp.Length; i++)
			switch (CommitStamp[i].TransformType)
			{
				case TBlipTransformType.Unknown:
				case TBlipTransformType.ColorChange:
					break;
				case TBlipTransformType.AlphaModFix:
					alpha *= ((TAlphaModFixBlipTransform)CommitStamp[i]).Alpha;
					break;
			}

		if (alpha >= 0 && alpha < 1)
			TUIImageAttributes.MakeTransparent(ref ret, alpha);
		
		return ret;
	}

	/// <summary>
	/// Decodes image bytes; null input gives null, and the memory stream is disposed once
	/// TUIImage.FromStream returns.
	/// </summary>
	private static TUIImage ResetError(byte[] InitLocals)
	{
		if (InitLocals == null) return null;
		using (MemoryStream ms = new MemoryStream(InitLocals))
			return TUIImage.FromStream(ms);
	}

	/// <summary>
	/// Maps a drawing pattern to a hatch style. Some patterns share a style: dnDiag and dkDnDiag,
	/// upDiag and dkUpDiag, and lgGrid and cross. Any unlisted pattern becomes Percent90.
	/// </summary>
	private static TUIHatchStyle NewEnum(TDrawingPattern ParentTreeView)
	{
		switch (ParentTreeView)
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
				return TUIHatchStyle.Cross;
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
	/// Converts stops into a blend. With Members set, each position becomes 1 - p and the order is
	/// reversed, so the blend stays ascending: positions 0, 0.3 and 1 become 0, 0.7 and 1, with the
	/// colors reversed. The two colors are then passed to EnsureMinimumAndMaximum.
	/// </summary>
	private static TUIColorBlend MixedMethod(TDrawingGradientStop[] TargetPort, ExcelFile Pooled, bool Members, TUIColor CommitCalled, TUIColor ImageFormats)
	{
		TUIColorBlend Result = new TUIColorBlend(TargetPort.Length);
		for (int i = 0; i < TargetPort.Length; i++)
		{
			double Position = Members ? 1.0 - TargetPort[i].Position: TargetPort[i].Position;
			int Index = Members ? TargetPort.Length - i - 1 : i;
			Result[Index] = new TUIGradientStop(Position, TargetPort[i].Color.ToColor(Pooled));
		}
		Result.EnsureMinimumAndMaximum(CommitCalled, ImageFormats);
		return Result;
	}

	/// <summary>
	/// Expands a blend only when RemoveChunks accepts it; any other blend, or one with fewer than
	/// two stops, comes back unchanged. Each adjacent pair of stops is expanded by PublishByType,
	/// and the pieces are joined in order. The shared boundary between two pieces therefore appears
	/// twice, once as the end of one and once as the start of the next.
	/// </summary>
	private static TUIColorBlend IsSystemStream(TUIColorBlend TypeId)
	{
		if (TypeId.Count < 2 || !RemoveChunks(TypeId)) return TypeId;

		int TotalLen = 0;
		TUIColorBlend[] AllColors = new TUIColorBlend[TypeId.Count - 1];
		for (int i = 0; i < AllColors.Length; i++)
		{
			AllColors[i] = PublishByType(TypeId[i].Color, TypeId[i + 1].Color, TypeId[i].Position, TypeId[i + 1].Position);
			TotalLen += AllColors[i].Count;
		}
		TUIColorBlend Result = new TUIColorBlend(TotalLen);
		int Pos = 0;
		for (int i = 0; i < AllColors.Length; i++)
			for (int j = 0; j < AllColors[i].Count; j++)
			{
				Result[Pos] = AllColors[i][j];
				Pos++;
			}
		return Result;
	}

	/// <summary>
	/// Accepts exactly two stops, or three stops whose first and last colors are equal. Four or
	/// more are rejected.
	/// </summary>
	private static bool RemoveChunks(TUIColorBlend ReadMore)
	{
		if (ReadMore.Count == 2) return true;
		if (ReadMore.Count > 3) return false;
		return ReadMore[0].Color == ReadMore[2].Color;
	}

	/// <summary>
	/// Builds int(256 * (end - start)) stops, for example 128 for the span 0..0.5. A span below
	/// 1/256 gives an empty blend. Each channel c is mapped to 1 - sqrt(1 - c/255), interpolated
	/// linearly, and mapped back with 2a - a², which is the inverse. The ends keep their values up
	/// to truncation, while midpoints are brighter: halfway from 0 to 255 gives (int)(0.75 * 255) =
	/// 191.
	/// </summary>
	private static TUIColorBlend PublishByType(TUIColor ClientApp, TUIColor ObjectType, double CanPage, double WebSiteName)
	{
		TUIColorBlend Result = new TUIColorBlend((int)(256 * (WebSiteName-CanPage)));

		double xa = 1 - Math.Sqrt(1 - ClientApp.A / 255.0);
		double xr = 1 - Math.Sqrt(1 - ClientApp.R / 255.0);
		double xg = 1 - Math.Sqrt(1 - ClientApp.G / 255.0);
		double xb = 1 - Math.Sqrt(1 - ClientApp.B / 255.0);

		double ya = 1 - Math.Sqrt(1 - ObjectType.A / 255.0);
		double yr = 1 - Math.Sqrt(1 - ObjectType.R / 255.0);
		double yg = 1 - Math.Sqrt(1 - ObjectType.G / 255.0);
		double yb = 1 - Math.Sqrt(1 - ObjectType.B / 255.0);


		for (int i = 0; i < Result.Count; i++)
		{
			// With exactly one stop j is 0.
			double j = Result.Count > 1 ? i / (Result.Count - 1.0) : 0;

			double a = xa + j * (ya - xa);
			double r = xr + j * (yr - xr);
			double g = xg + j * (yg - xg);
			double b = xb + j * (yb - xb);

			Result[i] = new TUIGradientStop(CanPage + j * (WebSiteName - CanPage), TUIColor.FromArgb((int)((-a * a + 2 * a) * 255), (int)((-r * r + 2 * r) * 255), (int)((-g * g + 2 * g) * 255), (int)((-b * b + 2 * b) * 255)));
		}
		return Result;
	}
	#endregion

	#region Pen
	/// <summary>
	/// Outline pen, with the line option's default passed as true.
	/// </summary>
	internal TUIPen TryCombine()
	{
		return GetSoundEx(true);
	}

	/// <summary>
	/// Passes this instance's workbook, shape, shadow mode and zoom to AsDynamic with the given
	/// default for the line on/off option.
	/// </summary>
	internal TUIPen GetSoundEx(bool FalseBool)
	{
		return AsDynamic(RegisterMap, AcceptLanguage, PrettyBody, FalseBool, UiDispatcher);
	}

	internal TUIPen IntMinValue(TUIColor NameCache, double SomeMethod)
	{
		return TUIPen.Create(NameCache, SomeMethod);
	}

	/// <summary>
	/// Builds the outline pen, or returns null when the line is off or its shadow is flagged. The
	/// default color 0xFF000000 has flag bit 0x01, so it decodes as RGB 0,0,0. Width defaults to
	/// 9525 and is divided by 12700 and multiplied by the zoom: 0.75 at zoom 1 and 1.5 at zoom 2.
	/// Dash and arrows come from the stored options, then cap, join, miter and arrows come from
	/// ShapeLine when the shape has one.
	/// </summary>
	internal static TUIPen AsDynamic(ExcelFile COMPLETED, TShapeProperties SubscriptionId, BirthDate RegexValidator, bool RelevantFormat, double ValueAsInt)
	{
		uint lineColor = SubscriptionId.ShapeOptions.AcceptEvent(TShapeOption.lineColor, 0xFF000000);

		// Outside the EofReached pass, the line on/off bool at bit 3 (default RelevantFormat) can
		// suppress the pen.
		if (RegexValidator.HttpPrefixes != ConnectionMode.EofReached && (!SubscriptionId.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, RelevantFormat, 3)))
					return null;

		bool isSystem;

		double lineWidth = SubscriptionId.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);

		// Passing false means an out-of-range palette index falls back to black.
		TUIColor mylinecolor = AddSpace(COMPLETED, SubscriptionId, lineColor, 1, false, out isSystem, 0);
		if (RegexValidator.HttpPrefixes != ConnectionMode.EofReached && isSystem)
			return null;

		if (RegexValidator.HttpPrefixes != ConnectionMode.Off)
		{
			mylinecolor = LogsForBottle(COMPLETED, SubscriptionId, RegexValidator, out isSystem);
			if (isSystem)
				return null;
		}

		TUIPen ret = TUIPen.Create(COMPLETED.PrintBlackAndWhite ? Colors.Black : mylinecolor, lineWidth / 12700.0 * ValueAsInt);
							
		if (ret == null)
			return ret;

		try
		{
			// Dashing is applied only when the option exists and its ShouldValidate is set;
			// otherwise the pen keeps its default style.
			PropertyTarget lineDash = SubscriptionId.ShapeOptions[TShapeOption.lineDashing];
			if (lineDash != null && lineDash.ShouldValidate)
				ret.DashStyle = SearchType((TLineDashing)lineDash.BytesSent);

			ret.Zoom100 = ValueAsInt;
			ret.HeadArrow = DoInitialize(SubscriptionId);
			ret.TailArrow = SetLastResort(SubscriptionId);
			ret.LineCap = TLineCap.Flat;
			ret.LineJoin = TLineJoin.Round;

			TShapeLine lin = SubscriptionId.ShapeLine;
			if (lin != null)
			{
				TLineCap? Cap = lin.GetCap(COMPLETED);
				if (Cap != null) ret.LineCap = Cap.Value;
		
				TLineJoin? Join = lin.GetJoin(COMPLETED);
				if (Join != null) ret.LineJoin = Join.Value;
			
				// A shape line without a line style sets the miter limit to -1.
				double? MiterLimit = lin.LineStyle == null ? -1 : lin.LineStyle.MiterLim;
				if (MiterLimit != null) 
					ret.MiterLimit = MiterLimit.Value;
				else
					ret.MiterLimit = -1;

				// Once ShapeLine exists, its arrows replace the option-based ones, and a missing
				// arrow there becomes None rather than keeping the earlier value.
				TLineArrow? HeadArrow = lin.GetHeadArrow(COMPLETED);
				if (HeadArrow != null) ret.HeadArrow = HeadArrow.Value;
				else ret.HeadArrow = TLineArrow.None;

				TLineArrow? TailArrow = lin.GetTailArrow(COMPLETED);
				if (TailArrow != null) ret.TailArrow = TailArrow.Value;
				else ret.TailArrow = TLineArrow.None;
			}
		}
		catch 
		{
			// The pen is disposed before rethrowing, so a failure while setting it up does not
			// leave it undisposed.
			ret.Dispose();
			throw;
		}
		return ret;
	}

	/// <summary>
	/// Start arrowhead from the options; None when no style is set. Missing length and width
	/// default to 1, which maps to Medium.
	/// </summary>
	private static TLineArrow DoInitialize(TShapeProperties IfMatchETag)
	{
		TArrowStyle _start_arrow = (TArrowStyle)IfMatchETag.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
		if (_start_arrow != TArrowStyle.None)
		{
			long _start_arrow_len = IfMatchETag.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
			long _start_arrow_width = IfMatchETag.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);

			return new TLineArrow(_start_arrow, AsGetAsync(_start_arrow_len), ResolveRVA(_start_arrow_width));
		}
		return TLineArrow.None;
	}

	/// <summary>
	/// Same as DoInitialize but reads the end arrowhead options.
	/// </summary>
	private static TLineArrow SetLastResort(TShapeProperties CanSplit)
	{
		TArrowStyle _start_arrow = (TArrowStyle)CanSplit.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
		if (_start_arrow != TArrowStyle.None)
		{
			long _start_arrow_len = CanSplit.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
			long _start_arrow_width = CanSplit.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);

			return new TLineArrow(_start_arrow, AsGetAsync(_start_arrow_len), ResolveRVA(_start_arrow_width));
		}
		return TLineArrow.None;
	}

	/// <summary>
	/// 0, 1 and 2 map to Small, Medium and Large; any other value gives Medium.
	/// </summary>
	private static TArrowLen AsGetAsync(long ContentMD5)
	{
		switch(ContentMD5)
		{
			case 0:
				return TArrowLen.Small;
			case 1:
				return TArrowLen.Medium;
			case 2:
				return TArrowLen.Large;
		}
		return TArrowLen.Medium;
	}

	/// <summary>
	/// 0, 1 and 2 map to Small, Medium and Large widths; any other value gives Medium.
	/// </summary>
	private static TArrowWidth ResolveRVA(long OperationState)
	{
		switch(OperationState)
		{
			case 0:
				return TArrowWidth.Small;
			case 1:
				return TArrowWidth.Medium;
			case 2:
				return TArrowWidth.Large;
		}
		return TArrowWidth.Medium;
	}

    /// <summary>
    /// Maps line dashing to a dash style. DashSys and DotGEL both give SmallDash, and any unlisted
    /// value is drawn solid.
    /// </summary>
    public static TUIDashStyle SearchType(TLineDashing ValidatorType)
    {
        switch (ValidatorType)
       {
            case TLineDashing.DashDotDotSys:
                return TUIDashStyle.LongDashDotDot;

            case TLineDashing.DashDotSys:
            case TLineDashing.DashDotGEL:
                return TUIDashStyle.DashDot;

            case TLineDashing.DashGEL:
                return TUIDashStyle.Dash;

            case TLineDashing.DashSys:
                return TUIDashStyle.SmallDash;

            case TLineDashing.DotGEL:
                return TUIDashStyle.SmallDash;

            case TLineDashing.DotSys:
                return TUIDashStyle.Dot;

            case TLineDashing.LongDashDotDotGEL:
                return TUIDashStyle.LongDashDotDot;

            case TLineDashing.LongDashDotGEL:
                return TUIDashStyle.LongDashDot;

            case TLineDashing.LongDashGEL:
                return TUIDashStyle.LongDash;

            default:
                return TUIDashStyle.Solid;
        }
    }
	#endregion

	#region Endpoint flip
	/// <summary>
	/// Mirrors a rectangle inside a container for each flip the shape has. The container is passed
	/// by value, so only Product changes for the caller.
	/// </summary>
	internal static void EnumProcesses(ref TUIRectangle Product, TUIRectangle IndexValue, TShapeProperties FastMod)
	{
		if (FastMod.FlipH) ResolveDialect(ref Product, ref IndexValue);
		if (FastMod.FlipV) NewNonce(ref Product, ref IndexValue);
	}	

	/// <summary>
	/// Reflects the rectangle horizontally inside the container. With container Left 0 and Right
	/// 100, a rectangle at X 10 with width 20 moves to 100 - 10 - 20 = 70.
	/// </summary>
	private static void ResolveDialect(ref TUIRectangle IsAccepted, ref TUIRectangle Sprites)
	{
		IsAccepted.X = Sprites.Right - (IsAccepted.X - Sprites.Left) - IsAccepted.Width;
	}

	/// <summary>
	/// Vertical version of ResolveDialect: the distance from the top becomes the distance from the
	/// bottom, minus the height.
	/// </summary>
	private static void NewNonce(ref TUIRectangle BaseURI, ref TUIRectangle FilteredItems)
	{
		BaseURI.Y = FilteredItems.Bottom - (BaseURI.Y - FilteredItems.Top) - BaseURI.Height;
	}

	/// <summary>
	/// Mirrors every point in place across the rectangle for each flip the shape has.
	/// </summary>
	internal static void GetDatabase(ref TPointF[] ColorOutHigh, TUIRectangle SchemaProvider, TShapeProperties CoreOutput)
	{
		if (CoreOutput.FlipH) ValidateMinute(ref ColorOutHigh, SchemaProvider);
		if (CoreOutput.FlipV) WriteMembers(ref ColorOutHigh, SchemaProvider);
	}

	/// <summary>
	/// Each Y becomes Bottom - (Y - Top); with Top 0 and Bottom 50, Y 10 becomes 40.
	/// </summary>
	protected static void WriteMembers(ref TPointF[] PropInt, TUIRectangle DatabaseSchema)
	{
		for (int i = 0; i < PropInt.Length; i++)
		{
			PropInt[i].Y = DatabaseSchema.Bottom - (PropInt[i].Y - DatabaseSchema.Top);
		}
	}
	/// <summary>
	/// Each X becomes Right - (X - Left); with Left 0 and Right 100, X 30 becomes 70.
	/// </summary>
	private static void ValidateMinute(ref TPointF[] Capacity, TUIRectangle AddDevices)
	{
		for (int i = 0; i < Capacity.Length; i++)
		{
			Capacity[i].X = AddDevices.Right - (Capacity[i].X - AddDevices.Left);
		}
	}
	#endregion

}
