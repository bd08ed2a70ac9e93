/*
 * Pairs a ResolveResult with an optional ParserService, and compares and hashes by both.
 * StopFetcher builds a new chunk with each part transformed by the given WithSym32.
 */
namespace FlexCel.Core
{
	internal class FileChunk
	{
		internal ResolveResult FormatterCtor;
		internal ParserService TaskContentML;
		public override bool Equals(object OAuthTokens)
		{
			FileChunk s = OAuthTokens as FileChunk;
			if (s == null) return false;

			if (!Equals(FormatterCtor, s.FormatterCtor)) return false;
			if (!Equals(TaskContentML, s.TaskContentML)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return PaymentItem.TestAsDateTime(new object[] {FormatterCtor, TaskContentML});
		}
		
        internal FileChunk StopFetcher(WithSym32 LowestSeqNo)
		{
			FileChunk ret = new FileChunk();
			ret.FormatterCtor = FormatterCtor.ParameterNames(LowestSeqNo);
			// A null TaskContentML stays null in the copy, while FormatterCtor is always
			// transformed.
			if (this.TaskContentML != null)
			{
				ret.TaskContentML = TaskContentML.Transparent(LowestSeqNo);
			}
			return ret;
		}
	}
}
