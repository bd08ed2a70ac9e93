/*
 * Wraps a record payload whose first 16-bit word is a count and whose second word, in a 4-byte
 * payload, marks the self-reference or add-in forms. Other payloads carry a two-byte-length path
 * string at offset 2 followed by one string per sheet name. AddResumePoint encodes a file path
 * into control-character markers, and ExecuteFind turns them back into backslash form. Mutators
 * rebuild RecordData as a new array and adjust the count word at offset 0. The record also owns
 * ExternNames, which are written after it and counted in its sizes, and a lazily created Fragments
 * container. DoCopy deep-copies both.
 */
namespace FlexCel.XlsAdapter
{
	#region Using Directives
	using System.Collections.Generic;
	using System.Text;
	using FlexCel.Core;
	#endregion //Using Directives

	internal class TSupBookRecord: TXlsRecord
	{
		#region Variables
		internal TKeptXmlElementList Bits;
		internal TExternNameList ExternNames;
		internal WithContainer Fragments;
		
		#endregion //Variables

		internal TSupBookRecord(int _Length, byte[] _State, TContinueRecord _Enums):base(_Length, _State, _Enums)
		{
			ExternNames = new TExternNameList();
		}

		/// <summary>
		/// The cast keeps only the low 16 bits of objectSize; for example, 70000 becomes 4464. The
		/// base constructor gets null data, so RecordData is assigned here.
		/// </summary>
		internal TSupBookRecord(int objectSize):this(430, null, null)
		{
			byte[] sizeBytes = System.BitConverter.GetBytes((ushort)objectSize);
			byte[] state = { sizeBytes[0], sizeBytes[1], 0x01, 0x04};
			RecordData = state;
		}
		
		#region Statics
		internal static TSupBookRecord WithNode()
		{
			return new TSupBookRecord(430, new byte[]{0x01, 0x00, 0x01, 0x3A}, null);
		}

		internal static TSupBookRecord Equals2(string fileRelativeFilePath, string threadedCommentXml)
		{
			// The path is stored in AddResumePoint's encoded form, which GetViewType and LinkText
			// also expect.
			TXlsString obj = new TXlsString(TStringLengthType.TwoBytes, TSupBookRecord.AddResumePoint(fileRelativeFilePath));
			bool empty = string.IsNullOrEmpty(threadedCommentXml);
			TXlsString obj2 = null;
			
			int obj2Len = 0;
			
			if (!empty)
			{
				threadedCommentXml = EntryThisSym.ForOpenType(threadedCommentXml);
				obj2 = new TXlsString(TStringLengthType.TwoBytes, threadedCommentXml);
				obj2Len = obj2.OpenReadAsync();
			}
			// The buffer holds the 2-byte count, then the encoded path, then the optional sheet
			// string. The count is 1 when a sheet string follows and 0 otherwise, which matches
			// the count BeginScope and EmitForDispose read.
			byte[] data = new byte[2 + obj.OpenReadAsync() + obj2Len];
			if (empty) FlexCel.Core.ByteArrayConverter.SetUInt16(data, 0, 0);
			else FlexCel.Core.ByteArrayConverter.SetUInt16(data, 0, 1);
			obj.BuildKey(data, 2);

			if (obj2 != null) 
				obj2.BuildKey(data, 2 + obj.OpenReadAsync());

			return new TSupBookRecord(430, data, null);
		}

		internal static TSupBookRecord TestBsonArray(string className, string fileName)
		{
			TXlsString obj = new TXlsString(TStringLengthType.TwoBytes, className + "\u0003" + TSupBookRecord.AddResumePoint(fileName));
		
			byte[] data = new byte[2 + obj.OpenReadAsync()];

			obj.BuildKey(data, 2);

			return new TSupBookRecord(430, data, null);
		}
		#endregion //Statics
		
		internal bool IsSelfReference
		{
			get
			{
				// Both forms require exactly 4 bytes, so any record carrying a path string is
				// neither.
				return RecordData.Length == 4 && GenericEnum(2) == 0x401;
			}
		}

		internal bool IsAddIn
		{
			get
			{
				return RecordData.Length == 4 && GenericEnum(2) == 0x3A01;
			}
		}

