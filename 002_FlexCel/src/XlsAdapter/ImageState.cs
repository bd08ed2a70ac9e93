/*
 * Reads and rewrites the streams of an OLE2 compound file held in a Stream. The constructor builds
 * FixedYear (sector sizes and header values), the FAT (RPCByte), the mini FAT (MyBase) and entry 0
 * of the directory. SelectElement then picks a stream by flat name or by '\0'-separated path, and
 * ReverseRule reads it from OnceOnly. For writing, TestClone copies everything but the target's
 * data into another stream and switches to write mode; the write methods append data, and Dispose
 * calls InsertObject to write the directory entry, header, MSAT and FAT. ArrangeCore instead
 * builds a new file from one storage and the entries below it.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{

#region FileStruct
    internal class ImageState:IDisposable, MessageOpcode
    {
        /// <summary>
        /// Special FAT values of the compound file format, all above any real sector number: end of
        /// a chain, unused sector, sector holding FAT entries and sector holding MSAT entries.
        /// </summary>
        private const uint EndOfChain = 0xFFFFFFFE;
        private const uint FreeSector = 0xFFFFFFFF;
        private const uint FatSector = 0xFFFFFFFD;
        private const uint MsatSector = 0xFFFFFFFC;

        /// <summary>
        /// Set by the constructor when the stream is not a compound file; the stream position is
        /// put back and the other fields stay unset.
        /// </summary>
        internal bool ReadAloud;
        /// <summary>
        /// Stream that sectors are read from; TestClone replaces it with the destination stream,
        /// where all later writes go.
        /// </summary>
        private Stream Faulted;
        /// <summary>
        /// Built from the stream in the constructor; gives sector sizes, sector offsets (SendIdle)
        /// and the header values that InsertObject and ArrangeCore update before writing the
        /// header.
        /// </summary>
        private readonly SkillException FixedYear;
        /// <summary>
        /// FAT chain table: loops call SimpleLinq until EndOfChain to get the next sector, and
        /// RequestPurge walks a given number of links from a start sector; TestClone swaps in a
        /// rebuilt table.
        /// </summary>
        private NullLogger RPCByte;
        /// <summary>
        /// Mini sector chain table for streams shorter than RpAssociations; NotifyPaused and
        /// ProcessType walk its chains the way RequestPurge and SimpleLinq walk the FAT.
        /// </summary>
        private readonly SourceClass MyBase;

        /// <summary>
        /// Receives a sector number through WithResolver before each read step and takes in-place
        /// patches from TestIndexer; rebuilt on the destination stream at the end of TestClone.
        /// </summary>
        private DockItemStatus ConvertVisitor;
        /// <summary>
        /// Entry 0 of the directory, read by AddUIElement; its StartTimeUtc is the first big sector
        /// of the chain that holds the mini sectors. Set to null in write mode.
        /// </summary>
        private AbsFunction MessageNumber;
        /// <summary>
        /// Exposed as WasSuccessful; when its CommentParser is set, most write methods pass their
        /// data through it, with PropertyA and ReadSide, before it reaches the stream.
        /// </summary>
        private readonly FakeLogger TwoBytesOpCode;

        /// <summary>
        /// Disposed flag; most members check it first and throw ObjectDisposedException named
        /// ValidHmac.
        /// </summary>
        private bool Hypothesis;
        /// <summary>
        /// Same as the two-argument constructor with IsReturnValue false.
        /// </summary>
        internal ImageState(Stream IsEditable): this(IsEditable, false)
        {
        }

        /// <summary>
        /// Directory entry of the stream chosen by SelectElement, or of the target prepared by
        /// TestClone; the read and write methods return early while it is null.
        /// </summary>
        private AbsFunction VECTOR;

        /// <summary>
        /// Reset to 0 by SelectElement and advanced by ReverseRule by the bytes each step handles.
        /// </summary>
        private long OnceOnly; //The current position of our stream.
        private readonly string ValidHmac = "TOle2File";
        /// <summary>
        /// Write mode, set at the end of TestClone; the reading members throw ErrInvalidStream
        /// while it is set and the writing members while it is clear.
        /// </summary>
        private bool SupportedFlags;
        /// <summary>
        /// Set by TestClone to the destination position of the target's directory entry;
        /// InsertObject seeks there to rewrite that entry with its final start and size.
        /// </summary>
        private long TheRelativeUrl = -1; //relative to file pos [0..size of compound file].
        /// <summary>
        /// The start position is kept so it can be restored when the stream turns out not to be a
        /// compound file. Otherwise the FAT, mini FAT, root entry and sector holder are built in
        /// that order, each from the parts built before it.
        /// </summary>
        internal ImageState(Stream Assert, bool IsReturnValue) 
        {
            Faulted = Assert;

            long currentPos = Assert.Position;
            FixedYear = new SkillException(Faulted, IsReturnValue);

            if (FixedYear.AppNLogOutput) 
            {
                //This was not a compound file. Do not deal with it.
                ReadAloud = true;
                Faulted.Position = currentPos;
                return;
            }
            RPCByte = NullLogger.GetSpans5(FixedYear, Faulted);
            MyBase = SourceClass.Geographic(FixedYear, Faulted, RPCByte);
            MessageNumber = AddUIElement();
            ConvertVisitor = new DockItemStatus(FixedYear, Faulted);
            // Created only on the compound-file path, so WasSuccessful is null when ReadAloud is
            // set.
            TwoBytesOpCode = new FakeLogger(null);
        }


        /// <summary>
        /// Standard dispose pattern; the work happens in Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On the first explicit dispose, InsertObject finishes a file opened for writing;
        /// Hypothesis is set only after it returns, so if it throws, a later Dispose runs it again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !Hypothesis)
            {
                InsertObject();
                Hypothesis = true;
            }
        }


        /// <summary>
        /// Returns the FakeLogger made in the constructor; null for a stream that was not a
        /// compound file.
        /// </summary>
        public FakeLogger WasSuccessful
        {
            get {return TwoBytesOpCode;}
        }

        //*********************      Init. ***************************************
 
        internal AbsFunction ReadAttributes(string Altitude)
        {
            // Linear scan of every directory sector for an entry named Altitude, compared
            // case-insensitively and with no regard to tree position. The first match in file
            // order is returned as a new AbsFunction over a 128-byte copy; null once the chain
            // ends.
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);

            // One big sector holds InitialState / 128 directory entries, e.g. 4 in a 512-byte
            // sector.
            byte[] RepeatLoop = new byte[FixedYear.InitialState];

            long sect = FixedYear.IsConnecting;
            while (sect != EndOfChain)
            {
                Faulted.Seek(FixedYear.SendIdle(sect), SeekOrigin.Begin);
                FlexCel.Core.Sh.Read(Faulted, RepeatLoop, 0, RepeatLoop.Length, false);

                //just find the dir. Modifying the data is done on the storage itself.
                for (int i = 0; i < (long)FixedYear.InitialState; i += 128)
                {
                    if (string.Equals(AbsFunction.GetRequestNull(RepeatLoop, i), Altitude, StringComparison.OrdinalIgnoreCase))
                    {
                        byte[] vDirEntryBuff = new byte[128];
                        Array.Copy(RepeatLoop, i, vDirEntryBuff, 0, vDirEntryBuff.Length);
                        
                        return new AbsFunction(vDirEntryBuff);
                    }
                }
                // Next directory sector of the chain.
                sect = RPCByte.SimpleLinq(sect);
            }
            return null;
        }

        /// <summary>
        /// Path lookup; returns the matching entry's AccessToken, the AbsFunction that
        /// FixWhitespace(true) builds for each entry, or null when nothing matches.
        /// </summary>
        internal AbsFunction EventEntry(string PreviousPage)
        {
            RandomClass dir;
            CodeException entry = MinusKey1(PreviousPage, out dir);
            if (entry == null) return null;
            return entry.AccessToken;
        }


        /// <summary>
        /// The first character of DateType is dropped and the rest is split on '\0', then matched
        /// from entry 0, so "\0A\0B" looks for B below an entry 0 named A. The whole directory is
        /// read into BeginRegexType, which the caller also gets in order to follow links from the
        /// returned entry. An empty path returns null and leaves BeginRegexType null.
        /// </summary>
        internal CodeException MinusKey1(string DateType, out RandomClass BeginRegexType)
        {
            BeginRegexType = null;
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);

            if (DateType.Length < 1) return null;
            BeginRegexType = FixWhitespace(true);
            
            string[] Seconds = DateType.Substring(1).Split('\0');

            return AppendText(BeginRegexType, BeginRegexType[0], Seconds, 0);
        }

        /// <summary>
        /// Depth-first search. A name match on segment FoldersPath ends the search at the last
        /// segment, or else goes through ReadDouble with the next segment; a match with ReadDouble
        /// below 0 fails. A mismatch tries the ContrastEffect side and then the Vruler side with
        /// the same segment, searching both rather than choosing by name order. Example: segments
        /// [A, B] at an entry named A go to its ReadDouble entry and then search that entry's sides
        /// for B.
        /// </summary>
        private CodeException AppendText(RandomClass DateTimeValue, CodeException VerticalScroll, string[] INCREASING, int FoldersPath)
        {
            if (FoldersPath >= INCREASING.Length) return null;
            if (string.Equals(VerticalScroll.ColonSeparator, INCREASING[FoldersPath], StringComparison.OrdinalIgnoreCase))
            {
                if (FoldersPath == INCREASING.Length-1) return VerticalScroll;
                if (VerticalScroll.ReadDouble >= 0)
                    return AppendText(DateTimeValue, DateTimeValue[VerticalScroll.ReadDouble], INCREASING, FoldersPath+1);
                return null;
            }

            if (VerticalScroll.ContrastEffect >= 0)
            {
                CodeException ret = AppendText(DateTimeValue, DateTimeValue[VerticalScroll.ContrastEffect], INCREASING, FoldersPath);
                if (ret != null) return ret;
            }

            if (VerticalScroll.Vruler >= 0)
            {
                CodeException ret = AppendText(DateTimeValue, DateTimeValue[VerticalScroll.Vruler], INCREASING, FoldersPath);
                if (ret != null) return ret;
            }
            return null;
        }
        

        /// <summary>
        /// Walks the whole tree from WorkersHandler and adds the '\0'-joined path of each entry
        /// whose Mottos equals FakeEndpoint.RecordLength. Sides keep the parent's prefix and only
        /// ReadDouble extends it, so entry B below A below root R yields "\0R\0A\0B", the form
        /// MinusKey1 takes.
        /// </summary>
        private void CountIs2(RandomClass IpAddress, List<string> OneTimeMode, int WorkersHandler, string HResult)
        {
            // A negative or out-of-range index, such as -1 for a missing link, ends the branch.
            if (WorkersHandler >= IpAddress.Count || WorkersHandler < 0) return;

            CodeException entry = IpAddress[WorkersHandler];
            if (entry.Mottos == FakeEndpoint.RecordLength) OneTimeMode.Add(HResult + "\0" + entry.ColonSeparator);

            if (entry.ContrastEffect >= 0)
                CountIs2(IpAddress, OneTimeMode, entry.ContrastEffect, HResult);
            if (entry.Vruler >= 0)
                CountIs2(IpAddress, OneTimeMode, entry.Vruler, HResult);
            if (entry.ReadDouble >= 0)
                CountIs2(IpAddress, OneTimeMode, entry.ReadDouble, HResult + "\0" + entry.ColonSeparator);
        }

        /// <summary>
        /// Lists the paths of all entries of type RecordLength in walk order; each one can go to
        /// SelectElement, whose leading '\0' check sends it to the path lookup.
        /// </summary>
        internal string[] SortDescending()
        {
            List<string> Lines = new List<string>();
            RandomClass allDirs = FixWhitespace(false);

            CountIs2(allDirs, Lines, 0, "");
            return Lines.ToArray();
        }

        /// <summary>
        /// The first 128 bytes of the first directory sector are directory entry 0.
        /// </summary>
        internal AbsFunction AddUIElement()
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);

            byte[] HoverValue = new byte[128];
            long sect = FixedYear.IsConnecting;
            Faulted.Seek(FixedYear.SendIdle(sect), SeekOrigin.Begin);
            FlexCel.Core.Sh.Read(Faulted, HoverValue, 0, HoverValue.Length, false);

            return new AbsFunction(HoverValue);
        }

        /// <summary>
        /// Selects a stream and lets a missing name go to ThrowException.
        /// </summary>
        internal void Test2Async(string OutputFiles)
        {
            SelectElement(OutputFiles, false);
        }
        
        /// <summary>
        /// A name starting with '\0' is a full path for EventEntry; any other name goes to
        /// ReadAttributes and may match anywhere in the directory. Not allowed in write mode. When
        /// nothing is found, Disposition true gives false; otherwise ErrFileIsNotXLS goes to
        /// ThrowException. Success puts the read position at 0.
        /// </summary>
        internal bool SelectElement(string IsSerializable, bool Disposition)
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            if (SupportedFlags) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, IsSerializable);

            if (IsSerializable.Length > 0 && IsSerializable[0] == 0x00) 
                VECTOR = EventEntry(IsSerializable);
            else 
                VECTOR = ReadAttributes(IsSerializable);
                
            if (VECTOR == null)
            {
                if (Disposition) return false;
                XlsMessages.ThrowException(XlsErr.ErrFileIsNotXLS);
            }

            OnceOnly = 0;
            return true;
        }
       
        /// <summary>
        /// Readable length: the entry's CharacterUpper when its OpenFailed equals RecordLength, 0
        /// with no selection or another type, so reading such an entry fails at the end-of-data
        /// check.
        /// </summary>
        internal long OpenMethods
        {
            get
            {
                if (VECTOR == null || VECTOR.OpenFailed != FakeEndpoint.RecordLength) return 0;
                return (VECTOR.CharacterUpper); 
            }
        }
        
        /// <summary>
        /// In write mode data is only appended, so the position reported is the bytes written so
        /// far.
        /// </summary>
        public long PropertyA
        {
            get 
            {
                if (SupportedFlags) return VECTOR.CharacterUpper;
                return OnceOnly;
            }
            set
            {
                // Accepts 0 through OpenMethods inclusive, so seeking exactly to the end is
                // allowed; any seek in write mode is rejected.
                if (SupportedFlags || value < 0 || value > OpenMethods)
                    XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);
                OnceOnly = value;
            }
        }

        /// <summary>
        /// True once the read position has reached the readable length.
        /// </summary>
        internal bool DefaultAccents
        {
            get
            {
                if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
                if (SupportedFlags) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);
                return 
                    OnceOnly >= OpenMethods; 
            }
        }

        /// <summary>
        /// True when reading PublicBlobName more bytes would reach or pass the end: at position 90
        /// of 100, 10 gives true and 9 gives false.
        /// </summary>
        internal bool GetParameter(int PublicBlobName)
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            if (SupportedFlags)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);
            return 
                OnceOnly + PublicBlobName >= OpenMethods;
        }

        /// <summary>
        /// File name when the current stream is a FileStream, else empty; after TestClone this
        /// reports the destination stream.
        /// </summary>
        public string ImageLinks
        {
            get
            {
                if (Hypothesis) throw new ObjectDisposedException(ValidHmac);

                if (FlxUtils.IsType<FileStream>(Faulted, out FileStream fs))
                    return fs.Name;
                return string.Empty;
            }
        }
        /// <summary>
        /// Reads AllRules bytes of the selected stream at OnceOnly into StartYear, one sector or
        /// mini sector per step. A null StartYear is accepted, which OpenDefault uses to skip
        /// forward; an empty array returns before any check.
        /// </summary>
        internal void ReverseRule(byte[] StartYear, int AllRules)
        {
            if (StartYear != null && StartYear.Length == 0) return; //IsEditable is read only.
            if (VECTOR == null) return; //We had a null stream.

            if (SupportedFlags) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            long size = VECTOR.CharacterUpper;
            // Reading past the end raises IOException with the overshoot: size 100, position 90
            // and 20 requested report 10.
            if (OnceOnly + AllRules > size) 
                throw new IOException(XlsMessages.GetString(XlsErr.ErrEofReached, (OnceOnly + AllRules - size)));


            // Streams shorter than RpAssociations are stored in mini sectors packed inside the big
            // sectors of the chain starting at the root entry's StartTimeUtc.
            if (size < FixedYear.RpAssociations)
            {
                // Mini sectors per big sector: a sector shift of 9 and a mini shift of 6 give 1 <<
                // 3 = 8.
                long blocksPerSector = 1 << (FixedYear.FindAlongRoute - FixedYear.BoundType);
                // SectPos is the mini sector index inside the stream; NotifyPaused follows the
                // stream's mini chain that far to get the mini sector number.
                long SectPos = OnceOnly >> FixedYear.BoundType;
                long SectCurrent = MyBase.NotifyPaused(VECTOR.StartTimeUtc, SectPos);

                // The mini sector number divided by blocksPerSector picks the big sector inside
                // the container, which RequestPurge turns into a real sector number. Example: mini
                // sector 10 with 8 per sector lies in container sector 1 at byte (10 % 8) << 6 =
                // 128.
                long SSectPos = SectCurrent >> (FixedYear.FindAlongRoute - FixedYear.BoundType);
                long SSectCurrent = RPCByte.RequestPurge(MessageNumber.StartTimeUtc, SSectPos);

                long aux = 0;
                for (long i = 0; i < AllRules; )
                {
                    ConvertVisitor.WithResolver(SSectCurrent);
                    long MeniPos = (SectCurrent % blocksPerSector) << FixedYear.BoundType;

                    // Byte offset inside the big sector: position 70 with 64-byte mini sectors and
                    // MeniPos 128 gives 6 + 128 = 134.
                    long MSCPos =
                        OnceOnly % FixedYear.NewState +
                        MeniPos;
                        
                    // The last argument, NewState + MeniPos, is where this mini sector ends inside
                    // the big sector (192 in the example); aux comes back as the bytes handled in
                    // this step. checked makes the argument arithmetic throw on overflow.
                    checked{ConvertVisitor.IdForType(StartYear, i, ref aux, MSCPos, AllRules - i, FixedYear.NewState + MeniPos);}

                    OnceOnly+=aux;
                    i+=aux;
                    // Only when more bytes are wanted are the next mini sector and its big sector
                    // looked up.
                    if (i < AllRules)
                    {
                        SectCurrent = MyBase.ProcessType(SectCurrent);
                        SSectPos = SectCurrent >> (FixedYear.FindAlongRoute - FixedYear.BoundType);
                        SSectCurrent = RPCByte.RequestPurge(MessageNumber.StartTimeUtc, SSectPos);
                    }
                }
                return;
            }

            // Streams in big sectors: position 1300 with 512-byte sectors is sector 1300 >> 9 = 2
            // of the chain, which RequestPurge walks to.
            long SectPos1 = OnceOnly >> FixedYear.FindAlongRoute;
            long SectCurrent1 = RPCByte.RequestPurge(VECTOR.StartTimeUtc, SectPos1);

            long aux1 = 0;
            for (long i = 0; i < AllRules; )
            {
                ConvertVisitor.WithResolver(SectCurrent1);
                // The step starts at 1300 % 512 = 276 in that sector, with InitialState as the
                // sector end.
                ConvertVisitor.IdForType(StartYear, i, ref aux1, OnceOnly % FixedYear.InitialState, AllRules - i, (int)FixedYear.InitialState);
                OnceOnly+=aux1;
                // i grows by the bytes of this step and the next sector of the FAT chain is
                // fetched for the following step.
                if (i < AllRules)
                {
                    i += aux1;
                    SectCurrent1 = RPCByte.SimpleLinq(SectCurrent1);
                }
            }

        }

        /// <summary>
        /// Write-mode append of the first Inventory bytes as given, with no CommentParser step;
        /// CharacterUpper grows by Inventory so PropertyA and InsertObject see the new length.
        /// </summary>
        public void WriteObjectId(byte[] ParentProperty, int Inventory)
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            if (VECTOR == null) return; //We had a null stream.

            if (!SupportedFlags) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            FlexCel.Core.Sh.Write(Faulted, ParentProperty, 0, Inventory);
            VECTOR.CharacterUpper += Inventory;
        }

        /// <summary>
        /// Patches InKeyword into the sector ConvertVisitor holds, at OnceOnly's offset inside it,
        /// then calls SetBufferBlock. No sector is passed to WithResolver here and OnceOnly does
        /// not move, so the target is whatever the last ReverseRule step loaded.
        /// </summary>
        public void TestIndexer(byte[] InKeyword)
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            if (VECTOR == null) return; //We had a null stream.

            long MSCPos;

            // Same offset arithmetic as ReverseRule: inside a mini sector for short streams,
            // inside a big sector otherwise.
            if (VECTOR.CharacterUpper < FixedYear.RpAssociations)
            {
                long blocksPerSector = 1 << (FixedYear.FindAlongRoute - FixedYear.BoundType);
                long SectPos = OnceOnly >> FixedYear.BoundType;
                long MeniPos = (MyBase.NotifyPaused(VECTOR.StartTimeUtc, SectPos) % blocksPerSector) << FixedYear.BoundType;
                           
                MSCPos =  
                    OnceOnly % FixedYear.NewState +
                    MeniPos;
            }
            else
            {
                MSCPos = OnceOnly % FixedYear.InitialState;
            }
            ConvertVisitor.BasicDefault(MSCPos, InKeyword, InKeyword.Length);
            ConvertVisitor.SetBufferBlock();
        }

        //*********************      Save. ***************************************

        public void CleanUp(byte[] IsNestedFamily, int GridFS)
        {
            // Transformed append: when CommentParser exists, GetMimeMapping gets the data,
            // PropertyA, start 0, GridFS and ReadSide, and its result is what WriteObjectId
            // writes.
            if (TwoBytesOpCode != null && TwoBytesOpCode.CommentParser != null)
                IsNestedFamily = TwoBytesOpCode.CommentParser.GetMimeMapping(IsNestedFamily, PropertyA, 0, GridFS, TwoBytesOpCode.ReadSide);

            WriteObjectId(IsNestedFamily, GridFS);
        }

        /// <summary>
        /// Appends Following bytes from offset UniqueColumns with no CommentParser step; same
        /// checks and length update as WriteObjectId.
        /// </summary>
        public void SendRunnerPage(byte[] GroupByAlias, int UniqueColumns, int Following)
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            if (VECTOR == null) return; //We had a null stream.

            if (!SupportedFlags) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            FlexCel.Core.Sh.Write(Faulted, GroupByAlias, UniqueColumns, Following);
            VECTOR.CharacterUpper += Following;
        }
        
        /// <summary>
        /// Writes both values as four little-endian bytes with no CommentParser step, then keeps
        /// SalePrice in ReadSide for later transformed writes. Example: 0x0809 and 0x0004 give 09
        /// 08 04 00.
        /// </summary>
        public void CharTest1(ushort LineTotal, ushort SalePrice)
        {
            byte[] Q = new byte[]
            {
                 (byte) (LineTotal & 0xFF),
                 (byte) ((LineTotal >> 8) & 0xFF),
                 (byte) (SalePrice & 0xFF),
                 (byte) ((SalePrice >> 8) & 0xFF),
            };
            WriteObjectId(Q, Q.Length);
            TwoBytesOpCode.ReadSide = SalePrice;
        }

        /// <summary>
        /// Transformed append of LocationImage bytes from Evening; GetMimeMapping gets the same
        /// offset and count that are then written.
        /// </summary>
        public void SetExpandedSql(byte[] DirectionToken, int Evening, int LocationImage)
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            if (VECTOR == null) return; //We had a null stream.

            if (!SupportedFlags) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            if (TwoBytesOpCode != null && TwoBytesOpCode.CommentParser != null)
                DirectionToken = TwoBytesOpCode.CommentParser.GetMimeMapping(DirectionToken, PropertyA, Evening, LocationImage, TwoBytesOpCode.ReadSide);
            
            FlexCel.Core.Sh.Write(Faulted, DirectionToken, Evening, LocationImage);
            VECTOR.CharacterUpper += LocationImage;            
        }

        /// <summary>
        /// One-byte transformed append through OnWarning.
        /// </summary>
        public void CenterViewOn(byte IsGroupJoin)
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            if (VECTOR == null) return; //We had a null stream.

            if (!SupportedFlags) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            if (TwoBytesOpCode != null && TwoBytesOpCode.CommentParser != null)
                IsGroupJoin = TwoBytesOpCode.CommentParser.OnWarning(IsGroupJoin, PropertyA, TwoBytesOpCode.ReadSide);

            Faulted.WriteByte(IsGroupJoin);
            VECTOR.CharacterUpper++;
        }

        /// <summary>
        /// Transformed 16-bit append, low byte first: 0x1234 is written as 34 12.
        /// </summary>
        public void OnValueChanged(ushort ErrorPrinter)
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            if (VECTOR == null) return; //We had a null stream.

            if (!SupportedFlags) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            if (TwoBytesOpCode != null  && TwoBytesOpCode.CommentParser != null)
                ErrorPrinter = TwoBytesOpCode.CommentParser.TestTryParse(ErrorPrinter, PropertyA, TwoBytesOpCode.ReadSide);

            Faulted.WriteByte((byte)ErrorPrinter);
            Faulted.WriteByte((byte)(ErrorPrinter >> 8));

            VECTOR.CharacterUpper += 2;
        }
        /// <summary>
        /// Transformed 32-bit append, least significant byte first; here GetItemInfo runs before
        /// the VECTOR null check.
        /// </summary>
        public void BeginInvoke(uint HandlerName)
        {
             if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            
            if (TwoBytesOpCode != null  && TwoBytesOpCode.CommentParser != null)
                HandlerName = TwoBytesOpCode.CommentParser.GetItemInfo(HandlerName, PropertyA, TwoBytesOpCode.ReadSide);

             if (VECTOR == null) return; //We had a null stream.

             if (!SupportedFlags) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

             Faulted.WriteByte((byte)HandlerName);
             Faulted.WriteByte((byte)(HandlerName >> 8));
             Faulted.WriteByte((byte)(HandlerName >> 16));
             Faulted.WriteByte((byte)(HandlerName >> 24));
             VECTOR.CharacterUpper += 4;
        }
        /// <summary>
        /// The cast keeps the bit pattern, so -1 is written as FF FF FF FF.
        /// </summary>
        public void ParseIndexer(int CaseLabels) //int value
        {
            BeginInvoke((uint)CaseLabels);
        }

        /// <summary>
        /// Calls OcticonImage.EnsureCapacity with the value, then writes its low 16 bits: 70000 is
        /// written as 70000 - 65536 = 4464.
        /// </summary>
        public void IsNotSet(int DurationType)
        {
            OcticonImage.EnsureCapacity(DurationType);
            OnValueChanged((ushort) DurationType);
        }

        /// <summary>
        /// Same 16-bit write, preceded by OcticonImage.GetFloatValue.
        /// </summary>
        public void ExecuteView(int FailureReason)
        {
            OcticonImage.GetFloatValue(FailureReason);
            OnValueChanged((ushort) FailureReason);
        }

        /// <summary>
        /// The low 8 bits go through CleanUp, so this byte is transformed with GetMimeMapping
        /// rather than OnWarning.
        /// </summary>
        public void PreCompute(int NavPage3)
        {
            OcticonImage.GetFloatValue(NavPage3);
            CleanUp(new byte[]{(byte) NavPage3}, 1);
        }

        /// <summary>
        /// The stream in use; in write mode it is the TestClone destination.
        /// </summary>
        public Stream GetIndentation()
        {
            return Faulted;
        }

        /// <summary>
        /// Moves to the end of the stream and sets the selected stream's size to the bytes from the
        /// offset of its start sector to the end: start offset 2048 and length 10000 give 7952.
        /// </summary>
        public void CompareAlias()
        {
            Faulted.Position = Faulted.Length;
            VECTOR.CharacterUpper = Faulted.Length - FixedYear.SendIdle(VECTOR.StartTimeUtc);
        }

        /// <summary>
        /// Ordinal, case-sensitive membership test, unlike the case-insensitive name matching
        /// elsewhere in this class.
        /// </summary>
        internal static bool CurrentSearch3(string BuilderStack, string[] ExitFlag)
        {
            for (int i = 0; i < ExitFlag.Length; i++)
            {
                if (BuilderStack.Equals(ExitFlag[i])) return true;
            }
            return false;
        }
        
        /// <summary>
        /// Moves the read position forward to Rulers by reading into a null buffer; a target before
        /// the position goes to ThrowException with ErrExcelInvalid. The distance is cast to int.
        /// </summary>
        internal void OpenDefault(long Rulers)
        {
            if (PropertyA > Rulers) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            if (Rulers > PropertyA)
                ReverseRule(null, (int)(Rulers - PropertyA));
        }

        //Dir Tree
        
        private void TestSerializeB(Int32 Counter4, RandomClass Property3, int CurrentLayout)
        {
           // Marks entry Counter4 and the entries under it with NoCodecs. At depth 0 only
           // ReadDouble is followed, so the entry's own sides stay unmarked; deeper levels also
           // follow ContrastEffect and Vruler. An entry already marked stops the walk, which also
           // ends loops in the links.
           if (Property3[Counter4].NoCodecs) return;
               Property3[Counter4].NoCodecs = true;
            
            if (Property3[Counter4].ReadDouble >= 0) TestSerializeB(Property3[Counter4].ReadDouble, Property3, CurrentLayout + 1);
            if (CurrentLayout > 0 && Property3[Counter4].ContrastEffect >= 0) TestSerializeB(Property3[Counter4].ContrastEffect, Property3, CurrentLayout + 1);
            if (CurrentLayout > 0 && Property3[Counter4].Vruler >= 0) TestSerializeB(Property3[Counter4].Vruler, Property3,  CurrentLayout + 1);
        }

        /// <summary>
        /// Unlinks the node at BaseUrl from its binary tree and gives back, through BaseUrl, the
        /// node that takes its place: -1 for a leaf, the only child when one side is missing, else
        /// the leftmost node of the Vruler side. Example: node 5 with sides 3 and 8, where 8's
        /// ContrastEffect is 7 and 7 has none; 7 takes 3 as ContrastEffect, 8 takes 7's old Vruler
        /// as ContrastEffect, 7 takes 8 as Vruler, and BaseUrl becomes 7.
        /// </summary>
        private static void TestRgb(RandomClass EmptyMember, ref int BaseUrl)
        {
            if (EmptyMember[BaseUrl].ContrastEffect < 0 && EmptyMember[BaseUrl].Vruler < 0)
            {
                BaseUrl = -1;
                return;
            }
            if (EmptyMember[BaseUrl].ContrastEffect < 0)
            {
                BaseUrl = EmptyMember[BaseUrl].Vruler;
                return;
            }
            if (EmptyMember[BaseUrl].Vruler < 0)
            {
                BaseUrl = EmptyMember[BaseUrl].ContrastEffect;
                return;
            }
            
            // Finds the leftmost node of the Vruler side; Last2 stays -1 when the Vruler child has
            // no ContrastEffect, and that child then keeps its own Vruler side.
            int DependsOn = EmptyMember[BaseUrl].Vruler;
            int Last2 = -1;
            while (EmptyMember[DependsOn].ContrastEffect >= 0)
            {
                Last2 = DependsOn;
                DependsOn = EmptyMember[DependsOn].ContrastEffect;   
            }
            EmptyMember[DependsOn].ContrastEffect = EmptyMember[BaseUrl].ContrastEffect;

            if (Last2 >= 0)
            {
                if (EmptyMember[DependsOn].Vruler >= 0) EmptyMember[Last2].ContrastEffect = EmptyMember[DependsOn].Vruler;
                else EmptyMember[Last2].ContrastEffect = -1;
                EmptyMember[DependsOn].Vruler = EmptyMember[BaseUrl].Vruler;
            }

            BaseUrl = DependsOn; 
        }
        

        /// <summary>
        /// Visits every link by ref, so a replacement from TestRgb rewrites the parent's link
        /// field, or the caller's variable, in place. Marked nodes are removed one after another
        /// until the link is -1 or points to an unmarked node; index 0 is never removed, since the
        /// loop requires a value above 0.
        /// </summary>
        private void IsBaseClass(RandomClass HasSymbols, ref int HasResources )
        {
            while (HasResources > 0 && HasSymbols[HasResources].NoCodecs)
            {
                TestRgb(HasSymbols, ref HasResources);
            }

            if (HasResources < 0) return;
            if (HasSymbols[HasResources].ContrastEffect >= 0)
            {
                IsBaseClass(HasSymbols, ref HasSymbols[HasResources].ContrastEffect);
            }
            if (HasSymbols[HasResources].Vruler >= 0)
            {
                IsBaseClass(HasSymbols, ref HasSymbols[HasResources].Vruler);
            }
            if (HasSymbols[HasResources].ReadDouble >= 0)
            {
                IsBaseClass(HasSymbols, ref HasSymbols[HasResources].ReadDouble);
            }
        }

        /// <summary>
        /// Marks each entry after entry 0 whose name is listed (ordinal match), with the entries
        /// below it, then unlinks the marked entries starting from entry 0. Calendarname becomes
        /// true when a listed entry has OrderID equal to ResourceBuffer.NLength. TestClone reads
        /// the returned list by entry id for the new link values.
        /// </summary>
        private RandomClass InsertTrigger(string[] IndexCounters, ref bool Calendarname)
        {
            RandomClass allDirs = FixWhitespace(false);

            for (int k1 = 1; k1 < allDirs.Count; k1++)
            {
                if (CurrentSearch3(allDirs[k1].ColonSeparator, IndexCounters))
                {
                    TestSerializeB(k1, allDirs, 0);
                    if (allDirs[k1].OrderID == ResourceBuffer.NLength) Calendarname = true;
                }
            }
            int i = 0;
            IsBaseClass(allDirs, ref i);

            return allDirs;
        }

        /// <summary>
        /// Reads the whole directory chain into a list whose index equals the directory entry id,
        /// unused slots included, so link values stored in entries can index it directly. With
        /// WebMethod true each item also gets its own AbsFunction over a 128-byte copy, which
        /// EventEntry and ArrangeCore use; false skips those copies.
        /// </summary>
        private RandomClass FixWhitespace(bool WebMethod)
        {
            RandomClass myChildren = new RandomClass();

            long sect = FixedYear.IsConnecting;
            byte[] RepeatLoop = new byte[FixedYear.InitialState];


            while (sect != EndOfChain)
            {
                Faulted.Seek(FixedYear.SendIdle(sect), SeekOrigin.Begin);
                FlexCel.Core.Sh.Read(Faulted, RepeatLoop, 0, RepeatLoop.Length, false);

                //Get all children.
                for (int i = 0; i < RepeatLoop.Length; i += 128)
                {
                    AbsFunction checkDir = null;

                    if (WebMethod)
                    {
                        byte[] vDirEntryBuff = new byte[128];
                        Array.Copy(RepeatLoop, i, vDirEntryBuff, 0, vDirEntryBuff.Length);
                        checkDir = new AbsFunction(vDirEntryBuff);                    
                    }
                    myChildren.Add(
                        new(AbsFunction.GetRequestNull(RepeatLoop, i),
                            AbsFunction.CreateItems(RepeatLoop, i),
                            AbsFunction.ReadCodeWScope(RepeatLoop, i),
                            AbsFunction.HexDigit(RepeatLoop, i), 
                            AbsFunction.EvaluateAs(RepeatLoop, i),
                            AbsFunction.InternalCancel(RepeatLoop, i), checkDir));
                }
                sect = RPCByte.SimpleLinq(sect);
            }
            return myChildren;
        }
        
        /// <summary>
        /// Starts writing stream PageBytes into SASToken. Sectors are copied from
        /// FixedYear.ReadFlood(0, initialPos) on with new consecutive numbers, leaving out the
        /// target's data and the entries named in LeftMargins; initialPos becomes QuarterBlock,
        /// where InsertObject writes the header. Afterwards this object uses SASToken, the new FAT
        /// and write mode, and appended data starts at sector newSecs.Count.
        /// </summary>
        internal void TestClone(Stream SASToken, string PageBytes, string[] LeftMargins)
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            if (SupportedFlags) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            TheRelativeUrl = -1;
            int OffsetForDir = -1;

            // Fresh FAT for the copy; each sector written to SASToken adds one entry, so an
            // entry's index is that sector's new number.
            NullLogger newSecs = NullLogger.GetSpans5(FixedYear, null);

            // Index in newSecs of the previous directory sector, whose link is set once the next
            // directory sector is written.
            int prevSectToUpdate = -1;

            long initialPos = SASToken.Position;
            byte[] DependencyForValidity = new byte[FixedYear.InitialState];
            byte[] movementBuffer = new byte[FixedYear.InitialState];
            VECTOR = null;
            bool CalendarArray = false;
            RandomClass FullFilterDirentries = null;
            if (LeftMargins.Length != 0) FullFilterDirentries = InsertTrigger(LeftMargins, ref CalendarArray);
            // Directory id of the target found by tree search; -1 matches no id, so VECTOR stays
            // null and the check after the loop raises an error.
            int amountOfEntries = AccessibleRule(PageBytes);
            int CurrentIDCode = -1;
            long sect = FixedYear.IsConnecting;
            SASToken.Seek(FixedYear.ReadFlood(0, initialPos), SeekOrigin.Begin);

            int inherited = 0; //Current position in entire DirEntriesFile
            while (sect != EndOfChain)
            {
                Faulted.Seek(FixedYear.SendIdle(sect), SeekOrigin.Begin);
                FlexCel.Core.Sh.Read(Faulted, DependencyForValidity, 0, DependencyForValidity.Length, false);
                for (int i = 0; i < DependencyForValidity.Length; i += 128)
                {
                    CurrentIDCode++;

                    var type = AbsFunction.InternalCancel(DependencyForValidity, i);
                    // CalendarArray comes from InsertTrigger; when set, NotACmd is applied to the
                    // bytes of every entry.
                    if (CalendarArray) AbsFunction.NotACmd(DependencyForValidity, i, ResourceBuffer.NLength);
                    // Kept entries take their links from the pruned list, so their links skip the
                    // removed entries.
                    if (FullFilterDirentries != null && !FullFilterDirentries[inherited].NoCodecs)
                    {
                        AbsFunction.OnTextCopied(DependencyForValidity, i, FullFilterDirentries[inherited].ContrastEffect);
                        AbsFunction.AtomDollar3(DependencyForValidity, i, FullFilterDirentries[inherited].Vruler);
                        AbsFunction.LocatePosRange(DependencyForValidity, i, FullFilterDirentries[inherited].ReadDouble);
                    }

                    // Removed entries are passed to TestRollback and bring no data sectors.
                    if (FullFilterDirentries != null && FullFilterDirentries[inherited].NoCodecs)
                    {
                        AbsFunction.TestRollback(DependencyForValidity, i);
                        inherited++;
                        continue;
                    }


                    // Data is copied here for streams at or above RpAssociations, for the target
                    // at any size and for entries of type RefreshButton; shorter streams are
                    // skipped, as their mini sectors stay inside the container chain.
                    if ((type == FakeEndpoint.RecordLength &&
                         (AbsFunction.CheckReply(DependencyForValidity, i) >= FixedYear.RpAssociations || CurrentIDCode == amountOfEntries)) ||
                        type == FakeEndpoint.RefreshButton)
                    {
                        if (CurrentIDCode != amountOfEntries)
                        {
                            // The entry's new start is newSecs.Count, the number the first copied
                            // sector receives.
                            long childSect = AbsFunction.SerializeUTC(DependencyForValidity, i);
                            long bytesLeft = AbsFunction.CheckReply(DependencyForValidity, i);
                            //first copy all the data sectors until we get to 109 or just big data sectors
                            long bytesCopied = 0;

                            if (childSect != EndOfChain) AbsFunction.LoadSymbols(DependencyForValidity, i, newSecs.Count);
                            // Whole sectors are copied until the stored size is covered: 1300
                            // bytes with 512-byte sectors take 3 sectors, chained to each other
                            // and ending in EndOfChain.
                            while (childSect != EndOfChain && bytesCopied < bytesLeft)
                            {
                                Faulted.Seek(FixedYear.SendIdle(childSect), SeekOrigin.Begin);
                                FlexCel.Core.Sh.Read(Faulted, movementBuffer, 0, movementBuffer.Length, false);
                                FlexCel.Core.Sh.Write(SASToken, movementBuffer, 0, movementBuffer.Length);

                                childSect = RPCByte.SimpleLinq(childSect);
                                bytesCopied += FixedYear.InitialState;

                                if (childSect != EndOfChain && bytesCopied < bytesLeft) newSecs.Add((uint)newSecs.Count + 1u);
                                else newSecs.Add(EndOfChain);
                            }
                        }
                        else
                        {
                            // The target gets start EndOfChain and size 0 in the copy; VECTOR
                            // receives its real start and size later, and OffsetForDir records
                            // where it lies in this directory sector.
                            AbsFunction.LoadSymbols(DependencyForValidity, i, EndOfChain);
                            AbsFunction.SkipCString(DependencyForValidity, i, 0);

                            byte[] vDirEntryBuff = new byte[128];
                            Array.Copy(DependencyForValidity, i, vDirEntryBuff, 0, vDirEntryBuff.Length);
                            VECTOR = new AbsFunction(vDirEntryBuff);
                            OffsetForDir = i;
                        }

                    }
                    inherited++;
                }

                // SASToken.Position is where this directory sector is about to be written, so
                // adding the entry's offset gives the entry's file position.
                if (OffsetForDir >= 0)
                {
                    TheRelativeUrl = SASToken.Position + OffsetForDir;
                    OffsetForDir = -1;
                }

                FlexCel.Core.Sh.Write(SASToken, DependencyForValidity, 0, DependencyForValidity.Length);
                // Directory sectors are chained in newSecs as well.
                newSecs.Add(EndOfChain);

                // prevSectToUpdate above 0 links the previous directory sector to this one;
                // otherwise this sector becomes the header's first directory sector.
                if (prevSectToUpdate > 0) newSecs[prevSectToUpdate] = (uint)(newSecs.Count - 1);
                else FixedYear.IsConnecting = (uint)(newSecs.Count - 1); //update the first sector.
                
                sect = RPCByte.SimpleLinq(sect);
                prevSectToUpdate = newSecs.Count - 1;
            }
            #endregion

            if (VECTOR == null) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

            int prevSSectToUpdate = -1;
            //second: copy all the small sectors.
            long ssect = FixedYear.AppDomainID;
            while (ssect != EndOfChain)
            {
                Faulted.Seek(FixedYear.SendIdle(ssect), SeekOrigin.Begin);
                FlexCel.Core.Sh.Read(Faulted, movementBuffer, 0, movementBuffer.Length, false);
                FlexCel.Core.Sh.Write(SASToken, movementBuffer, 0, movementBuffer.Length);

                newSecs.Add(EndOfChain);

                if (prevSSectToUpdate > 0) newSecs[prevSSectToUpdate] = (uint)(newSecs.Count - 1);
                else FixedYear.AppDomainID = (uint)(newSecs.Count - 1); //update the first sector.

                ssect = RPCByte.SimpleLinq(ssect);
                prevSSectToUpdate = newSecs.Count - 1;
            }

            //Update all internal variables so we can reopen from here.
            Faulted = SASToken;
            // From here on the object works on SASToken with the rebuilt FAT; the header position
            // moves to initialPos and the root entry reference is cleared.
            FixedYear.QuarterBlock = initialPos;
            RPCByte = newSecs;
            ConvertVisitor = new DockItemStatus(FixedYear, Faulted);
            MessageNumber = null;

            // Write mode starts with the target empty at sector newSecs.Count, the first sector
            // after all copied ones, where appended bytes land.
            SupportedFlags = true;
            VECTOR.StartTimeUtc = (long)newSecs.Count;
            VECTOR.CharacterUpper = 0;	
        }

        /// <summary>
        /// Finds IdCodeKey by walking the directory's search tree from the link HexDigit reads in
        /// entry 0, loading directory sectors as needed. Returns the entry id, or -1 when a link
        /// runs out; an id seen twice goes to ThrowException with ErrExcelInvalid.
        /// </summary>
        private int AccessibleRule(string IdCodeKey)
        {
            int NumSelected = (int)(FixedYear.InitialState / 128); //how many dirs per sector.

            long sect = FixedYear.IsConnecting;
            byte[] DependencyForValidity = new byte[FixedYear.InitialState];
            TestEqual(sect, ref DependencyForValidity);

            HashSet<int> visitedSids = new HashSet<int>();

            int next = AbsFunction.HexDigit(DependencyForValidity, 0);
            int current = 0;

            while (true)
            {
                if (next < 0) return -1;

                // Entry id / NumSelected is the sector index in the directory chain. Forward moves
                // walk SectMove links from the current sector; backward moves restart from the
                // first directory sector. With 4 per sector, id 2 to id 9 walks 2 links, and id 9
                // to id 1 restarts and walks none.
                int SectMove = (next / NumSelected) - (current / NumSelected);
                if (SectMove != 0)
                {
                    if (SectMove > 0) sect = RPCByte.RequestPurge(sect, SectMove);
                    else sect = RPCByte.RequestPurge(FixedYear.IsConnecting, next / NumSelected);

                    TestEqual(sect, ref DependencyForValidity);
                }

                if (visitedSids.Contains(next)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                visitedSids.Add(next);

                // Byte offset of the entry in its sector: id 9 gives (9 % 4) * 128 = 128.
                int j = (next % NumSelected) * 128;
                string currentName = AbsFunction.GetRequestNull(DependencyForValidity, j);
                
                current = next;
                int difference = BaseDirTest(IdCodeKey, currentName);
                if (difference == 0) return next;

                // Names ordered before the entry's name follow CreateItems, the others
                // ReadCodeWScope.
                if (difference < 0) next = AbsFunction.CreateItems(DependencyForValidity, j);
                else next = AbsFunction.ReadCodeWScope(DependencyForValidity, j);
            }
        }
        
        /// <summary>
        /// Orders names by length first, then by upper-cased characters, so "Zz" comes before "Abc"
        /// and "abc" equals "ABC"; returns -1, 0 or 1 from ViewFactory's side.
        /// </summary>
        private int BaseDirTest(string ViewFactory, string TabStrip)
        {
            if (ViewFactory.Length < TabStrip.Length) return -1;
            if (ViewFactory.Length > TabStrip.Length) return 1;

            for (int i = 0; i < TabStrip.Length; i++)
            {
                int compared = Char.ToUpperInvariant(ViewFactory[i]).CompareTo(Char.ToUpperInvariant(TabStrip[i]));
                if (compared < 0) return -1;
                if (compared > 0) return 1; 
            }

            return 0;
        }

        /// <summary>
        /// Fills TimeAcquiring from the start of sector Amount; the buffer length sets how much.
        /// </summary>
        private void TestEqual(long Amount, ref byte[] TimeAcquiring)
        {
            Faulted.Seek(FixedYear.SendIdle(Amount), SeekOrigin.Begin);
            FlexCel.Core.Sh.Read(Faulted, TimeAcquiring, 0, TimeAcquiring.Length, false);
        }

        /// <summary>
        /// Finishes a write begun by TestClone: pads the target, sizes the FAT and MSAT, rewrites
        /// the target's directory entry, then writes header, MSAT and FAT. Does nothing outside
        /// write mode.
        /// </summary>
        private void InsertObject()
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);
            if (! SupportedFlags) return;

            //Enlarge main stream to be a multiple of a sector.
            if (VECTOR.CharacterUpper < FixedYear.RpAssociations)
            {
                // Short data is zero-padded up to RpAssociations and the padding counts in the
                // size, so the stream is stored in big sectors: 1000 bytes with a cutoff of 4096
                // gain 3096 zeros and report 4096.
                var extra = new byte[FixedYear.RpAssociations - VECTOR.CharacterUpper];
                WriteObjectId(extra, extra.Length);
            }

            // Then the last sector is filled out, but this padding is taken off the size again:
            // 5000 bytes with 512-byte sectors gain 120 bytes and still report 5000.
            if (VECTOR.CharacterUpper % FixedYear.InitialState > 0)
            {
                var extra = new byte[FixedYear.InitialState - VECTOR.CharacterUpper % FixedYear.InitialState];
                WriteObjectId(extra, extra.Length);
                VECTOR.CharacterUpper -= (extra.Length);
            }

            // Index of the last data sector counted from the first: (5000 - 1) >> 9 = 9, so the
            // data spans 10 sectors.
            long lastSect = ((VECTOR.CharacterUpper - 1) >> FixedYear.FindAlongRoute) + 1 - 1;

            long sectChain;
            long oLESect;

            // Sets the header's FAT and MSAT counts; data, MSAT and FAT sectors follow the copied
            // sectors in that order.
            MinAggregate(RPCByte, FixedYear, lastSect, out sectChain, out oLESect);


            // The target's entry, now holding its start and size, goes to the spot TestClone
            // recorded; the header then goes to QuarterBlock.
            Faulted.Seek(TheRelativeUrl, SeekOrigin.Begin);
            VECTOR.IsATrueValue(Faulted);
            AddBreakOrigin(Faulted, FixedYear);

            // Writes the MSAT after the header and leaves the stream at the first FAT sector,
            // whose number it returns.
            long newlastSect = LoadChildren(Faulted, FixedYear, RPCByte, lastSect, sectChain, oLESect);


            FSharpDocument(Faulted, FixedYear, RPCByte, lastSect, sectChain, oLESect, newlastSect);

        }

        /// <summary>
        /// Writes 436 bytes, 109 four-byte FAT sector numbers, at the current position, then the
        /// MSAT sectors from sector Child = FAT count + 1 + HasStrongName. FAT sectors are numbered
        /// from MSATsect = Child + CommentUri; the first 109 are listed in those 436 bytes and the
        /// rest in the MSAT sectors.
        /// </summary>
        private static long LoadChildren(Stream JobInstance, SkillException ViewModelType, NullLogger AutoCreate, long HasStrongName, long CommentUri, long MonthlyToken)
        {
            byte[] buffer = new byte[436];

            long Child = AutoCreate.Count + 1 + HasStrongName;
            long MSATsect = Child + CommentUri;

            int msatUsed = 0;
            msatUsed = MonthlyToken <= 109 ? (int)MonthlyToken : 109;

            for (int i = 0; i < msatUsed; i++) FlexCel.Core.ByteArrayOps.SetUInt32(buffer, i << 2, MSATsect + i);
            // Slots past msatUsed become 0xFF bytes; with 3 FAT sectors that is bytes 12 to 435.
            for (int i = msatUsed << 2; i < buffer.Length; i++) buffer[i] = 0xFF;

            FlexCel.Core.Sh.Write(JobInstance, buffer, 0, buffer.Length);

            buffer = new byte[ViewModelType.InitialState];
            JobInstance.Seek(ViewModelType.SendIdle(Child), SeekOrigin.Begin);

            //make sure that the file is big enough. If we use MWrite, JobInstance.SetLength might not get called, since there is data in the buffered writer.
            if (JobInstance.Position > JobInstance.Length) JobInstance.SetLength(JobInstance.Position);

            // Each MSAT sector holds InitialState / 4 - 1 numbers plus a link to the next; only
            // the last can be partly used. With 512-byte sectors and 300 FAT sectors, 191 remain
            // after the first 109: the first MSAT sector holds 127 and the second (300 - 110) %
            // 127 + 1 = 64.
            for (int i = 0; i < CommentUri; i++)
            {
                int size;
                if (i < CommentUri - 1) size = (int)ViewModelType.InitialState - 4;
                else size = (int)((MonthlyToken - 109 - 1) % (ViewModelType.InitialState / 4 - 1) + 1) << 2;

                // In that example slot j / 4 of MSAT sector i names FAT sector MSATsect + 109 + i
                // * 127 + j / 4.
                for (int j = 0; j < size; j += 4) FlexCel.Core.ByteArrayOps.SetUInt32(buffer, j, MSATsect + (j >> 2) + 109 + ((long)i * (ViewModelType.InitialState / 4 - 1)));

                //Set unused Msats to FREE_MSAT_SECT.
                for (int j = size; j < ViewModelType.InitialState - 4; j += 4) FlexCel.Core.ByteArrayOps.SetUInt32(buffer, j, FreeSector);

                //Point to next MSAT sector.

                if (i < CommentUri - 1) FlexCel.Core.ByteArrayOps.SetUInt32(buffer, (int)ViewModelType.InitialState - 4, (Child + i + 1));
                
                else FlexCel.Core.ByteArrayOps.SetUInt32(buffer, (int)ViewModelType.InitialState - 4, FreeSector);


                FlexCel.Core.Sh.Write(JobInstance, buffer, 0, buffer.Length);
            }
            // First FAT sector number; FSharpDocument uses it to work out how full the last FAT
            // sector is.
            return MSATsect;
        }

        /// <summary>
        /// Positions the stream at QuarterBlock before calling MixedUnits.
        /// </summary>
        private static void AddBreakOrigin(Stream MainModule, SkillException ResponseFlag)
        {
            MainModule.Seek(ResponseFlag.QuarterBlock, SeekOrigin.Begin);
            ResponseFlag.MixedUnits(MainModule);
        }
        
        /// <summary>
        /// Writes the FAT at the current position: the entries in NewAction, a chain for the new
        /// data sectors, one MsatSector entry per MSAT sector and one FatSector entry per FAT
        /// sector, then 0xFF bytes to the end of the last FAT sector.
        /// </summary>
        private static void FSharpDocument(Stream WhenEmpty, SkillException ProfileName, NullLogger NewAction, long StringB, long DoubleNull, long ReceivedEvents, long ListItemText)
        {
            for (int i = 0; i < NewAction.Count; ++i) FlexCel.Core.Sh.Write32(WhenEmpty, NewAction[i]);
            // With 300 entries and StringB 9, entries 300 to 308 point to 301 to 309, and the
            // entry for sector 309 is EndOfChain.
            for (int i = 0; i < StringB; ++i) FlexCel.Core.Sh.Write32(WhenEmpty, (uint)(NewAction.Count + i + 1));

            //Last sector of Fat chain; with StringB = -1 there is none.
            if (StringB >= 0) FlexCel.Core.Sh.Write32(WhenEmpty, EndOfChain);

            for (int i = 0; i < DoubleNull; ++i) FlexCel.Core.Sh.Write32(WhenEmpty, MsatSector);

            for (int i = 0; i < ReceivedEvents; i++) FlexCel.Core.Sh.Write32(WhenEmpty, FatSector);

            // + binds before <<, so the start is ((ListItemText + ReceivedEvents) * 4) %
            // InitialState, the bytes used in the last FAT sector: 313 entries take 1252 bytes,
            // and 1252 % 512 = 228, so bytes 228 to 511 become 0xFF.
            for (int i = (int)((ListItemText + ReceivedEvents << 2) % ProfileName.InitialState); i < ProfileName.InitialState; i++)
                FlexCel.Core.Sh.WriteByte(WhenEmpty, 0xFF);

        }

        /// <summary>
        /// Works out how many FAT sectors (Quality) and MSAT sectors (IsOneInteger) are needed for
        /// Street1.Count + 1 + ControlName sectors plus the MSAT and FAT sectors themselves, which
        /// need FAT entries too. Both counts are repeated until they stop changing, then stored in
        /// the header with the first MSAT sector number.
        /// </summary>
        private static void MinAggregate(NullLogger Street1, SkillException LabeledLatLngs, long ControlName, out long IsOneInteger, out long Quality)
        {
            long oldnManSecs = 0;
            IsOneInteger = 0;
            Quality = 0;

            #region compute

            do
            {
                long totalNeeded = Street1.Count + 1 + ControlName + IsOneInteger;
                // Entries per FAT sector are 1 << StarRegister2(); the inner loop solves n =
                // ceil((total + n) / per sector). With 128 per sector and 310 sectors: 3, then
                // ceil(313 / 128) = 3, stable.
                long nFatSecs = ((totalNeeded - 1) >> Street1.StarRegister2()) + 1;

                long nFatsecs2 = 0;
                do
                {
                    nFatsecs2 = nFatSecs;
                    nFatSecs = ((totalNeeded + nFatSecs - 1) >> Street1.StarRegister2()) + 1;
                } while (nFatSecs != nFatsecs2);


                Quality = ((totalNeeded + nFatSecs - 1) >> Street1.StarRegister2()) + 1;

                oldnManSecs = IsOneInteger;
                // Past 109 FAT sectors the rest are listed in MSAT sectors of InitialState / 4 - 1
                // numbers each; more MSAT sectors can need more FAT entries, hence the outer loop.
                if (Quality > 109) IsOneInteger = (Quality - 109 - 1) / (LabeledLatLngs.InitialState / 4 - 1) + 1;
            } while (oldnManSecs != IsOneInteger);
            #endregion

            LabeledLatLngs.RouteIndex = (uint)Quality;
            LabeledLatLngs.Mapped = (uint)IsOneInteger;
            // The first MSAT sector is taken to follow those sectors; ArrangeCore sets this value
            // again after writing its own sectors.
            if (IsOneInteger > 0) LabeledLatLngs.IsRunningDebug = (uint)(Street1.Count + 1 + ControlName);
            else LabeledLatLngs.IsRunningDebug = EndOfChain;
        }

        /// <summary>
        /// Writes a new compound file into SomeBoolean from the storage at ReadSymbols: the entries
        /// below it become the children of a copy of entry 0. Order of output: big-stream data, the
        /// rebuilt mini sectors, mini FAT, directory, then header at QuarterBlock, MSAT and FAT.
        /// Returns without writing when the path matches nothing.
        /// </summary>
        internal void ArrangeCore(string ReadSymbols, Stream SomeBoolean)
        {
            if (Hypothesis) throw new ObjectDisposedException(ValidHmac);

            NullLogger newSecs = NullLogger.GetSpans5(FixedYear, null);
            SourceClass newsSecs = SourceClass.Geographic(FixedYear, null, null);
            long initialPos = SomeBoolean.Position;
            byte[] buffer = new byte[FixedYear.InitialState];

            VECTOR = null;
            RandomClass dirs;
            CodeException Born = MinusKey1(ReadSymbols, out dirs);

            if (Born == null) return;

            // Sectors are written from this point; the header is written near the end.
            SomeBoolean.Seek(FixedYear.ReadFlood(0, initialPos), SeekOrigin.Begin);

            // Copy of entry 0's bytes, to become the new file's first directory entry.
            AbsFunction newDir = new AbsFunction(MessageNumber.InputDatabase);

            // Short streams gather in a memory stream, because AddAttribute must write their
            // container as one run of consecutive sectors after all big-stream sectors.
            using(MemoryStream newMinis = new MemoryStream())
            {
                //copy all the data sectors up to the miniProvider

                BitXor(Born, dirs, SomeBoolean, newSecs, buffer, newMinis, newsSecs, true);
                
                
                AddAttribute(SomeBoolean, newMinis, newSecs, newsSecs, newDir);
            }

            // Mini FAT and directory sector counts are added up before those sectors are written,
            // so MinAggregate can size the FAT.
            long extraSecs = 0;
            PostParameter(FixedYear, newSecs, newsSecs, ref extraSecs);
            GetLocals(Born, dirs, FixedYear, newSecs, ref extraSecs);


            MinAggregate(newSecs, FixedYear, extraSecs, out long sectChain, out long oLESect);

            AbortCopyImpl(SomeBoolean, FixedYear, newSecs, newsSecs);
            GetLong(SomeBoolean, Born, dirs, FixedYear, newSecs, newDir);
            // The MSAT extension sectors are written starting at newSecs.Count, as LoadChildren
            // places them.
            if (sectChain > 0) FixedYear.IsRunningDebug = (uint)newSecs.Count;
            AddBreakOrigin(SomeBoolean, FixedYear);
            // With -1 FSharpDocument adds no data chain, as every data sector is already in
            // newSecs, and LoadChildren places the MSAT sectors at newSecs.Count.
            long oldLastSect = -1;
            long newLastSect = LoadChildren(SomeBoolean, FixedYear, newSecs, oldLastSect, sectChain, oLESect);

            FSharpDocument(SomeBoolean, FixedYear, newSecs, oldLastSect, sectChain, oLESect, newLastSect);
        }

        #region NewVariables

        /// <summary>
        /// Adds the sectors the mini FAT will take: RefNum.Count * 4 bytes rounded up, e.g. 200
        /// entries are 800 bytes, 2 sectors of 512. With no entries the integer division still
        /// gives 1, matching the one padded sector AbortCopyImpl writes then.
        /// </summary>
        private void PostParameter(SkillException ContainerPort, NullLogger DBDatabase, SourceClass RefNum, ref long InvalidScheme)
        {
            int dataNeeded = RefNum.Count * 4;

            //Compute how many data sectors we need.
            long nDataSects = 1 + (dataNeeded - 1) / ContainerPort.InitialState;
            InvalidScheme += nDataSects;
        }

        /// <summary>
        /// Counts the entries TakeStart will place below the new root without writing them (it
        /// still sets their link fields) and adds the directory sectors needed: 1 + (newTotalDirs -
        /// 1) / dirCount, e.g. 9 entries with 4 per sector need 3.
        /// </summary>
        private void GetLocals(CodeException IsBsonDateTime, RandomClass ToolWindow, SkillException DataSize, NullLogger NotAvailable, ref long RegisterValue)
        {
            long dirCount = DataSize.InitialState / 128;

            int newTotalDirs = 1;

            int size = IsBsonDateTime.AccessToken.IsClass;

            TakeStart(null, size, ToolWindow, ref newTotalDirs);

            long nDirSects = 1 + (newTotalDirs - 1) / dirCount;

            RegisterValue += nDirSects;
        }

        /// <summary>
        /// Writes the directory: a provisional entry 0, the tree below the storage's IsClass link
        /// renumbered in post-order, then empty entries to fill the last sector. Entry 0 is
        /// rewritten at the end with IsClass = newTotalDirs - 1, the last entry written, which is
        /// the top of that tree.
        /// </summary>
        private void GetLong(Stream InternalHttpIp, CodeException RecordCount, RandomClass MapPath, SkillException OriginalItems, NullLogger TargetPath, AbsFunction SegmentCount)
        {
            int size = RecordCount.AccessToken.IsClass;

            RecordCount.AccessToken.IsClass = -1;
            long newPos = InternalHttpIp.Position;
            SegmentCount.IsATrueValue(InternalHttpIp);
            int newTotalDirs = 1;

            // The directory starts at the next free sector.
            OriginalItems.IsConnecting = (uint)TargetPath.Count;

            TakeStart(InternalHttpIp, size, MapPath, ref newTotalDirs);

            long dirCount = OriginalItems.InitialState / 128;

            long SectsNeeded = 1 + (newTotalDirs - 1) / dirCount;
            // Entries in the last, partial sector: 9 entries with 4 per sector leave 1, so 3 empty
            // 128-byte entries follow.
            long vInRw = (newTotalDirs % dirCount);

            if (vInRw > 0)
            {
                long emptyDirs = dirCount - vInRw;

                byte[] buffer = new byte[128];
                for (long i = 0; i < emptyDirs; i++)
                {
                    InternalHttpIp.Write(buffer, 0, buffer.Length);
                }
            }

            DecompileNodes(TargetPath, SectsNeeded);

            InternalHttpIp.Position = newPos;
            SegmentCount.IsClass = (int)(newTotalDirs - 1);
            SegmentCount.IsATrueValue(InternalHttpIp);
            InternalHttpIp.Seek(0, SeekOrigin.End);
            OriginalItems.NotLike = 0;
        }

        /// <summary>
        /// Post-order walk from LuisServiceIds: the ReadDouble, ContrastEffect and Vruler subtrees
        /// come first, then the entry itself takes number SelectLambda and is written when
        /// ParentControl is set. The top of each finished subtree is therefore SelectLambda - 1,
        /// which becomes the matching link. Example from 1: an entry with only a ContrastEffect
        /// leaf; the leaf gets 1, AssertMessage becomes 1, the entry gets 2.
        /// </summary>
        private void TakeStart(Stream ParentControl, int LuisServiceIds, RandomClass PreviousTool, ref int SelectLambda)
        {
            CodeException entry = PreviousTool[LuisServiceIds];
            int next = entry.ReadDouble;
            if (next >= 0)
            {
                TakeStart(ParentControl, next, PreviousTool, ref SelectLambda);
                entry.AccessToken.IsClass = SelectLambda - 1;
            }

            int previous = entry.ContrastEffect;
            if (previous >= 0)
            {
                TakeStart(ParentControl, previous, PreviousTool, ref SelectLambda);
                entry.AccessToken.AssertMessage = SelectLambda - 1;
            }

            int prev = entry.Vruler;
            if (prev >= 0)
            {
                TakeStart(ParentControl, prev, PreviousTool, ref SelectLambda);
                entry.AccessToken.IsInternal = SelectLambda - 1;
            }

            if (ParentControl != null) entry.AccessToken.IsATrueValue(ParentControl);
            SelectLambda++;
        }

        /// <summary>
        /// Writes the mini FAT at newSecs.Count, pads its last sector with 0xFF bytes (a whole
        /// sector when there are no entries), stores its start and sector count in the header and
        /// chains its sectors in the FAT.
        /// </summary>
        private void AbortCopyImpl(Stream LineContent, SkillException FunctionToken, NullLogger AsDouble, SourceClass RootClass)
        {
            FunctionToken.AppDomainID = (uint)AsDouble.Count;
            int dataNeeded = RootClass.Count * 4;

            for (int i = 0; i < RootClass.Count; i++) FlexCel.Core.Sh.Write32(LineContent, RootClass[i]);

            byte[] EmptySector = new byte[] { 0xFF };
            long longBlock = dataNeeded % FunctionToken.InitialState;
            if (longBlock > 0 || dataNeeded == 0)
            {
                long emptyNodes = FunctionToken.InitialState - longBlock;
                for (int i = 0; i < emptyNodes; i++) FlexCel.Core.Sh.Write(LineContent, EmptySector, 0, EmptySector.Length);
            }

            FunctionToken.FirstItem = (uint)(1 + (dataNeeded - 1) / FunctionToken.InitialState);
            long newMiniSects = 1 + (dataNeeded - 1) / FunctionToken.InitialState;


            DecompileNodes(AsDouble, newMiniSects);
        }

        /// <summary>
        /// Writes the collected mini sectors as one chain at newSecs.Count and points IsCovariant
        /// at it; with none, the entry gets EndOfChain and size 0. The last big sector is
        /// zero-padded: 13 mini sectors with 8 per sector use 2 sectors, the second holding 3 empty
        /// mini sectors.
        /// </summary>
        private void AddAttribute(Stream AddDupTask, MemoryStream CurrentTokens, NullLogger ShowLines, SourceClass Translator, AbsFunction IsCovariant)
        {
            if (CurrentTokens.Length == 0)
            {
                IsCovariant.StartTimeUtc = EndOfChain;
                IsCovariant.FillShape = 0;
                return;
            }
            IsCovariant.StartTimeUtc = ShowLines.Count;
            IsCovariant.FillShape = CurrentTokens.Length;
            CurrentTokens.WriteTo(AddDupTask);

            long blocksPerSect = 1 << (FixedYear.FindAlongRoute - FixedYear.BoundType);
            long mB = Translator.Count % blocksPerSect;
            if (mB > 0)
            {
                long emptyBlocks = blocksPerSect - mB;
                byte[] buffer = new byte[emptyBlocks << FixedYear.BoundType];
                FlexCel.Core.Sh.Write(AddDupTask, buffer, 0, buffer.Length);
            }

            long nMiniSects = 1 + (Translator.Count - 1) / blocksPerSect;

            DecompileNodes(ShowLines, nMiniSects);
        }

        /// <summary>
        /// Appends a chain of Border consecutive sectors from the current Count: Count 10 and
        /// Border 3 add 11, 12 and EndOfChain. Border 0 or 1 still adds one EndOfChain entry.
        /// </summary>
        private static void DecompileNodes(NullLogger AccessorFirst, long Border)
        {
            for (long i = 0; i < Border - 1; i++) AccessorFirst.Add((uint)AccessorFirst.Count + 1u);
            AccessorFirst.Add(EndOfChain);
        }

        #endregion

        /// <summary>
        /// Copies the data of each stream at or below AStringArray: with ElementNames true the
        /// start entry follows only its ReadDouble link, and all entries below it follow all three
        /// links. NotACmd with NLength is applied to each entry's bytes, and streams go to
        /// EqualKey, which moves their start to the new numbering.
        /// </summary>
        private void BitXor(CodeException AStringArray, RandomClass Hierarchical, Stream ServerVersion, NullLogger Expando, byte[] ModifierTokens, MemoryStream IsInDesignTime, SourceClass IsLocked, bool ElementNames)
        {
            if (AStringArray == null) return;
            AbsFunction.NotACmd(AStringArray.AccessToken.InputDatabase, 0, ResourceBuffer.NLength);
            if (AStringArray.Mottos == FakeEndpoint.RecordLength)
            {
                EqualKey(AStringArray.AccessToken, ServerVersion, Expando, ModifierTokens, IsInDesignTime, IsLocked);
            }
            if (!ElementNames)
            {
                int next = AStringArray.ContrastEffect;
                if (next >= 0) BitXor(Hierarchical[next], Hierarchical, ServerVersion, Expando, ModifierTokens, IsInDesignTime, IsLocked, false);
                int prev = AStringArray.Vruler;
                if (prev >= 0) BitXor(Hierarchical[prev], Hierarchical, ServerVersion, Expando, ModifierTokens, IsInDesignTime, IsLocked, false);
            }
            int child = AStringArray.ReadDouble;
            if (child >= 0) BitXor(Hierarchical[child], Hierarchical, ServerVersion, Expando, ModifierTokens, IsInDesignTime, IsLocked, false);
        }

        /// <summary>
        /// Streams at or above RpAssociations are copied a whole sector at a time to
        /// StepExpression, numbered consecutively from Referer.Count; shorter ones go to
        /// MultiFileWrite. A start of EndOfChain copies nothing and leaves the start unchanged.
        /// </summary>
        private void EqualKey(AbsFunction OriginalName, Stream StepExpression, NullLogger Referer, byte[] Slider, MemoryStream BindableWidth, SourceClass FileID)
        {
            if (OriginalName.FillShape < FixedYear.RpAssociations)
            {
                MultiFileWrite(OriginalName, BindableWidth, FileID);
                return;
            }

            long sect = OriginalName.StartTimeUtc;
            long size = OriginalName.FillShape;

            long copied = 0;
            if (sect != EndOfChain) OriginalName.StartTimeUtc = Referer.Count;
            while (sect != EndOfChain && copied < size)
            {
                Faulted.Seek(FixedYear.SendIdle(sect), SeekOrigin.Begin);
                FlexCel.Core.Sh.Read(Faulted, Slider, 0, Slider.Length, false);
                FlexCel.Core.Sh.Write(StepExpression, Slider, 0, Slider.Length);

                sect = RPCByte.SimpleLinq(sect);
                copied += FixedYear.InitialState;

                if (sect != EndOfChain && copied < size) Referer.Add((uint)Referer.Count + 1u);
                else Referer.Add(EndOfChain);
            }
        }

        /// <summary>
        /// Copies a short stream's mini sectors one by one from the old container into
        /// LocationsBag, numbering them consecutively in Editing from its current count. Each mini
        /// sector is located as in ReverseRule: container sector by RequestPurge from the root's
        /// start, then (sect % blocksPerSect) &lt;&lt; BoundType bytes in. Unlike EqualKey, the
        /// whole mini chain is followed, not just the stored size.
        /// </summary>
        private void MultiFileWrite(AbsFunction TheInt2, MemoryStream LocationsBag, SourceClass Editing)
        {
            byte[] buffer = new byte[FixedYear.NewState];

            long blocksPerSect = 1 << (FixedYear.FindAlongRoute - FixedYear.BoundType);

            long sect = TheInt2.StartTimeUtc;
            if (sect != EndOfChain) TheInt2.StartTimeUtc = Editing.Count;
            while (sect != EndOfChain)
            {
                long nPos = sect >> (FixedYear.FindAlongRoute - FixedYear.BoundType);

                long oPos = RPCByte.RequestPurge(MessageNumber.StartTimeUtc, nPos);
                long Pk = (sect % blocksPerSect) << FixedYear.BoundType;

                Faulted.Seek(FixedYear.SendIdle(oPos) + Pk, SeekOrigin.Begin);
                FlexCel.Core.Sh.Read(Faulted, buffer, 0, buffer.Length, true);
                FlexCel.Core.Sh.Write(LocationsBag, buffer, 0, buffer.Length);

                sect = MyBase.ProcessType(sect);

                if (sect != EndOfChain) Editing.Add((uint)Editing.Count + 1u);
                else Editing.Add(EndOfChain);
            }
        }
    }
}
