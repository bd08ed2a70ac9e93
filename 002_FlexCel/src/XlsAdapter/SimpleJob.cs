/*
 * Reads and rewrites OLE compound files (CFB containers) held in a stream. The constructor loads
 * the header, the FAT, the mini FAT and the root directory entry. Streams are then found by name
 * or by a NUL-separated path and read in sequence through WithContext, which goes through the mini
 * stream for streams below the cutoff size. GetSingleton copies the container to an output stream
 * and empties the main stream so that the write methods append its new content; Dispose then runs
 * FinishWrite, which pads that stream and writes its directory entry, the header, the MSAT and the
 * FAT. SetVersionInfo instead builds a new container from one storage subtree. Once
 * PreparedForWrite is set, the read and seek members throw and only the write members work, always
 * appending to OleStream.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.IO;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;



namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Shares OleStream, Cfb, Fat, CurrentEntry and StreamPos across every member, so only one
    /// stream can be open at a time and opening another resets the position.
    /// </summary>
    internal class SimpleJob : IDisposable, RenderStatus
    {
        /// <summary>
        /// Directory entries are fixed at 128 bytes, so one sector of Cfb.RootNode bytes holds
        /// RootNode / 128 of them; 512-byte sectors hold 4.
        /// </summary>
        const int DirEntrySize = 128;
        /// <summary>
        /// Standard CFB FAT marker that ends a sector chain; every chain walk in this class stops
        /// when it reaches this value.
        /// </summary>
        const uint EndOfChain = 0xFFFFFFFE;
        /// <summary>
        /// Standard CFB FAT marker for sectors that hold MSAT (DIFAT) data; WriteFat writes one per
        /// MSAT sector.
        /// </summary>
        const uint MsatSector = 0xFFFFFFFC;
        /// <summary>
        /// Standard CFB FAT marker for sectors that hold the FAT itself; WriteFat writes one per
        /// FAT sector.
        /// </summary>
        const uint FatSector = 0xFFFFFFFD;

        /// <summary>
        /// Header object. Its sector-size fields drive all offset arithmetic, and GetSingleton,
        /// CalcFatSizes, WriteMiniFat and WriteDirectory change its fields in place before
        /// WriteHeader writes it out.
        /// </summary>
        readonly CsrfFixture Cfb;
        /// <summary>
        /// Set when the constructor stops early because Cfb.CatchingUp is true; Fat, MiniFat,
        /// RootEntry, SectorBuffer and Encryption are then left null.
        /// </summary>
        internal bool FoldData;
        /// <summary>
        /// Starts as the source stream; GetSingleton replaces it with the output stream, and all
        /// later writes go there.
        /// </summary>
        Stream OleStream;
        SpecialInput Fat;
        readonly FlashProvider MiniFat;
        /// <summary>
        /// Sector cache used by the reads and by GetMutexName; it is rebuilt whenever OleStream is
        /// replaced, because it is bound to one stream.
        /// </summary>
        AssetReference SectorBuffer;
        /// <summary>
        /// Root directory entry. Its DelayStatus is the first sector of the mini stream, which is
        /// needed to place any mini sector in the file; GetSingleton sets it to null.
        /// </summary>
        ObjectIdTypes RootEntry;
        /// <summary>
        /// Entry of the stream now open; its IntoAttribute is that stream's size, which the write
        /// members increase by each byte count they write.
        /// </summary>
        ObjectIdTypes CurrentEntry;
        readonly QnAMakerDialog Encryption;
        /// <summary>
        /// Read offset inside the current stream; InternalCreate sets it to 0 and WithContext moves
        /// it forward by the bytes read.
        /// </summary>
        long StreamPos;

        bool Disposed;

        /// <summary>
        /// Set only at the end of GetSingleton; from then on OleStream is the output file and the
        /// current stream can only grow.
        /// </summary>
        bool PreparedForWrite;

        readonly string _fileName;
        /// <summary>
        /// Absolute offset in the output stream of the main stream's directory entry; FinishWrite
        /// seeks here to rewrite the entry with its final size.
        /// </summary>
        long WorkbookDirOffset = -1;


        /// <summary>
        /// Uses the variant that does not ask the header parser to avoid exceptions.
        /// </summary>
        internal SimpleJob(Stream aStream)
            : this(aStream, false)
        {
        }

        internal SimpleJob(Stream aStream, bool avoidExceptions)
        {
            _fileName = "TOle2File"; //Since OleFile is internal, this string will never be viewed by the users, so it does not need to be translated.

            OleStream = aStream;
            // Kept so that the stream can be rewound to where it was if the header shows it will
            // not be processed.
            long OriginalPos = aStream.Position;

            //First read the magic number and the header position.

            Cfb = new CsrfFixture(OleStream, avoidExceptions);

            // Rewinds and returns before any FAT or directory read, so the caller can check
            // FoldData and handle the stream in some other way.
            if (Cfb.CatchingUp)
            {
                FoldData = true;
                OleStream.Position = OriginalPos;
                return;
            }

            // ....and the Fat and mini-fat.
            Fat = SpecialInput.ReadAsInt32Int(Cfb, OleStream);
            // The mini FAT is itself stored in regular sectors, so Fat must be loaded first to
            // follow its chain.
            MiniFat = FlashProvider.ResetsDefaults(Cfb, OleStream, Fat);

            //...and the directory.
            RootEntry = DrawImage();

            SectorBuffer = new AssetReference(Cfb, OleStream);
            // Created without arguments; the write members use it only when its SubDelimeters is
            // not null.
            Encryption = new QnAMakerDialog(null);
        }

        /// <summary>
        /// FinishWrite runs inside Dispose, so in write mode the output file is complete only after
        /// the object is disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The Disposed flag is set after FinishWrite returns, so FinishWrite runs once; later
        /// calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!Disposed)
                {
                    FinishWrite();
                    Disposed = true;
                }
            }
        }

        public QnAMakerDialog EndDateTime
        {
            get
            {
                return Encryption;
            }
        }

        #region Private Methods

        //Returns the directory entry with the given name, or null if there is none.
        internal ObjectIdTypes TestStructName(string streamName)
        {
            // Disposed is set only by Dispose, after which OleStream may already hold the finished
            // output file.
            if (Disposed) throw new ObjectDisposedException(_fileName);

            // Holds one whole directory sector at a time.
            byte[] dirEntries = new byte[Cfb.RootNode];
            long UserEntry = Cfb.AssertUser;

            // A sector seen twice means the directory chain loops; throwing ErrExcelInvalid stops
            // what would otherwise be an endless loop.
            HashSet<long> visitedSectors = new HashSet<long>();
            while (UserEntry != EndOfChain)
            {
                if (!visitedSectors.Add(UserEntry)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                OleStream.Seek(Cfb.TestAndWithAll(UserEntry), SeekOrigin.Begin);
                //Read a whole cfb block at a time.
                FlexCel.Core.Sh.Read(OleStream, dirEntries, 0, dirEntries.Length, false);

                // Scans every slot in directory order instead of walking the tree, so a name
                // matches at any depth and the first match in file order wins; the match ignores
                // case.
                for (int i = 0; i < Cfb.RootNode; i += DirEntrySize)
                {
                    if (string.Equals(ObjectIdTypes.TestHsla(dirEntries, i), streamName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Copies the 128 bytes out because dirEntries is reused for the next
                        // sector.
                        byte[] data = new byte[DirEntrySize];
                        Array.Copy(dirEntries, i, data, 0, data.Length);
                        return new ObjectIdTypes(data);
                    }
                }

                // Moves to the next directory sector through the FAT chain.
                UserEntry = Fat.HandleAwait(UserEntry);
            }


            return null;
        }

        /// <summary>
        /// Resolves a NUL-separated path and returns the raw entry of the match, or null when the
        /// path is empty or not found.
        /// </summary>
        internal ObjectIdTypes IsValueType(string path)
        {
            PROCESSENTRY32 parentList;
            RadialBlurData rde = AsVector(path, out parentList);
            if (rde == null) return null;
            return rde.CommandRemove;
        }



        /// <summary>
        /// The first character of path is dropped and the rest is split on NUL, so "\0Root
        /// Entry\0Workbook" becomes ["Root Entry", "Workbook"]; the first part must match the name
        /// of entry 0, because the search starts there. The directory is read with keepData true so
        /// that each result carries its raw bytes, and it is handed back even when nothing is
        /// found.
        /// </summary>
        internal RadialBlurData AsVector(string path, out PROCESSENTRY32 directory)
        {
            directory = null;
            if (Disposed) throw new ObjectDisposedException(_fileName);
            if (path.Length < 1) return null;

            directory = ReadDirectory(true);
            //Skip RootEntry
            string[] spp = path.Substring(1).Split('\0');
            return FindEntry(directory, directory[0], spp, 0);
        }

        /// <summary>
        /// Searches the whole sibling tree rather than using name order. When the entry matches the
        /// current part, the search goes into its child for the next part. Otherwise it tries the
        /// LastLineEnd subtree and then the StartTimeUtc subtree at the same level. A match on the
        /// last part returns that entry.
        /// </summary>
        private RadialBlurData FindEntry(PROCESSENTRY32 directory, RadialBlurData entry, string[] pathParts, int level)
        {
            if (level >= pathParts.Length) return null; //This should not happen
            // Names match without regard to case, with ordinal rules.
            if (String.Equals(entry.TypeKW, pathParts[level], StringComparison.OrdinalIgnoreCase)) //Storage Names can't be case sensitive!
            {
                if (level == pathParts.Length - 1) return entry;
                // A negative child index means this storage has no children, so deeper parts
                // cannot exist.
                if (entry.ResourceRole < 0) return null; //directory path does not exist.

                return FindEntry(directory, directory[entry.ResourceRole], pathParts, level + 1);
            }

            if (entry.LastLineEnd >= 0)
            {
                RadialBlurData found = FindEntry(directory, directory[entry.LastLineEnd], pathParts, level);
                if (found != null) return found;
            }

            if (entry.StartTimeUtc >= 0)
            {
                RadialBlurData found = FindEntry(directory, directory[entry.StartTimeUtc], pathParts, level);
                if (found != null) return found;
            }

            return null; //not found

        }

        /// <summary>
        /// Depth-first walk that collects stream entries. Siblings keep the same prefix, while
        /// children get the prefix extended by this entry's name, which gives the same format
        /// AsVector accepts.
        /// </summary>
        private void AddStreamPaths(PROCESSENTRY32 directory, List<string> result, int index, string path)
        {
            // Guards against link indices outside the directory, so a bad link stops this branch
            // instead of throwing.
            if (index >= directory.Count || index < 0) return;

            RadialBlurData rde = directory[index];
            if (rde.Vruler == OutputVisitor.NodeContent)
            {
                result.Add(path + "\0" + rde.TypeKW);
            }

            if (rde.LastLineEnd >= 0) AddStreamPaths(directory, result, rde.LastLineEnd, path);
            if (rde.StartTimeUtc >= 0) AddStreamPaths(directory, result, rde.StartTimeUtc, path);
            if (rde.ResourceRole >= 0) AddStreamPaths(directory, result, rde.ResourceRole, path + "\0" + rde.TypeKW);

        }

        /// <summary>
        /// Starts at entry 0 with an empty prefix, so each path begins with NUL and the root's
        /// name, for example "\0Root Entry\0Workbook".
        /// </summary>
        internal string[] PrimitiveTypes()
        {
            List<string> propsAndTypes = new List<string>();

            PROCESSENTRY32 parentList = ReadDirectory(false);
            AddStreamPaths(parentList, propsAndTypes, 0, "");

            return propsAndTypes.ToArray();
        }

        /// <summary>
        /// Reads only the first 128 bytes of the first directory sector, which is always the root
        /// entry.
        /// </summary>
        internal ObjectIdTypes DrawImage()
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);

            byte[] readFirst = new byte[DirEntrySize];
            long UserEntry = Cfb.AssertUser;

            OleStream.Seek(Cfb.TestAndWithAll(UserEntry), SeekOrigin.Begin);
            FlexCel.Core.Sh.Read(OleStream, readFirst, 0, readFirst.Length, false);

            return new ObjectIdTypes(readFirst);
        }

        /// <summary>
        /// Opens a stream for reading and throws ErrFileIsNotXLS when it is missing.
        /// </summary>
        internal void BindAll(string streamName)
        {
            InternalCreate(streamName, false);
        }
        
        /// <summary>
        /// A name whose first character is NUL is taken as a full path for IsValueType; any other
        /// name is searched anywhere by TestStructName. CurrentEntry is replaced even when the
        /// lookup fails, which leaves it null. A missing stream returns false when allowMissing is
        /// set and throws otherwise.
        /// </summary>
        internal bool InternalCreate(string streamName, bool allowMissing)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);
            // After GetSingleton the source stream is gone, so no stream can be opened for
            // reading.
            if (PreparedForWrite)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, streamName);
            }

            if (streamName.Length > 0 && streamName[0] == 0)
            {
                CurrentEntry = IsValueType(streamName);
            }
            else
            {
                CurrentEntry = TestStructName(streamName);
            }

            if (CurrentEntry == null)
            {
                if (allowMissing) return false;
                XlsMessages.ThrowException(XlsErr.ErrFileIsNotXLS);
            }
            // Every newly opened stream is read from its start.
            StreamPos = 0;
            return true;
        }

        /// <summary>
        /// Size of the open stream, or 0 when nothing is open or the entry is not a stream (for
        /// example a storage), so reads of non-streams fail at the end-of-file check.
        /// </summary>
        internal long HasArglist
        {
            get
            {
                if (CurrentEntry == null || CurrentEntry.PrefSize != OutputVisitor.NodeContent) return 0;
                return CurrentEntry.IntoAttribute;
            }
        }

        /// <summary>
        /// In write mode the position is the current size, because every write appends; the
        /// encryption calls pass this value as the byte offset.
        /// </summary>
        public long UsingToken
        {
            get
            {
                if (PreparedForWrite) return CurrentEntry.IntoAttribute;
                return StreamPos;
            }
            set
            {
                // Setting the position to exactly the size is allowed and puts it at the end;
                // larger or negative values, or any set in write mode, throw ErrInvalidStream.
                if (PreparedForWrite || value<0 || value> HasArglist)
                {
                    XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
                }

                StreamPos = value;

            }
        }

        internal bool IsZero
        {
            get
            {
                if (Disposed) throw new ObjectDisposedException(_fileName);
                if (PreparedForWrite) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
                // True once the read position has reached or passed the size.
                return StreamPos >= HasArglist;
            }
        }

        internal bool BindProperty(int count)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);
            if (PreparedForWrite) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
            // Checks whether reading count more bytes would reach the end; at position 10 with
            // count 6 and size 16 it returns true.
            return StreamPos + count >= HasArglist;
        }

        /// <summary>
        /// Returns the file name only when OleStream is a FileStream; memory or other streams give
        /// an empty string.
        /// </summary>
        public string BirthdayDate
        {
            get
            {
                if (Disposed) throw new ObjectDisposedException(_fileName);

                FileStream fs;
                if (FlxUtils.IsType(OleStream, out fs))
                {
                    return fs.Name;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Reads count bytes from StreamPos into buffer and moves StreamPos forward. MultipleItems
        /// passes a null buffer to skip bytes. An empty buffer or no open stream returns without
        /// reading.
        /// </summary>
        internal void WithContext(byte[] buffer, int count)
        {
            if (buffer != null && buffer.Length == 0) return;

            if (CurrentEntry == null) return;

            if (PreparedForWrite)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
            }

            long blockSize = CurrentEntry.IntoAttribute;

            // Reading past the end throws, and the message gives the number of missing bytes.
            if (StreamPos + count > blockSize)
            {
                throw new IOException(XlsMessages.GetString(XlsErr.ErrEofReached, StreamPos + count - blockSize));
            }

            // Streams smaller than the cutoff (Cfb.TaskName) live in the mini stream, whose small
            // sectors are packed inside regular sectors of the root entry's chain.
            if (blockSize < Cfb.TaskName)
            {
                //Mini - CFB.
                long MiniFatEntriesPerSector = 1 << (Cfb.ExplicitTarget - Cfb.Products);
                // Mini sector index inside the stream; with 64-byte mini sectors, position 200
                // gives index 3.
                long mNum = StreamPos >> Cfb.Products;
                // Follows the stream's mini FAT chain to get the mini sector's number within the
                // mini stream.
                long curBlock = MiniFat.TestHsl(CurrentEntry.DelayStatus, mNum);

                // Finds the regular mini-stream sector that holds it; with 512-byte sectors (8
                // mini sectors each), mini sector 11 is in sector 1.
                long Section = curBlock >> (Cfb.ExplicitTarget - Cfb.Products);
                // Maps that mini-stream sector to a file sector through the chain that starts at
                // the root entry.
                long sNum = Fat.WordBoundary5(RootEntry.DelayStatus, Section);

                long read = 0;
                for (long i = 0; i < count; )
                {
                    SectorBuffer.ClearRules(sNum);

                    // Byte offset of the mini sector inside its regular sector; mini sector 11
                    // gives (11 % 8) * 64 = 192.
                    long miniOffset = (curBlock % MiniFatEntriesPerSector) << Cfb.Products;
                    // Adds the offset inside the mini sector: position 200 gives 200 % 64 = 8, so
                    // reading starts at byte 200 of the loaded sector. The limit passed next (mini
                    // sector size + miniOffset) stops each pass at the end of this mini sector.
                    long offset = (StreamPos % Cfb.FileSuffix) + miniOffset;

                    SectorBuffer.BuildPartial(buffer, (int)(i), ref read, offset, checked((int)(count - i)), Cfb.FileSuffix + miniOffset);

                    // read is the number of bytes this pass copied, so the position and i move by
                    // the same amount.
                    StreamPos += read;
                    i += read;

                    // The next mini sector is looked up only when bytes remain, so the read never
                    // follows a chain past its last needed link.
                    if (i < count)
                    {
                        curBlock = MiniFat.GetSetting3(curBlock);
                        Section = curBlock >> (Cfb.ExplicitTarget - Cfb.Products);
                        sNum = Fat.WordBoundary5(RootEntry.DelayStatus, Section);
                    }
                }
            }
            else
            {
                //Cfb
                long sNum = StreamPos >> Cfb.ExplicitTarget;

                // Stream-relative sector number (position >> sector shift), turned into a file
                // sector by following the stream's own chain.
                long Section = Fat.WordBoundary5(CurrentEntry.DelayStatus, sNum);
                long read = 0;
                for (long i = 0; i < count; )
                {
                    SectorBuffer.ClearRules(Section);

                    // The limit Cfb.RootNode stops each pass at the end of the loaded sector, and
                    // the next pass starts at offset 0 of the following one.
                    SectorBuffer.BuildPartial(buffer, (int)i, ref read, StreamPos % Cfb.RootNode, checked((int)(count - i)), Cfb.RootNode);

                    StreamPos += read;

                    if (i < count)
                    {
                        i += read;
                        Section = Fat.HandleAwait(Section);
                    }
                }
            }
        }

        /// <summary>
        /// Appends count bytes to OleStream as they are, without encryption, and grows the entry's
        /// size. It relies on OleStream being positioned at the end of the output file.
        /// </summary>
        public void TestMix(byte[] buffer, int count)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);

            if (CurrentEntry == null) return;

            if (!PreparedForWrite)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
            }


            FlexCel.Core.Sh.Write(OleStream, buffer, 0, count);
            CurrentEntry.IntoAttribute += count;
        }

        /// <summary>
        /// Overwrites bytes in the cached sector at the spot StreamPos maps to, then calls
        /// TestRange. Neither StreamPos nor the write-mode flag is checked or changed, and the
        /// sector used is whichever the last read loaded.
        /// </summary>
        public void GetMutexName(byte[] buffer)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);

            if (CurrentEntry == null) return;

            long offset;
            if (CurrentEntry.IntoAttribute < Cfb.TaskName)
            {
                //Mini - CFB.
                long MiniFatEntriesPerSector = 1 << (Cfb.ExplicitTarget - Cfb.Products);

                long mNum = StreamPos >> Cfb.Products;
                long curBlock = MiniFat.TestHsl(CurrentEntry.DelayStatus, mNum);

                long miniOffset = (curBlock % MiniFatEntriesPerSector) << Cfb.Products;

                // Same mini-sector offset arithmetic as in WithContext.
                offset = (StreamPos % Cfb.FileSuffix) + miniOffset;
            }
            else
            {
                //Cfb
                offset = StreamPos % Cfb.RootNode;
            }

            SectorBuffer.ExecuteUndo(offset, buffer, buffer.Length);
            SectorBuffer.TestRange();
        }

        /// <summary>
        /// Sends the whole buffer through the encryption transform, if one is set, using the
        /// current size as the offset, and then appends it.
        /// </summary>
        public void ExceptionTest1(byte[] buffer, int count)
        {
            if (Encryption != null && Encryption.SubDelimeters != null)
            {
                buffer = Encryption.SubDelimeters.IsShiftPressed(buffer, UsingToken, 0, count, Encryption.ResultAt);
            }

            TestMix(buffer, count);
        }

        /// <summary>
        /// Appends a slice without encryption.
        /// </summary>
        public void SetLimit(byte[] buffer, int offset, int count)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);

            if (CurrentEntry == null) return;

            if (!PreparedForWrite)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
            }

            FlexCel.Core.Sh.Write(OleStream, buffer, offset, count);
            CurrentEntry.IntoAttribute += count;



        }

        /// <summary>
        /// Writes a record header in plain little-endian (id 0x0809, len 16 gives 09 08 10 00) and
        /// stores len in ResultAt, which the encrypted writes that follow receive.
        /// </summary>
        public void ParseComment(ushort id, ushort len)
        {
            byte[] dataToWrite = new byte[] { (byte)(id & 0xFF), (byte)((id >> 8) & 0xFF), (byte)(len & 0xFF), (byte)((len >> 8) & 0xFF) };
            TestMix(dataToWrite, dataToWrite.Length);
            Encryption.ResultAt = len;
        }

        /// <summary>
        /// Encrypts the slice at the current size offset, then appends it.
        /// </summary>
        public void IsLockOwner(byte[] buffer, int offset, int count)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);

            if (CurrentEntry == null) return;

            if (!PreparedForWrite)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
            }

            if (Encryption != null && Encryption.SubDelimeters != null)
            {
                buffer = Encryption.SubDelimeters.IsShiftPressed(buffer, UsingToken, offset, count, Encryption.ResultAt);
            }

            FlexCel.Core.Sh.Write(OleStream, buffer, offset, count);
            CurrentEntry.IntoAttribute += count;
        }

        /// <summary>
        /// Single-byte form of the encrypted append.
        /// </summary>
        public void ParseNextToken(byte value)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);

            if (CurrentEntry == null) return;

            if (!PreparedForWrite)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
            }

            if (Encryption != null && Encryption.SubDelimeters != null)
            {
                value = Encryption.SubDelimeters.WriteHeader(value, UsingToken, Encryption.ResultAt);
            }

            OleStream.WriteByte(value);
            CurrentEntry.IntoAttribute++;


        }

        /// <summary>
        /// Two-byte little-endian form of the encrypted append.
        /// </summary>
        public void CalcChunkNum(ushort value)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);

            if (CurrentEntry == null) return;

            if (!PreparedForWrite)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
            }

            if (Encryption != null && Encryption.SubDelimeters != null)
            {
                value = Encryption.SubDelimeters.SingleModule(value, UsingToken, Encryption.ResultAt);
            }


            // Low byte first, then the high byte.
            OleStream.WriteByte((byte)(value));
            OleStream.WriteByte((byte)(value >> 8));

            CurrentEntry.IntoAttribute += 2;


        }

        /// <summary>
        /// Four-byte little-endian form; the encryption step comes before the open-stream and
        /// write-mode checks.
        /// </summary>
        public void GetFolderValue(uint value)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);

            if (Encryption != null && Encryption.SubDelimeters != null)
            {
                value = Encryption.SubDelimeters.Define(value, UsingToken, Encryption.ResultAt);
            }

    

            if (CurrentEntry == null) return;

            if (!PreparedForWrite)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
            }


            OleStream.WriteByte((byte)(value));
            OleStream.WriteByte((byte)(value >> 8));
            OleStream.WriteByte((byte)(value >> 16));
            OleStream.WriteByte((byte)(value >> 24));

            CurrentEntry.IntoAttribute += 4;

    
        }
        #endregion

        #region Typed writes

        /// <summary>
        /// Writes the int's bit pattern, so negative values go out as two's complement.
        /// </summary>
        public void FindTypeRef(int value)
        {
            GetFolderValue((uint)value);
        }

        /// <summary>
        /// Only the low 16 bits are written; 70000 becomes 4464.
        /// </summary>
        public void SortDescending(int value)
        {
            FoeList.Properties(value);
            CalcChunkNum((ushort)value);
        }

        /// <summary>
        /// Same 16-bit truncation as SortDescending, after the FoeList.ToOwinApp call.
        /// </summary>
        public void XmlEncodeTest1(int value)
        {
            FoeList.ToOwinApp(value);
            CalcChunkNum((ushort)value);
        }

        /// <summary>
        /// Only the low byte goes through the encrypted path, so 300 is written as 44.
        /// </summary>
        public void PointInPolygon(int value)
        {
            FoeList.ToOwinApp(value);
            ExceptionTest1(new byte []{(byte)(value)}, 1);
        }

        #endregion

        /// <summary>
        /// After GetSingleton this is the output stream, so data written here directly bypasses the
        /// size tracking until SetCurrent is called.
        /// </summary>
        public Stream BeforeTest()
        {
            return OleStream;
        }

        /// <summary>
        /// Moves to the end of the stream and recomputes the size as the distance from the start of
        /// the stream's first sector, so data appended directly to the stream is counted.
        /// </summary>
        public void SetCurrent()
        {
            OleStream.Position = OleStream.Length;
            CurrentEntry.IntoAttribute = OleStream.Length - Cfb.TestAndWithAll(CurrentEntry.DelayStatus);


        }

        #region Static helper methods
        /// <summary>
        /// Matches names exactly and with case, unlike the case-insensitive lookups used elsewhere
        /// in this class.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison")]
        internal static bool TestNear(string name, string[] names)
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

        #endregion

        /// <summary>
        /// Moves the read position forward to an absolute offset by reading and discarding; from
        /// 100 to 150 it skips 50 bytes. Moving backwards throws ErrExcelInvalid.
        /// </summary>
        internal void MultipleItems(long position)
        {
            if (UsingToken > position)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
            else if (position > UsingToken)
            {
                WithContext(null, (int)(position - UsingToken));
            }
        }

        #region Rebuild

        /// <summary>
        /// Marks an entry and everything under it. At level 0 only the child link is followed, so
        /// siblings of a deleted entry survive; deeper down, sibling links belong to the deleted
        /// subtree and are marked too. The flag stops a second visit.
        /// </summary>
        private void MarkForDeletion(int index, PROCESSENTRY32 directory, int level)
        {
            if (directory[index].DelegateEqual) return; //This directory is already processed.
            directory[index].DelegateEqual = true;

            if (directory[index].ResourceRole >= 0) MarkForDeletion(directory[index].ResourceRole, directory, level + 1);
            if (level > 0 && directory[index].LastLineEnd >= 0) MarkForDeletion(directory[index].LastLineEnd, directory, level + 1);
            if (level > 0 && directory[index].StartTimeUtc >= 0) MarkForDeletion(directory[index].StartTimeUtc, directory, level + 1);


        }

        /// <summary>
        /// Removes a node from its sibling binary tree by replacing the index with its successor.
        /// With no children the index becomes -1, and with one child it becomes that child. With
        /// two children, the leftmost node of the right subtree takes its place and adopts the left
        /// subtree; when it was not the direct right child, its own right subtree moves to its
        /// former parent and it adopts the removed node's right subtree.
        /// </summary>
        private static void RemoveNode(PROCESSENTRY32 directory, ref int index)
        {
            if (directory[index].LastLineEnd < 0 && directory[index].StartTimeUtc < 0) index = -1;
            else if (directory[index].LastLineEnd < 0) index = directory[index].StartTimeUtc;
            else if (directory[index].StartTimeUtc < 0) index = directory[index].LastLineEnd;
            else
            {
                int curDir = directory[index].StartTimeUtc;
                int parentDir = -1;
                while (directory[curDir].LastLineEnd >= 0)
                {
                    parentDir = curDir;
                    curDir = directory[curDir].LastLineEnd;
                }
                directory[curDir].LastLineEnd = directory[index].LastLineEnd;

                if (parentDir >= 0)
                {
                    if (directory[curDir].StartTimeUtc >= 0) directory[parentDir].LastLineEnd = directory[curDir].StartTimeUtc;
                    else directory[parentDir].LastLineEnd = -1;

                    directory[curDir].StartTimeUtc = directory[index].StartTimeUtc;
                }

                // index is passed by ref to the parent's link field, so assigning it here relinks
                // the parent.
                index = curDir;
            }

        }

        /// <summary>
        /// Keeps replacing the slot while it holds a marked node; the condition index &gt; 0 means
        /// entry 0, the root, is never removed. It then recurses through refs to the link fields,
        /// so the tree is rewritten in place.
        /// </summary>
        private void RemoveMarkedNodes(PROCESSENTRY32 directory, ref int index)
        {
            while (index > 0 && directory[index].DelegateEqual) RemoveNode(directory, ref index);
            if (index < 0) return;

            if (directory[index].LastLineEnd >= 0) RemoveMarkedNodes(directory, ref directory[index].LastLineEnd);
            if (directory[index].StartTimeUtc >= 0) RemoveMarkedNodes(directory, ref directory[index].StartTimeUtc);
            if (directory[index].ResourceRole >= 0) RemoveMarkedNodes(directory, ref directory[index].ResourceRole);
        }


        /// <summary>
        /// Reads the directory without raw data, marks every entry whose name is listed (entry 0 is
        /// skipped), and prunes the marked nodes from the tree starting at the root. If any deleted
        /// entry has Setters equal to OpenType.OneLineBlock, forceClsid is raised, which makes
        /// GetSingleton stamp that value on every entry it writes.
        /// </summary>
        private PROCESSENTRY32 GetDirectoryWithout(string[] deletedStreams, ref bool forceClsid)
        {
            PROCESSENTRY32 outDir = ReadDirectory(false);

            for (int i = 1; i < outDir.Count; i++)
            {
                if (TestNear(outDir[i].TypeKW, deletedStreams))
                {
                    MarkForDeletion(i, outDir, 0);
                    if (outDir[i].Setters == OpenType.OneLineBlock)
                    {
                        forceClsid = true;
                    }
                }
            }

            int parent = 0;
            RemoveMarkedNodes(outDir, ref parent);

            return outDir;
        }

        /// <summary>
        /// Builds a list in directory order, so a list index equals the entry's directory ID that
        /// the link fields refer to. With keepData set each item also gets a copy of its raw 128
        /// bytes, which IsValueType and SetVersionInfo need.
        /// </summary>
        private PROCESSENTRY32 ReadDirectory(bool keepData)
        {
            PROCESSENTRY32 retVal = new PROCESSENTRY32();

            long DirEntry = Cfb.AssertUser;
            byte[] dirEntries = new byte[Cfb.RootNode];

            HashSet<long> visitedSectors = new HashSet<long>();
            while (DirEntry != EndOfChain)
            {
                if (!visitedSectors.Add(DirEntry)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                OleStream.Seek(Cfb.TestAndWithAll(DirEntry), SeekOrigin.Begin);
                //Read a whole cfb block at a time.

                FlexCel.Core.Sh.Read(OleStream, dirEntries, 0, dirEntries.Length, false);

                //Analyze the whole block.
                for (int i = 0; i < dirEntries.Length; i += DirEntrySize)
                {
                    ObjectIdTypes data = null;
                    if (keepData)
                    {
                        byte[] dataCopy = new byte[DirEntrySize];
                        Array.Copy(dirEntries, i, dataCopy, 0, dataCopy.Length);
                        data = new ObjectIdTypes(dataCopy);
                    }

                    retVal.Add(new RadialBlurData(ObjectIdTypes.TestHsla(dirEntries, i), ObjectIdTypes.InitializeTest(dirEntries, i), ObjectIdTypes.ToInts(dirEntries, i), ObjectIdTypes.WriteBySize(dirEntries, i),
                        ObjectIdTypes.SafeToString(dirEntries, i), ObjectIdTypes.ReadFromString(dirEntries, i), data));
                }

                DirEntry = Fat.HandleAwait(DirEntry);
            }

            // Validation runs before any recursive walker sees the tree.
            CheckDirectoryTree(retVal);
            return retVal;
        }

        /// <summary>
        /// Iterative depth-first walk from entry 0. An index past the end or reached twice throws
        /// ErrExcelInvalid, which rules out cycles and shared nodes so that the recursive walks
        /// terminate. Entries not reachable from the root are not checked.
        /// </summary>
        private static void CheckDirectoryTree(PROCESSENTRY32 directory)
        {
            if (directory.Count == 0) return;
            bool[] visited = new bool[directory.Count];
            Stack<int> pending = new Stack<int>();
            pending.Push(0);
            while (pending.Count > 0)
            {
                int index = pending.Pop();
                if (index >= directory.Count || visited[index])
                {
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    return;
                }
                visited[index] = true;
                RadialBlurData rde = directory[index];
                if (rde.LastLineEnd >= 0) pending.Push(rde.LastLineEnd);
                if (rde.StartTimeUtc >= 0) pending.Push(rde.StartTimeUtc);
                if (rde.ResourceRole >= 0) pending.Push(rde.ResourceRole);
            }
        }

        /// <summary>
        /// Creates a new Xls file holding only the workbook stream.
        /// </summary>
        /// <param name="outStream">Stream where to write the new file.</param>
        /// <param name="mainStreamName">Name of the workbook stream.</param>
        /// <param name="deletedStreams">Streams that will not be copied.</param>
        internal void GetSingleton(Stream outStream, string mainStreamName, string[] deletedStreams)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);
            if (PreparedForWrite)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
            }

            WorkbookDirOffset = -1;
            long mainDirFirstSecOffset = -1;

            // The new FAT starts empty; sectors are appended in order, so a sector's new number is
            // the count of entries when it is written.
            SpecialInput newFat = SpecialInput.ReadAsInt32Int(Cfb, null);
            // FAT index of the previously written directory sector, used to link the next one to
            // it; -1 until the first one is written.
            int pathTableEntry =-1;

            long OriginalPos = outStream.Position;

            // buf holds the directory sector being edited; buf2 carries data sectors.
            byte[] buf = new byte[Cfb.RootNode];
            byte[] buf2 = new byte[Cfb.RootNode];

            

            // CurrentEntry is set again only when the main stream's entry is met, and the check
            // after the loop throws if it never is.
            CurrentEntry = null;

            bool forceClsid = false;
            PROCESSENTRY32 parentList=null;
            if (deletedStreams.Length != 0)
            {
                parentList = GetDirectoryWithout(deletedStreams, ref forceClsid);
            }

            // Directory index of the main stream, found by tree search among the root's children,
            // or -1.
            int mainDirPos = FindStreamPos(mainStreamName);



            // Starts at -1 so that the first increment gives 0 and it equals the index of the
            // entry being processed.
            int rootDirEntry = -1;
            long DirEntry = Cfb.AssertUser;


            // The output begins at the position of sector 0, leaving room before it for the header
            // that WriteHeader writes last.
            outStream.Seek(Cfb.AppendAction(0, OriginalPos), SeekOrigin.Begin);
            int cDir = 0;

            HashSet<long> visitedSectors = new HashSet<long>();
            while (DirEntry != EndOfChain)
            {
                if (!visitedSectors.Add(DirEntry)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                OleStream.Seek(Cfb.TestAndWithAll(DirEntry), SeekOrigin.Begin);
                //Read a whole cfb block at a time.

                FlexCel.Core.Sh.Read(OleStream, buf, 0, buf.Length, false);

                //Analyze the whole block
                for (int i = 0; i < buf.Length; i += DirEntrySize)
                {
                    rootDirEntry += 1;

                    OutputVisitor type = ObjectIdTypes.ReadFromString(buf, i);

                    // Stamps OpenType.OneLineBlock through SetSave on every entry when a deleted
                    // entry carried that value.
                    if (forceClsid)
                    {
                        ObjectIdTypes.SetSave(buf, i, OpenType.OneLineBlock);
                    }

                    // Surviving entries get the links computed by the pruned tree; parentList is
                    // indexed by cDir, which counts entries like rootDirEntry.
                    if (parentList != null && !parentList[cDir].DelegateEqual)
                    {
                        ObjectIdTypes.ReadLineInfo(buf, i, parentList[cDir].LastLineEnd);
                        ObjectIdTypes.ForceSync(buf, i, parentList[cDir].StartTimeUtc);
                        ObjectIdTypes.IsErrorHandled(buf, i, parentList[cDir].ResourceRole);
                    }


                    if (parentList != null && parentList[cDir].DelegateEqual)
                    {
                        // Deleted entries are cleared through TestValue, so their slots stay in
                        // place but no longer describe a stream.
                        ObjectIdTypes.TestValue(buf, i);
                    }
                    else if (type == OutputVisitor.NodeContent && ((ObjectIdTypes.Compile1(buf, i) >= Cfb.TaskName) || rootDirEntry == mainDirPos)
                        || type == OutputVisitor.IsoDateFormat)
                    {
                        //Process workbook stream.. Copy blocks to new.
                        if (rootDirEntry != mainDirPos)
                        {
                            // Copies the chain sector by sector to the output and gives the entry
                            // a new start: the next new FAT index. Small streams other than the
                            // main one are not copied here; their mini-sector numbers stay as they
                            // were.
                            long tmpDir = ObjectIdTypes.EndToEndTest(buf, i);
                            long tmpSize = ObjectIdTypes.Compile1(buf, i);
                            long posDir = 0;
                            if (tmpDir != EndOfChain) ObjectIdTypes.AsMapped(buf, i, newFat.Count);
                            while (tmpDir != EndOfChain && posDir < tmpSize)
                            {
                                OleStream.Seek(Cfb.TestAndWithAll(tmpDir), SeekOrigin.Begin);
                                FlexCel.Core.Sh.Read(OleStream, buf2, 0, buf2.Length, false);
                                FlexCel.Core.Sh.Write(outStream, buf2, 0, buf2.Length);

                                tmpDir = Fat.HandleAwait(tmpDir);

                                posDir += Cfb.RootNode;
                                // The copied chain is consecutive: with 512-byte sectors, a
                                // 1500-byte stream starting at new index n gets entries n+1, n+2
                                // and an end marker.
                                if (tmpDir != EndOfChain && posDir < tmpSize) newFat.Add((uint)newFat.Count + 1);
                                else newFat.Add(EndOfChain);
                                
                                
                            }
                        }
                        else
                        {
                            // The main stream gets an empty chain and size 0 in the copy, and a
                            // separate copy of its entry becomes CurrentEntry, which the write
                            // members then fill.
                            ObjectIdTypes.AsMapped(buf, i, EndOfChain);
                            ObjectIdTypes.AddMessage(buf, i, 0);
                            byte[] dataCopy = new byte[DirEntrySize];
                            Array.Copy(buf, i, dataCopy, 0, dataCopy.Length);
                            CurrentEntry = new ObjectIdTypes(dataCopy);
                            mainDirFirstSecOffset = i;

                        }
                    }
                    cDir += 1;
                }

                // The entry's offset inside buf becomes an absolute file offset once the sector's
                // output position is known, which is before the write on the next line.
                if (mainDirFirstSecOffset >= 0)
                {
                    WorkbookDirOffset = checked(outStream.Position + mainDirFirstSecOffset);
                    mainDirFirstSecOffset = -1;
                }
                FlexCel.Core.Sh.Write(outStream, buf, 0, buf.Length);
                // Each directory sector gets its own FAT entry. The first one's index becomes
                // Cfb.AssertUser, and each later one is linked from the previous sector's entry.
                newFat.Add(EndOfChain);
                if (pathTableEntry > 0)
                {
                    newFat[pathTableEntry] = (uint)newFat.Count - 1;
                }
                else
                {
                    Cfb.AssertUser = (uint)newFat.Count - 1;
                }

                DirEntry = Fat.HandleAwait(DirEntry);
                pathTableEntry = newFat.Count - 1;
            }

            if (CurrentEntry == null) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);


            //Copy other streams (they will not be used but we need for the fat to be correct)
            pathTableEntry = -1;
            // Copies the sectors of the chain that starts at Cfb.AllowsAmount, which WriteMiniFat
            // uses for the mini FAT. It relinks them consecutively in the new FAT and points
            // AllowsAmount at the new first sector.
            DirEntry = Cfb.AllowsAmount;
            visitedSectors.Clear();
            while (DirEntry != EndOfChain)
            {
                if (!visitedSectors.Add(DirEntry)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                OleStream.Seek(Cfb.TestAndWithAll(DirEntry), SeekOrigin.Begin);
                FlexCel.Core.Sh.Read(OleStream, buf2, 0, buf2.Length, false);
                FlexCel.Core.Sh.Write(outStream, buf2, 0, buf2.Length);
                newFat.Add(EndOfChain);
                if (pathTableEntry > 0)
                {
                    newFat[pathTableEntry] = (uint)newFat.Count - 1;
                }
                else
                {
                    Cfb.AllowsAmount = (uint)newFat.Count - 1;
                }

                DirEntry = Fat.HandleAwait(DirEntry);
                pathTableEntry = newFat.Count - 1;

            }

            // From here on OleStream is the output. The header's base offset, the FAT and the
            // sector cache all follow it, and RootEntry is dropped because no reads happen in
            // write mode.
            OleStream = outStream;

            Cfb.InheritDemand = OriginalPos;
            Fat = newFat;
            SectorBuffer = new AssetReference(Cfb, OleStream);
            RootEntry = null;

            // This locks out reads; FinishWrite now runs on Dispose.
            PreparedForWrite = true;

            CurrentEntry.DelayStatus= newFat.Count; //we put the fat in the last good place.
            CurrentEntry.IntoAttribute = 0; //make sure it is 0 sized.
        }

        /// <summary>
        /// Binary search in the sibling tree of the root's direct children. It starts at the root's
        /// child link, read from the entry at offset 0, and goes left when the name sorts lower and
        /// right when it sorts higher. Returns the directory index or -1.
        /// </summary>
        private int FindStreamPos(string streamName)
        {
            int entriesPerBlock = (int)Cfb.RootNode / DirEntrySize;

            long UserEntry = Cfb.AssertUser;

            byte[] dirEntries = new byte[Cfb.RootNode];

            ReadSector(UserEntry, ref dirEntries);


            HashSet<int> visitedDir = new HashSet<int>();
            int curBlock = ObjectIdTypes.WriteBySize(dirEntries, 0);
            int curPageIdx = 0;

            while (true)
            {
                if (curBlock < 0)
                {
                    return -1; //not found.
                }

                //Read the block if needed.
                int newPage = curBlock / entriesPerBlock - curPageIdx / entriesPerBlock;
                if (newPage != 0)
                {
                    if (newPage > 0) UserEntry = Fat.WordBoundary5(UserEntry, newPage);
                    else UserEntry = Fat.WordBoundary5(Cfb.AssertUser, curBlock / entriesPerBlock);

                    ReadSector(UserEntry, ref dirEntries);
                }

                // Reaching an entry twice means the tree links loop.
                if (visitedDir.Contains(curBlock)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //loop... shouldn't happen.
                visitedDir.Add(curBlock);

                // Byte offset of the entry within the loaded sector; entry 9 with 4 per sector is
                // at 128.
                int offset = curBlock % entriesPerBlock * DirEntrySize;

                string str = ObjectIdTypes.TestHsla(dirEntries, offset);

                curPageIdx = curBlock;

                int c = CompareNames(streamName, str);
                if (c == 0)
                {
                    return curBlock;
                }
                else if (c < 0)
                {
                    curBlock = ObjectIdTypes.InitializeTest(dirEntries, offset);
                }
                else
                {
                    curBlock = ObjectIdTypes.ToInts(dirEntries, offset);
                }
            }

        }


        /// <summary>
        /// CFB name order: a shorter name always sorts first, and names of equal length compare
        /// character by character in upper case, so "Book" sorts before "Workbook".
        /// </summary>
        private int CompareNames(string name1, string name2)
        {

            if (name1.Length < name2.Length) return -1;
            if (name1.Length > name2.Length) return 1;

            for (int i = 0; i < name2.Length; i++)
            {
                int result = Char.ToUpperInvariant(name1[i]).CompareTo(Char.ToUpperInvariant(name2[i]));
                if (result < 0) return -1;
                if (result > 0) return 1;
            }

            return 0;
        }

        /// <summary>
        /// Seeks to the sector's file offset and fills the whole buffer from there.
        /// </summary>
        private void ReadSector(long sector, ref byte[] buffer)
        {
            OleStream.Seek(Cfb.TestAndWithAll(sector), SeekOrigin.Begin);
            //Read a whole cfb block at a time.
            FlexCel.Core.Sh.Read(OleStream, buffer, 0, buffer.Length, false);
        }

        /// <summary>
        /// Completes the output file in write mode: it pads the main stream, writes its directory
        /// entry, then the header, MSAT and FAT. Each step depends on sizes fixed by the step
        /// before.
        /// </summary>
        private void FinishWrite()
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);
            if (!PreparedForWrite) return;

            // A stream under the cutoff would have to live in the mini stream; zero padding up to
            // the cutoff keeps it in regular sectors, so a 1000-byte stream with a 4096 cutoff
            // becomes 4096 bytes.
            if (CurrentEntry.IntoAttribute < Cfb.TaskName) //workbook length smaller than the mini stream cutoff - pad it so it is saved in normal sectors.
            {
                byte[] minBlocks = new byte[Cfb.TaskName - CurrentEntry.IntoAttribute];
                TestMix(minBlocks, minBlocks.Length);
            }

            // Pads to a whole sector: a size of 4100 with 512-byte sectors gets 508 zero bytes,
            // but the recorded size goes back to 4100.
            if (CurrentEntry.IntoAttribute % Cfb.RootNode > 0) //workbook length not multiple of block size.
            {
                byte[] smallBlocks = new byte[Cfb.RootNode - CurrentEntry.IntoAttribute % Cfb.RootNode];
                TestMix(smallBlocks, smallBlocks.Length); //Pad the last sector, but keep the real length of the stream in its directory entry.
                CurrentEntry.IntoAttribute -= smallBlocks.Length;
            }

            // Index of the stream's last sector relative to its first; for 4100 bytes with
            // 512-byte sectors, (4099 >> 9) gives 8, so the stream uses 9 sectors.
            long lastSector = ((CurrentEntry.IntoAttribute - 1) >> Cfb.ExplicitTarget);
            long msatSectors;
            long fatSectors;
            // Must come before WriteHeader, because it stores the FAT and MSAT counts and the
            // first MSAT sector in the header.
            CalcFatSizes(Fat, Cfb, lastSector, out msatSectors, out fatSectors);

            // Rewrites the main stream's entry in place with its final size and start sector.
            OleStream.Seek(WorkbookDirOffset, SeekOrigin.Begin);
            CurrentEntry.ForAllMembers(OleStream);

            WriteHeader(OleStream, Cfb);

            // The MSAT is written at the position WriteHeader leaves; the return value is the
            // first FAT sector, which WriteFat uses to compute its padding.
            long baseOffset = WriteMsat(OleStream, Cfb, Fat, lastSector, msatSectors, fatSectors);


            WriteFat(OleStream, Cfb, Fat, lastSector, msatSectors, fatSectors, baseOffset);
        }
        /// <summary>
        /// Layout after the copied sectors: lastSector + 1 stream sectors, then the MSAT sectors,
        /// then the FAT sectors. With 20 copied sectors and lastSector 8, metadata starts at sector
        /// 29, and with no MSAT sectors the FAT starts there too.
        /// </summary>
        private static long WriteMsat(Stream outStream, CsrfFixture header, SpecialInput fat, long lastSector, long msatSectors, long fatSectors)
        {
            byte[] buf = new byte[109 * 4];

            long metaDataStart = fat.Count + 1 + lastSector;
            long fatPos = metaDataStart + msatSectors;


            int maxFatEntries = 0;
            // The header holds at most 109 FAT sector numbers; unused slots are filled with 0xFF
            // bytes, that is, free entries.
            if (fatSectors <= 109) maxFatEntries = (int)fatSectors;
            else maxFatEntries = 109;

            for (int i = 0; i < maxFatEntries; i++)
            {
                FlexCel.Core.MergeResult.DeleteStream(buf, i << 2, fatPos + i);
            }


            for (int i = maxFatEntries << 2; i < buf.Length; i++)
            {
                buf[i] = 255;
            }

            FlexCel.Core.Sh.Write(outStream, buf, 0, buf.Length);

            byte[] msat = new byte[header.RootNode];
            outStream.Seek(header.TestAndWithAll(metaDataStart), SeekOrigin.Begin);

            // The seek may land past the end, so the stream is first extended to that position.
            if (outStream.Position > outStream.Length) outStream.SetLength(outStream.Position);

            for (int i = 0; i < msatSectors; i++)
            {
                // Each MSAT sector holds RootNode / 4 - 1 FAT sector numbers; its last slot links
                // to the next MSAT sector or ends the chain.
                int mLen = (int)header.RootNode - 4;
                if (i == msatSectors - 1)
                {
                    // Entries used in the last MSAT sector: with 512-byte sectors (127 per sector)
                    // and 300 FAT sectors, 191 overflow the header and the last sector takes (190
                    // % 127 + 1) * 4 bytes, that is, 64 entries.
                    mLen = (int)((fatSectors - 109 - 1) % (header.RootNode / 4 - 1) + 1) << 2;
                }

                for (int j = 0; j < mLen; j += 4)
                {
                    // FAT sector numbers continue from the 109 in the header: sector fatPos + 109
                    // + i * 127 + j / 4 for 512-byte sectors.
                    FlexCel.Core.MergeResult.DeleteStream(msat, j, fatPos + (j >> 2) + 109 + i * (header.RootNode / 4 - 1));
                }

                for (int j = mLen; j < header.RootNode - 4; j += 4)
                {
                    FlexCel.Core.MergeResult.DeleteStream(msat, j, 0xFFFFFFFF);
                }

                if (i == msatSectors - 1)
                {
                    FlexCel.Core.MergeResult.DeleteStream(msat, (int)header.RootNode - 4, 0xFFFFFFFF);
                }
                else
                {
                    FlexCel.Core.MergeResult.DeleteStream(msat, (int)header.RootNode - 4, metaDataStart + i + 1);
                }


                FlexCel.Core.Sh.Write(outStream, msat, 0, msat.Length);
            }

            return fatPos;

        }



        /// <summary>
        /// Writes the header at the container's base offset; other writes seek elsewhere
        /// afterwards, so the stream position is not kept.
        /// </summary>
        private static void WriteHeader(Stream outStream, CsrfFixture header)
        {
            outStream.Seek(header.InheritDemand, SeekOrigin.Begin);
            header.LocateView(outStream);
        }

        /// <summary>
        /// Writes the whole FAT at the current position, right after the MSAT: the entries already
        /// collected, then a consecutive chain for the appended stream sectors, then one marker for
        /// each MSAT and FAT sector, and finally 0xFF padding to the end of the sector.
        /// </summary>
        private static void WriteFat(Stream outStream, CsrfFixture header, SpecialInput fat, long lastSector, long msatSectors, long fatSectors, long fatStart)
        {
            for (int i = 0; i < fat.Count; i++)
            {
                FlexCel.Core.Sh.Write32(outStream, fat[i]);
            }

            // Chains the sectors appended after the copied entries; with lastSector = -1 no
            // sectors are chained and no end marker is written.
            for (int i = 0; i < lastSector; i++)
            {
                // With 20 collected entries and lastSector 8, sectors 20 to 27 point to 21 to 28,
                // and sector 28 gets the end marker.
                FlexCel.Core.Sh.Write32(outStream, (uint)(fat.Count + i + 1));
            }

            if (lastSector >= 0) FlexCel.Core.Sh.Write32(outStream, EndOfChain);

            for (int i = 0; i < msatSectors; i++)
            {
                FlexCel.Core.Sh.Write32(outStream, MsatSector);
            }

            for (int i = 0; i < fatSectors; i++)
            {
                FlexCel.Core.Sh.Write32(outStream, FatSector);
            }

            // Finds where the FAT ends within its last sector: the total number of entries
            // (fatStart + fatSectors) times 4, modulo the sector size. For example 31 entries use
            // 124 bytes, and 388 bytes of padding follow.
            for (int i = (int)(((fatStart + fatSectors) << 2) % header.RootNode); i < header.RootNode; i++)
            {
                FlexCel.Core.Sh.WriteByte(outStream, 0xFF); //Pad.
            }

        }


        /// <summary>
        /// The FAT must also map its own sectors and the MSAT sectors, so the sizes are found by
        /// iterating until they stop changing. EnterStopped gives the shift for entries per FAT
        /// sector; with shift 7 and metadata starting at 29, one FAT sector suffices and the loops
        /// stop at once.
        /// </summary>
        private static void CalcFatSizes(SpecialInput fat, CsrfFixture header, long extraSectors, out long msatSectors, out long fatSectors)
        {
            long lastmSatSize = 0;
            msatSectors = 0;
            fatSectors = 0;

            do
            {
                long metaDataStart = fat.Count + 1 + extraSectors + msatSectors;
                long fatSize = ((metaDataStart - 1) >> fat.EnterStopped()) + 1;

                //Now, count the the blocks for the fat on the fat! (in the fat)                
                long lastfatSize = 0;
                // Adds FAT sectors until the count covers all sectors before it plus itself.
                do
                {
                    lastfatSize = fatSize;
                    fatSize = ((metaDataStart + fatSize - 1) >> fat.EnterStopped()) + 1;
                } while (fatSize != lastfatSize);
                fatSectors = ((metaDataStart + fatSize - 1) >> fat.EnterStopped()) + 1;



                lastmSatSize = msatSectors;
                // Each MSAT sector gives up one slot to the chain link; more MSAT sectors move the
                // FAT, so the outer loop repeats until the count is stable.
                if (fatSectors > 109) msatSectors = ((fatSectors - 109 - 1) / (header.RootNode / 4 - 1)) + 1; //-1 because we need one space on the last msat sector to save mat chain.
            } while (lastmSatSize != msatSectors); //If we needed more msat blocks than we planned earlier, recalculate,

            // Counts are stored in the header so that WriteHeader writes them.
            header.IsArbiterOnly = (uint)fatSectors;
            header.IsNegative = (uint)msatSectors;

            if (msatSectors > 0)
            {
                // The first MSAT sector follows directly after the appended stream sectors;
                // without MSAT sectors the field holds the end marker.
                header.ReverseOrder= (uint)(fat.Count+1+extraSectors);
            }
            else
            {
                header.ReverseOrder = EndOfChain;
            }
        }
        #endregion

        #region New file
        /// <summary>
        /// Builds a new container in outStream from the storage at path. It copies that entry's
        /// stream data and its subtree, collects small streams into an in-memory mini stream, then
        /// writes the mini FAT, the directory, the header, the MSAT and the FAT in that order. An
        /// unknown path returns without writing.
        /// </summary>
        internal void SetVersionInfo(string path, Stream outStream)
        {
            if (Disposed) throw new ObjectDisposedException(_fileName);

            //Extract workbook from old storage.
            SpecialInput newFat = SpecialInput.ReadAsInt32Int(Cfb, null);
            // The new mini FAT starts empty and gets entries as mini sectors are copied.
            FlashProvider newMiniFat = FlashProvider.ResetsDefaults(Cfb, null, null);

            long OriginalPos = outStream.Position;

            byte[] buf = new byte[Cfb.RootNode];

            CurrentEntry = null;

            PROCESSENTRY32 parentList;
            RadialBlurData rde = AsVector(path, out parentList);
            if (rde == null) return; //Could not extract workbook.

            outStream.Seek(Cfb.AppendAction(0, OriginalPos), SeekOrigin.Begin);

            // The new root entry is built from the old root's raw bytes; WriteMiniStream and
            // WriteDirectory then set its mini-stream start, size and child.
            ObjectIdTypes newRoot = new ObjectIdTypes(RootEntry.MaxAuthTimeBox);

            using (MemoryStream miniStream = new MemoryStream())
            {
                // isRoot true skips the siblings of the chosen entry, so only it and its
                // descendants are copied.
                CopyStreams(rde, parentList, outStream, newFat, buf, miniStream, newMiniFat, true);
                WriteMiniStream(outStream, miniStream, newFat, newMiniFat, newRoot); //Writes mini stream if any.
            }

            // Accumulates the sectors the mini FAT and the directory will take, so that
            // CalcFatSizes, which runs before they are written, places the metadata after them.
            long MiniFatSecs = 0;
            AddMiniFatBlocks(Cfb, newFat, newMiniFat, ref MiniFatSecs);

            AddDirBlocks(rde, parentList, Cfb, newFat, ref MiniFatSecs);

            long footMsat;
            long footFat;
            CalcFatSizes(newFat, Cfb, MiniFatSecs, out footMsat, out footFat);

            WriteMiniFat(outStream, Cfb, newFat, newMiniFat);

            //Write directory streams
            WriteDirectory(outStream, rde, parentList, Cfb, newFat, newRoot);

            WriteHeader(outStream, Cfb);

            // With -1 there are no extra stream sectors; metadata starts right after the sectors
            // already in newFat.
            long nFatBlocks = -1;
            long baseOffset = WriteMsat(outStream, Cfb, newFat, nFatBlocks, footMsat, footFat);

            WriteFat(outStream, Cfb, newFat, nFatBlocks, footMsat, footFat, baseOffset);
        }


        /// <summary>
        /// Sectors needed for the mini FAT at 4 bytes per entry: 130 entries (520 bytes) with
        /// 512-byte sectors need 2. An empty mini FAT still counts 1, which matches the full
        /// padding sector WriteMiniFat writes in that case.
        /// </summary>
        private void AddMiniFatBlocks(CsrfFixture header, SpecialInput fat, FlashProvider miniFat, ref long sectorCount)
        {
            int memberDataLength = miniFat.Count * 4;
            long miniFatBlocks = 1 + (memberDataLength - 1) / header.RootNode;

            sectorCount += miniFatBlocks;
        }

        /// <summary>
        /// Counts the entries by a dry run of WriteDirEntries with no stream, starting from the
        /// chosen entry's child, plus one for the root. For example 9 entries at 4 per sector need
        /// 3 sectors.
        /// </summary>
        private void AddDirBlocks(RadialBlurData entry, PROCESSENTRY32 directory, CsrfFixture header, SpecialInput fat, ref long sectorCount)
        {
            long entriesPerBlock = header.RootNode / DirEntrySize;
            int dirCount = 1; //The first dir is the root entry.

            int workbookPos = entry.CommandRemove.SomeCoolValue;
            // The dry run also writes new indices into the raw entries, but the traversal reads
            // the parsed link fields, so the real pass later yields the same numbering.
            WriteDirEntries(null, workbookPos, directory, ref dirCount);

            long dirBlocks = 1 + (dirCount - 1) / entriesPerBlock;

            sectorCount += dirBlocks;
        }

        /// <summary>
        /// Entries are numbered in post-order, so the chosen entry is written last and the root's
        /// child becomes dirCount - 1.
        /// </summary>
        private void WriteDirectory(Stream outStream, RadialBlurData entry, PROCESSENTRY32 directory, CsrfFixture header, SpecialInput fat, ObjectIdTypes root)
        {

            //We want the root to be the first element in the directory stream, but rootdir also needs to have an updated child pointer. 
            //First, copy the original pointer as is, and put -1 on the tree (where the workbook was). Write the root. Then go back, build the tree writing every block as we build it, and go back
            //to the start of the root and update its value.
            //This is why we can't output the root twice, the second time would write -1 again.

            int workbookDir = entry.CommandRemove.SomeCoolValue;
            entry.CommandRemove.SomeCoolValue = -1;

            long fileInitialPos = outStream.Position;

            root.ForAllMembers(outStream);

            int dirCount = 1;//We start at 1 since the dir 0 is the root dir.


            header.AssertUser = (uint)fat.Count;//This is already know. We are just changing the root dir, so the chain is saved in the same place. This need to be set before we start writing dirs.
            WriteDirEntries(outStream, workbookDir, directory, ref dirCount);


            //Write Dir Blocks
            long entriesPerBlock = header.RootNode / DirEntrySize;
            long dirBlocks = 1 + (dirCount - 1) / entriesPerBlock;

            // Fills the last directory sector with zeroed entries: 9 entries at 4 per sector leave
            // 3 empty slots.
            long entriesOnLastDirBlock = dirCount % entriesPerBlock;

            if (entriesOnLastDirBlock > 0)
            {
                long stillToSave = entriesPerBlock - entriesOnLastDirBlock;
                byte[] emptyDir = new byte[DirEntrySize];

                for (int i = 0; i < stillToSave; i++)
                {
                    outStream.Write(emptyDir, 0, emptyDir.Length);
                }
            }

            // The directory chain begins at the FAT index recorded in header.AssertUser above.
            AddChain(fat, dirBlocks);

            //Write the root now that we know where the root chain will start.
            outStream.Position = fileInitialPos;

            root.SomeCoolValue = dirCount - 1;
            root.ForAllMembers(outStream);

            // Returns to the end so that later writes follow the directory.
            outStream.Seek(0, SeekOrigin.End);

            header.CurrentExtents = 0;
        }

        /// <summary>
        /// Post-order walk: child, left and right subtrees are numbered first and their new indices
        /// stored in this entry's raw links, then the entry itself is written with index dirCount.
        /// With a null stream it only counts.
        /// </summary>
        private void WriteDirEntries(Stream outStream, int index, PROCESSENTRY32 directory, ref int dirCount)
        {
            RadialBlurData rde = directory[index];


            int child = rde.ResourceRole;
            if (child >= 0)
            {
                WriteDirEntries(outStream, child, directory, ref dirCount);
                rde.CommandRemove.SomeCoolValue = dirCount - 1;
            }

            int LastLineEnd = rde.LastLineEnd;
            if (LastLineEnd >= 0)
            {
                WriteDirEntries(outStream, LastLineEnd, directory, ref dirCount);
                rde.CommandRemove.SigningHost = dirCount - 1;
            }

            int StartTimeUtc = rde.StartTimeUtc;
            if (StartTimeUtc >= 0)
            {
                WriteDirEntries(outStream, StartTimeUtc, directory, ref dirCount);
                rde.CommandRemove.NoSkipPrompt = dirCount - 1;
            }

            if (outStream != null) rde.CommandRemove.ForAllMembers(outStream);

            dirCount += 1;
        }

        /// <summary>
        /// The mini FAT starts at the next free FAT index. Its entries are written, then the last
        /// sector is padded with 0xFF; an empty mini FAT still produces one full sector of 0xFF.
        /// The header gets the sector count, and a matching chain is added to the FAT.
        /// </summary>
        private void WriteMiniFat(Stream outStream, CsrfFixture header, SpecialInput fat, FlashProvider miniFat)
        {
            header.AllowsAmount = (uint)fat.Count; 

            int memberDataLength = miniFat.Count * 4;

            for (int i = 0; i < miniFat.Count; i++)
            {
                FlexCel.Core.Sh.Write32(outStream, miniFat[i]);
            }

            byte[] unused = new byte[]{ 0xFF };
            long left = memberDataLength % header.RootNode;
            if (left > 0 || memberDataLength == 0)
            {
                long pad = header.RootNode - left;
                for (int i = 0; i < pad; i++)
                {
                    FlexCel.Core.Sh.Write(outStream, unused, 0, unused.Length);
                }
            }

            header.PreviewLink = (uint)(1 + (memberDataLength - 1) / header.RootNode);

            long miniFatBlocks = 1 + (memberDataLength - 1) / (header.RootNode);
            AddChain(fat, miniFatBlocks);
        }


        /// <summary>
        /// With no small streams the root gets an end-marker start and size 0. Otherwise the mini
        /// stream is written as the next sectors and padded to a whole sector: with 8 mini sectors
        /// per sector, 11 mini blocks leave 3 in the last sector, which gets 320 padding bytes, and
        /// the chain covers 2 sectors.
        /// </summary>
        private void WriteMiniStream(Stream outStream, MemoryStream miniStream, SpecialInput fat, FlashProvider miniFat, ObjectIdTypes root)
        {
            if (miniStream.Length <= 0)
            {
                root.DelayStatus = EndOfChain;
                root.ValueAsInt = 0;
                return;
            }


            root.DelayStatus = fat.Count;
            root.ValueAsInt = miniStream.Length;


            miniStream.WriteTo(outStream);

            long miniFatEntriesPerSector = 1 << (Cfb.ExplicitTarget - Cfb.Products);
            long left = miniFat.Count % miniFatEntriesPerSector;
            if (left > 0)
            {
                byte[] pad = new byte[(miniFatEntriesPerSector - left) << Cfb.Products];
                FlexCel.Core.Sh.Write(outStream, pad, 0, pad.Length);
            }

            long miniStreamBlocks = 1 + (miniFat.Count - 1) / miniFatEntriesPerSector;
            AddChain(fat, miniStreamBlocks);
        }

        /// <summary>
        /// Appends a consecutive chain: each entry points to the next index and the last holds the
        /// end marker. From 10 entries, a count of 3 adds 11, 12 and an end marker; a count of 0
        /// still adds one end marker.
        /// </summary>
        private static void AddChain(SpecialInput fat, long sectorCount)
        {
            for (long i = 0; i < sectorCount - 1; i++)
            {
                fat.Add((uint)fat.Count + 1);
            }

            fat.Add(EndOfChain);
        }

        /// <summary>
        /// Walks the subtree depth-first, stamping OpenType.OneLineBlock through SetSave on each
        /// raw entry and copying each stream's data. For the top entry only the child link is
        /// followed.
        /// </summary>
        private void CopyStreams(RadialBlurData entry, PROCESSENTRY32 directory, Stream outStream, SpecialInput fat, byte[] buffer, MemoryStream miniStream, FlashProvider miniFat, bool isRoot)
        {
            if (entry == null) return;

            ObjectIdTypes.SetSave(entry.CommandRemove.MaxAuthTimeBox, 0, OpenType.OneLineBlock);

            if (entry.Vruler == OutputVisitor.NodeContent) //Workbook stream.
            {
                CopyStream(entry.CommandRemove, outStream, fat, buffer, miniStream, miniFat);
            }

            if (!isRoot)
            {
                int LastLineEnd = entry.LastLineEnd;
                if (LastLineEnd >= 0) CopyStreams(directory[LastLineEnd], directory, outStream, fat, buffer, miniStream, miniFat, false);
                int StartTimeUtc = entry.StartTimeUtc;
                if (StartTimeUtc >= 0) CopyStreams(directory[StartTimeUtc], directory, outStream, fat, buffer, miniStream, miniFat, false);
            }
            int ResourceRole = entry.ResourceRole;
            if (ResourceRole >= 0) CopyStreams(directory[ResourceRole], directory, outStream, fat, buffer, miniStream, miniFat, false);


        }

        /// <summary>
        /// Large streams go sector by sector straight to outStream with a consecutive new chain and
        /// a new start index; streams under the cutoff go into the mini stream instead.
        /// </summary>
        private void CopyStream(ObjectIdTypes entry, Stream outStream, SpecialInput fat, byte[] buffer, MemoryStream miniStream, FlashProvider miniFat)
        {
            if (entry.ValueAsInt < Cfb.TaskName)
            {
                CopyMiniStream(entry, miniStream, miniFat);
            }
            else
            {
                long userDir = entry.DelayStatus;
                long size = entry.ValueAsInt;
                long read = 0;
                // An empty chain keeps its end marker as the start, since no sector is copied.
                if (userDir != EndOfChain) entry.DelayStatus = fat.Count;

                while (userDir != EndOfChain && read < size)
                {
                    OleStream.Seek(Cfb.TestAndWithAll(userDir), SeekOrigin.Begin);
                    FlexCel.Core.Sh.Read(OleStream, buffer, 0, buffer.Length, false);
                    FlexCel.Core.Sh.Write(outStream, buffer, 0, buffer.Length);
         
                    userDir = Fat.HandleAwait(userDir);
                    read += Cfb.RootNode;
                    if (userDir != EndOfChain && read < size) fat.Add((uint)fat.Count + 1);
                    else fat.Add(EndOfChain);
                }
            }
        }

        /// <summary>
        /// Copies each mini sector of the chain into the in-memory mini stream in order. Each one
        /// is found inside the old mini stream through the root's chain, and the mini FAT is
        /// relinked consecutively from the entry's new start.
        /// </summary>
        private void CopyMiniStream(ObjectIdTypes entry, MemoryStream miniStream, FlashProvider miniFat)
        {
            byte[] buff = new byte[Cfb.FileSuffix];
            long miniFatEntriesPerSector = 1 << (Cfb.ExplicitTarget - Cfb.Products);

            long userDir = entry.DelayStatus;
            if (userDir != EndOfChain) entry.DelayStatus = miniFat.Count;

            HashSet<long> visitedBlocks = new HashSet<long>();
            while (userDir != EndOfChain)
            {
                // A mini sector seen twice means the chain loops, which throws ErrExcelInvalid.
                if (!visitedBlocks.Add(userDir)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                long sNumMini = userDir >> (Cfb.ExplicitTarget - Cfb.Products);
                long rootblock = Fat.WordBoundary5(RootEntry.DelayStatus, sNumMini);

                // Same arithmetic as in WithContext: with 8 mini sectors per sector, mini sector
                // 11 is 192 bytes into its sector.
                long offsetMini = (userDir % miniFatEntriesPerSector) << Cfb.Products;

                OleStream.Seek(Cfb.TestAndWithAll(rootblock) + offsetMini, SeekOrigin.Begin);
                FlexCel.Core.Sh.Read(OleStream, buff, 0, buff.Length, true);
                FlexCel.Core.Sh.Write(miniStream, buff, 0, buff.Length);

                userDir = MiniFat.GetSetting3(userDir);

                if (userDir != EndOfChain) miniFat.Add((uint)miniFat.Count + 1);
                else miniFat.Add(EndOfChain);
            }

        }

        #endregion
    }
}
