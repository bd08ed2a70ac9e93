/*
 * Keeps up to three linked FindAllCommand objects for a record whose TheMimetypes payload holds a
 * value at offset 0, one 32-bit id per link at offsets 4, 8 and 12, and two more values at 16 and
 * 20. Ids are either written at construction or, for links 0 and 1 when ModulesToExternalize is
 * set, held as pending keys until TypedCreate resolves them through the ExportOptions map.
 * CreateProfile and TypedCreate turn stored ids back into objects through PopupDefault.Plugin.
 * Interrupt and ConnectSslTo keep each object reference and its stored id in step.
 */
namespace FlexCel.XlsAdapter
{
    internal class BinderHelper : AsyncAction
    {
        /// <summary>
        /// Slots 0, 1 and 2 are exposed as CurrentSize, UseXmlEncoding and ThreadCount. Each
        /// non-null slot is meant to match the id stored at 4 + slot * 4 in the record.
        /// </summary>
        private FindAllCommand[] StartMode;

        /// <summary>
        /// Pending keys for slots 0 and 1, set only when ModulesToExternalize is true. TypedCreate
        /// looks them up and then resets both to zero, so each key is used once.
        /// </summary>
        private int Unhandled;
        private int RefKeywordRole;

        internal BinderHelper(RopeTextReader ContentType, GlowData RelocOffset, MongoMessage Queries, LinearClamped BuildResults)
            : base(ContentType, RelocOffset, Queries, BuildResults)
        {
            StartMode = new FindAllCommand[3];
        }

        internal BinderHelper(RopeTextReader ContentType, int RawRoutes, int PathName, int ImportSyntax, int InstalledApp, int BodyValue, bool ModulesToExternalize,
            GlowData RelocOffset, MongoMessage Queries, LinearClamped BuildResults)
            : base(ContentType, RelocOffset, Queries, BuildResults)
        {
            StartMode = new FindAllCommand[3];

            // The Queries property is assigned from the MongoMessage parameter of the same name.
            this.Queries = Queries.RelocCrc.BuildCtor();
            // Only positive ids are recorded, so zero or negative leaves the slot empty. Slot 2 is
            // never deferred and always goes straight into the record.
            if (RawRoutes > 0)
            {
                if (ModulesToExternalize) Unhandled = RawRoutes;
                else LogFormat(0, RawRoutes);
            }
            if (PathName > 0)
            {
                if (ModulesToExternalize) RefKeywordRole = PathName;
                else LogFormat(1, PathName);
            }
            if (ImportSyntax > 0) LogFormat(2, ImportSyntax);
            if (InstalledApp > 0) DateTimeN = InstalledApp;
            if (BodyValue > 0) CursorID = BodyValue;

            ProtectThunk = Level3;
        }


        protected override MvxBindingMode Interrupt(int Extra1, int Extra2, MongoMessage Queries, GlowData RelocOffset, CreateBug AdaptationCheckDone)
        {
            BinderHelper Result = (BinderHelper)base.Interrupt(Extra1, Extra2, Queries, RelocOffset, AdaptationCheckDone);

            // A new array keeps the copy's slots separate from this instance's array.
            Result.StartMode = new FindAllCommand[3];

            for (int i = 0; i < 3; i++)
            {
                FindAllCommand Cmd = StartMode[i];
                if (Cmd != null)
                {
                    // Each slot is rebuilt for the target through BuildAllRoutes. If that gives
                    // null, the copy's id is set to zero so that its record and slot agree.
                    Result.StartMode[i] = (FindAllCommand)Cmd.BuildAllRoutes(AdaptationCheckDone.JobName);
                    FindAllCommand FindAllCommand = Result.StartMode[i];
                    if (FindAllCommand != null) Result.LogFormat(i, FindAllCommand.ToPath);
                    else Result.LogFormat(i, 0);
                }
            }

            Result.Queries = Queries.RelocCrc.BuildCtor();
            return Result;
        }

