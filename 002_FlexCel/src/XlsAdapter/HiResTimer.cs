/*
 * Keeps a set of typed sub-records in a list ordered by a fixed rank table, with a dictionary that
 * maps each record type to its list position. The reading constructor walks one byte block record
 * by record and passes each parsed piece to ReadInterfaces, which inserts it in rank order and
 * keeps list and dictionary in step; TryHandle is the matching removal path. Properties find a
 * record through the dictionary and read or write values and flag bits at fixed offsets of its
 * data. FindTool writes a header, then every child in list order, and the forwarding methods walk
 * that same order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class HiResTimer : TheBuildMethod
	{
		#region Private Members
		/// <summary>
		/// Child records in rank order (see CharsRest); GrayOut stores positions in this list, so
		/// every insert or removal must reindex it.
		/// </summary>
		private List<NestedSource> FdPrivateScope;
		/// <summary>
		/// Holds one entry per type, so a lookup by type finds a single record even if two of that
		/// type were added.
		/// </summary>
		private Dictionary<UserValidator, int> GrayOut;

		internal BindingInit Decision;
		#endregion

		#region Read
		/// <summary>
		/// Each record in IsDeclared has a type value at offset 0 and a length at offset 2,
		/// followed by len body bytes, and the loop steps i by 4 + len. Parsing stops at the first
		/// End record, which takes all remaining bytes. Records are inserted as they are read, so
		/// lookups made during the parse (VisitArrayType, AuthorSummary) only see records that came
		/// earlier in the block.
		/// </summary>
		internal HiResTimer(int MemberCache, byte[] IsDeclared, OutlineEffect SelectedText, MvxBinding DaysOfWeek, BindingInit CuisinesGerman)
			: this()
		{
			Decision = CuisinesGerman;

			int len = 0;
			for (int i = 0;i < IsDeclared.Length;i += 4 + len)
			{
				UserValidator recordType = (UserValidator)FlexCel.Core.ChildDto.GetAndSet(IsDeclared, i);
				if (recordType == UserValidator.End)
				{
					ReadInterfaces(new ObjectMaths(IsDeclared, i, IsDeclared.Length - i));
					return;
				}

				len = FlexCel.Core.ChildDto.GetAndSet(IsDeclared, i + 2);
				// A length running past the block is cut to the bytes left, so a truncated last
				// record keeps what remains; with a 20-byte block, a record at i = 12 claiming len
				// 30 gets len = 4.
				if (len > IsDeclared.Length - i - 4) len = Math.Max(0, IsDeclared.Length - i - 4);
				switch (recordType)
				{
					case UserValidator.TotalFileSize:
					case UserValidator.SourceCopy:
					case UserValidator.LineStrings:
						// The AlignSym is read from the length field onward, and its advance of
						// index is not used: the next record still starts at i + 4 + len.
						int index = i + 2;
						ReadInterfaces(new NullTarget(recordType, new AlignSym(IsDeclared, ref index, SelectedText, DaysOfWeek), null, null));
						continue;

					case UserValidator.HttpProxy:
						// Body layout is an AlignSym, an extra block sized by VisitArrayType, then
						// two more AlignSyms only when that block's flag says so; index advances
						// through each read.
						index = i + 4;
						var command = new AlignSym(IsDeclared, ref index, SelectedText, DaysOfWeek);
						bool hasType;
						var types = VisitArrayType(command, IsDeclared, ref index, out hasType);

						AlignSym cookie = null;
						AlignSym version = null;
						if (hasType)
						{
							cookie = new AlignSym(IsDeclared, ref index, SelectedText, DaysOfWeek);
							version = new AlignSym(IsDeclared, ref index, SelectedText, DaysOfWeek);
						}

						ReadInterfaces(new MapEntry(recordType, command, cookie, version, new byte[] { IsDeclared[i + 2], IsDeclared[i + 3] }, types, null));
						continue;

					case UserValidator.SenderFactory:
						index = i + 4;
						var shortcuts = new AlignSym(IsDeclared, ref index, SelectedText, DaysOfWeek);
						// PostParameter takes every byte from index to the end of the block, so
						// this record absorbs the rest of the input.
						ReadInterfaces(new BindingContext(shortcuts, new byte[] { IsDeclared[i + 2], IsDeclared[i + 3] }, PostParameter(IsDeclared, ref index, AuthorSummary == TObjectType.ComboBox), null));
						i = index;
						// With i at the block end and len = -4, the step i += 4 + len leaves i at
						// the end and the loop exits.
						len = -4;
						continue;

					case UserValidator.BadLength:
						// Body bytes from offset 6 on are zeroed in the caller's array before the
						// whole record, header included, is stored; with len 10, body bytes 6 to 9
						// become 0.
						for (int j = 6; j < len; j++) IsDeclared[i + 4 + j] = 0;
						ReadInterfaces(new ObjectMaths(IsDeclared, i, len + 4));
						continue;

					default:
						// Other types are stored as their raw len + 4 bytes, header included.
						ReadInterfaces(new ObjectMaths(IsDeclared, i, len + 4));
						continue;
				}
			}
		}

		/// <summary>
		/// Returns an empty array when ValueIndex already equals the length.
		/// </summary>
		private byte[] PostParameter(byte[] Counter4, ref int ValueIndex, bool AppInfo)
		{
			int len = Counter4.Length;
			byte[] ret = new byte[len - ValueIndex];
			Array.Copy(Counter4, ValueIndex, ret, 0, ret.Length);
			ValueIndex = len;
			return ret;
		}

		/// <summary>
		/// Counts the bytes after the command: 4 when ImplicitAuth.CreateRoom() is true, 4 more
		/// when bit 32 of the SearchTexts flags at offset 4 is set, and with bit 16 another 4 plus
		/// the value TestCredential reads there. Example: CreateRoom true, flags 48, stored value
		/// 10 gives 4 + 4 + 4 + 10 = 22. The count is cut to the bytes left, copied out, and
		/// Greeting moved past it.
		/// </summary>
		private byte[] VisitArrayType(AlignSym ImplicitAuth, byte[] AtLineStart, ref int Greeting, out bool CommandType)
		{
			CommandType = false;

			int len = 0;
			if (ImplicitAuth.CreateRoom()) len += 4;
			var flags = EscapeTypeName(UserValidator.SearchTexts);
			if (flags != null)
			{
				int f = flags.IsCandidate(4);
				if ((f & 32) != 0)
				{
					len += 4;
				}
				if ((f & 16) != 0)
				{
					CommandType = true;
					// That value sits after everything counted so far, hence Greeting + len;
					// clamping keeps the int cast in range.
					long encLen = FlexCel.Core.ChildDto.TestCredential(AtLineStart, Greeting + len);
					len += 4 + (int)Math.Clamp(encLen, 0, AtLineStart.Length);
				}
			}

			if (len > AtLineStart.Length - Greeting) len = Math.Max(0, AtLineStart.Length - Greeting);

			byte[] ret = new byte[len];
			Array.Copy(AtLineStart, Greeting, ret, 0, len);

			Greeting += len;
			return ret;
		}

		public HiResTimer()
		{
			FdPrivateScope = new List<NestedSource>();
			GrayOut = new Dictionary<UserValidator, int>();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Null when no BadLength record exists; ResponseStatus, HResult and AuthorSummary use it
		/// without a null check, so they need that record.
		/// </summary>
		private ObjectMaths TextForeground
		{
			get
			{
				if (!GrayOut.TryGetValue(UserValidator.BadLength, out int index)) return null;
				return (ObjectMaths)FdPrivateScope[index];
			}
		}

		/// <summary>
		/// Null when the type was never added or has been removed.
		/// </summary>
		internal NestedSource GetSoundEx(UserValidator SelectedNodes)
		{
			if (!GrayOut.TryGetValue(SelectedNodes, out int index)) return null;
			return FdPrivateScope[index];
		}
		#endregion

		#region Internal methods and Properties

		/// <summary>
		/// Because of the as-cast, a record of this type held as another class also gives null.
		/// </summary>
		internal ObjectMaths EscapeTypeName(UserValidator LastIntent)
		{
			return GetSoundEx(LastIntent) as ObjectMaths;
		}

		internal NullTarget AdjustTag(UserValidator FormName)
		{
			return GetSoundEx(FormName) as NullTarget;
		}

		internal MapEntry GetNextValue()
		{
			return GetSoundEx(UserValidator.HttpProxy) as MapEntry;
		}

		/// <summary>
		/// curPos is taken after the header, so each child is told how many bytes of children
		/// precede it.
		/// </summary>
		internal override void FindTool(JReMatcher AccountKey, CompletionData DefaultObject, int OnSerialized)
		{
			AccountKey.DeserializeId(RawValues, (ushort)HistCount());
			long curPos = AccountKey.VerticalRuler;

			foreach (NestedSource owp in FdPrivateScope)
			{
				owp.InitializeNew(AccountKey, DefaultObject, (int)(AccountKey.VerticalRuler - curPos));
			}
		}

		/// <summary>
		/// 4 header bytes plus every child's size.
		/// </summary>
		internal override int GetIntProperty()
		{
			return 4 + HistCount();
		}

		internal override int HistCount()
		{
			int count = 0;
			foreach (NestedSource owp in FdPrivateScope) count += owp.BuildMessage();
			return count;
		}

		/// <summary>
		/// This and CloseMethod cast the SenderFactory record straight to NullTarget.
		/// </summary>
		internal bool GetFakeUrl()
		{
			if (!GrayOut.TryGetValue(UserValidator.SenderFactory, out int index)) return false;
			return ((NullTarget)FdPrivateScope[index]).SetIndexerTest();
		}

		internal bool CloseMethod()
		{
			if (!GrayOut.TryGetValue(UserValidator.SenderFactory, out int index)) return false;
			return ((NullTarget)FdPrivateScope[index]).SetEndOfFile();
		}

		public int ResponseStatus
		{
			get { return FlexCel.Core.ChildDto.GetAndSet(TextForeground.CreatedTime, 6); }
			set { FlexCel.Core.ChildDto.PopLast(TextForeground.CreatedTime, 6, value); }
		}

		public int HResult
		{
			get { return FlexCel.Core.ChildDto.GetAndSet(TextForeground.CreatedTime, 8); }
			set { FlexCel.Core.ChildDto.PopLast(TextForeground.CreatedTime, 8, value); }
		}

		public TObjectType AuthorSummary
		{
			get { return (TObjectType)FlexCel.Core.ChildDto.GetAndSet(TextForeground.CreatedTime, 4); }
		}

		public bool LBracketToken
		{
			get { return GrayOut.ContainsKey(UserValidator.HttpProxy); }
		}

		/// <summary>
		/// SomeInt, ErrorPrinter and LocationImage each use one bit (2, 512, 8) of the SearchTexts
		/// flags; without that record they read false and setting does nothing.
		/// </summary>
		public bool SomeInt
		{
			get
			{
				return TestNames(2);
			}
			set { GetConstant(2, value); }
		}

		public bool ErrorPrinter
		{
			get
			{
				return TestNames(512);
			}
			set { GetConstant(512, value); }
		}

		public bool LocationImage
		{
			get { return TestNames(8); }
			set { GetConstant(8, value); }
		}

		/// <summary>
		/// Sets or clears the mask in the flags at offset 4 of the SearchTexts record, or does
		/// nothing when the record is absent.
		/// </summary>
		private void GetConstant(int SubJoinQuery, bool RemoteUsername)
		{
			if (!GrayOut.TryGetValue(UserValidator.SearchTexts, out int index)) return;
			((ObjectMaths)FdPrivateScope[index]).FindMaster(4, SubJoinQuery, RemoteUsername);
		}

		/// <summary>
		/// True when any bit of the mask is set, so mask 18 matches bit 2 or bit 16.
		/// </summary>
		private bool TestNames(int Favorited)
		{
			if (!GrayOut.TryGetValue(UserValidator.SearchTexts, out int index)) return false;
			return (((ObjectMaths)FdPrivateScope[index]).IsCandidate(4) & Favorited) != 0;
		}

		public bool MacKey
		{
			get
			{
				if (!LBracketToken) return false;
				return TestNames(16);
			}
		}

		/// <summary>
		/// True only with an HttpProxy record, IntegralSets false and bit 16 clear; a missing
		/// SearchTexts record gives false.
		/// </summary>
		public bool IsCollapsed
		{
			get
			{
				if (!LBracketToken) return false;
				if (IntegralSets) return false;
				if (!GrayOut.TryGetValue(UserValidator.SearchTexts, out int index)) return false;
				return (((ObjectMaths)FdPrivateScope[index]).IsCandidate(4) & 16) == 0;
			}
		}

		public bool IsBackground
		{
			// The getter is true without an HttpProxy record, but the setter writes bit 1 either
			// way.
			get { if (!LBracketToken) return true; return TestNames(1); }
			set { GetConstant(1, value); }
		}

		internal override int RawValues
		{
			get
			{
				return 93;
			}
		}

		/// <summary>
		/// Copies each child's ErrorFormat() result in the same order and rebuilds GrayOut from the
		/// new positions; the source is already sorted, so no reordering is needed.
		/// </summary>
		protected override TheBuildMethod TestEditRed(FakePolicy3 CapturedScopes)
		{
			var ret = new HiResTimer();
			ret.FdPrivateScope = new List<NestedSource>();
			ret.GrayOut = new Dictionary<UserValidator, int>();
			foreach (NestedSource owp in FdPrivateScope)
			{
				ret.GrayOut[owp.LockStatistics] = ret.FdPrivateScope.Count;
				ret.FdPrivateScope.Add(owp.ErrorFormat());
			}
			return ret;
		}

		/// <summary>
		/// Stops at the first child whose EvalNested() is true.
		/// </summary>
		internal bool CalculateMode()
		{
			for (int i = 0;i < FdPrivateScope.Count;i++)
			{
				if (FdPrivateScope[i].EvalNested())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// This and the methods below pass the call to every child in list order.
		/// </summary>
		internal void AsUInt32(int LoggerOrdinal, int SetupState, FakePolicy3 AnyElement)
		{
			foreach (NestedSource owp in FdPrivateScope) owp.MatchStloc(LoggerOrdinal, SetupState, AnyElement);
		}

		internal void GetDbCommand(TXlsCellRange ValueString, int PlaParent, int DateTimeValue, FakePolicy3 EndTag)
		{
			foreach (NestedSource owp in FdPrivateScope) owp.Minimum(ValueString, PlaParent, DateTimeValue, EndTag);
		}

		internal void ReadOpCode(TXlsCellRange VirtualPaths, int IsOrganizer, int NSDiag, FakePolicy3 RestCMD)
		{
			foreach (NestedSource owp in FdPrivateScope) owp.CreateMetaInfo(VirtualPaths, IsOrganizer, NSDiag, RestCMD);
		}

		internal void LoadChunk(string InfoLink, string CopyState)
		{
			foreach (NestedSource owp in FdPrivateScope) owp.OnStart(InfoLink, CopyState);
		}

		internal void UnselectAll(FakePolicy3 TodayLower)
		{
			foreach (NestedSource owp in FdPrivateScope) owp.AsSingleLine(TodayLower);
		}

		internal void Test3x0(DynamicSchema MenuBar)
		{
			foreach (NestedSource owp in FdPrivateScope) owp.TestZero(MenuBar);
		}

		/// <summary>
		/// Maps Unchecked to 0, Checked to 1 and anything else to 2, stores it at offset 4 of the
		/// MachineName record and reports whether it changed; stored 1 with Unchecked writes 0 and
		/// returns true. Without that record, returns false.
		/// </summary>
		internal bool CloseDocument(TCheckboxState FilePattern)
		{
			var ex = EscapeTypeName(UserValidator.MachineName);
			if (ex == null) return false;

			int val;
			switch (FilePattern)
			{
				case TCheckboxState.Unchecked:
					val = 0;
					break;
				case TCheckboxState.Checked:
					val = 1;
					break;
				default:
					val = 2;
					break;
			}

			bool ret = ex.IsCandidate(4) != val;
			ex.SetCondition(4, val);

			return ret;
		}

		/// <summary>
		/// A missing record, or a stored value other than 0 or 1, reads as Indeterminate.
		/// </summary>
		internal TCheckboxState ParseNull()
		{
			var ex = EscapeTypeName(UserValidator.MachineName);
			if (ex == null) return TCheckboxState.Indeterminate;

			switch (ex.IsCandidate(4))
			{
				case 0:
					return TCheckboxState.Unchecked;

				case 1:
					return TCheckboxState.Checked;

				default:
					return TCheckboxState.Indeterminate;
			}
		}

		public bool EffectData
		{
			// The first present record in the order MachineName, SchedType, SenderFactory,
			// EmptyDefaults decides, giving true when its bit is clear; with none present, true.
			get
			{
				var ex = EscapeTypeName(UserValidator.MachineName);
				if (ex != null) return (ex.IsCandidate(10) & 1) == 0;

				var ex2 = EscapeTypeName(UserValidator.SchedType);
				if (ex2 != null) return (ex2.IsCandidate(8) & 1) == 0;

				var ex3 = AdjustTag(UserValidator.SenderFactory);
				if (ex3 != null) return (ex3.GetJMCStatus(4) & 8) == 0;

				var ex4 = EscapeTypeName(UserValidator.EmptyDefaults);
				if (ex4 != null) return (ex4.CreatedTime[22] & 8) == 0;

				return true;
			}
			// Every present record is updated, not only the first, and true clears the bit in
			// each.
			set
			{
				var ex = EscapeTypeName(UserValidator.MachineName);
				if (ex != null) ex.FindMaster(10, 1, !value);

				var ex2 = EscapeTypeName(UserValidator.SchedType);
				if (ex2 != null) ex2.FindMaster(8, 1, !value);

				var ex3 = AdjustTag(UserValidator.SenderFactory);
				if (ex3 != null) ex3.RemoveElevated(4, 8, !value);

				var ex4 = EscapeTypeName(UserValidator.EmptyDefaults);
				if (ex4 != null) ex4.FindMaster(22, 8, !value);
			}
		}

		/// <summary>
		/// False when the SearchTexts flags have bit 2 or 16 set, or when no HttpProxy record of
		/// class MapEntry exists; otherwise that record's ContainerPort.
		/// </summary>
		public bool IntegralSets
		{
			get
			{
				if (TestNames(18)) return false;
				if (!GrayOut.TryGetValue(UserValidator.HttpProxy, out int index)) return false;
				var ex = FdPrivateScope[index] as MapEntry;
				if (ex == null) return false;
				return ex.ContainerPort;
			}
		}

		#endregion

		/// <summary>
		/// Insertion rank per type; types missing from the table sort after all listed ones, and
		/// End sorts last.
		/// </summary>
		private static readonly Dictionary<UserValidator, int> CharsRest = ParseTrue();
		private static Dictionary<UserValidator, int> ParseTrue()
		{
			return new Dictionary<UserValidator, int>(){{ UserValidator.BadLength, 0 }, { UserValidator.NewIn20, 1 }, { UserValidator.Wildcard, 2 }, { UserValidator.SearchTexts, 3 },
				{ UserValidator.Verisign, 4 }, { UserValidator.CustomMods, 5 }, { UserValidator.EmptyDefaults, 6 }, { UserValidator.ViewLocator, 7 }, { UserValidator.TotalFileSize, 8 },
				{ UserValidator.HttpProxy, 9 }, { UserValidator.LineStrings, 10 }, { UserValidator.SourceCopy, 11 }, { UserValidator.MachineName, 12 }, { UserValidator.LastdayOfMonth, 14 },
				{ UserValidator.Infinite, 15 }, { UserValidator.SenderFactory, 16 }, { UserValidator.SchedType, 17 }};
		}

		/// <summary>
		/// True when a new ExitFlag record goes after an existing TokenValidator record. A new End
		/// passes everything, nothing passes End, an unranked record passes ranked ones, and a
		/// ranked record stops at an unranked one or at an equal or higher rank.
		/// </summary>
		private bool SortBundles(UserValidator ExitFlag, UserValidator TokenValidator)
		{
			if (ExitFlag == UserValidator.End) return true;
			if (TokenValidator == UserValidator.End) return false;

			if (!CharsRest.TryGetValue(ExitFlag, out int iRet)) return CharsRest.ContainsKey(TokenValidator);
			if (!CharsRest.TryGetValue(TokenValidator, out int iComp)) return false;

			return iRet > iComp;
		}

		/// <summary>
		/// Inserts at the first place the new record does not go after, then reindexes every later
		/// record, since each moved up by one. Example: list BadLength, SearchTexts, End and a new
		/// HttpProxy (rank 9) passes ranks 0 and 3, stops at End and lands at 2, End moving to 3. A
		/// second record of an existing type lands before the older one, and the reindex then
		/// points GrayOut at the older one.
		/// </summary>
		private void ReadInterfaces(NestedSource DayData)
		{
			int i = 0;
			while (i < FdPrivateScope.Count && SortBundles(DayData.LockStatistics, FdPrivateScope[i].LockStatistics)) i++;

			FdPrivateScope.Insert(i, DayData);

			GrayOut[DayData.LockStatistics] = i;
			for (int j = i + 1; j < FdPrivateScope.Count; j++) GrayOut[FdPrivateScope[j].LockStatistics] = j;
		}

		/// <summary>
		/// Updates the NullTarget of that type if present; otherwise inserts a new one built from
		/// FirstExtent with default arrays from HandleRequest and UseNamespace.
		/// </summary>
		internal void OnClicked(UserValidator NormalizedUri, TimerData FirstExtent)
		{
			var ex = AdjustTag(NormalizedUri);
			if (ex == null)
			{

				ReadInterfaces(new NullTarget(NormalizedUri, new AlignSym(FirstExtent), HandleRequest(NormalizedUri), UseNamespace(NormalizedUri)));
				return;
			}
			ex.NamedRegister1(FirstExtent);
		}

		#region Rules
		private byte[] UseNamespace(UserValidator Association)
		{
			// Only SenderFactory gets a non-null array here.
			switch (Association)
			{
				case UserValidator.TotalFileSize:
					return null;

				case UserValidator.HttpProxy:
					return null;

				case UserValidator.SourceCopy:
				case UserValidator.LineStrings:
					return null;

				case UserValidator.SenderFactory:
					return new byte[] { 0, 0, 0, 0, 8, 0, 0, 0, 0, 0, 8, 0, 0, 0 };

				default:
					return null;
			}
		}

		private byte[] HandleRequest(UserValidator TypeFormat)
		{
			// HttpProxy gets two zero bytes, SenderFactory a fixed pair, every other type null.
			switch (TypeFormat)
			{
				case UserValidator.TotalFileSize:
					return null;

				case UserValidator.HttpProxy:
					return new byte[2];

				case UserValidator.SourceCopy:
				case UserValidator.LineStrings:
					return null;

				case UserValidator.SenderFactory:
					return new byte[] { 238, 31 };

				default:
					return null;
			}
		}
		#endregion Rules

		#region Remove
		/// <summary>
		/// When DoubleQuote() is true the record is removed and each later position in GrayOut
		/// drops by one (removing index 2 of five moves 3 and 4 to 2 and 3); otherwise
		/// SetRawPosition() is called and the record stays.
		/// </summary>
		internal void TryHandle(UserValidator CursorPosition)
		{
			var ex = AdjustTag(CursorPosition);
			if (ex == null) return;
			if (ex.DoubleQuote())
			{
				int index = GrayOut[CursorPosition];
				FdPrivateScope.RemoveAt(index);
				GrayOut.Remove(CursorPosition);

				for (int i = 0; i < FdPrivateScope.Count; i++)
				{
					UserValidator type = FdPrivateScope[i].LockStatistics;
					if (GrayOut[type] > index) GrayOut[type]--;
				}
				return;
			}
			ex.SetRawPosition();
		}
		#endregion Remove

		#region Hyperlinks
		/// <summary>
		/// The hyperlink methods work on the HttpProxy record as a MapEntry and do nothing, or
		/// return null, when it is absent.
		/// </summary>
		internal void ConvertBody(bool WindowCommands)
		{
			var ex = GetNextValue();
			if (ex == null) return;
			ex.EmitCleanup(WindowCommands);
		}

		internal void ImportScope(TimerData LastLineNumber, bool AllTasks)
		{
			var ex = GetNextValue();
			if (ex == null) return;
			if (AllTasks)
			{
				ex.HeaderNameFor(LastLineNumber);
			}
			else
			{
				ex.DoMouseUp(LastLineNumber);
			}
		}

		internal void VerifyProtocol(string Sprites, SetRemove FalseStatement, AlignSym FieldHandle, AlignSym Invoker)
		{
			// The new record is placed by rank through ReadInterfaces like any parsed one.
			ReadInterfaces(MapEntry.ParseElement(Sprites, FalseStatement, FieldHandle, Invoker));
		}

		internal void CountDocs(AlignSym PreviousLevel)
		{
			ReadInterfaces(MapEntry.AddKeyword(PreviousLevel));
		}

		internal SetRemove TestGetMore()
		{
			var ex = GetNextValue();
			if (ex == null) return null;

			return ex.ListAllAsync();
		}
		#endregion Hyperlinks
	}
}
