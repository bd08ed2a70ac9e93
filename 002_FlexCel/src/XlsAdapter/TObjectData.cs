using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The data of a drawing object that the file keeps in a record after the object's drawing
	/// records: the object record of a shape or control, or the text record of a text box
	/// (<see cref="TTextObjectData"/>). The drawing record that the data follows (<see cref="TClientData"/>)
	/// holds it and passes on each change of the sheet.
	/// </summary>
	internal abstract class TObjectData
	{
		/// <summary>
		/// The records that followed this one in the file and belong to it (continuations), kept
		/// as they were read; null when there are none.
		/// </summary>
		internal TXlsRecord VnodeProcess;

		#region Read and write
		/// <summary>
		/// Fills this data from the record read.
		/// </summary>
		internal abstract void UseSetting(TRecordLoader globals, TWorkbookGlobals names, TBaseRecord record);

		/// <summary>
		/// Writes the record (and the records it needs after it).
		/// </summary>
		internal abstract void Test2x2x1(IXlsStreamWriter writer, TSaveData saveData);

		/// <summary>
		/// The number of bytes that <see cref="Test2x2x1"/> writes.
		/// </summary>
		internal abstract long IsCompatible(ExcelFile xls);

		/// <summary>
		/// Puts every value back to the one a new record has.
		/// </summary>
		internal abstract void Unlock();

		/// <summary>
		/// The kind of record that this data is read from, which the drawing record it follows
		/// waits for.
		/// </summary>
		internal abstract TAwaitedObjectRecord CanConvertTo();
		#endregion

		#region Copy
		/// <summary>
		/// A copy of this data for the workbook and sheet that workbook names.
		/// </summary>
		protected abstract TObjectData ReadRegex(TCopyContext workbook);

		/// <summary>
		/// A copy of data for another place, or null when there is no data.
		/// </summary>
		internal static TObjectData CopyOf(TObjectData source, TCopyContext workbook)
		{
			if (source == null) return null;
			return source.ReadRegex(workbook);
		}
		#endregion

		#region Object identity
		/// <summary>
		/// The number of the object in its sheet, which the sheet finds the object by; 0 for data
		/// that has no number (text records). Setting it changes nothing on such data.
		/// </summary>
		internal virtual int ObjectId
		{
			get { return 0; }
			set { }
		}

		/// <summary>
		/// The chart of an embedded chart object; null for any other data.
		/// </summary>
		internal virtual TChartSheet RenderChildren()
		{
			return null;
		}

		/// <summary>
		/// True when the object's drawing records are not written with the sheet's drawing,
		/// because the data stands for an object that is saved in another way. False here.
		/// </summary>
		internal virtual bool AddToBounds()
		{
			return false;
		}
		#endregion

		#region Changes of the sheet
		/// <summary>
		/// Moves the references of the data by the given rows and columns, as a copy of the
		/// object to another place needs.
		/// </summary>
		internal abstract void CompileResults(int rowOffset, int colOffset, TCopyContext workbook);

		/// <summary>
		/// Adjusts the references of the data to rows or columns inserted (or deleted) in cellRange.
		/// </summary>
		internal abstract void HwndHook(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext workbook);

		/// <summary>
		/// Adjusts the references of the data to cellRange moved to newRow and newCol.
		/// </summary>
		internal abstract void RenameTeam(TXlsCellRange cellRange, int newRow, int newCol, TCopyContext workbook);

		/// <summary>
		/// Changes the sheet name oldName to newName in the references of the data.
		/// </summary>
		internal abstract void UpdateChooser(string oldName, string newName);

		/// <summary>
		/// Called for every object of a sheet at once (NewInitialize.ShowPreview).
		/// </summary>
		internal abstract void InsertLayer();

		/// <summary>
		/// Passes workbook on to the formula of the data, for every object of a sheet at once
		/// (NewInitialize.PeekObject).
		/// </summary>
		internal abstract void ShowInternal(TCopyContext workbook);

		/// <summary>
		/// Passes list on to the formula of the data, for every object of a sheet at once
		/// (NewInitialize.TestAppend).
		/// </summary>
		internal abstract void Process1(TNameUsageMap list);
		#endregion
	}
}
