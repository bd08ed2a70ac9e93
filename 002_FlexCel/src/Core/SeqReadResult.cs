/*
 * Holds static aggregation helpers for the statistic functions. AbortCopy evaluates arguments
 * through a range aggregator and folds each value or partial total into one sum and count,
 * stopping at the first error. The three array walks pair two 2D arrays whose chosen dimension
 * lengths match, visiting the second array in reverse row-major order. DoEncode yields means of
 * the numeric pairs, while ProcessAllFor and RemoveFor take two centers and sum cross products or
 * squared deviations.
 */
using FlexCel.Render;
using FlexCel.Axis;

namespace FlexCel.Core;

internal abstract class SeqReadResult : TFunctionToken
{
    internal SeqReadResult(int TestMethod, TParsedTokenKind TrimTo, TFunctionAndCache Language)
        : base(TestMethod, TrimTo, Language)
    {
    }
	 
	/// <summary>
	/// Starts from a zero sum and count and evaluates LogPath arguments. An error is reported by
	/// setting InsideGrip and Custom on the returned result, not as the return value itself.
	/// </summary>
	internal static MediaType AbortCopy(int LogPath, TParsedTokenList ReadSymbols, TFormulaCellContext ChildNodes, TRangeAggregator ImageUrl, TEvalState Deselect, TEvaluationId MapReduce, bool BuildLogger)
	{
	    MediaType ret = new MediaType(0, 0);
		for (int k = 0; k < LogPath; k++)
		{
			object o = ReadSymbols.EvaluateNextWith(ChildNodes, ImageUrl, Deselect, MapReduce);
			if (o is TFlxFormulaErrorValue)
			{
				ret.InsideGrip = true;
				ret.Custom = (TFlxFormulaErrorValue) o;
				return ret;
			}

			// Arrays are handed to the aggregator's GetHitPoint, and whatever it returns is
			// handled like any other value below.
			if (o is object[,]) o = ImageUrl.GetHitPoint((object[,])o);

			// A MediaType here is already a partial total, so its sum and count are added directly
			// instead of going through ShowMember.
			MediaType wsum = o as MediaType;
			if (wsum == null)
			{
				o = TParsedToken.ReadFile(o, ChildNodes.Dates1904);
				
				// Booleans count as 1 or 0; anything still not a number after conversion stops the
				// loop with #VALUE!.
				if (o is bool) o = (((bool)o) ? 1.0 : 0.0);

				if (o is double) ImageUrl.ShowMember(ret, (double) o);
				else
				{
                    ret.InsideGrip = true;
                    ret.Custom = TFlxFormulaErrorValue.ErrValue;
                    return ret;
                }
			}
			else
			{
                ret.Value += wsum.Value;
                ret.Count += wsum.Count;
            }
		}
	    return ret;
	}


	#region DevSq
    internal static object ProcessAllFor(object[,] ListType, object[,] LoadedAssembly, double Allocation, double ModelBinders, int NumJobsFired, int Boolean2, int BreakToken, int OpenRecent)
	{
	    // When the four indices cover both dimensions of each array, both arrays hold the same
	    // number of cells, so the second cursor ends exactly at its first cell.
	    if (ListType.GetLength(NumJobsFired) != LoadedAssembly.GetLength(Boolean2) || ListType.GetLength(BreakToken) != LoadedAssembly.GetLength(OpenRecent)) return TFlxFormulaErrorValue.ErrNA;

	    double ret = 0;

        int nCountWidth = LoadedAssembly.GetLength(1);
        int nCountStartWidth = nCountWidth - 1;
        int i2 = LoadedAssembly.GetLength(0) - 1;

        // Example: a 3×1 first array against a 1×3 second with indices 0, 1, 1, 0 pairs [2,0] with
        // [0,2], [1,0] with [0,1] and [0,0] with [0,0]; non-numeric pairs are skipped but still
        // advance the cursor.
        for (int i1 = ListType.GetLength(NumJobsFired) - 1; i1 >= 0; i1--)
		{
		    for (int j1 = ListType.GetLength(BreakToken) - 1; j1 >= 0; j1--)
		    {
                if (ListType[i1, j1] is double && LoadedAssembly[i2, nCountStartWidth] is double)
                {
                    ret += ((double)ListType[i1, j1] - Allocation) * ((double)LoadedAssembly[i2, nCountStartWidth] - ModelBinders);
                }
                nCountStartWidth--;
                if (nCountStartWidth < 0)
                {
                    nCountStartWidth = nCountWidth - 1;
                    i2--;
                }
            }
		}

