/*
 * Orders blocks so that nulls come first, then by row (TextBox), then by column (SetType).
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class Flags32 : IComparer<TenantType>
	{

		public int Compare(TenantType x, TenantType y)
		{
			if (x == null)
			{
				if (y == null)
				{
					return 0;
				}
				return -1;
			}

			if (y == null)
			{
				return 1;
			}

			if (x.TextBox != y.TextBox)
			{
				return x.TextBox.CompareTo(y.TextBox);
			}

			return x.SetType.CompareTo(y.SetType);
		}
	}
}
