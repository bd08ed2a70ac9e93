/*
 * Builds brushes and pens for drawing shapes from their shape properties: solid fills, gradients,
 * textures, hatch patterns and line pens, plus helpers that mirror rectangles and point lists
 * inside a bounding box. Colors arrive as packed 32-bit values whose top byte selects how the rest
 * is read: a literal RGB value, a palette index, or a reference to another color of the same shape
 * with optional modifiers. ConvertColor, GetReferencedColor and GetColor resolve these, with a
 * depth limit on the recursion. AddEvent chooses between the newer fill description (GetMvid) and
 * the older shape-option path: ConvertTime for solid fills, ParseLong for gradients and SetILMap
 * for images. Gradient blends are then expanded into many stops by SmoothBlend and
 * GetSmoothGradient. An instance holds the canvas, workbook, shape properties, attribute,
 * coordinates and zoom, so that ConvertText and DisabledMode1 can call the static builders with
 * them.
 */
using System;
using System.IO;
using System.Linq;
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Render
{
/// <summary>
/// The instance methods read only the canvas, workbook, shape properties, attribute, InferredTypes
/// and JsType, and pass them to the static builders; all the other work is static.
/// </summary>
internal class SharpenData
{
#region variables

	//These are all borrowed variables that can't be disposed here.
	[Borrower] public IFlxGraphics  StateClient;
	/// <summary>
	/// Workbook that supplies the color palette, the PrintBlackAndWhite switch and the context for
	/// resolving drawing colors through ToColor.
	/// </summary>
	[Borrower] public ExcelFile CharSetUnicode;
	/// <summary>
	/// Shape properties: the option table, the newer fill, line and effect descriptions, the flip
	/// flags and the shape type.
	/// </summary>
	[Borrower] public TShapeProperties ViewBindings;
    /// <summary>
    /// Its CtorInfo decides whether fills and pens are built normally or as shadow-style output
    /// through GetShadowColor.
    /// </summary>
    [Borrower] public AXmlAttribute GridFSSettings;

	/// <summary>
	/// Passed as Coords to AddEvent; it is the rectangle that gradients are laid over and that
	/// textures are placed in.
	/// </summary>
	public TUIRectangle InferredTypes;

	/// <summary>
	/// Set once from OriginalCoords in the constructor; unlike InferredTypes, it cannot be
	/// reassigned afterwards.
	/// </summary>
	public readonly TUIRectangle StringField;

	public TClippingStyle IntentPrefix;

	/// <summary>
	/// Zoom factor handed to the brush and pen builders; it scales pen widths and the texture
	/// matrices of non-picture fills.
	/// </summary>
	public Double JsType;
	public Boolean UpdateSubject;
	public Boolean Obsolete;
	public Boolean LoopCondition;
#endregion

#region Constructors

	/// <summary>
	/// Stores each argument in its field: Zoom goes to JsType, Clipping to IntentPrefix, and
	/// FirstFlag, SecondFlag and InGroup to UpdateSubject, Obsolete and LoopCondition. Nothing is
	/// validated here, so a null shape property or attribute only fails later, when a builder reads
	/// it.
	/// </summary>
	public SharpenData(IFlxGraphics Canvas, ExcelFile Workbook, TShapeProperties ShProp, AXmlAttribute Attribute, TUIRectangle Coords,
		TUIRectangle OriginalCoords, double Zoom, TClippingStyle Clipping,bool FirstFlag, bool SecondFlag, bool InGroup)
		{
		StateClient = Canvas;
		CharSetUnicode = Workbook;
		ViewBindings = ShProp;
		GridFSSettings = Attribute;
		InferredTypes = Coords;
		StringField = OriginalCoords;
		
		JsType = Zoom;
		IntentPrefix = Clipping;
		
		UpdateSubject = FirstFlag;
		Obsolete = SecondFlag;
		LoopCondition = InGroup;
        }
	#endregion
    #region Color Conversion
    /// <summary>
    /// Resolves the packed color through ConvertColor, then overrides its alpha when Opacity is
    /// below 1. Level is only passed on, so that referenced colors can count their recursion depth.
    /// </summary>
    static TUIColor GetColor(ExcelFile Workbook, TShapeProperties ShProp, uint ColorValue, Double Opacity, bool IsFill, out bool IsHidden, int Level)
        {

        TUIColor c = ConvertColor(Workbook, ShProp, ColorValue, IsFill, out IsHidden, Level);
        // The original alpha is replaced, not multiplied. Example: Opacity 0.5 gives
        // Math.Round(127.5) = 128, because .NET rounds halves to even by default.
        if (Opacity < 1)
            {
            return TUIColor.FromArgb((int) Math.Round(Opacity*255), c.R, c.G, c.B);
            }

        return c;
        }


    /// <summary>
    /// Reads the top byte as flags and checks them in a fixed order: 0x01, then 0x08, then 0x10,
    /// and otherwise plain RGB. A value with both 0x01 and 0x10 set is therefore read as literal
    /// RGB. IsHidden is set to false, and no branch here changes it.
    /// </summary>
    static TUIColor ConvertColor(ExcelFile Workbook, TShapeProperties ShProp, uint ColorValue, bool IsFill, out bool IsHidden, int Level)
        {
        IsHidden = false;

        // Masks the top byte and shifts it down, so opid is in the range 0 to 255.
        int opid = (int) (ColorValue & 0xFF000000) >> 24;
        // The low three bytes are read as R, G and B in that order: byte 0 is red, byte 1 green,
        // byte 2 blue.
        if ((opid & 0x01) != 0) return TUIColor.FromArgb((Int32)ColorValue & 0xFF, (Int32)(ColorValue & 0xFF00) >> 8, (Int32)(ColorValue & 0xFF0000) >> 16);
        // Palette mode: only the low 16 bits select the color. 0 to 7 are fixed basic colors, the
        // 0x40 range maps to system colors, and everything else indexes the workbook palette.
        if ((opid & 0x08) != 0)
            {
            switch((int) ColorValue & 0xFFFF)
                {
                case 0x0000: return Colors.Black;
                case 0x0001: return Colors.White;
                case 0x0002: return Colors.Red;
                case 0x0003: return Colors.Lime;
                case 0x0004: return Colors.Blue;
                case 0x0005: return Colors.Yellow;
                case 0x0006: return Colors.Magenta;
                case 0x0007: return Colors.Cyan;
                case 0x0040: return TUISystemColors.WindowText;
                case 0x0041: return TUISystemColors.Window;
                case 0x0049: return Colors.Silver;
                case 0x004D: return TUISystemColors.WindowText;
                case 0x004E: return TUISystemColors.Window;
                case 0x004F: return Colors.Black;
                case 0x0050: return TUISystemColors.Info;
                case 0x0051: return TUISystemColors.InfoText;
                case 0x7FFF: return TUISystemColors.WindowText;

                default:
                {
                    // Palette entries start after the eight fixed colors. Example: a low word of
                    // 16 gives cnt 9, which is read with GetColorPalette(9) when the palette has
                    // at least 9 entries.
                    int cnt = ((int)ColorValue & 0xFFFF) - 7;
                    if (cnt > 0 && cnt <= Workbook.ColorPaletteCount) return Workbook.GetColorPalette(cnt);
                    // Out-of-range indexes, including 8 to 63 beyond the palette size, fall back
                    // to white for fills and black for lines.
                    return (IsFill ? Colors.White : Colors.Black);
                }
                }
            }
        // Reference mode: the color is derived from another shape property or a system color, with
        // optional modifiers applied afterwards.
        if ((opid & 0x10) != 0)
            {
                return GetReferencedColor(Workbook, ShProp,ColorValue, Level);
            }

        // No flag recognised: the value is read as literal RGB, exactly as in the 0x01 branch.
        return TUIColor.FromArgb((Int32)ColorValue & 0xFF, (Int32)(ColorValue & 0xFF00) >> 8, (Int32)(ColorValue & 0xFF0000) >> 16);
        }

    /// <summary>
    /// Maps indexes 0 to 19 to system colors. Index 20 and any other value give TUIColor.Empty.
    /// </summary>
    private static TUIColor GetSystemColor(long ColorIndex)
        {
        switch((int)ColorIndex)
            {
            case 0:return TUISystemColors.Control; 
            case 1:return TUISystemColors.WindowText;
            case 2:return TUISystemColors.Menu; 
            case 3:return TUISystemColors.Highlight;
            case 4:return TUISystemColors.HighlightText; 
            case 5:return TUISystemColors.ActiveCaptionText;
            case 6:return TUISystemColors.ActiveCaption;    
            case 7:return TUISystemColors.ControlLight; 
            case 8:return TUISystemColors.ControlDark;
            case 9:return TUISystemColors.ControlText;
            case 10:return TUISystemColors.GrayText;
            case 11:return TUISystemColors.InactiveCaption; 
            case 12:return TUISystemColors.InactiveCaptionText; 
            case 13:return TUISystemColors.Info;
            case 14:return TUISystemColors.InfoText; 
            case 15:return TUISystemColors.MenuText;
            case 16:return TUISystemColors.ScrollBar; 
            case 17:return TUISystemColors.Window;
            case 18:return TUISystemColors.WindowFrame;
            case 19:return TUISystemColors.ControlLightLight;
            case 20:return TUIColor.Empty; 
            }

        return TUIColor.Empty;
        }

    /// <summary>
    /// Adds Delta and clamps the result to the byte range 0 to 255. Example: 200 + 100 gives 255,
    /// and 30 - 50 gives 0.
    /// </summary>
    private static int AddClamped(int Value, int Delta)
        {
        int v = Value + Delta;
        if (v < 0) v = 0;
        if (v > 255) v = 255;

        return v;
        }

    private static TUIColor AddToColor(TUIColor Color, int Delta)
        {
        return TUIColor.FromArgb(Color.A, AddClamped(Color.R, Delta),
            AddClamped(Color.G, Delta), AddClamped(Color.B, Delta));
        }

    private static TUIColor AddRGBToColor(TUIColor Color, int DeltaR, int DeltaG, int DeltaB)
        {
        return TUIColor.FromArgb(Color.A, AddClamped(Color.R, DeltaR),
            AddClamped(Color.G, DeltaG), AddClamped(Color.B, DeltaB));
        }

    /// <summary>
    /// The product is truncated toward zero by the int cast before clamping. Example: 200 * 0.502 =
    /// 100.4 becomes 100.
    /// </summary>
    private static int MultiplyClamped(int Value, double Factor)
        {
        int v = (int)(Value * Factor);
        if (v < 0) return 0;
        if (v > 255) return 255;
        return v;
        }

    /// <summary>
    /// Scales each channel toward 0 and keeps alpha. Factor 1 leaves the color unchanged, and 0
    /// gives black.
    /// </summary>
    private static TUIColor DarkenColor(TUIColor Color, double Factor)
        {
        return TUIColor.FromArgb(Color.A, MultiplyClamped(Color.R, Factor),
            MultiplyClamped(Color.G, Factor), MultiplyClamped(Color.B, Factor));
        }

    /// <summary>
    /// Scales the distance to white, so the color moves toward 255 and alpha is kept. Example: a
    /// channel of 55 with Factor 0.5 gives 255 - 100 = 155.
    /// </summary>
    private static TUIColor LightenColor(TUIColor Color, double Factor)
        {
        return TUIColor.FromArgb(
            Color.A,
            255 - MultiplyClamped(255 - Color.R, Factor),
            255 - MultiplyClamped(255 - Color.G, Factor),
            255 - MultiplyClamped(255 - Color.B, Factor));
        }

    /// <summary>
    /// Computes a color defined by reference: first a base color is chosen from the low byte, then
    /// a modifier selected by bits 8 to 11 is applied, and finally bits 0x4000 and 0x2000 may
    /// transform the result.
    /// </summary>
    static TUIColor GetReferencedColor(ExcelFile Workbook, TShapeProperties ShProp, long ColorValue, int Level)
        {
        // Property colors can refer to other property colors. This limit stops the chain after 20
        // nested levels, returning Empty instead of recursing further.
        if (Level > 20) return TUIColor.Empty;
        // The whole value is compared here, so only a value with no flag or modifier bits at all
        // is read directly as a system color.
        if (ColorValue <= 20) return GetSystemColor(ColorValue);

        TUIColor clr = TUIColor.Empty;
        // A low byte of 0 to 20 picks a system color as the base. Bit 0x8000 then overrides it
        // with gray, and the switch below can override both.
        if ((ColorValue & 0xFF) <= 20) clr = GetSystemColor((ColorValue & 0xFF));
        if ((ColorValue & 0x8000) != 0) clr = Colors.Gray;

        // Bits 16 to 23 hold the modifier amount used by the 0x100 to 0x600 cases. Example:
        // 0x108001F0 gives lum 0x80 = 128.
        int lum = (int)((ColorValue & 0xFF0000) >> 16);

        bool b;

        // Low bytes 0xF0 to 0xF7 take the base color from another color property of the same
        // shape, each resolved one Level deeper. The values 0xF4 and 0xF8 to 0xFE are not matched
        // and keep the earlier base.
        switch (ColorValue & 0xFF)
            {
            case 0xF0: clr = GetColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out b, Level + 1); break;
            // When the line flag is set, the line color (with its own default) is used; otherwise
            // this case falls back to the fill color.
            case 0xF1: clr = ShProp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3) ?
                GetColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), ShProp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out b, Level + 1) :
                GetColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out b, Level + 1)
                ; break;
            case 0xF2: clr = GetColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.lineColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out b, Level + 1); break;
            case 0xF3: clr = GetColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out b, Level + 1); break;
            case 0xF5: clr = GetColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out b, Level + 1); break;
            // The line back color is resolved at full opacity, because no opacity option is read
            // for it.
            case 0xF6: clr = GetColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out b, Level + 1); break;
            case 0xF7: clr = GetColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out b, Level + 1); break;
            // Literal base: bytes 1, 2 and 3 of the value become R, G and B.
            case 0xFF: clr = TUIColor.FromArgb((Int32)((ColorValue & 0xFF00) >> 8), (Int32)((ColorValue & 0xFF0000) >> 16), (Int32)((ColorValue & 0xFF000000) >> 24)); break;
            }

        // Modifier selected by bits 8 to 11. Example: 0x108001F0 takes the fill color as base, and
        // 0x100 darkens it by 128/255, so a channel of 200 becomes 100.
        switch (ColorValue & 0xF00)
            {
            case 0x100:
                clr = DarkenColor(clr, lum / 255.0);
                break;

            case 0x200:
                clr = LightenColor(clr, lum / 255.0);
                break;

            case 0x300:
                clr = AddToColor(clr, lum);
                break;

            case 0x400:
                clr = AddToColor(clr, -lum);
                break;

            case 0x500:
                // Each channel is taken from the gray level lum, clamped at 0.
                clr = AddRGBToColor(TUIColor.FromArgb(lum, lum, lum), -clr.R, -clr.G, -clr.B);
                break;

            case 0x600:
                // Threshold: each channel becomes 0 if it is below lum and 255 otherwise, and
                // alpha is kept.
                int r = (clr.R < lum) ? 0 : 255;
                int g = (clr.G < lum) ? 0 : 255;
                int bl = (clr.B < lum) ? 0 : 255;
                clr = TUIColor.FromArgb(clr.A, r, g, bl);
                break;
            }

        // Flips the top bit of each channel, so 0x10 becomes 0x90. This runs before the inversion
        // below, and the two can combine.
        if ((ColorValue & 0x4000) != 0)
            clr = TUIColor.FromArgb(clr.R ^ 0x80, clr.G ^ 0x80, clr.B ^ 0x80);

        // Inverts each channel. Example: 30 becomes 225.
        if ((ColorValue & 0x2000) != 0)
            clr = TUIColor.FromArgb(255 - clr.R, 255 - clr.G, 255 - clr.B);

        return clr;
        }
    #endregion

    /// <summary>
    /// Returns true when the attribute's CtorInfo is Normal, and also for any attribute whenever
    /// Flag is false.
    /// </summary>
    protected bool GetObjectData(bool Flag)
        {
        return (GridFSSettings.CtorInfo == ControlFlow.Normal) || !Flag;
        }
    #region Gradient
    
        /// <summary>
        /// Builds 2*Count-1 stops: the input stops in reverse order are compressed into 0 to Focus,
        /// and mirrored copies fill Focus to 1, so the input's position-0 color sits at Focus. The
        /// middle index is written twice, and the second write stands. Example: stops A at 0 and B
        /// at 1 with Focus 0.5 give B at 0, A at 0.5 and B at 1.
        /// </summary>
        static TUIColorBlend ApplyFocus(TUIColorBlend Blend, double Focus)
        {
        int Count = Blend.Count;
        var Pos = new TUIColorBlend(Count * 2 - 1);
        for (int i = 0; i < Count; i++)
            {
            // Stop i of the output is input stop Count-1-i, with its position reflected and scaled
            // into 0 to Focus.
            Pos[i] = new TUIGradientStop((1 - Blend[Count - i - 1].Position) * Focus, Blend[Count - 1 - i].Color);
            // The same input stop is placed symmetrically in Focus to 1, working inward from the
            // end of the output.
            Pos[Count * 2 - 2 - i] = new TUIGradientStop(Focus + Blend[Count - i - 1].Position * (1 - Focus), Blend[Count - 1 - i].Color);
            }
        return Pos;
        }

    /// <summary>
    /// Decodes the shade color table into gradient stops, adds the boundary colors, and then
    /// inverts and applies the focus as requested. Reverse mirrors both the order and the
    /// positions, so the stops stay ascending.
    /// </summary>
    static TUIColorBlend GetShadeBlend(ExcelFile Workbook, TShapeProperties ShProp, byte[] ShadeColors, Double StartOpacity, Double EndOpacity, byte[] StopAlphas, double Focus, bool Invert, bool Mirror, TUIColor ForeColor, TUIColor BackColor, bool Reverse)
        {
        int ColorCount = 0;
        // The table has a 6-byte header followed by 8-byte entries. Example: 22 bytes give (22 -
        // 6) / 8 = 2 stops. A null or empty table gives 0 stops.
        if (ShadeColors != null && ShadeColors.Length > 0) ColorCount = (ShadeColors.Length - 6) / 8;
        TUIColorBlend Pos = new TUIColorBlend(ColorCount);
        int Start = 6;

        for (int i = 0; i < ColorCount; i++)
            {
            double position;
            // The value called position is actually the stop's opacity for GetColor. It is
            // interpolated from StartOpacity to EndOpacity, unless StopAlphas has exactly one byte
            // per stop. Example: with 3 stops and opacities 1 and 0.5, the stops get 1, 0.75 and
            // 0.5.
            if (StopAlphas == null || StopAlphas.Length != ColorCount) position = StartOpacity + (EndOpacity - StartOpacity) * i / (ColorCount - 1.0);
            else position = StopAlphas[i] / 255.0;

            bool IsHidden = false;
            // The color is read from the first 4 bytes of the entry and resolved at Level 0.
            TUIColor clr = GetColor(Workbook, ShProp, BitConverter.ToUInt32(ShadeColors, Start), position, true, out IsHidden, 0);

            // The 16-bit value at offset 5 of the entry is divided by 256 to give the stop
            // position. Example: 128 gives 0.5.
            double rPosition = (BitConverter.ToUInt16(ShadeColors, Start + 5) / 256.0);

            // Reverse writes from the end and uses 1 - position, so the array stays in ascending
            // order.
            if (Reverse) Pos[ColorCount - 1 - i] = new TUIGradientStop(1 - rPosition, clr);
            else Pos[i] = new TUIGradientStop(rPosition, clr);

            Start += 8;
            }

        TUIColor InitialColor = (Invert ? BackColor : ForeColor);
        TUIColor FinalColor = (Invert ? ForeColor : BackColor);

        // Fore and back color are swapped into the boundary arguments when Invert is set, matching
        // the inversion applied next.
        Pos.EnsureMinimumAndMaximum(InitialColor, FinalColor);

        // Inverting happens before focusing, so ApplyFocus works on the already inverted blend.
        if (Invert) Pos.InvertColorBlend();

        // A focus of 0 or 1 leaves the blend as it is. Otherwise the split point is Focus, or 1 -
        // Focus, depending on whether Mirror and Invert together make an odd number of flips.
        if (Focus > 0 && Focus < 1)
            {
            bool Flip = Mirror;
            if (Invert) Flip = !Flip;

            // Example: Focus 0.3 without a flip puts the split at 0.7.
            double FirstPos = Flip ? Focus : 1 - Focus;

            Pos = ApplyFocus(Pos, FirstPos);
            }
        return Pos;
        }


    /// <summary>
    /// Builds a gradient brush from the older fill options. It returns a path gradient for center
    /// and shape shading, and a linear gradient otherwise, with null for an empty fill rectangle.
    /// </summary>
    internal static TUIBrush ParseLong(ExcelFile Workbook, TShapeProperties ShProp, TUIRectangle Coords, TFillType FillType)
        {
        TUIRectangle FillRect = Coords;

        // When this option bit is set, the fill rectangle comes from the fillRect options instead
        // of Coords. The gradient centers below are still computed from Coords.
        if (ShProp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
            {
            FillRect = TUIRectangle.FromLTRB(
                ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
                ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
                ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
                ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
            }

        // A zero or negative size gives no brush, because a gradient needs an area to span.
        if (FillRect.Width <= 0 || FillRect.Height <= 0) return null;

        bool IsHidden;

        double ForeOpacity = ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
        TUIColor ForeColor ;
        // In black-and-white printing both colors become white, so the gradient shows up as a
        // plain white fill.
        if (Workbook.PrintBlackAndWhite)
            ForeColor = Colors.White;
        else
            ForeColor = GetColor(Workbook, ShProp, ShProp.ShapeOptions.Tailoff(TShapeOption.fillColor, 0xFFFFFFFF), ForeOpacity, true, out IsHidden, 0);


        double BackOpacity = ShProp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
        TUIColor BackColor;
        if (Workbook.PrintBlackAndWhite)
            BackColor = Colors.White;
        else
            BackColor = GetColor(Workbook, ShProp, ShProp.ShapeOptions.Tailoff(TShapeOption.fillBackColor, 0xFFFFFFFF), BackOpacity, true, out IsHidden, 0);


        // Path gradients ignore fillAngle and start with Invert false; linear gradients start with
        // Invert true.
        bool IsPath = FillType == TFillType.ShadeCenter || FillType == TFillType.ShadeShape;

        // The angle is then brought inside the range -360 to 360 by the two loops that follow.
        // Example: 450 becomes 90.
        double Angle = IsPath ? 0 : ShProp.ShapeOptions.As1616(TShapeOption.fillAngle, 0);

        while (Angle <= -360) Angle += 360;
        while (Angle >= 360) Angle -= 360;

        // fillFocus is a percentage from -100 to 100. It is clamped first, and negative values
        // flip both Invert and Mirror.
        double Focus = ShProp.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);

        bool Invert = !IsPath;
        bool Mirror = false;

        if (Focus < -100) Focus = -100;
        if (Focus > 100) Focus = 100;

        if (Focus < 0)
            {
            Focus += 100;
            Invert = !Invert;
            Mirror = !Mirror;
            }
        // Focus turns into a fraction. Examples: 50 gives 0.5, 100 gives 0, and -50 becomes 50
        // (inverted and mirrored) and so also 0.5.
        Focus = (1 - Focus / 100);
        // A raw focus of 0 or -100 reaches 1 here. It becomes 0, meaning no focus split, and
        // toggles Invert instead.
        if (Focus >= 1)
            {
            Focus = 0;
            Invert = !Invert;

            }

        byte[] ShadeColors = ShProp.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
        byte[] StopAlphas = ShProp.ShapeOptions.GetGradientStopAlpha();
        bool KeepAngle = true;

        // A negative angle toggles Invert once more. Fore and back are swapped only if the toggles
        // add up to an odd count.
        if (Angle < 0) Invert = !Invert;

        if (Invert)
            SwapColors(ref ForeOpacity, ref ForeColor, ref BackOpacity, ref BackColor);

        if (FillType == TFillType.ShadeCenter)
            {
            double dLeft = ShProp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
            double dTop = ShProp.ShapeOptions.As1616(TShapeOption.fillToTop,0);

            // fillToLeft and fillToTop are fractions of the shape rectangle. Example: 0.5 and 0.5
            // put the center in the middle of Coords.
            TPointF center = new TPointF(Coords.Left + dLeft * Coords.Width, Coords.Top + dTop * Coords.Height);
            TUIPathGradientBrush gradientBrush = TUIPathGradientBrush.PrintByteArray(true, FillRect, center);
            gradientBrush.CenterColor = ForeColor;
            gradientBrush.SurroundColor = BackColor;
            // Without a shade table and without focus, a plain two-color gradient is used, running
            // from the back color at 0 to the fore color at 1.
            if ((ShadeColors == null || ShadeColors.Length == 0) && Focus == 0)
                gradientBrush.InterpolationColors = GetSmoothGradient(BackColor, ForeColor, 0, 1);
            else
                gradientBrush.InterpolationColors = SmoothBlend(GetShadeBlend(Workbook, ShProp, ShadeColors, ForeOpacity, BackOpacity, StopAlphas, Focus, Invert, Mirror, ForeColor, BackColor, IsPath));

            return gradientBrush;
            }
        else if (FillType == TFillType.ShadeShape)
            {
            double dLeft = ShProp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
            double dTop = ShProp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);

            var center = new TPointF(Coords.Left + dLeft * Coords.Width, Coords.Top + dTop * Coords.Height);
            var gradientBrush = TUIPathGradientBrush.PrintByteArray(true, FillRect, center);

            gradientBrush.CenterColor = ForeColor;
            gradientBrush.SurroundColor = BackColor;

            // The && binds tighter than ||. Unlike the ShadeCenter branch, this one also takes the
            // two-color path whenever PrintBlackAndWhite is set.
            if (Workbook.PrintBlackAndWhite || (ShadeColors == null || ShadeColors.Length == 0) && Focus == 0)
                gradientBrush.InterpolationColors = GetSmoothGradient(BackColor, ForeColor, 0, 1);
            else
                gradientBrush.InterpolationColors = SmoothBlend(GetShadeBlend(Workbook, ShProp, ShadeColors, ForeOpacity, BackOpacity, StopAlphas, Focus, Invert, Mirror, ForeColor, BackColor, IsPath));


            return gradientBrush;
            }
        else
            {
            // KeepAngle is true, so shape rotation is not subtracted; the brush angle is -Angle -
            // 90. Example: fillAngle 0 gives -90, and -45 gives -45.
            double BrushAngle = AdjustAngle(ShProp, KeepAngle, -Angle - 90);

            // The last argument is true only for ShadeScale fills.
            TUILinearGradientBrush linearBrush = TUILinearGradientBrush.Create(FillRect, ForeColor, BackColor, BrushAngle, FillType == TFillType.ShadeScale);

            // A shade table or a nonzero focus needs the full blend; otherwise a smooth two-color
            // gradient from fore to back is used.
            if ((ShadeColors != null && ShadeColors.Length > 0) || Focus != 0)
                linearBrush.InterpolationColors = SmoothBlend(GetShadeBlend(Workbook, ShProp, ShadeColors, ForeOpacity, BackOpacity, StopAlphas, Focus, Invert, Mirror, ForeColor, BackColor, IsPath));
            else
                linearBrush.InterpolationColors = GetSmoothGradient(ForeColor, BackColor, 0, 1);

            return linearBrush;
            }

        }

    /// <summary>
    /// Subtracts the shape's rotation from the angle only when KeepAngle is false and shape
    /// properties are present. The rotation is negated when exactly one of FlipH and FlipV is set.
    /// Example: Angle 90, rotation 30 and FlipH only give 120.
    /// </summary>
    private static Double AdjustAngle(TShapeProperties ShProp, bool KeepAngle, double Angle)
        {
        if (ShProp != null && !KeepAngle)
            {
            double Rotation = ShProp.ShapeOptions.As1616(TShapeOption.Rotation, 0);

            if (ShProp.FlipH ^ ShProp.FlipV) Rotation = -Rotation;

            return Angle - Rotation;
            }
        return Angle;
        }

    /// <summary>
    /// Swaps both the colors and the opacities, so that each color keeps its own opacity.
    /// </summary>
    private static void SwapColors(ref double Opacity1, ref TUIColor Color1, ref double Opacity2, ref TUIColor Color2)
        {
        var tmpColor = Color1; Color1 = Color2; Color2 = tmpColor;
        var tmpOpacity = Opacity2; Opacity2 = Opacity1; Opacity1 = tmpOpacity;
        }

    /// <summary>
    /// Loads the fill image and its size for pattern, texture and picture fills. The width and
    /// height are zoomed, or taken from the image in points when the stored size is zero. Pattern
    /// images are recolored with the fill colors, and the others get the fill opacity. Returns null
    /// when there is no resource.
    /// </summary>
    internal static TUIImage EndBeginClear(ExcelFile Workbook, TShapeProperties ShProp, TFillType FillType, out TUIImageAttributes ImageAttributes, out Double ImageWidth,
            out Double ImageHeight, double Zoom)
        {
        // The stream is disposed when the block ends, after FromStream has read the image.
        using(Stream ResourceStream = ShProp.LoadResource(Workbook, FillType, false, out ImageAttributes, out ImageWidth, out ImageHeight))
            {
            if (ResourceStream == null) return null;
            TUIImage Image = TUIImage.FromStream(ResourceStream);
            // Zoom is applied before the zero check. A stored zero size is therefore replaced by
            // the image's unzoomed point size.
            ImageHeight *= Zoom;
            ImageWidth *= Zoom;
			
            if (ImageWidth == 0 || ImageHeight == 0)
                {
                ImageWidth = Image.WidthInPoints;
                ImageHeight = Image.HeightInPoints;
                }

            double Opacity = ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);

            // For patterns both colors use the fill opacity; the back and fore colors are passed
            // to ColorImage in that order.
            if (FillType == TFillType.Pattern)
                {
                bool IsHidden;
                TUIColor BackColor = GetColor(Workbook, ShProp, ShProp.ShapeOptions.Tailoff(TShapeOption.fillBackColor, 0xFFFFFFFF), Opacity, true,
                    out IsHidden, 0);
                TUIColor ForeColor = GetColor(Workbook, ShProp, ShProp.ShapeOptions.Tailoff(TShapeOption.fillColor, 0xFFFFFFFF), Opacity, true, out IsHidden, 0);

                TUIImageAttributes.ColorImage(ref ImageAttributes, BackColor, ForeColor);
                }
			else
                {
                // Non-pattern images only get attributes when they are partly transparent.
                if (Opacity < 1)
                    {
                    TUIImageAttributes.MakeTransparent(ref ImageAttributes, Opacity);
                    }
                }

            return Image;
            }
        }

    /// <summary>
    /// Turns an image fill into a texture brush. The loaded image and its attributes are disposed
    /// in finally on every exit, including the null return and any exception.
    /// </summary>
    internal static TUIBrush SetILMap(IFlxGraphics Canvas, ExcelFile Workbook, TShapeProperties ShProp, TFillType FillType, TUIRectangle Coords, double Zoom)
        {
        TUIImage Image = null;
        TUIImageAttributes Attributes = null;

        try
            {
                double pX;
                double pY;

                Image = EndBeginClear(Workbook, ShProp, FillType, out Attributes, out pX, out pY, Zoom);

                if (Image == null) return null;

                // The texture bitmap is disposed when the using block ends, after
                // TUITextureBrush.Create has returned.
                using (TUIImage bitmap2 = Image.GetTextureBitmap(Attributes))
                    {
                    double[] Matrix = CheckIsFaulted(FillType, ref Coords, Zoom, bitmap2);
                    return TUITextureBrush.Create(bitmap2, Matrix, Canvas.GetMatrix());
                    }

            }
        finally
            {
            if (Image != null) Image.Dispose();
            if (Attributes != null) Attributes.Dispose();
            }
        }

    /// <summary>
    /// Returns a six-element affine matrix: indexes 0 and 3 scale, 4 and 5 translate to the
    /// rectangle's top-left corner, and 1 and 2 stay 0. Pictures are stretched to Coords; other
    /// fills are scaled by Zoom. Example: Coords 200 by 100 and an image 50 by 50 give scales 4 and
    /// 2. Coords is passed by ref but is not changed.
    /// </summary>
    public static double[] CheckIsFaulted(TFillType FillType, ref TUIRectangle Coords, double Zoom, TUIImage Image)
        {
        double[] sx = new double[6];
        sx[4] = Coords.Left;
        sx[5] = Coords.Top;

        // A picture with a zero-sized image or rectangle is drawn at scale 1 instead of dividing
        // by zero.
        if (FillType == TFillType.Picture && Image.Width > 0 && Image.Height > 0 && Coords.Height > 0 && Coords.Width > 0)
            {
            sx[0] = Coords.Width / Image.Width;
            sx[3] = Coords.Height / Image.Height;
            }
        else if (FillType != TFillType.Picture)
            {
            sx[0] = Zoom;
            sx[3] = Zoom;
            }
        else
            {
            sx[0] = 1;
            sx[3] = 1;
            }

        return sx;
        }

    /// <summary>
    /// Builds a solid brush from the fill color. For non-Normal attributes the color comes from
    /// GetShadowColor instead, and the Shade setting can lighten it, darken it or cancel the brush.
    /// </summary>
    internal static TUIBrush ConvertTime(ExcelFile Workbook, TShapeProperties ShProp, AXmlAttribute Attribute, Country Shade)
        {
        double Opacity = ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
        bool IsHidden = false;
        TUIColor ForeColor = Workbook.PrintBlackAndWhite ? Colors.White : GetColor(Workbook, ShProp, ShProp.ShapeOptions.Tailoff(TShapeOption.fillColor, 0xFFFFFFFF), Opacity, true, out IsHidden, 0);

        // A hidden color yields no brush unless CtorInfo is UseHttpPath.
        if (Attribute.CtorInfo != ControlFlow.UseHttpPath && IsHidden) return null;


        // Any CtorInfo other than Normal replaces the fill color, including UseHttpPath, which
        // skipped the hidden check above.
        if (Attribute.CtorInfo != ControlFlow.Normal)
        {

                ForeColor = GetShadowColor(Workbook, ShProp, Attribute, out IsHidden);
                if (IsHidden) return null;
            }

        // A false return from ApplyShade means this shade draws nothing.
        if (!ApplyShade(ref ForeColor, Shade)) return null;
        return TUISolidBrush.Create(ForeColor);
        }

    /// <summary>
    /// Prefers the outer shadow effect color when one exists; a fully transparent effect color
    /// counts as hidden. Otherwise it reads a color option from the older shadow properties.
    /// </summary>
    private static TUIColor GetShadowColor(ExcelFile Workbook, TShapeProperties ShProp, AXmlAttribute Attribute, out bool IsHidden)
        {
        if (ShProp.ShapeEffects != null && ShProp.ShapeEffects.HasOuterShadowEffect())
        {
                var EffectColor = ShProp.ShapeEffects.Properties.EffectLst.OuterShadow.ShadowColor.ToColor(Workbook);
                IsHidden = EffectColor.A == 0; //Transparent
                return EffectColor;
        }
        // DoWhilePattern 0 or 1 selects shadowColor; larger values select shadowHighlight.
        var ShadowOption = Attribute.DoWhilePattern <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
        return GetColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(ShadowOption, 8421504), ShProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsHidden, 0);
        }

    /// <summary>
    /// Adjusts the color for the given shade and returns false only for ResponseStream. Example:
    /// LightenColor with 0.6 turns a channel of 0 into 102, and DarkenColor with 0.6 turns 200 into
    /// 120.
    /// </summary>
    private static bool ApplyShade(ref TUIColor Color, Country Shade)
        {
        switch (Shade)
        {
            case Country.ResponseStream: return false;

            case Country.ModelParent: Color = LightenColor(Color, 0.6); break;
            case Country.IsRemote: Color = LightenColor(Color, 0.8); break;
            case Country.OnCompletion: Color = DarkenColor(Color, 0.6); break;
            case Country.MessageNumber: Color = DarkenColor(Color, 0.8); break;

            // ColumnStrProp2, and any value not listed here, leaves the color unchanged and
            // returns true.
            case Country.ColumnStrProp2: break;
        }
        return true;
        }

    /// <summary>
    /// Fill brush for the stored shape, with the default fill allowed and no shading.
    /// </summary>
    internal TUIBrush ConvertText()
        {
            return ParseWith(false);
        }

    internal TUIBrush ParseWith(bool NoDefaultFill)
        {
            return BeforeScenario(NoDefaultFill, Country.ColumnStrProp2);
        }

    /// <summary>
    /// Builds the fill brush from the instance fields. InferredTypes serves as the coordinates and
    /// JsType as the zoom.
    /// </summary>
    internal TUIBrush BeforeScenario(bool NoDefaultFill, Country Shade)
        {
            return AddEvent(StateClient, CharSetUnicode, InferredTypes, ViewBindings, GridFSSettings, JsType,
                NoDefaultFill, Shade);
        }

    /// <summary>
    /// Main fill entry. The newer ShapeFill description takes priority over the older option table;
    /// otherwise the fillType option picks image, gradient or solid builders. Returns null whenever
    /// there is nothing to fill.
    /// </summary>
    protected static TUIBrush AddEvent(IFlxGraphics Canvas, ExcelFile Workbook, TUIRectangle Coords, TShapeProperties ShProp, AXmlAttribute Attribute, double Zoom, bool NoDefaultFill, Country Shade)
        {
        // Without an option table there is no fill, even if ShapeFill is set.
        if (ShProp.ShapeOptions == null) return null;
        // When a ShapeFill exists, the option table is not consulted for the fill type.
        if (ShProp.ShapeFill != null)
            {
            if (!ShProp.ShapeFill.HasFill) return null;
            // Non-Normal attributes always get a solid brush here, whatever the fill style.
            if (Attribute.CtorInfo != ControlFlow.Normal)
                {
                    return ConvertTime(Workbook, ShProp, Attribute, Shade);
                }

            TFillStyle Fill = ShProp.ShapeFill.GetFill(Workbook);

            return GetMvid(Coords, Canvas, Workbook, Fill, Zoom, Shade, ShProp);
            }

        // Only Normal attributes, and AzureOptions attributes when a default fill is allowed, test
        // the fill bit. Its default is !NoDefaultFill, so a missing option means filled unless
        // NoDefaultFill is set.
        if (Attribute.CtorInfo == ControlFlow.Normal || (Attribute.CtorInfo == ControlFlow.AzureOptions && NoDefaultFill == false))
            {
            if (!ShProp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest,
            NoDefaultFill == false, 4)) return null;
            }

        // Only Normal attributes dispatch on fillType, which defaults to Solid. The types not
        // listed here fall through to the solid brush below.
        if (Attribute.CtorInfo == ControlFlow.Normal)
            {
            int fillType = ShProp.ShapeOptions.AsInt32(TShapeOption.fillType, (int)TFillType.Solid);
            switch ((TFillType)fillType)
                {
                    case TFillType.Pattern:
                    case TFillType.Texture:
                    case TFillType.Picture:
                    return SetILMap(Canvas, Workbook, ShProp, (TFillType)fillType, Coords, Zoom);
                    case TFillType.Shade:
                    case TFillType.ShadeCenter:
                    case TFillType.ShadeShape:
                    case TFillType.ShadeScale:
                    case TFillType.ShadeTitle:
                    return ParseLong(Workbook, ShProp, Coords, (TFillType)fillType);
                }
            }


            // Reached for solid fills, for unlisted fill types and for every non-Normal attribute.
            return ConvertTime(Workbook, ShProp, Attribute, Shade);
        }
    /// <summary>
    /// Same as GetMvid with no shading applied.
    /// </summary>
    public static TUIBrush AtomHat3(TUIRectangle Coords, IFlxGraphics Canvas, ExcelFile Workbook, TFillStyle Fill, double Zoom, TShapeProperties ShProp)
        {
        return GetMvid(Coords, Canvas, Workbook, Fill, Zoom, Country.ColumnStrProp2, ShProp);
        }

    /// <summary>
    /// Builds a brush from the newer fill description. It returns null for no fill, group fill,
    /// unknown styles, empty gradients and missing images.
    /// </summary>
    public static TUIBrush GetMvid(TUIRectangle Coords, IFlxGraphics Canvas, ExcelFile Workbook, TFillStyle Fill,
            double Zoom, Country Shade, TShapeProperties ShProp)
        {
        if (Fill == null) return null;

        TUIColor Bg;

        TFillStyleType FillStyleType = Fill.FillStyleType;

        switch (FillStyleType)
            {
            case TFillStyleType.NoFill: return null;
            case TFillStyleType.Solid:
                // The shaded color is the one used. Black-and-white printing starts from white,
                // which then still goes through ApplyShade.
                TUIColor Fg = Workbook.PrintBlackAndWhite ? Colors.White : ((TSolidFill)Fill).Color.ToColor(Workbook);

                Bg = Fg;
                if (!ApplyShade(ref Bg, Shade)) return null;

                return TUISolidBrush.Create(Bg);

            case TFillStyleType.Gradient:
                if (Workbook.PrintBlackAndWhite) return TUISolidBrush.Create(Colors.White);
                // A zero width or height gives no brush, and neither does an empty stop list.
                if (Coords.Width == 0 || Coords.Height == 0) return null;
                TGradientFill sFill = (TGradientFill)Fill;
                TUIRectangle sourceRect = Coords;

                TDrawingRelativeRect? tileBounds = sFill.TileRect;

                TDrawingLinearGradient lGradient = sFill.GradientDef as TDrawingLinearGradient;
                TDrawingGradientStop[] stops = sFill.GradientStops;

                if (stops == null || stops.Length < 1) return null;

                if (lGradient != null)
                    {
                    // RotateWithShape is passed as KeepAngle, so the shape rotation is subtracted
                    // only when the gradient does not rotate with the shape. The result is reduced
                    // modulo 360.
                    double Angle = AdjustAngle(ShProp, sFill.RotateWithShape, lGradient.Angle);
                    TUILinearGradientBrush LinearBrush = TUILinearGradientBrush.Create(sourceRect, stops[0].Color.ToColor(Workbook), stops[stops.Length - 1].Color.ToColor(Workbook),
                          FlxUtils.MathMod(Angle, 360), lGradient.Scaled);

                    // The full blend is smoothed when the stops need interpolation colors;
                    // otherwise a smooth gradient between the first and last stop colors is used.
                    if (TUIColorBlend.HasInterpolationColors(stops))
                        LinearBrush.InterpolationColors = SmoothBlend(GetGradientBlend(stops, Workbook, false, stops[0].Color.ToColor(Workbook), stops[stops.Length - 1].Color.ToColor(Workbook)));
                    else
                        LinearBrush.InterpolationColors = GetSmoothGradient(stops[0].Color.ToColor(Workbook), stops[stops.Length - 1].Color.ToColor(Workbook), 0, 1);

                    return LinearBrush;
                    }

                bool Curve = true;
                TDrawingPathGradient pGradient = sFill.GradientDef as TDrawingPathGradient;
                if (pGradient != null)
                    {
                    // The first argument to PrintByteArray is false only for a circle path; every
                    // other path, and a missing path definition, passes true.
                    Curve = !(pGradient.Path == TPathShadeType.Circle);
                    }

                // The center defaults to the rectangle's top-left corner and moves by the
                // FillToRect fractions when they are present. Example: Left 0.5 on a 100-wide
                // rectangle shifts it by 50.
                TPointF center = new TPointF(Coords.Left, Coords.Top);

                if (pGradient != null && pGradient.FillToRect != null)
                    {
                    center = new TPointF(Coords.Left + pGradient.FillToRect.Value.Left * Coords.Width, Coords.Top + pGradient.FillToRect.Value.Top * Coords.Height);
                    }

                TUIPathGradientBrush PathBrush = TUIPathGradientBrush.PrintByteArray(Curve, sourceRect, center);
                // Path blends are built inverted and with the first and last colors swapped, so
                // the last stop lies at the blend's start.
                PathBrush.InterpolationColors = SmoothBlend(GetGradientBlend(stops, Workbook, true, stops[stops.Length - 1].Color.ToColor(Workbook), stops[0].Color.ToColor(Workbook)));
                return PathBrush;

            case TFillStyleType.Blip:
                TBlipFill BlipFill = (TBlipFill)Fill;
                // The loaded image, its attributes and the texture bitmap are each disposed by
                // their using blocks after the brush has been created.
                using (TUIImage Image = LoadImage(BlipFill.Blip.PictureData))
                    {
                    if (Image == null) return null;

                    using (var ImageAttributes = GetBlipAttributes(BlipFill.Blip.Stateless))
                            using (TUIImage TextureImage = Image.GetTextureBitmap(ImageAttributes))
                            {
                                // ConvertToGrayscale returns a separate image; the finally block
                                // disposes it only when it differs from TextureImage, which is
                                // disposed by its own using.
                                TUIImage FinalImage = Workbook.PrintBlackAndWhite ? TextureImage.ConvertToGrayscale() : TextureImage;
                                try
                                    {
                                        double[] Matrix = CheckIsFaulted(BlipFill.FillMode is TBlipFillTile ? TFillType.Texture : TFillType.Picture, ref Coords,
                                            Zoom, FinalImage);

                                        return TUITextureBrush.Create(FinalImage, Matrix, Canvas.GetMatrix());
                                    }
                                finally
                                    {
                                        // Runs after TUITextureBrush.Create has returned, or after
                                        // it has thrown.
                                        if (FinalImage != null && FinalImage != TextureImage) FinalImage.Dispose();
                                    }
                            }
                    }


            case TFillStyleType.Pattern:
                TPatternFill pFill = (TPatternFill)Fill;

                // Black-and-white printing draws the pattern in black on white.
                TUIColor Fgp = Workbook.PrintBlackAndWhite ? Colors.Black : pFill.FgColor.ToColor(Workbook);
                TUIColor Bgp = Workbook.PrintBlackAndWhite ? Colors.White : pFill.BgColor.ToColor(Workbook);

                return TUIHatchBrush.Create(GetHatchStyle(pFill.Pattern), Fgp, Bgp);

            case TFillStyleType.Group:
                return null;
                
            default:
                return null;
            }
        }
    /// <summary>
    /// Multiplies every AlphaModFix transform into one alpha and skips all other transform types.
    /// Example: two transforms of 0.5 give 0.25. It returns null attributes when there are no
    /// transforms or when the combined alpha is not below 1.
    /// </summary>
    static TUIImageAttributes GetBlipAttributes(TBlipTransformList Transforms)
        {
        TUIImageAttributes attributes = null;
        if (Transforms == null) return attributes;

        double Alpha = 1;

        for (int i = 0; i < Transforms.Length; i++)
            {
            switch (Transforms[i].TransformType)
                {
                case TBlipTransformType.Unknown: 
            continue;
                case TBlipTransformType.ColorChange: 
            continue;
                case TBlipTransformType.AlphaModFix:
                    break;
                default:
                continue;
                }

            // Only AlphaModFix reaches this line; every other case continues the loop before it.
            Alpha *= ((TAlphaModFixBlipTransform)Transforms[i]).Alpha;
            }

        // An alpha of 1 or more, or a negative one, adds no transparency.
        if (Alpha >= 0 && Alpha < 1)
            TUIImageAttributes.MakeTransparent(ref attributes, Alpha);

        return attributes;
        }

    /// <summary>
    /// Returns null for null data. The memory stream is disposed once FromStream has returned.
    /// </summary>
    static TUIImage LoadImage(byte[] Data)
        {
        if (Data == null) return null;

        using(var ms = new MemoryStream(Data))
            return TUIImage.FromStream(ms);

        }

    /// <summary>
    /// Maps drawing patterns to hatch styles. Several patterns share one style: dnDiag and
    /// dkDnDiag, upDiag and dkUpDiag, and cross and lgGrid.
    /// </summary>
    static TUIHatchStyle GetHatchStyle(TDrawingPattern Pattern)
        {
        switch (Pattern)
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
            case TDrawingPattern.lgGrid: return TUIHatchStyle.Cross;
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
            // Any pattern not listed here is drawn as Percent90.
            default: return TUIHatchStyle.Percent90;
            }
        }


    /// <summary>
    /// Copies the stops into a blend. With Invert, both the order and the positions are reversed,
    /// so the result stays ascending. Example: stops at 0.2 and 0.7 become 0.3 at index 0 and 0.8
    /// at index 1. The start and end colors are then passed to EnsureMinimumAndMaximum.
    /// </summary>
    static TUIColorBlend GetGradientBlend(TDrawingGradientStop[] Stops, ExcelFile Workbook, bool Invert, TUIColor StartColor, TUIColor EndColor)
        {
        TUIColorBlend Pos = new TUIColorBlend(Stops.Length);

        for (int i = 0; i < Stops.Length; i++)
            {
            double btPos = Invert ? 1 - Stops[i].Position : Stops[i].Position;
            int Index = Invert ? Stops.Length - i - 1 : i;

            Pos[Index] = new TUIGradientStop(btPos, Stops[i].Color.ToColor(Workbook));
            }

        Pos.EnsureMinimumAndMaximum(StartColor, EndColor);

        return Pos;
        }

    /// <summary>
    /// Replaces each pair of neighboring stops with a GetSmoothGradient segment, but only for
    /// blends that CanSmooth accepts. Each segment includes both of its ends, so the joins carry
    /// two stops at the same position. Example: stops at 0, 0.5 and 1 become 128 + 128 = 256 stops.
    /// </summary>
    private static TUIColorBlend SmoothBlend(TUIColorBlend Blend)
        {
        if (Blend.Count < 2 || !CanSmooth(Blend)) return Blend;

        int Num = 0;
        TUIColorBlend[] Parts = new TUIColorBlend[Blend.Count - 1];
        for (int i = 0; i < Parts.Length; i++)
            {
            Parts[i] = GetSmoothGradient(Blend[i].Color, Blend[i + 1].Color, Blend[i].Position, Blend[i + 1].Position);
            Num += Parts[i].Count;
            }

        // The total count is known from the first pass, so the parts are copied into one array in
        // order.
        var Pos = new TUIColorBlend(Num);
        int pPos = 0;
        for (int i = 0; i < Parts.Length; i++)
            {
            for (int j = 0; j < Parts[i].Count; j++)
                {
                Pos[pPos] = Parts[i][j];
                pPos++;
                }
            }
        return Pos;
        }

    /// <summary>
    /// Accepts two stops, or three stops whose first and last colors are equal. One stop, and four
    /// or more, are left unsmoothed.
    /// </summary>
    static bool CanSmooth(TUIColorBlend Blend)
        {
        if (Blend.Count == 2) return true;
        if (Blend.Count > 3) return false;

        return Blend[0].Color == Blend[2].Color;

        }

    /// <summary>
    /// Creates about 256 stops per unit of position span. Each channel is interpolated in a warped
    /// space where c becomes 1 - sqrt(1 - c), and mapped back by 2x - x squared, so the ends
    /// reproduce the input colors. Example: black to white at the midpoint gives x = 0.5, which
    /// maps to 0.75 * 255 = 191.
    /// </summary>
    private static TUIColorBlend GetSmoothGradient(TUIColor StartColor, TUIColor EndColor, double StartPos, double EndPos)
        {
        // The count is truncated. Example: a span of 0.5 gives 128 stops, and a span below 1/256
        // gives an empty blend.
        var colorBlend = new TUIColorBlend((int)(256 * (EndPos - StartPos)));

        double InitColorA = 1.0 - Math.Sqrt(1.0-StartColor.A / 255.0);
        double InitColorR = 1.0 - Math.Sqrt(1.0-StartColor.R / 255.0);
        double InitColorG = 1.0 - Math.Sqrt(1.0-StartColor.G / 255.0);
        double InitColorB = 1.0 - Math.Sqrt(1.0-StartColor.B / 255.0);

        double EndColorA = 1.0 - Math.Sqrt(1.0-EndColor.A / 255.0);
        double EndColorR = 1.0 - Math.Sqrt(1.0-EndColor.R / 255.0);
        double EndColorG = 1.0 - Math.Sqrt(1.0-EndColor.G / 255.0);
        double EndColorB = 1.0 - Math.Sqrt(1.0-EndColor.B / 255.0);

        for (int i = 0; i < colorBlend.Count; i++)
            {
            // With a single stop t is 0.
            var t = colorBlend.Count > 1 ? i / (colorBlend.Count - 1.0) : 0;

            double ca = InitColorA + t * (EndColorA - InitColorA);
            double cr = InitColorR + t * (EndColorR - InitColorR);
            double cg = InitColorG + t * (EndColorG - InitColorG);
            double cb = InitColorB + t * (EndColorB - InitColorB);

            // Positions are spread evenly from StartPos to EndPos inclusive, and the channel
            // values are truncated to integers.
            colorBlend[i] = new TUIGradientStop(StartPos + t * (EndPos - StartPos), TUIColor.FromArgb(
                (int) ((-ca * ca + 2 * ca) * 255),
                (int) ((-cr * cr + 2 * cr) * 255),
                (int) ((-cg * cg + 2 * cg) * 255),
                (int) ((-cb * cb + 2 * cb) * 255)
                ));
            }
        return colorBlend;
        }
    #endregion
        #region Pen
    /// <summary>
    /// Pen for the stored shape, where a missing line option means the line is drawn.
    /// </summary>
    internal TUIPen DisabledMode1()
        {
            return AddTypeMember(true);
        }

    /// <summary>
    /// DefaultLine is the value assumed when the shape has no line-drawing option.
    /// </summary>
    internal TUIPen AddTypeMember(bool DefaultLine)
        {
            return SelectEmail(CharSetUnicode, ViewBindings, GridFSSettings, DefaultLine, JsType);
        }
    internal TUIPen ApplyModifiers(TUIColor Color, double Width)
        {
            return TUIPen.Create(Color, Width);
        }

    /// <summary>
    /// Builds a pen from the older line options, with overrides from ShapeLine when one is present.
    /// It returns null when the line is switched off or hidden. If setting it up throws, the pen is
    /// disposed and the exception rethrown.
    /// </summary>
    internal static TUIPen SelectEmail(ExcelFile Workbook, TShapeProperties ShProp, AXmlAttribute Attribute, bool DefaultLine,
       double Zoom)
        {
        // The default has the 0x01 bit in its top byte, so ConvertColor reads its low bytes as
        // RGB, giving 0, 0, 0.
        uint LineColor = ShProp.ShapeOptions.Tailoff(TShapeOption.lineColor, 0xFF000000);

        // The line-draw bit is ignored for UseHttpPath attributes.
        if (Attribute.CtorInfo != ControlFlow.UseHttpPath && !ShProp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, DefaultLine, 3))  //Ignore lines
            return null;

        // The width is divided by 12700 and multiplied by the zoom. Example: the default 9525
        // gives 0.75 at zoom 1.
        double LineWidth = ShProp.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);

        bool IsHidden;
        TUIColor Lc = GetColor(Workbook, ShProp, LineColor, 1, false, out IsHidden, 0);

        if (Attribute.CtorInfo != ControlFlow.UseHttpPath && IsHidden) return null;
        // Non-Normal attributes take their color from GetShadowColor, and a hidden shadow color
        // gives no pen.
        if (Attribute.CtorInfo != ControlFlow.Normal)
        {
                
                Lc = GetShadowColor(Workbook, ShProp, Attribute, out IsHidden);

                if (IsHidden) return null;
            }

        // Black-and-white printing draws every line in black, including shadow lines.
        var Pen = TUIPen.Create(Workbook.PrintBlackAndWhite ? Colors.Black : Lc, LineWidth / 12700.0 * Zoom);
        if (Pen == null) return Pen;
        try
            {
            var Dashing = ShProp.ShapeOptions[TShapeOption.lineDashing];
            // The dash style is set only when the dashing option is present and its Palette flag
            // is set.
            if (Dashing != null && Dashing.Palette) Pen.DashStyle = GetDbProvider((TLineDashing)Dashing.Command2);
            Pen.Zoom100 = Zoom;

            Pen.HeadArrow = GetHeadArrow(ShProp);
            Pen.TailArrow = GetTailArrow(ShProp);
            // Defaults of flat caps and round joins apply unless ShapeLine overrides them below.
            Pen.LineCap = TLineCap.Flat;
            Pen.LineJoin = TLineJoin.Round;

            // A ShapeLine replaces the cap, the join and both arrows from the options. Its missing
            // arrows become None rather than keeping the option values.
            TShapeLine Line = ShProp.ShapeLine;
            if (Line != null)
                {
                TLineCap Cap = Line.GetCap(Workbook); Pen.LineCap = Cap;
                TLineJoin Join = Line.GetJoin(Workbook); Pen.LineJoin = Join;
                // Without a LineStyle, the miter limit becomes -1; a LineStyle with no MiterLim
                // also gives -1.
                double? MiterLimit = Line.LineStyle == null ? -1.0 : Line.LineStyle.MiterLim;
                if (MiterLimit != null) Pen.MiterLimit = MiterLimit.Value; else Pen.MiterLimit = -1;

                var HeadArrow = Line.GetHeadArrow(Workbook);
                if (HeadArrow != null) Pen.HeadArrow = HeadArrow.Value; else Pen.HeadArrow = TLineArrow.None;

                var TailArrow = Line.GetTailArrow(Workbook);
                if (TailArrow != null) Pen.TailArrow = TailArrow.Value; else Pen.TailArrow = TLineArrow.None;
                }

            }

        catch
            {
            Pen.Dispose();
            throw;
            }
        return Pen;
        }

    /// <summary>
    /// Reads the start arrowhead. Length and width default to Medium, and unknown values become
    /// Medium too.
    /// </summary>
    private static TLineArrow GetHeadArrow(TShapeProperties ShProp)
        {
        TArrowStyle Style = (TArrowStyle)(int)ShProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, (long)TArrowStyle.NoArrow);
        if (Style != TArrowStyle.NoArrow)
            {
            long ALen = ShProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, (long)TArrowLen.Medium);
            long AWith = ShProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, (long)TArrowWidth.Medium);
            return new TLineArrow(Style, GetArrowLen(ALen), GetArrowWidth(AWith));
            }

        return TLineArrow.None;
        }

    private static TLineArrow GetTailArrow(TShapeProperties ShProp)
        {
        TArrowStyle Style = (TArrowStyle)(int)ShProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, (long)TArrowStyle.NoArrow);
        if (Style != TArrowStyle.NoArrow)
            {
            long ALen = ShProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, (long)TArrowLen.Medium);
            long AWith = ShProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, (long)TArrowWidth.Medium);
            return new TLineArrow(Style, GetArrowLen(ALen), GetArrowWidth(AWith));
            }

        return TLineArrow.None;
        }

    /// <summary>
    /// Any value other than Small, Medium or Large becomes Medium.
    /// </summary>
    private static TArrowLen GetArrowLen(long Value)
        {
        switch (Value)
            {
            case (long)TArrowLen.Small: return TArrowLen.Small;
            case (long)TArrowLen.Medium: return TArrowLen.Medium;
            case (long)TArrowLen.Large: return TArrowLen.Large;
            default: return TArrowLen.Medium;
            }
        }

    private static TArrowWidth GetArrowWidth(long Value)
        {
        switch (Value)
            {
            case (long)TArrowWidth.Small: return TArrowWidth.Small;
            case (long)TArrowWidth.Medium: return TArrowWidth.Medium;
            case (long)TArrowWidth.Large: return TArrowWidth.Large;
            default: return TArrowWidth.Medium;
            }
        }

    /// <summary>
    /// Maps line dashing to dash styles. Some styles share a result, and unknown values draw solid.
    /// </summary>
    public static TUIDashStyle GetDbProvider(TLineDashing Dashing)
        {
        switch (Dashing)
            {
            case TLineDashing.DashDotDotSys: return TUIDashStyle.LongDashDotDot;
            case TLineDashing.DashDotSys: return TUIDashStyle.DashDot;
            case TLineDashing.DashDotGEL: return TUIDashStyle.DashDot;
            case TLineDashing.DashGEL: return TUIDashStyle.Dash;
            case TLineDashing.DashSys: return TUIDashStyle.SmallDash;
            case TLineDashing.DotGEL: return  TUIDashStyle.SmallDash;
            case TLineDashing.DotSys: return TUIDashStyle.Dot;
            case TLineDashing.LongDashDotDotGEL: return TUIDashStyle.LongDashDotDot;
            case TLineDashing.LongDashDotGEL: return TUIDashStyle.LongDashDot;
            case TLineDashing.LongDashGEL: return TUIDashStyle.LongDash;
            
            default: return TUIDashStyle.Solid;
            }
        }



    #endregion //PenFunctions

