/*
 * Holds two strings, a custom list and an identification, as one value.
 */
namespace FlexCel.Report
{
	internal struct SpecificItem
	{
		public string CustomList;
		public string Identification;

		public SpecificItem(string customList, string identification)
		{
			Identification = identification;
			CustomList = customList;
		}
	}
}
