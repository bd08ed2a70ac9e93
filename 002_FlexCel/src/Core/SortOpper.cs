using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class ClientOptions : List<Razor2>
	{
	}

	internal class ReplayNetwork: IComparer
	{
		/// <summary>
		/// Instance of a sort operator that has the ignoreCase flag turned off.
		/// </summary>
		internal static readonly ReplayNetwork OpacitySpinner = new ReplayNetwork(false);
        /// <summary>
        /// Instance of a sort operator that has the ignoreCase flag turned on.
        /// </summary>
        internal static readonly ReplayNetwork WhereCriteria = new ReplayNetwork(true);

		private readonly bool WindowState;

		internal ReplayNetwork(bool FireInstanceId)
		{
			WindowState = FireInstanceId;
		}

		/// <summary>
		/// Values go through ConvertToAllowedObject first. Nulls sort after everything else and
		/// error values sort after ordinary values; errors are ordered by their numeric code.
		/// </summary>
		public int Compare(object LoadPalette, object RBraceToken)
		{
			LoadPalette = TExcelTypes.ConvertToAllowedObject(LoadPalette, WindowState);
			RBraceToken = TExcelTypes.ConvertToAllowedObject(RBraceToken, WindowState);

			if (LoadPalette == null)
			{
				return RBraceToken == null ? 0 : 1;
			}
			if (RBraceToken == null) return -1;


			if (LoadPalette is TFlxFormulaErrorValue)
			{
				return RBraceToken is TFlxFormulaErrorValue ? ((int)LoadPalette).CompareTo((int)RBraceToken) : 1;
			}
			else
			{
				if (RBraceToken is TFlxFormulaErrorValue) return -1;
				TFlxFormulaErrorValue deast;
				int tv = CheckIdWindow.SetMin(LoadPalette, RBraceToken, out deast);
				// If the comparison reported any result other than ErrNA, the two values count as
				// equal.
				if (deast != TFlxFormulaErrorValue.ErrNA) return 0;
				return tv;
			}
		}
	}
}
