/*
 * Inserts a horizontal page break at row TypeProperty + 1 + OtherValue when the output has a
 * sheet, and then runs the base step.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal sealed class TokenReader: BrushSorter
    {
        #region Private Methods
        internal TokenReader(string PostRequest, TOneCellValue SocketTimeout) : base(PostRequest, TValueType.HPageBreak, -1)
        {
        }
        #endregion

        #region Overrides
        protected override void ExpandCapacity(int TypeProperty, int CanToggle, int OtherValue, int FriendlyDate, RootDest TagSet)
        {
            if (TagSet.ExactArity != null)
            {
                TagSet.ExactArity.InsertHPageBreak(TypeProperty + 1 + OtherValue, true);
            }

            base.ExpandCapacity(TypeProperty, CanToggle, OtherValue, FriendlyDate, TagSet);
        }
        #endregion
    }
}
