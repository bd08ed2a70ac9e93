/*
 * Record exposing two long values, read through ParseLong at offsets 0 and 4.
 */
namespace FlexCel.XlsAdapter
{
	internal class HelpBuilder: FeedElement
	{
		internal HelpBuilder(int aBool, byte[] tMap, TFormulaChain nameOrValue): base (aBool, tMap, nameOrValue)
		{

		}
		internal long SubjectFormat
		{
			get
			{
				return ParseLong(0);
			}
		}
		internal long EllipseOffset
		{
			get
			{
				return ParseLong(4);
			}
		}

	}
}
