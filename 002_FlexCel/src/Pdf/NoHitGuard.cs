/*
 * Connects matched rules to nested rules. ArrayIndexCast walks a list of BsonTrieNode links, each
 * naming a Language entry by Offset, and runs that entry's LeafQuad rules one level deeper. RedVal
 * chooses MongoOp candidates by the value at position 0, and KeyValueId matches sequences of
 * ByteCode tests. Once either matches, it hands its link list to ToCookie or BeforeRender.
 * ParseContext adds stored deltas to a record, and SavedOrigin derives the record at position 0
 * from two points.
 */
using System;
using System.Runtime;

namespace FlexCel.Pdf
{
    internal class ArrayIndexCast: CompoundAssign
    {
        protected void ToCookie(BsonTrieNode[] ExceptionRef, JsonSchemaNode NumberOfHits, ArrayAccess Members, int Favorited, int AccessCode, RecurExpr NamespaceURI)
        {
            // Each nested call passes Favorited + 1, so a chain of rules that keeps matching stops
            // with ErrTooManyNestedObjects once the depth passes 100.
            if (Favorited > LeafQuad.TokenSecret) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);

            for (int i = 0; i < ExceptionRef.Length; i++)
            {
                BsonTrieNode num = ExceptionRef[i];
                // Links whose Offset lies beyond the table are passed by without error.
                if (num.Offset < Members.SelectKeyword) 
                {
                    Language S = Members[num.Offset];
                    for (int j = 0; j < S.HasDefault.Length; j++)
                    {
                        LeafQuad q = S.HasDefault[j];
                        // Null slots are skipped, and the first rule that reports a match ends the
                        // search for this link. The entry's Unescaped value is passed as the
                        // pass-over mask.
                        if (q != null && q.SetIsRequired(NumberOfHits, Members, Favorited + 1, NamespaceURI, S.Unescaped)) break;
                    }
                }
            }
        }

        protected void BeforeRender(BsonTrieNode[] VirtualMember, JsonSchemaNode LanguageParser, ArrayAccess WriteRole, int RegisterText, int AnyElement, int[] ReadWindow, int AutoSort, RecurExpr CanRemove)
        {
            if (RegisterText > LeafQuad.TokenSecret) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);

            for (int i = 0; i < VirtualMember.Length; i++)
            {
                BsonTrieNode num = VirtualMember[i];
                if (num.Offset < WriteRole.SelectKeyword) 
                {
                    Language S = WriteRole[num.Offset];
                    for (int j = 0; j < S.HasDefault.Length; j++)
                    {
                        LeafQuad q = S.HasDefault[j];
                        if (q != null && q.StaticCall(LanguageParser, WriteRole, RegisterText + 1, ReadWindow, AutoSort, CanRemove, S.Unescaped)) break;
                    }
                }
            }

