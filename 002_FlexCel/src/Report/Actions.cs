/*
 * Expands included ranges and applies value-driven formats while a report is built. ActionBehavior
 * holds a destination row and column and maps its ReadOperation to an insert mode. Streamable
 * opens an included template, makes room in the target workbook, copies column and row formats
 * when its flags or mode ask for it, and then copies the range itself. InMemoryBus2 evaluates a
 * cell value and applies the resulting format to a rectangle. LazyBsonArray stores clones of
 * InMemoryBus2 and positions those added since its last positioning call, while ColorRule carries
 * offsets added to every position.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
    /// <summary>
    /// Offsets passed to NeedsDummy; ValidHmac is added to destination rows and AuthDeny403 to
    /// destination columns.
    /// </summary>
    internal class ColorRule
	{
		internal int ValidHmac;
		internal int AuthDeny403;

		internal int CodeSettings;
		internal int LocationPrompt;
		internal int RemoteEndPoint;

		internal int Account;

		internal ColorRule(int OmitRootObject, int SpaRoom3, int Containers, int LastCheckpoint, int TokenResponse, int Friends)
		{
			this.ValidHmac = OmitRootObject;
			this.AuthDeny403 = SpaRoom3;
			this.CodeSettings = Containers;
			this.LocationPrompt = LastCheckpoint;
			this.RemoteEndPoint = TokenResponse;
			this.Account = Friends;
		}
	}

	internal abstract class ActionBehavior: WhereClass
	{
		internal ReadOperation RecordType;
		/// <summary>
		/// Destination row, exposed as FakeEvents; InMemoryBus2.Prepend rewrites it.
		/// </summary>
		protected int INDENT;
		/// <summary>
		/// Destination column, exposed as IsInProgress.
		/// </summary>
		protected int FakeEngine;
		/// <summary>
		/// One-based row that InMemoryBus2 turns into a zero-based row by subtracting 1 before it
		/// evaluates its value.
		/// </summary>
		protected int LabelOutput;
		/// <summary>
		/// One-based column, handled the same way as LabelOutput.
		/// </summary>
		protected int RootType;

		internal abstract void NeedsDummy(ExcelFile BaseAddTask, ColorRule Tasklist, Subscribe HasParams);
        internal ActionBehavior(ReadOperation DarkColor, int SqlFilter, int Decimal1, int AgeSpecified, int EventBus)
		{
			this.RecordType = DarkColor;
			INDENT = SqlFilter;
			this.FakeEngine = Decimal1;
			this.LabelOutput = AgeSpecified;
			this.RootType = EventBus;
		}

		/// <summary>
		/// Chooses how the inserted range displaces existing cells; any ReadOperation not listed
		/// falls through to ShiftRowDown.
		/// </summary>
		internal TFlxInsertMode ExitKindToken
		{
			get
			{
				switch (this.RecordType)
				{
                    
                    case ReadOperation.Candidates:
						return TFlxInsertMode.ShiftColRight;
                    
                    case ReadOperation.PortStart:
						return TFlxInsertMode.ShiftRangeDown;
                    
                    case ReadOperation.Event4:
						return TFlxInsertMode.ShiftRangeRight;
                    case ReadOperation.OnDispose:
						return TFlxInsertMode.NoneRight;
                    case ReadOperation.Features:
						return TFlxInsertMode.NoneDown;
                    default:
						return TFlxInsertMode.ShiftRowDown;

				}
			}
		}


		public int FakeEvents
		{
			get {return INDENT; }
		}

		public int IsInProgress
		{
			get { return FakeEngine;}
		}
	}

	internal class Streamable: ActionBehavior
	{
        [Borrower]
		private readonly ValueSet Dragging;
		private readonly bool TcpPortDescr;
		private readonly bool Device;
		
		
		/// <summary>
		/// The destination row and column also fill LabelOutput and RootType, and the ReadOperation
		/// comes from the ValueSet.
		/// </summary>
		internal Streamable(ValueSet TheImage, int OptionValues, int ByteProperty, bool Usings, bool SerializerType):
			base(TheImage.Website, OptionValues, ByteProperty, OptionValues, ByteProperty)
		{
            this.Dragging = TheImage;
            this.Device = Usings;
			this.TcpPortDescr = SerializerType;
		}

		/// <summary>
		/// Opens a fresh copy of the template, finds the named range (the whole active sheet when
		/// the name is empty) and switches to that range's sheet before inserting anything.
		/// </summary>
		internal override void NeedsDummy(ExcelFile CacheKey, ColorRule IsFirstPage, Subscribe TargetObject)
		{
			ExcelFile template = Dragging.Run();
			TXlsNamedRange nr = template.GetNamedRange(Dragging.Models, -1);
			nr = ValueSet.DeleteTaskTest(Dragging.Models, template, nr);

			if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, Dragging.Models);
			if (nr.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, Dragging.Models);
			template.ActiveSheet = nr.SheetIndex;
		

			// Horizontal modes insert columns; the else branch handles the vertical modes,
			// including the default ShiftRowDown.
			if (ExitKindToken == TFlxInsertMode.ShiftColRight || ExitKindToken == TFlxInsertMode.ShiftRangeRight)
			{
				TXlsCellRange rangeToInsert = new TXlsCellRange(nr.Top, nr.Left, nr.Bottom, nr.Right - 1); //dont repeat blank column at right.

				//When shifting all the cols, the insert range is the whole range so CellRefs are not changed.
				if (this.ExitKindToken == TFlxInsertMode.ShiftColRight)
				{
					rangeToInsert.Top = 1;
					rangeToInsert.Bottom = FlxConsts.Max_Rows + 1;
				}

				// Space is inserted only when the range has two or more columns, since the last
				// one is not repeated; e.g. columns 3 to 7 give an insert range of 3 to 6, four
				// columns wide. With ShiftColRight the insert spans whole columns, so the
				// destination row is 1.
				if (nr.Left <= nr.Right && nr.Left < nr.Right)
				{
					int NewFormatCol = (this.ExitKindToken == TFlxInsertMode.ShiftColRight)? 1: this.FakeEvents + IsFirstPage.ValidHmac;
					CacheKey.InsertAndCopyRange(rangeToInsert, NewFormatCol, this.IsInProgress + IsFirstPage.AuthDeny403, 1, this.ExitKindToken, TRangeCopyMode.None);
					if (Dragging.Prepare3 != null)
					{
                        // Tells the included report's Subscribe how many columns were inserted and
                        // which destination rows they cover, then advances its TestPass counter by
                        // the same width.
                        Dragging.Prepare3.TestAll(rangeToInsert.ColCount, this.FakeEvents + IsFirstPage.ValidHmac, this.FakeEvents + IsFirstPage.ValidHmac + rangeToInsert.RowCount - 1, IsFirstPage.ValidHmac);
						Dragging.Prepare3.TestPass += rangeToInsert.ColCount;
					}
					
					
				}

				// Runs after the insert, so the destination columns and rows already hold the new
				// space.
				OnStop(CacheKey, IsFirstPage, template, nr);


				if (nr.Left <= nr.Right)
				{
					// Copies the full range, its blank last column included, into the space just
					// made; NoneRight writes without shifting cells again.
					CacheKey.InsertAndCopyRange(nr, this.FakeEvents + IsFirstPage.ValidHmac, this.IsInProgress + IsFirstPage.AuthDeny403, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, template, template.ActiveSheet);
				}
			}
			else
			{
				TXlsCellRange rangeToInsert = new TXlsCellRange(nr.Top, nr.Left, nr.Bottom - 1, nr.Right); //Dont repeat blank rows below.
				if (this.ExitKindToken == TFlxInsertMode.ShiftRowDown)
				{
					rangeToInsert.Left = 1;
					rangeToInsert.Right = FlxConsts.Max_Columns + 1;
				}

				
				// Same rule for rows: the range needs two or more rows before anything is
				// inserted. With ShiftRowDown the insert spans whole rows, so the destination
				// column is 1.
				if (nr.Top <= nr.Bottom && nr.Top < nr.Bottom)
				{
					int NewFormatRow = (this.ExitKindToken == TFlxInsertMode.ShiftRowDown)? 1: this.IsInProgress + IsFirstPage.AuthDeny403;
					CacheKey.InsertAndCopyRange(rangeToInsert, this.FakeEvents + IsFirstPage.ValidHmac, NewFormatRow, 1, this.ExitKindToken, TRangeCopyMode.None);
					
					
					if (Dragging.Prepare3 != null)
					{
						// Row counterpart of the column notice above; InputHint advances by the
						// inserted row count.
						Dragging.Prepare3.UnscaleScalar(rangeToInsert.RowCount, this.IsInProgress + IsFirstPage.AuthDeny403, this.IsInProgress + IsFirstPage.AuthDeny403 + rangeToInsert.ColCount - 1, IsFirstPage.AuthDeny403);
						Dragging.Prepare3.InputHint += rangeToInsert.RowCount;
					}
					

				}

				OnStop(CacheKey, IsFirstPage, template, nr);

				// Unlike the column branch, this copy also requires a range that starts at row 1
				// and column 1 or later.
				if (nr.Top <= nr.Bottom && nr.Left <= nr.Right && nr.Top > 0 && nr.Left > 0)
				{
					CacheKey.InsertAndCopyRange(nr, this.FakeEvents + IsFirstPage.ValidHmac, this.IsInProgress + IsFirstPage.AuthDeny403, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, template, template.ActiveSheet);
				}
			}
		}

		/// <summary>
		/// Column formats are copied when TcpPortDescr is set or a ShiftColRight insert covers less
		/// than the full sheet height. Row settings are copied when Device is set or a ShiftRowDown
		/// insert covers less than the full sheet width.
		/// </summary>
		private void OnStop(ExcelFile RatingSignals, ColorRule DataUnitType, ExcelFile TextViewState, TXlsCellRange HttpResponse)
		{
	
			
			if (this.TcpPortDescr || (this.ExitKindToken == TFlxInsertMode.ShiftColRight && (HttpResponse.Top > 1 || HttpResponse.Bottom < FlxConsts.Max_Rows + 1)))
			{
				RatingSignals.CopyColFormats(TextViewState, TextViewState.ActiveSheet, HttpResponse.Left, this.IsInProgress + DataUnitType.AuthDeny403, HttpResponse.ColCount);
			}

			if (this.Device || (this.ExitKindToken == TFlxInsertMode.ShiftRowDown && (HttpResponse.Left > 1 || HttpResponse.Right < FlxConsts.Max_Columns + 1)))
			{
				// Every row is copied, the last one included. Empty template rows keep the
				// destination row's settings.
				for (int r = HttpResponse.Top; r <= HttpResponse.Bottom; r++)
				{
					if (TextViewState.IsEmptyRow(r)) continue;
					// Maps a template row to its destination; e.g. Top 5, FakeEvents 10 and
					// ValidHmac 2 send row 5 to 12 and row 6 to 13.
					int DesRow = r - HttpResponse.Top + this.FakeEvents + DataUnitType.ValidHmac;
					RatingSignals.SetRowHeight(DesRow, TextViewState.GetRowHeight(r));
					RatingSignals.SetRowOptions(DesRow, TextViewState.GetRowOptions(r));
					int ff = TextViewState.GetRowFormat(r);
					if (ff >= 0)
					{
						TFlxFormat f = TextViewState.GetFormat(ff);
						// The format is added to the destination file's own format list, and the
						// index AddFormat returns is the one set on the row.
						f.LinkedStyle.AutomaticChoose = false;
						RatingSignals.SetRowFormat(DesRow, RatingSignals.AddFormat(f));
					}

					// The last sheet row has no following row to pair with, so its keep-together
					// flag is skipped.
					if (DesRow + 1 <= FlxConsts.Max_Rows) RatingSignals.KeepRowsTogether(DesRow, DesRow + 1, TextViewState.GetKeepRowsTogether(r), true);
				}

			}
		}

	}

	/// <summary>
	/// Applies a format computed from a cell value to a rectangle, using a LeafChar to build the
	/// format from the value and its parameter values.
	/// </summary>
	internal class InMemoryBus2: FindCommand
	{
		private LeafChar NextSibling;
        private TOneCellValue MethodType;
        private TOneCellValue[] EventLog;

		internal InMemoryBus2(LeafChar SourceCodeLine, TOneCellValue WhileToken, TOneCellValue OpenConnection, TOneCellValue[] TopFrames, int CallbackHash, int OPIdentifier):
			base(WhileToken, ReadOperation.BannerStyle, CallbackHash, OPIdentifier)
		{
			this.NextSibling = SourceCodeLine;
			this.MethodType = OpenConnection;

			this.EventLog = TopFrames;

		}

		#region " IDisposable "

		/// <summary>
		/// Disposes the cell value and every non-null parameter value, then nulls the fields so a
		/// second call finds nothing left to dispose.
		/// </summary>
		protected override void Dispose(bool AdjustDuration)
		{ 
			if (AdjustDuration)
			{
				if (MethodType != null) MethodType.Dispose();
				MethodType = null;

				if (EventLog != null)
				{
					for (int i = 0; i < EventLog.Length; i++)
					{
						if (EventLog[i] != null) EventLog[i].Dispose();
					}
					EventLog = null;
				}
			}
			base.Dispose(AdjustDuration);
		}
		#endregion 

		internal override void NeedsDummy(ExcelFile IsTraceEnabled, ColorRule BufferedEvents, Subscribe DataWorkQ)
		{
            int ActiveScript;
            int TipText;
            int Custom6;
            int GetConsoleTest;

            // ResolveUrl yields two corners in any order, and Min and Max rebuild top-left and
            // bottom-right; e.g. corners (8,3) and (5,1) become top 5, left 1, bottom 8, right 3.
            ResolveUrl(BufferedEvents, out ActiveScript, out TipText, out Custom6, out GetConsoleTest);


            int MinEngineer = Math.Min(ActiveScript, Custom6);
			int TopEngineer = Math.Min(TipText, GetConsoleTest);
			
			int MaxEngineer = Math.Max(ActiveScript, Custom6);
			int BottomEngineer = Math.Max(TipText, GetConsoleTest);


            GoogleConsumer GetResult = new GoogleConsumer();
			GetResult.DieMessage =  IsTraceEnabled;
			// The value is evaluated at zero-based coordinates, hence the -1 on the one-based
			// LabelOutput and RootType; the result lands in GetResult, which is bound to the
			// workbook.
			this.MethodType.Exactly(this.LabelOutput - 1, this.RootType - 1, 0, 0, GetResult);

            TXlsCellRange ItemsOnly = new TXlsCellRange(MinEngineer, TopEngineer, MaxEngineer, BottomEngineer);

			// Parameter values are evaluated at the same position and passed with the result to
			// build the format source.
			object[] EncodedToken = LeafChar.SetAnchor(IsTraceEnabled, this.LabelOutput - 1, this.RootType - 1, 0, 0, this.EventLog);
			ModuleWriter GuidCreation = this.NextSibling.ReadCodeWScope(InPlaceControl.TestPlugins(GetResult.CalendarCache), IsTraceEnabled, ItemsOnly, EncodedToken);
            var CurrentLicenses = GuidCreation.Regions;

			
			// Without regions the format covers the whole rectangle; with regions, they and
			// NotAuthorized go to SetCellFormat as well. In both cases nothing changes when
			// ValidateUser returns false.
			if (CurrentLicenses == null)
			{
				if (GuidCreation.ValidateUser())
				{
					IsTraceEnabled.SetCellFormat(MinEngineer, TopEngineer, MaxEngineer, BottomEngineer, GuidCreation.WriteBuffer(IsTraceEnabled));
				}
			}
			else
			{
				if (GuidCreation.ValidateUser())
				{
					IsTraceEnabled.SetCellFormat(MinEngineer, TopEngineer, MaxEngineer, BottomEngineer, GuidCreation.TestAddNull(IsTraceEnabled), GuidCreation.Regions, GuidCreation.NotAuthorized);
				}
			}
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy: the clone shares MethodType and the EventLog
		/// array, so disposing one copy disposes those objects for all copies.
		/// </summary>
		internal InMemoryBus2 TransSt()
		{
			return (InMemoryBus2)this.MemberwiseClone();
		}

        /// <summary>
        /// Moves this action to a new row and column, updating INDENT and FakeEngine, which
        /// FakeEvents and IsInProgress read, along with the inherited ColorInHigh and
        /// IsOnlyOneWord.
        /// </summary>
        internal void Prepend(int RenewalDate, int PluralName)
		{

			INDENT = RenewalDate;
			ColorInHigh = RenewalDate;
			FakeEngine = PluralName;
			IsOnlyOneWord = PluralName;
		}

        /// <summary>
        /// Runs the action with only the row and column offsets set and no Subscribe; the other
        /// four ColorRule fields are zero.
        /// </summary>
        internal void PeekTriggers(ExcelFile Dashes, int SmtpServer, int Multiply)
		{
			NeedsDummy(Dashes, new ColorRule(SmtpServer, Multiply, 0, 0, 0, 0), null);
		}


	}

	
	internal class LazyBsonArray: System.Collections.Generic.IEnumerable<InMemoryBus2>
    {
        private readonly List<InMemoryBus2> WebBrowser1;
		/// <summary>
		/// Index of the first stored clone that GenerateCall has not yet positioned.
		/// </summary>
		private int File1;

		internal LazyBsonArray()
		{
            WebBrowser1 = new List<InMemoryBus2>();
            this.File1 = 0;
		}

		#region " IEnumerable "

		public System.Collections.IEnumerator GetEnumerator()
		{
            return WebBrowser1.GetEnumerator();
		}

		System.Collections.Generic.IEnumerator<InMemoryBus2> System.Collections.Generic.IEnumerable<InMemoryBus2>.GetEnumerator()
		{
            return WebBrowser1.GetEnumerator();
		}
		#endregion

		internal void SetLogFactory(InMemoryBus2 SourceContext)
		{
            // A clone is stored, so a later Prepend on the caller's instance does not move the
            // stored entry.
            WebBrowser1.Add(SourceContext.TransSt());

		}

        internal void GenerateCall(int DnsSafeHost, int NewRangeStart)
		{
			// Only entries added since the previous call are positioned; e.g. with 3 entries and
			// File1 at 0, all three move and File1 becomes 3, and after two more adds the next
			// call touches only indexes 3 and 4.
			int MethodParameter = WebBrowser1.Count;
			for (int i = File1; i < MethodParameter; i++)
			{
                WebBrowser1[i].Prepend(DnsSafeHost, NewRangeStart);
			}
            this.File1 = MethodParameter;
		}
		

	}
}
