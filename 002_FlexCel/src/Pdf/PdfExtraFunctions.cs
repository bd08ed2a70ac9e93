/*
 * Holds two pieces of PDF output plumbing: standard-font tables and the main output writer.
 * XXHashUnsafe loads 16 font tables from a gzip resource when the class is first used. Each table
 * is an int array plus an EventStatus key/value table, looked up by font value plus 4 for bold and
 * 8 for italic. ModuleWriter sends each write to the active object-stream buffer (ServiceEvents),
 * else to a PubSym32 in count mode, else straight to the output, writing any pending end-text
 * bytes first. For signed documents the output is wrapped in CallEmitter. After AddBoxing,
 * CallEmitter holds later bytes in memory, and MapConstructor signs and writes them.
 */
using System;
using System.Text;

namespace FlexCel.Pdf
{
	internal static class XXHashUnsafe
	{
		[FlexCel.Core.ShouldBeReadOnly]
		private static RestfulService FontData = LoadFontData();

		internal static int[] PopFront(UnaryMutator font, FlexCel.Core.TUIFontStyle style)
		{
			return FontData.AuthKey[GetFontIndex(font, style)];
		}

		internal static EventStatus BeginAbortCopy(UnaryMutator font, FlexCel.Core.TUIFontStyle style)
		{
			return FontData.FilterSettings[GetFontIndex(font, style)];
		}

		/// <summary>
		/// E.g. font value 1, bold and italic gives 1 + 8 + 4 = 13; any sum above 15 falls outside
		/// the 16 slots and throws.
		/// </summary>
		private static int GetFontIndex(UnaryMutator font, FlexCel.Core.TUIFontStyle style)
		{
			int italic = (style & FlexCel.Core.TUIFontStyle.Italic) != 0 ? 8 : 0;
			int bold = (style & FlexCel.Core.TUIFontStyle.Bold) != 0 ? 4 : 0;
			return checked((int)font + italic + bold);
		}

