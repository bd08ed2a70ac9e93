/*
 * Parses a packed byte block into an ordered list of typed subrecords, each a 2-byte kind and a
 * 2-byte length followed by data, and writes that list back in the same order. HistogramRgb owns
 * the list and a kind-to-index dictionary; most of its getters and setters find one subrecord by
 * kind and read or change a bit field inside it. CFlagSym is the subrecord that wraps a formula
 * with optional header and trailer bytes, and its size must match what it writes. BaseSource and
 * MethodSig are small Scanbeam values with their own equality and copy.
 */
namespace FlexCel.XlsAdapter {
	/// <summary>
	/// Subrecord made of a kind, a formula (RecordType) and optional header bytes (DeleteLine) and
	/// trailer bytes (Decimal128) written around the formula.
	/// </summary>
	internal class CFlagSym : CtorMapper {
		protected TheVarExpr NewNode;
		protected MemberKind RecordType;
		protected byte[] DeleteLine;
		protected byte[] Decimal128;

		public CFlagSym(TheVarExpr ReadPreference, MemberKind ContentVisible, byte[] ThirdOne, byte[] TopIntentScore) {
			NewNode = ReadPreference;
			DeleteLine = ThirdOne;
			Decimal128 = TopIntentScore;
			RecordType = ContentVisible;
		}

		internal FlexCel.Core.BsonTypeMapper OfficeLocation {
			get {
				return RecordType.WarningsCount;
			}
		}

		/// <summary>
		/// Output order is the kind as a 16-bit value, then the header, then the formula, then the
		/// trailer; EnforceType must count exactly these bytes. AssertField runs before the header
		/// is written so its patch to the header is included.
		/// </summary>
		internal override void IsOddWorks(MongoUtils TokenNotFound, CV_PMFR32_NVMA CountryRegion, int MaxMessageSize) {
			TokenNotFound.Extract((ushort)(int)NewNode);
			AssertField(MaxMessageSize);
			if (DeleteLine != null) {
				TokenNotFound.HasCondition(DeleteLine, DeleteLine.Length);
			}
			RecordType.GetChunkBytes(TokenNotFound, CountryRegion);
			if (Decimal128 != null) {
				TokenNotFound.HasCondition(Decimal128, Decimal128.Length);
			}
		}

		internal override int EnforceType() {
			// A null header or trailer counts as zero bytes and is skipped when writing.
			int headerLength = DeleteLine == null ? 0 : DeleteLine.Length;
			int footerLength = Decimal128 == null ? 0 : Decimal128.Length;
			// The 2 covers the kind value written by Extract in IsOddWorks.
			return 2 + headerLength + footerLength + RecordType.PushFront();
		}

		internal override CtorMapper ExtractHeaders() {
			// Builds a separate record of the same kind from RecordType.Inherits() and the two
			// arrays passed through CtorMapper.Successful.
			return new CFlagSym(NewNode, RecordType.Inherits(), CtorMapper.Successful(DeleteLine), CtorMapper.Successful(Decimal128));
		}

		public override TheVarExpr ADouble {
			get {
				return NewNode;
			}
		}

		internal override bool ProcessRecord() {
			return NoRetry.IsDigit2(OfficeLocation, false);
		}

		/// <summary>
		/// Only a ContextName record with a trailer can report true: bit 0 of trailer byte 4 must
		/// be set and byte 5 must equal 3. With the trailer from LoadComments (byte 4 is 8, byte 5
		/// is 0) bit 0 is clear, so the result is false.
		/// </summary>
		internal bool ReadOffset() {
			if (NewNode != TheVarExpr.ContextName) {
				return false;
			}
			if (Decimal128 == null) {
				return false;
			}
			int offset = 4;
			bool flagSet = (Decimal128[offset] & 1) != 0;
			int value = Decimal128[offset + 1];
			return flagSet && value == 3;
		}

		/// <summary>
		/// Same test as ReadOffset except byte 5 only has to be nonzero, so every trailer that
		/// passes ReadOffset also passes here.
		/// </summary>
		internal bool DequeueBatch() {
			if (NewNode != TheVarExpr.ContextName) {
				return false;
			}
			if (Decimal128 == null) {
				return false;
			}
			int offset = 4;
			bool flagSet = (Decimal128[offset] & 1) != 0;
			int value = Decimal128[offset + 1];
			return flagSet && value != 0;
		}

		internal override void UnclosedString(int MethodCount, int NumberOfFiles, CoreTick ImageId) {
			NoRetry.Setting(OfficeLocation, new FlexCel.Core.TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, MethodCount, NumberOfFiles, ImageId, true, null);
		}

