/*
 * Holds a list of FileInfoHelper entries. GetLocalName returns a copy with the same capacity and
 * each entry, which must be non-null, duplicated in order through PlusRegister1.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class IndexerSpec
	{
		internal List<FileInfoHelper> SeatTypes = new List<FileInfoHelper>();

		public IndexerSpec()
		{}

		internal IndexerSpec GetLocalName()
		{
            IndexerSpec NewObj = new IndexerSpec();
            NewObj.SeatTypes.Capacity = SeatTypes.Capacity;
            for (int i = 0; i < SeatTypes.Count; i++)
            {
                NewObj.SeatTypes.Add(SeatTypes [i].PlusRegister1());
            }
			return NewObj;
		}
	}
}
