/*
 * Reads and rewrites a compound document: a container split into fixed-size sectors, with a table
 * that chains sectors together, a directory of 128-byte entries linked as binary trees, and a
 * smaller block size for short streams. The constructor loads the header and both chain tables and
 * keeps directory entry 0 in CommitLimit. SoftWait then selects a stream by name or by a
 * '\0'-separated path, and HtmlTemplateId reads from it while FindDuration tracks the position.
 * GetCharAt copies the container into another stream and switches to writing mode (NoInterface),
 * in which the write methods append to the selected stream and Dispose writes the entry, header,
 * index and table sectors. PromptForAuth instead copies one storage subtree into a new container
 * in a single pass.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

using System.IO;

namespace FlexCel.XlsAdapter
{
    internal class TOle2File : IDisposable, IXlsStreamWriter
    {
        /// <summary>
        /// Set when the header's TicksPerMs is true; the constructor then rewinds the stream to
        /// where it started and leaves the chain tables and CommitLimit unset.
        /// </summary>
        internal bool LocalRaw;

        /// <summary>
        /// The container being read; GetCharAt replaces it with its output stream, so later writes
        /// and the final tables go there.
        /// </summary>
        private Stream Critical;
        /// <summary>
        /// Header values are changed in place by GetCharAt, ReadCLIHeader, UpdateFolders and
        /// SetDeleteRoles before GetByNumber writes the header out.
        /// </summary>
        private readonly TOle2Header Synchronize;
        /// <summary>
        /// Sector chain table; GetCharAt swaps in the table it built for the output, which
        /// LogErrorEvent then writes.
        /// </summary>
        private SectorChainTable SegmentChunks;
        /// <summary>
        /// Chain table for small blocks, walked with ReIndex and TryAction when reading or copying
        /// streams shorter than BaseTp.
        /// </summary>
        private readonly MiniSectorChainTable SafeBStrArray;
        /// <summary>
        /// Sector loader bound to Critical and Synchronize; it is rebuilt whenever Critical
        /// changes.
        /// </summary>
        private HomeInputModel PeakWorkingSet;
        /// <summary>
        /// Directory entry 0; its ue78fd04445a446f2b2ad62e605332ec6 is the first sector of the
        /// chain that holds small-block data. GetCharAt sets it to null.
        /// </summary>
        private ObjectIdTypes CommitLimit;
        /// <summary>
        /// When its Cipher is set, every write except SetEventProps and AppendToStream goes through
        /// it with the current position and RecordSize.
        /// </summary>
        private readonly TEncryptionData FullPathName;
        /// <summary>
        /// Set once by Dispose; most members throw ObjectDisposedException afterwards.
        /// </summary>
        private bool InlineArg;
        /// <summary>
        /// Selected entry. While reading, IntoAttribute is the stream size; in writing mode the
        /// write methods add each byte count to it.
        /// </summary>
        private ObjectIdTypes InXmlTag;
        /// <summary>
        /// Read position inside the selected stream; SoftWait resets it to 0 and HtmlTemplateId
        /// advances it.
        /// </summary>
        private long FindDuration;
        /// <summary>
        /// Writing mode, set at the end of GetCharAt. Read members throw while it is set, and write
        /// members throw while it is clear.
        /// </summary>
        private bool NoInterface;

        /// <summary>
        /// Passes false as the dict flag to TOle2Header.
        /// </summary>
        internal TOle2File(Stream sheet)
            : this(sheet, false)
        {
        }

        /// <summary>
        /// Object name given to each ObjectDisposedException.
        /// </summary>
        private readonly string LogicalMask = "TOle2File";
        /// <summary>
        /// Byte offset in the output where GetCharAt wrote the selected entry; LogErrorEvent seeks
        /// back there to rewrite it with its final start and size. Stays -1 until GetCharAt finds
        /// the target.
        /// </summary>
        private long FIsAggregate = -1;

        /// <summary>
        /// The order matters: the header supplies sector sizes and chain starts, the sector table
        /// must exist before the small-block table because LogonUser gets it, and entry 0 is read
        /// last.
        /// </summary>
        internal TOle2File(Stream sheet, bool dict)
        {
            Critical = sheet;

            // Saved so a large-file header can leave the stream where the caller had it.
            var sPos = sheet.Position;

            Synchronize = new TOle2Header(Critical, dict);
            if (Synchronize.TicksPerMs) //huge file.
            {
                LocalRaw = true;
                Critical.Position = sPos;
                return;
            }

            SegmentChunks = SectorChainTable.QueryParts(Synchronize, Critical);
            SafeBStrArray = MiniSectorChainTable.LogonUser(Synchronize, Critical, SegmentChunks);

            CommitLimit = TestSetFields();

            PeakWorkingSet = new HomeInputModel(Synchronize, Critical);
            FullPathName = new TEncryptionData(null);
        }

        #region IDisposable Members

        /// <summary>
        /// Runs the cleanup once and suppresses finalization; in writing mode this is the step that
        /// completes the output file.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Only the managed path does work. InlineArg is set after LogErrorEvent returns, so a
        /// second call does nothing, but an exception from LogErrorEvent leaves the object
        /// undisposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!InlineArg)
                {
                    LogErrorEvent();
                    InlineArg = true;
                }
            }
        }
        #endregion

        #region IXlsStreamWriter under the names of the interface
        /// <summary>
        /// Position and ElementLevel both expose the same read or write position, and Real and
        /// Encryption both return FullPathName.
        /// </summary>
        public long Position { get { return yb6f990049d2e49088d77bc784cedeed5; } }
        public string Name { get { return x44f81f456fde4c5e9af70f7ee07612e1; } }
        public TEncryptionData Real { get { return e35b9d4702fe54612888ebbe5c1099feb; } }
        public long ElementLevel { get { return yb6f990049d2e49088d77bc784cedeed5; } }
        public TEncryptionData Encryption { get { return e35b9d4702fe54612888ebbe5c1099feb; } }
        #endregion

        #region Members under the names XlsFile uses
        internal TEncryptionData EncryptionData { get { return e35b9d4702fe54612888ebbe5c1099feb; } }
        internal long StreamLength { get { return c4b313c2aeed64a45b0c2aa58dc673752; } }
        #endregion

        /// <summary>
        /// Returns the encryption object created in the constructor, so changes to it, such as
        /// MakeVariable setting RecordSize, reach every later encrypted write.
        /// </summary>
        public TEncryptionData e35b9d4702fe54612888ebbe5c1099feb
        {
            get
            {
                return FullPathName;
            }
        }

        /// <summary>
        /// Flat name search: walks the whole directory chain in entry order and returns a copy of
        /// the first entry whose name matches lpp ignoring case, at any depth of the tree, or null
        /// when none matches.
        /// </summary>
        internal ObjectIdTypes CreateDataDto(string lpp)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            byte[] buf = new byte[Synchronize.Consecutive];

            long pos = Synchronize.jafe0b833bc5642eb9f8b45cc735d9b9c;

            // 0xFFFF_FFFE ends every chain this class walks.
            while (pos != 0xFFFF_FFFE)
            {
                Critical.Seek(Synchronize.OptionalComma(pos), SeekOrigin.Begin);

                Sh.Read(Critical, buf, 0, buf.Length, false);
                // Each sector holds Consecutive / 128 entries; with 512-byte sectors, i takes 0,
                // 128, 256 and 384.
                for (int i = 0; i < (long)Synchronize.Consecutive; i += 128)
                {
                    if (string.Equals(ObjectIdTypes.TestHsla(buf, i), lpp, StringComparison.OrdinalIgnoreCase))
                    {
                        byte[] dirBuf = new byte[128];
                        Array.Copy(buf, i, dirBuf, 0, dirBuf.Length);
                        return new ObjectIdTypes(dirBuf);
                    }
                }

                // TryConvert gives the next sector of the chain from the sector table.
                pos = SegmentChunks.TryConvert(pos);
            }

            return null;
        }

        /// <summary>
        /// Returns the full entry of the node found by path. AppendChange loads entries with
        /// copies, so Ldvirtftn is filled here.
        /// </summary>
        internal ObjectIdTypes WithILRanges(string lpKey)
        {
            SubSubSubDest xl;
            var last = AppendChange(lpKey, out xl);
            if (last == null) return null;

            return last.Ldvirtftn;
        }

        /// <summary>
        /// Path lookup. lpKey must start with one character that is skipped, usually '\0', followed
        /// by '\0'-separated names. The first name must match entry 0, so "\0A\0B" finds B directly
        /// under a root named A.
        /// </summary>
        internal InputState AppendChange(string lpKey, out SubSubSubDest xl)
        {
            xl = null;

            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            // An empty key returns null and leaves xl null.
            if (lpKey.Length < 1) return null;

            xl = TryCompare(true);


            // Substring(1) drops the leading separator, so "\0A\0B" becomes { "A", "B" }.
            var count = lpKey.Substring(1).Split('\0');
            return InsertNonce(xl, xl[0], count, 0);
        }

        /// <summary>
        /// Recursive tree search: at each level the node's name is compared with count[pos]. A
        /// match moves down to the child tree with the next name; a mismatch searches the two
        /// sibling subtrees at the same level. Returns null when the names run out or a branch
        /// ends.
        /// </summary>
        private InputState InsertNonce(SubSubSubDest dirs, InputState root, string[] count, int pos)
        {
            if (pos >= count.Length)
            {
                return null;
            }

            if (string.Equals(root.ForceDescr, count[pos], StringComparison.OrdinalIgnoreCase))
            {
                // The last name matched, so this node is the result.
                if (pos == count.Length - 1)
                {
                    return root;
                }
                // A name matched but the path goes on, and the node has no children.
                if (root.Child2 < 0) return null;

                return InsertNonce(dirs, dirs[root.Child2], count, pos + 1);
            }


            // The siblings of one level form a binary tree under the GetProperty and
            // ViewEngineHost links, so both are searched before giving up.
            if (root.GetProperty >= 0)
            {
                var last = InsertNonce(dirs, dirs[root.GetProperty], count, pos);
                if (last != null) return last;
            }

            if (root.ViewEngineHost >= 0)
            {
                var last = InsertNonce(dirs, dirs[root.ViewEngineHost], count, pos);
                if (last != null) return last;
            }


            return null;
        }

        /// <summary>
        /// Collects the full path of every entry of type LeafUnion.KEYWORD, visiting the entry,
        /// then its two sibling subtrees with the same path, then its children with the path
        /// extended by its own name. Out-of-range indexes, including -1 links, end a branch.
        /// </summary>
        private void FromNow(SubSubSubDest xl, List<string> names, int pos, string path)
        {
            if (pos >= xl.Count || pos < 0) return;

            var el = xl[pos];
            if (el.FnDo14 == LeafUnion.KEYWORD)
                names.Add(path + "\0" + el.ForceDescr);

            if (el.GetProperty >= 0)
                FromNow(xl, names, el.GetProperty, path);

            if (el.ViewEngineHost >= 0)
                FromNow(xl, names, el.ViewEngineHost, path);

            // Storages only add their name to the path; they are listed only if their own type is
            // KEYWORD.
            if (el.Child2 >= 0)
                FromNow(xl, names, el.Child2, path + "\0" + el.ForceDescr);
        }

        /// <summary>
        /// Paths come out in the form SoftWait accepts; a stream B under a root named A gives
        /// "\0A\0B". Starting from "" puts the leading '\0' in place.
        /// </summary>
        internal string[] ListContinuous()
        {
            var names = new List<string>();
            var xl = TryCompare(false);
            FromNow(xl, names, 0, "");

            return names.ToArray();
        }

        /// <summary>
        /// Reads the first 128 bytes of the first directory sector, which is directory entry 0,
        /// whatever its contents.
        /// </summary>
        internal ObjectIdTypes TestSetFields()
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            byte[] buf = new byte[128];
            long pos = Synchronize.jafe0b833bc5642eb9f8b45cc735d9b9c;

            Critical.Seek(Synchronize.OptionalComma(pos), SeekOrigin.Begin);
            Sh.Read(Critical, buf, 0, buf.Length, false);

            return new ObjectIdTypes(buf);

        }

        /// <summary>
        /// Adds an empty stream to the root storage, in the first unused directory entry, linked into the root's tree by
        /// the directory's name order as a black node (a plain binary tree is a valid red-black one when all nodes are
        /// black). The directory sectors are written back in place, so the container stream must be writable. False when
        /// every directory entry is in use.
        /// </summary>
        internal bool AddEmptyStream(string name)
        {
            // Collects the directory chain's sector numbers so the whole directory can be loaded
            // into one buffer and written back to the same sectors.
            List<long> sectors = new List<long>();
            for (long pos = Synchronize.jafe0b833bc5642eb9f8b45cc735d9b9c; pos != 0xFFFF_FFFE; pos = SegmentChunks.TryConvert(pos)) sectors.Add(pos);
            int size = (int)Synchronize.Consecutive;
            byte[] dir = new byte[sectors.Count * size];
            for (int i = 0; i < sectors.Count; i++) InternalCreateAt(sectors[i], dir, i * size, false);

            // Slot 0 is the root, so the search starts at 1 and stops at the first slot whose type
            // is LeafUnion.FoldData.
            int id = 1;
            while (id * 128 < dir.Length && ObjectIdTypes.ReadFromString(dir, id * 128) != LeafUnion.FoldData) id++;
            if (id * 128 >= dir.Length) return false;
            ObjectIdTypes entry = new ObjectIdTypes(new byte[128]);
            ObjectIdTypes.TestValue(entry.MaxAuthTimeBox, 0);
            entry.MapFunction = name;
            entry.PrefSize = LeafUnion.KEYWORD;
            ObjectIdTypes.SetSave(entry.MaxAuthTimeBox, 0, PixelateData.NNumberOfLinks);
            entry.DelayStatus = 0xFFFF_FFFE;
            Array.Copy(entry.MaxAuthTimeBox, 0, dir, id * 128, 128);

            // WriteBySize on entry 0 gives the top of the root's child tree; a negative value
            // means the root has no children, and the new entry becomes the only child.
            int node = ObjectIdTypes.WriteBySize(dir, 0);
            if (node < 0) ObjectIdTypes.IsErrorHandled(dir, 0, id);
            while (node >= 0)
            {
                // Walks down by AfterUninstall order until a link is empty. A name that compares
                // equal goes right, so a duplicate name is added rather than refused.
                bool left = AfterUninstall(name, ObjectIdTypes.TestHsla(dir, node * 128)) < 0;
                int next = left ? ObjectIdTypes.InitializeTest(dir, node * 128) : ObjectIdTypes.ToInts(dir, node * 128);
                if (next < 0 && left) ObjectIdTypes.ReadLineInfo(dir, node * 128, id);
                else if (next < 0) ObjectIdTypes.ForceSync(dir, node * 128, id);
                node = next;
            }
            // The buffer holds every directory sector, so writing them all back stores both the
            // new entry and the changed link of its parent.
            for (int i = 0; i < sectors.Count; i++) InternalCreateAt(sectors[i], dir, i * size, true);
            return true;
        }

        /// <summary>
        /// Reads or writes one whole sector at the byte offset OptionalComma gives for sector
        /// number pos.
        /// </summary>
        private void InternalCreateAt(long pos, byte[] buf, int offset, bool write)
        {
            Critical.Seek(Synchronize.OptionalComma(pos), SeekOrigin.Begin);
            if (write) Sh.Write(Critical, buf, offset, (int)Synchronize.Consecutive);
            else Sh.Read(Critical, buf, offset, (int)Synchronize.Consecutive, false);
        }

        /// <summary>
        /// Selects the stream and throws when it is missing.
        /// </summary>
        internal void ToVendor(string path)
        {
            SoftWait(path, false);
        }

        /// <summary>
        /// Selects the stream to read. It throws in writing mode. On a miss it returns false when
        /// goodDone is set and throws ErrFileIsNotXLS otherwise.
        /// </summary>
        internal bool SoftWait(string path, bool goodDone)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (NoInterface)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, path);

            // A leading '\0' means a full path resolved through the tree; any other name uses the
            // flat search, which finds the first entry with that name at any depth.
            if (path.Length > 0 && path[0] == 0)
            {
                InXmlTag = WithILRanges(path);
            }
            else
            {
                InXmlTag = CreateDataDto(path);
            }

            if (InXmlTag == null)
            {
                if (goodDone) return false;
                XlsMessages.ThrowException(XlsErr.ErrFileIsNotXLS);
            }
            // Each selection starts reading at offset 0.
            FindDuration = 0;
            return true;
        }

        /// <summary>
        /// Size of the selected stream, or 0 when nothing is selected or the entry's type is not
        /// LeafUnion.KEYWORD.
        /// </summary>
        internal long c4b313c2aeed64a45b0c2aa58dc673752
        {
            get
            {
                if (InXmlTag == null || InXmlTag.s1b486104630e4ee1962d79ba28fb3b6b != LeafUnion.KEYWORD) return 0;

                return InXmlTag.IntoAttribute;
            }
        }

        /// <summary>
        /// In writing mode the position is the number of bytes appended so far; otherwise it is the
        /// read offset.
        /// </summary>
        public long yb6f990049d2e49088d77bc784cedeed5
        {
            get
            {
                if (NoInterface)
                {
                    return InXmlTag.IntoAttribute;
                }

                return FindDuration;
            }

            // A new value that is negative or past the end is refused.
            set
            {
                // A value equal to the length is allowed, leaving the reader at end of stream.
                // Setting the position in writing mode always throws.
                if (NoInterface || value < 0 || value > c4b313c2aeed64a45b0c2aa58dc673752)
                    XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");
                FindDuration = value;
            }
        }

        /// <summary>
        /// True once the read position has reached the stream length.
        /// </summary>
        internal bool a72f1673299cc4fd4ad3a3c5876563676
        {
            get
            {
                if (InlineArg)
                    throw new ObjectDisposedException(LogicalMask);

                if (NoInterface)
                    XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");

                return FindDuration >= c4b313c2aeed64a45b0c2aa58dc673752;
            }
        }

        /// <summary>
        /// True when reading count more bytes would reach or pass the end; at position 10 of 12, a
        /// count of 2 gives true. The checked block makes an overflowing sum throw.
        /// </summary>
        internal bool ReadStartArray(int count)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (NoInterface)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");

            checked
            {
                return FindDuration + count
                       >= c4b313c2aeed64a45b0c2aa58dc673752;
            }
        }


        /// <summary>
        /// Returns the file path only when the container is a FileStream, otherwise an empty
        /// string.
        /// </summary>
        public string x44f81f456fde4c5e9af70f7ee07612e1
        {
            get
            {
                if (InlineArg)
                    throw new ObjectDisposedException(LogicalMask);

                if (Critical is FileStream fs)
                    return fs.Name;

                return string.Empty;
            }
        }


        /// <summary>
        /// Reads count bytes at the current position into buffer and advances the position.
        /// EchoMessage passes a null buffer to move forward only. A non-empty buffer is filled from
        /// offset 0.
        /// </summary>
        internal void HtmlTemplateId(byte[] buffer, int count)
        {
            // A zero-length buffer returns at once, even when count is not zero.
            if (buffer != null
                && buffer.Length == 0) return;

            if (InXmlTag == null)
            {
                return;
            }

            if (NoInterface)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");


            // Reading past the end throws IOException with the excess; at position 100 of a
            // 120-byte stream, a count of 30 reports 10.
            long size = InXmlTag.IntoAttribute;
            checked
            {
                if (FindDuration + count
                    > size)
                    throw new IOException(
                        XlsMessages.GetString(XlsErr.ErrEofReached,
                        (FindDuration + count - size)));
            }

            // Streams shorter than BaseTp are kept in small blocks inside the chain that starts at
            // CommitLimit's ue78fd04445a446f2b2ad62e605332ec6, so two tables are involved.
            if (size < Synchronize.BaseTp)//internal stream
            {

                // Blocks per sector. If ReplyAction is 9 and fe9b5075d85074a778f5e42097ad4a7a3 is
                // 6, there are 8 blocks of 64 bytes in each 512-byte sector.
                long sbatBlockSize = 1 << (Synchronize.ReplyAction - Synchronize.fe9b5075d85074a778f5e42097ad4a7a3);
                long number = FindDuration >> Synchronize.fe9b5075d85074a778f5e42097ad4a7a3;
                // ReIndex goes number blocks down the stream's block chain. With the sizes above,
                // block 19 lies in container sector 19 >> 3 = 2 at byte (19 % 8) << 6 = 192.
                long pin = SafeBStrArray.ReIndex(InXmlTag.ue78fd04445a446f2b2ad62e605332ec6, number);

                long sbatPos = pin >> (Synchronize.ReplyAction - Synchronize.fe9b5075d85074a778f5e42097ad4a7a3);
                long pos = SegmentChunks.GetStdHandle(CommitLimit.ue78fd04445a446f2b2ad62e605332ec6, sbatPos);
                long read = 0;

                for (long r = 0; r < count; )
                {
                    PeakWorkingSet.PeekByte(pos);

                    // ppin is the byte offset of the current block inside its sector. The copy
                    // starts at the position's offset inside the block and runs no further than
                    // the end of that block.
                    long ppin = (pin % sbatBlockSize) << Synchronize.fe9b5075d85074a778f5e42097ad4a7a3;
                    long writeFrom = FindDuration % Synchronize.r2141e41038a748d8a11334ad702b6855
                                          + ppin;

                    PeakWorkingSet.RegisterAsync(buffer,
                        r, ref read,
                        writeFrom, (count - r),
                        Synchronize.r2141e41038a748d8a11334ad702b6855 + ppin);

                    // read is the number of bytes RegisterAsync reported, and it moves the
                    // position forward.
                    FindDuration += read;

                    checked { r += read; }
                    if (r < count)
                    {
                        // Blocks of one stream need not be adjacent, so each new block is located
                        // again through both tables.
                        pin = SafeBStrArray.TryAction(pin);
                        sbatPos = pin >> (Synchronize.ReplyAction - Synchronize.fe9b5075d85074a778f5e42097ad4a7a3);
                        pos = SegmentChunks.GetStdHandle(CommitLimit.ue78fd04445a446f2b2ad62e605332ec6, sbatPos);
                    }
                }
            }
            else
            {
                // Large streams read whole sectors; this is the index of the sector that holds the
                // position, counted from the stream's start.
                long number = FindDuration >> Synchronize.ReplyAction;
                long pos = SegmentChunks.GetStdHandle(InXmlTag.ue78fd04445a446f2b2ad62e605332ec6, number);

                long read = 0;
                for (long r = 0; r < count; )
                {
                    PeakWorkingSet.PeekByte(pos);
                    PeakWorkingSet.RegisterAsync(buffer,
                        r, ref read,
                        FindDuration % Synchronize.Consecutive, (count - r),
                        Synchronize.Consecutive);

                    FindDuration += read;

                    // After each sector the chain is followed to the next one until count bytes
                    // have been read.
                    if (r < count)
                    {
                        r += read;
                        pos = SegmentChunks.TryConvert(pos);
                    }
                }
            }

        }

#pragma warning disable CA1702
        /// <summary>
        /// Appends count bytes from buffer without encryption at the container's current position
        /// and adds count to the entry's size. It does nothing when no entry is selected and throws
        /// outside writing mode.
        /// </summary>
        public void SetEventProps(byte[] buffer, int count)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (InXmlTag == null)
            {
                return;
            }

            if (!NoInterface)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");

            Sh.Write(Critical, buffer, 0, count);
            InXmlTag.IntoAttribute += count;
        }

        /// <summary>
        /// Finds the byte offset of the read position inside its sector, or inside its sector and
        /// small block for short streams, and gives it with buffer to PeakWorkingSet. The position
        /// is not advanced.
        /// </summary>
        public void ReadFieldType(byte[] buffer)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (InXmlTag == null)
            {
                return;
            }


            long pin;
            if (InXmlTag.IntoAttribute < Synchronize.BaseTp) //internal stream
            {
                long sbatBlockSize = 1 << (Synchronize.ReplyAction - Synchronize.fe9b5075d85074a778f5e42097ad4a7a3);
                long number = FindDuration >> Synchronize.fe9b5075d85074a778f5e42097ad4a7a3;
                long nextblock = SafeBStrArray.ReIndex(InXmlTag.ue78fd04445a446f2b2ad62e605332ec6, number);
                long ppin = (nextblock % sbatBlockSize) << Synchronize.fe9b5075d85074a778f5e42097ad4a7a3;
                pin = FindDuration % Synchronize.r2141e41038a748d8a11334ad702b6855 + ppin;
            }
            else
            {
                pin = FindDuration % Synchronize.Consecutive;
            }

            PeakWorkingSet.TestOneInt(pin, buffer, buffer.Length);
            PeakWorkingSet.Test2Async();
        }

        /// <summary>
        /// Encrypts first, passing the position where the data will land, then appends through
        /// SetEventProps.
        /// </summary>
        public void CreatePush(byte[] buffer, int count)
        {
            if (FullPathName != null && FullPathName.Cipher != null)
                buffer = FullPathName.Cipher.ImageSections(buffer,
                    yb6f990049d2e49088d77bc784cedeed5, 0, count, FullPathName.RecordSize);
            SetEventProps(buffer, count);
        }

        /// <summary>
        /// Same as SetEventProps but takes a start offset in buffer; nothing is encrypted.
        /// </summary>
        public void AppendToStream(byte[] buffer, int offset,
            int count)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (InXmlTag == null)
            {
                return;
            }

            if (!NoInterface)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");

            Sh.Write(Critical, buffer, offset, count);
            InXmlTag.IntoAttribute += count;
        }

        /// <summary>
        /// Writes two 16-bit values in little-endian order with no encryption. The second one is
        /// then saved as RecordSize, so every later encrypted write uses it.
        /// </summary>
        public void MakeVariable(ushort first, ushort second)
        {
            var u = new byte[]
            {
                (byte)(first & 0xff),
                (byte)((first >> 8) & 0xff),
                (byte)(second & 0xff),
                (byte)((second >> 8) & 0xff)
            };
            SetEventProps(u, u.Length);
            FullPathName.RecordSize = second;
        }

        /// <summary>
        /// Encrypted append of count bytes starting at offset in buffer.
        /// </summary>
        public void ResetVisited(byte[] buffer, int offset, int count)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (InXmlTag == null)
            {
                return;
            }

            if (!NoInterface)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");

            if (FullPathName != null && FullPathName.Cipher != null)
                buffer = FullPathName.Cipher.ImageSections
                (buffer, yb6f990049d2e49088d77bc784cedeed5, offset, count,
                    FullPathName.RecordSize);


            Sh.Write(Critical, buffer, offset, count);
            InXmlTag.IntoAttribute += count;
        }


        /// <summary>
        /// Appends one byte, encrypted when a cipher is set.
        /// </summary>
        public void CtorNull(byte value)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (InXmlTag == null)
            {
                return;
            }

            if (!NoInterface)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");

            if (FullPathName != null && FullPathName.Cipher != null)
                value = FullPathName.Cipher.UnquoteToken(
                value, yb6f990049d2e49088d77bc784cedeed5, FullPathName.RecordSize);

            Critical.WriteByte(value);
            InXmlTag.IntoAttribute++;
        }

        /// <summary>
        /// Appends a 16-bit value, low byte first, after any encryption; 0x1234 is written as 0x34,
        /// 0x12.
        /// </summary>
        public void ExpandNodes(ushort value)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (InXmlTag == null)
            {
                return;
            }

            if (!NoInterface)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");

            if (FullPathName != null && FullPathName.Cipher != null)
                value = FullPathName.Cipher.GetContructor(value, yb6f990049d2e49088d77bc784cedeed5, FullPathName.RecordSize);

            Critical.WriteByte((byte)value);
            Critical.WriteByte((byte)(value >> 8));
            InXmlTag.IntoAttribute += 2;
        }

        /// <summary>
        /// Appends a 32-bit value, low byte first. Encryption runs before the checks for a selected
        /// entry and writing mode.
        /// </summary>
        public void SetReadRole(uint value)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (FullPathName != null && FullPathName.Cipher != null)
                value = FullPathName.Cipher.TestCommit(value, yb6f990049d2e49088d77bc784cedeed5, FullPathName.RecordSize);

            if (InXmlTag == null)
            {
                return;
            }

            if (!NoInterface)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");

            Critical.WriteByte((byte)value);
            Critical.WriteByte((byte)(value >> 8));
            Critical.WriteByte((byte)(value >> 16));
            Critical.WriteByte((byte)(value >> 24));
            InXmlTag.IntoAttribute += 4;
        }

        /// <summary>
        /// The int is written by its bit pattern; -1 becomes FF FF FF FF.
        /// </summary>
        public void AddToTextView(int value)
        {
            SetReadRole((uint)value);
        }

        /// <summary>
        /// TIndexChecks.ToLinkedList gets the full value before the low 16 bits are written.
        /// </summary>
        public void TryGetFilePath(int value)
        {
            TIndexChecks.ToLinkedList(value);
            ExpandNodes((ushort)value);
        }

        /// <summary>
        /// TIndexChecks.BuildPartial gets the full value before the low 16 bits are written.
        /// </summary>
        public void ToHtml(int value)
        {
            TIndexChecks.BuildPartial(value);
            ExpandNodes((ushort)value);
        }

        /// <summary>
        /// Only the low 8 bits are written, through CreatePush, so the byte is encrypted like a
        /// buffer.
        /// </summary>
        public void SetDependency(int value)
        {
            TIndexChecks.BuildPartial(value);
            CreatePush(new byte[] { (byte)value }, 1);
        }

        /// <summary>
        /// Exposes the container itself, which in writing mode is the output stream GetCharAt
        /// received.
        /// </summary>
        public Stream KeyToKeyInput()
        {
            return Critical;
        }

        /// <summary>
        /// Moves to the end of the container and sets the entry's size to the bytes between its
        /// first sector and that end, which takes in data written straight into the stream.
        /// </summary>
        public void TestClassName()
        {
            Critical.Position = Critical.Length;
            InXmlTag.IntoAttribute = Critical.Length - Synchronize.OptionalComma(InXmlTag.ue78fd04445a446f2b2ad62e605332ec6);
        }
        /// <summary>
        /// Exact, case-sensitive match against each name; an empty array gives false.
        /// </summary>
        internal static bool CastFromInt(string name, string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (name.Equals(names[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the read position forward to position by reading into a null buffer. Going
        /// backwards throws ErrExcelInvalid, the same position does nothing, and a gap wider than
        /// int.MaxValue throws from the checked cast.
        /// </summary>
        internal void EchoMessage(long position)
        {
            if (yb6f990049d2e49088d77bc784cedeed5 > position)
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

            if (position > yb6f990049d2e49088d77bc784cedeed5)
                HtmlTemplateId(null, checked((int)(position - yb6f990049d2e49088d77bc784cedeed5)));
        }

        /// <summary>
        /// Marks an entry and everything under it for removal by setting ErrorHandler. At level 0
        /// only the child tree is followed, because the entry's siblings stay; deeper down both
        /// sibling links are followed, since those nodes share a removed parent. Already marked
        /// entries stop the walk.
        /// </summary>
        private void AddBorder(int index, SubSubSubDest entries, int level)
        {
            if (entries[index].ErrorHandler) return;
            entries[index].ErrorHandler = true;
            if (entries[index].Child2 >= 0)
            {
                this.AddBorder(entries[index].Child2, entries, level + 1);
            }
            if (level > 0 && entries[index].GetProperty >= 0)
            {
                this.AddBorder(entries[index].GetProperty, entries, level + 1);
            }
            if (level > 0 && entries[index].ViewEngineHost >= 0)
            {
                this.AddBorder(entries[index].ViewEngineHost, entries, level + 1);
            }
        }

        /// <summary>
        /// Removes the node at index from its binary tree and sets index to the node that takes its
        /// place: -1 with no subtrees, the only subtree when there is one, otherwise the leftmost
        /// node of the right subtree.
        /// </summary>
        private static void EncryptWith(SubSubSubDest entries, ref int index)
        {
            if (entries[index].GetProperty < 0 && entries[index].ViewEngineHost < 0)
            {
                index = -1;
                return;
            }
            if (entries[index].GetProperty < 0)
            {
                index = entries[index].ViewEngineHost;
                return;
            }
            if (entries[index].ViewEngineHost < 0)
            {
                index = entries[index].GetProperty;
                return;
            }
            // Finds the leftmost node of the right subtree, remembering its parent.
            int current = entries[index].ViewEngineHost;
            int parent = -1;
            while (entries[current].GetProperty >= 0)
            {
                parent = current;
                current = entries[current].GetProperty;
            }
            // The replacement takes over the removed node's left subtree.
            entries[current].GetProperty = entries[index].GetProperty;
            if (parent >= 0)
            {
                // When the replacement was deeper than the right child, its own right subtree
                // moves to its parent's left link, and it takes the whole right subtree. When it
                // was the right child, it keeps its right link.
                if (entries[current].ViewEngineHost >= 0)
                {
                    entries[parent].GetProperty = entries[current].ViewEngineHost;
                }
                else
                {
                    entries[parent].GetProperty = -1;
                }
                entries[current].ViewEngineHost = entries[index].ViewEngineHost;
            }
            index = current;
        }

        /// <summary>
        /// Removes every marked entry from the tree. index is passed by reference, so rewriting it
        /// also rewrites the parent's link field. Index 0 is never removed.
        /// </summary>
        private void ExceptionTest3(SubSubSubDest entries, ref int index)
        {
            // Loops because the node that moves up may itself be marked.
            while (index > 0 && entries[index].ErrorHandler)
            {
                TOle2File.EncryptWith(entries, ref index);
            }
            if (index < 0) return;
            if (entries[index].GetProperty >= 0)
            {
                this.ExceptionTest3(entries, ref entries[index].GetProperty);
            }
            if (entries[index].ViewEngineHost >= 0)
            {
                this.ExceptionTest3(entries, ref entries[index].ViewEngineHost);
            }
            if (entries[index].Child2 >= 0)
            {
                this.ExceptionTest3(entries, ref entries[index].Child2);
            }
        }

        /// <summary>
        /// Marks each entry, from 1 on, whose name is in names, together with its children, then
        /// removes the marked nodes starting at entry 0. found is set when a marked entry's IpDescr
        /// equals PixelateData.NNumberOfLinks.
        /// </summary>
        private SubSubSubDest BitNotTest(string[] names, out bool found)
        {
            SubSubSubDest entries = this.TryCompare(false);
            found = false;
            for (int i = 1; i < entries.Count; i++)
            {
                if (TOle2File.CastFromInt(entries[i].ForceDescr, names))
                {
                    this.AddBorder(i, entries, 0);
                    if (entries[i].IpDescr == PixelateData.NNumberOfLinks)
                    {
                        found = true;
                    }
                }
            }
            int root = 0;
            this.ExceptionTest3(entries, ref root);
            return entries;
        }

        /// <summary>
        /// Builds one InputState per 128-byte slot of every directory sector, so list positions
        /// match directory ids and the link values index the list directly. Full entry copies are
        /// attached only when loadEntries is set.
        /// </summary>
        private SubSubSubDest TryCompare(bool loadEntries)
        {
            SubSubSubDest xlStreams = new SubSubSubDest();

            long pos = Synchronize.jafe0b833bc5642eb9f8b45cc735d9b9c;
            byte[] buf = new byte[Synchronize.Consecutive];

            while (pos != 0xFFFF_FFFE)
            {
                Critical.Seek(Synchronize.OptionalComma(pos), SeekOrigin.Begin);

                Sh.Read(Critical, buf, 0, buf.Length, false);
                for (int i = 0; i < buf.Length; i += 128)
                {
                    ObjectIdTypes di = null;
                    if (loadEntries)
                    {
                        byte[] dirBuf = new byte[128];
                        Array.Copy(buf, i, dirBuf, 0, dirBuf.Length);
                        di = new ObjectIdTypes(dirBuf);
                    }

                    xlStreams.Add(new InputState(ObjectIdTypes.TestHsla(buf, i),
                        ObjectIdTypes.InitializeTest(buf, i), ObjectIdTypes.ToInts(buf, i),
                        ObjectIdTypes.WriteBySize(buf, i), ObjectIdTypes.SafeToString(buf, i),
                        ObjectIdTypes.ReadFromString(buf, i), di));
                }

                pos = SegmentChunks.TryConvert(pos);
            }
            return xlStreams;
        }

        /// <summary>
        /// Copies the container into sw and makes this object write the stream named lp at the end
        /// of that copy. Entries named in flags, and their children, are cleared and unlinked.
        /// Other large streams, and entries of type TailLength, are copied sector by sector with a
        /// new chain table. lp's entry is emptied, and the small-block table is copied last.
        /// Afterwards the object is in writing mode on sw.
        /// </summary>
        internal void GetCharAt(Stream sw, string lp, string[] flags)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (NoInterface)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");

            FIsAggregate = -1;

            int lastKeyIndex = -1;

            // A fresh table built without a stream receives one entry for each sector written to
            // sw.
            var chunks = SectorChainTable.QueryParts(Synchronize, null);

            int last = -1;
            // The copy starts at sw's current position, and later header writes go back to this
            // offset.
            long newSource = sw.Position;
            byte[] buf = new byte[Synchronize.Consecutive];
            byte[] tlBuf = new byte[Synchronize.Consecutive];

            InXmlTag = null;

            bool outStar;
            SubSubSubDest xl = null;
            if (flags.Length > 0)
            {
                xl = BitNotTest(flags, out outStar);
            }
            else outStar = false;

            // Directory index of lp, found by tree search from the root; -1 when absent, in which
            // case no entry matches and the method throws after the copy.
            var lookIn = FileEscape(lp);
            var lt = -1;
            long pos = Synchronize.jafe0b833bc5642eb9f8b45cc735d9b9c;

            // OnClearToolBar gives where sector 0 of the copy goes relative to newSource.
            sw.Seek(Synchronize.OnClearToolBar(0, newSource), SeekOrigin.Begin);
            int xlStreamIndex = 0;
            while (pos != 0xFFFF_FFFE)
            {
                Critical.Seek(Synchronize.OptionalComma(pos), SeekOrigin.Begin);

                Sh.Read(Critical, buf, 0, buf.Length, false);
                for (int i = 0; i < buf.Length; i += 128)
                {
                    lt++;

                    var tt = ObjectIdTypes.ReadFromString(buf, i);

                    if (outStar)
                    {
                        ObjectIdTypes.SetSave(buf, i, PixelateData.NNumberOfLinks);
                    }

                    // Surviving entries take their links from the pruned tree, so removed nodes
                    // are no longer reachable.
                    if (xl != null && !xl[xlStreamIndex].ErrorHandler)
                    {
                        ObjectIdTypes.ReadLineInfo(buf, i, xl[xlStreamIndex].GetProperty);
                        ObjectIdTypes.ForceSync(buf, i, xl[xlStreamIndex].ViewEngineHost);
                        ObjectIdTypes.IsErrorHandled(buf, i, xl[xlStreamIndex].Child2);
                    }

                    // TestValue is applied to the slot of each removed entry.
                    if (xl != null && xl[xlStreamIndex].ErrorHandler)
                    {
                        ObjectIdTypes.TestValue(buf, i);
                    }
                    else if ((tt == LeafUnion.KEYWORD && (ObjectIdTypes.Compile1(buf, i) >= Synchronize.BaseTp || lt == lookIn)) || tt == LeafUnion.TailLength)
                    {
                        if (lt != lookIn)
                        {
                            long xs = ObjectIdTypes.EndToEndTest(buf, i);
                            long source = ObjectIdTypes.Compile1(buf, i);

                            long done = 0;
                            // The copy's first sector is the next table index; an empty chain
                            // keeps its start value.
                            if (xs != 0xFFFF_FFFE)
                            {
                                ObjectIdTypes.AsMapped(buf, i, chunks.Count);
                            }

                            // Stops at the chain end or once the sectors cover the size; a
                            // 5000-byte stream in 512-byte sectors copies 10 sectors.
                            while (xs != 0xFFFF_FFFE && done < source)
                            {
                                Critical.Seek(Synchronize.OptionalComma(xs), SeekOrigin.Begin);
                                Sh.Read(Critical, tlBuf, 0, tlBuf.Length, false);

                                Sh.Write(sw, tlBuf, 0, tlBuf.Length);

                                xs = SegmentChunks.TryConvert(xs);
                                done += (long)Synchronize.Consecutive;

                                // Sectors are written back to back, so each links to the next
                                // index and the last gets 0xFFFF_FFFE.
                                if (xs != 0xFFFF_FFFE && done < source)
                                {
                                    chunks.Add(checked((uint)chunks.Count + 1));
                                }
                                else
                                {
                                    chunks.Add(0xFFFF_FFFE);
                                }
                            }
                        }
                        else
                        {
                            // The target starts empty with no sectors; its data is appended later
                            // and its entry rewritten on Dispose.
                            ObjectIdTypes.AsMapped(buf, i, 0xFFFF_FFFE);
                            ObjectIdTypes.AddMessage(buf, i, 0);
                            byte[] dirBuf = new byte[128];
                            Array.Copy(buf, i, dirBuf, 0, dirBuf.Length);
                            InXmlTag = new ObjectIdTypes(dirBuf);
                            lastKeyIndex = i;
                        }
                    }
                    xlStreamIndex++;
                }

                // The directory sector is written next, so its start in sw plus the slot offset is
                // where the target's entry lands.
                if (lastKeyIndex >= 0)
                {
                    FIsAggregate = sw.Position + lastKeyIndex;
                    lastKeyIndex = -1;
                }
                Sh.Write(sw, buf, 0, buf.Length);

                chunks.Add(0xFFFF_FFFE);
                // A previous directory sector with a positive index gets its entry pointed at this
                // one; otherwise the header's directory start is set to this index.
                if (last > 0)
                {
                    chunks[last] = checked((uint)chunks.Count - 1);
                }
                else
                {
                    Synchronize.jafe0b833bc5642eb9f8b45cc735d9b9c = checked((uint)chunks.Count - 1);
                }

                pos = SegmentChunks.TryConvert(pos);
                last = chunks.Count - 1;
            }
            if (InXmlTag == null)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, "");

            // The small-block table chain is copied after the directory with the same linking, and
            // the header now points at its new start.
            int sL = -1;
            pos = Synchronize.sd87e383bf2444aceae1d3ff71fe09bc0;
            while (pos != 0xFFFF_FFFE)
            {
                Critical.Seek(Synchronize.OptionalComma(pos), SeekOrigin.Begin);

                Sh.Read(Critical, tlBuf, 0, tlBuf.Length, false);
                Sh.Write(sw, tlBuf, 0, tlBuf.Length);


                chunks.Add(0xFFFF_FFFE);
                if (sL > 0)
                {
                    chunks[sL] = checked((uint)chunks.Count - 1);
                }
                else
                {
                    Synchronize.sd87e383bf2444aceae1d3ff71fe09bc0 = checked((uint)chunks.Count - 1);
                }

                pos = SegmentChunks.TryConvert(pos);
                sL = chunks.Count - 1;
            }

            // From here on all writes go to sw, using the new table and header offset.
            Critical = sw;
            Synchronize.HasPaddingTop = newSource;

            SegmentChunks = chunks;
            PeakWorkingSet = new HomeInputModel(Synchronize, Critical);
            CommitLimit = null;
            NoInterface = true;
            // Data appended from now on begins at the next free sector index, which
            // LogErrorEvent's table writer continues from.
            InXmlTag.ue78fd04445a446f2b2ad62e605332ec6 = chunks.Count;
            InXmlTag.IntoAttribute = 0;
        }

        /// <summary>
        /// Binary search by AfterUninstall through the root's child tree, returning the directory
        /// index of looksFor or -1. Entries are read by sector: with 512-byte sectors there are 4
        /// per sector, and entry 9 lies in the third sector at byte (9 % 4) * 128 = 128.
        /// </summary>
        private int FileEscape(string looksFor)
        {
            var consecutive = (int)(Synchronize.Consecutive / 128);

            long pos = Synchronize.jafe0b833bc5642eb9f8b45cc735d9b9c;
            byte[] buf = new byte[Synchronize.Consecutive];

            InternalCreate(pos, ref buf);

            var found = new HashSet<int>();

            int read = ObjectIdTypes.WriteBySize(buf, 0);
            int last = 0;
            while (true)
            {
                if (read < 0) return -1;

                // Moving forward follows the chain delta steps from the current sector; moving
                // back restarts from the directory's first sector, since the chain only links
                // forward.
                long delta = (read / consecutive) - (last / consecutive);

                if (delta != 0)
                {
                    if (delta > 0)
                        pos = SegmentChunks.GetStdHandle(pos, delta);
                    else
                        pos = SegmentChunks.GetStdHandle(Synchronize.jafe0b833bc5642eb9f8b45cc735d9b9c, read / consecutive);

                    InternalCreate(pos, ref buf);
                }

                // Visiting an index twice means the tree links form a loop, so the file is
                // refused.
                if (found.Contains(read))
                {
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                }
                found.Add(read);

                int dirPos = ((read % consecutive) * 128);
                string content = ObjectIdTypes.TestHsla(buf, dirPos);

                last = read;

                int dir = AfterUninstall(looksFor, content);

                if (dir == 0) return read;
                if (dir < 0)
                {
                    read = ObjectIdTypes.InitializeTest(buf, dirPos);
                }
                else
                {
                    read = ObjectIdTypes.ToInts(buf, dirPos);
                }
            }
        }

        /// <summary>
        /// Orders names by length first, then by upper-case characters, so "B" sorts before "AA"; 0
        /// means equal ignoring case.
        /// </summary>
        private int AfterUninstall(string lpLeft, string lpRight)
        {
            if (lpLeft.Length < lpRight.Length) return -1;
            if (lpLeft.Length > lpRight.Length) return 1;

            for (int i = 0; i < lpRight.Length; i++)
            {
                int c = char.ToUpperInvariant(lpLeft[i]).CompareTo(char.ToUpperInvariant(lpRight[i]));
                if (c < 0) return -1;
                if (c > 0) return 1;
            }

            return 0; //same
        }

        /// <summary>
        /// Reads one whole sector into buf.
        /// </summary>
        private void InternalCreate(long pos, ref byte[] buf)
        {
            Critical.Seek(Synchronize.OptionalComma(pos), SeekOrigin.Begin);
            Sh.Read(Critical, buf, 0, buf.Length, false);
        }

        /// <summary>
        /// Completes a file begun by GetCharAt; outside writing mode it does nothing. It pads the
        /// data, rewrites the target entry, then writes the header, index sectors and chain table
        /// in that order.
        /// </summary>
        private void LogErrorEvent()
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            if (!NoInterface) return;

            // Data shorter than BaseTp is padded with zeros up to BaseTp, and that padding counts
            // in the size.
            if (InXmlTag.IntoAttribute < Synchronize.BaseTp)
            {
                byte[] minSizePadding = new byte[Synchronize.BaseTp - InXmlTag.IntoAttribute];
                SetEventProps(minSizePadding, minSizePadding.Length);
            }
            // Pads to a whole sector but takes the padding back off the size. 5000 bytes in
            // 512-byte sectors gets 120 zeros, and the size stays 5000.
            if (InXmlTag.IntoAttribute % Synchronize.Consecutive > 0)
            {
                byte[] sectorPadding = new byte[Synchronize.Consecutive - InXmlTag.IntoAttribute % Synchronize.Consecutive];
                SetEventProps(sectorPadding, sectorPadding.Length);
                InXmlTag.IntoAttribute -= sectorPadding.Length;
            }

            // Sectors after the stream's first one: 5000 bytes with ReplyAction 9 gives (4999 >>
            // 9) + 1 - 1 = 9, and the table writer's end entry covers the tenth.
            long extraSectors = ((InXmlTag.IntoAttribute - 1L) >> (int)Synchronize.ReplyAction) + 1L - 1L;
            TOle2File.ReadCLIHeader(SegmentChunks, Synchronize, extraSectors, out long difatSectors, out long fatSectors);
            Critical.Seek(FIsAggregate, SeekOrigin.Begin);
            InXmlTag.ForAllMembers(Critical);
            TOle2File.GetByNumber(Critical, Synchronize);
            long lastPos = TOle2File.FindWith(Critical, Synchronize, SegmentChunks, extraSectors, difatSectors, fatSectors);
            TOle2File.SkipNSessions(Critical, Synchronize, SegmentChunks, extraSectors, difatSectors, fatSectors, lastPos);
        }

        /// <summary>
        /// Writes the 436-byte list of the first 109 table sector numbers at the current position,
        /// then the index sectors that list the rest. Table sectors follow the index sectors, which
        /// follow the data; the first table sector's number is returned.
        /// </summary>
        private static long FindWith(Stream stream, TOle2Header header, SectorChainTable chunks, long extraSectors, long difatSectors, long fatSectors)
        {
            var headerData = new byte[436];
            long firstDifat = chunks.Count + 1 + extraSectors;
            long firstFat = firstDifat + difatSectors;
            long inHeader = 0;
            if (fatSectors <= 109)
            {
                inHeader = fatSectors;
            }
            else
            {
                inHeader = 109;
            }
            // Slots past the used ones are filled with 0xFF bytes.
            for (int i = 0; i < inHeader; i++)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt32(headerData, i * 4, firstFat + i);
            }
            for (int j = (int)(inHeader * 4); j < headerData.Length; j++)
            {
                headerData[j] = byte.MaxValue;
            }
            Sh.Write(stream, headerData, 0, headerData.Length);
            byte[] sector = new byte[header.Consecutive];
            stream.Seek(header.OptionalComma(firstDifat), SeekOrigin.Begin);
            // The seek may land past the end, so the stream is extended before writing there.
            if (stream.Position > stream.Length)
            {
                stream.SetLength(stream.Position);
            }
            for (int k = 0; k < difatSectors; k++)
            {
                int used = (int)header.Consecutive - 4;
                if (k == difatSectors - 1)
                {
                    // Each index sector lists Consecutive / 4 - 1 numbers and uses its last four
                    // bytes to link to the next one; the last index sector holds only the
                    // remainder.
                    used = (int)((((fatSectors - 109) - 1) % (header.Consecutive / 4 - 1) + 1) * 4);
                }
                for (int l = 0; l < used; l += 4)
                {
                    FlexCel.Core.ByteArrayConverter.SetUInt32(sector, l, firstFat + (l / 4) + 109 + (k * (header.Consecutive / 4 - 1)));
                }
                for (int m = used; m < header.Consecutive - 4; m += 4)
                {
                    FlexCel.Core.ByteArrayConverter.SetUInt32(sector, m, uint.MaxValue);
                }
                if (k == difatSectors - 1)
                {
                    FlexCel.Core.ByteArrayConverter.SetUInt32(sector, (int)header.Consecutive - 4, uint.MaxValue);
                }
                else
                {
                    checked
                    {
                        FlexCel.Core.ByteArrayConverter.SetUInt32(sector, (int)header.Consecutive - 4, firstDifat + k + 1);
                    }
                }
                Sh.Write(stream, sector, 0, sector.Length);
            }

            return firstFat;
        }

        /// <summary>
        /// Writes the header at the offset where the copy began.
        /// </summary>
        private static void GetByNumber(Stream target, TOle2Header header)
        {
            target.Seek(header.HasPaddingTop, SeekOrigin.Begin);
            header.OnRemoved(target);
        }

        /// <summary>
        /// Writes the chain table at the current position: the copied entries, then the appended
        /// stream's links and its end, then an entry of 4294967292u for each index sector and
        /// 0xFFFFFFFD for each table sector.
        /// </summary>
        private static void SkipNSessions(Stream output, TOle2Header header, SectorChainTable chunks, long extraSectors, long difatSectors, long fatSectors, long lastPos)
        {
            for (int i = 0; i < chunks.Count; i++)
            {
                FlexCel.Core.Sh.Write32(output, chunks[i]);
            }
            for (int j = 0; j < extraSectors; j++)
            {
                FlexCel.Core.Sh.Write32(output, (uint)(chunks.Count + j + 1));
            }
            FlexCel.Core.Sh.Write32(output, 0xFFFFFFFE);
            for (int k = 0; k < difatSectors; k++)
            {
                FlexCel.Core.Sh.Write32(output, 4294967292u);
            }
            for (int l = 0; l < fatSectors; l++)
            {
                FlexCel.Core.Sh.Write32(output, 0xFFFFFFFD);
            }
            // lastPos + fatSectors entries have been written, so the rest of the last table sector
            // is filled with 0xFF.
            for (int l = (int)(((lastPos + fatSectors) * 4) % header.Consecutive); l < header.Consecutive; l++)
            {
                FlexCel.Core.Sh.WriteByte(output, 255);
            }
        }

        /// <summary>
        /// Finds how many table and index sectors are needed when these sectors must also be listed
        /// in the table. The inner loop grows the table count until it covers itself, and the outer
        /// loop repeats while the index count changes. If SetImportAlias returns 7, 1000 copied
        /// sectors give total 1001 and 8 table sectors, with no index sectors.
        /// </summary>
        private static void ReadCLIHeader(SectorChainTable chunks, TOle2Header header, long extraSectors, out long difatSectors, out long fatSectors)
        {
            long previous = 0;
            difatSectors = 0;
            fatSectors = 0;
            do
            {
                long total = chunks.Count + 1 + extraSectors + difatSectors;
                long fatCount = ((total - 1L) >> chunks.SetImportAlias()) + 1L;
                long lastCount = 0;
                do
                {
                    lastCount = fatCount;
                    fatCount = (((total + fatCount) - 1L) >> chunks.SetImportAlias()) + 1L;
                }
                while (fatCount != lastCount);
                fatSectors = (((total + fatCount) - 1L) >> chunks.SetImportAlias()) + 1L;
                previous = difatSectors;
                if (fatSectors > 109)
                {
                    difatSectors = ((((fatSectors - 109L) - 1L) / ((header.Consecutive / 4u) - 1u)) + 1);
                }
            }
            while (previous != difatSectors);
            // Stores the counts in the header, and the first index sector right after the data, or
            // 0xFFFFFFFE when there is none.
            header.z3f746ac34d9e42d89a25aade7c7e410b = checked((uint)fatSectors);
            header.qc91ef3c0e4544e63989e72b5cf8d60aa = checked((uint)difatSectors);
            if (difatSectors > 0)
            {
                header.g6726e898a8a24f94b4caa84737df0f1d = (uint)(chunks.Count + 1 + extraSectors);
            }
            else
            {
                header.g6726e898a8a24f94b4caa84737df0f1d = 0xFFFFFFFE;
            }
        }

        /// <summary>
        /// Writes a new container to output holding the storage at path, with its streams, and
        /// entry 0 as root. Nothing is written when path is not found. Data, small blocks and
        /// small-block data are written first, then sector counts are computed before the
        /// small-block table, directory, header, index sectors and chain table are written.
        /// </summary>
        internal void PromptForAuth(string path, Stream output)
        {
            if (InlineArg)
                throw new ObjectDisposedException(LogicalMask);

            var dt = SectorChainTable.QueryParts(Synchronize, null);
            var kt = MiniSectorChainTable.LogonUser(Synchronize, null, null);

            var newSource = output.Position;

            byte[] buf = new byte[Synchronize.Consecutive];

            InXmlTag = null;
            var match = AppendChange(path, out SubSubSubDest clr);
            if (match == null)
                return;

            output.Seek(Synchronize.OnClearToolBar(0, newSource), SeekOrigin.Begin);

            // A copy of entry 0 becomes the new root, later pointed at the new small-block data
            // and the copied children.
            var roots = new ObjectIdTypes(CommitLimit.MaxAuthTimeBox);

            using (var strm = new MemoryStream())
            {
                DeleteSeat(match, clr, output, dt, buf, strm, kt, true);
                AllRequired(output, strm, dt, kt, roots);
            }

            long totalPaging = 0;
            Test0Take(Synchronize, dt, kt, ref totalPaging);
            UIntPrecision(match, clr, Synchronize, dt, ref totalPaging);
            ReadCLIHeader(dt, Synchronize, totalPaging, out long difatSectors, out long fatSectors);
            SetDeleteRoles(output, Synchronize, dt, kt);
            UpdateFolders(output, match, clr, Synchronize, dt, roots);
            TOle2File.GetByNumber(output, Synchronize);
            // This copy has no appended stream, but the table writer still gives the sector after
            // the copied ones an end-of-chain entry and the size pass counts that sector, so the
            // index and table sectors start after it.
            long extraSectors = 0;
            long lastPos = TOle2File.FindWith(output, Synchronize, dt, extraSectors, difatSectors, fatSectors);
            TOle2File.SkipNSessions(output, Synchronize, dt, extraSectors, difatSectors, fatSectors, lastPos);


        }

        /// <summary>
        /// Adds the sectors the small-block table will take; an empty table still counts one, since
        /// 1 + (0 - 1) / size is 1.
        /// </summary>
        private void Test0Take(TOle2Header header, SectorChainTable chunks, MiniSectorChainTable miniChunks, ref long sectors)
        {
            int size = miniChunks.Count * 4;
            long itemCount = 1 + (size - 1) / (long)header.Consecutive;
            sectors += itemCount;
        }

        /// <summary>
        /// Counts directory entries with a dry run of DoubleQuote. counter starts at 1 for the
        /// root, and 5 entries at 4 per sector need 1 + 4 / 4 = 2 sectors.
        /// </summary>
        private void UIntPrecision(InputState root, SubSubSubDest entries, TOle2Header header, SectorChainTable chunks, ref long sectors)
        {
            long entriesPerSector = header.Consecutive / 128L;
            int counter = 1;
            int start = root.Ldvirtftn.t292300472a4f43c3b65934f11313266c;
            this.DoubleQuote(null, start, entries, ref counter);

            long itemCount = 1 + (counter - 1) / entriesPerSector;
            sectors += itemCount;
        }

        /// <summary>
        /// Writes the directory at the end of stream: the root, then the copied entries numbered by
        /// DoubleQuote, zero padding to a whole sector, then the root again with its child link
        /// set.
        /// </summary>
        private void UpdateFolders(Stream stream, InputState root, SubSubSubDest entries, TOle2Header header, SectorChainTable chunks, ObjectIdTypes rootEntry)
        {

            int start = root.Ldvirtftn.t292300472a4f43c3b65934f11313266c;
            // The storage itself is not written; its children hang directly from the new root.
            root.Ldvirtftn.t292300472a4f43c3b65934f11313266c = -1;

            var posAfterInputState = stream.Position;
            rootEntry.ForAllMembers(stream);

            int counter = 1;

            header.jafe0b833bc5642eb9f8b45cc735d9b9c = (uint)chunks.Count;

            DoubleQuote(stream, start, entries, ref counter);

            var entriesPerSector = header.Consecutive / 128L;
            long sectors = 1 + (counter - 1) / entriesPerSector;
            long modulus = counter % entriesPerSector;
            if (modulus > 0)
            {
                long missing = entriesPerSector - modulus;

                byte[] empty = new byte[128];
                for (int i = 0; i < missing; i++)
                {
                    stream.Write(empty, 0, empty.Length);
                }
            }

            TOle2File.MatchArguments(chunks, sectors);

            stream.Position = posAfterInputState;
            // DoubleQuote writes a node after its subtrees, so the top of the child tree has the
            // last index, counter - 1.
            rootEntry.t292300472a4f43c3b65934f11313266c = counter - 1;
            rootEntry.ForAllMembers(stream);

            stream.Seek(0, SeekOrigin.End);
            header.uf28a9516133843d2bf09fa5ad8ebb115 = 0;

        }

        /// <summary>
        /// Numbers entries in post-order from counter: subtrees come first, each node's links take
        /// the indexes of their subtree tops, then the node is written when stream is not null.
        /// Both passes start at 1, so the counting run and the writing run give the same numbers.
        /// </summary>
        private void DoubleQuote(Stream stream, int index, SubSubSubDest entries, ref int counter)
        {
            InputState a = entries[index];
            int tnSize = a.Child2;
            if (tnSize >= 0)
            {
                DoubleQuote(stream, tnSize, entries, ref counter);
                a.Ldvirtftn.t292300472a4f43c3b65934f11313266c = counter - 1;
            }
            int gNumber = a.GetProperty;
            if (gNumber >= 0)
            {
                DoubleQuote(stream, gNumber, entries, ref counter);
                a.Ldvirtftn.t9893130af14547d491157483c5efb209 = counter - 1;
            }
            int zNumber = a.ViewEngineHost;
            if (zNumber >= 0)
            {
                DoubleQuote(stream, zNumber, entries, ref counter);
                a.Ldvirtftn.s6173901abcd841559daba25a0e330508 = counter - 1;
            }
            if (stream != null)
            {
                a.Ldvirtftn.ForAllMembers(stream);
            }
            counter++;
        }

        /// <summary>
        /// Writes the small-block table at the end and records its start and sector count in the
        /// header. The rest of the last sector is filled with 0xFF, and an empty table still takes
        /// one whole sector.
        /// </summary>
        private void SetDeleteRoles(Stream stream, TOle2Header header, SectorChainTable chunks, MiniSectorChainTable miniChunks)
        {
            header.sd87e383bf2444aceae1d3ff71fe09bc0 = (uint)chunks.Count;

            int xlSize = miniChunks.Count * 4;
            for (int i = 0; i < miniChunks.Count; i++)
            {
                Sh.Write32(stream, miniChunks[i]);
            }

            byte[] fill = new byte[] { 0xFF };
            long remainder = xlSize % header.Consecutive;
            if (remainder > 0 || xlSize == 0)
            {
                long missing = header.Consecutive - remainder;
                for (int i = 0; i < missing; i++)
                {
                    Sh.Write(stream, fill, 0, fill.Length);
                }
            }
            header.h6be771d7af704bf68ef15d7b9002fb0b = (uint)(1 + (xlSize - 1) / header.Consecutive);


            var count = 1 + (xlSize - 1) / (long)header.Consecutive;

            TOle2File.MatchArguments(chunks, count);
        }


        /// <summary>
        /// Writes the small-block data as one chain of sectors and points the root at it. With
        /// none, the root gets 0xFFFF_FFFE and size 0. Data is padded to whole sectors: 11 blocks
        /// at 8 per sector get 5 empty blocks, and the data takes 2 sectors.
        /// </summary>
        private void AllRequired(Stream stream, MemoryStream miniStream, SectorChainTable chunks, MiniSectorChainTable miniChunks, ObjectIdTypes rootEntry)
        {
            if (miniStream.Length == 0)
            {
                rootEntry.ue78fd04445a446f2b2ad62e605332ec6 = 0xFFFF_FFFE;
                rootEntry.he9843ed271a043e3b0854945577c582d = 0;
                return;
            }

            rootEntry.ue78fd04445a446f2b2ad62e605332ec6 = chunks.Count;
            rootEntry.he9843ed271a043e3b0854945577c582d = miniStream.Length;

            miniStream.WriteTo(stream);

            long blocksPerSector = 1 << (Synchronize.ReplyAction - Synchronize.fe9b5075d85074a778f5e42097ad4a7a3);
            long remainder = miniChunks.Count % blocksPerSector;
            if (remainder > 0)
            {
                long missingBytes = (blocksPerSector - remainder) << Synchronize.fe9b5075d85074a778f5e42097ad4a7a3;
                byte[] padding = new byte[missingBytes];
                Sh.Write(stream, padding, 0, padding.Length);
            }

            var item = 1 + (miniChunks.Count - 1) / blocksPerSector;
            MatchArguments(chunks, item);
        }

        /// <summary>
        /// Appends count entries for sectors written one after another, each linking to the next
        /// and the last ending the chain; a count of 0 still adds one end entry.
        /// </summary>
        private static void MatchArguments(SectorChainTable chunks, long count)
        {
            for (long l = 0; l < count - 1L; l++)
            {
                chunks.Add(checked((uint)chunks.Count + 1));
            }
            chunks.Add(0xFFFFFFFE);
        }

        /// <summary>
        /// Copies the data of entry and, except for the top storage's own siblings, every entry
        /// reachable from it. Streams of type KEYWORD have their data copied, and each copy gets
        /// PixelateData.NNumberOfLinks through SetSave.
        /// </summary>
        private void DeleteSeat(InputState entry, SubSubSubDest entries, Stream stream, SectorChainTable chunks, byte[] buf, MemoryStream miniStream, MiniSectorChainTable miniChunks, bool isRoot)
        {
            if (entry == null) return;

            var sbat = entry.Ldvirtftn;

            ObjectIdTypes.SetSave(sbat.MaxAuthTimeBox, 0, PixelateData.NNumberOfLinks);

            if (entry.FnDo14 == LeafUnion.KEYWORD)
            {
                SetShouldRaise(entry.Ldvirtftn, stream, chunks, buf, miniStream, miniChunks);
            }

            if (!isRoot)
            {
                int tt = entry.GetProperty;
                if (tt >= 0)
                {
                    DeleteSeat(entries[tt], entries, stream, chunks, buf, miniStream, miniChunks, false);
                }

                tt = entry.ViewEngineHost;
                if (tt >= 0)
                {
                    DeleteSeat(entries[tt], entries, stream, chunks, buf, miniStream, miniChunks, false);
                }
            }

            int ch = entry.Child2;
            if (ch >= 0)
            {
                DeleteSeat(entries[ch], entries, stream, chunks, buf, miniStream, miniChunks, false);
            }
        }

        /// <summary>
        /// Copies one stream and updates its entry's start. Streams shorter than BaseTp go into the
        /// small-block buffer. Larger ones are copied sector by sector to stream, stopping once the
        /// sectors cover the size, with a chain that starts at the next table index.
        /// </summary>
        private void SetShouldRaise(ObjectIdTypes entry, Stream stream, SectorChainTable chunks, byte[] buf, MemoryStream miniStream, MiniSectorChainTable miniChunks)
        {
            if (entry.he9843ed271a043e3b0854945577c582d < Synchronize.BaseTp)
            {
                StringTest1(entry, miniStream, miniChunks);
                return;
            }

            long pos = entry.ue78fd04445a446f2b2ad62e605332ec6;
            long tkSize = entry.he9843ed271a043e3b0854945577c582d;
            long done = 0;

            if (pos != 0xFFFF_FFFE)
            {
                entry.ue78fd04445a446f2b2ad62e605332ec6 = chunks.Count;
            }

            while (pos != 0xFFFF_FFFE && done < tkSize)
            {
                Critical.Seek(Synchronize.OptionalComma(pos), SeekOrigin.Begin);

                Sh.Read(Critical, buf, 0, buf.Length, false);
                Sh.Write(stream, buf, 0, buf.Length);

                pos = SegmentChunks.TryConvert(pos);
                done += (long)Synchronize.Consecutive;

                if (pos != 0xFFFF_FFFE && done < tkSize)
                {
                    chunks.Add(checked((uint)chunks.Count + 1));
                }
                else
                {
                    chunks.Add(0xFFFF_FFFE);
                }
            }
        }

        /// <summary>
        /// Copies a short stream block by block into miniStream and gives it a new chain in
        /// miniChunks, starting at that table's current count. Each block is located through the
        /// small-block table and the container chain from CommitLimit.
        /// </summary>
        private void StringTest1(ObjectIdTypes entry, MemoryStream miniStream, MiniSectorChainTable miniChunks)
        {
            byte[] block = new byte[Synchronize.r2141e41038a748d8a11334ad702b6855];

            long sbatBlockSize = 1 << (Synchronize.ReplyAction - Synchronize.fe9b5075d85074a778f5e42097ad4a7a3);

            var from = entry.ue78fd04445a446f2b2ad62e605332ec6;
            if (from != 0xFFFFFFFE)
            {
                entry.ue78fd04445a446f2b2ad62e605332ec6 = miniChunks.Count;
            }

            long oldSbat = from;
            while (oldSbat != 0xFFFF_FFFE)
            {
                long sbatPos = oldSbat >> (Synchronize.ReplyAction - Synchronize.fe9b5075d85074a778f5e42097ad4a7a3);
                long pos = SegmentChunks.GetStdHandle(CommitLimit.ue78fd04445a446f2b2ad62e605332ec6, sbatPos);

                long ppin = (oldSbat % sbatBlockSize) << Synchronize.fe9b5075d85074a778f5e42097ad4a7a3;
                Critical.Seek(Synchronize.OptionalComma(pos) + ppin, SeekOrigin.Begin);

                Sh.Read(Critical, block, 0, block.Length, true);
                Sh.Write(miniStream, block, 0, block.Length);

                oldSbat = SafeBStrArray.TryAction(oldSbat);

                if (oldSbat != 0xFFFF_FFFE)
                {
                    miniChunks.Add(checked((uint)miniChunks.Count + 1));
                }
                else
                {
                    miniChunks.Add(0xFFFF_FFFE);
                }
            }
        }
    }
}
