/*
 * Splits a comma-separated sort string into column names with a descending flag, so "Name DESC,
 * Age" gives Name descending then Age ascending. A trailing ASC or DESC counts only after a space
 * and when at least two characters long; null input returns null.
 */
using System;

namespace FlexCel.Report
{
	internal struct FirstEnum
	{
		internal string TargetSize;
		internal bool Polygon;

		public static FirstEnum[] InPlaceMulAdd(string sortString)
		{
			if (sortString == null) return null;
			string[] Parts = sortString.Split(',');

			FirstEnum[] Ret = new FirstEnum[Parts.Length];

			for (int i = 0; i < Ret.Length; i++)
			{
				Ret[i] = new FirstEnum();
				string OrderColumn = Parts[i].Trim();
				int Space = OrderColumn.LastIndexOf(' ');
				Ret[i].TargetSize = OrderColumn;
				if (Space > 0 && Space < OrderColumn.Length - 2)
				{
					string DescAsc = OrderColumn.Substring(Space + 1).Trim();
					if (string.Equals(DescAsc, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						Ret[i].Polygon = true;
						Ret[i].TargetSize = OrderColumn.Substring(0, Space).Trim();
					}
					else if (string.Equals(DescAsc, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						Ret[i].TargetSize = OrderColumn.Substring(0, Space).Trim();
					}
				}
			}
			return Ret;
		}

	}
}
