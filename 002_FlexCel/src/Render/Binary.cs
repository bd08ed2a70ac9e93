/*
 * Gathers objects and values into one object, each set once by the constructor: the three
 * rectangles, workbook, chart, option array and other references are stored as given.
 */
namespace FlexCel.Render
{
	internal class Binary
	{
		[FlexCel.Core.Borrower]
		protected FlexCel.Core.ExcelFile ContrastEffect;
		[FlexCel.Core.Borrower]
        protected FlexCel.Core.SeatQuantity HmacSha256;
		[FlexCel.Core.Borrower]
        internal FlexCel.Core.ExcelChart MappingSource;

		internal FlexCel.Core.TUIRectangle LogToConsole;
		internal FlexCel.Core.TUIRectangle FnDo13;
		internal FlexCel.Core.TUIRectangle Editing;

		[FlexCel.Core.Borrower]
		protected LoggedEndpoint MaximumAge;

		internal FlexCel.Core.TChartOptions[] LargeHeapSize;

		[FlexCel.Core.Borrower]
		protected FlexCel.Core.BigDecimalOps Regions;

		protected double Field100;
		protected EventType HscalespinRed;
		protected readonly bool YyCheck;

		internal Binary(LoggedEndpoint Transition, FlexCel.Core.ExcelFile ShouldValidate, FlexCel.Core.SeatQuantity TheInt1, FlexCel.Core.ExcelChart EmailSubject, FlexCel.Core.TUIRectangle AutoSelect,
			FlexCel.Core.TUIRectangle ConnectionPool, FlexCel.Core.TUIRectangle Commands, FlexCel.Core.BigDecimalOps DocumentHeight, double PrimaryMail, FlexCel.Core.TChartOptions[] IsReference, bool AbsolutePath,
			bool WebSiteName)
		{
			MaximumAge = Transition;
			HmacSha256 = TheInt1;
			MappingSource = EmailSubject;

			LogToConsole = AutoSelect;
			FnDo13 = ConnectionPool;
			Editing = Commands;

			ContrastEffect = ShouldValidate;
			Regions = DocumentHeight;
			Field100 = PrimaryMail;
			LargeHeapSize = IsReference;
			// The same double feeds both Field100 and this EventType, so the two start in step;
			// AbsolutePath is kept only inside the EventType, not in a field of its own.
			HscalespinRed = new EventType(PrimaryMail, AbsolutePath);
			YyCheck = WebSiteName;
		}

	}
	  
}
