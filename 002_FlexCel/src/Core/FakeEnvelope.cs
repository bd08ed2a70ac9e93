
/*
 * Holds single-cell references that may span a range of sheets or name another workbook, plus an
 * extra int, DataFlowTasks, that AssignAliases passes to the workbook's AllTriggers. Evaluate and
 * ReadResolution ask LogException for a workbook name and a first and last sheet, then resolve the
 * row and column. When a name comes back they switch to a copied context, and they check the cell
 * on both sheets. SparkleBubbles and UIModes override the resolvers: coordinates without their
 * flag are summed and passed to UIHasLoaded or Detach, and ShowMenu moves those unflagged
 * coordinates in place.
 */
#pragma warning disable CA2201,CA1303 //Do not raise reserved exception types, Review logic
namespace FlexCel.Core
{
	internal class FakeEnvelope : PropertyGetter
	{
		internal int DataFlowTasks;

		internal FakeEnvelope(TParsedTokenKind Value2, int Descriptor, int IsForwardRef, int GlobalLock, bool TheGuid2, bool IsInteger)
			: base(Value2, IsForwardRef, GlobalLock, TheGuid2, IsInteger) { DataFlowTasks = Descriptor; }

		#region Abstract Methods
		/// <summary>
		/// Any LogException result other than (TFlxFormulaErrorValue)255 ends evaluation and is
		/// returned as is.
		/// </summary>
		internal override object Evaluate(TParsedTokenList Indexed, TFormulaCellContext Interactivity, TRangeAggregator CanAdd, TEvalState IsWriteable, TEvaluationId ThreeSection)
		{
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

			string cas126_1_4;
			int cas126_1_5, cas126_1_6;
			TFlxFormulaErrorValue cas126_1_7 = LogException(Interactivity.Workbook, out cas126_1_4, out cas126_1_5, out cas126_1_6);
			if (cas126_1_7 != (TFlxFormulaErrorValue)255)
				return cas126_1_7;

			// The second flag given to GoAfter and Intersects is forced to true when the reference
			// leaves the current sheet, spans two sheets or names a workbook, on top of the
			// token's own flag.
			int cas126_1_1 = GoAfter(Restart, Counter, Counter || Interactivity.Sheet != cas126_1_5 || cas126_1_5 != cas126_1_6 || cas126_1_4 != null, Interactivity);
			int cas126_1_2 = Intersects(TextViewList, AllLower, AllLower || Interactivity.Sheet != cas126_1_5 || cas126_1_5 != cas126_1_6 || cas126_1_4 != null, Interactivity);

			// With a workbook name the context is copied by XorOperator and pointed at the file
			// IsGlobal finds, leaving the caller's context as it was; an unknown name gives
			// ErrRef.
			TFormulaCellContext cas126_1_3 = cas126_1_4 == null ? Interactivity : Interactivity.XorOperator();
			if (cas126_1_4 != null)
			{
				ExcelFile sheet = Interactivity.Workbook.IsGlobal(cas126_1_4);
				if (sheet == null) return TFlxFormulaErrorValue.ErrRef;
				cas126_1_3.GetItemById(sheet);
			}

			// The cell must pass LessThanTest on both the first and the last sheet.
			if (!LessThanTest(cas126_1_3, cas126_1_5, cas126_1_1, cas126_1_2)) return TFlxFormulaErrorValue.ErrRef;
			if (!LessThanTest(cas126_1_3, cas126_1_6, cas126_1_1, cas126_1_2)) return TFlxFormulaErrorValue.ErrRef;

			// The same one-based row and column go in as both corners, so the aggregator sees one
			// cell over the sheet span cas126_1_5 to cas126_1_6.
			return CanAdd.OnFailed(cas126_1_3, cas126_1_4, cas126_1_5, cas126_1_6, cas126_1_1 + 1, cas126_1_2 + 1, cas126_1_1 + 1, cas126_1_2 + 1, IsWriteable, ThreeSection);
		}

