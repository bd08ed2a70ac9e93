/*
 * Holds a jagged int array and an EventStatus array, both null by default.
 */
namespace FlexCel.Pdf
{
	internal struct RestfulService
	{
		public int[][] AuthKey;
		public EventStatus[] FilterSettings;
	}
}