		internal override void TestFalse(FlexCel.Core.TXlsCellRange HasFields, int FolderSize, int WhenEmpty, CoreTick Unlucky) {
			NoRetry.Setting(OfficeLocation, HasFields, -1, -1, FolderSize, WhenEmpty, 0, 0, Unlucky, true, null);
		}

		internal override void CreateResult(FlexCel.Core.TXlsCellRange Variadic, int SQLite, int EventHubName, CoreTick ByStreams) {
			NoRetry.ReadVariables(OfficeLocation, Variadic, -1, -1, SQLite, EventHubName, ByStreams, null);
		}

		internal override void ConfigureHttp(string HomePath, string Association) {
			OfficeLocation.SetDropDups(HomePath, Association);
		}

		internal override void ToCapiKeyBlob(CoreTick SensorReading) {
			NoRetry.CountedWrap(OfficeLocation, SensorReading);
		}

		internal override void TestFindNulls(SwitchElement ExtraElements) {
			NoRetry.ResetLastError(OfficeLocation, ExtraElements);
		}

		internal int IntToBool(int IfMatchETag) {
			return FlexCel.Core.Preferences.CreateField(Decimal128, IfMatchETag);
		}

		internal void AppendChange(int MsDateLocal, int SpaRoom4) {
			FlexCel.Core.Preferences.InsertAt(Decimal128, MsDateLocal, SpaRoom4);
		}

		/// <summary>
		/// Sets or clears the bits of DepartureTime in the trailer field at ReportedError. Example:
		/// field 8, mask 8, InvalidXri false gives 8 &amp; ~8 = 0; with InvalidXri true the field
		/// stays 8.
		/// </summary>
		internal void GetRepository(int ReportedError, int DepartureTime, bool InvalidXri) {
			if (InvalidXri) {
				FlexCel.Core.Preferences.InsertAt(Decimal128, ReportedError, FlexCel.Core.Preferences.CreateField(Decimal128, ReportedError) | DepartureTime);
				return;
			}
			FlexCel.Core.Preferences.InsertAt(Decimal128, ReportedError, FlexCel.Core.Preferences.CreateField(Decimal128, ReportedError) & ~DepartureTime);
		}

		/// <summary>
		/// Returns null whenever the formula's IsMultiline is 0; only otherwise does RecordType
		/// resolve the address.
		/// </summary>
		internal virtual FlexCel.Core.TCellAddress Conditions(FlexCel.Core.ExcelFile KeepRule) {
			if (OfficeLocation.IsMultiline == 0) {
				return null;
			}
			return RecordType.CleanFiles(KeepRule);
		}

		internal virtual FlexCel.Core.TCellAddressRange GetConventions(FlexCel.Core.ExcelFile ParseUseMaster) {
			if (OfficeLocation.IsMultiline == 0) {
				return null;
			}
			return RecordType.FileModified(ParseUseMaster);
		}

		internal void WhenLoop(FlexCel.Core.BsonTypeMapper LogOnToolTip) {
			RecordType.ArrayOrder(LogOnToolTip);
		}

		/// <summary>
		/// For a ContextName record, the first field of the header is rewritten on every write as
		/// 8220 minus OneTimeMode, where OneTimeMode is the number of bytes written before this
		/// record in the body. Example: after 30 bytes the field becomes 8190.
		/// </summary>
		protected virtual void AssertField(int OneTimeMode) {
			if (NewNode == TheVarExpr.ContextName) {
				FlexCel.Core.Preferences.InsertAt(DeleteLine, 0, 8220 - OneTimeMode);
			}
		}

		/// <summary>
		/// True when there is no header and no trailer; ArrayListTest removes such a record instead
		/// of emptying its formula.
		/// </summary>
		internal bool SelectProcess() {
			return Decimal128 == null && DeleteLine == null;
		}

		internal void GetClassID() {
			FlexCel.Core.BsonTypeMapper emptyFormula = new FlexCel.Core.BsonTypeMapper(FlexCel.Core.BusyLock.ExecuteQuery<FlexCel.Core.StatusCode>());
			WhenLoop(emptyFormula);
		}
	}

	/// <summary>
	/// Holds the subrecords in SenderName, kept sorted by the rank table FnDo19, and maps each kind
	/// to its list index in DelegateTypes. Every insertion or removal must refresh that index,
	/// because later records shift position.
	/// </summary>
	internal class HistogramRgb : LogOnModel {
		private System.Collections.Generic.List<CtorMapper> SenderName;

		private System.Collections.Generic.Dictionary<TheVarExpr, int> DelegateTypes;

		internal AuthModule InlineNone;

