/*
 * Base for converters that turn an input item into a table index through AuthRequest.
 */
namespace FlexCel.Pdf
{
	internal abstract class Asserts: DualConverter
	{
		internal SetupFixture AuthRequest;
    }
}
