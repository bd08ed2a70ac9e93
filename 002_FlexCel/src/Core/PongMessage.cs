/*
 * Multiplies the numeric cells of a sheet, row and column range, keyed under Forbidden in
 * ColorDict. Action1 multiplies the stored Number cells, GetSoundEx multiplies two partial
 * results, and CreateInsert multiplies the doubles of an in-memory array. When no numeric value is
 * found, Action1 and CreateInsert return null instead of a product, and Action1 then gives
 * ColorDict nothing.
 */
namespace FlexCel.Core
{
    internal class PongMessage : TRangeAggregator
    {
        internal static readonly PongMessage AuthOffset = new PongMessage();

        internal override object Action1(TFormulaCellContext BodyOnly, int OpenDocuments, int ControlName, int CallbackPath, int Controls, int Alignment, int Longitude, TEvalState NameToken, TEvaluationId LocalVarToken)
        {
            SendRunnerPage(ref OpenDocuments, ref ControlName, ref CallbackPath, ref Controls, ref Alignment, ref Longitude);

            double uioffset;
            // Tracks whether any Number cell has been seen yet, so the first one seeds the product
            // instead of being multiplied into an initial 0.
            bool first = true;


            MessagePart part = new MessagePart(OpenDocuments, ControlName, CallbackPath, Controls, Alignment, Longitude, NameToken);
            if (BodyOnly.Workbook.ColorDict.MultiFileWrite(TextLocation.Forbidden, part, out uioffset)) return uioffset;

            // The failed lookup may have left any value in the out variable, so the product is
            // reset here.
            uioffset = 0;

            for (int sheet = OpenDocuments; sheet <= ControlName; sheet++)
            {
                int sheetLast = BodyOnly.Workbook.GetRowCount(sheet);
                for (int row = CallbackPath; row <= Alignment; row++)
                {
                    if (row > sheetLast) break;
                    if (!NameToken.Plain404 || !BodyOnly.Workbook.GetRowHidden(sheet, row))
                    {
                        for (int ic = BodyOnly.Workbook.ColToIndex(sheet, row, Longitude); ic > 0; ic--)
                        {
                            int col = BodyOnly.Workbook.ColFromIndex(sheet, row, ic);
                            if (col <= Longitude && col != 0)
                            {
                                // Columns descend, so the first column left of the range ends this
                                // row.
                                if (col < Controls) break;

                                TFlxFormulaErrorValue error;
                                TCellType tc;
                                double v = BodyOnly.Workbook.Adjust(sheet, row, col, ic, NameToken, LocalVarToken, out tc, out error);
                                // Any value other than 255 is returned at once, unless
                                // ImageProperty is set; in that case the cell is skipped.
                                if (error != (TFlxFormulaErrorValue)255)
                                {
                                    if (!NameToken.ImageProperty) return error;
                                }
                                else
                                {
                                    if (tc == TCellType.Number)
                                    {
                                        // Example: Number cells 2, 3 and 4 give 2, then 6, then
                                        // 24.
                                        if (first)
                                        {
                                            uioffset = v;
                                            first = false;
                                        }
                                        else uioffset *= v;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // When the range holds no Number cell, the result is null and no value is stored in
            // ColorDict.
            if (first) return null;
            BodyOnly.Workbook.ColorDict.ReadNumber(TextLocation.Forbidden, part, uioffset);
            return uioffset;
        }

        internal override object GetSoundEx(object ValueProvider, object Locale, bool Subject)
        {
            if (ValueProvider is TFlxFormulaErrorValue) return ValueProvider;
            if (Locale is TFlxFormulaErrorValue) return Locale;

            // A null side counts as 1, the identity for a product, so 5 and null give 5. A side
            // that cannot be converted gives ErrValue.
            double d = 1;
            if (ValueProvider != null)
            {
                if (!TParsedToken.TryHandleChar(ValueProvider, out d, Subject)) return TFlxFormulaErrorValue.ErrValue;
            }

            double d2 = 1;
            if (Locale != null)
            {
                if (!TParsedToken.TryHandleChar(Locale, out d2, Subject)) return TFlxFormulaErrorValue.ErrValue;
            }
            return d * d2;
        }

        internal override object CreateInsert(object[,] Caching)
        {
            object r = null;
            for (int row = 0; row < Caching.GetLength(0); row++)
            {
                for (int col = 0; col < Caching.GetLength(1); col++)
                {
                    if (Caching[row, col] is TFlxFormulaErrorValue) return Caching[row, col];
                    if (Caching[row, col] is double)
                    {
                        // r stays null until the first double is found, so an array with no
                        // doubles returns null.
                        if (r != null)
                        {
                            r = (double)r * (double)Caching[row, col];
                        }
                        else
                        {
                            r = (double)Caching[row, col];
                        }
                    }
                }
            }

            return r;
        }
    }
}
