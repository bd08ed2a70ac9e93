/*
 * Multiplies the numeric cells of a range and returns null when the range holds no number.
 * OnFailed scans the range cell by cell. Before the scan it checks a workbook cache keyed by the
 * bounds and eval state, and after the scan it stores the product there. AdditionalDots multiplies
 * two partial results, and CopyValues multiplies the doubles of an array. Errors stop the work and
 * are returned as they are; WorkStream is the shared instance.
 */
namespace FlexCel.Core
{
    internal class DesiredData : TRangeAggregator
    {

        internal readonly static DesiredData WorkStream = new DesiredData();

        internal override object OnFailed(TFormulaCellContext Yaxis, string sheet, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState s, TEvaluationId flags)
        {
            // Runs first because it may rewrite the six bounds by reference; the cache key and the
            // loops below both use the rewritten values.
            SendRunnerPage(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

            double result;
            bool firstIsEmpty = true;
            PackerEncoding cachedData = new PackerEncoding(Sheet1, Sheet2, Row1, Col1, Row2, Col2, s);
            // On a cache hit, result already holds the stored product. On a miss it is reset
            // below, since the out call assigned it.
            if (Yaxis.Workbook.Unused.InterfaceNames(CryptoKey.Default, cachedData, out result)) return result;

            result = 0;

            for (int r = Sheet1; r <= Sheet2; r++)
            {
                int records = Yaxis.Workbook.GetRowCount(r);
                for (int col = Row1; col <= Row2; col++)
                {
                    // Stops this r once col passes the count GetRowCount returned for it.
                    if (col > records) break;
                    if (s.Viewport3D && Yaxis.Workbook.GetRowHidden(r, col)) continue;

                    // Walks entries downward from ColToIndex: cl values above Col2 or equal to
                    // zero are skipped, and the walk ends at the first cl below Col1.
                    int listPos = Yaxis.Workbook.ColToIndex(r, col, Col2);
                    for (; listPos > 0; listPos--)
                    {
                        int cl = Yaxis.Workbook.ColFromIndex(r, col, listPos);
                        if (cl > Col2 || cl == 0) continue;

                        if (cl < Col1) break;

                        TCellType type;
                        TFlxFormulaErrorValue err;
                        double i = Yaxis.Workbook.InvokeCallsNth(r, col, cl, listPos, s, flags, out type, out err);
                        // When err differs from 255, the cell is skipped if s.Comment is set;
                        // otherwise that error is returned at once and nothing is cached.
                        if (err != (TFlxFormulaErrorValue)255)
                        {
                            if (s.Comment) continue;
                            return err;
                        }

                        if (type == TCellType.Number)
                        {
                            // The first number seeds result and later ones multiply it: 2, 3, 4
                            // give 2, then 6, then 24.
                            if (firstIsEmpty)
                            {
                                result = i;
                                firstIsEmpty = false;
                            }
                            else result *= i;
                        }
                    } //for
                } //for
            } //for

            // With no number found, null is returned and the cache is left unwritten.
            if (firstIsEmpty) return null;

            Yaxis.Workbook.Unused.RewindStream(CryptoKey.Default, cachedData, result);
            return result;
        }

        internal override object AdditionalDots(object a, object b, bool raiseErrors)
        {
            if (a is TFlxFormulaErrorValue) return a;
            if (b is TFlxFormulaErrorValue) return b;

			// A null side counts as 1, so (null, 5) gives 5 and (null, null) gives 1. A side that
			// InvokeDispose cannot turn into a number gives ErrValue.
			double ad = 1;
			if (a != null)
			{
				if (!TParsedToken.InvokeDispose(a, out ad, raiseErrors)) return TFlxFormulaErrorValue.ErrValue;
			}

			double bd = 1;
			if (b != null)
			{
				if (!TParsedToken.InvokeDispose(b, out bd, raiseErrors)) return TFlxFormulaErrorValue.ErrValue;
			}

			return ad * bd;

		}

		internal override object CopyValues(object[,] args)
		{
			// An error value ends the scan and is returned. Other non-doubles are skipped, and the
			// result stays null if no double is seen; e.g. {2, "x"; 3, true} gives 6.
			object result = null;

			for (int i = 0; i < args.GetLength(0); i++)
			{
				for (int j = 0; j < args.GetLength(1); j++)
				{
					object o = args[i, j];
					if (o is TFlxFormulaErrorValue) return o;
					if (o is double)
					{
						if (result != null)
							result = (double)result * (double)o;
						else
							result = (double)o;
					}

				}
			}

			return result;
		}
    }

}
