/*
 * Stores a byte buffer of any int length as a series of 65536-byte chunks, so no single array has
 * to hold all of it. Callers can read single bytes, decode big-endian UTF-16 text, copy between
 * two such buffers, and move ranges to or from streams. Every ranged operation goes through
 * IsIndexer, which cuts a flat offset and length into pieces that each stay inside one chunk and
 * passes each piece to a callback. VisitFieldSig and SetShouldRaise work on the first chunk alone.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct AndMatcher 
	{
		/// <summary>
		/// Every chunk except the last holds exactly this many bytes. A flat offset splits into
		/// chunk index (offset / 65536) and position (offset % 65536); for example, 70000 is chunk
		/// 1, position 4464.
		/// </summary>
		public const int PriorityClass = 65536;
        /// <summary>
        /// Total length in bytes, as given to the constructor; the chunks together hold exactly
        /// this many bytes.
        /// </summary>
        private readonly int Buttons;
        private readonly byte[][] BytesPerRead;
		
		public AndMatcher(int HasEvents)
		{
			Buttons = HasEvents;
			// GetSize rounds up, so 150000 bytes need (149999 / 65536) + 1 = 3 chunks.
			BytesPerRead = new byte[GetSize(HasEvents)][];
			for (int i = 0; i < BytesPerRead.Length -1; i++) 
			{
				BytesPerRead[i] = new byte[PriorityClass];
			}
			// The last chunk takes the remainder, which is between 1 and 65536 bytes. For 150000
			// it is (149999 % 65536) + 1 = 18928, and 2 * 65536 + 18928 = 150000. A length of 0
			// yields one empty chunk.
			BytesPerRead[BytesPerRead.Length -1] = new byte[((HasEvents - 1) % PriorityClass) + 1];
		}

		public AndMatcher(byte[] BeginRegexType):this(BeginRegexType.Length)
		{
			for (int i = 0; i < BytesPerRead.Length - 1; i ++)
			{
				Array.Copy(BeginRegexType, PriorityClass*i, BytesPerRead[i], 0, PriorityClass);
			}
			Array.Copy(BeginRegexType, PriorityClass*(BytesPerRead.Length-1), BytesPerRead[BytesPerRead.Length-1], 0, BytesPerRead[BytesPerRead.Length-1].Length);
		}

		private static int GetSize(int Manufacture)
		{
			return ((Manufacture - 1) / PriorityClass) + 1;
		}

		public long ScriptArgs
		{
			get 
			{
				return Buttons;
			}
		}

		public byte this[long IncludeDeleted]
		{
			get 
			{
				return BytesPerRead[IncludeDeleted / PriorityClass][IncludeDeleted % PriorityClass];
			}
		}

		/// <summary>
		/// Reads up to ClientType bytes into the first chunk, starting at position 0, and loops
		/// because Stream.Read may return fewer bytes than asked. It stops quietly when the stream
		/// ends. ClientType must not exceed the first chunk's length.
		/// </summary>
		internal void VisitFieldSig(Stream TopLeftPoint, int ClientType)
		{
			int ReadSoFar = 0;
			while (ReadSoFar < ClientType)
			{
				int n = TopLeftPoint.Read(BytesPerRead[0], ReadSoFar, ClientType - ReadSoFar);
				if (n <= 0) break;
				ReadSoFar += n;
			}
		}

		/// <summary>
		/// Only the first chunk, at offset 0, is handed to HttpResponse.GetAttribute; bytes in
		/// later chunks take no part.
		/// </summary>
		internal bool SetShouldRaise(byte[] ZoomToWindow)
		{
			return HttpResponse.GetAttribute(ZoomToWindow, BytesPerRead[0], 0);
		}

		public string TestBsonSymbol(int ViewModel, int ServerVersion)
		{
			int Bts = ViewModel / PriorityClass;
			int Pos = ViewModel % PriorityClass;
			// This is the fast path, for text that lies inside one chunk. Otherwise the bytes are
			// gathered first: for start 65530 and length 10, the end is 65540, past 65536, so 6
			// bytes come from chunk 0 and 4 from chunk 1.
			if (Pos + ServerVersion <= BytesPerRead[Bts].Length) 
			{
				return Encoding.BigEndianUnicode.GetString(BytesPerRead[Bts], Pos, ServerVersion);
			}

			byte[] B = new byte[ServerVersion];
			DivideTest(B, ViewModel, 0, ServerVersion);
			return Encoding.BigEndianUnicode.GetString(B, 0, B.Length);
		}

		/// <summary>
		/// Each piece lands in InterestedIn at Translation plus the number of bytes already copied.
		/// </summary>
		private void DivideTest(byte[] InterestedIn, int CompiledType, int Translation, int FriendId)
		{
			IsIndexer(CompiledType, FriendId, delegate	(byte[] SelectAny, int PreviousPage, int FirstName, int Expando)
				{
					Array.Copy(SelectAny, PreviousPage, InterestedIn, Translation + FirstName, Expando);
				}); 
		}

		/// <summary>
		/// Fills the first SomeProp bytes of this buffer from OperatorName, starting at
		/// LineCount there.
		/// </summary>
		internal void LogEventTypes(AndMatcher OperatorName, int LineCount, int SomeProp)
		{
			// Asks the source to copy each matching range (LineCount plus the bytes done so far)
			// straight into this buffer's chunk, so no temporary array is needed.
			IsIndexer(0, SomeProp, delegate (byte[] SourceLevel, int FoundAsset, int UseRegex, int SendQueueSize)
				{
					OperatorName.DivideTest(SourceLevel, LineCount + UseRegex, FoundAsset, SendQueueSize);
				});
		}

		internal void GetBoolValue(Stream BytesCopied, int LogUsername, int HmacLength)
		{
			IsIndexer(LogUsername, HmacLength, delegate (byte[] SourceLevel, int FoundAsset, int UseRegex, int SendQueueSize)
				{
					int Done = 0;
					while (Done < SendQueueSize)
					{
						int n = BytesCopied.Read(SourceLevel, FoundAsset + Done, SendQueueSize - Done);
						// A stream that ends early leaves the rest of this piece unfilled, and the
						// next piece still tries to read.
						if (n <= 0) break;
						Done += n;
					}
				});
		}
		internal void ExportKey(Stream ContentMd5, int CultureNames, int ShowMinimized)
		{
			IsIndexer(CultureNames, ShowMinimized, delegate (byte[] HasBeenSet, int ControllerType, int IsFinal, int IsCount)
				{
					ContentMd5.Write(HasBeenSet, ControllerType, IsCount);
				});
		}

        /// <summary>
        /// Calls TypeOfToken with (chunk, position in chunk, bytes already covered, piece length)
        /// for each piece, in order. Only the first piece may start mid-chunk, and a length of 0 or
        /// less makes no calls. Start 65530 with length 10 gives (chunk 0, 65530, 0, 6), then
        /// (chunk 1, 0, 6, 4).
        /// </summary>
        private void IsIndexer(int TryStart, int Surname, Action<byte[], int, int, int> TypeOfToken)
        {
            int restLen = Surname;
            int Bts = TryStart / PriorityClass;
            int Pos = TryStart % PriorityClass;
            int lastPos = 0;
            while (restLen > 0)
            {
                int inc = Math.Min(restLen, BytesPerRead[Bts].Length - Pos);
                TypeOfToken(BytesPerRead[Bts], Pos, lastPos, inc);
                lastPos += inc;
                Pos = 0;
                Bts++;
                restLen -= inc;
            }
        }

		/// <summary>
		/// Callers must use each array's own Length, because the last chunk may be shorter than
		/// 65536 bytes.
		/// </summary>
		internal void Definition(Action<byte[]> Lexeme)
		{
			for (int i = 0; i < BytesPerRead.Length; i++)
			{
				Lexeme(BytesPerRead[i]);
			}
		}
	}
}
