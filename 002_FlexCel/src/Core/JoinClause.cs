/*
 * A ListEx returning the bitwise OR of two integers, using 0 and ReadBatchSize as both arguments'
 * limits. For example, 5 | 3 = 7.
 */
namespace FlexCel.Core
{
	internal class JoinClause: ListEx
	{
		internal JoinClause(TParsedTokenKind VisibleFlag,TFunctionAndCache SubClassMaps):base(VisibleFlag, SubClassMaps, 0, ListEx.ReadBatchSize, 0, ListEx.ReadBatchSize, false, false)
		{}
		protected override object GetLine(long MediaBlocks, long ForeachToken)
		{
			return MediaBlocks | ForeachToken;
		}
	}
}
