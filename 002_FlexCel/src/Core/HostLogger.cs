using System;

namespace FlexCel.Core
{
    internal abstract class HostLogger: Publicize
    {
        #region Abstract Methods
        protected abstract object RoundInPlace(object VersionMinor, LayerPosition InnerRoot);
        #endregion

        protected HostLogger(OperationType SmtpServer, TableBehaviors ExecutingQuery)
            :base(3, SmtpServer, ExecutingQuery)
        {
        }

        /// <summary>
        /// Reads the database range, the field, and then the criteria range, in that order. Each
        /// range needs at least two rows, and its first row is the header.
        /// </summary>
        internal object EmitAddressOf(ReadAllEvents SomeInt, LayerPosition Signum, DateTimeUtils OtherId, ArgModel Fronttrack, ComplexItem HttpBadRequest)
        {
            object begin = SomeInt.IsDotNet(OtherId, Fronttrack, HttpBadRequest);
            // Any error in the range argument becomes ErrValue, not the original error.
            if (begin is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;


            ConversionType command1;
            ConversionType command2;
            TFlxFormulaErrorValue res = Matcher.GetDocuments(begin, out command1, out command2, TFlxFormulaErrorValue.ErrValue);
            // The value 255 means no error, and the out ranges are valid.
            if (res != (TFlxFormulaErrorValue)255) return res;

            // The start and end must be on the same file and sheet, and the end must be below the
            // start. A single header row with no data is rejected.
            if (command1.Person != command2.Person || command1.Visible != command2.Visible ||
                command1.IsMapReduce >= command2.IsMapReduce) return TFlxFormulaErrorValue.ErrValue;

            object headers = SomeInt.IanaToWindows(OtherId, LocalVariable.CustomPath, Fronttrack, HttpBadRequest);
            if (headers is TFlxFormulaErrorValue) return headers;

            object beginH = SomeInt.IsDotNet(OtherId, Fronttrack, HttpBadRequest);
            if (beginH is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;


            ConversionType command3;
            ConversionType command4;
            res = Matcher.GetDocuments(beginH, out command3, out command4, TFlxFormulaErrorValue.ErrValue);
            if (res != (TFlxFormulaErrorValue)255) return res;

            if (command3.Person != command4.Person || command3.Visible != command4.Visible ||
                command3.IsMapReduce >= command4.IsMapReduce) return TFlxFormulaErrorValue.ErrValue;

            string str = headers as string;
            int col = -1;
            if (str != null)
            {
                // Header text is matched without regard to case. The first match wins, and col is
                // 1-based within the range.
                for (int i = command3.Boundary; i <= command4.Boundary; i++)
                {
                    if (string.Equals(str, Convert.ToString(command3.Person.GetMethodProps(command3.Visible, command3.IsMapReduce, i, -1, 
                        Fronttrack, HttpBadRequest), System.Globalization.CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase))
                    {
                        col = i - command3.Boundary + 1;
                        break;
                    }
                }
            }
            else
            {
                double RuleName;
                if (!Matcher.SetRequisition(headers, out RuleName, OtherId.Running)) return TFlxFormulaErrorValue.ErrValue;
                // Numeric fields are truncated toward minus infinity, so 2.7 selects column 2.
                col = (int)Math.Floor(RuleName);
            }

            // col must fall inside the range width; 0 or a negative value is rejected.
            if (col <= 0 || col > command4.Boundary - command3.Boundary + 1) return TFlxFormulaErrorValue.ErrValue;

            TableQuery headersAndColumns = HavingToWhere(OtherId.StateComplete, command3, command4, Fronttrack, HttpBadRequest);
            InsertOrMerge(OtherId.StateComplete, Signum, command1, command2, headersAndColumns, Fronttrack, HttpBadRequest, command3.IsMapReduce);
            return ContainsGetter(OtherId.StateComplete, Signum, command3, command4, command3.Boundary + col - 1, 
                Fronttrack, HttpBadRequest);

        }

        /// <summary>
        /// Maps each header text to its absolute column. Blank headers are skipped, and for
        /// duplicate headers only the first column is kept.
        /// </summary>
        static TableQuery HavingToWhere(ExcelFile NamespaceToken, ConversionType WordWrap, ConversionType FavoriteFlavor, ArgModel Authority, ComplexItem PauseRequested)
        {
            TableQuery headerColumn = new TableQuery();
            for (int i = WordWrap.Boundary; i <= FavoriteFlavor.Boundary; i++)
            {
                object val = Matcher.CollapseText(WordWrap.Person.GetMethodProps(WordWrap.Visible, WordWrap.IsMapReduce, i, -1, Authority, PauseRequested), NamespaceToken.OptionsDates1904);
                if (val == null) continue;
                string value = Convert.ToString(val, System.Globalization.CultureInfo.CurrentCulture);
                if (value == null || value.Length <= 0) continue;
                if (!headerColumn.ContainsKey(value)) headerColumn[value] = i;
            }
            return headerColumn;
        }

        /// <summary>
        /// For each criteria header, gives the matching database column, or -1 when the database
        /// has no such header.
        /// </summary>
        static int[] AddServer(ExcelFile LevelOrdinal, ConversionType RoleId, ConversionType AlwaysVisible, TableQuery ExpiresIn, ArgModel Invoker, ComplexItem SocketTimeout)
        {
            int[] cols = new int[AlwaysVisible.Boundary - RoleId.Boundary + 1];

            for (int i = RoleId.Boundary; i <= AlwaysVisible.Boundary; i++)
            {
                string value = Convert.ToString(Matcher.CollapseText(RoleId.Person.GetMethodProps(RoleId.Visible, RoleId.IsMapReduce, i, -1, Invoker, SocketTimeout), LevelOrdinal.OptionsDates1904), System.Globalization.CultureInfo.CurrentCulture);
                int col;
                if (ExpiresIn.TryGetValue(value, out col)) cols[i - RoleId.Boundary] = col;
                else cols[i - RoleId.Boundary] = -1;
            }
            return cols;
        }

        static void InsertOrMerge(ExcelFile SystemCore, LayerPosition AllTargets, ConversionType ReadBufferFull, ConversionType StateUrl, TableQuery Artists, ArgModel CommitSequence, ComplexItem SecondaryMail, int MimeTypes)
        {

            int [] cols = AddServer(SystemCore, ReadBufferFull, StateUrl, Artists, CommitSequence, SecondaryMail);

            // One criteria set is built per data row of the criteria range; each set is one
            // alternative, and the sets are ORed.
            AllTargets.MarkerBrush = new HostInstaller[StateUrl.IsMapReduce - ReadBufferFull.IsMapReduce][];
			int k = 0;
			for (int row = ReadBufferFull.IsMapReduce + 1; row <= StateUrl.IsMapReduce; row++)
			{
				int j = 0;
                AllTargets.MarkerBrush[k] = new HostInstaller[StateUrl.Boundary - ReadBufferFull.Boundary + 1];
 				for (int col = ReadBufferFull.Boundary; col <= StateUrl.Boundary; col++)
				{
                    // A value below zero means this criteria column has no matching database
                    // header.
                    int colToDullTable = cols[col - ReadBufferFull.Boundary];
				    
					if (colToDullTable < 0)
					{
						int errorRow = -1;
						
						object errorCell = ReadBufferFull.Person.GetCellValue(ReadBufferFull.Visible, row, col, ref errorRow);
						// Empty cells under an unknown header are ignored.
						if (errorCell == null) continue;
						TFormula errorF = errorCell as TFormula;
						if (errorF != null)
						{
                            // A formula under an unknown header becomes a computed criterion, and
                            // it is evaluated per row.
                            AllTargets.MarkerBrush[k][j] = new RefTypeExpr(errorF.NewImageWidth,
                                ReadBufferFull.Person, ReadBufferFull.Visible, new EmailLU(row, 0, col, 0),
													MimeTypes);
                            j++;
							continue;
						}

						bool isBlankOrEmptyText;
						if (Matcher.CtorNullString(errorCell, out isBlankOrEmptyText))
						{
							if (isBlankOrEmptyText) continue;
						}
                        // Any other non-blank value under an unknown header makes this whole
                        // criteria row a match that never succeeds, placed at slot 0.
                        AllTargets.MarkerBrush[k][0] = new TaskEntry();
						break;
					}

					object val = Matcher.CollapseText(ReadBufferFull.Person.GetMethodProps(ReadBufferFull.Visible, row, col, -1, CommitSequence, SecondaryMail), SystemCore.OptionsDates1904);
					if (val != null)
					{
                        AllTargets.MarkerBrush[k][j] = SeatType.OpenCreate(val, colToDullTable, true);
						j++;
					}
                }
                k++;
			}
        }

        /// <summary>
        /// All criteria in one set must hold (AND). A null entry ends the set, because arrays are
        /// sized for the full width but only filled up to j.
        /// </summary>
        static bool YieldChars(ExcelFile CompareToValue, ArgModel Increment, ComplexItem Relatives, int RangeStart, int RequestedBy,
            HostInstaller[] SelectionPath)
        {
			int i = 0;
			while (i < SelectionPath.Length)
			{
				HostInstaller c = SelectionPath[i];
				if (c == null) 
				{
					return true;
				}
                if (!c.CStyleComment(CompareToValue, Increment, Relatives, RangeStart, RequestedBy)) return false;
				i++;
			}
            return true;
        }

        /// <summary>
        /// True when any single criteria set matches the row (OR).
        /// </summary>
        static bool ModPow(ExcelFile TargetFolder, ArgModel PageRanges, ComplexItem ObjectType, LayerPosition ViewType, int MaxPageSize, int ErrorImagePath)
        {
            for (int i = 0; i < ViewType.MarkerBrush.Length; i++)
            {
                if (YieldChars(TargetFolder, PageRanges, ObjectType, MaxPageSize, ErrorImagePath, ViewType.MarkerBrush[i])) return true;
            }
            return false;
        }

        /// <summary>
        /// Scans the data rows in order and feeds each value of a matching row to RoundInPlace. The
        /// first non-null result from RoundInPlace stops the scan.
        /// </summary>
        object ContainsGetter(ExcelFile Tolerance, LayerPosition ConferenceId, ConversionType FieldsToSend, ConversionType Values2, int JoinKeyword, ArgModel RequiredText, ComplexItem IsNoMangle)
        {

            for (int rowToFind = FieldsToSend.IsMapReduce + 1; rowToFind <= Values2.IsMapReduce; rowToFind++)
            {
                if (ModPow(FieldsToSend.Person, RequiredText, IsNoMangle, ConferenceId, FieldsToSend.Visible, rowToFind))
                {
                    object val = Matcher.CollapseText(FieldsToSend.Person.GetMethodProps(FieldsToSend.Visible, rowToFind, JoinKeyword, -1, RequiredText, IsNoMangle), Tolerance.OptionsDates1904);
                    object result = RoundInPlace(val, ConferenceId);
                    if (result != null) return result;
                }
            }
            return null;
        }
    }
}
