using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Pairs an TPictureStoreRecord with a TailWriter; both are stored as given, without copying.
    /// </summary>
    internal class InsertedBlock
	{
        [Borrower]
        public TPictureStoreRecord CheckGreen;
        [Borrower]
        public TailWriter NextMsgId;

        public InsertedBlock(TPictureStoreRecord CamelCased, TailWriter AssemblyId)
        {
            CheckGreen = CamelCased;
            NextMsgId = AssemblyId;
        }
    }
}
