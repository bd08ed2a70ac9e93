/*
 * MarkType copies through the base, then, if data holds two different non-null MongoIndex values,
 * converts the value at offset 0 to a string with the first and back to a number with the second,
 * storing it in the copy.
 */
namespace FlexCel.XlsAdapter
{
	internal class NullStatement: FeedElement
	{
		internal NullStatement(int aBool, byte[] tMap, TFormulaChain nameOrValue): base (aBool, tMap, nameOrValue)
		{
		}

		internal int ExplicitThis
		{
			get
			{
				return Calculate(0);
			}
		}

		internal override SetUpFixture MarkType(CachedMethods uri, HorzJoinRec data)
		{
			NullStatement nCellStyle = (NullStatement)base.MarkType(uri, data);

			MongoIndex fmt = data.AppDomains;
			MongoIndex destfmt = data.UpperCase;

			if (fmt != destfmt && fmt != null && destfmt != null)
			{
				string ff = fmt.ReaderId.OnClosing(Calculate(0));
				nCellStyle.TestFloat(0, destfmt.ReaderId.GetEndToken(ff));
			}

			return nCellStyle;
		}


	}
}
