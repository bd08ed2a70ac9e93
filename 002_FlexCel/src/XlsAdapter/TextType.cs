/*
 * Holds one style entry (record 659): its name, cell XF index, built-in index and outline level.
 * It is read from a record buffer, then optionally completed from a matching extended record
 * through CloneSlice, and written back by SaveToStream. SaveToStream adds a 0x0892 record when
 * AlreadyPresent is true. PathPrepender keeps these entries in a list searched by binary search in
 * case-insensitive name order, plus a case-insensitive name dictionary. Adds and renames mark the
 * list as changed, so PopContext runs before the next binary search.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.XlsAdapter
{
	internal class TextType: TBaseRecord, IComparable<TextType>
	{
		public int CompareTo(TextType other)
		{
			if (other == null) return 1;

			return string.Compare(Name, other.Name, StringComparison.InvariantCultureIgnoreCase);
		}

		private string fName;
		internal int CellXfIndex;
		internal int CellStyleIndex;
		internal int OutlineLevel;
		internal bool Hidden;
		internal bool Builtin;
		private TStyleCategory Category;
		internal byte[] RawData;
		internal bool Deleted;
		internal TKeptXmlElementList Info;

		/// <summary>
		/// Arguments are stored one slot over from their names: index goes to CellXfIndex,
		/// cellXfIndex to CellStyleIndex and cellStyleIndex to OutlineLevel. The factory methods
		/// below depend on this mapping.
		/// </summary>
		internal TextType(string name, int index, int cellXfIndex, int cellStyleIndex, bool hidden, bool builtin, TStyleCategory category)
		{
			fName = ShowAsHex(name);
			CellXfIndex = index;
			CellStyleIndex = cellXfIndex;
			OutlineLevel = cellStyleIndex;
			Hidden = hidden;
			Builtin = builtin;
			Category = category;
		}


		internal TextType(int readIndex, byte[] data, TXFIndexMap customFunctionCounter, Encoding encoding)
		{
			// Only the low 12 bits hold the XF index; when a map is given, the index is translated
			// through it.
			CellXfIndex = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0) & 0xFFF;
			if (customFunctionCounter != null) CellXfIndex = customFunctionCounter.AddMembers(CellXfIndex);

			// Bit 15 of the first word marks a built-in style, which stores an index and a level
			// instead of a name; a level of 255 is kept as -1.
			if ((data[1] & 0x80) != 0)
			{
				CellStyleIndex = data[2];
				OutlineLevel = data[3];
				if (OutlineLevel == 255) OutlineLevel = -1;
				fName = UnCheckedExpr.AddUrlSegment(data[2], data[3]);
			}
			else
			{
				CellStyleIndex = -1;
				OutlineLevel = -1;
				if (encoding == null)
				{
					TRecordStrings.GetSession(true, data, nameOffset, false, 0, out string sid, out long lid);
					fName = sid;
				}
				else
				{
					fName = TRecordStrings.NullSafeEquals(false, data, nameOffset, encoding);
				}
			}
		}


		internal void CloneSlice(AccountDebited c)
		{
			// Names are compared case-sensitively here, so an extended record is applied only to
			// an entry with the exact same name.
			if (fName != c.StyleName) return;

			Hidden = c.IsHidden;
			// Builtin takes bit 2 of the flags, which DoInsert writes back to the same bit.
			Builtin = c.IsCustom;
			Category = (TStyleCategory)c.StyleCategory;

			if (c.IsBuiltIn)
			{
				CellStyleIndex = c.BuiltInIndex;
			}
			else
			{
				CellStyleIndex = -1;
			}
			// May be null when nothing follows the name or the trailing data is too long.
			RawData = c.EndPattern;
		}

		[Keep]
		internal string Name
		{
			get { return fName; }
			set
			{
				// Validation only: ShowAsHex throws on an invalid name, and its return value is
				// not used.
				ShowAsHex(value);
				fName = value;
			}
		}

		internal void LineRight(TKeptXmlElement p)
		{
			TKeptXmlElementList.ForProperty(ref Info, p);
		}

		internal int Ol
		{
			get
			{
				// A level of -1 means none, and it is written as 255.
				if (OutlineLevel >= 0) return OutlineLevel;
				return 255;
			}
		}

		internal static TextType DateToString(int index, int level, int prNum)
		{
			return new TextType(
				UnCheckedExpr.AddUrlSegment(checked((byte)index), prNum),
				level,
				index,
				prNum,
				false,
				false,
				UnCheckedExpr.MixedMethod(index));
		}

		internal static TextType GenLetFnInits(string name, int level, bool hidden)
		{
			return new TextType(name, level, -1, -1, hidden, false, TStyleCategory.Custom);
		}
		internal static TextType TestWhereBIsB(
			string header,
			int xfIndex,
			int index,
			int level,
			bool hidden,
			bool builtin)
		{
			TStyleCategory category = UnCheckedExpr.MixedMethod(index);
			return new TextType(CreateToolBar(index, header, level), xfIndex, index, level, hidden, builtin, category);
		}

		internal static string ShowAsHex(string name)
		{
			// SafeCombine returns null on a bad name and reports the error code and arguments for
			// the exception.
			string s = SafeCombine(name, out var r, out var args);
			if (s == null) FlxMessages.ThrowException(r, args);
			return s;
		}

		internal static string CheckBuffer(string name)
		{

			// Same checks as ShowAsHex, but it returns null instead of throwing.
			return SafeCombine(name, out _, out _);
		}

		internal static string SafeCombine(string name, out FlxErr r, out object[] args)
		{
			args = null;
			if (name == null)
			{
				r = FlxErr.ErrInvalidEmptyName;
				return null;
			}

			// An empty name is always rejected, because ArrayULong only accepts strings of length
			// 1. Names longer than 255 characters fail with 255 as the message argument.
			if (name.Length == 0 && !ArrayULong(name))
			{
				r = FlxErr.ErrInvalidEmptyName;
				return null;
			}
			if (name.Length > 255)
			{
				r = FlxErr.ErrNameTooLong;
				args = new object[] { 255 };
				return null;
			}
			r = FlxErr.ErrInternal;
			return name;
		}

		static bool ArrayULong(string targetValue)
		{
			// True for a single control character, that is, any character below a space.
			return targetValue.Length == 1 && targetValue[0] < ' ';
		}


		protected override TBaseRecord DoCopy(TCopyContext m)
		{
			// Shallow copy: RawData and Info are shared with the copy.
			return (TextType)MemberwiseClone();
		}

		internal override int RecordId => 659;

		/// <summary>
		/// Built-in indices 0 to 9 are saved in the short form, without a name.
		/// </summary>
		internal bool DateVal => CellStyleIndex >= 0 && CellStyleIndex <= 9;

		internal static string CreateToolBar(int index, string styleName, int level)
		{
			if (index < 0) return styleName;
			// The checked cast throws OverflowException for an index above 255.
			return UnCheckedExpr.AddUrlSegment(checked((byte)index), level);
		}

		internal override void SaveToStream(IXlsStreamWriter at, TSaveData fc, int pos)
		{
			if (Deleted) return;

			at.MakeVariable(659, checked((ushort)LoadSymbols()));

			// The XF index is translated through the save map before it is written.
			int endPattern = fc.FileContents[CellXfIndex];
			TIndexChecks.TestIsPixel(endPattern);

			int btf = DateVal ? 0x8000 : 0;
			at.ExpandNodes(checked((ushort)(endPattern | btf)));

			if (DateVal)
			{
				// Low byte is the built-in index. The high byte is the outline level only for
				// indices 1 and 2, and 0xFF otherwise; for example, index 1 with level 2 gives
				// 0x0201.
				ushort array1f = DateVal ? unchecked((ushort)CellStyleIndex) : unchecked((ushort)-1);
				if (CellStyleIndex == 1 || CellStyleIndex == 2)
				{
					array1f |= unchecked((ushort)(Ol << 8));
				}
				else
				{
					array1f |= 0xFF00;
				}
				at.ExpandNodes(array1f);
			}
			else
			{
				TXlsString aa = new TXlsString(TStringLengthType.TwoBytes, fName);
				byte[] ads = new byte[aa.OpenReadAsync()];
				aa.ReadCustomMod(ads, 0, true);
				at.CreatePush(ads, ads.Length);
			}

			if (AlreadyPresent)
			{
				DoInsert(at);
			}
		}

		/// <summary>
		/// Entries with a built-in index above 9, or with trailing bytes kept from the extended
		/// record, also need the 0x0892 record.
		/// </summary>
		internal bool AlreadyPresent => CellStyleIndex > 9 || RawData != null;

		void DoInsert(IXlsStreamWriter at)
		{
			at.MakeVariable(0x0892, checked((ushort)lenEndPattern));
			at.ExpandNodes(0x0892);
			// The record id plus 10 zero bytes put the flags at offset 12, matching the offsets
			// that AccountDebited reads.
			at.CreatePush(new byte[10], 10);

			// Flags: bit 0 for built-in index present, bit 1 for Hidden, bit 2 for Builtin; the
			// category goes in the high byte.
			at.ExpandNodes(checked((ushort)(FlexCel.Core.ByteArrayConverter.PackFlags(
				new[]
				{
					VisitAlias(), Hidden, Builtin
				})
				| ((int)Category << 8))));

			at.ExpandNodes(unchecked((ushort)(CellStyleIndex | (Ol << 8))));
			byte[] bytes = Encoding.Unicode.GetBytes(fName);
			at.ExpandNodes(checked((ushort)(bytes.Length / 2)));
			at.CreatePush(bytes, bytes.Length);

			if (RawData != null)
			{
				at.CreatePush(RawData, RawData.Length);
			}
			else
			{
				// With no trailing data from a read record, 4 zero bytes are written, which
				// matches the 4 counted in lenEndPattern.
				at.ResetVisited(new byte[4], 0, 4);
			}
		}

		const int nameOffset = 2; //and byte cch

		internal int SliceSize => lenEndPattern + 4;

		/// <summary>
		/// 18 covers id, padding, flags, index/level and the length word. For example, the name
		/// "Good" with no RawData gives 4 + 8 + 18 = 30 bytes, and SliceSize adds a 4-byte header
		/// for 34.
		/// </summary>
		internal int lenEndPattern => (RawData == null ? 4 : RawData.Length)
			+ Encoding.Unicode.GetByteCount(fName)
			+ 18;

		private int LoadSymbols()
		{
			// A short-form entry is 2 bytes of XF plus 2 bytes of index and level.
			if (DateVal) return 4;
			TXlsString aa = new TXlsString(TStringLengthType.TwoBytes, fName);
			return 2 + aa.OpenReadAsync();
		}

		internal override int TotalStreamSize()
		{
			if (Deleted) return 0;
			// The 4 counts the header of record 659; SliceSize already includes the header of the
			// extended record.
			return LoadSymbols() + 4 + (AlreadyPresent ? SliceSize : 0);
		}

		internal override int TotalDataSize()
		{
			if (Deleted) return 0;
			return LoadSymbols() + (AlreadyPresent ? lenEndPattern : 0);
		}

		public int GetCurrentChar(object x)
		{
			TextType e = x as TextType;
			if (e == null) return 1;
			return string.Compare(Name, e.Name, StringComparison.InvariantCultureIgnoreCase);
		}

		internal bool VisitAlias()
		{
			return CellStyleIndex >= 0;
		}
	}


	internal class PathPrepender : TRecordListBase<TextType>
	{
		private bool Empty;
		[Borrower]
		private TextType LineUnderWhichCellType;


		private readonly Dictionary<string, TextType> names;

		internal PathPrepender()
		{
			Empty = true;
			names = new Dictionary<string, TextType>(StringComparer.OrdinalIgnoreCase);
		}

		internal override void HasActions(TextType item, int tag0)
		{
			// The entry with XF 0 is remembered for GetRegions. A later item with the same name
			// replaces the earlier dictionary entry, and any add marks the list as changed.
			if (item.CellXfIndex == 0) LineUnderWhichCellType = item;
			names[item.Name] = item;
			if (Empty) Empty = false;
		}

		internal override void TestRoundTrip(TextType item, int tag)
		{
			if (item.CellXfIndex == 0)
				LineUnderWhichCellType = null;
			names.Remove(item.Name);
		}

		private bool TryGetIndex(string currentProc, out TextType value)
		{
			return names.TryGetValue(currentProc, out value);
		}

		internal virtual void PopContext()
		{
			FlexCel.Core.IndexEntry.TestMaxLocal(Covariant);
			Empty = true;
		}

		internal void GetSourceRange()
		{
			if (!Empty) PopContext();
		}

		internal bool AddRouteInput(TextType il, out int i)
		{
			if (!Empty) PopContext();
			// Negative results are the bitwise complement of the insertion point, so i always ends
			// as a usable position and ret tells whether the name was found.
			i = Covariant.BinarySearch(il);
			bool ret = i >= 0;
			if (i < 0) i = ~i;
			return ret;
		}

		internal void ResolveType(AccountDebited a)
		{
			if (TryGetIndex(a.StyleName, out var current))
				current.CloneSlice(a);
		}

		internal string GetXrdElements(int index)
		{
			if (index < 0 || index >= Count) FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, index);
			return this[index].Name;
		}


		internal string GetRegions(int xF)
		{
			if (xF == 0)
			{
				if (LineUnderWhichCellType != null) return LineUnderWhichCellType.Name;
				return null;  //This should never happen.
			}

			// Searches from the end, so the last entry with that XF wins.
			for (int i = Count - 1; i >= 0; i--)
			{
				TextType s = this[i];
				if (s.CellXfIndex == xF) return s.Name;
			}
			return null;  //This should never happen.
		}

		internal int ArrayByte(int index)
		{
			if (index < 0 || index >= Count) FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, index);
			return this[index].CellXfIndex;
		}

		internal int InvokeGcm(string name)
		{
			// Invalid names give -1 here instead of an exception.
			string nameex = TextType.CheckBuffer(name);
			if (nameex == null) return -1;
			if (TryGetIndex(nameex, out var current))
			{
				return current.CellXfIndex;
			}
			return -1;
		}



		internal void TestFloor(string oldName, string newName)
		{
			oldName = TextType.ShowAsHex(oldName);
			newName = TextType.ShowAsHex(newName);

			// The dictionary ignores case, so renaming to a different casing of the same name also
			// fails here.
			if (TryGetIndex(newName, out _))
				FlxMessages.ThrowException(FlxErr.ErrStyleAlreadyExists, newName);

			if (!TryGetIndex(oldName, out TextType current)) FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, oldName);

			// Neither the new name nor the current entry may be built-in. After the rename the
			// list is marked changed so the next search reorders it.
			if (UnCheckedExpr.RegisterVar(newName, out int _) >= 0)
				FlxMessages.ThrowException(FlxErr.ErrCantRenameBuiltInStyle, newName);

			if (current.VisitAlias()) FlxMessages.ThrowException(FlxErr.ErrCantRenameBuiltInStyle, oldName);

			current.Name = newName;
			names.Remove(oldName);
			names[newName] = current;
			Empty = false;
		}

		internal bool GoNext(string name)
		{
			return TryGetIndex(name, out _);
		}

		internal void GetLines2(string beginning, int i)
		{
			beginning = TextType.ShowAsHex(beginning);

			// An existing entry is revived: it is pointed at XF i, undeleted, and stripped of kept
			// trailing data. Otherwise a built-in or custom entry is inserted at the position the
			// search returned.
			if (AddRouteInput(TextType.GenLetFnInits(beginning, 0, false), out int index))
			{
				TextType tt = this[index];
				tt.CellXfIndex = i;
				tt.RawData = null;
				tt.Deleted = false;
				return;
			}

			int level = UnCheckedExpr.RegisterVar(beginning, out int cellStyleIndex);
			if (UnCheckedExpr.NewTestEvent(level))
			{
				HighlightLine(index, TextType.DateToString(level, i, cellStyleIndex));
			}
			else
			{
				HighlightLine(index, TextType.GenLetFnInits(beginning, i, false));
			}
		}

		internal void SpeedTest(string header, TXFRecordList xF)
		{
			header = TextType.ShowAsHex(header);

			if (AddRouteInput(TextType.GenLetFnInits(header, 0, false), out int index))
			{
				TextType current = this[index];
				// Built-in entries cannot be deleted. After removal, the XF mappings for the
				// entry's XF index are dropped too.
				if (current.VisitAlias()) FlxMessages.ThrowException(FlxErr.ErrCantDeleteBuiltInStyle, header);

				DrawEllipse(index);

				xF.RemoveMappings(current.CellXfIndex, null, true);
			}
			else
			{
				FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, header);
			}
		}

		internal void GetKeys()
		{

			// The 14 passes alternate built-in index 1 and 2 with levels 0 to 6 and XF index i;
			// for example, i = 3 gives index 1, level 1, XF 3. Missing entries are added marked
			// Deleted, so they are not saved.
			for (int i = 1; i <= 14; i++)
			{
				string key = UnCheckedExpr.AddUrlSegment((byte)(1 + (i - 1) % 2), (i - 1) / 2);

				if (InvokeGcm(key) < 0)
				{
					TextType toAdd = TextType.DateToString(1 + (i - 1) % 2, i, (i - 1) / 2);

					toAdd.Deleted = true;

					Teardown(toAdd);
				}
			}
		}
	}
}