		/// <summary>
		/// Walks LightColor one subrecord at a time: kind at position, length at position + 2, data
		/// after that, and the next subrecord at position + length + 4.
		/// </summary>
		internal HistogramRgb(int CanRemove, byte[] LightColor, AnnotationList DBUserName, FlexCel.Core.OperationType AcceptChanges, AuthModule LeftMargins) : this() {
			InlineNone = LeftMargins;
			{int position = 0;
			TheVarExpr kind;
			int length;
			for (; position < LightColor.Length; position += length + 4) {
				kind = (TheVarExpr)FlexCel.Core.Preferences.CreateField(LightColor, position);
				// A zero kind ends parsing; all remaining bytes are kept as one raw record so they
				// are written back unchanged.
				if ((int)kind == 0) {
					ParseTwoGate(new TypeSpecTable(LightColor, position, LightColor.Length - position));
					return;
				}
				length = FlexCel.Core.Preferences.CreateField(LightColor, position + 2);
				switch (kind) {
					case TheVarExpr.EmailLabel:
					case TheVarExpr.ClusterSizeCmd:
					case TheVarExpr.LineBase:
						// For these three kinds the formula reader starts at the length field, and
						// the loop still advances by length + 4 whatever the reader consumed.
						int formulaPos = position + 2;
						ParseTwoGate(new CFlagSym(kind, new MemberKind(LightColor, ref formulaPos, DBUserName, AcceptChanges), null, null));
						continue;
					case TheVarExpr.CloudOwnerSync:
						// CheckMinSizes reads the flags of an AvgSentiment record, so that record
						// only affects this step if it was parsed earlier in the array.
						int picturePos = position + 4;
						MemberKind pictureFormula = new MemberKind(LightColor, ref picturePos, DBUserName, AcceptChanges);
						bool hasExtraFormulas;
						byte[] extraData = CheckMinSizes(pictureFormula, LightColor, ref picturePos, out hasExtraFormulas);
						MemberKind firstExtra = null;
						MemberKind secondExtra = null;
						if (hasExtraFormulas) {
							firstExtra = new MemberKind(LightColor, ref picturePos, DBUserName, AcceptChanges);
							secondExtra = new MemberKind(LightColor, ref picturePos, DBUserName, AcceptChanges);
						}
						ParseTwoGate(new HealthDTO(kind, pictureFormula, firstExtra, secondExtra, new byte[]{LightColor[position + 2], LightColor[position + 3]}, extraData, null));
						continue;
					// DayData reads the ForceNewLine record, so that record must already be in the
					// list. GridMouseEnter takes every byte left in the array.
					case TheVarExpr.ContextName:
						int listPos = position + 4;
						MemberKind listFormula = new MemberKind(LightColor, ref listPos, DBUserName, AcceptChanges);
						ParseTwoGate(new FakeChrome(listFormula, new byte[]{LightColor[position + 2], LightColor[position + 3]}, GridMouseEnter(LightColor, ref listPos, DayData == FlexCel.Core.TObjectType.ComboBox), null));
						// position becomes the array length and length -4 cancels the +4 step, so
						// the loop ends right after this record.
						position = listPos;
						length = -4;
						continue;
					case TheVarExpr.ForceNewLine:
						// Data bytes from offset 6 to the end of this subrecord are set to zero in
						// LightColor itself before the raw record is built from it.
						for (int i = 6; i < length; i++) {
							LightColor[position + 4 + i] = 0;
						}
						ParseTwoGate(new TypeSpecTable(LightColor, position, length + 4));
						continue;
				}
				// Every kind without a case is stored raw, header included.
				ParseTwoGate(new TypeSpecTable(LightColor, position, length + 4));
			}}
		}

		/// <summary>
		/// Copies everything from Bodychassis to the end of the array and moves Bodychassis to the
		/// array length. The flag argument takes no part in the result.
		/// </summary>
		private byte[] GridMouseEnter(byte[] InQueryString, ref int Bodychassis, bool BoundType) {
			int totalLength = InQueryString.Length;
			byte[] result = new byte[totalLength - Bodychassis];
			System.Array.Copy(InQueryString, Bodychassis, result, 0, result.Length);
			Bodychassis = totalLength;
			return result;
		}

		/// <summary>
		/// Works out how many bytes follow the picture formula, copies them and advances
		/// PrivateData past them. Example: ReadSymbol true and flags 48 give 4, then 8, then a
		/// length L read at PrivateData + 8; with L = 10 the size is 8 + 4 + 10 = 22 and
		/// OuterSelector becomes true.
		/// </summary>
		private byte[] CheckMinSizes(MemberKind CanSplit, byte[] ZOrder, ref int PrivateData, out bool OuterSelector) {
			OuterSelector = false;
			int size = 0;
			if (CanSplit.ReadSymbol()) {
				size += 4;
			}
			// Without an AvgSentiment record only the ReadSymbol bytes are counted and
			// OuterSelector stays false.
			TypeSpecTable flagsRecord = AddProperties(TheVarExpr.AvgSentiment);
			byte[] result;
			if (flagsRecord != null) {
				int flags = flagsRecord.RemoveFolding(4);
				if ((flags & 32) != 0) {
					size += 4;
				}
				if ((flags & 16) != 0) {
					OuterSelector = true;
					long extraLength = FlexCel.Core.Preferences.GetUsingList(ZOrder, PrivateData + size);
					size += 4 + (int)extraLength;
				}
			}
			result = new byte[size];
			System.Array.Copy(ZOrder, PrivateData, result, 0, size);
			PrivateData = PrivateData + size;
			return result;
		}