		/// <summary>
		/// Resolves like Evaluate but returns references: a single TCellRef when first and last
		/// sheet are equal, otherwise a pair holding the cell on each of them.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList VaryByType, TFormulaCellContext ReservedSeats, TEvalState ArrowVisible, TEvaluationId IgnoreFailures)
		{
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

			string cas127_1_4;
			int cas127_1_5, cas127_1_6;
			TFlxFormulaErrorValue cas127_1_7 = LogException(ReservedSeats.Workbook, out cas127_1_4, out cas127_1_5, out cas127_1_6);
			if (cas127_1_7 != (TFlxFormulaErrorValue)255)
				return cas127_1_7;

			int cas127_1_1 = GoAfter(Restart, Counter, Counter || ReservedSeats.Sheet != cas127_1_5 || cas127_1_5 != cas127_1_6 || cas127_1_4 != null, ReservedSeats);
			int cas127_1_2 = Intersects(TextViewList, AllLower, AllLower || ReservedSeats.Sheet != cas127_1_5 || cas127_1_5 != cas127_1_6 || cas127_1_4 != null, ReservedSeats);

			TFormulaCellContext cas127_1_3 = cas127_1_4 == null ? ReservedSeats : ReservedSeats.XorOperator();
			if (cas127_1_4 != null)
			{
				ExcelFile sheet = ReservedSeats.Workbook.IsGlobal(cas127_1_4);
				if (sheet == null) return TFlxFormulaErrorValue.ErrRef;
				cas127_1_3.GetItemById(sheet);
			}

			if (!LessThanTest(cas127_1_3, cas127_1_5, cas127_1_1, cas127_1_2)) return TFlxFormulaErrorValue.ErrRef;
			if (!LessThanTest(cas127_1_3, cas127_1_6, cas127_1_1, cas127_1_2)) return TFlxFormulaErrorValue.ErrRef;


			if (cas127_1_5 == cas127_1_6)
				return new TCellRef(cas127_1_3.Workbook, cas127_1_4, cas127_1_5, cas127_1_1 + 1, cas127_1_2 + 1);

			return new TCellRef[2] { new TCellRef(cas127_1_3.Workbook, cas127_1_4, cas127_1_5, cas127_1_1 + 1, cas127_1_2 + 1), new TCellRef(cas127_1_3.Workbook, cas127_1_4, cas127_1_6, cas127_1_1 + 1, cas127_1_2 + 1) };
		}


		/// <summary>
		/// Beyond the base comparison, the other token must be a FakeEnvelope with the same
		/// DataFlowTasks.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken Annotations)
		{
			if (!base.GetCursorPos(Annotations)) return false;
			FakeEnvelope cas128_1_1 = Annotations as FakeEnvelope;
			if (cas128_1_1 == null) return false;

			if (cas128_1_1.DataFlowTasks != DataFlowTasks) return false;

			return true;
		}
		#endregion

		internal override int LineEnding
		{
			get { return DataFlowTasks; }
			set { DataFlowTasks = value; }
		}

		/// <summary>
		/// True only for a Navigator token whose DataFlowTasks entry, as AllTriggers reports it,
		/// has isRow false, equal sheet2 and sheet3, and sheet2 equal to Binding.
		/// </summary>
		internal bool AssignAliases(ExcelFile UpdateMillis, string Binding)
		{
			if (BloggerTab != TParsedTokenKind.Navigator) return false;

			UpdateMillis.AllTriggers(DataFlowTasks, out bool isRow, out string sheet1, out string sheet2, out string sheet3);
			if (isRow || sheet2 != sheet3 || Binding != sheet2) return false;
			return true;
		}

		/// <summary>
		/// Moves the token kind two values on, but not when GetRowType holds.
		/// </summary>
		internal override void DeleteAsync()
		{
			if (GetRowType()) return;
			BloggerTab = (TParsedTokenKind)((int)BloggerTab + 2);
		}

