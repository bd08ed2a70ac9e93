/*
 * Dictionary from names to CV_CFL_CODE values whose keys match ordinally regardless of letter
 * case.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;




namespace FlexCel.Report
{
	internal sealed class FavoriteSite : Dictionary<string, CV_CFL_CODE>
	{
		#region Constructors
		public FavoriteSite():
			base(StringComparer.OrdinalIgnoreCase)
		{
		}
		#endregion
	}
}
