/*
 * An abstract base that holds collaborators passed in by a subclass constructor, plus hooks that
 * subclasses override. LogToConsole is always created fresh, while the other readonly fields take
 * the caller's objects. The virtual members default to doing nothing or to returning true, except
 * ShouldEndWith, which reports an internal error.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal abstract class ParseException
	{
		[Borrower]

		internal readonly OtherDest LogToConsole;
		[Borrower]

		internal readonly DeletesEntity UnaryPlus;
		[Borrower]

		internal readonly IFlexCelFontList ManagedMask;
		internal readonly FakeLogger First;
		/// <summary>
		/// These two mutable fields are not set by the constructor, so they start at zero.
		/// </summary>
		internal uint NormMultipler;
		internal int DumpStatistics;
		internal readonly TXlsBiffVersion WidthPattern;
		[Borrower]

		protected readonly CanvasRenderer SparseKey;
		[Borrower]

		internal readonly IndexMap WindowsCE;
	
		[Borrower]

		internal readonly Richstatus LogEnabled;
		[Borrower]

		internal readonly EmailAdapter AssemblyInfo;
		[Borrower]

		internal readonly AddressTwo EndOfInput;

		internal abstract void LoadVimRc1(PUTAttribute CorDebug, bool RequestedBy);

		internal abstract void Invalidate(LeafCmplx128 IsDefType, ref int IsFromFile);

		internal abstract void LoggerTest();

		internal abstract void ReplyUpdated();
		public abstract ReaderChain Attendees
		{
			get;
		}

		internal abstract ItemsSample BeforeAfter(PUTAttribute AXFormats);

		internal abstract OAuthToken SumOfQueries();

		internal abstract ItemsSample ReturnsJson();

		internal abstract SanityCheck2 BindText();

		protected ParseException(DeletesEntity CloseAll, IFlexCelFontList IsRecording, FakeLogger SpaRoom2, TXlsBiffVersion CausesDirty, CanvasRenderer ResetPeriod, IndexMap MessageCounter, AddressTwo CustomType, Richstatus SwitchToken, EmailAdapter Rocket)
		{
			LogToConsole = new OtherDest();
			UnaryPlus = CloseAll;
			ManagedMask = IsRecording;
			First = SpaRoom2;
			WidthPattern = CausesDirty;
			SparseKey = ResetPeriod;
			WindowsCE = MessageCounter;
			LogEnabled = SwitchToken;
			AssemblyInfo = Rocket;
			EndOfInput = CustomType;
		}
		internal void TestAddition(bool IsUnsafe)
		{
			// Passes null as the first argument, so any override of LoadVimRc1 must accept a null
			// value there.
			LoadVimRc1(null, IsUnsafe);
		}
		internal virtual bool SetReplayData()
		{
			return true;
		}
		internal virtual void ChildRulesTest(ExPolygon Counter3)
		{
		}
		internal virtual void LogMessage(OutputCache LeftExpression)
		{
		}

		internal virtual void WriteCString()
		{
		}
		internal virtual OPWrapper1 ShouldEndWith(PUTAttribute Assets)
		{
			// A subclass that does not override this reaches XlsErr.ErrInternal through
			// XlsMessages.ThrowException.
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}
		internal virtual void TestTwoInts()
		{
		}
	}
}
