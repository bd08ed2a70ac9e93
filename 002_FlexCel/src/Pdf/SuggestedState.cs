/*
 * Maps a code to an index through sorted ranges. Each entry holds a first code, a last code and
 * the index of the first code.
 */
using System;

namespace FlexCel.Pdf
{
	internal class SuggestedState: CaseClause
	{
		BsonDefaults[] NotReady;
		public void BatchInsertAPM(int AddDupTask) {NotReady = new BsonDefaults[AddDupTask];}
		public override int GetRVA(ushort GlobalId)
		{
			BsonDefaults rb = new BsonDefaults(GlobalId, GlobalId, 0);
			int p = Array.BinarySearch(NotReady, rb, IsPixel.ChildBody);
			if (p < 0) return -1;
			// For example, with range 10..20 and base 100, code 13 gives 103. A code in no range
			// returns -1.
			return NotReady[p].StartCol + (GlobalId - NotReady[p].XmlFileName);
		}
		internal void IsReplica(int Tenant, ushort ResultType, ushort SequencePoint, ushort ExtentCount) {NotReady[Tenant] = new BsonDefaults(ResultType, SequencePoint, ExtentCount);}
	}
}
