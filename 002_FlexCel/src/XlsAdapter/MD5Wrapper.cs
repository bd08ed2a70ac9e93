/*
 * Carries two ints and a flag word, CallVirt, beside the base values. Bit 0 is read by
 * MetaReadRole. Bit 1 stops UsingJobData from changing IsChecked and makes ValidateUrl false. Bits
 * 8 to 10 hold a 3-bit number.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class MD5Wrapper: StubNode
    {
        internal int IsChecked;
        internal int AvailWorkers;
        internal int CallVirt;

        public MD5Wrapper()
            :base(0, 0)
        {
        }

        public MD5Wrapper(int SuggestedState, int DirectlyToMe, int IconForeground, int Synthesized, int ExpectedType, bool ControlWorkQ)
            :base(SuggestedState, DirectlyToMe)
        {
            IsChecked = IconForeground;
            AvailWorkers = Synthesized;
            CallVirt = ExpectedType;
            // Nothing in this class clears bit 1 once it is set.
            if (!ControlWorkQ) CallVirt |= 2;
        }

        public int IsUnicodeClass
        {
            get { return CallVirt; }
        }

        public bool ValidateUrl()
        {
            if ((CallVirt & 2) == 0) return (IsChecked == 2340);
            return false;
        }

        public int ModifierType
        {
            get { return IsChecked; }
        }

        public bool MetaReadRole
        {
            get { return ((CallVirt & 1) != 0) ; }
        }

        internal void IsSymbolFont(int TravelTime)
        {
            // Every other bit is kept. For example, CallVirt 0x0503 with TravelTime 9 keeps 9 & 7
            // = 1 and becomes 0x0103.
            CallVirt = (CallVirt & ~0x700) | ((TravelTime & 0x7) << 8);
        }

        internal int VerifyProtocol()
        {
            return (IsUnicodeClass & 0x700) >>8;
        }

        public override bool SetMainQueue(StubNode SelectedThread)
        {
            MD5Wrapper Dr = SelectedThread as MD5Wrapper;
            if (Dr == null) return false;
            // Only the three fields are compared; the base constructor values are not.
            return (IsChecked == Dr.ModifierType &&
                AvailWorkers == Dr.AvailWorkers &&
                CallVirt == Dr.CallVirt);
        }

        internal void UsingJobData(int FieldsToSend, int NewRangeStop, bool IntroSent)
        {
            if ((IsUnicodeClass & 2) == 0)
            {
                if (IntroSent) IsChecked = NewRangeStop;
                else CallVirt |= 2;
            }

        }

        public override StubNode CountFrom()
        {
            // Passing true keeps CallVirt exactly as it is, because bit 1 is already carried in
            // IsUnicodeClass.
            return new MD5Wrapper(TheInner, Resource, ModifierType, AvailWorkers, IsUnicodeClass, true);
        }


    }
}
