/*
 * Reads and rewrites a sector-based container held in a Stream. The container has an allocation
 * table, 128-byte directory entries linked as a tree, and a mini-stream for small streams. A
 * caller opens one named stream with AddNamespace or ThrowException and then reads it sequentially
 * through AssertLess; the current entry (Providers) and the read offset (TheEtagRequest) are
 * shared by every read member. RunRedo copies the container to a new stream, emptying one stream
 * so the typed write methods can append its data, optionally encrypted through IoDispatcher.
 * Dispose then calls IsClass to write the final entry, header and tables. OnBufferClosed writes a
 * separate container holding one storage and everything under it.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Collections.Generic;

using Microsoft.Win32;


namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Class that handles xls and ole streams. It can add files, remove files, copy files and read/write from a given file.
    /// This is a low level class and doesn't know anything about xls formats. To read/write xls files use ExcelFile.
    /// This class can be used by itself to pack several files together (for instance, a zip would be easier to use).
    /// Always use a try finally block after constructing this class to be sure the Dispose method is called and no memory is leaked.
    /// </summary>
    internal class ResetPassword : IDisposable, ComponentDTO
    {
        #region private variables
        /// <summary>
        /// Size in bytes of one directory entry; directory sectors are scanned in steps of it, so a
        /// 512-byte sector holds four entries.
        /// </summary>
        private const int RootSize = 128;
        /// <summary>
        /// Byte count WriteIndent writes right after the header: HeaderMsat slots of 4 bytes (109 ×
        /// 4 = 436).
        /// </summary>
        private const int MsatSize = 436;
        /// <summary>
        /// Table sector numbers that fit after the header; any beyond this go into chained DIF
        /// sectors.
        /// </summary>
        private const int HeaderMsat = 109;
        /// <summary>
        /// Bytes per mini-table entry, used to turn BlackBranch.Count into a byte size.
        /// </summary>
        private const int ChunkSize = 4;
        /// <summary>
        /// Chain terminator: every chain walk stops on it and every new chain is closed with it.
        /// </summary>
        private const uint MsatEof = 0xFFFFFFFE;
        /// <summary>
        /// Written into unused DIF slots and as the link of the last DIF sector.
        /// </summary>
        private const uint FreeSect = 0xFFFFFFFF;
        /// <summary>
        /// GoForward writes DifSect for each DIF sector and FatSect for each table sector in the
        /// table it builds.
        /// </summary>
        private const uint DifSect = 0xFFFFFFFC;
        private const uint FatSect = 0xFFFFFFFD;

        /// <summary>
        /// Set when the parsed header reports LayoutCache; the constructor then returns before
        /// loading the tables, sector buffer or IoDispatcher, which stay null.
        /// </summary>
        internal bool RemoteUrl;
        /// <summary>
        /// Stream being read; RunRedo replaces it with the output stream, and every later read and
        /// write goes there.
        /// </summary>
        private Stream IdParent;
        /// <summary>
        /// Parsed header; gives the sector size (ExternalUrl), the mini sector size (MethodFlags),
        /// their shifts (IsThis, IsPrivate), the Nextpage size cutoff for mini storage and the
        /// first directory sector (OnExpression). Several fields are rewritten before the header is
        /// written back.
        /// </summary>
        private readonly UshortParser EventsJson;
        /// <summary>
        /// Allocation table: VisitRuleSet returns a chain's next sector and NewJob walks a given
        /// number of steps. After RunRedo it is the table being built for the output.
        /// </summary>
        private JsonConvert FileFlags;
        /// <summary>
        /// Mini table, walked with GetWorkItem and LimitedQuery to find the mini sectors of small
        /// streams.
        /// </summary>
        private readonly BlackBranch StateUnfocused;
        /// <summary>
        /// Sector buffer over IdParent used by AssertLess and FindNext; RunRedo recreates it so
        /// that it targets the output stream.
        /// </summary>
        private EmptyList CurrentLM;
        /// <summary>
        /// Directory entry 0; its RequestID is the chain that holds the mini sectors. RunRedo
        /// clears it.
        /// </summary>
        private InheritedType TestEvent;
        /// <summary>
        /// Encryption holder; when its OwnerType is set, the encrypting write methods pass their
        /// data through it along with PipelineHooks and Truncator.
        /// </summary>
        private readonly NotInQualifier IoDispatcher;
        /// <summary>
        /// Disposed flag; most members throw ObjectDisposedException named by OnPrepared once it is
        /// set.
        /// </summary>
        private bool EducatorConstructor;
        /// <summary>
        /// Entry of the stream currently being read or written; null until AddNamespace or RunRedo
        /// sets it.
        /// </summary>
        private InheritedType Providers;
        /// <summary>
        /// Read offset inside the open stream.
        /// </summary>
        private long TheEtagRequest;
        /// <summary>
        /// Write mode: false after construction and set by RunRedo. Read members reject calls while
        /// it is set, and write members reject calls while it is clear.
        /// </summary>
        private bool Opportunities;
        private readonly string OnPrepared = "TOle2File";
        /// <summary>
        /// Output offset of the rewritten stream's directory entry, set by RunRedo so IsClass can
        /// overwrite that entry with the final size; -1 until then.
        /// </summary>
        private long CommandConfig = -1L;

        #endregion

        #region constructor / destructor

        internal ResetPassword(Stream Libexec)
            : this(Libexec, false)
        {
        }
        #endregion

        #region public And Internal

        /// <summary>
        /// Parses the header at the stream's current position. All later offsets come from
        /// EventsJson.DetectLoops relative to that start.
        /// </summary>
        internal ResetPassword(Stream NeedDetail, bool MyselfConst)
        {
            IdParent = NeedDetail;
            // Saved so the LayoutCache return leaves the stream where the caller had it.
            long OldPos = NeedDetail.Position;
            EventsJson = new UshortParser(IdParent, MyselfConst);
            if (EventsJson.LayoutCache)
            {
                RemoteUrl = true;
                IdParent.Position = OldPos;
                return;
            }

            // The mini table is read after the allocation table because SkipAssembly's result is
            // passed to ResolvePrefix.
            FileFlags = JsonConvert.SkipAssembly(EventsJson, IdParent);
            StateUnfocused = BlackBranch.ResolvePrefix(EventsJson, IdParent, FileFlags);

            TestEvent = GetAllGroups();
            CurrentLM = new EmptyList(EventsJson, IdParent);
            // Created with a null argument; writes skip encryption while its OwnerType is null.
            IoDispatcher = new NotInQualifier(null);
        }


        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing">true: safe to free managed resources</param>
        protected virtual void Dispose(bool disposing)
        {
            // IsClass runs before the flag is set because IsClass throws once the flag is set; a
            // second Dispose does nothing.
            if (disposing && !EducatorConstructor)
            {
                IsClass();
                EducatorConstructor = true;

            }

        }

        /// <summary>
        /// Gets the underline Encryption for this class.
        /// </summary>
        public NotInQualifier ResolvedLinkTo
        {
            get { return IoDispatcher; }
        }


        /// <summary>
        /// Flat search over every directory slot, ignoring tree links and case. Returns a copy of
        /// the first matching entry, or null.
        /// </summary>
        internal InheritedType DoReplace(string MenuOrder)
        {

            if (EducatorConstructor) throw new System.ObjectDisposedException(OnPrepared);

            // One sector buffer is reused for each directory sector; with 512-byte sectors the
            // slots start at 0, 128, 256 and 384.
            byte[] FileName = new byte[EventsJson.ExternalUrl];

            long Start = EventsJson.OnExpression;
            while (Start != MsatEof)
            {
                IdParent.Seek(EventsJson.DetectLoops(Start), SeekOrigin.Begin);
                IdParent.AssertCorrect(FileName, 0, FileName.Length, false);

                for (int i = 0; i < (long)EventsJson.ExternalUrl; i += RootSize)
                {
                    if (string.Equals(InheritedType.StructBasic(FileName, i), MenuOrder, StringComparison.OrdinalIgnoreCase))
                    {
                        //found a file
                        byte[] TempDe = new byte[RootSize];
                        Array.Copy(FileName, i, TempDe, 0, TempDe.Length);

                        return new InheritedType(TempDe);
                    }
                }
                Start = FileFlags.VisitRuleSet(Start);
            }

            //file Not found
            return null;

        }

        /// <summary>
        /// Returns the raw entry attached to the path's node; DrawImage builds the tree with these
        /// copies attached.
        /// </summary>
        internal InheritedType MapReduceMax(string IsWrapper)
        {
            MyBinaryReader BinaryTree;
            MvxWpfView QLeaf = DrawImage(IsWrapper, out BinaryTree);
            if (QLeaf == null) return null;

            return QLeaf.DefaultCulture;
        }

        /// <summary>
        /// The first character is dropped and the rest is split on '\0', one name per level.
        /// "\0A\0B" gives ["A","B"]: "A" must match node 0 or a node reached through sibling links,
        /// and "B" must match a node under that one's child link. An empty string returns null.
        /// </summary>
        internal MvxWpfView DrawImage(string RegisterValue, out MyBinaryReader IsValidCss)
        {
            IsValidCss = null;
            if (EducatorConstructor) throw new ObjectDisposedException(OnPrepared);

            if (RegisterValue.Length < 1) return null;
            // Out-of-range links and cycles are reported before the recursive search walks the
            // tree.
            IsValidCss = AddEffect(true);
            CheckTree(IsValidCss);
            string[] Split = RegisterValue.Substring(1).Split(new char[] { '\0' });

            return ToHashSet(IsValidCss, IsValidCss[0], Split, 0);
        }

        /// <summary>
        /// Searches the tree level by level. On a name match it returns the node at the last level,
        /// or else descends the child link (PersonName) with the next name. On a mismatch it
        /// searches the DocumentStart subtree and then the UseFullRange subtree at the same level.
        /// </summary>
        private MvxWpfView ToHashSet(MyBinaryReader ContentPreview, MvxWpfView Anonymous, string[] StatusId, int LeaseDuration)
        {
            if (LeaseDuration >= StatusId.Length) return null;

            if (string.Equals(Anonymous.Reservation, StatusId[LeaseDuration], StringComparison.OrdinalIgnoreCase))
            {
                if (LeaseDuration == StatusId.Length - 1) return Anonymous;

                // A match with no child cannot satisfy the remaining names, and its siblings are
                // not tried.
                if (Anonymous.PersonName < 0) return null;
                return ToHashSet(ContentPreview, ContentPreview[Anonymous.PersonName], StatusId, LeaseDuration + 1);
            }

            if (Anonymous.DocumentStart >= 0)
            {
                MvxWpfView BottomPane = ToHashSet(ContentPreview, ContentPreview[Anonymous.DocumentStart], StatusId, LeaseDuration);
                if (BottomPane != null) return BottomPane;
            }
            if (Anonymous.UseFullRange >= 0)
            {
                MvxWpfView MidToMid = ToHashSet(ContentPreview, ContentPreview[Anonymous.UseFullRange], StatusId, LeaseDuration);
                if (MidToMid != null) return MidToMid;
            }


            return null;
        }

        /// <summary>
        /// Collects the path of every node whose type is OutOfMemory. Sibling links keep the
        /// prefix, and the child link appends "\0" plus the node's name. With a root "R" and a
        /// child stream "S", "S" is added as "\0R\0S", the form DrawImage accepts.
        /// </summary>
        private void ParseInclude(MyBinaryReader FormName, List<string> Patterns, int TimeFormatDay, string MyList)
        {
            if (TimeFormatDay >= FormName.Count || TimeFormatDay < 0) return;

            MvxWpfView T = FormName[TimeFormatDay];
            if (T.Changing == CallStackItem.OutOfMemory)
            {
                Patterns.Add(MyList + "\0" + T.Reservation);
            }

            if (T.DocumentStart >= 0) ParseInclude(FormName, Patterns, T.DocumentStart, MyList);
            if (T.UseFullRange >= 0) ParseInclude(FormName, Patterns, T.UseFullRange, MyList);
            if (T.PersonName >= 0) ParseInclude(FormName, Patterns, T.PersonName, MyList + "\0" + T.Reservation);
        }

        internal string[] ProcessObject()
        {
            List<string> Patterns = new List<string>();

            // Built without raw copies because only names, types and links are needed.
            MyBinaryReader BinaryTree = AddEffect(false);
            CheckTree(BinaryTree);
            ParseInclude(BinaryTree, Patterns, 0, string.Empty);
            return Patterns.ToArray();
        }



        /// <summary>
        /// Reads only the first slot of the first directory sector, which is entry 0.
        /// </summary>
        internal InheritedType GetAllGroups()
        {
            if ((EducatorConstructor)) throw new ObjectDisposedException(OnPrepared);

            byte[] RootStore = new byte[RootSize];
            long Start = EventsJson.OnExpression;
            IdParent.Seek(EventsJson.DetectLoops(Start), SeekOrigin.Begin);
            IdParent.AssertCorrect(RootStore, 0, RootStore.Length, false);


            return new InheritedType(RootStore);
        }

        internal void ThrowException(string Combiner)
        {
            AddNamespace(Combiner, false);
        }

        /// <summary>
        /// When SelectColumns is true, a missing name returns false instead of being reported as
        /// ErrFileIsNotXLS.
        /// </summary>
        internal bool AddNamespace(string MessageHandler, bool SelectColumns)
        {
            if (EducatorConstructor) throw new System.ObjectDisposedException(OnPrepared);

            if (Opportunities) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { MessageHandler });

            // A leading '\0' selects path lookup; any other name uses the flat scan. The length
            // test sends "" to DoReplace instead of indexing it.
            if (MessageHandler.Length > 0 && MessageHandler[0] == 0) Providers = MapReduceMax(MessageHandler);
            else Providers = DoReplace(MessageHandler);

            if (Providers == null)
            {
                if (SelectColumns) return false;
                PartialInvoker.BinaryGcd(XlsErr.ErrFileIsNotXLS, new object[0]);
            }

            TheEtagRequest = 0;

            return true;
        }

        /// <summary>
        /// Readable size: the entry's Cres3 only when its type is OutOfMemory. With no stream open,
        /// or a non-stream entry, it is 0, so every read hits the end at once.
        /// </summary>
        internal long IsVerbatim
        {
            get
            {
                if (Providers == null || Providers.RunningVersion != CallStackItem.OutOfMemory) return 0;
                return Providers.Cres3;
            }
        }

        /// <summary>
        /// In write mode this returns the bytes written so far (Cres3); otherwise it returns the
        /// read offset. Encrypting writes pass it as the data's position.
        /// </summary>
        public long PipelineHooks
        {
            get
            {
                return Opportunities ? Providers.Cres3 : TheEtagRequest;
            }
            set
            {
                // Accepts 0..IsVerbatim: with a size of 100, 100 (the end) is allowed and 101 is
                // reported.
                if ((Opportunities) || value < 0 || value > IsVerbatim) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });
                TheEtagRequest = value;
            }
        }

        internal bool CheckpointTag
        {
            get
            {
                if (EducatorConstructor) throw new System.ObjectDisposedException(OnPrepared);

                if (Opportunities) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });

                // True at or past the end.
                return (TheEtagRequest >= IsVerbatim);
            }
        }

        internal bool RegisterLocal(int ClientMode)
        {
            if (EducatorConstructor) throw new System.ObjectDisposedException(OnPrepared);

            if (Opportunities) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });

            // True when ClientMode more bytes would reach the end: at position 10 of 15, 5 gives
            // true and 4 gives false. checked raises OverflowException if the sum overflows long.
            return checked(TheEtagRequest + ClientMode) >= IsVerbatim;
        }


        public string FoldersPath
        {
            get
            {
                if (EducatorConstructor) throw new System.ObjectDisposedException(OnPrepared);
                // Empty for streams that are not FileStreams.
                if (IdParent is FileStream) return ((FileStream)IdParent).Name;
                return string.Empty;
            }
        }

        internal void AssertLess(byte[] Pooled, int ExpectedUser)
        {

            // A zero-length buffer or no open stream returns without moving. TestUtcNow passes a
            // null buffer to move the position forward.
            if (Pooled != null && Pooled.Length == 0) return;

            if (Providers == null) return;
            if (Opportunities) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });

            long Size = Providers.Cres3;

            // The message carries the missing byte count: position 100, request 20 and size 110
            // give 10.
            if (TheEtagRequest + ExpectedUser > Size)
            {
                throw new IOException(PartialInvoker.RecordEvents(XlsErr.ErrEofReached, new object[] { checked(TheEtagRequest + ExpectedUser - Size) }));
            }

            // Streams smaller than Nextpage are read through the mini table.
            if (Size < (long)EventsJson.Nextpage)
            {
                //Small File
                long Shifter = 1 << (EventsJson.IsThis - EventsJson.IsPrivate);
                // With IsThis 9 and IsPrivate 6, Shifter is 8. Position 130 is mini index 2.
                // Suppose two mini-table steps from the entry's start give mini sector 11. It then
                // lies in container sector 11>>3 = 1 (Warp), which NewJob finds by walking from
                // entry 0's chain start.
                long Mini = TheEtagRequest >> EventsJson.IsPrivate;
                long Workitem = StateUnfocused.GetWorkItem(Providers.RequestID, Mini);

                long Warp = Workitem >> (EventsJson.IsThis - EventsJson.IsPrivate);
                long MiniJson = FileFlags.NewJob(TestEvent.RequestID, Warp);
                long Written = 0;
                long off = 0;

                while (off < ExpectedUser)
                {
                    CurrentLM.VaryByPolicies(MiniJson);

                    // (11 % 8) << 6 = 192 is the mini sector's byte offset in its container
                    // sector. ReadPos is 130 % 64 + 192 = 194, and the limit 64 + 192 = 256 stops
                    // at the mini sector's end.
                    long uoff = (Workitem % Shifter) << EventsJson.IsPrivate;
                    long ReadPos = TheEtagRequest % (long)EventsJson.MethodFlags + uoff;

                    // TestTimeZone returns the bytes it copied in Written; both counters advance
                    // by that amount.
                    CurrentLM.TestTimeZone(Pooled, off, ref Written, ReadPos, ExpectedUser - off, (long)EventsJson.MethodFlags + uoff);
                    TheEtagRequest = TheEtagRequest + Written;
                    off = off + Written;

                    // The next mini sector is looked up only while bytes remain.
                    if (off < ExpectedUser)
                    {
                        Workitem = StateUnfocused.LimitedQuery(Workitem);
                        Warp = Workitem >> (EventsJson.IsThis - EventsJson.IsPrivate);
                        MiniJson = FileFlags.NewJob(TestEvent.RequestID, Warp);

                    }
                }
            }
            else
            {

                //Large File
                long PosChain = TheEtagRequest >> EventsJson.IsThis;
                // Large streams: sector index position >> IsThis, found by walking the allocation
                // table from the entry's start.
                long Actual = FileFlags.NewJob(Providers.RequestID, PosChain);
                long Written = 0;
                long off = 0;
                while (off < ExpectedUser)
                {
                    CurrentLM.VaryByPolicies(Actual);
                    // Each pass reads from position % sector size up to the sector's end and then
                    // steps to the next sector in the chain.
                    CurrentLM.TestTimeZone(Pooled, off, ref Written, TheEtagRequest % (long)EventsJson.ExternalUrl, ExpectedUser - off, EventsJson.ExternalUrl);
                    TheEtagRequest = TheEtagRequest + Written;
                    if (off < ExpectedUser)
                    {
                        off = off + Written;
                        Actual = FileFlags.VisitRuleSet(Actual);
                    }
                }
            }
        }

        /// <summary>
        /// Writes unencrypted at IdParent's current position; after RunRedo that is just past the
        /// copied sectors, where the stream's chain starts. The entry's size grows by Navigate.
        /// </summary>
        public void TryLoad(byte[] COMPLETED, int Navigate)
        {
            if (EducatorConstructor) throw new System.ObjectDisposedException(OnPrepared);
            if (Providers == null) return;

            if (!(Opportunities)) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });

            IdParent.TestMinimal(COMPLETED, 0, Navigate);

            // Item refers to the same object as Providers, so Cres3 grows in place.
            InheritedType Item = Providers; Item.Cres3 += Navigate;
        }

        /// <summary>
        /// Overwrites bytes at the read position inside the sector CurrentLM last loaded, then
        /// flushes. It loads no sector itself and does not check write mode, so it relies on an
        /// earlier AssertLess having loaded the sector that holds this position.
        /// </summary>
        public void FindNext(byte[] LogsDir)
        {
            if (EducatorConstructor) throw new System.ObjectDisposedException(OnPrepared);
            if (Providers == null) return;
            if (Providers.Cres3 < (long)EventsJson.Nextpage)
            {
                long Shifter = 1 << (EventsJson.IsThis - EventsJson.IsPrivate);
                long Chain = TheEtagRequest >> EventsJson.IsPrivate;
                long Workitem = StateUnfocused.GetWorkItem(Providers.RequestID, Chain);
                // Same offset arithmetic as the mini-sector read in AssertLess.
                long Dif = (Workitem % Shifter) << EventsJson.IsPrivate;

                long ActualPos = TheEtagRequest % (long)EventsJson.MethodFlags + Dif;
                CurrentLM.RemoveMark(ActualPos, LogsDir, LogsDir.Length);
                CurrentLM.FromResultType(); return;
            }

            CurrentLM.RemoveMark(TheEtagRequest % (long)EventsJson.ExternalUrl, LogsDir, LogsDir.Length);
            CurrentLM.FromResultType();
        }

        /// <summary>
        /// Encrypts the whole buffer with offset 0 and length RootVisual at the current write
        /// position, then appends it.
        /// </summary>
        public void SetupBase(byte[] DelegateToken, int RootVisual)
        {
            if (IoDispatcher != null)
            {
                if (IoDispatcher.OwnerType != null)
                {
                    DelegateToken = IoDispatcher.OwnerType.GetTileBounds(DelegateToken, PipelineHooks, 0, RootVisual, IoDispatcher.Truncator);
                }
            }
            TryLoad(DelegateToken, RootVisual);
        }

        /// <summary>
        /// Appends a slice without encryption.
        /// </summary>
        public void Forward3(byte[] ContentFormat, int RecentData, int AssignmentsId)
        {
            if (EducatorConstructor) throw new ObjectDisposedException(OnPrepared);
            if (Providers == null) return;

            if (!Opportunities) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });
            IdParent.TestMinimal(ContentFormat, RecentData, AssignmentsId);
            InheritedType Item = Providers; 
            Item.Cres3 += AssignmentsId;
        }

        /// <summary>
        /// Writes two values little-endian without encryption; 0x0809 and 0x0010 become 09 08 10
        /// 00. Truncator then holds the second value, which later encrypted writes pass to
        /// OwnerType.
        /// </summary>
        public void NormalizeLine(ushort INCREASING, ushort ReceiveCalls)
        {
            byte[] Data = new byte[] { (byte)INCREASING, (byte)(INCREASING >> 8), (byte)ReceiveCalls, (byte)(ReceiveCalls >> 8) };
            TryLoad(Data, Data.Length);
            IoDispatcher.Truncator = ReceiveCalls;
        }

        /// <summary>
        /// Appends a slice encrypted at the position before the write.
        /// </summary>
        public void Reserved0(byte[] LabelIndent, int ViewBag, int ApprovedScope)
        {
            if (EducatorConstructor) throw new ObjectDisposedException(OnPrepared);
            if (Providers == null) return;

            if (!Opportunities) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });
            if (IoDispatcher != null)
            {
                if (IoDispatcher.OwnerType != null)
                {
                    LabelIndent = IoDispatcher.OwnerType.GetTileBounds(LabelIndent, PipelineHooks, ViewBag, ApprovedScope, IoDispatcher.Truncator);
                }
            }

            IdParent.TestMinimal(LabelIndent, ViewBag, ApprovedScope);
            InheritedType Item = Providers; 
            Item.Cres3 += ApprovedScope;
        }

        public void SetModifiers(byte InheritsType)
        {
            if (EducatorConstructor) throw new System.ObjectDisposedException(OnPrepared);
            if (Providers == null) return;

            if (!Opportunities) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });
            if (IoDispatcher != null)
            {
                if (IoDispatcher.OwnerType != null)
                {
                    // The single byte is encrypted at the current position before being written.
                    InheritsType = IoDispatcher.OwnerType.SetDisplayName(InheritsType, PipelineHooks, IoDispatcher.Truncator);
                }
            }

            IdParent.WriteByte(InheritsType);

            InheritedType Item = Providers; 
            Item.Cres3 += 1;
        }

        public void SlopesEqual(ushort BindByName)
        {
            if (EducatorConstructor) throw new System.ObjectDisposedException(OnPrepared);
            if (Providers == null) return;
            if (!(Opportunities)) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });
            if (IoDispatcher != null)
            {
                if (IoDispatcher.OwnerType != null)
                {
                    BindByName = IoDispatcher.OwnerType.SafeConvert(BindByName, PipelineHooks, IoDispatcher.Truncator);
                }
            }
            // Low byte first, so 0x1234 is written as 34 12.
            IdParent.WriteByte((byte)BindByName);
            IdParent.WriteByte((byte)(BindByName >> 8));

            InheritedType Item = Providers; 
            Item.Cres3 += 2;
        }

        /// <summary>
        /// Encryption happens before the open-entry and write-mode checks. The result goes out
        /// little-endian: 0x11223344 becomes 44 33 22 11.
        /// </summary>
        public void ExecuteHook(uint IsCharSetAuto)
        {
            if (EducatorConstructor) throw new ObjectDisposedException(OnPrepared);
            if (IoDispatcher != null)
            {
                if (IoDispatcher.OwnerType != null)
                {
                    IsCharSetAuto = IoDispatcher.OwnerType.NestedLambda2(IsCharSetAuto, PipelineHooks, IoDispatcher.Truncator);
                }
            }

            if (Providers == null) return;
            if (!(Opportunities)) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });
            IdParent.WriteByte((byte)IsCharSetAuto);
            IdParent.WriteByte((byte)(IsCharSetAuto >> 8));
            IdParent.WriteByte((byte)(IsCharSetAuto >> 16));
            IdParent.WriteByte((byte)(IsCharSetAuto >> 24));

            InheritedType Item = Providers; 
            Item.Cres3 += 4;

        }


        public void FindCandidates(int TopLeftPoint)
        {
            // The bit pattern is kept, so -1 is written as FF FF FF FF.
            ExecuteHook((uint)TopLeftPoint);
        }

        public void WithTimeout(int PictureUrl)
        {
            // Only the low 16 bits are written: 70000 (0x11170) is written as 0x1170.
            NLogApiMerger.GetPerson(PictureUrl);
            SlopesEqual((ushort)PictureUrl);

        }

        public void Length(int OptionValue)
        {
            // Same as WithTimeout except that the value goes to NLogApiMerger.OnNewLine first.
            NLogApiMerger.OnNewLine(OptionValue);
            SlopesEqual((ushort)OptionValue);
        }

        public void HandleJoins(int GuidProperty)
        {
            NLogApiMerger.OnNewLine(GuidProperty);
            // Only the low 8 bits are written, encrypted through SetupBase.
            SetupBase(new byte[] { (byte)GuidProperty }, 1);
        }

        /// <summary>
        /// Returns the stream in use, which is the output after RunRedo.
        /// </summary>
        public Stream QueueRebuild()
        {
            return IdParent;
        }

        /// <summary>
        /// Derives the size from the stream's length minus the offset of the entry's start sector:
        /// a length of 9728 and a start offset of 5120 give 4608. It needs an open entry.
        /// </summary>
        public void MakeGoTo()
        {
            IdParent.Position = IdParent.Length;
            Providers.Cres3 = IdParent.Length - EventsJson.DetectLoops(Providers.RequestID);
        }

        #endregion

        #region private Methods
        /// <summary>
        /// Exact, case-sensitive match, unlike the case-insensitive name lookups elsewhere.
        /// </summary>
        internal static bool Substitute10(string DataTypeValue, string[] Param2)
        {
            for (int i = 0; i < Param2.Length; i++)
            {
                if (DataTypeValue.Equals(Param2[i])) return true;
            }
            return false;
        }

        internal void TestUtcNow(long TraceOutput)
        {
            // Moving backwards is reported as ErrExcelInvalid; moving forwards reads the gap with
            // a null buffer.
            if (PipelineHooks > TraceOutput)
            {
                PartialInvoker.BinaryGcd(XlsErr.ErrExcelInvalid, new object[0]);
            }
            if (TraceOutput > PipelineHooks)
            {
                AssertLess(null, (int)(TraceOutput - PipelineHooks));

            }
        }

        /// <summary>
        /// Marks a node and everything under its child link. At depth 0 only the child link is
        /// followed, so the first node's own siblings stay unmarked; deeper levels follow sibling
        /// links because they belong to the subtree. The early return stops repeat visits.
        /// </summary>
        private void RecenterView(int Fullscreen, MyBinaryReader VerifiedEmail, int JsonResponses)
        {
            if (VerifiedEmail[Fullscreen].OffTarget) return;
            VerifiedEmail[Fullscreen].OffTarget = true;
            if (VerifiedEmail[Fullscreen].PersonName >= 0) RecenterView(VerifiedEmail[Fullscreen].PersonName, VerifiedEmail, JsonResponses + 1);
            if (JsonResponses > 0 && VerifiedEmail[Fullscreen].DocumentStart >= 0) RecenterView(VerifiedEmail[Fullscreen].DocumentStart, VerifiedEmail, JsonResponses + 1);
            if (JsonResponses > 0 && VerifiedEmail[Fullscreen].UseFullRange >= 0) RecenterView(VerifiedEmail[Fullscreen].UseFullRange, VerifiedEmail, JsonResponses + 1);
        }


        /// <summary>
        /// Removes one node from the binary tree formed by the sibling links and sets the index to
        /// its replacement. With no siblings this is -1, with one sibling it is that sibling, and
        /// otherwise it is the leftmost node of the UseFullRange subtree.
        /// </summary>
        private static void GetReport(MyBinaryReader Gearboxratios, ref int CustomMapper)
        {
            if (Gearboxratios[CustomMapper].DocumentStart < 0 && Gearboxratios[CustomMapper].UseFullRange < 0)
            {
                CustomMapper = -1;
                return;
            }

            if (Gearboxratios[CustomMapper].DocumentStart < 0)
            {
                CustomMapper = Gearboxratios[CustomMapper].UseFullRange;
                return;
            }

            if (Gearboxratios[CustomMapper].UseFullRange < 0)
            {
                CustomMapper = Gearboxratios[CustomMapper].DocumentStart;
                return;
            }

            int NodeRight = Gearboxratios[CustomMapper].UseFullRange;
            int R = -1;
            // R stays -1 when the right child itself has no DocumentStart link.
            while (Gearboxratios[NodeRight].DocumentStart >= 0)
            {
                R = NodeRight;
                NodeRight = Gearboxratios[NodeRight].DocumentStart;
            }
            // The replacement takes over the removed node's DocumentStart subtree.
            Gearboxratios[NodeRight].DocumentStart = Gearboxratios[CustomMapper].DocumentStart;

            // A deeper replacement leaves its UseFullRange subtree to its former parent R and
            // takes the removed node's UseFullRange. A direct right child keeps its own.
            if (R >= 0)
            {
                if (Gearboxratios[NodeRight].UseFullRange >= 0) Gearboxratios[R].DocumentStart = Gearboxratios[NodeRight].UseFullRange;
                else Gearboxratios[R].DocumentStart = -1;

                Gearboxratios[NodeRight].UseFullRange = Gearboxratios[CustomMapper].UseFullRange;
            }
            CustomMapper = NodeRight;

        }

        /// <summary>
        /// FindBy is a ref to the parent's link field, so each removal rewrites that link in place.
        /// The loop repeats because a replacement may itself be marked, and index 0 is never
        /// removed.
        /// </summary>
        private void TestMapUInt16(MyBinaryReader DrawChart, ref int FindBy)
        {
            while (FindBy > 0 && DrawChart[FindBy].OffTarget) GetReport(DrawChart, ref FindBy);

            if (FindBy < 0) return;
            if (DrawChart[FindBy].DocumentStart >= 0) TestMapUInt16(DrawChart, ref DrawChart[FindBy].DocumentStart);
            if (DrawChart[FindBy].UseFullRange >= 0) TestMapUInt16(DrawChart, ref DrawChart[FindBy].UseFullRange);
            if (DrawChart[FindBy].PersonName >= 0) TestMapUInt16(DrawChart, ref DrawChart[FindBy].PersonName);
        }


        /// <summary>
        /// Builds the tree and marks every node except 0 whose name equals one of UnsafeToken,
        /// together with all nodes under it. InstanceType is set when such a node has type
        /// PrimitiveList. The marked nodes are then pruned, and RunRedo uses the result to rewrite
        /// links.
        /// </summary>
        private MyBinaryReader ExecuteScalar(string[] UnsafeToken, ref bool InstanceType)
        {
            MyBinaryReader BinaryTree = AddEffect(false);
            CheckTree(BinaryTree);


            //Get all nodes on BinaryTree, and set the OffTarget property on the ones that we are going to delete.
            for (int i = 1; i < BinaryTree.Count; i++)
            {
                if (Substitute10(BinaryTree[i].Reservation, UnsafeToken))
                {
                    RecenterView(i, BinaryTree, 0);
                    if (BinaryTree[i].TwoFactor == MyArray.PrimitiveList) InstanceType = true;
                }
            }

            //Walk the tree and delete nodes with OffTarget==true
            int Root0 = 0;
            // Root0 is a local, so node 0 keeps its index while links below it are rewritten.
            TestMapUInt16(BinaryTree, ref Root0);

            return BinaryTree;
        }


        /// <summary>
        /// Iterative depth-first walk from node 0 over all three links, ignoring negative links. An
        /// index that is out of range or reached twice is reported as ErrExcelInvalid and the walk
        /// stops. An empty tree passes.
        /// </summary>
        private static void CheckTree(MyBinaryReader Tree)
        {
            if (Tree.Count == 0) return;
            bool[] Visited = new bool[Tree.Count];
            Stack<int> Pending = new Stack<int>();
            Pending.Push(0);
            while (Pending.Count > 0)
            {
                int Node = Pending.Pop();
                if (Node < 0) continue;
                if (Node >= Tree.Count || Visited[Node])
                {
                    PartialInvoker.BinaryGcd(XlsErr.ErrExcelInvalid, new object[0]);
                    return;
                }
                Visited[Node] = true;
                MvxWpfView T = Tree[Node];
                Pending.Push(T.DocumentStart);
                Pending.Push(T.UseFullRange);
                Pending.Push(T.PersonName);
            }
        }

        /// <summary>
        /// Creates one node per 128-byte slot of each directory sector in chain order, so a node's
        /// list index equals the entry number the link fields use. When OwnerName is true, each
        /// node also gets its own copy of the entry bytes, separate from the reused sector buffer.
        /// </summary>
        private MyBinaryReader AddEffect(bool OwnerName)
        {

            MyBinaryReader Artifacts = new MyBinaryReader();

            long Start = EventsJson.OnExpression;

            byte[] FileName = new byte[EventsJson.ExternalUrl];
            while (Start != MsatEof)
            {
                IdParent.Seek(EventsJson.DetectLoops(Start), SeekOrigin.Begin);
                IdParent.AssertCorrect(FileName, 0, FileName.Length, false);

                for (int i = 0; i < FileName.Length; i += RootSize)
                {
                    InheritedType Original = null;
                    if (OwnerName)
                    {
                        byte[] TempDe = new byte[RootSize];
                        Array.Copy(FileName, i, TempDe, 0, TempDe.Length);
                        Original = new InheritedType(TempDe);
                    }
                    Artifacts.Add(new MvxWpfView(InheritedType.StructBasic(FileName, i), InheritedType.CheckEnough(FileName, i), InheritedType.TestMySql109(FileName, i), InheritedType.ToHumanCase(FileName, i), InheritedType.DeleteById(FileName, i), InheritedType.IndexerSetter(FileName, i), Original));
                }
                Start = FileFlags.VisitRuleSet(Start);

            }
            return Artifacts;
        }




        /// <summary>
        /// Copies the container to Surname so the stream UserUrl, searched among node 0's children,
        /// can be rewritten; entries named in SuperProp and everything under them are dropped.
        /// Sectors start after header space reserved at Surname's position, and the header is
        /// written later by IsClass.
        /// </summary>
        internal void RunRedo(Stream Surname, string UserUrl, string[] SuperProp)
        {
            if (EducatorConstructor) throw new ObjectDisposedException(OnPrepared);

            if (Opportunities) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });

            CommandConfig = -1;
            int Short_RootStart = -1;
            // Tmp gets one entry for every sector written to Surname, so Tmp.Count is the output
            // index of the next sector.
            JsonConvert Tmp = JsonConvert.SkipAssembly(EventsJson, null);

            int CurrentBlockStart = -1;
            long OldPos = Surname.Position;

            byte[] RootStore = new byte[EventsJson.ExternalUrl];
            byte[] SectorData = new byte[EventsJson.ExternalUrl];

            Providers = null;

            bool SizeNeeded = false;
            MyBinaryReader Alias = null;
            if (SuperProp.Length != 0)
            {
                Alias = ExecuteScalar(SuperProp, ref SizeNeeded);
            }

            int IndexToMove = TestNotSize(UserUrl);
            int Index = -1;

            long Start = EventsJson.OnExpression;
            // Skips the header area so sector 0 of the output starts at the right offset.
            Surname.Seek(EventsJson.EvaluateImage(0, OldPos), SeekOrigin.Begin);

            int CurrentNode = 0;

            while (Start != MsatEof)
            {
                IdParent.Seek(EventsJson.DetectLoops(Start), SeekOrigin.Begin);

                IdParent.AssertCorrect(RootStore, 0, RootStore.Length, false);
                for (int i = 0; i < RootStore.Length; i += RootSize)
                {
                    // Index numbers the slots the way TestNotSize does; CurrentNode numbers them
                    // the same way for Alias.
                    Index++;
                    CallStackItem t = InheritedType.IndexerSetter(RootStore, i);


                    // When a removed entry had type PrimitiveList, every slot is stamped with that
                    // type.
                    if (SizeNeeded) InheritedType.LookupVar(RootStore, i, MyArray.PrimitiveList);
                    // Kept entries take the pruned links, so no link refers to a removed entry.
                    if (Alias != null && !Alias[CurrentNode].OffTarget)
                    {
                        InheritedType.OnInlineDouble(RootStore, i, Alias[CurrentNode].DocumentStart);
                        InheritedType.ChainMatches(RootStore, i, Alias[CurrentNode].UseFullRange);
                        InheritedType.IsValidPath(RootStore, i, Alias[CurrentNode].PersonName);
                    }




                    // Removed entries are cleared. Only large streams, the target and Workspace
                    // entries have their chains handled here; small streams keep their start
                    // values unchanged.
                    if (Alias != null && Alias[CurrentNode].OffTarget) InheritedType.AddContent(RootStore, i);
                    else if ((t == CallStackItem.OutOfMemory && (InheritedType.GetChunkFor(RootStore, i) >= (long)EventsJson.Nextpage || Index == IndexToMove)) || t == CallStackItem.Workspace)
                    {
                        //Will be read/write.
                        //first we need to create new chain and secondly store the number of the chain in rootstore.
                        if (Index != IndexToMove)
                        {
                            // The start is rewritten to Tmp.Count because the copied sectors
                            // occupy the output from that index on. With Tmp.Count at 20 and three
                            // sectors, the start becomes 20 and the entries are 21, 22 and the
                            // terminator.
                            long OldStart = InheritedType.JobsPaused(RootStore, i);
                            long Bytes2Copy = InheritedType.GetChunkFor(RootStore, i);

                            long CopiedSoFar = 0;

                            if (OldStart != MsatEof)
                                InheritedType.WriteDelete(RootStore, i, Tmp.Count); //points to the current start of the list

                            // Copying stops at the chain's end or once whole sectors cover the
                            // entry's size.
                            while (OldStart != MsatEof && CopiedSoFar < Bytes2Copy)
                            {
                                IdParent.Seek(EventsJson.DetectLoops(OldStart), SeekOrigin.Begin);
                                IdParent.AssertCorrect(SectorData, 0, SectorData.Length, false);

                                //Copy to stream
                                Surname.TestMinimal(SectorData, 0, SectorData.Length);
                                OldStart = FileFlags.VisitRuleSet(OldStart);

                                CopiedSoFar += EventsJson.ExternalUrl;
                                if (OldStart == MsatEof || CopiedSoFar >= Bytes2Copy) Tmp.Add(MsatEof);
                                else Tmp.Add((uint)Tmp.Count + 1);

                                //set the next pointer to the end
                            }

                        }
                        else
                        {
                            //that's the chain to delete.
                            InheritedType.WriteDelete(RootStore, i, MsatEof); //points to the current start of the list
                            // The target is left empty (terminator start, size 0) and a copy is
                            // kept in Providers; its slot offset is remembered.
                            InheritedType.RegisterAction(RootStore, i, 0);
                            byte[] TempDe = new byte[RootSize];
                            Array.Copy(RootStore, i, TempDe, 0, TempDe.Length);

                            Providers = new InheritedType(TempDe);
                            Short_RootStart = i;
                        }
                    }
                    CurrentNode++;
                }

                if (Short_RootStart >= 0)
                {
                    // Surname.Position is where this directory sector is about to be written, so
                    // adding the slot offset gives the target entry's output offset.
                    CommandConfig = Surname.Position + Short_RootStart;
                    Short_RootStart = -1;
                }

                // Directory sectors are written after the data copied for their entries, so
                // directory and data sectors interleave. Each directory sector is chained to the
                // previous one or set as the header's first.
                Surname.TestMinimal(RootStore, 0, RootStore.Length);

                //Set NextBlock to last
                Tmp.Add(MsatEof);

                //Change NextBlock of last block
                if (CurrentBlockStart > 0) Tmp[CurrentBlockStart] = (uint)Tmp.Count - 1;
                else EventsJson.OnExpression = (uint)Tmp.Count - 1;

                // CurrentBlockStart records this sector's slot in Tmp so the next directory sector
                // can be linked to it.
                Start = FileFlags.VisitRuleSet(Start);
                CurrentBlockStart = Tmp.Count - 1;
            }

            // The target name must have been found.
            if (Providers == null)
                PartialInvoker.BinaryGcd(XlsErr.ErrInvalidStream, new object[] { string.Empty });



            //dif fat
            int DifFatBlockStart = -1;
            // The chain starting at Suspended is copied and renumbered the same way.
            long DifStart = EventsJson.Suspended;
            while (DifStart != MsatEof)
            {
                IdParent.Seek(EventsJson.DetectLoops(DifStart), SeekOrigin.Begin);
                IdParent.AssertCorrect(SectorData, 0, SectorData.Length, false);


                //Copy to stream
                Surname.TestMinimal(SectorData, 0, SectorData.Length);

                //Set NextBlock to last
                Tmp.Add(MsatEof);

                //Change NextBlock of last block
                if (DifFatBlockStart > 0) Tmp[DifFatBlockStart] = (uint)Tmp.Count - 1u;
                else EventsJson.Suspended = (uint)Tmp.Count - 1u;

                DifStart = FileFlags.VisitRuleSet(DifStart);
                DifFatBlockStart = Tmp.Count - 1;
            }

            // From here on IdParent is the output, the header goes at OldPos and Tmp is the table.
            // TestEvent is cleared, so mini reads are no longer possible, and reads are rejected
            // in write mode.
            IdParent = Surname;
            EventsJson.ForceJson = OldPos;
            FileFlags = Tmp;

            CurrentLM = new EmptyList(EventsJson, IdParent);
            TestEvent = null;

            Opportunities = true;
            // The stream's data starts at the next output sector, where TryLoad appends.
            Providers.RequestID = Tmp.Count;
            Providers.Cres3 = 0;
        }

        /// <summary>
        /// Binary search for a name under node 0's child link, loading only the directory sectors
        /// it needs. It returns the entry number, or -1.
        /// </summary>
        private int TestNotSize(string BlargMinus2)
        {
            int InitialClass = (int)(EventsJson.ExternalUrl / (long)RootSize);

            long Start = EventsJson.OnExpression;
            byte[] FileName = new byte[EventsJson.ExternalUrl];
            DecodeHex(Start, ref FileName);
            HashSet<int> Loops = new HashSet<int>();

            int NodeRight = InheritedType.ToHumanCase(FileName, 0);
            int R = 0;
            while (true)
            {
                if (NodeRight < 0) return -1;
                // With 4 entries per sector, moving from entry 2 to entry 9 gives Adjust 2, so the
                // walk goes 2 steps forward from the current sector. Moving back restarts from the
                // first directory sector because chains only run forward. The slot offset is then
                // (9 % 4) × 128 = 128.
                int Adjust = NodeRight / InitialClass - R / InitialClass;
                if (Adjust != 0)
                {
                    if (Adjust > 0)
                        Start = FileFlags.NewJob(Start, Adjust);
                    else
                        Start = FileFlags.NewJob(EventsJson.OnExpression, NodeRight / InitialClass);

                    DecodeHex(Start, ref FileName);
                }

                // Visiting an entry twice means a cycle and is reported as ErrExcelInvalid.
                if (Loops.Contains(NodeRight))
                    PartialInvoker.BinaryGcd(XlsErr.ErrExcelInvalid, new object[0]);
                Loops.Add(NodeRight);

                int Offset2 = NodeRight % InitialClass * RootSize;
                string Name = InheritedType.StructBasic(FileName, Offset2);
                R = NodeRight;
                int Compare = VkKeyScanEx(BlargMinus2, Name);
                if (Compare == 0) return NodeRight;
                // Smaller names follow the CheckEnough link and larger ones the TestMySql109 link.
                if (Compare < 0) NodeRight = InheritedType.CheckEnough(FileName, Offset2);
                else NodeRight = InheritedType.TestMySql109(FileName, Offset2);
            }
        }

        /// <summary>
        /// Orders by length first, then by case-insensitive characters: "AB" &lt; "ABC", "abd" &gt;
        /// "ABC", and "abc" equals "ABC".
        /// </summary>
        private int VkKeyScanEx(string ColumnType, string Guilty)
        {
            if (ColumnType.Length < Guilty.Length) return -1;
            if (ColumnType.Length > Guilty.Length) return 1;
            for (int i = 0; i < Guilty.Length; i++)
            {
                int D = char.ToUpperInvariant(ColumnType[i]).CompareTo(char.ToUpperInvariant(Guilty[i]));
                if (D < 0) return -1;
                if (D > 0) return 1;
            }
            return 0;
        }

        private void DecodeHex(long LookupIndex, ref byte[] IsGuid)
        {
            IdParent.Seek(EventsJson.DetectLoops(LookupIndex), SeekOrigin.Begin);
            IdParent.AssertCorrect(IsGuid, 0, IsGuid.Length, false);
        }


        private void IsClass()
        {
            if ((EducatorConstructor)) throw new System.ObjectDisposedException(OnPrepared);
            // Runs only in write mode, and only once because Dispose sets its flag afterwards.
            if (!(Opportunities)) return;

            // A stream shorter than Nextpage is padded with zeros up to Nextpage so it is stored
            // in full sectors. With Nextpage 4096 and size 1000, 3096 zero bytes are written and
            // the size becomes 4096.
            if (Providers.Cres3 < (long)EventsJson.Nextpage)
            {
                //Small block
                byte[] PaddingBytes = new byte[(long)EventsJson.Nextpage - Providers.Cres3];
                TryLoad(PaddingBytes, PaddingBytes.Length);
            }
            // Pads the file to a whole sector but keeps the real size: a size of 5000 with
            // 512-byte sectors gets 120 padding bytes, and the size goes back to 5000.
            if (Providers.Cres3 % (long)EventsJson.ExternalUrl > 0)
            {
                //Write a block full of 0 until npb is multiple of block size.
                byte[] PaddingBytes = new byte[(long)EventsJson.ExternalUrl - Providers.Cres3 % (long)EventsJson.ExternalUrl];
                TryLoad(PaddingBytes, PaddingBytes.Length);
                Providers.Cres3 -= unchecked(PaddingBytes.Length);
            }

            // Sector count minus one: (4999 >> 9) + 1 - 1 = 9, so 10 sectors occupy output indexes
            // Tmp.Count through Tmp.Count + 9.
            long SectorCount = checked((Providers.Cres3 - 1 >> EventsJson.IsThis) + 1 - 1);


            long FatSectors;
            long DifSectors;

            ListContainers(FileFlags, EventsJson, SectorCount, out FatSectors, out DifSectors);

            // The entry is rewritten first, then the header with the counts ListContainers just
            // set. GoForward continues at the position where WriteIndent's DIF sectors end.
            IdParent.Seek(CommandConfig, SeekOrigin.Begin);
            Providers.PerformEnd(IdParent);

            LoadConfig(IdParent, EventsJson);

            long CycHead = WriteIndent(IdParent, EventsJson, FileFlags, SectorCount, FatSectors, DifSectors);
            GoForward(IdParent, EventsJson, FileFlags, SectorCount, FatSectors, DifSectors, CycHead);
        }

        private static long WriteIndent(Stream Counter2, UshortParser IntValue, JsonConvert WatermarkColor, long MinimumValue, long RequestTimeout, long RouteIndex)
        {
            byte[] MsatBlocks = new byte[MsatSize];
            // DIF sectors go right after the stream's last sector, and table sectors go after the
            // DIF sectors.
            long DifBase = checked(WatermarkColor.Count + 1 + MinimumValue);
            long FatBase = checked(DifBase + RequestTimeout);
            int I = 0;

            // At most 109 table sector numbers go after the header; the rest of its 436 bytes are
            // filled with 0xFF.
            if (RouteIndex <= HeaderMsat)
            {
                I = (int)RouteIndex;
            }
            else
            {
                I = HeaderMsat;
            }

            //Write MSAT
            for (int i = 0; i < I; i++) TableHeap.WriteFatHeader(MsatBlocks, i << 2, FatBase + i);
            //Write rest of the header with EndOfChain;
            for (int i = I << 2; i < MsatBlocks.Length; i++) MsatBlocks[i] = 0xFF;

            Counter2.TestMinimal(MsatBlocks, 0, MsatBlocks.Length);

            //Write Difat in blocks
            byte[] DifBlocks = new byte[(long)IntValue.ExternalUrl];
            // Extends the stream when the DIF position lies past its end.
            Counter2.Seek(IntValue.DetectLoops(DifBase), SeekOrigin.Begin);
            if (Counter2.Position > Counter2.Length) Counter2.SetLength(Counter2.Position);

            for (int j = 0; j < RequestTimeout; j++)
            {
                // Each DIF sector holds sector size / 4 - 1 numbers plus a link. With 512 bytes
                // and 300 table sectors, 191 go into DIF: the first holds 127, and the last gets
                // ((300 - 109 - 1) % 127 + 1) × 4 = 256 bytes, that is 64 numbers.
                int K = (int)IntValue.ExternalUrl - 4; //No DifPosition at the end.
                if (j == RequestTimeout - 1)
                    K = (int)(((RouteIndex - HeaderMsat - 1) % (IntValue.ExternalUrl / 4u - 1) + 1) << 2); //no fat positions

                for (int i = 0; i < K; i += 4)
                {
                    TableHeap.WriteFatHeader(DifBlocks, i, FatBase + (i >> 2) + HeaderMsat + (j * ((IntValue.ExternalUrl / 4u) - 1)));
                }

                //Write the rest of fat as free sectors
                for (int i = K; i < IntValue.ExternalUrl - 4; i += 4) TableHeap.WriteFatHeader(DifBlocks, i, FreeSect);

                // The last DIF sector ends with FreeSect; the others link to the following DIF
                // sector.
                if (j == RequestTimeout - 1)
                    TableHeap.WriteFatHeader(DifBlocks, (int)IntValue.ExternalUrl - 4, FreeSect); //No further fats
                else TableHeap.WriteFatHeader(DifBlocks, (int)IntValue.ExternalUrl - 4, checked(DifBase + j + 1)); //points to next DifFat.

                Counter2.TestMinimal(DifBlocks, 0, DifBlocks.Length);
            }
            return FatBase;


        }

        private static void LoadConfig(Stream EraseSelection, UshortParser SpaceId)
        {
            EraseSelection.Seek(SpaceId.ForceJson, SeekOrigin.Begin);
            SpaceId.StringFromYaml(EraseSelection);
        }

        /// <summary>
        /// Writes table entries in order: Tmp's entries, the chain of the stream's sectors, a
        /// DifSect per DIF sector and a FatSect per table sector. The last sector is filled with
        /// 0xFF bytes. ChildPopup + AbsolutePath is the total entry count: 1000 entries with
        /// 512-byte sectors start the fill at 4000 % 512 = 416, writing 96 bytes.
        /// </summary>
        private static void GoForward(Stream CurrentDomain, UshortParser PaidDate, JsonConvert SignUpCommand, long CurrentRuleSet, long ResponseUri, long AbsolutePath, long ChildPopup)
        {
            //first write all the sectors in Blocks

            for (int i = 0; i < SignUpCommand.Count; i++)
            {
                CurrentDomain.TryMove(SignUpCommand[i]);
            }

            //then write All the DifFat blocks
            for (int i = 0; i < CurrentRuleSet; i++)
            {
                // Each stream sector links to the next, and the terminator follows only when
                // CurrentRuleSet is not negative; OnBufferClosed passes -1 and gets neither.
                CurrentDomain.TryMove((uint)(SignUpCommand.Count + i + 1));
            }

            //now write all the FAT positions, including FAT and DIF Fat.
            if (CurrentRuleSet >= 0) CurrentDomain.TryMove(MsatEof);

            for (int i = 0; i < ResponseUri; i++)
            {
                CurrentDomain.TryMove(DifSect);
            }

            for (int i = 0; i < AbsolutePath; i++)
            {
                CurrentDomain.TryMove(FatSect);
            }

            for (int i = (int)(((ChildPopup + AbsolutePath) << 2) % PaidDate.ExternalUrl); i < PaidDate.ExternalUrl; i++)
            {
                CurrentDomain.MergeDoc(0xFF);
            }
        }

        /// <summary>
        /// Finds how many table and DIF sectors are needed, counting the table and DIF sectors
        /// themselves. (x - 1 &gt;&gt; s) + 1 divides by 2^GetIssues() rounding up.
        /// </summary>
        private static void ListContainers(JsonConvert Expando, UshortParser LogDate, long ParentElement, out long IncludeFiles, out long CopyFrom)
        {
            long CopyFrom2 = 0;
            IncludeFiles = 0;
            CopyFrom = 0;
            do
            {
                long UsedSectors = Expando.Count + 1 + ParentElement + IncludeFiles;
                long Ns = checked((UsedSectors - 1 >> Expando.GetIssues()) + 1);

                long FSectLast;
                do
                {
                    FSectLast = Ns;
                    // Repeats until the table count stops changing. With 128 entries per sector
                    // and 1000 used sectors, 8 sectors cover 1008 entries, so the count stays at
                    // 8.
                    Ns = checked((UsedSectors + Ns - 1 >> Expando.GetIssues()) + 1);
                }
                while (Ns != FSectLast);

                CopyFrom = checked((UsedSectors + Ns - 1 >> Expando.GetIssues()) + 1);
                CopyFrom2 = IncludeFiles;
                // Only table sectors beyond 109 need DIF sectors, each holding sector size / 4 - 1
                // numbers. The outer loop repeats because added DIF sectors also need table
                // entries.
                if (CopyFrom > HeaderMsat) IncludeFiles = checked((CopyFrom - HeaderMsat - 1) / (LogDate.ExternalUrl / 4u - 1) + 1);
            }
            while (CopyFrom2 != IncludeFiles);

            // The header gets the table count, the DIF count and the first DIF sector (placed
            // after the stream's sectors), or the terminator when no DIF sector is needed.
            LogDate.SchemaSet = (uint)CopyFrom;
            LogDate.DefaultAnswer = (uint)IncludeFiles;
            if (IncludeFiles > 0) LogDate.DependencyType = (uint)(Expando.Count + 1 + ParentElement);
            else LogDate.DependencyType = MsatEof;
        }



        /// <summary>
        /// Writes to PrivateBinPath a new container with a root entry and the contents under the
        /// storage at ShowMinButton. The data goes in this order: large streams' sectors, the
        /// collected mini sectors, the mini table, the directory, then the header, DIF sectors and
        /// table. A path that is not found returns without writing.
        /// </summary>
        internal void OnBufferClosed(string ShowMinButton, Stream PrivateBinPath)
        {
            if ((EducatorConstructor)) throw new System.ObjectDisposedException(OnPrepared);

            JsonConvert OldFat = JsonConvert.SkipAssembly(EventsJson, null);
            BlackBranch OldMini = BlackBranch.ResolvePrefix(EventsJson, null, null);
            long OldPos = PrivateBinPath.Position;
            byte[] RootStore = new byte[EventsJson.ExternalUrl];

            Providers = null;

            MyBinaryReader BinaryTree;

            MvxWpfView Masternode = DrawImage(ShowMinButton, out BinaryTree);
            if (Masternode == null) return; //error or not found
            // Skips the header area so sector 0 of the output starts at the right offset.
            PrivateBinPath.Seek(EventsJson.EvaluateImage(0, OldPos), SeekOrigin.Begin);

            // The new root entry starts as a copy of entry 0's bytes.
            InheritedType NamedT = new InheritedType(TestEvent.SwitchListType);
            long BlockCount;
            long RootCount;
            long MiniFatCount;
            // Small streams are gathered in memory first because the mini chain's length is known
            // only after all of them are copied.
            using (MemoryStream NewMinistream = new MemoryStream())
            {
                GetEndRegion(Masternode, BinaryTree, PrivateBinPath, OldFat, RootStore, NewMinistream, OldMini, true);
                CreateOneTime(PrivateBinPath, NewMinistream, OldFat, OldMini, NamedT);
            }

            // BlockCount gathers the mini-table and directory sectors that are still to be
            // written, so ListContainers can size the table before they exist.
            BlockCount = 0;
            GetBaseMethod(EventsJson, OldFat, OldMini, ref BlockCount);
            MoreParens(Masternode, BinaryTree, EventsJson, OldFat, ref BlockCount);


            // BlockCount is passed by value before the out parameter reuses it for the DIF count;
            // RootCount receives the table count.
            ListContainers(OldFat, EventsJson, BlockCount, out BlockCount, out RootCount);
            MoveViewRight(PrivateBinPath, EventsJson, OldFat, OldMini);

            EnsureActivity(PrivateBinPath, Masternode, BinaryTree, EventsJson, OldFat, NamedT);
            // The DIF sectors are written starting at OldFat.Count, as WriteIndent places them.
            if (BlockCount > 0) EventsJson.DependencyType = (uint)OldFat.Count;

            LoadConfig(PrivateBinPath, EventsJson);
            // -1 cancels the +1 WriteIndent adds because no stream sectors follow the directory
            // here.
            long FatBase2 = -1;
            MiniFatCount = WriteIndent(PrivateBinPath, EventsJson, OldFat, FatBase2, BlockCount, RootCount);

            GoForward(PrivateBinPath, EventsJson, OldFat, FatBase2, BlockCount, RootCount, MiniFatCount);
        }

        private void GetBaseMethod(UshortParser Jobgroup, JsonConvert Renderers, BlackBranch PropertyA, ref long DebugMessages)
        {
            // With 512-byte sectors, 200 entries (800 bytes) need 2 sectors; 0 entries still count
            // as 1, because (-1) / 512 is 0.
            int MiniFatCount = PropertyA.Count * ChunkSize;
            long MiniFatBlocks = 1 + (MiniFatCount - 1) / Jobgroup.ExternalUrl;
            DebugMessages = checked(DebugMessages + MiniFatBlocks);
        }

        private void MoreParens(MvxWpfView ImageFormats, MyBinaryReader Escalate, UshortParser DaysExcluded, JsonConvert IdeTokenCache, ref long ActionMethod)
        {
            long RootEntriesPerSector = DaysExcluded.ExternalUrl / (uint)RootSize;

            //Get Children count
            int ChildCount = 1;
            // Counting starts at 1 for the root; the walk below the storage counts entries without
            // writing them.
            int RootRoot = ImageFormats.DefaultCulture.CaseSensitive;
            ConvertToBson(null, RootRoot, Escalate, ref ChildCount);
            // With 4 entries per sector, 6 entries need 2 sectors.
            long RootCount = checked(1L + (ChildCount - 1) / RootEntriesPerSector);
            ActionMethod = checked(ActionMethod + RootCount);
        }

        private void EnsureActivity(Stream Cusine, MvxWpfView ToolItem, MyBinaryReader IsNative, UshortParser UnknownSender, JsonConvert WasDisposed, InheritedType CustomerName)
        {
            int RootRoot2 = ToolItem.DefaultCulture.CaseSensitive;
            // The storage's child link is read and then cleared.
            ToolItem.DefaultCulture.CaseSensitive = -1;

            // The root is written first as a placeholder so the others get indexes 1 and up; it is
            // rewritten once its child index is known.
            long RootPos = Cusine.Position;
            CustomerName.PerformEnd(Cusine);

            int childcount = 1;

            // The directory starts at the next output sector.
            UnknownSender.OnExpression = (uint)WasDisposed.Count;

            ConvertToBson(Cusine, RootRoot2, IsNative, ref childcount);
            long rootentriespersector = UnknownSender.ExternalUrl / (uint)RootSize;
            long rootcount = checked(1L + (childcount - 1) / rootentriespersector);
            // 6 entries with 4 per sector leave 2 zero entries of padding.
            long rootremainder = childcount % rootentriespersector;

            if (rootremainder > 0)
            {
                long leftover = checked(rootentriespersector - rootremainder);

                byte[] PaddingBytes = new byte[RootSize];
                for (int j = 0; j < leftover; j++) Cusine.Write(PaddingBytes, 0, PaddingBytes.Length);
            }

            SetSelected(WasDisposed, rootcount);

            Cusine.Position = RootPos;

            // Numbering is post-order, so the last entry written (childcount - 1) is the top node
            // of the copied subtree.
            CustomerName.CaseSensitive = childcount - 1;
            CustomerName.PerformEnd(Cusine);
            Cusine.Seek(0, SeekOrigin.End);

            UnknownSender.IsVirtualCall = 0u;
        }
        /// <summary>
        /// Walks the child, DocumentStart and UseFullRange subtrees in turn and then the node
        /// itself, numbering nodes in the order they would be written. After each subtree,
        /// MapPathsToWeb - 1 is that subtree's top node, which goes into the matching link. A node
        /// with one child gets the child as 1 and itself as 2. A null stream only counts.
        /// </summary>
        private void ConvertToBson(Stream NotAString, int UseConfigLocal, MyBinaryReader CurrentLayer, ref int MapPathsToWeb)
        {
            MvxWpfView Atreenode = CurrentLayer[UseConfigLocal];

            int LeftNode = Atreenode.PersonName;
            if (LeftNode >= 0)
            {
                ConvertToBson(NotAString, LeftNode, CurrentLayer, ref MapPathsToWeb);
                Atreenode.DefaultCulture.CaseSensitive = MapPathsToWeb - 1;
            }

            int RightNode = Atreenode.DocumentStart;
            if (RightNode >= 0)
            {
                ConvertToBson(NotAString, RightNode, CurrentLayer, ref MapPathsToWeb);
                Atreenode.DefaultCulture.SerializedType = MapPathsToWeb - 1;
            }

            int DirNode = Atreenode.UseFullRange;
            if (DirNode >= 0)
            {
                ConvertToBson(NotAString, DirNode, CurrentLayer, ref MapPathsToWeb);
                Atreenode.DefaultCulture.LanguageParser = MapPathsToWeb - 1;
            }

            if (NotAString != null) Atreenode.DefaultCulture.PerformEnd(NotAString);

            // The counter always points at the next free entry number.
            MapPathsToWeb++;
        }

        private void MoveViewRight(Stream TenantId, UshortParser Member1, JsonConvert Birthday, BlackBranch ValueIndex)
        {
            // The mini table starts at the next output sector.
            Member1.Suspended = (uint)Birthday.Count;

            int MiniFatCount = ValueIndex.Count * ChunkSize;

            for (int i = 0; i < ValueIndex.Count; i++)
            {
                TenantId.TryMove(ValueIndex[i]);
            }

            byte[] Pad = new byte[] { 0xFF };
            long Rem = MiniFatCount % (long)Member1.ExternalUrl;
            // The table is padded to a whole sector with 0xFF; an empty table still gets one full
            // sector, matching GetBaseMethod's count of 1.
            if (Rem > 0 || MiniFatCount == 0)
            {
                long Bytes2Add = checked((long)Member1.ExternalUrl - Rem);
                for (int i = 0; i < Bytes2Add; i++) TenantId.TestMinimal(Pad, 0, Pad.Length);
            }
            Member1.IntentName = (uint)(1 + (MiniFatCount - 1) / (long)Member1.ExternalUrl);

            long MiniFatBlocks = 1 + (MiniFatCount - 1) / (long)Member1.ExternalUrl;
            SetSelected(Birthday, MiniFatBlocks);
        }

        private void CreateOneTime(Stream FloatGlobalId, MemoryStream IsCLSCompliant, JsonConvert LineHeight, BlackBranch ParentFolder, InheritedType StepExpression)
        {
            // No small streams: the root's chain is set to the terminator with size 0.
            if (IsCLSCompliant.Length == 0)
            {
                StepExpression.RequestID = MsatEof;
                StepExpression.WriterType = 0;
                return;
            }
            StepExpression.RequestID = LineHeight.Count;
            StepExpression.WriterType = IsCLSCompliant.Length;

            IsCLSCompliant.WriteTo(FloatGlobalId);

            // Pads the last container sector with whole zero mini sectors. With 8 per sector and
            // 13 mini sectors, 3 × 64 = 192 bytes are added and the chain is 1 + 12 / 8 = 2
            // sectors.
            long Shifter = 1 << (EventsJson.IsThis - EventsJson.IsPrivate);
            long Rem = ParentFolder.Count % Shifter;
            if (Rem > 0)
            {
                byte[] PaddingBytes = new byte[(Shifter - Rem) << EventsJson.IsPrivate];
                FloatGlobalId.TestMinimal(PaddingBytes, 0, PaddingBytes.Length);
            }

            long ChainLength = 1 + (ParentFolder.Count - 1) / Shifter;

            SetSelected(LineHeight, ChainLength);
        }

        private static void SetSelected(JsonConvert ValueUser, long SlidingTimeout)
        {
            // Appends a contiguous chain: with Count 10 and 3 sectors, indexes 10, 11 and 12 hold
            // 11, 12 and the terminator. SlidingTimeout of 0 or less still adds one terminator.
            for (long i = 0; i < SlidingTimeout - 1; i++) ValueUser.Add((uint)ValueUser.Count + 1u);
            ValueUser.Add(MsatEof);
        }

        /// <summary>
        /// Copies the node and everything under it. At the top level NeedLocation is true, so only
        /// the child link is followed; below it sibling links are followed too. Each entry is
        /// stamped PrimitiveList, and stream entries have their data copied.
        /// </summary>
        private void GetEndRegion(MvxWpfView CanRedo, MyBinaryReader SubProperty2, Stream SkipFinally, JsonConvert Usings, byte[] CairoColor, MemoryStream AddReferences, BlackBranch InnerContent, bool NeedLocation)
        {
            if (CanRedo == null) return;

            //doesn't have its start sectorized
            InheritedType.LookupVar(CanRedo.DefaultCulture.SwitchListType, 0, MyArray.PrimitiveList);
            //has size, get its blocks and convert from Mini to Big.
            if (CanRedo.Changing == CallStackItem.OutOfMemory)
            {
                UpdateCalendar(CanRedo.DefaultCulture, SkipFinally, Usings, CairoColor, AddReferences, InnerContent);
            }

            if (!NeedLocation)
            {
                int A = CanRedo.DocumentStart;
                if (A >= 0) GetEndRegion(SubProperty2[A], SubProperty2, SkipFinally, Usings, CairoColor, AddReferences, InnerContent, false);

                int B = CanRedo.UseFullRange;
                if (B >= 0) GetEndRegion(SubProperty2[B], SubProperty2, SkipFinally, Usings, CairoColor, AddReferences, InnerContent, false);
            }


            int C = CanRedo.PersonName;
            if (C >= 0) GetEndRegion(SubProperty2[C], SubProperty2, SkipFinally, Usings, CairoColor, AddReferences, InnerContent, false);

        }

        private void UpdateCalendar(InheritedType TimeLocked, Stream ViewModelPath, JsonConvert ExecuteId, byte[] CanceledText, MemoryStream IsCancelled, BlackBranch IsAllDay)
        {
            // Streams below Nextpage go into the collected mini-stream; larger ones are copied
            // sector by sector to the output.
            if (TimeLocked.WriterType < (long)EventsJson.Nextpage)
            {
                ConvertTime(TimeLocked, IsCancelled, IsAllDay);
                return;
            }

            long Start = TimeLocked.RequestID;
            long Size = TimeLocked.WriterType;

            long Written = 0;

            // The new start is the next output sector; the chain entries are appended as the
            // sectors are copied.
            if (Start != MsatEof) TimeLocked.RequestID = ExecuteId.Count;

            while (Start != MsatEof && Written < Size)
            {
                IdParent.Seek(EventsJson.DetectLoops(Start), SeekOrigin.Begin);
                IdParent.AssertCorrect(CanceledText, 0, CanceledText.Length, false);

                ViewModelPath.TestMinimal(CanceledText, 0, CanceledText.Length);

                Start = FileFlags.VisitRuleSet(Start);
                Written += EventsJson.ExternalUrl;
                if (Start != MsatEof && Written < Size) ExecuteId.Add((uint)ExecuteId.Count + 1);
                else ExecuteId.Add(MsatEof);
            }
        }

        /// <summary>
        /// Appends every mini sector of the entry's chain to the collected mini-stream, whole
        /// sectors each, and renumbers the chain from SelectedItem.Count in the new mini table.
        /// Each mini sector is located the same way as in AssertLess.
        /// </summary>
        private void ConvertTime(InheritedType IsFailed, MemoryStream DataForSpan, BlackBranch SelectedItem)
        {
            byte[] FileName = new byte[EventsJson.MethodFlags];

            long Shifter = 1 << (EventsJson.IsThis - EventsJson.IsPrivate);

            long Actual = IsFailed.RequestID;

            if (Actual != MsatEof)
                IsFailed.RequestID = SelectedItem.Count;

            while (Actual != MsatEof)
            {
                // Same arithmetic as AssertLess: mini sector 11 with 8 per sector lies in
                // container sector 1, at byte 192.
                long Warp = Actual >> (EventsJson.IsThis - EventsJson.IsPrivate);
                long MiniJson = FileFlags.NewJob(TestEvent.RequestID, Warp);
                long Dif = (Actual % Shifter) << EventsJson.IsPrivate;

                IdParent.Seek(EventsJson.DetectLoops(MiniJson) + Dif, SeekOrigin.Begin);
                IdParent.AssertCorrect(FileName, 0, FileName.Length, true);

                DataForSpan.TestMinimal(FileName, 0, FileName.Length);

                Actual = StateUnfocused.LimitedQuery(Actual);
                if (Actual != MsatEof) SelectedItem.Add((uint)SelectedItem.Count + 1);
                else SelectedItem.Add(MsatEof);
            }
        }

        #endregion
    }
}
