/*
 * The indexer discards every write and reads 0 for any index.
 */
namespace FlexCel.Pdf
{
	internal class Configurations
	{
		public int ConferenceId;

		public int this[int IsUnpausing]
		{
			get
			{
				return 0;
			}

			set
			{
				//NoOp
			}
		}
	}
}
