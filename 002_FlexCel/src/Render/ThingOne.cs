/*
 * Holds small data types used for rendering and turns an Excel cell fill into a UI brush. ThingOne
 * bundles a rich string, a flag, two doubles and adaptive formats. QValueList is a list of them,
 * and DelayedEvents is a dictionary keyed by long. ExpectedMail.OverrideMethod maps each fill
 * pattern to a solid or hatch brush. Gradient fills go through CreateGradientBrush, which builds a
 * linear or path brush and uses GetColorBlend to turn the gradient stops into interpolation
 * colors.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;
namespace FlexCel.Render
{
	internal class ThingOne
	{
		internal FlexCel.Core.TRichString CodeRVA;
	internal bool EntityId;
	internal double Gen1ItemsCount;
	internal double UnquotedString;
	internal FlexCel.Core.TAdaptativeFormats ColumnBucket;
internal ThingOne(FlexCel.Core.TRichString aText, bool aFlag, double aFirstValue, double aSecondValue, FlexCel.Core.TAdaptativeFormats aFormats) {
			CodeRVA = aText;
			EntityId = aFlag;
			Gen1ItemsCount = aFirstValue;
			UnquotedString = aSecondValue;
			ColumnBucket = aFormats;
		}
	}

	internal class QValueList : List<ThingOne>{}


	internal class DelayedEvents : Dictionary<long, object>
	{
		internal DelayedEvents()
			: base()
		{
		}
	}

internal static class ExpectedMail
{
	/// <summary>
	/// None gives no brush. Solid paints foreColor alone, and each hatch pattern draws foreColor
	/// over backColor. Pattern names and hatch names differ in places, for example CrissCross maps
	/// to Percent60 and Gray16 to Percent10, so edit a mapping by the hatch style wanted rather
	/// than by its name.
	/// </summary>
	internal static TUIBrush OverrideMethod(TFlxPatternStyle patternStyle, TUIColor foreColor, TUIColor backColor, TExcelGradient gradient, TUIRectangle cellRect, IFlexCelPalette palette)
	{
		TFlxPatternStyle PatternStyle = patternStyle;
		switch (PatternStyle)
		{
			case TFlxPatternStyle.None:
				return null;
			case TFlxPatternStyle.Solid:
				return TUISolidBrush.Create(foreColor);
			case TFlxPatternStyle.Gray50:
				return TUIHatchBrush.Create(TUIHatchStyle.Percent50, foreColor, backColor);
			case TFlxPatternStyle.Gray75:
				return TUIHatchBrush.Create(TUIHatchStyle.Percent75, foreColor, backColor);
			case TFlxPatternStyle.Gray25:
				return TUIHatchBrush.Create(TUIHatchStyle.Percent25, foreColor, backColor);
			case TFlxPatternStyle.Horizontal:
				return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, foreColor, backColor);
			case TFlxPatternStyle.Vertical:
				return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, foreColor, backColor);
			case TFlxPatternStyle.Down:
				return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, foreColor, backColor);
			case TFlxPatternStyle.Up:
				return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, foreColor, backColor);
			case TFlxPatternStyle.Checker:
				return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, foreColor, backColor);
			case TFlxPatternStyle.SemiGray75:
				return TUIHatchBrush.Create(TUIHatchStyle.Percent70, foreColor, backColor);
			case TFlxPatternStyle.LightHorizontal:
				return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, foreColor, backColor);
			case TFlxPatternStyle.LightVertical:
				return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, foreColor, backColor);
			case TFlxPatternStyle.LightDown:
				return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, foreColor, backColor);
			case TFlxPatternStyle.LightUp:
				return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, foreColor, backColor);
			case TFlxPatternStyle.Grid:
				return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, foreColor, backColor);
			case TFlxPatternStyle.CrissCross:
				return TUIHatchBrush.Create(TUIHatchStyle.Percent60, foreColor, backColor);
			case TFlxPatternStyle.Gray16:
				return TUIHatchBrush.Create(TUIHatchStyle.Percent10, foreColor, backColor);
			case TFlxPatternStyle.Gray8:
				return TUIHatchBrush.Create(TUIHatchStyle.Percent05, foreColor, backColor);
			case TFlxPatternStyle.Gradient:
				return CreateGradientBrush(foreColor, backColor, gradient, cellRect, palette);
			// Any pattern not listed falls back to a plain fill of backColor, not foreColor.
			default:
				return TUISolidBrush.Create(backColor);
		}
	}

	private static TUIBrush CreateGradientBrush(TUIColor foreColor, TUIColor backColor, TExcelGradient gradient, TUIRectangle rect, IFlexCelPalette palette)
	{
		// Without gradient data the cell is filled with foreColor. When there are stops, the
		// colors of the first and last stop replace the two cell colors, resolved through the
		// palette.
		if (gradient == null) {return TUISolidBrush.Create(foreColor);}
		TUIColor startColor = foreColor;
		TUIColor endColor = backColor;
		if (gradient.Stops != null && gradient.Stops.Length > 0)
		{
			FlexCel.Core.TExcelColor firstColor = gradient.Stops[0].Color;
			startColor = firstColor.ToColor(palette);
			endColor = gradient.Stops[gradient.Stops.Length - 1].Color.ToColor(palette);
		}

		switch(gradient.GradientType)
		{
			case TGradientType.Linear:
				// The cast relies on GradientType matching the object's class; a Linear type on
				// another class would throw InvalidCastException.
				TExcelLinearGradient eg = (TExcelLinearGradient)gradient;

				TUILinearGradientBrush br = TUILinearGradientBrush.Create(rect, startColor, endColor, eg.RotationAngle, true);
				TUIColorBlend cb = GetColorBlend(startColor, endColor, palette, eg, false);
				
				// With no stops cb is null, and the brush keeps its plain start-to-end blend.
				if (cb != null) br.InterpolationColors = cb;

				return br;

			case TGradientType.Rectangular:
				TExcelRectangularGradient reg = (TExcelRectangularGradient)gradient;
				TUIPathGradientBrush pgb = TUIPathGradientBrush.PushInstance(rect);
				// Left and Top are fractions of the cell. For a rect at Left 10, Width 100, Top
				// 20, Height 40, with reg.Left 0.5 and reg.Top 0.25, the center lands at (60, 30).
				pgb.CenterPoint = new TPointF(rect.Left + reg.Left *rect.Width, rect.Top + reg.Top *rect.Height);

				pgb.CenterColor = startColor;
				pgb.SurroundColor = endColor;
				// Only this branch passes invert as true, so the blend is reversed for the path
				// brush, whose CenterColor is the start color.
				TUIColorBlend cb2 = GetColorBlend(startColor, endColor, palette, reg, true);
				if (cb2 != null) pgb.InterpolationColors = cb2;
				return pgb;

			default:
				return TUISolidBrush.Create(foreColor);

		}
	}

	/// <summary>
	/// Builds one blend entry per stop, in stop order, from each stop's position and
	/// palette-resolved color, and returns null when there are no stops. EnsureMinimumAndMaximum
	/// receives the start and end colors before any inversion.
	/// </summary>
	private static TUIColorBlend GetColorBlend(TUIColor startColor, TUIColor endColor, IFlexCelPalette palette, TExcelGradient gradient, bool invert)
	{
		TUIColorBlend cb = null;
		if (gradient.Stops != null && gradient.Stops.Length > 0)
		{
			cb = new TUIColorBlend(gradient.Stops.Length);
			for (int i = 0; i < gradient.Stops.Length; i++)
			{
				cb[i] = new TUIGradientStop(gradient.Stops[i].Position, gradient.Stops[i].Color.ToColor(palette));
			}
			cb.EnsureMinimumAndMaximum(startColor, endColor);
			if (invert) cb.InvertColorBlend();
		}

		return cb;
	}
}
}
