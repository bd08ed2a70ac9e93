/*
 * Adds nothing to CommandBinder; its constructor forwards all three arguments to the base
 * constructor.
 */
namespace FlexCel.XlsAdapter
{
	internal class CSharpAmbience : CommandBinder
	{
		internal CSharpAmbience(int TypeParents, byte[] Slots, MongoGridFS Options)
			: base(TypeParents, Slots, Options)
		{
		}
	}
}
