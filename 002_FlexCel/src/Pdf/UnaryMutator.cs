/*
 * Associate is implicitly 0; the remaining three are set explicitly to 1 through 3.
 */
using System.Security.Cryptography;


namespace FlexCel.Pdf
{
	internal enum UnaryMutator
	{
		Associate,
		NoDuration = 1,
		ExtensionType = 2,
		FirstToSecond = 3,
	}
}
