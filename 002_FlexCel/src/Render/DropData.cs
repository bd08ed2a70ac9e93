/*
 * Turns a cell fill pattern and its colors into a brush for drawing. AppendPrintTo maps each fill
 * pattern to a solid brush, a hatch brush or no brush. The Gradient pattern is handed to
 * SetExpandedSql, which builds a linear or path gradient brush. HasAttribute turns the gradient's
 * stops into a color blend that is applied to the brush when there are stops. Palette-based colors
 * are resolved through the IFlexCelPalette passed down the chain.
 */
using FlexCel.Core;
using System.IO;

#pragma warning disable 1591 

namespace FlexCel.Render
{
	internal static class DropData
	{
		/// <summary>
		/// None gives null, so nothing is painted. Solid uses only DetailNotes. Each hatch case
		/// uses DetailNotes as the hatch color and LastGeneratedFile as the back color.
		/// </summary>
		internal static TUIBrush AppendPrintTo(TFlxPatternStyle ConventionIndex, TUIColor DetailNotes, TUIColor LastGeneratedFile, TExcelGradient FixedPart, TUIRectangle AttributeJustification, IFlexCelPalette PreserveResult, bool SmartIndentLevel)
		{
			switch (ConventionIndex)
			{
				case TFlxPatternStyle.None: return null;
				case TFlxPatternStyle.Solid: return TUISolidBrush.Create(DetailNotes);
				case TFlxPatternStyle.Gray50: return TUIHatchBrush.Create(TUIHatchStyle.Percent50, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Gray75: return TUIHatchBrush.Create(TUIHatchStyle.Percent70, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Gray25: return TUIHatchBrush.Create(TUIHatchStyle.Percent25, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Horizontal: return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Vertical: return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Down: return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Up: return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Checker: return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, DetailNotes, LastGeneratedFile); 
				case TFlxPatternStyle.SemiGray75: return TUIHatchBrush.Create(TUIHatchStyle.Trellis, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.LightHorizontal: return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.LightVertical: return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.LightDown: return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.LightUp: return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Grid: return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.CrissCross: return TUIHatchBrush.Create(TUIHatchStyle.Percent30, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Gray16: return TUIHatchBrush.Create(TUIHatchStyle.Percent20, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Gray8: return TUIHatchBrush.Create(TUIHatchStyle.Percent10, DetailNotes, LastGeneratedFile);
				case TFlxPatternStyle.Gradient: return SetExpandedSql(DetailNotes, LastGeneratedFile, FixedPart, AttributeJustification, PreserveResult, SmartIndentLevel);
			}

			// Any pattern value the switch does not list ends here and is painted as a plain fill
			// in the back color LastGeneratedFile.
			return TUISolidBrush.Create(LastGeneratedFile);
		}		

		/// <summary>
		/// When FilterType is true, the result is solid white before the gradient is even
		/// inspected. A null gradient gives a solid brush in the first color.
		/// </summary>
		private static TUIBrush SetExpandedSql(TUIColor AutoUpdateOption, TUIColor NewDesigns, TExcelGradient BlankArray, TUIRectangle ResetRows, IFlexCelPalette SelectWhereType, bool FilterType)
		{
			if (FilterType) return TUISolidBrush.Create(Colors.White);

			if (BlankArray == null) return TUISolidBrush.Create(AutoUpdateOption);

			TUIColor c1 = AutoUpdateOption;
			TUIColor c2 = NewDesigns;
			// Stops replace the two given colors with the colors of the first and last stop. With
			// a single stop, c1 and c2 are the same color.
			if (BlankArray.Stops != null && BlankArray.Stops.Length > 0)
			{
				c1 = BlankArray.Stops[0].Color.ToColor(SelectWhereType);
				c2 = BlankArray.Stops[BlankArray.Stops.Length - 1].Color.ToColor(SelectWhereType);
			}

			switch (BlankArray.GradientType)
			{
				case TGradientType.Linear:
					TExcelLinearGradient elg = (TExcelLinearGradient)BlankArray;
					// The brush covers the ResetRows rectangle at the gradient's rotation angle.
					// If there are no stops, the brush keeps its plain two-color ramp from c1 to
					// c2.
					TUILinearGradientBrush gb = TUILinearGradientBrush.Create(ResetRows, c1, c2, elg.RotationAngle, true);
					TUIColorBlend cb = HasAttribute(c1, c2, SelectWhereType, elg, false);
					if (cb != null) gb.InterpolationColors = cb;
					return gb;

				case TGradientType.Rectangular:
					TExcelRectangularGradient erg = (TExcelRectangularGradient)BlankArray;
					// Left and Top are fractions of the rectangle. For a rectangle with Left 10
					// and Width 100, an erg.Left of 0.5 puts the center x at 10 + 0.5 * 100 = 60.
					TPointF center = new TPointF(ResetRows.Left + erg.Left * ResetRows.Width, ResetRows.Top + erg.Top * ResetRows.Height);
					TUIPathGradientBrush pb = TUIPathGradientBrush.FromBinder(true, ResetRows, center);
					pb.CenterColor = c1;
					pb.SurroundColor = c2;
					// Passes true, so the blend built from the stops is inverted before it is set
					// on this path brush. The linear case passes false and gets no inversion.
					TUIColorBlend cb2 = HasAttribute(c1, c2, SelectWhereType, erg, true);
					if (cb2 != null) pb.InterpolationColors = cb2;
					return pb;
				// Gradient types other than linear and rectangular fall back to a solid brush in
				// the first color.
				default: 
					return TUISolidBrush.Create(AutoUpdateOption);
			}			
		}

		/// <summary>
		/// Returns null when the gradient has no stops, which leaves the caller's brush as a
		/// two-color ramp. Otherwise it builds one blend entry per stop from the stop's position
		/// and its palette-resolved color.
		/// </summary>
		private static TUIColorBlend HasAttribute(TUIColor CfgArgs, TUIColor FromName, IFlexCelPalette AutoIncrement, TExcelGradient TransactionStack, bool ReadArray)
		{
			TUIColorBlend cb = null;
			if (TransactionStack.Stops != null && TransactionStack.Stops.Length > 0)
			{
				cb = new TUIColorBlend(TransactionStack.Stops.Length);
				for (int i = 0; i < TransactionStack.Stops.Length; i++)
				{
					cb[i] = new TUIGradientStop(TransactionStack.Stops[i].Position, TransactionStack.Stops[i].Color.ToColor(AutoIncrement));
				}

				// Runs before the optional inversion, so the inversion acts on the blend after it
				// has been given the end colors.
				cb.EnsureMinimumAndMaximum(CfgArgs, FromName);
				if (ReadArray) cb.InvertColorBlend();
			}
			return cb;
		}


 
	}
}
