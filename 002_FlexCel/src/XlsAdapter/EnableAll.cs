using FlexCel.Core;
#if (WPF)
using FlexCel.Wpf;
#else
using FlexCel.Render;
#endif


namespace FlexCel.XlsAdapter
{
	internal abstract class EnableAll
	{
		internal abstract void ClearCache(ConditionType IsSecure, bool JobHasFired);
		internal abstract void SetupContent(LeafBitfield TheImage, ref int NumberOfFiles);
		internal abstract void SetPadding();
		internal abstract void FindDraftOrder();
		internal abstract ComboBoxWidget InactiveIf();
		internal abstract Shortie TriggerInvoke(ConditionType AsBsonMaxKey);

		[Borrower]
		internal readonly BlockingQueue EmptySelection;

		[Borrower]
		internal readonly CookieState Iteration;

		[Borrower]
		internal readonly IFlexCelFontList CommandApprove;

		internal readonly GROUP_AFFINITY UnknownOption;

		internal uint RemovedRe;

		internal int StatusUtil;

		internal readonly TXlsBiffVersion GlobalMsgId;

		[Borrower]
		protected readonly CSharp718 CurIndent;
		
		abstract internal Shortie ParseOn();
		
		internal void AsAlpha(bool IsWrapper)
		{
			ClearCache(null, IsWrapper);
		}
		
		internal abstract HostLogger NodeAt();

		[Borrower]
		internal readonly DateAuto NumWritesBits;

		[Borrower]
		internal readonly ForeignKey GetMemberCall;

		[Borrower]
		internal readonly TextMap ReceivedTotal;

		[Borrower]
		internal readonly BigDecimal TypeKW;

		internal virtual bool WriteAsXml()
		{
			return true;
		}
		internal virtual void ParseFile(TXFExtensionInfo AdditionalKeys)
		{
		}
		internal virtual void DeleteSeat(NewImageDialog LocalFileName)
		{
		}
		internal virtual void HasPrimDecls()
		{
		}
		internal virtual StopHost HasLineInfo(ConditionType TypeUnderTest)
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}
		internal virtual void CtorsCache()
		{
		}

		abstract public ExitDelegate IsOptional
		{
		get;
		}

		protected EnableAll(CookieState OAuthConsumers, IFlexCelFontList Capped, GROUP_AFFINITY InMemory, TXlsBiffVersion OutputMode, CSharp718 ToolbarOrder, DateAuto BufferedOutput, BigDecimal Jobtype, ForeignKey IsExplicit, TextMap RecordCount)
		{
			EmptySelection = new BlockingQueue();
			Iteration = OAuthConsumers;
			CommandApprove = Capped;
			UnknownOption = InMemory;
			GlobalMsgId = OutputMode;
			CurIndent = ToolbarOrder;
			NumWritesBits = BufferedOutput;
			GetMemberCall = IsExplicit;
			ReceivedTotal = RecordCount;
            TypeKW = Jobtype;
		}
	}
}
