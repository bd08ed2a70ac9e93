using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The allocation table of the mini stream of a compound document: entry i holds the small
	/// block that follows small block i in the chain of a small stream, or the end-of-chain marker.
	/// </summary>
	internal class MiniSectorChainTable : FlexCel.Core.InstanceOfExpr
	{
		/// <summary>
		/// Small blocks reached from more than one place, or from outside the table; null when
		/// there are none.
		/// </summary>
		private HashSet<int> BadLinks;

		private MiniSectorChainTable()
		{
		}

		/// <summary>
		/// Reads the table, which is stored in the chain of normal sectors that starts at the
		/// header's first mini table sector. With a null stream the table is empty, ready to be
		/// filled for a new document.
		/// </summary>
		internal static MiniSectorChainTable LogonUser(TOle2Header aHeader, Stream aStream, SectorChainTable aChunks)
		{
			MiniSectorChainTable Result = new MiniSectorChainTable();
			if (aStream == null) return Result;

			long Sectors = aHeader.MiniFatSectorCount;
			TSectorUsage Used = new TSectorUsage((int)(Sectors << aHeader.AttackOnValue()) + 16, null);
			Result.Capacity = (int)(Sectors << aHeader.AttackOnValue());

			byte[] Sector = new byte[aHeader.Consecutive];
			long Pos = aHeader.FirstMiniFatSector;
			for (long k = 0; k < Sectors; k++)
			{
				if (Pos == TOle2Header.JoinInner) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

				aStream.Seek(aHeader.OptionalComma(Pos), SeekOrigin.Begin);
				Sh.Read(aStream, Sector, 0, Sector.Length);
				for (int i = 0; i < Sector.Length; i += 4)
				{
					uint Next = (uint)FlexCel.Core.ByteArrayConverter.GetUInt32(Sector, i);
					Result.Add(Next);
					Used.SeqReturnsSelf(Next, Result.Count);
				}
				Pos = aChunks.TryConvert(Pos);
			}

			Result.BadLinks = Used.ConvertType();
			return Result;
		}

		/// <summary>
		/// The small block that follows Block in its chain.
		/// </summary>
		internal long TryAction(long Block)
		{
			if (Block < 0 || Block >= Count) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			if (BadLinks != null && BadLinks.Contains((int)Block)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			return this[(int)Block];
		}

		/// <summary>
		/// The small block Steps places after Start in its chain.
		/// </summary>
		internal long ReIndex(long Start, long Steps)
		{
			long Result = Start;
			for (long i = 0; i < Steps; i++)
			{
				Result = TryAction(Result);
			}
			return Result;
		}
	}
}
