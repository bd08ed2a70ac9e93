/*
 * Adds the Scanned table that the subclasses use to index the item at position 0.
 */
namespace FlexCel.Pdf

{
    internal abstract class DTOObject : GacEntry

    {

        internal EventResult Scanned;
    }

}