        /// <summary>
        /// The record holds unsigned 32-bit values, which are exposed as long so that they never
        /// read as negative.
        /// </summary>
        internal long Queries { get => FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 0); set => FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 0, value); }

        /// <summary>
        /// Gets the id for slot CtorParams. For slot 2 it reads offset 4 + 2 * 4 = 12.
        /// </summary>
        internal long ConstructedBy(int CtorParams) => FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 4 + CtorParams * sizeof(int));

        internal void LogFormat(int AnimationPropertiesNames, long ShowVersion) => FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 4 + AnimationPropertiesNames * sizeof(int), ShowVersion);

        internal long DateTimeN { get => FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 16); set => FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 16, value); }

        internal long CursorID { get => FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 20); set => FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 20, value); }

        #region overrides
        internal override bool ConnectSslTo(FindAllCommand IsStatic)
        {
            // Clears every slot that points at IsStatic, not just the first one. Returns true only
            // when slot 2 is left empty.
            for (int i = 0; i < 3; i++)
                if (StartMode[i] == IsStatic)
                {
                    StartMode[i] = null;
                    LogFormat(i, 0);
                }
            return StartMode[2] == null;
        }

        internal override void CreateProfile()
        {
            // Nothing is resolved unless the owner and both of its lookups exist. In that case the
            // slots stay as they were.
            if (PopupDefault == null || PopupDefault.RelocCrc == null || PopupDefault.Plugin == null) return;

            PopupDefault.RelocCrc.AllText(Queries);
            for (int i = 0; i < 3; i++)
            {
                int IsReachable;
                // TestGuid maps the stored id to an index in Plugin. If it fails, the slot becomes
                // null.
                if (PopupDefault.Plugin.TestGuid(ConstructedBy(i), out IsReachable)) StartMode[i] = PopupDefault.Plugin[IsReachable];
                else StartMode[i] = null;
            }
        }

        internal override void TypedCreate(ExitKind ExportOptions)
        {
            if (PopupDefault == null || PopupDefault.RelocCrc == null || PopupDefault.Plugin == null) return;

            PopupDefault.RelocCrc.AllText(Queries);

            LinearClamped Project2;
            // A missing key, or an Unhandled of zero, empties slot 0. If the key is found but its
            // value yields no FindAllCommand, slot 0 keeps its old value.
            if (Unhandled > 0 && ExportOptions.TryGetValue(Unhandled, out Project2))
            {
                FindAllCommand FindAllCommand = Project2.StatusMessage5<FindAllCommand>();
                if(FindAllCommand != null)
                {
                    StartMode[0] = FindAllCommand;
                    LogFormat(0, FindAllCommand.ToPath);
                }
            }
            else StartMode[0] = null;
            // Clearing the key keeps a later TypedCreate from resolving it again.
            Unhandled = 0;

            if (RefKeywordRole > 0 && ExportOptions.TryGetValue(RefKeywordRole, out Project2))
            {
                FindAllCommand FindAllCommand = Project2.StatusMessage5<FindAllCommand>();
                if(FindAllCommand != null)
                {
                    StartMode[1] = FindAllCommand;
                    LogFormat(1, FindAllCommand.ToPath);
                }
            }
            else StartMode[1] = null;
            RefKeywordRole = 0;

            // Slot 2 is never deferred, so it is resolved from its stored id in the same way as in
            // CreateProfile.
            for (int i = 2; i < 3; i++)
            {
                int IsReachable;
                if (PopupDefault.Plugin.TestGuid(ConstructedBy(i), out IsReachable)) StartMode[i] = PopupDefault.Plugin[IsReachable];
                else StartMode[i] = null;
            }

        }

        internal override void ReadBig(int NewPaths, int Graph, CreateBug DataTypes)
        {
            FindAllCommand FindAllCommand = StartMode[2];
            if (FindAllCommand != null)
            {
                // A port is added only when slot 2 still resolves under DataTypes.JobName.
                if (FindAllCommand.BuildAllRoutes(DataTypes.JobName) != null && PopupDefault.RelocCrc != null)
                    PopupDefault.RelocCrc.GroupKeyword.IgnoreProperty(MvxBindingMode.GetPort(this, NewPaths, Graph, PopupDefault, CSByte, DataTypes));
            }
        }

        internal FindAllCommand CurrentSize => StartMode[0];

        internal FindAllCommand UseXmlEncoding => StartMode[1];
        internal FindAllCommand ThreadCount => StartMode[2];
        #endregion
    }
}