		private static RestfulService LoadFontData()
		{
			RestfulService result = new RestfulService();
			result.AuthKey = new int[16][];
			result.FilterSettings = new EventStatus[result.AuthKey.Length];

			// The outer using disposes the resource stream; the GZipStream is opened with
			// leaveOpen true, so it does not close it.
			using (System.IO.Stream resource = FlexCel.Core.AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.Pdf.PdfStandardFontInfo.data.gz"))
			{
				if (resource == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
				using (System.IO.Stream data = new System.IO.Compression.GZipStream(resource, System.IO.Compression.CompressionMode.Decompress, true))
				{
					for (int i = 0; i < result.AuthKey.Length; i++)
					{
						// Slots 6, 10 and 14 are font value 2 with bold, italic or both, and share
						// slot 2's tables, so the resource holds 13 records stored in slot order.
						if (i == 6 || i == 10 || i == 14)
						{
							result.AuthKey[i] = result.AuthKey[2];
							result.FilterSettings[i] = result.FilterSettings[2];
							continue;
						}

						result.AuthKey[i] = ReadIntArray(data);
						result.FilterSettings[i] = ReadPairTable(data);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// The one 4-byte buffer is reused for every value, and BitConverter decodes it in the
		/// machine's byte order.
		/// </summary>
		private static int ReadInt32(System.IO.Stream data, byte[] buffer)
		{
			FlexCel.Core.Sh.Read(data, buffer, 0, buffer.Length);
			return BitConverter.ToInt32(buffer, 0);
		}

		private static uint ReadUInt32(System.IO.Stream data, byte[] buffer)
		{
			FlexCel.Core.Sh.Read(data, buffer, 0, buffer.Length);
			return BitConverter.ToUInt32(buffer, 0);
		}

		/// <summary>
		/// Layout: an Int32 count, then count pairs of a UInt32 key and an Int32 value; a count of
		/// zero or less gives an empty table.
		/// </summary>
		private static EventStatus ReadPairTable(System.IO.Stream data)
		{
			byte[] buffer = new byte[4];
			int count = ReadInt32(data, buffer);
			EventStatus result = new EventStatus();
			for (int i = 0; i < count; i++)
			{
				uint key = ReadUInt32(data, buffer);
				result[key] = ReadInt32(data, buffer);
			}
			return result;
		}

		/// <summary>
		/// Layout: an Int32 count followed by that many Int32 values; a negative count throws when
		/// the array is allocated.
		/// </summary>
		private static int[] ReadIntArray(System.IO.Stream data)
		{
			byte[] buffer = new byte[4];
			int count = ReadInt32(data, buffer);
			int[] result = new int[count];
			for (int i = 0; i < count; i++)
			{
				result[i] = ReadInt32(data, buffer);
			}
			return result;
		}
	}

	internal class ModuleWriter: IDisposable
	{		
		#region Tables

		private readonly System.IO.Stream OrigStream;
		[FlexCel.Core.Borrower]
		private readonly CallEmitter CallEmitter;

		private bool InCountMode;
		private FlexCel.Core.PubSym32 CountStream;
		/// <summary>
		/// When set, EndText must be written before any further bytes; RotateImage and
		/// GetCurrentUser write it once and clear the flag.
		/// </summary>
		internal bool DocA1;
		/// <summary>
		/// The CommandEndText token plus a newline, encoded once in the constructor.
		/// </summary>
		private readonly byte[] EndText;
		private readonly TPdfSignature Signature;
		private readonly TPdfSigner Signer;
		private readonly TPdfType PdfType;
		private ServiceEvents ObjectSerializer;
		private bool DisableObjectSerializer;
		private readonly bool TestStreams;
		private readonly TPdfVersion PdfVersion;

		#endregion

		/// <summary>
		/// A signature without a SignerFactory raises ErrUnassingedSignerFactory. With a signer the
		/// stream is wrapped in a CallEmitter; without one CallEmitter stays null, so the signing
		/// members below apply only to signed documents.
		/// </summary>
		internal ModuleWriter(System.IO.Stream stream, TPdfSignature signature, TPdfType pdfType, bool testStreams, TPdfVersion pdfVersion)
		{						
			PdfType = pdfType;
			PdfVersion = pdfVersion;
			EndText = ListComparer.CntUsage.GetBytes(TPdfTokens.GetString(TPdfToken.CommandEndText) + TPdfTokens.NewLine);
			Signature = signature;
			if (Signature != null)
			{
				if (Signature.SignerFactory != null) Signer = Signature.SignerFactory.CreateSigner();
				else FlexCel.Pdf.PdfMessages.ThrowException(FlexCel.Pdf.PdfErr.ErrUnassingedSignerFactory);
			}

			if (Signer == null)
				OrigStream = stream;
			else
				OrigStream = new CallEmitter(stream, Signer);
			CallEmitter = OrigStream as CallEmitter;
			TestStreams = testStreams;
		}

		#region Properties

		public bool SubProperty2
		{
			get
			{
				return Signature != null;
			}
		}

		public bool ParameterTypes
		{
			get
			{
				return InCountMode;
			}
			// Switching on creates the PubSym32 lazily and calls GetBookmark; switching off calls
			// DefineProxy against the original stream; setting the current value again only
			// reassigns it.
			set
			{
				if (value && !InCountMode)
				{
					if (CountStream == null)
						CountStream = new FlexCel.Core.PubSym32();
					CountStream.GetBookmark();
				}
				else
					if (!value && InCountMode)
					{
						if (CountStream != null) CountStream.DefineProxy(OrigStream);
					}
				InCountMode = value;
			}
		}

		#endregion

		#region SimpleMethods
		/// <summary>
		/// Runs the whole array through a fresh PubSym32 with ReadMaxKey and returns the bytes it
		/// produced.
		/// </summary>
		public static byte[] TrySubscribe(byte[] data)
		{
			using (var aesCtr = new FlexCel.Core.PubSym32())
			using (var dest = new System.IO.MemoryStream())
			{
				aesCtr.ReadMaxKey(data, 0, dest);
				return dest.ToArray();
			}
		}

		/// <summary>
		/// Writes only the pending EndText; DetectOperator calls it so that callers using the raw
		/// stream start after it.
		/// </summary>
		public void RotateImage()
		{
			if (InCountMode)
			{
				if (DocA1)
				{
					CountStream.ShowOrFocus(EndText, 0, OrigStream);
					DocA1 = false;
				}
			}
			else
			{
				if (DocA1)
				{
					OrigStream.Write(EndText, 0, EndText.Length);
					DocA1 = false;
				}
			}
		}

		public void TestSort(byte[] data)
		{
			GetCurrentUser(data, 0, data.Length);
		}
		
		/// <summary>
		/// An active object-stream buffer takes the bytes first, and on that path a pending EndText
		/// is left pending. Otherwise the pending EndText precedes the data, through the count
		/// stream or straight to the output.
		/// </summary>
		public void GetCurrentUser(byte[] value, int offset, int count)
		{
			if (SomeCoolValues)
			{
				ObjectSerializer.VariadicArgs3c(value, offset, count);
				return;
			}

			if (InCountMode)
			{
				if (DocA1)
				{
					CountStream.ShowOrFocus(EndText, 0, OrigStream);
					DocA1 = false;
				}

				CountStream.AttachEvents(value, offset, count, OrigStream);
				return;
			}
			else
			{
				if (DocA1)
				{
					OrigStream.Write(EndText, 0, EndText.Length);
					DocA1 = false;
				}

				OrigStream.Write(value, offset, count);
			}
		}

		public System.IO.Stream DetectOperator()
		{
			RotateImage();
			return OrigStream;
		}

		/// <summary>
		/// With a signer these come from CallEmitter and include the reserved signature block and
		/// the buffered bytes.
		/// </summary>
		public long IsFolded
		{
			get
			{
				return OrigStream.Length;
			}
		}

		public long Mscorlib
		{
			get
			{
				return OrigStream.Position;
			}
		}

		/// <summary>
		/// Length of the underlying output only, without reserved or buffered bytes; requires a
		/// CallEmitter.
		/// </summary>
		public long LastDocument
		{
			get
			{
				return CallEmitter.OutlineWidth;
			}
		}


		/// <summary>
		/// Must precede MapConstructor, because it creates the buffer that MapConstructor drains.
		/// </summary>
		public void AddBoxing(int reservedLength)
		{
			CallEmitter.BuildToolBar(reservedLength);
		}


		public void MapConstructor(byte[] tail, int signatureSpace)
		{
			CallEmitter.CheckToken(tail, signatureSpace);
		}


		#endregion

		#region Methods for Buffered objects

		internal int GetIntDefault()
		{
			return Signer.EstimateLength();
		}

		/// <summary>
		/// True while a buffer exists and is not being flushed by TryHandleCopy.
		/// </summary>
		internal bool SomeCoolValues
		{
			get
			{
				return ObjectSerializer != null && !DisableObjectSerializer;
			}
		}

		internal void ClearItems(ActivityDay tokens)
		{
			// For PdfVersion v14 no buffer is created, so SomeCoolValues stays false and objects
			// are written directly.
			if (PdfVersion == TPdfVersion.v14)
			{
				return;
			}

			// The previous buffer is flushed first, so its objects are not lost when it is
			// replaced.
			TryHandleCopy(tokens);
			ObjectSerializer = new ServiceEvents(TestStreams);
		}

		internal void TryHandleCopy(ActivityDay tokens)
		{
			if (ObjectSerializer == null) return;
			// Routing is disabled so the bytes WithinCircle writes through this writer reach the
			// output instead of being appended to the buffer itself; the finally block restores
			// routing even if writing throws.
			DisableObjectSerializer = true;
			try
			{
				ObjectSerializer.WithinCircle(this, tokens);
			}
			finally
			{
				DisableObjectSerializer = false;
			}

			ObjectSerializer.Dispose();
			ObjectSerializer = null;
		}

		internal void VoidTest(ActivityDay tokens, int objectId)
		{
			if (!SomeCoolValues) return;
			// Checked before adding, so a buffer holds at most 91 objects; the 92nd call flushes
			// those 91 and starts a new buffer holding only this one.
			if (ObjectSerializer.MyName > 90) 
			{
				TryHandleCopy(tokens);
				ClearItems(tokens);
			}
			// Records the object at the buffer's current offset, so call it before writing that
			// object's bytes.
			ObjectSerializer.Static(objectId);
		}

		internal int SetMax(ActivityDay tokens)
		{
			if (!SomeCoolValues) return -1;
			// The stream object's reference is allocated once per buffer, because each new
			// ServiceEvents starts at -1.
			if (ObjectSerializer.WordCollection < 0) ObjectSerializer.WordCollection = tokens.Redefine();
			return ObjectSerializer.WordCollection;
		}

		/// <summary>
		/// Index of the last recorded object in the current buffer: -1 when there is no buffer or
		/// the buffer is empty.
		/// </summary>
		internal int OffsetTable
		{
			get
			{
				if (!SomeCoolValues) return -1;
				return checked(ObjectSerializer.MyName - 1);
			}
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Does not flush the object-stream buffer; buffered objects reach the output only through
		/// an earlier TryHandleCopy.
		/// </summary>
		public void Dispose()
		{
			if (Signer != null) Signer.Dispose();
			if (CountStream != null) CountStream.Dispose();
			if (CallEmitter != null) CallEmitter.Close();
			if (ObjectSerializer != null) ObjectSerializer.Dispose();
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// False only for PDFA1 output.
		/// </summary>
		public bool FSNormalize
		{
			get
			{
				return PdfType != TPdfType.PDFA1 ;
			}
		}
	}

	/// <summary>
	/// Before BuildToolBar, each write goes to both the signer and the output. Afterwards writes go
	/// only to an in-memory TokenRegistry until CheckToken signs them and writes them out.
	/// </summary>
	internal class CallEmitter: System.IO.Stream
	{
		private readonly System.IO.Stream OutStream;
		[FlexCel.Core.Borrower]
		private readonly TPdfSigner Signer;
		private TokenRegistry SignBuffer;
		/// <summary>
		/// Useful for calculating Length and Position without have to resolve Length on the front stream.
		/// </summary>
		private int ReservedLength;
		internal CallEmitter(System.IO.Stream streamOut, TPdfSigner sign)
		{
			this.OutStream = streamOut;
			Signer = sign;

			SignBuffer = null;
			ReservedLength = 0;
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
			get { return CurrentStream.CanWrite; }
		}

		/// <summary>
		/// Flushing while bytes are buffered is an internal error, because those bytes must wait
		/// for CheckToken.
		/// </summary>
		public override void Flush()
		{
			if (SignBuffer != null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			CurrentStream.Flush();
		}

		/// <summary>
		/// While buffering, reports the final length; e.g. 1000 written + 8000 reserved + 500
		/// buffered = 9500.
		/// </summary>
		public override long Length
		{
			get
			{
				if (SignBuffer == null) return OutStream.Length;
				return checked(OutStream.Length + ReservedLength + SignBuffer.OptionKeyword);
			}
		}

		public override long Position
		{
			get
			{
				if (SignBuffer == null) return OutStream.Position;
				return checked(OutStream.Position + ReservedLength + SignBuffer.OptionKeyword);
			}
			set
			{
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			}
		}

		/// <summary>
		/// Buffered bytes skip the signer here; CheckToken feeds them to it after the tail and
		/// padding.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (SignBuffer == null) Signer.Write(buffer, offset, count);
			CurrentStream.Write(buffer, offset, count);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return 0;
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return 0;
		}

		public override void SetLength(long value)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
		}

		private System.IO.Stream CurrentStream
		{
			get
			{
				if (SignBuffer != null) return SignBuffer.FilterStart;
				return OutStream;
			}
		}

		internal long OutlineWidth
		{
			get
			{
				return OutStream.Length;
			}
		}

		internal void BuildToolBar(int reservedLength)
		{
			ReservedLength = reservedLength;
			SignBuffer = new TokenRegistry();
		}

		private static byte[] FilledArray(byte value, int count)
		{
			var res = new byte[count];
			for (int i = 0; i < count; i++)
			{
				res[i] = value;
			}
			return res;
		}

		/// <summary>
		/// The signer receives the tail, space padding up to ReservedLength, then the buffered
		/// bytes. The output gets the signature field, the tail, the padding and the buffered
		/// bytes. E.g. ReservedLength 8000, signatureSpace 7000, tail 100 gives 900 spaces, and
		/// 7000 + 100 + 900 = 8000, as Length and Position assumed.
		/// </summary>
		internal void CheckToken(byte[] tail, int signatureSpace)
		{
			Signer.Write(tail, 0, tail.Length);

			if (checked(signatureSpace + unchecked(tail.Length)) > ReservedLength) FlexCel.Pdf.PdfMessages.ThrowException(FlexCel.Pdf.PdfErr.ErrSigningLengthToSmall);

			byte[] padding = FilledArray(0x20, checked(ReservedLength - (signatureSpace + unchecked(tail.Length))));
			Signer.Write(padding, 0, padding.Length);

			var signBuf = SignBuffer.FilterStart.ToArray();
			SignBuffer.Dispose();
			SignBuffer = null;

			Signer.Write(signBuf, 0, signBuf.Length);

			byte[] sign = Signer.GetSignature();

			// The field is "<", the signature from OtherDest.PathIsRoot, zero bytes up to
			// signatureSpace - 1, then ">", exactly signatureSpace bytes, and it is the only
			// reserved part left out of the signed data.
			byte[] signData = ListComparer.CntUsage.GetBytes("<" + FlexCel.Core.OtherDest.PathIsRoot(sign, false));
			OutStream.Write(signData, 0, signData.Length);
			if (signData.Length > checked(signatureSpace - 1)) FlexCel.Pdf.PdfMessages.ThrowException(FlexCel.Pdf.PdfErr.ErrSigningLengthToSmall);
			for (int i = signData.Length; i < checked(signatureSpace - 1); i++)
			{
				OutStream.WriteByte(0);
			}
			OutStream.Write(ListComparer.CntUsage.GetBytes(">"), 0, 1);

			OutStream.Write(tail, 0, tail.Length);
			OutStream.Write(padding, 0, padding.Length);
			OutStream.Write(signBuf, 0, signBuf.Length);
		}

		/// <summary>
		/// Releases only the buffer; OutStream is not disposed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (SignBuffer != null) SignBuffer.Dispose();
				SignBuffer = null;
			}
			
			base.Dispose(disposing);
		}
	}
}
