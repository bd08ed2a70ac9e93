/*
 * Reads a 76-byte header block from a stream at its current position and checks that its first
 * eight bytes match a fixed signature. It then caches the shift at byte 30 and derived values for
 * later offset maths. The properties read or write fixed offsets of that buffer, and OnRemoved
 * hands the buffer, with any edits, back out. OptionalComma and OnClearToolBar turn sector numbers
 * into absolute stream offsets using the cached shift.
 */
#region Using directives

using System.IO;
using FlexCel.Core;
using System.Drawing.Imaging;


#endregion

namespace FlexCel.XlsAdapter
{
	internal class TOle2Header
	{
		#region Constants
		internal const int InstanceExpr = 512;
		internal const int CloudOwnerSync = 109;
		internal const int MdAbstract = 436;
		internal const uint JoinInner = 4294967294u;
		internal const uint PollRate = 4294967292u;
		internal const uint VolatileInt = 4294967293u;
		internal const uint NestedFamily = 4294967295u;
		#endregion

		#region Fields
		internal bool TicksPerMs;
		internal byte[] Nodes;
		internal long HasPaddingTop;
		internal uint Consecutive;
		internal int ReplyAction;
		internal uint BaseTp;
		/// <summary>
		/// Signature that NewCommand compares with the first eight bytes read; only its eight
		/// values matter.
		/// </summary>
		private readonly byte[] NetStream = new byte[] { 208, 207, 17, 224, 161, 177, 26, 225 };
		#endregion

		/// <summary>
		/// The stream position is taken as the header start, so HasPaddingTop shifts every offset
		/// from OptionalComma. On a short stream or a signature mismatch, AvoidExceptions chooses
		/// between setting TicksPerMs and returning early or throwing IOException. An early return
		/// leaves ReplyAction, Consecutive and BaseTp at zero.
		/// </summary>
		internal TOle2Header(Stream DataStream, bool AvoidExceptions)
		{
			HasPaddingTop = DataStream.Position;
			Nodes = new byte[76];
			// There must be 76 bytes after the current position: at position 10 in an 80-byte
			// stream only 70 remain, so this fails.
			if (DataStream.Length - HasPaddingTop < Nodes.Length)
			{
				if (AvoidExceptions)
				{
					TicksPerMs = true;
					return;
				}
				throw new IOException(XlsMessages.GetString(XlsErr.ErrFileIsNotXLS));
			}

			Sh.Read(DataStream, Nodes, 0, Nodes.Length, false);
			if (!NewCommand(Nodes, NetStream, NetStream.Length))
			{
				if (AvoidExceptions)
				{
					TicksPerMs = true;
					return;
				}
				throw new IOException(XlsMessages.GetString(XlsErr.ErrFileIsNotXLS));
			}

			// These are cached once. If Nodes changes later, these copies are not refreshed.
			ReplyAction = SectorShift;
			Consecutive = SectorSize;
			BaseTp = MiniStreamCutoff;
		}

		/// <summary>
		/// Gives the whole 76-byte Nodes buffer to Sh.Write with DataStream, so values set through
		/// the properties go out with it.
		/// </summary>
		internal void OnRemoved(Stream DataStream)
		{
			Sh.Write(DataStream, Nodes, 0, Nodes.Length);
		}

