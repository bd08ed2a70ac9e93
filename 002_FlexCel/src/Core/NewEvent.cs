/*
 * Represents a table (structured) reference in a formula, such as Table1[[#Headers],[A]:[B]]. The
 * bracket text is parsed into an MvxWpfSetup that holds section flags (WindowBounds), first and
 * last column ids (UserDocument, TextPos), the column names as written (AndAlso, MainBus) and
 * whitespace flags. Evaluation finds the table in the right workbook through BitwiseOrTest, turns
 * the section flags into rows and the column ids into grid columns, and returns either two corner
 * cells or the aggregated value of the range. DoMouseDown, ParseImport and LastLine do the reverse
 * and rebuild the bracket text with quote escaping.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Core
{
	///<summary>
	/// This class is part of the FlexCel Engine. It represents a reference to a
	/// Table or Structured Reference.
	/// </summary>
	internal sealed class NewEvent: TParsedToken
	{
		
		/// <summary>
		/// When zero or more, BitwiseOrTest resolves this through IgnoreRequest to another
		/// workbook; when negative the reference points into the workbook the formula is evaluated
		/// in.
		/// </summary>
		private readonly int externIndex;
		private string tableName;

		/// <summary>
		/// Column ids are -1 when the table was not found at parse time and are filled in lazily by
		/// RegisterCache.
		/// </summary>
		private MvxWpfSetup structRef;

		/// <summary>
		/// The text is parsed only when Decorated is false; otherwise structRef stays unset until
		/// AddDefines assigns it.
		/// </summary>
		internal NewEvent(ExcelFile xls, int index, string name, string column1, string column2, int originXlsxPosition, bool Decorated) : base(0)
		{
			externIndex = index;
			tableName = name;
			if (!Decorated)
			{
				structRef = LogWithEventID(xls, index, name, column1, originXlsxPosition, column2);
			}
		}

		/// <summary>
		/// With a workbook and an existing table, stored column names are turned into ids; when
		/// only a first name is present the last column is set to the same id, so [Col] spans one
		/// column.
		/// </summary>
		internal NewEvent(ExcelFile xls, int index, string name, MvxWpfSetup parsedReference) : base(0)
		{
			externIndex = index;
			tableName = name;
			structRef = parsedReference;

			if (xls != null)
			{
				int tSheet = xls.GetTableSheet(ToolItem);
				TTableDefinition table = xls.GetTable(ToolItem, true);

				if (table != null)
				{
					if (structRef.AndAlso != null)
						structRef.UserDocument = table.ColumnFromName(structRef.AndAlso, xls, tSheet).Id;
					if (structRef.MainBus != null)
						structRef.TextPos = table.ColumnFromName(structRef.MainBus, xls, tSheet).Id;
					else if (structRef.AndAlso != null)
						structRef.TextPos = structRef.UserDocument;
				}
			}
		}

		#region Properties

		/// <summary>
		/// Throws ErrInvalidTable only when the table is missing from the formula's own workbook;
		/// for another workbook a missing table is accepted and the column ids stay -1.
		/// </summary>
		public MvxWpfSetup LogWithEventID(ExcelFile xls, int index, string name, string column1, int originXlsxPosition, string column2)
		{
			ExcelFile wb;
			BitwiseOrTest(xls, LineEnding, out wb);

			int tSheet = wb == null ? - 1 : wb.GetTableSheet(ToolItem);
            TTableDefinition table = wb == null ? null : wb.GetTable(ToolItem, true);
			if (table == null && (object)wb == (object)xls) FlxMessages.ThrowException(FlxErr.ErrInvalidTable, name, originXlsxPosition, column2);
			
			return LogsFor(column1, wb, tSheet, table);
		}

		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.FlushCount;}
		}

		internal override TParsedTokenKind CommandNames
		{
			get {return TParsedTokenKind.TextTop;}
		}

		internal override TParsedTokenKind CacheManager
		{
			get {return TParsedTokenKind.TextTop;}
		}

		internal override int LineEnding
		{
			get {return externIndex;}
		}

		public string ToolItem
		{
			get {return tableName;}
			set {tableName = value;}
		}

		public MvxWpfSetup Classification
		{
			get {return structRef;}
		}
		#endregion

		internal override object Evaluate(TParsedTokenList NextTrigger, TFormulaCellContext Data, TRangeAggregator Serializer, TEvalState DataType, TEvaluationId Handle)
		{
			return RegisterCache(false, Data, Serializer, DataType, Handle);
		}

		internal override object ReadResolution(TParsedTokenList MyConfig, TFormulaCellContext FilterTest, TEvalState FilterData, TEvaluationId Value)
		{
			return RegisterCache(true, FilterTest, null, FilterData, Value);
		}

		/// <summary>
		/// Shared by Evaluate (isRef false, aggregated value of the range) and ReadResolution
		/// (isRef true, two corner cells). Rows come from the section flags and columns from the
		/// stored ids.
		/// </summary>
		private object RegisterCache(bool isRef, TFormulaCellContext vrc, TRangeAggregator serializationData, TEvalState formulaData, TEvaluationId precedentPtgs)
		{
			ExcelFile xls;
			TFlxFormulaErrorValue err = BitwiseOrTest(vrc.Workbook, LineEnding, out xls);
			if (err != TFlxFormulaErrorValue.ErrNoError) return err;
			if (xls == null) return TFlxFormulaErrorValue.ErrNA;

			TTableDefinition table = xls.GetTable(ToolItem, true);
			int tSheet = xls.GetTableSheet(ToolItem);
			if (table == null) return TFlxFormulaErrorValue.ErrNA;

			TStructRefSection qualifiers = structRef.WindowBounds;
			// A reference with no section qualifier, as in Table1[Col], means the data rows only.
			if (qualifiers == TStructRefSection.None) qualifiers = TStructRefSection.Data;

			int firstRow = -1;
			int lastRow = -1;
			// Sections are tested in priority order: All overrides the rest, and Data may be
			// combined with Headers or Totals to widen the range.
			if ((qualifiers & TStructRefSection.All) != 0) 
			{
				firstRow = table.Range.Top;
				lastRow = table.Range.Bottom;
			}
			else if ((qualifiers & TStructRefSection.Data) != 0)
			{
				firstRow = table.Range.Top;
				// Example: range rows 4..10 with header and totals rows; Data alone gives rows
				// 5..9, Data|Headers gives 4..9.
				if (table.HasHeaderRow && (qualifiers & TStructRefSection.Headers) == 0) firstRow++;

				lastRow = table.Range.Bottom;
				if (table.HasTotalsRow && (qualifiers & TStructRefSection.Totals) == 0) lastRow--;

			}
			else if ((qualifiers & TStructRefSection.Headers) != 0)
			{
				if (!table.HasHeaderRow) return TFlxFormulaErrorValue.ErrRef;
				firstRow = table.Range.Top;
				lastRow = firstRow;
			}
			else if ((qualifiers & TStructRefSection.Totals) != 0)
			{
				if (!table.HasTotalsRow) return TFlxFormulaErrorValue.ErrRef;
				firstRow = table.Range.Bottom;
				lastRow = firstRow;
			}
			else if ((qualifiers & TStructRefSection.ThisRow) != 0)
			{
				// The row, shifted by one from vrc.Emails, must lie inside the data body, or the
				// result is ErrValue.
				int tfirstRow = table.Range.Top + (table.HasHeaderRow ? 1 : 0);
				int tlastRow = table.Range.Bottom - (table.HasTotalsRow ? 1 : 0);

				int row = vrc.Emails + 1;
				if (row < tfirstRow || row > tlastRow) return TFlxFormulaErrorValue.ErrValue;

				firstRow = row;
				lastRow = row;
			}
			// Reached only when none of the known section bits was set.
			if (firstRow < 0 || lastRow < 0) return TFlxFormulaErrorValue.ErrRef;

			// Ids left at -1 by parsing are resolved here and stored back in structRef, so later
			// evaluations skip the lookup.
			if (structRef.UserDocument < 0) 
            {
                if (structRef.AndAlso != null) structRef.UserDocument = table.ColumnFromName(structRef.AndAlso, xls, tSheet).Id;
                else structRef.UserDocument = table.ColumnFromPos(0).Id;
            }
			// The last column defaults to the first named column when only one name was given, or
			// to the table's last column when none was.
			if (structRef.TextPos < 0)
            {
                if (structRef.MainBus != null) structRef.TextPos = table.ColumnFromName(structRef.MainBus, xls, tSheet).Id;
                else if (structRef.AndAlso != null) structRef.TextPos = structRef.UserDocument;
                else structRef.TextPos = table.ColumnFromPos(table.ColumnCount - 1).Id;
            }

			int firstCol = table.ColumnInGridFromId(structRef.UserDocument);
			int lastCol = table.ColumnInGridFromId(structRef.TextPos);

			// A negative grid column from ColumnInGridFromId gives ErrRef.
			if (firstCol < 0 || lastCol < 0) return TFlxFormulaErrorValue.ErrRef;

			if (isRef)
			{
				TCellRef[] res = new TCellRef[2];
				res[0] = new TCellRef(xls, tSheet, firstRow, firstCol);
				res[1] = new TCellRef(xls, tSheet, lastRow, lastCol);
				return res;
			}

			// The context returned by XorOperator replaces vrc and is bound to the table's
			// workbook before AsHandled aggregates the rectangle.
			vrc = vrc.XorOperator();
			vrc.GetItemById(xls);
			return serializationData.AsHandled(vrc, "", tSheet, tSheet,firstRow, firstCol, lastRow, lastCol, formulaData, precedentPtgs);
		}

		/// <summary>
		/// Fills an empty table name from the table found at the context position (coordinates plus
		/// one), then parses context.CacheOrder against that table and replaces structRef.
		/// </summary>
		public void AddDefines(ExcelFile wb1, ShellService context)
		{
			if (String.IsNullOrEmpty(ToolItem)) ToolItem = wb1.GetTableName(context.GreaterThan, context.Formatter + 1, context.NgProperty + 1);
			
			ExcelFile wb2;
			BitwiseOrTest(wb1, LineEnding, out wb2);

            TTableDefinition table = (wb2 == null) ? null : wb2.GetTable(ToolItem, true);

			structRef = LogsFor(context.CacheOrder, null, -1, table);
		}

		/// <summary>
		/// The out workbook starts as wb1; for index zero or more it becomes IsGlobal(name) when
		/// IgnoreRequest yields a name, or null with the error returned. Callers that ignore the
		/// return value rely on the null workbook.
		/// </summary>
		private static TFlxFormulaErrorValue BitwiseOrTest(ExcelFile wb1, int index, out ExcelFile UselessOption2)
		{
			UselessOption2 = wb1;
			if (index >= 0)
			{
				string name;
				int externSheetIndex;
				int sheetIndex;
				TFlxFormulaErrorValue err = TParsedToken.IgnoreRequest(wb1, index, out name, out externSheetIndex, out sheetIndex);
				if (err != TFlxFormulaErrorValue.ErrNoError)
				{
					UselessOption2 = null;
					return err;
				}
				if (name != null) UselessOption2 = wb1.IsGlobal(name);
			}
			return TFlxFormulaErrorValue.ErrNoError;
		}

		/// <summary>
		/// Column ids default to the table's first and last columns, or -1 without a table. Leading
		/// or trailing whitespace sets EmitTotal so DoMouseDown pads the rebuilt text with spaces
		/// again.
		/// </summary>
		private MvxWpfSetup LogsFor(string user, ExcelFile wb, int nTSheet, TTableDefinition table)
		{
			MvxWpfSetup ret = new MvxWpfSetup();

			if (table == null)
			{
				ret.UserDocument = -1;
				ret.TextPos = -1;
			}
			else
			{
				TTableColumnDefinition c = table.ColumnFromPos(0);
				ret.UserDocument = c.Id;

				c = table.ColumnFromPos(table.ColumnCount - 1);
				ret.TextPos = c.Id;
			}


			if (string.IsNullOrEmpty(user)) return ret;

			int pos = 0;
			SkipWhitespace(user, ref pos);
			if (pos > 0) ret.EmitTotal = true;
			if (pos >= user.Length) return ret;


			switch (user[pos])
			{
				case '@':	//this row operator
					pos++;	

					ret.WindowBounds |= TStructRefSection.ThisRow;
					SkipWhitespace(user, ref pos);
					// When "@" is the last non-blank character the reference covers the whole
					// row.
					if (pos >= user.Length) break;
					// "@[Col]" goes through the bracket list, while "@Col" is read as a bare name
					// with its quote escapes removed.
					if (user[pos] == '[')
					{
						AddFolderTo(user, wb, nTSheet, ref pos, table, ref ret);
						break;
					}
					else
					{
						string s = user.Substring(pos);
						s = DeleteBlob(s);
						GetRegisterSet(user, wb, nTSheet, table, ref ret, true, false, s);
						break;
					}
				case '[':
					AddFolderTo(user, wb, nTSheet, ref pos, table, ref ret);
					break;
				default:
					// A bare column name, as in the Col of Table1[Col].
					GetRegisterSet(user, wb, nTSheet, table, ref ret, true, false, DeleteBlob(user));

					break;
			}

			//allow explicit whitespace at the end. useful when searching/replacing
			if (user.Length > 0 && char.IsWhiteSpace(user[user.Length - 1]))  ret.EmitTotal = true;
			return ret;
		}

		/// <summary>
		/// Removes quote escapes: each quote is dropped and the character after it is kept as
		/// written. Example: "a''b" gives "a'b", because the search restarts one past the kept
		/// character; "a'#b" gives "a#b".
		/// </summary>
		static string DeleteBlob(string s)
		{
			int p = s.IndexOf('\'');
			if (p < 0) return s;

			int start = 0;
			string ret = "";

			while (p >=0)
			{
				ret += s.Substring(start, p - start);
				start = p + 1;
				p = start < s.Length ? s.IndexOf('\'', start + 1) : -1;
			}
			if (start < s.Length) ret += s.Substring(start);

			return ret;
		}

		/// <summary>
		/// lastParamType is 0 for a bracket item, 1 for a comma and 2 for a colon. A separator must
		/// follow an item, two items must not touch, and only one colon is allowed. Items before
		/// the colon set the first column; the item after it sets the last. Example:
		/// "[#Headers],[A]:[B]" adds Headers, then A as first, then B as last.
		/// </summary>
		void AddFolderTo(string user, ExcelFile wb, int nTSheet, ref int pos, TTableDefinition table, ref MvxWpfSetup retRef)
		{
			bool first = true;
			int lastParamType = -1;
			while (pos < user.Length)
			{
				int lastParamType2 = lastParamType;
				int start = pos;
				// NotAuthorized is set by ReadBlob when a comma is followed by whitespace.
				string s = ReadBlob(table, user, ref pos, out lastParamType, ref retRef.NotAuthorized);

				switch (lastParamType) 
				{
					case 1:	//Comma
						if (lastParamType2 != 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ',', ToByteArray(start), FullReference(user));
						//another comma is an error too
						break;
					case 2: //Colon
						if (!first || lastParamType2 != 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ':', ToByteArray(start), FullReference(user));
						first = false; //second value
						break;
					default: //BlobSpecifier
						if (lastParamType2 == 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, '[', ToByteArray(start), FullReference(user));
						GetRegisterSet(user, wb, nTSheet, table, ref retRef, first, !first, s);
						break;
				}

				SkipWhitespace(user, ref pos);
			}
		}

		/// <summary>
		/// Special items, matched case-insensitively, only add section flags; any other text is a
		/// column name looked up in the table.
		/// </summary>
		private void GetRegisterSet(string user, ExcelFile wb, int nTSheet, TTableDefinition table, ref MvxWpfSetup ret, bool isFirstRow2, bool isLast, string s)
		{
			switch (s.ToLower())
			{
				case "#all":
					ret.WindowBounds |= TStructRefSection.All;
					return;
				case "#data":
					ret.WindowBounds |= TStructRefSection.Data;
					return;
				case "#headers":
					ret.WindowBounds |= TStructRefSection.Headers;
					return;
				case "#this row":
					ret.WindowBounds |= TStructRefSection.ThisRow;
					return;
				case "#totals":
					ret.WindowBounds |= TStructRefSection.Totals;
					return;
				default:
					int n;
					GetDataRow(user, wb, nTSheet, s, table, out n);
					if (isFirstRow2)
					{
						ret.UserDocument = n;
						ret.AndAlso = s;
					}
					ret.TextPos = n;
					if (isLast) ret.MainBus = s;
					break;
			}
		}

		private string ReadBlob(TTableDefinition table, string user, ref int pos, out int nEntryType, ref bool hasExtraWhitespace)
		{
			nEntryType = 0;
			SkipWhitespace(user, ref pos);
			if (pos >= user.Length) return "";

			switch (user[pos])
			{
				case ',':
					nEntryType = 1;
					pos = pos + 1;
					// A space after a comma is remembered so ParseImport writes ", " back.
					if (pos < user.Length && char.IsWhiteSpace(user[pos])) hasExtraWhitespace = true;
					return "";
				case ':':
					nEntryType = 2;
					pos = pos + 1;
					return "";
				case '[':
					return ParseAny(table, user, ref pos);
				default:
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, user[pos], ToByteArray(pos), FullReference(user));
					return "";
			}
		}

		/// <summary>
		/// Reads from just after '[' to the closing ']', taking the character after each quote
		/// literally, so a quoted ']' does not close the item. Example: "[a']b]" yields "a]b". A
		/// trailing quote or a missing ']' throws.
		/// </summary>
		private string ParseAny(TTableDefinition table, string user, ref int pos)
		{
			pos += 1;
			StringBuilder sb = new StringBuilder();
			int p = pos;
			while (pos < user.Length)
			{
				char c = user[pos];
				switch (c)
				{
					case '\'':
						if (pos + 1 >= user.Length) FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, FullReference(user));
						int appendLen = pos - p;
						if (appendLen > 0) sb.Append(user.Substring(p, appendLen));
						sb.Append(user[pos + 1]);
						pos = pos + 2;
						p = pos;
						break;
					case ']':
						int finalLen = pos - p;
						pos = pos + 1;
						return sb.ToString() + user.Substring(p, finalLen);
					default:
						pos = pos + 1;
						break;
				}
			}
			FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, FullReference(user));
			return "";
		}

		/// <summary>
		/// Maps a position in the bracket text to one in the full reference for error messages:
		/// table name length plus one for the bracket. Example: table "T1", pos 3 gives 6.
		/// </summary>
		private int ToByteArray(int pos)
		{
			return tableName.Length + 1 + pos;
		}

		/// <summary>
		/// Only ids greater than zero count as found; others throw ErrStructRefNoColumn. Without a
		/// table the id is -1 and nothing is thrown.
		/// </summary>
		void GetDataRow(string user, ExcelFile wb, int nTSheet, string columnName, TTableDefinition table, out int n)
		{
			if (table == null)
			{
				n = -1;
				return;
			}
			TTableColumnDefinition c = table.ColumnFromName(columnName, wb, nTSheet);
			if (c.Id > 0)
			{
				n = c.Id;
				return;
			}

			n = -1;
			FlxMessages.ThrowException(FlxErr.ErrStructRefNoColumn, columnName, FullReference(user));
		}

		private static void SkipWhitespace(string user, ref int i)
		{
			while (i < user.Length && char.IsWhiteSpace(user[i])) i += 1;
		}

		internal string DispatchAction(bool asR1c1, TTableDefinition streamTable, ExcelFile xls, int tSheet)
		{
			TFlxFormulaErrorValue err;
			string user = DoMouseDown(asR1c1, streamTable, xls, tSheet, out err);
			if (err != TFlxFormulaErrorValue.ErrNoError) return TFormulaMessages.ErrString(err);
			return FullReference(user);
		}

		private string FullReference(string ImageLoader)
		{
			if (ImageLoader == null || ImageLoader.Trim().Length == 0) return tableName + "[]";
			return tableName + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen) + ImageLoader + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose);
		}

		/// <summary>
		/// Resolves the workbook and table as evaluation does, then renders the reference;
		/// DispatchAction turns a rendering error into its error string.
		/// </summary>
		internal string Document(bool asR1c1,ExcelFile wb)
		{
			ExcelFile wb2;
			BitwiseOrTest(wb, this.externIndex, out wb2);

			TTableDefinition table = wb2 == null? null:wb2.GetTable(ToolItem, true);

			int nTSheet = -1;
			if (wb2!= null) nTSheet = wb2.GetTableSheet(ToolItem);

			return DispatchAction(asR1c1, table, wb2, nTSheet);
		}

		/// <summary>
		/// Writes sections in the fixed order All, Headers, Data, Totals, This Row, then the
		/// columns. With a known table, names are read by id from the table; otherwise the stored
		/// names are used. An id with no name gives #REF!.
		/// </summary>
		internal string DoMouseDown(bool asR1c1, TTableDefinition streamTable, ExcelFile xls, int tSheet, out TFlxFormulaErrorValue err)
		{
			err = TFlxFormulaErrorValue.ErrNoError;

			StringBuilder sb = new StringBuilder();
			int lastParamType = 0;
			bool first = false;

			if ((structRef.WindowBounds & TStructRefSection.All) != 0) ParseImport(asR1c1, sb, "#All", false, ref lastParamType, ref first, false);
			if ((structRef.WindowBounds & TStructRefSection.Headers) != 0) ParseImport(asR1c1, sb, "#Headers", false, ref lastParamType, ref first, false);
			if ((structRef.WindowBounds & TStructRefSection.Data) != 0) ParseImport(asR1c1, sb, "#Data", false, ref lastParamType, ref first, false);
			if ((structRef.WindowBounds & TStructRefSection.Totals) != 0) ParseImport(asR1c1, sb, "#Totals", false, ref lastParamType, ref first, false);
			// A1 text uses the "@" shorthand, R1C1 text spells out "#This Row".
			if ((structRef.WindowBounds & TStructRefSection.ThisRow) != 0) 
				if (asR1c1) ParseImport(asR1c1, sb, "#This Row", false, ref lastParamType, ref first, false);
				else ParseImport(asR1c1, sb, "@", false, ref lastParamType, ref first, false);

            if (!string.IsNullOrEmpty(structRef.AndAlso))
			{
                if (streamTable == null || structRef.UserDocument < 0)
                {
                    if (!string.IsNullOrEmpty(structRef.AndAlso))
                    {
                        ParseImport(asR1c1, sb, structRef.AndAlso, false, ref lastParamType, ref first, true);
                        if (!string.IsNullOrEmpty(structRef.MainBus)) ParseImport(asR1c1, sb, structRef.MainBus, true, ref lastParamType, ref first, true);
                    }

                }
                else
                {
                    string before = GetBlob(structRef.UserDocument, streamTable, xls, tSheet);
                    if (String.IsNullOrEmpty(before))
                    {
                        err = TFlxFormulaErrorValue.ErrRef;
                        return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
                    }
                    ParseImport(asR1c1, sb, before, false, ref lastParamType, ref first, true);
                    if (!string.IsNullOrEmpty(structRef.MainBus))
                    {
                        string after = GetBlob(structRef.TextPos, streamTable, xls, tSheet);
                        if (String.IsNullOrEmpty(after))
                        {
                            err = TFlxFormulaErrorValue.ErrRef;
                            return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
                        }

                        ParseImport(asR1c1, sb, after, true, ref lastParamType, ref first, true);
                    }
                }
			}

		    if (structRef.EmitTotal) return " " + sb.ToString() + " "; 
			return sb.ToString();
		}

        static string GetBlob(int index, TTableDefinition streamTable, ExcelFile xls, int nTSheet)
		{
			TTableColumnDefinition c = streamTable.ColumnFromId(index, xls, nTSheet);
			return c.Name;
		}


		/// <summary>
		/// lastParamType counts the items written so far. The first item is written bare; when a
		/// second arrives the first is wrapped in brackets unless already bracketed or it is the
		/// lone "@". Example: Headers and column A give "[#Headers],[A]"; "@" and Col give
		/// "@[Col]".
		/// </summary>
		private void ParseImport(bool asR1c1, StringBuilder sb, string EstimatePath, bool isLast2, ref int lastParamType, ref bool first, bool canQualifyColumn)
		{
			if (lastParamType == 0)
			{
			    string insideBrackets = LastLine(asR1c1, EstimatePath, canQualifyColumn);
			    // A first item with leading or trailing spaces is bracketed at once to keep them,
			    // and first stops it being wrapped again.
			    if (insideBrackets.Length > 0 && (char.IsWhiteSpace(insideBrackets[0]) || char.IsWhiteSpace(insideBrackets[insideBrackets.Length - 1])))
			    {
			        insideBrackets = "[" + insideBrackets + "]";
			        first = true;
			    }
				sb.Append(insideBrackets);
				lastParamType = 1;
				return;
			}
			if (lastParamType == 1 && !first && sb.ToString() != "@") 
			{
				sb.Insert(0, "[");
				sb.Append("]");
			}
			lastParamType += 1;

			if (sb.ToString() != "@")
			{
				// ':' goes before the last column of a range, ',' (or ", ") before any other item.
				if (isLast2) sb.Append(':');
				else
				{
					if (structRef.NotAuthorized) sb.Append(", ");
					else sb.Append(",");
				}
			}
			
			sb.Append('[');
			sb.Append(LastLine(asR1c1, EstimatePath, canQualifyColumn));
			sb.Append(']');
		}

		/// <summary>
		/// Inserts a quote before each # ' @ [ ] in a column name, leaving '@' alone in R1C1 text.
		/// Example: "a[1]" becomes "a'[1']". Items that are not columns pass through unchanged.
		/// </summary>
		string LastLine(bool isR1C1, string EstimatePath, bool canQualifyColumn)
		{
			if (!canQualifyColumn) return EstimatePath;
			StringBuilder sb = null;
			int start = 0;
			for (int i = 0; i < EstimatePath.Length; i++)
			{
				switch (EstimatePath[i])
				{
					case '#':
					case '\'':
					case '@':
					case '[':
					case ']':
						if (!isR1C1 || EstimatePath[i] != '@')
						{
							if (sb == null) sb = new StringBuilder();
							sb.Append(EstimatePath.Substring(start, i - start));
							sb.Append('\'');
							start = i;
						}
						break;
				}
			}
			if (sb == null) return EstimatePath;
			if (start < EstimatePath.Length) sb.Append(EstimatePath.Substring(start));
			return sb.ToString();
		}


		internal void Within(Stream Stream)
		{
			Stream.WriteByte(23);
		}

		/// <summary>
		/// Renames the referenced table when its name matches oldTableName, ignoring case.
		/// </summary>
		internal override void JsonOnly(string oldTableName, string newTableName)
		{
			if (String.Equals(ToolItem, oldTableName, StringComparison.OrdinalIgnoreCase))
			{
				ToolItem = newTableName;
			}
		}
	}
}
