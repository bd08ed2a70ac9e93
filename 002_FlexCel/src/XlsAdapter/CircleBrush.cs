/*
 * Reads and rewrites OLE2 compound-document storage kept in a stream: it follows block chains to
 * find directory entries by name or by '\0'-separated path, reads the bytes of one open entry, and
 * can switch into a write mode that copies the other entries to a new stream and appends fresh
 * data for one named entry. The constructor loads the header (OrderTotal), the big-block table
 * (NonPublic), the small-block table (OriginalBounds) and entry 0 (SeqEnum). ListFromYaml then
 * opens an entry, and ToAction reads from it at PicasaWeb. LoadPlugins turns on write mode
 * (CaptureRaw), after which the write helpers append bytes, and Dispose, through GetIListCount,
 * pads the data and writes the entry, the header and the block tables. GetRight instead copies one
 * storage subtree into a separate stream as a new compound document.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region CircleBrush
    /// <summary>
    /// Read-side members (ListFromYaml, ToAction, SampleSize) and write-side members (ClearSkip and
    /// the helpers after it) are kept apart by CaptureRaw: most read members throw ErrInvalidStream
    /// once it is set, and most write members throw while it is not.
    /// </summary>
    internal class CircleBrush: IDisposable, PlainStylizer
    {
        /// <summary>
        /// Set only when OrderTotal.SEButton is true in the constructor; in that case NonPublic,
        /// OriginalBounds, SeqEnum, GenericType and XmlEndInlineVB are left unset, and the stream
        /// position is put back where it was.
        /// </summary>
        internal bool OneLineBlock;
        /// <summary>
        /// Object name given to each ObjectDisposedException thrown here.
        /// </summary>
        private readonly string Configs = "TOle2File";
        /// <summary>
        /// Stream the blocks are read from; LoadPlugins replaces it with the output stream, so
        /// writes after that point go there.
        /// </summary>
        private Stream Invalid;
        /// <summary>
        /// Disposed flag, set after GetIListCount has run in Dispose.
        /// </summary>
        bool SectionRegex = false;
        private readonly ActivityEx OrderTotal;
        /// <summary>
        /// Big-block chain table; ClearTypeMap gives the next block of a chain and GenProtoFull
        /// walks a chain a given number of steps. LoadPlugins swaps in the table it builds for the
        /// output.
        /// </summary>
        private DialogTrace NonPublic;
        /// <summary>
        /// Small-block chain table, used by CreatePerson and AddTopLevel to follow a chain of small
        /// blocks.
        /// </summary>
        private readonly GreenFoo OriginalBounds;
        /// <summary>
        /// Block reader bound to OrderTotal and Invalid; it is rebuilt in LoadPlugins because
        /// Invalid changes there.
        /// </summary>
        private DeleteHelper GenericType;
        /// <summary>
        /// Entry 0 of the directory, read by KeepTemp. Its ConferenceDao is the first big block of
        /// the container that holds the small blocks; LoadPlugins clears it because small reads
        /// cannot happen after that point.
        /// </summary>
        private LinkedResource SeqEnum;
        /// <summary>
        /// Read position inside the open entry, reset to 0 by ListFromYaml.
        /// </summary>
        private long PicasaWeb;
        /// <summary>
        /// Entry of the stream that is open for reading or being written; its ParamTypes is the
        /// size and its ConferenceDao the first block.
        /// </summary>
        private LinkedResource RandomPart;
        /// <summary>
        /// Output-stream offset of RandomPart's 128-byte entry, recorded by LoadPlugins so that
        /// GetIListCount can seek back and rewrite the entry with its final size; -1 until then.
        /// </summary>
        private long Mode32 = -1;
        /// <summary>
        /// Optional byte transform: when its Minimized is not null, the write helpers pass their
        /// bytes through it, together with the current SampleSize and BufferPtr, before writing
        /// them.
        /// </summary>
        readonly private GROUP_AFFINITY XmlEndInlineVB;
        /// <summary>
        /// Write mode, switched on at the end of LoadPlugins and never switched off.
        /// </summary>
        bool CaptureRaw = false;

        internal CircleBrush(Stream Basefile):this(Basefile, false){}
        /// <summary>
        /// Keeps the caller's starting position so that it can be restored when OrderTotal.SEButton
        /// stops the loading.
        /// </summary>
        internal CircleBrush(Stream Basefile, bool ReadOnly)
        {
            Invalid = Basefile;
            long OriginalPosition = Basefile.Position;

            OrderTotal = new ActivityEx(Invalid, ReadOnly);
            if (OrderTotal.SEButton)
            {
                OneLineBlock = true;
                Invalid.Position = OriginalPosition;
                return;
            }
            // Order matters here: the small-block table is built from NonPublic, and KeepTemp
            // reads through OrderTotal, so the header and the big-block table have to exist first.
            NonPublic = DialogTrace.CreateLayout(OrderTotal, Invalid);
            OriginalBounds = GreenFoo.GetKeyMapping(OrderTotal, Invalid, NonPublic);
            SeqEnum = KeepTemp();
            GenericType = new DeleteHelper(OrderTotal, Invalid);
			XmlEndInlineVB = new GROUP_AFFINITY(null);
        }


		#region IDisposable Members

		public void Dispose()
		{
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Only the first disposing call finishes the output. GetIListCount runs before
        /// SectionRegex is set because it checks that flag itself and would throw afterwards.
        /// </summary>
        protected virtual void Dispose(bool Disposing)
        {
            if (Disposing)
            {
                if (!SectionRegex)
                {
                    GetIListCount();

                    SectionRegex = true;
                }
            }
        }
		#endregion
 
        /// <summary>
        /// Returns the same transform object that the write helpers consult, so changes made to its
        /// Minimized or BufferPtr affect later writes.
        /// </summary>
        public GROUP_AFFINITY NullableDate
        {
            get { return XmlEndInlineVB; }
        }

        /// <summary>
        /// Scans every 128-byte entry of the directory chain, starting at OrderTotal.LastMessage
        /// and stopping at end of chain, and compares names case-insensitively. It returns a copy
        /// of the first match, or null. Unlike VisitTypeIs it ignores the tree, so a name found in
        /// several storages matches the first one in chain order.
        /// </summary>
        internal LinkedResource GetBlogDate(string RChevron)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);

            byte[] buffer = new byte[OrderTotal.FlushLocker];

            long BlockSector = OrderTotal.LastMessage;
            while (BlockSector != 0xFFFFFFFEL) //end of chain
            {
                Invalid.Seek(OrderTotal.TestSkip(BlockSector), SeekOrigin.Begin);

                Sh.Read(Invalid, buffer, 0, buffer.Length, false);

                // Each block of OrderTotal.FlushLocker bytes holds FlushLocker / 128 entries; a
                // 512-byte block holds 4.
                for (int i = 0; i < (long)OrderTotal.FlushLocker; i += 128)
                {
                    if (string.Equals(LinkedResource.BindOrderBy(buffer, i), RChevron, StringComparison.OrdinalIgnoreCase))
                    {
                        // The 128 bytes are copied out so that the returned entry does not share
                        // the scan buffer, which is overwritten with the next block.
                        byte[] BlockBuffer = new byte[128];
                        Array.Copy(buffer, i, BlockBuffer, 0, BlockBuffer.Length);
                        return new LinkedResource(BlockBuffer);
                    }
                }

                BlockSector = NonPublic.ClearTypeMap(BlockSector);
            }

            return null;
        }

        /// <summary>
        /// Path lookup that returns the entry copy (IsThis) attached to the matching node, or null
        /// when no node matches.
        /// </summary>
        internal LinkedResource TestLinqWhere(string OnErrorHook)
        {
            TStringLengthType ItemList;
            ClientBase BucketColumn = VisitTypeIs(OnErrorHook, out ItemList);

            if (BucketColumn == null) return null;

            return BucketColumn.IsThis;
        }

        /// <summary>
        /// Expects a path that starts with '\0' and separates names with '\0', the first name being
        /// entry 0's own; "\0R\0A\0B" becomes {"R","A","B"}. The whole directory is loaded with
        /// entry copies so that the returned node has IsThis filled. FindNews hands that list back
        /// to callers that walk it further, and it stays null when OnLabel is empty.
        /// </summary>
        internal ClientBase VisitTypeIs(string OnLabel, out TStringLengthType FindNews)
        {
            FindNews = null;
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (OnLabel.Length < 1) return null;

            FindNews = LoadVimRc1(true);

            // Substring(1) drops the first character whatever it is, so a name without the leading
            // '\0' loses its first letter.
            string[] StaticName = OnLabel.Substring(1).Split(new char[] { '\0' });
            return AddSensor(FindNews, FindNews[0], StaticName, 0);
        }

        /// <summary>
        /// Matches StaticName[NewStartTime] at one level of the tree. When this node matches, it is
        /// returned if it is the last name; otherwise the search goes down its child link
        /// (Unloaded) for the next name. When it does not match, both sibling links (JavaLegacy,
        /// then RequestHeaders) are searched depth-first at the same level, whatever the name
        /// order. Returns null when nothing matches or when a matched node has no child for the
        /// remaining names.
        /// </summary>
        private ClientBase AddSensor(TStringLengthType SystemCore, ClientBase BucketColumn, string[] StaticName, int NewStartTime)
        {
            if (NewStartTime >= StaticName.Length) return null;

            if (string.Equals(BucketColumn.ParentAssembly, StaticName[NewStartTime], StringComparison.OrdinalIgnoreCase))
            {
                if (NewStartTime == StaticName.Length - 1) return BucketColumn;

                if (BucketColumn.Unloaded < 0) return null;

                return AddSensor(SystemCore, SystemCore[BucketColumn.Unloaded], StaticName, NewStartTime + 1);
            }

            if (BucketColumn.JavaLegacy >= 0)
            {
                ClientBase res = AddSensor(SystemCore, SystemCore[BucketColumn.JavaLegacy], StaticName, NewStartTime);
                if (res != null) return res;
            }

            if (BucketColumn.RequestHeaders >= 0)
            {
                ClientBase res = AddSensor(SystemCore, SystemCore[BucketColumn.RequestHeaders], StaticName, NewStartTime);
                if (res != null) return res;
            }

            return null;
        }

		/// <summary>
		/// Adds all the different names recursively
		/// </summary>
        private void WriteInt64(TStringLengthType ProfileName, List<string> EventHour, int OriginalEvent, string Jobname)
        {
            if (OriginalEvent >= ProfileName.Count || OriginalEvent < 0) return;//Note:: if the sorting is unrecognized by excel, it could have undefined behaviors, 
                                                                                //and changing the index can end up out of range. So, if it fails, at least it won't throw
                                                                                //an exception during print.
            ClientBase TopLeftPoint = ProfileName[OriginalEvent];
            // Only entries whose SpacesPath is CommandLookup are listed, each as its parent path
            // followed by '\0' and its own name.
            if (TopLeftPoint.SpacesPath == Entity1.CommandLookup)
            {
                EventHour.Add(Jobname + "\0" + TopLeftPoint.ParentAssembly);
            }

            if (TopLeftPoint.JavaLegacy >= 0)
            {
                WriteInt64(ProfileName, EventHour, TopLeftPoint.JavaLegacy, Jobname);
            }

            if (TopLeftPoint.RequestHeaders >= 0)
            {
                WriteInt64(ProfileName, EventHour, TopLeftPoint.RequestHeaders, Jobname);
            }

            if (TopLeftPoint.Unloaded >= 0)
            {
                // Going down a child link adds this node's name to the prefix, while siblings keep
                // the same prefix. Starting at node 0 with an empty prefix, stream B under storage
                // A under root R gives "\0R\0A\0B", which is the form VisitTypeIs accepts.
                WriteInt64(ProfileName, EventHour, TopLeftPoint.Unloaded, Jobname + "\0" + TopLeftPoint.ParentAssembly);
            }
        }

        /// <summary>
        /// Lists the paths of the stream entries reachable from node 0, in the '\0'-separated form
        /// that ListFromYaml resolves as a path.
        /// </summary>
        internal string[] BuildToolBar()
        {
            List<string> StaticName = new List<string>();

            TStringLengthType ItemList = LoadVimRc1(false);
            WriteInt64(ItemList, StaticName, 0, string.Empty);
           

            return StaticName.ToArray();
        }

        /// <summary>
        /// Reads only the first 128 bytes of the first directory block, that is entry 0; the
        /// constructor stores the result in SeqEnum.
        /// </summary>
        internal LinkedResource KeepTemp()
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);

            byte[] buffer = new byte[128];

            long BlockSector = OrderTotal.LastMessage;
            Invalid.Seek(OrderTotal.TestSkip(BlockSector), SeekOrigin.Begin);

            Sh.Read(Invalid, buffer, 0, buffer.Length, false);

            return new LinkedResource(buffer);
        }

        /// <summary>
        /// Opening variant that throws ErrFileIsNotXLS instead of returning false when the entry
        /// does not exist.
        /// </summary>
        internal void GetStdHandle(string IsSized)
        {
            ListFromYaml(IsSized, false);
        }

        /// <summary>
        /// Opens an entry for reading. A name that starts with '\0' is resolved as a path through
        /// the tree; any other name is found by a linear scan. On success the read position goes
        /// back to 0. When nothing is found it returns false if PreviousTool is set, and otherwise
        /// throws ErrFileIsNotXLS. Calling it in write mode throws ErrInvalidStream.
        /// </summary>
        internal bool ListFromYaml(string SkipReason, bool PreviousTool)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, SkipReason);                    
            
            if (SkipReason.Length > 0 && SkipReason[0] == '\0')
            { 
                RandomPart = TestLinqWhere(SkipReason);
            }
            else
            { 
                RandomPart = GetBlogDate(SkipReason);       
            }
            // RandomPart stays null after a failed lookup, so ToAction and the write helpers
            // return without doing anything until another entry is opened.
            if (RandomPart == null)
            {
                if (PreviousTool) return false;

                XlsMessages.ThrowException(XlsErr.ErrFileIsNotXLS);
            }
            PicasaWeb = 0;
            return true;
        }

        /// <summary>
        /// Readable length: RandomPart's ParamTypes for a stream entry (CommandLookup), and 0 when
        /// nothing is open or the entry is of another kind, so storages read as empty.
        /// </summary>
        internal long DivisibleBy
        {
            get
            {
                if (RandomPart == null || RandomPart.StringValue != Entity1.CommandLookup) return 0;

                return RandomPart.ParamTypes;
            }
        }

        /// <summary>
        /// In write mode this is the number of bytes written so far; in read mode it is the read
        /// position. The write transforms receive it as the stream offset of the bytes they change.
        /// </summary>
        public long SampleSize
        {
            get
            {
                if (CaptureRaw) return RandomPart.ParamTypes;

                return PicasaWeb;
            }

            set
            {
                // Seeking is allowed only while reading, and only inside the stream.
                if (CaptureRaw || value < 0 || value > DivisibleBy) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty); //this should never happen, so we can don't need to figure out a good exception.
                PicasaWeb = value;
            }
        }

        /// <summary>
        /// True at or past the end of the open entry; with nothing open DivisibleBy is 0, so it is
        /// true at once.
        /// </summary>
        internal bool XapFile
        {
            get
            {
                if (SectionRegex) throw new ObjectDisposedException(Configs);
                if (CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);
                return PicasaWeb >= DivisibleBy;
            }
        }

        /// <summary>
        /// Tells whether reading ExitToken more bytes reaches the end: at position 90 of a 100-byte
        /// entry, 10 gives true and 9 gives false.
        /// </summary>
        internal bool AlterRoute(int ExitToken)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            return PicasaWeb + ExitToken >= DivisibleBy;
        }

        /// <summary>
        /// Gives the file name only when the current stream is a FileStream, and an empty string
        /// otherwise; after LoadPlugins it describes the output stream.
        /// </summary>
        public string Endtime
        {
            get 
            {
                if (SectionRegex) throw new ObjectDisposedException(Configs);

                if (Invalid is FileStream F) return F.Name;

                return string.Empty;
            }
        }

        /// <summary>
        /// Copies GrandParent bytes from the read position into FixedToken and moves PicasaWeb
        /// forward by the same amount. A null FixedToken goes to ParseCode with the same counts;
        /// FindKey uses this to skip forward. Entries shorter than OrderTotal.TypeFilters live in
        /// small blocks inside the container chain that starts at SeqEnum.ConferenceDao, so each
        /// small block needs two lookups; longer entries are read straight from their own big-block
        /// chain.
        /// </summary>
        internal void ToAction(byte[] FixedToken, int GrandParent)
        {
            if (FixedToken != null && FixedToken.Length == 0) return;
            if (RandomPart == null) return;
            if (CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            long FileSize = RandomPart.ParamTypes;
            if (PicasaWeb + GrandParent > FileSize)
            {
                // The message carries the overrun: at position 95 of a 100-byte entry, asking for
                // 10 bytes reports 5.
                throw new IOException(XlsMessages.GetString(XlsErr.ErrEofReached, PicasaWeb + GrandParent - FileSize));
            }

            if (FileSize < (long)OrderTotal.TypeFilters)
            {
                // ListContent is the number of small blocks per big block; with StartMode 9 and
                // LastExtentSize 6 it is 1 << 3 = 8.
                long ListContent = 1 << (OrderTotal.StartMode - OrderTotal.LastExtentSize);
                long PauseValue = PicasaWeb >> OrderTotal.LastExtentSize;
                // PauseValue is the small-block index of the position, and TestItem is the small
                // block reached by walking RandomPart's small chain that many steps. Position 200
                // gives PauseValue 3; if the fourth link is small block 19, ReportOrder is 19 >> 3
                // = 2, so IsAfterWhen is the third block of the container chain.
                long TestItem = OriginalBounds.CreatePerson(RandomPart.ConferenceDao, PauseValue);

                long ReportOrder = TestItem >> (OrderTotal.StartMode - OrderTotal.LastExtentSize);
                long IsAfterWhen = NonPublic.GenProtoFull(SeqEnum.ConferenceDao, ReportOrder);
                long IsEventName = 0;

                long CurrentItem = 0;
                while (CurrentItem < GrandParent)
                {
                    GenericType.AppendDigit(IsAfterWhen);

                    // IsNull is the byte offset of the small block inside its big block (19 % 8 =
                    // 3, then 3 << 6 = 192), and IDMessage adds the offset inside the small block
                    // (200 % 64 = 8 when Int16Property is 64), giving 200. The limit Int16Property
                    // + IsNull stops ParseCode at the end of that small block.
                    long IsNull = TestItem % ListContent << OrderTotal.LastExtentSize;
                    long IDMessage = (PicasaWeb % (long)OrderTotal.Int16Property) + IsNull;
                    // Inside checked, the long-to-int casts throw OverflowException instead of
                    // wrapping if a count goes beyond int range.
                    checked
                    {
                        GenericType.ParseCode(FixedToken, (int)CurrentItem, ref IsEventName, IDMessage, GrandParent - (int)CurrentItem, (long)OrderTotal.Int16Property + IsNull);
                    }

                    // ParseCode reports in IsEventName how many bytes it delivered, and both the
                    // entry position and the offset into FixedToken move by that amount.
                    PicasaWeb += IsEventName;
                    CurrentItem += IsEventName;
                    if (CurrentItem < GrandParent)
                    {
                        // The next small block is looked up only when more bytes are still wanted,
                        // so the chain is not followed past the block that held the last byte.
                        TestItem = OriginalBounds.AddTopLevel(TestItem);
                        ReportOrder = TestItem >> (OrderTotal.StartMode - OrderTotal.LastExtentSize);
                        IsAfterWhen = NonPublic.GenProtoFull(SeqEnum.ConferenceDao, ReportOrder);
                    }
                }
            }
            else
            {
                // Big-block path: the block index of the position is position >> StartMode, the
                // chain is walked that far once, and then ClearTypeMap moves one block per pass.
                long PauseValue = PicasaWeb >> OrderTotal.StartMode;
                long IsAfterWhen = NonPublic.GenProtoFull(RandomPart.ConferenceDao, PauseValue);

                long IsEventName = 0;
                long CurrentItem = 0;
                while (CurrentItem < GrandParent)
                {
                    GenericType.AppendDigit(IsAfterWhen);

                    // The offset is the position modulo the block size, and the limit is the end
                    // of the block.
                    GenericType.ParseCode(FixedToken, (int)CurrentItem, ref IsEventName, PicasaWeb % (long)OrderTotal.FlushLocker, GrandParent - (int)CurrentItem, OrderTotal.FlushLocker);

                    PicasaWeb += IsEventName;
                    if (CurrentItem < GrandParent)
                    {
                        CurrentItem += IsEventName;
                        IsAfterWhen = NonPublic.ClearTypeMap(IsAfterWhen);
                    }
                }
            }
        }

        /// <summary>
        /// Write-mode append with no transform, unlike GetLastLine2: the first AbsoluteUrl bytes of
        /// ParsedFile go to the output stream, and the entry's size grows by the same count. With
        /// nothing open it returns; in read mode it throws ErrInvalidStream.
        /// </summary>
        public void ClearSkip(byte[] ParsedFile, int AbsoluteUrl)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (RandomPart == null) return;
            if (!CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            Sh.Write(Invalid, ParsedFile, 0, AbsoluteUrl);
            RandomPart.ParamTypes += AbsoluteUrl;
        }


        /// <summary>
        /// Finds the offset of the read position inside its block, using the same small-block or
        /// big-block arithmetic as ToAction but without choosing a block through AppendDigit. It
        /// passes that offset, with all of IsModifiable, to GenericType.GetProfile and then calls
        /// SendPhone. CaptureRaw is not checked here.
        /// </summary>
        public void OperatorIs(byte[] IsModifiable)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (RandomPart == null) return;
            long IDMessage;

            if (RandomPart.ParamTypes < (long)OrderTotal.TypeFilters)
            {
                long ListContent = 1 << (OrderTotal.StartMode - OrderTotal.LastExtentSize);
                long PauseValue = PicasaWeb >> OrderTotal.LastExtentSize;
                long ListWriter = OriginalBounds.CreatePerson(RandomPart.ConferenceDao, PauseValue) % ListContent << OrderTotal.LastExtentSize;
                IDMessage = (PicasaWeb % (long)OrderTotal.Int16Property) + ListWriter;
            }
            else
            {
                IDMessage = PicasaWeb % (long)OrderTotal.FlushLocker;
            }

            GenericType.GetProfile(IDMessage, IsModifiable, IsModifiable.Length);
            GenericType.SendPhone();
        }

        #region ParseInt

        /// <summary>
        /// Lets the transform change the bytes first, with offset 0, count PageBytes and SampleSize
        /// as their stream offset, then appends them through ClearSkip.
        /// </summary>
        public void GetLastLine2(byte[] AppliesTo, int PageBytes)
        {
            if (XmlEndInlineVB != null && XmlEndInlineVB.Minimized != null) AppliesTo = XmlEndInlineVB.Minimized.ShouldRetry(AppliesTo, SampleSize, 0, PageBytes, XmlEndInlineVB.BufferPtr);

            ClearSkip(AppliesTo, PageBytes);
        }

        /// <summary>
        /// Appends the slice of ValidatorType bytes starting at FullNames, without any transform.
        /// </summary>
        public void GetAllCommits(byte[] CreationTime, int FullNames, int ValidatorType)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (RandomPart == null) return;
            if (!CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            Sh.Write(Invalid, CreationTime, FullNames,  ValidatorType);
            RandomPart.ParamTypes += ValidatorType;
        }

        /// <summary>
        /// Writes both values low byte first, so 0x0809 and 0x0010 become 09 08 10 00. It then
        /// stores PageCount in BufferPtr, which later transformed writes pass along. These four
        /// bytes go through ClearSkip, so they are never transformed.
        /// </summary>
        public void InitAttributes(ushort AddinManager, ushort PageCount)
        {
            byte[] Buffer = new byte[] { (byte)(AddinManager), (byte)(AddinManager >> 8), (byte)(PageCount), (byte)(PageCount >> 8) };
            ClearSkip(Buffer, Buffer.Length);
            XmlEndInlineVB.BufferPtr = PageCount;
        }

        #endregion

        #region BIFF

        /// <summary>
        /// Same as GetAllCommits, but the slice is transformed first. The disposal, open-entry and
        /// mode checks run before the transform, so nothing is altered when the write is rejected.
        /// </summary>
        public void AssertRegister(byte[] LocalName, int BlobName, int IsPointer)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (RandomPart == null) return;
            if (!CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            if (XmlEndInlineVB != null && XmlEndInlineVB.Minimized != null) LocalName = XmlEndInlineVB.Minimized.ShouldRetry(LocalName, SampleSize, BlobName, IsPointer, XmlEndInlineVB.BufferPtr);

            Sh.Write(Invalid, LocalName, BlobName, IsPointer);
            RandomPart.ParamTypes += IsPointer;
        }

        /// <summary>
        /// Single-byte write; the transform gets its chance through ReadAttribulte, and the size
        /// grows by 1.
        /// </summary>
        public void GetResponse(byte DefaultKey)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (RandomPart == null) return;
            if (!CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            if (XmlEndInlineVB != null && XmlEndInlineVB.Minimized != null) DefaultKey = XmlEndInlineVB.Minimized.ReadAttribulte(DefaultKey, SampleSize, XmlEndInlineVB.BufferPtr);

            Invalid.WriteByte(DefaultKey);
            RandomPart.ParamTypes += 1;
        }

        /// <summary>
        /// Writes a 16-bit value low byte first after the optional transform, and the size grows by
        /// 2.
        /// </summary>
        public void MakeUsingScope(ushort RawJson)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (RandomPart == null) return;
            if (!CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            if (XmlEndInlineVB != null && XmlEndInlineVB.Minimized != null) RawJson = XmlEndInlineVB.Minimized.WhatIWantToDo(RawJson, SampleSize, XmlEndInlineVB.BufferPtr);

            Invalid.WriteByte((byte)RawJson);
            Invalid.WriteByte((byte)(RawJson >> 8));
            RandomPart.ParamTypes += 2;
        }
        #endregion

        #region Int
        /// <summary>
        /// Writes a 32-bit value low byte first; the size grows by 4. Unlike the other helpers, the
        /// transform runs before the RandomPart and CaptureRaw checks.
        /// </summary>
        public void ParseLong(uint InMemorySize)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);

            if (XmlEndInlineVB != null && XmlEndInlineVB.Minimized != null) InMemorySize = XmlEndInlineVB.Minimized.NewCommand(InMemorySize, SampleSize, XmlEndInlineVB.BufferPtr);

            if (RandomPart == null) return;
            if (!CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            Invalid.WriteByte((byte)InMemorySize);
            Invalid.WriteByte((byte)(InMemorySize >> 8));
            Invalid.WriteByte((byte)(InMemorySize >> 16));
            Invalid.WriteByte((byte)(InMemorySize >> 24));
            RandomPart.ParamTypes += 4;
        }

        /// <summary>
        /// The cast keeps the bits of the int, so -1 is written as FF FF FF FF.
        /// </summary>
        public void TryResolve(int Brands)
        {
            ParseLong((uint)Brands);
        }
        #endregion
        /// <summary>
        /// OpenIdStrings.ForETag receives the full int before only its low 16 bits are written.
        /// </summary>
        public void BreakLease(int ListItemText)
        {
            OpenIdStrings.ForETag(ListItemText);

            MakeUsingScope((ushort) ListItemText);

        }

        /// <summary>
        /// OpenIdStrings.AddTaskAsync receives the full int before only its low 16 bits are
        /// written.
        /// </summary>
        public void StringRepeat(int InstanceType)
        {
            OpenIdStrings.AddTaskAsync(InstanceType);

            MakeUsingScope((ushort) InstanceType);
        }

        /// <summary>
        /// Only the low byte is written, through the transformed path of GetLastLine2.
        /// </summary>
        public void ParseAstType(int IncludeOutput)
        {
            OpenIdStrings.AddTaskAsync(IncludeOutput);

            GetLastLine2(new byte[]{(byte)IncludeOutput}, 1);
        }

        /// <summary>
        /// Returns the current stream, which after LoadPlugins is the output stream.
        /// </summary>
        public Stream TestEq1()
        {
            return Invalid;
        }

        /// <summary>
        /// Moves to the end of the stream and resets the open entry's size to everything from the
        /// offset of its first block to the end. With length 5120 and data starting at offset 4608,
        /// the size becomes 512, so bytes written to the stream without the helpers are counted
        /// too.
        /// </summary>
        public void TestEquals()
        {
            Invalid.Position = Invalid.Length;
            RandomPart.ParamTypes = Invalid.Length - OrderTotal.TestSkip(RandomPart.ConferenceDao);
        }

        #region internales
        /// <summary>
        /// Case-sensitive, ordinal membership test over the whole list.
        /// </summary>
        internal static bool ReturnsJson(string HttpForbidden, string[] EmailList)
        {
            for (int i = 0; i < EmailList.Length; i++)
            {
                if (HttpForbidden.Equals(EmailList[i])) return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the read position forward to Rotate180 by reading into a null buffer. Asking to
        /// move backwards throws ErrExcelInvalid, and an equal position does nothing.
        /// </summary>
        internal void FindKey(long Rotate180)
        {
            if (SampleSize > Rotate180)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }

            if (Rotate180 > SampleSize) ToAction(null, (int)(Rotate180 - SampleSize));
        }

        /// <summary>
        /// Marks an entry, and everything below it, as Undefined. At depth 0 only the child link is
        /// followed, so the entry's own siblings survive; deeper down, siblings are followed too,
        /// since they all sit under the removed entry. An entry already marked stops the walk,
        /// which also ends any loop in the links.
        /// </summary>
        private void OnCaretEvent(int ParentControls, TStringLengthType FloatProperty, int TestContext)
        {
            if (FloatProperty[ParentControls].Undefined) return;

            FloatProperty[ParentControls].Undefined = true;

            if (FloatProperty[ParentControls].Unloaded >= 0) OnCaretEvent(FloatProperty[ParentControls].Unloaded, FloatProperty, TestContext + 1);
            if (TestContext > 0 && FloatProperty[ParentControls].JavaLegacy >= 0) OnCaretEvent(FloatProperty[ParentControls].JavaLegacy, FloatProperty, TestContext + 1);
            if (TestContext > 0 && FloatProperty[ParentControls].RequestHeaders >= 0) OnCaretEvent(FloatProperty[ParentControls].RequestHeaders, FloatProperty, TestContext + 1);
        }


        /// <summary>
        /// Replaces SecondOne with the node that takes its place once it is removed: -1 when it has
        /// no sibling links, the single link when only one exists, and otherwise the leftmost node
        /// of its RequestHeaders subtree. For example, removing node 5 with links 2 and 9, where 7
        /// hangs as JavaLegacy under 8 and 8 as JavaLegacy under 9: 7 takes 2 as JavaLegacy, 8
        /// takes 7's RequestHeaders, 7 takes 9, and the slot now points to 7.
        /// </summary>
        static private void CanBeCloned(TStringLengthType TopLeftPoint, ref int SecondOne)
        {
            if (TopLeftPoint[SecondOne].JavaLegacy < 0 && TopLeftPoint[SecondOne].RequestHeaders < 0)
            {
                SecondOne = -1;
            }
            else if (TopLeftPoint[SecondOne].JavaLegacy < 0)
            {
                SecondOne = TopLeftPoint[SecondOne].RequestHeaders;
            }
            else if (TopLeftPoint[SecondOne].RequestHeaders < 0)
            {
                SecondOne = TopLeftPoint[SecondOne].JavaLegacy;
            }
            else //Both <>-1
            {
                int AddnType = TopLeftPoint[SecondOne].RequestHeaders;
                int LastKnownJsExportName = -1;
                while (TopLeftPoint[AddnType].JavaLegacy >= 0) { LastKnownJsExportName = AddnType; AddnType = TopLeftPoint[AddnType].JavaLegacy; } //Go till the most left element of the right son.
                TopLeftPoint[AddnType].JavaLegacy = TopLeftPoint[SecondOne].JavaLegacy;
                if (LastKnownJsExportName >= 0)
                {
                    if (TopLeftPoint[AddnType].RequestHeaders >= 0) TopLeftPoint[LastKnownJsExportName].JavaLegacy = TopLeftPoint[AddnType].RequestHeaders; //put the son of the right most element in le son of the parent of the right most element.
                    else TopLeftPoint[LastKnownJsExportName].JavaLegacy = -1;
                    TopLeftPoint[AddnType].RequestHeaders = TopLeftPoint[SecondOne].RequestHeaders; //put the right son instead the parent.
                }
                SecondOne = AddnType;
            }
        }

        /// <summary>
        /// Repairs one link in place. While the link points at an Undefined entry, CanBeCloned
        /// swaps in a replacement, which may itself be Undefined, so the loop repeats. It then
        /// recurses into all three links of the surviving node. The ref lets the field of the
        /// element be updated directly, and the &gt; 0 test leaves index 0 untouched.
        /// </summary>
        private void FixHoleLinkage(TStringLengthType AverageRating, ref int CommandLine)
        {
            while (CommandLine > 0 && AverageRating[CommandLine].Undefined)
            {
                CanBeCloned(AverageRating, ref CommandLine);
            }
            if (CommandLine < 0) return;

            if (AverageRating[CommandLine].JavaLegacy >= 0) FixHoleLinkage(AverageRating, ref AverageRating[CommandLine].JavaLegacy);
            if (AverageRating[CommandLine].RequestHeaders >= 0) FixHoleLinkage(AverageRating, ref AverageRating[CommandLine].RequestHeaders);
            if (AverageRating[CommandLine].Unloaded >= 0) FixHoleLinkage(AverageRating, ref AverageRating[CommandLine].Unloaded);
        }

        /// <summary>
        /// Builds a copy of the directory in which every entry whose name is in IsCancel, apart
        /// from node 0, is marked Undefined together with its contents, and the tree links are
        /// rewired around them. WrappedProxy is set when any matched entry has FileWrapper equal to
        /// SYNCHRONIZE. Indexes match the order in which LoadPlugins walks the entries.
        /// </summary>
        private TStringLengthType Instantiate(string[] IsCancel, ref bool WrappedProxy)
        {
            TStringLengthType StartTile = LoadVimRc1(false);
            for (int i = 1; i < StartTile.Count; i++) //skip root
            {
                if (ReturnsJson(StartTile[i].ParentAssembly, IsCancel))
                {
                    OnCaretEvent(i, StartTile, 0);
                    if (StartTile[i].FileWrapper == HttpEndSend.SYNCHRONIZE) WrappedProxy = true;
                }
            }

            int CommandLine = 0;
            FixHoleLinkage(StartTile, ref CommandLine);
            return StartTile;
        }

        /// <summary>
        /// Loads every 128-byte slot of the directory chain into a list in chain order, so a list
        /// index is an entry number. The raw 128 bytes are kept as Config only when CharacterClass
        /// is true; path lookups need that to return IsThis.
        /// </summary>
        private TStringLengthType LoadVimRc1(bool CharacterClass)
        {
            TStringLengthType LineNoButton = new TStringLengthType();
            long BlockSector = OrderTotal.LastMessage;
            byte[] buffer = new byte[(int)OrderTotal.FlushLocker];
            while (BlockSector != 0xFFFFFFFEL) //end of chain
            {
                Invalid.Seek(OrderTotal.TestSkip(BlockSector), SeekOrigin.Begin);
                Sh.Read(Invalid, buffer, 0, buffer.Length, false);
                for (int i = 0; i < buffer.Length; i += 128)
                {
                    LinkedResource Config = null;
                    if (CharacterClass)
                    {
                        byte[] BlockBuffer = new byte[128];
                        Array.Copy(buffer, i, BlockBuffer, 0, BlockBuffer.Length);
                        Config = new LinkedResource(BlockBuffer);
                    }
                    LineNoButton.Add(new ClientBase(LinkedResource.BindOrderBy(buffer, i), LinkedResource.UpdateChooser(buffer, i), LinkedResource.BindProperties(buffer, i), LinkedResource.OnLogout(buffer, i), LinkedResource.ForwardToSkill(buffer, i),
                        (Entity1)LinkedResource.TrimFragment(buffer, i), Config));
                }

                BlockSector = NonPublic.ClearTypeMap(BlockSector);
            }
            return LineNoButton;
        }

        /// <summary>
        /// Starts write mode. It copies the compound document into SortRow, leaves out the entries
        /// named in DefaultPrivacy, and empties the entry named Pos, which OnProjections finds
        /// through the sorted tree. It then points this object at SortRow so that the write helpers
        /// append new data for that entry. For each directory block, the data of qualifying entries
        /// is copied first and the rewritten block follows. The header and the tables are written
        /// only later, by GetIListCount on Dispose.
        /// </summary>
        internal void LoadPlugins(Stream SortRow, string Pos, string[] DefaultPrivacy)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (CaptureRaw) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);
            Mode32 = -1;

            int DupOpc = -1;
            // New big-block table for the output. It gets exactly one entry for each block written
            // to SortRow, so an entry's index is also that block's place in the output.
            DialogTrace LastAlbum = DialogTrace.CreateLayout(OrderTotal, null);
            int OldRight = -1;

            long OriginalPosition = SortRow.Position;


            byte[] buffer = new byte[(int)OrderTotal.FlushLocker];
            byte[] TestPrev = new byte[(int)OrderTotal.FlushLocker];

            RandomPart = null;
            bool WrappedProxy = false;

            TStringLengthType Pretouched = null;
            if (DefaultPrivacy.Length != 0) Pretouched = Instantiate(DefaultPrivacy, ref WrappedProxy);

            // Entry number of the target, or -1; with -1 no entry is treated as the target, and
            // the method ends by throwing ErrInvalidStream.
            int OrientedItemName = OnProjections(Pos);

            int ContentHeight = -1;
            long BlockSector = OrderTotal.LastMessage;
            // Output blocks begin where OrderTotal.AddAutoMapper puts block 0 for SortRow's
            // starting position; the header is written at that starting position later.
            SortRow.Seek(OrderTotal.AddAutoMapper(0, OriginalPosition), SeekOrigin.Begin);
            int ExpandIndex = 0;

            while (BlockSector != 0xFFFFFFFEL) //end of chain
            {
                Invalid.Seek(OrderTotal.TestSkip(BlockSector), SeekOrigin.Begin);

                Sh.Read(Invalid, buffer, 0, buffer.Length, false);

                for (int i = 0; i < buffer.Length; i += 128)
                {
                    // ContentHeight counts entries across all blocks, so it is the entry number
                    // compared with OrientedItemName; ExpandIndex keeps the same count for
                    // Pretouched.
                    ContentHeight++;
                    Entity1 ThisName = (Entity1)LinkedResource.TrimFragment(buffer, i);
                    if (WrappedProxy) LinkedResource.RegisterMember(buffer, i, HttpEndSend.SYNCHRONIZE);
                    // Surviving entries take the repaired links from Pretouched; removed entries
                    // are wiped by MultipleTags, and their data is not copied.
                    if (Pretouched != null && !Pretouched[ExpandIndex].Undefined)
                    {
                        LinkedResource.Uncache(buffer, i, Pretouched[ExpandIndex].JavaLegacy);
                        LinkedResource.JobsResumed(buffer, i, Pretouched[ExpandIndex].RequestHeaders);
                        LinkedResource.WaitForResult(buffer, i, Pretouched[ExpandIndex].Unloaded);
                    }

                    if (Pretouched != null && Pretouched[ExpandIndex].Undefined)
                    {
                        LinkedResource.MultipleTags(buffer, i);
                    }
                    else if ((ThisName == Entity1.CommandLookup && (LinkedResource.GetKeys(buffer, i) >= (long)OrderTotal.TypeFilters || ContentHeight == OrientedItemName)) || ThisName == Entity1.Thickness)
                    {
                        // Copied entries are stream entries of at least TypeFilters bytes and
                        // entries of type Thickness; smaller streams are not copied one by one,
                        // and the target entry is emptied instead.
                        if (ContentHeight != OrientedItemName)
                        {
                            long MovieCharWidth = LinkedResource.DetermineTopc(buffer, i);
                            long BlobAnnotations = LinkedResource.GetKeys(buffer, i);
                            long Counter6 = 0;
                            if (MovieCharWidth != 0xFFFFFFFEL)
                            {
                                // The entry's new start is the next free index of LastAlbum, which
                                // is where its first block lands in SortRow.
                                LinkedResource.ToFullUrl(buffer, i, LastAlbum.Count);
                                // Each copied block adds a LastAlbum entry that points to the next
                                // index, and the last one, when the chain ends or the size is
                                // covered, gets end of chain; 1200 bytes in 512-byte blocks copies
                                // 3 blocks, chained n, n+1, n+2, end.
                                while (MovieCharWidth != 0xFFFFFFFEL && Counter6 < BlobAnnotations)
                                {
                                    Invalid.Seek(OrderTotal.TestSkip(MovieCharWidth), SeekOrigin.Begin);
                                    Sh.Read(Invalid, TestPrev, 0, TestPrev.Length, false);
                                    Sh.Write(SortRow, TestPrev, 0, TestPrev.Length);
                                    MovieCharWidth = NonPublic.ClearTypeMap(MovieCharWidth);
                                    Counter6 += (long)OrderTotal.FlushLocker; //we can pass this number don't t ocheck for null, because if it is endofchain, then we must exit before entering while loop.
                                    if (MovieCharWidth != 0xFFFFFFFEL && Counter6 < BlobAnnotations) LastAlbum.Add(unchecked((uint)LastAlbum.Count + 1));
                                    else LastAlbum.Add(0xFFFFFFFE);
                                }
                            }
                        }
                        else
                        {
                            // The target gets no blocks and size 0; a copy becomes RandomPart, and
                            // DupOpc remembers its offset inside this block.
                            LinkedResource.ToFullUrl(buffer, i, 0xFFFFFFFEL);
                            LinkedResource.RenderTile(buffer, i, 0);
                            byte[] BlockBuffer = new byte[128];
                            Array.Copy(buffer, i, BlockBuffer, 0, BlockBuffer.Length);
                            RandomPart = new LinkedResource(BlockBuffer);

                            DupOpc = i;
                        }
                    }
                    ExpandIndex++;
                }

                // This directory block is about to be written at SortRow.Position, so adding
                // DupOpc gives the stream offset of the target entry, which GetIListCount needs.
                if (DupOpc >= 0) { Mode32 = SortRow.Position + DupOpc; DupOpc = -1; }
                Sh.Write(SortRow, buffer, 0, buffer.Length);
                // The directory block's own table entry is end of chain for now; then the previous
                // directory block's entry (OldRight) is pointed at it, or, for the first block,
                // the header's LastMessage.
                LastAlbum.Add(0xFFFFFFFE);
                if (OldRight > 0) LastAlbum[OldRight] = unchecked((uint)LastAlbum.Count - 1); else OrderTotal.LastMessage = unchecked((uint)LastAlbum.Count - 1);
                BlockSector = NonPublic.ClearTypeMap(BlockSector);
                OldRight = LastAlbum.Count - 1;
            }

            if (RandomPart == null) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            //copy secondary sst.
            int AlbumCondition = -1;
            // The small-block table chain, starting at Megaphone, is copied the same way and the
            // header is pointed at its new first block.
            long AlbumAndOperator = OrderTotal.Megaphone;
            while (AlbumAndOperator != 0xFFFFFFFEL)
            {
                Invalid.Seek(OrderTotal.TestSkip(AlbumAndOperator), SeekOrigin.Begin);

                Sh.Read(Invalid, TestPrev, 0, TestPrev.Length, false);
                Sh.Write(SortRow, TestPrev, 0, TestPrev.Length);
                LastAlbum.Add(0xFFFFFFFE);
                if (AlbumCondition > 0) LastAlbum[AlbumCondition] = (uint)LastAlbum.Count - 1; else OrderTotal.Megaphone = (uint)LastAlbum.Count - 1;
                AlbumAndOperator = NonPublic.ClearTypeMap(AlbumAndOperator);
                AlbumCondition = LastAlbum.Count - 1;
            }

            // Switches to write mode: from here Invalid is the output, NonPublic the new table,
            // and the header's Repositories the output's starting position. RandomPart starts at
            // the next block index with size 0, since appended bytes land right after the copied
            // blocks.
            Invalid = SortRow;
            OrderTotal.Repositories = OriginalPosition;
            NonPublic = LastAlbum;
            GenericType = new DeleteHelper(OrderTotal, Invalid);
            SeqEnum = null; //no loads after this point.

            CaptureRaw = true;
            RandomPart.ConferenceDao = LastAlbum.Count;
            RandomPart.ParamTypes = 0;
        }

        /// <summary>
        /// Finds an entry number by name by walking the sorted sibling tree from entry 0's child,
        /// loading a block only when the next entry lies in a different block. Moves forward walk
        /// on from the current block; moves backward restart from the first directory block.
        /// Returns -1 when the walk reaches a missing link, and an entry seen twice throws
        /// ErrExcelInvalid.
        /// </summary>
        private int OnProjections(string DuplicateLayer)
        {
            int RegisterProperties = (int)(OrderTotal.FlushLocker / 128);
            long BlockSector = OrderTotal.LastMessage;

            byte[] buffer = new byte[(int)OrderTotal.FlushLocker];
            ReadMethods(BlockSector, ref buffer);

            HashSet<int> OtherProxy = new HashSet<int>();
            int SenderName = LinkedResource.OnLogout(buffer, 0); //start in the middle from the prev sector
            int FromInfoBounds = 0;

            while (true)
            {
                if (SenderName < 0) return -1;
                // DivRem splits an entry number into block and slot: with 4 entries per block,
                // entry 10 is in block 2 at slot 2, and moving there from entry 3 (block 0) walks
                // 2 blocks forward.
                int ActivateParent = (int)Math.DivRem(SenderName, RegisterProperties, out int Add8) - (int)Math.DivRem(FromInfoBounds, RegisterProperties, out _);

                checked
                {
                    if (ActivateParent != 0)
                    {
                        if (ActivateParent > 0)
                            BlockSector = NonPublic.GenProtoFull(BlockSector, ActivateParent);
                        else
                            BlockSector = NonPublic.GenProtoFull(OrderTotal.LastMessage, SenderName / RegisterProperties);

                        ReadMethods(BlockSector, ref buffer);
                    }
                }
                if (OtherProxy.Contains(SenderName)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //to avoid circular sortings to hang the program
                OtherProxy.Add(SenderName);

                // Add8 is the slot of SenderName, so DestCommand is the byte offset of its
                // 128-byte entry inside the loaded block.
                int DestCommand = Add8 * 128;
                string InHowMany = LinkedResource.BindOrderBy(buffer, DestCommand);
                FromInfoBounds = SenderName;
                // When the searched name sorts before this entry, the walk follows UpdateChooser,
                // and when it sorts after, BindProperties; a match returns the entry number.
                int CorIsEmpty = IsCorEval(DuplicateLayer, InHowMany);

                if (CorIsEmpty == 0) return SenderName;
                if (CorIsEmpty < 0)
                {
                    SenderName = LinkedResource.UpdateChooser(buffer, DestCommand);
                }
                else
                {
                    SenderName = LinkedResource.BindProperties(buffer, DestCommand);
                }
            }
        }

        /// <summary>
        /// Orders names by length first, then character by character after ToUpperInvariant: "Book"
        /// sorts before "Workbook" because it is shorter, and "abc" equals "ABC". A negative result
        /// means Throttle sorts before IndentBlocks.
        /// </summary>
        private int IsCorEval(string Throttle, string IndentBlocks)
        {
            if (Throttle.Length < IndentBlocks.Length) return -1;
            if (Throttle.Length > IndentBlocks.Length) return 1;

            checked
            {
                for (int i = 0; i < IndentBlocks.Length; i++)
                {
					int TestFlag = char.ToUpperInvariant(Throttle[i]).CompareTo(char.ToUpperInvariant(IndentBlocks[i]));
                    if (TestFlag < 0) return -1;
                    if (TestFlag > 0) return 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Loads block ScrollMode of Invalid into the given buffer, replacing its contents.
        /// </summary>
        private void ReadMethods(long ScrollMode, ref byte[] ResponseType)
        {
            Invalid.Seek(OrderTotal.TestSkip(ScrollMode), SeekOrigin.Begin);
            Sh.Read(Invalid, ResponseType, 0, ResponseType.Length, false);
        }

        #endregion

        /// <summary>
        /// Finishes write mode on Dispose: it pads the new data, works out the block and table
        /// counts, rewrites the target entry, writes the header, and then writes the tables after
        /// the data. In read mode it does nothing.
        /// </summary>
        private void GetIListCount()
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);
            if (!CaptureRaw) return;

            // Data shorter than TypeFilters is zero-padded up to that length, and these bytes
            // count toward the size, so the entry is then read along the big-block path of
            // ToAction.
            if (RandomPart.ParamTypes < (long)OrderTotal.TypeFilters)
            {
                byte[] tmp = new byte[(long)OrderTotal.TypeFilters - RandomPart.ParamTypes];
                ClearSkip(tmp, tmp.Length);

            }


            // The last block is then filled out, and the padding is taken off the size again, so
            // the size stays the real length while the stream ends on a block boundary; 5000 bytes
            // in 512-byte blocks gets 120 more, and the size stays 5000.
            if (RandomPart.ParamTypes % (long)OrderTotal.FlushLocker > 0)
            {
                byte[] checks = new byte[(long)OrderTotal.FlushLocker - RandomPart.ParamTypes % (long)OrderTotal.FlushLocker];
                ClearSkip(checks, checks.Length);
                RandomPart.ParamTypes -= checks.Length;
            }

            // ModifierToken is the block count minus one: with StartMode 9, ((5000 - 1) >> 9) + 1
            // = 10 blocks, so 9. OptimizeMacros writes that many links plus an end of chain, which
            // is one entry per data block.
            long ModifierToken = ((RandomPart.ParamTypes - 1) >> OrderTotal.StartMode) + 1 - 1; //-1 for root
            TestPower(NonPublic, OrderTotal, ModifierToken, out long HasNestedTypes, out long CorModule2);

            // The target entry is rewritten in place at the offset LoadPlugins recorded, now with
            // its final size.
            Invalid.Seek(this.Mode32, SeekOrigin.Begin);
            RandomPart.OldIndex(Invalid);
            // The header goes back at Repositories; ReadDictionary then continues with the
            // header's table array and the extension blocks, and OptimizeMacros writes the tables
            // after them.
            GetModuleList(Invalid, OrderTotal);

            long EnclosedBy = ReadDictionary(Invalid, OrderTotal, NonPublic, ModifierToken, HasNestedTypes, CorModule2);
            OptimizeMacros(Invalid, OrderTotal, NonPublic, ModifierToken, HasNestedTypes, CorModule2, EnclosedBy);
        }

        /// <summary>
        /// Writes the header's array of table block numbers, then any extension blocks, and returns
        /// the first table block number. Table blocks come right after the existing blocks, the
        /// data and the extension blocks: the first extension block is Catalog.Count + 1 + Int64N,
        /// and the first table block is IsSorted further on. The stream is lengthened when the seek
        /// lands past its end.
        /// </summary>
        private static long ReadDictionary(Stream TrackingNumber, ActivityEx FontHeight, DialogTrace Catalog, long Int64N, long IsSorted, long IsListCreated)
        {
            //there is room for 109 blocks of BAT in the header. 
            byte[] buffer = new byte[Ole2File.BATBlocksInHeader * 4];
            long BuildDocMessage = Catalog.Count + 1 + Int64N;
            long EnclosingBlockKey = BuildDocMessage + IsSorted;

            int BATBlocksInHeader = 0;
            // Up to 109 table block numbers fit in the header, as consecutive numbers from
            // EnclosingBlockKey; unused slots are filled with 0xFF bytes.
            if (IsListCreated <= Ole2File.BATBlocksInHeader) BATBlocksInHeader = (int)IsListCreated; else BATBlocksInHeader = Ole2File.BATBlocksInHeader;

            for (int i = 0; i < BATBlocksInHeader; i++)
            {
                FlexCel.Core.LittleEndian.SetUInt32(buffer, i * 4, EnclosingBlockKey + i);
            }
            for (int i = BATBlocksInHeader * 4; i < buffer.Length; i++) buffer[i] = 0xFF;

            Sh.Write(TrackingNumber, buffer, 0, buffer.Length);

            //write others
            byte[] breaks = new byte[FontHeight.FlushLocker];

            TrackingNumber.Seek(FontHeight.TestSkip(BuildDocMessage), SeekOrigin.Begin);

            if (TrackingNumber.Position > TrackingNumber.Length) TrackingNumber.SetLength(TrackingNumber.Position);
            for (int i = 0; i < IsSorted; i++)
            {
                int PartOfEnqueuePending = (int)FontHeight.FlushLocker - 4; //a pointer at the end of the block
                // The last extension block holds only the numbers left over. Each block carries
                // FlushLocker / 4 - 1 numbers plus a pointer, so with 512-byte blocks (127 per
                // block) and 200 table blocks, the one extension block holds (200 - 109 - 1) % 127
                // + 1 = 91.
                if (i == IsSorted - 1) PartOfEnqueuePending = (int)((IsListCreated - Ole2File.BATBlocksInHeader - 1) % (FontHeight.FlushLocker / 4.0 - 1) + 1) * 4;
                for (int j = 0; j < PartOfEnqueuePending; j += 4) //write BDD values
                {
                    // With 512-byte blocks, slot j of extension block i names table block
                    // EnclosingBlockKey + 109 + i * 127 + j / 4.
                    FlexCel.Core.LittleEndian.SetUInt32(breaks, j, EnclosingBlockKey + (j / 4) + Ole2File.BATBlocksInHeader + i * (int)(FontHeight.FlushLocker / 4.0 - 1));
                }

                for (int j = PartOfEnqueuePending; j < FontHeight.FlushLocker - 4; j += 4) //write empty BDD values
                {
                    FlexCel.Core.LittleEndian.SetUInt32(breaks, j, Ole2File.FreeSector);
                }

                if (i == IsSorted - 1) FlexCel.Core.LittleEndian.SetUInt32(breaks, (int)FontHeight.FlushLocker - 4, 0xFFFFFFFFL); //no more pointer blocks
                else FlexCel.Core.LittleEndian.SetUInt32(breaks, (int)FontHeight.FlushLocker - 4, BuildDocMessage + i + 1); //write pointer to the next block.

                Sh.Write(TrackingNumber, breaks, 0, breaks.Length);
            }

            return EnclosingBlockKey;
        }

        /// <summary>
        /// Writes the header at its recorded start through GetPart.
        /// </summary>
        private static void GetModuleList(Stream QueryUrl, ActivityEx SubName)
        {
            QueryUrl.Seek(SubName.Repositories, SeekOrigin.Begin);
            SubName.GetPart(QueryUrl);
        }

        /// <summary>
        /// Writes the big-block table at the current position: the entries already in TotalSize,
        /// then BuiltinTypes consecutive links plus an end of chain for the new data, then
        /// IsReusable entries of Ole2File.BATSector and HasNestedTypes entries of
        /// Ole2File.MasterSector. Both callers pass the extension count as IsReusable, the table
        /// block count as HasNestedTypes, and the first table block number as CorModule2.
        /// </summary>
        private static void OptimizeMacros(Stream ConferenceName, ActivityEx PaddingLeft, DialogTrace TotalSize, long BuiltinTypes, long IsReusable, long HasNestedTypes, long CorModule2)
        {
            for (int i = 0; i < TotalSize.Count; i++) //Note
            {
                Sh.Write32(ConferenceName, TotalSize[i]);
            }

            for (int i = 0; i < BuiltinTypes; i++) //data
            {
                Sh.Write32(ConferenceName, (uint)(TotalSize.Count + i + 1)); // any pointer higher that count, don't matter for this.
            }

            Sh.Write32(ConferenceName, 0xFFFFFFFE); // end of chain

            for (int i = 0; i < IsReusable; i++) //BAT
            {
                Sh.Write32(ConferenceName, Ole2File.BATSector);
            }

            for (int i = 0; i < HasNestedTypes; i++) //BDD
            {
                Sh.Write32(ConferenceName, Ole2File.MasterSector);
            }

            //pad to block size.
            for (int i = (int)(((CorModule2 + HasNestedTypes) * 4) % (long)PaddingLeft.FlushLocker); i < (long)PaddingLeft.FlushLocker; i++) //this is very small, so don't bother buffering.
            {
                Sh.WriteByte(ConferenceName, 255);
            }
        }

        /// <summary>
        /// IMPORTANT: TheProperty.Count is one lower than excel, because we don't have a root entry in the file!
        /// </summary>
        private static void TestPower(DialogTrace TheProperty, ActivityEx EffectiveName, long BestPhoto, out long HasYield, out long MaxRecursions)
        {

            // Finds the table block count and the extension count by iterating to a fixed point,
            // because the table must also map its own blocks and the extension blocks. Entries
            // needed are the blocks in TheProperty, one more, BestPhoto and the extension blocks,
            // and OnEventAsync() is the shift that gives entries per block. With shift 7 (128 per
            // block), Count 10 and BestPhoto 300, 311 entries give 3 table blocks; 311 + 3 still
            // needs 3, so the inner loop stops.
            long Previous = 0;
            HasYield = 0;
            MaxRecursions = 0;
            do
            {
                long Dependency = TheProperty.Count + 1 + BestPhoto + HasYield; //root + books + sst + bdd
                long Happiness = ((Dependency - 1) >> TheProperty.OnEventAsync()) + 1; //blocks plus BAT
                long Ignore = 0;
                do
                {
                    Ignore = Happiness;
                    Happiness = ((Dependency + Happiness - 1) >> TheProperty.OnEventAsync()) + 1; //add some bat blocks if count is not enough for the blocks needed.
                } while (Happiness != Ignore);
                MaxRecursions = ((Dependency + Happiness - 1) >> TheProperty.OnEventAsync()) + 1; //recount with bat')
                Previous = HasYield;
                // Past 109 table blocks, extension blocks of FlushLocker / 4 - 1 numbers each are
                // needed: 200 table blocks in 512-byte blocks give (200 - 110) / 127 + 1 = 1.
                // Since adding them may raise the table count, the outer loop repeats until the
                // count stays the same.
                if (MaxRecursions > Ole2File.BATBlocksInHeader) HasYield = (MaxRecursions - Ole2File.BATBlocksInHeader - 1) / (uint)(EffectiveName.FlushLocker / 4 - 1) + 1;

            } while (Previous != HasYield);

            // The results go into the header; SkipFinally is the first extension block, which
            // comes right after the data, or end of chain when there is none.
            EffectiveName.ClassOrder = (uint)MaxRecursions;
            EffectiveName.SequenceID = (uint)HasYield;

            if (HasYield > 0) 		EffectiveName.SkipFinally = unchecked((uint)(TheProperty.Count + 1 + BestPhoto));
            else 		EffectiveName.SkipFinally = unchecked((uint)0xFFFFFFFE);
        }

        /// <summary>
        /// Writes a new compound document to ConversationId holding entry 0 and everything below
        /// the entry at path ImagePathName, whose children become entry 0's children. The output
        /// holds, in order, the copied large-stream blocks, the container of small streams, the
        /// small-block table, the directory blocks, and then the header and the big-block table. It
        /// closes any open entry, updates OrderTotal's fields for the new document, and leaves
        /// Invalid and the mode unchanged.
        /// </summary>
        internal void GetRight(string ImagePathName, Stream ConversationId)
        {
            if (SectionRegex) throw new ObjectDisposedException(Configs);

            DialogTrace MaxSideLength = DialogTrace.CreateLayout(OrderTotal, null);
            GreenFoo ResolvedLinkTo = GreenFoo.GetKeyMapping(OrderTotal, null, null);

            long StartingPoint = ConversationId.Position;
            byte[] buffer = new byte[(int)OrderTotal.FlushLocker];

            RandomPart = null;

            ClientBase NextCommandId = VisitTypeIs(ImagePathName, out TStringLengthType ModifierToken);

            //No images, return
            if (NextCommandId == null) return;

            // Output blocks start where AddAutoMapper puts block 0 for the target stream's
            // starting position.
            ConversationId.Seek(OrderTotal.AddAutoMapper(0, StartingPoint), SeekOrigin.Begin);
            // LocationImage is a copy of entry 0's raw bytes; ConfirmEmail and WriteToTargets
            // change its start, size and child before it is written.
            LinkedResource LocationImage = new LinkedResource(SeqEnum.InEquality);

            //now copy stuff
            using (MemoryStream Street2 = new MemoryStream())
            {
                // Large streams are written straight to ConversationId with their blocks chained
                // in MaxSideLength; small ones are collected in Street2, with new small-block
                // numbers in ResolvedLinkTo.
                GetScore(NextCommandId, ModifierToken, ConversationId, MaxSideLength, buffer, Street2, ResolvedLinkTo, true);
                ConfirmEmail(ConversationId, Street2, MaxSideLength, ResolvedLinkTo, LocationImage);
            }

            long Counter9 = 0;
            AnchorPoint2(OrderTotal, MaxSideLength, ResolvedLinkTo, ref Counter9); //must be before ToEnumerables
            // Counter9 now holds the small-table and directory blocks that are still unwritten, so
            // TestPower can count them before they exist.
            ToEnumerables(NextCommandId, ModifierToken, OrderTotal, MaxSideLength, ref Counter9);

            TestPower(MaxSideLength, OrderTotal, Counter9, out long HasNestedTypes, out long CorModule2);

            MoveViewUp(ConversationId, OrderTotal, MaxSideLength, ResolvedLinkTo);

            WriteToTargets(ConversationId, NextCommandId, ModifierToken, OrderTotal, MaxSideLength, LocationImage);

            GetModuleList(ConversationId, OrderTotal);

            //write bat
            // This copy has no appended stream, but OptimizeMacros still gives the sector after
            // the copied ones an end-of-chain entry and TestPower counts that sector, so the
            // extension sectors start after it, at MaxSideLength.Count + 1, where the header points.
            long BlockSector = 0;
            long EnclosedBy = ReadDictionary(ConversationId, OrderTotal, MaxSideLength, BlockSector, HasNestedTypes, CorModule2);

            OptimizeMacros(ConversationId, OrderTotal, MaxSideLength, BlockSector, HasNestedTypes, CorModule2, EnclosedBy);
        }

        /// <summary>
        /// Adds the blocks the small-block table will need, at 4 bytes per entry rounded up: 300
        /// entries in 512-byte blocks make 1200 bytes, which is 3 blocks. An empty table still
        /// counts 1, since (0 - 1) / n is 0 in integer division.
        /// </summary>
        private void AnchorPoint2(ActivityEx IsInReplace, DialogTrace ExpandedIcon, GreenFoo CancelCommand, ref long MINUTES)
        {
            int EscapedValue = CancelCommand.Count * 4;
            long CornerRadius = 1 + (EscapedValue - 1) / (long)IsInReplace.FlushLocker;
            MINUTES += CornerRadius;
        }

        /// <summary>
        /// Counts the entries WriteToTargets will write, entry 0 plus the subtree under the found
        /// entry's child, by running FormsAuth with no stream. It then adds the directory blocks
        /// they need: 6 entries at 4 per block take 2 blocks.
        /// </summary>
        private void ToEnumerables(ClientBase NextCommandId, TStringLengthType ModifierToken, ActivityEx FidOrder, DialogTrace HttpConflict, ref long Counter9)
        {
            long MultiplePhoneCount = FidOrder.FlushLocker / 128;

            int StileSortName = 1; //root
            int HashContextYang = NextCommandId.IsThis.Producttitle;
            FormsAuth(null, HashContextYang, ModifierToken, ref StileSortName);

            long ComponentProperty = 1 + ((StileSortName - 1) / MultiplePhoneCount);

            Counter9 += ComponentProperty;
        }

        private void WriteToTargets(Stream DoIndent, ClientBase Manufacture, TStringLengthType NullTwo, ActivityEx SourceContext, DialogTrace MessageCounter, LinkedResource LocationImage)
        {
            // The found entry's child is where numbering of the copied subtree starts.
            int IconName = Manufacture.IsThis.Producttitle;
            Manufacture.IsThis.Producttitle = -1;

            long ActivatedAction = DoIndent.Position;
            LocationImage.OldIndex(DoIndent);
            int EntriesCount = 1;
            // The directory starts at the next block, right after the small-block table blocks.
            SourceContext.LastMessage = unchecked((uint)MessageCounter.Count);
            // FormsAuth writes the nodes in post-order from entry number 1, so every link can be
            // set to a number that has already been given out.
            FormsAuth(DoIndent, IconName, NullTwo, ref EntriesCount);

            long MultiplePhoneCount = SourceContext.FlushLocker / 128;
            long ZoomCount = 1 + ((EntriesCount - 1) / MultiplePhoneCount);

            // The last directory block is filled with empty 128-byte entries: 6 entries at 4 per
            // block leave a remainder of 2, so 2 zero entries are written.
            long padding = EntriesCount % MultiplePhoneCount;
            if (padding > 0)
            {
                long TempCount = MultiplePhoneCount - padding;
                byte[] buffer = new byte[128];

                for (long i = 0; i < TempCount; i++)
                {
                    DoIndent.Write(buffer, 0, buffer.Length);
                }
            }

            GetProperties(MessageCounter, ZoomCount);
            // Entry 0 is written again in place, now carrying the number of the subtree's top
            // node, which post-order writes last (EntriesCount - 1).
            DoIndent.Position = ActivatedAction;
            LocationImage.Producttitle = EntriesCount - 1;
            LocationImage.OldIndex(DoIndent);
            // Returns to the end so that the header and table writes that follow do not overwrite
            // the directory.
            DoIndent.Seek(0, SeekOrigin.End);
            SourceContext.OpenId = 0;
        }

        /// <summary>
        /// Walks the child, then JavaLegacy, then RequestHeaders subtrees before the node itself,
        /// so each subtree's top node is written last and gets number IsByReference - 1 right after
        /// its recursion. That number is stored in the parent's copy before the parent is written.
        /// For a node with one child leaf, the leaf becomes 1, the node records 1, and the node
        /// becomes 2. With a null stream, numbers are assigned and counted but nothing is written.
        /// </summary>
        private void FormsAuth(Stream ViewDispatcher, int MinCount, TStringLengthType EmptyContent, ref int IsByReference)
        {
            ClientBase ColdSheets = EmptyContent[MinCount];
            if (ColdSheets.Unloaded >= 0)
            {
                FormsAuth(ViewDispatcher, ColdSheets.Unloaded, EmptyContent, ref IsByReference);
                ColdSheets.IsThis.Producttitle = IsByReference - 1;
            }

            if (ColdSheets.JavaLegacy >= 0)
            {
                FormsAuth(ViewDispatcher, ColdSheets.JavaLegacy, EmptyContent, ref IsByReference);
                ColdSheets.IsThis.UserHeaders = IsByReference - 1;
            }

            if (ColdSheets.RequestHeaders >= 0)
            {
                FormsAuth(ViewDispatcher, ColdSheets.RequestHeaders, EmptyContent, ref IsByReference);
                ColdSheets.IsThis.PaintBrushes = IsByReference - 1;
            }


            if (ViewDispatcher != null) ColdSheets.IsThis.OldIndex(ViewDispatcher);

            IsByReference++; //Increment any case, as this value is used to get the name count including declarations deleted. 
        }

        /// <summary>
        /// Writes the small-block table as the next blocks: the header's Megaphone gets their first
        /// number and FloatValue their count, and the rest of the last block is 0xFF. For 300
        /// entries, 1200 bytes plus 336 padding bytes fill 3 blocks, which are chained in
        /// MaxSideLength.
        /// </summary>
        private void MoveViewUp(Stream IsBase, ActivityEx IsInternal, DialogTrace MaxSideLength, GreenFoo ResolvedLinkTo)
        {
            IsInternal.Megaphone = unchecked((uint)MaxSideLength.Count);
            int EscapedValue = ResolvedLinkTo.Count * 4;

            for (int i = 0; i < ResolvedLinkTo.Count; i++) //Note
            {
                Sh.Write32(IsBase, ResolvedLinkTo[i]);
            }
			byte[] buffer = new byte[] { byte.MaxValue };

			long padding = EscapedValue % IsInternal.FlushLocker;
			if (padding > 0)
			{
				long Cryptogram = IsInternal.FlushLocker - padding;

				for (long i = 0; i < Cryptogram; i++)
				{
					Sh.Write(IsBase, buffer, 0, buffer.Length);
				}
			}

			IsInternal.FloatValue = unchecked((uint)(1 + (EscapedValue - 1) / (long)IsInternal.FlushLocker));
			long CornerRadius = 1 + (EscapedValue - 1) / (long)IsInternal.FlushLocker;
			GetProperties(MaxSideLength, CornerRadius);
		}

		/// <summary>
		/// Places the collected small-stream bytes as the next blocks and points the root copy at
		/// them: its start is the current block count and its size the collected length. The last
		/// big block is filled out with empty small blocks: with 8 per block and 13 used, 3 are
		/// added and 2 blocks are chained. With no small data, the root gets end of chain and size
		/// 0.
		/// </summary>
		private void ConfirmEmail(Stream BigNumber, MemoryStream ReflectionName, DialogTrace WriteCount2, GreenFoo MaxDocuments, LinkedResource RunProjections)
		{
			if (ReflectionName.Length == 0)
			{
				RunProjections.ConferenceDao = 0xFFFFFFFEL;
				RunProjections.ValueAsInt = 0;
			}
			else
			{
				RunProjections.ConferenceDao = WriteCount2.Count;
				RunProjections.ValueAsInt = ReflectionName.Length;
				ReflectionName.WriteTo(BigNumber);

				long ListContent = 1 << (OrderTotal.StartMode - OrderTotal.LastExtentSize);
				long ListWriter = MaxDocuments.Count % ListContent;
				if (ListWriter > 0)
				{
					byte[] tmp = new byte[(ListContent - ListWriter) << OrderTotal.LastExtentSize];
					Sh.Write(BigNumber, tmp, 0, tmp.Length);
				}
				long CornerRadius = 1 + ((MaxDocuments.Count - 1) / ListContent);
				GetProperties(WriteCount2, CornerRadius);
			}
		}

		/// <summary>
		/// Appends a chain of HasOverrides consecutive entries that ends in end of chain: with
		/// Count 5 and 3 blocks, indices 5, 6 and 7 get 6, 7 and 0xFFFFFFFE.
		/// </summary>
		private static void GetProperties(DialogTrace AcceptWildcard, long HasOverrides)
		{
			for (long i = 0; i < HasOverrides - 1; i++)
			{
				AcceptWildcard.Add(unchecked((uint)AcceptWildcard.Count + 1));
			}
			AcceptWildcard.Add(0xFFFFFFFE);
		}

        /// <summary>
        /// Visits the node, its child subtree and, except for the top node when Protection is set,
        /// its siblings. It marks each entry copy with SYNCHRONIZE and copies the data of stream
        /// entries; storages carry no data but are still walked for their children.
        /// </summary>
        private void GetScore(ClientBase InsideBehavior, TStringLengthType DesiredValue, Stream OriginalAssets, DialogTrace NumberToTake, byte[] MobilePhone, MemoryStream Street2, GreenFoo MainMenu, bool Protection)
        {
            if (InsideBehavior == null) return;
            LinkedResource.RegisterMember(InsideBehavior.IsThis.InEquality, 0, HttpEndSend.SYNCHRONIZE); //mark as modified always

            if (InsideBehavior.SpacesPath == Entity1.CommandLookup)
            {
                PublishToAll(InsideBehavior.IsThis, OriginalAssets, NumberToTake, MobilePhone, Street2, MainMenu);
            }
            if (!Protection)
            {
                if (InsideBehavior.JavaLegacy >= 0) GetScore(DesiredValue[InsideBehavior.JavaLegacy], DesiredValue, OriginalAssets, NumberToTake, MobilePhone, Street2, MainMenu, false);
                if (InsideBehavior.RequestHeaders >= 0) GetScore(DesiredValue[InsideBehavior.RequestHeaders], DesiredValue, OriginalAssets, NumberToTake, MobilePhone, Street2, MainMenu, false);
            }
            if (InsideBehavior.Unloaded >= 0) GetScore(DesiredValue[InsideBehavior.Unloaded], DesiredValue, OriginalAssets, NumberToTake, MobilePhone, Street2, MainMenu, false);
        }

        /// <summary>
        /// Entries under TypeFilters bytes go to the small-block path. Larger ones are copied block
        /// by block to NumPages, with their start changed to the next index in Inventory and one
        /// chained entry added per block, until the chain ends or the size is covered.
        /// </summary>
        private void PublishToAll(LinkedResource Classification, Stream NumPages, DialogTrace Inventory, byte[] KeystoreName, MemoryStream BrushWidth, GreenFoo WorkersHandler)
        {
            if (Classification.ValueAsInt < (long)OrderTotal.TypeFilters) ReadNewLines(Classification, BrushWidth, WorkersHandler);
            else
            {
                checked
                {
                    long BlockSector = Classification.ConferenceDao;
                    long ContinuationRegExps = Classification.ValueAsInt;

                    long PermissionSentence = 0;
                    if (BlockSector != 0xFFFFFFFEL) Classification.ConferenceDao = Inventory.Count; //the block to copy is the first.
                    while (BlockSector != 0xFFFFFFFEL && PermissionSentence < ContinuationRegExps)
                    {
                        Invalid.Seek(OrderTotal.TestSkip(BlockSector), SeekOrigin.Begin);
                        Sh.Read(Invalid, KeystoreName, 0, KeystoreName.Length, false);
                        Sh.Write(NumPages, KeystoreName, 0, KeystoreName.Length);
                        BlockSector = NonPublic.ClearTypeMap(BlockSector);
                        PermissionSentence += (long)OrderTotal.FlushLocker; //we can pass this number don't t ocheck for null, because if it is endofchain, then we must exit before entering while loop.
                        if (BlockSector != 0xFFFFFFFEL && PermissionSentence < ContinuationRegExps) Inventory.Add(unchecked((uint)Inventory.Count + 1));
                        else Inventory.Add(0xFFFFFFFE);
                    }
                }
            }
        }

        /// <summary>
        /// For each small block of the entry's chain, finds its container block through SeqEnum's
        /// chain and its offset inside that block, reads Int16Property bytes, and appends them to
        /// CatchToken. The new small chain is numbered consecutively from LowerDashes.Count, and
        /// the entry's start is changed to that number.
        /// </summary>
        private void ReadNewLines(LinkedResource IsSelected, MemoryStream CatchToken, GreenFoo LowerDashes)
        {
            byte[] buffer = new byte[(int)OrderTotal.Int16Property];
            long ListContent = 1 << (OrderTotal.StartMode - OrderTotal.LastExtentSize);
            checked
            {
                long BlockSector = IsSelected.ConferenceDao;
                if (BlockSector != 0xFFFFFFFEL) IsSelected.ConferenceDao = LowerDashes.Count; //the block to copy is the first.
                long i = BlockSector;
                while (i != 0xFFFFFFFEL)
                {
                    long PauseValue = i >> (OrderTotal.StartMode - OrderTotal.LastExtentSize);
                    long ListWriter = NonPublic.GenProtoFull(SeqEnum.ConferenceDao, PauseValue);
                    long IsNull = i % ListContent << OrderTotal.LastExtentSize;

                    Invalid.Seek(OrderTotal.TestSkip(ListWriter) + IsNull, SeekOrigin.Begin);
                    Sh.Read(Invalid, buffer, 0, buffer.Length, true);
                    Sh.Write(CatchToken, buffer, 0, buffer.Length);

                    i = OriginalBounds.AddTopLevel(i);
                    if (i != 0xFFFFFFFEL) LowerDashes.Add(unchecked((uint)LowerDashes.Count + 1));
                    else LowerDashes.Add(0xFFFFFFFE);
                }
            }
        }
    }
	#endregion
}
