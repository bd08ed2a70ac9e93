/*
 * Resolves a one-cell result from a range argument relative to the formula's own cell. HasView
 * returns the value found there and ReadResolution returns a TCellRef to it, and both apply the
 * same checks. LoggedCatch supplies either a reference pair r1/r2 or an array, and the value 255
 * means no error stopped it.
 */
namespace FlexCel.Core
{
    internal class MemberProps: TFunctionToken
    {
        internal MemberProps(int IsProtected, TParsedTokenKind IsDoubleColon, TFunctionAndCache NextSibling)
            : base(IsProtected, IsDoubleColon, NextSibling)
        {
        }

        internal override object HasView(TParsedTokenList HasYield, TFormulaCellContext IndentXml, TRangeAggregator ServerVariable, TEvalState InMemory, TEvaluationId Column)
        {
            TCellRef r1 = null;
            TCellRef r2 = null;
            object[,] ParentSub = null;

            TFlxFormulaErrorValue er = LoggedCatch(HasYield, IndentXml, InMemory, Column, out r1, out r2, out ParentSub, TFlxFormulaErrorValue.ErrValue, true);
            // Anything other than 255 is an error from reading the argument and is returned
            // unchanged.
            if (er != (TFlxFormulaErrorValue)255) return er;

            if (r1 != null)
            {
                // Both ends must lie on the same Defaulto object, compared by reference, and have
                // equal LicenseLines; otherwise the result is ErrRef.
                if (!ReferenceEquals(r1.Defaulto, r2.Defaulto) || r1.LicenseLines != r2.LicenseLines)
                    return TFlxFormulaErrorValue.ErrRef;

                // Equal Scrollable at both ends means the range is one line along GetterRole; a
                // single cell is read directly.
                if (r1.Scrollable == r2.Scrollable)
                {
                    if (r1.GetterRole == r2.GetterRole)
                    {
                        return r1.Defaulto.Adjust(r1.LicenseLines, r1.GetterRole, r1.Scrollable, -1, InMemory, Column);
                    }

                    // The formula cell's Emails is zero-based here, hence the + 1, and it must
                    // fall inside the range. For a range with GetterRole 3 to 7, Emails 4 gives 5,
                    // read at (5, r1.Scrollable). Emails 9 gives 10 and ErrValue.
                    int c = IndentXml.Emails + 1;
                    if (c < r1.GetterRole || c > r2.GetterRole) return TFlxFormulaErrorValue.ErrValue;
                    return r1.Defaulto.Adjust(r1.LicenseLines, c, r1.Scrollable, -1, InMemory, Column);
                }
                else
                {
                    // A range that differs in both Scrollable and GetterRole has no single
                    // matching cell and yields ErrValue.
                    if (r1.GetterRole == r2.GetterRole)
                    {
                        // Same test along the other axis, with EmptyTypes + 1 checked against the
                        // Scrollable span.
                        int r = IndentXml.EmptyTypes + 1;
                        if (r < r1.Scrollable || r > r2.Scrollable) return TFlxFormulaErrorValue.ErrValue;
                        return r1.Defaulto.Adjust(r1.LicenseLines, r1.GetterRole, r, -1, InMemory, Column);
                    }
                    else return TFlxFormulaErrorValue.ErrValue;
                }
            }

            // Without a reference, a non-empty array gives its top-left element. An empty array,
            // or no argument data at all, gives ErrRef.
            if (ParentSub != null && ParentSub.GetLength(0) > 0 && ParentSub.GetLength(1) > 0)
                return ParentSub[0, 0];
            return TFlxFormulaErrorValue.ErrRef;
        }

        internal override object ReadResolution(TParsedTokenList LetKeyword, TFormulaCellContext HasVariables, TEvalState AsyncState, TEvaluationId AllFolders)
        {
            TCellRef r1 = null;
            TCellRef r2 = null;
            object[,] ParentSub = null;

            // Mirrors HasView but returns the cell reference instead of its value. It builds a new
            // TCellRef when the position comes from the formula cell.
            TFlxFormulaErrorValue er = LoggedCatch(LetKeyword, HasVariables, AsyncState, AllFolders, out r1, out r2, out ParentSub, TFlxFormulaErrorValue.ErrValue, true);
            if (er != (TFlxFormulaErrorValue)255) return er;

            if (r1 != null)
            {
                if (!ReferenceEquals(r1.Defaulto, r2.Defaulto) || r1.LicenseLines != r2.LicenseLines)
                    return TFlxFormulaErrorValue.ErrRef;

                if (r1.Scrollable == r2.Scrollable)
                {
                    if (r1.GetterRole == r2.GetterRole)
                    {
                        // MapDefined is set on the evaluation state before this reference is
                        // returned.
                        AsyncState.MapDefined = true;
                        return r1;
                    }

                    int c = HasVariables.Emails + 1;
                    if (c < r1.GetterRole || c > r2.GetterRole) return TFlxFormulaErrorValue.ErrValue;
                    return new TCellRef(r1.Defaulto, r1.LicenseLines, c, r1.Scrollable);
                }
                else
                {
                    if (r1.GetterRole == r2.GetterRole)
                    {
                        int r = HasVariables.EmptyTypes + 1;
                        if (r < r1.Scrollable || r > r2.Scrollable) return TFlxFormulaErrorValue.ErrValue;
                        AsyncState.MapDefined = true;
                        return new TCellRef(r1.Defaulto, r1.LicenseLines, r1.GetterRole, r);
                    }
                    else return TFlxFormulaErrorValue.ErrValue;
                }
            }

            // An array argument has no reference to return, so it ends here as ErrRef rather than
            // giving its first element.
            return TFlxFormulaErrorValue.ErrRef;
        }
    }
}
