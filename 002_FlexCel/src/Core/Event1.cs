/*
 * Extracts part of a text. Evaluate reads a count, a one-based start and a text argument, and
 * BindWhere returns up to count characters of the text, beginning at start. When any argument
 * arrives as an array, the three are merged into one result array and BindWhere runs once per
 * element.
 */
namespace FlexCel.Core
{
	internal sealed class Event1 : TFunctionToken
	{
		public Event1(TParsedTokenKind IsBackground, TFunctionAndCache Rotate180): base(3, IsBackground, Rotate180)
		{
		}

		internal override object Evaluate(TParsedTokenList SelectItem, TFormulaCellContext RawContent, TRangeAggregator ParentGroup, TEvalState IsValidCss, TEvaluationId Protection)
		{
			object[,] cArr = null;
			object[,] lArr = null;
			object[,] tArr = null;

			int c = 0;
			// The reads happen in the order count, start, text, and an error value from any read
			// is returned at once.
			var errCode = TParsedToken.Commands2(SelectItem, RawContent, IsValidCss, Protection, ref c, out cArr);
			if (errCode != null) return errCode;

			int l = 0;
			errCode = TParsedToken.Commands2(SelectItem, RawContent, IsValidCss, Protection, ref l, out lArr);
			if (errCode != null) return errCode;

			string t = string.Empty;
			errCode = TParsedToken.EndClearPages(SelectItem, RawContent, IsValidCss, Protection, ref t, out tArr);
			if (errCode != null) return errCode;

			if (cArr != null || tArr != null || lArr != null)
			{
				object[,] resArr;
				TParsedToken.Populate(ref cArr, ref tArr, ref lArr, c, t, l, out resArr);
				for (int iRow = 0; iRow < resArr.GetLength(0); iRow++)
				{
					for (int iCol = 0; iCol < resArr.GetLength(1); iCol++)
					{
						// The && chain stops at the first element read that fails, and the cell is
						// overwritten only when all three reads succeed.
						if (TParsedToken.RemovePair(ref resArr, ref cArr, iRow, iCol, out c) &&
							TParsedToken.RemovePair(ref resArr, ref lArr, iRow, iCol, out l) &&
							TParsedToken.ResolveCref(ref resArr, ref tArr, iRow, iCol, out t))
						{
							resArr[iRow, iCol] = BindWhere(t, l, c);
						}
					}
				}
				return TParsedToken.SetFullName(resArr);
			}

			return BindWhere(t, l, c);
		}

		static object BindWhere(string UriToNameData, int CanonicalUrl, int IsForwardRef)
		{
			// A start below 1 or a negative count gives #VALUE!, while a start past the end of the
			// text gives an empty string.
			if (CanonicalUrl < 1 || IsForwardRef < 0)
				return TFlxFormulaErrorValue.ErrValue;
			if (CanonicalUrl - 1 < 0 || CanonicalUrl - 1 >= UriToNameData.Length)
				return string.Empty;

			// A count that would run past the end is cut to what remains: text "Hello", start 2
			// and count 10 give count 4 and "ello".
			if (CanonicalUrl - 1 + IsForwardRef > UriToNameData.Length)
				IsForwardRef = UriToNameData.Length - (CanonicalUrl - 1);

			return UriToNameData.Substring(CanonicalUrl - 1, IsForwardRef);
		}
	}
}
