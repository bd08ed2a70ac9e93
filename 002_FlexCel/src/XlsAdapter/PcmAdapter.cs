/*
 * Reads and writes several spreadsheet record types built on the FlexCel.Core record bases. Most
 * types pair a constructor that parses a raw byte array with size and write methods used when
 * saving. RestFn turns its stored picture data, together with any chained continuation records,
 * into PNG or WMF bytes. VimHost collects ControllerBase objects into one list per registered
 * sheet, holds back references to sheets not registered yet, and hands the lists to MvxBindTag in
 * SpriteImages. HttpMangler keeps a cell range with a parsed formula and caches its result per
 * key, and ValueGetter keeps pane splits in step with row and column insertions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Record created with the fixed id 127 that also keeps a CompatMixins object, which EnumEvents
    /// uses to build image properties.
    /// </summary>
    internal class RestFn : FlexCel.Core.ActionJackson
    {
        internal CompatMixins NameElement;

        internal RestFn(byte[] PublicKeyToken, CompatMixins IsDead, ValueConverter TypeFormat)
            : base(127, PublicKeyToken, TypeFormat) 
        {
            NameElement = IsDead;
        }

        /// <summary>
        /// Builds image properties from NameElement: MapMember supplies the first argument and
        /// TestMapReduce, given the encoding and the int argument, supplies the third; the bool
        /// only sets IsCameraObject.
        /// </summary>
        internal FlexCel.Core.TBaseImageProperties EnumEvents(Encoding PreProperty, bool IgnoredIfNull, int SecureTcpPort)
        {
            return new FlexCel.Core.TImageProperties(NameElement.MapMember(), null, NameElement.TestMapReduce(PreProperty, SecureTcpPort))
            {
                IsCameraObject = IgnoredIfNull
            };
        }

        /// <summary>
        /// Classifies the stored picture by the value MultipleDots returns for 0: 0x09 means PNG,
        /// 0x02 means WMF only when MultipleDots(0x02) is also 1, and anything else is Unknown,
        /// which makes PromptForAuth return null.
        /// </summary>
        internal FlexCel.Core.TXlsImgType OnReceive()
        {
            switch (MultipleDots(0))
            {
                case 0x02:
                    return MultipleDots(0x02) == 1 ? FlexCel.Core.TXlsImgType.Wmf : FlexCel.Core.TXlsImgType.Unknown;
                case 0x09:
                    return FlexCel.Core.TXlsImgType.Png;
                default:
                    return FlexCel.Core.TXlsImgType.Unknown;
            }
        }

        /// <summary>
        /// Returns picture bytes for the two known types and null for anything else; OnReceive is
        /// evaluated again for the second test, and both calls read the same stored data.
        /// </summary>
        internal byte[] PromptForAuth()
        {
            if (OnReceive() == FlexCel.Core.TXlsImgType.Png)
            {
                // For PNG the stream is built with a 14-byte header, decoded through TUIImage and
                // re-encoded as PNG, so the result is PNG bytes, or null when decoding yields no
                // image.
                using (System.IO.MemoryStream ms = SpecAdd(true))
                {
                    // SpecAdd leaves the position at the end of what it wrote; without rewinding,
                    // FromStream would start reading past the data.
                    ms.Position = 0;
                    using (FlexCel.Core.TUIImage cc = FlexCel.Core.TUIImage.FromStream(ms))
                    {
                        if (cc == null) return null;

                        using (System.IO.MemoryStream pngS = new System.IO.MemoryStream())
                        {
                            cc.Save(pngS, FlexCel.Core.TXlsImgType.Png);
                            return pngS.ToArray();
                        }
                    }
                }
            }

            if (OnReceive() == FlexCel.Core.TXlsImgType.Wmf)
            {
                // WMF bytes are returned as stored, with no header added; ToArray copies the whole
                // buffer whatever the position, so no rewind is needed here.
                using (System.IO.MemoryStream ms = SpecAdd(false))
                {
                    return ms.ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Concatenates this record's data with the data of every chained StartReturn record. With
        /// the flag set, a 14-byte header is written first and copying starts at offset 8; without
        /// it, copying starts at offset 16.
        /// </summary>
        private System.IO.MemoryStream SpecAdd(bool SegmentsCount)
        {
            // Length value taken from MultipleDots(0x04); it is only used to fill the header's
            // size field.
            long wmfLen = MultipleDots(0x04);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            if (SegmentsCount)
            {
                byte[] header = new byte[14];
                // The header holds 0x4D42 at offset 0 and, at offset 2, 14 plus wmfLen; e.g.
                // wmfLen 1000 gives 1014. The remaining header bytes stay zero.
                FlexCel.Core.AXmlContainer.SimpleFieldGet(header, 0, 0x4D42);
                FlexCel.Core.AXmlContainer.CreatePush(header, 2, (uint)(014 + wmfLen));
                ms.Write(header, 0, header.Length);
            }

            int start = SegmentsCount ? 8 : 16;
            ms.Write(HmacSha384, start, HmacSha384.Length - start);
            ValueConverter ap = StartReturn;
            // Follows the StartReturn chain until null, appending each continuation's full data in
            // order, so data split across several records is joined back together.
            while (ap != null)
            {
                ms.Write(ap.HmacSha384, 0, ap.HmacSha384.Length);
                ap = ap.StartReturn;
            }
            return ms;
        }
    }

    /// <summary>
    /// Collects ControllerBase objects per sheet: OnClosed opens a new list for a sheet,
    /// GetUnitNormal and GetIndexerTest append to the current list, ReadSignature resolves
    /// references against the lists by sheet key, and SpriteImages finally copies each list into
    /// MvxBindTag.
    /// </summary>
    internal class VimHost
    {
        #region Fields
        private readonly PdbLine MvxBindTag;
        /// <summary>
        /// One list per OnClosed call, kept in call order; SpriteImages reads entry i for every
        /// sheet index below MvxBindTag.ChildObject, so the two sequences must line up.
        /// </summary>
        private readonly List<List<ControllerBase>> FirstChance;
        private readonly PluginLoader ErrorsField;
        /// <summary>
        /// Maps a sheet key (ReadState) to that sheet's list in FirstChance; a repeated key
        /// replaces the earlier mapping, but the older list stays in FirstChance.
        /// </summary>
        private readonly Dictionary<int, List<ControllerBase>> ActualPos;
        /// <summary>
        /// One-shot target list set by ReadSignature; the next GetIndexerTest adds to it instead of
        /// the current list and then clears it.
        /// </summary>
        private List<ControllerBase> MonitorExit;
        /// <summary>
        /// References whose sheet was not registered when ReadSignature saw them; SpriteImages
        /// retries each of them once.
        /// </summary>
        private List<MessageBase> StatePrep;
        private readonly DockedPane Tests;
        #endregion Fields

        #region Constructors
        public VimHost(PdbLine StringB, DockedPane SignUpLinkText)
        {
            MvxBindTag = StringB;
            ErrorsField = new PluginLoader();
            ActualPos = new Dictionary<int, List<ControllerBase>>();
            FirstChance = new List<List<ControllerBase>>();
            Tests = SignUpLinkText;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Registers a sheet: hands MvxBindTag.SetRVA a new XmlMockAdapter built from LoadPackage,
        /// then starts an empty list that becomes the target of later appends and is indexed by
        /// ReadState.
        /// </summary>
        internal void OnClosed(AnnotationList ExpirationTime)
        {
            MDCTest2();
            MvxBindTag.SetRVA(new FlexCel.Core.XmlMockAdapter(false, null, ExpirationTime.LoadPackage()));
            FirstChance.Add(new List<ControllerBase>());
            ActualPos[ExpirationTime.ReadState] = FirstChance[FirstChance.Count - 1];
        }

        internal void MDCTest2()
        {
        }

        /// <summary>
        /// Finishes loading. Deferred references are retried first with DataSubtype false, so any
        /// whose sheet is still unknown are dropped rather than queued again. Each list is then
        /// copied into an array on MvxBindTag[i], and every Pushi8 that is a valid index into
        /// ErrorsField is replaced by what NonceStore.SanitizeName returns for that name; negative
        /// or too large values are left unchanged.
        /// </summary>
        internal void SpriteImages(CleanCommand NullableEnum, PluginLoader NonceStore)
        {
            MDCTest2();

            if (StatePrep != null)
                for (int i = 0; i < StatePrep.Count; i++)
                    ReadSignature(StatePrep[i], false, NullableEnum);

            for (int i = 0; i < MvxBindTag.ChildObject; i++)
            {
                MvxBindTag[i].HasBeenStopped = FirstChance[i].ToArray();
                for (int j = 0; j < MvxBindTag[i].HasBeenStopped.Length; j++)
                {
                    int nameIndex = MvxBindTag[i].HasBeenStopped[j].Pushi8;
                    if (nameIndex >= 0 && nameIndex < ErrorsField.NameList)
                    {
                        bool tryBilingual;
                        MvxBindTag[i].HasBeenStopped[j].Pushi8 = NonceStore.SanitizeName(ErrorsField[nameIndex], out tryBilingual);
                    }
                }


            }
        }

        /// <summary>
        /// Appends the object built by TryRequireSsl to the list of the most recent OnClosed;
        /// before any sheet is registered, TryRequireSsl is not called and nothing is added.
        /// </summary>
        internal void GetUnitNormal(RawBsonArray FacebookName, NodeWrapper IsVariadic, FlexCel.Core.HttpEncoder AnotherInt, CleanCommand ConditionType)
        {
            if (FirstChance.Count > 0)
                FirstChance[FirstChance.Count - 1].Add(FacebookName.TryRequireSsl(ErrorsField, ConditionType, IsVariadic, AnotherInt));

        }

        /// <summary>
        /// Appends to MonitorExit when ReadSignature has set it, clearing it so it applies to one
        /// call only, and otherwise to the latest sheet's list. TestOneTwo runs even when there is
        /// no target list, but a null result or a missing list means nothing is added.
        /// </summary>
        internal void GetIndexerTest(SubModule JobInstance, NodeWrapper DateFormat, FlexCel.Core.HttpEncoder ResultUrl, CleanCommand UsageTypes)
        {
            List<ControllerBase> lst = null;
            if (MonitorExit != null)
            {
                lst = MonitorExit;
                MonitorExit = null;
            }
            else
            {
                if (FirstChance.Count > 0)
                    lst = FirstChance[FirstChance.Count - 1];
            }

            ControllerBase tt = JobInstance.TestOneTwo(ErrorsField, UsageTypes, DateFormat, ResultUrl, Tests.TimeLocked);
            if (lst != null && tt != null) lst.Add(tt);
        }

        /// <summary>
        /// Looks up the list for the sheet key UseDBLocks. When it is found, AreChanged picks the
        /// entry handed to ExpandMacro; an index outside 0 to Count-1 skips ExpandMacro, e.g. a
        /// list of 3 entries accepts indexes 0 to 2.
        /// </summary>
        internal void ReadSignature(MessageBase SubSomething, bool DataSubtype, CleanCommand GuidProperty)
        {
            List<ControllerBase> lst;
            // If the target sheet is not registered yet, the reference is kept for TCustomTableStyleList
            // only when DataSubtype is true. Otherwise it is silently ignored.
            if (!ActualPos.TryGetValue(SubSomething.UseDBLocks, out lst))
            {
                if (DataSubtype)
                {
                    if (StatePrep == null) StatePrep = new List<MessageBase>();
                    StatePrep.Add(SubSomething);
                }
                return;
            }

            // MonitorExit is set before the index check, so it takes effect even when AreChanged
            // is out of range.
            if (SubSomething.BlobEndpoint) MonitorExit = lst;

            int pushi8 = SubSomething.AreChanged;
            if (pushi8 < 0 || pushi8 >= lst.Count) return;

            SubSomething.ExpandMacro(lst[pushi8], ErrorsField, GuidProperty);
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Record holding a cell range and a parsed formula (Unsolicited). It is read from bytes
    /// through AppendText or built from a range, written by EnumTest, adjusted by MovePosition,
    /// ConstantAnswer and LoadDialogRoot, and evaluated by Requires, which caches one result per
    /// key.
    /// </summary>
    internal class HttpMangler : StartReader
    {
        #region Fields
        internal FlexCel.Core.BookSearchItem Unsolicited;
        internal ushort InRemoval;
        /// <summary>
        /// Last evaluated result, stored as a two-dimensional array in every case; a single value
        /// is wrapped as 1x1.
        /// </summary>
        internal object[,] Embedded;
        /// <summary>
        /// Key of the last completed evaluation, to which Embedded belongs; zero marks no key.
        /// </summary>
        internal OuterDest RunningTime;
        /// <summary>
        /// Key of the evaluation in progress, used to detect a formula that reaches itself; zero
        /// when none is running.
        /// </summary>
        internal OuterDest ChildNodes;

        private readonly int EmittedEvents;
        private readonly int CommitsRate;
        private readonly int AnimationTimer;
        private readonly int CommitCount;
        private readonly byte[] DatabaseStatus;
        internal ushort DirectCall;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Parses the record bytes: first and last row at offsets 0 and 2, first and last column in
        /// bytes 4 and 5, the value at offset 6 into DirectCall, bytes 8 to 11 into DatabaseStatus,
        /// and the formula tokens starting at offset 14 with their length read at offset 12.
        /// </summary>
        private HttpMangler(NodeWrapper Grocery, int VisualTop, byte[] ServerUrl, FlexCel.Core.HttpEncoder ExceptionText)
        {
            InRemoval = (ushort)VisualTop;
            EmittedEvents = FlexCel.Core.AXmlContainer.EndOfLine4(ServerUrl, 0);
            CommitsRate = FlexCel.Core.AXmlContainer.EndOfLine4(ServerUrl, 2);
            AnimationTimer = ServerUrl[4];
            CommitCount = ServerUrl[5];
            DirectCall = (ushort)FlexCel.Core.AXmlContainer.EndOfLine4(ServerUrl, 6);
            DatabaseStatus = new byte[4];
            Array.Copy(ServerUrl, 8, DatabaseStatus, 0, DatabaseStatus.Length);

            bool _;
            bool __;
            Unsolicited = VNodeInfo.ValidateIndex(Grocery, -1, -1, ServerUrl, 14, FlexCel.Core.AXmlContainer.EndOfLine4(ServerUrl, 12), false, ExceptionText, out _, out __);
        }

        internal static HttpMangler AppendText(NodeWrapper DBDatabase, int IsShuttingDown, byte[] LastLineNumber, FlexCel.Core.HttpEncoder OptionName)
        {
            return new HttpMangler(DBDatabase, IsShuttingDown, LastLineNumber, OptionName);
        }

        /// <summary>
        /// Builds the record from an already parsed formula; Top, Bottom, Left and Right fill the
        /// same fields the byte constructor fills, and DatabaseStatus stays null, so EnumTest
        /// writes four zero bytes in its place.
        /// </summary>
        internal HttpMangler(int HasOperators, FlexCel.Core.TXlsCellRange VisitorPlugins, FlexCel.Core.BookSearchItem ObjectCount, int AllowNullItems)
        {
            Unsolicited = ObjectCount;
            InRemoval = (ushort)HasOperators;
            EmittedEvents = VisitorPlugins.Top;
            CommitsRate = VisitorPlugins.Bottom;
            AnimationTimer = VisitorPlugins.Left;
            CommitCount = VisitorPlugins.Right;
            DirectCall = (ushort)AllowNullItems;
        }

        #endregion Constuctors

        #region Properties
        internal override int SubValue { get { return InRemoval; } }
        #endregion

        #region Redefinitions
        /// <summary>
        /// MovePosition and ConstantAnswer both go through ReadComment and differ only in which
        /// pair of trailing counts they fill; the other pair is passed as zero.
        /// </summary>
        internal void MovePosition(int TimeSeconds, int OnLabel, int SyncingFolder, int ImExplicit, ClientMap AcceptLanguage, FlexCel.Core.TXlsCellRange IsIterator)
        {
            ReadComment(TimeSeconds, OnLabel, IsIterator, 0, 0, SyncingFolder, ImExplicit, AcceptLanguage);
        }

        internal void ConstantAnswer(int ImportPaths, int Signatures, FlexCel.Core.TXlsCellRange AutoCreate, int FidOrder, int RoomId, ClientMap Editing)
        {
            ReadComment(ImportPaths, Signatures, AutoCreate, FidOrder, RoomId, 0, 0, Editing);
        }

        /// <summary>
        /// Updates the formula tokens through VNodeInfo.EndOfLine2. A token error is not rethrown
        /// but handed to MongoUrl.BuildResult as ErrBadFormula, with the first two arguments
        /// increased by one; e.g. 0 and 4 are reported as 1 and 5.
        /// </summary>
        private void ReadComment(int SecurePassword, int GreaterThan, FlexCel.Core.TXlsCellRange TestProperty1, int DelaySign, int String1, int ThreeSection, int MenuCategory, ClientMap NumPages)
        {
            try
            {
                VNodeInfo.EndOfLine2(Unsolicited, TestProperty1, SecurePassword, GreaterThan, DelaySign, String1, ThreeSection, MenuCategory, NumPages, true, null);
            }
            catch (ETokenException e)
            {
                MongoUrl.BuildResult(XlsErr.ErrBadFormula, SecurePassword + 1, GreaterThan + 1, e.Token);
            }
        }

        internal void LoadDialogRoot(int TextForeground, int IsXrds, FlexCel.Core.TXlsCellRange MaxPageSize, int AppliesTo, int IsActive, ClientMap CaseSensitive)
        {
            GetNextSegment(TextForeground, IsXrds, MaxPageSize, AppliesTo, IsActive, CaseSensitive);
        }

        /// <summary>
        /// Same error handling as ReadComment, but the tokens are updated through
        /// VNodeInfo.DeleteFromAEL.
        /// </summary>
        private void GetNextSegment(int DeletedCount, int WriteState, FlexCel.Core.TXlsCellRange CacheDiscovery, int PathResolver, int RefireCount, ClientMap QueueCount)
        {
            try
            {
                VNodeInfo.DeleteFromAEL(Unsolicited, CacheDiscovery, DeletedCount, WriteState, PathResolver, RefireCount, QueueCount, null);
            }
            catch (ETokenException e)
            {
                MongoUrl.BuildResult(XlsErr.ErrBadFormula, DeletedCount + 1, WriteState + 1, e.Token);
            }
        }

        /// <summary>
        /// Number of rows covered, bottom minus top plus one: rows 5 to 9 give 5. SizeOfToken does
        /// the same for columns.
        /// </summary>
        internal int UseConfigLocal { get { return CommitsRate - EmittedEvents + 1; } }
        internal int SizeOfToken { get { return CommitCount - AnimationTimer + 1; } }

        #region BIFF
        /// <summary>
        /// The generic writer is not supported for this record and raises ErrInternal; the record
        /// has to be written with EnumTest, which takes the row and column to write.
        /// </summary>
        internal override void GetImports(FileActions IsObsolete, InstanceProxy Claims, int DocType)
        {
            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
        }

        /// <summary>
        /// Writes the header with id InRemoval and the size from PullWrapped, then first row, last
        /// row, columns, DirectCall, four bytes and the tokens. The written range keeps the stored
        /// height and width but starts at Geolocation and SpecialFolders rather than at the stored
        /// bounds.
        /// </summary>
        internal void EnumTest(FileActions TokenValidator, int Geolocation, int SpecialFolders, InstanceProxy IsAccepted)
        {
            TokenValidator.AddSubClassMap((ushort)InRemoval, (ushort)(PullWrapped()));

            TokenValidator.TestFloat((ushort)Geolocation);
            TokenValidator.TestFloat((ushort)(Geolocation + UseConfigLocal - 1));
            // First and last column share one value, first in the low byte and last in the high
            // byte: SpecialFolders 2 with a width of 3 gives 2 + (4 << 8) = 1026.
            TokenValidator.TestFloat((ushort)(SpecialFolders + ((SpecialFolders + SizeOfToken - 1) << 8)));
            TokenValidator.TestFloat(DirectCall);
            // Four zero bytes are written instead of DatabaseStatus when it is null or when
            // RunningTime equals the BehaviorType reached through IsAccepted.
            if (RunningTime == IsAccepted.QueryFlags.Steps.Finally.BehaviorType || DatabaseStatus == null) TokenValidator.DeleteFromSEL(new byte[4], 4);
            else TokenValidator.DeleteFromSEL(DatabaseStatus, DatabaseStatus.Length);

            VNodeInfo.ToOwinApp(IsAccepted.XmlnsProperty.BottomFrames, TokenValidator, CV_LABEL_TYPE.ScrollOwner, Unsolicited, true);
            return;
        }

        /// <summary>
        /// The copy gets its own formula from TestRed, and its cached result and both keys are
        /// reset, so it evaluates on its first Requires call instead of reusing this record's
        /// result.
        /// </summary>
        protected override StartReader GetVimCatalog(ClientMap CounterName)
        {
            HttpMangler fmla = (HttpMangler)MemberwiseClone();
            fmla.Unsolicited = Unsolicited.TestRed();
            fmla.RunningTime = (OuterDest)0;
            fmla.ChildNodes = (OuterDest)0;
            fmla.Embedded = null;
            return fmla;
        }

        private void IgnoreRequest(FlexCel.Core.TFlxFormulaErrorValue Orientation)
        {
            Embedded = new object[1, 1];
            Embedded[0, 0] = Orientation;
        }

        /// <summary>
        /// Evaluates the formula once per key Privacy and returns the cached array for repeated
        /// calls with that key. FlexCelException, FormatException, ArithmeticException and
        /// ArgumentOutOfRangeException become #N/A, #VALUE!, #VALUE! and #NUM!, and these error
        /// results are cached as well.
        /// </summary>
        internal object[,] Requires(FlexCel.Core.CaseLabel NotLike, FlexCel.Core.CompileTask GrandChild, FlexCel.Core.ToDoCommonUtil UriElements, OuterDest Privacy)
        {
            if (RunningTime == Privacy) return Embedded;

            // Reaching here while the same key is already being evaluated means the formula
            // depends on itself, and #REF! is returned.
            if (ChildNodes == Privacy) { IgnoreRequest(FlexCel.Core.TFlxFormulaErrorValue.ErrRef); return Embedded; }
            // Marks the key as in progress before evaluating, which is what sends a nested call
            // with the same key into the branch above.
            ChildNodes = Privacy;
            try
            {
                object ret = Unsolicited.Route3(NotLike, GrandChild, UriElements);
                Embedded = ret as object[,];
                if (Embedded == null)
                {
                    Embedded = new object[1, 1];
                    Embedded[0, 0] = ret;
                }
            }
            catch (FlexCel.Core.FlexCelException)
            {
                IgnoreRequest(FlexCel.Core.TFlxFormulaErrorValue.ErrNA);
            }
            catch (FormatException)
            {
                IgnoreRequest(FlexCel.Core.TFlxFormulaErrorValue.ErrValue);
            }
            catch (ArithmeticException)
            {
                IgnoreRequest(FlexCel.Core.TFlxFormulaErrorValue.ErrValue);
            }
            catch (ArgumentOutOfRangeException)
            {
                IgnoreRequest(FlexCel.Core.TFlxFormulaErrorValue.ErrNum);
            }

            // Clears the in-progress mark and records the key, so the next call with the same key
            // returns Embedded directly.
            ChildNodes = (OuterDest)0;
            RunningTime = Privacy;
            return Embedded;
        }

        /// <summary>
        /// Body size: 14 fixed bytes, matching the offset where the constructor starts reading
        /// tokens, plus the size VNodeInfo.UnwrapPing reports for the tokens. GetAction adds 4 for
        /// the record header.
        /// </summary>
        internal override int PullWrapped()
        {
            return 14 + VNodeInfo.UnwrapPing(Unsolicited, CV_LABEL_TYPE.ScrollOwner);
        }

        internal override int GetAction()
        {
            return PullWrapped() + 4;
        }
        #endregion //BIFF
        #endregion //Redefinitions
    }

    /// <summary>
    /// Record carrying a text string and four integer values; it is parsed from bytes with
    /// OnLayerAdded or created from text with GenProtoFull, and it is written only when the text is
    /// non-empty.
    /// </summary>
    internal class PpidGeneration : StartReader
    {
        #region Fields
        private readonly int DeleteRoles;

        internal int FileKey;
        internal int MovedToPath;
        internal int DefaultMod;
        internal int LocalRaw;
        private string BlockedJobs;

        #endregion

        #region Constructors
        private PpidGeneration(int IsArbiter)
        {
            DeleteRoles = IsArbiter;
        }

        /// <summary>
        /// Reads four values at offsets 2, 4, 6 and 8, then decodes UTF-16 text from offset 10 up
        /// to two bytes before the end; offset 0 is not read. E.g. a 30-byte array yields 18 bytes
        /// of text, or 9 characters.
        /// </summary>
        private PpidGeneration(int EndRegex, byte[] InReceive)
            : this(EndRegex)
        {
            FileKey = FlexCel.Core.AXmlContainer.EndOfLine4(InReceive, 2);
            MovedToPath = FlexCel.Core.AXmlContainer.EndOfLine4(InReceive, 4);
            DefaultMod = FlexCel.Core.AXmlContainer.EndOfLine4(InReceive, 6);
            LocalRaw = FlexCel.Core.AXmlContainer.EndOfLine4(InReceive, 8);
            BlockedJobs = System.Text.Encoding.Unicode.GetString(InReceive, 10, InReceive.Length - 10 - 2);
        }

        internal static PpidGeneration OnLayerAdded(int ItemId, byte[] CallbackUri)
        {
            return new PpidGeneration(ItemId, CallbackUri);
        }

        /// <summary>
        /// Creates a record with id 0x800 from text alone; the four integer values stay zero.
        /// </summary>
        internal static PpidGeneration GenProtoFull(string Information)
        {
            return new PpidGeneration(0x800)
            {
                BlockedJobs = Information
            };
        }
        #endregion

        #region Properties
        internal override int SubValue
        {
            get { return DeleteRoles; }
        }

        internal string LockHandler
        {
            get { return BlockedJobs; }
            set { BlockedJobs = value; }
        }

        /// <summary>
        /// Text capped at 255 characters (0xFF); longer text is cut, and null or shorter text is
        /// returned as is. Writing and both size methods use this value, so they agree.
        /// </summary>
        private string TopBlock
        {
            get
            {
                if (BlockedJobs == null || BlockedJobs.Length <= 0xFF) return BlockedJobs;
                return BlockedJobs.Substring(0, 0xFF);
            }
        }

        #endregion

        #region Redefinitions
        #region BIFF

        /// <summary>
        /// Writes nothing when the text is null or empty, matching the zero returned by GetAction
        /// and PullWrapped. Otherwise writes a header sized as 12 plus the encoded text, then
        /// 0x800, the four values in the order the constructor reads them, the text and a closing
        /// zero.
        /// </summary>
        internal override void GetImports(FileActions PrivateWrite, InstanceProxy MinVersion, int ClassOrder)
        {
            if (BlockedJobs == null || BlockedJobs.Length == 0) return;
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(TopBlock);

            PrivateWrite.AddSubClassMap((ushort)DeleteRoles, (ushort)(bytes.Length + 12));

            PrivateWrite.TestFloat(0x800);
            PrivateWrite.EndOfLine3(FileKey);
            PrivateWrite.EndOfLine3(MovedToPath);
            PrivateWrite.GetJobNames(DefaultMod);
            PrivateWrite.GetJobNames(LocalRaw);
            PrivateWrite.DeleteFromSEL(bytes, bytes.Length);
            PrivateWrite.TestFloat(0);
        }

        internal override int GetAction()
        {
            if (BlockedJobs == null || BlockedJobs.Length == 0) return 0;
            return PullWrapped() + 4;
        }

        /// <summary>
        /// 12 bytes of fixed fields plus the UTF-16 byte count of the capped text: 300 characters
        /// are capped to 255 and count as 510 + 12 = 522.
        /// </summary>
        internal override int PullWrapped()
        {
            if (BlockedJobs == null || BlockedJobs.Length == 0) return 0;
            return 12 + System.Text.Encoding.Unicode.GetByteCount(TopBlock);
        }

        /// <summary>
        /// A member-wise copy shares the string, which cannot be changed in place, so the copy and
        /// the original stay independent.
        /// </summary>
        protected override StartReader GetVimCatalog(ClientMap NoMatches)
        {
            return (StartReader)MemberwiseClone();
        }

        #endregion //BIFF
        #endregion //Redefinitions
    }

    /// <summary>
    /// UShortConstant, FakeRegistry, Section, Language and ParamTable add nothing to the
    /// ActionJackson base; they only pass id, data and the continuation on to it.
    /// </summary>
    internal class UShortConstant : FlexCel.Core.ActionJackson
    {
        internal UShortConstant(int Synthesized, byte[] MINUTE, ValueConverter OptionOne) : base(Synthesized, MINUTE, OptionOne) 
        {
        }
    }

    internal class FakeRegistry : FlexCel.Core.ActionJackson
    {
        internal FakeRegistry(int RotateCCW, byte[] HasGetHashCode, ValueConverter RotateZoom) : base(RotateCCW, HasGetHashCode, RotateZoom) 
        {
        }
    }

    internal class Section : FlexCel.Core.ActionJackson
    {
        internal Section(int IsListening, byte[] DataType, ValueConverter IsCacheValid) : base(IsListening, DataType, IsCacheValid) 
        {
        }
    }

    /// <summary>
    /// Record whose 8-byte data starts with 0x1c1 and keeps EndKey at offset 4; OnFrameLeave writes
    /// a complete record of this kind for a recalculation version without needing an instance.
    /// </summary>
    internal class ReactiveList : FlexCel.Core.ActionJackson
    {
        public const int TestTimeZone = 8;
        internal ReactiveList(int IsCustom, byte[] Forename, ValueConverter Formats) : base(IsCustom, Forename, Formats) 
        {
        }

        /// <summary>
        /// Creates the record with id 0x1c1 and 8 zero bytes, writes the 0x1c1 marker at offset 0
        /// through ASeqIEnumWorks, then stores the number.
        /// </summary>
        public ReactiveList(long DataSubtypeId) : base(0x1c1, new byte[8], null)
        {
            ASeqIEnumWorks();
            EndKey = DataSubtypeId;
        }

        public long EndKey
        {
            get
            {
                // Missing data or data shorter than 8 bytes reads as 0 rather than failing.
                if (HmacSha384 == null || HmacSha384.Length < 8) return 0;
                return WordBoundary1(4);
            }

            set
            {
                // Missing or short data is replaced by a fresh 8-byte array with the marker
                // rewritten, so the value is stored at offset 4 of a full-length array.
                if (HmacSha384 == null || HmacSha384.Length < 8)
                {
                    HmacSha384 = new byte[8];
                    ASeqIEnumWorks();
                }

                FlexCel.Core.AXmlContainer.CreatePush(HmacSha384, 4, value);
            }
        }

        private void ASeqIEnumWorks()
        {
            RemoveFolder(0, 0x1c1);
        }

        /// <summary>
        /// Writes a 12-byte record directly: 0x1c1 at offset 0, 8 at offset 2 as the size of the
        /// part after the first four bytes, 0x1c1 again at offset 4, and the number SetIsEnabled
        /// gives for DefaultCharset at offset 8.
        /// </summary>
        internal static void OnFrameLeave(FileActions JobStoreClass, InstanceProxy IsCovariant, FlexCel.Core.TRecalcVersion DefaultCharset)
        {
            byte[] data = new byte[12];
            FlexCel.Core.AXmlContainer.SimpleFieldGet(data, 0, 0x1c1);
            FlexCel.Core.AXmlContainer.SimpleFieldGet(data, 2, 8);
            FlexCel.Core.AXmlContainer.SimpleFieldGet(data, 4, 0x1c1);
            FlexCel.Core.AXmlContainer.CreatePush(data, 8, SetIsEnabled(DefaultCharset));

            JobStoreClass.DeleteFromSEL(data, data.Length);
        }

        /// <summary>
        /// Maps each named Excel version to its own fixed number, with LatestKnownExcelVersion
        /// sharing the number of Excel2021. AlwaysRecalc, SameAsInputFile and any other value raise
        /// ErrInternal, so callers must turn those choices into a concrete version first.
        /// </summary>
        public static long SetIsEnabled(FlexCel.Core.TRecalcVersion TrueBool)
        {
            switch (TrueBool)
            {
                case FlexCel.Core.TRecalcVersion.Excel2003:
                    return 114210;

                case FlexCel.Core.TRecalcVersion.Excel2007:
                    return 125725;

                case FlexCel.Core.TRecalcVersion.Excel2010:
                    return 145621;

                case FlexCel.Core.TRecalcVersion.Excel2013:
                    return 152511;

                case FlexCel.Core.TRecalcVersion.Excel2016:
                    return 171027;

                case FlexCel.Core.TRecalcVersion.Excel2019:
                    return 179021;

                case FlexCel.Core.TRecalcVersion.LatestKnownExcelVersion:
                case FlexCel.Core.TRecalcVersion.Excel2021:
                    return 191029;

                case FlexCel.Core.TRecalcVersion.AlwaysRecalc:
                case FlexCel.Core.TRecalcVersion.SameAsInputFile:
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
                    break;

                default:
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
                    break;
            }

            return 0;
        }
    }

    class Language : FlexCel.Core.ActionJackson
    {
        internal Language(int AllPlans, byte[] PROMPT, ValueConverter InternalTcpIp) : base(AllPlans, PROMPT, InternalTcpIp)
        {
        }
    }
    internal class ParamTable : FlexCel.Core.ActionJackson
    {
        internal ParamTable(int DelayStatus, byte[] SessionMode, ValueConverter Predecessor) : base(DelayStatus, SessionMode, Predecessor) 
        {
        }
    }

    /// <summary>
    /// Record of pane splits, with id 65 by default. CallVirt and StartTimeout hold the row and
    /// column splits that decide which panes exist, MinorVersion and IfKeywordRole follow them when
    /// PutPage moves a split, and LinenumStart holds the active pane code.
    /// </summary>
    internal class ValueGetter : StartReader
    {
        #region Fields
        internal int Local;
        internal int CallVirt;
        internal int StartTimeout;
        internal int MinorVersion;
        internal int IfKeywordRole;
        internal int LinenumStart;
        #endregion Fields

        #region Constructors

        internal ValueGetter()
        {
            Local = 65;
        }

        /// <summary>
        /// Reads five values at offsets 0, 2, 4, 6 and 8 in the order StartTimeout, CallVirt,
        /// MinorVersion, IfKeywordRole, LinenumStart; GetImports writes them back in that same
        /// order.
        /// </summary>
        internal ValueGetter(int SpaRoom5, byte[] Encyclopedia)
        {
            Local = SpaRoom5;
            StartTimeout = FlexCel.Core.AXmlContainer.EndOfLine4(Encyclopedia, 0);
            CallVirt = FlexCel.Core.AXmlContainer.EndOfLine4(Encyclopedia, 2);
            MinorVersion = FlexCel.Core.AXmlContainer.EndOfLine4(Encyclopedia, 4);
            IfKeywordRole = FlexCel.Core.AXmlContainer.EndOfLine4(Encyclopedia, 6);
            LinenumStart = FlexCel.Core.AXmlContainer.EndOfLine4(Encyclopedia, 8);
        }

        #endregion Constructors

        #region Properties
        internal override int SubValue { get { return Local; } }


        #endregion

        #region Methods

        /// <summary>
        /// Changes the active pane code to one that exists for the current splits: code 0 needs
        /// both splits, 1 a column split, 2 a row split, and 3 is always valid. E.g. code 0 with
        /// StartTimeout 0 and CallVirt 5 becomes 2, and with no splits it becomes 3. Codes outside
        /// 0 to 3 are left alone.
        /// </summary>
        internal void TestParam()
        {
            switch (LinenumStart)
            {
                case 0:
                    if (StartTimeout > 0)
                    {
                        if (CallVirt <= 0)
                            LinenumStart = 1;
                    }
                    else
                    {
                        if (CallVirt > 0)
                            LinenumStart = 2;
                        else
                            LinenumStart = 3;
                    }

                    break;

                case 1:
                    if (StartTimeout <= 0)
                        LinenumStart = 3;
                    break;

                case 2:
                    if (CallVirt <= 0)
                        LinenumStart = 3;

                    break;

                case 3:
                    break;
            }
        }

        /// <summary>
        /// A split of zero or less counts as no split; a row split selects the lower panes and a
        /// column split the right panes.
        /// </summary>
        internal FlexCel.Core.TPanePosition UploadTextFile()
        {
            if (CallVirt <= 0)
            {
                if (StartTimeout <= 0)
                    return FlexCel.Core.TPanePosition.UpperLeft;
                else
                    return FlexCel.Core.TPanePosition.UpperRight;
            }
            else
            {
                if (StartTimeout <= 0)
                    return FlexCel.Core.TPanePosition.LowerLeft;
                else
                    return FlexCel.Core.TPanePosition.LowerRight;
            }
        }

        /// <summary>
        /// Tells whether the given pane exists with the current splits: UpperLeft always does,
        /// UpperRight needs a column split, LowerLeft a row split, and all four exist when both
        /// splits are set.
        /// </summary>
        internal bool FindUsesLimit(FlexCel.Core.TPanePosition ObjectsLoaded)
        {
            if (CallVirt <= 0)
            {
                if (StartTimeout <= 0)
                    return ObjectsLoaded == FlexCel.Core.TPanePosition.UpperLeft;
                else
                    return ObjectsLoaded == FlexCel.Core.TPanePosition.UpperLeft || ObjectsLoaded == FlexCel.Core.TPanePosition.UpperRight;
            }
            else
            {
                if (StartTimeout <= 0)
                    return ObjectsLoaded == FlexCel.Core.TPanePosition.UpperLeft || ObjectsLoaded == FlexCel.Core.TPanePosition.LowerLeft;
                else
                    return true;
            }
        }

        /// <summary>
        /// Moves the splits when whole rows or columns are inserted or removed before them, and
        /// does nothing unless StartTag is true. Rows count only for a range spanning every column
        /// that starts above the row split, columns only for a range spanning every row that starts
        /// left of the column split.
        /// </summary>
        internal void PutPage(FlexCel.Core.TXlsCellRange ValueIndex, int RequiredText, int ToolWindow, bool StartTag)
        {
            if (!StartTag) return;

            int lines = CallVirt;
            if (RequiredText != 0 && ValueIndex.Left <= 0 && ((ValueIndex.Right >= FlexCel.Core.FlxConsts.Max_Columns) && (ValueIndex.Top < lines)))
            {
                // The split moves by RowCount times RequiredText but never below the range's Top:
                // split 5, Top 2, RowCount 3 and RequiredText 1 give 8, while RequiredText -1 with
                // RowCount 10 gives max(-5, 2) = 2.
                CallVirt = Math.Max(lines + ValueIndex.RowCount * RequiredText, ValueIndex.Top);
                MinorVersion = CallVirt;
            }

            int cols = StartTimeout;
            if (ToolWindow != 0 && ValueIndex.Top <= 0 && ValueIndex.Bottom >= FlexCel.Core.FlxConsts.Max_Rows && ValueIndex.Left < cols)
            {
                // Same rule for columns, using ColCount, ToolWindow and Left; IfKeywordRole takes
                // the new column split.
                StartTimeout = Math.Max(cols + ValueIndex.ColCount * ToolWindow, ValueIndex.Left);
                IfKeywordRole = StartTimeout;
            }
        }

        #endregion

        #region Redefinitions

        /// <summary>
        /// Writes the base data, then 65, the four position values narrowed to 16 bits, and the
        /// active pane code as a single byte.
        /// </summary>
        internal override void RegisterFile(OtherSource TopFrames, int Tenant, RgbaFunction CommandType)
        {
            base.RegisterFile(TopFrames, Tenant, CommandType);
            TopFrames.ParseCode(65);
            TopFrames.ConvertToBson((ushort)StartTimeout);
            TopFrames.ConvertToBson((ushort)CallVirt);
            TopFrames.ConvertToBson((ushort)MinorVersion);
            TopFrames.ConvertToBson((ushort)IfKeywordRole);
            TopFrames.ParseCode((byte)LinenumStart);
        }

        #region BIFF

        /// <summary>
        /// Passes MinorVersion and IfKeywordRole to OrderDao first, then writes the header with id
        /// Local and the five values as 16-bit numbers, which make up the 10 bytes PullWrapped
        /// reports.
        /// </summary>
        internal override void GetImports(FileActions RawDocument, InstanceProxy DefaultCursor, int FontSize)
        {
            OrderDao.CreateWithTag(MinorVersion);
            OrderDao.ParseElements(IfKeywordRole);

            RawDocument.AddSubClassMap((ushort)Local, (ushort)(PullWrapped()));

            RawDocument.TestFloat((ushort)StartTimeout);
            RawDocument.TestFloat((ushort)CallVirt);
            RawDocument.TestFloat((ushort)MinorVersion);
            RawDocument.TestFloat((ushort)IfKeywordRole);
            RawDocument.TestFloat((ushort)LinenumStart);
        }

        internal override int GetAction()
        {
            return PullWrapped() + 4;
        }

        internal override int PullWrapped()
        {
            return 10;
        }

        /// <summary>
        /// A plain member-wise copy is enough because every field of this record is an int.
        /// </summary>
        protected override StartReader GetVimCatalog(ClientMap IsProcessed)
        {
            return (StartReader)MemberwiseClone();
        }
        #endregion //BIFF
        #endregion //Redefinitions
    }
}