		/// <summary>
		/// Compares the first Count bytes; both arrays must hold at least Count bytes or indexing
		/// throws.
		/// </summary>
		private static bool NewCommand(byte[] Data, byte[] Signature, int Count)
		{
			for (int i = 0; i < Count; i++)
			{
				if (Data[i] != Signature[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// Shift minus 2, the log2 of the number of 4-byte units in a sector: a shift of 9 gives 7,
		/// and 2^7 = 128 = 512 / 4.
		/// </summary>
		internal int AttackOnValue()
		{
			return ReplyAction - 2;
		}

		/// <summary>
		/// The sector number times the sector size, plus 512, plus the header start: with shift 9,
		/// sector 3 and a header at 0, this is 1536 + 512 = 2048.
		/// </summary>
		internal long OptionalComma(long Sector)
		{
			return (Sector << ReplyAction) + 512L + HasPaddingTop;
		}

		/// <summary>
		/// Same formula as OptionalComma, but the caller supplies the base offset instead of
		/// HasPaddingTop.
		/// </summary>
		internal long OnClearToolBar(long Sector, long StartOffset)
		{
			return (Sector << ReplyAction) + 512L + StartOffset;
		}

		#region Header values
		/// <summary>
		/// Re-read from byte 30 on each call, unlike the cached ReplyAction.
		/// </summary>
		private int SectorShift
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt16(Nodes, 30); }
		}

		/// <summary>
		/// C# masks uint shift counts to five bits, so a shift of 32 wraps to 1. A shift of 12
		/// gives 4096.
		/// </summary>
		private uint SectorSize
		{
			get { return 1u << SectorShift; }
		}

		internal int MiniSectorShift
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt16(Nodes, 32); }
		}

		internal uint MiniSectorSize
		{
			get { return 1u << MiniSectorShift; }
		}

		/// <summary>
		/// From here on, each property maps four bytes at a fixed offset from 40 to 72. Setters
		/// change only Nodes until OnRemoved passes it on.
		/// </summary>
		internal uint DirSectorCount
		{
			get { return (uint)FlexCel.Core.ByteArrayConverter.GetUInt32(Nodes, 40); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Nodes, 40, value); }
		}

		internal uint FatSectorCount
		{
			get { return (uint)FlexCel.Core.ByteArrayConverter.GetUInt32(Nodes, 44); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Nodes, 44, value); }
		}

		internal uint FirstDirSector
		{
			get { return (uint)FlexCel.Core.ByteArrayConverter.GetUInt32(Nodes, 48); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Nodes, 48, value); }
		}

		/// <summary>
		/// Read-only; the constructor caches it in BaseTp.
		/// </summary>
		internal uint MiniStreamCutoff
		{
			get { return (uint)FlexCel.Core.ByteArrayConverter.GetUInt32(Nodes, 56); }
		}

		internal uint FirstMiniFatSector
		{
			get { return (uint)FlexCel.Core.ByteArrayConverter.GetUInt32(Nodes, 60); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Nodes, 60, value); }
		}

		internal uint MiniFatSectorCount
		{
			get { return (uint)FlexCel.Core.ByteArrayConverter.GetUInt32(Nodes, 64); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Nodes, 64, value); }
		}

		internal uint FirstDifatSector
		{
			get { return (uint)FlexCel.Core.ByteArrayConverter.GetUInt32(Nodes, 68); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Nodes, 68, value); }
		}

		internal uint DifatSectorCount
		{
			get { return (uint)FlexCel.Core.ByteArrayConverter.GetUInt32(Nodes, 72); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Nodes, 72, value); }
		}
		#endregion

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal int fe9b5075d85074a778f5e42097ad4a7a3 { get { return MiniSectorShift; } }
		internal uint r2141e41038a748d8a11334ad702b6855 { get { return MiniSectorSize; } }
		internal uint uf28a9516133843d2bf09fa5ad8ebb115 { get { return DirSectorCount; } set { DirSectorCount = value; } }
		internal uint z3f746ac34d9e42d89a25aade7c7e410b { get { return FatSectorCount; } set { FatSectorCount = value; } }
		internal uint jafe0b833bc5642eb9f8b45cc735d9b9c { get { return FirstDirSector; } set { FirstDirSector = value; } }
		internal uint sd87e383bf2444aceae1d3ff71fe09bc0 { get { return FirstMiniFatSector; } set { FirstMiniFatSector = value; } }
		internal uint h6be771d7af704bf68ef15d7b9002fb0b { get { return MiniFatSectorCount; } set { MiniFatSectorCount = value; } }
		internal uint g6726e898a8a24f94b4caa84737df0f1d { get { return FirstDifatSector; } set { FirstDifatSector = value; } }
		internal uint qc91ef3c0e4544e63989e72b5cf8d60aa { get { return DifatSectorCount; } set { DifatSectorCount = value; } }
		#endregion
	}
}
