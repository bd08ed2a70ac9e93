/*
 * Pairs an integer index with a case-insensitive name-to-cell-value map.
 */
namespace FlexCel.Report
{
	internal class CInt32Id
	{
		internal int IsScavenged;
		internal BindingProxy OutIdx;


		internal CInt32Id(int index, BindingProxy values)
		{
			IsScavenged = index;
			OutIdx = values;
		}
	}
}
