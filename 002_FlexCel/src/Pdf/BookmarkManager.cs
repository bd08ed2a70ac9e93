/*
 * Builds a PDF cross-reference from a list of object slots and writes it either as a classic xref
 * table with a trailer or as a cross-reference stream. Callers reserve 1-based object numbers with
 * JValueEquals or TDivEx and fill each slot through SelectItem or CopyToEvents. They then call
 * ChangeTheme followed by ArrayRangeNode.OnChanged, or NotPseudoClass alone. Both table writers
 * store the current writer position in Catalog, and ArrayRangeNode.ReadBlob prints that value
 * after startxref. SimpleFunction pairs a byte array with text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class LayerActions : Convention
	{
		/// <summary>
		/// Slot i holds object number i + 1, because object 0 is the free entry and is written
		/// separately, so ids and list indexes always differ by one.
		/// </summary>
		private readonly List<HistogramRgb> DestinationsList;
		/// <summary>
		/// Writer position where the cross-reference section begins; it stays zero until
		/// ChangeTheme or NotPseudoClass runs.
		/// </summary>
		private long Catalog;
		internal LayerActions()
		{
			DestinationsList = new List<HistogramRgb>();
		}

		internal int JValueEquals()
		{
			// Reserves one slot with offset -1 and returns its 1-based object number; if the slot
			// is still -1 when a table is written, ErrInternal is thrown.
			DestinationsList.Add(new HistogramRgb(-1)); //we need to add A STREAM for it to exist
			return DestinationsList.Count;
		}

		internal int TDivEx(int reserveStreams)
		{
			// Zero or negative counts reserve nothing and return -1. Otherwise the result is the
			// first number of a consecutive block: with 4 slots already present, reserving 3
			// returns 5 for objects 5, 6 and 7.
			if (reserveStreams <= 0)
				return -1;

			int id = DestinationsList.Count;

			for (int i = 0; i < reserveStreams; i++)
				DestinationsList.Add(new HistogramRgb(-1));

			return id + 1;
		}

		internal void SelectItem(int id, AbstractParser owner)
		{
			// Stores the writer's current position as the offset of object id; since id is
			// 1-based, id 0 or an id past the reserved count throws from the list indexer.
			DestinationsList[id - 1] = new HistogramRgb(owner.OnFailure);
		}

		internal void CopyToEvents(int id, int objectNumber, int compressionEn)
		{
			// Replaces slot id with an entry built from objectNumber and compressionEn; the byte
			// cast keeps only the low 8 bits of compressionEn.
			DestinationsList[id - 1] = new HistogramRgb(objectNumber, (byte)compressionEn);
		}

		// ReSharper disable UnusedMember.Global
		public long VimHost
		// ReSharper restore UnusedMember.Global
		{
			get { return Catalog; }
		}

		// ReSharper disable UnusedMember.Global
		public int Schedules
		// ReSharper restore UnusedMember.Global
		{
			get { return DestinationsList.Count; }
		}

		internal void ChangeTheme(AbstractParser writer)
		{
			// Catalog records where the xref keyword starts, and it is the value printed later
			// after startxref.
			Catalog = writer.OnFailure;
			const string emptyStream = " 00000 n ";

			ChaserCaughtUp.EmitDispose(writer, CommandBinder.GetAccessToken(TPdfToken.XRef));
			// The single subsection starts at 0 and counts every slot plus the free entry 0.
			ChaserCaughtUp.EmitDispose(writer, "0 " + (DestinationsList.Count + 1).ToString(CultureInfo.InvariantCulture));

			int count = DestinationsList.Count;

			// Free-list head for object 0. Each following line is a 10-digit zero-padded offset,
			// generation 00000 and n; for example, offset 1234 gives 0000001234 00000 n.
			ChaserCaughtUp.EmitDispose(writer, "0000000000 65535 f ");
			for (int i = 0; i < count; i++)
			{
				// A slot still at -1 was reserved but never filled, and it is rejected as an
				// internal error.
				if (DestinationsList[i].TriggerField < 0)
					PdfMessages.ThrowException(PdfErr.ErrInternal);
				ChaserCaughtUp.EmitDispose(writer, DestinationsList[i].TriggerField.ToString("0000000000", CultureInfo.InvariantCulture) +  emptyStream);
			}
		}

		internal void NotPseudoClass(AbstractParser writer, bool getValuesFromReader, int reservedShadingObjects, int reservedScriptObjects, string filesToIgnore)
		{
			Catalog = writer.OnFailure;
			// The stream reserves its own object number, so its own entry is part of the rows it
			// writes and is counted in /Size.
			int xrefReservation = JValueEquals();

			Refund.EndBreakLease(this, writer, xrefReservation);
			NamingStyle.GetPort(writer);
			NamingStyle.GetBlobStorage(writer, TPdfToken.TypeName, TPdfToken.XRefName);
			// numOfTrailers is 1 here, so /Size equals the slot count plus the free entry 0.
			ArrayRangeNode.InvokeObject(writer, this, 1, reservedShadingObjects, reservedScriptObjects, filesToIgnore);

			int entryWidth = Resolve();
			// /W [1 n 1] means one type byte, n offset bytes and one trailing byte per row,
			// matching the rows built by PopMatrix.
			NamingStyle.WriteName(writer, TPdfToken.WName, CommandBinder.GetAccessToken(TPdfToken.OpenArray) + "1 " + entryWidth.ToString(CultureInfo.InvariantCulture) + " 1" + CommandBinder.GetAccessToken(TPdfToken.CloseArray));
			byte[] stream = PopMatrix(getValuesFromReader, entryWidth);
			// The length is that of the final bytes in either mode, because PopMatrix has already
			// run.
			NamingStyle.CreateTypeface(writer, TPdfToken.LengthName, stream.Length);

			if (getValuesFromReader)
				TwitterStream.TryReadAt(writer);


			NamingStyle.AddParameter(writer);
			TwitterStream.ExportGraph(writer);

			bool wrapper = writer.Wrapper;
			// Wrapper is switched off only while the row bytes go out, and the previous value is
			// restored in finally even if writing throws.
			try
			{
				writer.Wrapper = false;
				writer.GetPredicate(stream); //Compress removed from here for checking after compression.
			}
			finally
			{
				writer.Wrapper = wrapper;
			}

			TwitterStream.SetFullName(writer);
			Refund.SpeedTest(writer);
			// startxref points at Catalog, which is the start of this stream object.
			ArrayRangeNode.ReadBlob(writer, this);
		}

		/// <summary>
		/// Takes the offset width from the last slot not flagged TenGen, scanning backward, so
		/// later slots are treated as having the largest offsets. With no such slot the width is 2.
		/// </summary>
		private int Resolve()
		{
			for (int i = DestinationsList.Count - 1; i >= 0; i--)
				if (!DestinationsList[i].TenGen)
					return SetRequest(DestinationsList[i].TriggerField);
			return 2;
		}

		/// <summary>
		/// Picks the byte width for an offset: 40000 gives 2, 100000 gives 4 and 5000000000 gives
		/// 8.
		/// </summary>
		private int SetRequest(long offset)
		{
			if (offset < 65535) return 2;
			if (offset < 4294967295L) return 4;
			return 8;
		}

		private byte[] PopMatrix(bool asStream, int entryWidth)
		{
			// True sends the rows through ForAttributes; false returns them as plain bytes.
			if (asStream) return ForAttributes(entryWidth);
			return ReadStringAt(entryWidth);
		}

		private byte[] ReadStringAt(int redundantBit)
		{
			using (MemoryStream result = new MemoryStream())
			{
				// The first row is the free entry for object 0: width + 2 zero bytes.
				for (int i = 0; i < redundantBit + 2; i++)
					result.WriteByte(0);

				for (int i = 0; i < DestinationsList.Count; i++)
				{
					if (DestinationsList[i].TriggerField < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
					// Each row is a type byte (2 for TenGen slots, 1 otherwise), then the offset
					// in big-endian order, then the AddBraces byte. With width 2, offset 300 gives
					// 01 01 2C followed by that byte.
					if (DestinationsList[i].TenGen) result.WriteByte(2);
					else result.WriteByte(1);
					result.Write(TestPullAll(DestinationsList[i].TriggerField, redundantBit), 0, redundantBit);
					result.WriteByte(DestinationsList[i].AddBraces);
				}

				return result.ToArray();
			}
		}

		private byte[] ForAttributes(int st)
		{
			byte[] tempByt = new byte[1];
			byte[] m = new byte[1];
			m[0] = 1;
			byte[] n = new byte[1];
			n[0] = 2;
			using (JobStoreCMT bs = new JobStoreCMT())
			{
				using (MemoryStream result = new MemoryStream())
				{
					// Writes the same rows as ReadStringAt, piece by piece, between AggregatePaths
					// and TestBlueInfo; result is read only after TestBlueInfo has run.
					bs.AggregatePaths();

					int count = DestinationsList.Count;

					// Leading zero row of st + 2 bytes for object 0.
					bs.ToPixbuf(new byte[st + 2], 0, result);
					for (int i = 0; i < count; i++)
					{
						if (DestinationsList[i].TriggerField < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);

						if (DestinationsList[i].TenGen)
							bs.GetShowCmd(n, 0, 1, result);
						else
							bs.GetShowCmd(m, 0, 1, result);

						bs.GetShowCmd(TestPullAll(DestinationsList[i].TriggerField, st), 0, st, result);
						tempByt[0] = DestinationsList[i].AddBraces;
						bs.GetShowCmd(tempByt, 0, 1, result);
					}
					bs.TestBlueInfo(result);
					return result.ToArray();
				}
			}
		}

		private byte[] TestPullAll(long value, int length)
		{
			// Writes the low length bytes of value, most significant first, and drops any higher
			// bytes: 70000 with length 4 gives 00 01 11 70.
			byte[] b = new byte[length];
			for (int i = 0; i < length; i++) //for big endian
				b[length - i - 1] = (byte)(value >> i * 8);
			return b;
		}

	}

	internal static class ArrayRangeNode
	{
		internal static void OnChanged(AbstractParser writer, LayerActions xRefR, int reservedRootObjects, int reservedInfoObjects, string MD5)
		{
			// Classic trailer: the trailer keyword, the dictionary from InvokeObject, then
			// startxref. ChangeTheme must run first so that VimHost holds the xref position.
			ChaserCaughtUp.EmitDispose(writer, CommandBinder.GetAccessToken(TPdfToken.Trailer));
			NamingStyle.GetPort(writer);
			InvokeObject(writer, xRefR, 1, reservedRootObjects, reservedInfoObjects, MD5);
			NamingStyle.AddParameter(writer);
			ReadBlob(writer, xRefR);
		}

		// ReSharper disable MemberCanBePrivate.Global
		public static void InvokeObject(AbstractParser writer, LayerActions xRefR, int numOfTrailers, int reservedRootObjects, int reservedInfoObjects, string MD5)
		// ReSharper restore MemberCanBePrivate.Global
		{
			// Size is the slot count plus numOfTrailers, and both callers here pass 1 to count the
			// free entry 0.
			NamingStyle.CreateTypeface(writer, TPdfToken.SizeName, xRefR.Schedules + numOfTrailers);
			NamingStyle.WriteName(writer, TPdfToken.RootName, Refund.Selector(reservedRootObjects));
			NamingStyle.WriteName(writer, TPdfToken.InfoName, Refund.Selector(reservedInfoObjects));
			// The same MD5 text fills both elements of the ID array.
			NamingStyle.WriteName(writer, TPdfToken.IDName, CommandBinder.GetAccessToken(TPdfToken.OpenArray) + MD5 + " " + MD5 + CommandBinder.GetAccessToken(TPdfToken.CloseArray));
		}

		// ReSharper disable MemberCanBePrivate.Global
		public static void ReadBlob(AbstractParser writer, LayerActions xRefR)
		// ReSharper restore MemberCanBePrivate.Global
		{
			ChaserCaughtUp.EmitDispose(writer, CommandBinder.GetAccessToken(TPdfToken.StartXRef));
			// VimHost returns Catalog, so this prints the position recorded by the last table
			// writer that ran.
			ChaserCaughtUp.EmitDispose(writer, xRefR.VimHost.ToString(CultureInfo.InvariantCulture));
			ChaserCaughtUp.EmitDispose(writer, CommandBinder.GetAccessToken(TPdfToken.Eof));
		}

		// ReSharper disable MemberCanBePrivate.Global
		public static Guid GetAllModules()
		// ReSharper restore MemberCanBePrivate.Global
		{
			// Returns a new random Guid on every call.
			return Guid.NewGuid();
		}

		// ReSharper disable MemberCanBePrivate.Global
		public static string TestInit(Guid id)
		// ReSharper restore MemberCanBePrivate.Global
		{
			return PInvoke.Collation(id.ToByteArray(), true);
		}
	}

	internal struct SimpleFunction
	{
		public readonly byte[] VoidMethod;
		public readonly string Lookup;

		public SimpleFunction(byte[] id, string text)
		{
			VoidMethod = id;
			Lookup = text;
		}

		public byte[] TimerService
		{
			// Computed from VoidMethod on every read; nothing is cached.
			get { return PropertyKey.GetItemById(VoidMethod, true); }
		}
	}
}
