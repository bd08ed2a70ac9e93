/*
 * Classifies a code through LeftShiftRole.Replace1 and answers yes/no questions about it; with no
 * LeftShiftRole every answer is false.
 */
namespace FlexCel.Pdf
{
    internal class NewLineFinder
    {
        public OptsHelper LeftShiftRole;

        /// <summary>
        /// TypeDef, NButton and STACKALLOC test bit values 2, 4 and 8 of IsSealed; every other
        /// class gives false.
        /// </summary>
        public bool GetIndent(ushort Endtime, ushort IsSealed)
        {
            if (LeftShiftRole == null) return false;
            switch((LeafDefArg)LeftShiftRole.Replace1(Endtime))
            {
                case LeafDefArg.SampleData:
                    return false;
                case LeafDefArg.TypeDef:
                    return ((IsSealed & 2) != 0);
                case LeafDefArg.NButton:
                    return ((IsSealed & 4) != 0);
                case LeafDefArg.STACKALLOC:
                    return ((IsSealed & 8) != 0);
                case LeafDefArg.WithEvents:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// True only when the class is Node.
        /// </summary>
        internal bool ParseDocument(ushort ActiveDocument)
        {
            if (LeftShiftRole == null) return false;
            return (int)LeftShiftRole.Replace1(ActiveDocument) == (int)LeafDefArg.Node;
        }
    }
}
