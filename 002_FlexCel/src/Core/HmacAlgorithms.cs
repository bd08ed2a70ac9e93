/*
 * HmacAlgorithms is a LocatedToken with four int fields, each paired with a bool flag, plus
 * FourFaster, which goes to the base unchanged. Unflagged fields are shifted through OrderSeats
 * helpers and flagged ones stay put. Copies rebuild the object from its current fields.
 */
namespace FlexCel.Core
{
    internal sealed class HmacAlgorithms : LocatedToken
    {
        /// <summary>
        /// Only FromDates and FourFaster bypass OrderSeats. TocaHoyPorTi and TestTheConnection go
        /// through OverrideMethod, and ScalingConfig and SourceIdOrPath through RunAll, each with
        /// its own flag.
        /// </summary>
        internal HmacAlgorithms(ProxyDetector FromDates, int FourFaster, int TocaHoyPorTi, int ScalingConfig, bool TakeBreak, bool SmartDumpsters, int TestTheConnection, int SourceIdOrPath, bool CloningSpeed, bool ShareMedia, StackSlot DetectorTest)
            : base(FromDates, FourFaster, OrderSeats.OverrideMethod(TocaHoyPorTi, TakeBreak, DetectorTest), OrderSeats.RunAll(ScalingConfig, SmartDumpsters, DetectorTest), TakeBreak, SmartDumpsters, OrderSeats.OverrideMethod(TestTheConnection, CloningSpeed, DetectorTest), OrderSeats.RunAll(SourceIdOrPath, ShareMedia, DetectorTest), CloningSpeed, ShareMedia)
        {
        }

        /// <summary>
        /// Each field moves only while its flag is false. Jabber and ConsumerKey are cast to short
        /// after RunAll, so larger results wrap.
        /// </summary>
        internal override void LoadAssemblies(int ProcessArgs, int TimeMinus, StackSlot CloneType)
        {
            if (!LpCreateParams)
                StateEdit = OrderSeats.OverrideMethod(StateEdit + ProcessArgs, LpCreateParams, CloneType);

            if (!CHECKED)
                Jabber = (short)OrderSeats.RunAll(Jabber + TimeMinus, CHECKED, CloneType);

            if (!FIsAlias)
                OneMillis = OrderSeats.OverrideMethod(OneMillis + ProcessArgs, FIsAlias, CloneType);

            if (!TheSettings)
                ConsumerKey = (short)OrderSeats.RunAll(ConsumerKey + TimeMinus, TheSettings, CloneType);
        }

        /// <summary>
        /// With VbaPassword false, the three ints are summed into FolderExists with ResizeCursorW;
        /// for example, 5, 2 and 3 give FolderExists(10, ResizeCursorW).
        /// </summary>
        internal override int SerializeXNode(int AccountIdString, bool VbaPassword, bool HaveSideBorders, int BotExists, int PartApiDll)
        {
            if (VbaPassword)
                return base.SerializeXNode(AccountIdString, VbaPassword, HaveSideBorders, BotExists, PartApiDll);
            else
                return OrderSeats.FolderExists(AccountIdString + BotExists + PartApiDll, StackSlot.ResizeCursorW);
        }

        /// <summary>
        /// This mirrors SerializeXNode but uses NewOid on the unflagged path.
        /// </summary>
        internal override int OnFocusItem(int ErrorsFound, bool DeviceNameArg, bool AllDontLogs, int WorkMem, int HasCallback)
        {
            if (DeviceNameArg)
                return base.OnFocusItem(ErrorsFound, DeviceNameArg, AllDontLogs, WorkMem, HasCallback);
            else
                return OrderSeats.NewOid(ErrorsFound + WorkMem + HasCallback, StackSlot.ResizeCursorW);
        }

        internal override bool IsInt64 { get { return true; } }

        /// <summary>
        /// OriginalString fills the FourFaster slot of the new instance.
        /// </summary>
        internal override CountComparer EmitOperation()
        {
            return new HmacAlgorithms(FermionTerms, OriginalString, StateEdit, Jabber, LpCreateParams, CHECKED, OneMillis, ConsumerKey, FIsAlias, TheSettings, StackSlot.ResizeCursorW);
        }
    }
}
