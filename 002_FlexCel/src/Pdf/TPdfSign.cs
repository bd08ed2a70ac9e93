/*
 * Supports writing a signed PDF and packing objects into one object stream. TFChunk is a
 * write-only stream that passes bytes both to the output and to a TPdfSigner until GetSalt
 * reserves a gap. After that, writes are held in memory, and OnStatus later fills the gap, feeds
 * the signer, writes the signature hex and flushes the held bytes. ConsumerInfo collects object
 * bodies with their offsets through NotPseudoClass and SetOut, and SetToZero then emits them as a
 * single /ObjStm object. GetSalt must come before OnStatus, and OnStatus ends the buffering state.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;
using System.Text;

namespace FlexCel.Pdf
{

	/// <summary>
	/// Forward-only stream whose Position and Length report where bytes will land once the reserved
	/// gap is filled, so callers can compute offsets while the tail is still buffered.
	/// </summary>
	internal class TFChunk : Stream
	{
		private readonly Stream ExplodesEntry;
		[Borrower]
		private readonly TPdfSigner GetKeyNamesDouble;
		/// <summary>
		/// Non-null only between GetSalt and OnStatus; while set, writes go to its memory buffer
		/// instead of ExplodesEntry and skip the signer.
		/// </summary>
		private GenericArg CheckCalibre;
		/// <summary>
		/// Number of bytes reserved by GetSalt; OnStatus must fill exactly this many.
		/// </summary>
		private int FullcoverageArray;

		internal TFChunk(Stream tocUrl, TPdfSigner inputsLine)
		{
			ExplodesEntry = tocUrl;
			GetKeyNamesDouble = inputsLine;
			CheckCalibre = null;
			FullcoverageArray = 0;
		}

		public override bool CanRead
		{
			get
			{
				return false;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return CurrentStream.CanWrite;
			}
		}

		public override void Flush()
		{
			// Flushing while bytes are held for the signature gap is an internal error, since
			// those bytes cannot reach the output until OnStatus runs.
			if (CheckCalibre != null)
				FlxMessages.ThrowException(FlxErr.ErrInternal);

			CurrentStream.Flush();
		}

		public override long Length
		{
			get
			{
				if (CheckCalibre == null)
					return ExplodesEntry.Length;

				// Example: 1000 bytes written, 8000 reserved and 200 buffered gives 9200, the
				// length the output will have after OnStatus; checked throws on overflow.
				return checked(ExplodesEntry.Length + FullcoverageArray + CheckCalibre.Size);
			}
		}

		public override long Position
		{
			get
			{
				if (CheckCalibre == null)
					return ExplodesEntry.Position;

				return checked(ExplodesEntry.Position + FullcoverageArray + CheckCalibre.Size);
			}
			set
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			// Before the gap exists every byte is also hashed by the signer; afterwards the signer
			// gets the buffered bytes in one piece inside OnStatus.
			if (CheckCalibre == null)
				GetKeyNamesDouble.Write(buffer, offset, count);

			CurrentStream.Write(buffer, offset, count);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		public override void SetLength(long value)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		private Stream CurrentStream
		{
			get
			{
				if (CheckCalibre != null)
					return CheckCalibre.Buffer;

				return ExplodesEntry;
			}
		}

		/// <summary>
		/// Bytes actually written to the wrapped stream, excluding the reserved gap and the
		/// buffered tail.
		/// </summary>
		internal long Count
		{
			get
			{
				return ExplodesEntry.Length;
			}
		}

		/// <summary>
		/// Reserves length bytes and sends all further writes to a fresh in-memory buffer.
		/// </summary>
		internal void GetSalt(int length)
		{
			FullcoverageArray = length;
			CheckCalibre = new GenericArg();
		}


		/// <summary>
		/// Returns count copies of the given byte; a count of 0 yields an empty array.
		/// </summary>
		private static byte[] FromRgb(byte gray, int count)
		{
			byte[] ret = new byte[count];
			for (int i = 0; i < count; i++)
				ret[i] = gray;

			return ret;
		}

		/// <summary>
		/// Fills the reserved gap. The signer receives startLine, the space padding and the
		/// buffered tail, but not the range bytes that hold the signature. The output then gets
		/// '&lt;', the signature hex, '0' fill and '&gt;' (range bytes in all), followed by
		/// startLine, the padding and the tail, so the gap is exactly FullcoverageArray bytes.
		/// </summary>
		internal void OnStatus(byte[] startLine, int range)
		{
			GetKeyNamesDouble.Write(startLine, 0, startLine.Length);

			// The signature slot plus startLine must fit inside the reservation.
			if (startLine.Length + range > FullcoverageArray)
				PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);

			// Example: 100 reserved, a 10-byte startLine and range 60 give 30 spaces.
			byte[] gray = FromRgb(0x20, FullcoverageArray - (startLine.Length + range));
			GetKeyNamesDouble.Write(gray, 0, gray.Length);

			byte[] endLine = CheckCalibre.Buffer.ToArray();
			CheckCalibre.Dispose();
			CheckCalibre = null;

			GetKeyNamesDouble.Write(endLine, 0, endLine.Length);

			byte[] textRun = GetKeyNamesDouble.GetSignature();
			byte[] sb = HtmlOptions.EndLineKey.GetBytes("<" + PdfConvert.HexToString(textRun, false));

			ExplodesEntry.Write(sb, 0, sb.Length);
			if (sb.Length > range - 1)
				PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);

			// Zero-fill up to range-1 bytes so that, with the closing '>', the slot is exactly
			// range bytes; e.g. a 41-byte sb and range 60 gets 18 '0' bytes.
			for (int i = sb.Length; i < range - 1; i++)
			{
				ExplodesEntry.WriteByte(0x30);
			}

			ExplodesEntry.Write(HtmlOptions.EndLineKey.GetBytes(">"), 0, 1);
			
			// Written after the slot in the same order the signer saw them, so every hashed byte
			// appears in the output with only the slot left out.
			ExplodesEntry.Write(startLine, 0, startLine.Length);
			ExplodesEntry.Write(gray, 0, gray.Length);
			ExplodesEntry.Write(endLine, 0, endLine.Length);
		}

		protected override void Dispose(bool disposing)
		{
			// Releases only a pending buffer; the wrapped stream and the signer are not disposed
			// here.
			if (disposing)
			{
				if (CheckCalibre != null)
					CheckCalibre.Dispose();
				CheckCalibre = null;
			}
			
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Owns the MemoryStream that holds bytes written after the gap; Size is its current length.
	/// </summary>
	internal class GenericArg : IDisposable
	{
		private readonly MemoryStream GetEventsInit;
		
		
		internal GenericArg()
		{
			GetEventsInit = new MemoryStream();
		}

		internal MemoryStream Buffer
		{
			get
			{
				return GetEventsInit;
			}
		}

		internal long Size
		{
            get
            {
                return GetEventsInit.Length;
            }
     
		}

		#region IDisposable Members

		public void Dispose()
		{
			GetEventsInit.Close();

			GC.SuppressFinalize(this);
		}

		#endregion
	}

	/// <summary>
	/// Pairs the int passed to NotPseudoClass with the body offset at that moment.
	/// </summary>
	internal struct WithStatement
	{
		public readonly int ExpectedHash;
		public readonly long RelativeUri;

		public WithStatement(int keySizeInBytes, long destNext)
		{
			this.ExpectedHash = keySizeInBytes;
			this.RelativeUri = destNext;
		}
	}

	/// <summary>
	/// Accumulates object bodies for one object stream; SubName selects compression of the header
	/// and bodies together.
	/// </summary>
	internal class ConsumerInfo : IDisposable
	{
		private readonly MemoryStream SubMem = new MemoryStream();
		/// <summary>
		/// Object number used when SetToZero writes the stream; -1 until a caller sets it.
		/// </summary>
		public int FdLiteral;
		private readonly List<WithStatement> ForEachIndex = new List<WithStatement>();
		private readonly bool SubName;
		/// <summary>
		/// Running count of body bytes written by SetOut, recorded as the offset by NotPseudoClass.
		/// </summary>
		private long HashMax;
		public ConsumerInfo(bool dirAsArgs)
		{
			FdLiteral = -1;
			SubName = dirAsArgs;
		}

		/// <summary>
		/// Call this before writing the entry's body with SetOut, so the recorded offset points at
		/// the body's start.
		/// </summary>
		public void NotPseudoClass(int keySizeInBytes)
		{
			ForEachIndex.Add(new WithStatement(keySizeInBytes,HashMax));
        }

		public void SetOut(byte[] data, int offset, int count)
		{
			SubMem.Write(data, offset, count);
            HashMax += count;
		}

		/// <summary>
		/// Writes nothing when no entry was recorded. /First is the uncompressed header length, and
		/// /Length covers both arrays, which is the compressed size when SubName is set because
		/// values is then empty.
		/// </summary>
		public void SetToZero(SecondChrome tokenizer, PopType tokenWriter)
		{
			if (ForEachIndex.Count == 0)
				return;

			int keyArraySize;
			byte[] keys = RepeatArgsLength(out keyArraySize);

			byte[] keyMap;
			byte[] values;
			IndexOnConst(keys, out keyMap, out values);

			BodyExpr.ErrorMessage4(tokenWriter, tokenizer, FdLiteral);
			NLogApiMerger.GetTokenSecret(tokenizer);
			NLogApiMerger.HandleCreated(tokenizer, TPdfToken.TypeName, TPdfToken.ObjStmName);
			NLogApiMerger.SetEnd(tokenizer, TPdfToken.LengthName, keyMap.Length + values.Length);
			NLogApiMerger.SetEnd(tokenizer, TPdfToken.NName, ForEachIndex.Count);
			NLogApiMerger.SetEnd(tokenizer, TPdfToken.FirstName, keyArraySize);

			if (SubName)
				GuidUtil.ReadMapping(tokenizer);

			NLogApiMerger.AddFieldLayout(tokenizer);
			GuidUtil.GetTokenName(tokenizer);
			tokenizer.TryGetBySecond(keyMap);
			// values is empty in the compressed case, where keyMap already holds the whole
			// compressed stream.
			if (values.Length != 0)
				tokenizer.TryGetBySecond(values);
			GuidUtil.GetLambda(tokenizer);
			BodyExpr.SetUnchecked(tokenizer);
		}

		/// <summary>
		/// Builds the text header of "int offset " pairs, with offsets relative to the first entry,
		/// and returns its byte length in keyArraySize. Example: entries (12, 0) and (13, 45) give
		/// "12 0 13 45 ".
		/// </summary>
		private byte[] RepeatArgsLength(out int keyArraySize)
		{
			keyArraySize = 0;
			using (MemoryStream ret = new MemoryStream())
			{
				for (int i = 0; i < ForEachIndex.Count; i++)
				{
					byte[] b = HtmlOptions.EndLineKey.GetBytes(ForEachIndex[i].ExpectedHash.ToString(CultureInfo.InvariantCulture) + " " + (ForEachIndex[i].RelativeUri - ForEachIndex[0].RelativeUri).ToString(CultureInfo.InvariantCulture) + " ");
					keyArraySize += b.Length;
					ret.Write(b, 0, b.Length);
				}
				return ret.ToArray();
			}
		}

		/// <summary>
		/// When compressing, the header and bodies go through one compressor into retKeys and
		/// retValues is empty; otherwise both are returned uncompressed.
		/// </summary>
		private void IndexOnConst(byte[] keys, out byte[] retKeys, out byte[] retValues)
		{
			if (SubName)
			{
				using (RouteBuilder compressor = new RouteBuilder())
				{
				    using (MemoryStream s = new MemoryStream())
				    {
				        compressor.HashPassword();
				        compressor.IdentityTest1(keys, 0, s);
				        compressor.IdentityTest1(SubMem.ToArray(), 0, s);
				        compressor.EnterInitial(s);

				        retKeys = s.ToArray();
				        retValues = ValidateResult.GetStringIndex<byte>();
				    }
				}
			}
			else
			{
				retKeys = keys;
                retValues = SubMem.ToArray();
			}
		}


		#region IDisposable Members

		public void Dispose()
		{
			if (SubMem != null)
				SubMem.Dispose();

			GC.SuppressFinalize(this);
		}

		#endregion

		public int Count
		{
			get
			{
				return ForEachIndex.Count;
			}
		}
	}
}
