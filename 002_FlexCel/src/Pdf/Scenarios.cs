/*
 * Builds the PDF cross-reference data. SegmentMatch keeps one entry per object, where object
 * number n is list index n − 1. Numbers are reserved first with an offset of −1, and are filled in
 * later either with a byte offset or with the stream and index of a compressed object. Writing can
 * then take the form of a classic xref table (SetUnchecked) or a binary xref stream
 * (ParseKeyword), and either one throws if any reserved entry was never filled.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Globalization;

#pragma warning disable 1591 

namespace FlexCel.Pdf
{
	internal class Scenarios
	{
		public Scenarios()
		{
		}
	}

	#region UpdateXrefStream
	/// <summary>
	/// IdConvention holds a byte offset, or for compressed entries the containing stream's number;
	/// CacheOrder is the index inside that stream, and Iso8601Format marks compressed entries.
	/// </summary>
	internal struct HtmlFeedCodec
	{
		public readonly long IdConvention;
		public readonly byte CacheOrder;
		public bool Iso8601Format;

		public HtmlFeedCodec(long SomeField2)
		{
			IdConvention = SomeField2;
			CacheOrder = 0;
			Iso8601Format = false;
		}

		public HtmlFeedCodec(long ProfileValues, byte RequiresSSL)
		{
			IdConvention = ProfileValues;
			CacheOrder = RequiresSSL;
			Iso8601Format = true;
		}
	}
	#endregion

	internal class SegmentMatch: Scenarios
	{
		private List<HtmlFeedCodec> LayerNameEntry;
		private long MainWindow;

		internal SegmentMatch()
		{
			LayerNameEntry = new List<HtmlFeedCodec>();
		}

		internal int SetEnv()
		{
			// Reserves the next object number; the first call returns 1.
			LayerNameEntry.Add(new HtmlFeedCodec(-1));
			return LayerNameEntry.Count;
		}

		/// <summary>
		/// Reserves a block and returns its first number; with 5 entries and TopFrames 3, entries 6
		/// to 8 are added and 6 is returned. Zero or a negative count returns −1.
		/// </summary>
		internal int FieldTypeOf(int TopFrames)
		{
			if (TopFrames <= 0) return -1;

			int result = LayerNameEntry.Count;
			for (int i = 0; i < TopFrames; i++)
			{
				LayerNameEntry.Add(new HtmlFeedCodec(-1));
			}
			return result + 1;
		}

		internal void GetBitmap(int FieldOfView, RoundingMode DivisibleBy)
		{
			// Records the writer's current Expiration as the byte offset of object FieldOfView.
			LayerNameEntry[FieldOfView - 1] = new HtmlFeedCodec(DivisibleBy.Expiration);
		}

		internal void GetUsedFields(int CommandText, int CurrentFrame, int SomeDate)
		{
			// Marks the object as compressed; the cast keeps only the low 8 bits of SomeDate.
			LayerNameEntry[CommandText - 1] = new HtmlFeedCodec(CurrentFrame, (byte)SomeDate);
		}

		public long AccountKey { get { return MainWindow; } }

		public int ValueIndex { get { return LayerNameEntry.Count; } }

		internal void SetUnchecked(RoundingMode ConnectTimeout)
		{
		    MainWindow = ConnectTimeout.Expiration;
			const string OneZero = " 00000 n ";

			DoublePoint.IsCorrupt(ConnectTimeout, MisfireJob.GenerateETag(TPdfToken.XRef));
			// The subsection starts at object 0 and counts the entries plus the free head entry.
			DoublePoint.IsCorrupt(ConnectTimeout, "0 " + (LayerNameEntry.Count + 1).ToString(CultureInfo.InvariantCulture));
			int GiB = LayerNameEntry.Count; 
			// Object 0 is the head of the free list, with generation 65535 as PDF requires.
			DoublePoint.IsCorrupt(ConnectTimeout, "0000000000 65535 f ");
			for (int i = 0; i < GiB; i++)
			{
				if (LayerNameEntry[i].IdConvention < 0) PdfMessages.ThrowException(PdfErr.ErrInternal); //can't set the xref.

				// Offsets are zero-padded to 10 digits, so offset 1234 becomes "0000001234 00000 n
				// ".
				DoublePoint.IsCorrupt(ConnectTimeout, LayerNameEntry[i].IdConvention.ToString("0000000000", CultureInfo.InvariantCulture) + OneZero);
			}
		}

		internal void ParseKeyword(RoundingMode CurrentVal, bool IntProperty2, int AllowedMethods, int MaxLevel, string Param1)
		{
			MainWindow = CurrentVal.Expiration;
			// The xref stream reserves its own number, and InsertLayer must give that entry an
			// offset before it is encoded below, or encoding throws.
			int Indexes = SetEnv();
			DomRegion.InsertLayer(this, CurrentVal, Indexes);

			MyBinaryWriter.RemapToken(CurrentVal);
			
			MyBinaryWriter.AwaitInForEach(CurrentVal, TPdfToken.TypeName, TPdfToken.XRefName);

			OverridesFor.OnToggle(CurrentVal, this, 1, AllowedMethods, MaxLevel, Param1);

			int TypeWidth = GetFragment();

			// /W [1 w 1] gives a one-byte type, a w-byte field and a one-byte index per entry.
			MyBinaryWriter.AppendHeader(CurrentVal, TPdfToken.WName, MisfireJob.GenerateETag(TPdfToken.OpenArray) + "1 " + TypeWidth.ToString(CultureInfo.InvariantCulture) + " 1" + MisfireJob.GenerateETag(TPdfToken.CloseArray));

			byte[] InitialData = Accept(IntProperty2, TypeWidth);

			MyBinaryWriter.CanBeVolatile(CurrentVal, TPdfToken.LengthName, InitialData.Length);
			if (IntProperty2) SearchDetails.TestQueryNin(CurrentVal);

			MyBinaryWriter.PerformRight(CurrentVal);

			SearchDetails.NewBrowser(CurrentVal);
			bool MyCompression = CurrentVal.NextChar;
			try
			{
				CurrentVal.NextChar = false;
				CurrentVal.ZipItem1(InitialData);
			}
			finally
			{
				CurrentVal.NextChar = MyCompression;
			}

			SearchDetails.ReadInto(CurrentVal);

			DomRegion.AddLocal(CurrentVal);
			OverridesFor.MetaWraps(CurrentVal, this);
		}

		private int GetFragment()
		{
			// Sizes the field from the last entry that holds a byte offset, or 2 if every entry is
			// compressed.
			for (int i = LayerNameEntry.Count - 1; i >= 0; i--)
			{
				if (!LayerNameEntry[i].Iso8601Format)
					return GetLogoutUrl(LayerNameEntry[i].IdConvention);
			}
			return 2;
		}

		private int GetLogoutUrl(long InterfaceName)
		{
			// For example, an offset of 70000 needs 4 bytes.
			if (InterfaceName < 65535) return 2;
			if (InterfaceName < 4294967295) return 4;
			return 8;
		}

		private byte[] Accept(bool PostComments, int MaxLocal)
		{
			if (PostComments) return GetCachedValue(MaxLocal);
			return MatchEvent(MaxLocal);
		}

		private byte[] MatchEvent(int MailAddress)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// The w + 2 zero bytes form the entry for object 0.
				for (int i = 0; i < MailAddress + 2; i++)
				{
					ms.WriteByte(0);
				}

				int GiB = LayerNameEntry.Count;
				for (int i = 0; i < GiB; i++)
				{
					if (LayerNameEntry[i].IdConvention < 0) PdfMessages.ThrowException(PdfErr.ErrInternal); //can't set the xref.
					if (LayerNameEntry[i].Iso8601Format)
						ms.WriteByte(2);
					else
						ms.WriteByte(1);

					// With w = 2, an uncompressed object at offset 300 encodes as 01 01 2C 00.
					ms.Write(ColumnText16(LayerNameEntry[i].IdConvention, MailAddress), 0, MailAddress);
					ms.WriteByte(LayerNameEntry[i].CacheOrder);
				}

				return ms.ToArray();
			}
		}

		/// <summary>
		/// Writes the same bytes as MatchEvent, but through SelectQuery, to match the FlateDecode
		/// filter added when compression is on.
		/// </summary>
		private byte[] GetCachedValue(int Dictionary)
		{
			byte[] BContents = new byte[1];

			byte[] UsedArgument = new byte[1];
			UsedArgument[0] = 1;
			byte[] PreferPackage = new byte[1];
			PreferPackage[0] = 2;

			using (SelectQuery ce = new SelectQuery())
			{
				using (MemoryStream ms = new MemoryStream())
				{
					ce.TestHex();

					int GiB = LayerNameEntry.Count;
					ce.SetRawValue(new byte[Dictionary + 2], 0, ms);
					for (int i = 0; i < GiB; i++)
					{
						if (LayerNameEntry[i].IdConvention < 0) PdfMessages.ThrowException(PdfErr.ErrInternal); //can't set the xref.
						if (LayerNameEntry[i].Iso8601Format)
							ce.NullSubstitute(PreferPackage, 0, 1, ms);
						else
							ce.NullSubstitute(UsedArgument, 0, 1, ms);

						ce.NullSubstitute(ColumnText16(LayerNameEntry[i].IdConvention, Dictionary), 0, Dictionary, ms);
						BContents[0] = LayerNameEntry[i].CacheOrder;
						ce.NullSubstitute(BContents, 0, 1, ms);
					}

					ce.OffsetPolygons(ms);
					return ms.ToArray();
				}
			}
		}

		/// <summary>
		/// Big-endian with the given width, keeping only the low bytes; for example 300 in two
		/// bytes is 01 2C.
		/// </summary>
		private byte[] ColumnText16(long ResetPeriod, int RotatorParent)
		{
			byte[] RetValue = new byte[RotatorParent];
			for (int i = 0; i < RotatorParent; i++)
			{
				RetValue[RotatorParent - i - 1] = (byte)(ResetPeriod >> (i * 8));
			}
			return RetValue;
		}

	}
}
#pragma warning restore 1591 
