/*
 * Gives derived records a boolean kept at offset 0 of their data, so subclasses need only
 * constructors.
 */
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Base for records that hold a single on/off value.
    /// </summary>
    internal class CustomProfile1 : ToplevelBlock
    {
        internal CustomProfile1(int Orderings, byte[] ForToken, TFormulaChain ChangeSets)
            : base(Orderings, ForToken, ChangeSets)
        {
        }

        internal bool IncludeFiles
        {
            // True only when the stored value is exactly 1, so any other nonzero value reads as
            // false; the setter writes 1 or 0.
            get { return Calculate(0) == 1; }
            set 
            {
                if (value)
                    TestFloat(0, 1);
                else
                    TestFloat(0, 0);
            }
        }
    }
}
