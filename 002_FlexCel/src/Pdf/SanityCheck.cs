/*
 * Three members, implicitly numbered 0, 1 and 2 in declaration order.
 */
namespace FlexCel.Pdf
{
	internal enum SanityCheck
	{
		OrbitalIndices,
		Modules,
		TestData,
	}
}
