namespace FlexCel.Pdf
{
	internal class LeafList
	{
		public readonly int Projector;
		public readonly ushort ConstantValue;
		public LeafList(int ListItem, ushort AllocateSeqBlock)
		{
			Projector=ListItem;
			ConstantValue=AllocateSeqBlock;
		}
	}

	internal class MultiPointData
	{
		public readonly bool BigToolTip;
		public readonly TimeReporter BucketSize;

		public MultiPointData(bool FunctionBody, TimeReporter FreeElement)
		{
			BigToolTip = FunctionBody;
			BucketSize = FreeElement;
		}
	}
}
