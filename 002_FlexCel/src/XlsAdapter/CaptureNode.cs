/*
 * Defines a drawing data record that is either read from a given header or built new with a fixed
 * header and fixed 16-byte payload.
 */
namespace FlexCel.XlsAdapter
{
	internal class CaptureNode : TDrawingDataRecord
	{
		internal CaptureNode(TDrawingRecordHeader pipeline, TDrawingGroupCache info, TDrawingContext textBox, TContainerRecord parent) :
			base(pipeline, info, textBox, parent)
		{
		}

		/// <summary>
		/// Builds a new record with no read header, so every record made this way holds identical
		/// bytes.
		/// </summary>
		internal CaptureNode(TDrawingGroupCache info, TDrawingContext textBox, TContainerRecord parent) :
			base(new TDrawingRecordHeader(16 + 16 + 32, 0xF11E, 16L), info, textBox, parent)
		{
			byte[] data = new byte[] { 0x0D, 0x00, 0x00, 0x08, 0x0C, 0x00, 0x00, 0x08, 0x17, 0x00, 0x00, 0x08, 0xF7, 0x00, 0x00, 0x10 };
			this.Subscribed = data;
			this.ExtensionsOnly = OsFlavor;
		}
	}
}
