/*
 * Rule kinds whose match triggers further lookups, plus one single-element substitution that
 * checks context. MyClass provides the shared step: after a match, it runs each listed nested
 * lookup through that table's rules at one greater depth and throws past SearchTextBox.
 * SparkleProcess picks a group of ViewModel5 patterns through Previous, or through a mapper when
 * one is set, and runs the first pattern that matches. SquaresBrush matches a fixed sequence of
 * per-position sets with optional context. JConstructor replaces element 0 from a table when its
 * backward and forward context sets also match.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
internal class MyClass : OutRec
    {
            #region Protected Methods

        /// <summary>
        /// Runs each nested lookup listed in OrderBy against its table in LoginLinkText, giving
        /// each at most one successful rule. Entries whose DecimalCtor is not below NewSaltLength
        /// are skipped without error.
        /// </summary>
        protected void OnCrashOnly(LeafPreComp[] OrderBy, MailService GenericType, OneExtension LoginLinkText, int ExpectedType, int Protection, CloudsEffect DefaultFlags)
        {
            // ExpectedType is the current depth: 100 still runs and 101 throws, so any chain of
            // nested lookups is bounded.
            if (ExpectedType > SomethingC.SearchTextBox) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
            for (int i = 0; i < OrderBy.Length; i++)
            {
                LeafPreComp c = OrderBy[i];
                if (c.DecimalCtor >= LoginLinkText.NewSaltLength) continue;
                TypeInfoSpecs cid = LoginLinkText[c.DecimalCtor];

                for (int j = 0; j < cid.NotResponded.Length; j++)
                {
                    SomethingC g = cid.NotResponded[j];
                    if (g != null && g.AfterStart(GenericType, LoginLinkText, ExpectedType + 1, DefaultFlags, cid.CurrentCall)) break;
                }
            }
        }

        /// <summary>
        /// Works like OnCrashOnly but calls GetJsonText with the extra arguments. It always calls
        /// TodayAt with DataContext afterwards, even when the list is empty or nothing matched.
        /// </summary>
        protected void ArrayByte(LeafPreComp[] InheritsType, MailService Downloadurl, OneExtension ParentFolder, int FloatGlobalId, int DataContext, int[] Strict, int TheGuid2, CloudsEffect Capacity)
        {
            if (FloatGlobalId > SearchTextBox) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
            for (int i = 0; i < InheritsType.Length; i++)
            {
                LeafPreComp c = InheritsType[i];
                if (c.DecimalCtor >= ParentFolder.NewSaltLength) continue;
                TypeInfoSpecs cid = ParentFolder[c.DecimalCtor];

                for (int j = 0; j < cid.NotResponded.Length; j++)
                {
                    SomethingC g = cid.NotResponded[j];
                    if (g != null && g.GetJsonText(Downloadurl, ParentFolder, FloatGlobalId + 1, Strict, TheGuid2, Capacity, cid.CurrentCall)) break;
                }
            }
            Downloadurl.TodayAt(DataContext);
        }
        #endregion
    }

internal class SparkleProcess : MyClass
        {
            #region Private Variables
            /// <summary>
            /// These three are passed to SerializeType as the backward, input and lookahead
            /// mappers, in that order. FindPromoCode also picks the pattern group in ModifyStack,
            /// even when RetryStrategy is false.
            /// </summary>
            private MethodCore OriginalBounds;
            private MethodCore FindPromoCode;
            private MethodCore ModuleLoader;

            /// <summary>
            /// Passed as CompletedTask: when true, every compared element is mapped first, and a
            /// missing mapper makes its part fail.
            /// </summary>
            private readonly bool RetryStrategy;
            /// <summary>
            /// Pattern groups indexed by the group number from ModifyStack; within a group,
            /// patterns are tried in order.
            /// </summary>
            private ViewModel5[][] SourcePathVar;
            #endregion Private Variables

            #region Constructors


            public SparkleProcess(bool HasDefault)
            {
                RetryStrategy = HasDefault;
            }

            #endregion

                    internal void ReadFatSection(MethodCore RuleSet) => OriginalBounds = RuleSet;
                internal void ModeEncoding(MethodCore IsPinned) => FindPromoCode = IsPinned;
                internal void SetIDList(MethodCore UriElements) => ModuleLoader = UriElements;
                /// <summary>
                /// Setup order: TestOneString first, then FindValueIndex for each group, then
                /// ToParseable for each pattern.
                /// </summary>
                internal void TestOneString(int Machine) => SourcePathVar = new ViewModel5[Machine][];
            internal void FindValueIndex(int NestedSource, int ThreeSection) => SourcePathVar[NestedSource] = new ViewModel5[ThreeSection];

            /// <summary>
            /// Builds one pattern: SelectKeyword is the backward part, LastExtentSize the input and
            /// TypeRequested the lookahead, and null backward or lookahead parts are not checked.
            /// ThirdOne lists the nested lookups run on a match.
            /// </summary>
            internal void ToParseable(int Pathname, int AsBoolean, ushort[] SelectKeyword, ushort[] LastExtentSize, ushort[] TypeRequested, LeafPreComp[] ThirdOne)
            {
                SourcePathVar[Pathname][AsBoolean] = new ViewModel5();
                SourcePathVar[Pathname][AsBoolean].SwitchPart = SelectKeyword;
                SourcePathVar[Pathname][AsBoolean].SetOnly = LastExtentSize;
                SourcePathVar[Pathname][AsBoolean].RunnerRaw = TypeRequested;                SourcePathVar[Pathname][AsBoolean].LogicalAnd = ThirdOne;
            }

            public override bool AfterStart(MailService ServerVersion, OneExtension ReadMode, int Bodychassis, CloudsEffect IpAddress, ushort Poweroutput)
            {
                int index;
                if (!ModifyStack(ServerVersion, out index)) return false;

                ViewModel5[] array = SourcePathVar[index];
                for (int i = 0; i < array.Length; i++)
                {
                    int len;
                    // Matching starts at position 1 because ModifyStack already tested element 0;
                    // the first pattern that matches wins.
                    if (array[i].SerializeType( ServerVersion, 1, OriginalBounds, FindPromoCode, ModuleLoader, RetryStrategy, IpAddress, Poweroutput, out len))
                    {
                        OnCrashOnly(array[i].LogicalAnd, ServerVersion, ReadMode, Bodychassis, len, IpAddress);
                        // Returns true once the nested lookups have run, even if none of them
                        // matched.
                        return true;
                    }
                }
                return false;
            }

            public override bool GetJsonText(MailService Boundary, OneExtension Easting, int LastTag, int[] TokenAccessKey, int ExitToken, CloudsEffect IsRemoveOn, ushort UsingScope)
            {
                int index;
                if (!ModifyStack(Boundary, out index))
                {
                    return false;
                }

                ViewModel5[] array = SourcePathVar[index];
                for (int i = 0; i < array.Length; i++)
                {
                    int len;
                    if (array[i].SerializeType(Boundary, 1, OriginalBounds, FindPromoCode, ModuleLoader, RetryStrategy, IsRemoveOn,
                        UsingScope, out len))
                    {
                        ArrayByte(array[i].LogicalAnd, Boundary, Easting, LastTag, len, TokenAccessKey, ExitToken, IsRemoveOn);
                        return true;
                    }
                }
                return false;
            }

            private bool ModifyStack(MailService TargetElement, out int ReplayFrom)
            {
                // Previous must accept element 0 even when a mapper then chooses the group; with
                // FindPromoCode set, the group is the mapped value of element 0 rather than the
                // result of Previous.
                ReplayFrom = Previous.EchoEntry(TargetElement.GetIndexer(0));
                if (ReplayFrom < 0) return false;

                if (FindPromoCode != null) ReplayFrom = FindPromoCode.Serbian(TargetElement.GetIndexer(0));

                // A group number past the table declines the rule instead of throwing.
                if (ReplayFrom < 0 || ReplayFrom >= SourcePathVar.Length) return false;
                return true;
            }
        }

internal class SquaresBrush : MyClass
        {
            #region Private Variables
            /// <summary>
            /// Per-position sets: ReadEvalVar is the backward context, ReturnValues the input
            /// starting at element 0, and KeyElementEnd the lookahead. HeadRequest lists the nested
            /// lookups run on a match.
            /// </summary>
            private BoolLiteral[] ReadEvalVar;
            private BoolLiteral[] ReturnValues;
            private BoolLiteral[] KeyElementEnd;
            private LeafPreComp[] HeadRequest;
            #endregion

            /// <summary>
            /// Each allocation must precede its setter. ReturnValues and HeadRequest are always
            /// read, while a null ReadEvalVar or KeyElementEnd skips that context.
            /// </summary>
            internal void HashAssemblies(int Flags64) => ReadEvalVar = new BoolLiteral[Flags64];
                internal void OnEndRequest(int ShippingCode) => ReturnValues = new BoolLiteral[ShippingCode];
                internal void ParseFloat(int ToplevelTypes) => KeyElementEnd = new BoolLiteral[ToplevelTypes];

                internal void InfoMessage(int DBUserName, BoolLiteral Candidates) => ReadEvalVar[DBUserName] = Candidates;
                internal void GetRootPath(int HasClrType, BoolLiteral NominalType) => ReturnValues[HasClrType] = NominalType;
                internal void AllowedRoles(int Features, BoolLiteral IsMacro) => KeyElementEnd[Features] = IsMacro;

                internal void CloseMethod(int SecondsRunning) => HeadRequest = new LeafPreComp[SecondsRunning];
                internal void GetNextWidth(int RotationX, LeafPreComp ThirdItem) => HeadRequest[RotationX] = ThirdItem;

            /// <summary>
            /// No Previous test runs here, unlike the other rules; ReturnValues[0] checks element 0
            /// as part of the input.
            /// </summary>
            public override bool AfterStart(MailService CountryType, OneExtension ExecutablePath, int DeviceInfo, CloudsEffect Buttons, ushort BufferedEvents)
            {
                int sLen;
                if (!AddMembers(CountryType, Buttons, BufferedEvents, out sLen)) return false;

                OnCrashOnly(HeadRequest, CountryType, ExecutablePath, DeviceInfo, sLen + 1, Buttons);
                return true;
            }

            public override bool GetJsonText(MailService LastSendTime, OneExtension FontSize, int CastType, int[] HasNestedTypes, int MetaWriteRole, CloudsEffect FoodOfGrocery, ushort Gender)
            {
                int sLen;
                if (!AddMembers(LastSendTime, FoodOfGrocery, Gender, out sLen)) return false;

                // This passes the matched span sLen + 1, so skipped glyphs are counted too.
                ArrayByte(HeadRequest, LastSendTime, FontSize, CastType, sLen + 1, HasNestedTypes, MetaWriteRole, FoodOfGrocery);
                return true;
            }

            /// <summary>
            /// Sets CommitStamp to the index of the last matched input element, counting from
            /// element 0. Example: three sets with one skipped position between the first two leave
            /// CommitStamp at 3.
            /// </summary>
            private bool AddMembers(MailService ExampleUrl, CloudsEffect RichStatus, ushort SpeechRegion, out int CommitStamp)
            {
                CommitStamp = -1;

                // The set index advances only on positions that are not skipped, so a skipped
                // position moves CommitStamp but consumes no set.
                for (int i = 0; i < ReturnValues.Length;)
                {
                    ++CommitStamp;
                    if (ExampleUrl.ResponseRead(CommitStamp)) return false;
                    ushort Letter = ExampleUrl.GetIndexer(CommitStamp);
                    if (!RichStatus.MaskAvg(Letter, SpeechRegion))
                    {
                        if (ReturnValues[i].EchoEntry(Letter) < 0) return false;
                        ++i;
                    }
                }

                if (ReadEvalVar != null) //backwards
                {
                    // The backward context starts at index -1, immediately before element 0, and
                    // walks toward lower indexes.
                    int TestNo = 0;
                    for (int i = 0; i < ReadEvalVar.Length;)
                    {
                        --TestNo;
                        if (ExampleUrl.ResponseRead(TestNo)) return false;
                        ushort Letter = ExampleUrl.GetIndexer(TestNo);
                        if (!RichStatus.MaskAvg(Letter, SpeechRegion))
                        {
                            if (ReadEvalVar[i].EchoEntry(Letter) < 0) return false;
                            ++i;
                        }
                    }
                }

                if (KeyElementEnd != null) //forward
                {
                    // The lookahead begins right after the last matched input element.
                    int TestNo = CommitStamp;
                    for (int i = 0; i < KeyElementEnd.Length;)
                    {
                        ++TestNo;
                        if (ExampleUrl.ResponseRead(TestNo)) return false;
                        ushort Letter = ExampleUrl.GetIndexer(TestNo);
                        if (!RichStatus.MaskAvg(Letter, SpeechRegion))
                        {
                            if (KeyElementEnd[i].EchoEntry(Letter) < 0) return false;
                            ++i;
                        }
                    }
                }

                return true;
            }
        }

internal class JConstructor : OutRec
        {
            #region Private Variables
            private BoolLiteral[] BrokerRaw;
            private BoolLiteral[] ChunkLower;
            private ushort[] MongoDBSetting; 
            #endregion

                internal void DeleteProject(int SqlFilter) => BrokerRaw = new BoolLiteral[SqlFilter];
                internal void TruncateAfter(int OnMissing) => ChunkLower = new BoolLiteral[OnMissing];
                internal void NoEvents1(int DBPassword, BoolLiteral AdditionalKeys) => BrokerRaw[DBPassword] = AdditionalKeys;
                internal void RemoveEnd(int SessionState, BoolLiteral MainBundlePath) => ChunkLower[SessionState] = MainBundlePath;

                internal void CreateWriter(int Siblings) => MongoDBSetting = new ushort[Siblings];
                internal void AtomPlus(int ReadOnlyProxy, ushort NullByteArray) => MongoDBSetting[ReadOnlyProxy] = NullByteArray;

            /// <summary>
            /// The index check runs before the context check; a failure in either declines the rule
            /// without changing element 0.
            /// </summary>
            public override bool AfterStart(MailService ModeKind, OneExtension ExtentHeight, int TcpSecEndPoint, CloudsEffect ImportPaths, ushort Authors)
            {
                int MapType = Previous.EchoEntry(ModeKind.GetIndexer(0));
                if (MapType < 0 || MapType >= MongoDBSetting.Length) return false;
                if (!EndpointFor(ModeKind, ImportPaths, Authors)) return false;

                ushort Attr = MongoDBSetting[MapType];
                ModeKind.Substitute2(0, Attr);
                return true;
            }

            /// <summary>
            /// Checks BrokerRaw backward from index -1 and ChunkLower forward from index 1, both
            /// around element 0 alone, stepping over positions that MaskAvg marks. A null array
            /// means that side is not checked.
            /// </summary>
            private bool EndpointFor(MailService ExecutingQuery, CloudsEffect IntoKeyword, ushort Channel)
            {
                if (BrokerRaw != null)
                {
                    int TestNo = 0;
                    for (int i = 0; i < BrokerRaw.Length;)
                    {
                        --TestNo;
                        if (ExecutingQuery.ResponseRead(TestNo)) return false;
                        ushort Letter = ExecutingQuery.GetIndexer(TestNo);
                        if (!IntoKeyword.MaskAvg(Letter, Channel))
                        {
                            if (BrokerRaw[i].EchoEntry(Letter) < 0) return false;
                            ++i;
                        }
                    }
                }

                if (ChunkLower != null) //forward
                {
                    int TestNo = 0;
                    for (int i = 0; i < ChunkLower.Length;)
                    {
                        ++TestNo;
                        if (ExecutingQuery.ResponseRead(TestNo)) return false;
                        ushort Letter = ExecutingQuery.GetIndexer(TestNo);
                        if (!IntoKeyword.MaskAvg(Letter, Channel))
                        {
                            if (ChunkLower[i].EchoEntry(Letter) < 0) return false;
                            ++i;
                        }
                    }
                }

                return true;
            }
        }
}
