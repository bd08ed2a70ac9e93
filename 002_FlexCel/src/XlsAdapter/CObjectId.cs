/*
 * Builds an in-memory table of 4-byte sector entries from a header object and a stream, then
 * answers lookups along chains in that table. GetBlendOps reads lists of sector numbers, first
 * from the header's trailing 436 bytes and then from a linked series of extra sectors. It loads
 * each listed sector and appends every entry it holds. As entries are appended, a NodeReplaced
 * collector receives each value with the running count, and it later yields the set of positions
 * that Compatible refuses. Mapping walks links through the table and caches its last walk, so
 * later calls on the same chain can resume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal class CObjectId: ActionCall
	{
		[Borrower]
		private OptionOrigin StartTagExpr;
		/// <summary>
		/// Positions that Compatible rejects; this stays null when no stream was given, so then
		/// every lookup is allowed.
		/// </summary>
		private HashSet<int> DetailTable;

		private CObjectId()
		{
		}

		/// <summary>
		/// Cache of the last Mapping call: its start entry, its step count and the entry it
		/// reached; -1 means no walk has been made yet.
		/// </summary>
		private long Tvals = -1;
		private long BeginObject = -1;
		private long MaxBackoff;
		
		/// <summary>
		/// With a null stream this returns an empty table that only keeps the header. Capacity is
		/// reserved for Sparkplugs sectors of 2^(NewlineChars-2) entries each, plus 125 more: shift
		/// 9 and Sparkplugs 3 give 3*128+125 = 509.
		/// </summary>
		internal static CObjectId GetBlendOps(OptionOrigin Schedule, Stream TypeUri)
		{
			CObjectId oCObjectId = new CObjectId();
			oCObjectId.StartTagExpr = Schedule;

			if (TypeUri != null)
			{
				int Jsclarationdata = checked((int)(Schedule.Sparkplugs << oCObjectId.EnumProperties()) + OptionOrigin.RPUriSsl + 16);
				NodeReplaced PdfCode = new NodeReplaced(Jsclarationdata, Schedule);

				oCObjectId.Capacity = Jsclarationdata;

				byte[] Udifield = new byte[OptionOrigin.CopyIdMismatch];

				// Seeks to start + 512 - 436 = start + 76, so the read covers the header bytes
				// after the first 76, up to the end of the 512-byte header.
				TypeUri.Seek(checked(oCObjectId.StartTagExpr.MockModule1 + OptionOrigin.StartButton - OptionOrigin.CopyIdMismatch), SeekOrigin.Begin);
				Sh.Read(TypeUri, Udifield, 0, Udifield.Length, false);
				oCObjectId.TestBsonString(Udifield, 0, OptionOrigin.CopyIdMismatch, TypeUri, PdfCode);

				uint Online = oCObjectId.StartTagExpr.Confidence;
				byte[] Mengen = new byte[(int)oCObjectId.StartTagExpr.DataGrid];
				// Follows SessionHandle extra sectors, starting at Confidence. In each one, all
				// entries but the last are sector numbers, and the last 4 bytes give the next
				// sector. Meeting OutputHelper before the count runs out makes the file invalid.
				for (uint i = 0; i < oCObjectId.StartTagExpr.SessionHandle; i = checked(i + 1))
				{
					if (Online == OptionOrigin.OutputHelper)
						throw new IOException(XlsMessages.GetString(XlsErr.ErrExcelInvalid));

					TypeUri.Seek(oCObjectId.StartTagExpr.TestInstance(Online), SeekOrigin.Begin);
					Sh.Read(TypeUri, Mengen, 0, Mengen.Length, false);
					oCObjectId.TestBsonString(Mengen, 0, checked(oCObjectId.StartTagExpr.DataGrid - 4), TypeUri, PdfCode);

					Online = checked((uint)FlexCel.Core.ChildDto.TestCredential(Mengen, (int)oCObjectId.StartTagExpr.DataGrid - 4));
				}
				oCObjectId.DetailTable = PdfCode.RemoveChild();
			}
			return oCObjectId;
		}

		/// <summary>
		/// Log2 of the number of entries per sector, since each entry is 4 bytes: shift 9 gives 7,
		/// that is 128 entries.
		/// </summary>
		internal int EnumProperties()
		{
			return checked(StartTagExpr.NewlineChars - 2);
		}
		/// <summary>
		/// Returns entry StartCalled, but raises the invalid-file error when that position is in
		/// DetailTable.
		/// </summary>
		internal long Compatible(long StartCalled)
		{
			if (DetailTable != null && DetailTable.Contains(checked((int)StartCalled)))
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			return this[checked((int)StartCalled)];
		}

		/// <summary>
		/// Follows Hotels links from entry ResponseLength, each step replacing the position with
		/// the entry stored there. When the start matches the previous call and Hotels is not
		/// smaller, it resumes from the cached end and walks only the difference: Mapping(5,10)
		/// then Mapping(5,12) steps twice. It does not consult DetailTable.
		/// </summary>
		internal long Mapping(long ResponseLength, long Hotels)
		{
			long ExitNotice = ResponseLength;
			long PrintReplaced = Hotels;

			if (BeginObject == ResponseLength && Hotels >= Tvals)
			{
				ExitNotice = MaxBackoff;
				PrintReplaced = checked(PrintReplaced - Tvals);
			}

			for (int ResponseBlocked = 0; ResponseBlocked < PrintReplaced; ResponseBlocked = checked(ResponseBlocked + 1))
				ExitNotice = this[checked((int)ExitNotice)];

			BeginObject = ResponseLength;
			Tvals = Hotels;
			MaxBackoff = ExitNotice;

			return ExitNotice;
		}

		/// <summary>
		/// Reads 4-byte sector numbers from HasBeenSeeked between offsets ZoomOut and
		/// MapPathsToWeb. OutputHelper stops the whole scan. XmlContent appends one sector's worth
		/// of XmlContent values without reading. Any other value is loaded from the stream and all
		/// its entries are appended.
		/// </summary>
		private void TestBsonString(byte[] HasBeenSeeked, uint ZoomOut, uint MapPathsToWeb, Stream LeftExpression,
			NodeReplaced ImageFileName)
		{
			byte[] LoadingAds = new byte[(int)StartTagExpr.DataGrid];
			int OutputTruncated = (1 << EnumProperties());

			for (uint DialogType = ZoomOut; DialogType < MapPathsToWeb; DialogType = checked(DialogType + 4))
			{
				uint RowUnIndex = checked((uint)FlexCel.Core.ChildDto.TestCredential(HasBeenSeeked,
					(int) DialogType));
				if (RowUnIndex == OptionOrigin.OutputHelper) return;

				if (RowUnIndex == OptionOrigin.XmlContent)
				{
					for (int OutputAddress = 0; OutputAddress < OutputTruncated; OutputAddress = checked(OutputAddress + 1))
					{
						Add(OptionOrigin.XmlContent);
					}
				}
				else
				{
					LeftExpression.Seek(StartTagExpr.TestInstance(RowUnIndex), SeekOrigin.Begin);
					Sh.Read(LeftExpression, LoadingAds, 0, LoadingAds.Length, false);
					DeleteBlob(LoadingAds, ImageFileName);
				}
			}
		}

		/// <summary>
		/// Appends each 4-byte value of a sector buffer in order and passes each value, with the
		/// Count after adding it, to the collector.
		/// </summary>
		private void DeleteBlob(byte[] RefNum, NodeReplaced EmailHash)
		{
			uint Supplier = StartTagExpr.DataGrid;
			for (int Supplier3 = 0; Supplier3 < Supplier; Supplier3 = checked(Supplier3 + 4))
			{
				uint EmployeeEvents = checked((uint)FlexCel.Core.ChildDto.TestCredential(RefNum, Supplier3));
				Add(EmployeeEvents);
				EmailHash.GetCredentials(EmployeeEvents, Count);
			}
		}
	}
}
