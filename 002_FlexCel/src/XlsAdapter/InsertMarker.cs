/*
 * Writes one output item through a stored PlainStylizer: a supplied Shortie writes it from the
 * stylizer and ProdTypeB, and otherwise a fixed four-byte block is written directly.
 */
namespace FlexCel.XlsAdapter
{
	internal class InsertMarker
    {
		static readonly byte[] Data = new byte[] { 0x01, 0, 0x01, 0 };
		private readonly PlainStylizer MaskName;
		private readonly ProdTypeB WidgetMaximum;

		internal InsertMarker(PlainStylizer lastAttribute, ProdTypeB attribute8)
		{
			MaskName = lastAttribute;
			WidgetMaximum = attribute8;
		}

		internal void Passivate(Shortie alternate)
		{
			if (alternate != null)
			{
				alternate.GetIdAsync(MaskName, WidgetMaximum, 0);
				return;
			}
			// Called with 140 and Data's length, so the declared length always matches the bytes
			// written on the next line.
			MaskName.InitAttributes(140, checked((ushort)Data.Length));
			MaskName.GetLastLine2(Data, Data.Length);
		}

		/// <summary>
		/// Unlike Passivate, nothing is written when showReport is null.
		/// </summary>
		internal void SetFloatMode(Shortie showReport)
		{
			if (showReport != null)
			{
				showReport.GetIdAsync(MaskName, WidgetMaximum, 0);
			}
		}
	}
}
