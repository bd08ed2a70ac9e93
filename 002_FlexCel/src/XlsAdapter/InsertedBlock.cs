using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Pairs an EditingMode with a TailWriter; both are stored as given, without copying.
    /// </summary>
    internal class InsertedBlock
	{
        [Borrower]
        public EditingMode CheckGreen;
        [Borrower]
        public TailWriter NextMsgId;

        public InsertedBlock(EditingMode CamelCased, TailWriter AssemblyId)
        {
            CheckGreen = CamelCased;
            NextMsgId = AssemblyId;
        }
    }
}
