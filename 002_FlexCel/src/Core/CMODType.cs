/*
 * Base for two-argument functions over a pair of equal-shaped ranges. SafeGet fills both ranges
 * and a skip mask, and ArraySByte turns the unmasked cells into a count, the two means, the sums
 * of squared deviations and the sum of cross deviations.
 */
namespace FlexCel.Core
{
    internal abstract class CMODType: Action3
    {
        protected CMODType(TParsedTokenKind IsWildcard, TFunctionAndCache ReadEmailIndex): base(2, IsWildcard, ReadEmailIndex, true)
        {
        }

        /// <summary>
        /// Each value is kept exactly as read.
        /// </summary>
        protected override double VisitKeywords(double Postpend)
        {
            return Postpend;
        }

        /// <summary>
        /// Only the second value is kept; the first is ignored.
        /// </summary>
        protected override double SplitLines(double DataTypeId, double JobTitle)
        {
            return JobTitle;
        }

        internal object ArraySByte(TParsedTokenList LastContact, TFormulaCellContext IncludeNdc, TEvalState CorModule2, TEvaluationId LongCaption,
			out double Bindings, out double SalePrice, out double PocoChild, out double SomeBool, out double ChunkNumber, out double TableName)
		{
			Bindings = 0;
			SalePrice = 0;
			PocoChild = 0;
			SomeBool = 0;
			ChunkNumber = 0;
			TableName = 0;

			double[,] argRangeX = null;
			double[,] argRangeY = null;
			bool[,] CachedStatus = null;

			// A true entry in CachedStatus leaves that pair of cells out of both passes below. On
			// an early error return, every out value is still 0.
			object errResult = SafeGet(LastContact, IncludeNdc, CorModule2, LongCaption, ref CachedStatus, ref argRangeY, ref argRangeX, true);
			if (errResult != null) return errResult;


			int Rows = argRangeY.GetLength(0);
			int Columns = argRangeY.GetLength(1);


			Bindings = 0;
			for (int r = 0; r < Rows; r++)
			{
				for (int c = 0; c < Columns; c++)
				{
					if (!CachedStatus[r, c])
					{
						TableName += argRangeX[r, c];
						ChunkNumber += argRangeY[r, c];
						Bindings += 1;
					}
				}
			}
            
			if (Bindings == 0) return TFlxFormulaErrorValue.ErrValue;
			// Two passes are needed because the deviations depend on the means. For X = {1, 2, 3}
			// and Y = {2, 4, 6}, the means are 2 and 4, SomeBool is 4, SalePrice is 8 and
			// PocoChild is 2.
			ChunkNumber = ChunkNumber / Bindings;
			TableName = TableName / Bindings;

			for (int r = 0; r < Rows; r++)
			{
				for (int c = 0; c < Columns; c++)
				{
					if (!CachedStatus[r, c])
					{
						SomeBool += (argRangeX[r, c] - TableName)*(argRangeY[r, c] - ChunkNumber);
						double temp = argRangeY[r, c] - ChunkNumber;
						SalePrice += temp * temp;
						temp = argRangeX[r, c] - TableName;
						PocoChild += temp * temp;
					}
				}
			}

			// Only the cross sum is checked for overflow; an infinite value is reported as
			// ErrDiv0.
			if (double.IsInfinity(SomeBool))
				return TFlxFormulaErrorValue.ErrDiv0;
			return null;
		}
    }
}
