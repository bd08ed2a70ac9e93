using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Base of the loaders that read a workbook record by record: TBiff8Loader (BIFF8 "Workbook"
	/// streams), TBiff2To4Loader (BIFF2-4 files) and TPocketExcelLoader (Pocket Excel files). EnableAll is the same
	/// base under the names of the copies ResponseStatus, GrantTypes and WriteFn. A loader keeps the
	/// header of the record it is at in <see cref="Digest"/>, reads the record data, and hands each
	/// record to <see cref="ConstantField"/>; the workbook and its sheets ask it for records while
	/// they load.
	/// </summary>
	internal abstract class TRecordLoader
	{
		#region Variables
		/// <summary>
		/// Header of the record the loader is at: its id and the length of its data.
		/// </summary>
		internal readonly BlockingQueue Digest = new BlockingQueue();

		/// <summary>
		/// Shared string table of the workbook: label records look their text up in it.
		/// </summary>
		[Borrower]
		internal readonly TSharedStringTable RootKey;

		/// <summary>
		/// Fonts of the workbook, for the records that read a font index.
		/// </summary>
		[Borrower]
		internal readonly IFlexCelFontList Resouces;

		/// <summary>
		/// Password and cipher of the file. The FILEPASS record sets the cipher, and from then on
		/// record data is decrypted as it is read.
		/// </summary>
		[Borrower]
		internal readonly TEncryptionData Adorner;

		/// <summary>
		/// Version of Excel that wrote the file, as the workbook reports it.
		/// </summary>
		internal readonly TXlsBiffVersion BiffVersion;

		/// <summary>
		/// Number formats of the workbook, through which the format index of a cell is mapped.
		/// </summary>
		[Borrower]
		protected readonly TXFIndexMap GroupDecrease;

		/// <summary>
		/// Names of the workbook, which formulas read while they are parsed.
		/// </summary>
		[Borrower]
		internal readonly TNameList SetColor;

		/// <summary>
		/// Context of the formulas being loaded.
		/// </summary>
		[Borrower]
		protected readonly FlexCel.Core.TTokenCache ObjectCache;

		/// <summary>
		/// Reader of a workbook in virtual mode, which hands the cells to the application instead
		/// of storing them; null when the workbook is loaded whole.
		/// </summary>
		[Borrower]
		internal readonly TVirtualCellReader LastPayload;

		/// <summary>
		/// Global part of the workbook being loaded.
		/// </summary>
		[Borrower]
		protected readonly TWorkbookGlobals Globals;

		/// <summary>
		/// Sheet references of the globals, which conditional format records read with their formulas.
		/// </summary>
		internal TExternalReferences GcRequested { get { return Globals.ExternalReferences; } }

		/// <summary>
		/// Receives each record that the loader reads.
		/// </summary>
		internal IBiffRecordTarget ConstantField;

		/// <summary>
		/// Index that the sheet being loaded takes in the workbook.
		/// </summary>
		internal int Scales;

		/// <summary>
		/// Number of cell formats (XF records) read so far.
		/// </summary>
		internal int Count;

		/// <summary>
		/// Checksum of the XF records read so far, which the XFCRC record is compared with.
		/// </summary>
		internal uint VerifierBox;
		#endregion

		#region Constructor
		protected TRecordLoader(TSharedStringTable stringTable, IFlexCelFontList fontList, TEncryptionData password, TXlsBiffVersion biffVersion,
			TXFIndexMap formats, TNameList names, TVirtualCellReader virtualReader, FlexCel.Core.TTokenCache formulaContext, TWorkbookGlobals globals)
		{
			RootKey = stringTable;
			Resouces = fontList;
			Adorner = password;
			BiffVersion = biffVersion;
			GroupDecrease = formats;
			SetColor = names;
			LastPayload = virtualReader;
			ObjectCache = formulaContext;
			Globals = globals;
		}
		#endregion

		#region Position
		/// <summary>
		/// True once the whole stream has been read.
		/// </summary>
		internal abstract bool l41da45ef39a8412080c0579721412ca3 { get; }

		/// <summary>
		/// True once the whole stream has been read.
		/// </summary>
		internal bool Eof { get { return l41da45ef39a8412080c0579721412ca3; } }

		/// <summary>
		/// Largest row and column of the file format that the loader reads.
		/// </summary>
		public abstract FlexCel.Core.AtomController r47f49c028aa143c7af48e8f043495d88 { get; }

		/// <summary>
		/// Reads the header of the next record into <see cref="Digest"/>.
		/// </summary>
		internal abstract void SearchMulti();

		/// <summary>
		/// Moves to the start of the sheet with the given index in the sheet list of the globals.
		/// </summary>
		internal abstract void PrintString(int sheetIndex, TWorkbookGlobals globals);

		/// <summary>
		/// Skips the data of the current record.
		/// </summary>
		internal abstract void HandlePatch();
		#endregion

		#region Records
		/// <summary>
		/// Reads the current record and hands it to <see cref="ConstantField"/>. The flag picks
		/// between the two target methods of the records that have two.
		/// </summary>
		internal abstract void EndRemoval(OptionsRoute route, bool flag);

		/// <summary>
		/// Reads the current record into a layer of records kept as they are, adding one to the
		/// nesting level for a BOF record and taking one for an EOF record.
		/// </summary>
		internal abstract void LastOrDefault(TRecordList layer, ref int level);

		/// <summary>
		/// Reads the current record and returns it as the record object of its kind.
		/// </summary>
		internal abstract TBaseRecord FromResultType(OptionsRoute route);

		/// <summary>
		/// Reads the current record and returns it as a raw record.
		/// </summary>
		internal abstract TXlsRecord SendNull();

		/// <summary>
		/// Reads the current record and returns it when it is a BOF record; null for any other record.
		/// </summary>
		internal abstract TBofRecord SendRaw();

		/// <summary>
		/// Reads the current record and returns it when it is one of the records of an embedded
		/// object; null for any other record.
		/// </summary>
		internal abstract TBaseRecord RunCRAWorker();

		/// <summary>
		/// Reads the current record and returns its value when it is a cell value record. Only the
		/// BIFF8 loader reads cells this way; the others report an internal error.
		/// </summary>
		internal virtual TCellValueRecord HandleInput(OptionsRoute route)
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}

		/// <summary>
		/// True when the file has a global section of its own, so that a global record met inside a
		/// sheet (a palette, a window record) is kept as it is or skipped instead of being applied to
		/// the workbook. The BIFF2-4 loader returns false: its file is a single sheet that holds those
		/// records itself.
		/// </summary>
		internal virtual bool GetCurFile()
		{
			return true;
		}
		#endregion

		#region Load
		/// <summary>
		/// Called when a sheet starts to load in virtual mode: clears what the virtual reader kept of
		/// the sheet before.
		/// </summary>
		internal void OnSetup()
		{
			if (LastPayload != null) LastPayload.IsValidUri();
		}

		/// <summary>
		/// Called once every record of the workbook has been read. BIFF8 and Pocket Excel files hold
		/// every global record, so the base loader has nothing to complete; the loaders of older
		/// formats override it to resolve the names their formulas refer to and, for BIFF2-4, to add
		/// the global records those files lack. None of them calls the base.
		/// </summary>
		internal virtual void MsgtryRef(TWorkbook workbook)
		{
		}

		/// <summary>
		/// Called after the file has been loaded and the workbook set up. Loaders that keep records
		/// to turn into objects of the workbook (the BIFF2-4 loader keeps its notes) override it; a
		/// BIFF8 workbook has all its objects by then.
		/// </summary>
		internal virtual void ToStreamAsync()
		{
		}
		#endregion
	}
}
