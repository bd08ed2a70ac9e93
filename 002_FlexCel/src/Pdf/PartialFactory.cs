namespace FlexCel.Pdf
{
    internal class PartialFactory : ConstSym
    {
        public FakeRoute KeepCommit;
        public FakeRoute ColumnContext;
        private ChildObject[] AddToCatalog;
        private PragmaCmd[][][] MarginControl;

        internal void TrySend(int OpenFailed)
        {
            MarginControl = new PragmaCmd[OpenFailed][][];
        }

        internal void ClearInternal(int SomeCoolValues, int TypeToValidate)
        {
            MarginControl[SomeCoolValues] = new PragmaCmd[TypeToValidate][];
        }

        internal void Recall(int ServiceBus, int IsBsonSymbol, int NumberToReturn)
        {
            MarginControl[ServiceBus][IsBsonSymbol] = new PragmaCmd[NumberToReturn];
        }

        internal void LongFromYaml(int SpaRoom2, int Squirrel, int IsRunningDebug, PragmaCmd IsReuseSlot)
        {
            MarginControl[SpaRoom2][Squirrel][IsRunningDebug] = IsReuseSlot;
        }

        internal void EnsureVisible(ChildObject[] ValueIndex)
        {
            AddToCatalog = ValueIndex;
        }

        /// <summary>
        /// GetChangesTo always receives 8 here. The first index comes from ColumnContext applied to
        /// the value at a, and the ChildObject from KeepCommit applied to the value at 0.
        /// </summary>
        public override bool SetMemberName(PosDouble ExplicitHeight, TableJoin Values2, int Strict, int[] InnerException, int Unfold, DestType EventName, ushort Multiline)
        {
            if (!ExplicitHeight.GetChangesTo(EventName, 8, out var a))
            {
                return false;
            }
            int b = ColumnContext.IsEmptyString(ExplicitHeight.WriteUInt16(a));
            if (b < 0 || b >= MarginControl.Length)
            {
                return false;
            }
            int c = KeepCommit.IsEmptyString(ExplicitHeight.WriteUInt16(0));
            if (c < 0 || c >= AddToCatalog.Length)
            {
                return false;
            }
            ushort d = AddToCatalog[c].Increment;
            // The middle index is SpaRoom7 of MakeShared(0), and the last index is the
            // ChildObject's Increment. Each is range-checked, and any failure returns false before
            // TestRgba runs.
            InnerDest e = ExplicitHeight.MakeShared(0);
            if (e.SpaRoom7 < 0 || e.SpaRoom7 >= MarginControl[b].Length)
            {
                return false;
            }
            if (d >= MarginControl[b][e.SpaRoom7].Length)
            {
                return false;
            }
            PragmaCmd g = MarginControl[b][e.SpaRoom7][d];
            PragmaCmd h = AddToCatalog[c].DeltaLineEnd;
            g.TestRgba(h, ExplicitHeight, RetryEx.ReadName(ExplicitHeight.WriteUInt16(a), InnerException), Unfold, a);
            return true;
        }
    }
}
