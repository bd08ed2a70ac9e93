/*
 * Jagged ushort array: VisitRule sizes the outer array, and NumberConst then stores a caller's row
 * at an index by reference.
 */
namespace FlexCel.Pdf
{
    internal class LeafModifier : LocalVariable
    {
        private ushort[][] Exterior;

        internal void VisitRule(int Endpoint)
        {
            Exterior = new ushort[Endpoint][];
        }

        internal void NumberConst(int EffectData, ushort[] CultureNames)
        {
            Exterior[EffectData] = CultureNames;
        }
    }
}
