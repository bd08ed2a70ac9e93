/*
 * BusyLock stores one captured entry: a hyperlink, a cell range, three cell values and an integer.
 * TDerivedClass keeps a list of them, appended through RefreshPad and read back by index.
 * Disposing a TDerivedClass disposes every stored entry, and each entry disposes its three cell
 * values; the hyperlink and range are not disposed. Both classes keep a flag, so a second Dispose
 * does nothing.
 */
using System;

namespace FlexCel.Report
{
    internal class BusyLock: IDisposable
    {
        readonly FlexCel.Core.THyperLink TheChain;

        internal readonly TOneCellValue ExplicitTarget;
        internal readonly TOneCellValue Checkpoints;
        readonly FlexCel.Core.TXlsCellRange CharsRest;

        internal readonly TOneCellValue HttpPortCmd;
        internal readonly int InsertCommand;


        internal BusyLock(FlexCel.Core.THyperLink ServiceBus, FlexCel.Core.TXlsCellRange TheString1, TOneCellValue Configurates, TOneCellValue EmailAddress, TOneCellValue Phones, int OnDeserialized)
        {
            TheChain = ServiceBus;
            CharsRest = TheString1;
            ExplicitTarget = Configurates;
            Checkpoints = EmailAddress;
            HttpPortCmd = Phones;
            InsertCommand = OnDeserialized;
        }

        internal FlexCel.Core.THyperLink IntComplex()
        {
            if (TheChain == null) return null;
            // Hands out a clone, so a caller changing the hyperlink leaves the stored one as it
            // was.
            return (FlexCel.Core.THyperLink)TheChain.Clone();
        }

        /// <summary>
        /// Passes absolute coordinates to Offset, e.g. stored Top 5 and Left 2 with deltas (3, 1)
        /// give Offset(8, 3).
        /// </summary>
        internal FlexCel.Core.TXlsCellRange AtomNonDigits(int IsCheckable, int CustomKeys)
        {
            return CharsRest.Offset(CharsRest.Top + IsCheckable, CharsRest.Left + CustomKeys);
        }

        #region IDisposable Members
        bool NameSpecified;

        /// <summary>
        /// With ServiceUris false the cell values are left alone, but the object is still marked
        /// disposed.
        /// </summary>
        protected virtual void Dispose(bool ServiceUris)
        {
            if (!NameSpecified)
            {
                if (ServiceUris)
                {
                    if (ExplicitTarget != null) ExplicitTarget.Dispose();
                    if (Checkpoints != null) Checkpoints.Dispose();
                    if (HttpPortCmd != null) HttpPortCmd.Dispose();
                }
                NameSpecified = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }

    internal class TDerivedClass : IDisposable
    {
        System.Collections.Generic.List<BusyLock> InvalidGrant = new System.Collections.Generic.List<BusyLock>();

        internal void RefreshPad(FlexCel.Core.THyperLink WhileToken, FlexCel.Core.TXlsCellRange LargeImage, TOneCellValue ReadCallCount, TOneCellValue IsInValidState, TOneCellValue DateEntered, int DBDatabase)
        {
            InvalidGrant.Add(new BusyLock(WhileToken, LargeImage, ReadCallCount, IsInValidState, DateEntered, DBDatabase));
        }

        internal int Millisecond
        {
            get { return InvalidGrant.Count; }
        }

        internal BusyLock this[int BooleanValue]
        {
            get { return InvalidGrant[BooleanValue]; }
        }

        #region IDisposable Members
        bool CachedValue;
        protected virtual void Dispose(bool PeopleCustom)
        {
            if (!CachedValue)
            {
                // Null entries are skipped, and the list stays filled after disposal.
                if (PeopleCustom) for (int i = 0; i < InvalidGrant.Count; i++) if (InvalidGrant[i] != null) InvalidGrant[i].Dispose();

                CachedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
