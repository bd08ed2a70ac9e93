/*
 * Orders items by Bootstrapper and then by IsInt32, with null before any item; for ConstantCast
 * these are the widened Top and Left.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class MongoUrl : IComparer<MefHelper>
	{
		#region IComparer<MefHelper> Members

		public int Compare(MefHelper i1, MefHelper i2)
		{
			if (i1 == null)
			{
				if (i2 == null) return 0;
				return -1;
			}
			if (i2 == null) return 1;

			if (i1.Bootstrapper != i2.Bootstrapper) return i1.Bootstrapper.CompareTo(i2.Bootstrapper);
			return i1.IsInt32.CompareTo(i2.IsInt32);
		}

		#endregion
	}
}
