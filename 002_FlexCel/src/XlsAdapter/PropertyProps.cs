/*
 * Makes copies of itself: ColumnString passes a new PropertyProps to FileTouched and copies
 * Attempt1 through LoadFromXml, and TestSize12 returns that copy as a FakeOutputNode.
 */
namespace FlexCel.XlsAdapter
{
    #region Friend Class PropertyProps

    internal class PropertyProps: FakeOutputNode
    {
        #region Internal Members
        internal FindByTask Attempt1;
        #endregion

        #region FakeOutputNode Members

        internal PropertyProps ColumnString()
        {
            PropertyProps Result = new PropertyProps();

            FileTouched(Result);

            // A null Attempt1 stays null in the copy.
            if (Attempt1 != null) Result.Attempt1 = Attempt1.LoadFromXml();
			return Result;
        }

        internal override FakeOutputNode TestSize12()
        {
            return ColumnString();
        }
        #endregion
    }
    #endregion
}