		public HistogramRgb() {
			SenderName = new System.Collections.Generic.List<CtorMapper>();
			DelegateTypes = new System.Collections.Generic.Dictionary<TheVarExpr, int>();
		}

		/// <summary>
		/// The ForceNewLine record, or null when there is none; OutStream, ExtentCount and DayData
		/// read it without a null check, so they need that record.
		/// </summary>
		private TypeSpecTable AstNodes {
			get {
				int index;
				if (!DelegateTypes.TryGetValue(TheVarExpr.ForceNewLine, out index)) {
					return null;
				}
				return (TypeSpecTable)(object)SenderName[index];
			}
		}

		/// <summary>
		/// Single lookup used by the typed finders below; an absent kind gives null, and the "as"
		/// casts also give null when the stored record has another type.
		/// </summary>
		internal CtorMapper CreateAsync(TheVarExpr StreetName) {
			int index;
			if (!DelegateTypes.TryGetValue(StreetName, out index)) {
				return null;
			}
			return SenderName[index];
		}

		internal TypeSpecTable AddProperties(TheVarExpr SpaceAsPlus) {
			return CreateAsync(SpaceAsPlus) as TypeSpecTable;
		}

		internal CFlagSym ExampleWith(TheVarExpr FullNames) {
			return CreateAsync(FullNames) as CFlagSym;
		}

		internal HealthDTO LoadWordList() {
			return CreateAsync(TheVarExpr.CloudOwnerSync) as HealthDTO;
		}

		/// <summary>
		/// Writes a header with id 93 and the body size from LengthWorks, then each record. Each
		/// record gets the count of bytes written since the body began, which CFlagSym uses to
		/// patch its header.
		/// </summary>
		internal override void ScrollDown(MongoUtils IsNestedPublic, CV_PMFR32_NVMA Values1, int Int16Property) {
			IsNestedPublic.Diamond(93, (ushort)LengthWorks());
			long startPosition = IsNestedPublic.MemberContext;
			foreach (CtorMapper record in SenderName) {
				record.IsOddWorks(IsNestedPublic, Values1, (int)(IsNestedPublic.MemberContext - startPosition));
			}
		}

		/// <summary>
		/// The 4 adds the record header written by Diamond in ScrollDown.
		/// </summary>
		internal override int ChannelGetter() {
			return LengthWorks() + 4;
		}

		internal override int LengthWorks() {
			int total = 0;
			foreach (CtorMapper record in SenderName) {
				total += record.EnforceType();
			}
			return total;
		}

		/// <summary>
		/// False when there is no ContextName record; otherwise that record is cast to CFlagSym and
		/// its ReadOffset result is returned.
		/// </summary>
		internal bool Returns() {
			int index;
			if (!DelegateTypes.TryGetValue(TheVarExpr.ContextName, out index)) {
				return false;
			}
			return ((CFlagSym)(object)SenderName[index]).ReadOffset();
		}

		internal bool ShouldFlatten() {
			int index;
			if (!DelegateTypes.TryGetValue(TheVarExpr.ContextName, out index)) {
				return false;
			}
			return ((CFlagSym)(object)SenderName[index]).DequeueBatch();
		}

		public int OutStream {
			get {
				return FlexCel.Core.Preferences.CreateField(AstNodes.PropertyPtr, 6);
			}
			set {
				FlexCel.Core.Preferences.InsertAt(AstNodes.PropertyPtr, 6, value);
			}
		}

		public int ExtentCount {
			get {
				return FlexCel.Core.Preferences.CreateField(AstNodes.PropertyPtr, 8);
			}
			set {
				FlexCel.Core.Preferences.InsertAt(AstNodes.PropertyPtr, 8, value);
			}
		}

		/// <summary>
		/// Read from offset 4 of the ForceNewLine data; the constructor uses it to tell whether the
		/// list data belongs to a combo box.
		/// </summary>
		public FlexCel.Core.TObjectType DayData {
			get {
				return (FlexCel.Core.TObjectType)FlexCel.Core.Preferences.CreateField(AstNodes.PropertyPtr, 4);
			}
		}

		public bool HasPath {
			get {
				return DelegateTypes.ContainsKey(TheVarExpr.CloudOwnerSync);
			}
		}

