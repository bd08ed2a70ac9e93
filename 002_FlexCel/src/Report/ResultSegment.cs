using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Flags indexed by number. Missing entries are false.
	/// </summary>
	internal class ResultSegment : Dictionary<int, bool>
	{
		public new bool this[int index] 
		{
			get 
			{
				bool ret; 
				// A missing index reads as false instead of throwing KeyNotFoundException.
				if (!TryGetValue(index, out ret)) return false; else return ret;
			}
			set
			{
				// Setting false stores an entry; it does not remove the key.
				base[index] = value;
			}
		}
	}
}
