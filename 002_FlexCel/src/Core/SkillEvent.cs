/*
 * Represents a structured reference to a worksheet table. It keeps an external-reference index,
 * the table name and a TracePage spec that holds section flags, first and last column ids and
 * names, and spacing flags. The spec is either parsed from the bracket text by TestOutReduce,
 * which drives FocusNode, GetGetter, ContainsPath and TryHandleChar, or passed in ready-made.
 * Evaluation resolves the workbook through GetLocalIp, finds the table by name and turns the spec
 * into a rectangle of rows and columns. NoSemiColon1 and its helpers rebuild the text from the
 * spec, and ReadStringInfo renames the table.
 */
using System;
using System.Text;
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class SkillEvent: TParsedToken
    {
        /// <summary>
        /// Index passed to GetLocalIp. A negative value keeps the workbook supplied by the caller,
        /// while a non-negative value selects another workbook through ToDateTime and BuildTypes.
        /// </summary>
        private readonly int Executed;
        /// <summary>
        /// Table name. PerformCall uses it as the prefix of the printed text, and AppendChild
        /// counts its length when reporting error positions.
        /// </summary>
        private string Corrupt;
        /// <summary>
        /// Parsed section and column spec. Evaluation writes column ids it resolves lazily back
        /// into this object, so the spec carries state from one evaluation to the next.
        /// </summary>
        private TracePage IsolationLevel;

	    internal SkillEvent(ExcelFile QueueEndpoint, int EndLine, string IsDefault, string ChildProperty, string NeedDetail, int IsPreserveSig, bool Quotes)
            : base(0)
        {
            Executed = EndLine;
            Corrupt = IsDefault;
            // When Quotes is set, no spec is built here. Otherwise the text is parsed now, which
            // can throw on bad syntax or on a table missing from the caller's workbook.
            if (!Quotes) IsolationLevel = FindWith(QueueEndpoint, EndLine, IsDefault, ChildProperty, IsPreserveSig, NeedDetail);
        }

        /// <summary>
        /// Takes a spec that is already built. When a workbook is given and the table exists in it,
        /// the column ids are refreshed from the stored column names so they match the current
        /// table layout. If only a start name is stored, the end column becomes the same column.
        /// </summary>
        internal SkillEvent(ExcelFile UtcInstance, int SomeProp, string Lightness, TracePage FooValueBar)
            : base(0)
        {
            Executed = SomeProp;
            Corrupt = Lightness;
            IsolationLevel = FooValueBar;

            if (UtcInstance != null)
            {
                int sheetPos = UtcInstance.GetTableSheet(ToolItem);
                TTableDefinition td = UtcInstance.GetTable(ToolItem);
                if (td != null)
                {
                    if (IsolationLevel.TestRunTime != null)
                        IsolationLevel.SeqEnum = td.ColumnFromName(IsolationLevel.TestRunTime, UtcInstance, sheetPos).Id;
                    if (IsolationLevel.TreeNodes != null)
                        IsolationLevel.OnlyChild = td.ColumnFromName(IsolationLevel.TreeNodes, UtcInstance, sheetPos).Id;
                    else if (IsolationLevel.TestRunTime != null)
                        IsolationLevel.OnlyChild = IsolationLevel.SeqEnum;
                }
            }
        }


	    /// <summary>
	    /// Resolves the target workbook, finds the table and parses the bracket text Bindings. A
	    /// missing table throws only when the resolved workbook is the same object that was passed
	    /// in. For any other workbook, or none, parsing goes on without a table and the column ids
	    /// stay -1. The remaining arguments only feed the error message.
	    /// </summary>
	    public TracePage FindWith(ExcelFile CheckpointData, int Combinator, string RelativeUrl, string Bindings, int BsonType, string MethodFlags)
        {
            ExcelFile workbook;
            GetLocalIp(CheckpointData, Advanced, out workbook);

            int sheetPos = workbook == null ? - 1 : workbook.GetTableSheet(ToolItem);
            TTableDefinition td = workbook == null ? null : workbook.GetTable(ToolItem);

            if (td == null && workbook == CheckpointData) FlxMessages.ThrowException(FlxErr.ErrInvalidTable, RelativeUrl, BsonType, MethodFlags);

            return TestOutReduce(Bindings, workbook, sheetPos, td);
        }

        #region Overrides
        internal override TParsedTokenKind CheckpointData { get { return TParsedTokenKind.Parentheses; } }
        internal override TParsedTokenKind Arbiters { get { return TParsedTokenKind.Creators; } }
        internal override TParsedTokenKind Participants { get { return TParsedTokenKind.Creators; } }

        internal override int Advanced { get { return Executed; } }

        public string ToolItem
        {
            get { return Corrupt; }
            set { Corrupt = value; }
        }

        public TracePage WhitelistHosts
        {
            get { return IsolationLevel; }
        }

	    internal override object Evaluate(TParsedTokenList SchedulerType, TFormulaCellContext Encyclopedia, TRangeAggregator PrecedingQuery, TEvalState ShowLines, TEvaluationId Rollovers)
        {
            return TestLockStateVisitor(false, Encyclopedia, PrecedingQuery, ShowLines, Rollovers);
        }

	    /// <summary>
	    /// Uses the same resolution as Evaluate but returns two TCellRef corners, top-left and
	    /// bottom-right, and uses no aggregator.
	    /// </summary>
	    internal override object ReadResolution(TParsedTokenList IndentLengths, TFormulaCellContext InToken, TEvalState HasStackTrace, TEvaluationId PropInt)
        {
            return TestLockStateVisitor(true, InToken, null, HasStackTrace, PropInt);
        }

	    /// <summary>
	    /// Turns the spec into a rectangle. Errors from resolving the workbook are returned
	    /// unchanged, and a missing workbook or table gives #N/A. Rows come from the section flags
	    /// and columns from the stored ids. VisualLength chooses between returning two corner
	    /// references and adding the range to DoubleValue.
	    /// </summary>
	    private object TestLockStateVisitor(bool VisualLength, TFormulaCellContext SpaRoom1, TRangeAggregator DoubleValue, TEvalState BindByName, TEvaluationId AutoIndexId)
        {
            ExcelFile workbook;
            TFlxFormulaErrorValue res = GetLocalIp(SpaRoom1.Workbook, Advanced, out workbook);
            if (res != TFlxFormulaErrorValue.ValueOk) return res;
            if (workbook == null) return TFlxFormulaErrorValue.ErrNA;

            TTableDefinition td = workbook.GetTable(ToolItem);
            int sheetPos = workbook.GetTableSheet(ToolItem);
            if (td == null) return TFlxFormulaErrorValue.ErrNA;



            TStructRefSection myRange = IsolationLevel.Deserializers;
            // When no section flag is set, only the data rows are used.
            if (myRange == (TStructRefSection)0) myRange = TStructRefSection.Data;
            int rowBegin = -1;
            int rowEnd = -1;

            // Flags are tested in a fixed order: All wins over everything, Data wins over Headers
            // and Totals, and ThisRow applies only when none of the others is set.
            if ((myRange & TStructRefSection.All) != 0)
            {
                rowBegin = td.Range.Top;
                rowEnd = td.Range.Bottom;
            }
            else if ((myRange & TStructRefSection.Data) != 0)
            {
                rowBegin = td.Range.Top;
                // Within Data, the Headers and Totals flags add those rows back. For a table on
                // rows 5 to 20 with both a header and a totals row, Data gives 6..19, Data|Headers
                // gives 5..19 and Data|Totals gives 6..20.
                if (td.HasHeaderRow && (myRange & TStructRefSection.Headers) == 0) rowBegin++;
                rowEnd = td.Range.Bottom;
                if (td.HasTotalsRow && (myRange & TStructRefSection.Totals) == 0) rowEnd--;
            }
            else if ((myRange & TStructRefSection.Headers) != 0)
            {
                // Asking for a header row the table does not have gives #REF. The same holds for
                // totals below.
                if (!td.HasHeaderRow) return TFlxFormulaErrorValue.ErrRef;
                rowBegin = td.Range.Top;
                rowEnd = rowBegin;
            }
            else if ((myRange & TStructRefSection.Totals) != 0)
            {
                if (!td.HasTotalsRow) return TFlxFormulaErrorValue.ErrRef;
                rowBegin = td.Range.Bottom;
                rowEnd = rowBegin;
            }
            else if ((myRange & TStructRefSection.ThisRow) != 0)
            {
                // The context row plus one must lie inside the data rows. With data rows 6..19, a
                // context row of 9 gives row 10, while 19 gives 20 and so #VALUE.
                int mayBeRow = SpaRoom1.Log4netLogger + 1;
                int minRow = td.Range.Top + (td.HasHeaderRow ? 1 : 0);
                int maxRow = td.Range.Bottom - (td.HasTotalsRow ? 1 : 0);
                if (mayBeRow < minRow || mayBeRow > maxRow) return TFlxFormulaErrorValue.ErrValue;
                rowBegin = mayBeRow;
                rowEnd = mayBeRow;
            }

            // Still -1 only when the flags matched none of the branches above.
            if (rowBegin < 0 || rowEnd < 0) return TFlxFormulaErrorValue.ErrRef;

            //Calculate column range.
            if (IsolationLevel.SeqEnum < 0)
            {
                // Ids that are still unset are resolved now and stored in the spec, so later
                // evaluations skip the lookup. With no start name, the start is the table's first
                // column.
                if (IsolationLevel.TestRunTime != null) IsolationLevel.SeqEnum = td.ColumnFromName(IsolationLevel.TestRunTime, workbook, sheetPos).Id;
                else IsolationLevel.SeqEnum = td.ColumnFromPos(0).Id;
            }

            if (IsolationLevel.OnlyChild < 0)
            {
                // The end column is the named end column if there is one. Otherwise it is the
                // start column when only a start name exists, or else the table's last column.
                if (IsolationLevel.TreeNodes != null) IsolationLevel.OnlyChild = td.ColumnFromName(IsolationLevel.TreeNodes, workbook, sheetPos).Id;
                else if (IsolationLevel.TestRunTime != null) IsolationLevel.OnlyChild = IsolationLevel.SeqEnum;
                else IsolationLevel.OnlyChild = td.ColumnFromPos(td.ColumnCount - 1).Id;
            }

            int colBegin = td.ColumnInGridFromId(IsolationLevel.SeqEnum);
            int colEnd = td.ColumnInGridFromId(IsolationLevel.OnlyChild);
            // A column id that is no longer found in the grid gives #REF.
            if (colBegin < 0 || colEnd < 0) return TFlxFormulaErrorValue.ErrRef;


            if (VisualLength) return new TCellRef[] {new TCellRef(workbook, sheetPos, rowBegin, colBegin), new TCellRef(workbook, sheetPos, rowEnd, colEnd)};
            // The range is added under a child context switched to the workbook that holds the
            // table, which can differ from the formula's own workbook.
            TFormulaCellContext son = SpaRoom1.SetForeground();
            son.IsPointerImpl(workbook);
            return DoubleValue.AddCookie(son, sheetPos, sheetPos, rowBegin, colBegin, rowEnd, colEnd, BindByName, AutoIndexId);
        }

        #endregion

        #region Read
        public void AssertDynamic(ExcelFile Oridinal, LittleEndian SkipFrames)
        {
            // Without a name, the table name is looked up from the sheet, row and column held in
            // SkipFrames, with row and column raised by one before the call.
            if (string.IsNullOrEmpty(ToolItem)) ToolItem = Oridinal.GetTableName(SkipFrames.ConstantsVar, SkipFrames.OldPosition + 1, SkipFrames.MD5NotPossible + 1);
            ExcelFile workbook;
            GetLocalIp(Oridinal, Advanced, out workbook);
            TTableDefinition td = workbook == null ? null : workbook.GetTable(ToolItem);

            // Parsed with a null workbook and sheet position -1, and these are the values that
            // column lookups by name receive.
            IsolationLevel = TestOutReduce(SkipFrames.Loader, null, -1, td);
        }
        #endregion


        #region Aux Routines
	    /// <summary>
	    /// A negative index returns Values4 unchanged. Otherwise ToDateTime supplies a sheet name
	    /// for the index. If it fails, the out workbook is null and its error is returned. A null
	    /// name keeps Values4, and any other name is resolved through BuildTypes.
	    /// </summary>
	    private static TFlxFormulaErrorValue GetLocalIp(ExcelFile Values4, int SourceFiles, out ExcelFile Fronttrack)
	    {
	        Fronttrack = Values4;
	        if (SourceFiles >= 0)
	        {
	            String sheetName;
	            int row, col;
	            TFlxFormulaErrorValue ret = ToDateTime(Values4, SourceFiles, out sheetName, out row, out col);
	            if (ret != TFlxFormulaErrorValue.ValueOk)
	            {
	                Fronttrack = null;
	                return ret;
	            }
	            if (sheetName != null) Fronttrack = Values4.BuildTypes(sheetName);
	        }
	        return TFlxFormulaErrorValue.ValueOk;

	    }


	    private TracePage TestOutReduce(string Containers, ExcelFile Positions, int DotToken, TTableDefinition Heading)
        {
            TracePage ret = new TracePage();


            // Column ids start at the table's first and last column, or at -1 with no table, so
            // text that names no column selects every column.
            if (Heading == null)
            {
                ret.SeqEnum = -1;
                ret.OnlyChild = -1;
            }
            else
            {
                TTableColumnDefinition col = Heading.ColumnFromPos(0);
                ret.SeqEnum = col.Id;
                col = Heading.ColumnFromPos(Heading.ColumnCount - 1);
                ret.OnlyChild = col.Id;
            }
            if (string.IsNullOrEmpty(Containers)) return ret;

            int i = 0;
            DrawSeparators(Containers, ref i);
            // Leading whitespace marks the spec as padded, and NoSemiColon1 then prints one space
            // on each side.
            if (i > 0) ret.Development = true; //There is a space at the beginning

            #region ignore @
            if (i < Containers.Length)
            {
                char c = Containers[i];
                // '@' adds the ThisRow section. What follows is either a bracketed list, as in
                // "@[Amount]", or a bare column name, as in "@Amount".
                if (c == '@')
                {
                    i++;
                    ret.Deserializers |= TStructRefSection.ThisRow;
                    DrawSeparators(Containers, ref i);

                    // A trailing "@" with nothing after it keeps the default columns.
                    if (i >= Containers.Length)
                    {
                    }
                    else if (Containers[i] == '[')
                    {
                        FocusNode(Containers, Positions, DotToken, ref i, Heading, ref ret);
                    }
                    else //Return this column, but all Data
                    {
                        // A bare name becomes both the start and end column once its apostrophe
                        // escapes are removed.
                        TryHandleChar(Containers, Positions, DotToken, Heading, ref ret, true, false, GuidToString(Containers.Substring(i)));
                    }
                }
                else if (c == '[')
                {
                    FocusNode(Containers, Positions, DotToken, ref i, Heading,  ref ret);
                }
                else
                {
                    TryHandleChar(Containers, Positions, DotToken, Heading, ref ret, true, false, GuidToString(Containers.Substring(i)));
                }
            }
            #endregion

            // Trailing whitespace also marks the spec as padded.
            if (Containers.Length > 0 && char.IsWhiteSpace(Containers[Containers.Length - 1])) ret.Development = true;
            return ret;
        }

        #region GuidToString
        /// <summary>
        /// Removes each apostrophe and keeps the character after it literally, even when that
        /// character is another apostrophe. So "a'#b" becomes "a#b" and "x''y" becomes "x'y".
        /// </summary>
        private string GuidToString(string IsEventBus)
        {
            int i0 = IsEventBus.IndexOf('\'');
            if (i0 < 0) return IsEventBus;

            int il = 0;
            string ret = "";
            while (i0 >= 0)
            {
                ret += IsEventBus.Substring(il, i0 - il);
                il = i0 + 1;
                // The search restarts one past the kept character, so an escaped apostrophe is not
                // read as a new escape.
                i0 = il < IsEventBus.Length ? IsEventBus.IndexOf('\'', il + 1) : -1;
            }
            if (il < IsEventBus.Length) ret += IsEventBus.Substring(il); 

            return ret;
        }
        #endregion



        #region FocusNode
        /// <summary>
        /// Reads a list of bracketed items separated by commas and a colon. GetGetter reports 0 for
        /// an item, 1 for a comma and 2 for a colon. A comma or colon must follow an item, only one
        /// colon is allowed, and two items in a row throw. Items before the colon set the start
        /// column and name, and items after it set the end only. For example,
        /// "[#Headers],[Q1]:[Q4]" sets Headers, start Q1 and end Q4.
        /// </summary>
        private void FocusNode(string MethodHandle, ExcelFile OnlyInB, int IsAllDay, ref int ActiveDocument, TTableDefinition TokenUri, ref TracePage PressAnyKey)
        {
            bool columnReferences = true;
            int lastChar = -1;
            while (ActiveDocument < MethodHandle.Length)
            {
                int oldLastChar = lastChar;
                int l = ActiveDocument;
                string literal = GetGetter(TokenUri, MethodHandle, ref ActiveDocument, out lastChar, ref PressAnyKey.InsertModeImpl);
                switch (lastChar)
                {
                    case 1:
                        // Error positions count from the start of the full reference text,
                        // including the table name and its opening bracket.
                        if (oldLastChar != 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ',', AppendChild(l), PerformCall(MethodHandle));
                        break;
                    case 2:
                        if (!columnReferences || oldLastChar != 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar,':', AppendChild(l), PerformCall(MethodHandle));
                        columnReferences = false;
                        break;
                    default:
                        if (oldLastChar == 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, '[', AppendChild(l), PerformCall(MethodHandle));
                        TryHandleChar(MethodHandle, OnlyInB, IsAllDay, TokenUri, ref PressAnyKey, columnReferences, !columnReferences, literal);
                        break;
                }
                DrawSeparators(MethodHandle, ref ActiveDocument);
            }

        }

        #endregion

        #region TryHandleChar
        /// <summary>
        /// Section keywords are matched ignoring case and only OR a flag into the spec. Any other
        /// text is looked up as a column. IsNullableType makes it the start column and stores its
        /// name, the end column id is set in every case, and TypeCount also stores the end column
        /// name.
        /// </summary>
        private void TryHandleChar(string ValueInt, ExcelFile Signatures, int MinimumItems, TTableDefinition ByteCount, ref TracePage ServiceCtor,
            bool IsNullableType, bool TypeCount, string CatchBlocks)
        {
            switch (CatchBlocks.ToLower())
            {
                case "#all":
                    ServiceCtor.Deserializers |= TStructRefSection.All;
                    return;
                case "#data":
                    ServiceCtor.Deserializers |= TStructRefSection.Data;
                    return;
                case "#headers":
                    ServiceCtor.Deserializers |= TStructRefSection.Headers;
                    return;
                case "#this row":
                    ServiceCtor.Deserializers |= TStructRefSection.ThisRow;
                    return;
                case "#totals":
                    ServiceCtor.Deserializers |= TStructRefSection.Totals;
                    return;
            }

            int col;
            ScaleRectangle(ValueInt, Signatures, MinimumItems, CatchBlocks, ByteCount, out col);
            if (IsNullableType)
            {
                ServiceCtor.SeqEnum = col;
                ServiceCtor.TestRunTime = CatchBlocks;
            }
            ServiceCtor.OnlyChild = col;
            if (TypeCount) ServiceCtor.TreeNodes = CatchBlocks;
        }
        #endregion

        #region GetLiteral
        /// <summary>
        /// Skips whitespace and reports the next token through IsLiteral: 1 for ',', 2 for ':' and
        /// 0 for a bracketed item, whose text is returned. A comma followed by whitespace sets
        /// TimeHours, which later makes the printed list use ", ". Reaching the end returns an
        /// empty item, and any other character throws.
        /// </summary>
        private string GetGetter(TTableDefinition Paintcan, string IsMapReduce, ref int TotalLength, out int IsLiteral, ref bool TimeHours)
        {
            IsLiteral = 0;

            DrawSeparators(IsMapReduce, ref TotalLength);
            if (TotalLength >= IsMapReduce.Length)
            {
                return "";
            }

            char c = IsMapReduce[TotalLength];
            switch (c)
            {
                case ',': IsLiteral = 1; TotalLength++; if (TotalLength < IsMapReduce.Length && char.IsWhiteSpace(IsMapReduce[TotalLength])) TimeHours = true; return "";
                case ':': IsLiteral = 2; TotalLength++; return "";
                case '[': return ContainsPath(Paintcan, IsMapReduce, ref TotalLength);
                default: FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, IsMapReduce[TotalLength], AppendChild(TotalLength), PerformCall(IsMapReduce)); return "";
            }
        }

        #endregion

        #region ContainsPath
        /// <summary>
        /// Reads one item starting at '[' and leaves the index just past its closing ']'. An
        /// apostrophe takes the next character literally, so "[a']b]" yields "a]b". An apostrophe
        /// as the last character, or a missing closing bracket, throws ErrMissingSquareBracket.
        /// </summary>
        private string ContainsPath(TTableDefinition OhlohProject, string ExportedTypes, ref int CanDragDrop)
        {
            CanDragDrop++; //Ignore "["
            string ret = "";
            int i0 = CanDragDrop;
            while (CanDragDrop < ExportedTypes.Length)
            {
                char c = ExportedTypes[CanDragDrop];
                switch (c)
                {
                    case '\'':
                        if (CanDragDrop + 1 >= ExportedTypes.Length) FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, PerformCall(ExportedTypes));
                        int i = CanDragDrop - i0;
                        if (i > 0) ret += ExportedTypes.Substring(i0, i);
                        ret += ExportedTypes[CanDragDrop + 1];
                        CanDragDrop = CanDragDrop + 2;
                        i0 = CanDragDrop;
                        break;
                    case ']':
                        int j = CanDragDrop - i0;
                        CanDragDrop++;
                        return ret + ExportedTypes.Substring(i0, j);
                    default:
                        CanDragDrop++;
                        break;
                }
            }

            FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, PerformCall(ExportedTypes));
            return "";
        }
        #endregion

        #region AppendChild
        /// <summary>
        /// Offset in the full text: the table name's length, plus one for the opening bracket, plus
        /// the position inside the brackets.
        /// </summary>
        private int AppendChild(int WindowSettings)
        {
            return Corrupt.Length + 1 + WindowSettings;
        }
        #endregion

        #region GetCol
        /// <summary>
        /// Without a table, the column is -1 and no error is raised. With a table, an id of zero or
        /// less counts as not found and throws ErrStructRefNoColumn.
        /// </summary>
        private void ScaleRectangle(string CanonicalUrl, ExcelFile FromAssetPath, int TheImage, string ShowTitleBar, TTableDefinition Numbers, out int JobRunTime)
        {
            if (Numbers == null) 
            {
                JobRunTime = -1;
                return;
            }

            TTableColumnDefinition col = Numbers.ColumnFromName(ShowTitleBar, FromAssetPath, TheImage);
            if (col.Id > 0)
            {
                JobRunTime = col.Id;
                return;
            }
            
            JobRunTime = -1;
            FlxMessages.ThrowException(FlxErr.ErrStructRefNoColumn, ShowTitleBar, PerformCall(CanonicalUrl));
        }
        #endregion

        #region DrawSeparators
        /// <summary>
        /// Advances the index past whitespace and never moves beyond the end of the text.
        /// </summary>
        private static void DrawSeparators(string BaseAdress, ref int ReadRole)
        {
            while (ReadRole < BaseAdress.Length && char.IsWhiteSpace(BaseAdress[ReadRole])) ReadRole++;
        }
        #endregion
        #endregion





        #region Parsing
        /// <summary>
        /// On error, only the error string is returned, without the table name. Otherwise
        /// PerformCall wraps the spec text with the table name.
        /// </summary>
        internal string TestAggregate(bool RParToken, TTableDefinition AllEndpoints, ExcelFile AThing, int SubProp)
        {
            TFlxFormulaErrorValue err;
            String ret = NoSemiColon1(RParToken, AllEndpoints, AThing, SubProp, out err);
            if (err != TFlxFormulaErrorValue.ValueOk) return TFormulaMessages.ErrString(err);
            return PerformCall(ret);
        }

        private string PerformCall(string ClassSize)
        {
            // An empty or whitespace-only spec prints as the table name followed by "[]".
            if (ClassSize == null || ClassSize.Trim().Length == 0) return Corrupt + "[]";
            return Corrupt + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen) + ClassSize + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose);
        }

        /// <summary>
        /// Resolves the workbook and table the same way evaluation does. When either one is
        /// missing, the text is built from the stored column names.
        /// </summary>
        internal string GetXrdsUrl(bool NegativeOne, ExcelFile StartTime)
        {
            ExcelFile workbook;
            GetLocalIp(StartTime, Executed, out workbook);

            TTableDefinition td = workbook == null ? null : workbook.GetTable(ToolItem);
            int sheetPos = -1;
            if (workbook != null) sheetPos = workbook.GetTableSheet(ToolItem);

            return TestAggregate(NegativeOne, td, workbook, sheetPos);
        }

        /// <summary>
        /// Rebuilds the bracket text from the spec. Section keywords come first, in the fixed order
        /// All, Headers, Data, Totals, ThisRow, followed by the columns. ThisRow prints as "#This
        /// Row" when Lifetime is set and as "@" otherwise.
        /// </summary>
        internal string NoSemiColon1(bool Lifetime, TTableDefinition NextStatement, ExcelFile ClientPassword, int DoubleNull, out TFlxFormulaErrorValue SkipFinally)
        {
            SkipFinally = TFlxFormulaErrorValue.ValueOk;
            StringBuilder TaskQueue = new StringBuilder();
            int SensorDataType = 0;
            bool Inherited = false;
            if ((IsolationLevel.Deserializers & TStructRefSection.All) != 0) CtorDefault(Lifetime, TaskQueue, "#All", false, ref SensorDataType, ref Inherited, false);
            if ((IsolationLevel.Deserializers & TStructRefSection.Headers) != 0) CtorDefault(Lifetime, TaskQueue, "#Headers", false, ref SensorDataType, ref Inherited, false);
            if ((IsolationLevel.Deserializers & TStructRefSection.Data) != 0) CtorDefault(Lifetime, TaskQueue, "#Data", false, ref SensorDataType, ref Inherited, false);
            if ((IsolationLevel.Deserializers & TStructRefSection.Totals) != 0) CtorDefault(Lifetime, TaskQueue, "#Totals", false, ref SensorDataType, ref Inherited, false);
            if ((IsolationLevel.Deserializers & TStructRefSection.ThisRow) != 0) 
            {
                if (Lifetime) CtorDefault(Lifetime, TaskQueue, "#This Row", false, ref SensorDataType, ref Inherited, false);
                else CtorDefault(Lifetime, TaskQueue, "@", false, ref SensorDataType, ref Inherited, false);
            }

            if (!string.IsNullOrEmpty(IsolationLevel.TestRunTime))
            {
                // Without a table or a resolved id, the stored names are written. Otherwise names
                // are read from the table by id, so a renamed column prints its current name and a
                // missing one turns the text into #REF.
                if (NextStatement == null || IsolationLevel.SeqEnum < 0)
                {
                    if (!string.IsNullOrEmpty(IsolationLevel.TestRunTime))
                    {
                        CtorDefault(Lifetime, TaskQueue, IsolationLevel.TestRunTime, false, ref SensorDataType, ref Inherited, true);
                        if (!string.IsNullOrEmpty(IsolationLevel.TreeNodes)) CtorDefault(Lifetime, TaskQueue, IsolationLevel.TreeNodes, true, ref SensorDataType, ref Inherited, true);
                    }
                } 
                else 
                {
                    string Id = Distance(IsolationLevel.SeqEnum, NextStatement, ClientPassword, DoubleNull);
                    if (string.IsNullOrEmpty(Id))
                    {
                        SkipFinally = TFlxFormulaErrorValue.ErrRef;
                        return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
                    }
                    CtorDefault(Lifetime, TaskQueue, Id, false, ref SensorDataType, ref Inherited, true);
                    if (!string.IsNullOrEmpty(IsolationLevel.TreeNodes))
                    {
                        Id = Distance(IsolationLevel.OnlyChild, NextStatement, ClientPassword, DoubleNull);
                        if (string.IsNullOrEmpty(Id))
                        {
                            SkipFinally = TFlxFormulaErrorValue.ErrRef;
                            return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
                        }
                        CtorDefault(Lifetime, TaskQueue, Id, true, ref SensorDataType, ref Inherited, true);
                    }
                }
            }


            // A padded spec gets one space on each side.
            if (IsolationLevel.Development) return " " + TaskQueue + " ";
            return TaskQueue.ToString();
        }

        private static string Distance(int IsOnce, TTableDefinition IsCSSHack, ExcelFile IsMultiline, int CounterHelp)
        {
            return IsCSSHack.ColumnFromId(IsOnce, IsMultiline, CounterHelp).Name;
        }

        /// <summary>
        /// Appends one item. SensorDataType counts the items written so far, and Inherited records
        /// whether the first one is already bracketed. The first item is written bare unless it
        /// starts or ends with whitespace. When a second item arrives, the first is wrapped in
        /// brackets, except "@". Separators are ':' before an end column, ", " or "," otherwise,
        /// and none after "@". For example, "#Data" then Amount gives "[#Data],[Amount]", and "@"
        /// then Amount gives "@[Amount]".
        /// </summary>
        private void CtorDefault(bool RevertToSelf, StringBuilder TaskQueue, string KeyToken, bool EventStreamId, ref int SensorDataType, ref bool Inherited, bool HandlerDef)
        {
            if (SensorDataType == 0)
            {
                string addedColumn = ImplicitCast(RevertToSelf, KeyToken, HandlerDef);
                if (addedColumn.Length > 0) if (char.IsWhiteSpace(addedColumn[0]) || char.IsWhiteSpace(addedColumn[addedColumn.Length - 1])) 
                {
                    addedColumn = "[" + addedColumn + "]";
                    Inherited = true;
                }

                TaskQueue.Append(addedColumn);
                SensorDataType = 1;
                return;
            }
            else if (SensorDataType == 1 && !Inherited && TaskQueue.ToString() != "@")
            {
                TaskQueue.Insert(0, "[");
                TaskQueue.Append("]");
            }

            SensorDataType++;
            if (TaskQueue.ToString() != "@")
            {
                if (EventStreamId) TaskQueue.Append(":");
                else if (IsolationLevel.InsertModeImpl) TaskQueue.Append(", ");
                else TaskQueue.Append(",");
            }

            TaskQueue.Append("[");
            TaskQueue.Append(ImplicitCast(RevertToSelf, KeyToken, HandlerDef));
            TaskQueue.Append("]");
        }

        /// <summary>
        /// For column names (ReadTimeout set), inserts an apostrophe before each '#', '[', ']', '@'
        /// and apostrophe, so "a#b" becomes "a'#b". When WriterType is set, '@' is left as it is.
        /// Keywords, and names with nothing to escape, come back unchanged.
        /// </summary>
        private string ImplicitCast(bool WriterType, string AreChanged, bool ReadTimeout)
        {
            if (!ReadTimeout) return AreChanged;

            StringBuilder ComplexName = null;
            int lastPos = 0;
            for (int i = 0; i < AreChanged.Length; i++)
            {
                if (AreChanged[i] == '#' || AreChanged[i] == '[' || AreChanged[i] == ']' || AreChanged[i] == '@' || AreChanged[i] == '\'')
                {
                    if (!WriterType || AreChanged[i] != '@')
                    {
                        if (ComplexName == null) ComplexName = new StringBuilder();
                        ComplexName.Append(AreChanged.Substring(lastPos, i - lastPos));
                        ComplexName.Append('\'');
                        // lastPos stays on the special character, so that character is copied with
                        // the next chunk, right after the inserted apostrophe.
                        lastPos = i;
                    }
                }
            }

            if (ComplexName == null) return AreChanged;
            if (lastPos < AreChanged.Length) ComplexName.Append(AreChanged.Substring(lastPos));
            return ComplexName.ToString();

        }
        #endregion

        #region Write
        internal void CreateNewType(System.IO.Stream AllPlans)
        {
            // Only this one byte goes to the stream; neither the table name nor the spec is
            // written here.
            AllPlans.WriteByte(23);
        }
        #endregion

        /// <summary>
        /// Renames the table when its current name matches Int32Null, ignoring case; any other name
        /// is left alone.
        /// </summary>
        internal override void ReadStringInfo(string Int32Null, string BeginRegexType)
        {
            if (string.Equals(ToolItem,Int32Null,StringComparison.OrdinalIgnoreCase))
            {
                ToolItem = BeginRegexType;
            }
        }
    }
}
