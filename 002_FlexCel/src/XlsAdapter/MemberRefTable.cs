/*
 * Orders DockGroup points by AllMappers index, placing null entries before any non-null entry and
 * treating two nulls as equal.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	class MemberRefTable: IComparer<DockGroup>
    	{


			#region IComparer<DockGroup> Members

    		public int Compare(DockGroup x, DockGroup y)
    		{
				if (x == null)
				{
					if (y == null) return 0;
					return -1;
				}
				if (y == null) return 1;
    			return x.AllMappers.CompareTo(y.AllMappers);
    		}
    		#endregion
    	}
}