		/// <summary>
		/// BodyHandler, SupportsMeta and VerticalRuler are bits 2, 512 and 8 of the field at offset
		/// 4 of the AvgSentiment record.
		/// </summary>
		public bool BodyHandler {
			get {
				return SetParameters(2);
			}
			set {
				ProcessOne(2, value);
			}
		}

		public bool SupportsMeta {
			get {
				return SetParameters(512);
			}
			set {
				ProcessOne(512, value);
			}
		}

		public bool VerticalRuler {
			get {
				return SetParameters(8);
			}
			set {
				ProcessOne(8, value);
			}
		}

		/// <summary>
		/// Does nothing when there is no AvgSentiment record, so the flag setters then have no
		/// effect.
		/// </summary>
		private void ProcessOne(int IndexBounds, bool IsSerializable) {
			int index;
			if (!DelegateTypes.TryGetValue(TheVarExpr.AvgSentiment, out index)) {
				return;
			}
			((TypeSpecTable)(object)SenderName[index]).NoArgMethod(4, IndexBounds, IsSerializable);
		}

		/// <summary>
		/// Returns true if any bit in the mask is set, and false when the AvgSentiment record is
		/// missing.
		/// </summary>
		private bool SetParameters(int JumpOrigins) {
			int index;
			if (!DelegateTypes.TryGetValue(TheVarExpr.AvgSentiment, out index)) {
				return false;
			}
			return (((TypeSpecTable)(object)SenderName[index]).RemoveFolding(4) & JumpOrigins) != 0;
		}

		public bool Counter5 {
			get {
				if (!HasPath) {
					return false;
				}
				return SetParameters(16);
			}
		}

		/// <summary>
		/// True only with a picture record, an AvgSentiment record and bit 16 clear, and only when
		/// CanceledText is false.
		/// </summary>
		public bool JobName {
			get {
				if (!HasPath) {
					return false;
				}
				if (CanceledText) {
					return false;
				}
				int index;
				if (!DelegateTypes.TryGetValue(TheVarExpr.AvgSentiment, out index)) {
					return false;
				}
				return (((TypeSpecTable)(object)SenderName[index]).RemoveFolding(4) & 16) == 0;
			}
		}

		/// <summary>
		/// Without a picture record this reports true; its setter still writes bit 1 when the
		/// AvgSentiment record exists.
		/// </summary>
		public bool NotIncluded {
			get {
				if (!HasPath) {
					return true;
				}
				return SetParameters(1);
			}
			set {
				ProcessOne(1, value);
			}
		}

		internal override int CuisinesGerman {
			get {
				return 93;
			}
		}

		/// <summary>
		/// Copies each record through ExtractHeaders and rebuilds the index in the same order, so
		/// the copy keeps the original's positions.
		/// </summary>
		protected override LogOnModel BuildList(CoreTick IsConstrained) {
			HistogramRgb result = new HistogramRgb();
			result.SenderName = new System.Collections.Generic.List<CtorMapper>();
			result.DelegateTypes = new System.Collections.Generic.Dictionary<TheVarExpr, int>();
			foreach (CtorMapper record in SenderName) {
				result.DelegateTypes[record.ADouble] = result.SenderName.Count;
				result.SenderName.Add(record.ExtractHeaders());
			}
			return result;
		}

