/*
 * Same scheme for TwoSettings keys: ResolveSizeOf drops the key, then maps it to the first equal
 * item outside the excluded index, if any.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class PdbWriter : Dictionary<TwoSettings, int>
	{
		internal void ResolveSizeOf(TwoSettings QueryProtocol, CV_PMFR32_NVMA EndPointIndex, int LoginValidator)
		{
			Remove(QueryProtocol);
			for (int i = 0; i < EndPointIndex.RestCMD; i = checked(i + 1))
			{
				if (LoginValidator != i && EndPointIndex[i].Equals(QueryProtocol))
				{
					this[EndPointIndex[i]] = i;
					break;
				}
			}
		}
	}
}
