/*
 * Bundles three flags with a point array that construction leaves null.
 */
#region Using directives

using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
	internal struct CoreTick
	{
		internal bool AutoBreaks;
		internal bool ShortName;
		internal bool Icon;
		internal TPointF[] Points;
		
		internal CoreTick(bool autoBreaks, bool shortName, bool icon)
		{
			AutoBreaks = autoBreaks;
			ShortName = shortName;
			Icon = icon;
			// A struct constructor must assign every field, so Points is set explicitly.
			Points = null;
		}

	}
}
