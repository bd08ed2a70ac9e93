/*
 * A pass-through variant of LeafMethodList: it stores the given byte array and charset, returns
 * null from TestCNoId, hands its input back unchanged from ResolveTypeOf and does nothing in
 * OpenSCManager.
 */
using System.Security.Cryptography;

#nullable disable
#pragma warning disable 1591 

namespace FlexCel.XlsAdapter
{
	internal class RecType : LeafMethodList
	{
		public RecType(byte[] SourceIds, int Charset)
			: base(false)
		{
			TypeReferences = 0;
			Implementation = 0;
			TreeNodes = Charset;
			ScrollInfo = SourceIds;
		}

		protected override byte[] TestCNoId(HashAlgorithm PublishedDate, byte[] MaxTimeToLive)
		{
			return null;
		}

		protected override byte[] ResolveTypeOf(HashAlgorithm ExplicitWidth, byte[] CaseLabels)
		{
			return CaseLabels;
		}

		public override void OpenSCManager(long HasOutModifier)
		{
		}
	}
}
