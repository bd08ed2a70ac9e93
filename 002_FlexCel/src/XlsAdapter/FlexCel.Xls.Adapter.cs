/*
 * Models a binary record with id 0x1AE. Its payload starts with a 16-bit count at offset 0. At
 * offset 2 it holds either a fixed 2-byte marker (0x401 or 0x3A01) or an encoded file-path string
 * followed by a list of name strings. SimpleQuantity builds these payloads, encodes and decodes
 * paths, looks up and appends names, and keeps the size accounting and cloning in step with a
 * child collection. It also holds per-index maps of values that are created only when first asked
 * for. LogRecordType is a small holder that writes three 16-bit values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using FlexCel.Xls;
using FlexCel.Core;
using System.Text;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Empty subclass of ImageTag&lt;HostBase&gt;; SimpleQuantity uses it as the collection of
    /// HostBase children that are written, sized and cloned along with the record.
    /// </summary>
    internal class DataApi: ImageTag<HostBase>
    {
        public DataApi()
        {
        }
    }
}
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Map from an (int, int) pair, wrapped in SavedAdorner, to an OPWrapper1 value.
    /// </summary>
    internal class ArityException
    {
        /// <summary>
        /// Stores the value under the pair built from the two ints; a second call with the same
        /// pair overwrites the earlier value, so keys never repeat.
        /// </summary>
        internal void GetMembers(int NumberOfHits, int IsBsonNull, OPWrapper1 BoolProperty)
        {
            Mobile[new SavedAdorner(NumberOfHits, IsBsonNull)] = BoolProperty;
        }

        private readonly Dictionary<SavedAdorner, OPWrapper1> Mobile = new Dictionary<SavedAdorner, OPWrapper1>();

        /// <summary>
        /// Builds a new map with the same keys, replacing each value with the result of
        /// ItemsSample.CreateMatch given NextCommandId, so the copy does not hold the original
        /// value objects.
        /// </summary>
        public ArityException WindowsToIana(CreateBug NextCommandId)
        {
            ArityException a = new ArityException();

            foreach (SavedAdorner i in Mobile.Keys)
            {
                a.GetMembers(i.NicknameRow, i.InnerBehavior, (OPWrapper1)ItemsSample.CreateMatch(Mobile[i], NextCommandId));
            }

            return a;
        }
    }

    /// <summary>
    /// Sparse list of ArityException maps indexed by an int from 0 to 0xFFFA; slots stay null until
    /// they are first requested.
    /// </summary>
    internal class EventProps 
	{
		/// <summary>
		/// Returns null for indexes outside 0..0xFFFA; otherwise it pads the list with nulls up to
		/// the index and creates the map on first use. Asking for index 5 on an empty list adds six
		/// nulls, then fills slot 5.
		/// </summary>
		internal ArityException KeyTypeName(int FAILED)
		{
			if (FAILED < 0 || FAILED > 0xFFFA) return null;

			for (int i = DllName.Count; i <= FAILED; i++)
			{
				DllName.Add(null);
			}

			if (DllName[FAILED] == null) DllName[FAILED] = new ArityException();
			return DllName[FAILED];
		}

		private readonly List<ArityException> DllName = new List<ArityException>();
	
		/// <summary>
		/// Copies the list slot by slot, keeping null slots null and copying each map through
		/// WindowsToIana, so the copy keeps the same indexes.
		/// </summary>
		public EventProps AddMimeType(CreateBug StateUrl)
		{
			EventProps v = new EventProps();

			for (int i = 0; i < DllName.Count; i++)
			{
				v.DllName.Add(DllName[i] == null ? null : DllName[i].WindowsToIana(StateUrl));
			}

			return v;
		}
	}
  
    /// <summary>
    /// DirtyBaseText is the record payload and GetThisValue(n) reads a 16-bit value at byte n.
    /// Properties and methods below interpret and rewrite that buffer.
    /// </summary>
    internal class SimpleQuantity: OAuthToken
    {

        internal LeafChar Observations;
        internal DataApi ETagKey;

        /// <summary>
        /// Lazily created by GetInputQueue and cleared and copied in SetPluralizer.
        /// </summary>
        internal EventProps EmptyNode;

        internal SimpleQuantity(int SqlServer, byte[] AllowNullItems, DebuggerObject Member6): base(SqlServer, AllowNullItems, Member6)
        {
            ETagKey = new DataApi();
        }

        /// <summary>
        /// Builds a 4-byte payload: the count, then bytes 1 and 4, which is the pattern Combine
        /// tests for. With ValueString = 3 the payload is 03 00 01 04 on a little-endian machine,
        /// since BitConverter follows the machine byte order.
        /// </summary>
        internal SimpleQuantity(int ValueString) : this(0x1AE, null, null)
        {
            byte[] LanguageT = BitConverter.GetBytes((ushort)ValueString);

            byte[] LoggerEndpoint = new byte[]
			{
				LanguageT[0], LanguageT[1], 1, 4
			};


            DirtyBaseText = LoggerEndpoint;
        }

        /// <summary>
        /// Payload 1,0,1,0x3A gives a count of 1 and the 0x3A01 pattern that ClosingBracket tests
        /// for.
        /// </summary>
        internal static SimpleQuantity AppendSelector()
        {
            return new SimpleQuantity(0x1AE, new byte[] { 1, 0, 1, 0x3A}, null);
        }

        /// <summary>
        /// Writes the encoded path at offset 2, followed by RequestLimit when it is given. The
        /// count at offset 0 is 0 without a name and 1 with one, so ToAction and CollectText see
        /// that one name after the path string.
        /// </summary>
        internal static SimpleQuantity LogRoute(string ProxyUrl, string RequestLimit)
        {
            BatchSample OptimizationProfile = new BatchSample(PdbScope.VboxInputSpin, OnModulesAdded(ProxyUrl), null);
            
            bool bId = string.IsNullOrEmpty(RequestLimit);
            BatchSample SpecialTypes = null;
            int UsingUpActions = 0;

            if (!bId)
            {
                RequestLimit = DtoBase.ReadByteAsync(RequestLimit);
                SpecialTypes = new BatchSample(PdbScope.VboxInputSpin, RequestLimit, null);
                UsingUpActions = SpecialTypes.GetHandleType();
            }

            // The 2 extra bytes hold the count; GetHandleType gives the encoded size of each
            // string.
            byte[] MemoryFree = new byte[2 + OptimizationProfile.GetHandleType() + UsingUpActions];

            if (bId)
            {
                MemoryFree.SetMaxDistance(0, 0);
            }
            else
            {
                MemoryFree.SetMaxDistance(0, 1);
            }

            OptimizationProfile.IsSwitchMode(MemoryFree, 2);

            if (SpecialTypes != null)
                SpecialTypes.IsSwitchMode(MemoryFree, 2 + OptimizationProfile.GetHandleType());

            return new SimpleQuantity(0x1AE, MemoryFree, null);

        }

        /// <summary>
        /// Builds a single string made of the name, a '\x3' separator and the encoded path, and
        /// leaves the count at offset 0 as zero; SpaRoom9 reads this shape back.
        /// </summary>
        internal static SimpleQuantity RestartEvery(string BaseClassValue, string ImagePathName)
        {
            BatchSample MacroFilters = new BatchSample(PdbScope.VboxInputSpin, BaseClassValue + "\x3"
                + OnModulesAdded(ImagePathName), null);

            byte[] OpenX = new byte[2 + MacroFilters.GetHandleType()];
            MacroFilters.IsSwitchMode(OpenX, 2);

            return new SimpleQuantity(0x1AE, OpenX, null);
        }

        /// <summary>
        /// True only for the 4-byte form whose marker at offset 2 is 0x401, as built by the int
        /// constructor.
        /// </summary>
        internal bool Combine
        {
            get
            {
                return DirtyBaseText.Length == 4 && GetThisValue(2) == 0x401;
            }
        }
        /// <summary>
        /// True only for the 4-byte form whose marker at offset 2 is 0x3A01, as built by
        /// AppendSelector.
        /// </summary>
        internal bool ClosingBracket
        {
            get
            {
                return DirtyBaseText.Length == 4 && GetThisValue(2) == 0x3A01;
            }
        }

        /// <summary>
        /// Decodes the RestartEvery form. It returns null unless the count is zero, the value at
        /// offset 2 is between 1 and 0xFF, and the first character read is at least 3.
        /// </summary>
        internal string SpaRoom9
        {
            get
            {
                int sheetPos = GetThisValue(2);
                if (sheetPos < 1 || sheetPos > 0xFF) return null;

                int xctCode = GetThisValue(0);
                if (xctCode != 0) return null;

                string LeadingWhitespace;
                long InvalidChars;
                // Reads sheetPos characters starting at offset 4, the value at offset 2 being used
                // as the string length.
                HomeModule.TestTake(true, DirtyBaseText, 4, true, sheetPos, out LeadingWhitespace, out InvalidChars);
                if (LeadingWhitespace == null || LeadingWhitespace.Length < 1 || LeadingWhitespace[0] < 3) return null;

                // With no '\x3' separator the whole string is returned as it is.
                int SimpleXis = LeadingWhitespace.IndexOf('\x3');
                if (SimpleXis < 0) return LeadingWhitespace;

                string WindowsName = LeadingWhitespace.Substring(0, SimpleXis);
                string HorizontalDpi = string.Empty;

                if (SimpleXis + 1 < LeadingWhitespace.Length)
                {
                    HorizontalDpi = LeadingWhitespace.Substring(SimpleXis + 1);
                    if (HorizontalDpi.Length > 1)
                    {
                        // A leading '\x1' marks an encoded path, which is decoded; '\x0' and '\x2'
                        // leave the path empty. Only paths longer than one character are inspected
                        // here.
                        switch (HorizontalDpi[0])
                        {
                            case '\x1':
                                HorizontalDpi = GetRepository(HorizontalDpi.Substring(1));
                                break;
                            case '\x0':
                            case '\x2':
                                HorizontalDpi = string.Empty;                                
                                break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(HorizontalDpi) && HorizontalDpi.TrySetValue3('\\'))
                {
                    HorizontalDpi = @"file:///" + HorizontalDpi;
                }

                return WindowsName + "\x3" + HorizontalDpi;
            }
        }

        /// <summary>
        /// Allowed only on the Combine form; otherwise it throws ErrExcelInvalid. It changes the
        /// count at offset 0 by LastSegment through the same call ToAction uses to add one, capped
        /// at 0xFFFA.
        /// </summary>
        internal void ReadFromString(int LastSegment)
        {
            if (!Combine) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

            SourceRecorder.ForFiles(DirtyBaseText, 0, LastSegment, 0xFFFA, XlsErr.ErrTooManySheets);
        }

        /// <summary>
        /// Encodes a path into control-character form; GetRepository reverses it. The
        /// reference-error string passes unchanged and a null or blank path becomes "\x0". A bare
        /// file name becomes "\x1" plus the name.
        /// </summary>
        static string OnModulesAdded(string GrandParent)
        {
            if (string.Equals(GrandParent, TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef), StringComparison.Ordinal)) return GrandParent;
            StringBuilder ASP = new StringBuilder();
            ASP.Append('\x1');
            
            if (GrandParent == null || GrandParent.Trim().Length == 0) return "\x0";

            string Outer = Path.GetFileName(GrandParent);
            string GameType = Path.GetDirectoryName(GrandParent);
            if (GameType == null || GameType.Trim().Length == 0) return "\x1" + Outer;
            GameType = Path.Combine(GameType, Outer);
            int Owner = 0;

            // A UNC prefix becomes '\x1','@'; a drive such as "C:" becomes '\x1' plus the letter,
            // also dropping a following backslash; a single leading backslash becomes '\x2'.
            if (GameType.StartsWith(@"\\", StringComparison.Ordinal))
            {
                ASP.Append('\x1');
                ASP.Append('@');
                Owner += 2;
            }
            else if (GameType.Length >= 2 && GameType[1] == ':')
            {
                ASP.Append('\x1');
                ASP.Append(GameType[0]);
                Owner += 2;

                if (GameType.Length >= 3 && GameType[2] == '\\')
                {
                    Owner += 1;
                }
            }
            else if (GameType.Length >= 1 && GameType[0] == '\\')
            {
                ASP.Append('\x2');
                Owner += 1;
            }

            // Owner counts the prefix characters already encoded. For "C:\Data\Book.xls" Owner is
            // 3, and the result is "\x1\x1CData\x3Book.xls".
            GameType = GameType.Substring(Owner);
            // "..\" must be replaced before single backslashes; otherwise its backslash would turn
            // into '\x3'.
            GameType = GameType.Replace(@"..\", "\x4");
            GameType = GameType.Replace("\\", "\x3");
            ASP.Append(GameType);

            return ASP.ToString();
        }

        /// <summary>
        /// Decodes the body of a path made by OnModulesAdded; callers strip the leading '\x1'
        /// first. "\x1CData\x3Book.xls" becomes "C:\Data\Book.xls". Control characters other than
        /// the markers are dropped.
        /// </summary>
        static string GetRepository(string HttpGone)
        {
            StringBuilder FishiFolderName = new StringBuilder(HttpGone.Length * 2);
            
            for (int i = 0; i < HttpGone.Length; i++)
            {
                if (HttpGone[i] == '\x1')
                {
                    i++;
                    if (HttpGone[i] == '@')
                    {
                        FishiFolderName.Append('\\');
                        FishiFolderName.Append('\\');

                    }
                    else
                    {
                        FishiFolderName.Append(HttpGone[i]);
                        FishiFolderName.Append(':');
                        FishiFolderName.Append('\\');
                    }
                }
                else if (HttpGone[i] == '\x2')
                {
                    FishiFolderName.Append('\\');
                }
                else if (HttpGone[i] == '\x3')
                {
                    FishiFolderName.Append('\\');
                }
                else if (HttpGone[i] == '\x4')
                {
                    FishiFolderName.Append('.');
                    FishiFolderName.Append('.');
                    FishiFolderName.Append('\\');
                }
                else if (HttpGone[i] >= ' ')
                {
                    FishiFolderName.Append(HttpGone[i]);
                }
            }

            return FishiFolderName.ToString();

        }


        /// <summary>
        /// Returns the decoded path string stored at offset 2. It returns empty for the two marker
        /// forms and for a path encoded as '\x0' or '\x2'.
        /// </summary>
        internal string IsPrimitive()
        {
            if (Combine || ClosingBracket) return string.Empty;


            OAuthToken OperationTimedOut = this;
            int EventName = 2;

            // The BatchSample constructor reads one string at the position held in EventName
            // through the ref arguments.
            string DirnameEnd = new BatchSample(PdbScope.VboxInputSpin, ref OperationTimedOut, ref EventName).FixedValue;

            if (DirnameEnd.Length > 0)
            {
                if (DirnameEnd[0] == '\x0') DirnameEnd = string.Empty;
                else if (DirnameEnd[0] == '\x1') DirnameEnd = GetRepository(DirnameEnd.Substring(1));
                else if (DirnameEnd[0] == '\x2') DirnameEnd = string.Empty;
            }

            return DirnameEnd;
        }

        /// <summary>
        /// Replaces the path string at offset 2 and keeps the count and every name after it. Empty
        /// input throws ErrStringEmpty, and an encoded path longer than 0xFF characters throws
        /// ErrStringTooLong.
        /// </summary>
        internal void IsInside(string Balance)
        {
            if (string.IsNullOrEmpty(Balance)) XlsMessages.ThrowException(XlsErr.ErrStringEmpty, "SetLink");

            Balance = OnModulesAdded(Balance);
            if (Balance.Length > 0xff) XlsMessages.ThrowException(XlsErr.ErrStringTooLong, Balance, 0xff);

            // The marker forms and payloads of 4 bytes or fewer are left unchanged without an
            // error.
            if (Combine || ClosingBracket) return;

            if (DirtyBaseText.Length <= 4) return;

            int sheetPos = GetThisValue(2);
            if (sheetPos < 1 || sheetPos > 0xFF) return;
            // Byte size of the current path string, so that the names after it can be shifted
            // behind the new one.
            int ResultOnMaster = (int)HomeModule.ConvertNodes(true, DirtyBaseText, 2, false, 0);

            BatchSample Locale = new BatchSample(PdbScope.VboxInputSpin, Balance, null);
            int VisibilityGroup = Locale.GetHandleType();

            // New length: the old payload minus the old path plus the new path. The count bytes
            // are copied first, then the new path, then the tail.
            byte[] NeedingApprovedIssues = new byte[DirtyBaseText.Length - ResultOnMaster + VisibilityGroup];
            Array.Copy(DirtyBaseText, 0, NeedingApprovedIssues, 0, 2);
            Locale.IsSwitchMode(NeedingApprovedIssues, 2);
            Array.Copy(DirtyBaseText, 2 + ResultOnMaster, NeedingApprovedIssues, 2 + VisibilityGroup, DirtyBaseText.Length - ResultOnMaster - 2);

            DirtyBaseText = NeedingApprovedIssues;

        }

        /// <summary>
        /// Returns the count stored at offset 0.
        /// </summary>
        internal int ResolveCast()
        {
            return GetThisValue(0);
        }

        /// <summary>
        /// Returns the name at LocalIndex. Negative or out-of-range indexes give the
        /// reference-error string. The 0x401 form takes names from SubClassMaps instead of the
        /// payload.
        /// </summary>
        internal string CollectText(int LocalIndex, Model4 SubClassMaps)
        {
            if (LocalIndex < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);


            if (GetThisValue(2) == 0x401)
            {
                if (LocalIndex >= SubClassMaps.TrimWhiteSpace) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
                return SubClassMaps.ReadInt(LocalIndex);
            }

            int sheetCount = GetThisValue(0);
            if (LocalIndex >= sheetCount) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            OAuthToken ArgFields = this;

            try
            {
                int CastParts = 2;

                // Reads the path and then the first LocalIndex names, so the read after the loop
                // lands on the wanted name; for index 0 it skips only the path.
                for (int i = 0; i <= LocalIndex; i++)
                {
                    new BatchSample(PdbScope.VboxInputSpin, ref ArgFields, ref CastParts);
                }

                return new BatchSample(PdbScope.VboxInputSpin, ref ArgFields, ref CastParts).FixedValue;
            }
            catch (Exception ex)
            {
                // A read failure is rethrown unless the stream is in recovery mode. In recovery
                // mode it is traced with a 1-based index, and "INVALID" is returned.
                if (!SubClassMaps.CreatingStream.RecoveryMode) throw;

                if (FlexCelTrace.HasListeners)
                {
                    FlexCelTrace.Write(new TRecoveryInvalidNameError(XlsMessages.GetString(XlsErr.RecoveryInvalidName), SubClassMaps.CreatingStream.ActiveFileName, LocalIndex + 1, ex.Message));
                }

                return "INVALID";
            }
        }
        /// <summary>
        /// Appends each name, after passing it through DtoBase.ReadByteAsync, to the end of the
        /// payload. It raises the count by the list size, with a cap of 0xFFFA and
        /// ErrTooManySheets. A null or empty list does nothing.
        /// </summary>
        internal void OnPostHalt(List<string> UnexpectedType)
        {
            if (UnexpectedType == null || UnexpectedType.Count == 0) return;
            int sheetsSize = 0;

            BatchSample[] sourcesN = null;

            sourcesN = new BatchSample[UnexpectedType.Count];

            for (int i = 0; i < UnexpectedType.Count; i++)
            {
                string extSht = DtoBase.ReadByteAsync(UnexpectedType[i]);
                sourcesN[i] = new BatchSample(PdbScope.VboxInputSpin, extSht, null);

                sheetsSize += sourcesN[i].GetHandleType();
            }

            byte[] AppliedBehaviors = new byte[DirtyBaseText.Length + sheetsSize];
            Array.Copy(DirtyBaseText, 0, AppliedBehaviors, 0, DirtyBaseText.Length);
            // The count is raised on the new buffer, which already holds a copy of the old bytes,
            // before the names are written after the old end.
            SourceRecorder.ForFiles(AppliedBehaviors, 0, UnexpectedType.Count, 0xFFFA, XlsErr.ErrTooManySheets);

            int SpecIndex = DirtyBaseText.Length;
            foreach (BatchSample sheet in sourcesN)
            {
                sheet.IsSwitchMode(AppliedBehaviors, SpecIndex);
                SpecIndex += sheet.GetHandleType();
            }

            DirtyBaseText = AppliedBehaviors;
        }

        /// <summary>
        /// Returns the 0-based position of a name, matched case-insensitively after
        /// DtoBase.ReadByteAsync. If the name is missing it is appended and the old count, which is
        /// now its index, is returned. An empty name returns 0xFFFE.
        /// </summary>
        internal int ToAction(string MappedType)
        {
            if (MappedType == null || MappedType.Length == 0) return 0xFFFE;
            MappedType = DtoBase.ReadByteAsync(MappedType);

            int BlackSheets = GetThisValue(0);

            OAuthToken MatchingField = this;
            int ReferenceLabel = 2;

            // The loop runs count+1 times because read 0 is the path string, which is never
            // compared; a match at read i is name i-1.
            for (int i = 0; i <= BlackSheets; i++)
            {
                BatchSample ODataOpt = new BatchSample(PdbScope.VboxInputSpin, ref MatchingField, ref ReferenceLabel);

                if (i != 0 && string.Equals(MappedType, ODataOpt.FixedValue, StringComparison.OrdinalIgnoreCase))
                {
                    return i - 1;
                }
            }

            BatchSample IChangedText = new BatchSample(PdbScope.VboxInputSpin, MappedType, null);

            byte[] BitArray = new byte[DirtyBaseText.Length + IChangedText.GetHandleType()];

            Array.Copy(DirtyBaseText, 0, BitArray, 0, DirtyBaseText.Length);
            IChangedText.IsSwitchMode(BitArray, DirtyBaseText.Length);
            DirtyBaseText = BitArray;

            // Adds one to the count at offset 0, with int.MaxValue as the cap.
            SourceRecorder.ForFiles(DirtyBaseText, 0, 1, int.MaxValue, XlsErr.ErrTooManyEntries);

            return BlackSheets;
        }

        /// <summary>
        /// Adds a HostBase child to ETagKey through UpdateRules.
        /// </summary>
        internal void TestRgbPercent(HostBase CacheEnabled)
        {
            ETagKey.UpdateRules(CacheEnabled);
        }

        /// <summary>
        /// LeafChar.HandleInclude takes Observations by reference, so it may create or replace the
        /// field.
        /// </summary>
        internal void ParseScopeSet(CachedResource NeedDuration)
        {
            LeafChar.HandleInclude(ref Observations, NeedDuration);
        }

        /// <summary>
        /// Clone override. The copy's reference fields are cleared first so that it shares no
        /// ETagKey, EmptyNode or Observations with this record, and then each is rebuilt from this
        /// record's values.
        /// </summary>
        protected override ItemsSample SetPluralizer(CreateBug ImportsClauses)
        {
            SimpleQuantity f = (SimpleQuantity)base.SetPluralizer(ImportsClauses);

            f.EmptyNode = null;
            f.Observations = null;

            f.ETagKey = new DataApi();
            f.ETagKey.AppendHeader(ETagKey, ImportsClauses);

            if (EmptyNode != null)
                f.EmptyNode = EmptyNode.AddMimeType(ImportsClauses);

            f.Observations = LeafChar.BindSingle(Observations);

            return f;
        }

        /// <summary>
        /// The record's own bytes are written before the ETagKey children.
        /// </summary>
        internal override void GetProfile(MessageOpcode RunCommandFunc, AMapEntry MouseSelection, int Capped)
        {
            base.GetProfile(RunCommandFunc, MouseSelection, Capped);
            ETagKey.Tailoff(RunCommandFunc, MouseSelection, Capped);            
        }

        /// <summary>
        /// Adds the number ETagKey reports as HasSymbols to the base value.
        /// </summary>
        internal override int InitToolbar()
        {
            return base.InitToolbar() + (int)ETagKey.HasSymbols;
        }

        /// <summary>
        /// Total size is the base size plus the size of each ETagKey child.
        /// </summary>
        internal override int GetTsiToken()
        {
            int size = base.GetTsiToken();

            for (int i = 0; i < ETagKey.RestCMD; i++)
            {
                size += ETagKey[i].GetTsiToken();
            }
            return size;
        }

        /// <summary>
        /// False for the Combine form, and false when neither the RestartEvery name-and-path form
        /// nor the path at offset 2 gives any text.
        /// </summary>
        internal bool TrackEventEx()
        {
            if (Combine) return false;
            if (string.IsNullOrEmpty(SpaRoom9) && string.IsNullOrEmpty(IsPrimitive())) return false;
            
            return true;
        }

        /// <summary>
        /// Creates EmptyNode on first use and returns the map for FieldType, or null when FieldType
        /// is outside 0..0xFFFA.
        /// </summary>
        internal ArityException GetInputQueue(int FieldType)
        {
            if (EmptyNode == null)
            {
                EmptyNode = new EventProps();
            }

            return EmptyNode.KeyTypeName(FieldType);
        }
    }
}
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// OAuthToken subclass that passes its constructor arguments straight to the base.
    /// </summary>
    internal class LeafUQuad: OAuthToken
    {
        internal LeafUQuad(int ReferenceCount, byte[] TaskIndexes, DebuggerObject ImageSource): base(ReferenceCount, TaskIndexes, ImageSource)
        {

        }
    }
}
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds three values that are written as 16-bit numbers.
    /// </summary>
    internal class LogRecordType
    {
        internal ushort IsDismissed;
        internal int NameTerminator;
        internal int RootProperty;


        internal LogRecordType(int PoolCount, int IntValues, int ApprovedScope)
        {
            // The checked cast throws OverflowException when PoolCount is outside 0..65535; the
            // other two values are only truncated when written.
            IsDismissed = checked((ushort)PoolCount);
            NameTerminator = IntValues;
            RootProperty = ApprovedScope;
        }

        #region SubclassMembers
        /// <summary>
        /// Writes IsDismissed, NameTerminator and RootProperty as three 16-bit values in that
        /// order.
        /// </summary>
        internal void IsConventional(MessageOpcode TenantId, AMapEntry PendingInvite)
        {
            TenantId.OnValueChanged(IsDismissed);
            TenantId.OnValueChanged((ushort)NameTerminator);
            TenantId.OnValueChanged((ushort)RootProperty);
        }
        #endregion
    }
}
