/*
 * MapObservable holding three ints: TypeElement, CurrentMember and the flag word Histogram. Bit
 * 0x02 locks TypeElement against SetPassword, and bits 8 to 10 hold a 3-bit field.
 */
using FlexCel.XlsAdapter;


namespace FlexCel.XlsAdapter
{
    internal class HttpRoute : MapObservable
    {
        internal int TypeElement;
        internal int CurrentMember;
        internal int Histogram;

        public HttpRoute()
            :
            base(0, 0)
        {
        }

        public HttpRoute(int IsVector, int IsBinary, int NextRowKey, int WindowIsOpen, int LoginRequired, bool SwitchToken)
            :
            base(IsVector, IsBinary)
        {
            TypeElement = NextRowKey; CurrentMember = WindowIsOpen;
            // A false SwitchToken sets bit 0x02 on top of the given flags.
            Histogram = LoginRequired; if (!SwitchToken) Histogram |= 0x02;
        }

        public override bool TryMoveNext(MapObservable ProviderName)
        {
            HttpRoute InsideQuery = ProviderName as HttpRoute; if (InsideQuery == null) return false;
            return TypeElement == InsideQuery.FormValues && CurrentMember == InsideQuery.CurrentMember && Histogram == InsideQuery.Histogram;
        }

        /// <summary>
        /// Passes true so the copied flags are taken as they are.
        /// </summary>
        public override MapObservable CreateNullable() { return new HttpRoute(JsonType, ObjectCache, FormValues, CurrentMember, NameSuffix, true); }

        public int NameSuffix {[System.Diagnostics.DebuggerStepThrough]get { return Histogram; }}

        public bool EmitCheck()
        {
            if ((Histogram & 0x02) == 0 && TypeElement == 2340) return true;
            return false;
        }

        public int FormValues { get { return TypeElement; } }

        public bool RealInput {[System.Diagnostics.DebuggerStepThrough]get { return ((Histogram & 0x01) != 0); }}

        /// <summary>
        /// Replaces bits 8 to 10 with the low 3 bits of the argument: 5 stores 0x500 and PullAll
        /// then returns 5, while 9 stores 1.
        /// </summary>
        internal void StartManually(int BaseMarkTask) { Histogram = (Histogram & ~0x700) | (((BaseMarkTask & 0x7)) << 8); }

        internal int PullAll() {return (((NameSuffix >> 8)) & 0x7); }

        internal void SetPassword(int IsApproved, int Rollovers, bool UnsavedValue)
        {
            // Once bit 0x02 is set, nothing changes. Otherwise true stores Rollovers as
            // TypeElement, and false sets the bit, which blocks later calls.
            if ((NameSuffix & 0x02) == 0)
            {
                if (UnsavedValue) TypeElement = Rollovers;
                else Histogram |= 0x02;
            }
        }
    }
}
