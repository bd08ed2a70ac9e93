/*
 * Presents one named stream inside a block-structured container file as if it were a plain stream,
 * and can copy the container into a new stream so that stream can be rewritten. The constructor
 * reads the header through TraceLog, then loads the TrueBlock and ExceptionType chain tables and
 * the entry at index 0; when the header reports TextSource it stops after restoring the stream
 * position. Directory entries are 128-byte records whose left, right and child links form a tree,
 * and most recursive walks over it pass a HashSet through MarkNode to report repeated or
 * out-of-range ids. Reading needs FlattenImage first to select a stream. Writing needs
 * DrawEllipse, which copies every other stream to the target and switches to write mode, and
 * Dispose, which pads the stream and writes the directory entry, header and chain tables; Evaluate
 * instead builds a new container from a single path.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using FlexCel.Core;
using System.IO;
using System.Linq;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// This stream can read and write data in such a way it looks like a single stream.
	/// </summary>
	/// <remarks>The contents are internally stored using a OLE compound file or in a single file, depending on
	/// the <see href="T_FlexCel_Core_TFileFormats" >file format</see> used</remarks>
	internal class NodeEndPoints : IDisposable, ProductsModule
	{
		#region privates
		/// <summary>
		/// Container being read; DrawEllipse replaces it with the target stream, so later reads,
		/// writes and WriteBinary all work on the target.
		/// </summary>
		private Stream ValueOption = null;
		/// <summary>
		/// Absolute position in the target where DrawEllipse copied the selected stream's directory
		/// entry; -1 until then. BlockCreate seeks here to rewrite that entry with its final start
		/// and size.
		/// </summary>
		private long IsManual = -1;

		/// <summary>
		/// Object name given to every ObjectDisposedException thrown once CatchBlocks is set.
		/// </summary>
		readonly string BeforeOnMouse = "TOle2File";

		/// <summary>
		/// Set when the header reports TextSource; the constructor then returns before loading
		/// chain tables, the root entry or the formatter, and _create stays null.
		/// </summary>
		internal bool LetKeywordRole = false;
		/// <summary>
		/// False while reading. DrawEllipse sets it; read-side members then report ErrInvalidStream
		/// and write-side members start accepting data.
		/// </summary>
		private bool WriteMode = false;
		/// <summary>
		/// Chain table over whole blocks, followed one step with IsBackspaceEol or several steps
		/// with DeleteDatabase. DrawEllipse swaps in the renumbered table built for the target.
		/// </summary>
		private RequestOnly TrueBlock = null;
		private TraceLog FieldDef = null;
		/// <summary>
		/// Chain table over the smaller units, used only for streams shorter than
		/// FieldDef.RightThumb.
		/// </summary>
		private DenialReason ExceptionType = null;
		/// <summary>
		/// Reads and writes blocks of ValueOption; rebuilt whenever ValueOption changes so it never
		/// points at the old stream.
		/// </summary>
		private ValueFormatter RequestID;
		/// <summary>
		/// Entry 0 as read by the constructor; its Religion is where the chain holding the small
		/// units begins, so small-stream reads and copies go through it.
		/// </summary>
		private UnixUtils CharBuffer;
		/// <summary>
		/// Entry of the selected stream; null until FlattenImage or DrawEllipse finds one, and most
		/// read and write members do nothing while it is null.
		/// </summary>
		private UnixUtils TypeTable = null;
		/// <summary>
		/// When its FILECHKSMS is set, the write members pass bytes through it before writing, with
		/// the stream position and Validator as extra inputs.
		/// </summary>
		private readonly AcmeRequest _create;
		#endregion

		#region constructors
		/// <summary>
		/// Same as the two-argument constructor with Fragment false.
		/// </summary>
		internal NodeEndPoints(Stream s)
			: this(s, false)
		{
		}

		/// <summary>
		/// Disposed flag; set only after BlockCreate returns, so a Dispose that failed in
		/// BlockCreate can be repeated.
		/// </summary>
		private bool CatchBlocks = false;

		/// <summary>
		/// Read position inside the selected stream, counted from its first byte; FlattenImage
		/// resets it to 0 and GetObject advances it.
		/// </summary>
		long FontSelector = 0;

		internal NodeEndPoints(Stream s, bool Fragment)
		{
			ValueOption = s;

			// Kept so the TextSource case can hand the stream back at the position the caller left
			// it, whatever TraceLog read.
			long bofPos = s.Position;

			FieldDef = new TraceLog(ValueOption, Fragment);
			if (FieldDef.TextSource)
			{
				LetKeywordRole = true;
				ValueOption.Position = bofPos;
				return;
			}

			// The order matters: ExceptionType is built from TrueBlock, and CombinedAsset and
			// ValueFormatter both need the header already parsed.
			TrueBlock = RequestOnly.AcceptHostKey(FieldDef, ValueOption);
			ExceptionType = DenialReason.TestMerge(FieldDef, ValueOption, TrueBlock);
			CharBuffer = CombinedAsset();
			RequestID = new ValueFormatter(FieldDef, ValueOption);
			_create = new AcmeRequest(null);
		}

		#endregion

		#region Meta
		public void Dispose()
		{
			// Standard dispose pattern; the finalizer call is suppressed because the work is
			// already done.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// BlockCreate only writes when WriteMode is set, so disposing a reader just marks the
			// object disposed.
			if (disposing && !CatchBlocks)
			{
				BlockCreate();
				CatchBlocks = true;
			}
		}
		#endregion

		#region Props
		/// <summary>
		/// Null when the constructor stopped early for a TextSource header.
		/// </summary>
		public AcmeRequest MaximumSize => _create;

		#endregion

		#region Methods
		/// <summary>
		/// Returns a BBD for a particular SBAT, starting from the root BBD.
		/// </summary>
		internal UnixUtils BindAggregate(string SearchValue)
		{
			// Scans every directory block in chain order from FieldDef.RoutePattern and returns a
			// copy of the first 128-byte entry whose name matches SearchValue, ignoring case, or
			// null when the chain ends. The scan is flat, so it finds the first entry with that
			// name in storage order, whichever storage holds it.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			// One block of entries; a block of PrintDupVar bytes holds PrintDupVar / 128 entries,
			// e.g. 4 entries for 512 bytes.
			byte[] bytes = new byte[FieldDef.PrintDupVar];
			long BbdPos = FieldDef.RoutePattern;
			while (BbdPos != NodeSearch.EndNodeEndPoints)
			{
				ValueOption.Seek(FieldDef.TestFalseTrue(BbdPos), SeekOrigin.Begin);
				NotHandled.SetOrder(ValueOption, bytes, 0, bytes.Length, false);

				for (int i = 0; i < FieldDef.PrintDupVar; i += 128)
				{
					if (string.Equals(UnixUtils.DoSerialize(bytes, i), SearchValue, StringComparison.OrdinalIgnoreCase))
					{
						byte[] rootProps = new byte[128];
						// Copied so the returned entry does not share the buffer that the next
						// block read overwrites.
						System.Array.Copy(bytes, i, rootProps, 0, rootProps.Length);
						return new UnixUtils(rootProps);
					}
				}
				BbdPos = TrueBlock.IsBackspaceEol(BbdPos);
			}

			return null;
		}

		/// <summary>
		/// Returns a BBD entry for a particular SBAT, starting from the root BBD.
		/// It checks the whole path of the stream.
		/// </summary>
		/// <param name="SubStream">SubStream path that contains the SBAT entry.</param>
		internal UnixUtils DoPurge(string SubStream)
		{
			// Resolves the full path and returns the copy of the leaf's raw entry, or null when
			// any component is missing.
			ThreadSafeList nodes;
			OtherDto Leaf = BindAll(SubStream, out nodes);
			if (Leaf == null) return null;
			return Leaf.VimBufferImpl;
		}

		/// <summary>
		/// Returns the node for a particular SBAT, starting from the root BBD.
		/// It checks the whole path of the stream.
		/// </summary>
		/// <param name="innerText">SubStream path that contains the SBAT entry.</param>
		/// <param name="PluginsPath">Nodes on the path found.</param>
		internal OtherDto BindAll(string innerText, out ThreadSafeList PluginsPath)
		{
			// PluginsPath is cleared first so callers get null, not a stale list, when the name is
			// empty.
			PluginsPath = null;
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);
			if (innerText.Length < 1) return null;

			//Look for the name in the tree
			PluginsPath = VisitRuleSet(true);
			// The path starts with a separator and uses '\0' between names; "\0A\0B" gives
			// ["A","B"], and "A" is matched against entry 0 and its siblings.
			string[] path = innerText.Substring(1).Split('\0');
			return SetCallCache(PluginsPath, PluginsPath[0], path, 0);
		}

		private OtherDto SetCallCache(ThreadSafeList Privacy, OtherDto ReadTimeout, string[] CreatingStream, int AppGuid)
		{
			return SetCallCache(Privacy, ReadTimeout, CreatingStream, AppGuid, new HashSet<int>());
		}

		/// <summary>
		/// Matches CreatingStream[AppGuid] against ReadTimeout; on a match it returns the entry at
		/// the last component or descends into EnvVarKey for the next one, otherwise it searches
		/// the Button2 subtree and then the Waiters subtree at the same depth. Siblings are
		/// searched in full rather than by name order. Each step goes through MarkNode, so a link
		/// cycle or an id past the list is reported instead of recursing forever.
		/// </summary>
		private OtherDto SetCallCache(ThreadSafeList Privacy, OtherDto ReadTimeout, string[] CreatingStream, int AppGuid, HashSet<int> Visited)
		{
			// A search that ran out of components without returning has no match.
			if (AppGuid >= CreatingStream.Length) return null;

			if (string.Equals(ReadTimeout.DefinesEnv, CreatingStream[AppGuid], StringComparison.OrdinalIgnoreCase))
			{
				if (AppGuid == CreatingStream.Length - 1) return ReadTimeout;
				// A name that matches before the last component but has no child cannot continue
				// the path.
				if (ReadTimeout.EnvVarKey < 0) return null;

				MarkNode(Privacy, ReadTimeout.EnvVarKey, Visited);
				return SetCallCache(Privacy, Privacy[ReadTimeout.EnvVarKey], CreatingStream, AppGuid + 1, Visited);
			}

			if (ReadTimeout.Button2 >= 0)
			{
				MarkNode(Privacy, ReadTimeout.Button2, Visited);
				OtherDto Leaf = SetCallCache(Privacy, Privacy[ReadTimeout.Button2], CreatingStream, AppGuid, Visited);
				if (Leaf != null) return Leaf;
			}

			if (ReadTimeout.Waiters >= 0)
			{
				MarkNode(Privacy, ReadTimeout.Waiters, Visited);
				OtherDto Leaf = SetCallCache(Privacy, Privacy[ReadTimeout.Waiters], CreatingStream, AppGuid, Visited);
				if (Leaf != null) return Leaf;
			}

			return null;
		}

		private static void MarkNode(ThreadSafeList Nodes, int Id, HashSet<int> Visited)
		{
			// Add both tests and records the visit, so one call catches repeats and out-of-range
			// ids; negative ids are checked by the callers.
			if (Id >= Nodes.Count || !Visited.Add(Id)) RESTCommand.GetSubSystem(XlsErr.ErrExcelInvalid);
		}



		private void EndGetMessages(ThreadSafeList SecretColumn, List<string> SelectKeyword, int Renderer, string ScrollMode)
		{
			EndGetMessages(SecretColumn, SelectKeyword, Renderer, ScrollMode, new HashSet<int>());
		}

		/// <summary>
		/// Collects the full path of every entry whose Preferred32Bit is OverlayOp, in the same
		/// "\0name\0name" form that BindAll accepts. Siblings share the prefix; the child link
		/// extends it with this entry's name. Example: entry 0 named R with child S of that type
		/// gives "\0R\0S".
		/// </summary>
		private void EndGetMessages(ThreadSafeList SecretColumn, List<string> SelectKeyword, int Renderer, string ScrollMode, HashSet<int> Visited)
		{
			// Bad or repeated links are skipped silently here, unlike the MarkNode walks, so a
			// damaged tree still yields a partial list.
			if (Renderer >= SecretColumn.Count || Renderer < 0) return;
			if (!Visited.Add(Renderer)) return;
			OtherDto c = SecretColumn[Renderer];
			if (c.Preferred32Bit == DebuggerPopup.OverlayOp) SelectKeyword.Add(ScrollMode + "\0" + c.DefinesEnv);
			if (c.Button2 >= 0) EndGetMessages(SecretColumn, SelectKeyword, c.Button2, ScrollMode, Visited);
			if (c.Waiters >= 0) EndGetMessages(SecretColumn, SelectKeyword, c.Waiters, ScrollMode, Visited);
			if (c.EnvVarKey >= 0) EndGetMessages(SecretColumn, SelectKeyword, c.EnvVarKey, ScrollMode + "\0" + c.DefinesEnv, Visited);
		}

		internal string[] CallFunction()
		{
			List<string> Ret = new List<string>();
			// Raw copies are not needed for names and links, so entries are loaded without them.
			ThreadSafeList Nodes = VisitRuleSet(false);
			EndGetMessages(Nodes, Ret, 0, "");

			return Ret.ToArray();
		}

		internal UnixUtils CombinedAsset()
		{
			// Reads only the first 128 bytes of the first directory block, which is entry 0.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			byte[] rootBytes = new byte[128];
			long BbdPos = FieldDef.RoutePattern;
			ValueOption.Seek(FieldDef.TestFalseTrue(BbdPos), SeekOrigin.Begin); //Pos in the block, in bytes.
			NotHandled.SetOrder(ValueOption, rootBytes, 0, rootBytes.Length, false);

			return new UnixUtils(rootBytes);
		}
		#endregion

		#region Seek
		internal void OnDelete(string TypeExpression)
		{
			// Same as FlattenImage, but a missing stream is always reported instead of returning
			// false.
			FlattenImage(TypeExpression, false);
		}

		internal bool FlattenImage(string FilterStart, bool RotationY)
		{
			// Selects the stream that GetObject reads and resets the position to 0. A name
			// starting with character 0 is taken as a full path through DoPurge; any other name is
			// looked up flat through BindAggregate. A missing name returns false when RotationY is
			// set, otherwise it reports ErrFileIsNotXLS.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			// Selection is only for reading; in write mode TypeTable belongs to DrawEllipse.
			if (WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, FilterStart);

			if (FilterStart.Length > 0 && FilterStart[0] == 0)
				TypeTable = DoPurge(FilterStart);
			else
				TypeTable = BindAggregate(FilterStart);

			if (TypeTable == null)
			{
				if (RotationY) return false;
				RESTCommand.GetSubSystem(XlsErr.ErrFileIsNotXLS);
			}
			FontSelector = 0;
			return true;
		}

		internal long KeyContainer
		{
			get
			{
				// Size of the selected stream, or 0 when none is selected or its entry is not of
				// type OverlayOp, so reads and seeks on a storage entry see an empty stream.
				if (TypeTable == null || TypeTable.DefaultValue != DebuggerPopup.OverlayOp) return 0;
				return TypeTable.CartIdReprompt;
			}
		}

		/// <summary>
		/// Gets or sets the subStream position, the place where next read/write operation will happen. That
		/// is, in the subStream.
		/// </summary>
		public long SomeInt
		{
			//>=0 always. if subStream is not seekable, it will always return 0;
			//Returns absolute position, not related to subStream.
			//Cannot read or write past end of subStream, but we can seek past it. 
			//After a Write past the end of subStream, the subStream size will be automatically set to the new position.
			//After a second Write, we might have to allocate new sectors, and the space in hte middle
			//would remain junk if never written again.
			//Seek past end of subStream is only allowed for writing.
			get
			{
				// In write mode every write adds its length to CartIdReprompt, so the position is
				// the amount written so far.
				if (WriteMode) return TypeTable.CartIdReprompt;
				return FontSelector;
			}
			set
			{
				// The end itself is allowed: a stream of 100 bytes accepts any value from 0 to
				// 100.
				if (WriteMode || value < 0 || value > KeyContainer)
					RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);
				FontSelector = value;
			}
		}

		internal bool DoToken
		{
			get
			{
				if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

				if (WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);
				// True once the position has reached or passed the size, including when nothing is
				// selected and the size is 0.
				return FontSelector >= KeyContainer;
			}
		}

		internal bool LogCustomEvent(int AspectRatio)
		{
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);
			if (WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);
			// Tells whether reading AspectRatio more bytes would reach or pass the end; with size
			// 100 and position 96, a request for 4 returns true.
			return FontSelector + AspectRatio >= KeyContainer;
		}

		#endregion

		#region Read
		public string ClientSample
		{
			get
			{
				// Reports the file name only when the current stream is a FileStream; after
				// DrawEllipse this is the target.
				if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);
				FileStream fs = ValueOption as FileStream;
				if (fs != null) return fs.Name;
				return string.Empty;
			}
		}

		internal void GetObject(byte[] buffer, int count)
		{
			// Reads count bytes from the current position into buffer; ExceptionTest4 passes a
			// null buffer to move forward without keeping the data. Streams shorter than
			// RightThumb are read through ExceptionType in small units, longer ones block by block
			// through TrueBlock.
			if (buffer != null && buffer.Length == 0) return;
			if (TypeTable == null) return;
			if (WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);

			long StreamSize = TypeTable.CartIdReprompt;
			// The message carries the overshoot: size 100, position 98 and count 5 report 3.
			if (FontSelector + count > StreamSize)
				throw new IOException(RESTCommand.WrapAccessor(XlsErr.ErrEofReached, FontSelector + count - StreamSize));

			if (StreamSize < FieldDef.RightThumb)
			{
				// Small units per block; if SwitchProxy were 9 and TimeFormatDay 6, this is 1 << 3
				// = 8 units of 64 bytes.
				long Multiplier = (1L << (FieldDef.SwitchProxy - FieldDef.TimeFormatDay));
				long i = FontSelector >> FieldDef.TimeFormatDay;
				// i is the unit within the stream that holds the position; following ExceptionType
				// from the stream's start gives that unit's number in the container.
				long SteDiv = ExceptionType.UpdateByMask(TypeTable.Religion, i);

				long blockId = SteDiv >> (FieldDef.SwitchProxy - FieldDef.TimeFormatDay);
				// The unit lives inside the chain that starts at the root entry; blockId is its
				// block there, found by walking TrueBlock.
				long blockPos = TrueBlock.DeleteDatabase(CharBuffer.Religion, blockId);

				long curRead = 0;
				long totalRead = 0;
				while (totalRead < count)
				{
					RequestID.FormatType(blockPos);
					// With 8 units of 64 bytes per block, unit 11 starts at (11 % 8) << 6 = 192; a
					// position of 70 adds 70 % 64 = 6, so reading starts at 198 and may go no
					// further than 64 + 192 = 256, the end of that unit.
					long SteDivInBlock = (SteDiv % Multiplier) << FieldDef.TimeFormatDay;
					long stInBlock = (FontSelector % FieldDef.WordWrap) + SteDivInBlock;

					RequestID.CheckBuffer(buffer, totalRead, ref curRead, stInBlock, count - totalRead,
						FieldDef.WordWrap + SteDivInBlock);

					FontSelector += curRead;
					totalRead += curRead;

					// The chain moves on only when more bytes are needed, so a read that ends
					// exactly at the stream's end never follows the last link.
					if (totalRead < count)
					{
						SteDiv = ExceptionType.CopyAELToSEL(SteDiv);
						blockId = SteDiv >> (FieldDef.SwitchProxy - FieldDef.TimeFormatDay);
						blockPos = TrueBlock.DeleteDatabase(CharBuffer.Religion, blockId);
					}
				}
				return;
			}

			// Large streams: the block index inside the stream is the position shifted by the
			// block size, found by walking TrueBlock from the stream's start.
			long SatDiv = FontSelector >> FieldDef.SwitchProxy;
			long blockPosition = TrueBlock.DeleteDatabase(TypeTable.Religion, SatDiv);

			long fragmentCurRead = 0;
			long fragRead = 0;
			while (fragRead < count)
			{
				RequestID.FormatType(blockPosition);
				// Reads from the offset inside the current block up to the block end or up to the
				// bytes still wanted.
				RequestID.CheckBuffer(buffer, fragRead, ref fragmentCurRead, FontSelector % FieldDef.PrintDupVar,
					count - fragRead, FieldDef.PrintDupVar);

				FontSelector += fragmentCurRead;
				if (fragRead < count) //We haven't finished reading.
				{
					fragRead += fragmentCurRead;
					blockPosition = TrueBlock.IsBackspaceEol(blockPosition);
				}
			}
		}
		#endregion

		#region Write

		public void ReadRegex(byte[] buffer, int count)
		{
			// Writes count bytes unchanged at the current position of ValueOption and grows the
			// recorded size; no FILECHKSMS transform is applied, unlike IsExtension.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			// With no stream selected every write member returns without writing.
			if (TypeTable == null) return;
			if (!WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);
			NotHandled.ReadAssembly(ValueOption, buffer, 0, count);
			TypeTable.CartIdReprompt += count;
		}

		public void PrintIntOctHex(byte[] value)
		{
			// Finds where the current position falls within the block in use, using the same
			// arithmetic as GetObject, and sends value there through RequestID.SendAsync and
			// RunUndo. Unlike the other writers it does not check WriteMode.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			if (TypeTable == null) return;

			long Argument;
			if (TypeTable.CartIdReprompt < FieldDef.RightThumb)
			{   //we can only rely on LAD position, following the chain could break, until BAT and BBD are written,

				long Multiplier = (1L << (FieldDef.SwitchProxy - FieldDef.TimeFormatDay));
				long i = FontSelector >> FieldDef.TimeFormatDay;
				long SteDiv = ExceptionType.UpdateByMask(TypeTable.Religion, i);
				// For small streams the offset is the unit's place in its block plus the position
				// within the unit.
				long st = (SteDiv % Multiplier);
				Argument = ((st) << FieldDef.TimeFormatDay) +
					(FontSelector % FieldDef.WordWrap);
			}
			else
				Argument = (FontSelector % FieldDef.PrintDupVar);

			RequestID.SendAsync(Argument, value, value.Length);
			RequestID.RunUndo();
		}

		public void IsExtension(byte[] buffer, int count)
		{
			// The transform receives SomeInt before the write, which is where these bytes will
			// land in the stream.
			if (_create != null && _create.FILECHKSMS != null)
			{
				buffer = _create.FILECHKSMS.DoInitialize(buffer, SomeInt, 0, count, _create.Validator);
			}

			ReadRegex(buffer, count);
		}

		public void TestDate(byte[] buffer, int offset, int count)
		{
			// Raw write of a slice of buffer, without the transform.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			if (TypeTable == null) return;
			if (!WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);

			NotHandled.ReadAssembly(ValueOption, buffer, offset, count);
			TypeTable.CartIdReprompt += count;
		}

		public void MiDarkBlue(ushort MaxStackSize, ushort TypeResolver)
		{
			// Writes the two values little-endian and untransformed, e.g. 0x0809 and 0x0010 become
			// 09 08 10 00, then stores the second as Validator for later transformed writes.
			byte[] buffer = new byte[4];
			buffer[0] = (byte)(MaxStackSize & 0xFF);
			buffer[1] = (byte)((MaxStackSize >> 8) & 0xFF);
			buffer[2] = (byte)(TypeResolver & 0xFF);
			buffer[3] = (byte)((TypeResolver >> 8) & 0xFF);

			ReadRegex(buffer, 4);

			_create.Validator = TypeResolver;
		}

		public void FromStringTest(byte[] AuthorName, int LargeImage, int Flatten)
		{
			// Transformed write of Flatten bytes of AuthorName starting at LargeImage.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			if (TypeTable == null) return;
			if (!WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);

			if (_create != null && _create.FILECHKSMS != null)
			{
				AuthorName = _create.FILECHKSMS.DoInitialize(AuthorName, SomeInt, LargeImage, Flatten, _create.Validator);
			}

			NotHandled.ReadAssembly(ValueOption, AuthorName, LargeImage, Flatten);
			TypeTable.CartIdReprompt += Flatten;
		}

		public void MarkAsChanged(byte value)
		{
			// Transformed write of one byte.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			if (TypeTable == null) return;
			if (!WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);

			if (_create != null && _create.FILECHKSMS != null)
			{
				value = _create.FILECHKSMS.EnqueueTask(value, SomeInt, _create.Validator);
			}

			ValueOption.WriteByte(value);
			TypeTable.CartIdReprompt++;
		}


		public void CommitSingle(ushort value)
		{
			// Transformed write of a 16-bit value, low byte first.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			if (TypeTable == null) return;
			if (!WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);

			if (_create != null && _create.FILECHKSMS != null)
			{
				value = _create.FILECHKSMS.MoveCaretDown1(value, SomeInt, _create.Validator);
			}

			ValueOption.WriteByte((byte)value);
			ValueOption.WriteByte((byte)(value >> 8));
			TypeTable.CartIdReprompt += 2;
		}

		public void AssetRewrite(uint value)
		{
			// Transformed write of a 32-bit value, low byte first: 0x11223344 becomes 44 33 22 11.
			// Here the transform runs before the TypeTable check.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			if (_create != null && _create.FILECHKSMS != null)
			{
				value = _create.FILECHKSMS.AttachDragDrop(value, SomeInt, _create.Validator);
			}

			if (TypeTable == null) return;

			if (!WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);

			ValueOption.WriteByte((byte)value);
			ValueOption.WriteByte((byte)(value >> 8));
			ValueOption.WriteByte((byte)(value >> 16));
			ValueOption.WriteByte((byte)(value >> 24));
			TypeTable.CartIdReprompt += 4;
		}

		public void ShowInternal(int value)
		{
			// Writes the bits of value unchanged as unsigned, so -1 becomes FF FF FF FF.
			AssetRewrite((uint)value);
		}

		public void ReadCache(int value)
		{
			// UrlStatus.SimpleParseAt sees the full int before only its low 16 bits are written.
			UrlStatus.SimpleParseAt(value);
			CommitSingle((ushort)value);
		}

		public void TryRead(int value)
		{
			// UrlStatus.PrintFloat sees the full int before only its low 16 bits are written.
			UrlStatus.PrintFloat(value);
			CommitSingle((ushort)value);
		}

		public void GetLeaseId(int value)
		{
			// UrlStatus.PrintFloat sees the full int before only its low byte is written, through
			// the transform.
			UrlStatus.PrintFloat(value);
			IsExtension(new byte[] { (byte)value }, 1);
		}
		#endregion

		public Stream WriteBinary()
		{
			// Returns whichever stream is current, which is the target after DrawEllipse.
			return ValueOption;
		}

		public void TestNotEmpty()
		{
			// Sets the recorded size to everything from the stream's first block to the end; a
			// first block at 1536 and a length of 4000 give 2464.
			ValueOption.Position = ValueOption.Length; //we expand as necessary.
			TypeTable.CartIdReprompt = ValueOption.Length - FieldDef.TestFalseTrue(TypeTable.Religion);
		}

		internal static bool ExecuteInLock(string ServerVersion, string[] UtcInstance)
		{
			// Ordinal, case-sensitive comparison against each name.
			for (int i = 0; i < UtcInstance.Length; i++)
			{
				if (ServerVersion.Equals(UtcInstance[i])) return true;
			}
			return false;
		}


		/// <summary>
		/// Advances the position in the substream up to the given offset.
		/// </summary>
		/// <param name="RegistrantName">Offset to move to.</param>
		internal void ExceptionTest4(long RegistrantName)
		{
			// Moves forward only: a target behind the current position reports ErrExcelInvalid,
			// and a gap is skipped by reading into a null buffer.
			if (SomeInt > RegistrantName)
				RESTCommand.GetSubSystem(XlsErr.ErrExcelInvalid);

			if (RegistrantName > SomeInt)
				GetObject(null, (int)(RegistrantName - SomeInt));
		}

		/// <summary>
		/// Flags the entry and its subtree as RootUsingScope so CompileImpl can unlink them. At
		/// depth 0 only the child link is followed, since the entry's siblings are not part of what
		/// is removed; deeper down both sibling links are followed as well.
		/// </summary>
		private void ElementSizeOf(int CacheFilename, ThreadSafeList DownloadedPath, int DataType)
		{
			if (CacheFilename >= DownloadedPath.Count) RESTCommand.GetSubSystem(XlsErr.ErrExcelInvalid);
			OtherDto Dto = DownloadedPath[CacheFilename];

			// An entry already flagged ends the walk, which also stops link cycles.
			if (Dto.RootUsingScope) return;
			Dto.RootUsingScope = true;

			if (Dto.EnvVarKey >= 0) ElementSizeOf(Dto.EnvVarKey, DownloadedPath, DataType + 1);

			if (DataType > 0 && Dto.Button2 >= 0) ElementSizeOf(Dto.Button2, DownloadedPath, DataType + 1);
			if (DataType > 0 && Dto.Waiters >= 0) ElementSizeOf(Dto.Waiters, DownloadedPath, DataType + 1);
		}

		private static void CacheFileInfo(ThreadSafeList JobStore, ref int ExpiredMessage)
		{
			// Removes ExpiredMessage from a binary tree whose Button2 and Waiters links act as
			// left and right, and replaces the id with the entry that should take its place: -1
			// for a leaf, or the only child.
			if (JobStore[ExpiredMessage].Button2 < 0 && JobStore[ExpiredMessage].Waiters < 0)
			{
				ExpiredMessage = -1;
				return;
			}

			if (JobStore[ExpiredMessage].Button2 < 0)
			{
				ExpiredMessage = JobStore[ExpiredMessage].Waiters;
				return; //CurrentId is still in the tree.
			}

			if (JobStore[ExpiredMessage].Waiters < 0)
			{
				//There is only one child. Set this child as returned by id
				ExpiredMessage = JobStore[ExpiredMessage].Button2;
				return; //CurrentId is still in the tree.
			}


			//there are two childs.
			//We remove the smallest one in the right subtree, and put it in its place.
			int MinRightId = JobStore[ExpiredMessage].Waiters;
			// With two children the leftmost entry of the right subtree takes the place. Example:
			// entry 5 has left 2 and right 8, and 8 has left 7 with no left child; then 7 gets
			// left 2, 8's left becomes 7's old right, 7's right becomes 8, and 5 becomes 7.
			int OwnerLoop = -1;
			while (JobStore[MinRightId].Button2 >= 0)
			{
				OwnerLoop = MinRightId;
				MinRightId = JobStore[MinRightId].Button2;
			}

			JobStore[MinRightId].Button2 = JobStore[ExpiredMessage].Button2; //set its left child now

			// When the right child itself had no left child it already keeps its own right
			// subtree, so only its left link changes.
			if (OwnerLoop >= 0)
			{
				//We are not in the first right son, we need to reset its Id, because it was removed.
				if (JobStore[MinRightId].Waiters >= 0)
					JobStore[OwnerLoop].Button2 = JobStore[MinRightId].Waiters;
				else
					JobStore[OwnerLoop].Button2 = -1;

				//Now set its right child to the one being removed right child.
				JobStore[MinRightId].Waiters = JobStore[ExpiredMessage].Waiters;
			}

			ExpiredMessage = MinRightId;
		}

		private void CompileImpl(ThreadSafeList MainMenu, ref int IsConfigurable)
		{
			CompileImpl(MainMenu, ref IsConfigurable, new HashSet<int>());
		}

		/// <summary>
		/// The id is passed by reference to the parent's link field, so replacing a flagged entry
		/// rewrites that link in place. Flagged entries are removed repeatedly until a kept entry
		/// or -1 occupies the link; the walk then continues into the kept entry's three links.
		/// </summary>
		private void CompileImpl(ThreadSafeList MainMenu, ref int IsConfigurable, HashSet<int> Visited)
		{
			// The id must be above 0, so entry 0 itself is never removed.
			while (IsConfigurable > 0 && IsConfigurable < MainMenu.Count && MainMenu[IsConfigurable].RootUsingScope)
			{
				MarkNode(MainMenu, IsConfigurable, Visited);
				CacheFileInfo(MainMenu, ref IsConfigurable);
			}
			if (IsConfigurable < 0) return;
			MarkNode(MainMenu, IsConfigurable, Visited);

			if (MainMenu[IsConfigurable].Button2 >= 0) CompileImpl(MainMenu, ref MainMenu[IsConfigurable].Button2, Visited);
			if (MainMenu[IsConfigurable].Waiters >= 0) CompileImpl(MainMenu, ref MainMenu[IsConfigurable].Waiters, Visited);
			if (MainMenu[IsConfigurable].EnvVarKey >= 0) CompileImpl(MainMenu, ref MainMenu[IsConfigurable].EnvVarKey, Visited);
		}

		private ThreadSafeList ExecuteAction(string[] IsoDateLocal, ref bool LogOutput)
		{
			ThreadSafeList Nodes = VisitRuleSet(false);
			// Starts at 1 so entry 0 is never flagged, even when its name is in the list.
			for (int i = 1; i < Nodes.Count; i++)
			{
				if (ExecuteInLock(Nodes[i].DefinesEnv, IsoDateLocal))
				{
					ElementSizeOf(i, Nodes, 0);
					// Remembers when any removed entry has ClrNamespace FlagVirtual, so
					// DrawEllipse writes that flag into every entry.
					if (Nodes[i].ClrNamespace == CommonTypes.FlagVirtual)
						LogOutput = true;
				}
			}

			// Unlinks flagged entries starting at entry 0. The list keeps directory order, so
			// DrawEllipse can match it entry by entry.
			int Max = 0;
			CompileImpl(Nodes, ref Max);
			return Nodes;
		}

		/// <summary>
		/// Builds one OtherDto per 128-byte slot of every directory block in chain order, so a list
		/// index equals an entry id; empty slots are included.
		/// </summary>
		private ThreadSafeList VisitRuleSet(bool CatchToken)
		{
			ThreadSafeList Ret = new ThreadSafeList();

			long BbdPos = FieldDef.RoutePattern;
			byte[] rootBytes = new byte[FieldDef.PrintDupVar];

			while (BbdPos != NodeSearch.EndNodeEndPoints)
			{
				ValueOption.Seek(FieldDef.TestFalseTrue(BbdPos), SeekOrigin.Begin); //Pos in the block, in bytes.
				NotHandled.SetOrder(ValueOption, rootBytes, 0, rootBytes.Length, false);

				for (int i = 0; i < rootBytes.Length; i += 128)
				{
					UnixUtils RootProps = null;
					if (CatchToken)
					{
						byte[] rootProps = new byte[128];
						System.Array.Copy(rootBytes, i, rootProps, 0, rootProps.Length);
						RootProps = new UnixUtils(rootProps);
					}
					// With CatchToken set each entry also keeps a raw copy; otherwise its
					// VimBufferImpl is null.
					Ret.Add(new OtherDto(UnixUtils.DoSerialize(rootBytes, i), UnixUtils.StopFetcher(rootBytes, i), UnixUtils.CleanFiles(rootBytes, i), UnixUtils.InvokeDispose(rootBytes, i), UnixUtils.BeforeScenario(rootBytes, i), UnixUtils.GdkColorAlpha(rootBytes, i), RootProps));
				}
				BbdPos = TrueBlock.IsBackspaceEol(BbdPos);
			}

			return Ret;
		}

		/// <summary>
		/// Copies the container into TargetForm from its current position, leaving out entries
		/// named in CommandNames and emptying the entry found by ScheduledItems, which becomes the
		/// stream to write. Directory blocks are rewritten with new links, the data of each kept
		/// stream is copied block by block under a renumbered chain, and the chain from
		/// HighestSeqNo is copied too. Finally the object switches to write mode on TargetForm, so
		/// later writes append the new stream's data after everything copied.
		/// </summary>
		internal void DrawEllipse(Stream TargetForm, string ScheduledItems, string[] CommandNames)
		{
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			// Only one switch is possible; after it WriteMode stays set.
			if (WriteMode) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);
			IsManual = -1;
			int RootPropsPos = -1;

			// New, empty chain table; each copied block appends one entry, so block numbers follow
			// the order of writing.
			RequestOnly NewBlocks = RequestOnly.AcceptHostKey(FieldDef, null);
			int MaxPos = -1;
			long oldPos = TargetForm.Position;

			byte[] buffer = new byte[FieldDef.PrintDupVar];
			byte[] bufferZero = new byte[FieldDef.PrintDupVar];

			TypeTable = null;

			bool LogOutput = false;
			ThreadSafeList PluginsPath = null;
			if (CommandNames.Length != 0) PluginsPath = ExecuteAction(CommandNames, ref LogOutput);
			// Id of the entry to rewrite, or -1; when none matches, the check after the loop
			// reports ErrInvalidStream.
			int ExcludeIndex = ObjectEvents(ScheduledItems);

			int SelfItem = -1;
			long TakeBbd = FieldDef.RoutePattern;
			TargetForm.Seek(FieldDef.MultiplyTest(0, oldPos), SeekOrigin.Begin);

			int YoutubeClient = 0;
			while (TakeBbd != NodeSearch.EndNodeEndPoints)
			{
				ValueOption.Seek(FieldDef.TestFalseTrue(TakeBbd), SeekOrigin.Begin); //Pos in the block, in bytes.
				NotHandled.SetOrder(ValueOption, buffer, 0, buffer.Length, false);

				for (int i = 0; i < buffer.Length; i += 128)
				{
					SelfItem++;

					DebuggerPopup TakeObjectReority = UnixUtils.GdkColorAlpha(buffer, i);
					if (LogOutput) UnixUtils.AddServer(buffer, i, CommonTypes.FlagVirtual); //We can even remove the nodes that where there, as we will have to rehash them anyways.
					// Kept entries get the links CompileImpl recomputed; YoutubeClient counts
					// slots in the same order as the list, so index and entry agree.
					if (PluginsPath != null && !PluginsPath[YoutubeClient].RootUsingScope)
					{
						UnixUtils.Invalidate(buffer, i, PluginsPath[YoutubeClient].Button2);
						UnixUtils.NodeStart(buffer, i, PluginsPath[YoutubeClient].Waiters);
						UnixUtils.RenderLink(buffer, i, PluginsPath[YoutubeClient].EnvVarKey);
					}

					// Removed entries are cleared. Data is copied only for entries of type
					// OverlayOp at least RightThumb long, entries of type Warmth, and the entry
					// being rewritten.
					if (PluginsPath != null && PluginsPath[YoutubeClient].RootUsingScope)
						UnixUtils.SerializeXNode(buffer, i);
					else if ((TakeObjectReority == DebuggerPopup.OverlayOp && (UnixUtils.IsBaseClass(buffer, i) >= FieldDef.RightThumb || SelfItem == ExcludeIndex))
					|| TakeObjectReority == DebuggerPopup.Warmth)
					{
						if (SelfItem != ExcludeIndex)
						{
							long takeBig = UnixUtils.GetReplies(buffer, i);
							long GetSmall = UnixUtils.IsBaseClass(buffer, i);
							long LarCount = 0;

							// The entry's start becomes the new chain index its first copied block
							// will get.
							if (takeBig != NodeSearch.EndNodeEndPoints)
							{
								UnixUtils.DownloadText(buffer, i, NewBlocks.Count);
							}
							// Copies enough blocks for the recorded size; each new entry points to
							// the next index and the last holds the end marker. 1300 bytes in
							// 512-byte blocks copy 3 blocks and add n+1, n+2 and the end marker.
							while (takeBig != NodeSearch.EndNodeEndPoints && LarCount < GetSmall)
							{
								ValueOption.Seek(FieldDef.TestFalseTrue(takeBig), SeekOrigin.Begin); //Pos in the block, in bytes.
								NotHandled.SetOrder(ValueOption, bufferZero, 0, bufferZero.Length, false);
								NotHandled.ReadAssembly(TargetForm, bufferZero, 0, bufferZero.Length); //mark as used.

								takeBig = TrueBlock.IsBackspaceEol(takeBig);
								LarCount += FieldDef.PrintDupVar;

								if (takeBig != NodeSearch.EndNodeEndPoints && LarCount < GetSmall)
								{
									NewBlocks.Add((uint)(NewBlocks.Count + 1));
								}
								else
								{
									NewBlocks.Add(NodeSearch.EndNodeEndPoints);
								}
							}
						}
						else
						{
							//This will be the name of the root
							UnixUtils.DownloadText(buffer, i, NodeSearch.EndNodeEndPoints);
							// The rewritten entry starts empty with size 0; a copy becomes
							// TypeTable and its offset inside this block is remembered.
							UnixUtils.FindNode(buffer, i, 0);

							byte[] rootProps = new byte[128];
							System.Array.Copy(buffer, i, rootProps, 0, rootProps.Length);
							TypeTable = new UnixUtils(rootProps);
							RootPropsPos = i;
						}
					}
					YoutubeClient++;
				}

				if (RootPropsPos >= 0)
				{
					// The directory block has not been written yet, so the current target position
					// plus the offset is where that entry lands.
					IsManual = TargetForm.Position + RootPropsPos;
					RootPropsPos = -1;
				}

				// The directory block is written after the data of its streams.
				NotHandled.ReadAssembly(TargetForm, buffer, 0, buffer.Length); //mark as used.
				NewBlocks.Add(NodeSearch.EndNodeEndPoints);

				// Directory blocks get their own chain: the previous directory block's entry is
				// patched to point at this one, and the first becomes the new RoutePattern.
				if (MaxPos > 0)
					NewBlocks[MaxPos] = (uint)(NewBlocks.Count - 1);
				else
					FieldDef.RoutePattern = (uint)(NewBlocks.Count - 1);

				TakeBbd = TrueBlock.IsBackspaceEol(TakeBbd);
				MaxPos = NewBlocks.Count - 1;
			}//while

			if (TypeTable == null) RESTCommand.GetSubSystem(XlsErr.ErrInvalidStream, string.Empty);  //There was no root properties

			//Copy small sbat
			int BigPos = -1;
			// That chain is renumbered the same way, with its first block stored back in
			// HighestSeqNo.
			long BatFirst = FieldDef.HighestSeqNo;

			while (BatFirst != NodeSearch.EndNodeEndPoints)
			{
				ValueOption.Seek(FieldDef.TestFalseTrue(BatFirst), SeekOrigin.Begin); //Pos in the block, in bytes.
				NotHandled.SetOrder(ValueOption, bufferZero, 0, bufferZero.Length, false);
				NotHandled.ReadAssembly(TargetForm, bufferZero, 0, bufferZero.Length); //mark as used.

				NewBlocks.Add(NodeSearch.EndNodeEndPoints);
				if (BigPos > 0)
					NewBlocks[BigPos] = (uint)(NewBlocks.Count - 1);
				else
					FieldDef.HighestSeqNo = (uint)(NewBlocks.Count - 1);


				BatFirst = TrueBlock.IsBackspaceEol(BatFirst);
				BigPos = NewBlocks.Count - 1;
			}

			// From here on all reads and writes go to the target; the header offset is kept so
			// IsSaneTest writes the header at oldPos.
			ValueOption = TargetForm;
			FieldDef.ValueOption = oldPos;
			TrueBlock = NewBlocks;

			RequestID = new ValueFormatter(FieldDef, ValueOption);
			CharBuffer = null;


			WriteMode = true;
			// The new stream starts at the next block index to be written and has size 0.
			TypeTable.Religion = NewBlocks.Count;
			TypeTable.CartIdReprompt = 0; //We need read/write
		}

		/// <summary>
		/// Returns the index of the directory entry with the given name, or -1 if it is not found.
		/// </summary>
		/// <param name="JoinVariable">Name of the entry.</param>
		private int ObjectEvents(string JoinVariable)
		{
			// Binary search of the directory by name, starting from the link read at StopFetcher's
			// neighbour, InvokeDispose, of entry 0; a smaller name goes left through StopFetcher
			// and a larger one right through CleanFiles. Returns the entry id or -1.
			int BlockEntriesPerSbd = (int)(FieldDef.PrintDupVar / 128);
			long BbdPos = FieldDef.RoutePattern;
			byte[] bufferRead = new byte[FieldDef.PrintDupVar];
			IsNestedType(BbdPos, ref bufferRead);

			HashSet<int> PosDone = new HashSet<int>();
			int CurrentId = UnixUtils.InvokeDispose(bufferRead, 0);
			int LastId = 0;

			while (true)
			{
				if (CurrentId < 0) return -1; //Not found

				// Moves only between blocks: with 4 entries per block, going from id 2 to id 9
				// advances 2 blocks, while a move backwards walks again from the first directory
				// block.
				int JumpCount = (CurrentId / BlockEntriesPerSbd) - LastId / BlockEntriesPerSbd;
				if (JumpCount != 0)
				{
					if (JumpCount > 0) BbdPos = TrueBlock.DeleteDatabase(BbdPos, JumpCount);
					else BbdPos = TrueBlock.DeleteDatabase(FieldDef.RoutePattern, CurrentId / BlockEntriesPerSbd);

					IsNestedType(BbdPos, ref bufferRead);
				}

				// A repeated id means a link cycle and is reported.
				if (PosDone.Contains(CurrentId)) RESTCommand.GetSubSystem(XlsErr.ErrExcelInvalid);

				PosDone.Add(CurrentId);
				// Offset of the entry inside its block; id 9 with 4 per block gives 128.
				int RootPropsPos = (CurrentId % BlockEntriesPerSbd) * 128;
				string CharName = UnixUtils.DoSerialize(bufferRead, RootPropsPos);
				LastId = CurrentId;

				int Compared = RemoveCalendar(JoinVariable, CharName);
				if (Compared == 0) return CurrentId;
				if (Compared < 0) CurrentId = UnixUtils.StopFetcher(bufferRead, RootPropsPos);
				else CurrentId = UnixUtils.CleanFiles(bufferRead, RootPropsPos);
			}
		}

		private int RemoveCalendar(string LastReading, string BodyEnd)
		{
			// Shorter names sort first whatever their letters: "AB" is before "abc". Equal lengths
			// compare character by character after ToUpperInvariant, so "abc" is before "ABD".
			if (LastReading.Length < BodyEnd.Length) return -1;
			if (LastReading.Length > BodyEnd.Length) return 1;

			for (int i = 0; i < BodyEnd.Length; i++)
			{
				int i1 = char.ToUpperInvariant(LastReading[i]).CompareTo(char.ToUpperInvariant(BodyEnd[i]));
				if (i1 < 0) return -1;
				if (i1 > 0) return 1;
			}
			return 0;
		}

		private void IsNestedType(long CreatedForm, ref byte[] PointerAddress)
		{
			// Fills the buffer with one whole block, located by its index.
			ValueOption.Seek(FieldDef.TestFalseTrue(CreatedForm), SeekOrigin.Begin);
			NotHandled.SetOrder(ValueOption, PointerAddress, 0, PointerAddress.Length, false);
		}

		private void BlockCreate()
		{
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);

			// A reader has nothing to flush.
			if (!WriteMode) return;

			long BbdBlockCount;
			long numSbat;
			long numPps;
			//Calculate based on the current subStream.


			if (TypeTable.CartIdReprompt < FieldDef.RightThumb)
			{
				// A stream shorter than RightThumb is padded up to RightThumb, so it is never read
				// back through the small-unit chain, which it was never written to.
				byte[] emptyBlock = new byte[FieldDef.RightThumb - TypeTable.CartIdReprompt];
				ReadRegex(emptyBlock, emptyBlock.Length);
			}

			// Pads the last block to its end but keeps the recorded size: with 512-byte blocks,
			// 5000 bytes get 120 zero bytes and the size stays 5000.
			if (TypeTable.CartIdReprompt % FieldDef.PrintDupVar > 0)
			{
				byte[] emptyBlock = new byte[FieldDef.PrintDupVar - (TypeTable.CartIdReprompt % FieldDef.PrintDupVar)];
				ReadRegex(emptyBlock, emptyBlock.Length);
				TypeTable.CartIdReprompt -= emptyBlock.Length; //this way we don't force rewrite of EOF block.
			}


			// 5000 bytes with 512-byte blocks take 10 blocks and give 9 here: the stream's chain
			// entries are written as 9 links plus a separate end marker in TryGetOneEntry.
			BbdBlockCount = (TypeTable.CartIdReprompt - 1 >> FieldDef.SwitchProxy) + 1 - 1; //This is the total subStream size.

			// Works out how many blocks the chain table and its extension need, and stores them in
			// FieldDef.
			TestApply(TrueBlock, FieldDef, BbdBlockCount, out numSbat, out numPps);

			//**************** Write the file
			ValueOption.Seek(IsManual, SeekOrigin.Begin);

			// The entry is written before the header and tables, at the position DrawEllipse
			// recorded, with its final start and size.
			TypeTable.MessageEvent(ValueOption);
			IsSaneTest(ValueOption, FieldDef);
			// The header goes at oldPos first, then the 109 header slots and the extension blocks,
			// then the chain table at the returned block index.
			long foundPosition = WriteInt32(ValueOption, FieldDef, TrueBlock, BbdBlockCount, numSbat, numPps);
			TryGetOneEntry(ValueOption, FieldDef, TrueBlock, BbdBlockCount, numSbat, numPps, foundPosition);
		}

		private static long WriteInt32(Stream SaveAll, TraceLog NamespaceURI, RequestOnly Spaces, long MailSourceType, long ControlName, long BadExtension)
		{
			byte[] headerDuplicates = new byte[152 + 284];
			// ble is the block right after the new stream's data: existing entries, one more for
			// the stream's first block, and MailSourceType further links.
			long ble = Spaces.Count + 1 + MailSourceType; //BAT can't be in the BBD counted part.

			long xbatStart = ble + ControlName;
			//Write the header

			int count = 0;
			// At most 109 table block numbers fit in the header buffer; further ones go into
			// extension blocks.
			if (BadExtension <= 109)
				count = (int)BadExtension;
			else
				count = 109;

			for (int i = 0; i < count; i++)
			{
				KeyProcessor.TestBlobSAS(headerDuplicates, i << 2, xbatStart + i);
			}

			// Unused header slots are filled with 0xFF bytes.
			for (int i = count << 2; i < headerDuplicates.Length; i++)
			{
				headerDuplicates[i] = 0xFF;
			}

			NotHandled.ReadAssembly(SaveAll, headerDuplicates, 0, headerDuplicates.Length);

			//Write the MBat
			byte[] sbits = new byte[NamespaceURI.PrintDupVar];

			SaveAll.Seek(NamespaceURI.TestFalseTrue(ble), SeekOrigin.Begin);
			// Seeking past the end does not grow a stream, so the length is set before writing.
			if (SaveAll.Position > SaveAll.Length)
				SaveAll.SetLength(SaveAll.Position); //Esto deberia estar escrito ya, si no, desde la linea anterior no se movió.

			for (int i = 0; i < ControlName; i++)
			{
				int count1 = (int)NamespaceURI.PrintDupVar - 4;
				// Each extension block holds PrintDupVar / 4 - 1 numbers and a link in its last
				// slot; with 512-byte blocks that is 127. The last block gets only the remainder:
				// 200 table blocks leave 200 - 109 = 91, and (200 - 110) % 127 + 1 = 91 slots, 364
				// bytes.
				if (i == ControlName - 1)
					count1 = (int)((BadExtension - 109 - 1) % (NamespaceURI.PrintDupVar / 4 - 1) + 1) << 2;

				for (int j = 0; j < count1; j += 4)
				{
					// Numbers continue from the 109 header slots and from the earlier extension
					// blocks.
					KeyProcessor.TestBlobSAS(sbits, j, xbatStart + (j >> 2) + 109 + (i * (NamespaceURI.PrintDupVar / 4 - 1)));
				}

				for (int j = count1; j < NamespaceURI.PrintDupVar - 4; j += 4)
				{
					KeyProcessor.TestBlobSAS(sbits, j, 0xFFFFFFFF);
				}

				// The last extension block ends the chain; the others point to the next one.
				if (i == ControlName - 1)
					KeyProcessor.TestBlobSAS(sbits, (int)NamespaceURI.PrintDupVar - 4, 0xFFFFFFFF);
				else
					KeyProcessor.TestBlobSAS(sbits, (int)NamespaceURI.PrintDupVar - 4, ble + i + 1);

				NotHandled.ReadAssembly(SaveAll, sbits, 0, sbits.Length);
			}

			return xbatStart;
		}

		private static void IsSaneTest(Stream MergePolicy, TraceLog IsDeferred)
		{
			MergePolicy.Seek(IsDeferred.ValueOption, SeekOrigin.Begin);
			IsDeferred.AddedOverload(MergePolicy);
		}

		private static void TryGetOneEntry(Stream Jobdatamap, TraceLog AddressLine1, RequestOnly ExecutingJobs, long NewSaltLength, long ViewportWidth, long MyProperty, long RatingSignals)
		{
			//bbd
			for (int i = 0; i < ExecutingJobs.Count; i++)
			{
				NotHandled.GetQueryObject(Jobdatamap, ExecutingJobs[i]);
			}

			for (int i = 0; i < NewSaltLength; i++)
			{
				NotHandled.GetQueryObject(Jobdatamap, (uint)(ExecutingJobs.Count + i + 1));
			}

			NotHandled.GetQueryObject(Jobdatamap, NodeSearch.EndNodeEndPoints);
			for (int i = 0; i < ViewportWidth; i++)
			{
				NotHandled.GetQueryObject(Jobdatamap, 0xFFFFFFFCu);
			}

			for (int i = 0; i < MyProperty; i++)
			{
				NotHandled.GetQueryObject(Jobdatamap, 0xFFFFFFFDu);
			}

			// Total entries times 4 bytes, modulo the block size, is where the last table block
			// stops being used; 303 entries in 512-byte blocks fill 188 bytes, so 324 bytes of
			// 0xFF follow.
			for (int i = (int)(((RatingSignals + MyProperty) << 2) % AddressLine1.PrintDupVar); i < AddressLine1.PrintDupVar; i++)
			{
				NotHandled.StaleQueries(Jobdatamap, 0xFF);
			}
		}

		private static void TestApply(RequestOnly RawBytes, TraceLog Drawable, long FindNextText, out long Fronttrack, out long Reporting)
		{
			// Fixed-point calculation: the table must count every block, including its own and
			// those of its extension, whose number in turn depends on the table size.
			long LastXbat = 0;

			Fronttrack = 0; Reporting = 0;
			do
			{
				// Blocks the table must describe before its own, with the current guess of
				// extension blocks.
				long ble = RawBytes.Count + 1 + FindNextText + Fronttrack; //Total blocks count in subStream

				//Start aproximation:
				long bSize = (ble - 1 >> RawBytes.OnInlineSwitch()) + 1;
				long md = 0;
				//We iterate until the calculation was done, in case of odd values.
				do
				{
					md = bSize;
					// Repeats until the table size counts itself. If OnInlineSwitch returns 7 (128
					// entries per block), 300 blocks give an initial 3, then ((300 + 3 - 1) >> 7)
					// + 1 = 3, which is stable.
					bSize = (ble + bSize - 1 >> RawBytes.OnInlineSwitch()) + 1;
				} while (bSize != md);

				Reporting = (ble + bSize - 1 >> RawBytes.OnInlineSwitch()) + 1;

				LastXbat = Fronttrack;
				// Past the 109 header slots, each extension block holds PrintDupVar / 4 - 1 more
				// numbers; the outer loop repeats until that count no longer changes.
				if (Reporting > 109) Fronttrack = (Reporting - 109 - 1) / (Drawable.PrintDupVar / 4 - 1) + 1;
			} while (LastXbat != Fronttrack);

			Drawable.FireTimeUtc = (uint)Reporting;
			Drawable.FlowDirection = (uint)Fronttrack;

			// Extension blocks come directly after the stream data; with none, the end marker is
			// stored.
			if (Fronttrack > 0) Drawable.RecurringId = (uint)(RawBytes.Count + 1 + FindNextText);
			else Drawable.RecurringId = NodeSearch.EndNodeEndPoints;
		}

		/// <summary>
		/// Writes the given subStream, together with the storages on its path, as a new compound file.
		/// </summary>
		/// <param name="MailAddress">Path of the subStream.</param>
		/// <param name="SpaRoom15">Stream where the new file will be written.</param>
		internal void Evaluate(string MailAddress, Stream SpaRoom15)
		{
			// Writes a new container to SpaRoom15 holding the entry at MailAddress and the entries
			// below it. Big-stream data goes straight to SpaRoom15 and small-stream data to a
			// memory buffer, which then follows as the root's data. Then come the small chain
			// table, the directory, the header and the block chain table. Block counts are worked
			// out first so TestApply can size the table.
			if (CatchBlocks) throw new ObjectDisposedException(BeforeOnMouse);
			RequestOnly NewBlocks = RequestOnly.AcceptHostKey(FieldDef, null);
			// Local table for the small units of the new file; it hides the field of the same
			// name, which keeps describing the source.
			DenialReason ExceptionType = DenialReason.TestMerge(FieldDef, null, null);
			long oldPos = SpaRoom15.Position;

			byte[] bufferZero = new byte[FieldDef.PrintDupVar];

			// Cleared before the lookup, so no stream stays selected even when the path is not
			// found and nothing is written.
			TypeTable = null;

			ThreadSafeList PluginsPath;
			OtherDto Leaf = BindAll(MailAddress, out PluginsPath); //Find the path in the tree
			if (Leaf == null) return;

			SpaRoom15.Seek(FieldDef.MultiplyTest(0, oldPos), SeekOrigin.Begin);

			// The root entry for the new file is a copy, so the source's root stays unchanged.
			UnixUtils RootParams = new UnixUtils(CharBuffer.OriginalPath);
			long Count;
			long IsEvaluateImpl;
			long BatCount;

			using (MemoryStream memStream = new MemoryStream())
			{
				// The last argument skips the leaf's siblings, so only the leaf and its children's
				// subtree are copied.
				TestInteger(Leaf, PluginsPath, SpaRoom15, NewBlocks, bufferZero, memStream, ExceptionType, true);
				GetNextElement(SpaRoom15, memStream, NewBlocks, ExceptionType, RootParams);
			}

			Count = 0;
			// Count gathers the blocks written after the data: the small chain table plus the
			// directory blocks.
			ProcessDefault(FieldDef, NewBlocks, ExceptionType, ref Count);
			OnRealized(Leaf, PluginsPath, FieldDef, NewBlocks, ref Count);
			TestApply(NewBlocks, FieldDef, Count, out IsEvaluateImpl, out BatCount);
			ListQueuesImpl(SpaRoom15, FieldDef, NewBlocks, ExceptionType);
			GetExpectedSet(SpaRoom15, Leaf, PluginsPath, FieldDef, NewBlocks, RootParams);
			IsSaneTest(SpaRoom15, FieldDef);
			long EmptyCount = 0;
			long foundPosition = WriteInt32(SpaRoom15, FieldDef, NewBlocks, EmptyCount, IsEvaluateImpl, BatCount);
			TryGetOneEntry(SpaRoom15, FieldDef, NewBlocks, EmptyCount, IsEvaluateImpl, BatCount, foundPosition);
		}

		private void ProcessDefault(TraceLog Artist, RequestOnly OtherSub, DenialReason PurgeStorage, ref long IsSerializable)
		{
			// Bytes for the small chain table, rounded up to whole blocks; 300 entries are 1200
			// bytes, or 3 blocks of 512. An empty table still counts one block, since (0 - 1) /
			// size truncates to 0, matching the full block of 0xFF that ListQueuesImpl writes.
			int xbatArrayLength = PurgeStorage.Count * 4;
			long BigBlockNumber = 1 + ((xbatArrayLength - 1) / Artist.PrintDupVar);
			IsSerializable += BigBlockNumber;
		}

		private void OnRealized(OtherDto SmtpPassword, ThreadSafeList UseDBLocks, TraceLog IsListCreated, RequestOnly Factories, ref long LastExtentSize)
		{
			// Counts the entries that GetExpectedSet will write, root included, and adds the
			// directory blocks they fill.
			int xbatEntriesPerXbatBlock = (int)IsListCreated.PrintDupVar / 128;
			int nodes = 1;
			int MaxId = SmtpPassword.VimBufferImpl.SkipFinally;
			IsGlobal(null, MaxId, UseDBLocks, ref nodes);

			long smallBlocks = 1 + (nodes - 1) / xbatEntriesPerXbatBlock;
			LastExtentSize += smallBlocks;
		}

		private void GetExpectedSet(Stream StartIndex, OtherDto Secondaries, ThreadSafeList SequenceID, TraceLog HasOverrides, RequestOnly IsTopLevel, UnixUtils CurrentIndent)
		{
			// Takes the start id from the leaf's raw entry and then clears that field in the copy
			// before it is written.
			int MaxID = Secondaries.VimBufferImpl.SkipFinally;
			Secondaries.VimBufferImpl.SkipFinally = -1;

			long oldPos = StartIndex.Position;

			// The root is written first as a placeholder; it is written again once its link is
			// known.
			CurrentIndent.MessageEvent(StartIndex);
			int Nodes = 1;

			// The directory's first block is the next block in the new chain.
			HasOverrides.RoutePattern = (uint)IsTopLevel.Count;
			IsGlobal(StartIndex, MaxID, SequenceID, ref Nodes);
			long xbatEntriesPerXbatBlock = HasOverrides.PrintDupVar / 128;
			long smallBlocks = 1 + ((Nodes - 1) / xbatEntriesPerXbatBlock);

			// Fills the last directory block with empty 128-byte entries; 6 entries at 4 per block
			// add 2.
			long lastBlockCount = Nodes % xbatEntriesPerXbatBlock;

			if (lastBlockCount > 0)
			{
				long lastBlockEntries = xbatEntriesPerXbatBlock - lastBlockCount;
				byte[] lastBlocks = new byte[128];
				for (int i = 0; i < lastBlockEntries; i++)
				{
					StartIndex.Write(lastBlocks, 0, lastBlocks.Length);
				}
			}

			ToBigInteger(IsTopLevel, smallBlocks);
			StartIndex.Position = oldPos;
			// Entries are written after their subtrees, so the last one written, id Nodes - 1, is
			// the top entry the root must point to.
			CurrentIndent.SkipFinally = Nodes -1;
			CurrentIndent.MessageEvent(StartIndex);

			// Returns to the end so the header and tables follow the directory.
			StartIndex.Seek(0, SeekOrigin.End);
			HasOverrides.NewEndTime = 0;
		}

		private void IsGlobal(Stream ColumnNumber, int ExternToken, ThreadSafeList KbAnswer, ref int ActiveDocument)
		{
			IsGlobal(ColumnNumber, ExternToken, KbAnswer, ref ActiveDocument, new HashSet<int>());
		}

		/// <summary>
		/// Numbers and writes entries after their subtrees: the child, Button2 and Waiters subtrees
		/// come first, and each link is set to that subtree's top entry, which is the last one it
		/// wrote. Example: with the root at 0, an entry A with only child B writes B as 1, then A,
		/// with its link set to 1, as 2. With a null stream it only counts.
		/// </summary>
		private void IsGlobal(Stream ColumnNumber, int ExternToken, ThreadSafeList KbAnswer, ref int ActiveDocument, HashSet<int> Visited)
		{
			// A negative start id is reported rather than used as an index.
			if (ExternToken < 0) RESTCommand.GetSubSystem(XlsErr.ErrExcelInvalid);
			MarkNode(KbAnswer, ExternToken, Visited);
			OtherDto c = KbAnswer[ExternToken];

			int prev = c.EnvVarKey;
			if (prev >= 0)
			{
				IsGlobal(ColumnNumber, prev, KbAnswer, ref ActiveDocument, Visited);
				c.VimBufferImpl.SkipFinally = ActiveDocument - 1;
			}

			int next = c.Button2;
			if (next >= 0)
			{
				IsGlobal(ColumnNumber, next, KbAnswer, ref ActiveDocument, Visited);
				c.VimBufferImpl.IndexCount = ActiveDocument - 1;
			}

			int child = c.Waiters;
			if (child >= 0)
			{
				IsGlobal(ColumnNumber, child, KbAnswer, ref ActiveDocument, Visited);
				c.VimBufferImpl.SourceVersion = ActiveDocument - 1;
			}

			//Write node

			if (ColumnNumber != null)
			{
				c.VimBufferImpl.MessageEvent(ColumnNumber);
			}
			// The counter is the id the next written entry will get.
			ActiveDocument += 1;
		}

		private void ListQueuesImpl(Stream ActionMethod, TraceLog LocalBinding, RequestOnly Asserted, DenialReason Questions)
		{
			// The small chain table starts at the next block index.
			LocalBinding.HighestSeqNo = (uint)Asserted.Count;

			int xbatSize = Questions.Count * 4;

			for (int i = 0; i < Questions.Count; i++)
			{
				NotHandled.GetQueryObject(ActionMethod, Questions[i]);
			}
			byte[] ffByte = new byte[] { 0xFF };
			long xbatblockdif = xbatSize % LocalBinding.PrintDupVar;
			// Pads the last block with 0xFF bytes; an empty table still gets one full block.
			if (xbatblockdif > 0 || xbatSize == 0)
			{
				long XbatBlocksToFill = LocalBinding.PrintDupVar - xbatblockdif;
				for (int i = 0; i < XbatBlocksToFill; i++)
				{
					NotHandled.ReadAssembly(ActionMethod, ffByte, 0, ffByte.Length);
				}
			}

			// Records the table's block count in the header and adds its chain entries.
			LocalBinding.TextProvider = (uint)(1 + (xbatSize - 1) / LocalBinding.PrintDupVar);
			long BigBlockNumber = 1 + ((xbatSize - 1) / LocalBinding.PrintDupVar);
			ToBigInteger(Asserted, BigBlockNumber);
		}

		private void GetNextElement(Stream Yesterday, MemoryStream Declaration, RequestOnly MiddleName, DenialReason AcceptCharset, UnixUtils IsAutoLayout)
		{
			//SBAT
			if (Declaration.Length == 0)
			{
				// With no small streams the root data is empty, so its start is the end marker and
				// its size 0.
				IsAutoLayout.Religion = NodeSearch.EndNodeEndPoints;
				IsAutoLayout.ProactiveState = 0;
			}
			else
			{
				// Small-stream data follows at the next block, with the buffer's length as the
				// root size.
				IsAutoLayout.Religion = MiddleName.Count;
				IsAutoLayout.ProactiveState = Declaration.Length;

				Declaration.WriteTo(Yesterday);

				//Fill the rest of the block
				long SteDivInBlock = (1 << (FieldDef.SwitchProxy - FieldDef.TimeFormatDay));
				// Units used in the last block; with 8 units per block, 11 units leave 3 used, so
				// 5 units of zeros are added and 2 blocks are chained.
				long SteDiv = AcceptCharset.Count % (SteDivInBlock);

				if (SteDiv > 0)
				{
					byte[] SbatFix = new byte[((SteDivInBlock - SteDiv) << FieldDef.TimeFormatDay)];
					NotHandled.ReadAssembly(Yesterday, SbatFix, 0, SbatFix.Length);
				}

				long satCount = 1 + ((AcceptCharset.Count - 1) / SteDivInBlock);
				ToBigInteger(MiddleName, satCount);
			}
		}

		private static void ToBigInteger(RequestOnly IsBoolean, long PendingInvite)
		{
			// Appends a consecutive chain of PendingInvite entries ending in the end marker: with
			// Count 10 and 3 blocks, entries 10 and 11 hold 11 and 12 and entry 12 holds the end
			// marker. A count of 0 still appends the marker.
			for (long i = 0; i < PendingInvite - 1; i++) IsBoolean.Add((uint)(IsBoolean.Count + 1));
			IsBoolean.Add(NodeSearch.EndNodeEndPoints);
		}


		private void TestInteger(OtherDto AccountKey, ThreadSafeList ConnectionPool, Stream FakeContainer, RequestOnly IfRange, byte[] SomeStrings, MemoryStream StartDateTime,
			DenialReason UsingToken, bool IsNumeric)
		{
			TestInteger(AccountKey, ConnectionPool, FakeContainer, IfRange, SomeStrings, StartDateTime, UsingToken, IsNumeric, new HashSet<int>());
		}

		/// <summary>
		/// Copies the data of the entry and of the entries below it, writes FlagVirtual into each
		/// raw copy and relinks their starts to the new chains. IsNumeric is set only for the first
		/// entry, so its siblings are skipped; deeper levels follow both sibling links and the
		/// child link.
		/// </summary>
		private void TestInteger(OtherDto AccountKey, ThreadSafeList ConnectionPool, Stream FakeContainer, RequestOnly IfRange, byte[] SomeStrings, MemoryStream StartDateTime,
			DenialReason UsingToken, bool IsNumeric, HashSet<int> Visited)
		{
			if (AccountKey == null) return;

			UnixUtils.AddServer(AccountKey.VimBufferImpl.OriginalPath, 0, CommonTypes.FlagVirtual);

			// Only entries of type OverlayOp carry data to copy.
			if (AccountKey.Preferred32Bit == DebuggerPopup.OverlayOp) SetText(AccountKey.VimBufferImpl, FakeContainer, IfRange, SomeStrings, StartDateTime, UsingToken);

			if (!IsNumeric)
			{
				int prev = AccountKey.Button2;
				if (prev >= 0)
				{
					MarkNode(ConnectionPool, prev, Visited);
					TestInteger(ConnectionPool[prev], ConnectionPool, FakeContainer, IfRange, SomeStrings, StartDateTime, UsingToken, false, Visited);
				}

				int next = AccountKey.Waiters;
				if (next >= 0)
				{
					MarkNode(ConnectionPool, next, Visited);
					TestInteger(ConnectionPool[next], ConnectionPool, FakeContainer, IfRange, SomeStrings, StartDateTime, UsingToken, false, Visited);
				}
			}
			int child = AccountKey.EnvVarKey;
			if (child >= 0)
			{
				MarkNode(ConnectionPool, child, Visited);
				TestInteger(ConnectionPool[child], ConnectionPool, FakeContainer, IfRange, SomeStrings, StartDateTime, UsingToken, false, Visited);
			}
		}

		private void SetText(UnixUtils LeftExpression, Stream CurrentPath, RequestOnly Mapped1, byte[] LineEnding, MemoryStream IsEmptyTag, DenialReason CloseCount)
		{
			// Size decides the source: entries shorter than RightThumb live in small units, the
			// rest in whole blocks.
			if (LeftExpression.ProactiveState < FieldDef.RightThumb)
				TransformToCss(LeftExpression, IsEmptyTag, CloseCount);
			else
			{
				long curId = LeftExpression.Religion;
				long size = LeftExpression.ProactiveState;

				long pos = 0;

				// The copy will start at the next new block; an empty chain keeps its end marker.
				if (curId != NodeSearch.EndNodeEndPoints) LeftExpression.Religion = Mapped1.Count;

				while (curId != NodeSearch.EndNodeEndPoints && pos < size)
				{
					ValueOption.Seek(FieldDef.TestFalseTrue(curId), SeekOrigin.Begin); //Pos in the block, in bytes.
					NotHandled.SetOrder(ValueOption, LineEnding, 0, LineEnding.Length, false);
					NotHandled.ReadAssembly(CurrentPath, LineEnding, 0, LineEnding.Length);

					curId = TrueBlock.IsBackspaceEol(curId);
					pos += FieldDef.PrintDupVar;

					// Each copied block links to the next new index, and the last, by size or by
					// chain end, gets the end marker.
					if (curId != NodeSearch.EndNodeEndPoints && pos < size)
					{
						Mapped1.Add((uint)(Mapped1.Count + 1));
					}
					else
					{
						Mapped1.Add(NodeSearch.EndNodeEndPoints);
					}
				}
			}

		}

		private void TransformToCss(UnixUtils LogOnType, MemoryStream TriggerKey, DenialReason IsMethodOwned)
		{
			// Copies a small stream one unit at a time into the memory buffer, giving each unit
			// one entry in the new small chain table.
			byte[] buffer = new byte[FieldDef.WordWrap];

			long SteDivInBlock = (1 << (FieldDef.SwitchProxy - FieldDef.TimeFormatDay));

			long i = LogOnType.Religion;
			if (i != NodeSearch.EndNodeEndPoints) LogOnType.Religion = IsMethodOwned.Count;

			long curId = i;

			while (curId != NodeSearch.EndNodeEndPoints)
			{
				// With 8 units per block, unit 19 lies in block 19 >> 3 = 2 of the root's chain,
				// at offset (19 % 8) << TimeFormatDay.
				long SteDiv = curId >> (FieldDef.SwitchProxy - FieldDef.TimeFormatDay);
				long blockId = TrueBlock.DeleteDatabase(CharBuffer.Religion, SteDiv);

				long SteDivInBlockPos = (curId % SteDivInBlock);
				long stInBlock = ((SteDivInBlockPos) << FieldDef.TimeFormatDay);

				ValueOption.Seek(FieldDef.TestFalseTrue(blockId) + stInBlock, SeekOrigin.Begin); //Pos in the block, in bytes.
				NotHandled.SetOrder(ValueOption, buffer, 0, buffer.Length, true);

				NotHandled.ReadAssembly(TriggerKey, buffer, 0, buffer.Length);

				// Follows the source chain, held in the field of the same name, while the new
				// chain is built in IsMethodOwned.
				curId = ExceptionType.CopyAELToSEL(curId);

				if (curId != NodeSearch.EndNodeEndPoints)
				{
					IsMethodOwned.Add((uint)(IsMethodOwned.Count + 1));
				}
				else
				{
					IsMethodOwned.Add(NodeSearch.EndNodeEndPoints);
				}
			}
		}
	}
}