		internal string LinkText
		{
			get
			{
				int c = GenericEnum(2);
				// The word at offset 2 is used as the character count, and the count at offset 0
				// must be 0. Otherwise the record has no link text.
				if (c < 1 || c > 0xFF) return null;

				if (GenericEnum(0) != 0) return null;
				string obj; long bits; TRecordStrings.GetSession(true, RecordData, 4, true, c, out obj, out bits);
				// A string whose first character is below 0x03 is not returned as link text.
				if (obj == null || obj.Length < 1 || obj[0] < 0x03) return null;

				int length = obj.IndexOf('\u0003');
				if (length < 0) return obj;

				string flags = obj.Substring(0, length);
				string flags2 = string.Empty;
				if (length + 1 < obj.Length)
				{
					flags2 = obj.Substring(length + 1);
					if (flags2.Length > 1)
						switch (flags2[0])
						{
							case '\u0001':
								flags2 = TSupBookRecord.ExecuteFind(flags2.Substring(1));
								break;
							case '\u0002':
							case '\u0000':
								flags2 = string.Empty;
								break;
							default:
								break;
						}
				}
				if (!string.IsNullOrEmpty(flags2) && CV_special.Center(flags2, '\\'))
					flags2 = "file:///" + flags2;

				return flags + "\u0003" + flags2;
			}
		}

		internal void DumpOptions(int newAttribute)
		{
			// Only the 4-byte self-reference form may have its count at offset 0 rewritten; any
			// other record throws ErrExcelInvalid first.
			if (!this.IsSelfReference)
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			TContinuedRecordData.ShiftIndex(RecordData, 0, newAttribute, 0xFFFA, XlsErr.ErrTooManySheets);
		}

		private static string AddResumePoint(string path)
		{
			// The #REF error text is stored as it is, without encoding.
			if (string.Equals(path, TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef), System.StringComparison.Ordinal))
				return path;

			StringBuilder obj = new StringBuilder();
			obj.Append('\u0001');

			if (path == null || path.Trim().Length == 0) return "\u0000";
			
			string filename = System.IO.Path.GetFileName(path);
			string dir = System.IO.Path.GetDirectoryName(path);

			if (dir == null || dir.Trim().Length == 0) return "\u0001" + filename;

			dir = System.IO.Path.Combine(dir, filename);
			int absPosition = 0;
			if (dir.StartsWith(@"\\", System.StringComparison.Ordinal)) 
			{
				obj.Append('\u0001');
				obj.Append('@');
				absPosition += 2;
			}
			else if (dir.Length >= 2 && dir[1] == ':')
			{
				obj.Append('\u0001');
				obj.Append(dir[0]);
				absPosition += 2;
				if (dir.Length >= 3 && dir[2] == '\\') absPosition++;
			}
			else if (dir.Length >= 1 && dir[0] == '\\')
			{
				obj.Append('\u0002');
				absPosition += 1;
			}
			dir = dir.Substring(absPosition);

			dir = dir.Replace(@"..\", "\u0004");
			dir = dir.Replace('\\', '\u0003');

			obj.Append(dir);

			return obj.ToString();
		}

		private static string ExecuteFind(string path)
		{
			StringBuilder sb = new StringBuilder(path.Length * 2);
			for (int i = 0; i < path.Length; i++)
			{
				if (path[i] == '\u0001')
				{
					i++;
					if (path[i] == '@')
					{
						sb.Append("\\\\");
					}
					else
					{
						sb.Append(path[i]);
						sb.Append(':');
						sb.Append('\\');
					}
				}
				else if (path[i] == '\u0002')
				{
					sb.Append('\\');
				}
				else if (path[i] == '\u0003')
				{
					sb.Append('\\');
				}
				else if (path[i] == '\u0004')
				{
					sb.Append('.');
					sb.Append('.');
					sb.Append('\\');
				}
				else if (path[i] >= ' ')
				{
					sb.Append(path[i]);
				}
			}
			return sb.ToString();
		}

		internal string LoadClass()
		{
			if (this.IsSelfReference || this.IsAddIn)
				return string.Empty;

			TXlsRecord obj = this;
			int c = 2;
			// Reads the first string at offset 2, which is the encoded path. Unlike LinkText, this
			// decodes it whatever its length.
			string operators = new TXlsString(TStringLengthType.TwoBytes, ref obj, ref c).OperatorsMask;
			if (operators.Length > 0) 
			{
				if (operators[0] == '\u0000') operators = string.Empty;
				else if (operators[0] == '\u0001') operators = TSupBookRecord.ExecuteFind(operators.Substring(1));
				else if (operators[0] == '\u0002') operators = string.Empty;
			}

			return operators;
		}

