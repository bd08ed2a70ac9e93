/*
 * Holds a constant two-dimensional array as a formula token whose kind is set at construction and
 * can be swapped by GetShadedAreas. Evaluating it passes a copy of the array to the aggregator's
 * Test1747Case2, as the bin-counting aggregator in this document does with its cells. Equality
 * compares shape first and then each element.
 */
namespace FlexCel.Core
{
	internal class BarDto:TParsedToken
	{
		#region Variables
        private readonly object[,]  Poly2Idx;
        private readonly TParsedTokenKind HttpPortJson;
		#endregion

		internal BarDto(TParsedTokenKind UrlReferrer, object[,] Increment):base(0)
		{
			this.HttpPortJson = UrlReferrer;
			this.Poly2Idx  = Increment;
		}

		internal override TParsedTokenKind TokenKind
		{
			get 
			{
				return HttpPortJson;
			}
		}

		internal override TParsedToken GetShadedAreas(TParsedTokenKind DrawChart, TypePair AdjustLocation)
		{
			// A matching kind returns this same token; a different kind gets a new token that
			// shares the array rather than copying it.
			if (this.HttpPortJson == DrawChart) return this;
			return new BarDto(DrawChart, Poly2Idx);
		}

		internal override object Evaluate(
			TParsedTokenList NullObject,
            TFormulaCellContext IsUndecided,
			TRangeAggregator Jobname,
            TEvalState TextWrapping,
			TEvaluationId People)
		{
			// A null or element-less array gives #VALUE! without calling the aggregator.
			if (Poly2Idx == null || Poly2Idx.Length == 0) return TFlxFormulaErrorValue.ErrValue;

			return Jobname.Test1747Case2((object[,])Poly2Idx.Clone());  //needs to clone, or the forumula would change every time it is calculated.
		}

		internal object[,] HashAlgorithm
		{
			get
			{
				return Poly2Idx;
			}
		}

        internal override bool GetCursorPos(TParsedToken UpdateMillis)
        {
            if (!base.GetCursorPos(UpdateMillis)) return false;
            if (!(UpdateMillis is BarDto ac)) return false;

            // Shape must match first: a 2x3 and a 3x2 array both hold six values but are unequal
            // here.
            if (ac.Poly2Idx.GetLength(0) != Poly2Idx.GetLength(0) || ac.Poly2Idx.GetLength(1) != Poly2Idx.GetLength(1)) return false;

            for (int r = Poly2Idx.GetLength(0) - 1; r >= 0; r--)
            {
                for (int c = Poly2Idx.GetLength(1) - 1; c >= 0; c--)
                {
                    if (!Equals(Poly2Idx[r, c], ac.Poly2Idx[r, c])) return false;
                }
            }
            return true;
        }

        #region IFormulaToken Members

        /// <summary>
        /// No copy is made, so callers receive this same token and its array.
        /// </summary>
        internal override TParsedToken TestNoLock()
		{
			return this;
		}

		#endregion

	}
}
