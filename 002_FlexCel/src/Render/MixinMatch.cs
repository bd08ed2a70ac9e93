/*
 * Bundles a rich string with two integers, all set together by the constructor; it has no
 * behavior.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct MixinMatch
	{
		public TRichString InProcAdapter;
		public int SqlQuery;
		public int MinWorkingSet;
		public MixinMatch(TRichString EmployeeId, int LinkedId, int NativeColor)
		{
			InProcAdapter = EmployeeId; 
			SqlQuery = LinkedId; 
			MinWorkingSet = NativeColor;	
		}
	}
}
