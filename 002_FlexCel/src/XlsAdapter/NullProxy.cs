/*
 * Reads and rewrites a sector-based compound file held in a Stream, with the directory kept as
 * 128-byte entries linked into trees by sibling and child indexes. The constructor loads the
 * header (SeeOther), the sector allocation table (Prepares1), the short-sector table
 * (BlockComment) and the root entry (NominalType). AppendToLog selects one stream, by flat name or
 * by NUL-separated path, into Gen2ItemsCount, and ProblemsFor then walks that stream's
 * short-sector or normal-sector chain from the current position AppNLogOutput. TestFind copies the
 * whole file to a new Stream and switches into write mode (TheFacility), where the write methods
 * append bytes and Dispose pads the data and writes the header, DIFAT and allocation table.
 * CheckOut instead writes one storage's subtree out as a new file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region null proxy

	/// <summary>
	/// Keeps one open file: the fields below hold the header, the two allocation tables, the
	/// selected stream and whether the object is reading or writing, and most members check the
	/// disposed and mode flags before they do anything.
	/// </summary>
	internal class NullProxy: IDisposable, JReMatcher
	{
		#region Private Fields
        /// <summary>
        /// Set only when the header reports ThreadCount; the constructor then loads no tables and
        /// leaves every later field null.
        /// </summary>
        internal bool DocA1;
		/// <summary>
		/// Stream all sector reads and writes go to; TestFind replaces it with the output stream.
		/// </summary>
		private Stream TimeoutTimer;

		/// <summary>
		/// Header read from the stream; its fields give sector sizes and shifts, chain starts and
		/// the short-stream limit ToAppend, and the write paths update them before the header is
		/// written.
		/// </summary>
		private readonly OptionOrigin SeeOther;
		/// <summary>
		/// Sector allocation table: Compatible gives the sector after a given one, and Mapping is
		/// given a chain start and a sector index within that chain.
		/// </summary>
		private CObjectId Prepares1;
		/// <summary>
		/// Short-sector table: ValidateDate and RemovePair walk a chain of short sectors.
		/// </summary>
		private readonly OpenListDialog BlockComment;
		/// <summary>
		/// Does the sector-level transfers for ProblemsFor and ProcessError; it is built over
		/// SeeOther and TimeoutTimer, so it is rebuilt whenever the stream is swapped.
		/// </summary>
		private ListHelper EnumeratorType;
		/// <summary>
		/// Directory entry of the selected stream, or null when none is selected; in write mode its
		/// UserNotFound counts the bytes written so far.
		/// </summary>
		private DemandLevel Gen2ItemsCount;
		/// <summary>
		/// Root entry read at construction; its OnMissing is the start of the chain that holds the
		/// short sectors. TestFind sets it to null.
		/// </summary>
		private DemandLevel NominalType;
		/// <summary>
		/// When its Lifted is set, every transformed write passes its bytes through Lifted together
		/// with the stream position and UseFullRange.
		/// </summary>
		private readonly WrappingReader CommonWeb;
		/// <summary>
		/// Disposed flag; once set, the checked members throw ObjectDisposedException.
		/// </summary>
		private bool NotModified304;

		/// <summary>
		/// Object name reported by every ObjectDisposedException thrown here.
		/// </summary>
		private readonly string ActiveRoute = "TOle2File";
		/// <summary>
		/// Absolute offset in the output stream of the selected entry's 128-byte record, set by
		/// TestFind so that ParseBarrier can rewrite it with the final size; -1 until found.
		/// </summary>
		private long Unaligned = -1;
		/// <summary>
		/// Read position inside the selected stream, in bytes; AppendToLog resets it to 0.
		/// </summary>
		private long AppNLogOutput = 0;
		/// <summary>
		/// Write mode, set at the end of TestFind: the read methods throw when it is true and the
		/// write methods throw when it is false.
		/// </summary>
		private bool TheFacility;
		#endregion

		#region Init
        /// <summary>
        /// Opens the stream without the flag that is passed on to OptionOrigin.
        /// </summary>
        internal NullProxy(Stream Schema)
            : this(Schema, false)
        {
        }

        /// <param name="ObjectCount">File to open</param>
        /// <param name="ObjectsToParse">The file can contain office 2007 objects</param>
		internal NullProxy(Stream ObjectCount, bool ObjectsToParse)
		{
			// The stream is kept rather than copied, so the caller must keep it open for the whole
			// life of this object.
			TimeoutTimer = ObjectCount;
			// Start position saved so the stream can be rewound if the header turns out not to be
			// parsed further.
			long CanDeactivate = ObjectCount.Position;

			SeeOther = new OptionOrigin(TimeoutTimer, ObjectsToParse);
			// On ThreadCount no tables are read: DocA1 is raised and the stream is put back where
			// it was, so the caller can read it another way. Prepares1, BlockComment,
			// EnumeratorType and CommonWeb then stay null.
			if (SeeOther.ThreadCount)
			{
				DocA1 = true;
				TimeoutTimer.Position = CanDeactivate;
				return;
			}

			// Order matters: the allocation table needs the header, the short-sector table needs
			// the allocation table to find its sectors, and GetIsCollapsed reads entry 0 at the
			// directory's first sector.
			Prepares1 = CObjectId.GetBlendOps(SeeOther, TimeoutTimer);
			BlockComment = OpenListDialog.AllChars1(SeeOther, TimeoutTimer, Prepares1);
			NominalType = GetIsCollapsed();

			EnumeratorType = new ListHelper(SeeOther, TimeoutTimer);
			// CommonWeb is created only on this path, which is why the write helpers test it for
			// null.
			CommonWeb = new WrappingReader(null);
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Standard dispose pattern; finalization is suppressed because the class has no finalizer
		/// work of its own.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only an explicit Dispose does work, and a second call does nothing. ParseBarrier runs
		/// before the flag is set because it throws once the object is marked disposed.
		/// </summary>
		protected virtual void Dispose(bool ContainerName)
		{
			if (ContainerName == false || NotModified304) return;

			ParseBarrier();
			NotModified304 = true;
		}

		/// <summary>
		/// Gives callers access to CommonWeb, whose Lifted and UseFullRange the write methods read.
		/// </summary>
		public WrappingReader Values3
		{
			get
			{
				return CommonWeb;
			}
		}


		#endregion

		#region Save
		/// <summary>
		/// Returns the root folder of the open stream.
		/// </summary>
		internal DemandLevel CreateGeometry(string JobGroup)
		{
			// Scans every directory sector along the chain from Member1, reading DataGrid/128
			// entries per sector, and returns a copy of the first entry whose name equals JobGroup
			// ignoring case, or null if none does. Only names are compared, so when two storages
			// hold equal names the first in directory order wins. For example, with 512-byte
			// sectors each read covers 4 entries.
			if (NotModified304) throw new ObjectDisposedException(ActiveRoute);

			byte[] Original = new byte[SeeOther.DataGrid];

			long NextReceiver = SeeOther.Member1;
			// UInt32.MaxValue - 1 is the value that ends every chain walked in this class.
			while (NextReceiver != UInt32.MaxValue - 1)
			{
				TimeoutTimer.Seek(SeeOther.TestInstance(NextReceiver), SeekOrigin.Begin);
				Sh.Read(TimeoutTimer, Original, 0, Original.Length);

				for (int i = 0; i < SeeOther.DataGrid; i += 128)												//we could use a binary search here, but the gain is not important.
				{
					if (String.Equals(DemandLevel.AddBaseTypes(Original, i), JobGroup, StringComparison.OrdinalIgnoreCase))
					{
						byte[] ret = new byte[128];
						Array.Copy(Original, i, ret, 0, ret.Length);
						return new DemandLevel(ret);
					}
				}

				NextReceiver = Prepares1.Compatible(NextReceiver);
			}

			return null;
		}

        /// <summary>
        /// Path lookup that returns only the raw directory record of the found entry, or null.
        /// </summary>
        internal DemandLevel IsFromAssembly(string FailCounter)
		{
            MockDbCommand TicksToUse;
            SingletonCache Immediate = CheckStream(FailCounter, out TicksToUse);
            if (Immediate == null) return null;

            return Immediate.SYMBOLS;
		}

        /// <summary>
        /// Resolves a path of the form NUL name NUL name: the first character is dropped and the
        /// rest is split on NUL, so "\0R\0S" gives the parts R and S. R must match entry 0 or an
        /// entry reached through its sibling links, and S is then searched under that match's
        /// child. CallZone returns the whole directory tree read with raw copies, so the caller can
        /// keep using the indexes. An empty path returns null.
        /// </summary>
        internal SingletonCache CheckStream(string QualifiedName, out MockDbCommand CallZone)
		{
            CallZone = null;
            if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
            if (QualifiedName.Length < 1) return null;

            CallZone = ShouldMatch(true);
            string[] Parts = QualifiedName.Substring(1).Split('\x0');
            return CreateTemplate(CallZone, CallZone[0], Parts, 0);
		}

        /// <summary>
        /// Recursive search: on a name match the next part is searched in the child subtree
        /// (FoldDataRaw); on a mismatch the same part is tried in the left sibling subtree
        /// (Preprompting) and then the right one (TheHeaders). Both sibling sides are searched, so
        /// the sort order of names is not relied on. The result is null when nothing matches or
        /// when a part before the last has no child.
        /// </summary>
        private SingletonCache CreateTemplate(MockDbCommand StartsWithAny, SingletonCache ListDatabases, string[] LocalFileName, int CanInvoke)
        {
            if (CanInvoke >= LocalFileName.Length) return null;

            if (String.Equals(ListDatabases.UpdateInterval, LocalFileName[CanInvoke], StringComparison.OrdinalIgnoreCase))
            {
                if (CanInvoke == LocalFileName.Length - 1) return ListDatabases;
                if (ListDatabases.FoldDataRaw < 0) return null;
                return CreateTemplate(StartsWithAny, StartsWithAny[ListDatabases.FoldDataRaw], LocalFileName, CanInvoke + 1);
            }

            if (ListDatabases.Preprompting >= 0)
            {
                SingletonCache Same = CreateTemplate(StartsWithAny, StartsWithAny[ListDatabases.Preprompting], LocalFileName, CanInvoke);
                if (Same != null) return Same;
            }
            if (ListDatabases.TheHeaders >= 0)
            {
                SingletonCache Inheriting = CreateTemplate(StartsWithAny, StartsWithAny[ListDatabases.TheHeaders], LocalFileName, CanInvoke);
                if (Inheriting != null) return Inheriting;
            }
            return null;
        }

        /// <summary>
        /// Depth-first walk that adds the full path of every entry whose type is InvalidFlags.
        /// Siblings share the prefix and children get the prefix plus NUL and the parent's name.
        /// For example, a root R with child stream S gives "\0R\0S", the same form that CheckStream
        /// accepts. An index out of range simply ends that branch.
        /// </summary>
        private void IsEqualTo(MockDbCommand Marker, List<string> NotIgnored, int Visibility, string KeyMaker)
        {
            if (Visibility >= Marker.Count || Visibility < 0)
                return;

            SingletonCache entry = Marker[Visibility];

            if (entry.InlinePhi == ManyRegSym2.InvalidFlags)
                NotIgnored.Add(KeyMaker + "\x0" + entry.UpdateInterval);

		    if (entry.Preprompting >= 0)
                IsEqualTo(Marker, NotIgnored, entry.Preprompting, KeyMaker);
		    if (entry.TheHeaders >= 0)
                IsEqualTo(Marker, NotIgnored, entry.TheHeaders, KeyMaker);

		    if (entry.FoldDataRaw >= 0)
                IsEqualTo(Marker, NotIgnored, entry.FoldDataRaw, KeyMaker + "\x0" + entry.UpdateInterval);
        }

		/// <summary>
		/// Lists the path of every entry of type InvalidFlags. The tree is read without raw copies
		/// because only names and links are needed.
		/// </summary>
		internal string[] GetTestFlow()
		{
			List<string> Ret = new List<string>();
            MockDbCommand Tree = ShouldMatch(false);

            IsEqualTo(Tree, Ret, 0, "");

			return Ret.ToArray();
		}


        /// <summary>
        /// Reads the first 128 bytes of the directory's first sector, which is entry 0. The
        /// constructor keeps the result as NominalType.
        /// </summary>
        internal DemandLevel GetIsCollapsed()
		{
			if (NotModified304) throw new ObjectDisposedException(ActiveRoute);

			byte[] Original = new byte[128];

			long NextReceiver = SeeOther.Member1;
			TimeoutTimer.Seek(SeeOther.TestInstance(NextReceiver), SeekOrigin.Begin);
			Sh.Read(TimeoutTimer, Original, 0, Original.Length);

			return new DemandLevel(Original);
		}

        /// <summary>
        /// Selects a stream and throws rather than returning false when it is not found.
        /// </summary>
        internal void ImportType(string InsideBehavior)
		{
            AppendToLog(InsideBehavior, false);
		}

		/// <param name="DefaultTimeout"></param>
		/// <param name="GoBackToStart"></param>
		/// <returns>False if DefaultTimeout is not a valid stream name and GoBackToStart is true.</returns>
		/// <exception cref="InvalidOperationException">If NullProxy is disposed</exception>
		internal bool AppendToLog(string DefaultTimeout, bool GoBackToStart)
		{
			// Selects the stream the read methods work on. A name that starts with NUL goes
			// through the path lookup; any other name is matched against every entry by name
			// alone. This is not allowed in write mode.
			if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
			if (TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, DefaultTimeout);

			if (DefaultTimeout.Length > 0 && DefaultTimeout[0] == '\0')
                Gen2ItemsCount = IsFromAssembly(DefaultTimeout);
			else
                Gen2ItemsCount = CreateGeometry(DefaultTimeout);

			// A failed lookup still overwrites Gen2ItemsCount with null, so the previous selection
			// is lost even when false is returned.
			if (Gen2ItemsCount == null)
			{
				if (GoBackToStart)
					return false;
				else
					XlsMessages.ThrowException(XlsErr.ErrFileIsNotXLS);
			}

			// The read position is reset only when a stream was found.
			AppNLogOutput = 0;
			return true;
			
		}

		/// <summary>
		/// Size of the selected stream. It is 0 when nothing is selected or when the entry's type
		/// is not InvalidFlags, so selecting a storage gives an empty stream.
		/// </summary>
		internal long ForwardEmails
		{
			get
			{
				if (Gen2ItemsCount == null || Gen2ItemsCount.ArrowToken != ManyRegSym2.InvalidFlags)
					return 0;

				return Gen2ItemsCount.UserNotFound;
			}
		}


		/// <summary>
		/// In write mode the position is the byte count written so far, since writes only append.
		/// The setter works only in read mode and accepts 0 up to ForwardEmails inclusive, so a
		/// position exactly at the end is valid.
		/// </summary>
		public long VerticalRuler
		{
			get
			{
				if (TheFacility) return Gen2ItemsCount.UserNotFound; //in writing we are always at the end of the file.
				return AppNLogOutput;
			}
			set
			{
				if (TheFacility || value < 0 || value > ForwardEmails) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
				AppNLogOutput = value;
			}
		}

        /// <summary>
        /// True when the read position has reached or passed the stream size.
        /// </summary>
        internal bool RouteIndex
		{
			get
			{
				if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
				if (TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
				return AppNLogOutput >= ForwardEmails;
			}
		}

        /// <summary>
        /// True when reading DecimalValue more bytes would reach or pass the end: with size 100 and
        /// position 90, GetDocument(10) is true and GetDocument(9) is false.
        /// </summary>
        internal bool GetDocument(int DecimalValue)
		{
			if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
			if (TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);
			return (AppNLogOutput + DecimalValue) >= ForwardEmails;
		}

		/// <summary>
		/// Gives the file path only when the stream is a FileStream; any other stream gives an
		/// empty string.
		/// </summary>
		public string InvalidDSig
		{
			get
			{
				if (NotModified304) throw new ObjectDisposedException(ActiveRoute);

				if (FlxUtils.IsType<FileStream>(TimeoutTimer, out FileStream f))
					return f.Name;

				return String.Empty;
			}
		}

        /// <summary>
        /// Moves IsBoundary bytes from the current position through ListHelper, one sector piece at
        /// a time, together with the caller's buffer. A null buffer is accepted, and TestAlpha uses
        /// it to skip ahead. An empty non-null buffer or no selection returns at once, and running
        /// past the size throws IOException giving the overshoot in bytes.
        /// </summary>
        internal void ProblemsFor(byte[] AutoCreate, int IsBoundary)
		{
			if (AutoCreate != null && AutoCreate.Length == 0) return;
			if (Gen2ItemsCount == null) return;
			if (TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);

			long CellMenuIndex = Gen2ItemsCount.UserNotFound;
			if (AppNLogOutput + IsBoundary > CellMenuIndex) throw new IOException(XlsMessages.GetString(XlsErr.ErrEofReached, AppNLogOutput + IsBoundary - CellMenuIndex));

			// Streams smaller than ToAppend live in short sectors inside the root entry's chain;
			// larger ones use normal sectors.
			if (CellMenuIndex < SeeOther.ToAppend)
			{
				// This is the number of short sectors per normal sector. For example, shifts of 9
				// and 6 give 8 short sectors of 64 bytes in each 512-byte sector.
				long ByteLength = (1 << (SeeOther.NewlineChars - SeeOther.GitCommitId)); //bits in one short sector.

				// Index, within the stream's own short-sector chain, of the short sector that
				// holds the current position.
				long SecId = AppNLogOutput >> SeeOther.GitCommitId; 
				// Absolute short-sector number inside the container, found by walking the stream's
				// short chain from its start.
				long TestFixtureSquirrel = BlockComment.ValidateDate(Gen2ItemsCount.OnMissing, SecId);
				// Which container sector holds that short sector; Mapping then turns it into a
				// file sector from the root's chain start. For example, short sector 19 with 8 per
				// sector lies in container sector 2 at slot 3.
				long SpaRoom1 = TestFixtureSquirrel >> (SeeOther.NewlineChars - SeeOther.GitCommitId);
				
				long SpaRoom = Prepares1.Mapping(NominalType.OnMissing, SpaRoom1);
				

				//write into short sectors here. We might be writing from any
				//position in a short sector (including the sector start).
				long Pos = 0;
				for (long i = 0; i < IsBoundary; )
				{
					EnumeratorType.MyHandler( SpaRoom);

					// Byte offset of the short sector inside its normal sector (slot 3 gives 3 <<
					// 6 = 192 with 64-byte short sectors), plus the offset inside the short
					// sector. The limit Information + Offset keeps one call inside a single short
					// sector, and Pos returns how many bytes were moved.
					long Offset= (TestFixtureSquirrel % ByteLength) << SeeOther.GitCommitId;
                    long FormatWrite = AppNLogOutput % SeeOther.Information + Offset;
                    EnumeratorType.MarkTaskTest(AutoCreate, i, ref Pos, FormatWrite, IsBoundary - i, SeeOther.Information + Offset);

                    AppNLogOutput += Pos;
					i += Pos;

					// The next short sector is looked up only while bytes remain, so the chain is
					// never followed past its end. The container sector is recomputed because the
					// next short sector can sit in a different one.
					if (i < IsBoundary)
					{
						TestFixtureSquirrel = BlockComment.RemovePair(TestFixtureSquirrel);
						SpaRoom1 = TestFixtureSquirrel >> (SeeOther.NewlineChars - SeeOther.GitCommitId);
						SpaRoom = Prepares1.Mapping(NominalType.OnMissing, SpaRoom1);
					}
				}
			}
			else
			{
				//we need to write into the data sectors here. We might be writing from any position on a sector including the start.
				long TestFixtureSquirrel = AppNLogOutput >> SeeOther.NewlineChars;
				// Normal sectors: the sector index is the position shifted by NewlineChars, and
				// Mapping finds it from the stream's start sector. Each call is then limited to
				// the end of that sector before Compatible moves to the next.
				long SpaRoom = (long) Prepares1.Mapping(Gen2ItemsCount.OnMissing, TestFixtureSquirrel);

				long Pos = 0;
				for (long i = 0; i < IsBoundary; )
				{
					EnumeratorType.MyHandler( SpaRoom);

					EnumeratorType.MarkTaskTest(AutoCreate, i, ref Pos, AppNLogOutput % SeeOther.DataGrid, IsBoundary - i, SeeOther.DataGrid);

					AppNLogOutput += Pos;

					if (i < IsBoundary)
					{
						i += Pos;
						SpaRoom = Prepares1.Compatible(SpaRoom);
					}
				}
			}
		}

       
        /// <summary>
        /// Appends raw bytes at the stream's current position with no transform and grows the entry
        /// size to match. It returns silently when no entry is selected, and is allowed only in
        /// write mode.
        /// </summary>
        public void TimeFind(byte[] VisualElement, int FireTimestamp)
		{
            if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
			if (Gen2ItemsCount == null) return;
			if (!TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);

            Sh.Write(TimeoutTimer, VisualElement, 0, FireTimestamp);
			Gen2ItemsCount.UserNotFound += FireTimestamp;
		}

        /// <summary>
        /// Works out the byte offset of the current position inside the sector ListHelper works on,
        /// using the same short-sector and normal-sector formulas as ProblemsFor, and hands the
        /// whole buffer to ListHelper. It does not check the read or write mode.
        /// </summary>
        public void ProcessError(byte[] ErrorPrinter)
        {
            if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
            if (Gen2ItemsCount == null) return;

            long ConditionStart;
            if (Gen2ItemsCount.UserNotFound < SeeOther.ToAppend)
            {
                long SumsByChar = (1 << (SeeOther.NewlineChars - SeeOther.GitCommitId));				//bits in one short sector.
                long SecId = AppNLogOutput >> SeeOther.GitCommitId;

                long SecretNum = BlockComment.ValidateDate(Gen2ItemsCount.OnMissing, SecId);			
                long FormatWrite = (SecretNum % SumsByChar) << SeeOther.GitCommitId;
                ConditionStart = AppNLogOutput % SeeOther.Information + FormatWrite;	
            }
            else
                ConditionStart = AppNLogOutput % SeeOther.DataGrid;

            EnumeratorType.TestInit(ConditionStart, ErrorPrinter, ErrorPrinter.Length);
            EnumeratorType.VisitAggregate();

        }

        /// <summary>
        /// When Lifted is set, the bytes are transformed first, given the current position (the
        /// byte count written so far in write mode) and UseFullRange, and only then appended.
        /// </summary>
        public void GenericMethod(byte[] IndexBounds, int InpcProperty)
        {
            if (CommonWeb != null && CommonWeb.Lifted != null)
                IndexBounds = CommonWeb.Lifted.GetScriptState(IndexBounds, VerticalRuler, 0, InpcProperty, CommonWeb.UseFullRange);

            TimeFind(IndexBounds, InpcProperty);
        }

        public void MovePointLeft(byte[] MockTaskItems, int StartDateTime, int CacheDiscovery)
        {
            if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
            if (Gen2ItemsCount == null) return;
            if (!TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);

            Sh.Write(TimeoutTimer, MockTaskItems, StartDateTime, CacheDiscovery);
            Gen2ItemsCount.UserNotFound += CacheDiscovery;
        }

        /// <summary>
        /// Writes both values low byte first without the transform, so 0x0809 becomes 09 08, and
        /// then stores SpecialChars as UseFullRange for the transformed writes that follow.
        /// </summary>
        public void DeserializeId(ushort GotoToken, ushort SpecialChars)
        {
            byte[] temp = new byte[] { (byte)(GotoToken & 0xFF), (byte)((GotoToken >> 8) & 0xff), (byte)(SpecialChars & 0xff), (byte)((SpecialChars >> 8) & 0xFF) };
            TimeFind(temp, temp.Length);
            CommonWeb.UseFullRange = SpecialChars;
        }

        /// <summary>
        /// Appends Extends bytes from offset CurrentUser, transformed the same way as in
        /// GenericMethod.
        /// </summary>
        public void FakeMessage(byte[] WhenExpression, int CurrentUser, int Extends)
        {
            if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
            if (Gen2ItemsCount == null) return;
            if (!TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);

            if (CommonWeb != null && CommonWeb.Lifted != null)
                WhenExpression = CommonWeb.Lifted.GetScriptState(WhenExpression, VerticalRuler, CurrentUser, Extends, CommonWeb.UseFullRange);

            Sh.Write(TimeoutTimer, WhenExpression, CurrentUser, Extends);
            Gen2ItemsCount.UserNotFound += Extends;
        }

        /// <summary>
        /// Appends one byte, transformed by MakeTypedRef when Lifted is set.
        /// </summary>
        public void TestOutInline(byte AbsolutePath)
        {
            if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
            if (Gen2ItemsCount == null) return;
            if (!TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);

            if (CommonWeb != null && CommonWeb.Lifted != null)
                AbsolutePath = CommonWeb.Lifted.MakeTypedRef(AbsolutePath, VerticalRuler, CommonWeb.UseFullRange);

            TimeoutTimer.WriteByte(AbsolutePath);
            Gen2ItemsCount.UserNotFound++;
        }

        /// <summary>
        /// Appends a 16-bit value low byte first, so the size grows by 2; the transform is applied
        /// to the whole value before it is split.
        /// </summary>
        public void TestSQLite10(ushort TreeView)
        {
            if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
            if (Gen2ItemsCount == null) return;
            if (!TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);

            if (CommonWeb != null && CommonWeb.Lifted != null)
                TreeView = CommonWeb.Lifted.SpawnMethod(TreeView, VerticalRuler, CommonWeb.UseFullRange);

            TimeoutTimer.WriteByte((byte)(TreeView & 0xFF));
            TimeoutTimer.WriteByte((byte)((TreeView >> 8) & 0xFF));
            Gen2ItemsCount.UserNotFound += 2;
        }

        /// <summary>
        /// Appends a 32-bit value low byte first: 0x12345678 is written as 78 56 34 12. Unlike the
        /// other writers, the transform runs before the null and mode checks.
        /// </summary>
        public void EmitEpilogue(uint CurLength)
        {
            if (NotModified304) throw new ObjectDisposedException(ActiveRoute);

            if (CommonWeb != null && CommonWeb.Lifted != null)
                CurLength = CommonWeb.Lifted.TimeEncode(CurLength, VerticalRuler, CommonWeb.UseFullRange);

            if (Gen2ItemsCount == null) return;
            if (!TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);

            TimeoutTimer.WriteByte((byte)(CurLength & 0xFF));
            TimeoutTimer.WriteByte((byte)((CurLength >> 8) & 0xFF));
            TimeoutTimer.WriteByte((byte)((CurLength >> 16) & 0xFF));
            TimeoutTimer.WriteByte((byte)((CurLength >> 24) & 0xFF));
            Gen2ItemsCount.UserNotFound += 4;

        }

        /// <summary>
        /// The cast reuses the bits, so -1 is written as FF FF FF FF.
        /// </summary>
        public void TestAsInt64(int BsonNull)
        {
            EmitEpilogue((uint)BsonNull);
        }

        /// <summary>
        /// Passes the value to _LARGE_INTEGER.FlushTest, then writes only its low 16 bits: 70000 is
        /// written as 4464.
        /// </summary>
        public void OpenCreate(int AdditionalKeys)
        {
            _LARGE_INTEGER.FlushTest(AdditionalKeys);
            TestSQLite10((ushort)AdditionalKeys);
        }

        /// <summary>
        /// Same as OpenCreate but checked through _LARGE_INTEGER.RunAnimateShow.
        /// </summary>
        public void AfterUninstall(int OverloadedData)
        {
            _LARGE_INTEGER.RunAnimateShow(OverloadedData);
            TestSQLite10((ushort)OverloadedData);
        }

        /// <summary>
        /// Writes the low 8 bits as one transformed byte after the RunAnimateShow check.
        /// </summary>
        public void TheLastRoute(int IndentCaseBody)
        {
            _LARGE_INTEGER.RunAnimateShow(IndentCaseBody);
            GenericMethod(new byte[] { (byte)IndentCaseBody }, 1);
        }
        #endregion

        #region Convenience methods
        /// <summary>
        /// Returns the current stream, which is the output stream after TestFind.
        /// </summary>
        public Stream AddPlugin()
        {
            return TimeoutTimer;
        }

        /// <summary>
        /// Moves to the end of the stream and sets the selected entry's size to every byte from its
        /// start sector to the end. It needs a selected entry.
        /// </summary>
        public void EscapeFunction()
        {
            TimeoutTimer.Position = TimeoutTimer.Length;
            Gen2ItemsCount.UserNotFound = TimeoutTimer.Length - SeeOther.TestInstance(Gen2ItemsCount.OnMissing);
        }


		/// <summary>
		/// Exact, case-sensitive match, unlike the case-insensitive name lookups elsewhere in this
		/// class.
		/// </summary>
		internal static bool ProcessType(string IsBackground, string[] WrappedMap)
		{
			foreach (string s in WrappedMap)
			{
				if (IsBackground.Equals(s)) return true;
			}

			return false;
		}


		/// <summary>
		/// Skips forward to BrushWidth with a null-buffer ProblemsFor; a target behind the current
		/// position throws ErrExcelInvalid. For example, from 10 to 25 it skips 15 bytes.
		/// </summary>
		internal void TestAlpha(long BrushWidth)
		{
			if (VerticalRuler > BrushWidth) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			if (BrushWidth > VerticalRuler) ProblemsFor(null, (int)(BrushWidth - VerticalRuler));
		}

        /// <summary>
        /// Marks an entry and its child subtree as Verbatim. At depth 0 only the child link is
        /// followed, so the siblings of the named entry stay unmarked, while inside the subtree
        /// both sibling links are followed as well. An entry that is already marked stops the walk.
        /// </summary>
        private void VisitIndented(int SecretLength, MockDbCommand PrecedingQuery, int ContinueLabel)
        {
            if (PrecedingQuery[SecretLength].Verbatim) return;

            PrecedingQuery[SecretLength].Verbatim = true;
			if (PrecedingQuery[SecretLength].FoldDataRaw >= 0)
                VisitIndented(PrecedingQuery[SecretLength].FoldDataRaw, PrecedingQuery, ContinueLabel + 1);

            if (ContinueLabel > 0)
			{
                if (PrecedingQuery[SecretLength].Preprompting >= 0)
                    VisitIndented(PrecedingQuery[SecretLength].Preprompting, PrecedingQuery, ContinueLabel + 1);

                if (PrecedingQuery[SecretLength].TheHeaders >= 0)
                    VisitIndented(PrecedingQuery[SecretLength].TheHeaders, PrecedingQuery, ContinueLabel + 1);
            }
        }

        /// <summary>
        /// From two branches, right is the biggest.
        /// </summary>
        private static void GetTokenType(MockDbCommand AgeSpecified, ref int HeadRevision)
        {
            // Removes node HeadRevision from a sibling tree by replacing the link the caller
            // passed by ref: with no children it becomes -1, and with one child it becomes that
            // child. With both, the leftmost node of the right subtree takes its place and adopts
            // the left subtree. If that node was not the right child itself, its right subtree is
            // reattached to its parent and it takes over the removed node's right subtree. The
            // removed node's own child subtree is dropped along with it.
            if (AgeSpecified[HeadRevision].Preprompting < 0 && AgeSpecified[HeadRevision].TheHeaders < 0)
            {
                HeadRevision = -1;
                return;
            }

            if (AgeSpecified[HeadRevision].Preprompting < 0)
            {
                HeadRevision = AgeSpecified[HeadRevision].TheHeaders;
                return;
            }

            if (AgeSpecified[HeadRevision].TheHeaders < 0)
            {
                HeadRevision = AgeSpecified[HeadRevision].Preprompting;
                return;
            }

            //both children exist
            int RightLeaf = AgeSpecified[HeadRevision].TheHeaders;        //We will hang the left child on the leftmost child of the right child
            int Previous = -1;

            while (AgeSpecified[RightLeaf].Preprompting >= 0)
            {
                Previous = RightLeaf;
                RightLeaf = AgeSpecified[RightLeaf].Preprompting;
            }

            AgeSpecified[RightLeaf].Preprompting = AgeSpecified[HeadRevision].Preprompting;
            if (Previous >= 0)
            {
                if (AgeSpecified[RightLeaf].TheHeaders >= 0)
                    AgeSpecified[Previous].Preprompting = AgeSpecified[RightLeaf].TheHeaders;
                else //We already are the leftmost child in right side.
                    AgeSpecified[Previous].Preprompting = -1;
                AgeSpecified[RightLeaf].TheHeaders = AgeSpecified[HeadRevision].TheHeaders;
            }
            HeadRevision = RightLeaf;
        }       

        /// <summary>
        /// Removes every Verbatim entry from the tree. Each child or sibling field is passed by
        /// ref, so GetTokenType relinks the parent directly. The &gt; 0 test keeps entry 0 from
        /// ever being removed.
        /// </summary>
        private void DoSquare(MockDbCommand TheBool1, ref int UpdatedTime)
        {
            while (UpdatedTime > 0 && TheBool1[UpdatedTime].Verbatim)
                GetTokenType(TheBool1, ref UpdatedTime);

            if (UpdatedTime < 0) return;

            if (TheBool1[UpdatedTime].Preprompting >= 0)
                DoSquare(TheBool1, ref TheBool1[UpdatedTime].Preprompting);
            if (TheBool1[UpdatedTime].TheHeaders >= 0)
                DoSquare(TheBool1, ref TheBool1[UpdatedTime].TheHeaders);

            if (TheBool1[UpdatedTime].FoldDataRaw >= 0)
                DoSquare(TheBool1, ref TheBool1[UpdatedTime].FoldDataRaw);
        }

        /// <summary>
        /// Marks every entry after the root whose name is in MyChild, together with its children,
        /// and raises ReadRole when any of them has GlobalAlias MethodGroup; then it prunes the
        /// marked entries. Indexes keep the directory order, so TestFind can line this tree up with
        /// the raw entries.
        /// </summary>
        private MockDbCommand ReadEventsTill(string[] MyChild, ref bool ReadRole)
        {
            MockDbCommand Tree = ShouldMatch(false);
            for (int i = 1; i < Tree.Count; i++)
            {
                if (ProcessType(Tree[i].UpdateInterval, MyChild))
                {
                    VisitIndented(i, Tree, 0);
                    if (Tree[i].GlobalAlias == AadGroupMember.MethodGroup) ReadRole = true;
                }
            }

            int Root = 0;
            DoSquare(Tree, ref Root);

            return Tree;
        }

        /// <summary>
        /// Reads every directory sector and adds one SingletonCache per 128-byte slot in order, so
        /// a list index is the directory index that the links refer to. With CallbackUrl each entry
        /// also keeps a copy of its raw record, which CheckStream's callers need.
        /// </summary>
        private MockDbCommand ShouldMatch(bool CallbackUrl)
        {
            MockDbCommand Tree = new MockDbCommand();

			long NextReceiver = SeeOther.Member1;
			byte[] DIFAT = new byte[SeeOther.DataGrid];

			while (NextReceiver != UInt32.MaxValue - 1)
			{
				TimeoutTimer.Seek(SeeOther.TestInstance(NextReceiver), SeekOrigin.Begin);
				Sh.Read(TimeoutTimer, DIFAT, 0, DIFAT.Length);

				for (int i = 0; i < DIFAT.Length; i += 128)
				{
                    DemandLevel HasValue = null;
                    if (CallbackUrl)
                    {
                        byte[] ItemFor = new byte[128];
                        Array.Copy(DIFAT, i, ItemFor, 0, ItemFor.Length);
                        HasValue = new DemandLevel(ItemFor);
                    }
					Tree.Add(new SingletonCache(DemandLevel.AddBaseTypes(DIFAT, i), DemandLevel.BoxArg(DIFAT, i), DemandLevel.OnGetCompleted(DIFAT, i), DemandLevel.TestIgnored(DIFAT, i), DemandLevel.FormatInit(DIFAT, i), DemandLevel.GetSourceRange(DIFAT, i), HasValue));
				}

				NextReceiver = Prepares1.Compatible(NextReceiver);
			}	

			return Tree;
        }

		#endregion

		#region Internal Methods

		internal void TestFind(Stream ImageSize, string Friends, string[] MeetingInfo)
		{
			// Copies the file to ImageSize from its current position, dropping the entries named
			// in MeetingInfo and rebuilding the allocation table in the new sector order. The
			// entry named Friends is emptied and becomes the selected stream, and the object is
			// left in write mode on ImageSize so later writes append that stream's new data.
			if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
			if (TheFacility) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);

			Unaligned = -1;					
			int RootStartBlock = -1;			//Used to make RootStorage a single FAT block

			//Always work with a copy of the header as it might not need the position indicator to be modified.
			CObjectId stNewFat = CObjectId.GetBlendOps(SeeOther, null);
			int LastFatBlock = -1;		    

			// Base offset of the output; sector positions in the output are counted from here.
			long StreamStart = ImageSize.Position;

			byte[] Streamed = new byte[SeeOther.DataGrid];
			byte[] Part = new byte[SeeOther.DataGrid];
			Gen2ItemsCount = null; //must be really reset until after we find it.

            bool ReadRole = false;
            MockDbCommand SecondSibling = null;

            // The pruned tree is built only when there is something to remove; its indexes match
            // the raw entries read below.
            if (MeetingInfo.Length != 0)
                SecondSibling = ReadEventsTill(MeetingInfo, ref ReadRole);

			int ImportKeyword = RemoveChunks(Friends);
			int Current = -1;

			long NextReceiver = SeeOther.Member1;
			// RaiseChanged(0, StreamStart) is the output offset of sector 0.
			ImageSize.Seek(SeeOther.RaiseChanged(0, StreamStart), SeekOrigin.Begin);			//Leave space for header.
            int flag = 0;

			while (NextReceiver != UInt32.MaxValue - 1)
			{
				TimeoutTimer.Seek(SeeOther.TestInstance(NextReceiver), SeekOrigin.Begin);
				Sh.Read(TimeoutTimer, Streamed, 0, Streamed.Length);

				for (int i = 0; i < Streamed.Length; i += 128)	
				{
					// Current is the directory index compared with ImportKeyword, and flag indexes
					// SecondSibling; both advance once per 128-byte slot.
					Current++;
					ManyRegSym2 RedoFlag = DemandLevel.GetSourceRange(Streamed, i);

					// When a removed entry had GlobalAlias MethodGroup, ReadNativeType with
					// MethodGroup is applied to every raw entry copied.
					if (ReadRole)
						DemandLevel.ReadNativeType(Streamed, i, AadGroupMember.MethodGroup);
					// Kept entries get their pruned sibling and child links written back into the
					// raw record.
					if (SecondSibling != null && SecondSibling[flag].Verbatim == false)
                    {
                        DemandLevel.SetupFixtures(Streamed, i, SecondSibling[flag].Preprompting);
                        DemandLevel.MovePosition(Streamed, i, SecondSibling[flag].TheHeaders);
                        DemandLevel.ToSpeechString(Streamed, i, SecondSibling[flag].FoldDataRaw);
                    }

					// Removed entries are cleared by ParseArray and their data is not copied.
					if (SecondSibling != null && SecondSibling[flag].Verbatim)
                        DemandLevel.ParseArray(Streamed, i);
					else 
					if ((RedoFlag == ManyRegSym2.InvalidFlags && ((DemandLevel.NullableValue(Streamed, i) >= SeeOther.ToAppend) || (Current == ImportKeyword))) || RedoFlag == ManyRegSym2.HttpGet) //We really only want to do this on the FILES with the data.
					{
						// Entries of type InvalidFlags that are at least ToAppend bytes, entries
						// of type HttpGet, and the Friends entry are handled here; smaller streams
						// stay in the short-sector data copied with the root.
						if (Current != ImportKeyword) //don't export the sbat stream
						{
							// The stream's sectors are written at once, ahead of the directory
							// sector being read, so its new start is the current table count. Each
							// sector links to the next index and the last gets the end marker;
							// copying stops at the size even if the chain is longer. For example,
							// 1200 bytes with 512-byte sectors copies 3 sectors, giving n→n+1,
							// n+1→n+2, n+2→end.
							long PathType = DemandLevel.Blacken(Streamed, i);
                            long MethodName = DemandLevel.NullableValue(Streamed, i);
							long FrameAlpha = 0;

							if (PathType != UInt32.MaxValue - 1)
								DemandLevel.CreateMap(Streamed, i, stNewFat.Count);						
							while (PathType != UInt32.MaxValue - 1 && FrameAlpha < MethodName)
							{
								TimeoutTimer.Seek(SeeOther.TestInstance(PathType), SeekOrigin.Begin);
								Sh.Read(TimeoutTimer, Part, 0, Part.Length);
								Sh.Write(ImageSize, Part, 0, Part.Length);
								PathType = Prepares1.Compatible(PathType);

								FrameAlpha += SeeOther.DataGrid;
								if (PathType != UInt32.MaxValue - 1 && FrameAlpha < MethodName)
									stNewFat.Add((uint) stNewFat.Count + 1);
								else
									stNewFat.Add(UInt32.MaxValue - 1);
							}
						}
						else
						{					
							// The Friends entry gets an empty chain and size 0, and a copy becomes
							// the selected stream; i records where its record lies in the sector.
							DemandLevel.CreateMap(Streamed, i, UInt32.MaxValue - 1);
							DemandLevel.ToTuplePairs(Streamed, i, 0);
							byte[] temp = new byte[128];
							Array.Copy(Streamed, i, temp, 0, temp.Length);
							Gen2ItemsCount = new DemandLevel(temp);
							RootStartBlock = i;
						}
					}
					++flag;
				}

				if (RootStartBlock >= 0)  //Root Storage is a single FAT block.
				{
					// The directory sector is written next at the current position, so this is the
					// absolute offset of the Friends record.
					Unaligned = ImageSize.Position + RootStartBlock;
					RootStartBlock = -1;
				}

                // The directory sector follows its streams' data. Its table entry starts as the
                // end marker; the previous directory sector's entry is then pointed at it, or
                // Member1 is updated for the first one.
                Sh.Write(ImageSize, Streamed, 0, Streamed.Length);
				stNewFat.Add(UInt32.MaxValue - 1);
                if (LastFatBlock > 0)
                    stNewFat[LastFatBlock] = (uint)stNewFat.Count -1;
                else
                    SeeOther.Member1 = (uint)stNewFat.Count - 1;

				NextReceiver = Prepares1.Compatible(NextReceiver);
				LastFatBlock = stNewFat.Count - 1;
			}

			// The Friends entry must exist in the directory.
			if (Gen2ItemsCount == null)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStream, String.Empty);


            int ShortStreamStart = -1;
			long NextShort = SeeOther.MaximumSize;
			// Copies the chain starting at SeeOther.MaximumSize the same way, relinking it and
			// updating MaximumSize; LoadMenu sets that same field to where it writes the
			// short-sector table.
			while (NextShort != UInt32.MaxValue - 1)
			{
				TimeoutTimer.Seek(SeeOther.TestInstance(NextShort), SeekOrigin.Begin);
				Sh.Read(TimeoutTimer, Part, 0, Part.Length);
				Sh.Write(ImageSize, Part, 0, Part.Length);
				stNewFat.Add(UInt32.MaxValue - 1);
                if (ShortStreamStart > 0)
                    stNewFat[ShortStreamStart] = (uint)stNewFat.Count - 1;
                else
                    SeeOther.MaximumSize= (uint)stNewFat.Count - 1;

				NextShort = Prepares1.Compatible(NextShort);
				ShortStreamStart = stNewFat.Count - 1;
			}

			// From here on the object works on the output: new stream and table, no root entry for
			// short-sector reads, and write mode on. The selected stream starts at the first
			// sector after everything copied, which is where the appended bytes will land.
			TimeoutTimer = ImageSize;
			SeeOther.MockModule1 = StreamStart;
			Prepares1 = stNewFat;
			EnumeratorType = new ListHelper(SeeOther, TimeoutTimer);
			NominalType = null;
			TheFacility = true;

            Gen2ItemsCount.OnMissing = stNewFat.Count;
			Gen2ItemsCount.UserNotFound = 0;
		}

		/// <summary>
		/// Locates a tree node and returns its index. Returns -1 if not found.
		/// </summary>
        private int RemoveChunks(string Orderings)
        {
            // Searches only the root's children, using the first entry's child link as the tree
            // top and AddInterfaces as the order: smaller names follow BoxArg, larger ones
            // OnGetCompleted. A sector is reread only when the next index lies in another
            // directory sector, forward from the current sector or else from Member1. Revisiting
            // an index throws ErrExcelInvalid. For example, with 4 entries per sector, going from
            // index 2 to index 9 skips 2 sectors, and the record then sits at offset 128.
            int BlocksPerSec = (int)(SeeOther.DataGrid / 128);
            long Pos = SeeOther.Member1; //Start at root dir
            byte[] Curr = new byte[(int)SeeOther.DataGrid]; //Read the first sector of the Root Storage.
            
            LoggedCatch(Pos, ref Curr);

            HashSet<int> Visited = new HashSet<int>();
            int TreeIndex = DemandLevel.TestIgnored(Curr, 0);
            int LastSector = 0;

            while (true)
			{
                if (TreeIndex < 0) 
                    return -1;

                int Skip = (TreeIndex/BlocksPerSec)-(LastSector/BlocksPerSec);
                if (Skip != 0)
                {
                    if (Skip > 0)
                        Pos = Prepares1.Mapping(Pos, Skip);
                    else
                        Pos = Prepares1.Mapping(SeeOther.Member1, TreeIndex/BlocksPerSec);

                    LoggedCatch(Pos, ref Curr);
                }

                if (Visited.Contains(TreeIndex))
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

                Visited.Add(TreeIndex);
                int chOffset = (TreeIndex % BlocksPerSec) * 128;

                //Read name
                string Name= DemandLevel.AddBaseTypes(Curr, chOffset);
                LastSector = TreeIndex;

                int Equal = AddInterfaces(Orderings, Name);
                if (Equal == 0) return TreeIndex;
                if (Equal < 0)
                    TreeIndex = DemandLevel.BoxArg(Curr, chOffset);
                else
                    TreeIndex = DemandLevel.OnGetCompleted(Curr, chOffset);
            }
        }

        /// <summary>
        /// Orders names by length first, then by uppercase characters: "AB" sorts before "abc", and
        /// "ab" sorts before "AC".
        /// </summary>
        private int AddInterfaces(string HasResources, string MinSize)
        {
            if (HasResources.Length < MinSize.Length) return -1;
            if (HasResources.Length > MinSize.Length) return 1;

            for (int i = 0; i < MinSize.Length; i++)
            {
                int diff = Char.ToUpperInvariant(HasResources[i]).CompareTo(Char.ToUpperInvariant(MinSize[i]));
                if (diff < 0) return -1;
                if (diff > 0) return 1;
            }

            return 0;
        }

        /// <summary>
        /// Reads one whole sector, located through the header, into the buffer.
        /// </summary>
        private void LoggedCatch(long FormattedPhone, ref byte[] FastMod)
        {
            TimeoutTimer.Seek(SeeOther.TestInstance(FormattedPhone), SeekOrigin.Begin);
            Sh.Read(TimeoutTimer, FastMod, 0, FastMod.Length);
        }
        #endregion

		#region Private Methods

		/// <summary>
		/// Finishes write mode: pads the selected stream, rewrites its directory record, then
		/// writes the header, DIFAT and allocation table. Outside write mode it does nothing.
		/// </summary>
		private void ParseBarrier()
		{
			if (NotModified304) throw new ObjectDisposedException(ActiveRoute);
			if (!TheFacility) return;

			// A stream shorter than ToAppend is padded with zeros up to ToAppend so that its size
			// puts it in normal sectors: 3000 bytes with a 4096 limit gets 1096 zero bytes.
			if (Gen2ItemsCount.UserNotFound < SeeOther.ToAppend)
			{
				//Add dummy sectors to the end of the file.
				byte[] sm = new byte[SeeOther.ToAppend - Gen2ItemsCount.UserNotFound];

				TimeFind(sm, sm.Length);
			}

			//Write last sector.
			if (Gen2ItemsCount.UserNotFound % SeeOther.DataGrid > 0)
			{
				byte[] sb = new byte[SeeOther.DataGrid - Gen2ItemsCount.UserNotFound % SeeOther.DataGrid];
				TimeFind(sb, sb.Length);
				Gen2ItemsCount.UserNotFound -= sb.Length; //Wrote too much
			}

			//Write header
			long cSec = ((Gen2ItemsCount.UserNotFound - 1) >> SeeOther.NewlineChars) + 1 - 1;
			long cNewFat;
			long ThisAlpha;

			// Works out the number of DIFAT sectors (cNewFat) and FAT sectors (ThisAlpha) and
			// stores them in the header.
			SomeMethod(Prepares1, SeeOther, cSec, out cNewFat, out ThisAlpha);
			
			
			TimeoutTimer.Seek(Unaligned , SeekOrigin.Begin);		//May have imported extra directories, always update.
			Gen2ItemsCount.AssertJArray(TimeoutTimer);

			IsCapped(TimeoutTimer, SeeOther);
			// The header is written first with the counts from SomeMethod, then the DIFAT, and the
			// returned index is where the FAT sectors start.
			long NextWrite=OpenUndoGroup(TimeoutTimer, SeeOther, Prepares1, cSec, cNewFat, ThisAlpha);
			
			GetSaturation(TimeoutTimer, SeeOther, Prepares1, cSec, cNewFat, ThisAlpha, NextWrite);
		}

		/// <returns>NextWrite</returns>
		private static long OpenUndoGroup(Stream SpaFacial, OptionOrigin IsResuming, CObjectId Valuefff, long SignUpCommand, long SpaRoom1, long IsNotId)
		{
			// 0x1B4 bytes hold 109 four-byte entries: the header's share of the FAT sector list.
			byte[] fh = new byte[0x01B4];

			// Sector layout: the existing entries, then the selected stream's sectors
			// (ParseBarrier passes cSec, one less than their count; CheckOut passes -1 so the sum
			// is just Count), then the DIFAT sectors, then the FAT sectors.
			long NextSec = Valuefff.Count + 1 /* for the header*/ + SignUpCommand;
			long NextWrite = NextSec + SpaRoom1;

			//First DIFat entries are in header
			int HeaderDifats = 0;
			// Up to 109 FAT sector numbers go in the header and the rest go in DIFAT sectors: with
			// 120 FAT sectors, 109 go in the header and 11 go elsewhere. Unused header slots are
			// filled with 0xFF bytes.
			if (IsNotId <= 109)
				HeaderDifats = (int)IsNotId;
			else
				HeaderDifats = 109;

			for (int i = 0; i < HeaderDifats; i++)
			{
				FlexCel.Core.ChildDto.AddAfterSelf(fh, i << 2, NextWrite + i);
			}

			for (int k = HeaderDifats << 2; k < fh.Length; k++)
			{
				fh[k] = 0xff;
			}

			Sh.Write(SpaFacial, fh, 0, fh.Length);

			//Remaining DIFat sectors in file.
			byte[] SupportsBlocking = new byte[IsResuming.DataGrid];
			SpaFacial.Seek(IsResuming.TestInstance(NextSec), SeekOrigin.Begin);
			// When the seek lands past the end, the stream is extended so the gap exists before
			// the DIFAT sectors are written.
			if (SpaFacial.Position > SpaFacial.Length)
				SpaFacial.SetLength(SpaFacial.Position);

			// Each DIFAT sector holds DataGrid/4 - 1 entries, because its last 4 bytes link to the
			// next DIFAT sector, or hold UInt32.MaxValue in the last one.
			long DifatsPerSector = IsResuming.DataGrid / 4 - 1;
			for (int i = 0; i < SpaRoom1; i++)
			{
				int Correct = (int)IsResuming.DataGrid - 4;
				// The last DIFAT sector holds only the remainder: with 127 per sector and 300 FAT
				// sectors, 191 go beyond the header, so the first sector holds 127 and the last
				// holds (190 % 127) + 1 = 64.
				if (i == SpaRoom1 - 1)
					Correct = (int)(((IsNotId - 109 - 1) % DifatsPerSector + 1) * 4);

				for (int j = 0; j < Correct; j+=4)
				{
					FlexCel.Core.ChildDto.AddAfterSelf(SupportsBlocking, j, NextWrite + j / 4 + 109 + i * DifatsPerSector);
				}

				// Slots not used in the last DIFAT sector are set to UInt32.MaxValue.
				for (int j = Correct; j < IsResuming.DataGrid - 4; j+=4)
				{
					FlexCel.Core.ChildDto.AddAfterSelf(SupportsBlocking, j, UInt32.MaxValue);
				}

				if (i == SpaRoom1 - 1)
					FlexCel.Core.ChildDto.AddAfterSelf(SupportsBlocking, (int)IsResuming.DataGrid - 4, UInt32.MaxValue);
				else
					FlexCel.Core.ChildDto.AddAfterSelf(SupportsBlocking, (int)IsResuming.DataGrid - 4, NextSec + 1 + i);

				Sh.Write(SpaFacial, SupportsBlocking, 0, SupportsBlocking.Length);
			}
			return NextWrite;
		}

		private static void IsCapped(Stream ExceptionType, OptionOrigin IsEmptyElement)
		{
			// The header goes at MockModule1, the base offset that TestFind sets to the start of
			// the output.
			ExceptionType.Seek(IsEmptyElement.MockModule1, SeekOrigin.Begin);
			IsEmptyElement.GetDbPathHash(ExceptionType);
		}

		private static void GetSaturation(Stream IsConstructor, OptionOrigin OldReference, CObjectId IsInValidState, long RoutePattern, long Append, long OpenFailed, long IsUnmanaged)
		{
			// Writes the FAT in the same order as the sector layout: the existing entries, then
			// the selected stream's chain (nothing when RoutePattern is -1), a uint.MaxValue - 3
			// entry per DIFAT sector and a uint.MaxValue - 2 entry per FAT sector.
			for (long i = 0; i < IsInValidState.Count; i++)
			{
				Sh.Write32(IsConstructor, IsInValidState[(int) i]);
			}

			for (long i = 0; i < RoutePattern; i++)
			{
				Sh.Write32(IsConstructor, (uint)(IsInValidState.Count + i + 1));
			}
			if (RoutePattern >= 0) Sh.Write32(IsConstructor, uint.MaxValue - 1);

			for (long i = 0; i < Append; i++)
			{
				Sh.Write32(IsConstructor, uint.MaxValue - 3);
			}

			for (long i = 0; i < OpenFailed ; i++)
			{
				Sh.Write32(IsConstructor, uint.MaxValue - 2);
			}

			// Pads the last FAT sector with 0xFF, starting after the bytes already used: 200
			// entries take 800 bytes, 800 % 512 = 288, so 224 padding bytes follow.
			for (long i = (((IsUnmanaged + OpenFailed) * 4) % OldReference.DataGrid); i < OldReference.DataGrid; i++)
			{
				Sh.WriteByte(IsConstructor, 0xff);
			}
		}


		private static void SomeMethod(CObjectId WriterList, OptionOrigin MediaType, long SecretKey, out long Decimal2, out long Artist)
		{
			// Repeats until the counts settle, because the FAT must also have entries for its own
			// sectors and for the DIFAT sectors. Shifting by EnumProperties() turns an entry count
			// into FAT sectors, rounded up. With a shift of 7 and 300 sectors, ((300 + 3 - 1) >>
			// 7) + 1 = 3 is stable, and 3 is at most 109, so no DIFAT sectors are needed.
			long lastTot = 0;
			Decimal2 = 0;
			Artist = 0;

			do
			{
				long TotalSec = WriterList.Count /* fat*/ + 1 /* for the header*/ + SecretKey + Decimal2;
				long LargerHeader = ((TotalSec - 1) >> WriterList.EnumProperties()) + 1;

				long cOverflows = 0;
				do //there might be more difats than what we considered
				{
					cOverflows = LargerHeader;
					LargerHeader = ((TotalSec + LargerHeader - 1) >> WriterList.EnumProperties()) + 1;
				} while (LargerHeader != cOverflows);

				Artist = ((TotalSec + LargerHeader - 1) >> WriterList.EnumProperties())  /* FAT with new DIFat */ + 1 /* for the header*/;

				lastTot = Decimal2;
				//Now, save space for the new difats
				if (Artist > 109)
					Decimal2 = (Artist - 109 - 1) / (MediaType.DataGrid / 4 - 1) + 1; //each difat sector holds one entry less than a full sector
			} while (lastTot != Decimal2);

			MediaType.Sparkplugs = (uint)Artist;
			MediaType.SessionHandle = (uint)Decimal2;

			// The first DIFAT sector follows the existing entries and the stream sectors, matching
			// NextSec in OpenUndoGroup.
			if (Decimal2 > 0)
				MediaType.Confidence = (uint)(WriterList.Count + 1 + SecretKey);
			else
				MediaType.Confidence = uint.MaxValue - 1;

		}

        internal void CheckOut(string SkipReason, Stream DefaultCreator)
		{
			// Writes the storage or stream at path SkipReason, with its child subtree but not its
			// siblings, to DefaultCreator as a new file. Large streams are copied sector by
			// sector; small ones are gathered into a memory stream that becomes the new root's
			// data. The short-sector table and directory sectors are counted before SomeMethod
			// sizes the FAT, and are written afterwards. A path that is not found returns without
			// writing anything.
			if (NotModified304) throw new ObjectDisposedException(ActiveRoute);

			//Always work with a copy of the header as it might not need the position indicator to be modified.
			CObjectId stNewFat = CObjectId.GetBlendOps(SeeOther, null);
			OpenListDialog seNewMiniFat = OpenListDialog.AllChars1(SeeOther, null, null);

			long StreamStart = DefaultCreator.Position;

			byte[] Part = new byte[SeeOther.DataGrid];

			// After this call no stream is selected.
			Gen2ItemsCount = null;
            MockDbCommand RootDir;
            SingletonCache EstimatedService = CheckStream(SkipReason, out RootDir);
            if (EstimatedService == null) return;

			DefaultCreator.Seek(SeeOther.RaiseChanged(0, StreamStart), SeekOrigin.Begin);
            // The new root entry starts as a copy of the original root's raw record.
            DemandLevel ROOT = new DemandLevel(NominalType.RequestMock);

			using (MemoryStream OldMiniStream = new MemoryStream())
			{
				CutToSecond(EstimatedService, RootDir, DefaultCreator, stNewFat, Part, OldMiniStream, seNewMiniFat, true);
				BuildTypes(DefaultCreator, OldMiniStream, stNewFat, seNewMiniFat, ROOT);
			}

			long LastSector = 0;
			// These only count sectors: the short-sector table and the directory are added to
			// LastSector so SomeMethod sizes the FAT for them.
			ReverseRule(SeeOther, stNewFat, seNewMiniFat, ref LastSector);
			ReplaceImpl(EstimatedService, RootDir, SeeOther, stNewFat, ref LastSector);

			long cSec;
			long cNewFat;
			long ThisAlpha;

			SomeMethod(stNewFat, SeeOther, LastSector, out cNewFat, out ThisAlpha);
			LoadMenu(DefaultCreator, SeeOther, stNewFat, seNewMiniFat);	

			GetJsonPath(DefaultCreator, EstimatedService, RootDir, SeeOther, stNewFat, ROOT);
			// The DIFAT blocks are written starting at stNewFat.Count, as OpenUndoGroup places them.
			if (cNewFat > 0) SeeOther.Confidence = (uint)stNewFat.Count;

			IsCapped(DefaultCreator, SeeOther);
			// stNewFat already holds entries for every sector written, so -1 cancels
			// OpenUndoGroup's extra term and makes GetSaturation write no extra chain.
			cSec = -1;
			long NextWrite = OpenUndoGroup(DefaultCreator, SeeOther, stNewFat, cSec, cNewFat, ThisAlpha);
			GetSaturation(DefaultCreator, SeeOther, stNewFat, cSec, cNewFat, ThisAlpha, NextWrite);
		}

		private void ReverseRule(OptionOrigin BindingParser, CObjectId OuterSelector, OpenListDialog SelectLambda, ref long EventHubName)
		{
			// One table sector per DataGrid bytes of four-byte entries, with at least one: 200
			// entries take 800 bytes, giving 1 + 799/512 = 2, and 0 entries gives 1 because -1/512
			// is 0 in integer division.
			long ShortStreamSize = SelectLambda.Count * 4;
			long FATSectorsNeeded = 1 + ((ShortStreamSize - 1) / BindingParser.DataGrid);

			EventHubName += FATSectorsNeeded;
		}

		private void ReplaceImpl(SingletonCache SchemaProvider, MockDbCommand GivenName, OptionOrigin ShowEmailIndex, CObjectId AggregateType, ref long HoistedReturn)
		{
			// A dry run of TestBAsA with no stream counts the subtree entries, starting from 1 for
			// the new root, and turns the count into directory sectors rounded up. The renumbering
			// it writes into the records is repeated identically by GetJsonPath.
			long Blocksysize = ShowEmailIndex.DataGrid / 128;
			int RootDirCount = 1;
			int CurrIndent = SchemaProvider.SYMBOLS.CurrentIndent;
			TestBAsA(null, CurrIndent, GivenName, ref RootDirCount);
			long Range = 1 + (RootDirCount - 1) / Blocksysize;
			HoistedReturn += Range;
		}

		private void GetJsonPath(Stream IsBuiltIn, SingletonCache SecondOne, MockDbCommand CanTimeout, OptionOrigin CreateDirs, CObjectId DesiredWidth, DemandLevel ColorReference)
		{
			// Writes the new directory: the root record first as a placeholder, then the subtree
			// renumbered in the order TestBAsA writes it. It pads with blank 128-byte records to a
			// whole sector and adds the directory's FAT chain, then rewrites the root with its
			// child set to RootDirCount - 1, the last entry written, which is the top of the
			// subtree. For example, 5 entries at 4 per sector need 3 blank records and 2 sectors.
			int CurrID = SecondOne.SYMBOLS.CurrentIndent;
			SecondOne.SYMBOLS.CurrentIndent = -1;
			long StreamStart = IsBuiltIn.Position;
			ColorReference.AssertJArray(IsBuiltIn);
			int RootDirCount = 1;
			CreateDirs.Member1 = (uint) DesiredWidth.Count;
			TestBAsA(IsBuiltIn, CurrID, CanTimeout, ref RootDirCount);
			long Blocksysize = CreateDirs.DataGrid / 128;
			long Range = 1 + (RootDirCount - 1) / Blocksysize;
            long Mutable = RootDirCount % Blocksysize;
			if (Mutable > 0)
			{
                long Need = Blocksysize - Mutable;
				byte[] Buf = new byte[128];
				for (long i = 0; i < Need; i++)
				{
					IsBuiltIn.Write(Buf, 0, Buf.Length);
				}
			}
			DefineDocument(DesiredWidth, Range);

			IsBuiltIn.Position = StreamStart;
			ColorReference.CurrentIndent = RootDirCount - 1;
			ColorReference.AssertJArray(IsBuiltIn);
			IsBuiltIn.Seek(0, SeekOrigin.End);
			CreateDirs.GroupByAlias = 0;
		}

        private void TestBAsA(Stream AccessorSecond, int ImageFormats, MockDbCommand NotAString, ref int LineContent)
        {
            // Post-order walk over child, left and right links: each entry is numbered after its
            // links, so once a link returns, LineContent - 1 is that link's new index and is
            // stored in the record. Entries are written in this order when a stream is given; with
            // null they are only renumbered.
            SingletonCache Cur = NotAString[ImageFormats];
		   int Fdr = Cur.FoldDataRaw;
		   if (Fdr >= 0)
		   {
			   TestBAsA(AccessorSecond, Fdr, NotAString, ref LineContent);
                Cur.SYMBOLS.CurrentIndent = LineContent - 1;
		   }

		   int Pre = Cur.Preprompting;
		   if (Pre >= 0)
		   {
			   TestBAsA(AccessorSecond, Pre, NotAString, ref LineContent);
			   Cur.SYMBOLS.TopBlock = LineContent - 1;
		   }

		   int The = Cur.TheHeaders;
		   if (The >= 0)
		   {
			   TestBAsA(AccessorSecond, The, NotAString, ref LineContent);
			   Cur.SYMBOLS.InstructFile = LineContent - 1;
		   }
		
		   if (AccessorSecond != null) Cur.SYMBOLS.AssertJArray(AccessorSecond);
		   LineContent++;
        }

		private void LoadMenu(Stream MacKey, OptionOrigin IsAmbiguous, CObjectId CursorID, OpenListDialog Somethings)
		{
			// Writes the short-sector table at the current position and records its first sector.
			// It pads with 0xFF to a whole sector, and an empty table still takes one full sector,
			// matching Probability and the count in ReverseRule.
			IsAmbiguous.MaximumSize = (uint) CursorID.Count;
			long ShortStreamSize = Somethings.Count * 4;
			for (int i = 0; i < Somethings.Count; i++)
			{
				Sh.Write32(MacKey, Somethings[i]);
			}

			byte[] fb = new byte[] { 0xff };
			long CorrectSize = ShortStreamSize % IsAmbiguous.DataGrid;
			if (CorrectSize > 0 || ShortStreamSize == 0)
			{
				long Need = IsAmbiguous.DataGrid - CorrectSize;
				for (int i = 0; i < Need; i++)
				{
					Sh.Write(MacKey, fb, 0, fb.Length);
				}
			}

			IsAmbiguous.Probability = (uint)(1 + (ShortStreamSize - 1) / IsAmbiguous.DataGrid);

			long MiniFATSectorsNeeded = 1 + ((ShortStreamSize - 1) / IsAmbiguous.DataGrid);
			DefineDocument(CursorID, MiniFATSectorsNeeded);
		}

        private void BuildTypes(Stream Servers, MemoryStream WebRootUrl, CObjectId HasFixedSize, OpenListDialog AdapterType, DemandLevel ForeachToken)
		{
			// With no short-sector data the root gets an empty chain and size 0, and no sectors
			// are added.
			if (WebRootUrl.Length == 0)
			{
				ForeachToken.OnMissing = uint.MaxValue - 1;
				ForeachToken.LastYYValue = 0;
				return;
			}

			// The short-sector data is written as the root's chain starting at the current table
			// count. Padding follows the number of short sectors: with 8 per sector and 13 short
			// sectors, 3 blank short sectors are added and the chain covers 1 + 12/8 = 2 sectors.
			ForeachToken.OnMissing = HasFixedSize.Count;
			ForeachToken.LastYYValue = WebRootUrl.Length;
			WebRootUrl.WriteTo(Servers);

			long ByteLength = (1 << (SeeOther.NewlineChars - SeeOther.GitCommitId)); //bits in one short sector.
            long Mutable = AdapterType.Count % ByteLength;
			if (Mutable > 0)
			{
				byte[] temp = new byte[(ByteLength - Mutable) * (1 << SeeOther.GitCommitId)]; 

				Sh.Write(Servers, temp, 0, temp.Length);
			}

			long MiniFATSectorsNeeded = 1 + ((AdapterType.Count - 1) / ByteLength);
			DefineDocument(HasFixedSize, MiniFATSectorsNeeded);
		}

		private static void DefineDocument(CObjectId QuitMenuItem, long Pooled)
		{
			// Adds a chain of consecutive entries, assuming the sectors were written contiguously
			// from the current count: Count 10 and Pooled 3 give 10→11, 11→12, 12→end. Pooled 1 or
			// less adds a single end entry.
			for (long i = 0; i < Pooled - 1; i++)
			{
				QuitMenuItem.Add((uint)QuitMenuItem.Count + 1);
			}
			QuitMenuItem.Add(uint.MaxValue - 1);
		}

		/// <summary>
		/// Writes all streams to second.
		/// </summary>
        private void CutToSecond(SingletonCache SendCallbacks, MockDbCommand TrueExpression, Stream CreatedType, CObjectId AsInt32, byte[] LBracketToken, MemoryStream EqualsKeyword, OpenListDialog DialogName, bool LoggingRules)
		{
            // Pre-order walk: each visited record gets ReadNativeType with MethodGroup, and stream
            // entries have their data copied. Siblings are skipped only for the starting entry
            // (LoggingRules true), so only its subtree is taken.
            if (SendCallbacks == null) return;

            DemandLevel.ReadNativeType(SendCallbacks.SYMBOLS.RequestMock, 0, AadGroupMember.MethodGroup);
			if (SendCallbacks.InlinePhi == ManyRegSym2.InvalidFlags)
                GetLambda(SendCallbacks.SYMBOLS, CreatedType, AsInt32, LBracketToken, EqualsKeyword, DialogName);

		    if (!LoggingRules)
		    {
			    int Pre = SendCallbacks.Preprompting;
			    if (Pre >= 0)
                    CutToSecond(TrueExpression[Pre], TrueExpression, CreatedType, AsInt32, LBracketToken, EqualsKeyword, DialogName, false);
		        int The = SendCallbacks.TheHeaders;
			    if (The >= 0)
                    CutToSecond(TrueExpression[The], TrueExpression, CreatedType, AsInt32, LBracketToken, EqualsKeyword, DialogName, false);
		    }

            int Fdr = SendCallbacks.FoldDataRaw;
			if (Fdr >= 0)
                CutToSecond(TrueExpression[Fdr], TrueExpression, CreatedType, AsInt32, LBracketToken, EqualsKeyword, DialogName, false);
		}

        private void GetLambda(DemandLevel IsOver9000, Stream Yesterday, CObjectId Include, byte[] RegularExit, MemoryStream BodyOnly, OpenListDialog Customer)
		{
            // Streams below ToAppend are copied into the new short-sector data instead of into
            // normal sectors.
            if (IsOver9000.LastYYValue < SeeOther.ToAppend)
			{
                AddExpression(IsOver9000, BodyOnly, Customer);
				return;
			}

            // Copies the chain sector by sector until the size is reached, giving the entry a new
            // start at the current table count and linking each copied sector to the next index.
            long NextReceiver = IsOver9000.OnMissing;
            long Bytesequals = IsOver9000.LastYYValue;
	
			long NumBytes = 0;
            if (NextReceiver != UInt32.MaxValue - 1)
                IsOver9000.OnMissing = Include.Count;
			while (NextReceiver != UInt32.MaxValue - 1 && NumBytes < Bytesequals)
			{
				TimeoutTimer.Seek(SeeOther.TestInstance(NextReceiver), SeekOrigin.Begin);
				Sh.Read(TimeoutTimer, RegularExit, 0, RegularExit.Length);
				Sh.Write(Yesterday, RegularExit, 0, RegularExit.Length);
				NextReceiver = Prepares1.Compatible(NextReceiver);

				NumBytes += SeeOther.DataGrid;

				if (NextReceiver != UInt32.MaxValue - 1 && NumBytes < Bytesequals)
					Include.Add((uint) Include.Count + 1);
				else
					Include.Add(UInt32.MaxValue - 1);
			}
		}

        private void AddExpression(DemandLevel ConstructorMap, MemoryStream OnceProperties, OpenListDialog TryEnd)
        {
            // Copies each short sector of the entry through the root's chain in NominalType, which
            // the constructor sets, appending them in order to the new short-sector data. Each
            // gets a new table entry linking to the next one, and the last gets the end marker.
            byte[] Original = new byte[SeeOther.Information];
            long DataGridsByChar = (1 << (SeeOther.NewlineChars - SeeOther.GitCommitId)); //bits in one short sector.

            long Next = ConstructorMap.OnMissing;
            if (Next != UInt32.MaxValue - 1)
                ConstructorMap.OnMissing = TryEnd.Count;			//Since we know how many data sectors we will need, we can calculate the start index of mini sectors.

            while (Next != UInt32.MaxValue - 1)
            {
                long SecId = Next >> (SeeOther.NewlineChars - SeeOther.GitCommitId);
                long SpaRoom = Prepares1.Mapping(NominalType.OnMissing, SecId);

                long OffsetPerItem = (Next % DataGridsByChar) << SeeOther.GitCommitId;

                TimeoutTimer.Seek(SeeOther.TestInstance(SpaRoom) + OffsetPerItem, SeekOrigin.Begin);
                Sh.Read(TimeoutTimer, Original, 0, Original.Length, true);
                Sh.Write(OnceProperties, Original, 0, Original.Length);
                Next = BlockComment.RemovePair(Next);

                if (Next != UInt32.MaxValue - 1)
                {
                    TryEnd.Add((uint) TryEnd.Count + 1);
                }
                else
                {
                    TryEnd.Add(UInt32.MaxValue - 1);
                }
            }
        }
		#endregion
	}
	#endregion
}
