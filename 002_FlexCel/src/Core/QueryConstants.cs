#if MONOTOUCH
#else
using FlexCel.Core;
#endif

namespace FlexCel.Core
{
	/// <summary>
	/// This is the left function. 
	/// </summary>
	internal sealed class QueryConstants : NestedSource
	{
		internal QueryConstants(int RequiredList, StringSeq CompensationId, AReference PageSize) : base(RequiredList, CompensationId, PageSize)
		{
		}

		internal override object TestAddGet(string IsDebugging, int BsonArray)
		{
			if (IsDebugging.Length > BsonArray) return IsDebugging.Substring(0, BsonArray);
			return IsDebugging;
		}

	}
}
