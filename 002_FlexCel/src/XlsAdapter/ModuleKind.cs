/*
 * Holds three integers on top of the base pair and uses ChannelTypeTcp as a bit field. Bit 0 is
 * read by SpaRoom7, and bits 8-10 hold a three-bit number. Once bit 1 is set, IsRedirectable
 * changes nothing and CreateNewType returns false.
 */
namespace FlexCel.XlsAdapter
{
    internal class ModuleKind: InkSketchData
    {
        internal int MinErrDist;
        internal int DllImport;
        internal int ChannelTypeTcp;

        public ModuleKind(): base(0,0) {}

        //The ShowToDoList parameter must be explicit. There are other signatures that will be equal except for this bool..
        public ModuleKind(int ReservationId, int KeepRule, int InvalidXri, int DisabledMode, int IsEmptyTag, bool ShowToDoList): base(ReservationId, KeepRule)
        {
            MinErrDist = InvalidXri;
            DllImport = DisabledMode;
            ChannelTypeTcp = IsEmptyTag;
            // A false flag sets bit 1, while a true one keeps IsEmptyTag's bits as given.
            if (!ShowToDoList) ChannelTypeTcp |= 2;
        }

        public int ExtentCount => ChannelTypeTcp;

        public bool CreateNewType()
        {
            // True only while bit 1 is clear and MinErrDist is exactly 2340.
            return (ChannelTypeTcp & 2) == 0 && MinErrDist == 2340;
        }

        public int IsZeroInteger => MinErrDist;

        public bool SpaRoom7 => (ChannelTypeTcp & 1) != 0;

        internal void MinPowers(int ResizeWithGrip)
        {
            // Clears bits 8-10 and writes the argument's low three bits there; for example, 0x703
            // with 10 gives 10&7=2, so the result is 0x203.
            ChannelTypeTcp = ChannelTypeTcp & ~0x700 | (ResizeWithGrip & 7) << 8;
        }

        internal int AddAttachment()
        {
            return (ExtentCount >> 8) & 7;
        }

        public override bool BindModel(InkSketchData RequiredInput)
        {
            // Null or another type gives false, and the base fields are not compared.
            if (!(RequiredInput as ModuleKind is { } Right)) return false;
            return MinErrDist == Right.IsZeroInteger && DllImport == Right.DllImport && ChannelTypeTcp == Right.ChannelTypeTcp;
        }

        internal void IsRedirectable(int HasNamed, int Version1, bool LogsDir)
        {
            // With bit 1 clear, a false LogsDir sets it, while a true one replaces MinErrDist
            // instead.
            if ((ExtentCount & 2) == 0)
            {
                if (!LogsDir)
                    ChannelTypeTcp |= 2;
                else
                    MinErrDist = Version1;
            }
        }

        public override InkSketchData GetColors()
        {
            // Passing true copies the flags unchanged, because the constructor then adds no bit.
            return new ModuleKind(HorizJoins,AnyCPU, IsZeroInteger, DllImport,ExtentCount, true);
        }
    }
}
