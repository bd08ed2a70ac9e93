/*
 * Models three kinds of spreadsheet stream entries and a table-style holder. SnippetElement reads
 * two values from a byte buffer, offers a static table-driven checksum and a fixed-layout writer,
 * and refuses the inherited copy, write and size members. MailTarget holds a format index and
 * string, read from raw bytes or validated on creation, and measures and writes itself under id
 * 1054. TriggerEchoJob keeps one optional element per TTableStyleType value and converts to and
 * from TCustomTableStyle.
 */
using System;
using FlexCel.Core;
#pragma warning disable 1591 // Missing XML comment warning
namespace FlexCel.XlsAdapter
{
	internal class SnippetElement: ContinueType
	{
		internal uint Cloner;
		internal int TokenProvider;
		/// <summary>
		/// Reads TokenProvider at offset 14 and Cloner at offset 16 of Data; the checked cast
		/// throws OverflowException when the value read does not fit in uint.
		/// </summary>
		public SnippetElement(byte[] Data)
			: base()
		{
			TokenProvider = TableHeap.ResponseRead(Data, 14);
			Cloner = checked((uint)(TableHeap.UpdateTestPlan(Data, 16)));
		}

		/// <summary>
		/// Updates Crc in place, one byte at a time: the top byte of Crc XORed with the data byte
		/// selects a CrcTable entry, which is XORed into Crc shifted left by 8. An empty Data
		/// leaves Crc unchanged, and passing the same Crc again continues across buffers.
		/// </summary>
		internal static void GetMsgTypeId(byte[] Data, ref uint Crc)
		{
			foreach (byte b in Data)
			{
				uint Index = Crc >> 24;
				Index ^= (uint)b;
				Crc = (Crc << 8);
				Crc = Crc ^ CrcTable[(int)Index];
			}
		}

		/// <summary>
		/// Writes a fixed layout: 2172 with 20, 2172 again, 12 zero bytes, Id, then Checksum; the
		/// checked cast throws if Id is outside 0..65535.
		/// </summary>
		internal static void HandleSubAny(ComponentDTO DataStream, int Id, uint Checksum)
		{
			DataStream.NormalizeLine(2172, 20);
			DataStream.SlopesEqual(2172);
			DataStream.SetupBase(new byte[12], 12);
			DataStream.SlopesEqual(checked((ushort)Id));
			DataStream.ExecuteHook((uint)Checksum);
		}

		/// <summary>
		/// Each entry starts with its index in the top byte and is shifted left eight times, XORing
		/// 0xAF after each shift whose top bit was set; only the low 16 bits are stored, so entry 0
		/// stays 0.
		/// </summary>
		private static uint[] BuildCrcTable()
		{
			uint[] result = new uint[256];
			uint GeneratorPolynomial = (uint)0xAF;
			for (uint Counter = 0; Counter < result.Length; Counter++)
			{
				uint Crc = Counter;
				Crc <<= 24;
				for (int Bit = 0; Bit < 8; Bit++)
				{
					if ((Crc & 0x80000000) != 0)
					{
						Crc <<= 1;
						Crc ^= (uint)GeneratorPolynomial;

					}
					else
					{
						Crc <<= 1;
					}
				}
				result[Counter] = (uint)(Crc & 0xFFFF);
			}
			return result;
		}

		/// <summary>
		/// Built once, when the type is first used, and shared by every GetMsgTypeId call.
		/// </summary>
		private static readonly uint[] CrcTable = BuildCrcTable();

		/// <summary>
		/// Beyond construction and the static helpers, every override here raises an internal
		/// error.
		/// </summary>
		protected override ContinueType GetSpanSafe(SampleDialog Source)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return null;
		}

