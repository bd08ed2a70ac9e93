/*
 * Equality comparer for TFlxFormat that looks only at fill colour, font colour, size, style and
 * name, both alignments and wrapping. Formats that differ only in other properties count as equal.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;

using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace FlexCel.Render
{
	class LocalTemporary: IEqualityComparer<TFlxFormat>
	{
		#region IEqualityComparer<TFlxFormat> Members

		public bool Equals(TFlxFormat StatsPeriodSec, TFlxFormat ResolvedLinkTo)
		{
			// A solid fill matches only another solid fill with the same foreground colour.
			if (StatsPeriodSec.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				if (ResolvedLinkTo.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
				if (StatsPeriodSec.FillPattern.FgColor != ResolvedLinkTo.FillPattern.FgColor) return false;
			}
			else
			{
				// Non-solid fills match when both or neither are None and their background colours
				// agree. Other pattern kinds are not told apart.
				if (ResolvedLinkTo.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
				if ((StatsPeriodSec.FillPattern.Pattern == TFlxPatternStyle.None) != (ResolvedLinkTo.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
				if (StatsPeriodSec.FillPattern.BgColor != ResolvedLinkTo.FillPattern.BgColor) return false;
			}

			if (StatsPeriodSec.Font.Color != ResolvedLinkTo.Font.Color) return false;
			if (StatsPeriodSec.Font.Size20 != ResolvedLinkTo.Font.Size20) return false;
			if (StatsPeriodSec.Font.Style != ResolvedLinkTo.Font.Style) return false;
			if (StatsPeriodSec.Font.Name != ResolvedLinkTo.Font.Name) return false;

			if (StatsPeriodSec.HAlignment != ResolvedLinkTo.HAlignment) return false;
			if (StatsPeriodSec.VAlignment != ResolvedLinkTo.VAlignment) return false;
			if (StatsPeriodSec.WillWrap != ResolvedLinkTo.WillWrap) return false;

			return true;
		}

		/// <summary>
		/// Hashes the same fields Equals compares, taking the foreground colour for solid fills and
		/// the background colour otherwise, so formats that compare equal hash equal.
		/// </summary>
		public int GetHashCode(TFlxFormat Service)
		{
			return MinifyAssets.Method2(new object[] { Service.FillPattern.Pattern == TFlxPatternStyle.Solid? Service.FillPattern.FgColor: Service.FillPattern.BgColor,
					Service.Font.Color, Service.Font.Size20, (int)Service.Font.Style, Service.Font.Name,  (int)Service.HAlignment, (int)Service.VAlignment, Service.WillWrap});
		}


		#endregion
	}
}
