/*
 * Immutable value holding a byte array and six doubles. The two-argument constructor sets only
 * AfterTaskAdded and leaves the other doubles at zero. KeyVals adds AfterTaskAdded and WordLeft,
 * and Minimum adds FilinfSize and ReadAloud.
 */
namespace FlexCel.Pdf
{
	internal struct TPlacedGlyphs
	{
		
		public readonly byte[] BReserved;
		
		public readonly double RsaSha1;
		public readonly double Register;
		public readonly double AfterTaskAdded;

		public readonly double WordLeft;
		public readonly double FilinfSize;
		public readonly double ReadAloud;

		public TPlacedGlyphs(byte[] OpenCount, double Tomorrow)
		{

			BReserved = OpenCount;
			
			RsaSha1 = 0;
			Register = 0;
			AfterTaskAdded =  Tomorrow;

			WordLeft = 0;
			FilinfSize = 0;
			ReadAloud = 0;
		}

		public TPlacedGlyphs(byte[] ColorOutLow, double StringProperty, double PublishedDate, double CreditCard, double CanDragDrop, double ItemLayouts, double ActionMethod)
		{
			BReserved = ColorOutLow;
			RsaSha1 = StringProperty;
			Register = PublishedDate;
			AfterTaskAdded = CreditCard;
			WordLeft = CanDragDrop;
			FilinfSize = ItemLayouts;
			ReadAloud = ActionMethod;
		}

		public double KeyVals
		{
			// With the two-argument constructor WordLeft is 0, so this equals Tomorrow. For
			// example, 12.5 gives 12.5.
			get	{return AfterTaskAdded + WordLeft;}
		}
		public double Minimum
		{
			get	{return FilinfSize + ReadAloud;}
		}
	}
}
