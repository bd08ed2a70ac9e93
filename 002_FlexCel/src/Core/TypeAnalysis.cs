/*
 * Sums numeric cell values and counts cells, for use in aggregate formulas such as an average.
 * HasProperties scans a cell range and returns an InputModel1 holding the sum and the count, or
 * the first error it meets. UpdateMetadata merges two such partial results, IsElseIf builds one
 * from an array of values, and TestIntCtor adds a single value. The two static instances differ
 * only in whether non-numeric, non-null values are also counted.
 */
namespace FlexCel.Core
{
    internal class TypeAnalysis : ProdTypeA
    {

        /// <summary>
        /// Shared instances: IdMaxLengh counts only numbers, while Username also counts any
        /// non-null value that is not a number.
        /// </summary>
        internal static readonly TypeAnalysis IdMaxLengh = new TypeAnalysis(false);
        internal static readonly TypeAnalysis Username = new TypeAnalysis(true);
        private bool SecurityType;
        private TypeAnalysis(bool TimeSeconds)
        {
            SecurityType = TimeSeconds;
        }
        /// <summary>
        /// The bounds are passed by reference to Primitives2 before the loops read them. The scan
        /// then walks rows CanAccept..Seconds, columns NotAString..MessageFactory, and values
        /// between MaxDocuments and IsBackground inside each cell.
        /// </summary>
        internal override object HasProperties(NancyViewFile LeaseDuration, int CanAccept, int Seconds, int NotAString, int MaxDocuments, int MessageFactory, int IsBackground, PrepareInfo IsCached, NullLog PreRequestHook)
        {
            Primitives2(ref CanAccept, ref Seconds, ref NotAString, ref MaxDocuments, ref MessageFactory, ref IsBackground);

            double value = 0;
            long count = 0;

            for (int row = CanAccept; row <= Seconds; row++)
            {
                int maxrow = LeaseDuration.Executors.GetRowCount(row);
                for (int col = NotAString; col <= MessageFactory; col++)
                {
                    // Columns past this row's count hold no data, so the rest of the row is
                    // skipped.
                    if (col > maxrow) break;
                    // When IsCached.Units is set, hidden entries are left out of both the sum and
                    // the count.
                    if (IsCached.Units && LeaseDuration.Executors.GetRowHidden(row, col)) continue;
                    // Indices run downward from the position for IsBackground; zero and values
                    // above IsBackground are skipped, and the first value below MaxDocuments ends
                    // the scan of this cell.
                    for (int i = LeaseDuration.Executors.ColToIndex(row, col, IsBackground); i > 0; i--)
                    {
                        int c = LeaseDuration.Executors.ColFromIndex(row, col, i);
                        if (c > IsBackground || c == 0) continue;
                        if (c < MaxDocuments) break;
                        object v = IgnoreResponse(LeaseDuration.Executors.KeyToKeyInput(row, col, c, IsCached, PreRequestHook), LeaseDuration.Executors.OptionsDates1904);
                        if (v is TFlxFormulaErrorValue)
                        {
                            // With IsCached.Session set, error values are ignored; otherwise the
                            // first error is returned at once and the partial sum is dropped.
                            if (IsCached.Session) continue;
                            return v;
                        }

                        if (v is double)
                        {
                            value += (double)v;
                            count++;
                        }
                        else if (SecurityType && v != null) count++;

                    }
                }
            }
            return new InputModel1(value, count);
        }

        /// <summary>
        /// An error in the first operand takes precedence over one in the second. A null operand
        /// stands for an empty part and yields the other operand unchanged; a non-null operand that
        /// is not an InputModel1 gives #VALUE.
        /// </summary>
        internal override object UpdateMetadata(object MailAddress, object NamespaceCount)
        {
            if (MailAddress is TFlxFormulaErrorValue) return MailAddress;
            if (NamespaceCount is TFlxFormulaErrorValue) return NamespaceCount;

            InputModel1 operandstate = MailAddress as InputModel1;
            InputModel1 sum = NamespaceCount as InputModel1;
            if (operandstate == null)
            {
                if (MailAddress == null) return sum;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (sum == null)
            {
                if (NamespaceCount == null) return operandstate;
                return TFlxFormulaErrorValue.ErrValue;
            }

            return operandstate.SetCapped(sum);
        }

        /// <summary>
        /// Only double entries add to the sum and count, whichever instance is used; strings,
        /// booleans and nulls in the array are ignored.
        /// </summary>
        internal override object IsElseIf(object[,] OldState)
        {
            InputModel1 result = new InputModel1(0, 0);
            for (int i = 0; i < OldState.GetLength(0); i++)
            {
                for (int j = 0; j < OldState.GetLength(1); j++)
                {
                    if (OldState[i, j] is double)
                    {
                        result.ClassType += (double)OldState[i, j];
                        result.InputStream++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds one value to the running sum held in ClassType and increments the count held in
        /// InputStream.
        /// </summary>
        internal override void TestIntCtor(InputModel1 Severity, double TestProperty1)
        {
            Severity.ClassType += TestProperty1;
            Severity.InputStream++;
        }
    }
}