		/// <summary>
		/// True as soon as one record's ProcessRecord returns true; records after it are not asked.
		/// </summary>
		internal bool ReadLocals() {
			for (int i = 0; i < SenderName.Count; i++) {
				if (SenderName[i].ProcessRecord()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// This method and the five after it pass the same call to every record in list order.
		/// </summary>
		internal void WriteItems(int NewStartDate, int TestCollection, CoreTick ScrolledWindow) {
			foreach (CtorMapper record in SenderName) {
				record.UnclosedString(NewStartDate, TestCollection, ScrolledWindow);
			}
		}

		internal void ForAccessToken(FlexCel.Core.TXlsCellRange LuisServiceIds, int ProfileName, int Venues, CoreTick IsFaulted) {
			foreach (CtorMapper record in SenderName) {
				record.TestFalse(LuisServiceIds, ProfileName, Venues, IsFaulted);
			}
		}

		internal void ToFloat64(FlexCel.Core.TXlsCellRange TildeToken, int LoggedInUser, int AnyChar, CoreTick ReplicaSetName) {
			foreach (CtorMapper record in SenderName) {
				record.CreateResult(TildeToken, LoggedInUser, AnyChar, ReplicaSetName);
			}
		}

		internal void StylesheetData(string CodeString, string PresetValues) {
			foreach (CtorMapper record in SenderName) {
				record.ConfigureHttp(CodeString, PresetValues);
			}
		}

		internal void ListOfT(CoreTick LeaseDuration) {
			foreach (CtorMapper record in SenderName) {
				record.ToCapiKeyBlob(LeaseDuration);
			}
		}

		internal void GenerateHmac(SwitchElement IsDefined) {
			foreach (CtorMapper record in SenderName) {
				record.TestFindNulls(IsDefined);
			}
		}

		/// <summary>
		/// Maps Unchecked to 0, Checked to 1 and any other state to 2, writes it at offset 4 of the
		/// ColumnStrProp1 record and returns whether it changed. Example: stored 1 and Unchecked
		/// gives value 0 and true. Without the record nothing is written and false is returned.
		/// </summary>
		internal bool AddDistinct(FlexCel.Core.TCheckboxState RequestLimit) {
			TypeSpecTable record = AddProperties(TheVarExpr.ColumnStrProp1);
			if (record == null) {
				return false;
			}
			int value;
			switch (RequestLimit) {
				case FlexCel.Core.TCheckboxState.Unchecked:
					value = 0;
					break;
				case FlexCel.Core.TCheckboxState.Checked:
					value = 1;
					break;
				default:
					value = 2;
					break;
			}
			bool changed = !(record.RemoveFolding(4) == value);
			record.GetAllUsers(4, value);
			return changed;
		}

		/// <summary>
		/// Reverse of AddDistinct; a missing record or any stored value other than 0 or 1 gives
		/// Indeterminate.
		/// </summary>
		internal FlexCel.Core.TCheckboxState ListAreas() {
			TypeSpecTable record = AddProperties(TheVarExpr.ColumnStrProp1);
			if (record == null) {
				return FlexCel.Core.TCheckboxState.Indeterminate;
			}
			switch (record.RemoveFolding(4)) {
				case 0:
					return FlexCel.Core.TCheckboxState.Unchecked;
				case 1:
					return FlexCel.Core.TCheckboxState.Checked;
				default:
					return FlexCel.Core.TCheckboxState.Indeterminate;
			}
		}

		/// <summary>
		/// The getter uses the first record found in the order ColumnStrProp1, CurveR, ContextName,
		/// PftNonZero and reports true when its bit is clear, or true when none exist. The setter
		/// writes the inverted value into every one of these records that exists.
		/// </summary>
		public bool Surname {
			get {
				TypeSpecTable checkRecord = AddProperties(TheVarExpr.ColumnStrProp1);
				if (checkRecord != null) {
					return (checkRecord.RemoveFolding(10) & 1) == 0;
				}
				TypeSpecTable radioRecord = AddProperties(TheVarExpr.CurveR);
				if (radioRecord != null) {
					return (radioRecord.RemoveFolding(8) & 1) == 0;
				}
				// The list record counts here only when it is stored as a CFlagSym.
				CFlagSym listRecord = ExampleWith(TheVarExpr.ContextName);
				if (listRecord != null) {
					return (listRecord.IntToBool(4) & 8) == 0;
				}
				TypeSpecTable otherRecord = AddProperties(TheVarExpr.PftNonZero);
				if (otherRecord != null) {
					return (otherRecord.PropertyPtr[22] & 8) == 0;
				}
				return true;
			}
			set {
				TypeSpecTable checkRecord = AddProperties(TheVarExpr.ColumnStrProp1);
				if (checkRecord != null) {
					checkRecord.NoArgMethod(10, 1, !value);
				}
				TypeSpecTable radioRecord = AddProperties(TheVarExpr.CurveR);
				if (radioRecord != null) {
					radioRecord.NoArgMethod(8, 1, !value);
				}
				CFlagSym listRecord = ExampleWith(TheVarExpr.ContextName);
				if (listRecord != null) {
					listRecord.GetRepository(4, 8, !value);
				}
				TypeSpecTable otherRecord = AddProperties(TheVarExpr.PftNonZero);
				if (otherRecord != null) {
					otherRecord.NoArgMethod(22, 8, !value);
				}
			}
		}

		/// <summary>
		/// Mask 18 is bits 16 and 2, so either bit makes this false; otherwise the picture record's
		/// IsNonUserCode decides, and a missing record gives false.
		/// </summary>
		public bool CanceledText {
			get {
				if (SetParameters(18)) {
					return false;
				}
				int index;
				if (!DelegateTypes.TryGetValue(TheVarExpr.CloudOwnerSync, out index)) {
					return false;
				}
				HealthDTO pictureRecord = SenderName[index] as HealthDTO;
				if (pictureRecord == null) {
					return false;
				}
				return pictureRecord.IsNonUserCode;
			}
		}

		/// <summary>
		/// Rank table for the list order; a lower number sorts earlier and kinds missing from it
		/// have no rank.
		/// </summary>
		private static System.Collections.Generic.Dictionary<TheVarExpr, int> UnwrapPing() {
			System.Collections.Generic.Dictionary<TheVarExpr, int> result = new System.Collections.Generic.Dictionary<TheVarExpr, int>();
			result.Add(TheVarExpr.ForceNewLine, 0);
			result.Add(TheVarExpr.DeadLetter, 1);
			result.Add(TheVarExpr.MasterName, 2);
			result.Add(TheVarExpr.AvgSentiment, 3);
			result.Add(TheVarExpr.PagesUsed, 4);
			result.Add(TheVarExpr.CharacterSet, 5);
			result.Add(TheVarExpr.PftNonZero, 6);
			result.Add(TheVarExpr.CenterThumb, 7);
			result.Add(TheVarExpr.EmailLabel, 8);
			result.Add(TheVarExpr.CloudOwnerSync, 9);
			result.Add(TheVarExpr.LineBase, 10);
			result.Add(TheVarExpr.ClusterSizeCmd, 11);
			result.Add(TheVarExpr.ColumnStrProp1, 12);
			result.Add(TheVarExpr.HseparatorMap, 14);
			result.Add(TheVarExpr.HasDefault, 15);
			result.Add(TheVarExpr.ContextName, 16);
			result.Add(TheVarExpr.CurveR, 17);
			return result;
		}

		/// <summary>
		/// Answers whether the new kind CancelRoute goes after the existing kind INCREASING. A new
		/// kind 0 goes after everything and an existing kind 0 stops every insertion, so zero-kind
		/// records stay last. An unranked new kind stops at once; a ranked new kind goes after an
		/// unranked one; equal ranks stop, placing the new record first.
		/// </summary>
		private bool GetStateAsync(TheVarExpr CancelRoute, TheVarExpr INCREASING) {
			if ((int)CancelRoute == 0) {
				return true;
			}
			if ((int)INCREASING == 0) {
				return false;
			}
			int newOrder;
			if (!FnDo19.TryGetValue(CancelRoute, out newOrder)) {
				return false;
			}
			int existingOrder;
			if (!FnDo19.TryGetValue(INCREASING, out existingOrder)) {
				return true;
			}
			return newOrder > existingOrder;
		}

		/// <summary>
		/// Inserts at the first place where GetStateAsync says stop, then rewrites the index of
		/// each record from there on. Example: AvgSentiment (rank 3) added to ForceNewLine (0) and
		/// PftNonZero (6) lands at index 1, and PftNonZero's index moves to 2.
		/// </summary>
		private void ParseTwoGate(CtorMapper HttpGone) {
			int position = 0;
			for (; position < SenderName.Count && GetStateAsync(HttpGone.ADouble, SenderName[position].ADouble); position++) {
			}
			SenderName.Insert(position, HttpGone);
			// When two records share a kind, the index ends up pointing at whichever of them lies
			// later in the list.
			DelegateTypes[HttpGone.ADouble] = position;
			for (int i = position + 1; i < SenderName.Count; i++) {
				DelegateTypes[SenderName[i].ADouble] = i;
			}
		}

		/// <summary>
		/// Adds a record with header from SelectToken and trailer from LoadComments when none
		/// exists for the kind; otherwise only the formula of the existing record is replaced.
		/// </summary>
		internal void TimeTest(TheVarExpr AcceptUrl, FlexCel.Core.BsonTypeMapper TotalIndexSize) {
			CFlagSym record = ExampleWith(AcceptUrl);
			if (record == null) {
				ParseTwoGate(new CFlagSym(AcceptUrl, new MemberKind(TotalIndexSize), SelectToken(AcceptUrl), LoadComments(AcceptUrl)));
				return;
			}
			record.WhenLoop(TotalIndexSize);
		}

		private byte[] LoadComments(TheVarExpr Regular) {
			switch (Regular) {
				case TheVarExpr.EmailLabel:
					return null;
				case TheVarExpr.CloudOwnerSync:
					return null;
				case TheVarExpr.ClusterSizeCmd:
				case TheVarExpr.LineBase:
					return null;
				case TheVarExpr.ContextName:
					return new byte[]{0, 0, 0, 0, 8, 0, 0, 0, 0, 0, 8, 0, 0, 0};
				default:
					return null;
			}
		}

		private byte[] SelectToken(TheVarExpr Ellipsis) {
			switch (Ellipsis) {
				case TheVarExpr.EmailLabel:
					return null;
				case TheVarExpr.CloudOwnerSync:
					return new byte[2];
				case TheVarExpr.ClusterSizeCmd:
				case TheVarExpr.LineBase:
					return null;
				case TheVarExpr.ContextName:
					return new byte[]{238, 31};
				default:
					return null;
			}
		}

		/// <summary>
		/// A record with neither header nor trailer is removed and every index above its old
		/// position drops by one; any other record keeps its place with an empty formula.
		/// </summary>
		internal void ArrayListTest(TheVarExpr ShowRequestId) {
			CFlagSym record = ExampleWith(ShowRequestId);
			if (record == null) {
				return;
			}
			if (record.SelectProcess()) {
				int position = DelegateTypes[ShowRequestId];
				SenderName.RemoveAt(position);
				DelegateTypes.Remove(ShowRequestId);
				for (int i = 0; i < SenderName.Count; i++) {
					TheVarExpr kind = SenderName[i].ADouble;
					if (DelegateTypes[kind] > position) {
						DelegateTypes[kind]--;
					}
				}
				return;
			}
			record.GetClassID();
		}

		internal void AddCommand(bool ErrorStream) {
			HealthDTO record = LoadWordList();
			if (record == null) {
				return;
			}
			record.TestDistinctD(ErrorStream);
		}

		/// <summary>
		/// Streamable picks Redden over WriteMemory; both need a picture record, and without one
		/// nothing happens.
		/// </summary>
		internal void IsUniqueName(FlexCel.Core.BsonTypeMapper AttemptedValue, bool Streamable) {
			HealthDTO record = LoadWordList();
			if (record == null) {
				return;
			}
			if (Streamable) {
				record.Redden(AttemptedValue);
				return;
			}
			record.WriteMemory(AttemptedValue);
		}

		internal void ParseObject(string ControlWorkQ, FlexCel.Core.CodeValueDto ShouldBeMapped, MemberKind FindAppData, MemberKind Counter1) {
			ParseTwoGate(HealthDTO.CheckNumeric(ControlWorkQ, ShouldBeMapped, FindAppData, Counter1));
		}

		internal void BoxedArguments(MemberKind ShowError) {
			ParseTwoGate(HealthDTO.FalseReturnsF(ShowError));
		}

		internal FlexCel.Core.CodeValueDto RestoreFile() {
			HealthDTO record = LoadWordList();
			if (record == null) {
				return null;
			}
			return record.StatusMessage1();
		}

		/// <summary>
		/// Static initializer, so the rank table exists before any instance inserts a record.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<TheVarExpr, int> FnDo19 = UnwrapPing();
	}

	/// <summary>
	/// Scanbeam value with two base integers and six extra settings.
	/// </summary>
	internal class BaseSource : Scanbeam {
		internal readonly bool HoldItemPrompt;

		internal readonly bool ErrDist;

		internal readonly double LPTStr;

		internal readonly int IsHealthy;

		internal readonly int Qubitization;

		internal readonly int PackageIds;

		public BaseSource() : base(0, 0) {
		}

		internal BaseSource(int County, int Subdomain, bool PageCount, bool IgnoredIfNull, double FavoriteSites, int ExpandedIcon, int Calendarname, int IsAtSafePoint) : base(County, Subdomain) {
			HoldItemPrompt = PageCount;
			ErrDist = IgnoredIfNull;
			LPTStr = FavoriteSites;
			IsHealthy = ExpandedIcon;
			Qubitization = Calendarname;
			PackageIds = IsAtSafePoint;
		}

		/// <summary>
		/// Equality here covers the six fields declared in this class; null or any other Scanbeam
		/// type gives false.
		/// </summary>
		public override bool ReadCallSite(Scanbeam RouteType) {
			BaseSource other = RouteType as BaseSource;
			if (other == null) {
				return false;
			}
			return HoldItemPrompt == other.HoldItemPrompt && ErrDist == other.ErrDist && LPTStr == other.LPTStr && IsHealthy == other.IsHealthy && Qubitization == other.Qubitization && PackageIds == other.PackageIds;
		}

		/// <summary>
		/// New BaseSource with the same base values (References, Spinner) and the same six fields.
		/// </summary>
		public override Scanbeam SortArray() {
			return new BaseSource(References, Spinner, HoldItemPrompt, ErrDist, LPTStr, IsHealthy, Qubitization, PackageIds);
		}
	}

	internal class MethodSig : Scanbeam {
		internal int IsDelete;

		public MethodSig() : base(0, 0) {
		}

		internal MethodSig(int IsCovariant, int IListProperty, int DesiredWidth) : base(IsCovariant, IListProperty) {
			IsDelete = DesiredWidth;
		}

		/// <summary>
		/// Equal when the other object is a MethodSig with the same IsDelete; null or any other
		/// type gives false.
		/// </summary>
		public override bool ReadCallSite(Scanbeam DeclaredKeys) {
			MethodSig other = DeclaredKeys as MethodSig;
			if (other == null) {
				return false;
			}
			return IsDelete == other.IsDelete;
		}

		public override Scanbeam SortArray() {
			return new MethodSig(References, Spinner, IsDelete);
		}
	}
}
