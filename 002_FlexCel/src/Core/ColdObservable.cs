/*
 * Represents a structured reference to a table (a table name followed by bracketed section items
 * and column names) and turns it into a cell range or into cell values. Parsing, through
 * ParseDefinition with FullColParse, ColumnToken and ColumnWildcard, fills the area with section
 * flags, first and last column names, and column ids. EvaluateReference maps those flags to table
 * rows and the ids to grid columns on the table's current layout. NoEvents2 and WriteSymbol
 * rebuild the bracketed text from the area, re-reading column names by id when the table is known.
 * GetBaseFile decides whether the table lives in the calling workbook or in an external one
 * selected by autoType.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ColdObservable: NotFound
	{
		/// <summary>
		/// The value 255 cast to the error enum is the "no error" result that GetBaseFile returns
		/// and that the NotFound helper results are compared against.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		/// <summary>
		/// External reference index. GetBaseFile only looks up another workbook when it is zero or
		/// more, so a negative value means the calling workbook.
		/// </summary>
		private readonly int autoType;
		private string name;
		/// <summary>
		/// Holds the parsed section flags, the first and last column names, and their ids.
		/// EvaluateReference fills in ids that are still negative and keeps them here, so later
		/// evaluations reuse them.
		/// </summary>
		private ModulusRing area;

		/// <summary>
		/// When numeric is true the area is left at its default and is filled later, for example by
		/// CheckRethrow. Otherwise the definition text is parsed at once, and a missing local table
		/// throws.
		/// </summary>
		internal ColdObservable(ExcelFile xls, int arrayIndex, string tableName, string definition, string formulaText, int position, bool numeric): base(0)
		{
			autoType = arrayIndex;
			name = tableName;
			if (!numeric) area = PullComments(xls, arrayIndex, tableName, definition, position, formulaText);
		}

		/// <summary>
		/// Takes an already parsed area and, when the workbook and table are available, resolves
		/// the column ids again from the stored names. With a first name but no end name, the end
		/// column is set to the first, which gives a single-column reference.
		/// </summary>
		internal ColdObservable(ExcelFile xls, int arrayIndex, string name, ModulusRing area): base(0)
		{
			this.autoType = arrayIndex;
			this.name = name;
			this.area = area;
			if (xls != null)
			{
				int sheet = xls.GetTableSheet(SetupState);
				TTableDefinition table = xls.GetTable(SetupState, true);
				if (table != null)
				{
					if (area.ComImport != null)
						this.area.ShouldEmbedUrl = table.ColumnFromName(area.ComImport, xls, sheet).Id;
					if (area.KeyMap != null)
						this.area.HTBOTTOMLEFT = table.ColumnFromName(area.KeyMap, xls, sheet).Id;
					else if (area.ComImport != null)
						this.area.HTBOTTOMLEFT = this.area.ShouldEmbedUrl;
				}
			}

		}

		/// <summary>
		/// Errors from GetBaseFile are not raised here. An external file that cannot be resolved
		/// leaves file and table null and the condition false, so parsing goes on with column ids
		/// of -1 that evaluation fills in later. Only a missing table in the calling workbook
		/// throws, and the formula text and position are passed for the message.
		/// </summary>
		public ModulusRing PullComments(ExcelFile xls, int arrayIndex, string tableName, string definition, int position, string formulaText)
		{
			ExcelFile file;

			GetBaseFile(xls, autoType, out file);
			int sheet = file == null ? -1 : file.GetTableSheet(SetupState);
			TTableDefinition table = file == null ? null : file.GetTable(SetupState, true);
			if (table == null && file == xls)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidTable, tableName, position, formulaText);
			}
			return ParseDefinition(definition, file, sheet, table);
		}

		internal override OAuthProvider IsNotId
		{
			get { return OAuthProvider.DefinesEnv; }
		}

		internal override OAuthProvider ValuePlusTwo
		{
			get { return OAuthProvider.Fragments; }
		}

		internal override OAuthProvider Geography
		{
			get { return OAuthProvider.Fragments; }
		}

		/// <summary>
		/// Exposes the external reference index given at construction.
		/// </summary>
		internal override int PasswordHash
		{
			get { return autoType; }
		}
		public string SetupState
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public ModulusRing AsBsonMinKey
		{
			get
			{
				return area;
			}
			
		}

		/// <summary>
		/// Value path: the referenced cells are read through context.
		/// </summary>
		internal override object TryGetType(ChangePassword userMessage, DoubleOps xlf, MisfireHandler context, TEvalState parse1, CodeTimer path)
		{
			return EvaluateReference(false, xlf, context, parse1, path);
		}

        /// <summary>
        /// Reference path: returns the two corner cells, so operators such as the MethodRefSig
        /// subclasses can combine them with other ranges. No context is needed on this path.
        /// </summary>
        internal override object GetSetting3(ChangePassword userMessage, DoubleOps xlf, TEvalState collectValues, CodeTimer callback)
        {
			return EvaluateReference(true, xlf, null, collectValues, callback);
        }


		private object EvaluateReference(bool returnRange, DoubleOps xlf, MisfireHandler context, TEvalState parse1, CodeTimer path)
		{
			ExcelFile file;
			// An unresolvable external reference returns its own error. A null file without an
			// error, or a table not found by name, gives #N/A.
			TFlxFormulaErrorValue err = GetBaseFile(xlf.SocketTimeout, autoType, out file);
			if (err != NoError) return err;
			if (file == null) return TFlxFormulaErrorValue.ErrNA;

			TTableDefinition table = file.GetTable(SetupState, true);
			int sheet = file.GetTableSheet(SetupState);

			if (table == null) return TFlxFormulaErrorValue.ErrNA;
			TStructRefSection section = area.StringEqual;
			// No section flag means the data rows, as in a plain column reference.
			if (section == 0) section = TStructRefSection.Data;
			int firstRow = -1;
			int lastRow = -1;
			// The flags are tested in this order and the first branch that matches decides the
			// rows. Example with Range.Top 1, Bottom 10, and both a header and a totals row: #Data
			// alone gives rows 2..9, #Data with #Headers gives 1..9, and #All gives 1..10.
			if ((section & TStructRefSection.All) != 0)
			{
				firstRow = table.Range.Top;
				lastRow = table.Range.Bottom;
			}
			else if((section & TStructRefSection.Data) != 0)
			{
				firstRow = table.Range.Top;
				if (table.HasHeaderRow && (section & TStructRefSection.Headers) == 0) firstRow++;
				lastRow = table.Range.Bottom;
				if (table.HasTotalsRow && (section & TStructRefSection.Totals) == 0) lastRow--;

			}
			else if ((section & TStructRefSection.Headers) != 0)
			{
				// Asking for the headers of a table with no header row gives #REF, and asking for
				// totals when there is no totals row does the same.
				if (!table.HasHeaderRow) return TFlxFormulaErrorValue.ErrRef;
				firstRow = table.Range.Top;
				lastRow = firstRow;
			}
			else if ((section & TStructRefSection.Totals) != 0)
			{
				if (!table.HasTotalsRow) return TFlxFormulaErrorValue.ErrRef;
				firstRow = table.Range.Bottom;
				lastRow = firstRow;			
			}
			else if ((section & TStructRefSection.ThisRow) != 0)
			{
				int firstDataRow = table.Range.Top + (table.HasHeaderRow ? 1 : 0);
				int lastDataRow = table.Range.Bottom - (table.HasTotalsRow ? 1 : 0);
				// The calling row is xlf.Answer plus 1, checked against the data rows. With data
				// rows 2..9, Answer 4 gives row 5, while Answer 0 gives row 1, the header row, and
				// so #VALUE.
				int currentRow = xlf.Answer + 1;
				if (currentRow < firstDataRow || currentRow > lastDataRow) return TFlxFormulaErrorValue.ErrValue;
				firstRow = currentRow;
				lastRow = currentRow;
			}

			// The rows stay at -1 only when none of the branches above matched.
			if (firstRow < 0 || lastRow < 0) return TFlxFormulaErrorValue.ErrRef;

			// Ids left at -1 are looked up now. The first comes from its stored name, or else the
			// table's first column. The last comes from the end name, or else the first column
			// when one was named, or else the table's last column. The results stay in area for
			// later calls.
			if (area.ShouldEmbedUrl < 0) 
				if (area.ComImport != null) 
					area.ShouldEmbedUrl = table.ColumnFromName(area.ComImport, file, sheet).Id;
				else
					area.ShouldEmbedUrl = table.ColumnFromPos(0).Id;

			if (area.HTBOTTOMLEFT < 0)
				if (area.KeyMap != null) 
					area.HTBOTTOMLEFT = table.ColumnFromName(area.KeyMap, file, sheet).Id;
				else
					if (area.ComImport != null)
						area.HTBOTTOMLEFT = area.ShouldEmbedUrl;
					else
						area.HTBOTTOMLEFT = table.ColumnFromPos(table.ColumnCount - 1).Id;

			// Grid positions are computed from the ids on every evaluation, so they follow the
			// table's current column layout. An id the table no longer maps gives a negative
			// position and #REF.
			int firstCol = table.ColumnInGridFromId(area.ShouldEmbedUrl);
			int lastCol = table.ColumnInGridFromId(area.HTBOTTOMLEFT);

			if (firstCol < 0 || lastCol < 0) return TFlxFormulaErrorValue.ErrRef;

			if (returnRange)
			{
				return new TCellRef[]{new TCellRef(file, sheet, firstRow, firstCol), new TCellRef(file, sheet, lastRow, lastCol)};
			}

			// Values are read through tableXlf, which is derived from xlf and set to the table's
			// workbook by TestOneClause, because the table may be in an external file.
			DoubleOps tableXlf = xlf.Locate();
			tableXlf.TestOneClause(file);
			return context.PeekUpperChar(tableXlf, "", sheet, sheet, firstRow, firstCol, lastRow, lastCol, parse1, path);
		}

		#region ITokenCalc Members

		/// <summary>
		/// Rebuilds the area from the text in calcReason.MagicHeader. If no table name is set, it
		/// is first looked up in the workbook from calcReason's fields, with 1 added to the two
		/// positions. Column lookups during parsing get a null file and sheet -1, with only the
		/// table.
		/// </summary>
		public void CheckRethrow(ExcelFile xls, UserBlendOp calcReason)
		{
			if (string.IsNullOrEmpty(SetupState))
				SetupState = xls.GetTableName(calcReason.UnknownError, calcReason.StopReading + 1, calcReason.PluginName + 1);
			
			ExcelFile file;
			GetBaseFile(xls, autoType, out file);
			TTableDefinition table = file == null ? null : file.GetTable(SetupState, true);
			area = ParseDefinition(calcReason.MagicHeader, null, -1, table);
		}

		/// <summary>
		/// Starts from xls. A non-negative index is resolved through NotFound.RoundToOdd; if that
		/// returns an error, file becomes null and the error is returned. A resolved external path
		/// swaps in that workbook, while a null path keeps xls.
		/// </summary>
		private static TFlxFormulaErrorValue GetBaseFile(ExcelFile xls, int arrayIndex, out ExcelFile file)
		{
			file = xls;
			if (arrayIndex >= 0)
			{
				string externalSheetPath;
				int tempEndingCell;
				int tempResult;

				TFlxFormulaErrorValue err = NotFound.RoundToOdd(xls, arrayIndex, out externalSheetPath, out tempEndingCell, out tempResult);
				if (err != NoError)
				{
					file = null;
					return err;
				}

				if (externalSheetPath != null) file = xls.NonJsonPartial(externalSheetPath); 
			}
			return NoError;
		}

		/// <summary>
		/// Returns a new column reference based on a string
		/// </summary>
		/// <param name="expression">Expression</param>
		private ModulusRing ParseDefinition(string expression, ExcelFile file, int sheet, TTableDefinition table)
		{
			ModulusRing Result = new ModulusRing();

			// By default the columns run from the table's first to its last. Without a table both
			// ids are -1, for EvaluateReference to fill in. An empty expression stops at the next
			// check with these defaults, meaning every column.
			if (table != null)
			{
				TTableColumnDefinition column1 = table.ColumnFromPos(0);
				Result.ShouldEmbedUrl = column1.Id;
				TTableColumnDefinition column2 = table.ColumnFromPos(table.ColumnCount - 1);
				Result.HTBOTTOMLEFT  = column2.Id;
			}
			else
			{
				Result.ShouldEmbedUrl = -1;
				Result.HTBOTTOMLEFT = -1;
			}

			if (string.IsNullOrEmpty(expression)) return Result;

			int pos = 0;

			// Leading whitespace, and trailing whitespace checked at the end, set FalseBlock.
			// NoEvents2 writes that back as one space on each side.
			ConsumeEmptySpaces(expression, ref pos);
			if (pos > 0)
			{
				Result.FalseBlock = true; 
			}

			if (pos >= expression.Length) return Result;

			char c = expression[pos];
			// There are three shapes. '@' marks the current row and may be followed by nothing, a
			// bracketed list or a bare name. A '[' starts a bracketed list such as
			// [#Headers],[Sales]. Anything else is a bare column name, whose quote escapes
			// ParseString removes.
			if (c == '@') //@[Sales]
			{
				pos++;
				Result.StringEqual |= TStructRefSection.ThisRow;
				ConsumeEmptySpaces(expression, ref pos);

				// An expression ending right after @ and whitespace means the current row of
				// every column, as written back by NoEvents2.
				if (pos >= expression.Length)
				{
				}
				else if (expression[pos] == '[') 
				{
					FullColParse(expression, file, sheet, ref pos, table, ref Result);
				}
				else
				{
					ColumnWildcard(expression, file, sheet, table, ref Result, true, false, ParseString(expression.Substring(pos)));
				}
			}
			else if (c == '[')
			{
				FullColParse(expression, file, sheet, ref pos, table, ref Result);
			}
			else
			{
				ColumnWildcard(expression, file, sheet, table, ref Result, true, false, ParseString(expression)); //Sales
			}

			if (expression.Length > 0 && char.IsWhiteSpace(expression[expression.Length - 1])) Result.FalseBlock = true;

			return Result;
		}

		/// <summary>
		/// Drops each quote and keeps the character after it literally. "a'#b" gives "a#b", and
		/// "a''b" gives "a'b" because the search resumes after the escaped character. A trailing
		/// lone quote is dropped, so "ab'" gives "ab".
		/// </summary>
		private string ParseString(string expression)
		{
			//escape.
			int escape = expression.IndexOf('\'');
			//optimize the case where there is no escape
			if (escape < 0) return expression;

			int prevEscape = 0;
			string Result = "";
			
			while (escape >= 0)
			{
				Result += expression.Substring(prevEscape, escape - prevEscape);
				prevEscape = escape + 1;
				escape = prevEscape < expression.Length ? expression.IndexOf('\'', prevEscape + 1) : -1;
			}

			if (prevEscape < expression.Length)
				Result += expression.Substring(prevEscape);


			return Result;

		}

		/// <summary>
		/// ColumnToken returns type 0 for a bracketed item, 1 for a comma and 2 for a colon, and
		/// tokenType starts at -1 so the first token must be an item. A comma or colon must follow
		/// an item, two items may not be adjacent, and only one colon is allowed. Items before the
		/// colon set both the first and the last column, so in [#Headers],[Sales]:[Cost] Sales is
		/// first and Cost is last.
		/// </summary>
		private void FullColParse(string completeFormula, ExcelFile file, int sheet, ref int pos, TTableDefinition table, ref ModulusRing Result)
		{
			bool isFirst = true;
			int tokenType = -1;

			while (pos < completeFormula.Length)
			{
				int oldTokenType = tokenType;
				int oldPos = pos;
				string token = ColumnToken(table, completeFormula, ref pos, out tokenType, ref Result.AssetLinks);
				switch (tokenType)
				{
					case 1: //comma
						if (oldTokenType != 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ',', completeKeywordLength(oldPos), GetDebugString(completeFormula));
						break;
					case 2: //colon
						if (!isFirst || oldTokenType != 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ':', completeKeywordLength(oldPos), GetDebugString(completeFormula));
						isFirst = false;
						break;
					default: //column.
						if (oldTokenType == 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, '[', completeKeywordLength(oldPos), GetDebugString(completeFormula));
						ColumnWildcard(completeFormula, file, sheet, table, ref Result, isFirst, !isFirst, token);
						break;
				}
				ConsumeEmptySpaces(completeFormula, ref pos);
			}
		}

		/// <summary>
		/// Special items are matched case-insensitively and only OR a section flag into the result;
		/// anything else is a column name. isFirst stores the column as the first one, the last
		/// column is always overwritten, and isEnd records the end name that NoEvents2 writes after
		/// a colon.
		/// </summary>
		private void ColumnWildcard(string expression, ExcelFile file, int sheet, TTableDefinition table, ref ModulusRing Result, bool isFirst, bool isEnd, string tmpLabel)
		{
			switch (tmpLabel.ToLower())
			{
				case "#all":
					Result.StringEqual |= TStructRefSection.All;
					break;

				case "#data":
					Result.StringEqual |= TStructRefSection.Data;
					break;

				case "#headers":
					Result.StringEqual |= TStructRefSection.Headers;
					break;

				case "#this row":
					Result.StringEqual |= TStructRefSection.ThisRow;
					break;

				case "#totals":
					Result.StringEqual |= TStructRefSection.Totals;
					break;

				default:
					int tmp;
					ColumnFromNameOrErr(expression, file, sheet, tmpLabel, table, out tmp);
					if (isFirst) 
					{
						Result.ShouldEmbedUrl = tmp;
						Result.ComImport = tmpLabel;
					}
					Result.HTBOTTOMLEFT  = tmp;
					if (isEnd) Result.KeyMap = tmpLabel;
					break;
			}
		}

		
		/// <summary>
		/// A comma followed by whitespace sets requestedMulti (area.AssetLinks), so NoEvents2
		/// writes ", " instead of ",". At the end of the text it returns an empty string with type
		/// 0. Any character other than a comma, colon or '[' throws.
		/// </summary>
		private string ColumnToken(TTableDefinition tableDef, string Definition, ref int pos, out int tokenType, ref bool requestedMulti)
		{
			tokenType = 0;
            ConsumeEmptySpaces(Definition, ref pos);
			if (pos >= Definition.Length) return "";

			char currentChar = Definition[pos];
			switch (currentChar)
			{
				case ',':
					tokenType = 1;
					pos++;
					if (pos < Definition.Length)
						if (char.IsWhiteSpace(Definition[pos])) requestedMulti = true;
					return "";

				case ':':
					tokenType = 2;
					pos++;
					return "";

				case '[':
					return ColumnFromWrappedColumn(tableDef, Definition, ref pos);

				default:
                    FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Definition[pos], completeKeywordLength(pos), GetDebugString(Definition));
					return "";
			}
		}

		/// <summary>
		/// Reads from just after the opening '[' up to the closing ']', gathering the name in
		/// pieces around escapes. Example: "[a']b]" gives "a]b" and leaves pos just past the final
		/// ']'. If the text ends first, it throws.
		/// </summary>
		private string ColumnFromWrappedColumn(TTableDefinition tableDef, string Definition, ref int pos)
		{
			pos++;
			string res = "";
            int writeStart = pos;
			while (pos < Definition.Length)
			{
				char c = Definition[pos];
				switch (c)
				{
					case '\'':
						if (pos + 1 >= Definition.Length) FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, GetDebugString(Definition));
						int tmpPos = pos - writeStart;
						if (tmpPos > 0)
							res += Definition.Substring(writeStart, tmpPos);
						// A quote copies the next character literally, so "']" does not close the
						// bracket. A trailing lone quote leaves the bracket unclosed.
						res += Definition[pos + 1];
						pos += 2; 
						writeStart = pos;
						break;
					case ']':
						int tmpPos1 = pos - writeStart;
						pos++;
						return (res + Definition.Substring(writeStart, tmpPos1));
					default:
						pos++;
						break;
				}
			}
			FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, GetDebugString(Definition));
			return "";
			
		}

		/// <summary>
		/// Turns a position inside the bracketed text into one that counts from the start of the
		/// table name, adding the name length and one opening character. For name "T1" and position
		/// 3 the result is 6.
		/// </summary>
		private int completeKeywordLength(int newpos)
		{
			return SetupState.Length + 1 + newpos;
		}

		/// <summary>
		/// Without a table the id is -1 and nothing is checked, which leaves resolution to
		/// evaluation. With a table, only an id greater than zero counts as found; otherwise res is
		/// set to -1 before the exception.
		/// </summary>
		private void ColumnFromNameOrErr(string DefaultLabel, ExcelFile file, int sheet, string col, TTableDefinition table, out int res)
		{
			if (table == null)
			{
				res = -1;
				return;
			}

			TTableColumnDefinition column = table.ColumnFromName(col, file, sheet);
            if (column.Id > 0)
            {
                res = column.Id;
                return;
            }
            res = -1;

			FlxMessages.ThrowException(FlxErr.ErrStructRefNoColumn, col, GetDebugString(DefaultLabel));
		}

		private static void ConsumeEmptySpaces(string c, ref int pos)
		{
			while (pos < c.Length && char.IsWhiteSpace(c[pos]))
				pos++;
		}
            

		#endregion

		/// <summary>
		/// Produces the full text, with the table name and enclosing tokens around NoEvents2's
		/// output. When a column id no longer has a name, the error's string is returned instead.
		/// </summary>
		internal string ToExplicitArgs(bool checkSyntax, TTableDefinition def, ExcelFile xls, int sheetIndex)
		{
			TFlxFormulaErrorValue dummyerr;
            string Result = NoEvents2(checkSyntax, def, xls, sheetIndex, out dummyerr);
            if (dummyerr != NoError) return TFormulaMessages.ErrString(dummyerr);
			return GetDebugString(Result);
		}

		private string GetDebugString(string fullExpression)
		{
			// An empty or blank body is written as the table name followed by "[]".
			if (fullExpression == null || fullExpression.Trim().Length == 0) return SetupState + "[]";
			return SetupState + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen) + fullExpression + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose);
		}

        /// <summary>
        /// Looks up the workbook, table and sheet the same way evaluation does, then writes the
        /// text. If the external file cannot be resolved, def is null and the stored column names
        /// are written.
        /// </summary>
        internal string StartImmortal(bool checkSyntax, ExcelFile xls)
        {
			ExcelFile file;
            GetBaseFile(xls, autoType, out file);
			TTableDefinition def = file == null ? null : file.GetTable(SetupState, true);
			int sheetIndex = -1;
			if (file != null) sheetIndex = file.GetTableSheet(SetupState);

            return ToExplicitArgs(checkSyntax, def, file, sheetIndex);
        }

        /// <summary>
        /// Writes the special items in a fixed order, then the columns. The current row is written
        /// as "#This Row" when checkSyntax is set, and as "@" otherwise.
        /// </summary>
        internal string NoEvents2(bool checkSyntax, TTableDefinition def, ExcelFile xls, int sheetIndex, out TFlxFormulaErrorValue err)
        {
            err = NoError;

            StringBuilder Result = new StringBuilder();
            int PrevSection = 0;
			bool encapsMade = false;


            if ((area.StringEqual & TStructRefSection.All) != 0)
                WriteSymbol(checkSyntax, Result, "#All", false, ref PrevSection, ref encapsMade, false);

            if ((area.StringEqual & TStructRefSection.Headers) != 0)
                WriteSymbol(checkSyntax, Result, "#Headers", false, ref PrevSection, ref encapsMade, false);

            if ((area.StringEqual & TStructRefSection.Data) != 0)
                WriteSymbol(checkSyntax, Result, "#Data", false, ref PrevSection, ref encapsMade, false);

            if ((area.StringEqual & TStructRefSection.Totals) != 0)
                WriteSymbol(checkSyntax, Result, "#Totals", false, ref PrevSection, ref encapsMade, false);

			if ((area.StringEqual & TStructRefSection.ThisRow) != 0)
			{
				if (checkSyntax)
					WriteSymbol(checkSyntax, Result, "#This Row", false, ref PrevSection, ref encapsMade, false);
				else
					WriteSymbol(checkSyntax, Result, "@", false, ref PrevSection, ref encapsMade, false);
			}

			// With a known table, columns are written from their ids, so a renamed column shows
			// its current name, and an id with no name gives #REF. Without a table, the names kept
			// from parsing are written.
			if (!string.IsNullOrEmpty(area.ComImport))
			{
				if (def != null && area.ShouldEmbedUrl >= 0)
				{
					string firstCol = ColumnNameDbgFromId(area.ShouldEmbedUrl, def, xls, sheetIndex);
					if (string.IsNullOrEmpty(firstCol))
					{
						err = TFlxFormulaErrorValue.ErrRef;
						return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
					}

					WriteSymbol(checkSyntax, Result, firstCol, false, ref PrevSection, ref encapsMade, true);

					if (!string.IsNullOrEmpty(area.KeyMap))
					{
						string lastCol = ColumnNameDbgFromId(area.HTBOTTOMLEFT, def, xls, sheetIndex);
						if (string.IsNullOrEmpty(lastCol))
						{
							err = TFlxFormulaErrorValue.ErrRef;
							return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
						}
						WriteSymbol(checkSyntax, Result, lastCol, true, ref PrevSection, ref encapsMade, true);
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(area.ComImport))
					{
						WriteSymbol(checkSyntax, Result, area.ComImport, false, ref PrevSection, ref encapsMade, true);
						if (!string.IsNullOrEmpty(area.KeyMap))
							WriteSymbol(checkSyntax, Result, area.KeyMap, true, ref PrevSection, ref encapsMade, true);
					}
				}
			}

			if (area.FalseBlock)
			{
				return " " + Result.ToString() + " ";
			}
			return Result.ToString();
        }

        static string ColumnNameDbgFromId(int colId, TTableDefinition tableDef, ExcelFile file, int sheetindex)
        {
            TTableColumnDefinition column = tableDef.ColumnFromId(colId, file, sheetindex);
            return column.Name;
        }


		/// <summary>
		/// The first item is written bare unless it starts or ends with whitespace. When a second
		/// item comes, a bare first item is wrapped, then the separator and the bracketed item are
		/// added. For example, #Headers then Sales gives [#Headers],[Sales], while "@" then Sales
		/// gives @[Sales], with no wrap and no separator.
		/// </summary>
		void WriteSymbol(bool isR1C1, StringBuilder builder, string handleColumn, bool doNewLine, ref int prevSection, ref bool encapsMade, bool isTableArea)
        {
			if (prevSection == 0)
            {
				string tableEscape = GetColumnRefForWriting(isR1C1, handleColumn, isTableArea);
				if (tableEscape.Length > 0)
				{
					if (char.IsWhiteSpace(tableEscape[0]) || char.IsWhiteSpace(tableEscape[tableEscape.Length - 1]))
					{
						tableEscape = "[" + tableEscape + "]";
						encapsMade = true;
					}
				}
                builder.Append(tableEscape);
                prevSection = 1;
            }
            else
            {
				if (prevSection == 1 && !encapsMade && builder.ToString() != "@") //the first item was written without brackets, as we did not know yet if more would follow.
                {
                    builder.Insert(0, "[");
                    builder.Append(']');
                }
				prevSection++;
				if (builder.ToString() != "@")
				{
					if (doNewLine)
						builder.Append(':');
					else
					{
						if (area.AssetLinks)
							builder.Append(", ");
						else
							builder.Append(',');
					}
				}
				builder.Append('[');
                builder.Append(GetColumnRefForWriting(isR1C1, handleColumn, isTableArea));
                builder.Append(']');
            }
        }

		/// <summary>
		/// Puts a quote before each of @ # [ ] ', which matches what ParseString and
		/// ColumnFromWrappedColumn remove; '@' is left bare when isR1C1 is set. Example: "a[b"
		/// becomes "a'[b". Special items, passed with isTableArea false, come back unchanged.
		/// </summary>
		string GetColumnRefForWriting(bool isR1C1, string column, bool isTableArea)
		{
			if (!isTableArea) return column;

			System.Text.StringBuilder sb = null;
			int prevPos = 0;
			for (int i = 0; i < column.Length; i++)
			{
				switch (column[i])
				{
					case '@':
					case '#':
					case '[':
					case ']':
					case '\'':
						break;

					default:
						continue;
				}
				if (isR1C1 && column[i] == '@') continue;
				
				if (sb == null)
					sb = new System.Text.StringBuilder();

				sb.Append(column.Substring(prevPos, i - prevPos));
				sb.Append('\'');
				prevPos = i;

			}
			
			if (sb == null) //Optimize a common case.
				return column;

			if (prevPos < column.Length)
				sb.Append(column.Substring(prevPos));

			return sb.ToString();
		}
		
		/// <summary>
		/// Writes the single byte 23 and nothing else.
		/// </summary>
		internal void FindOneAs(Stream stream)
		{
			stream.WriteByte(23);
		}

		/// <summary>
		/// Follows a table rename, comparing names ordinally and case-insensitively.
		/// </summary>
		internal override void ContainsSingle(string oldName, string newName)
		{
            if (string.Equals(SetupState, oldName, StringComparison.OrdinalIgnoreCase)) SetupState = newName; 
		}

	}
}
