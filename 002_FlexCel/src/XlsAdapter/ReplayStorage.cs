/*
 * Keeps the constructor's values: four fill the SourceWithList that AtLeastOne returns,
 * CallbackPath is what TestAddressOf returns instead of null, and the MemberCache goes to
 * CachedResource.
 */
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	internal class ReplayStorage : CachedResource
	{
		private readonly SourceWithList SegmentChunks;

		private readonly string Sending;

		internal ReplayStorage(MemberCache MojePrezime, string VerifiedEmail, string SubProp, string LogOnProvider, TXlsxAttribute[] ClientName, string CallbackPath)
			: base(MojePrezime)
		{
			SegmentChunks.GetByOID = VerifiedEmail;
			SegmentChunks.DeclSecurity = SubProp;
			SegmentChunks.BuildContent = LogOnProvider;
			SegmentChunks.FOREACH = ClientName;
			Sending = CallbackPath;
		}

		internal override SourceWithList AtLeastOne()
		{
			return SegmentChunks;
		}

		internal override string TestAddressOf()
		{
			return Sending;
		}
	}
}
