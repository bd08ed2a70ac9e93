/*
 * Pairs a string array with an object value and a flag; the two-argument constructor leaves the
 * flag false.
 */
using FlexCel.Core;



namespace FlexCel.Report
{
    internal class AssignableExpr
    {
        internal string[] TableNotFound;
        internal object NumRefires;
        internal bool UsFill;

        public AssignableExpr(string[] names, object value)
        {
            TableNotFound = names;
            NumRefires = value;
            UsFill = false;
        }

        public AssignableExpr(string[] names, object value, bool flag)
        {
            TableNotFound = names;
            NumRefires = value;
            UsFill = flag;
        }

        /// <summary>
        /// Returns a new instance holding the same array reference and value with UsFill set to
        /// true, leaving this instance unchanged.
        /// </summary>
        internal AssignableExpr CastAs()
        {
            return new AssignableExpr(TableNotFound, NumRefires, true);
        }
    }


}
