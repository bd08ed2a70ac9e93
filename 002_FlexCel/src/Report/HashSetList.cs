using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	///<summary>
	///Represents a dictionary of PreludeScript objects keyed by integers.
	///</summary>
	internal class HashSetList : Dictionary<int, PreludeScript> , IDisposable
	{
		public PreludeScript this[int TrackingNumber]
		{
			get
			{
				PreludeScript Result;
				// A missing key reads as null instead of throwing, unlike the base dictionary.
				return TryGetValue(TrackingNumber, out Result) ? Result : null;
			}
			set 
			{
                base[TrackingNumber] = value;
			} 
		}
		
		#region IDisposable Members
		
		///<summary>
		/// Releases the resources used by the dictionary.
		///</summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
