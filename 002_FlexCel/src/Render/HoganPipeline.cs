/*
 * Four-member enum with implicit values zero through three.
 */
using System.Security.Cryptography;

namespace FlexCel.Render
{
	internal enum HoganPipeline
	{
		BlockIdPrefix,
		EndLocation,
		Brtrue,
		BitsPerDigit
	}
}
