/*
 * Stores a byte buffer as a row of 64 KiB pages. GetInt32 splits a position and count into
 * per-page pieces and hands each piece to a callback. Copying, stream reads and writes, and
 * big-endian UTF-16 decoding are all built on that walk.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct NodeLocation
	{
		/// <summary>
		/// This is sometimes a magic number as it has to match the vm memory management of some systems.
		/// </summary>
		public const int Globals = 1 << 16;

		readonly int HashCodeMethod;
		/// <summary>
		/// Every page holds Globals bytes except the last, which holds the remainder.
		/// </summary>
		readonly byte[][] Velocity;

		public NodeLocation(int PrimitiveValue)
		{
			this.HashCodeMethod = PrimitiveValue;
			// Page count rounds up: 65536 bytes make one page, and 65537 make two with a 1-byte
			// last page. Length 0 makes one empty page.
			Velocity = new byte[SymbolEqual(PrimitiveValue)][];
			for (int i = 0; i < Velocity.Length - 1; i++)
				Velocity[i] = new byte[Globals];

			Velocity[Velocity.Length - 1] = new byte[((PrimitiveValue - 1) % Globals) + 1];
		}

		public NodeLocation(byte[] AssemblyId): this(AssemblyId.Length)
		{
			for (int i = 0; i < Velocity.Length - 1; i++)
				Array.Copy(AssemblyId, Globals * i, Velocity[i], 0, Globals);

			Array.Copy(AssemblyId, Globals * (Velocity.Length - 1), Velocity[Velocity.Length - 1], 0, Velocity[Velocity.Length - 1].Length);
		}

		/// <summary>
		/// Reads only into the first page, from offset 0, so SomeList must not exceed that page's
		/// length. Stops early when the stream ends.
		/// </summary>
		internal void FindOneByIdAs(Stream CanGet, int SomeList)
		{
			int ReadSoFar = 0;
			while (ReadSoFar < SomeList)
			{
				int n = CanGet.Read(Velocity[0], ReadSoFar, SomeList - ReadSoFar);
				if (n <= 0) break;
				ReadSoFar += n;
			}
		}

		private static int SymbolEqual(int AsBsonSymbol)
		{
			return ((AsBsonSymbol - 1) / Globals) + 1;
		}

		internal bool GetFieldSig(byte[] AdditionalKeys)
		{
			return FlxUtils.CompareMem(AdditionalKeys, Velocity[0], 0);
		}

		/// <summary>
		/// Copies String1 bytes, starting at store position ColumnTemplate, into UncheckedToken at
		/// MagicDate.
		/// </summary>
		private void TestBoolean(byte[] UncheckedToken, int ColumnTemplate, int MagicDate, int String1)
		{
			GetInt32(ColumnTemplate, String1, (SignReturnTo, Member4, TextForeground, RenewalDate) =>
																	   {
																		   Array.Copy(SignReturnTo, Member4, UncheckedToken, MagicDate + TextForeground, RenewalDate);

																	   });
		}

		internal void NoSemiColon2(NodeLocation ArchiveEvery, int DefaultTag, int BlobString)
		{
			// Copies BlobString bytes from ArchiveEvery, starting at its position DefaultTag, into
			// this store from position 0.
			GetInt32(0, BlobString, (GrandChild, CommandSuffix, FriendlyName, CursorPosition) => ArchiveEvery.TestBoolean(GrandChild, DefaultTag + FriendlyName, CommandSuffix, CursorPosition));
		}

		internal void EmitPrologue(Stream FilePath, int UpdateMD5, int RootPath)
		{
			// Stream.Read may return fewer bytes than asked, so each piece loops. A return of 0
			// ends that piece.
			GetInt32(UpdateMD5, RootPath, (GrandChild, CommandSuffix, FriendlyName, CursorPosition) =>
			{
				int Done = 0;
				while (Done < CursorPosition)
				{
					int n = FilePath.Read(GrandChild, CommandSuffix + Done, CursorPosition - Done);
					if (n <= 0) break;
					Done += n;
				}
			});
		}

		internal void ClickHandler(Stream ItemsInflight, int IndentBlocks, int IndentSize)
		{
			GetInt32(IndentBlocks, IndentSize, (RChevronToken, SubProperty1, SubValue, SmtpServer) => ItemsInflight.Write(RChevronToken, SubProperty1, SmtpServer));
		}

		/// <summary>
		/// For example, Postpend 65530 with 10 bytes calls back with page 0, offset 65530, output
		/// 0, length 6. It then calls back with page 1, offset 0, output 6, length 4.
		/// </summary>
		private void GetInt32(int Postpend, int IsRetryable, Action<byte[], int, int, int> WatermarkColor)
		{
			var waterMark = IsRetryable;
			var pageIndex = Postpend / Globals;	
			var inOffset = Postpend % Globals;
			var outOffset = 0;
			while (waterMark > 0)
			{
				int use = Math.Min(waterMark, Velocity[pageIndex].Length - inOffset);

				WatermarkColor(Velocity[pageIndex], inOffset, outOffset, use);
				outOffset += use;
				
				inOffset = 0;
				pageIndex++;
				waterMark -= use;
			}
		}

		internal void ConstructUsing(Action<byte[]> CurrentDomain)
		{
			for (int i = 0; i < Velocity.Length; i++)
				CurrentDomain(Velocity[i]);
		}

		public long Accepts
		{
			get
			{
				return HashCodeMethod;
			}
		}

		public string ReleaseContext(int AlsoInPath, int QueryCompleted)
		{
			int Page1 = AlsoInPath / Globals;
			int Offset1 = AlsoInPath % Globals;

			// Fast path when the bytes lie within one page. Otherwise they are first gathered into
			// a temporary array.
			if (Offset1 + QueryCompleted <= Velocity[Page1].Length)
				return Encoding.BigEndianUnicode.GetString(Velocity[Page1], Offset1, QueryCompleted);

			var Result = new byte[QueryCompleted];
			TestBoolean(Result, AlsoInPath, 0, QueryCompleted);

			return Encoding.BigEndianUnicode.GetString(Result, 0, Result.Length);
		}

		public byte this[long Timezone]
		{
			get
			{
				return Velocity[Timezone / 65536][Timezone % 65536];
			}
		}
	}
}
