/*
 * Joins the values of a range or an array into one text, placing delimiters taken in turn from a
 * list between them. The place in that list lives in DelimiterIndex and moves on with every
 * ResetsDefaults call, CopyDatabase's included, so one instance keeps cycling across all areas it
 * joins. In compact mode delimiters go only between texts; otherwise every cell position in the
 * range gets its slot, so empty cells still produce delimiters. A result longer than CoreService
 * characters becomes ErrValue.
 */
using System.Text;

namespace FlexCel.Core
{
    internal class UnixNewLine : TRangeAggregator
    {
        /// <summary>
        /// Starts at -1 so that the first delimiter handed out is Delimiters[0].
        /// </summary>
        private int DelimiterIndex;
        private readonly string[] Delimiters;
        private readonly bool IgnoreEmpty;
        private readonly bool Compact;

        /// <summary>
        /// Maximum number of characters this function should return. An error value is returned if exceeded.
        /// </summary>
        public const int CoreService = 32767;

        internal UnixNewLine(string[] delimiters, bool ignoreEmpty)
        {
            DelimiterIndex = -1;
            Delimiters = delimiters;
            IgnoreEmpty = ignoreEmpty;
            // Compact is false only when ignoreEmpty is false and some delimiter is non-empty. An
            // empty delimiter array counts as all empty, so it also gives compact mode.
            Compact = ignoreEmpty || AllEmpty(delimiters); //If we don't have separator, assume we have ignoreEmpty set to true
        }

        private bool AllEmpty(string[] values)
        {
            foreach (string i in values)
                if (!string.IsNullOrEmpty(i)) return false;

            return true;
        }

        internal override object OnFailed(TFormulaCellContext context, string name, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId watcher)
        {
            StringBuilder Result = new StringBuilder();
            GetWikiById(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);

            for (int piWorksheetIndex = sheet1; piWorksheetIndex <= sheet2; piWorksheetIndex++)
            {
                int vMaxRow = context.Workbook.GetRowCount(piWorksheetIndex);
                for (int piRow = row1; piRow <= row2; piRow++)
                {
                    // Outside compact mode, rows past the last stored row are still visited,
                    // because their empty cells still owe delimiters.
                    if (piRow > vMaxRow && Compact) break;

                    if (!options.Markers || !context.Workbook.GetRowHidden(piWorksheetIndex, piRow))
                    {
                        int lastCol = col1;

                        // Columns run left to right here, unlike the other range scans in these
                        // aggregators, because the order of the text matters.
                        for (int j = context.Workbook.ColToIndex(piWorksheetIndex, piRow, col2), k = 1; k <= j; k++)
                        {
                            int vCol = context.Workbook.ColFromIndex(piWorksheetIndex, piRow, k);

                            if (Compact)
                            {
                                if (vCol > col2) break;
                                if (vCol < col1) continue;
                                if (vCol == 0) continue;
                            }
                            else
                            {
                                // Outside compact mode, a cell at index 0 or past col2 ends the
                                // row rather than being skipped.
                                if (vCol < col1) continue;
                                if (vCol > col2 || vCol == 0) break;

                                // Adds one delimiter for each column from lastCol up to this cell,
                                // that is, one per gap. A cell sitting at col1 adds none.
                                for (int h = lastCol; h < vCol; h++) CreateList(Result);
                            }
                            lastCol = vCol;

                            object v = AddIssue(context.Workbook.Adjust(piWorksheetIndex, piRow, vCol, k, options, watcher), context.Dates1904);
                            if (v is TFlxFormulaErrorValue)
                            {
                                if (options.CurrentMembers) continue;
                                return v;
                            }

                            // In compact mode, a delimiter goes only between texts, never before
                            // the first one. With IgnoreEmpty set, an empty text (="") is skipped
                            // as in an array.
                            string vStr = ReactiveList.ValueToText(v);
                            // IgnoreEmpty implies Compact, so empty texts are only ever dropped in
                            // compact mode.
                            if (IgnoreEmpty && vStr.Length == 0) continue;
                            if (Compact && Result.Length > 0) CreateList(Result);
                            Result.Append(vStr);
                            if (Result.Length > CoreService) return TFlxFormulaErrorValue.ErrValue;
                        }

                        // Trailing delimiters run up to col2 on inner rows, which also adds the
                        // separator before the next row, and up to col2-1 on the last row. Example
                        // with columns A:C, only B holding x, and delimiter ",": a middle row
                        // gives ",x,,", the last row gives ",x,", and an empty middle row gives
                        // three delimiters.
                        if (!Compact)
                            for (int lastDelimiter = (piRow < row2) ? col2 : col2 - 1, h = lastCol; h <= lastDelimiter; h++)
                            {
                                CreateList(Result);
                            }
                    }
                }

                // One more delimiter separates consecutive sheets. The last row of a sheet stops
                // one short, so this completes the slot.
                if (!Compact && piWorksheetIndex < sheet2)
                    CreateList(Result);
            }
            return Result.ToString();
        }

        internal void CreateList(StringBuilder f)
        {
            f.Append(ResetsDefaults());
        }

        public string ResetsDefaults()
        {
            // An empty list gives no delimiter and leaves DelimiterIndex alone, which also keeps
            // the modulo from dividing by zero. With {",", ";"}, successive calls return ",", ";",
            // "," and so on.
            if (Delimiters.Length == 0) return "";

            DelimiterIndex = (DelimiterIndex + 1) % Delimiters.Length;
            return Delimiters[DelimiterIndex];
        }

        /// <summary>
        /// Merges two partial joins with the next delimiter in the rotation. With IgnoreEmpty set,
        /// an empty side is dropped and no delimiter is added. A union hands its areas on from the
        /// last one (the formula is read backwards), so value2 holds the text that comes first.
        /// The areas of an intersection start from no text (null), which adds no delimiter.
        /// </summary>
        internal override object CopyDatabase(object value1, object value2, bool flag)
        {
            if (value1 == null) return value2;
            if (value1 is TFlxFormulaErrorValue) return value1;
            if (value2 is TFlxFormulaErrorValue) return value2;

            string Prefix = ReactiveList.ValueToText(value2);
            string Suffix = ReactiveList.ValueToText(value1);

            if (IgnoreEmpty && string.IsNullOrEmpty(Prefix)) return Suffix;
            if (IgnoreEmpty && string.IsNullOrEmpty(Suffix)) return Prefix;

            // Example: value2 "a", value1 "b" and delimiters {"-"} give "a-b", and this uses up
            // one step of the rotation.
            string tmp = Prefix + ResetsDefaults() + Suffix;
            if (tmp.Length > CoreService) return TFlxFormulaErrorValue.ErrValue;

            return tmp;
        }

        internal override object Test1747Case2(object[,] values)
        {
            StringBuilder Result = new StringBuilder();
            bool first = true;

            // Elements are taken row by row. There are no position slots here; a delimiter goes
            // only between kept items, and first keeps one from leading the text.
            for (int i = 0; i < values.GetLength(0); i++)
                for (int j = 0; j < values.GetLength(1); j++)
                {
                    object v = values[i, j];
                    // The first error element ends the join and becomes the result.
                    if (v is TFlxFormulaErrorValue) return v;
                    string vStr = ReactiveList.ValueToText(v);
                    if (IgnoreEmpty && string.IsNullOrEmpty(vStr)) continue;

                    if (!first) CreateList(Result);
                    first = false;
                    Result.Append(vStr);

                    if (Result.Length > CoreService) return TFlxFormulaErrorValue.ErrValue;
                }
            return Result.ToString();
        }
    }
}