		return ret;
	}
    #endregion

    #region "COVAR, CORREL"
	internal static object DoEncode(object[,] Milliseconds, object[,] CurrentDomain, out double GoBackToStart, out double FullText, out double ViewState, int ShowAsPopup, int NullObject, int BundleInit, int InToken)
	{
		GoBackToStart = 0;
		FullText = 0;
		ViewState = 0;
        if (Milliseconds.GetLength(ShowAsPopup) != CurrentDomain.GetLength(NullObject) || Milliseconds.GetLength(BundleInit) != CurrentDomain.GetLength(InToken)) return TFlxFormulaErrorValue.ErrNA;

        int nCountWidth = CurrentDomain.GetLength(1);
        int nCountStartWidth = nCountWidth - 1;
        int i2 = CurrentDomain.GetLength(0) - 1;

        for (int i1 = Milliseconds.GetLength(ShowAsPopup) - 1; i1 >= 0; i1--)
		{
		    for (int j1 = Milliseconds.GetLength(BundleInit) - 1; j1 >= 0; j1--)
		    {
                if (Milliseconds[i1, j1] is double && CurrentDomain[i2, nCountStartWidth] is double)
                {
                    FullText += (double)Milliseconds[i1, j1];
                    ViewState += (double)CurrentDomain[i2, nCountStartWidth];
                    GoBackToStart++;
                }
                nCountStartWidth--;
                if (nCountStartWidth < 0)
                {
                    nCountStartWidth = nCountWidth - 1;
                    i2--;
                }
            }
		}

		// GoBackToStart counts the numeric pairs. If there are none, the means would divide by
		// zero, so #DIV/0! is returned with both outputs still zero.
		if (GoBackToStart <= 0) return TFlxFormulaErrorValue.ErrDiv0;

		FullText /= GoBackToStart;
		ViewState /= GoBackToStart;

		return null;
	}

    /// <summary>
    /// Uses the same paired walk, adding the squared distance of each numeric first value from
    /// AdjustLocation and of its partner from Departures. A dimension mismatch returns #N/A with
    /// both sums zero.
    /// </summary>
    internal static object RemoveFor(object[,] TheItems, object[,] VarianceToken, double AdjustLocation, double Departures, out double FullSystemPath, out double IsPartial, int IsFromFile, int IsPartialPart, int MethodInfos, int LastEventId)
	{
		FullSystemPath = 0;
		IsPartial = 0;
	    if (TheItems.GetLength(IsFromFile) != VarianceToken.GetLength(IsPartialPart) || TheItems.GetLength(MethodInfos) != VarianceToken.GetLength(LastEventId)) return TFlxFormulaErrorValue.ErrNA;

        int nCountWidth = VarianceToken.GetLength(1);
        int nCountStartWidth = nCountWidth - 1;
        int i2 = VarianceToken.GetLength(0) - 1;

        for (int i1 = TheItems.GetLength(IsFromFile) - 1; i1 >= 0; i1--)
		{
		    for (int j1 = TheItems.GetLength(MethodInfos) - 1; j1 >= 0; j1--)
		    {
                if (TheItems[i1, j1] is double && VarianceToken[i2, nCountStartWidth] is double)
                {
                    double d1 = (double)TheItems[i1, j1] - AdjustLocation;
					FullSystemPath += d1 * d1;
					double d2 = (double)VarianceToken[i2, nCountStartWidth] - Departures;
					IsPartial += d2 * d2;
                }
                nCountStartWidth--;
                if (nCountStartWidth < 0)
                {
                    nCountStartWidth = nCountWidth - 1;
                    i2--;
                }
            }
		}

		return null;
	}
    #endregion
}
