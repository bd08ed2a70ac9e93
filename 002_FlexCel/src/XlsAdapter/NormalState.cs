/*
 * Pairs a DirtyFlagMap with a Palette and forwards each call unchanged. TestBlueInfo goes to the
 * Palette's InSearch2, and every other method goes to a DirtyFlagMap method, returning its result
 * where it has one. It holds no state beyond the two references given to the constructor, which
 * are used as given.
 */
namespace FlexCel.XlsAdapter
{
    internal class NormalState : BadJob1
    {
        internal DirtyFlagMap MyBase;
        internal Palette NthdayOfWeek;

        internal NormalState(DirtyFlagMap familyBase, Palette yValuesType)
        {
            this.MyBase = familyBase;
            this.NthdayOfWeek = yValuesType;
        }

        internal void GetMaxOf()
        {
            MyBase.WriteString();
        }

        internal void SplitAfter(int selectedImage, int startIndex, AdHocHandler cells)
        {
            MyBase.TestSetTwice(selectedImage, startIndex, cells);
        }

        internal void RaiseClosed(FlexCel.Core.TXlsCellRange tipCellRange, int updateSelectionLength, int cellLabelLength, AdHocHandler cells)
        {
            MyBase.TestDeleteAll(tipCellRange, updateSelectionLength, cellLabelLength, cells);
        }

        internal void SetShowDiskLoc(FlexCel.Core.TXlsCellRange selCellRange, int unselectedImage, int arrowWidth, AdHocHandler refTrans)
        {
            MyBase.DrawImageTop(selCellRange, unselectedImage, arrowWidth, refTrans);
        }

        internal void IsToken(AdHocHandler destTransformation)
        {
            MyBase.EnumEvents(destTransformation);
        }

        internal bool TestDateTime()
        {
            return MyBase.MvxWrap();
        }

        internal void NoPrefix(BsonDouble rec)
        {
            MyBase.PathsEqual(rec);
        }

        internal void TestBlueInfo()
        {
            NthdayOfWeek.InSearch2();
        }
    }
}
