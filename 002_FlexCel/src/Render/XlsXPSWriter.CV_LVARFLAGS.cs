/*
 * Stores ranges in a dictionary of _FILETIME entries keyed by an int, one entry per key a range
 * spans, and answers which stored range covers a position. AddUndo registers a range through
 * SimpleCast, and ParsePath queries it by key.
 */
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member
namespace FlexCel.Render
{
    #region CV_LVARFLAGS
    internal class CV_LVARFLAGS
    {
        internal Dictionary<int, _FILETIME> Executor;

        internal CV_LVARFLAGS()
        {
            Executor = new Dictionary<int, _FILETIME>();
        }

        internal void AddUndo(int IsSerializable, int IgnoreCase, int DateTime1, int CanThrow)
        {
            // Ranges whose end comes before their start, and ranges whose two corners coincide,
            // are ignored.
            if (DateTime1 < IsSerializable || CanThrow < IgnoreCase) return;
            if (IsSerializable == DateTime1 && IgnoreCase == CanThrow) return;

            ObjChain2 right = new ObjChain2(IsSerializable, IgnoreCase, DateTime1, CanThrow);

            SimpleCast(right);

        }

        private bool WriteBuffer(int HistorySize, out _FILETIME Behaviors)
        {
            return Executor.TryGetValue(HistorySize, out Behaviors);
        }

        private void SimpleCast(ObjChain2 TimeDelta)
        {
            ObjChain2 lastR;
            // OutlineParams may replace the range it is handed; the walk over its keys repeats
            // with the new range until a full pass leaves it unchanged, so keys a grown range
            // reaches get entries too.
            do
            {
                lastR = TimeDelta;

                for (int row2 = TimeDelta.GrfStateBits; row2 <= TimeDelta.JobsToDelete; row2++)
                {
                    _FILETIME rg;
                    if (!WriteBuffer(row2, out rg))
                    {
                        rg = new _FILETIME();
                        Executor.Add(row2, rg);
                    }

                    rg.OutlineParams(ref TimeDelta);
                }
            } while (lastR != TimeDelta);
        }

        internal TXlsCellRange ParsePath(int GotDefault, int DoubleN)
        {
            _FILETIME rg;
            // With no entry for DoubleN the result is a range whose two corners both sit at the
            // queried position.
            if (!WriteBuffer(DoubleN, out rg))
            {
                //empty selection
                return new TXlsCellRange(GotDefault, DoubleN, GotDefault, DoubleN);
            }

            return rg.CreateEmpty(GotDefault, DoubleN);
        }
    } 
    #endregion
}