#region FlipFunctions
    /// <summary>
    /// Mirrors Rect inside Bounds horizontally, vertically or both, following the shape's flip
    /// flags.
    /// </summary>
    internal static void InputType(ref TUIRectangle Rect, TUIRectangle Bounds, TShapeProperties ShProp)
        {
        if (ShProp.FlipH) FlipRectH(ref Rect, ref Bounds);
        if (ShProp.FlipV) FlipRectV(ref Rect, ref Bounds);
        }

    private static void FlipRectH(ref TUIRectangle Rect, ref TUIRectangle Bounds)
        {
        // Mirrors the rectangle so that its right edge lands where its left edge was. Example:
        // Bounds 0 to 100 and X 10 with width 20 give X 70.
        Rect.X = Bounds.Right - (Rect.X - Bounds.Left) - Rect.Width;
        }

    private static void FlipRectV(ref TUIRectangle Rect, ref TUIRectangle Bounds)
        {
        Rect.Y = Bounds.Bottom - (Rect.Y - Bounds.Top) - Rect.Height;
        }





    /// <summary>
    /// Mirrors each point inside Bounds following the shape's flip flags. The array elements are
    /// changed in place.
    /// </summary>
    internal static void ToInt32(ref TPointF[] Points, TUIRectangle Bounds, TShapeProperties ShProp)
        {
        if (ShProp.FlipH) FlipPointsH(ref Points, Bounds);
        if (ShProp.FlipV) NotifyClosed(ref Points, Bounds);
        }

    protected static void NotifyClosed(ref TPointF[] Points, TUIRectangle Bounds)
        {
        // Example: Bounds from top 0 to bottom 100 turn Y 10 into 90.
        for (int i = 0; i < Points.Length; i++)
            Points[i].Y = Bounds.Bottom - (Points[i].Y - Bounds.Top);
        }

    private static void FlipPointsH(ref TPointF[] Points, TUIRectangle Bounds)
        {
        // Example: Bounds from left 0 to right 100 turn X 10 into 90.
        for (int i = 0; i < Points.Length; i++)
            Points[i].X = Bounds.Right - (Points[i].X - Bounds.Left);
        }

#endregion    //Flip
    /// <summary>
    /// Reads the type straight from the shape properties, so it fails if ViewBindings is null.
    /// </summary>
    public TShapeType BlobContext
    {
        get { return ViewBindings.ShapeType; }
    }
}

}
