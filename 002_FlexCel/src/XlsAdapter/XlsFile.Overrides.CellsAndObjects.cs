using System;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	public partial class XlsFile
	{
		#region State
		/// <summary>
		/// True when a workbook was read or created completely: the workbook data of the file is loaded.
		/// </summary>
		public override bool IsInValidState
		{
			get
			{
				return HttpPortCmd != null && HttpPortCmd.MasterColumns;
			}
		}

		/// <summary>
		/// True if the file holds VBA macros: a vba project read with an xlsm file, or the VBA storage of an xls file.
		/// </summary>
		public override bool HasMacros()
		{
			if (Annotation != null || CaptionText != null) return true;
			if (ClassProps == null) return false;

			using (MemoryStream stream = new MemoryStream(ClassProps))
			using (TOle2File storage = new TOle2File(stream))
			{
				foreach (string path in storage.ListContinuous())
				{
					// Paths start with the separator and the root: "\0Root Entry\0_VBA_PROJECT_CUR\0...".
					string[] names = path.Split('\0');
					if (names.Length > 2 && Array.IndexOf(StaticVisitor.WrapAlways, names[2]) >= 0) return true;
				}
			}
			return false;
		}
		#endregion

		#region Formats
		/// <summary>
		/// Index of the format of empty cells: the first format of the list that is not a style format.
		/// </summary>
		public override int DefaultFormatId
		{
			get
			{
				CreateEventA();
				TXFRecordList formats = HttpPortCmd.Globals.CellFormats;
				for (int i = 0; i < formats.Count; i++)
				{
					if (!formats[i].IsStyle) return i;
				}
				return 0;
			}
		}

		/// <summary>
		/// Format index of a cell as it shows: the format of the cell, else the format of its row when the row has one,
		/// else the format of its column, else the format of empty cells.
		/// </summary>
		public override int GetCellVisibleFormat(int sheet, int row, int col)
		{
			CreateEventA();
			InsertEntity(sheet);
			IsSubtypeOf(row, col);

			int XF = GetCellFormat(sheet, row, col);
			if (XF >= 0) return XF;

			TSheet ws = HttpPortCmd.Sheets[sheet - 1];
			TCellList cells = ws.FindContact;
			if (cells.SetCapacity(row - 1))
			{
				TRowRecord rowRecord = cells.ToBigInt(row - 1).BusyWorkers;
				if (rowRecord.TestOrNull()) return rowRecord.FormatIndex;
			}

			MyAsyncTarget column = ws.LocalId.AddBeforeStop(col - 1);
			if (column != null) return column.CredentialBlob;

			return DefaultFormatId;
		}

		/// <summary>
		/// Applies the parts of newFormat that apply says to each cell of the range of the active sheet. With exteriorBorders,
		/// the borders of newFormat go only around the range: the left border on the first column, the right on the last,
		/// the top on the first row and the bottom on the last.
		/// </summary>
		public override void SetCellFormat(int row1, int col1, int row2, int col2, TFlxFormat newFormat, TFlxApplyFormat apply, bool exteriorBorders)
		{
			Logical3();
			IsSubtypeOf(row1, col1);
			IsSubtypeOf(row2, col2);
			if (newFormat == null || apply == null) return;

			for (int r = row1; r <= row2; r++)
			{
				for (int c = col1; c <= col2; c++)
				{
					TFlxApplyFormat cellApply = apply;
					if (exteriorBorders)
					{
						cellApply = (TFlxApplyFormat)apply.Clone();
						cellApply.Borders.Left = apply.Borders.Left && c == col1;
						cellApply.Borders.Right = apply.Borders.Right && c == col2;
						cellApply.Borders.Top = apply.Borders.Top && r == row1;
						cellApply.Borders.Bottom = apply.Borders.Bottom && r == row2;
					}

					TFlxFormat fmt = GetFormat(GetCellVisibleFormat(ActiveSheet, r, c));
					if (cellApply.Apply(fmt, newFormat)) SetCellFormat(r, c, AddFormat(fmt));
				}
			}
		}
		#endregion

		#region Columns
		/// <summary>
		/// Outline level of a column of the active sheet; 0 when the column has none.
		/// </summary>
		public override int GetColOutlineLevel(int col)
		{
			Logical3();
			IsSubtypeOf(1, col);
			MyAsyncTarget column = UsingClauses.LocalId.AddBeforeStop(col - 1);
			return column == null ? 0 : column.OnExpanding();
		}

		/// <summary>
		/// Marks a column of the active sheet to be autofitted (or not) when the file autofits its columns.
		/// </summary>
		public override void MarkColForAutofit(int col, bool autofit, double adjustment, int adjustmentFixed, int minWidth, int maxWidth, bool isMerged)
		{
			Logical3();
			IsSubtypeOf(1, col);
			UsingClauses.LocalId.GetFields(col - 1, autofit, adjustment, adjustmentFixed, minWidth, maxWidth, isMerged);
		}
		#endregion

		#region Rows
		/// <summary>
		/// Height that the empty rows of the active sheet show with, in 1/20 of a point.
		/// </summary>
		public override int DefaultRowHeightVisual(bool wrap)
		{
			Logical3();
			return UsingClauses.ExecuteSQL(wrap);
		}
		#endregion

		#region Merged cells
		/// <summary>
		/// Merges a range of cells of the active sheet; merged ranges that overlap it become part of the new one.
		/// </summary>
		public override void MergeCells(int firstRow, int firstCol, int lastRow, int lastCol)
		{
			Logical3();
			IsSubtypeOf(firstRow, firstCol);
			IsSubtypeOf(lastRow, lastCol);
			// The merged cell list keeps its ranges 0-based.
			UsingClauses.Executed.SaveFileAs(firstRow - 1, firstCol - 1, lastRow - 1, lastCol - 1, true);
		}

		/// <summary>
		/// The merged range a cell of the active sheet is in; the cell alone when it isn't merged.
		/// </summary>
		public override TXlsCellRange CellMergedBounds(int row, int col)
		{
			Logical3();
			IsSubtypeOf(row, col);
			TXlsCellRange bounds = UsingClauses.Executed.FirstActions(row - 1, col - 1);
			return new TXlsCellRange(bounds.Top + 1, bounds.Left + 1, bounds.Bottom + 1, bounds.Right + 1);
		}

		/// <summary>
		/// The next merged range of the active sheet, or null when there are no more.
		/// </summary>
		public override TXlsCellRange CellMergedNext(ref TCellMergedState state)
		{
			Logical3();
			return UsingClauses.Executed.ReadFieldRVA(ref state);
		}
		#endregion

		#region Comments
		/// <summary>
		/// The properties of a comment in a row of the active sheet (by its 1-based index in the row): the
		/// anchor of its box, as the note's shape places it, and the id of that shape.
		/// </summary>
		public override TCommentProperties GetCommentPropertiesRow(int row, int commentIndex)
		{
			Logical3();
			IsSubtypeOf(row, 1);
			int count = CommentCountRow(row);
			if (commentIndex < 1 || commentIndex > count) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, commentIndex, "commentIndex", 1, count);
			TCellEntry entry = UsingClauses.PARAMS.RepeatSimple(row - 1)[commentIndex - 1];
			PopOperation note = entry.AsPopOperation;
			TCommentProperties result = new TCommentProperties(note.EnumTypeRefs(row - 1, entry.Col, UsingClauses).Inc()); // the drawing keeps anchors 0-based
			TClientData shape = note.CreateLabel();
			if (shape != null) result.ObjId = shape.v3f9c5ce8b1b7499f94631281ece2a8b8;
			return result;
		}

		/// <summary>
		/// Sets the comment of a cell of the active sheet, in place of the one it had. A null or empty value
		/// removes the comment of the cell. With no properties the box is the one Excel makes for a new
		/// comment (<see cref="TCommentProperties.CreateStandard"/>).
		/// </summary>
		public override void SetComment(int row, int col, TRichString value, string author, TCommentProperties commentProperties)
		{
			Logical3();
			IsSubtypeOf(row, col);
			TimedLock notes = UsingClauses.PARAMS;
			if (value == null || value.Length == 0)
			{
				if (row - 1 >= notes.oc35139c6e941408bae3911419038ee0c) return;
				HttpSend rowNotes = notes.RepeatSimple(row - 1);
				int index;
				if (rowNotes.CreateMessage(col - 1, out index)) rowNotes.IsKeyDown1(index);
				return;
			}

			TCommentProperties properties = commentProperties ?? TCommentProperties.CreateStandard(row, col, this);
			// The note makes its box in the sheet's drawing, and replaces a note the cell had.
			notes.GetClientRules(row - 1, col - 1, value, author, UsingClauses.NonceLock, properties.Dec(), this, UsingClauses, true);
		}
		#endregion

		#region Named ranges
		/// <summary>
		/// A named range of the workbook by its index (1-based).
		/// </summary>
		public override TXlsNamedRange GetNamedRange(int index)
		{
			CreateEventA();
			TWorkbookGlobals wb = HttpPortCmd.Globals;
			TNameList names = wb.Names;
			if (index < 1 || index > names.Count) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, index, "index", 1, names.Count);
			TNameRecord name = names[index - 1];

			// The bounds come 0-based, all -1 when the name isn't one range of one sheet.
			int sheet, top, left, bottom, right;
			name.UnloadModule(this, out sheet, out top, out left, out bottom, out right);
			string formula = TFormulaToText.SimplePInvoke(name.FormulaData, 0, 0, null, wb, true, true, OneGig);

			// Names keep their sheet 0-based with -1 for global names; NameSheetIndex is 1-based with 0 for global ones.
			TXlsNamedRange result = new TXlsNamedRange(name.Name, name.MachineHash + 1, sheet + 1, top + 1, left + 1, bottom + 1, right + 1, name.OptionFlags, formula);
			result.Comment = name.Comment;
			return result;
		}
		#endregion

		#region Hyperlinks
		/// <summary>
		/// A hyperlink of the active sheet (1-based). Its base url is the hyperlink base of the document properties.
		/// </summary>
		public override THyperLink GetHyperLink(int hyperLinkIndex)
		{
			Logical3();
			if (hyperLinkIndex < 1 || hyperLinkIndex > HyperLinkCount) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, hyperLinkIndex, "hyperLinkIndex", 1, HyperLinkCount);
			string baseUrl = OnKey.FdFamily == null ? null : OnKey.FdFamily.CapturedName;
			return UsingClauses.PropertyTest[hyperLinkIndex - 1].TestMongoDB(baseUrl);
		}
		#endregion

		#region Tables
		/// <summary>
		/// A table of the workbook by its name, or null. Table names are looked up ignoring case; with caseInsensitive
		/// false the case must match too.
		/// </summary>
		public override TTableDefinition GetTable(string tableName, bool caseInsensitive)
		{
			int sheet;
			TTable table = FindTable(tableName, caseInsensitive, out sheet);
			if (table == null) return null;
			return DefinitionOf(table, HttpPortCmd.Sheets[sheet - 1].FindContact);
		}

		/// <summary>
		/// Sheet (1-based) of a table, or -1 when there is no table with that name.
		/// </summary>
		public override int GetTableSheet(string tableName)
		{
			int sheet;
			return FindTable(tableName, true, out sheet) == null ? -1 : sheet;
		}

		/// <summary>
		/// The table of a sheet that holds a cell, or null.
		/// </summary>
		public override TTableDefinition GetTableAtCell(int sheet, int row, int col)
		{
			CreateEventA();
			InsertEntity(sheet);
			IsSubtypeOf(row, col);
			TSheet ws = HttpPortCmd.Sheets[sheet - 1];
			// The tables keep their ranges 0-based.
			TTable table = ws.InvalidRequest.EndGetMessages(row - 1, col - 1);
			return table == null ? null : DefinitionOf(table, ws.FindContact);
		}

		/// <summary>
		/// The table with a name and the sheet (1-based) that holds it; null and -1 when there is none.
		/// </summary>
		private TTable FindTable(string tableName, bool caseInsensitive, out int sheet)
		{
			CreateEventA();
			sheet = -1;
			TTable table;
			if (tableName == null || !HttpPortCmd.Globals.XmlnsNamespace.GetReturnTo(tableName, out table)) return null;
			if (!caseInsensitive && !string.Equals(table.TableName, tableName, StringComparison.Ordinal)) return null;

			for (int i = 0; i < HttpPortCmd.Sheets.Count; i++)
			{
				Service1 tables = HttpPortCmd.Sheets[i].InvalidRequest;
				for (int k = 0; k < tables.Count; k++)
				{
					if (tables[k] == table)
					{
						sheet = i + 1;
						return table;
					}
				}
			}
			return null;
		}

		/// <summary>True while a table definition writes the text of its column formulas.</summary>
		private bool writingTableFormulas;

		/// <summary>
		/// The public definition of a table, with the text of its calculated column and totals formulas. A structured
		/// reference in those formulas asks for its table to write its column names, and that definition comes without
		/// formulas, so a table whose totals formula names the table does not ask for itself without end.
		/// </summary>
		private TTableDefinition DefinitionOf(TTable table, ISharedFormulaSource formulaContext)
		{
			if (writingTableFormulas) return table.GetTableDefinition(null);
			writingTableFormulas = true;
			try
			{
				return table.GetTableDefinition(formulaContext);
			}
			finally
			{
				writingTableFormulas = false;
			}
		}
		#endregion

		#region Objects
		/// <summary>
		/// Adds to objects the shape ids of the objects of the active sheet whose anchor is inside range.
		/// </summary>
		public override void GetObjectsInRange(TXlsCellRange range, TExcelObjectList objects)
		{
			Logical3();
			int count = ObjectCount;
			for (int i = 1; i <= count; i++)
			{
				TShapeProperties shape = GetObjectProperties(i, null, false);
				TClientAnchor anchor = shape.Anchor;
				if (anchor == null) continue;
				if (anchor.Row1 >= range.Top && anchor.Row2 <= range.Bottom && anchor.Col1 >= range.Left && anchor.Col2 <= range.Right)
				{
					objects.Add(shape.ShapeId);
				}
			}
		}

		/// <summary>
		/// The properties of an object of the active sheet, found by objectIndex and objectPath. With getShapeOptions, the
		/// shape options, geometry and text come too.
		/// </summary>
		public override TShapeProperties GetObjectProperties(int objectIndex, string objectPath, bool getShapeOptions)
		{
			Logical3();
			FlexCel.Core.ExcelFile.ShortName(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			return UsingClauses.NonceLock.ParseBlockItem(this, null, objectIndex - 1, objectPath, getShapeOptions, StackFrameNode.SchemeField);
		}

		/// <summary>
		/// The state of a checkbox of the active sheet; Indeterminate when the object is not a checkbox.
		/// </summary>
		public override TCheckboxState GetCheckboxState(int objectIndex, string objectPath)
		{
			Logical3();
			FlexCel.Core.ExcelFile.ShortName(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			return UsingClauses.NonceLock.PageRight(objectIndex - 1, objectPath);
		}

		/// <summary>
		/// True when an option button of the active sheet is selected.
		/// </summary>
		public override bool GetRadioButtonState(int objectIndex, string objectPath)
		{
			Logical3();
			FlexCel.Core.ExcelFile.ShortName(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			return UsingClauses.NonceLock.ButtonClick(objectIndex - 1, objectPath);
		}

		/// <summary>
		/// The selected item of a list or combo box of the active sheet; 0 when nothing is selected.
		/// </summary>
		public override int GetObjectSelection(int objectIndex, string objectPath)
		{
			Logical3();
			FlexCel.Core.ExcelFile.ShortName(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			return UsingClauses.NonceLock.SetMaxCount(objectIndex - 1, objectPath);
		}

		/// <summary>
		/// The limits and increments of a spinner or scroll bar of the active sheet, or null for other objects.
		/// </summary>
		public override TSpinProperties GetObjectSpinProperties(int objectIndex, string objectPath)
		{
			Logical3();
			FlexCel.Core.ExcelFile.ShortName(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			return UsingClauses.NonceLock.TestBool(objectIndex - 1, objectPath);
		}

		/// <summary>
		/// The value of a spinner or scroll bar of the active sheet.
		/// </summary>
		public override int GetObjectSpinValue(int objectIndex, string objectPath)
		{
			Logical3();
			FlexCel.Core.ExcelFile.ShortName(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			return UsingClauses.NonceLock.AddResources(objectIndex - 1, objectPath);
		}

		/// <summary>
		/// The cells that fill a list or combo box of the active sheet, or null.
		/// </summary>
		public override TCellAddressRange GetObjectInputRange(int objectIndex, string objectPath)
		{
			Logical3();
			FlexCel.Core.ExcelFile.ShortName(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			return UsingClauses.NonceLock.TestSetHint(objectIndex - 1, objectPath, this);
		}
		#endregion

		#region Header and footer images
		/// <summary>
		/// The properties of the image of a section of the page headers or footers of the active sheet, or null when it has none.
		/// </summary>
		public override THeaderOrFooterImageProperties GetHeaderOrFooterImageProperties(THeaderAndFooterKind section, THeaderAndFooterPos imagePos)
		{
			Logical3();
			return UsingClauses.EventUpdated.AddOverrides(section, imagePos);
		}

		/// <summary>
		/// Writes the image of a section of the page headers or footers of the active sheet to imageData; imageType gets its
		/// type. Nothing is written when the section has no image.
		/// </summary>
		public override void GetHeaderOrFooterImage(THeaderAndFooterKind section, THeaderAndFooterPos imagePos, ref TXlsImgType imageType, Stream imageData)
		{
			Logical3();
			UsingClauses.EventUpdated.WriteMinKey(section, imagePos, imageData, ref imageType);
		}
		#endregion

		#region Palette
		/// <summary>
		/// A number that changes each time the palette or the theme of the workbook changes, and differs between workbooks.
		/// </summary>
		public override int GetColorPaletteVersion()
		{
			return HttpPortCmd.Globals.PaletteVersion;
		}
		#endregion

		#region Linked workbooks
		/// <summary>
		/// The workbook an external reference names, by its file name: this workbook when the name is the name of its
		/// file, else the workbook of its workspace (TWorkspace) added under that name, or null.
		/// </summary>
		internal override ExcelFile NonJsonPartial(string fileName)
		{
			if (string.IsNullOrEmpty(fileName)) return null;
			string ownName = ActiveFileName;
			// A reference keeps the file name with or without its folder.
			if (!string.IsNullOrEmpty(ownName) && string.Equals(ownName, fileName, StringComparison.OrdinalIgnoreCase)) return this;
			if (!string.IsNullOrEmpty(ownName) && string.Equals(Path.GetFileName(ownName), Path.GetFileName(fileName), StringComparison.OrdinalIgnoreCase)) return this;
			// Another workbook is open when it is in this workbook's workspace, under the file name the reference gives.
			if (RoutedEvent == null) return null;
			// The folder of a link is a Windows path whatever the platform (C:\dir\Other.xlsx), which Path does not split on Mono.
			return RoutedEvent[fileName] ?? RoutedEvent[fileName.Substring(fileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1)];
		}
		#endregion

		#region Converting text
		/// <summary>
		/// Converts a text to the value a user typing it in Excel would get: a formula when it starts with "=", a boolean,
		/// an error, a number (percent, currency and exponent numbers give the cell the matching number format when its
		/// format is General), a date or time (given the date format that fits the text, when the format is General),
		/// or the text itself. XF is the format of the cell (-1 for the format of empty cells) and gets the new format.
		/// dateFormats, when not null, are the only formats dates are read with.
		/// </summary>
		public override object ConvertString(TRichString value, ref int XF, string[] dateFormats)
		{
			if (value == null) return null;
			string s = value.Value;
			if (string.IsNullOrEmpty(s)) return null;

			// What is typed in a cell formatted as text (@) stays text, formulas and numbers too, as in Excel.
			if (GetFormat(XF < 0 ? DefaultFormatId : XF).Format == "@") return value;

			string startFormula = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula);
			if (s.Length > startFormula.Length && s.StartsWith(startFormula, StringComparison.Ordinal)) return new TFormula(s);

			if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.CurrentCultureIgnoreCase)) return true;
			if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.CurrentCultureIgnoreCase)) return false;

			TFlxFormulaErrorValue err;
			if (TFormulaMessages.TryStringToErrorValue(s, out err)) return err;

			double number;
			EnumParser numberText;
			if (BaseType.TryParseNumber(s, CultureInfo.CurrentCulture, out number, out numberText))
			{
				bool hasDecimals = s.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal) >= 0;
				// Built-in formats: 9 and 10 percent, 5 and 7 currency, 11 scientific.
				if (numberText.Rotation) SetGeneralNumberFormat(ref XF, hasDecimals ? 10 : 9);
				else if (numberText.Exterior) SetGeneralNumberFormat(ref XF, hasDecimals ? 7 : 5);
				else if (numberText.MemberNames) SetGeneralNumberFormat(ref XF, 11);
				return number;
			}

			DateTime date;
			if (BaseType.TryParseDate(s, dateFormats, OptionsDates1904, out date))
			{
				SetGeneralNumberFormat(ref XF, UpdateTypes(s));
				return FlxDateTime.ToOADate(date, OptionsDates1904);
			}

			return value;
		}

		/// <summary>
		/// When the format XF (or the format of empty cells, for -1) has the General number format, XF becomes the same
		/// format with the built-in number format builtInFormat.
		/// </summary>
		private void SetGeneralNumberFormat(ref int XF, int builtInFormat)
		{
			TFlxFormat format = GetFormat(XF < 0 ? DefaultFormatId : XF);
			string current = format.Format;
			if (!string.IsNullOrEmpty(current) && !string.Equals(current, TFormatList.Reformat(0), StringComparison.OrdinalIgnoreCase)) return;
			format.Format = HttpPortCmd.Globals.Formats.CreateComment(builtInFormat);
			XF = AddFormat(format);
		}
		#endregion

		#region Recalculation
		/// <summary>
		/// The value of a formula as if it were in a cell of a sheet: its relative references are taken from that cell,
		/// as the formulas of data validations and conditional formats are.
		/// </summary>
		public override object RecalcRelativeFormula(int sheet, int row, int col, string formula)
		{
			CreateEventA();
			InsertEntity(sheet);
			IsSubtypeOf(row, col);
			// The cell list takes the sheet, row and column 1-based, as the recalculation passes them.
			return HttpPortCmd.Sheets[sheet - 1].FindContact.ToggleOption(this, sheet, row, col, formula, true);
		}

		/// <summary>
		/// Attaches the list of unsupported formulas and the stack of cells being calculated, which CollectMethods and the
		/// cell reads of the recalculation fill; nulls detach them.
		/// </summary>
		internal override void FindTypeOrNull(TUnsupportedFormulaList unsupportedFormulas, XmlPIMapping<TCellAddressWithFileName> cellStack, bool attach)
		{
			IsSet = unsupportedFormulas;
			Types = cellStack;
		}
		#endregion

		#region Printing
		/// <summary>
		/// Name and size of the paper of the active sheet, in hundredths of an inch. A paper code that has no known size
		/// gives the size of a Letter page.
		/// </summary>
		public override TPaperDimensions PrintPaperDimensions
		{
			get
			{
				TPaperSize paper = PrintPaperSize;
				double width, height;
				if (!PaperSizeInInches(paper, out width, out height))
				{
					paper = TPaperSize.Letter;
					PaperSizeInInches(paper, out width, out height);
				}
				return new TPaperDimensions(paper.ToString(), width * 100, height * 100);
			}
		}

		/// <summary>
		/// Width and height in inches of the paper sizes of the page setup; false for a code with no known size.
		/// </summary>
		private static bool PaperSizeInInches(TPaperSize paper, out double width, out double height)
		{
			const double mm = 1 / 25.4;
			switch (paper)
			{
				case TPaperSize.Letter:
				case TPaperSize.Lettersmall:
				case TPaperSize.Note: width = 8.5; height = 11; return true;
				case TPaperSize.Tabloid:
				case TPaperSize.s11x17: width = 11; height = 17; return true;
				case TPaperSize.Ledger: width = 17; height = 11; return true;
				case TPaperSize.Legal: width = 8.5; height = 14; return true;
				case TPaperSize.Statement: width = 5.5; height = 8.5; return true;
				case TPaperSize.Executive: width = 7.25; height = 10.5; return true;
				case TPaperSize.A3: width = 297 * mm; height = 420 * mm; return true;
				case TPaperSize.A4:
				case TPaperSize.A4small: width = 210 * mm; height = 297 * mm; return true;
				case TPaperSize.A5: width = 148 * mm; height = 210 * mm; return true;
				case TPaperSize.B4: width = 250 * mm; height = 354 * mm; return true;
				case TPaperSize.B5: width = 182 * mm; height = 257 * mm; return true;
				case TPaperSize.Folio: width = 8.5; height = 13; return true;
				case TPaperSize.Quarto: width = 215 * mm; height = 275 * mm; return true;
				case TPaperSize.s10x14: width = 10; height = 14; return true;
				case TPaperSize.Envelope9: width = 3.875; height = 8.875; return true;
				case TPaperSize.Envelope10: width = 4.125; height = 9.5; return true;
				case TPaperSize.Envelope11: width = 4.5; height = 10.375; return true;
				case TPaperSize.Envelope12: width = 4.75; height = 11; return true;
				case TPaperSize.Envelope14: width = 5; height = 11.5; return true;
				case TPaperSize.C: width = 17; height = 22; return true;
				case TPaperSize.D: width = 22; height = 34; return true;
				case TPaperSize.E: width = 34; height = 44; return true;
				case TPaperSize.EnvelopeDL: width = 110 * mm; height = 220 * mm; return true;
				case TPaperSize.EnvelopeC5: width = 162 * mm; height = 229 * mm; return true;
				case TPaperSize.EnvelopeC3: width = 324 * mm; height = 458 * mm; return true;
				case TPaperSize.EnvelopeC4: width = 229 * mm; height = 324 * mm; return true;
				case TPaperSize.EnvelopeC6: width = 114 * mm; height = 162 * mm; return true;
				case TPaperSize.EnvelopeC65: width = 114 * mm; height = 229 * mm; return true;
				case TPaperSize.EnvelopeB4: width = 250 * mm; height = 353 * mm; return true;
				case TPaperSize.EnvelopeB5: width = 176 * mm; height = 250 * mm; return true;
				case TPaperSize.EnvelopeB6: width = 176 * mm; height = 125 * mm; return true;
				case TPaperSize.EnvelopeItaly: width = 110 * mm; height = 230 * mm; return true;
				case TPaperSize.EnvelopeMonarch: width = 3.875; height = 7.5; return true;
				case TPaperSize.Envelope: width = 3.625; height = 6.5; return true;
				default: width = 0; height = 0; return false;
			}
		}
		#endregion
	}
}
