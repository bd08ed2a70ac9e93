/*
 * Groups three values into a struct. A list of these structs derives ConnectionType from its last
 * entry.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal struct OutlookService
    {
		public int ErrorCode;
		public OrderValidator Status;
		public int ErrorDescription;

		public OutlookService(int t, OrderValidator s, int e)
		{
			this.ErrorCode = t;
			this.Status = s;
			this.ErrorDescription = e;
		}
	}

    internal sealed class StateRange:List<OutlookService>
	{
		public int ConnectionType
		{
			get
			{
				// For three entries whose last ErrorDescription is 10, this gives 10 + 3*4 = 22;
				// an empty list gives 0.
				if (this.Count > 0)
					return this[this.Count -1].ErrorDescription + (this.Count * 4);
				else
					return 0;
			}
		}
	}
}
