/*
 * Find-or-add lists: each lookup returns the position of the first entry matching the arguments,
 * appending a new entry when none matches.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TSheetRangeReferenceList: List<OrderSeat>
    {

        internal int DoPurge( int first, int second)
        {
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].GetTypeKind(first, second)) return i;
			}

			// The new entry goes last, so its index is Count - 1.
			this.Add(new NewExpr(first, second));
			return this.Count - 1;
        }
        internal int ApplyRules(string first, string second, string third)
        {
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].ClusterCheckIn(first, second, third)) return i;
			}

			this.Add(new RegRel32(first, second, third));
			return this.Count - 1;
        }






    }
}
