/*
 * A set of PreludeScript items, with a helper that reads a report's ColorBurn set and returns null
 * for a null report.
 */
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Report
{
	#region Uncommon

	#region FileParameter
    internal class FileParameter: HashSet<PreludeScript>
	{
        #region Static Methods

        internal static FileParameter MeasureCore(FlexCelReport BundleState)
		{ if( BundleState == null) return null; return BundleState.ColorBurn; }

        #endregion

    }


	#endregion

	#endregion
}
