/*
 * Holds a four-byte data block on a ComboBoxWidget, with one value at byte offset 0 and another at
 * offset 2 that is clamped to 0 through FlxConsts.MaxRowHeight, and writes them out in
 * ResetContext.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region WriterNode
	internal class WriterNode: ComboBoxWidget
	{
		internal WriterNode(int PrefixText, byte[] ImportFromFile, OptionValue DefaultTitle)
			: base(PrefixText,ImportFromFile, DefaultTitle)
		{
		}

		/// <summary>
		/// The default form uses 549 with four zeroed bytes and sets the value at offset 2 to 0xff.
		/// </summary>
		internal WriterNode() : base(549, new byte[4], null)
		{
			UseXmlEncoding = 0xff;
		}

		internal int UseXmlEncoding
		{
			get { return RenderZoomIn(2); }
			set
			{
				if (value < 0) 
					VerifyFormat(2, 0);
				else if (value > FlxConsts.MaxRowHeight) 
					VerifyFormat(2, FlxConsts.MaxRowHeight);
				else 
					VerifyFormat(2, value);
			}
		}
		
		internal int CanThrow
		{
			get { return RenderZoomIn(0); }
			set {VerifyFormat(0, value);}
		}

		internal override void ResetContext(BlobHeapBuffer QueryTimeout, int QuotedValue, MyArray RatingCount)
		{
			base.ResetContext(QueryTimeout,QuotedValue,RatingCount);
			QueryTimeout.IntValueConst(37);
			// The bit with mask 2 in the first byte is written as a single 1 or 0, followed by the
			// two bytes from offset 2.
			if ((ConsumerId[0] & 2) != 0)
				QueryTimeout.ResetBatch(1);
			else
				QueryTimeout.ResetBatch(0);
			
			QueryTimeout.SplitFullName(ConsumerId, 2, 2);
		}
	}
	#endregion
}
