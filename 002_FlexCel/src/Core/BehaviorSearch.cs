/*
 * Bundles a string, an arbitrary object and an integer into one record filled by the constructor.
 */
#pragma warning disable 1591

namespace FlexCel.Core
{
	#region ClassInfo
	internal class BehaviorSearch
	{
		internal string ParameterType;
		internal object OrderBys;
		internal int Constrained;
		internal BehaviorSearch(string MaskStream, object Length, int RowIndex)
		{
			ParameterType = MaskStream;
			OrderBys = Length;
			Constrained = RowIndex;
		}
	}
	#endregion
}
