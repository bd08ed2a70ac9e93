/*
 * Holds name entries, each either global (CurIndent -1) or tied to a zero-based sheet. They are
 * mirrored in a CorDebug index keyed by name and sheet, so lookups need no scan. The AddTime and
 * StartReceiving overrides keep that index in step with every list change, and entries whose sheet
 * changes are re-sorted through StatusMessage8. Slot removals and copies go through DeleteNode on
 * each entry. Removed indices are recorded in a UsageProcessor obtained from a NamingRule, which
 * is then passed to ClassStart.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class IndexMap: ImageTag<FakePolicy>, NodeSubsystems
	{
		[WeakRef]
		[Borrower]
		internal readonly Model4 RootDirectory;

		private readonly CorDebug PlusRole = new CorDebug();
		public IndexMap(Model4 IdentifierType)
		{
			RootDirectory = IdentifierType;
		}

		/// <summary>
		/// Bit 32 of the option flags marks an internal name, and such names call AddVirtuals on
		/// the model.
		/// </summary>
		private static void TestDistinctE(int SpaRoom10, Model4 NewLineType)
		{
			if ((SpaRoom10 & 32) != 0)
				NewLineType.AddVirtuals();
		}

		/// <summary>
		/// An index at or past the last slot means the entry was appended, so its position can be
		/// stored directly; any other index leaves positions stale.
		/// </summary>
		internal override void AddTime(FakePolicy WriteCallCount, int IsMainAssembly)
		{
            PlusRole.GetAtIndex(WriteCallCount, (IsMainAssembly >= (RestCMD - 1)));
		}

        /// <summary>
        /// Removing the last slot leaves the stored positions valid.
        /// </summary>
        internal override void StartReceiving(FakePolicy CancelAdjust, int CreatedDate)
		{
            PlusRole.TDivEx(CancelAdjust, CreatedDate == (RestCMD - 1));
		}

		internal void CreateGeneric(TXlsCellRange ButtonWidget, int ServiceUris, int ToolToolBar, CreateBug FormKey)
		{
			for (int i = 0; i < RestCMD; i++)
				if (this[i] != null) this[i].VisitConstant(ButtonWidget, ServiceUris, ToolToolBar, FormKey);				
		}

        internal void OnErrorMessage(TXlsCellRange ControlWorkQ, int Configurates, int Battery, CreateBug ModuleCompiled)
		{
			for (int i = 0; i < RestCMD; i++)
                if (this[i] != null) this[i].TrueAndFalse(ControlWorkQ, Configurates, Battery, ModuleCompiled);									
		}

		internal void IsCommandFor(string SimpleVersion, string DoIndent)
		{
			for (int i = 0; i < RestCMD; i++)
				if (this[i] != null) this[i].ObtainLock(SimpleVersion, DoIndent);				
		}

		/// <summary>
		/// First runs DeleteNode on each existing entry for CurrentTool new slots at ResetPalette.
		/// Then, for each source entry that MultipleTypes picks for CurrentPage, it makes one copy
		/// per new slot (BoolObjN = ResetPalette + j) and appends any copy not already present. The
		/// internal Filter_DataBase name is copied only when HeaderText is true. A negative
		/// CurrentPage copies nothing.
		/// </summary>
		internal void GetLines3(int CurrentPage, int ResetPalette, int CurrentTool, CreateBug ElementCount, bool HeaderText)
		{
			int cnt = ElementCount.AllTargets.RestCMD;

			for (int i = RestCMD - 1; i >= 0; i--)
				MixinImportant(this[i],ResetPalette, CurrentTool);

			for (int i = 0; i < cnt; i++)
			{
				if (CurrentPage >= 0 && MultipleTypes(CurrentPage, ElementCount, i))
				{
					if (HeaderText || ElementCount.AllTargets[i].RequiresSSL != TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase))
					{
						for (int j = 0; j < CurrentTool; j++)
						{
							ElementCount.BoolObjN = ResetPalette + j;
							FakePolicy d = (ItemsSample.CreateMatch(ElementCount.AllTargets[i], ElementCount) as FakePolicy).LongSize(ElementCount);

							// Skips a copy whose name already exists at that slot, so repeating
							// the copy adds no duplicates.
							if (!OnFileActivity(ElementCount.BoolObjN, d.RequiresSSL))
							{
								UpdateRules(d);
							}

                            TestDistinctE(ElementCount.AllTargets[i].Members, RootDirectory);
						}							
					}
				}
			}
		}

		/// <summary>
		/// CurIndent is part of the index key, so an entry whose value DeleteNode changed must be
		/// re-sorted.
		/// </summary>
		private void MixinImportant(FakePolicy ReadTimeout, int DumbName, int BeginLine)
		{	
			int old = ReadTimeout.CurIndent;
			ReadTimeout.DeleteNode(DumbName, BeginLine);

			if (old != ReadTimeout.CurIndent)	
			{
				PlusRole.StatusMessage8(ReadTimeout);
			}
		}

		/// <summary>
		/// An entry qualifies when it is not flagged ArrowToken, and either it belongs to IsRoot or
		/// it meets three conditions. It is global, its ReadAttribute result equals OffsetComparer,
		/// and no entry of that name exists yet at ForPattern. xls stays null when MessageElement
		/// is null.
		/// </summary>
		private bool MultipleTypes(int IsRoot, CreateBug RouteIterator, int CurrentManager)
		{
			ExcelFile xls = null;
			if (RouteIterator.MessageElement != null)
				xls = RouteIterator.MessageElement.CreatingStream;

			if (RouteIterator.AllTargets[CurrentManager].ArrowToken)
				return false;
			
			return (RouteIterator.AllTargets[CurrentManager].CurIndent == IsRoot) 
				|| ((RouteIterator.AllTargets[CurrentManager].CurIndent == -1)
				&& (RouteIterator.AllTargets[CurrentManager].ReadAttribute(xls) == RouteIterator.OffsetComparer)
				&& !OnFileActivity(RouteIterator.ForPattern, RouteIterator.AllTargets[CurrentManager].RequiresSSL));		
		}

        private bool OnFileActivity(int MsDateUtc, string ShowMinButton)
		{
			return PlusRole.ToBool(ShowMinButton, MsDateUtc) != null;
		}

		internal FakePolicy LoadResources(int UniqueKey, string DrawChart)
		{
			return PlusRole.ToBool(DrawChart, UniqueKey);
		}

		internal int TimeInsert(int PaidDate, string OkCommand)
		{
			return PlusRole.ParseOptions(this, OkCommand, PaidDate);
		}

        /// <summary>
        /// Goes through the indexer so the hooks unregister the old entry and register its
        /// replacement.
        /// </summary>
        private void InspectPackage(int PaddingTop)
		{
			this[PaddingTop] = this[PaddingTop].GetMethods();
		}

        internal static bool AppendArgument(int MaxSideLength)
		{
			return true;
		}

		/// <summary>
		/// Handles AsToken slots starting at QualifiedName; for example, 2 and 3 cover CurIndent 2
		/// through 4. Walking from the end keeps lower indices valid as entries are removed. An
		/// entry in the range is removed and logged if the counters do not mark it used; a used one
		/// becomes global and is re-sorted. Entries outside the range get DeleteNode with a
		/// negative count.
		/// </summary>
		internal void IsSimpleEvent(int QualifiedName, int AsToken, NamingRule ProgressColour)
		{
			UsageProcessor counters = ProgressColour.EqualsTest(QualifiedName, AsToken);
			for (int i = RestCMD - 1; i >= 0; i--)
			{
				if ((this[i].CurIndent >= QualifiedName) && (this[i].CurIndent < QualifiedName + AsToken))
				{
					if (!counters.InvokeCompiler(i) && AppendArgument(i))
					{
						Restore(i);
						counters.AddPartCommand(i);
					}
					else if (this[i].CurIndent != -1)
					{
						this[i].CurIndent = -1;
						PlusRole.StatusMessage8(this[i]);
					}
				}
				else
					MixinImportant(this[i], QualifiedName, 0 - AsToken);				
			}

			// The recorded shifts are passed to ClassStart only when at least one entry was
			// removed.
			if (counters.BackTitle)
				ProgressColour.ClassStart(QualifiedName, AsToken, counters);
		}

		internal void GetPattern(int PolicyUrl, int PropInt, UsageProcessor DataUri)
		{
			for (int i = RestCMD - 1; i >= 0; i--)
				if (this[i].CurIndent < PolicyUrl || this[i].CurIndent >= PolicyUrl + PropInt)				
					this[i].GetArgs(DataUri);				
		}

		/// <summary>
		/// Adds or replaces a name and returns its list index. A name already present with the same
		/// sheet is overwritten in place with no further checks. A new name must not clash with a
		/// table name and must be valid unless Proc is set; it is then appended.
		/// </summary>
		internal int SetScope(TXlsNamedRange FormattedPhone, ExcelFile FloatGlobalId, Model4 BaseAddress)
		{
			bool isInternal;
			bool valid = TXlsNamedRange.IsValidRangeName(FormattedPhone.Name, out isInternal);
			if (isInternal)	FormattedPhone.OptionFlags |= 32;

			int index = PlusRole.ParseOptions(this, FormattedPhone.Name, FormattedPhone.NameSheetIndex);
			if (index >= 0)
			{
				this[index] = new(FormattedPhone, FloatGlobalId, BaseAddress);
				return index;
			}

			CurriedLambda(FormattedPhone.Name, BaseAddress);

			if (!valid && !FormattedPhone.Proc)
				XlsMessages.ThrowException(XlsErr.ErrInvalidNameForARange, Convert.ToString(FormattedPhone.Name, CultureInfo.CurrentCulture));

			UpdateRules(new(FormattedPhone, FloatGlobalId, BaseAddress));
            TestDistinctE(FormattedPhone.OptionFlags, BaseAddress);
			
			return RestCMD - 1;
		}

		/// <summary>
		/// Appends the entry unless one with the same name and key exists. OldState gets the index
		/// either way, and the return value says whether the entry was added.
		/// </summary>
		internal bool TestTableSas(FakePolicy HttpOnly, out int OldState)
		{
			int index = PlusRole.ParseOptions(this, HttpOnly.RequiresSSL, HttpOnly.CurIndent);
			if (index >= 0)
			{
				OldState = index;
				return false;
			}

			UpdateRules(HttpOnly);
			OldState = RestCMD - 1;

			return true;
		}

		/// <summary>
		/// Replaces the entry at ToolLayer after validating the name and index. For non-internal
		/// names, the same name and sheet may exist only at ToolLayer itself and may not match a
		/// table name. Error messages use one-based positions.
		/// </summary>
		internal void TextChanged(int ToolLayer, TXlsNamedRange NtlmSupport, ExcelFile SitePrecedence, Model4 IsBsonMaxKey)
		{
			bool isInternal;
			if (!TXlsNamedRange.IsValidRangeName(NtlmSupport.Name, out isInternal))
				XlsMessages.ThrowException(XlsErr.ErrInvalidNameForARange, Convert.ToString(NtlmSupport.Name, CultureInfo.CurrentCulture));
			if (ToolLayer < 0 || ToolLayer >= RestCMD)
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, ToolLayer, "Index", 0, RestCMD - 1);

			if (!isInternal)
			{
				int oldIndex = PlusRole.ParseOptions(this, NtlmSupport.Name, NtlmSupport.NameSheetIndex);
				if (oldIndex >= 0 && oldIndex != ToolLayer)
					XlsMessages.ThrowException(XlsErr.ErrNameAlreadyExistsAtDifferentIndex, Convert.ToString(NtlmSupport.Name, CultureInfo.CurrentCulture), oldIndex + 1, ToolLayer + 1);
				
				CurriedLambda(NtlmSupport.Name, IsBsonMaxKey);
			}

			if (isInternal)	NtlmSupport.OptionFlags |= 32;

			this[ToolLayer] = new(NtlmSupport, SitePrecedence, IsBsonMaxKey);
			TestDistinctE(NtlmSupport.OptionFlags, IsBsonMaxKey);
		}

		private static void CurriedLambda(string UnixEpoch, Model4 NewListName)
		{
			if (NewListName.Validators.QuitClicked(UnixEpoch))
			{
				XlsMessages.ThrowException(XlsErr.ErrNameCantBeNamedSameAsATable, Convert.ToString(UnixEpoch, CultureInfo.CurrentCulture));
			}
		}
		
		/// <summary>
		/// Deletes the entry at ListStore when the counters show it unused, and reports the shift
		/// through ClassStart. A used entry is instead replaced by its GetMethods result.
		/// </summary>
		internal void GetDocument(int ListStore, NamingRule ByStreams)
		{
			if (ListStore < 0 || ListStore >= RestCMD)
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, ListStore, "Index", 0, RestCMD - 1);

			UsageProcessor counters = ByStreams.EqualsTest(-1, 0);
			if (!counters.InvokeCompiler(ListStore) && AppendArgument(ListStore))
			{
				Restore(ListStore);
				counters.AddPartCommand(ListStore);
                ByStreams.ClassStart(-1, 0, counters);
			}
			else
			{
				InspectPackage(ListStore);
			}
		}

		/// <summary>
		/// Removes, from the end down, each entry that the counters do not mark used and that is
		/// not MemberFinder, then reports the removals. It indexes this list up to
		/// counters.MaximumAge - 1.
		/// </summary>
		internal void GetByOffset(NamingRule ControlPoints)
		{
			UsageProcessor counters = ControlPoints.EqualsTest(-1, 0);
			for (int i = counters.MaximumAge - 1; i >= 0; i--)
			{
				if (!counters.InvokeCompiler(i) && !this[i].MemberFinder && AppendArgument(i))
				{
					Restore(i);
					counters.AddPartCommand(i);
				}
			}
			if (counters.BackTitle)
				ControlPoints.ClassStart(-1, 0, counters);
		}

		/// <summary>
		/// Global entries qualify. Otherwise PurgeStorage is one-based, so sheet 1 matches
		/// CurIndent 0.
		/// </summary>
		private bool CreateDirsTest(FakePolicy ADouble, int PurgeStorage)
		{
			if (ADouble.CurIndent < 0) return true;

			return ADouble.CurIndent == PurgeStorage - 1;
		}

		/// <summary>
		/// Linear search ignoring case. When nothing matches, it appends a new entry from
		/// MakeCodedRID and returns its index.
		/// </summary>
		internal int MiDarkBlue(string ArrayLength, int IsUserDefined, bool EnumBraceStyle)
		{
			for (int i = 0; i < RestCMD; i++)
			{	
				FakePolicy dummy = this[i];

				if (CreateDirsTest(dummy, IsUserDefined) && String.Equals(dummy.RequiresSSL, ArrayLength, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}

			UpdateRules(FakePolicy.MakeCodedRID(ArrayLength, EnumBraceStyle));
			return RestCMD - 1;
		}

		/// <summary>
		/// Among entries named IsOrganizer.Unresolved, fills QnAServices on the lowest-index one
		/// where it is still null. The callback returns false so every match is visited.
		/// </summary>
		internal void WhenStarted(AspHelper IsOrganizer)
		{
			if (IsOrganizer == null || RestCMD == 0) return;

			int Local_mindx = -1;

			GetIndexes(IsOrganizer.Unresolved, delegate(int ChainIndex)
			{
				if (this[ChainIndex].QnAServices == null)
				{
					if (Local_mindx == -1 || Local_mindx > ChainIndex)	Local_mindx = ChainIndex;
				}
				return false;
			});

			if (Local_mindx >= 0)
			{
				this[Local_mindx].QnAServices = IsOrganizer.ActionMessage;
			}
		}

		public void GetIndexes(string IsForwarder, Func<int, bool> Endtime)
		{
			PlusRole.WriteNewEpoch(this, IsForwarder, Endtime);
		}

		/// <summary>
		/// Classification is one-based. When no entry exists at that sheet and MessageCount is set,
		/// the lookup falls back to the global entry.
		/// </summary>
		public int GetObject(string Humidity, int Classification, bool MessageCount)
		{
			int ind =  PlusRole.ParseOptions(this, Humidity,  Classification - 1);
			if (ind >= 0) return ind;
			
			if (!MessageCount) return -1;
			return PlusRole.ParseOptions(this, Humidity, -1);		
		}

        /// <summary>
        /// Stamps each entry with its current list index.
        /// </summary>
        public void ValidateCookie()
		{
			for (int i = RestCMD - 1; i >=0; i--)
			{
                this[i].SessionKey = i;
			}
		}

		internal bool CreateStepper(string RollbackCalled)
		{
			return PlusRole.ReadChars(RollbackCalled);
		}
	}
}
