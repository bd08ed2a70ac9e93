/*
 * Writes one DocMDP entry that refers to an id taken once from the CatchClause's TestMin and
 * cached in ErrorText. A negative IsGuid skips all output.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class MemberLookup: AQueryClause
	{
		internal void UploadStreams(ComponentDTO LastChild, CatchClause SomeField2, int IsGuid)
		{
			if (BindSkip(LastChild, SomeField2, IsGuid) < 0) return;
			if (IsGuid < 0) return;

			//generate DocMDP dictionary
			GeneralDTO.Test0x0x0(SomeField2, LastChild, ErrorText);
			AQueryClause.RegisterLocal(LastChild);
			AQueryClause.IntersectWith(LastChild, TPdfToken.DocMDPName, GeneralDTO.GetKeyNames(IsGuid));
			AQueryClause.FindMembers(LastChild);

			GeneralDTO.CreatePointer(LastChild);
		}

		int ErrorText = -1;
		internal int BindSkip(ComponentDTO Int32Null, CatchClause Downloadurl, int JoinExpression)
		{
			if (JoinExpression < 0) return -1;
			// The id is fetched only on the first call with a non-negative argument, and later
			// calls reuse the cached value.
			if (ErrorText < 0)
			{
				ErrorText = Downloadurl.TestMin();
			}
			return ErrorText;
		}
	}
}
