/*
 * Reads and writes OLE property set streams, the binary form of document summary properties.
 * Reading starts at BeginSession: ReadHeader checks the 28-byte header, and ReadSections loads the
 * 20-byte section entries and moves to the chosen section. ReadSection then reads every property
 * into IsConvertable and decodes raw strings once the code page (property 1) is known. The header
 * and entries are kept so AsInLastLine can write them back, and ApplyBinding rewrites the two date
 * properties in place. WritePropertySet builds a new stream from value lists and carries over the
 * extra sections of an old stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter;

internal class TOlePropertySet
{
	/// <summary>
	/// Property values by id from one section; TextEncoding carries each stored type word (-1 for
	/// the dictionary) and YuiLoaderHttps the decoded value.
	/// </summary>
	public OpenIdLogin IsConvertable;

	/// <summary>
	/// Raw 28-byte header from the last read; its section count at byte 24 also sizes the
	/// write-back in AsInLastLine.
	/// </summary>
	private byte[] HeaderData;

	/// <summary>
	/// Raw 20-byte section entries: 16 id bytes, then the section's offset at byte 16.
	/// </summary>
	private byte[][] SectionData;

	internal TOlePropertySet()
	{
		IsConvertable = new OpenIdLogin();
	}

	private void ReadHeader(TOle2File stream)
	{
		HeaderData = new byte[28];
		stream.HtmlTemplateId(HeaderData, HeaderData.Length);
		// The stream must open with these four bytes and declare at least one section; otherwise
		// reading stops with ErrInvalidPropertySector.
		byte[] array = new byte[4] { 254, 255, 0, 0 };
		for (int i = 0; i < array.Length; i = checked(i + 1))
		{
			if (array[i] != HeaderData[i])
			{
				XlsMessages.ThrowException(XlsErr.ErrInvalidPropertySector);
			}
		}
		if (FlexCel.Core.ByteArrayConverter.GetUInt32(HeaderData, 24) < 1L)
		{
			XlsMessages.ThrowException(XlsErr.ErrInvalidPropertySector);
		}
	}

	private bool ReadSections(TOle2File stream, int sectionIndex)
	{
		// Returns false before reading any entry when the index is past the count. Otherwise every
		// entry is read and the stream moves to the chosen section; for example, count 2 and
		// sectionIndex 1 reads both entries and jumps to the second one's offset.
		int num = checked((int)FlexCel.Core.ByteArrayConverter.GetUInt32(HeaderData, 24));
		if (sectionIndex >= num)
		{
			return false;
		}
		SectionData = new byte[num][];
		for (int i = 0; i < num; i = checked(i + 1))
		{
			SectionData[i] = new byte[20];
			stream.HtmlTemplateId(SectionData[i], SectionData[i].Length);
		}
		long r = FlexCel.Core.ByteArrayConverter.GetUInt32(SectionData[sectionIndex], 16);
		stream.EchoMessage(r);
		return true;
	}

	/// <summary>
	/// Replaces raw string payloads with text decoded by the section's encoding, recursing into
	/// arrays so that vector elements are decoded too; other values pass through unchanged.
	/// </summary>
	private TOleProperty DecodeStrings(TOleProperty property, FlexCel.Core.CommandFactory encoding)
	{
		if (property.YuiLoaderHttps is object[] array)
		{
			for (int i = 0; i < array.Length; i = checked(i + 1))
			{
				object obj = (array[i] = DecodeStrings(new TOleProperty(-1, array[i]), encoding).YuiLoaderHttps);
			}
			return new TOleProperty(property.TextEncoding, array);
		}
		if (property.YuiLoaderHttps is UpdateReason updateReason)
		{
			return new TOleProperty(property.TextEncoding, updateReason.ScrollToEnd(encoding));
		}
		if (property.YuiLoaderHttps is TOleDictionaryEntry messageSender)
		{
			return new TOleProperty(property.TextEncoding, messageSender.GetUsingList(encoding));
		}
		return property;
	}

	private void ReadSection(TOle2File stream, bool skipDates)
	{
		long sectionStart = stream.yb6f990049d2e49088d77bc784cedeed5;
		byte[] array = new byte[8];
		stream.HtmlTemplateId(array, array.Length);
		// The section opens with 8 bytes, and the count at byte 4 gives how many 8-byte id/offset
		// pairs follow.
		TOlePropertyOffset[] array2 = new TOlePropertyOffset[FlexCel.Core.ByteArrayConverter.GetUInt16(array, 4)];
		for (int num = 0; num < array2.Length; num = checked(num + 1))
		{
			stream.HtmlTemplateId(array, 8);
			array2[num].Immediatev2 = (uint)FlexCel.Core.ByteArrayConverter.GetInt32(array, 0);
			array2[num].HttpPortEnv = (uint)FlexCel.Core.ByteArrayConverter.GetInt32(array, 4);
		}
		Array.Sort(array2);
		// Stays -1 unless property 0, the name dictionary, is met; the dictionary itself is read
		// only after the code page is known.
		long dictionaryOffset = -1L;
		for (int i = 0; i < array2.Length; i = checked(i + 1))
		{
			stream.EchoMessage(checked((long)array2[i].HttpPortEnv + sectionStart));
			uint num2 = array2[i].Immediatev2;
			// The unsigned subtraction matches only ids 12 and 13, the dates ApplyBinding
			// rewrites. Lower ids wrap around: id 11 gives 0xFFFFFFFF and is always read.
			if (num2 - 12u <= 1u)
			{
				if (!skipDates)
				{
					ReadProperty(stream, array2[i].Immediatev2, ref dictionaryOffset);
				}
			}
			else
			{
				ReadProperty(stream, array2[i].Immediatev2, ref dictionaryOffset);
			}
		}
		// The encoding depends on property 1, so it can be built only after all properties are
		// read; the dictionary and the stored strings both need it.
		FlexCel.Core.CommandFactory commandFactory = SetPath();
		if (dictionaryOffset >= 0)
		{
			stream.yb6f990049d2e49088d77bc784cedeed5 = dictionaryOffset;
			IsConvertable.Add(0u, new TOleProperty(-1, ReadDictionary(stream, commandFactory)));
		}
		// The keys are copied to a fixed array so the loop can assign decoded values back into
		// IsConvertable while it iterates.
		uint[] array3 = new uint[IsConvertable.Count];
		IsConvertable.Keys.CopyTo(array3, 0);
		uint[] array4 = array3;
		foreach (uint key in array4)
		{
			IsConvertable[key] = DecodeStrings(IsConvertable[key], commandFactory);
		}
	}

	/// <summary>
	/// Builds the encoding from the code page stored as property 1, falling back to 1252 when the
	/// section has none.
	/// </summary>
	public FlexCel.Core.CommandFactory SetPath()
	{
		int codepage = 1252;
		if (IsConvertable.TryGetValue(1u, out var value4))
		{
			codepage = Convert.ToInt32(value4.YuiLoaderHttps);
		}
		return new FlexCel.Core.CommandFactory(codepage);
	}

	private void ReadProperty(TOle2File stream, uint propertyId, ref long dictionaryOffset)
	{
		// Id 0 holds the name dictionary, which has no type word here; only its position is
		// recorded, for ReadSection.
		if (propertyId == 0)
		{
			dictionaryOffset = stream.yb6f990049d2e49088d77bc784cedeed5;
			return;
		}
		byte[] array = new byte[4];
		stream.HtmlTemplateId(array, array.Length);
		int num = FlexCel.Core.ByteArrayConverter.GetInt32(array, 0);
		// For the code page property, a stored type 2 is read as type 18; every other id keeps its
		// type word.
		if (propertyId == 1 && num == 2)
		{
			num = 18;
		}
		object profile = ReadValue(stream, num);
		IsConvertable.Add(propertyId, new TOleProperty(num, profile));
	}

	/// <summary>
	/// Reads one value of the given type at the current position. Strings come back as undecoded
	/// UpdateReason payloads for DecodeStrings, and unknown types return null without reading
	/// anything.
	/// </summary>
	[Alias("TOleProperties")]
	private object ReadValue(TOle2File stream, int valueType)
	{
		// Bit 0x1000 marks a vector: a count, then that many values of the type with the bit
		// cleared (& -4097).
		if ((valueType & 0x1000) != 0)
		{
			byte[] array = new byte[4];
			stream.HtmlTemplateId(array, array.Length);
			object[] array2 = new object[FlexCel.Core.ByteArrayConverter.GetInt32(array, 0)];
			for (int num = 0; num < array2.Length; num = checked(num + 1))
			{
				array2[num] = ReadValue(stream, valueType & -4097);
			}
			return array2;
		}
		switch ((TOlePropertyType)(valueType & 0xFF))
		{
		case TOlePropertyType.BuiltInOrdinal:
			return null;
		case TOlePropertyType.SparseFile:
		{
			byte[] array3 = new byte[2];
			stream.HtmlTemplateId(array3, array3.Length);
			return BitConverter.ToInt16(array3, 0);
		}
		case TOlePropertyType.Archive:
		{
			byte[] array5 = new byte[2];
			stream.HtmlTemplateId(array5, array5.Length);
			return (int)BitConverter.ToUInt16(array5, 0);
		}
		case TOlePropertyType.LoggerType:
		{
			byte[] array4 = new byte[4];
			stream.HtmlTemplateId(array4, array4.Length);
			return FlexCel.Core.ByteArrayConverter.GetInt32(array4, 0);
		}
		case TOlePropertyType.CtorAttributes:
		{
			byte[] array6 = new byte[4];
			stream.HtmlTemplateId(array6, array6.Length);
			return BitConverter.ToSingle(array6, 0);
		}
		case TOlePropertyType.RBrace:
		{
			byte[] array7 = new byte[8];
			stream.HtmlTemplateId(array7, array7.Length);
			return BitConverter.ToDouble(array7, 0);
		}
		case TOlePropertyType.InnerList:
		{
			byte[] array8 = new byte[8];
			stream.HtmlTemplateId(array8, array8.Length);
			return decimal.FromOACurrency(BitConverter.ToInt64(array8, 0));
		}
		case TOlePropertyType.FamORAssem:
		{
			byte[] array9 = new byte[8];
			stream.HtmlTemplateId(array9, array9.Length);
			// Dates stored as OLE automation doubles keep only their date part; a value that
			// cannot convert gives DateTime.MinValue.
			if (!FlxDateTime.TryFromOADate(BitConverter.ToDouble(array9, 0), dates1904: false, out var result2))
			{
				return DateTime.MinValue;
			}
			return result2.Date;
		}
		case TOlePropertyType.NextInAEL:
		{
			byte[] array10 = new byte[4];
			stream.HtmlTemplateId(array10, array10.Length);
			uint num;
			// The count includes the terminator, so 0 or 1 means an empty string. For example, 4
			// reads 3 bytes and then moves one byte past the terminator.
			if ((num = checked((uint)FlexCel.Core.ByteArrayConverter.GetUInt32(array10, 0))) <= 1u)
			{
				return string.Empty;
			}
			byte[] array11 = new byte[(int)checked(num - 1)];
			stream.HtmlTemplateId(array11, array11.Length);
			stream.EchoMessage(checked(stream.yb6f990049d2e49088d77bc784cedeed5 + 1));
			return new UpdateReason(array11, fileUnicode: false);
		}
		case TOlePropertyType.OutlookTaskUrl:
		{
			byte[] array13 = new byte[2];
			stream.HtmlTemplateId(array13, array13.Length);
			return BitConverter.ToInt16(array13, 0) != 0;
		}
		case TOlePropertyType.GenderLabel:
		{
			byte[] array12 = new byte[4];
			stream.HtmlTemplateId(array12, array12.Length);
			int innerType = FlexCel.Core.ByteArrayConverter.GetInt32(array12, 0);
			// This case carries its own type word, so the value is read again with that inner
			// type.
			return ReadValue(stream, innerType);
		}
		case TOlePropertyType.Awaiter:
		{
			byte[] array14 = new byte[8];
			stream.HtmlTemplateId(array14, array14.Length);
			return BitConverter.ToInt64(array14, 0);
		}
		case TOlePropertyType.TAKING:
		{
			byte[] array16 = new byte[4];
			stream.HtmlTemplateId(array16, array16.Length);
			uint num3;
			if ((num3 = checked((uint)FlexCel.Core.ByteArrayConverter.GetUInt32(array16, 0))) <= 1u)
			{
				return string.Empty;
			}
			// Same scheme with two bytes per character: a count of 4 reads 6 bytes and then skips
			// the 2-byte terminator.
			byte[] array17 = new byte[(int)checked((num3 - 1) * 2)];
			stream.HtmlTemplateId(array17, array17.Length);
			stream.EchoMessage(checked(stream.yb6f990049d2e49088d77bc784cedeed5 + 2));
			return new UpdateReason(array17, fileUnicode: true);
		}
		case TOlePropertyType.StatsPeriodEnv:
		{
			byte[] array15 = new byte[4];
			stream.HtmlTemplateId(array15, array15.Length);
			uint num2;
			if ((num2 = checked((uint)FlexCel.Core.ByteArrayConverter.GetUInt32(array15, 0))) <= 1u)
			{
				return string.Empty;
			}
			byte[] array18 = new byte[(int)checked(num2 - 1)];
			stream.HtmlTemplateId(array18, array18.Length);
			stream.EchoMessage(checked(stream.yb6f990049d2e49088d77bc784cedeed5 + 1));
			return new UpdateReason(array18, fileUnicode: false);
		}
		case TOlePropertyType.SendQueue:
		{
			byte[] array19 = new byte[8];
			stream.HtmlTemplateId(array19, array19.Length);
			return DateTime.FromFileTimeUtc(BitConverter.ToInt64(array19, 0));
		}
		case TOlePropertyType.HttpProxy:
		{
			byte[] array20 = new byte[4];
			stream.HtmlTemplateId(array20, array20.Length);
			uint num4;
			// A length-prefixed byte block returned raw; a zero length returns what
			// ValidateResult.GetStringIndex<byte>() yields.
			if ((num4 = checked((uint)FlexCel.Core.ByteArrayConverter.GetUInt32(array20, 0))) <= 0)
			{
				return ValidateResult.GetStringIndex<byte>();
			}
			byte[] array21 = new byte[(int)num4];
			stream.HtmlTemplateId(array21, array21.Length);
			return array21;
		}
		default:
			return null;
		}
	}

	/// <summary>
	/// Reads the name dictionary: a count, then for each entry an id, a character count that
	/// includes the terminator, and the name bytes, kept undecoded in TOleDictionaryEntry objects.
	/// </summary>
	private static object[] ReadDictionary(TOle2File stream, FlexCel.Core.CommandFactory encoding)
	{
		byte[] array = new byte[4];
		stream.HtmlTemplateId(array, array.Length);
		object[] array2 = new object[FlexCel.Core.ByteArrayConverter.GetInt32(array, 0)];
		for (int num = 0; num < array2.Length; num = checked(num + 1))
		{
			TOleDictionaryEntry messageSender = new TOleDictionaryEntry();
			stream.HtmlTemplateId(array, array.Length);
			messageSender.ErrVar = checked((uint)FlexCel.Core.ByteArrayConverter.GetUInt32(array, 0));
			stream.HtmlTemplateId(array, array.Length);
			int num2 = FlexCel.Core.ByteArrayConverter.GetInt32(array, 0);
			if (num2 <= 1)
			{
				messageSender.AllMappers = new UpdateReason(ValidateResult.GetStringIndex<byte>(), false);
			}
			else
			{
				// When Member4 is set on the encoding, names take two bytes per character and each
				// entry is padded to 4 bytes.
				bool flag = encoding != null && encoding.Member4;
				int num3 = (flag ? 2 : 1);
				byte[] array3 = new byte[checked((num2 - 1) * num3)];
				stream.HtmlTemplateId(array3, array3.Length);
				// Example: a count of 3 reads 4 bytes, then skips 2 for the terminator plus 6 % 4
				// = 2, ending 8 bytes after the count.
				int num4 = (flag ? (checked(num2 * 2) % 4) : 0);
				stream.EchoMessage(checked(stream.yb6f990049d2e49088d77bc784cedeed5 + num3 + num4));
				messageSender.AllMappers = new UpdateReason(array3, flag);
			}
			array2[num] = messageSender;
		}
		return array2;
	}

	/// <summary>
	/// Clears earlier values, checks the header and loads section sectionIndex; an index past the
	/// section count leaves IsConvertable empty without an error.
	/// </summary>
	internal void BeginSession(TOle2File stream, bool skipDates, int sectionIndex)
	{
		IsConvertable.Clear();
		ReadHeader(stream);
		if (ReadSections(stream, sectionIndex))
		{
			ReadSection(stream, skipDates);
		}
	}

	internal object AppendPolygon(uint propertyId)
	{
		if (IsConvertable.TryGetValue(propertyId, out var value))
		{
			return value.YuiLoaderHttps;
		}
		return null;
	}

	internal void ScenarioSetup(TOle2File stream)
	{
		AsInLastLine(stream);
	}

	/// <summary>
	/// Writes back the header and every section entry kept from the last read, so a read must come
	/// first.
	/// </summary>
	internal void AsInLastLine(TOle2File stream)
	{
		stream.SetEventProps(HeaderData, HeaderData.Length);
		int num = checked((int)FlexCel.Core.ByteArrayConverter.GetUInt32(HeaderData, 24));
		int num2 = 0;
		while (num2 < num)
		{
			stream.SetEventProps(SectionData[num2], SectionData[num2].Length);
			checked
			{
				num2++;
			}
		}
	}

	/// <summary>
	/// Rewrites the create and last-saved dates of the first section in place. It rereads the
	/// id/offset table and keeps the offsets of id 12 (create) and id 13 (last saved); an absent id
	/// leaves its offset at 0.
	/// </summary>
	internal void ApplyBinding(TOle2File stream, DateTime createDate, DateTime lastSavedDate, bool updateCreateDate, bool updateLastSavedDate)
	{
		ReadHeader(stream);
		ReadSections(stream, 0);
		long sectionStart = stream.yb6f990049d2e49088d77bc784cedeed5;
		byte[] array = new byte[8];
		stream.HtmlTemplateId(array, array.Length);
		int num = FlexCel.Core.ByteArrayConverter.GetUInt16(array, 4);
		uint num2 = 0u;
		uint num3 = 0u;
		for (int i = 0; i < num; i = checked(i + 1))
		{
			stream.HtmlTemplateId(array, 8);
			switch (FlexCel.Core.ByteArrayConverter.GetInt32(array, 0))
			{
			case 13:
				num2 = (uint)FlexCel.Core.ByteArrayConverter.GetInt32(array, 4);
				break;
			case 12:
				num3 = (uint)FlexCel.Core.ByteArrayConverter.GetInt32(array, 4);
				break;
			}
		}
		// The date stored earlier in the section is handled first, so the two offsets are visited
		// in increasing order.
		if (num2 < num3)
		{
			WriteDate(stream, lastSavedDate, updateLastSavedDate, sectionStart, num2);
			WriteDate(stream, createDate, updateCreateDate, sectionStart, num3);
		}
		else
		{
			WriteDate(stream, createDate, updateCreateDate, sectionStart, num3);
			WriteDate(stream, lastSavedDate, updateLastSavedDate, sectionStart, num2);
		}
	}

	private static void WriteDate(TOle2File stream, DateTime date, bool update, long sectionStart, uint offset)
	{
		// Does nothing when the update is off or the id was not found (offset 0).
		if (!update || offset <= 0)
		{
			return;
		}
		stream.EchoMessage(checked((long)offset + sectionStart));
		byte[] array = new byte[4];
		stream.HtmlTemplateId(array, array.Length);
		// Only a value stored with type 64, the type WriteSection uses for DateTime, is
		// overwritten with the new UTC FILETIME; any other type is left alone.
		if (FlexCel.Core.ByteArrayConverter.GetInt32(array, 0) == 64)
		{
			byte[] array2 = BitConverter.GetBytes(date.ToFileTimeUtc());
			stream.ReadFieldType(array2);
		}
	}

	/// <summary>
	/// A property set stream of one section (fmtid) with the code page 1252 and the values by property id: strings (in the
	/// code page, or UTF-16 when the code page can't hold them) and DateTimes (as FILETIMEs). The sections after the first
	/// of the stream "old" (the custom properties of a DocumentSummaryInformation stream) follow it unchanged; when "old" has
	/// none, the values "custom" (property 0 the names by id, see <see cref="CustomValue"/>) follow as the user defined section.
	/// </summary>
	internal static byte[] WritePropertySet(Guid fmtid, SortedList<uint, object> values, byte[] old, SortedList<uint, object> custom)
	{
		List<byte[]> ids = new List<byte[]> { fmtid.ToByteArray() };
		List<byte[]> sections = new List<byte[]> { WriteSection(values, 1252) };
		// The old stream's section count at byte 24, and at least 1; a missing or too-short old
		// stream gives only the new first section.
		int count = old != null && old.Length >= 28 ? Math.Max(1, BitConverter.ToInt32(old, 24)) : 1;
		for (int i = 1; i < count; i++)
		{
			// Old entry i holds its id at 28 + 20*i and its offset 16 bytes later, for example 48
			// and 64 for i = 1. Each section starts with its own byte length, so it is copied
			// whole.
			int start = BitConverter.ToInt32(old, 44 + 20 * i);
			ids.Add(Slice(old, 28 + 20 * i, 16));
			sections.Add(Slice(old, start, BitConverter.ToInt32(old, start)));
		}
		// The user-defined section is added only when old has no extra sections, and custom must
		// then hold a SortedList<uint, string> of names under key 0.
		if (count == 1 && custom != null)
		{
			bool ansi = true;
			// A name passes only if it round-trips through code page 1252 unchanged; a single
			// failing name switches the whole custom section to 1200.
			foreach (string name in ((SortedList<uint, string>)custom[0u]).Values) ansi &= Encoding.GetEncoding(1252).GetString(Encoding.GetEncoding(1252).GetBytes(name)) == name;
			ids.Add(new Guid("D5CDD505-2E9C-101B-9397-08002B2CF9AE").ToByteArray());
			sections.Add(WriteSection(custom, ansi ? 1252 : 1200));
		}

		MemoryStream result = new MemoryStream();
		result.Write(new byte[] { 0xFE, 0xFF, 0, 0, 5, 1, 2, 0 }, 0, 8);
		result.Write(new byte[16], 0, 16);
		result.Write(BitConverter.GetBytes(sections.Count), 0, 4);
		// Sections start after the 28-byte header and one 20-byte entry per section; with two
		// sections, the first starts at 68 and the second at 68 plus the first one's length.
		int offset = checked(28 + 20 * sections.Count);
		for (int i = 0; i < sections.Count; i++)
		{
			result.Write(ids[i], 0, 16);
			result.Write(BitConverter.GetBytes(offset), 0, 4);
			offset = checked(offset + sections[i].Length);
		}
		foreach (byte[] section in sections) result.Write(section, 0, section.Length);
		return result.ToArray();
	}

	/// <summary>
	/// One section: the code page (property 1), the dictionary of names (property 0, a SortedList of strings by id) and the
	/// values: shorts, ints, longs, doubles, booleans, DateTimes (FILETIME), byte arrays (blob) and strings (in the code page,
	/// or UTF-16 when it can't hold them; always UTF-16 under the code page 1200).
	/// </summary>
	private static byte[] WriteSection(SortedList<uint, object> values, int codepage)
	{
		// Stores the code page as property 1, which changes the caller's list; readers take the
		// code page from this entry.
		values[1u] = (short)codepage;
		Encoding ansi = Encoding.GetEncoding(1252);
		MemoryStream section = new MemoryStream();
		// Reserves zeroed room for the 8-byte header and one 8-byte pair per value, filled in at
		// the end; with 3 values the first value starts at offset 32.
		section.Write(new byte[checked(8 + 8 * values.Count)], 0, checked(8 + 8 * values.Count));
		List<byte> pairs = new List<byte>();
		foreach (KeyValuePair<uint, object> v in values)
		{
			pairs.AddRange(BitConverter.GetBytes(v.Key));
			pairs.AddRange(BitConverter.GetBytes((uint)section.Position));
			byte[] data;
			if (v.Value is short i2) data = Join(2, BitConverter.GetBytes(i2));
			else if (v.Value is int i4) data = Join(3, BitConverter.GetBytes(i4));
			else if (v.Value is long i8) data = Join(20, BitConverter.GetBytes(i8));
			else if (v.Value is double r8) data = Join(5, BitConverter.GetBytes(r8));
			else if (v.Value is bool b) data = Join(11, BitConverter.GetBytes((short)(b ? -1 : 0)));
			else if (v.Value is DateTime d) data = Join(64, BitConverter.GetBytes(d.ToFileTimeUtc()));
			else if (v.Value is byte[] blob) data = Join(65, BitConverter.GetBytes(blob.Length), blob);
			else if (v.Value is SortedList<uint, string> names)
			{
				List<byte> dictionary = new List<byte>(BitConverter.GetBytes(names.Count));
				foreach (KeyValuePair<uint, string> name in names)
				{
					dictionary.AddRange(BitConverter.GetBytes(name.Key));
					// Under 1200, names are UTF-16 with a character count and each is padded to 4
					// bytes; otherwise the count is in 1252 bytes. Both counts include the
					// terminator.
					byte[] text = codepage == 1200 ? Encoding.Unicode.GetBytes(name.Value + "\0") : ansi.GetBytes(name.Value + "\0");
					dictionary.AddRange(BitConverter.GetBytes(codepage == 1200 ? text.Length / 2 : text.Length));
					dictionary.AddRange(text);
					if (codepage == 1200) dictionary.AddRange(new byte[-text.Length & 3]);
				}
				data = dictionary.ToArray();
			}
			else
			{
				string text = Convert.ToString(v.Value, CultureInfo.InvariantCulture);
				byte[] bytes = ansi.GetBytes(text);
				// Text that round-trips through 1252 under a code page other than 1200 is written
				// as type 30 with a byte count; otherwise as type 31, UTF-16 with a character
				// count. For example, "abc" gives type 30, count 4 and the bytes a, b, c, 0.
				data = codepage != 1200 && ansi.GetString(bytes) == text
					? Join(30, BitConverter.GetBytes(bytes.Length + 1), bytes, new byte[1])
					: Join(31, BitConverter.GetBytes(text.Length + 1), Encoding.Unicode.GetBytes(text), new byte[2]);
			}
			section.Write(data, 0, data.Length);
			// Pads each value to a multiple of 4, since -length & 3 is the number of missing
			// bytes; a 10-byte value gets 2.
			section.Write(new byte[3], 0, checked(-data.Length & 3));
		}
		// Fills the reserved header: the section length at byte 0, the value count at byte 4 and
		// the id/offset pairs from byte 8.
		byte[] first = section.ToArray();
		BitConverter.GetBytes(first.Length).CopyTo(first, 0);
		BitConverter.GetBytes(values.Count).CopyTo(first, 4);
		pairs.CopyTo(first, 8);
		return first;
	}

	/// <summary>
	/// The value of a custom property as <see cref="WriteSection"/> writes it, from the text <see cref="WithDialect"/> and the
	/// custom properties part give it; null for a type it doesn't know or a text that isn't of its type.
	/// </summary>
	internal static object CustomValue(TDocumentCustomProperty property)
	{
		switch (property.PropType)
		{
		case TDocumentCustomPropertyType.String: return property.Value ?? "";
		// Integer text becomes an int when it fits and a long otherwise, so "5000000000" gives a
		// long; text that fits neither gives null.
		case TDocumentCustomPropertyType.Long: return int.TryParse(property.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i4) ? i4 : long.TryParse(property.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long i8) ? i8 : null;
		case TDocumentCustomPropertyType.Double: return double.TryParse(property.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double r8) ? r8 : null;
		// Only "1" or "true" in any case count as true; any other text, null included, gives
		// false.
		case TDocumentCustomPropertyType.Boolean: return property.Value == "1" || string.Equals(property.Value, "true", StringComparison.OrdinalIgnoreCase);
		case TDocumentCustomPropertyType.DateTime: return DateTime.TryParse(property.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime d) ? d : null;
		case TDocumentCustomPropertyType.Blob: return Convert.FromBase64String(property.Value ?? "");
		default: return null;
		}
	}

	private static byte[] Slice(byte[] data, int start, int length)
	{
		byte[] Result = new byte[length];
		Array.Copy(data, start, Result, 0, length);
		return Result;
	}

	private static byte[] Join(int type, params byte[][] parts)
	{
		List<byte> Result = new List<byte>(BitConverter.GetBytes(type));
		foreach (byte[] part in parts) Result.AddRange(part);
		return Result.ToArray();
	}

	/// <summary>
	/// Turns a read property into a custom property kind and its text: numbers in invariant
	/// culture, dates as ISO 8601, booleans as "true" or "false", blobs as Base64 and strings as
	/// decoded text. Any other type gives Unknown and an empty string.
	/// </summary>
	internal static TDocumentCustomPropertyType WithDialect(TOleProperty property, out string value)
	{
		switch ((TOlePropertyType)(property.TextEncoding & 0xFF))
		{
		case TOlePropertyType.SparseFile:
		case TOlePropertyType.LoggerType:
		case TOlePropertyType.Archive:
		case TOlePropertyType.Awaiter:
			value = Convert.ToString(property.YuiLoaderHttps, CultureInfo.InvariantCulture);
			return TDocumentCustomPropertyType.Long;
		case TOlePropertyType.CtorAttributes:
		case TOlePropertyType.RBrace:
		case TOlePropertyType.InnerList:
			value = Convert.ToString(property.YuiLoaderHttps, CultureInfo.InvariantCulture);
			return TDocumentCustomPropertyType.Double;
		case TOlePropertyType.FamORAssem:
		case TOlePropertyType.SendQueue:
		{
			if (!FlxUtils.IsValType<DateTime>(property.YuiLoaderHttps, out var result))
			{
				value = "";
				return TDocumentCustomPropertyType.Unknown;
			}
			value = FlxDateTime.ToISO8601(result);
			return TDocumentCustomPropertyType.DateTime;
		}
		case TOlePropertyType.NextInAEL:
			value = Convert.ToString(property.YuiLoaderHttps, CultureInfo.InvariantCulture);
			return TDocumentCustomPropertyType.String;
		case TOlePropertyType.OutlookTaskUrl:
			if (FlxUtils.IsValType<bool>(property.YuiLoaderHttps, out var result2))
			{
				if (result2)
				{
					value = "true";
				}
				else
				{
					value = "false";
				}
			}
			else
			{
				value = "false";
			}
			return TDocumentCustomPropertyType.Boolean;
		case TOlePropertyType.TAKING:
		case TOlePropertyType.StatsPeriodEnv:
			value = Convert.ToString(property.YuiLoaderHttps, CultureInfo.InvariantCulture);
			return TDocumentCustomPropertyType.String;
		case TOlePropertyType.HttpProxy:
		{
			if (property.YuiLoaderHttps is byte[] inArray)
			{
				value = Convert.ToBase64String(inArray);
				return TDocumentCustomPropertyType.Blob;
			}
			value = "";
			return TDocumentCustomPropertyType.Unknown;
		}
		case TOlePropertyType.BuiltInOrdinal:
		case TOlePropertyType.SymKeyMap:
		case TOlePropertyType.Level:
		case TOlePropertyType.INDEXED:
		case TOlePropertyType.GenderLabel:
		case TOlePropertyType.PathNotFound:
		case TOlePropertyType.ReleaseManage:
		case TOlePropertyType.RootType:
		case TOlePropertyType.RawChunkBulk:
		case TOlePropertyType.FreeShipping:
		default:
			value = "";
			return TDocumentCustomPropertyType.Unknown;
		}
	}
}