		internal void GetViewType(string newPath)
		{
			// Both checks run before the self-reference test, so an empty path, or one longer than
			// 255 characters once encoded, throws even on self-reference and add-in records.
			if (string.IsNullOrEmpty(newPath))
				XlsMessages.ThrowException(XlsErr.ErrStringEmpty, "SetLink");

			newPath = TSupBookRecord.AddResumePoint(newPath);

			if (newPath.Length > 255)
				XlsMessages.ThrowException(XlsErr.ErrStringTooLong, newPath, 255);

			if (IsSelfReference || IsAddIn)
				return;

			if (RecordData.Length <= 4) return;
			int c = GenericEnum(2);
			
			if (c < 1 || c > 0xFF) return;

			// This value is used as the byte size of the current path string at offset 2.
			int currentDesc = (int)TRecordStrings.FromGammaValue(true, RecordData, 2, false, 0);

			TXlsString obj = new TXlsString(TStringLengthType.TwoBytes, newPath);
		
			int objLen =obj.OpenReadAsync();

			// Splices the new path in place of the old one and keeps the 2-byte count and the
			// trailing sheet names. For example, a 40-byte payload with a 20-byte path and a
			// 26-byte new path gives 46 bytes, with 18 tail bytes moved from offset 22 to offset
			// 28.
			byte[] data = new byte[RecordData.Length - currentDesc + objLen];
			System.Array.Copy(RecordData, 0, data, 0, 2);
			obj.BuildKey(data, 2);
			System.Array.Copy(RecordData, 2 + currentDesc, data, 2 + objLen, RecordData.Length - currentDesc - 2);
			RecordData = data;
		}

		internal int OnPostHalt()
		{
			return GenericEnum(0);
		}

		internal string BeginScope(int newRefHeaders, TWorkbookGlobals incomingEvent)
		{
			if (newRefHeaders < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
			// This tests the offset-2 word alone, without the 4-byte length check, and then
			// resolves the index against the workbook's own sheets.
			if (GenericEnum(2) == 0x401) {
				if (newRefHeaders >= incomingEvent.SheetCount) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
				return incomingEvent.MakeSelection(newRefHeaders);
			}

			int Count = GenericEnum(0);

			if (newRefHeaders >= Count) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);


			TXlsRecord obj = this;
			int c = 2;
			try
			{
				// The loop reads newRefHeaders + 1 strings: the path, then the sheet names before
				// the wanted one. For example, index 0 reads only the path and returns the first
				// sheet name.
				for (int i = 0; i <= newRefHeaders; i++)
					new TXlsString(TStringLengthType.TwoBytes, ref obj, ref c);

				return new TXlsString(TStringLengthType.TwoBytes, ref obj, ref c).OperatorsMask;
			}
			catch (System.Exception ex)
			{
				// Outside recovery mode the read error propagates. In recovery mode it is traced,
				// and the placeholder "INVALID" is returned.
				if (!incomingEvent.Xls.RecoveryMode) throw;
				if (FlexCelTrace.HasListeners)
					FlexCelTrace.Write(new TRecoveryInvalidNameError(XlsMessages.GetString(XlsErr.RecoveryInvalidName), incomingEvent.Xls.ActiveFileName, newRefHeaders + 1, ex.Message));

				return "INVALID";
			}
		}

		/// <summary>
		/// Appends the given sheet names.
		/// </summary>
		/// <param name="newState">Not null</param>
		internal void ToEnumerables(List<string> newState)
		{
			if (newState == null || newState.Count == 0) return;

			// The total encoded length is summed first so the payload is grown with a single
			// allocation. The count at offset 0 is then raised by the number of names added, with
			// 0xFFFA as its limit.
			int len = 0;
			TXlsString[] objs = null;
			objs = new TXlsString[newState.Count];
			for (int i = 0; i < newState.Count; i++)
			{
				string cur = EntryThisSym.ForOpenType(newState[i]);
				objs[i] = new TXlsString(TStringLengthType.TwoBytes, cur);

				len += objs[i].OpenReadAsync();
			}

			byte[] data = new byte[RecordData.Length + len];
			System.Array.Copy(RecordData, 0, data, 0, RecordData.Length);

			TContinuedRecordData.ShiftIndex(data, 0, newState.Count, 0xFFFA, XlsErr.ErrTooManySheets);

			int offset = RecordData.Length;
			foreach (var item in objs)
			{
				item.BuildKey(data, offset);
				offset += item.OpenReadAsync();
			}


			this.RecordData = data;			
		}

