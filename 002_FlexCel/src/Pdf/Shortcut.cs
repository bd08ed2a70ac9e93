/*
 * Holds a byte sequence of any length split into chunks of 65536 bytes, and gives indexed, copy,
 * read and write access across chunk boundaries. An offset is split into a chunk number (offset /
 * 65536) and a position inside that chunk (offset % 65536). TransEnd walks a byte range piece by
 * piece. It hands each piece to a callback that does the actual copy, stream read or stream write.
 */
using System;
using System.IO;
using System.Text;

namespace FlexCel.Pdf
{
	#region Private Structs
	internal struct Shortcut
	{
		public const int EnumVal = 65536;
		private readonly int XMsVersion;

		private readonly byte[][] FirstName;

		public Shortcut(int MyAddress)
		{
			XMsVersion = MyAddress;
			FirstName = new byte[AppRelative(MyAddress)][];

			for (int i = 0; i < FirstName.Length - 1; i++)
			{
				FirstName[i] = new byte[EnumVal];
			}

			// Every chunk except the last is full size, and the last holds the remainder. For
			// example, 150000 bytes gives chunks of 65536, 65536 and 18928. A length of 0 gives
			// one empty chunk.
			FirstName[FirstName.Length - 1] = new byte[(MyAddress - 1) % EnumVal + 1];
		}

		public Shortcut(byte[] LongValue)
			: this(LongValue.Length)
		{
			for (int i = 0; i < FirstName.Length - 1; i++)
			{
				Array.Copy(LongValue, EnumVal * i, FirstName[i], 0, EnumVal);
			}

			Array.Copy(LongValue, EnumVal * (FirstName.Length - 1), FirstName[FirstName.Length - 1], 0, FirstName[FirstName.Length - 1].Length);

		}

		/// <summary>
		/// Computes ceil(n / 65536) for positive n. Because integer division truncates toward zero,
		/// n = 0 gives (-1) / 65536 + 1 = 1.
		/// </summary>
		private static int AppRelative(int CopyId)
		{
			return (CopyId - 1) / EnumVal + 1;
		}

		public long PackingJsFile
		{
			get { return XMsVersion; }
		}

		/// <summary>
		/// Splits the offset into a chunk index and a position inside that chunk.
		/// </summary>
		public byte this[long RChevronToken]
		{
			get { return FirstName[RChevronToken / EnumVal][RChevronToken % EnumVal]; }
		}

		internal void SimpleFieldSet(Stream SpriteImage, int IsDistinct)
		{
			// Fills only the first chunk, starting at its beginning.
			SpriteImage.Read(FirstName[0], 0, IsDistinct);
		}

		internal bool ExecuteAsync(byte[] AllAfter)
		{
			return DomainBase.CheckChecksum(AllAfter, FirstName[0], 0);
		}

		/// <summary>
		/// WindowTitle is a byte offset and ResponseLength a byte count, decoded as big-endian
		/// UTF-16. The fast path applies when the range fits inside one chunk. Otherwise the bytes
		/// are first gathered across the boundary into a temporary array.
		/// </summary>
		public string SetWindowLong(int WindowTitle, int ResponseLength)
		{
			int CompileResults = WindowTitle / EnumVal;
			int ImageLinks = WindowTitle % EnumVal;

			if (ImageLinks + ResponseLength <= FirstName[CompileResults].Length)
			{
				return Encoding.BigEndianUnicode.GetString(FirstName[CompileResults], ImageLinks, ResponseLength);
			}
			byte[] Exterior = new byte[ResponseLength];
			InvertCase(Exterior, WindowTitle, 0, ResponseLength);

			return Encoding.BigEndianUnicode.GetString(Exterior, 0, Exterior.Length);

		}

		/// <summary>
		/// Copies MinifyOutput bytes of this buffer, starting at offset ImageLinks, into Exterior
		/// starting at NotNullTwo.
		/// </summary>
		private void InvertCase(byte[] Exterior, int ImageLinks, int NotNullTwo, int MinifyOutput)
		{
			TransEnd(ImageLinks, MinifyOutput, delegate(byte[] OwnerName, int LinkedId, int Modifier, int UserStateId)
												{
													Array.Copy(OwnerName, LinkedId, Exterior, NotNullTwo + Modifier, UserStateId);
												});
		}

		/// <summary>
		/// Fills the first CorEval bytes of this buffer from SourceLevel starting at offset
		/// BinaryValue. Each destination piece here is passed to SourceLevel.InvertCase, which
		/// splits the source range across SourceLevel's own chunks.
		/// </summary>
		internal void ForwardChar4(Shortcut SourceLevel, int BinaryValue, int CorEval)
		{
			TransEnd(0, CorEval, delegate(byte[] HasFiles, int Birthday, int MetaInfo, int BaseAddress)
									  {
										  SourceLevel.InvertCase(HasFiles, BinaryValue + MetaInfo, Birthday, BaseAddress);
									  });
		}

		internal void Operate(Stream DataPath, int HasInput, int NewIntent)
		{
			TransEnd(HasInput, NewIntent, delegate(byte[] HasFiles, int Birthday, int MetaInfo, int BaseAddress)
													{
														DataPath.Read(HasFiles, Birthday, BaseAddress);
													});
		}

		internal void OnHelp(Stream BuiltinTypes, int EpochPosition, int StepRanges)
		{
			TransEnd(EpochPosition, StepRanges, delegate(byte[] IsTableEntity, int DeviceType, int TheTextBox, int TileHeight)
													{
														BuiltinTypes.Write(IsTableEntity, DeviceType, TileHeight);
													});
		}


		/// <summary>
		/// The callback receives the chunk, the position inside it, the bytes already handled, and
		/// the piece length. For example, offset 65000 and count 1000 give 536 bytes at chunk 0
		/// position 65000, then 464 bytes at chunk 1 position 0.
		/// </summary>
		private void TransEnd(int WatermarkText, int RunTicks, Action<byte[], int, int, int> FormattedPhone)
		{
			int HandleErrorWith = RunTicks;
			int CompileResults = WatermarkText / EnumVal;
			int ImageLinks = WatermarkText % EnumVal;
			int NotNullTwo = 0;

			while (HandleErrorWith > 0)
			{
				int MinifyOutput = Math.Min(HandleErrorWith, FirstName[CompileResults].Length - ImageLinks);
				FormattedPhone(FirstName[CompileResults], ImageLinks, NotNullTwo, MinifyOutput);
				NotNullTwo += MinifyOutput;
				// Every piece after the first starts at the beginning of the next chunk.
				ImageLinks = 0;
				CompileResults++;
				HandleErrorWith -= MinifyOutput;
			}
		}

		/// <summary>
		/// Chunks are visited in order, so their concatenation is the whole content.
		/// </summary>
		internal void FindNodeByPath(Action<byte[]> NumberUpdated)
		{
			for (int i = 0; i < FirstName.Length; i++)
				NumberUpdated(FirstName[i]);
		}
	}
	#endregion
}
