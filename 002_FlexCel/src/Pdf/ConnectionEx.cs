/*
 * Holds a byte sequence as blocks of StartCol bytes, so large content never needs one big array. A
 * position splits into a block index (position / StartCol) and an offset (position % StartCol).
 * GetSoundEx walks any range across block edges and feeds each piece to a callback, which the
 * copy, stream and string methods supply.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct ConnectionEx
	{
		public const int StartCol = 65536;

		private readonly int CredentialBlob;
		private readonly byte[][] Errors;
		
		/// <summary>
		/// Example: 150000 bytes gives 3 blocks, two of 65536 and a last one of (149999 % 65536) +
		/// 1 = 18928; a length of 0 gives one empty block.
		/// </summary>
		public ConnectionEx(int Int16Property)
		{
			CredentialBlob = Int16Property;
			Errors = new byte[SimplePInvoke(Int16Property)][];
			for (int i=0; i<Errors.Length - 1; i++)
			{
				Errors[i] = new Byte[StartCol];
			}
			Errors[Errors.Length-1] = new Byte[((Int16Property-1) % ConnectionEx.StartCol) + 1];

		}

		public ConnectionEx(Byte[] TokenUri): this(TokenUri.Length)
		{
			for (int i = 0; i < Errors.Length - 1; i++)
			{
				Array.Copy(TokenUri, ConnectionEx.StartCol * i, Errors[i], 0, ConnectionEx.StartCol);
			}
			Array.Copy(TokenUri, ConnectionEx.StartCol * (Errors.Length - 1), Errors[Errors.Length - 1], 0, Errors[Errors.Length - 1].Length);
		}

		private static int SimplePInvoke(int PaidDate)
		{
			return ((PaidDate - 1) / StartCol) + 1;
		}
		
		public Int64 Paintcan
		{
			get{ return CredentialBlob;}
		}
		
		/// <summary>
		/// Position 70000 reads block 1, offset 4464.
		/// </summary>
		public byte this[long TimeDefault]
		{
			get{return Errors[TimeDefault/StartCol][TimeDefault%StartCol];}
		}

		/// <summary>
		/// One Read call into the first block only; ReplyEmails must not exceed that block's
		/// length.
		/// </summary>
		internal void ItemEqual2(Stream QueueCount, Int32 ReplyEmails)
		{
			QueueCount.Read(Errors[0], 0, ReplyEmails);
		}

		internal bool EnsureValid(Byte[] Flatten)
		{
            return FlxUtils.CompareMem(Flatten, Errors[0], 0);
		}

		/// <summary>
		/// Decodes big-endian UTF-16 in place when the range sits inside one block; a range
		/// crossing a block edge is first gathered through InferInPhases.
		/// </summary>
		public string IsUnbound(int SourceProjects, int MemberContext)
		{
			int Index = SourceProjects/StartCol;
			int Displ = SourceProjects%StartCol;
			if (Displ + MemberContext <= Errors[Index].Length) return Encoding.BigEndianUnicode.GetString(Errors[Index], Displ, MemberContext);
			
			byte[] Buffer = new byte[MemberContext];
			InferInPhases(Buffer, SourceProjects, 0, MemberContext);
			return Encoding.BigEndianUnicode.GetString(Buffer, 0, Buffer.Length);
		}


		private void InferInPhases(byte[] IsPrimaryBlob, int IsVerbatim, int SyncingFolder, int PathExample)
		{
			GetSoundEx(IsVerbatim, PathExample, delegate(byte[] EncodeMessage, int ParentFolder, int GlobalReadLock, int SwitchToken) { Array.Copy(EncodeMessage, ParentFolder, IsPrimaryBlob, SyncingFolder + GlobalReadLock, SwitchToken); });
		}
		
		/// <summary>
		/// Data flows from Primary into this buffer: bytes at Poweroutput in Primary land at
		/// StartTarget here.
		/// </summary>
		internal void ToHexString(ConnectionEx Primary, int Poweroutput, int UploadScript, int StartTarget)
		{
			GetSoundEx(StartTarget, UploadScript, delegate(byte[] RouteLength, int MenuIcon, int DefaultTitle, int Domain) { Primary.InferInPhases(RouteLength, Poweroutput + DefaultTitle, MenuIcon, Domain); });
		}

		internal void RaiseTick(Stream PrefSize, int EmailValidator, int BuildingEngine)
		{
			// Loops because Read may return fewer bytes than asked; a return of 0 or less leaves
			// the rest of that piece unchanged.
			GetSoundEx(EmailValidator, BuildingEngine, delegate(byte[] RouteLength, int MenuIcon, int DefaultTitle, int Domain) { int Done = 0; while (Done < Domain) { int ReadNow = PrefSize.Read(RouteLength, MenuIcon + Done, Domain - Done); if (ReadNow <= 0) break; Done += ReadNow; } });
		}

		internal void PrintNode(Stream ContextType, int IsProcessed, int MessageCounter)
		{
			GetSoundEx(IsProcessed, MessageCounter, delegate(byte[] IndentString, int TypExpression, int Grocery, int MetaWriteRole) { ContextType.Write(IndentString, TypExpression, MetaWriteRole); });
		}

		/// <summary>
		/// Example: start 65530, count 10 calls Readable twice, with (block 0, offset 65530, 0
		/// done, 6 bytes) and then (block 1, offset 0, 6 done, 4 bytes).
		/// </summary>
		private void GetSoundEx(int VarianceToken, int EllipseOffset, Action<byte[], int, int, int> Readable)
		{
			int Count = EllipseOffset;
			int Index = VarianceToken/StartCol;
			int Displ = VarianceToken%StartCol;
			int LocalCount = 0;

			while (Count > 0)
			{
				int maxBytes = Math.Min(Count, Errors[Index].Length - Displ);
				Readable(Errors[Index], Displ, LocalCount, maxBytes);
			
				LocalCount += maxBytes;
				Displ = 0;
				Index++;
				Count -= maxBytes;
			}

		}

        internal void SaveCompleted(Action<byte[]> IgnoreCase)
        {
            for (int i = 0; i < Errors.Length; i++)
            {
                IgnoreCase(Errors[i]);
            }
        }
	}
}
