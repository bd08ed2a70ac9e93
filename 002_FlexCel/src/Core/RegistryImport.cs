/*
 * Returns the argument with its two dimensions swapped. A reference is read cell by cell through
 * UseProperties.Adjust into an array indexed [Forwarders offset, Connection offset]. A constant
 * array is copied with its indices exchanged. Both results pass through NotFound.CreateFolder.
 */
namespace FlexCel.Core
{
	internal sealed class RegistryImport: CSDemo {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal RegistryImport(OAuthProvider MimeType, TrampolineSym CurrentManager): base(1, MimeType, CurrentManager) {
        }

        internal override object TryGetType(ChangePassword IdGenerator, DoubleOps IsRunning, MisfireHandler MessageList, TEvalState NewRangeStart, CodeTimer CanGet)
        {
            TCellRef range1 = null;
            TCellRef range2 = null;
            object[,] vals = null;

            TFlxFormulaErrorValue error = NotFound.TrySend(IdGenerator, IsRunning, NewRangeStart, CanGet, out range1, out range2, out vals, TFlxFormulaErrorValue.ErrValue, true);
            if (error != (TFlxFormulaErrorValue)255) return error;

            if (range1 != null && range2 != null)
            {
                if (range1.UseProperties != range2.UseProperties || range1.Current != range2.Current) return TFlxFormulaErrorValue.ErrRef;
                // A reference is accepted only when the context's Division flag allows an array
                // result; otherwise the result is ErrValue.
                if (!IsRunning.Division) return TFlxFormulaErrorValue.ErrValue;

                // Example: Connection 1 to 2 and Forwarders 1 to 3 give a 3×2 result.
                object[,] retArr = new object[range2.Forwarders - range1.Forwarders + 1, range2.Connection - range1.Connection + 1];
                for (int rw = range1.Connection; rw <= range2.Connection; rw++)
                    for (int cl = range1.Forwarders; cl <= range2.Forwarders; cl++)
                    {
						retArr[cl - range1.Forwarders, rw - range1.Connection] = range1.UseProperties.Adjust(range1.Current, rw, cl, -1, NewRangeStart, CanGet);
                        // If LoadFileSymbol is set after any cell read, the whole result is
                        // abandoned with ErrNA.
                        if (NewRangeStart.LoadFileSymbol) return TFlxFormulaErrorValue.ErrNA;
                    }
                return NotFound.CreateFolder(retArr);
            }
            
            if (vals != null)
            {
                // An r×c array becomes c×r, with vals[r, c] stored in retVal[c, r].
                object[,] retVal = new object[vals.GetLength(1), vals.GetLength(0)];
                for (int r = 0; r < vals.GetLength(0); r++)
                    for (int c = 0; c < vals.GetLength(1); c++)
                        retVal[c, r] = vals[r, c];
                return NotFound.CreateFolder(retVal);
            }
            
            return TFlxFormulaErrorValue.ErrRef;
		}
		
    }
}
