using System;
using System.Data.Common;
using FlexCel.Core;
using System.Globalization;



#nullable disable
namespace FlexCel.Core
{
    internal abstract class MongoCursor : BinderTarget
    {
        /// <summary>
        /// AsClose returns this value when the range resolves; any other value is returned as the
        /// result.
        /// </summary>
        private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

        protected abstract object PlusEq(object CompletionData, Int64Enum HasEndTag);
        protected MongoCursor(Hresult SpaceId, SchemaHelper KnownKeys) : base(3, SpaceId, KnownKeys)
        {
        }

        /// <summary>
        /// The first range read is the criteria table, then the field, then the data table; the
        /// counting is left to PlusEq.
        /// </summary>
        internal object ValidateSecret(TimerData LastWarning, Int64Enum EmployeeId, Product IsInfoEnabled, SettingsModule AsObjectId, CV_SourceFile JobRunTime)
        {
            object range1Obj = LastWarning.Lines1(IsInfoEnabled, AsObjectId, JobRunTime);
            if (range1Obj is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;
            SystemHeaders firstHelper = null;
            SystemHeaders lastHelper = null;
            TFlxFormulaErrorValue err = ConvCast.AsClose(range1Obj, out firstHelper, out lastHelper, TFlxFormulaErrorValue.ErrValue);
            if (err != NoError) return err;

            // Both corners must share WriteToStream and Mapped2. The first row must also be above
            // the last, so at least one row sits below the header.
            if (firstHelper.WriteToStream != lastHelper.WriteToStream || firstHelper.Mapped2 != lastHelper.Mapped2) return TFlxFormulaErrorValue.ErrValue;

            if (firstHelper.SendAsync >= lastHelper.SendAsync) return TFlxFormulaErrorValue.ErrValue;

            object toObj = LastWarning.AddToken(IsInfoEnabled, MongoSymbol.ActiveActive, AsObjectId, JobRunTime);
            if (toObj is TFlxFormulaErrorValue) return toObj;
            object range2Obj = LastWarning.Lines1(IsInfoEnabled, AsObjectId, JobRunTime);
            if (range2Obj is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;

            SystemHeaders fromHelper = null;
            SystemHeaders toHelper = null;
            err = ConvCast.AsClose(range2Obj, out fromHelper, out toHelper, TFlxFormulaErrorValue.ErrValue);
            if (err != NoError) return err;

            if (fromHelper.WriteToStream != toHelper.WriteToStream || fromHelper.Mapped2 != toHelper.Mapped2) return TFlxFormulaErrorValue.ErrValue;

            if (fromHelper.SendAsync >= toHelper.SendAsync) return TFlxFormulaErrorValue.ErrValue;

            int startCol = -1;
            // A text field is matched, ignoring case, against the header cells of the data table;
            // startCol is 1-based within the table.
            if (toObj is string str)
            {
                for (int i = fromHelper.SupportedFlags; i <= toHelper.SupportedFlags; i = checked(i + 1))
                {
                    if (string.Equals(str, Convert.ToString(fromHelper.WriteToStream.CStyleComment(fromHelper.Mapped2, fromHelper.SendAsync, i, -1, AsObjectId, JobRunTime), CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase))
                    {
                        startCol = checked(i - fromHelper.SupportedFlags + 1);
                        break;
                    }
                }
            }
            else
            {
                // A numeric field is floored, so 2.7 selects the second column.
                if (!ConvCast.CreateMessage(toObj, out double d, IsInfoEnabled.Eventbox)) return TFlxFormulaErrorValue.ErrValue;
                startCol = checked((int)Math.Floor(d));
            }
            // The field must fall inside the table, e.g. 1 to 4 for columns 3 to 6; 0, 5 or a
            // header text not found gives ErrValue.
            if (startCol <= 0 || startCol > checked(toHelper.SupportedFlags - fromHelper.SupportedFlags + 1)) return TFlxFormulaErrorValue.ErrValue;

            ImplicitCast cellValue2Col = TestParse(IsInfoEnabled.Broken, fromHelper, toHelper, AsObjectId, JobRunTime);
            CompileResults(IsInfoEnabled.Broken, EmployeeId, firstHelper, lastHelper, cellValue2Col, AsObjectId, JobRunTime, fromHelper.SendAsync);
            // This turns the 1-based field into a sheet column: from column 3, field 2 reads
            // column 4.
            return GetMetaInfo(IsInfoEnabled.Broken, EmployeeId, fromHelper, toHelper, checked(fromHelper.SupportedFlags + startCol - 1), AsObjectId, JobRunTime);
        }

        /// <summary>
        /// Maps each header text of the data table to its sheet column. Empty headers are skipped,
        /// and for duplicates the leftmost column is kept.
        /// </summary>
        private static ImplicitCast TestParse(ExcelFile MagicDate, SystemHeaders AssignmentsId, SystemHeaders AcceptCharset, SettingsModule UniversalTime, CV_SourceFile Uppercase)
        {
            ImplicitCast ret = new ImplicitCast();

            for (int col = AssignmentsId.SupportedFlags; col <= AcceptCharset.SupportedFlags; col = checked(col + 1))
            {
                object cellVal = ConvCast.LastOrDefault(AssignmentsId.WriteToStream.CStyleComment(AssignmentsId.Mapped2, AssignmentsId.SendAsync, col, -1, UniversalTime, Uppercase), MagicDate.OptionsDates1904);
                if (cellVal != null)
                {
                    string val = Convert.ToString(cellVal, CultureInfo.CurrentCulture);
                    if (val != null && val.Length != 0 && !ret.ContainsKey(val)) ret[val] = col;
                }
            }

            return ret;
        }

        /// <summary>
        /// For each criteria header, this gives the data column with the same text, or -1 when none
        /// matches; the index is the offset from the first criteria column.
        /// </summary>
        private static int[] Unprotect(ExcelFile Include, SystemHeaders PagePos, SystemHeaders EncodedMacKey, ImplicitCast CustomState, SettingsModule IsCapped, CV_SourceFile CurrentHeader)
        {
            int[] ret = new int[checked(EncodedMacKey.SupportedFlags - PagePos.SupportedFlags + 1)];
            for (int col = PagePos.SupportedFlags; col <= EncodedMacKey.SupportedFlags; col = checked(col + 1))
            {
                string val = Convert.ToString(ConvCast.LastOrDefault(PagePos.WriteToStream.CStyleComment(PagePos.Mapped2, PagePos.SendAsync, col, -1, IsCapped, CurrentHeader), Include.OptionsDates1904), CultureInfo.CurrentCulture);
                if (CustomState.TryGetValue(val, out int newCol)) ret[checked(col - PagePos.SupportedFlags)] = newCol; else ret[checked(col - PagePos.SupportedFlags)] = -1;
            }

            return ret;
        }

        /// <summary>
        /// Builds one condition row per criteria row below the header, so the row count is last row
        /// minus first row. Within a row the conditions are packed from slot 0, and unused slots
        /// stay null.
        /// </summary>
        private static void CompileResults(ExcelFile InKeyword, Int64Enum AddingSnapshot, SystemHeaders ViewState, SystemHeaders TriggerFlags, ImplicitCast String2, SettingsModule OpenTime, CV_SourceFile ContentToShow, int ImageFormats)
        {
            int[] colMap = Unprotect(InKeyword, ViewState, TriggerFlags, String2, OpenTime, ContentToShow);
            AddingSnapshot.LastChange = new ObjNameSym[checked(TriggerFlags.SendAsync - ViewState.SendAsync)][];
            int rx = 0;
            for (int r = checked(ViewState.SendAsync + 1); r <= TriggerFlags.SendAsync; r = checked(r + 1))
            {
                int cx = 0;
                AddingSnapshot.LastChange[rx] = new ObjNameSym[checked(TriggerFlags.SupportedFlags - ViewState.SupportedFlags + 1)];
                for (int c = ViewState.SupportedFlags; c <= TriggerFlags.SupportedFlags; c = checked(c + 1))
                {
                    int col2 = colMap[checked(c - ViewState.SupportedFlags)];
                    // A criteria column whose header matches no data column only takes formulas;
                    // each becomes a condition tied to its own cell (r, c) and to ImageFormats.
                    if (col2 < 0)
                    {
                        object value = ViewState.WriteToStream.TestFileDoes(ViewState.Mapped2, r, c, -1, OpenTime, ContentToShow);
                        if (value != null)
                        {
                            if (value is TFormula f)
                            {
                                AddingSnapshot.LastChange[rx][cx] = new GreenFunction(f.ReverseOrder, ViewState.WriteToStream, ViewState.Mapped2, new TypeTuple(r, 0, c, 0), ImageFormats);
                                cx = checked(cx + 1);
                            }
                            else
                            {
                                // Empty cells are skipped. Any other constant puts a
                                // GsaslException in slot 0 and stops reading this row.
                                if (ConvCast.UndoLast(value, out bool isEmpty))
                                {
                                    if (isEmpty) continue;
                                }
                                AddingSnapshot.LastChange[rx][0] = new GsaslException();
                                break;
                            }
                        }
                    }
                    else
                    {
                        object cellVal1 = ConvCast.LastOrDefault(ViewState.WriteToStream.CStyleComment(ViewState.Mapped2, r, c, -1, OpenTime, ContentToShow), InKeyword.OptionsDates1904);
                        if (cellVal1 != null)
                        {
                            // A non-null value under a matched header becomes a condition on data
                            // column col2.
                            AddingSnapshot.LastChange[rx][cx] = Js1Exception.RemoveChain(cellVal1, col2, true); cx = checked(cx + 1);
                        }
                    }
                }
                rx = checked(rx + 1);
            }
        }

        /// <summary>
        /// All conditions in one criteria row must hold. The first null slot ends the row, so a row
        /// with no conditions matches every data row.
        /// </summary>
        private static bool GoSomewhere(ExcelFile Iterators, SettingsModule OsVersion, CV_SourceFile FirstInWins, int TestRegister, int BundleInit, ObjNameSym[] ToDoSynonym)
        {

            for (int i = 0; i < ToDoSynonym.Length; i = checked(i + 1))
            {
                ObjNameSym item = ToDoSynonym[i];
                if (item == null) return true;
                if (!item.CheckError(Iterators, OsVersion, FirstInWins, TestRegister, BundleInit)) return false;
            }

            return true;
        }

        /// <summary>
        /// A data row matches when any criteria row holds; the criteria table always has at least
        /// one row below its header.
        /// </summary>
        private static bool MembersDefault(ExcelFile CurrentPalette, SettingsModule SignUpLinkText, CV_SourceFile Height, Int64Enum History, int SourceBarValue, int BoolPrimitive)
        {
            for (int i = 0; i < History.LastChange.Length; i = checked(i + 1))
            {
                if (GoSomewhere(CurrentPalette, SignUpLinkText, Height, SourceBarValue, BoolPrimitive, History.LastChange[i])) return true;
            }

            return false;
        }

        /// <summary>
        /// Visits each data row below the header, checking the criteria against that row of the
        /// data table's file and sheet.
        /// </summary>
        private object GetMetaInfo(ExcelFile NoSpellCheck, Int64Enum ViewDispatcher, SystemHeaders JobFactory, SystemHeaders ResponseFlag, int LineContent, SettingsModule UseDBLocks, CV_SourceFile TrimWhiteSpace)
        {
            for (int row = checked(JobFactory.SendAsync + 1); row <= ResponseFlag.SendAsync; row = checked(row + 1))
            {
                if (MembersDefault(JobFactory.WriteToStream, UseDBLocks, TrimWhiteSpace, ViewDispatcher, JobFactory.Mapped2, row))
                {
                    object cellVal2 = ConvCast.LastOrDefault(JobFactory.WriteToStream.CStyleComment(JobFactory.Mapped2, row, LineContent, -1, UseDBLocks, TrimWhiteSpace), NoSpellCheck.OptionsDates1904);
                    object retVal = PlusEq(cellVal2, ViewDispatcher);
                    // A non-null value from PlusEq stops the scan and becomes the result; null
                    // means all rows were visited.
                    if (retVal != null) return retVal;
                }
            }

            return null;
        }
    }
}
