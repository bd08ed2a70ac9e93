/*
 * LocalVariable subclass that adds one public Tokens field, PARAMS.
 */
namespace FlexCel.Pdf
{
    internal class ChunkHeader : LocalVariable
    {
        public Tokens PARAMS;
    }
}
