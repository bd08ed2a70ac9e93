/*
 * Factory has a public SetKW field and an indexer that reads 0 for every ID and discards any value
 * set through it.
 */
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class Factory
	{
		#region Variables
		#endregion

		#region Properties

    public int SetKW;

			public int this[int ID]
			{
				get
				{
					return 0;
				}
				set
				{
				}
			}
		#endregion

		#region Constructors
		public Factory()
		{
		}
		#endregion
	}
}
