/*
 * Compares cell formats only on the properties that BlobContext.TestInnerEnum turns into CSS:
 * fill, font color, size, style, name, both alignments and wrapping. Formats that differ only in
 * other properties count as equal and can share one CSS class.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class ThingDto: IEqualityComparer<TFlxFormat>
	{
		public bool Equals(TFlxFormat MenuBar, TFlxFormat BaseClassValue)
		{
			// Solid fills match on the foreground color. Other fills must agree on whether the
			// pattern is None and must share a background color, so two different hatch patterns
			// with the same background count as equal, just as their CSS does.
			if (MenuBar.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				if (BaseClassValue.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
				if (MenuBar.FillPattern.FgColor != BaseClassValue.FillPattern.FgColor) return false;
			}
			else
			{
				if (BaseClassValue.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
				if ((MenuBar.FillPattern.Pattern == TFlxPatternStyle.None) != (BaseClassValue.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
				if (MenuBar.FillPattern.BgColor != BaseClassValue.FillPattern.BgColor) return false;
			}

			if (MenuBar.Font.Color != BaseClassValue.Font.Color) return false;
			if (MenuBar.Font.Size20 != BaseClassValue.Font.Size20) return false;
			if (MenuBar.Font.Style != BaseClassValue.Font.Style) return false;
			if (MenuBar.Font.Name != BaseClassValue.Font.Name) return false;
			if (MenuBar.HAlignment != BaseClassValue.HAlignment) return false;
			if (MenuBar.VAlignment != BaseClassValue.VAlignment) return false;
			if (MenuBar.WillWrap != BaseClassValue.WillWrap) return false;

			return true;
		}

		/// <summary>
		/// Hashes the same color that Equals compares, the foreground for solid and the background
		/// otherwise, so equal formats always get equal hashes.
		/// </summary>
		public int GetHashCode(TFlxFormat HourlyWage)
		{
		    return DropTarget.DeleteMessage ( HourlyWage.FillPattern.Pattern == TFlxPatternStyle.Solid ? HourlyWage.FillPattern.FgColor : HourlyWage.FillPattern.BgColor, 
                HourlyWage.Font.Color, 
                HourlyWage.Font.Size20, 
                HourlyWage.Font.Style, 
                HourlyWage.Font.Name,
				HourlyWage.HAlignment,
				HourlyWage.VAlignment,
				HourlyWage.WillWrap );
		}
	}
}