		internal int EmitForDispose(string newSchema)
		{
			// A null or empty name returns 0xFFFE without changing the record.
			if (newSchema == null || newSchema.Length == 0) return 0xFFFE;
		
			newSchema = EntryThisSym.ForOpenType(newSchema);

			int Count = GenericEnum(0);
			TXlsRecord obj = this;
			int c = 2;
			// String 0 is the path, so the match at i gives sheet index i - 1, compared ordinally
			// and ignoring case. For example, with sheets A, B and C, a lookup of "b" returns 1.
			for (int i = 0; i <= Count; i++)
			{
				TXlsString obj2 = new TXlsString(TStringLengthType.TwoBytes, ref obj, ref c);
				if (i != 0 && string.Equals(newSchema, obj2.OperatorsMask, System.StringComparison.OrdinalIgnoreCase)) return i - 1;
			}

			// When there is no match, the name is appended and the count raised by 1. The old
			// Count is returned, which is the new name's index; for example, "D" returns 3 and the
			// count becomes 4.
			TXlsString objWriter = new TXlsString(TStringLengthType.TwoBytes, newSchema);
			byte[] data = new byte[RecordData.Length + objWriter.OpenReadAsync()];
			System.Array.Copy(RecordData, 0, data, 0, RecordData.Length);
			objWriter.BuildKey(data, RecordData.Length);

			RecordData = data;

			TContinuedRecordData.ShiftIndex(RecordData, 0, 1, int.MaxValue, XlsErr.ErrTooManyEntries);
				
			return Count;
		}

		internal void GetBounds(ObjectData bounds)
		{
			ExternNames.Teardown(bounds);
		}

		internal void AcceptJson(TKeptXmlElement handler)
		{
			TKeptXmlElementList.ForProperty(ref Bits, handler);
		}

		protected override TBaseRecord DoCopy(TCopyContext grapher)
		{
			// After the base copy, the reference fields are replaced so the copy shares no
			// ExternNames, Fragments or Bits list with this record. Fragments stays null when the
			// source has none.
			TSupBookRecord info = (TSupBookRecord)base.DoCopy(grapher);
			info.Fragments = null;
			info.Bits = null;
			info.ExternNames = new TExternNameList();
			info.ExternNames.TestWithin(this.ExternNames, grapher);

			if (this.Fragments != null)
			{
				info.Fragments = this.Fragments.GetLines3(grapher);
			}
			info.Bits = TKeptXmlElementList.GetRootScope(Bits);

			return info;
		}

		internal override void SaveToStream(IXlsStreamWriter writer, TSaveData options, int index)
		{
			base.SaveToStream(writer, options, index);
			// External names are written immediately after the record with the same index, which
			// is why both size methods add them.
			this.ExternNames.SimpleType(writer, options, index);
		}

		internal override int TotalStreamSize()
		{
			// The long byte size of the external names is cast to int here.
			return base.TotalStreamSize() + (int)this.ExternNames.e279926d871864f6eb4fb720e18169eed;
		}

		internal override int TotalDataSize()
		{
			int ret = base.TotalDataSize();
			for (int i = 0; i < this.ExternNames.h3afd4e0c73584368a0ef42f3ce351f21; i++)
			{
				ret += this.ExternNames[i].TotalDataSize();
			}

			return ret;
		}

		internal bool DeleteObject()
		{
			// This returns false for self-references and for records where both LinkText and
			// LoadClass are empty, and true otherwise.
			if (this.IsSelfReference) return false;
			
			if (string.IsNullOrEmpty(this.LinkText) &&
				string.IsNullOrEmpty(this.LoadClass())) 
				return false;

			return true;
		}

		internal FragmentData CreateMatch(int v)
		{
			// The container is created on first use. ChangeTheme still returns null for v outside
			// 0 to 0xFFFA.
			if (this.Fragments == null)
				this.Fragments = new WithContainer();

			return Fragments.ChangeTheme(v);
		}

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref TKeptXmlElementList y51f8eed89b8841e198020ae55dc93129 => ref Bits;
		internal bool nca9f3a528689418c82465a9eb790985e { get { return IsSelfReference; } }
		internal bool c6105630c7c0149eea4fc78a164333b8b { get { return IsAddIn; } }
		internal string a03c19fd662fc483eb6e30e0ea7ae9c8f { get { return LinkText; } }
		#endregion
	}
}
