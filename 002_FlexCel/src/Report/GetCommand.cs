/*
 * Append-only list of RegularTimeout entries. FolderExists adds an entry, IsProcessing gives the
 * count, and the indexer reads by zero-based position.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class GetCommand
	{
		#region Fields
		List<RegularTimeout> nData;
		#endregion
	
		#region Constructors
		internal GetCommand()
		{
			nData = new List<RegularTimeout>();
		}
		#endregion
		
		#region Internal Methods
		internal void FolderExists(RegularTimeout ServiceTypes)
		{
			nData.Add(ServiceTypes);
		}

		internal int IsProcessing
		{
			get {return nData.Count;}
		}

		internal RegularTimeout this[int Checkpoint]
		{
			get {return nData[Checkpoint];}
		}
		#endregion
	}
}
