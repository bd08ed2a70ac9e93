/*
 * Writes the end of a PDF file and provides the output stream it is written through.
 * AnyActionMatch keeps one cross-reference entry per object number and can write them as a binary
 * cross-reference stream. FailFastLogger writes the trailer dictionary entries and the
 * startxref/EOF tail, using the offset AnyActionMatch recorded. BaseSource wraps the destination
 * stream: it switches between plain and compressed writes, can redirect writes into an
 * object-stream collector, and, when a signature is set, writes through VarExpr. VarExpr holds
 * back everything after a reserved gap until the signature is computed, then fills the gap.
 * SystemMessage loads standard-font metric tables once in a static initializer, and AMB_ModeConsts
 * turns glyph-to-Unicode mappings into CMap bfchar/bfrange text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Data;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Xml.Xsl;
using System.Text;
using System.Xml.Schema;
using System.Diagnostics;
using FlexCel.Core;
namespace FlexCel.Pdf
{
	/// <summary>
	/// Cross-reference table for the document. Object numbers are 1-based positions in
	/// TransactionEnd. Slot 0 of the written table is the implicit free entry for object 0, so Size
	/// is Count + 1.
	/// </summary>
	internal class AnyActionMatch: BufferPool
	{
		/// <summary>
		/// One entry per object number. BsonDateTime(-1) marks a reserved number whose location is
		/// not yet known. FdFamily marks a compressed entry (type 2). MdFamANDAssem holds the
		/// offset or container value, and ParsedFile holds the one-byte third field.
		/// </summary>
		private readonly List<BsonDateTime> TransactionEnd;
		/// <summary>
		/// File offset where the cross-reference stream starts. It is set only by RemoveFragment
		/// and is read back by FailFastLogger.AddSource as the startxref value.
		/// </summary>
		private long WithSuffix;

		internal AnyActionMatch()
		{
			TransactionEnd = new List<BsonDateTime>();
		}

		/// <summary>
		/// Reserves the next object number and returns it. For example, with 4 entries already
		/// present, the new entry is object 5.
		/// </summary>
		internal int PeekUpperChar()
		{
			TransactionEnd.Add(new BsonDateTime(- 1));
			return TransactionEnd.Count;
		}
		/// <summary>
		/// Reserves Checklist consecutive numbers and returns the first one. For example, with
		/// Count 4 and Checklist 3, objects 5 to 7 are added and 5 is returned. Zero or a negative
		/// count reserves nothing and returns -1.
		/// </summary>
		internal int CreateWriter(int Checklist)
		{
			if (Checklist <= 0) return -1;
			int p = TransactionEnd.Count;
			for (int i = 0; i < Checklist; i++)
			{
				TransactionEnd.Add(new BsonDateTime(- 1));
			}
			return p + 1;
		}
		/// <summary>
		/// Records object InnerStream as an uncompressed entry located at the output's current
		/// position, so it must be called just before the object is written.
		/// </summary>
		internal void GoNext(int InnerStream, BaseSource CurrentState)
		{
			TransactionEnd[InnerStream - 1] = new BsonDateTime(CurrentState.AutoShowDelay);
		}
		/// <summary>
		/// Records object KbQuestion as a compressed entry. The third field is truncated to a byte,
		/// so values above 255 wrap.
		/// </summary>
		internal void ChainResolver(int KbQuestion, int JobInstance, int TypeElements)
		{
			TransactionEnd[KbQuestion - 1] = new BsonDateTime(JobInstance, (byte)(TypeElements));
		}
		public long ErrorException{get{return WithSuffix;}}
		public int IsLinkMetaData{get{return TransactionEnd.Count;}}


		/// <summary>
		/// Writes the whole cross-reference stream object followed by the startxref/EOF tail. The
		/// stream reserves its own object number, so every number must be reserved before this
		/// call. Every entry, including this one, must have a location by the time the data is
		/// built, or ForwardChar4/EndOfLine1 throw an internal error.
		/// </summary>
		internal void RemoveFragment(BaseSource DnsSafeHost, bool OtherValue, int CommitPosition, int SourcePath, string Checkin)
		{
			// The position before the object header is what startxref must point to.
			WithSuffix = DnsSafeHost.AutoShowDelay;
			int refBitsPos = PeekUpperChar();
			TagController.UploadTextFile(this, DnsSafeHost, refBitsPos);
			//xref

			TypeDefTable.RunAsPrompt(DnsSafeHost);
			// The dictionary carries /Type /XRef plus the same Size/Root/Info/ID entries a classic
			// trailer would carry.
			TypeDefTable.ToNative(DnsSafeHost, TPdfToken.TypeName, TPdfToken.XRefName);
			FailFastLogger.SendGet(DnsSafeHost, this, 1, CommitPosition, SourcePath, Checkin);

			//Stream
			int indexItemSize = CreateWith();
			TypeDefTable.StopService(DnsSafeHost, TPdfToken.WName, TPdfTokens.GetString(TPdfToken.OpenArray) + "1 " + (indexItemSize).ToString(CultureInfo.InvariantCulture) + " 1" + TPdfTokens.GetString(TPdfToken.CloseArray));
			// The data is built, compressed or not, before Length is written, because Length is
			// the byte count of this final array.
			byte[] arr = GetObjectType(OtherValue, indexItemSize);
			TypeDefTable.GetLeaseId(DnsSafeHost, TPdfToken.LengthName, arr.Length);
			// OtherValue both selects compression of the array and decides whether the stream
			// dictionary gets a filter entry, so the two always agree.
			if (OtherValue) KVPair.OnStart(DnsSafeHost);
			TypeDefTable.IsNegative(DnsSafeHost);
			KVPair.StartingWith(DnsSafeHost);
			// Stream compression is switched off while the bytes are copied, because arr is
			// already in its final (possibly deflated) form and must not be compressed twice. The
			// previous setting is restored even if the write throws.
			bool oldVal = DnsSafeHost.LabeledLatLngs;
			try
			{
				DnsSafeHost.LabeledLatLngs = false;
				DnsSafeHost.SetMemberValue(arr);
			}
			finally
			{
				DnsSafeHost.LabeledLatLngs = oldVal;
			}
			KVPair.PrintVersion(DnsSafeHost);
			TagController.IsInvocable(DnsSafeHost);

			FailFastLogger.AddSource(DnsSafeHost, this);
		}

		/// <summary>
		/// Chooses the middle-field width from the value of the last uncompressed entry, scanning
		/// from the end. If no entry is uncompressed, 2 bytes are used.
		/// </summary>
		private int CreateWith()
		{
			for (int i = TransactionEnd.Count - 1; i >= 0; i--)
			{
				if (! TransactionEnd[i].FdFamily) return UrlEncoded(TransactionEnd[i].MdFamANDAssem);
			}
			return 2;
		}
		/// <summary>
		/// Smallest width for the value. For example, 70000 is not below 0xffff, so it needs 4
		/// bytes. The comparison is strict, so 0xffff itself also gets 4.
		/// </summary>
		private int UrlEncoded(long IsCool)
		{
			if (IsCool < 0xffff) return 2;
			if (IsCool < 0xffffffff) return 4;
			return 8;
		}

		private byte[] GetObjectType(bool NewEndTime, int DebuggerCore)
		{
			if (NewEndTime) return EndOfLine1(DebuggerCore);
			else return ForwardChar4(DebuggerCore);
		}
		/// <summary>
		/// Builds the raw row data. Each row is one type byte (1 for uncompressed, 2 for
		/// compressed), then the value in JobStore big-endian bytes, then the third-field byte.
		/// </summary>
		private byte[] ForwardChar4(int JobStore)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// The leading row of zeros is the entry for object 0: type 0 plus JobStore + 1
				// zero bytes.
				for(int i = 0; i < JobStore + 2;i++)
				{
					ms.WriteByte(0);
				}
				int count = TransactionEnd.Count;
				for (int i = 0; i < count; i++)
				{
					// A negative value means a reserved number was never given a location. Writing
					// it would corrupt the table, so the build fails instead.
					if (TransactionEnd[i].MdFamANDAssem < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);

					if (TransactionEnd[i].FdFamily) ms.WriteByte(2);
					else ms.WriteByte(1);

					ms.Write(TypeChar(TransactionEnd[i].MdFamANDAssem, JobStore), 0, JobStore);
					ms.WriteByte(TransactionEnd[i].ParsedFile);
				}
				return ms.ToArray();
			}
		}


		/// <summary>
		/// Produces the same rows as ForwardChar4, but passes them through a GroupBy compressor and
		/// returns the compressed bytes.
		/// </summary>
		private byte[] EndOfLine1(int Humidity)
		{
			byte[] buf = new byte[1];

			byte[] type1 = {1};
			byte[] type2 = {2};

			using (GroupBy d = new GroupBy())
			using (MemoryStream ms = new MemoryStream())
			{
			 	// Starts a fresh compressed stream before any data is fed. AsJsonBytes below
			 	// finishes it into ms, so ms is only complete after that call.
			 	d.GetStreamCount();

				int count = TransactionEnd.Count;

				// Zero row for object 0, Humidity + 2 bytes long, matching the uncompressed
				// layout.
				d.TestPower(new byte[Humidity + 2], 0, ms);
				for (int i = 0; i < count; i++)
				{
					if (TransactionEnd[i].MdFamANDAssem < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);

					if (TransactionEnd[i].FdFamily) d.LocalTimeTest(type2, 0, 1, ms);
					else d.LocalTimeTest(type1, 0, 1, ms);

					d.LocalTimeTest(TypeChar(TransactionEnd[i].MdFamANDAssem, Humidity), 0, Humidity, ms);

					buf[0] = TransactionEnd[i].ParsedFile;
					d.LocalTimeTest(buf, 0, 1, ms);
				}

				d.AsJsonBytes(ms);

				return ms.ToArray();
			}

		}

		/// <summary>
		/// Big-endian encoding of the low ModuleCompiled bytes of Adress. For example, 0x012345
		/// with 4 bytes gives 00 01 23 45. Higher bytes that do not fit are dropped.
		/// </summary>
		private byte[] TypeChar(long Adress, int ModuleCompiled)
		{
			byte[] r = new byte[ModuleCompiled];
			for (int i = 0; i < ModuleCompiled; i++)
			{
				r[ModuleCompiled - i - 1] = (byte)(Adress >> (i * 8));
			}
			return r;
		}
	}



	/// <summary>
	/// Writes trailer dictionary entries and the file tail shared by both cross-reference forms.
	/// </summary>
	internal static class FailFastLogger
	{
		/// <summary>
		/// Classic trailer: the trailer keyword, a dictionary with Size/Root/Info/ID, then the
		/// startxref tail.
		/// </summary>
		internal static void SetRangeIL(BaseSource PropertyList, AnyActionMatch Indexed, int OptionalValue, int Postpend, string CascadeMode)
		{
			//Trailer
			BoxedDateTime.SetProcedures(PropertyList, TPdfTokens.GetString(TPdfToken.Trailer));
			TypeDefTable.RunAsPrompt(PropertyList);
			SendGet(PropertyList, Indexed, 1, OptionalValue, Postpend, CascadeMode);
			TypeDefTable.IsNegative(PropertyList);

			AddSource(PropertyList, Indexed);
		}
		/// <summary>
		/// AssemblyList is added to the entry count. Callers in this file pass 1 to account for the
		/// object 0 entry. The ID array repeats SigningHost for both of its elements.
		/// </summary>
		public static void SendGet(BaseSource ValuePlusOne, AnyActionMatch PreRequestHook, int AssemblyList, int IsSpecialCss, int OffsetWidth, string SigningHost)
		{
			TypeDefTable.GetLeaseId(ValuePlusOne, TPdfToken.SizeName, PreRequestHook.IsLinkMetaData + AssemblyList);
			TypeDefTable.StopService(ValuePlusOne, TPdfToken.RootName, TagController.SwitchOverBool(IsSpecialCss));
			TypeDefTable.StopService(ValuePlusOne, TPdfToken.InfoName, TagController.SwitchOverBool(OffsetWidth));
			TypeDefTable.StopService(ValuePlusOne, TPdfToken.IDName, TPdfTokens.GetString(TPdfToken.OpenArray) + SigningHost + " " + SigningHost + TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		/// <summary>
		/// Writes the startxref keyword, the stored offset from ErrorException, and the end-of-file
		/// marker, each through BoxedDateTime.SetProcedures.
		/// </summary>
		public static void AddSource(BaseSource Entries, AnyActionMatch SourceBarValue)
		{
			//startxref
			BoxedDateTime.SetProcedures(Entries, TPdfTokens.GetString(TPdfToken.StartXRef));
			BoxedDateTime.SetProcedures(Entries, SourceBarValue.ErrorException.ToString(CultureInfo.InvariantCulture));
			BoxedDateTime.SetProcedures(Entries, TPdfTokens.GetString(TPdfToken.Eof));
		}

		public static Guid DeleteLayer()
		{
			return Guid.NewGuid();
		}

		/// <summary>
		/// Turns the 16 bytes of the Guid into a string through PairingHeap.ColumnText16.
		/// </summary>
		public static string MDCTest1(Guid IoTHubDeviceId) { return PairingHeap.ColumnText16(IoTHubDeviceId.ToByteArray(), true); }
	}


	/// <summary>
	/// Pairs a byte array with a string. DataTypeValue passes the array through Joiner.PullWrapped
	/// each time it is read.
	/// </summary>
	internal struct SkillRouter
	{
		public readonly byte[] NameElement;
		public readonly string BreakSession;

		public SkillRouter(byte[] MsDateUtc, string Placement)
		{
			NameElement = MsDateUtc;
			BreakSession = Placement;
		}

		public byte[] DataTypeValue
		{
			get {return Joiner.PullWrapped(NameElement, true);}
		}
	}


	/// <summary>
	/// Metric tables for the standard fonts, indexed by family plus style.
	/// </summary>
	internal static class SystemMessage
	{
		internal static int[] CreateBuffer(BlobReader ShowModuleName, TUIFontStyle Dependency)
		{
			return EmptyTypes.RoleIndexBits[EnsureDateTime(ShowModuleName, Dependency)];
		}

		internal static TKerningPairs IsLoadAddress(BlobReader SelectedNodes, TUIFontStyle IsEmpty)
		{
			return EmptyTypes.TailLength[EnsureDateTime(SelectedNodes, IsEmpty)];
		}

		/// <summary>
		/// Table index is the family value plus 8 for italic and 4 for bold. For example, family 1
		/// in bold italic maps to 1 + 12 = 13. The 16-slot arrays limit the family value to 0 to 3.
		/// </summary>
		private static int EnsureDateTime(BlobReader InToken, TUIFontStyle PositionTagger)
		{
			int i = 0;
			if ((PositionTagger & TUIFontStyle.Italic) != 0) i = 8;
			if ((PositionTagger & TUIFontStyle.Bold) != 0) i = i | 4;

			return (int)InToken + i;

		}



		/// <summary>
		/// Loaded once when the class is first used. A missing or short resource therefore fails at
		/// that point rather than on each call.
		/// </summary>
		[ShouldBeReadOnly]
		private static FileParameter EmptyTypes = WriteException();

		/// <summary>
		/// Reads each table's width array and kerning pairs in slot order. Slots 6, 10 and 14 are
		/// not read from the stream, so the resource holds 13 tables back to back.
		/// </summary>
		private static FileParameter WriteException()
		{
			FileParameter HelpAlreadyRaised = default(FileParameter);
			HelpAlreadyRaised.RoleIndexBits = new int[16][];
			HelpAlreadyRaised.TailLength = new TKerningPairs[HelpAlreadyRaised.RoleIndexBits.Length];

			using (Stream s = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.Pdf.PdfStandardFontInfo.data.gz"))
			{
				if (s == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
				using (Stream z = new GZipStream(s, CompressionMode.Decompress, true))
				{
					for (int i = 0; i < HelpAlreadyRaised.RoleIndexBits.Length; i++)
					{
						switch(i) //a lot of fonts are not present in the list.
						{
							case 6: // use a substitute for some obsolete fonts.
							case 10:
							case 14:
								// Slot 2 is always read before slots 6, 10 and 14 are reached, so
								// copying its references here is valid. The slots share the same
								// array and kerning objects.
								HelpAlreadyRaised.RoleIndexBits[i] = HelpAlreadyRaised.RoleIndexBits[2];
								HelpAlreadyRaised.TailLength[i] = HelpAlreadyRaised.TailLength[2];
								break;
							default:
								HelpAlreadyRaised.RoleIndexBits[i] = IsRelativePath(z);
								HelpAlreadyRaised.TailLength[i] = CloneAndSet(z);
								break;
						}
					}
				}
			}
			return HelpAlreadyRaised;
		}

		/// <summary>
		/// Reads one 4-byte integer into the shared buffer and decodes it in the machine's byte
		/// order via BitConverter.
		/// </summary>
		private static int DispatchByType(Stream NewStartTime, byte[] RequestFormat)
		{
			Sh.Read(NewStartTime, RequestFormat, 0, RequestFormat.Length);
			return BitConverter.ToInt32(RequestFormat, 0);
		}

		private static uint InsertObject(Stream RuleType, byte[] IsResolved)
		{
			Sh.Read(RuleType, IsResolved, 0, IsResolved.Length);
			return BitConverter.ToUInt32(IsResolved, 0);
		}

		/// <summary>
		/// Kerning table layout: a count, then that many (uint key, int value) pairs. A repeated
		/// key overwrites the earlier value.
		/// </summary>
		private static TKerningPairs CloneAndSet(Stream Clients)
		{
			byte[] Bb = new byte[4];
			int Count = DispatchByType(Clients, Bb);
			TKerningPairs d = new TKerningPairs();
			for (int i = 0; i < Count; i++)
			{
				uint c = InsertObject(Clients, Bb);
				d[c] = DispatchByType(Clients, Bb);
			}
			return d;
		}


		/// <summary>
		/// Width table layout: a count followed by that many 4-byte integers.
		/// </summary>
		private static int[] IsRelativePath(Stream MainWindow)
		{
			byte[] Bb = new byte[4];
			int Count = DispatchByType(MainWindow, Bb);
			int[] PEmps = new int[Count];
			for (int i = 0; i < Count; i++)
			{
				PEmps[i] = DispatchByType(MainWindow, Bb);
			}
			return PEmps;
		}
	}

	/// <summary>
	/// Output stream used by the PDF writer. Pending end-of-text tokens, compression, object-stream
	/// collection and signing all pass through here.
	/// </summary>
	internal class BaseSource : IDisposable
	{
		/// <summary>
		/// Final target of all writes: either the caller's stream or a VarExpr wrapping it when
		/// signing.
		/// </summary>
		private readonly Stream AlphaLower;
		/// <summary>
		/// The same object as AlphaLower when signing, otherwise null. The signing members below
		/// require it.
		/// </summary>
		[Borrower] private readonly VarExpr UserName;
		private bool OutputValues;
		private GroupBy Serialized;
		/// <summary>
		/// Set by callers to request that the end-of-text token in Sorted be written before the
		/// next output. Each write path clears it after emitting the token.
		/// </summary>
		internal bool XmlComment;
		private readonly byte[] Sorted;
		private readonly TPdfSignature LinqKeywords;
		private readonly TPdfSigner IsByRef;
		private readonly TPdfType NoToken;
		private TMultipleSubst HtmlMeta;
		private bool TextEncoding;
		private readonly bool ShowNextPage;
		private readonly TPdfVersion Server;

		/// <summary>
		/// With a signature, a signer must be obtainable from its factory, otherwise construction
		/// throws. Without a signature, writes go straight to ControlWorkQ.
		/// </summary>
		internal BaseSource(Stream ControlWorkQ, TPdfSignature MappedType, TPdfType PaintBrushes, bool SpaRoom14, TPdfVersion RecreateState)
		{
			NoToken = PaintBrushes;
			Server = RecreateState;

			Sorted = BoxedDateTime.FCVTCIL.GetBytes(TPdfTokens.GetString(TPdfToken.CommandEndText) + TPdfTokens.NewLine);

			LinqKeywords = MappedType;
			if (LinqKeywords != null)
			{
				if (LinqKeywords.SignerFactory != null) IsByRef = LinqKeywords.SignerFactory.CreateSigner();
				else PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
			}
			if (IsByRef == null) AlphaLower = ControlWorkQ;
			else AlphaLower = new VarExpr(ControlWorkQ, IsByRef);

			UserName = AlphaLower as VarExpr;
			ShowNextPage = SpaRoom14;
		}

		public bool Bodies
		{
			get
			{
				return LinqKeywords != null;
			}
		}

		/// <summary>
		/// Turns stream compression on or off. Turning it on only when it was off begins a new
		/// compressed block, reusing one GroupBy. Turning it off flushes the finished block to the
		/// output, so every on/off pair yields one compressed chunk.
		/// </summary>
		public bool LabeledLatLngs
		{
			set
			{
				if (value && ! OutputValues) //only if changed =>new stream.
				{
					if (Serialized == null) Serialized = new GroupBy();
					Serialized.GetStreamCount();
				}
				else if (! value && OutputValues && Serialized != null)
				{
					Serialized.AsJsonBytes(AlphaLower);
				}
				OutputValues = value;
			}
			get {return OutputValues;}
		}
		/// <summary>
		/// One-shot compression of a whole array, independent of this instance's state.
		/// </summary>
		public static byte[] ReadAttributes(byte[] JumpOrigins)
		{
			using (GroupBy d = new GroupBy())
			using (MemoryStream ms = new MemoryStream())
			{
				d.TestUtc(JumpOrigins, 0, ms);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Emits any pending end-of-text token, compressed or raw according to the current mode.
		/// </summary>
		public void ParseFatMethod()
		{
			if (OutputValues)
			{
				if (XmlComment)
				{
					Serialized.TestPower(Sorted, 0, AlphaLower);
					XmlComment = false;
				}
			}
			else if (XmlComment)
			{
				AlphaLower.Write(Sorted, 0, Sorted.Length);
				XmlComment = false;
			}
		}

		public void SetMemberValue(byte[] ExceptionInfo)
		{
			MoveViewRight(ExceptionInfo, 0, ExceptionInfo.Length);
		}

		/// <summary>
		/// Central write path. While an object stream is collecting, data goes only to the
		/// collector. Otherwise the pending token is emitted first, so it keeps its place ahead of
		/// the data.
		/// </summary>
		public void MoveViewRight(byte[] TimeExecution, int CountChanging, int CurrentVal)
		{
			if (Inputs)
			{
				HtmlMeta.RecordedLog(TimeExecution, CountChanging, CurrentVal);
				return;
			}

			if (OutputValues)
			{
				if (XmlComment)
				{
					Serialized.TestPower(Sorted, 0, AlphaLower);
					XmlComment = false;
				}
				Serialized.LocalTimeTest(TimeExecution, CountChanging, CurrentVal, AlphaLower);
			}
			else
			{
				if (XmlComment)
				{
					AlphaLower.Write(Sorted, 0, Sorted.Length);
					XmlComment = false;
				}

				AlphaLower.Write(TimeExecution, CountChanging, CurrentVal);
			}
		}

		/// <summary>
		/// Flushes the pending token before handing out the raw stream, so direct writes by the
		/// caller land after it.
		/// </summary>
		public Stream WriteArray()
		{
			ParseFatMethod();
			return AlphaLower;
		}

		public long InnerRule{get{return AlphaLower.Length;}}


		/// <summary>
		/// Current output position. This is the value stored as an object's offset in the
		/// cross-reference table.
		/// </summary>
		public long AutoShowDelay{get{return AlphaLower.Position;}}

		public long IsSparse{get{return UserName.Anonymous;}}

		/// <summary>
		/// Starts holding back output after a gap of MobileUrl bytes. Only valid when signing.
		/// </summary>
		public void ResetLastError(int MobileUrl){UserName.TestNestedOr(MobileUrl);}
		/// <summary>
		/// Completes the signature and fills the reserved gap. See VarExpr.GetYFromValue.
		/// </summary>
		public void RepairDatabase(byte[] Assistant, int IsProbingOnly){UserName.GetYFromValue(Assistant, IsProbingOnly);}
		internal int Context()
		{
			return IsByRef.EstimateLength();
		}

		/// <summary>
		/// True while an object stream is open and not currently being written out. TextEncoding
		/// makes the collector's own writes go to the real output instead of back into itself.
		/// </summary>
		internal bool Inputs
		{
			get
			{
				return HtmlMeta != null && ! TextEncoding;
			}
		}

		/// <summary>
		/// Closes any open object stream and opens a new one. PDF 1.3 has no object streams, so
		/// nothing is collected for that version.
		/// </summary>
		internal void SendCommand(AnyActionMatch NodeView)
		{
			if (Server == TPdfVersion.Pdf13)
			{
				return;
			}

			ToCapiKeyBlob(NodeView);
			HtmlMeta = new TMultipleSubst(ShowNextPage);
		}
		/// <summary>
		/// Writes the collected objects out with collection suspended, then disposes the collector.
		/// The try/finally resets the flag even if writing fails.
		/// </summary>
		internal void ToCapiKeyBlob(AnyActionMatch PreField)
		{
			if (HtmlMeta != null)
			{
				TextEncoding = true;
				try
				{
					HtmlMeta.SplitLines(this, PreField);
				}
				finally
				{
					TextEncoding = false;
				}
				HtmlMeta.Dispose();
				HtmlMeta = null;
			}
		}

		/// <summary>
		/// Registers object ItemsMoved in the open object stream. A collector already holding more
		/// than 90 objects is written out and replaced first.
		/// </summary>
		internal void BuildOrQuery(AnyActionMatch IsError, int ItemsMoved)
		{
			if (!Inputs) return;
			if (HtmlMeta.FileSize > 90) //We don't know the largest item that will be addded, but generally 
			{
				//holdsRecords / items is smaller than 8, so if we still have 90 then we need to expand
				ToCapiKeyBlob(IsError);
				SendCommand(IsError);
			}

			HtmlMeta.PauseJob(ItemsMoved);
		}

		/// <summary>
		/// Reserves the object number of the open object stream on first request (CacheEntries
		/// below 0) and returns the same number afterwards. Returns -1 when not collecting.
		/// </summary>
		internal int AskForEmail(AnyActionMatch QueryProtocol)
		{
			if (! Inputs) return -1;

			if (HtmlMeta.CacheEntries < 0) HtmlMeta.CacheEntries = QueryProtocol.PeekUpperChar();
			return HtmlMeta.CacheEntries;
		}

		/// <summary>
		/// Index within the open object stream of the most recently added object, or -1 when not
		/// collecting.
		/// </summary>
		internal int IsSslRequired
		{
			get
			{
				if (!Inputs) return - 1;
				return HtmlMeta.FileSize - 1;
			}

		}

		#region IDisposable Members
		/// <summary>
		/// Closing the VarExpr releases its buffered data. The wrapped caller stream is only closed
		/// if VarExpr's base dispose does so.
		/// </summary>
		public void Dispose()
		{
			if (IsByRef != null) IsByRef.Dispose();
			if (Serialized != null) Serialized.Dispose();
			if (UserName != null) UserName.Close();
			if (HtmlMeta != null) HtmlMeta.Dispose();
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// False only for PDF/A-1 output.
		/// </summary>
		public bool Adapter{get{return NoToken != TPdfType.PDFA1;}}
	}


	/// <summary>
	/// A stream that keeps back the signature until we finish writing.
	/// At that point we will compile the signature with all data in it, put it in the stream
	/// and returning the stream to its original state with all the signature written.
	/// </summary>
	internal class VarExpr: Stream
	{
		/// <summary>
		/// Caller's stream. It receives bytes directly, except while output is being held back.
		/// </summary>
		private readonly Stream OpacitySlider;
		[Borrower]private readonly TPdfSigner RuleSetDict;
		/// <summary>
		/// Non-null between TestNestedOr and GetYFromValue. Its MinimumLength buffers everything
		/// written after the reserved gap.
		/// </summary>
		private JsonTokenType ReadAloud;
		/// <summary>
		/// Size in bytes of the reserved gap that GetYFromValue must fill exactly.
		/// </summary>
		private int ReorderEvents;
			 
		internal VarExpr(Stream DataTokens, TPdfSigner HasThis)
		{
			OpacitySlider = DataTokens;
			RuleSetDict = HasThis;
			ReadAloud = null;
			ReorderEvents = 0;
		}

		#region Stream Members

		public override bool CanRead {get {return false;}}

		public override bool CanSeek {get {return false;}}

		public override bool CanWrite {get {return TrustedIndicators.CanWrite;}}

		/// <summary>
		/// Flushing is refused while output is held back, because the buffered tail is not yet in
		/// the target.
		/// </summary>
		public override void Flush()
		{
			if (ReadAloud != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
			TrustedIndicators.Flush();
		}


		/// <summary>
		/// Counts the unwritten gap and the buffered tail, so lengths and offsets computed during
		/// hold-back match the final file.
		/// </summary>
		public override long Length
		{
			get 
			{
				if (ReadAloud == null) return OpacitySlider.Length;
				return OpacitySlider.Length + ReorderEvents + ReadAloud.IsFamily;
			}
		}

		public override long Position
		{
			get
			{
				if (ReadAloud == null) return OpacitySlider.Position;
				return OpacitySlider.Position + ReorderEvents + ReadAloud.IsFamily;
			}

			set 
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
		}


		/// <summary>
		/// Bytes reach the signer immediately only before hold-back begins. The held-back tail is
		/// fed to it later, after the gap contents.
		/// </summary>
		public override void Write(byte[] Predecessors, int IsRetryable, int ModifierToken)
		{
			if (ReadAloud == null) RuleSetDict.Write(Predecessors, IsRetryable, ModifierToken);
			TrustedIndicators.Write(Predecessors, IsRetryable, ModifierToken);
		}

		public override int Read(byte[] InLock, int Bindings, int Identifier)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		public override long Seek(long ElementTrie, SeekOrigin CancelCommand)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		public override void SetLength(long LengthLength)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		#endregion


		/// <summary>
		/// Where writes currently go: the caller's stream, or the hold-back buffer.
		/// </summary>
		private Stream TrustedIndicators{get{return ReadAloud == null ? OpacitySlider : ReadAloud.MinimumLength;}}

		internal long Anonymous
		{
			get
			{
				return OpacitySlider.Length;
			}
		}

		/// <summary>
		/// Positions reported from here on skip LivePreview bytes, which GetYFromValue will later
		/// supply.
		/// </summary>
		internal void TestNestedOr(int LivePreview)
		{
			ReorderEvents = LivePreview;
			ReadAloud = new JsonTokenType();
		}

		private static byte[] DeleteWikiPage(byte ValidationData, int Selectors)
		{
			byte[] r = new byte[Selectors];
			for (int i = 0; i < Selectors; i++)
			{ r[i] = ValidationData; }
			return r;
		}

		/// <summary>
		/// Fills the gap with a Counter3-byte signature field, then BTreeLocations, then space
		/// padding. The signer sees everything except the signature field itself. For example, with
		/// a gap of 100, Counter3 60 and 10 bytes of data, 30 spaces are added.
		/// </summary>
		internal void GetYFromValue(byte[] BTreeLocations, int Counter3)
		{
			RuleSetDict.Write(BTreeLocations, 0, BTreeLocations.Length);
			if (Counter3 + BTreeLocations.Length > ReorderEvents) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);

			// Padding is sized so the signature field, data and padding together are exactly
			// ReorderEvents bytes, keeping the reported offsets valid.
			byte[] pad2 = DeleteWikiPage ((byte)' ', ReorderEvents - (Counter3 + BTreeLocations.Length));
			RuleSetDict.Write(pad2, 0, pad2.Length);

			byte[] rem = ReadAloud.MinimumLength.ToArray();
			ReadAloud.Dispose();
			ReadAloud = null;
			RuleSetDict.Write(rem, 0, rem.Length);
			// The signature can only be computed after the held-back tail has been fed, so the
			// tail is read out of the buffer first.
			byte[] sig = RuleSetDict.GetSignature();

			byte[] sigArr = BoxedDateTime.FCVTCIL.GetBytes("<" + PairingHeap.ColumnText16(sig, false));
			OpacitySlider.Write(sigArr, 0, sigArr.Length);
			// The field is '<', the encoded signature, zero bytes up to Counter3 - 1, then '>'.
			// Throws when the encoded signature does not leave room for the closing '>'.
			if (sigArr.Length > Counter3 - 1) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);
			for (int i = sigArr.Length; i < Counter3 - 1; i++)
			{ OpacitySlider.WriteByte((byte)0); }
			OpacitySlider.Write(BoxedDateTime.FCVTCIL.GetBytes(">"), 0, 1);
			
			// After the signature field, the same bytes the signer received are written in the
			// same order.
			OpacitySlider.Write(BTreeLocations, 0, BTreeLocations.Length);
			OpacitySlider.Write(pad2, 0, pad2.Length);
			OpacitySlider.Write(rem, 0, rem.Length);

		}

		protected override void Dispose(bool AssemblyId)
		{
			if (AssemblyId)
			{
				if (ReadAloud != null) ReadAloud.Dispose();
				ReadAloud = null;
			}
			base.Dispose (AssemblyId);
		}
	}

	/// <summary>
	/// List of ints filled from a collection. Used to sort dictionary keys.
	/// </summary>
	internal class LocalVarSig: List<int>
	{
		internal LocalVarSig(ICollection<int> IsConnected): base(IsConnected)
		{
		}
	}

	/// <summary>
	/// Unicode value for one glyph. FlagSynthetic is the first code point, and Medium holds any
	/// further code points of a ligature.
	/// </summary>
	internal struct SeatQuantity
	{
		public readonly    int             FlagSynthetic ;
		public readonly	   int[]           Medium;

		public SeatQuantity(int ControlPoints)
		{
			FlagSynthetic = ControlPoints;
			Medium = null;
		}
		public SeatQuantity(int AccessCode, int[] IsInDesignTool)
		{
			FlagSynthetic = AccessCode;
			Medium = IsInDesignTool;
		}
		/// <summary>
		/// Number of code points: 1 plus the ligature extras.
		/// </summary>
		public int CorEval2
		{
			get 
			{
				if (Medium == null) return 1;
				return 1 + Medium.Length;
			}
		}

		/// <summary>
		/// Index 0 gives the first code point. Index k gives Medium[k - 1], so it fails for k &gt;
		/// 0 when Medium is null.
		/// </summary>
		internal int GetAccountById(int RequestedScope)
		{
			if (RequestedScope == 0) return FlagSynthetic;
			return Medium[RequestedScope - 1];

		}
	}
	/// <summary>
	/// Collects glyph-to-Unicode mappings and renders them as ToUnicode CMap sections.
	/// </summary>
	internal class AMB_ModeConsts
	{
		private readonly Dictionary<int, SeatQuantity> Inherits;
		public AMB_ModeConsts()
		{
			Inherits = new Dictionary<int, SeatQuantity>();
		}

		/// <summary>
		/// Glyph 0 is always mapped to code point 0 whatever is passed. For other glyphs the first
		/// mapping recorded wins and later ones are ignored.
		/// </summary>
		public void ReadCallSite(int MediaType, SeatQuantity GroupName)
		{
			if (MediaType == 0)
			{
				Inherits[0] = new SeatQuantity(0); //notdef
				return;
			}

			if (Inherits.ContainsKey(MediaType)) return;
			Inherits[MediaType] = GroupName;
		}

		/// <summary>
		/// Hex code in angle brackets, at least 4 digits. For example, 65 gives &lt;0041&gt;.
		/// </summary>
		private static string ResizeImage(int Boolean2)
		{
			return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", Boolean2);
		}

		/// <summary>
		/// Walks sorted glyph ids and groups consecutive ones. A group of one becomes a bfchar
		/// line. A longer group becomes a bfrange, either "&lt;start&gt;&lt;end&gt;&lt;first&gt;"
		/// when the Unicode values also step by one, or "&lt;start&gt;&lt;end&gt;[values]"
		/// otherwise. Returns an empty string when nothing was added.
		/// </summary>
		public string VisitParameter()
		{
			StringBuilder sBfChar = new StringBuilder();
			StringBuilder sRanges = new StringBuilder();

			LocalVarSig LvSig = new LocalVarSig(Inherits.Keys);
			LvSig.Sort();

			if (LvSig.Count <= 0) return string.Empty;
			int defineRanges = 0;
			int defineChar = 0;

			int chars = Convert.ToInt32(LvSig[0], CultureInfo.InvariantCulture);
			int lastChar = chars;
			SeatQuantity match = Inherits[chars];

			// True while every step in the current group has been a +1 Unicode step with no
			// ligatures, allowing the compact range form.
			bool canRange = true; 

			// The extra final pass uses newChar equal to lastChar, which cannot extend the group,
			// so the last group is always written.
			for (int i = 1; i <= LvSig.Count; i++)
			{
				int newChar = i == LvSig.Count ? lastChar : LvSig[i];
				SeatQuantity newCharMatch = i == LvSig.Count ? new SeatQuantity(0) : Inherits[newChar];

				// A Unicode step counts as consecutive only between plain code points, and only if
				// neither the new glyph id nor its Unicode value starts a new 256 block.
				bool isconsecutivePrevious = newCharMatch.Medium == null
					&& match.Medium == null
					&& newCharMatch.FlagSynthetic == match.FlagSynthetic + 1
					&& (newCharMatch.FlagSynthetic & 0xff) != 0 //No wrapped arround
					&& (newChar & 0xff) != 0; //no rollover
				// A group may not cross a 256 boundary of glyph ids. Within that, it grows when it
				// is already in array form, is still under 3 glyphs, or stays consecutive. For
				// example, 5, 6, 7 mapping to 41, 50, 43 extend in array form.
				if (lastChar + 1 == newChar && (newChar & 0xff) != 0 && ((!canRange || newChar - chars < 3) || isconsecutivePrevious))
				{
					lastChar = newChar;
					// Once one step breaks the +1 pattern, the group stays in array form for the
					// rest of its length.
					if (canRange) canRange = isconsecutivePrevious;
					match = newCharMatch;
					continue; //We can put this in a range
				}

				if (chars < lastChar)
				{
					sRanges.Append(ResizeImage(chars));
					sRanges.Append(ResizeImage(lastChar));
					// Compact form: only the starting Unicode value is written, and readers
					// increment it for the following glyphs.
					if (canRange) sRanges.Append(ResizeImage(MainSetup(Inherits[chars].FlagSynthetic)));
					else
					{
						sRanges.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
						for (int j = chars; j <= lastChar; j++)
						{
							sRanges.Append(GenVarValue(Inherits[j]));
						}
						sRanges.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
					}
					sRanges.Append('\n');
					defineRanges++;
				}
				else
				{
					sBfChar.Append(ResizeImage(chars));
					sBfChar.Append(GenVarValue(Inherits[chars]));
					sBfChar.Append('\n');
					defineChar++;
				}

				// The glyph that did not fit starts the next group with compact form allowed
				// again.
				lastChar = newChar;
				chars = newChar;
				canRange = true;
				match = newCharMatch;
			}

			string res = string.Empty;
			if (defineChar > 0)
			{
				res = res + defineChar.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n" + sBfChar + TPdfTokens.GetString(TPdfToken.endbfchar) + "\n";
			}

			if (defineRanges > 0)
			{
				res = res + defineRanges.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" + sRanges + TPdfTokens.GetString(TPdfToken.endbfrange) + "\n";
			}
			return res;
		}

		/// <summary>
		/// Code points above the BMP become a UTF-16 surrogate pair packed high-then-low. For
		/// example, 0x1F600 becomes 0xD83DDE00 and prints as 8 hex digits.
		/// </summary>
		private static int MainSetup(int Address1)
		{
			if (Address1 < 0x10000) return Address1;
			Address1 -= 0x10000;
			return (0xd800 + Address1 / 1024) << 16 | (0xdc00 + Address1 % 1024);
		}

		/// <summary>
		/// Plain mappings print as one hex code. Ligatures print all their code points inside one
		/// pair of brackets, e.g. &lt;00660069&gt;. More than 254 extra code points throws.
		/// </summary>
		private static string GenVarValue(SeatQuantity RelyingParty)
		{
			if (RelyingParty.Medium == null) return ResizeImage(MainSetup(RelyingParty.FlagSynthetic));
			if (RelyingParty.Medium.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion); //First match has to be a non ligature. all ligatures (2 - n entries), should have an entry in the list.
			StringBuilder ligature = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", MainSetup(RelyingParty.FlagSynthetic)));
			for (int i = 0; i < RelyingParty.Medium.Length; i++)
			{
				ligature.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", MainSetup(RelyingParty.Medium[i])));
			}
			ligature.Append('>');
			return ligature.ToString();
		}

		/// <summary>
		/// Whether a glyph id already has a mapping.
		/// </summary>
		internal bool UpdateHash(int TraceLevel)
		{
			return Inherits.ContainsKey(TraceLevel);
		}
	}


	/// <summary>
	/// Pairs a string with a callback that produces a string from the output stream and the
	/// cross-reference table.
	/// </summary>
	internal struct StartOption
	{
		public readonly string TheMimetypes;
		public readonly Func<BaseSource, AnyActionMatch, string> OriginalStart;

		public StartOption(string ProductName, Func<BaseSource, AnyActionMatch, string> IgnoreAreaUrl)
		{
			TheMimetypes = ProductName;
			OriginalStart = IgnoreAreaUrl;
		}
	}
	internal struct DefTypeParser
	{

		public string[] SuccessMode;
		public int Defaulto;

        public DefTypeParser(string[] Devices, int SectionType)
        {
			SuccessMode = Devices;
			Defaulto = SectionType;
        }
        /// <summary>
        /// Maps the bold and italic bits of PDF font flags to a font style. Other bits are ignored.
        /// </summary>
        internal static TUIFontStyle ListAllAsync(int LocalInstance)
		{
			TUIFontStyle r = TUIFontStyle.Regular;
			if ((LocalInstance & (int)TPdfFontFlags.FontBold) != 0) r |= TUIFontStyle.Bold;
			if ((LocalInstance & (int)TPdfFontFlags.FontItalic) != 0) r |= TUIFontStyle.Italic;
			return r;
		}
	}

	/// <summary>
	/// Pair of ints ordered by PreDelivery only, so items with equal PreDelivery compare as equal
	/// whatever Foldings holds.
	/// </summary>
	internal class RuntimeDispose: IComparable
	{
		internal int PreDelivery;
		internal int Foldings;
		internal RuntimeDispose(int ShouldBeMapped, int GotDefault)
		{
			PreDelivery = ShouldBeMapped;
			Foldings = GotDefault;
		}

		/// <summary>
		/// Any object that is not a RuntimeDispose, including null, sorts as greater than this one.
		/// </summary>
		public int CompareTo(object UrlData)
		{
			RuntimeDispose ColorId = UrlData as RuntimeDispose;
			if (ColorId == null) return - 1;
			return PreDelivery.CompareTo(ColorId.PreDelivery);
		}
	}
	internal sealed class WithClause: Dictionary<string, CommandB>
	{
	}
	internal sealed class SelectClause: List<HsvColor>
	{
	}
	/// <summary>
	/// Four ints written out as a space-separated line by TestNullKey.
	/// </summary>
	internal struct StringOperator
	{
		internal int ContactsPhotos;
		internal int LineNumber;
		internal int TheHttpContext;
		internal int Alternate;

		internal StringOperator(int NoSpellCheck, int HttpCache, int InnerSelector, int IsNotNull)
		{
			ContactsPhotos = NoSpellCheck;
			TheHttpContext = InnerSelector;
			LineNumber=HttpCache;
			Alternate = IsNotNull;
		}
		/// <summary>
		/// Rescales each value from a Branch-unit scale to thousandths, truncating toward zero. For
		/// example, 500 with Branch 2048 gives 244. Branch must not be zero.
		/// </summary>
		internal string TestNullKey(int Branch)
		{
			return ((int)(ContactsPhotos * 1000.0 / Branch)).ToString(CultureInfo.InvariantCulture) + " " + ((int)(LineNumber * 1000.0 / Branch)).ToString(CultureInfo.InvariantCulture) + " " + ((int)(TheHttpContext * 1000.0 / Branch)).ToString(CultureInfo.InvariantCulture) + " " + ((int)(Alternate * 1000.0 / Branch)).ToString(CultureInfo.InvariantCulture);
		}
	}
}
