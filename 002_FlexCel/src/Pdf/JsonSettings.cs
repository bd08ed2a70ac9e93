/*
 * Pairs two unsigned ints, StateArray and SasTableName, as one value.
 */
namespace FlexCel.Pdf;

internal struct JsonSettings
{
	internal uint StateArray;

	internal uint SasTableName;

	internal JsonSettings(uint RelativePath, uint MaxSideLength)
	{
		StateArray = RelativePath;
		SasTableName = MaxSideLength;
	}
}
