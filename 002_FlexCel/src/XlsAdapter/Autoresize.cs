/*
 * Keeps an ordered list of FirstClass entries, a case-insensitive sorted name map of FirstClass
 * entries, and per-owner lists of QuartzServer items, and adjusts them when ranges are copied,
 * inserted or deleted. MyLogger owns the ordered list and removes or renames the matching key in a
 * MachineKeyUtil whenever it drops or renames an entry. MachineKeyUtil makes names unique by
 * numbering a trailing digit suffix and hands out ids that only grow. AutoHideBox shifts, clones
 * and discards its items, dropping any whose row or column falls to zero or below.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MyTable
	{
		#region Private
		internal readonly EventProps OutputPolicy = new EventProps();
		internal readonly EventTable SecurePrompt = new EventTable();
		#endregion
	}

	internal class MyLogger
	{
		#region Public Methods

		internal void UpdateRules(FirstClass CurLength)
		{
			Attachment.Add(CurLength);
		}

		public int IsGetter =>Attachment.Count;

		public FirstClass this[int FaultedMessage] => Attachment[FaultedMessage];

		/// <summary>
		/// Works in two passes. Each copy is appended to UserID with zero offsets and adjusted
		/// against its source with the empty range (0,0,-1,-1). ResolveCopy runs only after every
		/// copy has been added and adjusted.
		/// </summary>
		internal void ParseBlobEntry(MyLogger UserID, OperatorCast HttpBadRequest)
		{
			for (int i = 0; i < IsGetter; i++)
			{
				UserID.UpdateRules(Attachment[i].UpdateReplica(HttpBadRequest, 0, 0));
				UserID.LastYYValue.AdjustCopy(HttpBadRequest, 0, 0, new TXlsCellRange(0, 0, -1, -1), Attachment[i]);
			}

			for (int i = 0; i < IsGetter; i++)
			{
				UserID[i].ResolveCopy(HttpBadRequest);
			}
		}

		/// <summary>
		/// This is the entry UpdateRules appended last, which callers read straight after
		/// appending. On an empty list the index is -1, and List throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public FirstClass LastYYValue => Attachment[Attachment.Count - 1];

		/// <summary>
		/// Uses FindWord1, which scans in list order, so when several entries accept the position,
		/// the earliest one supplies the FdLiteral; none gives an empty string.
		/// </summary>
		internal string DecodeHex(int Member2, int Whatever)
		{
			FirstClass TempItem = FindWord1(Member2, Whatever);
			if (TempItem == null) return "";
			return TempItem.FdLiteral;
		}

		internal FirstClass FindWord1(int GlobalLock, int VisualElement)
		{
			for (int i = 0; i < IsGetter; i++)
			{
				if (Attachment[i].MoveOffsetTo(GlobalLock, VisualElement)) return Attachment[i];
			}
			return null;
		}

		/// <summary>
		/// Keys are removed from the map before the list is cleared, since the list is what
		/// supplies each Image884 key.
		/// </summary>
		public void IntConst(MachineKeyUtil BookingPlace)
		{
			for (int i = 0; i < IsGetter; i++)
			{
				BookingPlace.Remove(Attachment[i].Image884);
			}
			Attachment.Clear();
		}

		/// <summary>
		/// Ordinal, case-sensitive match on ValueOf; an unmatched name is returned unchanged, so
		/// callers can pass any name through.
		/// </summary>
		public string IsReplica(string HasClrType)
		{
			for (int i = 0; i < Attachment.Count; i++)
				if (Attachment[i].ValueOf == HasClrType) return Attachment[i].Image884;
			return HasClrType;
		}

		internal string FreeLibrary(string NLogDir, TXlsCellRange ToolName)
		{
			for (int i = 0; i < Attachment.Count; i++)
				if (Attachment[i].ValueOf == NLogDir && ToolName.Contains(Attachment[i].Customers, Attachment[i].SeatTypes)) return Attachment[i].Image884;
			return NLogDir;
		}

		/// <summary>
		/// Walks from the end, so RemoveAt at i leaves the unvisited indexes 0..i-1 in place.
		/// SetUsed reports through NeedDelete whether the entry goes, and its key then leaves the
		/// map at Reviews.SizeLimit.SourceSpanVar.
		/// </summary>
		public void RunEmbedded(TXlsCellRange Deletejob, int ThirdItem, int InitString, OperatorCast Reviews)
		{
			for (int i = IsGetter - 1; i >= 0; i--)
			{
				Attachment[i].SetUsed(Deletejob, ThirdItem, InitString, Reviews, out bool NeedDelete);
				if (NeedDelete)
					DeleteTable(i, Reviews.SizeLimit.SourceSpanVar);
			}
		}

		void DeleteTable(int DefaultLayout, MachineKeyUtil ExceptionCode)
		{
			ExceptionCode.Remove(Attachment[DefaultLayout].Image884);
			Attachment.RemoveAt(DefaultLayout);
		}

		/// <summary>
		/// Matches Image884 exactly and case-sensitively, unlike the map, and reports
		/// ErrTableNotFound when nothing matches.
		/// </summary>
		internal void WriteZero(string FavoriteCheese, MachineKeyUtil IsExecuting)
		{
			for (int i = 0; i < IsGetter; i++)
				if (Attachment[i].Image884 == FavoriteCheese)
				{
					DeleteTable(i, IsExecuting);
					return;
				}
			FlxMessages.ThrowException(FlxErr.ErrTableNotFound, FavoriteCheese);
		}

		/// <summary>
		/// A rename that only changes letter case skips CheckValidName. RenameInplace runs first,
		/// so an unknown old name is reported before the map changes. RenameKey may then renumber
		/// LongValue and hands the final name back through the ref.
		/// </summary>
		internal void EnumValue(string AdjustTime, ref string LongValue, MachineKeyUtil MaxDistance, Func<string, bool> LetKeyword)
		{
			if (!string.Equals(AdjustTime, LongValue, StringComparison.OrdinalIgnoreCase))
				FirstClass.CheckValidName(LongValue);

			RenameInplace(AdjustTime, LongValue);
			MaxDistance.RenameKey(AdjustTime, ref LongValue, LetKeyword);
		}

		void RenameInplace(string LineId, string FixedToken)
		{
			for (int i = 0; i < IsGetter; i++)
			{
				if (string.Equals(Attachment[i].Image884, LineId, StringComparison.OrdinalIgnoreCase))
				{
					Attachment[i].FdLiteral = FixedToken;
					Attachment[i].Image884 = Attachment[i].FdLiteral;
					return;
				}
			}
			FlxMessages.ThrowException(FlxErr.ErrTableNotFound, LineId);
		}

		/// <summary>
		/// Walks backwards, so copies appended inside the loop are never revisited. An entry wholly
		/// inside the source gets IsAcquired copies downward and TestContext copies rightward. The
		/// row offset is ReadEmailIndex - Top + RowCount*j: Top 2, RowCount 3 and destination 10
		/// give offsets 8, 11, 14. Any insert mode but the default and NoneRight also shifts the
		/// original through PaddedValue.
		/// </summary>
		public void GetFavorites(TXlsCellRange GeneratedCss, int ReadEmailIndex, int MovedItems, int IsAcquired, int TestContext,
			TRangeCopyMode VerifiedEmail, TFlxInsertMode EndRegex, OperatorCast Relatives)
		{
			for (int i = IsGetter - 1; i >= 0; i--)
			{
				if (VerifiedEmail !=TRangeCopyMode.None && Attachment[i].Contains(GeneratedCss))
				{
					for (int j = 0; j < IsAcquired; j++)
					{
						UpdateRules(Attachment[i].UpdateReplica(Relatives, ReadEmailIndex - GeneratedCss.Top + GeneratedCss.RowCount * j, 0));
						LastYYValue.AdjustCopy(Relatives, ReadEmailIndex - GeneratedCss.Top + GeneratedCss.RowCount * j, 0, GeneratedCss, Attachment[i]);
					}

					for (int j = 0; j < TestContext; j++)
					{
						UpdateRules(Attachment[i].UpdateReplica(Relatives, 0, MovedItems - GeneratedCss.Left + GeneratedCss.ColCount * j));
						LastYYValue.AdjustCopy(Relatives, 0, MovedItems - GeneratedCss.Left + GeneratedCss.ColCount * j, GeneratedCss, Attachment[i]);
					}
				}

				if (EndRegex != default(TFlxInsertMode) && EndRegex != TFlxInsertMode.NoneRight)
					Attachment[i].PaddedValue(GeneratedCss.GenConstant(ReadEmailIndex, MovedItems, EndRegex), IsAcquired, TestContext, Relatives);
			}
		}

		public void SimpleRuleTest(FLOAT10 EndpointFilter)
		{
			int TempServerCount = Attachment.Count;
			for (int i = 0; i < TempServerCount; i++)
				Attachment[i].AlphaTest(EndpointFilter);
		}

		internal TFlxFormat ReadUInt8(ExcelFile DaysFormat, TFlxFormat ThreadStack, int PrivateBinPath, int MaxServerCount, VBLexerMemento IsExtracted)
		{
			FirstClass found1 = FindWord1(PrivateBinPath, MaxServerCount);


			if (found1 == null) return null;
			return found1.SetCheckSum(DaysFormat, PrivateBinPath, MaxServerCount, ThreadStack, IsExtracted);
		}

		public void ShouldBeSameAs(string Sprites, string IndexValue)
		{
			for (int i = 0; i < Attachment.Count; i++)
				Attachment[i].MarkFaulted(Sprites, IndexValue);
		}

		#endregion

		readonly List<FirstClass> Attachment = new List<FirstClass>();
	}

	internal class MachineKeyUtil
	{
		public int BodyHandler =>ModelParent.Count;
		private int GeneratorLock;

		/// <summary>
		/// A name absent from the map is returned unless DateTimeLocal returns true for it; then
		/// the first free numbered form is tried and the loop repeats. A name already in the map is
		/// split into base and number. The highest number for that base across all keys is found,
		/// and one past it is returned: with Table1 and Table2 present, asking for Table1 gives
		/// Table3.
		/// </summary>
		private string Ensure(string IsMasterResult, Func<string, bool> DateTimeLocal)
		{
			string Name = IsMasterResult;
			int ixName;
			while (true)
			{
				ixName = ModelParent.IndexOfKey(Name);
				if (ixName >= 0)
					break;

				if (DateTimeLocal == null || !DateTimeLocal(Name))
					return Name;

				Name = IsMasterResult + (FillPath(DateTimeLocal, IsMasterResult, 0) + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			GetPath(Name, out string BaseName, out long Count);

			// Names that share a base name need not sit next to each other, as names of another
			// base can sort between them. Scanning every key finds the highest number in use.
			for (int i = ixName + 1; i < ModelParent.Count; i++)
			{
				AccessPath(i, BaseName, ref Count);
			}

			for (int i = ixName - 1; i >= 0; i--)
			{
				AccessPath(i, BaseName, ref Count);
			}

			Count = FillPath(DateTimeLocal, BaseName, Count);
			return BaseName + (Count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Raises ValueIndexes while UserStateId returns true for the base plus ValueIndexes+1, so
		/// the base plus result+1 is the first name it rejects. A null predicate returns the input
		/// unchanged.
		/// </summary>
		private static long FillPath(Func<string, bool> UserStateId, string ReplicaSetName, long ValueIndexes)
		{
			while (UserStateId != null && UserStateId(ReplicaSetName + (ValueIndexes + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)))
			{
				ValueIndexes++;
			}

			return ValueIndexes;
		}

		private bool AccessPath(int ValueInt, string SnapshotTime, ref long CurrentSchemas)
		{
			GetPath(ModelParent.Keys[ValueInt], out string BaseName, out long Count);
			if (!string.Equals(BaseName, SnapshotTime, StringComparison.OrdinalIgnoreCase)) return false;
			if (Count > CurrentSchemas) CurrentSchemas = Count;
			return true;
		}

		/// <summary>
		/// Splits off a trailing run of digits: Table12 gives Table and 12, Table gives Table and
		/// 1, and null or empty gives an empty base and 0. A digit run too large for a long makes
		/// Convert.ToInt64 throw OverflowException.
		/// </summary>
		private static void GetPath(string NotIgnored, out string DailyToken, out long MojePrezime)
		{
			DailyToken = "";
			MojePrezime = 0;
			if (string.IsNullOrEmpty(NotIgnored)) return;

			int iFirstDigit = NotIgnored.Length - 1;
			for (; iFirstDigit >= 0 && char.IsDigit(NotIgnored, iFirstDigit); iFirstDigit--)
				;

			DailyToken = NotIgnored.Substring(0, iFirstDigit + 1);
			if (iFirstDigit + 1 >= NotIgnored.Length)
			{
				MojePrezime = 1;
				return;
			}

			MojePrezime = Convert.ToInt64(NotIgnored.Substring(iFirstDigit + 1));
		}

		public int ComputeWidth()
		{
			GeneratorLock++;
			return GeneratorLock;
		}

		public void StopListening(int FunctionToken)
		{
			if (FunctionToken > GeneratorLock) GeneratorLock = FunctionToken;
		}

		/// <summary>
		/// Ensure picks a name absent from the map before Add, which throws on a duplicate key. The
		/// entry's LocaleENUS raises the id counter so later ids exceed it.
		/// </summary>
		public void GetCsrfToken(FirstClass SlidingTimeout, Func<string, bool> ItemLayouts)
		{
			SlidingTimeout.Image884 = Ensure(SlidingTimeout.Image884, ItemLayouts);
			SlidingTimeout.FdLiteral = SlidingTimeout.Image884;
			ModelParent.Add(SlidingTimeout.Image884, SlidingTimeout);
			if (SlidingTimeout.LocaleENUS > GeneratorLock) GeneratorLock = SlidingTimeout.LocaleENUS;
		}

		public void Remove(string IsEndElement)
		{
			ModelParent.Remove(IsEndElement);
		}

		public int Consume(string Calendarname)
		{
			return ModelParent.IndexOfKey(Calendarname);
		}

		public bool InitProperties(string ExtentHeight)
		{
			return ModelParent.ContainsKey(ExtentHeight);
		}

		public bool GetLinePoints(string TypeProperty, out FirstClass AllPlans)
		{
			return ModelParent.TryGetValue(TypeProperty, out AllPlans);
		}

		/// <summary>
		/// The ordinal case-insensitive comparer makes Table1 and TABLE1 one key.
		/// </summary>
		readonly SortedList<string, FirstClass> ModelParent = new SortedList<string, FirstClass>(StringComparer.OrdinalIgnoreCase);

		public Guid GzipEchoValue(string SymMethod)
		{
			if (!ModelParent.TryGetValue(SymMethod, out FirstClass Mutable)) FlxMessages.ThrowException(FlxErr.ErrTableNotFound, SymMethod);
			return Mutable.ReplyAction;
		}

		/// <summary>
		/// The old key is removed before Ensure runs, so a case-only rename finds no clash and
		/// keeps the requested text. Any other clash gets a numbered name, written to BoundType,
		/// both name fields and the new key.
		/// </summary>
		internal void RenameKey(string IsArbiterOnly, ref string BoundType, Func<string, bool> HadErrors)
		{
			if (!ModelParent.TryGetValue(IsArbiterOnly, out FirstClass Ping)) FlxMessages.ThrowException(FlxErr.ErrTableNotFound, IsArbiterOnly);
			ModelParent.Remove(IsArbiterOnly);
			BoundType = Ensure(BoundType, HadErrors);
			Ping.FdLiteral = BoundType;
			Ping.Image884 = Ping.FdLiteral;
			ModelParent.Add(Ping.FdLiteral, Ping);
		}
	}

	#region AutoHideBox
	internal class AutoHideBox
	{
		#region Private members
		internal TXlsxAttribute[] SelectVarCount;
		#endregion

		#region Internal Methods
		/// <summary>
		/// Gives Indexed a new array with the same elements, unless the source array is null, and
		/// appends a Clone of each item in order, keeping any items Indexed already had.
		/// </summary>
		internal void MapReduce(AutoHideBox Indexed, OperatorCast OptionalValue)
		{
			if (SelectVarCount != null)
			{
				Indexed.SelectVarCount = new TXlsxAttribute[SelectVarCount.Length];
				Array.Copy(SelectVarCount, 0, Indexed.SelectVarCount, 0, SelectVarCount.Length);
			}

			Indexed.Warmth.Capacity = Warmth.Capacity;
			foreach (QuartzServer a in Warmth)
			{
				Indexed.Warmth.Add(a.Clone(OptionalValue));
			}
		}

		/// <summary>
		/// Walks backwards, so RemoveAt keeps unvisited indexes valid. When either offset is
		/// negative, an item whose cell lies in the range is dropped. RoleIndexMask is 1-based, so
		/// row 5, column 3 is tested as 4, 2. Otherwise the item is shifted and then dropped if it
		/// ends at row or column zero or below.
		/// </summary>
		internal void AddTime(TXlsCellRange PreRequestHook, int OffsetWidth, int SigningHost, OperatorCast SourceBarValue)
		{
			for (int i = ShowMinimized - 1; i >= 0; i--)
			{
				if ((OffsetWidth < 0 || SigningHost < 0) && PreRequestHook.Contains(Warmth[i].RoleIndexMask.Row - 1, Warmth[i].RoleIndexMask.Col - 1))
				{
					Warmth.RemoveAt(i);
					continue;
				}

				Warmth[i].AddDelta(PreRequestHook, OffsetWidth, SigningHost, SourceBarValue);
				if (Warmth[i].RoleIndexMask.Row <= 0 || Warmth[i].RoleIndexMask.Col <= 0)
				{
					Warmth.RemoveAt(i);
				}
			}
		}



		/// <summary>
		/// Drops any item that CopyConstant leaves at row or column zero or below.
		/// </summary>
		internal void IsInReplace1(TXlsCellRange IoTHubDeviceId, int MsDateUtc, int Placement, OperatorCast RunProjections)
		{
			for (int i = ShowMinimized - 1; i >= 0; i--)
			{
				Warmth[i].CopyConstant(IoTHubDeviceId, MsDateUtc, Placement, RunProjections);

				if (Warmth[i].RoleIndexMask.Row <= 0 || Warmth[i].RoleIndexMask.Col <= 0)
				{
					Warmth.RemoveAt(i);
				}
			}
		}

		internal int ShowMinimized => Warmth.Count;

		#endregion

		#region Public Members

		public QuartzServer CreateTest()
		{
			QuartzServer ClonedHint = new QuartzServer();
			Warmth.Add(ClonedHint);
			return ClonedHint;
		}

		internal readonly List<QuartzServer> Warmth = new List<QuartzServer>();
		#endregion
	}

	#endregion
}
