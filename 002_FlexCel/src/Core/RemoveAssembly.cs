/*
 * Works like CallStackPanel but on Connection instead of Forwarders. With no arguments it returns
 * Answer + 1 + CodeWrite, or a column of consecutive values when ShowArticles exceeds 1. With a
 * reference it returns range1's Connection, or, when Division is set, one value per Connection
 * from range1 to range2.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
#pragma warning disable 1591
    internal sealed class RemoveAssembly: CSDemo {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal RemoveAssembly(int Unmute, OAuthProvider AreChanged, TrampolineSym ClientSample): base(Unmute, AreChanged, ClientSample) {
        }

        internal override object TryGetType(ChangePassword HasScopes, DoubleOps ScriptArgs, MisfireHandler ProxyFormat, TEvalState Metadata, CodeTimer CanBeSet)
        {
            if (OldParameter == 0)
            {
                int nRow = ScriptArgs.ShowArticles;
                int nCol = 1;
                // nCol is fixed at 1, so a scalar is returned whenever ShowArticles is 1 or less.
                // Example: Answer 4, CodeWrite 0 and ShowArticles 3 give the column {5; 6; 7}.
                if (nRow <= 0 || nRow == 1 && nCol == 1)
                    return (double)checked(ScriptArgs.Answer + 1 + ScriptArgs.CodeWrite);
                else
                {
                    object[,] retValM = new object[nRow, nCol];
                    for (int row = 0; row < nRow; row++)
                        for (int column = 0; column < nCol; column++)
                            retValM[row, column] = (double)checked(ScriptArgs.Answer + 1 + row + ScriptArgs.CodeWrite);
                    return retValM;
                }
            }
            
            TCellRef range1 = null;
            TCellRef range2 = null;
            object[,] vals = null;

            TFlxFormulaErrorValue error = NotFound.OnShown(HasScopes, ScriptArgs, Metadata, CanBeSet, out range1, out range2, out vals, false);
            // 255 means NotFound reported no error.
            if (error != (TFlxFormulaErrorValue)255) return error;

            if (ScriptArgs.Division)
            {
                object[,] retArr = new object[range2.Connection - range1.Connection + 1, 1];
                for (int rw = range1.Connection; rw <= range2.Connection; rw++)
                {
                    retArr[rw - range1.Connection, 0] = (double)rw;
                }
                return NotFound.CreateFolder(retArr);
            }
            else
            {
                return (double)range1.Connection;
            }
        }
    }
}
