/*
 * Handles a table reference of the form Name[...] inside a parsed formula: it parses the bracket
 * text into a TParsedTokenList, evaluates it to an area of the named table, and writes it back as
 * text. The parse records the requested table sections as flags in HTTOPLEFT, the first and last
 * column ids in GoogleClient and Constraint, and their names in TypeForwarders and Behaviors. It
 * also records spacing hints in ManualEncoding and StringToValue. Evaluation and text output both
 * first resolve the workbook through ResolveFile with the extern index, then look up the table by
 * name. Column ids left negative by a parse without a table are filled in at evaluation, and names
 * are reread from ids when writing.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class Inflector: TParsedToken
	{
		/// <summary>
		/// Value that ResolveFile returns when it found no error; Evaluate and GetStateAsync
		/// compare against it before going on.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		/// <summary>
		/// A negative extern index means the workbook in hand; otherwise ResolveFile looks the file
		/// up through this index.
		/// </summary>
		private readonly int FExternIndex;
		private string FTableName;
		private TParsedTokenList FStructRef;


        /// <summary>
        /// With SkipParse set, FStructRef stays unset until AddRow parses it. Otherwise LineDown1
        /// parses StructText now and may raise an error for an unknown table.
        /// </summary>
        internal Inflector(ExcelFile Xls, int ExternIndex, string TableName, string StructText, string Formula, int Position, bool SkipParse) : base(0)
		{
			FExternIndex = ExternIndex;
			FTableName = TableName;

			if (!SkipParse)
			{
				FStructRef = LineDown1(Xls, ExternIndex, TableName, StructText, Position, Formula);
			}
		}

        /// <summary>
        /// Takes an already parsed list and, when Xls is given and has the table, rebinds the
        /// column ids from the stored names so they match the table as it is now. A first name with
        /// no last name means a single column, so the last id copies the first.
        /// </summary>
        internal Inflector(ExcelFile Xls, int ExternIndex, string TableName, TParsedTokenList StructRef) : base(0)
		{

			FExternIndex = ExternIndex;
			FTableName = TableName;
			FStructRef = StructRef;
			if (Xls != null)
			{

				int Sheet = Xls.GetTableSheet(ToolItem);
				TTableDefinition Table = Xls.GetTable(ToolItem);

				if (Table != null)
				{
					if (FStructRef.TypeForwarders != null)
						FStructRef.GoogleClient = Table.ColumnFromName(FStructRef.TypeForwarders, Xls, Sheet).Id;
					if (FStructRef.Behaviors != null)
						FStructRef.Constraint = Table.ColumnFromName(FStructRef.Behaviors, Xls, Sheet).Id;
					else if (FStructRef.TypeForwarders != null)
						FStructRef.Constraint = FStructRef.GoogleClient;
				}
			}
		}

        /// <summary>
        /// The invalid-table error is raised only when the resolved file is Xls itself. If an
        /// external file is missing or lacks the table, parsing goes on with a null table, and the
        /// column ids stay -1 until evaluation.
        /// </summary>
        public TParsedTokenList LineDown1(ExcelFile Xls, int ExternIndex, string TableName, string StructText, int Position, string Formula)
        {
            ExcelFile File;
            ResolveFile(Xls, Verbose, out File);

			int Sheet = File == null? -1 : File.GetTableSheet(ToolItem);
			TTableDefinition Table = File == null? null : File.GetTable(ToolItem);

			if (Table == null && File == Xls)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidTable, new object[] {TableName, Position, Formula});
			}

			return ParseStructRef(StructText, File, Sheet, Table);
		}

		internal override TParsedTokenKind TokenKind
		{
			get{return TParsedTokenKind.Attached;}
		}
		internal override TParsedTokenKind CommandNames
		{
			get{return TParsedTokenKind.FindContact;}
		}
		internal override TParsedTokenKind CacheManager
		{
			get{return TParsedTokenKind.FindContact;}
		}
		/// <summary>
		/// ResolveFile receives this extern index as the file selector.
		/// </summary>
		internal override int Verbose
		{
			get
			{
				return FExternIndex;
			}
		}

		public string ToolItem
		{
			get {return FTableName;}
			set {FTableName = value;}
		}


		public TParsedTokenList IsAutoInc
		{
			get {return FStructRef;}
		}

		/// <summary>
		/// Returns the aggregated value over the area; ReadResolution below returns the two corner
		/// references instead.
		/// </summary>
		internal override object Evaluate(TParsedTokenList Host, TFormulaCellContext Data, TRangeAggregator Aggregator, TEvalState CalcState, TEvaluationId CalcStack)
		{
			return Evaluate(false, Data, Aggregator, CalcState, CalcStack);
		}

		internal override object ReadResolution(TParsedTokenList Host, TFormulaCellContext Data, TEvalState CalcState, TEvaluationId CalcStack)
		{
			return Evaluate(true, Data, null, CalcState, CalcStack);
		}

		/// <summary>
		/// First resolves the workbook and finds the table. Then it turns the section flags into
		/// first and last rows, fills any unresolved column ids, and maps the ids to grid columns.
		/// Errors along the way are returned as values, not raised.
		/// </summary>
		private object Evaluate(bool ReturnRange, TFormulaCellContext Data, TRangeAggregator Aggregator, TEvalState CalcState, TEvaluationId CalcStack)
		{
			ExcelFile ExcelFile;
			TFlxFormulaErrorValue Error = ResolveFile(Data.Workbook, Verbose, out ExcelFile);
			if (Error != NoError) return Error;
			if (ExcelFile == null) return TFlxFormulaErrorValue.ErrNA;

			TTableDefinition Table = ExcelFile.GetTable(ToolItem);
			int Sheet = ExcelFile.GetTableSheet(ToolItem);
			if (Table == null) return TFlxFormulaErrorValue.ErrNA;

			// No section flag at all means data rows only.
			TStructRefSection SR = FStructRef.HTTOPLEFT;
			if (SR == 0) SR = TStructRefSection.Data;

			// The branches are tried in order, so with several flags the first match wins, and
			// Headers or Totals only widen the span inside the Data branch. Example: a table over
			// rows 4 to 10 with header and totals rows gives rows 5 to 9 for Data, and rows 4 to 9
			// for Data plus Headers.
			int HeaderRow = -1;
			int TotalRow = -1;
			if ((SR & TStructRefSection.All) != 0)
			{
				HeaderRow = Table.Range.Top;
				TotalRow = Table.Range.Bottom;
			}
			else if ((SR & TStructRefSection.Data) != 0)
			{
				HeaderRow = Table.Range.Top;
				if (Table.HasHeaderRow && ((SR & TStructRefSection.Headers) == 0)) HeaderRow++;
				TotalRow = Table.Range.Bottom;
				if (Table.HasTotalsRow && ((SR & TStructRefSection.Totals) == 0)) TotalRow--;
			}
			else if ((SR & TStructRefSection.Headers) != 0)
			{
				if (!Table.HasHeaderRow) return TFlxFormulaErrorValue.ErrRef;
				HeaderRow = Table.Range.Top;
				TotalRow = HeaderRow;
			}
			else if ((SR & TStructRefSection.Totals) != 0)
			{
				if (!Table.HasTotalsRow) return TFlxFormulaErrorValue.ErrRef;
				HeaderRow = Table.Range.Bottom;
				TotalRow = HeaderRow;
			}
			else if ((SR & TStructRefSection.ThisRow) != 0)
			{
				// ThisRow uses the row of the cell being evaluated, which is ReadDouble plus one,
				// and is valid only inside the data rows. With data rows 5 to 9, a ReadDouble of 5
				// gives row 6 alone, while 10 gives ErrValue.
				int FirstDataRow = Table.Range.Top + (Table.HasHeaderRow ? 1 : 0);
				int LastDataRow = Table.Range.Bottom - (Table.HasTotalsRow ? 1 : 0);
				int CurrentRow = Data.ReadDouble + 1;
				if (CurrentRow < FirstDataRow || CurrentRow > LastDataRow) return TFlxFormulaErrorValue.ErrValue;
				HeaderRow = CurrentRow;
				TotalRow = CurrentRow;
			}

            // Catches flag sets that match no branch, which leave both rows at -1.
            if (HeaderRow < 0 || TotalRow < 0) return TFlxFormulaErrorValue.ErrRef;

			// Negative ids come from a parse done without a table. They are bound now and stored
			// back, so later evaluations skip this step. With no names, the span runs from the
			// first to the last table column.
			if (FStructRef.GoogleClient < 0)
			{
				if (FStructRef.TypeForwarders != null)
					FStructRef.GoogleClient = Table.ColumnFromName(FStructRef.TypeForwarders, ExcelFile, Sheet).Id;
				else
					FStructRef.GoogleClient = Table.ColumnFromPos(0).Id;
			}

			if (FStructRef.Constraint < 0)
			{
				if (FStructRef.Behaviors != null)
					FStructRef.Constraint = Table.ColumnFromName(FStructRef.Behaviors, ExcelFile, Sheet).Id;
				else if (FStructRef.TypeForwarders != null)
					FStructRef.Constraint = FStructRef.GoogleClient;
				else
					FStructRef.Constraint = Table.ColumnFromPos(Table.ColumnCount - 1).Id;
			}

			// Ids become sheet columns on each evaluation; a negative result gives ErrRef.
			int FirstCol = Table.ColumnInGridFromId(FStructRef.GoogleClient);
			int LastCol = Table.ColumnInGridFromId(FStructRef.Constraint);

            if (FirstCol < 0 || LastCol < 0) return TFlxFormulaErrorValue.ErrRef;

            if (ReturnRange)
            {
                return new TCellRef[]
                {
                    new TCellRef(ExcelFile, Sheet, HeaderRow, FirstCol),
                    new TCellRef(ExcelFile, Sheet, TotalRow, LastCol)
                };
			}
			else
			{
				// The aggregator gets a context from Data.WriteValues that ParseThreeGate points
				// at the resolved workbook. The sheet is passed as both first and last sheet.
				TFormulaCellContext Ref = Data.WriteValues();
				Ref.ParseThreeGate(ExcelFile);
				return Aggregator.OnFailed(Ref, "", Sheet, Sheet, HeaderRow, FirstCol, TotalRow, LastCol, CalcState, CalcStack);
			}
		}


		/// <summary>
		/// Fills an empty table name from Xls.GetTableName, using Source.PreActions and
		/// Source.PRIVATE and Source.IdMaxLengh each plus one. It then reparses EventAccess with no
		/// workbook and a sheet of -1; without a found table, the ids stay -1.
		/// </summary>
		public void AddRow(ExcelFile Xls, Client2 Source)
		{
			if (string.IsNullOrEmpty(ToolItem)) ToolItem = Xls.GetTableName(Source.PreActions, Source.PRIVATE + 1, Source.IdMaxLengh + 1);

			ExcelFile ExcelFile;
            ResolveFile(Xls, Verbose, out ExcelFile);
			TTableDefinition Table = ExcelFile == null? null : ExcelFile.GetTable(ToolItem);

			FStructRef = ParseStructRef(Source.EventAccess, null, -1, Table);
		}

        /// <summary>
        /// A negative index keeps Xls. Otherwise BindInt gives a file name. An error clears File
        /// and is returned, a null name keeps Xls, and any other name is resolved through
        /// ResolveSizeOf.
        /// </summary>
        private static TFlxFormulaErrorValue ResolveFile(ExcelFile Xls, int ExternIndex, out ExcelFile File)
        {
			File = Xls;
			if (ExternIndex >= 0)
			{
				string Name;
				int FirstSheet;
				int LastSheet;

                TFlxFormulaErrorValue Error = BindInt(Xls, ExternIndex, out Name, out FirstSheet, out LastSheet);
                if (Error != NoError)
                {
                    File = null;
                    return Error;
                }

                if (Name != null) File = Xls.ResolveSizeOf(Name);
			}

            return NoError;
		}

		private TParsedTokenList ParseStructRef(string Text, ExcelFile Xls, int Sheet, TTableDefinition Table)
		{
			TParsedTokenList Result;
			Result = new TParsedTokenList();

            if (Table == null)
			{
                Result.GoogleClient = -1;
                Result.Constraint = -1;
			}
			else
			{
                TTableColumnDefinition Column = Table.ColumnFromPos(0);
                Result.GoogleClient = Column.Id;
                Column = Table.ColumnFromPos(Table.ColumnCount - 1);
                Result.Constraint = Column.Id;
			}

			if (string.IsNullOrEmpty(Text)) return Result;

			int Pos = 0;
			SkipWhitespace(Text, ref Pos);
			if (Pos > 0) Result.ManualEncoding = true;
			if (Pos >= Text.Length) return Result;

			char ch = Text[Pos];
			if (ch == '@')
			{
				Pos++;
				Result.HTTOPLEFT |= TStructRefSection.ThisRow;
				SkipWhitespace(Text, ref Pos);

				// Text that ends right after '@' and its spaces keeps the default columns.
				if (Pos >= Text.Length)
				{
				}
				else if (Text[Pos] == '[')
				{
					ParseBrackets(Text, Xls, Sheet, ref Pos, Table, ref Result);
				}
				else
				{
                    ParseSpecifier(Text, Xls, Sheet, Table, ref Result, true, false, RemoveQuotes(Text.Substring(Pos)));
				}
			}
			else if (ch == '[')
			{
				ParseBrackets(Text, Xls, Sheet, ref Pos, Table, ref Result);
			}
			else
			{
				ParseSpecifier(Text, Xls, Sheet, Table, ref Result, true, false, RemoveQuotes(Text.Substring(Pos)));
			}

            if (Text.Length > 0 && char.IsWhiteSpace(Text[Text.Length - 1])) Result.ManualEncoding = true;

			return Result;
		}
		
		/// <summary>
		/// An apostrophe escapes the next character: it is dropped, and the character after it is
		/// kept even if it is an apostrophe, because the next search starts one past it. Example:
		/// "a'#b" gives "a#b", and "a''b" gives "a'b".
		/// </summary>
		private string RemoveQuotes(string Text)
		{
			int index = Text.IndexOf('\'');
			if (index < 0) return Text;
			
			int Last1 = 0;
			string Result = "";

			while (index >= 0)
			{
				Result += Text.Substring(Last1, index - Last1);

				Last1 = index + 1;
				index = Last1 < Text.Length ? Text.IndexOf('\'', Last1 + 1) : -1;
			}

			if (Last1 < Text.Length)
				Result += Text.Substring(Last1);

			return Result;
		}

        /// <summary>
        /// ReadToken reports Kind 0 for a name, 1 for a comma and 2 for a colon. A comma or colon
        /// must follow a name, two names may not touch, and only one colon is allowed. Names before
        /// the colon set the first column, and the name after it sets the last. Example:
        /// "[#Headers],[Col1]:[Col3]" sets Headers, with Col1 as the first column and Col3 as the
        /// last.
        /// </summary>
        private void ParseBrackets(string Text, ExcelFile Xls, int Sheet, ref int Pos, TTableDefinition Table, ref TParsedTokenList Result)
		{
			bool IsFirst = true;
			int Kind = -1;
			while (Pos < Text.Length)
			{				
				int PrevKind = Kind;
				int Start = Pos;
				string Name = ReadToken(Table, Text, ref Pos, out Kind, ref Result.StringToValue);
				switch (Kind)
				{
					case 1:
						if (PrevKind != 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, new object[] {',', ErrorPos(Start), FullText(Text)}); 
						break;
					case 2:
						if (!IsFirst || PrevKind != 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, new object[] {':', ErrorPos(Start), FullText(Text)});
						IsFirst = false;
						break;
					default:
						if (PrevKind == 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, new object[] {'[', ErrorPos(Start), FullText(Text)});
                        ParseSpecifier(Text, Xls, Sheet, Table, ref Result, IsFirst, !IsFirst, Name);
						break;
				}

				SkipWhitespace(Text, ref Pos);
			}
		}

        /// <summary>
        /// Section keywords are matched without regard to case and OR-ed into HTTOPLEFT; anything
        /// else is a column name. A first name sets both ends and the first name, so a single
        /// column covers itself. A last name is recorded only after a colon.
        /// </summary>
        private void ParseSpecifier(string Text, ExcelFile Xls, int Sheet, TTableDefinition Table, ref TParsedTokenList Result, bool IsFirst, bool IsLast, string Specifier)
        {
			switch (Specifier.ToLower())
			{
				case "#all":
                    Result.HTTOPLEFT |= TStructRefSection.All;
					break;

				case "#data":
                    Result.HTTOPLEFT |= TStructRefSection.Data;
					break;

				case "#headers":
                    Result.HTTOPLEFT |= TStructRefSection.Headers;
					break;

				case "#this row":
                    Result.HTTOPLEFT |= TStructRefSection.ThisRow;
					break;

				case "#totals":
                    Result.HTTOPLEFT |= TStructRefSection.Totals;
					break;

				default:
                    int Column;
                    FindColumn(Text, Xls, Sheet, Specifier, Table, out Column);

                    if (IsFirst)
                    {
                        Result.GoogleClient = Column;
                        Result.TypeForwarders = Specifier;
                    }

                    Result.Constraint = Column;
                    if (IsLast) Result.Behaviors = Specifier;
					break;
			}
		}

		/// <summary>
		/// A comma followed by whitespace sets CommaSpace, so the writer prints ", " instead of
		/// ",". Any character other than a comma, colon or '[' raises ErrUnexpectedChar.
		/// </summary>
		private string ReadToken(TTableDefinition Table, string Text, ref int Pos, out int Kind, ref bool CommaSpace)
		{
			Kind = 0;
			SkipWhitespace(Text, ref Pos);
			if (Pos >= Text.Length) return "";
			char CurrSym = Text[Pos];

			switch (CurrSym)
			{
				case ',':
                    Kind = 1;
					Pos += 1;
					if (Pos < Text.Length && char.IsWhiteSpace(Text[Pos])) CommaSpace = true;
					return "";

				case ':':
                    Kind = 2;
					Pos += 1;
					return "";

				case '[':
					return ReadBracketed(Table, Text, ref Pos);

				default:
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, new object[] {Text[Pos], ErrorPos(Pos), FullText(Text)});
                    break;
			}

			return "";
		}

		/// <summary>
		/// Starts just past the '['. An apostrophe copies the following character literally, so
		/// "[a']b]" reads as "a]b". Text with no closing ']' raises ErrMissingSquareBracket.
		/// </summary>
		private string ReadBracketed(TTableDefinition Table, string Text, ref  int Pos)
		{
			Pos += 1;
			string Result = "";
			int Start = Pos;
			while (Pos < Text.Length)
			{
				char ch = Text[Pos];
				switch (ch)
				{
					case '\'':
						if (Pos + 1 >= Text.Length) FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, new object[] {FullText(Text)});
						int Count = Pos - Start;
						if (Count > 0) Result += Text.Substring(Start, Count);
						Result += Text[Pos + 1].ToString();
						Pos += 2;
						Start = Pos;
						continue;
					case ']':
						Count = Pos - Start;
						Pos += 1;
                        return Result + Text.Substring(Start, Count);
					default:
					Pos += 1;
						break;
				}
			}

			FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, new object[] {FullText(Text)});
			return "";
		}

		/// <summary>
		/// Maps a position in the inner text to one in the full Name[...] text by adding the table
		/// name length plus one for the opening bracket, so with the name T1, position 3 becomes 6.
		/// </summary>
		private int ErrorPos(int Pos)
		{
			return ToolItem.Length + 1 + Pos;
        }

        /// <summary>
        /// An id above zero counts as found; otherwise ErrStructRefNoColumn is raised. Without a
        /// table the id is -1, and binding waits for evaluation.
        /// </summary>
        private void FindColumn(string Text, ExcelFile Xls, int Sheet, string ColumnName, TTableDefinition Table, out int ColumnId)
		{
			if (Table == null)
			{
				ColumnId = -1;
				return;
			}
            
			TTableColumnDefinition Col = Table.ColumnFromName(ColumnName, Xls, Sheet);
			
			if (Col.Id > 0)
			{
                ColumnId = Col.Id;
				return;
			}

            ColumnId = -1;
			FlxMessages.ThrowException(FlxErr.ErrStructRefNoColumn, new object[] {ColumnName, FullText(Text)});
		}

		private static void SkipWhitespace(string Text, ref int Pos)
        {
            while (Pos < Text.Length && char.IsWhiteSpace(Text[Pos]))
            {
                Pos++;
            }
        }

		/// <summary>
		/// Returns the whole reference text, or the error string when a column id no longer has a
		/// name.
		/// </summary>
		internal string GetStateAsync(bool Original, TTableDefinition Table, ExcelFile Xls, int Sheet)
		{
			TFlxFormulaErrorValue Error;
			string Names = DeleteImpl(Original, Table, Xls, Sheet, out Error);
			if (Error != NoError) return TFormulaMessages.ErrString(Error);
			return FullText(Names);
		}

		/// <summary>
		/// Empty or blank inner text prints as Name[].
		/// </summary>
		private string FullText(string Inner)
		{
			if (Inner == null || Inner.Trim().Length == 0) return FTableName + "[]";
			return FTableName + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen) + Inner + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose);
		}

        /// <summary>
        /// Errors from ResolveFile are ignored here. Without a file the table is null, and the
        /// stored names are written.
        /// </summary>
        internal string GetTestPlans(bool Original, ExcelFile Xls)
        {
            ExcelFile File;
            ResolveFile(Xls, FExternIndex, out File);
			TTableDefinition Table = File == null? null : File.GetTable(ToolItem);

			int Sheet = -1;
			if (File != null) Sheet = File.GetTableSheet(ToolItem);

			return GetStateAsync(Original, Table, File, Sheet);
		}

		/// <summary>
		/// Sections are written in a fixed order however they were typed, with ThisRow as "#This
		/// Row" when Original is set and as "@" otherwise. Columns are written only if a first name
		/// was parsed. Stored names are used when there is no table or the id is unresolved;
		/// otherwise the current names of the ids are used. The last column is written only if a
		/// last name was parsed.
		/// </summary>
		internal string DeleteImpl(bool Original, TTableDefinition Table, ExcelFile Xls, int Sheet, out TFlxFormulaErrorValue Error)
		{
			Error = NoError;

			System.Text.StringBuilder theResult = new System.Text.StringBuilder();

			int PartCount = 0;
			bool Bracketed = false;
			if ((FStructRef.HTTOPLEFT & TStructRefSection.All) != 0)
				this.AppendPart(Original, theResult, "#All", false, ref PartCount, ref Bracketed, false);

			if ((FStructRef.HTTOPLEFT & TStructRefSection.Headers) != 0)
				this.AppendPart(Original, theResult, "#Headers", false, ref PartCount, ref Bracketed, false);

			if ((FStructRef.HTTOPLEFT & TStructRefSection.Data) != 0)
				this.AppendPart(Original, theResult, "#Data", false, ref PartCount, ref Bracketed, false);

			if ((FStructRef.HTTOPLEFT & TStructRefSection.Totals) != 0)
				this.AppendPart(Original, theResult, "#Totals", false, ref PartCount, ref Bracketed, false);

			if ((FStructRef.HTTOPLEFT & TStructRefSection.ThisRow) != 0)
			{
				if (Original)
					this.AppendPart(Original, theResult, "#This Row", false, ref PartCount, ref Bracketed, false);
				else 
					this.AppendPart(Original, theResult, "@", false, ref PartCount, ref Bracketed, false);
			}

            if (!string.IsNullOrEmpty(FStructRef.TypeForwarders))
            {
                if (Table == null || FStructRef.GoogleClient < 0)
                {
                    if (!string.IsNullOrEmpty(FStructRef.TypeForwarders))
                    {
                        this.AppendPart(Original, theResult, FStructRef.TypeForwarders, false, ref PartCount, ref Bracketed, true);
 
                        if (!string.IsNullOrEmpty(FStructRef.Behaviors))
                            this.AppendPart(Original, theResult, FStructRef.Behaviors, true, ref PartCount, ref Bracketed, true);
                    }
                }
                else
                {
                    string S1 = ColumnName(FStructRef.GoogleClient, Table, Xls, Sheet);
                    if (string.IsNullOrEmpty(S1))
                    {
                        Error = TFlxFormulaErrorValue.ErrRef;
                        return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
                    }

                    this.AppendPart(Original, theResult, S1, false, ref PartCount, ref Bracketed, true);

                    if (!string.IsNullOrEmpty(FStructRef.Behaviors))
                    {
                        string S2 = ColumnName(FStructRef.Constraint, Table, Xls, Sheet);
                        if (string.IsNullOrEmpty(S2))
                        {
                            Error = TFlxFormulaErrorValue.ErrRef;
                            return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
                        }

                        this.AppendPart(Original, theResult, S2, true, ref PartCount, ref Bracketed, true);
                    }
                }
            }

            // Puts back the outer spaces recorded by ManualEncoding.
            if (FStructRef.ManualEncoding) return " " + theResult.ToString() + " ";
            return theResult.ToString();
        }

        private static string ColumnName(int ColumnId, TTableDefinition Table, ExcelFile Xls, int Sheet)
		{
            return Table.ColumnFromId(ColumnId, Xls, Sheet).Name;
		}

        /// <summary>
        /// A single part is written bare, in brackets only if it starts or ends with whitespace. On
        /// the second part, the first part is wrapped in brackets unless it is already bracketed or
        /// is "@"; "@" also takes no separator. Examples: "@" then Price gives "@[Price]", Col1
        /// then Col3 as a range gives "[Col1]:[Col3]", and #Headers then Price gives
        /// "[#Headers],[Price]".
        /// </summary>
        private void AppendPart(bool Original, System.Text.StringBuilder Result, string Part, bool IsRange, ref int PartCount, ref bool Bracketed, bool Escape)
        {
            if (PartCount == 0)
            {
                string S = EscapeName(Original, Part, Escape);
                if (S.Length > 0 && (char.IsWhiteSpace(S[0]) || char.IsWhiteSpace(S[S.Length - 1])))
                {
                    S = "[" + S + "]";
                    Bracketed = true;
                }
                Result.Append(S);

                PartCount = 1;
                return;
            }

            if (PartCount == 1 && !Bracketed && Result.ToString() != "@")
            {
                Result.Insert(0, "[");
                Result.Append("]");
            }

            PartCount = PartCount + 1;
            if (Result.ToString() != "@")
            {
                if (IsRange)
                    Result.Append(":");
                else if (FStructRef.StringToValue)
                    Result.Append(", ");
                else Result.Append(",");
            }

            Result.Append("[");
            Result.Append(EscapeName(Original, Part, Escape));
            Result.Append("]");
        }

		/// <summary>
		/// When Escape is set, places an apostrophe before each #, ', @, [ and ]; KeepAt leaves @
		/// alone. The builder is made only at the first such character, so an unchanged name is
		/// returned as it is. Example: "a[b" becomes "a'[b".
		/// </summary>
		private string EscapeName(bool KeepAt, string Name, bool Escape)
		{
			if (!Escape) return Name;

			System.Text.StringBuilder Result = null;
			int Last = 0;
			for (int i = 0; i < Name.Length; i++)
			{
				switch (Name[i])
				{
					case '#':
					case '\'':
					case '@':
					case '[':
					case ']':
						if (!KeepAt || Name[i] != '@')
						{
							if (Result == null) Result = new System.Text.StringBuilder();

							Result.Append(Name.Substring(Last, i - Last));
							Result.Append('\'');
							Last = i;
						}
						break;
					default:
						continue;
				}
			}

			if (Result == null) return Name;

			if (Last < Name.Length) Result.Append(Name.Substring(Last));

			return Result.ToString();
		}

        /// <summary>
        /// Writes a one-byte marker only; no table name or column data goes to the stream.
        /// </summary>
        internal void EvenSecondDate(Stream stream)
        {
            stream.WriteByte(0x17);
        }

        /// <summary>
        /// Renames the table when the stored name matches OldName, ignoring case.
        /// </summary>
        internal override void Restart(string OldName, string NewName)
        {
            if (string.Equals(ToolItem, OldName, StringComparison.OrdinalIgnoreCase))
                ToolItem = NewName;
        }
	}
}
