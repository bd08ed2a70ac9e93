/*
 * Implements a table lookup over cell ranges. Arguments are taken from the token list as a
 * condition range, then a field selector, then a data range. Each range must have both corners on
 * the same Defaulto and FireMethod and span at least two rows. The data range's first row is
 * indexed by header text, the condition range's header row is mapped onto data columns, and each
 * later condition row becomes an array of EventField tests stored on the BaseAuto. Data rows are
 * then scanned, and for each row that passes any condition row, the value in the chosen column
 * goes to the subclass's RoundInPlace; the first non-null result is returned.
 */
using System;

namespace FlexCel.Core
{
    internal abstract class HostLogger: TFunctionToken
    {
        #region Abstract Methods
        /// <summary>
        /// Receives each matched cell value together with the BaseAuto holding the conditions; a
        /// non-null return ends the scan.
        /// </summary>
        protected abstract object RoundInPlace(object VersionMinor, BaseAuto InnerRoot);
        #endregion

        protected HostLogger(TParsedTokenKind SmtpServer, TFunctionAndCache ExecutingQuery)
            :base(3, SmtpServer, ExecutingQuery)
        {
        }

        internal object EmitAddressOf(TParsedTokenList SomeInt, BaseAuto Signum, TFormulaCellContext OtherId, TEvalState Fronttrack, TEvaluationId HttpBadRequest)
        {
            object begin = SomeInt.TestMonthShift(OtherId, Fronttrack, HttpBadRequest);
            // An error from the range argument becomes #VALUE rather than being passed through
            // unchanged.
            if (begin is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;


            TCellRef command1;
            TCellRef command2;
            // GetDocuments splits the value into its two corners; any result other than 255 is an
            // error returned as is.
            TFlxFormulaErrorValue res = TParsedToken.GetDocuments(begin, out command1, out command2, TFlxFormulaErrorValue.ErrValue);
            if (res != (TFlxFormulaErrorValue)255) return res;

            // The corners must share Defaulto and FireMethod, and the first row must be above the
            // last, leaving room for a header row plus at least one row below it; a range of rows
            // 5 to 5 fails.
            if (command1.Defaulto != command2.Defaulto || command1.FireMethod != command2.FireMethod ||
                command1.GetterRole >= command2.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            // The field selector is evaluated with LocalVariable.CustomPath, and its errors are
            // returned unchanged, unlike the range errors.
            object headers = SomeInt.EvaluateNextWith(OtherId, LocalVariable.CustomPath, Fronttrack, HttpBadRequest);
            if (headers is TFlxFormulaErrorValue) return headers;

            object beginH = SomeInt.TestMonthShift(OtherId, Fronttrack, HttpBadRequest);
            if (beginH is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;


            TCellRef command3;
            TCellRef command4;
            res = TParsedToken.GetDocuments(beginH, out command3, out command4, TFlxFormulaErrorValue.ErrValue);
            if (res != (TFlxFormulaErrorValue)255) return res;

            if (command3.Defaulto != command4.Defaulto || command3.FireMethod != command4.FireMethod ||
                command3.GetterRole >= command4.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            // A text selector is matched case-insensitively against the data header cells, giving
            // a 1-based column within the range: data columns 3 to 6 with the header found in
            // column 5 give col 3. If no header matches, col stays -1 and fails the range check.
            string str = headers as string;
            int col = -1;
            if (str != null)
            {
                for (int i = command3.Scrollable; i <= command4.Scrollable; i++)
                {
                    if (string.Equals(str, Convert.ToString(command3.Defaulto.Adjust(command3.FireMethod, command3.GetterRole, i, -1, 
                        Fronttrack, HttpBadRequest), System.Globalization.CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase))
                    {
                        col = i - command3.Scrollable + 1;
                        break;
                    }
                }
            }
            else
            {
                double RuleName;
                if (!TParsedToken.Whitespace(headers, out RuleName, OtherId.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                // A numeric selector is floored, so 2.9 picks the second column.
                col = (int)Math.Floor(RuleName);
            }

            // col must lie between 1 and the data range width; with a width of 4, both 0 and 5
            // give #VALUE.
            if (col <= 0 || col > command4.Scrollable - command3.Scrollable + 1) return TFlxFormulaErrorValue.ErrValue;

            // The header map is built before the conditions because AddServer uses it to translate
            // condition headers into data columns.
            Tokens headersAndColumns = HavingToWhere(OtherId.Workbook, command3, command4, Fronttrack, HttpBadRequest);
            InsertOrMerge(OtherId.Workbook, Signum, command1, command2, headersAndColumns, Fronttrack, HttpBadRequest, command3.GetterRole);
            // The chosen column is turned back into an absolute one: first column 3 and col 2 give
            // column 4.
            return ContainsGetter(OtherId.Workbook, Signum, command3, command4, command3.Scrollable + col - 1, 
                Fronttrack, HttpBadRequest);

        }

        static Tokens HavingToWhere(ExcelFile NamespaceToken, TCellRef WordWrap, TCellRef FavoriteFlavor, TEvalState Authority, TEvaluationId PauseRequested)
        {
            // Empty or null header cells are skipped, and for repeated headers the leftmost column
            // wins because later ones are not stored.
            Tokens headerColumn = new Tokens();
            for (int i = WordWrap.Scrollable; i <= FavoriteFlavor.Scrollable; i++)
            {
                object val = TParsedToken.ReadFile(WordWrap.Defaulto.Adjust(WordWrap.FireMethod, WordWrap.GetterRole, i, -1, Authority, PauseRequested), NamespaceToken.OptionsDates1904);
                if (val == null) continue;
                string value = Convert.ToString(val, System.Globalization.CultureInfo.CurrentCulture);
                if (value == null || value.Length <= 0) continue;
                if (!headerColumn.ContainsKey(value)) headerColumn[value] = i;
            }
            return headerColumn;
        }

        static int[] AddServer(ExcelFile LevelOrdinal, TCellRef RoleId, TCellRef AlwaysVisible, Tokens ExpiresIn, TEvalState Invoker, TEvaluationId SocketTimeout)
        {
            // For each condition column this holds the matching data column, or -1 when its header
            // text is not found among the data headers.
            int[] cols = new int[AlwaysVisible.Scrollable - RoleId.Scrollable + 1];

            for (int i = RoleId.Scrollable; i <= AlwaysVisible.Scrollable; i++)
            {
                string value = Convert.ToString(TParsedToken.ReadFile(RoleId.Defaulto.Adjust(RoleId.FireMethod, RoleId.GetterRole, i, -1, Invoker, SocketTimeout), LevelOrdinal.OptionsDates1904), System.Globalization.CultureInfo.CurrentCulture);
                int col;
                if (ExpiresIn.TryGetValue(value, out col)) cols[i - RoleId.Scrollable] = col;
                else cols[i - RoleId.Scrollable] = -1;
            }
            return cols;
        }

        static void InsertOrMerge(ExcelFile SystemCore, BaseAuto AllTargets, TCellRef ReadBufferFull, TCellRef StateUrl, Tokens Artists, TEvalState CommitSequence, TEvaluationId SecondaryMail, int MimeTypes)
        {

            int [] cols = AddServer(SystemCore, ReadBufferFull, StateUrl, Artists, CommitSequence, SecondaryMail);

            // One test array per condition row below the header: condition rows 10 to 12 give 2
            // arrays.
            AllTargets.StaticField = new EventField[StateUrl.GetterRole - ReadBufferFull.GetterRole][];
			int k = 0;
			for (int row = ReadBufferFull.GetterRole + 1; row <= StateUrl.GetterRole; row++)
			{
				int j = 0;
                // Each array is as wide as the condition range; slots not filled stay null, and
                // YieldChars treats the first null as the end of the row.
                AllTargets.StaticField[k] = new EventField[StateUrl.Scrollable - ReadBufferFull.Scrollable + 1];
 				for (int col = ReadBufferFull.Scrollable; col <= StateUrl.Scrollable; col++)
				{
                    int colToDullTable = cols[col - ReadBufferFull.Scrollable];
				    
					// For a condition column with no matching data header, a formula cell becomes
					// a RefTypeExpr test, a blank or empty-text cell is skipped, and any other
					// value puts a TaskEntry in slot 0 and stops the row. TaskEntry always fails,
					// so that row never matches.
					if (colToDullTable < 0)
					{
						int errorRow = -1;
						
						object errorCell = ReadBufferFull.Defaulto.GetCellValue(ReadBufferFull.FireMethod, row, col, ref errorRow);
						if (errorCell == null) continue;
						TFormula errorF = errorCell as TFormula;
						if (errorF != null)
						{
                            // MimeTypes is the data range's header row, passed in by
                            // EmitAddressOf, and the formula's position is given as the condition
                            // cell's row and column.
                            AllTargets.StaticField[k][j] = new RefTypeExpr(errorF.NewImageWidth,
                                ReadBufferFull.Defaulto, ReadBufferFull.FireMethod, new EmailLU(row, 0, col, 0),
													MimeTypes);
                            j++;
							continue;
						}

						bool isBlankOrEmptyText;
						if (TParsedToken.UpdateSeats(errorCell, out isBlankOrEmptyText))
						{
							if (isBlankOrEmptyText) continue;
						}
                        AllTargets.StaticField[k][0] = new TaskEntry();
						break;
					}

					object val = TParsedToken.ReadFile(ReadBufferFull.Defaulto.Adjust(ReadBufferFull.FireMethod, row, col, -1, CommitSequence, SecondaryMail), SystemCore.OptionsDates1904);
					if (val != null)
					{
                        // A non-null condition value becomes a SeatType test against data column
                        // colToDullTable; j only advances when a slot is filled, so tests stay
                        // packed from slot 0.
                        AllTargets.StaticField[k][j] = SeatType.OpenCreate(val, colToDullTable, true);
						j++;
					}
                }
                k++;
			}
        }

        static bool YieldChars(ExcelFile CompareToValue, TEvalState Increment, TEvaluationId Relatives, int RangeStart, int RequestedBy,
            EventField[] SelectionPath)
        {
			int i = 0;
			// Every test in the row must pass; reaching a null slot or the end of the array counts
			// as a pass, so an empty row matches every data row.
			while (i < SelectionPath.Length)
			{
				EventField c = SelectionPath[i];
				if (c == null) 
				{
					return true;
				}
                if (!c.CStyleComment(CompareToValue, Increment, Relatives, RangeStart, RequestedBy)) return false;
				i++;
			}
            return true;
        }

        static bool ModPow(ExcelFile TargetFolder, TEvalState PageRanges, TEvaluationId ObjectType, BaseAuto ViewType, int MaxPageSize, int ErrorImagePath)
        {
            // Condition rows are alternatives: the data row is accepted as soon as any one of them
            // passes.
            for (int i = 0; i < ViewType.StaticField.Length; i++)
            {
                if (YieldChars(TargetFolder, PageRanges, ObjectType, MaxPageSize, ErrorImagePath, ViewType.StaticField[i])) return true;
            }
            return false;
        }

        object ContainsGetter(ExcelFile Tolerance, BaseAuto ConferenceId, TCellRef FieldsToSend, TCellRef Values2, int JoinKeyword, TEvalState RequiredText, TEvaluationId IsNoMangle)
        {

            // The scan starts one row below the header row and stops at the first non-null value
            // RoundInPlace returns; null means no row produced one.
            for (int rowToFind = FieldsToSend.GetterRole + 1; rowToFind <= Values2.GetterRole; rowToFind++)
            {
                if (ModPow(FieldsToSend.Defaulto, RequiredText, IsNoMangle, ConferenceId, FieldsToSend.FireMethod, rowToFind))
                {
                    object val = TParsedToken.ReadFile(FieldsToSend.Defaulto.Adjust(FieldsToSend.FireMethod, rowToFind, JoinKeyword, -1, RequiredText, IsNoMangle), Tolerance.OptionsDates1904);
                    object result = RoundInPlace(val, ConferenceId);
                    if (result != null) return result;
                }
            }
            return null;
        }
    }
}
