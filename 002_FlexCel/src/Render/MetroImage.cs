/*
 * Seven sequential values numbered 0 to 6 in declaration order.
 */
namespace FlexCel.Render
{
	internal enum MetroImage
	{
		GenericAll,
		VirtualAddress,
		HTTOPRIGHT,
		DesiredSize,
		InactiveCode,
		HeightSpinner,
		ILanguage
	}
}