            // Runs after every link has been processed, using the span reported by the caller's
            // match.
            LanguageParser.VerifyErrorUri(AnyElement);
        }
    }

    /// <summary>
    /// Rule that selects a row of MongoOp candidates and runs the Service links of the first one
    /// that matches. When InComment is set, WhereWritten, SeatType and WithSuffix remap values of
    /// the preceding, main and following sequences.
    /// </summary>
    internal class RedVal: ArrayIndexCast
    {
        private TypeManager WhereWritten;

        private TypeManager SeatType;
        private TypeManager WithSuffix;

        private bool InComment;

        private MongoOp[][] ShiftRightRole;
        public RedVal(bool Levels)
        {
            InComment = Levels;
        }

        internal void GetChunkBytes(TypeManager CastTypeToken)
        {
            WhereWritten = CastTypeToken;
        }

        internal void ParsePredicate(TypeManager RequestBody)
        {
            SeatType = RequestBody;
        }
        internal void SetEnv(TypeManager IsWrapper)
        {
            WithSuffix = IsWrapper;
        }

        /// <summary>
        /// Modify sizes the rows, ValidateXml sizes one row and LogFormat fills one slot; they must
        /// be called in that order.
        /// </summary>
        internal void Modify(int IsBsonMaxKey)
        {
            ShiftRightRole = new MongoOp[IsBsonMaxKey][];
        }

        internal void ValidateXml(int UserFlags, int ProvenancePath)
        {
            ShiftRightRole[UserFlags] = new MongoOp[ProvenancePath];
        }


        /// <summary>
        /// IsGuid becomes the preceding sequence, TextConvert the main one and LookAhead the
        /// following one. A null IsGuid or LookAhead means that sequence is not checked.
        /// </summary>
        internal void LogFormat(int SetIndex, int Entities, ushort[] IsGuid, ushort[] TextConvert, ushort[] LookAhead, BsonTrieNode[] VaryByType)
        {
            ShiftRightRole[SetIndex][Entities] = new MongoOp();
            ShiftRightRole[SetIndex][Entities].Stacktrace = IsGuid;
            ShiftRightRole[SetIndex][Entities].DoRTBootstrap = TextConvert;
            ShiftRightRole[SetIndex][Entities].TypeName = LookAhead;
            ShiftRightRole[SetIndex][Entities].Service = VaryByType;
        }

        public override bool SetIsRequired(JsonSchemaNode OutlineWidth, ArrayAccess JobGroup, int NewPassword, RecurExpr RootPath, ushort AfterRequest)
        {
            int Memory;
            if (!ConstantAnswer(OutlineWidth, out Memory)) return false;

            MongoOp[] order = ShiftRightRole[Memory];
            for (int i = 0; i < order.Length; i++)
            {
                int Disallow;
                // Matching starts at position 1, since the value at position 0 selected the row.
                if (order[i].MakeRequest(OutlineWidth, 1, WhereWritten, SeatType, WithSuffix, InComment, RootPath, AfterRequest, out Disallow))
                {
                    ToCookie(order[i].Service, OutlineWidth, JobGroup, NewPassword, Disallow, RootPath);
                    return true;
                }
            }
            return false;
        }

        public override bool StaticCall(JsonSchemaNode IsSslRequired, ArrayAccess HeaderFontSize, int AsBoolean, int[] HasStrongName, int PipelineHooks, RecurExpr FavoriteSites, ushort TokenPosition)
        {
            int Memory;
            if (!ConstantAnswer(IsSslRequired, out Memory)) return false;

            MongoOp[] order = ShiftRightRole[Memory];
            for (int i = 0; i < order.Length; i++)
            {
                int Disallow;
                if (order[i].MakeRequest(IsSslRequired, 1, WhereWritten, SeatType, WithSuffix, InComment, FavoriteSites, TokenPosition, out Disallow))
                {
                    // Unlike SetIsRequired, this passes the span Disallow on to BeforeRender,
                    // which hands it to VerifyErrorUri after running the links.
                    BeforeRender(order[i].Service, IsSslRequired, HeaderFontSize, AsBoolean, Disallow, HasStrongName, PipelineHooks, FavoriteSites);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ChangedSubject must accept the value at position 0. When SeatType is set, the row comes
        /// from SeatType's mapping of that value instead of ChangedSubject's index; an accepted
        /// value that SeatType maps to 3 selects row 3 whatever index ChangedSubject gave.
        /// </summary>
        private bool ConstantAnswer(JsonSchemaNode IsPrivate, out int FirstExtent)
        {
            FirstExtent = ChangedSubject.ReadForward(IsPrivate.RedirectToUrl(0));
            if (FirstExtent < 0) return false;
            if (SeatType != null)
            {
                FirstExtent = SeatType.RefreshHandler(IsPrivate.RedirectToUrl(0));
            }
            // A value mapped by SeatType is a ushort and is never negative, so only the upper
            // bound can reject it.
            if (FirstExtent < 0 || FirstExtent >= ShiftRightRole.Length) return false;
            return true;
        }


    }

    /// <summary>
    /// Rule whose sequences are ByteCode tests rather than fixed values: each value must be
    /// accepted by the test at its place. AddressDetails is required and must be sized by
    /// ApplyConneg. VALUETYPE and ReadBytes are optional and are skipped while null.
    /// </summary>
    internal class KeyValueId: ArrayIndexCast
    {
        private ByteCode[] VALUETYPE;
        private ByteCode[] AddressDetails;
        private ByteCode[] ReadBytes;

        private BsonTrieNode[] Rectangular;

        internal void ReadGuid(int EndColumn)
        {
            VALUETYPE = new ByteCode[EndColumn];
        }

        internal void ApplyConneg(int SslSettings)
        {
            AddressDetails = new ByteCode[SslSettings];
        }

        internal void VisitConstant(int IsValidCss)
        {
            ReadBytes = new ByteCode[IsValidCss];
        }

        internal void AsQueryable(int WriterSettings, ByteCode LabelToken)
        {
            VALUETYPE[WriterSettings] = LabelToken;
        }

        internal void TestAdd(int LineEnding, ByteCode IsBsonDateTime)
        {
            AddressDetails[LineEnding] = IsBsonDateTime;
        }

        internal void ToNullableType(int LightColor, ByteCode InToken)
        {
            ReadBytes[LightColor] = InToken;
        }

        internal void AssertCorrect(int UpdateMillis)
        {
            Rectangular = new BsonTrieNode[UpdateMillis];
        }

        internal void TestRawValues(int DummyProp, BsonTrieNode DigitsValue)
        {
            Rectangular[DummyProp] = DigitsValue;
        }

        public override bool SetIsRequired(JsonSchemaNode Descendants, ArrayAccess Metrics, int Decorator, RecurExpr FallbackValue, ushort IncludeDeleted)
        {
            int ItemChanged;
            if (!RecordHandled(Descendants, FallbackValue, IncludeDeleted, out ItemChanged)) return false;

            // ItemChanged + 1 is the span. With a two-element AddressDetails matched at positions
            // 0 and 1, ItemChanged is 1 and the span is 2.
            ToCookie(Rectangular, Descendants, Metrics, Decorator, ItemChanged + 1, FallbackValue);
            return true;
        }

        public override bool StaticCall(JsonSchemaNode DisplayFlags, ArrayAccess InvalidDSig, int TypeHandle, int[] MetaWriteRole, int Details, RecurExpr IsBase, ushort ContextColumn)
        {
            int ItemChanged = 0;
            if (!RecordHandled(DisplayFlags, IsBase, ContextColumn, out ItemChanged)) return false;
            
            BeforeRender(Rectangular, DisplayFlags, InvalidDSig, TypeHandle, ItemChanged + 1, MetaWriteRole, Details, IsBase); 
            return true;
        }

        /// <summary>
        /// Unlike MongoOp, the main sequence starts at position 0, the preceding one at -1 and the
        /// following one right after the main match. ItemChanged ends at the last main position, or
        /// stays -1 when AddressDetails is empty.
        /// </summary>
        private bool RecordHandled(JsonSchemaNode PreviousUrl, RecurExpr Passives, ushort HasClrType, out int ItemChanged)
        {
            ItemChanged = -1;
            int count = 0;
            while (count < AddressDetails.Length)
            {
                ItemChanged++;
                if (PreviousUrl.CronSchedule(ItemChanged)) return false;
                ushort Folder = PreviousUrl.RedirectToUrl(ItemChanged);
                if (Passives.IsClose(Folder, HasClrType)) continue; //we always match a close
                if (AddressDetails[count].ReadForward(Folder) < 0) return false;
                count++;
            }
            if (VALUETYPE != null)
            {
                int cs = 0;
                count = 0;
                while (count < VALUETYPE.Length)
                {
                    cs--;
                    if (PreviousUrl.CronSchedule(cs)) return false;
                    ushort Folder = PreviousUrl.RedirectToUrl(cs);
                    if (Passives.IsClose(Folder, HasClrType)) continue; //we always match a close
                    if (VALUETYPE[count].ReadForward(Folder) < 0) return false;
                    count++;
                }
            }
            if (ReadBytes != null)
            {
                int ci2 = ItemChanged;
                count = 0;
                while (count < ReadBytes.Length)
                {
                    ci2++;
                    if (PreviousUrl.CronSchedule(ci2)) return false;
                    ushort Folder = PreviousUrl.RedirectToUrl(ci2);
                    if (Passives.IsClose(Folder, HasClrType)) continue; //we always match a close
                    if (ReadBytes[count].ReadForward(Folder) < 0) return false;
                    count++;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Four optional deltas, each applied only when its bit in GlobalMarkC is set.
    /// </summary>
    internal struct ParseContext
    {
        internal ColorsFixture GlobalMarkC;

        internal short LoggedInName;

        internal short DayOfMonth;

        internal short TraceLevel;

        internal short JoinInner;

        public bool ShouldBeMapped
        {
            get
            {
                return (GlobalMarkC & ColorsFixture.ChunkEndNumber) != 0;
            }
        }
        public bool Frames
        {
            get
            {
                return (GlobalMarkC & ColorsFixture.PropertySender) != 0;
            }
        }
        public bool ImportAction
        {
            get
            {
                return (GlobalMarkC & ColorsFixture.BeginButton) != 0;
            }
        }
        public bool VersionMinor
        {
            get
            {
                return (GlobalMarkC & ColorsFixture.DebuggeeState) != 0;
            }
        }

        /// <summary>
        /// Counts the set bits among the low eight of OpenRecent and returns twice that count. A
        /// value with three such bits set gives 6; bits above the eighth are ignored.
        /// </summary>
        internal static int AddSingle(ColorsFixture OpenRecent)
        {
            int num = 0;
            uint num2 = 1u;
            for (int i = 0; i < 8; i++)
            {
                if (((uint)OpenRecent & num2) != 0u)
                {
                    num += 2;
                }
                num2 <<= 1;
            }
            return num;
        }
        internal void FindModelType(JsonSchemaNode PropertyA, int SetIsSpecified)
        {
            InfoNode MtNode = PropertyA.TestWhereBIsB(SetIsSpecified);
            // With no flags set, the record is read but not written back.
            if (GlobalMarkC == 0) return;
            // Each set flag adds its delta to one field; fields for unset flags keep the value
            // that was read.
            if (ShouldBeMapped) MtNode.EndColor += LoggedInName;
            if (Frames) MtNode.Probing += DayOfMonth;
            if (ImportAction) MtNode.Runtime += TraceLevel;
            if (VersionMinor) MtNode.AbStreams += JoinInner;
            PropertyA.SetFieldRVA(SetIsSpecified, MtNode);
        }
    }

    /// <summary>
    /// A point with two short coordinates and a kind tag, NewBsonInt32. A zero tag on either point
    /// makes OnTextEntering do nothing.
    /// </summary>
    internal struct SavedOrigin
    {
        public static SavedOrigin PreviousPoint;
        public SpecialMessage NewBsonInt32;

        public short LinePosition;
        public short Buckets;

        public ushort Isunaligned;

        /// <summary>
        /// Returns 0, 6, 8 or 10 for the four listed kinds and raises ErrInternal for any other
        /// kind.
        /// </summary>
        internal int PutUser()
        {
            switch (NewBsonInt32)
            {
                case SpecialMessage.ImageSep:
                    return 0;
                case SpecialMessage.HttpErrorMask:
                    return 6;
                case SpecialMessage.ParentBundle:
                    return 8;
                case SpecialMessage.TaskOfT:
                    return 10;
            }

            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
            return -1;
        }

        /// <summary>
        /// The record at position 0 takes its EndColor and Probing from the record at Tracks,
        /// shifted so this point lines up with GroupKeyword. For example, EndColor 100 at Tracks,
        /// MaxLocal 10, LinePosition 4 and GroupKeyword.LinePosition 7 give 100 - (10 - 4 + 7) =
        /// 87. Probing is derived the same way from IsVariadic and Buckets.
        /// </summary>
        internal void OnTextEntering(SavedOrigin GroupKeyword, JsonSchemaNode PaddingBottom, double MaxLocal, double IsVariadic, int Tracks)
        {
            if (NewBsonInt32 == 0 || GroupKeyword.NewBsonInt32 == 0) { return; }

            InfoNode PropertyA = PaddingBottom.TestWhereBIsB(Tracks);
            InfoNode MtNode = PaddingBottom.TestWhereBIsB(0);
            MtNode.EndColor = PropertyA.EndColor - (MaxLocal - LinePosition + GroupKeyword.LinePosition);
            MtNode.Probing = PropertyA.Probing - (IsVariadic - Buckets + GroupKeyword.Buckets);
            PaddingBottom.SetFieldRVA(0, MtNode);
        }
    }
}
