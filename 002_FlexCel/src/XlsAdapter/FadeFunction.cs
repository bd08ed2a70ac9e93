/*
 * Holds two string constants naming encrypted package and encryption info entries.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class FadeFunction
	{
		internal const string CommentTags = "EncryptedPackage";
		internal const string CorPublish = "EncryptionInfo";
	}
}