		/// <summary>
		/// Clones with the current kind, DataFlowTasks, the base's row and column and both flags.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			return new FakeEnvelope(BloggerTab, DataFlowTasks, Restart, TextViewList, Counter, AllLower);
		}
	}

	internal sealed class SparkleBubbles : FakeEnvelope
	{

		/// <summary>
		/// Row and column pass through Test1x1x0 and LoadArgs with their flags and RandomGuid
		/// before the base stores them.
		/// </summary>
		internal SparkleBubbles(TParsedTokenKind Install, int Output, int IntRange, int UnderlyingType, bool CodeMappings, bool ValueString, ReaderChain RandomGuid)
			: base(Install, Output, Test1x1x0(IntRange, CodeMappings, RandomGuid), LoadArgs(UnderlyingType, ValueString, RandomGuid), CodeMappings, ValueString) { }

		#region Abstract Methods
		/// <summary>
		/// Flagged values use the base resolver; otherwise the value plus both offsets goes to
		/// UIHasLoaded. The sum is checked, so int overflow throws OverflowException instead of
		/// wrapping.
		/// </summary>
		internal override int TestDivRem(int RetryText, bool CaretBlinkTime, bool MissingElement, int IsDocumentType, int SearchFor)
		{
			if (CaretBlinkTime) return base.TestDivRem(RetryText, CaretBlinkTime, MissingElement, IsDocumentType, SearchFor);
			return UIHasLoaded(checked(RetryText + IsDocumentType + SearchFor), ReaderChain.RequestID);
		}

		/// <summary>
		/// Column counterpart of TestDivRem, using Detach for unflagged values.
		/// </summary>
		internal override int AddTerminal(int Lastname, bool PrimaryMail, bool PrivateWrite, int Segments, int Usings)
		{
			if (PrimaryMail) return base.AddTerminal(Lastname, PrimaryMail, PrivateWrite, Segments, Usings);
			return Detach(checked(Lastname + Segments + Usings), ReaderChain.RequestID);
		}

		internal override bool AlphaOnly { get { return true; } }

		/// <summary>
		/// Only unflagged coordinates move, the row by FindBy and the column by SharedSet. The
		/// column's addition and its narrowing to short are both inside checked, so a result
		/// outside short range throws; column 100 and SharedSet 5 pass 105 to LoadArgs.
		/// </summary>
		internal override void ShowMenu(int FindBy, int SharedSet, ReaderChain VisitorPlugins)
		{
			if (!Counter) Restart = Test1x1x0(checked(Restart + FindBy), Counter, VisitorPlugins);
			if (!AllLower) TextViewList = checked((short)LoadArgs(TextViewList + SharedSet, AllLower, VisitorPlugins));
		}

		internal override TParsedToken TestNoLock()
		{
			return new SparkleBubbles(BloggerTab, DataFlowTasks, Restart, TextViewList, Counter, AllLower, ReaderChain.RequestID);
		}
		#endregion
	}

	/// <summary>
	/// Two-corner variant on FactoryHelper: every corner's row and column pass through Test1x1x0
	/// and LoadArgs with their flags before reaching the base, together with the kind and an int
	/// that TestNoLock reads back from LineEnding.
	/// </summary>
	internal sealed class UIModes : FactoryHelper
	{
		internal UIModes(TParsedTokenKind Navigate, int Conference, int GREETING, int HandlerDef, bool Params, bool FSyncTrue, int InnerSteps, int PersistNull, bool RetentionDays, bool IsInvalid, ReaderChain RemoteUsername)
			: base(Navigate, Conference, Test1x1x0(GREETING, Params, RemoteUsername), LoadArgs(HandlerDef, FSyncTrue, RemoteUsername), Params, FSyncTrue, Test1x1x0(InnerSteps, RetentionDays, RemoteUsername), LoadArgs(PersistNull, IsInvalid, RemoteUsername), RetentionDays, IsInvalid) { }

		#region Abstract Methods
		/// <summary>
		/// Rows of both corners move by Entries and columns by ParentTreeView, each only when its
		/// flag is false; short columns are narrowed under checked and throw on overflow.
		/// </summary>
		internal override void ShowMenu(int Entries, int ParentTreeView, ReaderChain ColumnType)
		{
			if (!OverloadViewer) ErrorMessage = Test1x1x0(checked(ErrorMessage + Entries), OverloadViewer, ColumnType);
			if (!KeyField) Builders = checked((short)LoadArgs(Builders + ParentTreeView, KeyField, ColumnType));
			if (!CbRange) BottomFiller = Test1x1x0(checked(BottomFiller + Entries), CbRange, ColumnType);
			if (!Pushr8) CONTINUE = checked((short)LoadArgs(CONTINUE + ParentTreeView, Pushr8, ColumnType));
		}

		/// <summary>
		/// Same rule as in SparkleBubbles: flagged values defer to the base, unflagged ones are
		/// summed with overflow checking and passed to UIHasLoaded, or to Detach in AddTerminal.
		/// </summary>
		internal override int TestDivRem(int DisableCaches, bool Tagger, bool CallLocation, int IsHideBySig, int MinCount)
		{
			if (Tagger) return base.TestDivRem(DisableCaches, Tagger, CallLocation, IsHideBySig, MinCount);
			return UIHasLoaded(checked(DisableCaches + IsHideBySig + MinCount), ReaderChain.RequestID);
		}

		internal override int AddTerminal(int GetOnly, bool Filename, bool LastLine, int LBraceToken, int DatabasePath)
		{
			if (Filename) return base.AddTerminal(GetOnly, Filename, LastLine, LBraceToken, DatabasePath);
			return Detach(checked(GetOnly + LBraceToken + DatabasePath), ReaderChain.RequestID);
		}

		internal override bool AlphaOnly { get { return true; } }

		/// <summary>
		/// Clones with LineEnding, both corners and their flags, passing ReaderChain.RequestID as
		/// the reader chain.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			return new UIModes(BloggerTab, LineEnding, ErrorMessage, Builders, OverloadViewer, KeyField, BottomFiller, CONTINUE, CbRange, Pushr8, ReaderChain.RequestID);
		}
		#endregion
	}
}
