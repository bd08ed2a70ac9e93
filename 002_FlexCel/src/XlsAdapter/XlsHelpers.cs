/*
 * Builds and reads binary record payloads for a workbook. HelpActions factories pack an
 * ESConsts-encoded string at byte 6 behind a small header and wrap the bytes with code 35.
 * FakeViewEngine keeps a lazily filled table of DoExpression indexed up to 65530. DisplayFlags
 * holds SubModule2 entries of three 16-bit fields. It reads them from a MyService payload, writes
 * them split over records of at most 1370 entries, predicts that written size in ParseReference,
 * and remaps their sheet-like indexes when a range moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Plain pair of ints, stored exactly as passed to the constructor.
	/// </summary>
	internal struct TBaseClass
	{
		internal int Region;
		internal int IsLoop;

		internal TBaseClass(int DisplayText, int HalfAnHour)
		{
			Region = DisplayText;
			IsLoop = HalfAnHour;
		}
	}


	#region HelpActions
	internal class HelpActions: ComboBoxWidget
	{
		internal HelpActions(int TrimWhiteSpace, byte[] RequiredInput, OptionValue SomeProperty):
			base(TrimWhiteSpace, RequiredInput, SomeProperty)
		{
		}


		static internal HelpActions CreateClassMap(string HasShopVerb)
		{
			ESConsts MyHandle = new ESConsts(EmailLU.SuspendResume, HasShopVerb, null, false);
			// The array holds a 6-byte header, the encoded string from byte 6, then a 4-byte
			// trailer filled below.
			byte[] MyMessage = new byte[10 + MyHandle.SpreadSregToAX()];
			MyHandle.EnqueueMessage(MyMessage, 6);  //Empty Message hdr.

			//break point marker.
			MyMessage[MyMessage.Length - 1 - 3] = 2;
			MyMessage[MyMessage.Length - 1 - 2] = 0;
			MyMessage[MyMessage.Length - 1 - 1] = 28;
			MyMessage[MyMessage.Length - 1] = 23;

			return new HelpActions(35, MyMessage, null);
		}

		static internal HelpActions MaybeConvert(int NullByteArray, string NumberOfYields)
		{

			ESConsts MyHandle = new ESConsts(EmailLU.SuspendResume, NumberOfYields, null, false);
			byte[] MyMessage = new byte[8 + MyHandle.SpreadSregToAX()];

			// Bytes 2..3 carry NullByteArray as little-endian; bytes 0..1 stay zero.
			FlexCel.Core.LittleEndian.SetUInt16(MyMessage, 2, NullByteArray);

			MyHandle.EnqueueMessage(MyMessage, 6); //Empty Message hdr.

			MyMessage[MyMessage.Length - 1] = 0;
			MyMessage[MyMessage.Length - 1 - 1] = 0;

			return new HelpActions(35, MyMessage, null);
		}

		static internal HelpActions GetImageSource(string OnlyInC, bool BTreeLocations, bool IsCharSetAnsi, bool Tenant)
		{
			unchecked
			{
				// Flag word: bit 1 IsCharSetAnsi, bit 2 Tenant, bit 4 always set, 0x7FE0 always
				// set, bit 15 BTreeLocations. For example, IsCharSetAnsi and BTreeLocations true
				// gives 2|16|32736|32768 = 0xFFF2 (65522). Because bit 4 is set, NewPassword is
				// false for these payloads.
				ushort ResultCode = (ushort)((IsCharSetAnsi ? 2 : 0) | (Tenant ? 4 : 0) | 0 | 16 | 32736 | (BTreeLocations ? 32768 : 0));

				ESConsts MyHandle = new ESConsts(EmailLU.SuspendResume, OnlyInC, null, false);
				byte[] MyMessage = new byte[6 + MyHandle.SpreadSregToAX()];

				FlexCel.Core.LittleEndian.SetUInt16(MyMessage, 0, ResultCode);

				MyHandle.EnqueueMessage(MyMessage, 6); //Empty Message hdr.

				return new HelpActions(35, MyMessage, null);
			}
		}

		static internal HelpActions PagesFromSize(string Integer, bool TheString2, bool RecreateState, bool Humidity)
		{
			unchecked
			{
				// Unlike GetImageSource, bit 4 (0x10) is never set here, so NewPassword is true;
				// bit 3 comes from TheString2. With all flags true the word is 2|4|8|32736 =
				// 0x7FEE (32750).
				ushort ResultCode = (ushort)(0 | (RecreateState ? 2 : 0) | (Humidity ? 4 : 0) | (TheString2 ? 8 : 0) | 0 | 32736 | 0);

				ESConsts MyHandle = new ESConsts(EmailLU.SuspendResume, Integer, null, false);
				byte[] MyMessage = new byte[6 + MyHandle.SpreadSregToAX()];

				FlexCel.Core.LittleEndian.SetUInt16(MyMessage, 0, ResultCode);

				MyHandle.EnqueueMessage(MyMessage, 6); //Empty Message hdr.

				return new HelpActions(35, MyMessage, null);
			}
		}

		internal int ByteCount { get { return RenderZoomIn(0); } }
		/// <summary>
		/// True when bit 0x10 of the flag word is clear, which separates PagesFromSize payloads
		/// from GetImageSource ones.
		/// </summary>
		internal bool NewPassword { get { return (ByteCount & 0x10) == 0; } }
		internal int CanSeek { get { return RenderZoomIn(2); } }

		internal string ExternalTcpIp
		{
			get
			{
				string Result;
				long Sheet;
				// Decodes from offset 7, using the byte at offset 6 as CurrentContent; the out
				// value Sheet is discarded.
				SeatDifference.GetUriString(false, ConsumerId, 7, true, CurrentContent, out Result, out Sheet);
				return Result;
			}
		}

		internal int CurrentContent
		{
			get { return ConsumerId[6];}
		}
	}
	#endregion

	internal class FakeViewEngine
	{
		readonly List<DoExpression> GroupColumns = new List<DoExpression>();
		/// <summary>
		/// Returns null outside 0..65530. Otherwise it pads the list with nulls up to EmailHash and
		/// creates that slot's DoExpression on first request, so later calls return the same
		/// object.
		/// </summary>
		internal DoExpression GetVisualPos(int EmailHash)
		{
			if (EmailHash < 0 || EmailHash > 65530) return null; //more than 65535 cols is handled outside.

			for (int i = GroupColumns.Count; i <= EmailHash; i++)
				GroupColumns.Add(null);

			if (GroupColumns[EmailHash] == null)
				GroupColumns[EmailHash] = new DoExpression();
			return GroupColumns[EmailHash];
		}

		/// <summary>
		/// Builds a new engine with the same slot count; each filled slot holds the result of
		/// IsEolChar on the original, and empty slots stay null.
		/// </summary>
		public FakeViewEngine CloseBlock(MvxImageCache LastWarning)
		{
			FakeViewEngine Result = new FakeViewEngine();

			for (int i = 0; i < GroupColumns.Count; i++)
				Result.GroupColumns.Add(GroupColumns[i] == null ? null : GroupColumns[i].IsEolChar(LastWarning));

			return Result;
		}
	}

	internal class MyService: ComboBoxWidget
	{
		internal MyService(int MaxMessageSize, byte[] EncodedValue, OptionValue RogueProperty)
			: base(MaxMessageSize, EncodedValue, RogueProperty)
		{
		}


	}

	/// <summary>
	/// List of <see cref="SubModule2"/> that supports insert Functions.
	/// </summary>
	internal class DisplayFlags
	{
		protected System.Collections.Generic.List<SubModule2> SnXdata;

		internal DisplayFlags()
		{
			SnXdata = new System.Collections.Generic.List<SubModule2>();
		}


		internal int PopFirst(SubModule2 Siblings)
		{
			SnXdata.Add(Siblings);
			// Returns the index of the entry just appended.
			return SnXdata.Count - 1;
		}

		/// <summary>
		/// Inserts a new Record anywhere on the list.
		/// </summary>
		/// <param name="LogOutput">The new position of the element. Records from Position to the end will be shifted.</param>
		/// <param name="SuperProp">The new element.</param>
		internal void AddStatement(int LogOutput, SubModule2 SuperProp)
		{
			SnXdata.Insert(LogOutput, SuperProp);
		}

		internal SubModule2 this[int Overview] { get { return SnXdata[Overview]; } set { SnXdata[Overview] = value; } }

		internal int TileHeight { get { return SnXdata.Count; } }

		/// <summary>
		/// Reads the whole list
		/// </summary>
		internal void ParseValue(MyService DataSize)
		{
			// Payload layout: a little-endian count at bytes 0..1, then three 2-byte fields per
			// entry. OpenQueryScope advances Pos and may replace Widget by ref.
			int Count = FlexCel.Core.LittleEndian.GetUInt16(DataSize.ConsumerId, 0);

			int Pos = 2;
			var Widget = (ComboBoxWidget)DataSize;

			byte[] LocalAttr = new byte[2];
			byte[] LocalExtAttr = new byte[2];
			byte[] LocalDisplayTextId = new byte[2];

			for (int i = 0; i < Count; i++)
			{
				SelectClause.OpenQueryScope(ref Widget, ref Pos, LocalAttr);
				SelectClause.OpenQueryScope(ref Widget, ref Pos, LocalExtAttr);
				SelectClause.OpenQueryScope(ref Widget, ref Pos, LocalDisplayTextId);

				PopFirst(new SubModule2(BitConverter.ToUInt16(LocalAttr, 0), BitConverter.ToUInt16(LocalExtAttr, 0), BitConverter.ToUInt16(LocalDisplayTextId, 0)));
			}
		}

		internal void ToIPEndPoint(PlainStylizer RemoteTrim, ProdTypeB LogOnMode)
		{
			if (TileHeight == 0) return;

			// Entries are 6 bytes and a record holds 8220 bytes (1370 entries), so i is the record
			// count minus one. For 1500 entries, 8999/8220 gives i = 1. The last record then gets
			// (8999 % 8220 + 1)/6 = 130 entries.
			for (int i = (6 * TileHeight - 1) / 8220, j = 0; j <= i; j++)
			{
				int ItemCountTotal = 0;

				if (j < i) ItemCountTotal = 1370;
				else ItemCountTotal = ((6 * TileHeight - 1) % 8220 + 1) / 6;
				int RecSize = ItemCountTotal * 6;

				int FirstRecSize = 60;

				if (j == 0)
				{
					// The first record uses header 23 and two extra bytes for the entry count;
					// continuation records use 60.
					FirstRecSize = 23;
					RecSize += 2;
				}

				checked
				{
					// The checked casts throw OverflowException if a size or the count exceeds
					// 65535.
					RemoteTrim.InitAttributes((ushort)FirstRecSize, (ushort)RecSize);
				}
				if (j == 0)
				{
					RemoteTrim.MakeUsingScope(checked((ushort)TileHeight));

				}

				for (int k = j * 1370; k < j * 1370 + ItemCountTotal; k++)
					SnXdata[k].NewDictionary(RemoteTrim, LogOnMode);
			}
		}

		internal long ParseReference()
		{
			if (TileHeight == 0) return 0;
			// Two bytes of count, a 4-byte header per record and 6 bytes per entry, matching
			// ToIPEndPoint. For 1500 entries: 2 + 2*4 + 9000 = 9010.
			checked { return 2 + (((6 * TileHeight - 1) / 8220) + 1) * 4 + 4 * TileHeight + 2 * TileHeight; }
		}

		internal void ReadTypeLayout(int InvalidDSig, int Information, TDrawingObjectData Unlucky)
		{
			for (int i = 0; i < TileHeight; i++)
			{
				int v = SnXdata[i].Border;
				// Only entries whose Border indexes an existing item with SupportsMeta are
				// remapped.
				if (v >= 0 && v < Unlucky.Changing && Unlucky[v].SupportsMeta)
				{
					// The range [InvalidDSig, InvalidDSig - Information) is nonempty only for
					// negative Information. Values in it become 65535 before the shift below.
					// Because 65535 is not under 65534, those values are then skipped. With
					// InvalidDSig 3 and Information -2, values 3 and 4 become 65535, while 6 goes
					// to ContainsN.
					if (SnXdata[i].AfterStop >= InvalidDSig && SnXdata[i].AfterStop < InvalidDSig - Information)
						SnXdata[i].AfterStop = 65535;

					if (SnXdata[i].DocsList >= InvalidDSig && SnXdata[i].DocsList < InvalidDSig - Information)
						SnXdata[i].DocsList = 65535;

					if (SnXdata[i].AfterStop < 65534 && SnXdata[i].AfterStop >= InvalidDSig)
						SelectClause.ContainsN(ref SnXdata[i].AfterStop, Information, 65530, XlsErr.ErrTooManySheets);

					if (SnXdata[i].DocsList < 65534 && SnXdata[i].DocsList >= InvalidDSig)
						SelectClause.ContainsN(ref SnXdata[i].DocsList, Information, 65530, XlsErr.ErrTooManySheets);

				}
			}
		}
	}
}
