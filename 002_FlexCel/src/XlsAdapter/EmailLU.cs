/*
 * Has members 1 and 2 only, so default zero names no member.
 */
namespace FlexCel.XlsAdapter
{
	internal enum EmailLU
	{
		SuspendResume = 1,
		TexCoords = 2
	}
}
