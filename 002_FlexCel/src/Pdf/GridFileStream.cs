/*
 * Turns text into font bytes and writes font objects for PDF output. GridFileStream handles
 * composite fonts: it maps each code point to a two-byte glyph value, splits the text into runs
 * with scaled costs, and writes a Type0 dictionary, a descendant CID font, a ToUnicode stream and
 * the font file. CV_fldattr handles standard Type1 fonts, chosen by name lists, with one byte per
 * character and kerning-pair splits. Launchpad, XshdRule and Extract write a form-level object
 * listing field entries. HtmlResponse sends font events to an instance handler before the shared
 * static one.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Pdf
{

	#region Subclasses
	#region GridFileStream
	/// <summary>
	/// Composite font writer. Every glyph is emitted as two big-endian bytes, and the object
	/// numbers it writes are reserved once in GetModeMessage.
	/// </summary>
	internal class GridFileStream: MasterWithList
	{
		#region Variables

		/// <summary>
		/// Receives every (value, character) pair in TryWithKey; its VisitParameter output becomes
		/// the ToUnicode mapping body when GenericInst.Denominator is null.
		/// </summary>
		private readonly AMB_ModeConsts Dispatch;
		/// <summary>
		/// Object numbers taken from PeekUpperChar in GetModeMessage; a value of 0 or less means
		/// they are not reserved yet. ThisParam is the FontDescriptor reference, StartTimeUtc the
		/// descendant font, CursorId the ToUnicode stream and CommandDelete that stream's length
		/// object.
		/// </summary>
		private int ThisParam;
		private int StartTimeUtc;
		private int CursorId;
		private int CommandDelete;
		/// <summary>
		/// Reserved only when UMINUS is true and passed on to InitObj1.
		/// </summary>
		private int GenerationId;
		private int CharSetMask;
		/// <summary>
		/// Collects a width for each emitted 16-bit value and later supplies the DW and W entries.
		/// </summary>
		private readonly MapEntry Microseconds;
		/// <summary>
		/// True only when the constructor received TFontSubset.Subset.
		/// </summary>
		private readonly bool UMINUS;
		#endregion


		#region  Methods

		public GridFileStream(TUIFont HasYield, int ButtonToolTip, TFontSubset AdjustContent, bool Criteria, bool DeltaSinceLast, GrantType CallbackHash, TUIFontStyle Server, LATextReader ExecutingJobs):base(HasYield, ButtonToolTip, Criteria, DeltaSinceLast, CallbackHash, Server, ExecutingJobs)
		{
			
			Microseconds = new MapEntry();
			Dispatch = new AMB_ModeConsts();

			UMINUS = AdjustContent == TFontSubset.Subset;
		}

		/// <summary>
		/// Falls back to PostAsForm when there is no Backward array or ApplyPaging returns false;
		/// otherwise it converts the text to CastTask entries and splits them into costed runs.
		/// </summary>
		internal override UpdateQuery WithGeolocator(BulkUpdater IsDeclared, int NamespaceID, int KeyToken, bool Buttons)
		{
			if (IsDeclared.Backward == null || IsDeclared.Backward.Length == 0 || !BeginNodeDict.ApplyPaging()) return PostAsForm(IsDeclared, NamespaceID, KeyToken, Buttons);

			CastTask[] data = ConvertEnum(IsDeclared.Covariant, NamespaceID, KeyToken);
			return CanExecute(data, IsDeclared.Backward, IsDeclared.LogsDirectory);

		}

		/// <summary>
		/// Builds chunks and writes every glyph into data, grouping consecutive glyphs into runs. A
		/// run closes when WriteFile reports a change or the previous entry has ParentElement set.
		/// For example, with three glyphs where glyph 0 starts a run, glyph 1 matches it and glyph
		/// 2 differs, the result holds bytes 0–3 (glyphs 0 and 1) and then bytes 4–5.
		/// </summary>
		UpdateQuery CanExecute(CastTask[] Prototype, NameStyle[] Passwd, NameStyle[] CacheDiscovery)
		{
			ChainPredicate chunks = SetterMethod(Prototype, Passwd, CacheDiscovery);

			// WriteBytes, GetMaxPosition and CheckIsFaulted are all called before any entry is
			// read.
			chunks.WriteBytes();

			GetMaxPosition(chunks);

			chunks.CheckIsFaulted();

			// Two bytes per chunk entry, filled in by TryWithKey.
			byte[] data = new byte[2 * chunks.OnceProp];
			int start = 0;

			double previousChunkCost = 0;
			double previousChunkOldSize = 0;

			double oldGlyphLength = 0;
			double estimatedCost = 0;
			double realCost = 0;

			UpdateQuery Result = new UpdateQuery();

			for (int i = 0; i < chunks.OnceProp; i++)
			{
				ushort glyphData = chunks.SetUri(i);

				TryWithKey(data, i * 2, chunks.SetQueue(i), glyphData);

				// At i == 0 a false WriteFile result also lands here, so the first glyph's widths
				// and costs add onto the zero starting sums and start stays 0.
				if (!WriteFile(chunks, i) && (i <= 0 || !chunks.SetForeignKeys(i - 1).ParentElement))
				{
					//The chunk is already made, skip it. We want to keep the sums so other chunks join any other adjacent group.
					oldGlyphLength += BeginNodeDict.AttachTo(glyphData);
					// Costs are scaled by 1000 / SelectItem; this one accumulates so a joined
					// glyph adds to the open run.
					estimatedCost += (chunks.SetForeignKeys(i).Unhandled * 1000) / BeginNodeDict.SelectItem;
					realCost += (chunks.SetForeignKeys(i).VimData * 1000) / BeginNodeDict.SelectItem;
					continue;
				}

				// Flushes the open run covering glyphs start to i - 1. When i == start nothing is
				// pending, as with the first glyph.
				if (start < i)
				{
					Result.RetryButton.Add(new FakePolicy1(Joiner.MakePhoneCall(data, false, start * 2, (i - start) * 2), previousChunkCost,
						previousChunkOldSize, oldGlyphLength,
						estimatedCost, 0, realCost));
				}

				// Begins a new run whose shift costs come from this entry's Terminal and
				// LabelError values.
				previousChunkCost = (chunks.SetForeignKeys(i).Terminal * 1000) / BeginNodeDict.SelectItem;
				previousChunkOldSize = (chunks.SetForeignKeys(i).LabelError * 1000) / BeginNodeDict.SelectItem;

				oldGlyphLength = BeginNodeDict.AttachTo(glyphData);
				estimatedCost = (chunks.SetForeignKeys(i).Unhandled * 1000) / BeginNodeDict.SelectItem;
				realCost = (chunks.SetForeignKeys(i).VimData * 1000) / BeginNodeDict.SelectItem;
				start = i;
			}

			// Emits the last open run. When OnceProp is 0, start is not below it and the result
			// stays empty.
			if (start < chunks.OnceProp)
			{
				Result.RetryButton.Add(new FakePolicy1(Joiner.MakePhoneCall(data, false, start * 2, chunks.OnceProp * 2 - start * 2), previousChunkCost,
					previousChunkOldSize, oldGlyphLength,
					estimatedCost, 0, realCost));
			}
			return Result;
		}

		/// <summary>
		/// This method returns 'true' if the given start position in a bulk update operation indicates
		/// that the font subsetting algorithm has determined that a glyph must be included in the font subset. 
		/// </summary>
		/// <param name="CreatorMaps"></param>
		/// <param name="ItemIdPrompt">The index of the glyph being evaluated</param>
		/// <returns> </returns>
		public static bool WriteFile(ChainPredicate CreatorMaps, int ItemIdPrompt)
		{
			// Entry 0 starts a run only when its Uptime is set; any later entry starts one when
			// its Terminal or LabelError differs from the entry before it.
			StartBuilder startData = CreatorMaps.SetForeignKeys(ItemIdPrompt);
			if (ItemIdPrompt == 0) return startData.Uptime;

			StartBuilder prevStartData = CreatorMaps.SetForeignKeys(ItemIdPrompt - 1);
			return startData.Terminal != prevStartData.Terminal || startData.LabelError != prevStartData.LabelError;
		}

		/// <summary>
		/// GetToDoIntent runs before the chunks are built, and MapArea receives them before they
		/// are returned.
		/// </summary>
		ChainPredicate SetterMethod(CastTask[] MyString, NameStyle[] FastModInsert, NameStyle[] OnFailure)
		{
			BeginNodeDict.GetToDoIntent();
			ChainPredicate chunks = new ChainPredicate(MyString, FastModInsert, OnFailure);
			BeginNodeDict.MapArea(chunks);
 
			return chunks;
		}

		/// <summary>
		/// Walks Values UTF-16 units starting at Available. When ToHttpCall returns true, the code
		/// point comes from GetPrevNode and two units are consumed for a single glyph, so the
		/// buffer may be too large. For example, Values = 3 holding one pair and one other unit
		/// allocates 6 bytes, fills 4 and trims to 4.
		/// </summary>
		protected override byte[] AddEnumMembers(string NewLine, int Available, int Values)
		{
			byte[] data = new byte[2 * Values];

			int chunkEnd = Available;
			int start = 0;
			while (chunkEnd < Available + Values)
			{
				bool isSurrogate = JToken.ToHttpCall(NewLine, chunkEnd);

				int chCode;
				if (isSurrogate)
				{
					chCode = JToken.GetPrevNode(NewLine, chunkEnd);
				}
				else
				{
					chCode = NewLine[chunkEnd];
				}

				// Glyph id for the code point; the same call with the same extra arguments is used
				// in ConvertEnum and StartSSH.
				int gid = BeginNodeDict.SetModifiers(chCode, true, OnlyNancy, PostActions);
				TryWithKey(data, start, new SeatQuantity(chCode), gid);
				start += 2;

				chunkEnd += isSurrogate ? 2 : 1;
			}
			if (start < data.Length)
				Array.Resize(ref data, start);

			return data;
		}

		/// <summary>
		/// Converts the glyph id and character through GenericInst.OtherMethod, writes the result
		/// at CurrentLayer, and records it both for the ToUnicode mapping and for the width table
		/// under its low 16 bits.
		/// </summary>
		void TryWithKey(byte[] SerializeJson, int CurrentLayer, SeatQuantity SubSomething, int AssertMessage)
		{
			int data = GenericInst.OtherMethod(AssertMessage, SubSomething);
			CreateIntent(SerializeJson, CurrentLayer, data);
			Dispatch.ReadCallSite(data, SubSomething);
			Microseconds.EndOfWord3((ushort)data, BeginNodeDict.AttachTo(AssertMessage));
		}

		/// <summary>
		/// Same walk as AddEnumMembers, but it produces one CastTask per code point. The array of 2
		/// * TargetFolder entries is always trimmed to the count actually used.
		/// </summary>
		CastTask[] ConvertEnum(string DefaultStatus, int CookieName, int TargetFolder)
		{
			CastTask[] data = new CastTask[2 * TargetFolder];

			int chunkEnd = CookieName;
			int start = 0;
			while (chunkEnd < CookieName + TargetFolder)
			{
				bool isSurrogate = JToken.ToHttpCall(DefaultStatus, chunkEnd);

				int chCode;
				if (isSurrogate)
				{
					chCode = JToken.GetPrevNode(DefaultStatus, chunkEnd);
				}
				else
				{
					chCode = DefaultStatus[chunkEnd];
				}

				int gid = BeginNodeDict.SetModifiers(chCode, true, OnlyNancy, PostActions);
				data[start] = new CastTask((ushort)gid, chCode);
				start++;

				chunkEnd += isSurrogate ? 2 : 1;
			}
			if (start < data.Length)
				Array.Resize(ref data, start);

			return data;
		}

		void GetMaxPosition(ChainPredicate ContentMd5)
		{
			BeginNodeDict.NormalMode2(ContentMd5);
		}

		/// <summary>
		/// Width of Restarted units starting at DownloadedPath. With a Backward array it sums the
		/// scaled Unhandled values of every chunk entry but the last, then adds TestColumns over
		/// the chunk glyphs. Without one it maps each unit to a glyph id and flags the units
		/// Activate rejects.
		/// </summary>
		public override double StartSSH(BulkUpdater OtherGuid, bool NumberOfErrors, int DownloadedPath, int Restarted)
		{
			bool[] justAdd = new bool[Restarted];
			int[] data;
			double sumWidths = 0;

			if (OtherGuid.Backward != null && OtherGuid.Backward.Length != 0)
			{
				int valid = 0;
				CastTask[] chars = new CastTask[Restarted];
				for (int i = 0; i < Restarted; i++)
				{
					// Here Activate is called with (i, DownloadedPath), while the other branch
					// passes (DownloadedPath + i, 0). Units it accepts become CastTask entries, so
					// valid can be smaller than Restarted.
					if (JToken.Activate(OtherGuid.Covariant, i, DownloadedPath))
						continue;

					int code = JToken.GetPrevNode(OtherGuid.Covariant, DownloadedPath + i);

					chars[valid] = new CastTask((ushort)BeginNodeDict.SetModifiers(code, true, OnlyNancy, PostActions), code);
					valid++;
				}
				if (valid < chars.Length) Array.Resize(ref chars, valid);

				ChainPredicate chunks = SetterMethod(chars, OtherGuid.Backward, OtherGuid.LogsDirectory);
				chunks.WriteBytes();

				GetMaxPosition(chunks);

				chunks.CheckIsFaulted();
				for (int i = 0; i < chunks.OnceProp - 1; i++)
				{
					//We don't care about the cost of last glyph as it will be only used to
					//calculate the cost to shift, but that is not used anyway.
					sumWidths += chunks.SetForeignKeys(i).Unhandled * 1000 / BeginNodeDict.SelectItem;
				}

				data = new int[chunks.OnceProp];
				justAdd = new bool[chunks.OnceProp];
				for (int i = 0; i < data.Length; i++)
				{
					data[i] = chunks.SetUri(i);
				}
			}
			else
			{
				data = new int[Restarted];
				justAdd = new bool[Restarted];
				for (int i = 0; i < Restarted; i++)
				{
					// if this is a high surrogate, and low is valid, count them together.
					if (JToken.Activate(OtherGuid.Covariant, DownloadedPath + i, 0)) //If failes the one not valid will be an empty rectangle.
					{
						// A flagged unit gets id 0, and its justAdd entry tells TestColumns which
						// positions these are.
						justAdd[i] = true;
						data[i] = 0;
						continue;
					}

					int code = JToken.GetPrevNode(OtherGuid.Covariant, DownloadedPath + i);
					data[i] = BeginNodeDict.SetModifiers(code, true, OnlyNancy, PostActions);
				}

			}

			return sumWidths + BeginNodeDict.TestColumns(data, NumberOfErrors, justAdd);
		}

		/// <summary>
		/// Reserves the object numbers on the first call only, so repeated calls keep the same
		/// references. CursorId and CommandDelete are taken in order, and the last two only when
		/// subsetting.
		/// </summary>
		public override void GetModeMessage(BaseSource IsExpando, AnyActionMatch CacheDirectory)
		{
			base.GetModeMessage(IsExpando, CacheDirectory);
			if (ThisParam <= 0)
			{
				ThisParam = CacheDirectory.PeekUpperChar();
				StartTimeUtc = CacheDirectory.PeekUpperChar();
				CursorId = CacheDirectory.PeekUpperChar();
				CommandDelete = CacheDirectory.PeekUpperChar();
				if (UMINUS)
				{
					GenerationId = CacheDirectory.PeekUpperChar();
					CharSetMask = CacheDirectory.PeekUpperChar();
				}
			}
		}

		/// <summary>
		/// Writes the DW entry from SkipTakeSource and the W entry from CreateModule of the
		/// collected widths.
		/// </summary>
		private void GetTileBounds(BaseSource RawOptions)
		{
			TypeDefTable.GetLeaseId(RawOptions, TPdfToken.DWName, Microseconds.SkipTakeSource());
			TypeDefTable.StopService(RawOptions, TPdfToken.WName, Microseconds.CreateModule());
		}

		/// <summary>
		/// Writes the Type0 dictionary, which refers by number to the descendant font and the
		/// ToUnicode stream. It then writes the descendant CID font dictionary, the ToUnicode
		/// stream and the font file. It uses the numbers GetModeMessage reserved, so that call must
		/// come first.
		/// </summary>
		public override void VisitScalar(BaseSource RequiredInput, AnyActionMatch AdoUtil)
		{
			TagController.UploadTextFile(AdoUtil, RequiredInput, RootLocations);
			TypeDefTable.RunAsPrompt(RequiredInput);
			TypeDefTable.ToNative(RequiredInput, TPdfToken.TypeName, TPdfToken.FontName);
			TypeDefTable.ToNative(RequiredInput, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			TypeDefTable.StopService(RequiredInput, TPdfToken.BaseFontName, FreezeInternal(true, UMINUS));

			TypeDefTable.StopService(RequiredInput, TPdfToken.EncodingName, GetFilenames());
			TypeDefTable.StopService(RequiredInput, TPdfToken.DescendantFontsName, 
				TPdfTokens.GetString(TPdfToken.OpenArray) + TagController.SwitchOverBool(StartTimeUtc) + TPdfTokens.GetString(TPdfToken.CloseArray));
			TypeDefTable.StopService(RequiredInput, TPdfToken.ToUnicodeName, TagController.SwitchOverBool(CursorId));

			TypeDefTable.IsNegative(RequiredInput);
			TagController.IsInvocable(RequiredInput);

			#region DescendantFonts
			TagController.UploadTextFile(AdoUtil, RequiredInput, StartTimeUtc);
			TypeDefTable.RunAsPrompt(RequiredInput);

			TypeDefTable.ToNative(RequiredInput, TPdfToken.TypeName, TPdfToken.FontName);

			// StartTags picks CIDFontType0 over CIDFontType2 as the descendant subtype.
			TPdfToken t = StartTags ? TPdfToken.CIDFontType0Name : TPdfToken.CIDFontType2Name;
			TypeDefTable.ToNative(RequiredInput, TPdfToken.SubtypeName, t);		
			TypeDefTable.StopService(RequiredInput, TPdfToken.BaseFontName, FreezeInternal(true, UMINUS));
			
			BoxedDateTime.SetProcedures(RequiredInput, TPdfTokens.GetString(TPdfToken.CIDSystemInfo));
			BoxedDateTime.SetProcedures(RequiredInput, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));

			GetTileBounds(RequiredInput);
			TypeDefTable.StopService(RequiredInput, TPdfToken.FontDescriptorName, TagController.SwitchOverBool(ThisParam));

			TypeDefTable.IsNegative(RequiredInput);
			TagController.IsInvocable(RequiredInput);
			#endregion

			RequiredInput.ToCapiKeyBlob(AdoUtil);

			#region ToUnicode
			SetupProcess(RequiredInput, AdoUtil);
			#endregion

			#region fontfile2
			InitObj1(RequiredInput, ThisParam, GenerationId, CharSetMask, AdoUtil, true, UMINUS);
			#endregion
		}

		/// <summary>
		/// Writes the ToUnicode stream with its length as a separate object. AutoShowDelay is read
		/// before and after the content, so a move from 1200 to 1580 writes "380" into object
		/// CommandDelete. LabeledLatLngs is switched to AlreadyExists only while the content is
		/// written, and the finally block restores it even if writing throws.
		/// </summary>
		private void SetupProcess(BaseSource Deletetrigger, AnyActionMatch Secondaries)
		{
			TagController.UploadTextFile(Secondaries, Deletetrigger, CursorId);

			KVPair.TestTwoCs(Deletetrigger, CommandDelete, AlreadyExists);
			long i1 = Deletetrigger.AutoShowDelay;
			bool compress = Deletetrigger.LabeledLatLngs;
			try
			{
				Deletetrigger.LabeledLatLngs = AlreadyExists;
				GetPart(Deletetrigger);
			}
			finally
			{
				Deletetrigger.LabeledLatLngs = compress;
			}
			long fileSize = Deletetrigger.AutoShowDelay;
			KVPair.PrintVersion(Deletetrigger);

			TagController.IsInvocable(Deletetrigger);
			TagController.UploadTextFile(Secondaries, Deletetrigger, CommandDelete);
			BoxedDateTime.SetProcedures(Deletetrigger, (fileSize - i1).ToString(System.Globalization.CultureInfo.InvariantCulture));
			TagController.IsInvocable(Deletetrigger);
		}

		
		/// <summary>
		/// Writes the ToUnicodeData template with carriage returns removed, then the mapping body,
		/// then ToUnicodeData2. The body comes from GenericInst.Denominator.HttpPipe when
		/// Denominator is set, otherwise from Dispatch.
		/// </summary>
		private void GetPart(BaseSource AcceptUrl)
		{
			string data = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", "");
			BoxedDateTime.SetProcedures(AcceptUrl, data);
			if (GenericInst.Denominator == null)
			{
				BoxedDateTime.SetProcedures(AcceptUrl, Dispatch.VisitParameter());
			}
			else
			{
				BoxedDateTime.SetProcedures(AcceptUrl, GenericInst.Denominator.HttpPipe.VisitParameter());
			}

			data = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", "");
			BoxedDateTime.SetProcedures(AcceptUrl, data);
		}

		/// <summary>
		/// Builds a bitmask with TopMessage bits set, filled from the most significant bit. For
		/// example, TopMessage = 10 gives 2 bytes: 255, then 255 &lt;&lt; 6 cast to byte, which is
		/// 0xC0. For TopMessage = 8 it gives a single 255 byte, and for 0 a single zero byte.
		/// </summary>
		public override byte[] GetSpaces()
		{
			byte[] toUnicodeData = new byte[(GenericInst.Denominator.TopMessage - 1) / 8 + 1];
			for (int i = 0; i < toUnicodeData.Length - 1; i++)
				toUnicodeData[i] = 255;

			int reminder = (GenericInst.Denominator.TopMessage - 1) % 8 + 1;
			toUnicodeData[toUnicodeData.Length - 1] = (byte)(255 << (8 - reminder));
			return toUnicodeData;
		}
		#endregion

		private static string GetFilenames()
		{
			return TPdfTokens.GetString(TPdfToken.IdentityHName);
		}

		/// <summary>
		/// Stores the low 16 bits big-endian: 0x1234 becomes 0x12 at ReaderType and 0x34 at
		/// ReaderType + 1. Higher bits are dropped by the byte casts.
		/// </summary>
		internal static void CreateIntent(byte[] NewRangeStart, int ReaderType, int Dependencies)
		{
			NewRangeStart[ReaderType + 1] = (byte)(Dependencies);
			NewRangeStart[ReaderType] = (byte)(Dependencies >> (8));

		}

	}
	#endregion

	#region CV_fldattr
	/// <summary>
	/// Standard Type1 font using single-byte text. Its metrics come from the four-entry tables
	/// below, indexed by ContextType.
	/// </summary>
	internal class CV_fldattr: IndexedColumn
	{
		/// <summary>
		/// Each table has four entries indexed by (int)ContextType, so only ContextType values 0–3
		/// can be looked up.
		/// </summary>
		private static readonly int[] GrfStateBits = new int[]{683, 718, 693, 629};
		private static readonly int[] TypeOperand = new int[]{217, 207, 216, 157};
		private static readonly int[] Validator = new int[]{-100, -100, -100, -100};
		private static readonly int[] Display = new int[]{50, 50, 50, 50};
		private static readonly int[] Tables = new int[]{150, 150, 150, 150};
		private readonly BlobReader ContextType;
		/// <summary>
		/// Per-byte widths from SystemMessage.CreateBuffer for the chosen family and style.
		/// </summary>
		private readonly int[] CachedChunk;

		/// <summary>
		/// Kerning pairs, assigned only when Internal is true; otherwise the field stays null.
		/// </summary>
		[FlexCel.Core.Borrower]
		private readonly TKerningPairs PausedReason;

		#region Constructor
		public CV_fldattr(TUIFont IsAbsoluteUri, int Person, bool EmailPrompt, LATextReader LuisActionType): base(IsAbsoluteUri, Person, EmailPrompt, LuisActionType)
		{

			// Semicolons on both sides force a whole-name match in the delimited lists; "Times New
			// Roman" becomes ";TIMESNEWROMAN;". Names found in no list fall through to
			// PsHelvetica.
			string un8fontname = ";" + IsAbsoluteUri.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";

			if (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(un8fontname, System.StringComparison.Ordinal) >= 0)
			{
				DynamicResult = TPdfTokens.GetString(TPdfToken.PsSymbol);
				ContextType = BlobReader.KeyName;
            }
			else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(un8fontname, System.StringComparison.Ordinal) >= 0)
			{
				DynamicResult = TPdfTokens.GetString(TPdfToken.PsTimes);					
				ContextType = BlobReader.RemoveAccessor;
			}
			else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(un8fontname, System.StringComparison.Ordinal) >= 0)
			{
				DynamicResult = TPdfTokens.GetString(TPdfToken.PsCourier);
				ContextType = BlobReader.ColumnSecret;
			}
			else
			{
				DynamicResult = TPdfTokens.GetString(TPdfToken.PsHelvetica);
				ContextType = BlobReader.IndexEntrySize;
			}

			CachedChunk = SystemMessage.CreateBuffer(ContextType, FNaked);

			if (Internal)
			{
				PausedReason = SystemMessage.IsLoadAddress(ContextType, FNaked);
			}
			
			#endregion

		}

		protected override TUIFontStyle Formats { get { return TUIFontStyle.Regular; } }

		/// <summary>
		/// When FileBasename is set and there is text, it splits the bytes before every adjacent
		/// pair found in PausedReason. Each piece carries the summed widths of its bytes and the
		/// pair value. For example, bytes A V with a stored (A, V) pair give a piece "A" with that
		/// pair value and a final piece "V" with pair value 0. Otherwise it returns one piece
		/// measured by StartSSH.
		/// </summary>
		internal override UpdateQuery WithGeolocator(BulkUpdater OfficeLocation, int Localization, int BookPrice, bool FileBasename)
		{
			if (FileBasename && BookPrice > 0)
			{
				UpdateQuery Result = new UpdateQuery();

				int firstChunk = 0;
				double estimatedCost = 0;
				for (int i = 1; i < BookPrice; i++)
				{
					estimatedCost += SimpleCommand.SetCairoColor(OfficeLocation.Covariant[Localization + i - 1], CachedChunk);
					uint pairCode = SimpleCommand.ShowNode(OfficeLocation.Covariant[Localization + i - 1], OfficeLocation.Covariant[Localization + i]);
					int cost;
					if (PausedReason.TryGetValue(pairCode, out cost))
					{
						Result.RetryButton.Add(new FakePolicy1(Joiner.IListRemoveAt(JToken.ParseOnUnix(OfficeLocation.Covariant, Localization + firstChunk, i - firstChunk)), 0, 0,
							estimatedCost, cost, 0, 0));
						firstChunk = i;
						estimatedCost = 0;
					}
				}
				// The last byte is never the first of a pair inside the range, so its width is
				// added here.
				estimatedCost += SimpleCommand.SetCairoColor(OfficeLocation.Covariant[Localization + BookPrice - 1], CachedChunk);

				Result.RetryButton.Add(new FakePolicy1(Joiner.IListRemoveAt(JToken.ParseOnUnix(OfficeLocation.Covariant, Localization + firstChunk, BookPrice - firstChunk)), 0, 0,
							estimatedCost, 0, 0, 0));

				return Result;
            }

			return new UpdateQuery(Joiner.IListRemoveAt(JToken.ParseOnUnix(OfficeLocation.Covariant, Localization, BookPrice)), StartSSH(OfficeLocation, FileBasename, Localization, BookPrice));
		}

		/// <summary>
		/// Builds the BaseFont name as "/" plus the family with a style suffix. The PsTimes family
		/// uses Italic, BoldItalic and Roman suffixes; every other family uses Oblique and
		/// BoldOblique, and adds no suffix when regular.
		/// </summary>
		string Master()
		{
			string Result = "/" + DynamicResult;

			// Compares the text after the slash with the PsTimes token.
			if (string.Compare(Result, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, Result.Length, System.StringComparison.Ordinal) == 0)
			{
				if ((FNaked & TUIFontStyle.Italic) != 0)
				{
					if ((FNaked & TUIFontStyle.Bold) != 0)
					{
						Result += TPdfTokens.GetString(TPdfToken.PsBoldItalic);
					}
					else
					{
						Result += TPdfTokens.GetString(TPdfToken.PsItalic);
					}
				}
				else if ((FNaked & TUIFontStyle.Bold) != 0)
				{
					Result += TPdfTokens.GetString(TPdfToken.PsBold);
				}
				else
				{
					Result += TPdfTokens.GetString(TPdfToken.PsRoman);
				}
			}
			else
			{
				if ((FNaked & TUIFontStyle.Italic) != 0)
				{
					if ((FNaked & TUIFontStyle.Bold) != 0)
					{
						Result += TPdfTokens.GetString(TPdfToken.PsBoldOblique);
					}
					else
					{
						Result += TPdfTokens.GetString(TPdfToken.PsOblique);
					}
				}
				else if ((FNaked & TUIFontStyle.Bold) != 0)
				{
					Result += TPdfTokens.GetString(TPdfToken.PsBold);
				}
			}
			return Result;
		}

		static string PrimitiveType()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}


		/// <summary>
		/// Returns this font when PostEvent accepts the character. Otherwise it tries the fallback
		/// at index IsAmbiguous, recursing with IsAmbiguous + 1, and returns null once
		/// SerializeStack yields none.
		/// </summary>
		public override IndexedColumn GetUsername(int IsBsonArray, int IsAmbiguous)
		{
			if (JToken.PostEvent(IsBsonArray)) return this;
			IndexedColumn Result = SerializeStack(IsAmbiguous);
			return Result == null ? null : Result.GetUsername(IsBsonArray, IsAmbiguous + 1);
		}

		/// <summary>
		/// Width of IsByRef bytes starting at JobName, scaled with 1000. No position is flagged in
		/// justAdd.
		/// </summary>
		public override double StartSSH(BulkUpdater ParsedValue, bool IncludeGym, int JobName, int IsByRef)
		{
			byte[] chars = JToken.ParseOnUnix(ParsedValue.Covariant, JobName, IsByRef);

			int[] data = new int[chars.Length];
			bool[] justAdd = new bool[chars.Length];
			for (int i = 0; i < chars.Length; i++)
			{
				data[i] = chars[i];
			}

			return SimpleCommand.DependsOnMsmq(data, IncludeGym, CachedChunk, PausedReason, 1000, justAdd);
		}

		public override double SourceType()
		{
			return Tables[(int)ContextType];
		}

		public override double Enumerable()
		{
			return GrfStateBits[(int)ContextType];

		}

		public override double SetCausedBy()
		{
			return TypeOperand[(int)ContextType];
		}

		public override double ReadMaxKey()
		{
			return Validator[(int)ContextType];
		}

		public override double GetCaretLine()
		{
			return Display[(int)ContextType];
		}

		public override double IsCompatible()
		{
			return 0;
		}

		public override double Breakpoint()
		{
			return 0;
		}

		/// <summary>
		/// Writes a single Type1 dictionary with WinAnsiEncoding. It has no descendant font or
		/// stream.
		/// </summary>
		public override void VisitScalar(BaseSource SupportedTypes, AnyActionMatch OrderDetails)
		{
			TagController.UploadTextFile(OrderDetails, SupportedTypes, RootLocations);
			TypeDefTable.RunAsPrompt(SupportedTypes);
			TypeDefTable.ToNative(SupportedTypes, TPdfToken.TypeName, TPdfToken.FontName);
			TypeDefTable.ToNative(SupportedTypes, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			TypeDefTable.StopService(SupportedTypes, TPdfToken.BaseFontName, Master());
			TypeDefTable.StopService(SupportedTypes, TPdfToken.EncodingName, PrimitiveType());
			TypeDefTable.IsNegative(SupportedTypes);

			TagController.IsInvocable(SupportedTypes);
		}
	}
    #endregion
    #endregion

    /// <summary>
    /// Stores ThrowToken + 1 and subtracts it again on read, so a default-constructed value reports
    /// Member5 as -1.
    /// </summary>
    internal struct TraceConfig
	{
		public readonly ushort LiteralContent;
        private readonly int NoTrafficDelay;

		public TraceConfig(int ThrowToken, ushort IsVerbatim)
		{
			NoTrafficDelay = ThrowToken + 1;
			LiteralContent = IsVerbatim;
		}

		public int Member5 { get { return NoTrafficDelay - 1; } }

	}

	/// <summary>
	/// Result of splitting text: an ordered list of pieces, each holding bytes and costs.
	/// </summary>
	class UpdateQuery
	{
		public UpdateQuery()
		{
			RetryButton = new List<FakePolicy1>();
		}

		public UpdateQuery(byte[] LastChangeDate, double CodeSize): this()
		{
			RetryButton.Add(new FakePolicy1(LastChangeDate, CodeSize));
		}

		public readonly List<FakePolicy1> RetryButton;
	}

	//Fancy style subclasses
	#region Fancy Styles
	#region LaunchpadColumns
	internal class Launchpad : TypeDefTable
	{
		/// <summary>
		/// Object number, reserved lazily by PrintToken; -1 until then.
		/// </summary>
		private int Event0;
		/// <summary>
		/// SigFlags value written by TestMix: 3 when a signature was supplied, otherwise 0.
		/// </summary>
		private readonly int CbStkMax;
		private readonly XshdRule UserEventType;
		[FlexCel.Core.Borrower]
		private readonly TPdfSignature BsonValueList;

		/// <summary>
		/// A non-null signature adds one AsExpression entry; with null, the entry list stays empty
		/// and TestMix writes nothing.
		/// </summary>
		public Launchpad(TPdfSignature WarningsCount)
		{
			Event0 = -1;
			CbStkMax = 0;

			UserEventType = new XshdRule();
			BsonValueList = WarningsCount;
			if (BsonValueList != null)
			{
				UserEventType.GetReadLock(new AsExpression(BsonValueList));
				CbStkMax = 3;
            }
		}

		/// <summary>
		/// Returns -1 while there are no entries; otherwise it reserves the number on first use and
		/// returns the same one afterwards.
		/// </summary>
		internal int PrintToken(AnyActionMatch IsInstance)
		{
			if (UserEventType.IsFaulted <= 0) return -1;

			if (Event0 < 0)
			{
				Event0 = IsInstance.PeekUpperChar();
            }
			return Event0;
		}

		/// <summary>
		/// Writes the dictionary holding the Fields array and SigFlags, then lets every entry write
		/// its own objects.
		/// </summary>
		internal void TestMix(BaseSource SomeOtherParam, AnyActionMatch LockStatistics, RoundFunction BaseClassValue)
		{
			if (UserEventType.IsFaulted <= 0) return;

			PrintToken(LockStatistics);
			TagController.UploadTextFile(LockStatistics, SomeOtherParam, Event0);
			TypeDefTable.RunAsPrompt(SomeOtherParam);

			TypeDefTable.StopService(SomeOtherParam, TPdfToken.FieldsName, UserEventType.CreateForLine(SomeOtherParam, LockStatistics, false));

			TypeDefTable.GetLeaseId(SomeOtherParam, TPdfToken.SigFlagsName, CbStkMax);

			TypeDefTable.IsNegative(SomeOtherParam);
			TagController.IsInvocable(SomeOtherParam);

			UserEventType.AddHwndHook(SomeOtherParam, LockStatistics, BaseClassValue);
		}

		/// <summary>
		/// Zero-based page index for the signature. Non-visible signatures use 0, and an
		/// out-of-range page is clamped to the last one. For example, Page 5 with 3 pages gives 4,
		/// then 2; Page 0 gives -1, then 2.
		/// </summary>
		static internal int ResolveValue(TPdfSignature SubtypeId, int WhitelistHosts)
		{
			int pageNumber = 0;
			TPdfVisibleSignature ws = SubtypeId as TPdfVisibleSignature;
			if (ws != null) pageNumber = ws.Page - 1;

			if (pageNumber < 0 || pageNumber >= WhitelistHosts)
				pageNumber = WhitelistHosts - 1;

			return pageNumber;
		}

		/// <summary>
		/// Only on the resolved page: returns the entry numbers separated by spaces, without
		/// brackets, or an empty string elsewhere.
		/// </summary>
		internal string TryCacheChunk(BaseSource ILStart, AnyActionMatch RootElement, int EventTimestamp, int TypeId)
		{
			if (ResolveValue(BsonValueList, TypeId) != EventTimestamp) return string.Empty;

			return UserEventType.CreateForLine(ILStart, RootElement, true);
		}

		internal bool InfoMessage(int TokenIssuer, int TaskContentML)
		{
			if (ResolveValue(BsonValueList, TaskContentML) != TokenIssuer) return false;

			return UserEventType.CacheIndex();
		}

		internal int RemoveMark(BaseSource Numeric, AnyActionMatch Explain)
		{
			return UserEventType.IncludeModule(Numeric, Explain);
		}

		internal void ListAreas(BaseSource Buffers)
		{
			UserEventType.EnsureInit(Buffers);
		}
	}
    #endregion

    /// <summary>
    /// Ordered list of entries; IsFaulted is its count.
    /// </summary>
    internal class XshdRule
	{
		private readonly List<Extract> LastTag;


		internal XshdRule()
		{
			LastTag = new List<Extract>();
        }

		internal int IsFaulted { get { return LastTag.Count; } }

		/// <summary>
		/// Joins the non-negative object numbers from the entries, in list order, with spaces. For
		/// example, 12 and 15 give "12 15", wrapped in OpenArray/CloseArray unless TabCount is set.
		/// It returns an empty string when no entry yields a number.
		/// </summary>
		internal string CreateForLine(BaseSource ServiceName, AnyActionMatch Statements, bool TabCount)
		{
			System.Text.StringBuilder data = new System.Text.StringBuilder();
            int count = IsFaulted;
            for (int i = 0; i < count; i++)
			{
				int objNo = LastTag[i].InsertAddEnd(ServiceName, Statements, TabCount);
				if (objNo >= 0)
				{
					if (data.Length > 0) data.Append(' ');
					data.Append(TagController.SwitchOverBool(objNo));
				}
            }
			if (data.Length == 0) return string.Empty;

			if (TabCount) return data.ToString();

			return TPdfTokens.GetString(TPdfToken.OpenArray) + data.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
        }

		internal void AddHwndHook(BaseSource WaitQueueSize, AnyActionMatch InMemory, RoundFunction StreamRevision)
		{
			int count = IsFaulted;
            for (int i = 0; i < count; i++)
			{
				LastTag[i].GetNextFolding(WaitQueueSize, InMemory, StreamRevision);
			}
		}

		internal void EnsureInit(BaseSource UtcInstance)
		{
			int count = IsFaulted;
			for (int i = 0; i < count; i++)
			{
				LastTag[i].MakeNewVersion(UtcInstance);
			}
		}
		internal void GetReadLock(Extract ContainerPath)
		{
			LastTag.Add(ContainerPath);
		}

		/// <summary>
		/// True if any entry is an AsExpression.
		/// </summary>
		internal bool CacheIndex()
		{
			foreach (Extract ae in LastTag)
			{
				if (ae is AsExpression) { return true; }
			}
			return false;
		}

		/// <summary>
		/// Delegates to the first AsExpression entry; -1 when there is none.
		/// </summary>
		internal int IncludeModule(BaseSource MetaObject, AnyActionMatch ModulePath)
		{
			foreach (Extract ae in LastTag)
			{
				AsExpression sg = ae as AsExpression;
				if (sg != null)
					return sg.DummySchema(MetaObject, ModulePath);
			}
			return -1;
		}
	}

	/// <summary>
	/// Base entry type that reserves its object number on the first InsertAddEnd call made with
	/// WebSiteName false.
	/// </summary>
	internal abstract class Extract : TypeDefTable
	{
		private int CachedText = -1;

		internal Extract()
		{
		}

		internal virtual int InsertAddEnd(BaseSource OnlyFor, AnyActionMatch PhysicalPaths, bool WebSiteName)
		{
			// In this base version a true flag yields -1, so the entry adds nothing to a
			// space-separated list.
			if (WebSiteName) return -1;

			if (CachedText < 0) { CachedText = PhysicalPaths.PeekUpperChar(); }
			return CachedText;
		}

		/// <summary>
		/// Opens this entry's object and dictionary using CachedText, which InsertAddEnd must have
		/// set first.
		/// </summary>
		protected void NullSubstitute(BaseSource LoadedJobs, AnyActionMatch OnSerialized)
		{
			TagController.UploadTextFile(OnSerialized, LoadedJobs, CachedText);
			TypeDefTable.RunAsPrompt(LoadedJobs);
		}

		/// <summary>
		/// Closes the dictionary and then the object opened by NullSubstitute.
		/// </summary>
		protected static void InDevelopment(BaseSource PreviousTool, AnyActionMatch SourceFiles)
		{
			TypeDefTable.IsNegative(PreviousTool);
			TagController.IsInvocable(PreviousTool);
		}

		internal abstract void GetNextFolding(BaseSource Engine, AnyActionMatch KeyRemapMode, RoundFunction RegisterText);

		internal virtual void MakeNewVersion(BaseSource IsAbsoluteUrl)
		{
		}
	}

	/// <summary>
	/// Routes font events: the per-instance handlers run first and the static Require handlers,
	/// shared by all instances, act as fallback. DeclaringClass is passed as the sender.
	/// </summary>
	internal class HtmlResponse
	{
		internal static readonly FieldProjector Require = new FieldProjector();
		[FlexCel.Core.WeakRef]
		private readonly object DeclaringClass;

		internal FieldProjector ResolveLinkTos;

		public HtmlResponse(object Config)
		{
			DeclaringClass = Config;
			ResolveLinkTos = new FieldProjector();
		}

		internal bool GetQueryAsync()
		{
			return Require.AdapterFactory != null || ResolveLinkTos.AdapterFactory != null;
		}

		/// <summary>
		/// The static handler runs only when the instance handler is absent or leaves Applied
		/// false.
		/// </summary>
		internal void GetFileName(GetFontDataEventArgs Smiley)
		{
			if (ResolveLinkTos.AdapterFactory != null)
			{
				ResolveLinkTos.AdapterFactory(DeclaringClass, Smiley);

				if (Smiley.Applied) return;
			}

			if (Require.AdapterFactory != null)
			{
				Require.AdapterFactory(DeclaringClass, Smiley);
				return;
			}
		}

		internal bool RaiseError()
		{
			return Require.SavedCulture != null || ResolveLinkTos.SavedCulture != null;
		}

		internal void SetImportAlias(GetFontFolderEventArgs DisposeCalled)
		{
			if (ResolveLinkTos.SavedCulture != null)
			{
				ResolveLinkTos.SavedCulture(DeclaringClass, DisposeCalled);

				if (DisposeCalled.Applied) return;
			}

			if (Require.SavedCulture != null)
			{
				Require.SavedCulture(DeclaringClass, DisposeCalled);
				return;
			}
		}

		internal bool MakeRegion()
		{
			return Require.ItemChanging != null || ResolveLinkTos.ItemChanging != null;
		}

		/// <summary>
		/// Unlike the other two events, Applied is not checked here; an instance handler prevents
		/// the static one from running at all.
		/// </summary>
		internal void GetThread(FontEmbedEventArgs Pipeline)
		{
			if (ResolveLinkTos.ItemChanging != null)
			{
				ResolveLinkTos.ItemChanging(DeclaringClass, Pipeline);
				return;
			}

			if (Require.ItemChanging != null)
			{
				Require.ItemChanging(DeclaringClass, Pipeline);
				return;
			}
		}

		/// <summary>
		/// Takes the instance value if it is nonzero, then the static one, and otherwise Ignore.
		/// </summary>
		public TPdfFontFolderNotFoundAction MaxSideLength
		{
			get
			{
				if (ResolveLinkTos.AnimationTimer != 0) return ResolveLinkTos.AnimationTimer;
				if (Require.AnimationTimer != 0) return Require.AnimationTimer;

				return TPdfFontFolderNotFoundAction.Ignore;
			}
		}
	}
    #endregion
}
