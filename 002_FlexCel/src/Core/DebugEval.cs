/*
 * Return is one shared RoutingState instance. EsDriveInfo is a HostArg with four int fields, each
 * paired with a bool flag. A field whose flag is true stays as it is; otherwise an offset is added
 * and the sum passes through an OrderSeats helper with a StackSlot mode. Copies and shifted
 * results are rebuilt from the current fields.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// The private constructor leaves Properties as the only instance, so callers share it instead
    /// of creating their own.
    /// </summary>
    internal sealed class Return : RoutingState {
        private Return()
            : base(2)
        { }

        internal override ProxyDetector ResponseNonce { get { return ProxyDetector.RightButton; } }

        protected override bool SendMsgMessage(int FormsAuth)
        {
            return FormsAuth != 0;
        }

        internal static readonly Return Properties = new Return();
    }

    internal sealed class EsDriveInfo : HostArg
    {
        /// <summary>
        /// Each int argument goes through OrderSeats with its own flag before reaching the base:
        /// QueueLogRow and CurrentSuri through OverrideMethod, processArgs and PureXml through
        /// RunAll. The flags themselves pass on unchanged.
        /// </summary>
        internal EsDriveInfo(ProxyDetector WorkingSetSize, int QueueLogRow, int processArgs, bool AsyncObject, bool HadErrors, int CurrentSuri, int PureXml, bool PaintDrawItem, bool AsyncMethod, StackSlot CancelEventArgs)
            : base(WorkingSetSize, OrderSeats.OverrideMethod(QueueLogRow, AsyncObject, CancelEventArgs), OrderSeats.RunAll(processArgs, HadErrors, CancelEventArgs), AsyncObject, HadErrors, OrderSeats.OverrideMethod(CurrentSuri, PaintDrawItem, CancelEventArgs), OrderSeats.RunAll(PureXml, AsyncMethod, CancelEventArgs), PaintDrawItem, AsyncMethod)
        {
        }

        /// <summary>
        /// When the flag is false, the three ints are summed into FolderExists with ResizeCursorW.
        /// For example, 4, 1 and 2 give FolderExists(7, ResizeCursorW), and NullPlus is not used.
        /// </summary>
        internal override int SerializeXNode(int MatchedPct, bool newOnlyHabillitationRequired, bool NullPlus, int SendPingWorker, int _AbilWalkInPaAgentInfo05)
        {
            if (newOnlyHabillitationRequired)
                return base.SerializeXNode(MatchedPct, newOnlyHabillitationRequired, NullPlus, SendPingWorker, _AbilWalkInPaAgentInfo05);
            else
                return OrderSeats.FolderExists(MatchedPct + SendPingWorker + _AbilWalkInPaAgentInfo05, StackSlot.ResizeCursorW);
        }

        internal override int OnFocusItem(int Uri, bool CanShareMemory, bool SetExpiryDate, int NotifyPaintChange, int DataDriver)
        {
            if (CanShareMemory)
                return base.OnFocusItem(Uri, CanShareMemory, SetExpiryDate, NotifyPaintChange, DataDriver);
            else
                return OrderSeats.NewOid(Uri + NotifyPaintChange + DataDriver, StackSlot.ResizeCursorW);
        }

        internal override bool IsInt64 { get { return true; } }

        internal override void AddBinding()
        {
            if (FlushAsync()) return;

            FermionTerms = (ProxyDetector)(FermionTerms - 2);
        }

        internal override OrderSeats HasAssembly(int AuthKey, int OriginalString, StackSlot MustBeRATED)
        {
            // The byte value of ResponseNonce is lowered by eight (37 - 45), so 20 gives 12.
            int NewfrogMode = (byte)ResponseNonce + 37 - 45;
            // A flagged field is copied as is. Otherwise StateEdit and OneMillis add AuthKey
            // through FolderExists, and Jabber and ConsumerKey add OriginalString through NewOid.
            int NewEras = LpCreateParams ? StateEdit : OrderSeats.FolderExists(StateEdit + AuthKey, MustBeRATED);
            int NewParticipant = CHECKED ? Jabber : OrderSeats.NewOid(Jabber + OriginalString, MustBeRATED);
            int ObbIntHasDecided = FIsAlias ? OneMillis : OrderSeats.FolderExists(OneMillis + AuthKey, MustBeRATED);
            int ObsoletePhase = TheSettings ? ConsumerKey : OrderSeats.NewOid(ConsumerKey + OriginalString, MustBeRATED);
            return new HostArg((ProxyDetector)NewfrogMode, NewEras, NewParticipant, LpCreateParams, CHECKED, ObbIntHasDecided, ObsoletePhase, FIsAlias, TheSettings);
        }

        /// <summary>
        /// This is the in-place counterpart of HasAssembly. Only unflagged fields move, and the
        /// RunAll results are cast to short before they are stored.
        /// </summary>
        internal override void LoadAssemblies(int ResourceTableData, int NameRefekt, StackSlot NormalTurretModeLaunch)
        {
            if (!LpCreateParams)
                StateEdit = OrderSeats.OverrideMethod(StateEdit + ResourceTableData, LpCreateParams, NormalTurretModeLaunch);

            if (!CHECKED)
                Jabber = (short)OrderSeats.RunAll(Jabber + NameRefekt, CHECKED, NormalTurretModeLaunch);

            if (!FIsAlias)
                OneMillis = OrderSeats.OverrideMethod(OneMillis + ResourceTableData, FIsAlias, NormalTurretModeLaunch);

            if (!TheSettings)
                ConsumerKey = (short)OrderSeats.RunAll(ConsumerKey + NameRefekt, TheSettings, NormalTurretModeLaunch);
        }

        /// <summary>
        /// The current fields go back through the constructor, so they pass through OverrideMethod
        /// and RunAll again.
        /// </summary>
        internal override CountComparer EmitOperation()
        {
            return new EsDriveInfo(FermionTerms, StateEdit, Jabber, LpCreateParams, CHECKED, OneMillis, ConsumerKey, FIsAlias, TheSettings, StackSlot.ResizeCursorW);
        }
    }
}
