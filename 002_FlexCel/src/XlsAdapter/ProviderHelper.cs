/*
 * Converts a RestHelper's conditional format settings to and from a flat byte layout.
 * ClearForUpdate reads the inherited DirtyBaseText buffer: fixed fields at offsets 20 to 25, then
 * an optional format block that EndUpdate, ReadLinks and HasAnyClaim parse into a DirtyFlagMap,
 * then a marker byte and a kind-specific area that AddAlias decodes using the EventModel byte.
 * IncludeTypes builds the same layout. It first sizes the array through AddMark and VisitText,
 * then writes the fixed fields, the format block through GetCookieName and the kind area through
 * EnterIdle. CharRight and GetDestPath turn a kind into its EventModel byte, and AddAlias turns
 * that byte back into a kind.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal class ProviderHelper : OAuthToken
    {
        public ProviderHelper(int FilterStart, byte[] ValuePlusOne, DebuggerObject Statuses)
            : base(FilterStart, ValuePlusOne, Statuses)
        {
        }

        /// <summary>
        /// Offsets 12, 16 and 18 used by these three properties are where IncludeTypes writes the
        /// RequestedUrl flag, DigitsValue and ExitKindToken.
        /// </summary>
        public int IsImportant => GetThisValue(16);

        public bool TryEnd => RemoveFolding(12) != 0;

        /// <summary>
        /// When the flag at offset 12 is set, IncludeTypes stops after 18 bytes, so nothing exists
        /// at offset 18 and -1 is returned instead of reading it.
        /// </summary>
        public int NamespaceUri => TryEnd? -1 : GetThisValue(18);
 

        /// <summary>
        /// Reads fields in the order IncludeTypes writes them, starting at offset 20, and copies
        /// them into CastTypeToken. NeedTime and ExtraParam are only passed on to EndUpdate for the
        /// format block.
        /// </summary>
        internal void ClearForUpdate(RestHelper CastTypeToken, MenuButton NeedTime, AddressTwo ExtraParam)
        {
			CastTypeToken.MonitorExit = (TConditionType)DirtyBaseText[20];
            EventModel fmt = (EventModel)DirtyBaseText[21];
			CastTypeToken.BehaviorGraph = GetThisValue(22);
            // Only bit 2 of this byte is read back, although IncludeTypes always sets bit 1 as
            // well.
            CastTypeToken.AuthSvc = ((DirtyBaseText[24] & 2) != 0); //DxfFlags

			bool hasNumberFormat = DirtyBaseText[25] == 1;
			// Offset 26 is where the format block starts. EndUpdate moves ofs past that block, so
			// the marker test below lands on the byte after it.
			int ofs = 26;	
            if (hasNumberFormat)
                EndUpdate(ExtraParam, DirtyBaseText, CastTypeToken, ref ofs, NeedTime);
			// IncludeTypes writes 0x10 (16) here, followed by the kind area. AddAlias is called
			// only when this marker is present, and it receives the offset just after it.
			if (DirtyBaseText[ofs] == 16)
				AddAlias(DirtyBaseText, CastTypeToken, fmt, ofs+1);
			ofs += DirtyBaseText[ofs];
        }

		/// <summary>
		/// DataSubtypeId always ends at the end of the block, whether or not its contents were
		/// parsed. That lets the caller keep reading the next field even when the dictionary index
		/// is out of range.
		/// </summary>
		public static void EndUpdate(AddressTwo AutoFlush, byte[] ArrayIndex, RestHelper ReadPreference, ref int DataSubtypeId, MenuButton Predecessor)
		{
			// The size read here counts the bytes after the 4-byte size field. GetCookieName
			// writes ItemBox - 4 in this position.
			int nfsize = FakeSkillLU.DestroyCore(ArrayIndex, DataSubtypeId);
			DataSubtypeId += 4;

			// An empty block still takes 6 bytes in all, the 4 just skipped plus 2 more. This
			// matches the 6 bytes GetCookieName reserves when ItemBox is 6 or less. Example:
			// starting at 26, the offset ends at 32.
			if(nfsize == 0)
			{
				DataSubtypeId += 2;
				return;
			}

			// Example: DataSubtypeId 26 and nfsize 40 move the offset to 30 first, so ofs2 is 70
			// and reading resumes at offset 70.
			int ofs2 = DataSubtypeId + nfsize;

			// The index must be inside Predecessor's RestCMD count. Otherwise no DirtyFlagMap is
			// filled, and the block is only skipped.
			if (ReadPreference.DictionaryName >= 0 && ReadPreference.DictionaryName < Predecessor.RestCMD)
			{
				DirtyFlagMap fl = Predecessor[ReadPreference.DictionaryName];
				DropModel.MaskChanged(AutoFlush, ArrayIndex, ref DataSubtypeId, fl);
				// Extra entries exist only when MaskChanged stopped short of the block end.
				// Otherwise ReadLinks is skipped.
				if (DataSubtypeId < ofs2) ReadLinks(ArrayIndex, ref DataSubtypeId, fl);
			}

			DataSubtypeId = ofs2;
		}

		/// <summary>
		/// Skips 6 bytes, reads an entry count, then reads that many entries through HasAnyClaim,
		/// each of which moves TheInt1 past itself. A count of 0 reads nothing beyond the count.
		/// </summary>
		private static void ReadLinks(byte[] DownloadedPath, ref int TheInt1, DirtyFlagMap SizeLimit)
		{
			TheInt1 += 6;
			int count = FakeSkillLU.DestroyCore(DownloadedPath, TheInt1);
			TheInt1 += 2;

			for (int i = 0; i < count; i++)		
				HasAnyClaim(DownloadedPath, ref TheInt1, SizeLimit);
		}

		/// <summary>
		/// Each entry holds an id and a size, then a payload. The size includes those two 4 header
		/// bytes, so the last line places the offset just after the entry whatever the id was.
		/// Example: an entry at offset 100 with sz 12 is read at 100 and 102, then the offset moves
		/// from 104 to 112.
		/// </summary>
		private static void HasAnyClaim(byte[] IsConstant, ref int DependencyType, DirtyFlagMap TopFrames)
		{
			int id = FakeSkillLU.DestroyCore(IsConstant, DependencyType);
			DependencyType += 2;
			int sz = FakeSkillLU.DestroyCore(IsConstant, DependencyType);
			DependencyType += 2;

			// Unlisted ids are skipped through sz without changing SizeLimit. Ids 7 to 11 and ids
			// 13 to 14 are applied only when UsFill or RestParm exists. Ids 4 to 6 write to
			// RemotePath with no such check.
			switch (id)
			{
				case 4:
					TopFrames.RemotePath.FgColor = TExcelColor.VisitValue(IsConstant, DependencyType, DependencyType + 2, DependencyType + 4, DependencyType + 4);
					break;

				case 5:
					TopFrames.RemotePath.BgColor = TExcelColor.VisitValue(IsConstant, DependencyType, DependencyType + 2, DependencyType + 4, DependencyType + 4);
					break;

				case 6:
					TopFrames.RemotePath.Gradient = AuthModule.DefineProxy(IsConstant, DependencyType);
					break;

				case 7:
					if (TopFrames.UsFill != null) TopFrames.UsFill.Top.Color = TExcelColor.VisitValue(IsConstant, DependencyType, DependencyType + 2, DependencyType + 4, DependencyType + 4);
					break;

				case 8: 
					if (TopFrames.UsFill != null) TopFrames.UsFill.Bottom.Color = TExcelColor.VisitValue(IsConstant, DependencyType, DependencyType + 2, DependencyType + 4, DependencyType + 4);
					break;

				case 9:
					if (TopFrames.UsFill != null) TopFrames.UsFill.Left.Color = TExcelColor.VisitValue(IsConstant, DependencyType, DependencyType + 2, DependencyType + 4, DependencyType + 4);
					break;

				case 10:
					if (TopFrames.UsFill != null) TopFrames.UsFill.Right.Color = TExcelColor.VisitValue(IsConstant, DependencyType, DependencyType + 2, DependencyType + 4, DependencyType + 4);
					break;

				case 11:
					if (TopFrames.UsFill != null) TopFrames.UsFill.Diagonal.Color = TExcelColor.VisitValue(IsConstant, DependencyType, DependencyType + 2, DependencyType + 4, DependencyType + 4);
					break;

				case 13:
					if (TopFrames.RestParm != null) TopFrames.RestParm.Color = TExcelColor.VisitValue(IsConstant, DependencyType, DependencyType + 2, DependencyType + 4, DependencyType + 4);
					break;

				case 14:
					if (TopFrames.RestParm != null) TopFrames.RestParm.Scheme = (TFontScheme)FakeSkillLU.DestroyCore(IsConstant, DependencyType);
					break;

				case 15:
					int icons = FakeSkillLU.DestroyCore(IsConstant, DependencyType);
					// Values outside 0 to 250 are dropped, so the byte cast never wraps and Dialog
					// keeps its previous value.
					if (icons >= 0 && icons <= 250) TopFrames.OkButton.Dialog = (byte)icons;
					break;
			}

			DependencyType += sz - 4;
		}

		/// <summary>
		/// Sets SerializeJson.Adress from the EventModel byte. Some kinds also read extra fields
		/// from the area at RequestCount. Values not listed, including UserDocument and
		/// VisualLocation, return without changing SerializeJson, so the kind read from offset 20
		/// decides.
		/// </summary>
		public static void AddAlias(byte[] ILOffset, RestHelper SerializeJson, EventModel Sprites, int RequestCount)
		{
			switch (Sprites)
			{
				default: return;			       
				
                case EventModel.LogsDescr:
					SerializeJson.Adress = TConditionalFormatKind.ColorScale;
					return;

				case EventModel.Preserve:
					SerializeJson.Adress = TConditionalFormatKind.DataBar;
					return;

				case EventModel.WidthSpinner:
					SerializeJson.Adress = TConditionalFormatKind.IconSet;
					return;

				case EventModel.NoSuchClient:
					SerializeJson.Adress = TConditionalFormatKind.TopN;
					// This reverses EnterIdle's TopN encoding, where bit 0 set means PingTimes is
					// false. Example: byte 3 gives PingTimes false and MultiThread true, with
					// HttpTimeout read from the next position.
					SerializeJson.PingTimes = (ILOffset[RequestCount] & 1) == 0;
                    SerializeJson.MultiThread = (ILOffset[RequestCount] & 2) != 0;
					SerializeJson.HttpTimeout = FakeSkillLU.DestroyCore(ILOffset, RequestCount + 1);
					return;

				case EventModel.TheFacility:
					SerializeJson.Adress = TConditionalFormatKind.UniqueValues;
					// Kinds with no operands drop any Overridable and Timestamps values left from
					// earlier.
					HashAttribute(SerializeJson);
					return;

				case EventModel.CmdLineList:
					// Adress changes here only when AppendFormat recognises the Overridable
					// pattern. Otherwise it keeps the value set earlier.
					AppendFormat(ILOffset, SerializeJson, RequestCount);
					return;

				case EventModel.BlueChannel:
					SerializeJson.Adress = TConditionalFormatKind.ContainsBlanks;
					HashAttribute(SerializeJson);
					return;

				case EventModel.ArgListAccess:
					HashAttribute(SerializeJson);
					SerializeJson.Adress = TConditionalFormatKind.NotContainsBlanks;
					return;

				case EventModel.RTSpecialName:
					SerializeJson.Adress = TConditionalFormatKind.ContainsErrors;
					HashAttribute(SerializeJson);
					return;

				case EventModel.CursorZoomIn:
					SerializeJson.Adress = TConditionalFormatKind.NotContainsErrors;
					HashAttribute(SerializeJson);
					return;

				case EventModel.ColorOutHigh:
					SerializeJson.Adress = TConditionalFormatKind.TimePeriod;
					SerializeJson.StartArray = TTimePeriod.Today;
					HashAttribute(SerializeJson);
					return;

				case EventModel.WriteThrough:
					SerializeJson.Adress = TConditionalFormatKind.TimePeriod;
					SerializeJson.StartArray = TTimePeriod.Tomorrow;
					HashAttribute(SerializeJson);
					return;

				case EventModel.CreatorMap:
					SerializeJson.Adress = TConditionalFormatKind.TimePeriod;
					SerializeJson.StartArray = TTimePeriod.Yesterday;
					HashAttribute(SerializeJson);
					return;

				case EventModel.RedLevels:
					SerializeJson.Adress = TConditionalFormatKind.TimePeriod;
					SerializeJson.StartArray = TTimePeriod.Last7Days;
					HashAttribute(SerializeJson);
					return;

				case EventModel.IncludeRoot:
					SerializeJson.Adress = TConditionalFormatKind.TimePeriod;
					SerializeJson.StartArray = TTimePeriod.LastMonth;
					HashAttribute(SerializeJson);
					return;

				case EventModel.CharsLine:
					SerializeJson.Adress = TConditionalFormatKind.TimePeriod;
					SerializeJson.StartArray = TTimePeriod.NextMonth;
					HashAttribute(SerializeJson);
					return;

				case EventModel.QueryPath:
					SerializeJson.Adress = TConditionalFormatKind.TimePeriod;
					SerializeJson.StartArray = TTimePeriod.ThisWeek;
					HashAttribute(SerializeJson);
					return;

				case EventModel.EngineWrapper:
					SerializeJson.Adress = TConditionalFormatKind.TimePeriod;
					SerializeJson.StartArray = TTimePeriod.NextWeek;
					HashAttribute(SerializeJson);
					return;

				case EventModel.Composer:
					SerializeJson.Adress = TConditionalFormatKind.TimePeriod;
					SerializeJson.StartArray = TTimePeriod.LastWeek;
					HashAttribute(SerializeJson);
					return;

				case EventModel.NestedPublic:
					SerializeJson.Adress = TConditionalFormatKind.TimePeriod;
					SerializeJson.StartArray = TTimePeriod.ThisMonth;
					HashAttribute(SerializeJson);
					return;

				case EventModel.Google:
					SerializeJson.Adress = TConditionalFormatKind.AboveAverage;
					// The four AboveAverage values cover every combination of OriginalFile and
					// FManaged. CharRight maps each combination back to the same value.
					SerializeJson.OriginalFile = false;
					SerializeJson.FManaged = false;
                    SerializeJson.SignOutFunc = ReadEmail(ILOffset, RequestCount);
					return;
				        
				case EventModel.Aspect11:
					SerializeJson.Adress = TConditionalFormatKind.AboveAverage;
					SerializeJson.OriginalFile = false;
					SerializeJson.FManaged = true;
                    SerializeJson.SignOutFunc = ReadEmail(ILOffset, RequestCount);
					return;				
				        
				case EventModel.CurrentResult:
					// Unlike the other kinds without operands, this case leaves Overridable and
					// Timestamps in place.
					SerializeJson.Adress = TConditionalFormatKind.DuplicateValues;
					return;
				
				case EventModel.InNsSymbol:
					SerializeJson.Adress = TConditionalFormatKind.AboveAverage;
					SerializeJson.OriginalFile = true;
					SerializeJson.FManaged = false;
                    SerializeJson.SignOutFunc = ReadEmail(ILOffset, RequestCount);
					return;

				case EventModel.SasKeySetting:
					SerializeJson.Adress = TConditionalFormatKind.AboveAverage;
					SerializeJson.OriginalFile = true;
					SerializeJson.FManaged = true;
                    SerializeJson.SignOutFunc = ReadEmail(ILOffset, RequestCount);
					return;				

			}
		}

		private static int ReadEmail(byte[] ClientApp, int AuthorAge)
		{
			return FakeSkillLU.DestroyCore(ClientApp, AuthorAge);
		}

		private static void HashAttribute(RestHelper HasParams)
		{
			HasParams.Overridable = null;
			HasParams.Timestamps = null;
		}

		/// <summary>
		/// Uses the byte at IsAttribute, which EnterIdle writes as 0 to 3, to pick the expected
		/// token pattern in Overridable: its Int16Property count and the types returned by
		/// LongStringTest. On a match it sets Adress and shrinks Overridable to the single
		/// converted Cnested token. On any mismatch it returns false and leaves everything
		/// unchanged.
		/// </summary>
		private static bool AppendFormat(byte[] IsBound, RestHelper DuplicateLayer, int IsAttribute)
		{
			if (DuplicateLayer.Overridable == null) return false;

			switch (IsBound[IsAttribute])
			{
				case 0:
					if (DuplicateLayer.Overridable.Int16Property != 5) return false;
					if (DuplicateLayer.Overridable.LongStringTest(0).IncludeLinks != SortHelpers.Cnested) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(1) is FlexCel.Core.NulloResponse)) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(2) is StateReport)) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(3) is StringCoda)) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(4) is JumpType)) return false;
					DuplicateLayer.Adress = TConditionalFormatKind.ContainsText;
					// The right side is evaluated before the assignment, so the Cnested token
					// comes from the old Overridable.
					DuplicateLayer.Overridable = new BaseClass(new CheckIdWindow[] { DuplicateLayer.Overridable.LongStringTest(0).AppendVDir() });

					return true;

				case 1:
					if (DuplicateLayer.Overridable.Int16Property != 4) return false;
					if (DuplicateLayer.Overridable.LongStringTest(0).IncludeLinks != SortHelpers.Cnested) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(1) is FlexCel.Core.NulloResponse)) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(2) is StateReport)) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(3) is StringCoda)) return false;
					DuplicateLayer.Adress = TConditionalFormatKind.NotContainsText;
					DuplicateLayer.Overridable = new BaseClass(new CheckIdWindow[] { DuplicateLayer.Overridable.LongStringTest(0).AppendVDir() });

					return true;

				case 2:
					if (DuplicateLayer.Overridable.Int16Property != 6) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(0) is FlexCel.Core.NulloResponse)) return false;
					if (DuplicateLayer.Overridable.LongStringTest(1).IncludeLinks != SortHelpers.Cnested) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(2) is EraserTool)) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(3) is CommitsSample)) return false;
					if (DuplicateLayer.Overridable.LongStringTest(4).IncludeLinks != SortHelpers.Cnested) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(5) is TypeInference)) return false;
					DuplicateLayer.Adress = TConditionalFormatKind.BeginsWith;
					// In the 6-token patterns the Cnested token used is at index 1, not index 0.
					DuplicateLayer.Overridable = new BaseClass(new CheckIdWindow[] { DuplicateLayer.Overridable.LongStringTest(1).AppendVDir() });

					return true;

				case 3:
					if (DuplicateLayer.Overridable.Int16Property != 6) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(0) is FlexCel.Core.NulloResponse)) return false;
					if (DuplicateLayer.Overridable.LongStringTest(1).IncludeLinks != SortHelpers.Cnested) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(2) is EraserTool)) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(3) is Scopes)) return false;
					if (DuplicateLayer.Overridable.LongStringTest(4).IncludeLinks != SortHelpers.Cnested) return false;
					if (!(DuplicateLayer.Overridable.LongStringTest(5) is TypeInference)) return false;
					DuplicateLayer.Adress = TConditionalFormatKind.EndsWith;
					DuplicateLayer.Overridable = new BaseClass(new CheckIdWindow[] { DuplicateLayer.Overridable.LongStringTest(1).AppendVDir() });

					return true;

				default:
					return false;

			}
		}

        /// <summary>
        /// Returns the encoded array and, through ValueToCompare, its length. When PathAndQuery is
        /// set only the length is computed and null is returned. When RequestedUrl is set only an
        /// 18-byte header is built, and the format lookup is skipped.
        /// </summary>
        public static byte[] IncludeTypes(IFlexCelPalette CanTimeout, MenuButton IsInReplace, RestHelper TestMember, ServerUpgraded PrevTokenKind, bool PathAndQuery, bool RequestedUrl, int DigitsValue, int ExitKindToken, out int ValueToCompare)
		{
            ValueToCompare = 0;

			bool hasFont = false;
			bool hasBorder = false;
			bool hasFill = false;
			int fmtDataSz = 0;
			bool hasFmt = false;
			DirtyFlagMap fl = null;

			if (!RequestedUrl)
			{
				// If the index is out of range, fl stays null and all three flags stay false, so
				// no format block is written.
				if (TestMember.DictionaryName >= 0 && TestMember.DictionaryName < IsInReplace.RestCMD)
				{
					fl = IsInReplace[TestMember.DictionaryName];
					hasFont = fl.Analytics != null && !fl.Analytics.IsEmpty;
					hasBorder = fl.Win32IconFile != null && !fl.Win32IconFile.IsEmpty;
					hasFill = !fl.NestedPrivate.IsEmpty;
				}

				hasFmt = hasBorder || hasFont || hasFill;

				// Fixed sizes for font, border and fill are added first. AddMark then adds the
				// variable part, so fmtDataSz is the exact byte count that GetCookieName later
				// receives as ItemBox.
				if (hasFont) fmtDataSz += 118;
				if (hasBorder) fmtDataSz += 8;
				if (hasFill) fmtDataSz += 4;
				if (hasFmt) fmtDataSz = AddMark(fl, fmtDataSz);

				// 8 bytes hold offsets 18 to 25, and 17 bytes hold the marker plus its 16-byte
				// area. Example: with no format the total is 8 + 17 + 18 = 43, and the marker sits
				// at offset 26.
				ValueToCompare += fmtDataSz + 8 + 17;
			}

            ValueToCompare += 18;
			if (PathAndQuery) return null;

            byte[] data = new byte[ValueToCompare];

            // ClearForUpdate starts reading at offset 20, so this header is read only through the
            // inherited properties at offsets 12, 16 and 18.
            FakeSkillLU.SetMaxDistance(data, 0, 2171);
			FakeSkillLU.SetMaxDistance(data, 2, 1);

			PrevTokenKind.CreateTwo(true, data, 4);
            
            if (RequestedUrl) data[12] = 1;
            else data[12] = 0;
            
            FakeSkillLU.SetMaxDistance(data, 16, DigitsValue);

            if (RequestedUrl) return data;

            int ofs = 18;

            FakeSkillLU.SetMaxDistance(data, ofs, ExitKindToken);
            ofs += 2;

            // Other kinds leave byte 20 at zero from array creation, and ClearForUpdate casts
            // whatever is there to TConditionType.
            if (TestMember.Adress == TConditionalFormatKind.CellIs)
                data[ofs] = (byte)TestMember.MonitorExit;
            ofs += 1;

            EventModel fmt = CharRight(TestMember);
            data[ofs] = (byte)fmt;
            ofs += 1;

            FakeSkillLU.SetMaxDistance(data, ofs, TestMember.BehaviorGraph);
			ofs += 2;

            // Bit 1 is always set. Bit 2 is set only when AuthSvc is true and TestTimeZone() is
            // false, so for example AuthSvc true with TestTimeZone false writes 3.
            byte dxfFlags = TestMember.AuthSvc && !TestMember.TestTimeZone() ? (byte)2 : (byte)0;
			data[ofs] = (byte)(1 | dxfFlags);
			ofs += 1;

			if (hasFmt) data[ofs] = 1; else data[ofs] = 0;
			ofs += 1;

			// GetCookieName returns the offset after the block it writes. The 0x10 marker follows
			// that offset, where ClearForUpdate looks for it after EndUpdate.
			if (hasFmt)
				ofs = GetCookieName(CanTimeout, fl, false, hasFont, hasBorder, hasFill, fmtDataSz, data, ofs);

			data[ofs] = 0x10; ofs += 1;
			EnterIdle(TestMember, fmt, data, ofs);
			// The area after the marker is 16 bytes wide. EnterIdle fills only the bytes its kind
			// needs, and the rest stay zero.
			ofs += 16;

			return data;
		}

		/// <summary>
		/// Adds the variable format size to SortDirection. The length comes from VisitText in
		/// size-only mode, where a null buffer means nothing is written. With no extension data and
		/// no fixed size, the result is the 6-byte empty form. Example: 118 for a font plus a
		/// length of 20 gives 118 + 10 + 20 = 148.
		/// </summary>
		public static int AddMark(DirtyFlagMap ReverseOrder, int SortDirection)
		{
			int len = 0;
			if (ReverseOrder != null) len = VisitText(null, 0, ReverseOrder);

			if (len == 0 && SortDirection == 0) SortDirection = 6;
			else SortDirection += (10 + len);

			return SortDirection;
        }

        public static int GetCookieName(IFlexCelPalette MinifyOutput, DirtyFlagMap IsRetargetable, bool Truncated, bool InlineElement, bool DivisibleBy, bool DownloadPath, int ItemBox, byte[] Myself, int DeviceInfo)
		{
			// Six or fewer bytes means an empty block: the 6 zero bytes from array creation stand
			// for it, and EndUpdate reads it as size 0.
			if (ItemBox <= 6) return DeviceInfo + 6;

			// Stores the size minus its own 4 bytes, the value EndUpdate reads back as nfsize.
			FakeSkillLU.IdentityTest2(Myself, DeviceInfo, ItemBox - 4);
			DeviceInfo += 4;
            DeviceInfo = DropModel.ToRgbColor(MinifyOutput, IsRetargetable, Truncated, InlineElement, DivisibleBy, DownloadPath, Myself, DeviceInfo);
			DeviceInfo += VisitText(Myself, DeviceInfo, IsRetargetable); 

			return DeviceInfo;
		}

        /// <summary>
        /// Runs in two modes. With a null FakeContainer it only measures, returning the length from
        /// GetParser minus 12, or 0. Otherwise it serialises into a DateTimeUtils stream and copies
        /// the bytes to Assistant + 2. It returns CountChanged + 2, or 0 when nothing was produced,
        /// so callers add the result straight to their offset.
        /// </summary>
        public static int VisitText(byte[] FakeContainer, int Assistant, DirtyFlagMap IsNLogPresent)
		{
			bool italic = IsNLogPresent.Analytics != null && IsNLogPresent.Analytics.Color;
			bool bold = IsNLogPresent.Analytics != null && IsNLogPresent.Analytics.Scheme;
			TExcelColor fgCol = IsNLogPresent.RestParm == null ? TExcelColor.Automatic : IsNLogPresent.RestParm.Color;
			TFontScheme scheme = IsNLogPresent.RestParm == null ? TFontScheme.None : IsNLogPresent.RestParm.Scheme;
			
			if (FakeContainer == null)
            {
				int linestyle;
                int len = TwoSettings.GetParser(IsNLogPresent.RemotePath, IsNLogPresent.UsFill, fgCol, scheme, IsNLogPresent.OkButton.Dialog, IsNLogPresent.NestedPrivate, IsNLogPresent.Win32IconFile, italic, bold, IsNLogPresent.ServiceEvents.ZoomFactor, out linestyle);
                if (len == 0) return 0;
				return len - 12;
            }

            using (DateTimeUtils bw = new DateTimeUtils())
            {
                // The unnamed numeric arguments 0xffff and false are passed through unchanged.
                TwoSettings.AmIHealthyFork(0xffff, bw, IsNLogPresent.RemotePath, IsNLogPresent.UsFill, fgCol, scheme, IsNLogPresent.OkButton.Dialog, false, IsNLogPresent.NestedPrivate, IsNLogPresent.Win32IconFile, italic, bold, IsNLogPresent.ServiceEvents.ZoomFactor);
                if (bw.CountChanged == 0) return 0;
                bw.GetAccessor(FakeContainer, Assistant + 2);
                return (int)bw.CountChanged + 2;
            }
		}

		/// <summary>
		/// Fills the kind area at UrlData. It relies on the area still being zero, because TopN
		/// only sets bits with |= and kinds without operands write nothing.
		/// </summary>
		public static void EnterIdle(RestHelper Values2, EventModel CommandMode, byte[] PrivateSetter, int UrlData)
		{
			switch (Values2.Adress)
			{
				case TConditionalFormatKind.TopN:
					if (!Values2.PingTimes) PrivateSetter[UrlData] |= 1;
					if (Values2.MultiThread) PrivateSetter[UrlData] |= 2;
					FakeSkillLU.SetMaxDistance(PrivateSetter, UrlData + 1, Values2.HttpTimeout);
					return;

				case TConditionalFormatKind.UniqueValues:
				case TConditionalFormatKind.DuplicateValues:
				case TConditionalFormatKind.ContainsBlanks:
				case TConditionalFormatKind.NotContainsBlanks:
				case TConditionalFormatKind.ContainsErrors:
				case TConditionalFormatKind.NotContainsErrors:
					return;

				case TConditionalFormatKind.ContainsText:
					// CommandMode is CmdLineList only when CharRight found a single Cnested token.
					// The 0 to 3 codes written in these cases are what AppendFormat uses to choose
					// its pattern.
					if (CommandMode == EventModel.CmdLineList) PrivateSetter[UrlData] = 0;
					return;

				case TConditionalFormatKind.NotContainsText:
					if (CommandMode == EventModel.CmdLineList) PrivateSetter[UrlData] = 1;
					return;

				case TConditionalFormatKind.BeginsWith:
					if (CommandMode == EventModel.CmdLineList) PrivateSetter[UrlData] = 2;
					return;

				case TConditionalFormatKind.EndsWith:
					if (CommandMode == EventModel.CmdLineList) PrivateSetter[UrlData] = 3;
					return;

				case TConditionalFormatKind.TimePeriod:
					BuildSpec(Values2, PrivateSetter, UrlData);
					return;

				case TConditionalFormatKind.AboveAverage:
					FakeSkillLU.SetMaxDistance(PrivateSetter, UrlData, Values2.SignOutFunc);
                    return;

				default:
					return;

			}
		}

		/// <summary>
		/// Writes one code byte per period. A value not listed writes nothing, so the byte stays 0.
		/// </summary>
		private static void BuildSpec(RestHelper NewReference, byte[] InputProperty, int RankCode)
		{
			switch (NewReference.StartArray)
			{
				case TTimePeriod.Today: InputProperty[RankCode] = 0; return;
				case TTimePeriod.Yesterday: InputProperty[RankCode] = 1; return;
				case TTimePeriod.Tomorrow: InputProperty[RankCode] = 6; return;
				case TTimePeriod.Last7Days: InputProperty[RankCode] = 2; return;
				case TTimePeriod.ThisMonth: InputProperty[RankCode] = 9; return;
				case TTimePeriod.LastMonth: InputProperty[RankCode] = 5; return;
				case TTimePeriod.NextMonth: InputProperty[RankCode] = 8; return;
				case TTimePeriod.ThisWeek: InputProperty[RankCode] = 3; return;
				case TTimePeriod.LastWeek: InputProperty[RankCode] = 4; return;
				case TTimePeriod.NextWeek: InputProperty[RankCode] = 7; return;
			} 
		}

		/// <summary>
		/// Picks the EventModel byte written at offset 21. The four text kinds get CmdLineList only
		/// when Overridable has exactly one token and that token is Cnested, and they fall back to
		/// VisualLocation otherwise. Unknown kinds get UserDocument, the same value as CellIs.
		/// </summary>
		public static EventModel CharRight(RestHelper AppliesTo)
		{
            switch (AppliesTo.Adress)
            {
                case TConditionalFormatKind.Expression: return EventModel.VisualLocation;
                case TConditionalFormatKind.CellIs: return EventModel.UserDocument;
                case TConditionalFormatKind.ColorScale: return EventModel.LogsDescr;
                case TConditionalFormatKind.DataBar: return EventModel.Preserve;
                case TConditionalFormatKind.IconSet: return EventModel.WidthSpinner;
                case TConditionalFormatKind.TopN: return EventModel.NoSuchClient;
                case TConditionalFormatKind.UniqueValues: return EventModel.TheFacility;
                case TConditionalFormatKind.DuplicateValues: return EventModel.CurrentResult;
                case TConditionalFormatKind.ContainsText: return AppliesTo.Overridable.Int16Property == 1 && AppliesTo.Overridable.LongStringTest(0).IncludeLinks == SortHelpers.Cnested ? EventModel.CmdLineList : EventModel.VisualLocation;
                case TConditionalFormatKind.NotContainsText: return AppliesTo.Overridable.Int16Property == 1 && AppliesTo.Overridable.LongStringTest(0).IncludeLinks == SortHelpers.Cnested ? EventModel.CmdLineList : EventModel.VisualLocation;
                case TConditionalFormatKind.BeginsWith: return AppliesTo.Overridable.Int16Property == 1 && AppliesTo.Overridable.LongStringTest(0).IncludeLinks == SortHelpers.Cnested ? EventModel.CmdLineList : EventModel.VisualLocation;
                case TConditionalFormatKind.EndsWith: return AppliesTo.Overridable.Int16Property == 1 && AppliesTo.Overridable.LongStringTest(0).IncludeLinks == SortHelpers.Cnested ? EventModel.CmdLineList : EventModel.VisualLocation;
                case TConditionalFormatKind.ContainsBlanks: return EventModel.BlueChannel;
                case TConditionalFormatKind.NotContainsBlanks: return EventModel.ArgListAccess;
                case TConditionalFormatKind.ContainsErrors: return EventModel.RTSpecialName;
                case TConditionalFormatKind.NotContainsErrors: return EventModel.CursorZoomIn;
                case TConditionalFormatKind.TimePeriod: return GetDestPath(AppliesTo.StartArray);
                case TConditionalFormatKind.AboveAverage:
					if (AppliesTo.FManaged)
					{
						if (AppliesTo.OriginalFile) return EventModel.SasKeySetting;
						else return EventModel.Aspect11;
					}
					else
					{
						if (AppliesTo.OriginalFile) return EventModel.InNsSymbol;
						else return EventModel.Google;
					}
				default:
                    return EventModel.UserDocument;
            }
		}

        /// <summary>
        /// This is the reverse of the time period cases in AddAlias, so each period written comes
        /// back unchanged. An unknown period is written as ColorOutHigh and reads back as Today.
        /// </summary>
        private static EventModel GetDestPath(TTimePeriod ValueDouble)
        {
            switch (ValueDouble)
            {
                case TTimePeriod.Today: return EventModel.ColorOutHigh;
                case TTimePeriod.Yesterday: return EventModel.CreatorMap;		
                case TTimePeriod.Tomorrow: return EventModel.WriteThrough;		
                case TTimePeriod.Last7Days: return EventModel.RedLevels;		
                case TTimePeriod.ThisMonth: return EventModel.NestedPublic;		
                case TTimePeriod.LastMonth: return EventModel.IncludeRoot;	
                case TTimePeriod.NextMonth: return EventModel.CharsLine;		
                case TTimePeriod.ThisWeek: return EventModel.QueryPath;		
                case TTimePeriod.LastWeek: return EventModel.Composer;		
                case TTimePeriod.NextWeek: return EventModel.EngineWrapper;
                default: return EventModel.ColorOutHigh;
            }
        }

    }
}
