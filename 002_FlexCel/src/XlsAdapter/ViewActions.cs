/*
 * Exposes one value, ImportPaths, read through Calculate at offset 0.
 */
namespace FlexCel.XlsAdapter
{
	internal class ViewActions: FeedElement
	{
		internal ViewActions(int primaryId2, byte[] boardAndPhotoMatched, TFormulaChain superPriorityGroup): base(primaryId2, boardAndPhotoMatched, superPriorityGroup)
		{

		}

		internal int ImportPaths
		{
			get
			{
				return Calculate(0);
			}
		}
	}
}
