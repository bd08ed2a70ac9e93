/*
 * Tracks the byte offset of every numbered PDF object and writes the cross-reference data. The
 * file also holds the output stream wrapper and the structure-tree writers that use it. InputKind
 * hands out 1-based object ids and later records, for each id, either a file offset or a location
 * inside another object, then emits a text xref table or an xref stream. Scanline is the sink for
 * all writes: it can route bytes through a TheBuildMethod pass or divert them into a WriteLong
 * buffer while one is active. When signing, Scanline wraps the file in FormatFlags, which reserves
 * space for a signature and fills it in afterwards. ComplexItem, SchemaHelper and PintaCanvas
 * build structure elements, the per-page parent tree and the structure tree root on top of these.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Every id handed out starts as an ArraySeq_uint built from -1. Both xref writers throw
	/// ErrInternal if any entry still has a negative CodeTypeMask, so each reserved id must be
	/// filled through IEnumToArray or IsSubClass before the xref is written.
	/// </summary>
	internal class InputKind: Resizer
	{
		/// <summary>
		/// Index i holds the entry for object id i + 1; object 0 is never stored here and is
		/// written separately as the head entry.
		/// </summary>
		System.Collections.Generic.List<ArraySeq_uint> 
			InternalCorrId;

		/// <summary>
		/// Output position at which the last xref was started; read back through CloseAll.
		/// </summary>
		long WorkProfile = 0;
		internal InputKind()
		{
			InternalCorrId = new List<ArraySeq_uint>();
		}

		/// <summary>
		/// Reserves one id and returns it. Because ids are 1-based, the new count is the new id:
		/// with 4 entries already, the added entry sits at index 4 and the returned id is 5.
		/// </summary>
		internal int GetAdapter()
		{
			InternalCorrId.Add(new ArraySeq_uint(-1));
			return InternalCorrId.Count;
		}

		/// <summary>
		/// Reserves a consecutive block of ids and returns the first. Example: with 4 entries and
		/// KeyContainer 3, indexes 4 to 6 are added and 5 is returned, so ids 5, 6 and 7 belong to
		/// the caller. A count of zero or less reserves nothing and returns -1.
		/// </summary>
		internal int MouseDown(int KeyContainer)
		{
			if (KeyContainer <= 0) return -1;
			int result = InternalCorrId.Count;
			for (int i = 0; i < KeyContainer; i++)
			{
				InternalCorrId.Add(new ArraySeq_uint(-1));
			}
			return result + 1; //The first object id is 1, not 0.
		}

		/// <summary>
		/// Marks object VerticalOffset as starting at the current output position, so it has to be
		/// called just before that object's bytes are emitted.
		/// </summary>
		internal void IEnumToArray(int VerticalOffset, Scanline OptionName)
		{
			this.InternalCorrId[VerticalOffset - 1] = new ArraySeq_uint(OptionName.IsEndOfStream);
		}

		/// <summary>
		/// Records object Divide by a number and a small index instead of its own file offset;
		/// Sequence is cast to a byte, so values above 255 wrap.
		/// </summary>
		internal void IsSubClass(int Divide, int RangeStart, int Sequence)
		{
			this.InternalCorrId[Divide - 1] = new ArraySeq_uint(RangeStart, (byte)Sequence);
		}

		public long CloseAll
		{
			get { return WorkProfile; }
		}

		public int UniqueKey
		{
			get { return InternalCorrId.Count; }
		}


		/// <summary>
		/// Writes a text xref table at the current position. The subsection header counts Count + 1
		/// entries because the entry for object 0 is written first; then each object gets its
		/// offset zero-padded to 10 digits, so 1234 becomes 0000001234 followed by ' 00000 n '.
		/// </summary>
		internal void BuildLambda(Scanline MinimumItems)
		{
			WorkProfile = MinimumItems.IsEndOfStream;
			string strB = " 00000 n ";
			GuidList.RShiftSByte(MinimumItems, SepCodSym.AssignSetting(TPdfToken.XRef));
			GuidList.RShiftSByte(MinimumItems, "0 " + (InternalCorrId.Count + 1).ToString(CultureInfo.InvariantCulture));
			GuidList.RShiftSByte(MinimumItems, "0000000000 65535 f ");

			for (int i = 0; i < InternalCorrId.Count; i++)
			{
				if (InternalCorrId[i].CodeTypeMask < 0)
				{
					PdfMessages.ThrowException(PdfErr.ErrInternal); //Objects cannot be properly closed, the stream was deleted or the workbook is corrupt.
				}
				
				GuidList.RShiftSByte(MinimumItems, InternalCorrId[i].CodeTypeMask.ToString("0000000000", CultureInfo.InvariantCulture) + strB);
			}

		}

		/// <summary>
		/// Writes the cross-reference as a stream object instead of a text table. The xref object
		/// takes a fresh id from GetAdapter before the W entry is computed, so it has an entry of
		/// its own. DeniedToHandle.OnConnected receives this InputKind with that id, and the entry
		/// must be non-negative by the time EmptyLine runs or it throws.
		/// </summary>
		internal void ReadAllForward(Scanline GitRepoRoot,
			bool IsGranted, int Artist, int LastExpr, string BestCandidate)
		{
			WorkProfile = GitRepoRoot.IsEndOfStream;
			int sizeId = GetAdapter();

			DeniedToHandle.OnConnected(this, GitRepoRoot, sizeId);
			LeafEndPreComp.DoDeactivated(GitRepoRoot);
			LeafEndPreComp.GetSpan(GitRepoRoot, TPdfToken.TypeName, TPdfToken.XRefName);
			JoinClause.FieldAttr(GitRepoRoot, this, 1, Artist, LastExpr, BestCandidate);
			int iValue = NancyEngine();
			// W is [1 iValue 1]: one byte for the entry type, iValue bytes for the offset, one
			// byte for the last field; these widths must match what TestHour and CanCutOrCopy
			// write per row.
			LeafEndPreComp.RemoveAllLinks(GitRepoRoot, TPdfToken.WName, SepCodSym.AssignSetting(TPdfToken.OpenArray) + "1 " + iValue.ToString(CultureInfo.InvariantCulture) + " 1" + SepCodSym.AssignSetting(TPdfToken.CloseArray));

			// Row bytes are built in memory first because the Length entry has to be written
			// before them.
			byte[] xref = EmptyLine(IsGranted, iValue);

			LeafEndPreComp.TestFile(GitRepoRoot, TPdfToken.LengthName, xref.Length);
			// Only the IsGranted path, whose rows come from CanCutOrCopy, gets the extra
			// ArraySeq_int.ReadArray output.
			if (IsGranted) ArraySeq_int.ReadArray(GitRepoRoot);
			LeafEndPreComp.DoResolveName(GitRepoRoot);
			ArraySeq_int.PopAllColors(GitRepoRoot);
			// ErrorText is turned off while the rows are written, so they go straight to the
			// stream instead of through the Scanline's own TheBuildMethod pass; switching it off
			// also completes any pass already running. The old setting is restored in finally even
			// if the write throws.
			bool oldErrorFilter = GitRepoRoot.ErrorText;
			try
			{
				GitRepoRoot.ErrorText = false;
				
				GitRepoRoot.MakeNewVersion(xref);
			}
			finally
			{
				GitRepoRoot.ErrorText = oldErrorFilter;
			}
			ArraySeq_int.Orders(GitRepoRoot);
			DeniedToHandle.ResetColor(GitRepoRoot);
			JoinClause.GetArgument(GitRepoRoot, this);
		}

		/// <summary>
		/// Picks the offset width from the last entry, scanning from the end, that is not flagged
		/// Flickr; if every entry is flagged, or there are none, it uses 2 bytes.
		/// </summary>
		private int NancyEngine()
		{
			for (int i = InternalCorrId.Count - 1; i >= 0; i--)
			{
				if (!InternalCorrId[i].Flickr) return SerializeType(InternalCorrId[i].CodeTypeMask);
			}
			return 2;
		}

		/// <summary>
		/// Smallest width in bytes that holds the value: 40000 needs 2, 70000 needs 4, 5000000000
		/// needs 8. The checks are strict, so exactly 65535 already takes 4.
		/// </summary>
		private int SerializeType(long Typename)
		{
			if (Typename < 65535) return 2;
			if (Typename < 4294967295) return 4;
			return 8;
		}

		/// <summary>
		/// ViewDispatcher chooses the TheBuildMethod-encoded rows of CanCutOrCopy over the raw rows
		/// of TestHour; both use the same row layout.
		/// </summary>
		private byte[] EmptyLine(bool ViewDispatcher, int IsDouble)
		{
			if (ViewDispatcher) return CanCutOrCopy(IsDouble);
			else return TestHour(IsDouble);
		}

		/// <summary>
		/// Builds raw rows of IsListening + 2 bytes each: a type byte (2 for Flickr entries, 1
		/// otherwise), CodeTypeMask big-endian in IsListening bytes, then the one-byte Version1MD5.
		/// With IsListening 2 each row is 4 bytes, and 3 objects give 16 bytes, counting the
		/// all-zero row for object 0.
		/// </summary>
		private byte[] TestHour(int IsListening)
		{
			using (MemoryStream XrefStream = new MemoryStream())
			{
				//Adding a dummy object for object 0. 
				for (int i = 0; i < IsListening + 2; i++)
				{
					XrefStream.WriteByte(0);
				}

				for (int i = 0, s = InternalCorrId.Count; i < s; i++)
				{
					if (InternalCorrId[i].CodeTypeMask < 0)
					{
						PdfMessages.ThrowException(PdfErr.ErrInternal); //Objects cannot be properly closed, the stream was deleted or the workbook is corrupt.
					}

					if (InternalCorrId[i].Flickr)
					{
						XrefStream.WriteByte((byte)2);
					}
					else
					{
						XrefStream.WriteByte((byte)1);
					}

					XrefStream.Write(ResourceExists(InternalCorrId[i].CodeTypeMask, IsListening), 0, IsListening);
					XrefStream.WriteByte(InternalCorrId[i].Version1MD5);
				}

				return XrefStream.ToArray();
			}
		}

		/// <summary>
		/// Writes the same rows as TestHour, but every piece goes through one TheBuildMethod pass:
		/// FullLine starts it, ReportMatch and RudeAbort feed bytes toward result, and IsWrappedBy
		/// completes it, so result is read only after that last call.
		/// </summary>
		private byte[] CanCutOrCopy(int ExternAlias)
		{
			// One-byte buffer reused for each row's last field instead of allocating one per
			// entry.
			byte[] XRefStreamTypeY1 = new byte[1];
			byte[] XRefStreamTypeN1 = new byte[1] { (byte)1 }; //Normal Reference.
			

			byte[] XRefStreamTypeN2 = new byte[1] { (byte)2 }; //Reference to object stream.


			using (FlexCel.Core.TheBuildMethod XRefStream = new FlexCel.Core.TheBuildMethod())
			using (MemoryStream result = new MemoryStream())
			{
				XRefStream.FullLine();

				int s = InternalCorrId.Count;

				// All-zero row for object 0, matching the first loop of TestHour.
				XRefStream.ReportMatch(new byte[ExternAlias + 2], 0, result);

				for (int i = 0; i < s; i++)
				{
					if (InternalCorrId[i].CodeTypeMask < 0)
					{
						PdfMessages.ThrowException(PdfErr.ErrInternal); //Objects cannot be properly closed, the stream was deleted or the workbook is corrupt.
					}

					if (InternalCorrId[i].Flickr)
					{
						XRefStream.RudeAbort(XRefStreamTypeN2, 0, 1, result);
					}
					else
					{
						XRefStream.RudeAbort(XRefStreamTypeN1, 0, 1, result);
					}

					XRefStream.RudeAbort(ResourceExists(InternalCorrId[i].CodeTypeMask, ExternAlias), 0, ExternAlias, result);
					XRefStreamTypeY1[0] = InternalCorrId[i].Version1MD5;
					XRefStream.RudeAbort(XRefStreamTypeY1, 0, 1, result);
				}

				XRefStream.IsWrappedBy(result);
				return result.ToArray();
			}
		}

		/// <summary>
		/// Encodes the low BsonArray bytes of the value big-endian; higher bytes are dropped.
		/// Example: 70000 (0x011170) with width 4 gives 00 01 11 70, and with width 2 it gives 11
		/// 70.
		/// </summary>
		private byte[] ResourceExists(long ExplainEndKey, int BsonArray)
		{
			byte[] result = new byte[BsonArray];
			for (int i = 0; i < BsonArray; i++)
			{
				result[BsonArray - i - 1] = unchecked((byte)(ExplainEndKey >> (i * 8)));
			}
			return result;
		}
	}

	/// <summary>
	/// Wraps the destination stream. When a signature is supplied, the stream is replaced by a
	/// FormatFlags wrapper that also feeds a signer; otherwise LastTop is null. RunningVersion,
	/// ForAllSettings and WordBoundary3 use LastTop, and GetPixel uses StateValid, so all four need
	/// a signature.
	/// </summary>
	internal class Scanline: IDisposable
	{
		System.IO.Stream LogicalNot;

		FormatFlags LastTop;
		bool InheritedMaps = false;

		private FlexCel.Core.TheBuildMethod Resolvers = null;

		internal bool PassedCount = false;

		/// <summary>
		/// Bytes of a deferred terminator. While PassedCount is true it is still owed, and it is
		/// written just before the next data or by GetBlogDate.
		/// </summary>
		readonly byte[] TypeSystem = null;
		TPdfSignature Connections = null;
		TPdfSigner StateValid = null;
		TPdfType DECIMAL;

		HttpResponse WriteLong;

		bool UuidLegacy;
		bool AddToCatalog;
		TPdfVersion ReplyAction;

		/// <summary>
		/// A non-null signature without a SignerFactory throws ErrUnassingedSignerFactory.
		/// </summary>
		internal Scanline(System.IO.Stream OperatorType, TPdfSignature ExcludedDates, TPdfType AppliesTo,
			bool NewItems, TPdfVersion SharedSet)
		{
			DECIMAL = AppliesTo;
			ReplyAction = SharedSet;

			TypeSystem = GuidList.MyVidoop.GetBytes(SepCodSym.AssignSetting(TPdfToken.CommandEndText) + SepCodSym.SignedKey);
			Connections = ExcludedDates;
			if (Connections != null)
			{
				if (Connections.SignerFactory != null)
				{
					StateValid = Connections.SignerFactory.CreateSigner();
				}
				else
				{
					PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
				}
			}

			if (StateValid == null)
			{
				LogicalNot = OperatorType;
			}
			else
			{
				LogicalNot = new FormatFlags(OperatorType, StateValid);
			}

			LastTop = LogicalNot as FormatFlags;
			AddToCatalog = NewItems;
		}

		/// <summary>
		/// True when a signature was supplied to the constructor.
		/// </summary>
		public bool ThreadPoolType
		{
			get
			{
				return Connections != null;
			}
		}

		/// <summary>
		/// Switching on starts a TheBuildMethod pass, creating Resolvers on first use; switching
		/// off completes that pass into the output stream. Setting the same value twice does
		/// nothing, so on and off calls must pair up to close each pass.
		/// </summary>
		public bool ErrorText
		{
			get
			{
				return this.InheritedMaps;
			}
			set
			{
				if (value && !InheritedMaps)
				{
					if (Resolvers == null) Resolvers = new FlexCel.Core.TheBuildMethod();
					Resolvers.FullLine();
				}
				else if (!value && InheritedMaps)
				{
					if (Resolvers != null) Resolvers.IsWrappedBy(LogicalNot);
				}

				InheritedMaps = value;
			}
		}

		/// <summary>
		/// One-shot helper that runs the input through a fresh TheBuildMethod with DefineSection
		/// and returns the resulting bytes without touching any Scanline.
		/// </summary>
		public static byte[] GetCodeBase(byte[] BindingCreator)
		{
			using (FlexCel.Core.TheBuildMethod ems = new FlexCel.Core.TheBuildMethod())
			{
				using (System.IO.MemoryStream result = new MemoryStream())
				{
					ems.DefineSection(BindingCreator, 0, result);
					return result.ToArray();
				}
			}
		}

		/// <summary>
		/// Writes the owed terminator, if any, through the active pass or straight to the stream.
		/// </summary>
		public void GetBlogDate()
		{
			if (this.InheritedMaps)
			{
				if (this.PassedCount)
				{
					Resolvers.ReportMatch(TypeSystem, 0, LogicalNot);
					PassedCount = false;
				}
			}
			else if (this.PassedCount)
			{
				LogicalNot.Write(TypeSystem, 0, TypeSystem.Length);
				PassedCount = false;
			}
		}

		public void MakeNewVersion(byte[] Component2)
		{
			TryCacheChunk(Component2, 0, Component2.Length);
		}

		/// <summary>
		/// Every write comes through here, and the order of checks sets its destination. An active
		/// WriteLong buffer takes the bytes as they are, before any terminator is flushed.
		/// Otherwise the owed terminator goes first, then the data, both through Resolvers while
		/// ErrorText is on, or directly to the stream when it is off.
		/// </summary>
		public void TryCacheChunk(byte[] CanInvoke, int PositionTagger, int TypeExpression)
		{
			if (AccelGroup)
			{
				WriteLong.LocalTimeTest(CanInvoke, PositionTagger, TypeExpression);
				return;
			}
			if (InheritedMaps)
			{
				if (PassedCount)
				{
					Resolvers.ReportMatch(TypeSystem, 0, LogicalNot);
					PassedCount = false;
				}

				Resolvers.RudeAbort(CanInvoke, PositionTagger, TypeExpression, LogicalNot);
			}
			else
			{
				if (PassedCount)
				{
					LogicalNot.Write(TypeSystem, 0, TypeSystem.Length);
					PassedCount = false;
				}

				LogicalNot.Write(CanInvoke, PositionTagger, TypeExpression);
			}
		}

		/// <summary>
		/// Flushes the owed terminator first, so bytes written directly on the returned stream land
		/// after it.
		/// </summary>
		public System.IO.Stream GetLogger()
		{
			GetBlogDate();
			return LogicalNot;
		}

		public long ReadRole
		{
			get
			{
				return LogicalNot.Length;
			}
		}

		/// <summary>
		/// Offsets recorded in InputKind come from here; behind FormatFlags they already count the
		/// reserved signature space and the bytes buffered after it.
		/// </summary>
		public long IsEndOfStream
		{
			get
			{
				return LogicalNot.Position;
			}
		}

		/// <summary>
		/// Length of the underlying file only, without the reserved space or the buffered bytes.
		/// </summary>
		public long RunningVersion
		{
			get
			{
				return LastTop.EndColor;
			}
		}

		/// <summary>
		/// Reserves InterfaceType bytes for the signature at the current point; later writes are
		/// held back until WordBoundary3.
		/// </summary>
		public void ForAllSettings(int InterfaceType)
		{
			LastTop.IsLoadLine(InterfaceType);
		}

		public void WordBoundary3(byte[] IsComment, int AssemblyId)
		{
			LastTop.CreatePopup(IsComment, AssemblyId);
		}

		internal int GetPixel()
		{
			return StateValid.EstimateLength();
		}

		/// <summary>
		/// True while a WriteLong buffer exists and is not being flushed by StopWatching; this
		/// decides whether TryCacheChunk diverts writes.
		/// </summary>
		internal bool AccelGroup
		{
			get
			{
				return WriteLong != null && !UuidLegacy;
			}
		}

		/// <summary>
		/// Does nothing for TPdfVersion.None. Otherwise any current buffer is flushed first, then a
		/// new one is opened.
		/// </summary>
		internal void GetTaskType(InputKind MethodName)
		{
			if (ReplyAction == TPdfVersion.None) return;
			StopWatching(MethodName);
			WriteLong = new HttpResponse(AddToCatalog);
		}

		/// <summary>
		/// UuidLegacy is raised during FindName so that AccelGroup is false, and whatever the flush
		/// writes reaches the file instead of going back into the buffer being flushed. It is
		/// lowered in finally, even on failure.
		/// </summary>
		internal void StopWatching(InputKind ServiceUris)
		{
			if (WriteLong != null)
			{
				UuidLegacy = true;
				try
				{
					WriteLong.FindName(this, ServiceUris);
				}
				finally
				{
					UuidLegacy = false;
				}
				WriteLong.Dispose();
				WriteLong = null;

			}
		}

		/// <summary>
		/// Once the current buffer reports more than 90 in TcpEndPoint, it is flushed and replaced
		/// before Warning is handed to FindPackage.
		/// </summary>
		internal void FrozenCopy(InputKind TokenPosition, int Warning)
		{
			if (!AccelGroup) return;
			if (WriteLong.TcpEndPoint > 90)
			{
				StopWatching(TokenPosition);
				GetTaskType(TokenPosition);
			}

			WriteLong.FindPackage(Warning);
		}

		/// <summary>
		/// Gives the active buffer an object id on the first request and returns that same id
		/// afterwards; -1 when no buffer is active.
		/// </summary>
		internal int ActivateItem(InputKind Expiration)
		{
			if (!AccelGroup) return -1;
			if (WriteLong.Friend < 0) WriteLong.Friend = Expiration.GetAdapter();
			return WriteLong.Friend;
		}

		/// <summary>
		/// TcpEndPoint minus one, or -1 without an active buffer.
		/// </summary>
		internal int IsCovariant
		{
			get
			{
				if (!AccelGroup) return -1;
				return WriteLong.TcpEndPoint - 1;
			}
		}


		#region IDisposable Members

		/// <summary>
		/// Disposes the signer, the pass helper, the FormatFlags wrapper and any open buffer. The
		/// buffer is disposed without StopWatching, so its contents are not flushed to the file
		/// here.
		/// </summary>
		public void Dispose()
		{
			if (StateValid != null) StateValid.Dispose();
			if (Resolvers != null) Resolvers.Dispose();
			if (LastTop != null) LastTop.Close();
			if (WriteLong != null) WriteLong.Dispose();
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// True for every TPdfType except PDFA1.
		/// </summary>
		public bool BackgroundFill
		{
			get { return this.DECIMAL != TPdfType.PDFA1; }
		}
	}

	/// <summary>
	/// Writes a stream till a certain point, adding a signature array at the end and rewinding position.
	/// </summary>
	internal class FormatFlags: System.IO.Stream
	{
		/// <summary>
		/// Thisadjust is the real destination and RequiredIn20 receives the signed bytes. While
		/// UsernameLength is not null, it holds the writes that follow a reserved block of
		/// InvLogMax bytes.
		/// </summary>
		System.IO.Stream Thisadjust;
		TPdfSigner RequiredIn20;
		NewLineNode UsernameLength;
		int InvLogMax;

		internal FormatFlags(System.IO.Stream ReturnToUrl, TPdfSigner FirstExtent)
		{
			Thisadjust = ReturnToUrl;
			RequiredIn20 = FirstExtent;
			UsernameLength = null;
			InvLogMax = 0;
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return CanonicalID.CanWrite; }
		}

		public override void Flush()
		{
			if (UsernameLength != null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal); //Trying to flush before closing
			CanonicalID.Flush();
		}

		public override long Length
		{
			get
			{
				// While buffering, Length and Position report the file as if the reserved bytes
				// and the buffered data were already written, so offsets taken now stay right once
				// CreatePopup inserts the block. Example: 1000 bytes written, 200 reserved and 50
				// buffered give 1250.
				if (UsernameLength != null) return Thisadjust.Length + InvLogMax + UsernameLength.TokenAccessKey;
				return Thisadjust.Length;
			}
		}

		public override long Position
		{
			get
			{
				if (UsernameLength != null) return Thisadjust.Position + InvLogMax + UsernameLength.TokenAccessKey;
				return Thisadjust.Position;
			}
			set
			{
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal); //read only stream.
			}
		}

		/// <summary>
		/// Before IsLoadLine every write goes to both the signer and the file. While buffering, the
		/// signer is skipped here; it gets the buffered bytes in CreatePopup, after the padding.
		/// </summary>
		public override void Write(byte[] ValidatorType, int HasDefault, int BeginRegexType)
		{
			if (UsernameLength == null)
			{
				RequiredIn20.Write(ValidatorType, HasDefault, BeginRegexType);
			}
			CanonicalID.Write(ValidatorType, HasDefault, BeginRegexType);
		}

		public override int Read(byte[] WhenEmpty, int Modifier, int TiltFactor)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return 0;
		}

		public override long Seek(long ThrowError, System.IO.SeekOrigin DeletedSize)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return 0;
		}

		public override void SetLength(long ObjectsLoaded)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
		}

		/// <summary>
		/// Current write target: the buffer while one exists, otherwise the file.
		/// </summary>
		System.IO.Stream CanonicalID
		{
			get
			{
				if (UsernameLength != null) return UsernameLength.AsNullableGuid;
				return Thisadjust;
			}
		}

		internal long EndColor
		{
			get
			{
				return Thisadjust.Length;
			}
		}

		/// <summary>
		/// Starts the reserve-and-buffer mode, which CreatePopup must end; Flush throws until then.
		/// </summary>
		internal void IsLoadLine(int PostRequest)
		{
			InvLogMax = PostRequest;
			UsernameLength = new NewLineNode();
			return;
		}

		private static byte[] GetDockTarget(byte BackContent, int AsBsonNull)
		{
			byte[] result = new byte[AsBsonNull];
			for (int i = 0; i < AsBsonNull; i++)
			{
				result[i] = BackContent;
			}
			return result;
		}

		/// <summary>
		/// Fills the reserved block and releases the buffer. The first ChildPopup bytes hold
		/// '&lt;', the signature text zero-padded and '&gt;', then come TimeToLive and spaces up to
		/// InvLogMax. The signer sees everything in the file except those first ChildPopup bytes.
		/// Example: InvLogMax 100, ChildPopup 80 and a 5-byte TimeToLive give 15 spaces, and the
		/// signature text with its '&lt;' may take at most 79 bytes.
		/// </summary>
		internal void CreatePopup(byte[] TimeToLive, int ChildPopup)
		{
			RequiredIn20.Write(TimeToLive, 0, TimeToLive.Length);
			if (ChildPopup + TimeToLive.Length > InvLogMax)
			{
				PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);
			}

			byte[] SpacesAndNewLines = GetDockTarget((byte)' ', InvLogMax - ChildPopup - TimeToLive.Length);
			RequiredIn20.Write(SpacesAndNewLines, 0, SpacesAndNewLines.Length);

			// Buffered data is taken out before the signature is computed because it is part of
			// the signed bytes.
			byte[] remainder = UsernameLength.AsNullableGuid.ToArray();
			UsernameLength.Dispose();
			UsernameLength = null;

			RequiredIn20.Write(remainder, 0, remainder.Length);

			byte[] signature = RequiredIn20.GetSignature();

			byte[] signaturestart = GuidList.MyVidoop.GetBytes("<" + SparkleDelay.ChangeLinePart(signature, false));
			Thisadjust.Write(signaturestart, 0, signaturestart.Length);
			if (signaturestart.Length > ChildPopup - 1)
			{
				PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);
			}

			// Zero bytes fill the gap so that '>' is the last of the ChildPopup bytes.
			for (int i = signaturestart.Length; i < ChildPopup - 1; i++)
			{
				Thisadjust.WriteByte((byte)0);
			}

			Thisadjust.Write(GuidList.MyVidoop.GetBytes(">"), 0, 1);

			// TimeToLive, the spaces and the remainder are written in the same order the signer
			// saw them, so the file matches the signed data.
			Thisadjust.Write(TimeToLive, 0, TimeToLive.Length);
			System.Diagnostics.Debug.Assert(SpacesAndNewLines.Length == InvLogMax - ChildPopup - TimeToLive.Length);
			Thisadjust.Write(SpacesAndNewLines, 0, SpacesAndNewLines.Length);
			Thisadjust.Write(remainder, 0, remainder.Length);
		}

		protected override void Dispose(bool BarValue2)
		{
			if (BarValue2)
			{
				if (UsernameLength != null) UsernameLength.Dispose();
				UsernameLength = null;
			}
			base.Dispose(BarValue2);
		}
	}

	/// <summary>
	/// Shared writer for structure element objects: the InputKind supplies ids, and the PintaCanvas
	/// tracks the root that elements without a parent hang from.
	/// </summary>
	internal class ComplexItem
	{
		protected InputKind SubClassMaps;
		protected Scanline HasUnread;
		protected PintaCanvas RBracket;
		protected ComplexItem(Scanline TextConvert, InputKind Valufffff, PintaCanvas CommandSuffix)
		{
			HasUnread = TextConvert;
			SubClassMaps = Valufffff;
			RBracket = CommandSuffix;
		}

		/// <summary>
		/// Writes one StructElem object with id SecretLength. An AutoFlush of 0 or less registers
		/// the element as a kid of the root and uses the root as its parent, while a positive value
		/// is taken as the parent id. The callback runs after S and the optional Alt and before the
		/// dictionary closes, so it can add its own entries.
		/// </summary>
		protected void GetConnection(int SecretLength, int AutoFlush, string TriggerKey, string FlushTimeout, System.Action ParentTreeView)
		{

			if (AutoFlush <= 0) RBracket.TestAllTypes(SecretLength);
			DeniedToHandle.OnConnected(SubClassMaps, HasUnread, SecretLength);
			LeafEndPreComp.DoDeactivated(HasUnread);
			LeafEndPreComp.GetSpan(HasUnread, TPdfToken.TypeName, TPdfToken.StructElemName);
			int Pg = AutoFlush <= 0 ? RBracket.TicksPerUnit(SubClassMaps) : AutoFlush;
			LeafEndPreComp.RemoveAllLinks(HasUnread, TPdfToken.PName, DeniedToHandle.AsyncNewObject(Pg));
			LeafEndPreComp.RemoveAllLinks(HasUnread, TPdfToken.SName, "/" + TriggerKey);
			if (!string.IsNullOrEmpty(FlushTimeout))
			{
				LeafEndPreComp.GetMapping(HasUnread, TPdfToken.AltName, FlushTimeout);
			}
			ParentTreeView();
			LeafEndPreComp.DoResolveName(HasUnread);
			DeniedToHandle.ResetColor(HasUnread);
		}

		/// <summary>
		/// Reserves a consecutive range of object ids for struct elements.
		/// </summary>
		/// <param name="InnerScheduler">Number of ids to reserve.</param>
		/// <returns>The first of the reserved ids, or -1 if no id was reserved. The ids can be used in <see cref="AddStructTag">AddStructTag</see>.</returns> 
		public int GetObjectIds(int InnerScheduler)
		{
			return SubClassMaps.MouseDown(InnerScheduler);
		}

		/// <summary>
		/// Writes the structure element with id <paramref name="JsonSerializer"/> and
		/// parent tag <paramref name="Schemas"/>.
		/// </summary>
		/// <param name="JsonSerializer">Id of the structure element to write.</param>
		/// <param name="Schemas">Id of the parent structure element. 0 or less means the structure tree root.</param>
		/// <param name="Whatever">Ids of the kids of this element.</param>
		/// <param name="NamespaceURI">String with a valid struct element.</param>
		/// <param name="IsAsync">Optional alternative text to use for tagging an image or object. 
		/// Screen readers use this text as a voice-over while reading the document.</param>
		/// <example>
		/// <para>For an example on how to add a structure element, look at WCAG.cs or WCAG.vb inside the Pdf demo.</para>
		/// <para>See also <a href="PdfExportAccesibility.htm">Exporting PDF documents accessibility structure</a></para>
		/// </example>
		public void AddStructTag(int JsonSerializer, int Schemas, System.Collections.Generic.IEnumerable<int> Whatever, string NamespaceURI, string IsAsync)
		{
			// Kids are written by EscapeSlash, which writes nothing when Whatever is null or
			// empty.
			GetConnection(JsonSerializer, Schemas, NamespaceURI, IsAsync, () => PintaCanvas.EscapeSlash(HasUnread, Whatever));
		}
	}

	/// <summary>
	/// Tags the content of one page: LeakDetector is that page's object id, and MdFamORAssem maps
	/// each marked-content id to the structure element that owns it.
	/// </summary>
	internal class SchemaHelper: ComplexItem, IPdfPageTagger, IPdfTagger
	{
		int LeakDetector;
		System.Collections.Generic.List<int> MdFamORAssem;

		public SchemaHelper(Scanline Shortened, InputKind SigningHost, PintaCanvas Caching, int ResolvedLinkTo)
			: base(Shortened, SigningHost, Caching)
		{
			LeakDetector = ResolvedLinkTo;
			MdFamORAssem = new List<int>();
		}

		/// <include file='PdfDoc.xml' path='//include[@file="PdfDoc.xml"]/members[@name="AddStructElement"]/*'/>
		public void AddContentTag(int CacheKey, int EllipseOffset, int AstNodes, string Referer, string Desription)
		{
			// Each element points at its content through AstNodes and at its page through
			// LeakDetector.
			GetConnection(CacheKey, EllipseOffset, Referer, Desription, () =>
			{
				LeafEndPreComp.TestFile(HasUnread, TPdfToken.KName, AstNodes);
				LeafEndPreComp.RemoveAllLinks(HasUnread, TPdfToken.PgName, DeniedToHandle.AsyncNewObject(LeakDetector));
			});

			//assign kid
			for (int i = MdFamORAssem.Count; i <= AstNodes; i++)
			{
				// The list grows with -1 placeholders until index AstNodes exists; with 2 entries
				// and AstNodes 4, indexes 2 to 4 are added and only 4 is then set, leaving 2 and 3
				// as -1. Reusing an index overwrites the earlier element.
				MdFamORAssem.Add(-1);
			}

			MdFamORAssem[AstNodes] = CacheKey;
		}

		/// <summary>
		/// Writes the page's parent-tree array as a new object, with element references in
		/// marked-content id order and a null for each gap, and returns its id. Returns -1 and
		/// writes nothing when the page has no content tags.
		/// </summary>
		internal int ShowErrorImage()
		{
			if (MdFamORAssem.Count <= 0) return -1;
			int LimitsDictId = SubClassMaps.GetAdapter();
			DeniedToHandle.OnConnected(SubClassMaps, HasUnread, LimitsDictId);
			GuidList.Custom(HasUnread, SepCodSym.AssignSetting(TPdfToken.OpenArray));
			foreach (int knoVerweig in MdFamORAssem)
			{
				if (knoVerweig < 0)
				{
					GuidList.RShiftSByte(HasUnread, SepCodSym.AssignSetting(TPdfToken.NullText));
				}
				else
				{
					DeniedToHandle.TestValue(HasUnread, knoVerweig);
				}
			}
			GuidList.RShiftSByte(HasUnread, SepCodSym.AssignSetting(TPdfToken.CloseArray));
			DeniedToHandle.ResetColor(HasUnread);
			return LimitsDictId;

		}
	}

	/// <summary>
	/// Writes each role mapping as a pair of names into the role map object currently open.
	/// </summary>
	internal class SequencePoint: IPdfRoleTag
	{
		Scanline Watchers;
		public SequencePoint(Scanline IsFriend)
		{
			Watchers = IsFriend;
		}

		#region IPdfRoleTag Members

		public void AddRole(string SourceBarValue, string MaxVersion)
		{
			GuidList.RShiftSByte(Watchers, "/" + SourceBarValue + "/" + MaxVersion);
		}
		#endregion
	}

	/// <summary>
	/// Builds the structure tree root. TheSimpleChain is its id, reserved lazily, and
	/// KeepConnection collects the ids of elements placed directly under it.
	/// </summary>
	internal class PintaCanvas
	{
		int TheSimpleChain = -1;
		System.Collections.Generic.List<int> KeepConnection = new List<int>();

		/// <summary>
		/// Writes the root, its parent tree and its role map inside one WriteLong buffer, opened at
		/// the start and flushed by StopWatching at the end. The parent tree and role map ids are
		/// reserved while the root dictionary is still open because the root refers to them; their
		/// objects are written only after the root is closed. ParentTreeNextKey is
		/// ForumId.AccessDenied + 1.
		/// </summary>
		public void TestEqual(Scanline SomeValuefff, InputKind ResultType, Subscriber ForumId, IPdfTagActions RecoveryResult)
		{
			SomeValuefff.GetTaskType(ResultType);

			TicksPerUnit(ResultType);
			DeniedToHandle.OnConnected(ResultType, SomeValuefff, TheSimpleChain);
			LeafEndPreComp.DoDeactivated(SomeValuefff);
			EscapeSlash(SomeValuefff, KeepConnection);

			int parentTreeDictId = ResultType.GetAdapter();
			AccessibleRule(SomeValuefff, ResultType, parentTreeDictId, ForumId.AccessDenied + 1);
			int roleMapDictId = ResultType.GetAdapter();
			TranslateSkip(SomeValuefff, ResultType, roleMapDictId);

			
			LeafEndPreComp.GetSpan(SomeValuefff, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
			LeafEndPreComp.DoResolveName(SomeValuefff);
			DeniedToHandle.ResetColor(SomeValuefff);


			DoEmit(SomeValuefff, ResultType, parentTreeDictId, ForumId);
			GetParentPanel(SomeValuefff, ResultType, roleMapDictId, RecoveryResult);

			SomeValuefff.StopWatching(ResultType);
		}

		/// <summary>
		/// Writes a K entry: one kid as a single reference, several as an array. Writing lags one
		/// kid behind, so the open bracket is added only when a second kid appears. Example: kids 5
		/// and 7 give K, [, ref 5, ref 7, ]; kid 5 alone gives K, a space and ref 5.
		/// </summary>
		internal static void EscapeSlash(Scanline Reverse, IEnumerable<int> ClientName)
		{
			if (ClientName == null) return;
			int iLengthKids = 0;
			int lastKid = 0;
			foreach (int kid in ClientName)
			{
				if (iLengthKids == 0)
				{
					GuidList.Custom(Reverse, SepCodSym.AssignSetting(TPdfToken.KName));
				}
				if (iLengthKids > 0)
				{
					if (iLengthKids == 1) GuidList.Custom(Reverse, SepCodSym.AssignSetting(TPdfToken.OpenArray));

					GuidList.RShiftSByte(Reverse, DeniedToHandle.AsyncNewObject(lastKid));
				}
				lastKid = kid;
				iLengthKids++;
			}
			if (iLengthKids == 1) GuidList.Custom(Reverse, " ");
			if (iLengthKids > 0) GuidList.Custom(Reverse, DeniedToHandle.AsyncNewObject(lastKid));
			if (iLengthKids > 1) GuidList.Custom(Reverse, SepCodSym.AssignSetting(TPdfToken.CloseArray));

		}

		private void AccessibleRule(Scanline CultureNames, InputKind MatchIndex, int Fields, int CodeString)
		{
			LeafEndPreComp.RemoveAllLinks(CultureNames, TPdfToken.ParentTreeName, DeniedToHandle.AsyncNewObject(Fields));
			LeafEndPreComp.TestFile(CultureNames, TPdfToken.ParentTreeNextKeyName, CodeString);

		}

		/// <summary>
		/// Writes the parent tree as a Nums array of key and reference pairs, one per page; pages
		/// where either Specials or HmacSha512 is negative are left out.
		/// </summary>
		private void DoEmit(Scanline IndexFilePath, InputKind AllowDropOrder, int Collation, Subscriber SkipFinally)
		{

			DeniedToHandle.OnConnected(AllowDropOrder, IndexFilePath, Collation);
			LeafEndPreComp.DoDeactivated(IndexFilePath);
			GuidList.Custom(IndexFilePath, SepCodSym.AssignSetting(TPdfToken.NumsName));
			GuidList.Custom(IndexFilePath, SepCodSym.AssignSetting(TPdfToken.OpenArray));
			for (int i = 0; i < SkipFinally.BindableWidth; i++)
			{
				Topics page = SkipFinally[i];
				if (page.Specials >= 0 && page.HmacSha512 >= 0)
				{
					GuidList.Custom(IndexFilePath, page.Specials.ToString(CultureInfo.InvariantCulture) + " ");
					GuidList.RShiftSByte(IndexFilePath, DeniedToHandle.AsyncNewObject(page.HmacSha512));
				}
			}
			GuidList.Custom(IndexFilePath, SepCodSym.AssignSetting(TPdfToken.CloseArray));
			LeafEndPreComp.DoResolveName(IndexFilePath);
			DeniedToHandle.ResetColor(IndexFilePath);
		}

		private void TranslateSkip(Scanline FollowUpDays, InputKind PreviousTool, int Schedule)
		{
			LeafEndPreComp.RemoveAllLinks(FollowUpDays, TPdfToken.RoleMapName, DeniedToHandle.AsyncNewObject(Schedule));
		}

		/// <summary>
		/// Opens the role map object and lets the caller's IPdfTagActions add mappings through a
		/// SequencePoint over the same stream.
		/// </summary>
		private void GetParentPanel(Scanline CatchClauses, InputKind ErrorStream, int Exponent, IPdfTagActions MainMenu)
		{
			DeniedToHandle.OnConnected(ErrorStream, CatchClauses, Exponent);
			LeafEndPreComp.DoDeactivated(CatchClauses);
			MainMenu.DefineRoles(new SequencePoint(CatchClauses));

			LeafEndPreComp.DoResolveName(CatchClauses);
			DeniedToHandle.ResetColor(CatchClauses);
		}


		/// <summary>
		/// Reserves the root id on the first call only, so every caller gets the same id.
		/// </summary>
		internal int TicksPerUnit(InputKind HasVariables)
		{
			if (TheSimpleChain < 0) TheSimpleChain = HasVariables.GetAdapter();
			return TheSimpleChain;
		}

		internal void TestAllTypes(int PageRanges)
		{
			KeepConnection.Add(PageRanges);
		}
	}

	internal static class PencilTool
	{
		/// <summary>
		/// Starts a bracketed marked content sequence of graphics operators.
		/// </summary>
		/// <param name="Orderings">Stream where the operators are written.</param>
		/// <param name="FloatProperty">Type of marked-content sequence. Standard tags are:
		/// Artifact, BibEntry, BlockQuote, Caption, Code, Aside, Div, Figure, Formula, H1 - H6, TD, TH, P,
		/// Idx, List, Note, Quote, Reference, Sect, Span,TOCI, TOC, TR</param>
		/// <param name="LeftMost">Marked-content identifier. A negative value means no identifier is written.</param>
		/// <param name="TagCacheData">Optional extra properties written in the property list.</param>
		internal static void AllChars1(Scanline Orderings, string FloatProperty, int LeftMost, string TagCacheData)
		{
			GuidList.Custom(Orderings, "/" + FloatProperty);
			// A property dictionary is always written, so BDC has its operand; it is empty when
			// there is no MCID and no extra properties.
			LeafEndPreComp.DoDeactivated(Orderings);
			if (LeftMost >= 0)
			{
				GuidList.Custom(Orderings, SepCodSym.AssignSetting(TPdfToken.MCIDName));
				GuidList.Custom(Orderings, " ");
				GuidList.Custom(Orderings, LeftMost.ToString(CultureInfo.InvariantCulture));
			}
			if (!string.IsNullOrEmpty(TagCacheData))
			{
				GuidList.Custom(Orderings, TagCacheData);
			}
			LeafEndPreComp.DoResolveName(Orderings);

			GuidList.RShiftSByte(Orderings, SepCodSym.AssignSetting(TPdfToken.CommandBDC)); //Begin Marked Content
		}

		/// <summary>
		/// Ends a marked content sequence of graphics operators.
		/// </summary> 
		internal static void GivenBundle(Scanline AutoHideSize)
		{
			GuidList.RShiftSByte(AutoHideSize, SepCodSym.AssignSetting(TPdfToken.CommandEMC)); //End Marked Content
		}
	}
}
