/*
 * Two small holders whose fields are set once by their constructors and then only read: one pairs
 * an int with a ushort, the other a bool with a TCodePoints value.
 */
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

	internal class TGlyphPosition
	{
		public readonly bool BigToolTip;
		public readonly TCodePoints BucketSize;

		public TGlyphPosition(bool FunctionBody, TCodePoints FreeElement)
		{
			BigToolTip = FunctionBody;
			BucketSize = FreeElement;
		}
	}
}
