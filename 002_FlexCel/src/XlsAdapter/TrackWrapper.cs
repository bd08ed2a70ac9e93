/*
 * Adds three ints to an EntityDTO. Bit 1 (value 2) of ArgListAccess decides whether EncMap can
 * still change, and bits 8–10 hold a 3-bit field. Equality compares the three ints, and MergeEnd
 * copies through the constructor.
 */
namespace FlexCel.XlsAdapter
{
    internal class TrackWrapper : EntityDTO
    {
        internal int EncMap;
        internal int ItemsSource;
        internal int ArgListAccess;
        public TrackWrapper()
            : base(0, 0)
        {
        }

        public TrackWrapper(int Configurates, int PreRequest, int CaseLabels, int IsMain, int IsOnce, bool GroupType)
            : base(Configurates, PreRequest)
        {
            EncMap = CaseLabels;
            ItemsSource = IsMain;
            ArgListAccess = IsOnce;

            // A false GroupType sets bit 1, which makes ParseCode return false and StartStopwatch
            // do nothing.
            if (!GroupType) ArgListAccess |= 2;
        }

        public int Warning
        {
            get { return ArgListAccess; }
        }

        public bool ParseCode()
        {
            if ((ArgListAccess & 2) == 0)
            {
                if (EncMap == 2340)
                    return true;
            }
            return false;
        }

        public int QuitMenuItem
        {
            get { return EncMap; }
        }

        public bool PushedToken
        {
            get { return (ArgListAccess & 1) != 0; }
        }

        internal void CreateRegex(int ProxyUri)
        {
            // Clears bits 8–10 and stores the low three bits of ProxyUri there; for example,
            // ProxyUri 13 (binary 1101) stores 5 as 0x500.
            ArgListAccess = (ArgListAccess & (~0x700)) | ((ProxyUri & 0x7) << 8);
        }

        internal int FinishFetcher()
        {
            return (Warning >> 8) & 7;
        }

        public override bool TypeForward3(EntityDTO EscChar)
        {
            TrackWrapper Rec = EscChar as TrackWrapper;
            if (Rec == null)
                return false;
            return EncMap == Rec.QuitMenuItem && ItemsSource == Rec.ItemsSource && ArgListAccess == Rec.ArgListAccess;
        }

        internal void StartStopwatch(int DataTypeId, int CommitStampEnd, bool EffectiveName)
        {
            if ((Warning & 2) == 0)
            {
                // While bit 1 is clear, a false EffectiveName sets it, and a true one replaces
                // EncMap.
                if (!EffectiveName) ArgListAccess |= 2;
                else EncMap = CommitStampEnd;
            }
        }

        public override EntityDTO MergeEnd()
        {
            // Passing true keeps Warning exactly as it is, since the constructor adds bit 1 only
            // when GroupType is false.
            return new TrackWrapper(Interval, MsgAddEvent, QuitMenuItem, ItemsSource, Warning, true);
        }
    }
}