		internal override void ReadMethod(ComponentDTO DataStream, OutputBehavior Options, int Row)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		internal override int GetLookupName()
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}

		internal override int WriteJson()
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}

		internal override int Value2fff
		{
			get
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
				return -1;
			}
		}
	}

	internal class MailTarget: ContinueType
	{
		readonly int FormatIndex;
		readonly string FormatString;

		internal MailTarget(int Id, byte[] Data)
			: base()
		{
			FormatIndex = TableHeap.ResponseRead(Data, 0);
			long BiffFilePos;
			SortedTable.TestBlue(true, Data, 2, false, 0, out FormatString, out BiffFilePos);
		}

		/// <summary>
		/// A null or over-255-character format is only traced and kept when Recovering (and only if
		/// tracing is on); otherwise it goes to BinaryGcd, as does a negative Index in either mode.
		/// </summary>
		internal MailTarget(string Format, int Index, bool Recovering, string Location)
			: base()
		{
			if (Format == null || Format.Length > 255)
			{
				if (Recovering)
				{
					if (FlexCelTrace.SubProperty1) FlexCelTrace.TestLengthTwo(new TRecoveryInvalidFormat(PartialInvoker.RecordEvents(XlsErr.RecoveryInvalidFormat), Location, Format == null ? "" : Format));
				}
				else
				{
					PartialInvoker.BinaryGcd(XlsErr.ErrInvalidFormatStringLength, Format);
				}
			}

			if (Index < 0)
			{
				PartialInvoker.BinaryGcd(XlsErr.ErrInvalidFormatId);
			}
			this.FormatIndex = Index;
			this.FormatString = Format;
		}

		internal int OnFailure
		{
			get { return FormatIndex; }
		}

		internal string WriteLineImpl
		{
			get { return FormatString; }
		}

		internal override void IgnoreResponse(Parsers DataStream, int Id, OpCodeNames Options)
		{
			// Only indexes 0 to 382 are accepted before writing.
			if (FormatIndex < 0 || FormatIndex > 382)  PartialInvoker.BinaryGcd(XlsErr.ErrInvalidFormatId);
			base.IgnoreResponse(DataStream, Id, Options);
			DataStream.RedirectAction(30);
			DataStream.TestQueryNotIn(WriteLineImpl);
		}

		protected override ContinueType GetSpanSafe(SampleDialog Source)
		{
			return new MailTarget(FormatString, FormatIndex, false, "");
		}

		/// <summary>
		/// The string is encoded into a buffer sized by GetContexts, and the written length adds 2
		/// for the index; a 10-byte encoding gives length 12.
		/// </summary>
		internal override void ReadMethod(ComponentDTO DataStream, OutputBehavior Options, int Row)
		{
			if (FormatIndex < 0 || FormatIndex > 382) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidFormatId);
			CacheHit Contents = new CacheHit(SassServices.ClassMeta, WriteLineImpl, (TRTFRun[])null, false);
			byte[] Result = new byte[Contents.GetContexts()];
			Contents.FlipBit(Result, 0);
			DataStream.NormalizeLine(1054, checked((ushort)(Result.Length + 2)));
			DataStream.SlopesEqual(checked((ushort)FormatIndex));
			DataStream.Reserved0(Result, 0, Result.Length);
		}

		/// <summary>
		/// Matches ReadMethod's length; GetLookupName adds 4 more, so a 10-byte encoding gives 12
		/// here and 16 there.
		/// </summary>
		internal override int WriteJson()
		{
			CacheHit Contents = new CacheHit(SassServices.ClassMeta, WriteLineImpl, (TRTFRun[])null, false);
			return checked(2 + Contents.GetContexts());
		}

		internal override int GetLookupName()
		{
			return checked(4 + WriteJson());
		}

		internal override int Value2fff
		{
			get { return 1054; }
		}

		/// <summary>
		/// Equal when both string and index match, the same pair GetHashCode combines.
		/// </summary>
		public override bool Equals(object obj)
		{
			MailTarget Other = obj as MailTarget;
			if (Other == null) return false;
			return Other.FormatString == FormatString && Other.FormatIndex == FormatIndex;
		}

		public override int GetHashCode()
		{
			// A null format, stored while recovering, hashes as 0.
			return HeightTreeNode.IsIntermediate(FormatIndex, FormatString == null ? 0 : FormatString.GetHashCode());
		}
	}

	internal class CrudReport : SharpenData
	{
		public CrudReport()
		{
		}
	}

	internal class TriggerEchoJob
	{
		internal readonly string BoolPrimitiveN;
		internal readonly bool Ptable;
		internal readonly bool Framesize;

		private int ElementCount;
		/// <summary>
		/// One slot per TTableStyleType value, indexed by the enum's int value; a null slot means
		/// that element is absent.
		/// </summary>
		private readonly PortableServer[] Elements = new PortableServer[FlexCel.Core.ActionCallBase.IsAliasUsed(typeof(TTableStyleType)).Length];

		public TriggerEchoJob(string Name, bool CanBePivotTable, bool CanBeTable)
			: base()
		{
			this.BoolPrimitiveN = Name;
			this.Ptable = CanBePivotTable;
			this.Framesize = CanBeTable;
			this.ElementCount = 0;
		}

		public int CanTimeout
		{
			get { return ElementCount; }
		}

		/// <summary>
		/// Ignores a negative Index, an out-of-range type, and a slot already filled, so the first
		/// element added for a type wins and ElementCount rises only on a new slot.
		/// </summary>
		internal void AddDefine(TTableStyleType ElementType, int Param, int Index)
		{
			if (Index < 0) return;
			if ((int)ElementType < 0 || (int)ElementType >= Elements.Length) return;
			if (Elements[(int)ElementType] != null) return;
			Elements[(int)ElementType] = new PortableServer(ElementType, Param, Index);
			ElementCount++;
		}

		internal int StartUndoGroup()
		{
			return Elements.Length;
		}

		/// <summary>
		/// Returns null for an unset slot; an out-of-range type throws IndexOutOfRangeException.
		/// </summary>
		internal PortableServer DeleteAll(TTableStyleType ElementType)
		{
			return Elements[(int)ElementType];
		}

		/// <summary>
		/// Creates a section only for filled slots, then lets each element fill its own section.
		/// </summary>
		internal TCustomTableStyle OnInlineSwitch(AsyncTagger Context)
		{
			TCustomTableStyle Result = new TCustomTableStyle();
			Result.Name = BoolPrimitiveN;
			Result.CanBeUsedAsPivotTable = Ptable;
			Result.CanBeUsedAsTable = Framesize;

			for (int Counter = 0; Counter < FlexCel.Core.ActionCallBase.IsAliasUsed(typeof(TTableStyleType)).Length; Counter++)
			{
				if (Elements[Counter] != null)
				{
					Result.CreateSection((TTableStyleType)Counter);
					Elements[Counter].ChooseNamePart(Result[(TTableStyleType)Counter], Context);
				}
			}

			return Result;
		}

		/// <summary>
		/// ElementCount counts only the slots for which GetUnvisited returned non-null.
		/// </summary>
		internal static TriggerEchoJob PrintToken(TCustomTableStyle Style, AsyncTagger Context)
		{
			TriggerEchoJob Result = new TriggerEchoJob(Style.Name, Style.CanBeUsedAsPivotTable, Style.CanBeUsedAsTable);

			for (int Counter = 0; Counter < FlexCel.Core.ActionCallBase.IsAliasUsed(typeof(TTableStyleType)).Length; Counter++)
			{
				TTableStyleType TableStyleType = (TTableStyleType)Counter;
				Result.Elements[Counter] = PortableServer.GetUnvisited(TableStyleType, Style[TableStyleType], Context);
				if (Result.Elements[Counter] != null)
				{
					Result.ElementCount ++;
				}
			}

			return Result;
		}

		/// <summary>
		/// Keeps both flags and ElementCount and copies each filled element through AddForwarder
		/// under the new name.
		/// </summary>
		internal TriggerEchoJob TailSet(string NewName)
		{
			TriggerEchoJob Result = new TriggerEchoJob(NewName, this.Ptable, this.Framesize);
			for (int Counter = 0; Counter < this.Elements.Length; Counter++)
			{
				if (Elements[Counter] != null)
				{
					Result.Elements[Counter] = Elements[Counter].AddForwarder();
				}
				Result.ElementCount = ElementCount;
			}

			return Result;
		}
	}

}
