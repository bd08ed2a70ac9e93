/*
 * Certificate is implicitly 0; the rest are set explicitly to 1 through 4.
 */
namespace FlexCel.Render
{
	internal enum AstBuilder
	{
		Certificate,
		LineComment = 1,
		Aspect43 = 2,
		Entity = 3,
		LeaseIdMissing = 4,
	}
}
