/*
 * Plain data holder with three integer fields, two TRecalcCounter references and one object, and
 * no logic.
 */
namespace FlexCel.XlsAdapter
{
    internal class TypePair
    {
        internal int SkillModeAuth;
        internal int Softness;
        internal int AppFunc;
        internal TRecalcCounter MappingOrder;
        internal TRecalcCounter KeySelector;
        internal object HresizeCursor;
    }
}
