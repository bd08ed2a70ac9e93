/*
 * Represents a record that adds two optional formula parts, Shield and GlobalMsgId, and a
 * ModuleKind to the parts DummyLogger already holds (FieldValue, InsertionPoint, OutputPolicy).
 * IsFatRange sums the sizes of the parts, and OnSizeMotion writes those same parts in order.
 * Before writing, OnSizeMotion calls GetAssemblies, which stores the combined length of the
 * formula parts and OutputPolicy in the first two bytes of FieldValue. That stored length
 * therefore stays correct after RebuildTree, CreateResult or ToUInt16 swap in new token lists.
 * Each range, rename and cleanup hook runs the base step first and then the matching
 * TTableTotalsFunction step on both extra formulas.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class AttrRegRel: DummyLogger
    {
        /// <summary>
        /// Optional formula; null means the part is absent. Every member below checks it for null
        /// before using it, and RemoveByName and RebuildTree are its accessor and setter.
        /// </summary>
        private readonly FixedField Shield;
        /// <summary>
        /// Second optional formula, handled like Shield. AppDotNLogTest and CreateResult are its
        /// accessor and setter, and LogEventTypes reads it.
        /// </summary>
        private readonly FixedField GlobalMsgId;

        /// <summary>
        /// May be null. DeleteMin then passes null on to the new instance, and AddProperties
        /// returns the stored value as is.
        /// </summary>
        private readonly FlexCel.Core.ModuleKind DummyThis;

        public bool FavoriteCheese
        {
            get
            {
                // True only when InsertionPoint's token list has SourceLevel 1 and its first token
                // is a DenialReason or a NullAstType. LogEventTypes uses this to take its result
                // from InsertionPoint instead of GlobalMsgId.
                return (InsertionPoint != null && InsertionPoint.ProxyUrl != null && InsertionPoint.ProxyUrl.SourceLevel == 1 
                    && (InsertionPoint.ProxyUrl.SetEntryPoint(0) is DenialReason || InsertionPoint.ProxyUrl.SetEntryPoint(0) is NullAstType));
            }
        }
        public AttrRegRel(CustomNonce LayoutNames, FixedField InitString, FixedField SuggestedState, FixedField PaddingBottom, byte[] ProductName, byte[] TimeFormatDay, FlexCel.Core.ModuleKind CallLocation) : base(LayoutNames, InitString, ProductName, TimeFormatDay)
        {
            Shield = SuggestedState;
            GlobalMsgId = PaddingBottom;
            DummyThis = CallLocation;
        }

        internal FlexCel.Core.ModuleKind AddProperties() { return DummyThis; }

        internal override void OnSizeMotion(RenderStatus ModelResult, BsonInfo Tenant, int DebuggerCore)
        {
            // The checked cast throws OverflowException when YammerUserCode is outside 0–65535,
            // instead of writing a truncated value.
            ModelResult.CalcChunkNum(checked((ushort)YammerUserCode));

            // This must run before FieldValue is written, so that the length stored at the start
            // of FieldValue matches the current sizes of all parts.
            GetAssemblies(DebuggerCore);            

            //The name goes first. If the name is larger than 255 chars, the collect is a formula, but this is an odd case, and we better let the collect object generate the exception.
            if (FieldValue != null) ModelResult.ExceptionTest1(FieldValue, FieldValue.Length); //This is the name    

            InsertionPoint.ResolveSubs(ModelResult, Tenant); //This writes grbit too.

            if (OutputPolicy != null) ModelResult.ExceptionTest1(OutputPolicy, OutputPolicy.Length);

            // Shield and GlobalMsgId are written last and only when present. IsFatRange adds their
            // sizes under the same conditions, so both methods must change together.
            if (Shield != null) Shield.ResolveSubs(ModelResult, Tenant);
            if (GlobalMsgId != null) GlobalMsgId.ResolveSubs(ModelResult, Tenant);
        }
       
        internal override int IsFatRange()
        {
            int NameLength = FieldValue == null ? 0 : FieldValue.Length;
            int MenuLength = OutputPolicy == null ? 0 : OutputPolicy.Length;

            // Checked sum of a fixed 2 plus every part written by OnSizeMotion. For example,
            // FieldValue of 2 bytes, OutputPolicy of 12, InsertionPoint of 10 and Shield of 5 with
            // no GlobalMsgId gives 2+2+12+10+5 = 31.
            int Ret = checked(2 + NameLength + MenuLength + InsertionPoint.SetNextNode());
            if (Shield != null) Ret = checked(Ret + Shield.SetNextNode());
            if (GlobalMsgId != null) Ret = checked(Ret + GlobalMsgId.SetNextNode());

            return Ret;
        }


        internal override ModelDto3 OnStartAsync()
        {
            var NewShield = Shield == null ? null : Shield.AppendTypeName();
            var NewGlobalMsgId = GlobalMsgId == null ? null : GlobalMsgId.AppendTypeName();
            // Builds the new instance from AppendTypeName results for each formula and
            // ReadNonFlushed results for both byte arrays. Absent parts stay null, but
            // InsertionPoint is used without a null check.
            return new AttrRegRel(YammerUserCode, InsertionPoint.AppendTypeName(), NewShield, NewGlobalMsgId, ModelDto3.ReadNonFlushed(FieldValue), ModelDto3.ReadNonFlushed(OutputPolicy), DeleteMin());
        }

        private FlexCel.Core.ModuleKind DeleteMin()
        {
            if (DummyThis == null) return null;
            return DummyThis.MakeType();
        }

        internal override bool CreateFSM()
        {
            // Short-circuits: true as soon as the base or either present formula reports true
            // through CollectMethods, checked in the order base, Shield, GlobalMsgId.
            if (base.CreateFSM()) return true;
            if (Shield != null && TTableTotalsFunction.CollectMethods(Shield.ProxyUrl, false)) return true;
            if (GlobalMsgId != null && TTableTotalsFunction.CollectMethods(GlobalMsgId.ProxyUrl, false)) return true;

            return false;
        }

        internal override void KeySet(int StartOver, int RouteName, HorzJoinRec EmptyMember)
        {
            base.KeySet(StartOver, RouteName, EmptyMember);

            // KeySet passes the empty range (0,0,-1,-1) with StartOver and RouteName in the later
            // slots. TestIsKeyword passes its range with the counts in the earlier slots and zeros
            // after. The argument positions differ on purpose and must be kept.
            if (Shield != null) TTableTotalsFunction.HashStream(Shield.ProxyUrl, new TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, StartOver, RouteName, EmptyMember, true, null);
            if (GlobalMsgId != null) TTableTotalsFunction.HashStream(GlobalMsgId.ProxyUrl, new TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, StartOver, RouteName, EmptyMember, true, null);
        }

        internal override void TestIsKeyword(TXlsCellRange MappedType, int Threads, int RotateCW, HorzJoinRec IsWrapper)
        {
            base.TestIsKeyword(MappedType, Threads, RotateCW, IsWrapper);

            if (Shield != null) TTableTotalsFunction.HashStream(Shield.ProxyUrl, MappedType, -1, -1, Threads, RotateCW, 0, 0, IsWrapper, true, null);
            if (GlobalMsgId != null) TTableTotalsFunction.HashStream(GlobalMsgId.ProxyUrl, MappedType, -1, -1, Threads, RotateCW, 0, 0, IsWrapper, true, null);
        }

        internal override void Destroy(TXlsCellRange ExpiresColumn, int RightMost, int OtherId, HorzJoinRec Strict)
        {
            base.Destroy(ExpiresColumn, RightMost, OtherId, Strict);

            if (Shield != null) TTableTotalsFunction.MethodTests(Shield.ProxyUrl, ExpiresColumn, -1, -1, RightMost, OtherId, Strict, null);
            if (GlobalMsgId != null) TTableTotalsFunction.MethodTests(GlobalMsgId.ProxyUrl, ExpiresColumn, -1, -1, RightMost, OtherId, Strict, null);
        }

        internal override void MapField(string Street, string GroupKeyword)
        {
            base.MapField(Street, GroupKeyword);

            if (Shield != null) Shield.ProxyUrl.PrintHashCode(Street, GroupKeyword);
            if (GlobalMsgId != null) GlobalMsgId.ProxyUrl.PrintHashCode(Street, GroupKeyword);
        }

        internal override void UpdateUserName(HorzJoinRec QueueId)
        {
            base.UpdateUserName(QueueId);

            if (Shield != null) TTableTotalsFunction.SetCulture(Shield.ProxyUrl, QueueId);
            if (GlobalMsgId != null) TTableTotalsFunction.SetCulture(GlobalMsgId.ProxyUrl, QueueId);
        }

        internal override void SetUserAgent(TrackedSegment TestDatabase)
        {
            base.SetUserAgent(TestDatabase);

            if (Shield != null) TTableTotalsFunction.AddCheckpoint(Shield.ProxyUrl, TestDatabase);
            if (GlobalMsgId != null) TTableTotalsFunction.AddCheckpoint(GlobalMsgId.ProxyUrl, TestDatabase);
        }


        internal override TCellAddress GetTodosHtml(ExcelFile MergeLayerDown)
        {
            // Returns null when Shield is absent or its token list has SourceLevel 0. Otherwise
            // CheckObject resolves it against the given workbook.
            if (Shield == null || Shield.ProxyUrl.SourceLevel == 0) return null;
            return Shield.CheckObject(MergeLayerDown);
        }

        internal override TCellAddressRange LogEventTypes(ExcelFile AssemblyList)
        {
            // When FavoriteCheese holds, InsertionPoint wins even if GlobalMsgId is set. The null
            // test here can't fail, since FavoriteCheese already requires a non-null
            // InsertionPoint.
            if (FavoriteCheese) return (InsertionPoint == null) ? null : InsertionPoint.Expand(AssemblyList);
            if (GlobalMsgId == null || GlobalMsgId.ProxyUrl.SourceLevel == 0) return null;
            return GlobalMsgId.Expand(AssemblyList);
        }

        internal CommandScript RemoveByName()
        {
            return Shield == null ? null : Shield.ProxyUrl;
        }

        internal CommandScript AppDotNLogTest()
        {
            return GlobalMsgId == null ? null : GlobalMsgId.ProxyUrl;
        }

        internal void RebuildTree(CommandScript FontWeight)
        {
            // Does nothing when Shield is absent, so this can only replace the tokens of an
            // existing part and never creates one.
            if (Shield != null) Shield.CurrentSearch1(FontWeight);
        }

        internal void CreateResult(CommandScript RegexValidator)
        {
            if (GlobalMsgId != null) GlobalMsgId.CurrentSearch1(RegexValidator);
        }
      
        protected override void GetAssemblies(int CompleteCalled)
        {
            int ReloadOnFailure = 0;

            // Checked sums; the optional formulas add nothing when null.
            if (Shield != null) ReloadOnFailure = checked(ReloadOnFailure + Shield.SetNextNode());
            if (GlobalMsgId != null) ReloadOnFailure = checked(ReloadOnFailure + GlobalMsgId.SetNextNode());
            
            // Writes the total into the first two bytes of FieldValue. For example, InsertionPoint
            // 10, Shield 5, no GlobalMsgId and OutputPolicy 12 gives 27. The CompleteCalled
            // argument is not used here.
            MergeResult.EditColor(FieldValue, 0, checked(InsertionPoint.SetNextNode() + ReloadOnFailure + unchecked(OutputPolicy.Length)));
        }

        internal void ToUInt16(bool ReadWindow)
        {
            // A fresh token list built from BadJob2.TestUseSsl<IsTypeFunction>(). ReadWindow picks
            // GlobalMsgId (true) or Shield (false), and the chosen part must already exist.
            CommandScript DummyEventDispatcher = new CommandScript(BadJob2.TestUseSsl<IsTypeFunction>());

            if (ReadWindow)
                CreateResult(DummyEventDispatcher);
            else
                RebuildTree(DummyEventDispatcher);
        }

        internal static  ModelDto3 BuildNotQuery(string ConnectTimeout, FlexCel.Core.ModuleKind HasNestedTypes, FixedField AsBsonMaxKey, FixedField IsCool)
        {
            byte[] DisplayResult = null;

            if (!string.IsNullOrEmpty(ConnectTimeout))
            {
                MemberProps AddFont = new MemberProps(ArrayQuantity.WelcomeMessage, ConnectTimeout, null, false);
                // The encoded size must fit in the single byte written at index 1, hence the
                // ErrInternal above 255.
                int Dimensions = AddFont.IsReplica();
                if (Dimensions > 255) XlsMessages.ThrowException(XlsErr.ErrInternal);

                // Three header bytes plus the text, rounded up to even. For example, Dimensions 4
                // gives 7, which becomes 8 with one trailing zero byte.
                int CurOffset = checked(3 + Dimensions);
                if ((CurOffset % 2) != 0) CurOffset = checked(CurOffset + 1); //Must Align 2 bytes
                DisplayResult = new byte[CurOffset];

                // The encoded text starts at offset 3. Byte 2 stays 0 from array creation, and
                // bytes 0 and 1 are set after the text.
                AddFont.WarnException(DisplayResult, 3, false);

                DisplayResult[0] = 0x3;
                DisplayResult[1] = checked((byte)Dimensions);
            }

            // DisplayResult is still null here when ConnectTimeout was null or empty.
            FixedField NewStartOffset = new FixedField(new CommandScript(new SspiHandle(0, 0)), DisplayResult);

            byte[] NewestVolume = new byte[12];     // Do not change. As far as I know, all names have this.


            byte[] Ret = new byte[2];
            // Header holding the formula size plus the 12-byte block. GetAssemblies recomputes it
            // on write to include AsBsonMaxKey and IsCool.
            MergeResult.EditColor(Ret, 0, checked(NewStartOffset.SetNextNode() + unchecked(NewestVolume.Length)));

            return new AttrRegRel(CustomNonce.ReturnValue,
                NewStartOffset, 
                AsBsonMaxKey,
                IsCool,
                Ret, NewestVolume, HasNestedTypes);
        }
  
        internal static  ModelDto3 Piratize(FixedField StartTag)
        {
            // Same construction as BuildNotQuery but with a supplied formula, a byte array from
            // BadJob2.TestUseSsl<byte>(), and no Shield, GlobalMsgId or ModuleKind.
            byte[] NewDev = BadJob2.TestUseSsl<byte>();
            byte[] Ret = new byte[2];
            MergeResult.EditColor(Ret, 0, checked(StartTag.SetNextNode() + unchecked(NewDev.Length)));

            return new AttrRegRel(
                CustomNonce.ReturnValue,
                StartTag,
                null,
                null,
                Ret, NewDev, null);
        }
	}
}
