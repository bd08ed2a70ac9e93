/*
 * Represents one formula cell. It holds the parsed tokens, the cached result, the zero-based row
 * and column, option flags, and an optional array-formula or data-table record attached to the
 * cell. A record is built either from a binary payload or from tokens that are already parsed.
 * Inserts, moves and copies keep the cell's position and its references in step. During
 * recalculation two 16-bit stamps mark cells that are in progress or finished, and a repeated
 * start stamp is how a circular reference is detected. The cached result goes out in three forms:
 * an 8-byte packed value in the binary record, a compact stream written by ScaleRectangle, and XML
 * elements written by CreateProvider and its helpers.
 */
using System;
using System.Globalization;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	[Alias("Object", "TSingleFormulaValue")]
	internal sealed partial class TFormulaRecord : TCellValueRecord
	{
		/// <summary>
		/// Holds the cell's zero-based row. The constructors store the row here, and error messages
		/// report it plus one.
		/// </summary>
		internal int ExpiryDate;

		/// <summary>
		/// Holds the cell's zero-based column, used in the same way as the row field above.
		/// </summary>
		internal int MaxReadCount;

		/// <summary>
		/// The parsed formula. Evaluation, reference shifting, renaming and every save path read
		/// it. Copies get their own list through Reshow.
		/// </summary>
		private TParsedTokenList Prepare0;

		[Alias("TSingleFormulaValue")]
		internal object TestEndMarker;

		/// <summary>
		/// Option flags, loaded from payload bytes 14-15. Bit 1 is written as "ca" and in the
		/// compact stream. TestHsl sets bit 2, and SaveToStream masks it out again. Equality4
		/// clears bit 8.
		/// </summary>
		internal ushort PopupHeight;

		/// <summary>
		/// Flag set that backs the three bool properties declared below.
		/// </summary>
		private NancyModule LazyTables;

		/// <summary>
		/// Packs two recalc stamps. The low 16 bits hold CalcStartStamp and the high 16 bits hold
		/// CalcDoneStamp.
		/// </summary>
		private uint CommitSettings;

		[WeakRef]
		internal TFormulaRecord PreviewPlace;

		[WeakRef]
		internal TFormulaRecord SubHeaps;

		/// <summary>
		/// Cache for reference adjustment. StringTest creates it lazily. The shift helpers may skip
		/// all token work when its ClassInit reports the range does not affect this formula.
		/// </summary>
		private TFormulaReferences AutoMaps;

		/// <summary>
		/// Holder for rarely used data: the multi-cell evaluation slot, the data table and the
		/// array record. A setter allocates it only when a value is stored, and drops it once
		/// ObjectParse reports it empty after a slot is cleared.
		/// </summary>
		private JobDetailImpl EmptyRuleSet;

		/// <summary>
		/// The setter replaces only the low 16 bits and keeps the done stamp in the high half. A
		/// value equal to the current recalc stamp means evaluation of this cell is already under
		/// way.
		/// </summary>
		private TRecalcCounter CalcStartStamp
		{
			get
			{
				return (TRecalcCounter)(ushort)CommitSettings;
			}
			set
			{
				CommitSettings = value.f8126670b2c8940d5a7d97c0078879691 | checked((uint)(CommitSettings & 18446744073709486080ul));
			}
		}

		/// <summary>
		/// Example: start stamp 5 and done stamp 9 give CommitSettings = (9 &lt;&lt; 16) | 5 =
		/// 589829. Setting this property keeps the low half and overwrites the high half.
		/// </summary>
		private TRecalcCounter CalcDoneStamp
		{
			get
			{
				return (TRecalcCounter)(ushort)(CommitSettings >> 16);
			}
			set
			{
				CommitSettings = ((ushort)CommitSettings | ((uint)value.f8126670b2c8940d5a7d97c0078879691) << 16);
			}
		}

		/// <summary>
		/// Written to XML as the "bx" attribute. The parsed-parts constructor sets it from bxFlag.
		/// </summary>
		internal bool m36a054a246c94deeb0e65d537e5915c2
		{
			get
			{
				return (LazyTables & NancyModule.WorkProfile) != 0;
			}
			set
			{
				if (value)
				{
					LazyTables |= NancyModule.WorkProfile;
				}
				else
				{
					LazyTables &= ~NancyModule.WorkProfile;
				}
			}
		}

		/// <summary>
		/// True when the formula contains a function token whose LastTag is 344. It is set while
		/// loading and again by AddMethods whenever the tokens change.
		/// </summary>
		internal bool s254f2a39a1cb47a9b869b85c6179dde9
		{
			get
			{
				return (LazyTables & NancyModule.CancelDenied) != 0;
			}
			set
			{
				if (value)
				{
					LazyTables |= NancyModule.CancelDenied;
				}
				else
				{
					LazyTables &= ~NancyModule.CancelDenied;
				}
			}
		}

		/// <summary>
		/// Same as the flag above, but for function tokens whose LastTag is 515.
		/// </summary>
		internal bool q4acf4c31714d4358b6cd99939e5a579e
		{
			get
			{
				return (LazyTables & NancyModule.EmptyStream) != 0;
			}
			set
			{
				if (value)
				{
					LazyTables |= NancyModule.EmptyStream;
				}
				else
				{
					LazyTables &= ~NancyModule.EmptyStream;
				}
			}
		}

		/// <summary>
		/// Per-evaluation slot used while multi-cell evaluation is active. When it is non-null, the
		/// stamps and the result are read from and written to it instead of CommitSettings and
		/// TestEndMarker. Setting null clears only this slot and frees the holder if nothing else
		/// is left in it.
		/// </summary>
		private TypePair MultiCellData
		{
			get
			{
				if (EmptyRuleSet == null)
				{
					return null;
				}
				return EmptyRuleSet.Classtype;
			}
			set
			{
				if (value == null)
				{
					if (EmptyRuleSet == null)
					{
						return;
					}
					EmptyRuleSet.Classtype = null;
					if (EmptyRuleSet.ObjectParse())
					{
						EmptyRuleSet = null;
					}
				}
				else
				{
					if (EmptyRuleSet == null)
					{
						EmptyRuleSet = new JobDetailImpl();
					}
					EmptyRuleSet.Classtype = value;
				}
			}
		}

		/// <summary>
		/// Data-table record attached to this cell, kept in the shared holder. The setter follows
		/// the same allocate and release rule as MultiCellData.
		/// </summary>
		internal TDataTableRecord l09c8f38f4115436baa54236e13dc8bb7
		{
			get
			{
				if (EmptyRuleSet == null)
				{
					return null;
				}
				return EmptyRuleSet.TimerMessages;
			}
			set
			{
				if (value == null)
				{
					if (EmptyRuleSet == null)
					{
						return;
					}
					EmptyRuleSet.TimerMessages = null;
					if (EmptyRuleSet.ObjectParse())
					{
						EmptyRuleSet = null;
					}
				}
				else
				{
					if (EmptyRuleSet == null)
					{
						EmptyRuleSet = new JobDetailImpl();
					}
					EmptyRuleSet.TimerMessages = value;
				}
			}
		}

		/// <summary>
		/// Array-formula record attached to this cell. Its AdminDb carries the array's own tokens.
		/// Reference shifts, saves and alias conversion also update it.
		/// </summary>
		internal TArrayRecord id03f0af05382403e9b4d0325851df9a7
		{
			get
			{
				if (EmptyRuleSet == null)
				{
					return null;
				}
				return EmptyRuleSet.RightShiftRole;
			}
			set
			{
				if (value == null)
				{
					if (EmptyRuleSet == null)
					{
						return;
					}
					EmptyRuleSet.RightShiftRole = null;
					if (EmptyRuleSet.ObjectParse())
					{
						EmptyRuleSet = null;
					}
				}
				else
				{
					if (EmptyRuleSet == null)
					{
						EmptyRuleSet = new JobDetailImpl();
					}
					EmptyRuleSet.RightShiftRole = value;
				}
			}
		}

		/// <summary>
		/// Payload layout read here: bytes 0-1 row, 2-3 column, 6-13 cached result, 14-15 options,
		/// 20-21 token length, and tokens from offset 22.
		/// </summary>
		private TFormulaRecord(TNameList globals, byte[] data, TTokenCache loadContext)
		{
			this.ExpiryDate = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0);
			this.MaxReadCount = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2);
			bool flag;
			bool flag2;
			// Parsing the tokens also reports whether tags 344 and 515 occur, so no separate
			// AddMethods pass is needed for loaded records.
			this.Prepare0 = PixelateEffect.TestJavaScript(globals, this.ExpiryDate, this.MaxReadCount, data, 22, FlexCel.Core.ByteArrayConverter.GetUInt16(data, 20), false, loadContext, out flag, out flag2);
			this.s254f2a39a1cb47a9b869b85c6179dde9 = flag;
			this.q4acf4c31714d4358b6cd99939e5a579e = flag2;
			this.EmptyRuleSet = null;
			this.CalcDoneStamp = (TRecalcCounter)(ushort)0;
			this.CalcStartStamp = (TRecalcCounter)(ushort)0;
			this.PreviewPlace = null;
			this.SubHeaps = null;
			this.PopupHeight = checked((ushort)FlexCel.Core.ByteArrayConverter.GetUInt16(data, 14));
			this.TestEndMarker = null;
			// When bytes 12-13 are not 65535, bytes 6-13 are a plain double. Otherwise byte 6 is a
			// type tag and byte 8 carries the value. Example: a true bool has data[6] = 1 and
			// data[8] = 1.
			if (FlexCel.Core.ByteArrayConverter.GetUInt16(data, 12) != 65535)
			{
				this.TestEndMarker = BitConverter.ToDouble(data, 6);
				return;
			}
			byte b = data[6];
			switch (b)
			{
			case 0:
				// Type 0 stores an empty string as a placeholder. The real text can be stored
				// later through WrapNode.
				this.TestEndMarker = string.Empty;
				return;
			case 1:
				this.TestEndMarker = (data[8] == 1);
				return;
			case 2:
				// Error code in byte 8. Any code not listed below leaves TestEndMarker null.
				b = data[8];
				if (b == 0)
				{
					this.TestEndMarker = TFlxFormulaErrorValue.ErrNull;
					return;
				}
				if (b == 7)
				{
					this.TestEndMarker = TFlxFormulaErrorValue.ErrDiv0;
					return;
				}
				if (b == 15)
				{
					this.TestEndMarker = TFlxFormulaErrorValue.ErrValue;
					return;
				}
				if (b == 23)
				{
					this.TestEndMarker = TFlxFormulaErrorValue.ErrRef;
					return;
				}
				if (b == 29)
				{
					this.TestEndMarker = TFlxFormulaErrorValue.ErrName;
					return;
				}
				if (b == 36)
				{
					this.TestEndMarker = TFlxFormulaErrorValue.ErrNum;
					return;
				}
				if (b == 42)
				{
					this.TestEndMarker = TFlxFormulaErrorValue.ErrNA;
					return;
				}
				if (b == 43)
				{
					this.TestEndMarker = TFlxFormulaErrorValue.ErrGettingData;
					return;
				}
				if (b == 48)
				{
					this.TestEndMarker = TFlxFormulaErrorValue.ErrCalc;
					return;
				}
				if (b == 49)
				{
					this.TestEndMarker = TFlxFormulaErrorValue.ErrSpill;
					return;
				}
				if (b != 50)
				{
					return;
				}
				this.TestEndMarker = TFlxFormulaErrorValue.ErrField;
				return;
			case 3:
				// Type 3 is the empty-string result, the same code VariablesTest1 writes for a
				// zero-length string.
				this.TestEndMarker = string.Empty;
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Builds a record from tokens that are already parsed. Any value goes through GetTypes, so
		/// only allowed result types are cached. The done stamp starts at 1 and the start stamp at
		/// 0.
		/// </summary>
		internal TFormulaRecord(int row, int col, TXlsCellRange arrayRange, TParsedTokenList formula, TParsedTokenList arrayFormula, object value, int optionFlags, bool dates1904, int arrayOptions, bool bxFlag)
		{
			this.CalcStartStamp = (TRecalcCounter)(ushort)0;
			this.PreviewPlace = null;
			this.SubHeaps = null;
			this.ExpiryDate = row;
			this.MaxReadCount = col;
			this.TestEndMarker = null;
			this.m36a054a246c94deeb0e65d537e5915c2 = bxFlag;
			this.GetTypes(value, dates1904);
			this.CalcDoneStamp = (TRecalcCounter)(ushort)1;
			this.PopupHeight = checked((ushort)optionFlags);
			this.Prepare0 = formula;
			if (arrayFormula != null)
			{
				// Only an array formula creates an attached array record. Passing null for
				// arrayFormula clears any slot the holder might have.
				this.id03f0af05382403e9b4d0325851df9a7 = new TArrayRecord(545, arrayRange, arrayFormula, arrayOptions);
			}
			else
			{
				this.id03f0af05382403e9b4d0325851df9a7 = null;
			}
			// A null formula skips the tag scan, so both tag flags keep their default false.
			if (this.Prepare0 != null)
			{
				bool flag;
				bool flag2;
				this.AddMethods(out flag, out flag2);
				this.s254f2a39a1cb47a9b869b85c6179dde9 = flag;
				this.q4acf4c31714d4358b6cd99939e5a579e = flag2;
			}
		}

		/// <summary>
		/// Builds from the binary payload, exactly like ParseNull below.
		/// </summary>
		internal static TFormulaRecord AsXmlDocument(TNameList globals, byte[] data, TTokenCache loadContext)
		{
			return new TFormulaRecord(globals, data, loadContext);
		}

		internal static TFormulaRecord ParseNull(TNameList globals, byte[] data, TTokenCache loadContext)
		{
			return new TFormulaRecord(globals, data, loadContext);
		}

		/// <summary>
		/// Same value as AwaitResult returns.
		/// </summary>
		internal override int RecordId
		{
			get
			{
				return 6;
			}
		}

		internal override byte AwaitResult()
		{
			return 6;
		}

		/// <summary>
		/// Scans every token for function tokens with tags 344 and 515. The list's current position
		/// is saved with AssignTest and restored in finally, so a caller walking the same list is
		/// not disturbed, even when scanning throws.
		/// </summary>
		private void AddMethods(out bool hasTag344, out bool hasTag515)
		{
			hasTag344 = false;
			hasTag515 = false;
			int num = this.Prepare0.AssignTest();
			try
			{
				this.Prepare0.AddEdgeToSEL();
				while (!this.Prepare0.AddVariables())
				{
					FlexCel.Core.TFunctionToken specialMessage = this.Prepare0.DoDecode() as FlexCel.Core.TFunctionToken;
					if (specialMessage != null)
					{
						if (specialMessage.Substitute2().LastTag == 344)
						{
							hasTag344 = true;
						}
						if (specialMessage.Substitute2().LastTag == 515)
						{
							hasTag515 = true;
						}
					}
				}
			}
			finally
			{
				this.Prepare0.FillProperties(num);
			}
		}

		internal void UpdateValue()
		{
			// Clears the cached result. GetFakePeoples and the save paths then see a null value.
			this.TestEndMarker = null;
		}

		internal void TestHsl()
		{
			// Sets bit 2. SaveToStream strips it with "& -3", so it never reaches the binary
			// record.
			this.PopupHeight = checked((byte)(this.PopupHeight | 2));
		}

		/// <summary>
		/// True only for a non-empty string. An empty string is fully encoded in the 8-byte value
		/// (type 3), so it needs no extra string record.
		/// </summary>
		private bool HasStringValue
		{
			get
			{
				string text = this.TestEndMarker as string;
				return text != null && text.Length > 0;
			}
		}

		/// <summary>
		/// Each access returns a new wrapper around the text, or null when there is no non-empty
		/// string.
		/// </summary>
		private Retail StringValueRecord
		{
			get
			{
				string text;
				if ((text = (this.TestEndMarker as string)) != null && text.Length > 0)
				{
					return new Retail(text);
				}
				return null;
			}
		}

		internal bool SetField()
		{
			return PixelateEffect.GetTranslation(this.Prepare0, false);
		}

		internal bool GetFieldProps(TExternalReferences router)
		{
			return PixelateEffect.TestTwoSymbols(this.Prepare0, router);
		}

		/// <summary>
		/// Resets the done stamp here and on the array record. A later recalc with any non-zero
		/// stamp then evaluates the cell again instead of skipping it.
		/// </summary>
		internal void BuildTextMap()
		{
			this.CalcDoneStamp = (TRecalcCounter)(ushort)0;
			if (this.id03f0af05382403e9b4d0325851df9a7 != null)
			{
				this.id03f0af05382403e9b4d0325851df9a7.Hostname = (TRecalcCounter)(ushort)0;
			}
		}

		/// <summary>
		/// Resets the start stamp here and on the array record, so the next evaluation does not
		/// mistake this cell for one still in progress.
		/// </summary>
		internal void AsWriteAll()
		{
			this.CalcStartStamp = (TRecalcCounter)(ushort)0;
			if (this.id03f0af05382403e9b4d0325851df9a7 != null)
			{
				this.id03f0af05382403e9b4d0325851df9a7.CopyIdElement = (TRecalcCounter)(ushort)0;
			}
		}

		internal override bool sce47ca3bf71b4a09a4bab12424767283
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The copy gets its own token list and data-table and array records, and no cached value.
		/// Its stamps are reset, so it will be recalculated. Its links and reference cache are
		/// cleared.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext context)
		{
			TFormulaRecord formulaRecord = (TFormulaRecord)base.DoCopy(context);
			formulaRecord.ExpiryDate = this.ExpiryDate;
			formulaRecord.Prepare0 = this.Prepare0.Reshow();
			formulaRecord.TestEndMarker = null;
			// Nulled before the two setters below run, so they allocate a holder for the copy
			// instead of writing into one obtained from the source.
			formulaRecord.EmptyRuleSet = null;
			formulaRecord.l09c8f38f4115436baa54236e13dc8bb7 = (TDataTableRecord)TBaseRecord.CopyOrNull(this.l09c8f38f4115436baa54236e13dc8bb7, context);
			formulaRecord.id03f0af05382403e9b4d0325851df9a7 = (TArrayRecord)TBaseRecord.CopyOrNull(this.id03f0af05382403e9b4d0325851df9a7, context);
			formulaRecord.BuildTextMap();
			formulaRecord.AsWriteAll();
			formulaRecord.PreviewPlace = null;
			formulaRecord.SubHeaps = null;
			formulaRecord.AutoMaps = null;
			return formulaRecord;
		}

		/// <summary>
		/// Returns a separate copy of the tokens, as DoCopy does, so callers cannot change this
		/// record's list.
		/// </summary>
		internal TParsedTokenList BoundedLength()
		{
			return this.Prepare0.Reshow();
		}

		/// <summary>
		/// Handles an insert of rowCount or colCount copies of range. The cell's own position moves
		/// only when source and destination sheets match. Example: range rows 5-7 (3 rows) and
		/// rowCount 2, for a cell in the range's columns at or below the top: the row is moved by 2
		/// * 3 = 6, checked against Max_Rows with ErrTooManyRows.
		/// </summary>
		internal void AssertRegister(int row, TXlsCellRange range, int rowCount, int colCount, TCopyContext context)
		{
			if (context.GotoRemoval >= 0 && context.LoginButton == context.GotoRemoval)
			{
				if (rowCount != 0 && row >= range.Top && this.MaxReadCount <= range.Right && this.MaxReadCount >= range.Left)
				{
					NormalRequest.CreateClient(ref this.ExpiryDate, checked(rowCount * range.RowCount), FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
				}
				if (colCount != 0 && this.MaxReadCount >= range.Left && this.ExpiryDate <= range.Bottom && this.ExpiryDate >= range.Top)
				{
					NormalRequest.CreateClient(ref this.MaxReadCount, checked(colCount * range.ColCount), FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
				}
			}
			// The formula, data table and array are adjusted after the position, so they see the
			// updated row and column where they read them.
			this.GetPoints4(row, range, rowCount, colCount, 0, 0, context);
			if (this.l09c8f38f4115436baa54236e13dc8bb7 != null)
			{
				this.l09c8f38f4115436baa54236e13dc8bb7.MinimiseClick(range, rowCount, colCount);
			}
			if (this.id03f0af05382403e9b4d0325851df9a7 != null)
			{
				this.id03f0af05382403e9b4d0325851df9a7.CreateHash(row, this.MaxReadCount, range, rowCount, colCount, context);
			}
		}

		/// <summary>
		/// Moves the range so its top-left is newRow,newCol. A cell inside the range on the same
		/// sheet shifts by the same delta. Example: range top 2, newRow 10, cell row 4: delta 8, so
		/// the new row is 12.
		/// </summary>
		internal void FromRgbColor(TXlsCellRange range, int newRow, int newCol, TCopyContext context)
		{
			if (context.LoginButton == context.GotoRemoval && range.HasRow(this.ExpiryDate) && range.HasCol(this.MaxReadCount))
			{
				if (newRow != range.Top)
				{
					NormalRequest.CreateClient(ref this.ExpiryDate, checked(newRow - range.Top), FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
				}
				if (newCol != range.Left)
				{
					NormalRequest.CreateClient(ref this.MaxReadCount, checked(newCol - range.Left), FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
				}
			}
			// Runs after the position update. ParseFloat and HandleContains read ExpiryDate and
			// MaxReadCount, so they get the moved position.
			this.ParseFloat(range, newRow, newCol, context);
			if (this.l09c8f38f4115436baa54236e13dc8bb7 != null)
			{
				this.l09c8f38f4115436baa54236e13dc8bb7.ReadDictionary(range, newRow, newCol);
			}
			if (this.id03f0af05382403e9b4d0325851df9a7 != null)
			{
				this.id03f0af05382403e9b4d0325851df9a7.HandleContains(this.ExpiryDate, this.MaxReadCount, range, newRow, newCol, context);
			}
		}

		/// <summary>
		/// Used when the cell is copied with offsets. References and the array are adjusted using
		/// the old position first, and only then does the cell itself move by rowOffset and
		/// colOffset.
		/// </summary>
		internal override void NeedsId(TXlsCellRange range, int row, int rowOffset, int colOffset, TCopyContext context)
		{
			this.GetPoints4(row, range, 0, 0, rowOffset, colOffset, context);
			if (this.l09c8f38f4115436baa54236e13dc8bb7 != null)
			{
				this.l09c8f38f4115436baa54236e13dc8bb7.PerformTest(rowOffset, colOffset);
			}
			if (this.id03f0af05382403e9b4d0325851df9a7 != null)
			{
				this.id03f0af05382403e9b4d0325851df9a7.GetSetPublic(row, this.MaxReadCount, rowOffset, colOffset, context, range);
			}
			this.ExpiryDate = checked(this.ExpiryDate + rowOffset);
			this.MaxReadCount = checked(this.MaxReadCount + colOffset);
		}

		/// <summary>
		/// Shared reference adjuster for inserts and offset copies. The AutoMaps shortcut is tried
		/// only for pure inserts, where both offsets are zero. Otherwise the cache is reset, and a
		/// token error becomes ErrBadFormula with the 1-based row and column.
		/// </summary>
		private void GetPoints4(int row, TXlsCellRange range, int rowCount, int colCount, int rowOffset, int colOffset, TCopyContext context)
		{
			if (this.AutoMaps != null && rowOffset == 0 && colOffset == 0 && this.AutoMaps.ClassInit(range, context, rowCount, colCount))
			{
				return;
			}
			this.StringTest();
			try
			{
				PixelateEffect.AddAcceptType(this.Prepare0, range, row, this.MaxReadCount, rowCount, colCount, rowOffset, colOffset, context, true, this.AutoMaps);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, new object[]
				{
					checked(row + 1),
					checked(this.MaxReadCount + 1),
					ex.Token
				});
			}
		}

		private void ParseFloat(TXlsCellRange range, int newRow, int newCol, TCopyContext context)
		{
			// Skipping needs ClassInit to accept both the source range and its moved copy.
			// Otherwise the tokens are rewritten.
			if (this.AutoMaps != null && this.AutoMaps.ClassInit(range, context, 1, 0) && this.AutoMaps.ClassInit(range.Offset(newRow, newCol), context, 1, 0))
			{
				return;
			}
			this.StringTest();
			try
			{
				PixelateEffect.ShiftLeftTest(this.Prepare0, range, this.ExpiryDate, this.MaxReadCount, newRow, newCol, context, this.AutoMaps);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, new object[]
				{
					checked(this.ExpiryDate + 1),
					checked(this.MaxReadCount + 1),
					ex.Token
				});
			}
		}

		/// <summary>
		/// The first call creates the cache. Later calls reset the existing one through TestPull
		/// instead of allocating again.
		/// </summary>
		public void StringTest()
		{
			if (this.AutoMaps == null)
			{
				this.AutoMaps = new TFormulaReferences();
				return;
			}
			this.AutoMaps.TestPull();
		}

		public void FixHoleLinkage()
		{
			// Drops the cache when either ExitTime or FinallySym is not -1, so the next StringTest
			// builds a fresh one.
			if (this.AutoMaps != null && (this.AutoMaps.ExitTime != -1 || this.AutoMaps.FinallySym != -1))
			{
				this.AutoMaps = null;
			}
		}

		internal void SwitchOverBool(TCopyContext context)
		{
			// Applied to the main formula and, when present, to the array formula's tokens as
			// well.
			PixelateEffect.SetBoundary(this.Prepare0, context);
			if (this.id03f0af05382403e9b4d0325851df9a7 != null && this.id03f0af05382403e9b4d0325851df9a7.AdminDb != null)
			{
				PixelateEffect.SetBoundary(this.id03f0af05382403e9b4d0325851df9a7.AdminDb, context);
			}
		}

		internal void GetTopicSender(string oldName, string newName)
		{
			this.Prepare0.RemoveTail(oldName, newName);
		}

		/// <summary>
		/// Calls PixelateEffect.SetupDocuments on the tokens. An ETokenException becomes
		/// ErrBadFormula carrying the 1-based position and the token.
		/// </summary>
		private void StubCompiler(int row, int col, AtomController controller)
		{
			try
			{
				PixelateEffect.SetupDocuments(this.Prepare0, row, col, controller);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, new object[]
				{
					checked(row + 1),
					checked(col + 1),
					ex.Token
				});
			}
		}

		internal void ReadLeb128(TParsedTokenList formula, int row, AtomController controller)
		{
			// Uses the stored column, so only the row has to be supplied.
			this.Equality4(formula, row, this.MaxReadCount, controller);
		}

		/// <summary>
		/// Replaces the formula with a copy of the given list, so the caller keeps ownership of its
		/// own list. It then clears option bit 8, runs SetupDocuments and recomputes both tag flags
		/// from the new tokens.
		/// </summary>
		internal void Equality4(TParsedTokenList formula, int row, int col, AtomController controller)
		{
			this.Prepare0 = formula.Reshow();
			this.PopupHeight &= 65527;
			this.StubCompiler(row, col, controller);
			bool flag;
			bool flag2;
			this.AddMethods(out flag, out flag2);
			this.s254f2a39a1cb47a9b869b85c6179dde9 = flag;
			this.q4acf4c31714d4358b6cd99939e5a579e = flag2;
		}

		/// <summary>
		/// Succeeds only for a one-token formula whose token is a WeatherInfo. It packs
		/// DelegateRemove into the high 32 bits and Closing into the low 32. Example: 3 and 4 give
		/// 3 * 2^32 + 4 = 12884901892. A miss leaves the key at 0.
		/// </summary>
		internal bool TraverseChunk(out ulong key)
		{
			key = 0uL;
			if (this.Prepare0.Count != 1)
			{
				return false;
			}
			int num = this.Prepare0.AssignTest();
			try
			{
				this.Prepare0.AddEdgeToSEL();
				FlexCel.Core.WeatherInfo weatherInfo = this.Prepare0.DoDecode() as FlexCel.Core.WeatherInfo;
				if (weatherInfo != null)
				{
					key = checked(((ulong)weatherInfo.DelegateRemove << 32) + (ulong)weatherInfo.Closing);
				}
				return weatherInfo != null;
			}
			finally
			{
				this.Prepare0.FillProperties(num);
			}
		}

		internal void WrapNode(string value)
		{
			// Stores a string result directly, bypassing GetTypes.
			this.TestEndMarker = value;
		}

		/// <summary>
		/// With precision-as-displayed enabled, a numeric result is first replaced by what the
		/// cell's format shows. NaN or infinity, tested on the original value, becomes #NUM! before
		/// GetTypes stores it.
		/// </summary>
		private void LoadDefinition(object value, bool dates1904, ExcelFile workbook, int sheet)
		{
			double num;
			object obj = value;
			if (workbook.OptionsPrecisionAsDisplayed && TExcelTypes.ObjectToCellType(value) == TCellType.Number)
			{
				obj = this.TestDistinctY(value, workbook, obj, sheet);
			}
			if (FlxUtils.IsValType<double>(value, out num) && (double.IsNaN(num) || double.IsInfinity(num)))
			{
				obj = TFlxFormulaErrorValue.ErrNum;
			}
			this.GetTypes(obj, dates1904);
		}

		private object TestDistinctY(object value, ExcelFile workbook, object result, int sheet)
		{
			// Reads the format shown at this cell. The workbook call is 1-based, hence the +1 on
			// row and column.
			string text = checked(workbook.GetCellVisibleFormatDef(sheet, this.ExpiryDate + 1, this.MaxReadCount + 1)).Format;
			if (text != null && text.Length > 0)
			{
				double num = Convert.ToDouble(value, CultureInfo.CurrentCulture);
				FlexCel.Core.Attendee explicitBlock = new FlexCel.Core.Attendee(CultureInfo.InvariantCulture, text);
				bool flag;
				bool flag2;
				bool flag3;
				string testPlans = explicitBlock.EnableTracing(num, out flag, out flag2, out flag3);
				// When the third flag is set the value stays unchanged. When the first flag is
				// false the result becomes a string of hashes.
				if (flag3)
				{
					return result;
				}
				if (!flag)
				{
					result = "###################";
				}
				else if (testPlans != null && testPlans.Length > 0)
				{
					// Counts '#' and '0' after the last '.' in the returned text, plus two per
					// '%'. Example: "0.00%" gives 2 + 1 * 2 = 4. No count is made unless at least
					// one '#' or '0' appears.
					int num2 = -1;
					int num3 = 0;
					int num4 = 0;
					bool flag4 = false;
					for (int i = 0; i < testPlans.Length; i = checked(i + 1))
					{
						switch (testPlans[i])
						{
						case '#':
						case '0':
							if (num2 >= 0)
							{
								num3 = checked(num3 + 1);
							}
							flag4 = true;
							break;
						case '%':
							num4 = checked(num4 + 1);
							break;
						default:
							if (testPlans[i] == '.')
							{
								num2 = i;
								num3 = 0;
							}
							break;
						}
					}
					if (flag4)
					{
						result = FlexCel.Core.TParsedToken.GetComment(num, checked(num3 + num4 * 2));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Normalises any result to a type the cell can hold. A missing argument counts as empty
		/// and becomes 0.0. A ScriptBundle becomes #CALC!. A DateTime becomes its serial number
		/// under the 1900 or 1904 system. Any other type becomes #N/A.
		/// </summary>
		private void GetTypes(object value, bool dates1904)
		{
			if (value is double)
			{
				this.TestEndMarker = value;
				return;
			}
			this.TestEndMarker = null;
			// TMissingArg results are treated as empty, and ScriptBundle results as #CALC!.
			if (value is TMissingArg)
			{
				value = null;
			}
			if (value is ScriptBundle)
			{
				value = TFlxFormulaErrorValue.ErrCalc;
			}
			switch (TExcelTypes.ObjectToCellType(value))
			{
			case TCellType.Number:
			{
				double num = Convert.ToDouble(value, CultureInfo.CurrentCulture);
				this.TestEndMarker = num;
				return;
			}
			case TCellType.String:
				this.TestEndMarker = value.ToString();
				return;
			case TCellType.DateTime:
			{
				double num2 = FlxDateTime.ToOADate((DateTime)value, dates1904);
				this.TestEndMarker = num2;
				return;
			}
			case TCellType.Bool:
				this.TestEndMarker = value;
				return;
			case TCellType.Error:
				this.TestEndMarker = (TFlxFormulaErrorValue)value;
				return;
			case TCellType.Empty:
			{
				double num3 = 0.0;
				this.TestEndMarker = num3;
				return;
			}
			default:
				this.TestEndMarker = TFlxFormulaErrorValue.ErrNA;
				return;
			}
		}

		/// <summary>
		/// Packs the cached result into 8 bytes, mirroring the constructor's decoding. A double is
		/// written as is. Other types get type code 0 (string), 1 (bool), 2 (error) or 3 (empty
		/// string) in byte 0, the value in byte 2, and 65535 in bytes 6-7. Example: true gives
		/// 1,0,1,0,0,0 followed by the marker.
		/// </summary>
		private byte[] VariablesTest1()
		{
			double valueD;
			if (FlxUtils.IsValType<double>(this.TestEndMarker, out valueD))
			{
				return BitConverter.GetBytes(valueD);
			}
			string text;
			byte[] array = new byte[8];
			if (FlxUtils.IsType<string>(this.TestEndMarker, out text))
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(array, 6, 65535);
				if (text.Length == 0)
				{
					array[0] = 3;
				}
			}
			else if (this.TestEndMarker is bool)
			{
				array[0] = 1;
				if (Convert.ToBoolean(this.TestEndMarker, CultureInfo.CurrentCulture))
				{
					array[2] = 1;
				}
				else
				{
					array[2] = 0;
				}
				FlexCel.Core.ByteArrayConverter.SetUInt16(array, 6, 65535);
			}
			else
			{
				TFlxFormulaErrorValue tflxFormulaErrorValue2;
				// Null or any other unhandled value is saved as #N/A.
				TFlxFormulaErrorValue tflxFormulaErrorValue = (!FlxUtils.IsValType<TFlxFormulaErrorValue>(this.TestEndMarker, out tflxFormulaErrorValue2)) ? TFlxFormulaErrorValue.ErrNA : tflxFormulaErrorValue2;
				array[0] = 2;
				array[2] = checked((byte)tflxFormulaErrorValue);
				FlexCel.Core.ByteArrayConverter.SetUInt16(array, 6, 65535);
			}
			return array;
		}

		/// <summary>
		/// Builds the public formula object: the text (left null when options.InvalidHandle is
		/// set), the cached value, the tokens, the array tokens and the array or table span. If
		/// text conversion throws FlexCelException, the text becomes the start-formula token
		/// followed by the #N/A error string.
		/// </summary>
		internal override object GetFakePeoples(ISharedFormulaSource sheetData, ref FlexCel.Core.FermionTerm options)
		{
			TParsedTokenList jpegFormat = (this.id03f0af05382403e9b4d0325851df9a7 == null) ? null : this.id03f0af05382403e9b4d0325851df9a7.AdminDb;
			string text = null;
			try
			{
				if (!options.InvalidHandle)
				{
					text = TFormulaToText.CtorsCache(this.Prepare0, this.ExpiryDate, this.MaxReadCount, sheetData, options);
				}
			}
			catch (FlexCelException)
			{
				text = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
			}
			TFormulaSpan siblingPublicKey = this.CreateSibling(sheetData);
			return new TFormula(text, this.TestEndMarker, this.Prepare0, jpegFormat, true, siblingPublicKey);
		}

		internal override double StartEditing(out TCellType cellType, out TFlxFormulaErrorValue error)
		{
			// Converts the effective value, which comes from MultiCellData when that slot is set,
			// into a number, a cell type and an error.
			return TExcelTypes.ListBlobsImpl(this.ta238c0736d8c43e9b291d121aed10d5c, out cellType, out error);
		}

		/// <summary>
		/// Returns the size of the array or data table this cell's one-token formula points to. The
		/// bool says whether this cell itself holds that record. A null sheetData or no match gives
		/// the default span.
		/// </summary>
		private TFormulaSpan CreateSibling(ISharedFormulaSource sheetData)
		{
			TFormulaSpan result = default(TFormulaSpan);
			if (sheetData == null)
			{
				return result;
			}
			TArrayRecord arrayRecord;
			int arrayRow;
			int arrayCol;
			int rowCount;
			int colCount;
			if (this.MarkAsReadTest(sheetData, out arrayRecord, out arrayRow, out arrayCol, out rowCount, out colCount))
			{
				result = new TFormulaSpan(rowCount, colCount, this.id03f0af05382403e9b4d0325851df9a7 != null);
			}
			else
			{
				TDataTableRecord nlogger;
				if (this.GetReadPoint(sheetData, out nlogger, out arrayRow, out arrayCol, out rowCount, out colCount))
				{
					result = new TFormulaSpan(rowCount, colCount, this.l09c8f38f4115436baa54236e13dc8bb7 != null);
				}
			}
			return result;
		}

		/// <summary>
		/// Write order: the 8-byte value, the options without bit 2, four zero bytes, the tokens,
		/// then any array record, data table and string record. TotalStreamSize counts the same
		/// parts.
		/// </summary>
		internal override void SaveToStream(IXlsStreamWriter writer, TSaveData context, int row)
		{
			this.CommitAsync(writer);
			writer.ExpandNodes(checked((ushort)((int)this.PopupHeight & -3)));
			writer.CreatePush(TFormulaRecord.MustInherit, 4);
			PixelateEffect.CanProcess4(context.EndXPos.Names, writer, TFormulaKind.Receiver, this.Prepare0, true);
			if (this.id03f0af05382403e9b4d0325851df9a7 != null)
			{
				this.id03f0af05382403e9b4d0325851df9a7.OraclePaging(writer, row, this.MaxReadCount, context);
			}
			if (this.l09c8f38f4115436baa54236e13dc8bb7 != null)
			{
				this.l09c8f38f4115436baa54236e13dc8bb7.SaveToStream(writer, context, row);
			}
			if (this.HasStringValue)
			{
				this.StringValueRecord.EmitAssign(writer);
			}
		}

		private void CommitAsync(IXlsStreamWriter writer)
		{
			byte[] array = this.VariablesTest1();
			writer.CreatePush(array, array.Length);
		}

		/// <summary>
		/// This path always raises an internal error. The compact format is written by
		/// ScaleRectangle instead, which takes an explicit column and format.
		/// </summary>
		internal override void SaveToPxl(TPxlStream writer, int row, TPxlSaveData context)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal, Array.Empty<object>());
		}

		/// <summary>
		/// When StrongConnect returns null, a full formula entry is written: tag 6, row, byte
		/// column, format, value, option bit 1, token length and bytes, then any string. Otherwise
		/// only the cached value is written as a plain cell. A string value uses tag 4 through the
		/// shared-string writer, and a null value writes nothing.
		/// </summary>
		internal void ScaleRectangle(TPxlStream writer, int row, int col, int xf, TPxlSaveData context)
		{
			SparkleSetup sparkleSetup = new SparkleSetup();
			int num;
			if (sparkleSetup.StrongConnect(TFormulaEncoder.Encode(context.Drvdcls.Names, this.Prepare0, TFormulaKind.Receiver, out num), 0, context.Drvdcls, context.Drvdcls.ExternalReferences) == null)
			{
				writer.WriteByte(6);
				writer.WriteUInt16(checked((ushort)row));
				writer.WriteByte(checked((byte)col));
				writer.WriteUInt16(context.PromptToLogin(xf));
				writer.Write(this.VariablesTest1(), 0, 8);
				writer.WriteByte(checked((byte)((int)this.PopupHeight & 1)));
				int num2 = sparkleSetup.TotalLength;
				writer.WriteUInt16(checked((ushort)num2));
				byte[] array = new byte[num2];
				sparkleSetup.AddAfterStop(array, 0);
				writer.Write(array, 0, num2);
				if (this.HasStringValue)
				{
					this.StringValueRecord.WriteBySize(writer);
				}
			}
			else
			{
				double num3;
				bool flag;
				TFlxFormulaErrorValue tflxFormulaErrorValue;
				object testEndMarker = this.TestEndMarker;
				if (FlxUtils.IsValType<double>(testEndMarker, out num3))
				{
					TCellEntry cellEntry = new TCellEntry(col, xf, new MethodExpr(num3));
					cellEntry.ToProperty(writer, row, context, true, 1);
				}
				else if (FlxUtils.IsValType<bool>(testEndMarker, out flag))
				{
					TCellEntry fooConnection2 = new TCellEntry(col, xf, new MyBinaryWriter(flag));
					fooConnection2.ToProperty(writer, row, context, true, 1);
				}
				else if (FlxUtils.IsValType<TFlxFormulaErrorValue>(testEndMarker, out tflxFormulaErrorValue))
				{
					TCellEntry fooConnection3 = new TCellEntry(col, xf, new MyBinaryWriter(tflxFormulaErrorValue));
					fooConnection3.ToProperty(writer, row, context, true, 1);
				}
				else if (testEndMarker != null)
				{
					writer.WriteByte(4);
					writer.WriteUInt16(checked((ushort)row));
					writer.WriteByte(checked((byte)col));
					writer.WriteUInt16(context.PromptToLogin(xf));
					TSharedString.TestBoolean(writer, row, Convert.ToString(testEndMarker, CultureInfo.InvariantCulture), context);
				}
			}
		}

		internal override int TotalDataSize()
		{
			// Adds 16 bytes of fixed formula fields and the encoded token length to the base size.
			return checked(base.TotalDataSize() + 16 + PixelateEffect.Test2x0(this.Prepare0, TFormulaKind.Receiver));
		}

		internal override int TotalStreamSize()
		{
			// Adds 4 to the data size, plus the stream sizes of the attached records and the
			// string record, matching what SaveToStream writes.
			int num = checked(this.TotalDataSize() + 4);
			if (this.l09c8f38f4115436baa54236e13dc8bb7 != null)
			{
				num = checked(num + this.l09c8f38f4115436baa54236e13dc8bb7.TotalStreamSize());
			}
			if (this.id03f0af05382403e9b4d0325851df9a7 != null)
			{
				num = checked(num + this.id03f0af05382403e9b4d0325851df9a7.TotalStreamSize());
			}
			if (this.HasStringValue)
			{
				num = checked(num + this.StringValueRecord.c53cd5532d3b74709a58268197751f680);
			}
			return num;
		}

		/// <summary>
		/// An array result collapses to its top-left element, or to #N/A when the array has no rows
		/// or no columns. Scalars pass through unchanged.
		/// </summary>
		private static object GetGetMethod([Alias("TFormulaValue")] object value)
		{
			object[,] array = value as object[,];
			if (array != null)
			{
				if (array.GetLength(0) > 0 && array.GetLength(1) > 0)
				{
					return array[0, 0];
				}
				return TFlxFormulaErrorValue.ErrNA;
			}
			return value;
		}

		internal bool t628168c82fe74363a8af60dffa07ac61
		{
			get
			{
				return this.Prepare0.TestFindByName();
			}
		}

		/// <summary>
		/// True when the whole formula is a single MockDbFactory token, the kind GetReadPoint
		/// resolves to a data table.
		/// </summary>
		internal bool gf18d275d4b914a0e8f309c3eb5d906d9
		{
			get
			{
				if (this.Prepare0.Count != 1)
				{
					return false;
				}
				int num = this.Prepare0.AssignTest();
				bool result;
				try
				{
					this.Prepare0.AddEdgeToSEL();
					result = this.Prepare0.DoDecode() is FlexCel.Core.MockDbFactory;
				}
				finally
				{
					this.Prepare0.FillProperties(num);
				}
				return result;
			}
		}

		/// <summary>
		/// For a one-token WeatherInfo formula, reads the anchor position and asks sheetData for
		/// the array record stored there. The row and column counts come from that record. The
		/// token position is restored in finally.
		/// </summary>
		private bool MarkAsReadTest(ISharedFormulaSource sheetData, out TArrayRecord arrayFormula, out int arrayRow, out int arrayCol, out int rowCount, out int colCount)
		{
			arrayRow = 0;
			arrayCol = 0;
			arrayFormula = null;
			rowCount = 0;
			colCount = 0;
			if (this.Prepare0.Count != 1)
			{
				return false;
			}
			int num = this.Prepare0.AssignTest();
			bool result;
			try
			{
				this.Prepare0.AddEdgeToSEL();
				FlexCel.Core.WeatherInfo weatherInfo = this.Prepare0.DoDecode() as FlexCel.Core.WeatherInfo;
				if (weatherInfo == null)
				{
					result = false;
				}
				else
				{
					arrayRow = weatherInfo.DelegateRemove;
					arrayCol = weatherInfo.Closing;
					if (!sheetData.GetCompiler(arrayRow, arrayCol, out arrayFormula) || arrayFormula == null)
					{
						result = false;
					}
					else
					{
						rowCount = arrayFormula.z3c06baa0048e485e8fdcf197c8c15331;
						colCount = arrayFormula.h10d8711153cf4cb6b38a0bc352d2ed7a;
						result = true;
					}
				}
			}
			finally
			{
				this.Prepare0.FillProperties(num);
			}
			return result;
		}

		/// <summary>
		/// Same as MarkAsReadTest, but for a MockDbFactory token and a data table. The counts are
		/// inclusive bounds. Example: rows 2 to 6 give 6 - 2 + 1 = 5.
		/// </summary>
		private bool GetReadPoint(ISharedFormulaSource sheetData, out TDataTableRecord table, out int tableRow, out int tableCol, out int rowCount, out int colCount)
		{
			tableRow = 0;
			tableCol = 0;
			table = null;
			rowCount = 0;
			colCount = 0;
			if (this.Prepare0.Count != 1)
			{
				return false;
			}
			int num = this.Prepare0.AssignTest();
			bool result;
			try
			{
				this.Prepare0.AddEdgeToSEL();
				FlexCel.Core.MockDbFactory mockDbFactory = this.Prepare0.DoDecode() as FlexCel.Core.MockDbFactory;
				if (mockDbFactory == null)
				{
					result = false;
				}
				else
				{
					tableRow = mockDbFactory.OutVar;
					tableCol = mockDbFactory.PopAll;
					if (!sheetData.ResetNotebook(tableRow, tableCol, out table) || table == null)
					{
						result = false;
					}
					else
					{
						rowCount = checked(table.DumpResponse2 - table.PublicField + 1);
						colCount = checked(table.CallConvMask - table.AbStreams + 1);
						result = true;
					}
				}
			}
			finally
			{
				this.Prepare0.FillProperties(num);
			}
			return result;
		}

		/// <summary>
		/// Picks this cell's element from an evaluated array, with a one-wide dimension broadcast
		/// to every cell. Example: a 1x3 array at row 2, col 1 forces row to 0 and returns
		/// values[0,1]. Null, negative or out-of-range offsets give #N/A.
		/// </summary>
		private static object TestMinUtc([Alias("TFormulaValue")] object[,] values, int row, int col)
		{
			if (values == null || row < 0 || col < 0)
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			if (values.GetLength(0) == 1)
			{
				row = 0;
			}
			if (values.GetLength(1) == 1)
			{
				col = 0;
			}
			if (row >= values.GetLength(0) || col >= values.GetLength(1))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return values[row, col];
		}

		/// <summary>
		/// Non-positive sizes clear the slot. A new TypePair, with fresh stamps and value, is made
		/// only when the sizes or extra differ from the current one.
		/// </summary>
		internal void RunItemFunc(int rowCount, int colCount, int extra)
		{
			if (rowCount <= 0 || colCount <= 0)
			{
				this.MultiCellData = null;
				return;
			}
			if (this.MultiCellData == null || this.MultiCellData.SkillModeAuth != rowCount || this.MultiCellData.Softness != colCount || this.MultiCellData.AppFunc != extra)
			{
				this.MultiCellData = new TypePair();
			}
			this.MultiCellData.SkillModeAuth = rowCount;
			this.MultiCellData.Softness = colCount;
			this.MultiCellData.AppFunc = extra;
		}

		/// <summary>
		/// True when evaluation with this stamp has already started on this cell, which is used to
		/// spot circular references.
		/// </summary>
		private bool CopyAELToSEL(TRecalcCounter stamp)
		{
			if (this.MultiCellData == null)
			{
				return this.CalcStartStamp == stamp;
			}
			return this.MultiCellData.KeySelector == stamp;
		}

		/// <summary>
		/// Marks evaluation as started with the stamp. Zero is written back when evaluation ends.
		/// </summary>
		private void CreateTagger(TRecalcCounter stamp)
		{
			if (this.MultiCellData == null)
			{
				this.CalcStartStamp = stamp;
				return;
			}
			this.MultiCellData.KeySelector = stamp;
		}

		/// <summary>
		/// True when the cell has already finished evaluating for this stamp.
		/// </summary>
		private bool IsRelativeTime(TRecalcCounter stamp)
		{
			if (this.MultiCellData == null)
			{
				return this.CalcDoneStamp == stamp;
			}
			return this.MultiCellData.MappingOrder == stamp;
		}

		private void GetDeviceType(TRecalcCounter stamp)
		{
			if (this.MultiCellData == null)
			{
				this.CalcDoneStamp = stamp;
				return;
			}
			this.MultiCellData.MappingOrder = stamp;
		}

		/// <summary>
		/// Stores into the multi-cell slot when it is active. Otherwise the result goes through the
		/// precision and NaN handling of LoadDefinition.
		/// </summary>
		internal void EnableShutdown(object value, bool dates1904, ExcelFile workbook, int sheet)
		{
			if (this.MultiCellData != null)
			{
				this.MultiCellData.HresizeCursor = TExcelTypes.ConvertToAllowedObject(value, dates1904);
				return;
			}
			this.LoadDefinition(value, dates1904, workbook, sheet);
		}

		/// <summary>
		/// Like EnableShutdown, but with no format-based rounding when storing into the cell
		/// itself.
		/// </summary>
		internal void StaticMethod(object value, bool dates1904)
		{
			if (this.MultiCellData != null)
			{
				this.MultiCellData.HresizeCursor = TExcelTypes.ConvertToAllowedObject(value, dates1904);
				return;
			}
			this.GetTypes(value, dates1904);
		}

		/// <summary>
		/// The value reported to readers: the multi-cell result while the slot is set, otherwise
		/// the cell's cached result.
		/// </summary>
		internal object ta238c0736d8c43e9b291d121aed10d5c
		{
			get
			{
				if (this.MultiCellData == null)
				{
					return this.TestEndMarker;
				}
				return this.MultiCellData.HresizeCursor;
			}
		}

		/// <summary>
		/// Evaluates the cell once per stamp. A finished cell returns at once. A set abort state
		/// stores #N/A. Re-entering a cell already started means a circular reference, which stores
		/// #REF! and reports it unless circular recalculation is on. Otherwise the cell is marked
		/// started, evaluated, and marked done.
		/// </summary>
		internal void IsSingular(TCellList sheetData, ExcelFile workbook, int sheet, FlexCel.Core.TEvalState state, TEvaluationId watcher, TRecalcCounter stamp)
		{
			if (this.IsRelativeTime(stamp))
			{
				return;
			}
			if (state.StateDef)
			{
				state.StateDef = true;
				this.StaticMethod(TFlxFormulaErrorValue.ErrNA, false);
				this.GetDeviceType(stamp);
				this.CreateTagger((TRecalcCounter)(ushort)0);
				return;
			}
			if (this.CopyAELToSEL(stamp))
			{
				if (!workbook.OptionsRecalcCircularReferences)
				{
					this.StaticMethod(TFlxFormulaErrorValue.ErrRef, sheetData.mf2fa3fe5fefa459e951d98e9a9d7ba2d);
					workbook.CollectMethods(TUnsupportedFormulaErrorType.CircularReference, null);
					this.GetDeviceType(stamp);
					this.CreateTagger((TRecalcCounter)(ushort)0);
				}
				state.Initiated = (workbook.OptionsRecalcCircularReferences || workbook.GetOccurrences());
				return;
			}
			this.CreateTagger(stamp);
			// Saved because evaluation may replace the multi-cell slot through nested calls. Every
			// path restores it before storing the result.
			TypePair typePair = this.MultiCellData;
			try
			{
				TArrayRecord arrayRecord;
				int arrayRow;
				int arrayCol;
				int rowCount;
				int colCount;
				if (this.MarkAsReadTest(sheetData, out arrayRecord, out arrayRow, out arrayCol, out rowCount, out colCount))
				{
					// The array is evaluated once for all its cells (ClassFinish keeps the result), so it
					// is evaluated at its first cell, whichever cell asks first.
					TFormulaCellContext orderLine = new TFormulaCellContext(workbook, sheet, arrayRow, arrayCol, rowCount, colCount, 0, 0, this.t628168c82fe74363a8af60dffa07ac61);
					// Example: anchor at (4,2) and this cell at (6,3) take values[2,1] from the
					// array result.
					object[,] array = arrayRecord.ClassFinish(orderLine, state, watcher, stamp);
					this.MultiCellData = typePair;
					// The result is stored only when evaluation did not already finish this cell,
					// for example through circular iteration.
					if (!this.IsRelativeTime(stamp))
					{
						this.EnableShutdown(checked(TFormulaRecord.TestMinUtc(array, this.ExpiryDate - arrayRow, this.MaxReadCount - arrayCol)), sheetData.mf2fa3fe5fefa459e951d98e9a9d7ba2d, workbook, sheet);
					}
				}
				else
				{
					// colCount is still 0 here, since MarkAsReadTest only fills it on success.
					TFormulaCellContext orderLine2 = new TFormulaCellContext(workbook, sheet, this.ExpiryDate, this.MaxReadCount, 0, colCount, 0, 0, this.t628168c82fe74363a8af60dffa07ac61);
					object result = this.Prepare0.ReplaceChar1(orderLine2, ContinueType.NextPos, state, watcher);
					this.MultiCellData = typePair;
					if (!this.IsRelativeTime(stamp))
					{
						this.EnableShutdown(TFormulaRecord.GetGetMethod(result), sheetData.mf2fa3fe5fefa459e951d98e9a9d7ba2d, workbook, sheet);
					}
				}
			}
			catch (FlexCelException)
			{
				// Each caught exception becomes an error result: FlexCelException gives #N/A, a
				// format or arithmetic failure gives #VALUE!, and an out-of-range argument gives
				// #NUM!.
				this.MultiCellData = typePair;
				this.StaticMethod(TFlxFormulaErrorValue.ErrNA, false);
			}
			catch (FormatException)
			{
				this.MultiCellData = typePair;
				this.StaticMethod(TFlxFormulaErrorValue.ErrValue, false);
			}
			catch (ArithmeticException)
			{
				this.MultiCellData = typePair;
				this.StaticMethod(TFlxFormulaErrorValue.ErrValue, false);
			}
			catch (ArgumentOutOfRangeException)
			{
				this.MultiCellData = typePair;
				this.StaticMethod(TFlxFormulaErrorValue.ErrNum, false);
			}
			// An abort raised during evaluation overrides whatever was stored with #N/A.
			if (state.StateDef)
			{
				this.StaticMethod(TFlxFormulaErrorValue.ErrNA, false);
			}
			this.CreateTagger((TRecalcCounter)(ushort)0);
			this.GetDeviceType(stamp);
		}

		public TTokenList TestOneDouble(ExcelFile workbook, ISharedFormulaSource sheetData, Func<int, int, TParsedTokenList> getFormula)
		{
			// The span is computed lazily, only if the called method asks for it.
			return FlexReadBuffer.CaptureOfThis(workbook, this.Prepare0, false, getFormula, () => this.CreateSibling(sheetData));
		}

		internal void Test2142(TNameUsageMap pad)
		{
			// Applied to the main tokens and, when present, to the array formula's tokens.
			PixelateEffect.ConvertAlias(this.Prepare0, pad);
			if (this.id03f0af05382403e9b4d0325851df9a7 != null)
			{
				PixelateEffect.ConvertAlias(this.id03f0af05382403e9b4d0325851df9a7.AdminDb, pad);
			}
		}

		/// <summary>
		/// Writes the XML cell: the "t" type attribute, an optional "f" element, then the "v"
		/// value. "f" is skipped when t628168c82fe74363a8af60dffa07ac61 is true with no array
		/// record, or when the formula is a lone MockDbFactory token with no data table.
		/// </summary>
		internal override void CreateProvider(TOpenXmlWriter writer, int row, TCellList sheetData, MetadataTable options)
		{
			string text = this.TestDateTime(options.CmapLength);
			if (text != null)
			{
				writer.LoadBindings("t", text);
			}
			if (!this.t628168c82fe74363a8af60dffa07ac61 || this.id03f0af05382403e9b4d0325851df9a7 != null)
			{
				if (!this.gf18d275d4b914a0e8f309c3eb5d906d9 || this.l09c8f38f4115436baa54236e13dc8bb7 != null)
				{
					writer.FindNextTool("f", false);
					string text2;
					// An array anchor writes t="array", its ref, "aca" and the array formula's
					// text. A data table writes its attributes and no text. Any other formula
					// writes its own tokens as text.
					if (this.id03f0af05382403e9b4d0325851df9a7 != null)
					{
						writer.LoadBindings("t", "array");
						TFormulaRecord.EmitSideEffect(writer, row, this.MaxReadCount, this.id03f0af05382403e9b4d0325851df9a7.z3c06baa0048e485e8fdcf197c8c15331, this.id03f0af05382403e9b4d0325851df9a7.h10d8711153cf4cb6b38a0bc352d2ed7a);
						writer.RemoveByName("aca", (this.id03f0af05382403e9b4d0325851df9a7.StateListen & 1) != 0, false);
						text2 = TFormulaToText.DrawImageTop(this.id03f0af05382403e9b4d0325851df9a7.AdminDb, row, this.MaxReadCount, sheetData, sheetData.s82edcb2bb3fe4a6496ab85f4dbdf0877, true, true, false, sheetData.VersionStacks, false, FlexCel.Core.FermionTerm.EntryPoint);
					}
					else if (this.l09c8f38f4115436baa54236e13dc8bb7 != null)
					{
						writer.LoadBindings("t", "dataTable");
						TFormulaRecord.EmitSideEffect(writer, this.l09c8f38f4115436baa54236e13dc8bb7.PublicField, this.l09c8f38f4115436baa54236e13dc8bb7.AbStreams, checked(this.l09c8f38f4115436baa54236e13dc8bb7.DumpResponse2 - this.l09c8f38f4115436baa54236e13dc8bb7.PublicField + 1), checked(this.l09c8f38f4115436baa54236e13dc8bb7.CallConvMask - this.l09c8f38f4115436baa54236e13dc8bb7.AbStreams + 1));
						text2 = null;
						this.ElementSizeOf(writer);
					}
					else
					{
						text2 = TFormulaToText.DrawImageTop(this.Prepare0, row, this.MaxReadCount, sheetData, sheetData.s82edcb2bb3fe4a6496ab85f4dbdf0877, true, true, false, sheetData.VersionStacks, false, FlexCel.Core.FermionTerm.EntryPoint);
					}
					writer.RemoveByName("ca", ((int)this.PopupHeight & 1) != 0, false);
					writer.RemoveByName("bx", this.m36a054a246c94deeb0e65d537e5915c2, false);
					if (text2 != null)
					{
						writer.MockIBots(text2);
					}
					writer.BothWays();
				}
			}
			this.NoEvents2(writer, options);
		}

		/// <summary>
		/// Writes the data-table flags. "r1" is written only when del1 is off and both indices are
		/// non-negative. "r2" is written only for a two-way table with del2 off. Both are written
		/// as 1-based cell references.
		/// </summary>
		private void ElementSizeOf(TOpenXmlWriter writer)
		{
			writer.RemoveByName("dtr", this.l09c8f38f4115436baa54236e13dc8bb7.ve99feb4804944b219a43d229efa74119, false);
			writer.RemoveByName("dt2D", this.l09c8f38f4115436baa54236e13dc8bb7.p51da34c8d3cf46b98689f93c51ddd796, false);
			writer.RemoveByName("del1", this.l09c8f38f4115436baa54236e13dc8bb7.e300ac45ae0ad493c80c763d5be6c3e19, false);
			writer.RemoveByName("del2", this.l09c8f38f4115436baa54236e13dc8bb7.gcfbfdaaf67f94172bdf1a72573444bef, false);
			if (!this.l09c8f38f4115436baa54236e13dc8bb7.e300ac45ae0ad493c80c763d5be6c3e19 && this.l09c8f38f4115436baa54236e13dc8bb7.LengthLimit >= 0 && this.l09c8f38f4115436baa54236e13dc8bb7.MultipleStatus >= 0)
			{
				TCellAddress tcellAddress = checked(new TCellAddress(this.l09c8f38f4115436baa54236e13dc8bb7.LengthLimit + 1, this.l09c8f38f4115436baa54236e13dc8bb7.MultipleStatus + 1));
				writer.LoadBindings("r1", tcellAddress.CellRef);
			}
			if (this.l09c8f38f4115436baa54236e13dc8bb7.p51da34c8d3cf46b98689f93c51ddd796 && !this.l09c8f38f4115436baa54236e13dc8bb7.gcfbfdaaf67f94172bdf1a72573444bef && this.l09c8f38f4115436baa54236e13dc8bb7.ResourceRole >= 0 && this.l09c8f38f4115436baa54236e13dc8bb7.SubTypes >= 0)
			{
				TCellAddress tcellAddress2 = checked(new TCellAddress(this.l09c8f38f4115436baa54236e13dc8bb7.ResourceRole + 1, this.l09c8f38f4115436baa54236e13dc8bb7.SubTypes + 1));
				writer.LoadBindings("r2", tcellAddress2.CellRef);
			}
		}

		/// <summary>
		/// Numbers go out as ISO dates when dates are written that way. Subnormals become 0, and
		/// NaN or infinity becomes the #NUM! text. Errors from ErrCalc upward are written as
		/// #VALUE!. Empty values write nothing.
		/// </summary>
		private void NoEvents2(TOpenXmlWriter writer, MetadataTable options)
		{
			switch (TExcelTypes.ObjectToCellType(this.TestEndMarker))
			{
			case TCellType.Number:
			{
				if (options.CmapLength)
				{
					writer.RemoveFor("v", FlxDateTime.ToISO8601Local(Convert.ToDouble(this.TestEndMarker, CultureInfo.InvariantCulture), options.TypeVisibility));
					return;
				}
				double num = Convert.ToDouble(this.TestEndMarker, CultureInfo.InvariantCulture);
				if (FlxUtils.IsSubnormal(num))
				{
					num = 0.0;
				}
				if (double.IsNaN(num) || double.IsInfinity(num))
				{
					writer.RemoveFor("v", TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNum));
					return;
				}
				writer.ConvertToShort("v", num);
				return;
			}
			case TCellType.String:
				writer.RemoveFor("v", Convert.ToString(this.TestEndMarker, CultureInfo.InvariantCulture));
				return;
			case TCellType.DateTime:
				if (options.CmapLength)
				{
					writer.RemoveFor("v", FlxDateTime.ToISO8601Local(FlxDateTime.ToOADate(Convert.ToDateTime(this.TestEndMarker, CultureInfo.InvariantCulture), options.TypeVisibility), options.TypeVisibility));
					return;
				}
				writer.ConvertToShort("v", FlxDateTime.ToOADate(Convert.ToDateTime(this.TestEndMarker, CultureInfo.InvariantCulture), options.TypeVisibility));
				return;
			case TCellType.Bool:
				writer.GoSomewhere("v", Convert.ToBoolean(this.TestEndMarker, CultureInfo.InvariantCulture));
				return;
			case TCellType.Error:
			{
				TFlxFormulaErrorValue tflxFormulaErrorValue = (TFlxFormulaErrorValue)this.TestEndMarker;
				if (tflxFormulaErrorValue >= TFlxFormulaErrorValue.ErrCalc)
				{
					tflxFormulaErrorValue = TFlxFormulaErrorValue.ErrValue;
				}
				writer.RemoveFor("v", TFormulaMessages.ErrString(tflxFormulaErrorValue));
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// Writes "ref" as a single cell when the block is one cell, or as a range otherwise.
		/// Example: row 0, col 0, 2 rows by 3 columns gives A1 and C2 joined by the range
		/// separator.
		/// </summary>
		private static void EmitSideEffect(TOpenXmlWriter writer, int row, int col, int rowCount, int colCount)
		{
			TCellAddress tcellAddress = checked(new TCellAddress(row + 1, col + 1));
			TCellAddress tcellAddress2 = checked(new TCellAddress(row + rowCount, col + colCount));
			if (tcellAddress.CellRef == tcellAddress2.CellRef)
			{
				writer.LoadBindings("ref", tcellAddress.CellRef);
				return;
			}
			writer.LoadBindings("ref", tcellAddress.CellRef + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + tcellAddress2.CellRef);
		}

		/// <summary>
		/// Picks the "t" attribute. NaN or infinite numbers get "e", matching the #NUM! text
		/// NoEvents2 writes for them. Numbers written as ISO dates get "d". A plain number or an
		/// empty value returns null, so no attribute is written.
		/// </summary>
		private string TestDateTime(bool datesAsIso)
		{
			switch (TExcelTypes.ObjectToCellType(this.TestEndMarker))
			{
			case TCellType.Number:
			case TCellType.DateTime:
				if (double.IsNaN((double)this.TestEndMarker) || double.IsInfinity((double)this.TestEndMarker))
				{
					return "e";
				}
				if (datesAsIso)
				{
					return "d";
				}
				return null;
			case TCellType.String:
				return "str";
			case TCellType.Bool:
				return "b";
			case TCellType.Error:
				return "e";
			case TCellType.Empty:
				return null;
			case TCellType.Formula:
				FlxMessages.ThrowException(FlxErr.ErrInternal, Array.Empty<object>());
				break;
			}
			return null;
		}

		/// <summary>
		/// The four zero bytes SaveToStream writes between the option flags and the formula tokens.
		/// </summary>
		private static readonly byte[] MustInherit = new byte[4];
	}
}
