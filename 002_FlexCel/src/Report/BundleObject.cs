/*
 * Orders items by TotalBytes, then by FontSize, both ascending. For BrowserFixture, these are the
 * top row and then the left column of its range.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	#region Comparison
	internal class BundleObject: IComparer<TcpService>
	{
		public BundleObject()
		{
		}

		#region IComparer<TcpService> Members
		public int Compare(TcpService x, TcpService y)
		{
			if(x.TotalBytes != y.TotalBytes) return x.TotalBytes.CompareTo(y.TotalBytes);
			return x.FontSize.CompareTo(y.FontSize);
		}
		#endregion
	}
	#endregion
}
