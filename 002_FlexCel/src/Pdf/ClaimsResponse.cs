/*
 * Keeps one public integer, while its indexer returns 0 for any index and discards every
 * assignment.
 */
namespace FlexCel.Pdf
{
	internal class ClaimsResponse
	{
		public int UnsafeScope;
		public int this[int optionsIndex]
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}
	}
}
