/*
 * A MisfireExample that always sets EmailTextBox to MvxReference.NoOverwrite. EmptyBlob builds a
 * fresh instance with a null array and passes it to RecordLogging with the given MatchName.
 */
namespace FlexCel.Core
{
    internal class CecilPdbAddin: MisfireExample
    {
        #region private
        internal CecilPdbAddin(FakeConsumer[] LabelIndent)
            : base(LabelIndent)
        {
            EmailTextBox = MvxReference.NoOverwrite;
        }
        #endregion
        #region Overrides

        public override BlobType EmptyBlob(MatchName OwnerEmail)
        {
            return RecordLogging(new CecilPdbAddin(null), OwnerEmail);
        }

        #endregion
    }

}
