namespace FlexCel.Pdf
{
	internal struct TAttachmentName
	{
		public readonly byte[] NameBytes;
		public readonly string Name;
		
		public TAttachmentName(byte[] nameBytes, string name)
		{
			NameBytes = nameBytes;
			Name = name;
		}


		public byte[] PdfString
		{
			get
			{
				// The stored bytes are written as a PDF string on each access and not cached.
				return PdfWriter.LiteralString(NameBytes);
			}
		}
	}
}
