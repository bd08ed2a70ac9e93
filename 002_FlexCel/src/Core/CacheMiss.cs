/*
 * Caches computed ViewModel1 results keyed by row, FirstEnum value and sheet index. It also hands
 * out one shared IndexerExpr per (AdoOptions, byte, bool) triple, held in a DerivedDto store.
 * Callers look up with OnScrollEvent before storing with StaleQueries, because Dictionary.Add
 * throws on a key already present.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class CacheMiss
	{
		private System.Collections.Generic.Dictionary<TextUtilities, ViewModel1> formulaCache;
    private DerivedDto arrayEvals;

    internal CacheMiss()
		{
      formulaCache = new Dictionary<TextUtilities, ViewModel1>();
      arrayEvals = new DerivedDto();
		}

		internal bool OnScrollEvent(int row, FirstEnum xfStyle, int sheetIndex, out ViewModel1 result)
		{
			return formulaCache.TryGetValue(new TextUtilities(row, xfStyle, sheetIndex), out result);
		}

		internal void StaleQueries(int row, FirstEnum xfStyle, int sheetIndex, ViewModel1 result)
		{
			// With more than 1024 entries held, the whole cache is dropped to bound memory, so the
			// 1026th insert starts from empty.
			if (formulaCache.Count > 1024) formulaCache.Clear();
			formulaCache.Add(new TextUtilities(row, xfStyle, sheetIndex), result);
		}

    /// <summary>
    /// Returns the stored IndexerExpr for this triple, or creates and registers one on the first
    /// request so later calls reuse it.
    /// </summary>
    internal CountComparer ExpandCapacity(AdoOptions action, byte character, bool forceNormal)
		{
			IndexerExpr lr;
      if (arrayEvals.DetectOperator(action, character, forceNormal, out lr))
			{
				return lr;
			}

      lr = new IndexerExpr(action, character, forceNormal);
      arrayEvals.SimpleRuleTest(action, character, forceNormal, lr);
			return lr;
		}
	 }
}
