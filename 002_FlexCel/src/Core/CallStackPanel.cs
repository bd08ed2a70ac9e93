/*
 * Computes a one-based position number for a formula. With no arguments it uses the evaluation
 * context's own position; otherwise it uses the Forwarders value of the reference that
 * NotFound.OnShown resolves from the arguments. When the context's Division flag is set, a
 * multi-cell reference yields a one-row array of consecutive numbers.
 */
namespace FlexCel.Core
{
	internal sealed class CallStackPanel: CSDemo {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal CallStackPanel(int WindowSettings, OAuthProvider SelectedThread, TrampolineSym LinkedId): base(WindowSettings, SelectedThread, LinkedId) {
        }

        internal override object TryGetType(ChangePassword IsVirtual, DoubleOps InvalidEmail, MisfireHandler ChunksCount, TEvalState Behavior, CodeTimer IsInReplace)
        {
            if (OldParameter == 0)
            {
                int nRow = 1;
                int nCol = InvalidEmail.ModeKindImpl;
                // nRow is fixed at 1, so a scalar is returned whenever ModeKindImpl is 1 or less.
                // The checked arithmetic throws on int overflow instead of wrapping.
                if (nCol <= 0 || nRow == 1 && nCol == 1)
                    return (double)checked(InvalidEmail.ConstantField + 1 + InvalidEmail.Whitespace);
                else
                {
                    // Example: ConstantField 2, Whitespace 0 and ModeKindImpl 3 give the row {3,
                    // 4, 5}.
                    object[,] retValM = new object[nRow, nCol];
                    for (int row = 0; row < nRow; row++)
                        for (int column = 0; column < nCol; column++)
                            retValM[row, column] = (double)checked(InvalidEmail.ConstantField + 1 + column + InvalidEmail.Whitespace);
                    return retValM;
                }
            }
            
            TCellRef range1 = null;
            TCellRef range2 = null;
            object[,] vals = null;

            TFlxFormulaErrorValue error = NotFound.OnShown(IsVirtual, InvalidEmail, Behavior, IsInReplace, out range1, out range2, out vals, false);
            // 255 is the no-error code from NotFound; any other value is passed back as the
            // formula result.
            if (error != (TFlxFormulaErrorValue)255) return error;

            if (InvalidEmail.Division)
            {
                // There is one slot per Forwarders value from range1 through range2, so Forwarders
                // 2 to 4 give {2, 3, 4}.
                object[,] retArr = new object[1, range2.Forwarders - range1.Forwarders + 1];
                for (int cl = range1.Forwarders; cl <= range2.Forwarders; cl++)
                {
                    retArr[0, cl - range1.Forwarders] = (double)cl;
                }
                return NotFound.CreateFolder(retArr);
            }
            else
            {
                return (double)range1.Forwarders;
            }
        }
    }
}
