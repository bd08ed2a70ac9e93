/*
 * Bundles the collections, lookups and settings used together by render code. The constructor
 * creates the empty collections and keeps the given sheet selector, font event and color. It takes
 * CommandList from the CSS information, creating an empty one when null is passed. IsSubClass and
 * InputDatabase are left null by the constructor.
 */
namespace FlexCel.Render
{
	internal class LeafVFuncOff
	{
		[FlexCel.Core.Borrower]
		internal PackerEncoding CommandList;
		internal MvxApplicable SentBytesTotal;
		internal ContentFolder LineInput;
		internal NativeMD5 Reservation;
		internal AttachedEvent NextInSEL;
		internal AwaitStatement FlagFrozen;
		internal TCssInformation NumRounds;
		internal EventReaderEof DelegateRemove;
		internal MemberKind IsSubClass;
		internal OutliningData InputDatabase;
		internal FlexCel.Core.IHtmlFontEvent NonPublic;
        internal FlexCel.Core.TUIColor OrderSeats;
		[FlexCel.Core.Borrower]
		internal TSheetSelector IsPressed;

		public LeafVFuncOff(TCssInformation NoCallback, TSheetSelector HasContent, FlexCel.Core.IHtmlFontEvent ValueIUser, FlexCel.Core.TUIColor TitleCaps)
		{
			IsPressed = HasContent;
			
			SentBytesTotal = new MvxApplicable();
			LineInput = new ContentFolder();
			Reservation = new NativeMD5();
			NextInSEL = new AttachedEvent();
			FlagFrozen = new AwaitStatement();
			NonPublic = ValueIUser;

			if (NoCallback == null) NumRounds = new TCssInformation(null, null); else NumRounds = NoCallback;
			
			// CommandList is the same PackerEncoding object the CSS information holds, not a new
			// one.
			CommandList = NumRounds.PreMaster;
			OrderSeats = TitleCaps;
			
			DelegateRemove = new EventReaderEof();
		}
	}
}
