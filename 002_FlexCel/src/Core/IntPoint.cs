/*
 * A value type grouping two integers and a FeatureData reference; FooConnection reads
 * OrderOfLoading from the last entry.
 */
namespace FlexCel.Core
{
	internal struct IntPoint
	{
		public int StateField;
		public FeatureData Publisher;
		public int OrderOfLoading;

		public IntPoint(int CloseAll, FeatureData VariableType, int IsTopLevel)
		{
			StateField = CloseAll; Publisher = VariableType; OrderOfLoading = IsTopLevel;
		}
	}
}
