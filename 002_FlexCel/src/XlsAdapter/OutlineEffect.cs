/*
 * Holds ResolvedEvent entries built from TXlsNamedRange names, plus a DualConverter index for
 * lookup by name and sheet. Add, replace and copy paths check the name rules, then keep the index
 * updated through the insert and delete overrides, and through ContainsItem when an entry's sheet
 * changes. Sheet-range changes either shift entries or pass them to DynamicSchema actions that are
 * committed through HttpCache.NameEndsWith. Storing a name with option flag 32 triggers IsZero on
 * the table style data.
 */
using System;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal class OutlineEffect: GeoNearStats<ResolvedEvent>, FlexCel.Core.ComplexItem{
		/// <summary>
		/// Marked WeakRef and Borrower; this is the table style data whose IsZero is called for
		/// names flagged 32.
		/// </summary>
		[FlexCel.Core.WeakRef]
		[FlexCel.Core.Borrower]
		internal readonly TCustomTableStyleData		DataOffset;
		
		/// <summary>
		/// Name-and-sheet index over this list; every lookup in this class goes through it.
		/// </summary>
		private readonly DualConverter				ETagKey = new DualConverter();

		public OutlineEffect(TCustomTableStyleData QueryPath): base()
		{
			DataOffset = QueryPath;	
		}		

		private static void ResolveUrl(int SourceFiles, TCustomTableStyleData AllEvents1)
		{
			// Flag 32 is set on system names by ShortenThis and AsString.
			if (( SourceFiles & 32) != 0)
				AllEvents1.IsZero();			
		}

	
		internal override void MapToBsonValue(ResolvedEvent Optimisation, int ValuePlusOne)
		{
			// The flag is true when the position is at or past the last entry. With 5 entries,
			// positions 4 and up give true.
			ETagKey.Substitute1(Optimisation, (ValuePlusOne >= LoadedSchemas - 1));
		}

		internal override void DisposeScript(ResolvedEvent CuisinesIndian, int ScopeVariables)
		{
			// True only when the removed position is exactly the last one.
			ETagKey.RuleTypeFor(CuisinesIndian, ScopeVariables == LoadedSchemas - 1);
		}
			
		internal void Adjust(FlexCel.Core.TXlsCellRange OutlineWidth, int PrivateRead, int PreRequest, FakePolicy3 ReceiveCalls)
		{
			// Forwards UploadStreams to every non-null entry; ToNative and PromptForAuth below
			// follow the same loop.
			for (int i=0; i < LoadedSchemas ; i++)
			{
				ResolvedEvent FId = (ResolvedEvent)this[i];

				if (FId != null)
					FId.UploadStreams(OutlineWidth, PrivateRead, PreRequest, ReceiveCalls);
			}
		}

		internal void ToNative(FlexCel.Core.TXlsCellRange DuplicateLayer, int Policies, int LogUsername, FakePolicy3 ShowBaseTypes)
		{
			for (int i=0; i < LoadedSchemas ; i++)
			{
				ResolvedEvent FId = (ResolvedEvent)this[i];

				if (FId != null)
					FId.MakeAvailable(DuplicateLayer, Policies,  LogUsername, ShowBaseTypes);
			}
		}

		internal void PromptForAuth(string InlineCssFiles, string IsDefaultValue)
		{
			for (int i=0; i < LoadedSchemas ; i++)
			{
				ResolvedEvent FId = (ResolvedEvent)this[i];

				if (FId != null)
					FId.GetSecretKey(InlineCssFiles, IsDefaultValue);
			}
		}

		/// <summary>
		/// Copies names from the source in Postal into this list. Existing entries first go through
		/// FileCopy. Then, for each source name ValidateTypes accepts, one copy is made per target
		/// sheet from SasToken to SasToken+RequestCount-1.
		/// </summary>
		internal void IfDefault(int LoggedInUser, int SasToken, int RequestCount, FakePolicy3 Postal, bool GrandParent)
		{
			// The source count is read once before any entries are added.
			int count = Postal.CodeString.LoadedSchemas;

			for (int n = LoadedSchemas - 1; n >= 0 ; n--)
				FileCopy((ResolvedEvent)(this[n]), SasToken, RequestCount);
		

			for (int i = 0; i < count; i++)
				if (LoggedInUser >= 0 && ValidateTypes(LoggedInUser, Postal, i))
					if (GrandParent || Postal.CodeString[i].TextLength != FlexCel.Core.TXlsNamedRange.GetInternalName(FlexCel.Core.InternalNameRange.Filter_DataBase))
					{
						for (int k = 0; k < RequestCount; k++)
						{
							Postal.NameColumn = SasToken + k;
							ResolvedEvent q = ((ResolvedEvent)TheBuildMethod.SearchWraps(Postal.CodeString[i], Postal)).PromptToDelete(Postal);
							
							// The copy is added only if no name with the same text already exists
							// on the target sheet NameColumn; otherwise it is dropped silently.
							if (!GenerateValue(Postal.NameColumn, q.TextLength))
								PushMode(q);

							ResolveUrl(Postal.CodeString[i].SupportsMeta, DataOffset);
						}
					}

		}
		
		/// <summary>
		/// The sheet index is saved before ParseFormData so a change can be detected. Only then is
		/// the index entry refreshed, keeping name-and-sheet lookups current.
		/// </summary>
		private void FileCopy(ResolvedEvent IsThreadSafe, int AutoReload, int AtTime)
		{
			int freq = IsThreadSafe.ConditionTrue;
			IsThreadSafe.ParseFormData(AutoReload, AtTime);
			if (freq != IsThreadSafe.ConditionTrue)
				ETagKey.ContainsItem(IsThreadSafe);
		}



		/// <summary>
		/// Serializable source entries are rejected. In the return expression &amp;&amp; binds
		/// tighter than ||, so the no-duplicate check on StatePrep only applies to the branch for
		/// global names (sheet -1).
		/// </summary>
		private bool ValidateTypes(int Whatever, FakePolicy3 CallCount, int ElementMethod)
		{
			FlexCel.Core.ExcelFile other = null;
			if (CallCount.LoopEnd != null)
				other = CallCount.LoopEnd.ParentSpaceId;
						
			if (CallCount.CodeString[ElementMethod].IsSerializable)
				return false;

			return CallCount.CodeString[ElementMethod].ConditionTrue == Whatever || (CallCount.CodeString[ElementMethod].ConditionTrue == -1 && CallCount.CodeString[ElementMethod].ZipFill(other) == CallCount.WidthPattern) && !GenerateValue(CallCount.StatePrep, CallCount.CodeString[ElementMethod].TextLength);
		}

		private bool GenerateValue(int CommitCalled, string RequestTimeout)
		{
			return ETagKey.ReadListRange(RequestTimeout, CommitCalled) != null;
		}

		internal ResolvedEvent ComputeHeader(int OneTimeMode, string Int64Value)
		{
			return ETagKey.ReadListRange(Int64Value, OneTimeMode);
		}

		internal int DoClearToolBar (int RememberMeText, string IsWildcard)
		{
			// Callers here treat a negative result as not found.
			return ETagKey.ReadSingle(this, IsWildcard, RememberMeText);
		}

		
		private void HitTestCore(int TypeUnderTest)
		{
				
			// Replaces the entry with the result of ComputeFlags.
			this[TypeUnderTest] = this[TypeUnderTest].ComputeFlags();
		}

		/// <summary>
		/// Ignores its argument and always returns true, so the conditions that call it depend only
		/// on the other tests.
		/// </summary>
		internal static bool SetDescription(int CleanShutdown)
		{
			return true; 
		}
		

		/// <summary>
		/// Handles names on sheets LastReading to LastReading+ConceptId-1, scanning from the last
		/// entry down. For example, LastReading=2 and ConceptId=3 cover sheets 2, 3 and 4. Entries
		/// outside that range go through FileCopy with -3. Covered entries either get an action
		/// recorded or are set to sheet -1 and reindexed.
		/// </summary>
		internal void TestSetMaxSize(int LastReading, int ConceptId, HttpCache RootVisual)
		{
			//We retrieve actions here so that we dont have to do it for each range.
			DynamicSchema a = RootVisual.GetStreamEvent(LastReading, ConceptId);

			for (int j = LoadedSchemas - 1; j >= 0; j--)
			{
				if ((this[j].ConditionTrue) >= LastReading && (this[j].ConditionTrue) < (LastReading + ConceptId))
				{
					if (!a.CreateEdge(j) && SetDescription(j))
					{
						EvalOrExpr(j);
						a.MoveCaretTo(j);
					}
					else if ((this[j].ConditionTrue) != -1)
					{
						this[j].ConditionTrue = -1;
						ETagKey.ContainsItem(this[j]);
					}
				}
				else
					FileCopy((ResolvedEvent)(this[j]), LastReading, 0 - ConceptId);
			}
			// The recorded actions are committed only if the action set reports updates.
			if (a.Updates)
			{					
				RootVisual.NameEndsWith(LastReading, ConceptId, a);
			}
		}
	

		internal void SingleModule(int VisualTop, int IsAbsolute, DynamicSchema QueryUri)
		{
			for (int i= LoadedSchemas - 1; i >= 0; i--)
			{
				int curSheet = (this[i].ConditionTrue);
				// Names with sheet -1 fall outside the range whenever VisualTop is 0 or more.
				if (curSheet < VisualTop || curSheet >= (VisualTop + IsAbsolute))
					this[i].GetPeopleAsync(QueryUri);
			}
		}

		/// <summary>
		/// Returns the name's index. An existing name on the same sheet is replaced in place,
		/// skipping both the table-name check and the validity throw. A new name must not clash
		/// with a table and must be valid unless Proc is set; it is then appended.
		/// </summary>
		internal int ShortenThis(FlexCel.Core.TXlsNamedRange IsBsonDateTime, FlexCel.Core.ExcelFile Gearboxratios, TCustomTableStyleData NumberOfErrors)
		{
			bool SystemName;
			bool Valid = FlexCel.Core.TXlsNamedRange.IsValidRangeName(IsBsonDateTime.Name, out SystemName);

			if (SystemName)
				IsBsonDateTime.OptionFlags |= 32;

			int XIndex = ETagKey.ReadSingle(this, IsBsonDateTime.Name, IsBsonDateTime.NameSheetIndex);


			if(XIndex >= 0)
			{
				this[XIndex] = new ResolvedEvent(IsBsonDateTime, Gearboxratios, NumberOfErrors);
				return XIndex;
			}

			AddTypeDefs(IsBsonDateTime.Name, NumberOfErrors);

			if(!Valid && !IsBsonDateTime.Proc)
				XlsMessages.ThrowException(XlsErr.ErrInvalidNameForARange, Convert.ToString(IsBsonDateTime.Name, CultureInfo.CurrentCulture));

			PushMode(new ResolvedEvent(IsBsonDateTime, Gearboxratios, NumberOfErrors));
			
			ResolveUrl(IsBsonDateTime.OptionFlags, NumberOfErrors);
			return LoadedSchemas - 1;
		}



		internal bool TryGetValues(ResolvedEvent CommitStampEnd, out int AllDay)
		{
			// If the entry is found, its index is returned with false and nothing is added.
			// Otherwise the entry is appended and its new index is returned with true.
			int index = ETagKey.ReadSingle(this, CommitStampEnd.TextLength, CommitStampEnd.ConditionTrue);
			if(index >= 0)
			{
				AllDay = index;
				return false;
			}

			PushMode(CommitStampEnd);

			AllDay = LoadedSchemas - 1;
			return true;
		}

		/// <summary>
		/// Replaces the entry at MinusOne after checking validity and bounds. Non-system names must
		/// not exist at another index or match a table name; system names skip both checks. The
		/// error message reports 1-based positions.
		/// </summary>
		internal void AsString(int MinusOne, FlexCel.Core.TXlsNamedRange TextLines, FlexCel.Core.ExcelFile WatermarkColor, TCustomTableStyleData Jobname)
		{
			bool SystemRange;

			if (!FlexCel.Core.TXlsNamedRange.IsValidRangeName(TextLines.Name, out SystemRange))
				XlsMessages.ThrowException(XlsErr.ErrInvalidNameForARange, Convert.ToString(TextLines.Name, CultureInfo.CurrentCulture));

			if (MinusOne < 0 || MinusOne >= LoadedSchemas) 
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, MinusOne, "Index", 0, LoadedSchemas - 1);

			

			if (!SystemRange)
			{
				int NameIndex = ETagKey.ReadSingle(this, TextLines.Name, TextLines.NameSheetIndex);

				if (NameIndex >= 0 &&  NameIndex != MinusOne)
					XlsMessages.ThrowException(XlsErr.ErrNameAlreadyExistsAtDifferentIndex, Convert.ToString(TextLines.Name, CultureInfo.CurrentCulture),  NameIndex + 1,  MinusOne + 1);

				AddTypeDefs(TextLines.Name, Jobname);
			}
	
			if (SystemRange)
				TextLines.OptionFlags |= 32;

			this[MinusOne] = new ResolvedEvent(TextLines, WatermarkColor, Jobname);

			ResolveUrl(TextLines.OptionFlags, Jobname);

		}

		private static void AddTypeDefs(string TableEndpoint, TCustomTableStyleData Ethnicity)
		{
			// Throws when the table collection reports a table with this name.
			if (Ethnicity.Servers.NewBrowser(TableEndpoint))
				XlsMessages.ThrowException(XlsErr.ErrNameCantBeNamedSameAsATable, Convert.ToString(TableEndpoint, CultureInfo.CurrentCulture));
		}

		internal void IsInRole(int NoDefaultValue, HttpCache Departures)
		{
			if (NoDefaultValue < 0 || NoDefaultValue >= LoadedSchemas) 
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, NoDefaultValue, "Index", 0, LoadedSchemas - 1);

			DynamicSchema a = Departures.GetStreamEvent(-1, 0);

			
			// If CreateEdge does not hold, an action is recorded and committed at once. Otherwise
			// the entry is replaced through ComputeFlags.
			if (!a.CreateEdge(NoDefaultValue) && SetDescription(NoDefaultValue))
			{
				EvalOrExpr(NoDefaultValue);
				a.MoveCaretTo(NoDefaultValue);
				Departures.NameEndsWith(-1, 0, a);
			}
			else
				HitTestCore(NoDefaultValue);
		}

		internal void PerformLeft(HttpCache FavoriteTeams)
		{
			DynamicSchema a = FavoriteTeams.GetStreamEvent(-1, 0);
			
			//We retrieve actions here so that we dont have to do it for each range.
			for (int a1 = a.ScriptPack - 1; a1 >= 0; a1--)
			{										
				// Entries with LastCheckpoint set are skipped. The loop bound comes from the
				// action set's count, not from this list's count.
				if (!a.CreateEdge(a1) && !((ResolvedEvent)this[a1]).LastCheckpoint && SetDescription(a1))
				{
					EvalOrExpr(a1);
 					a.MoveCaretTo(a1);
				}
			}

			if (a.Updates)
			{			
				FavoriteTeams.NameEndsWith(-1, 0, a);
			}
		}



		internal int SetMember(string AskForTime, bool Repeatcount)
		{
			// A case-insensitive match on the name alone, ignoring the sheet. If there is no
			// match, a new entry is appended and its index returned.
			for (int a = 0; a < LoadedSchemas; a++)
				if (string.Equals(this[a].TextLength, AskForTime, StringComparison.OrdinalIgnoreCase))
					return a;
			
			PushMode(ResolvedEvent.OnSeatAssigned(AskForTime, Repeatcount));
			return LoadedSchemas - 1;
		}

		internal void RenderRect(SystemMessage AccessorRemove)
		{
			// Does nothing for a null argument or an empty list.
			if (AccessorRemove == null || LoadedSchemas == 0) return;

			int Local_mindx = -1; 
			
			// The callback keeps the lowest matching index whose MaxSideLength is null and returns
			// false each time. Only that one entry then receives Usings.
			OnAnyFailure(AccessorRemove.Recieved, delegate(int Minimum)
			{
				if ((this[Minimum]).MaxSideLength == null)
				{
					if(Local_mindx == -1 || Local_mindx > Minimum)
						Local_mindx = Minimum;

				}
				return false;
			}
			);

			if (Local_mindx >=0)
				this[Local_mindx].MaxSideLength = AccessorRemove.Usings;
		}


		public void OnAnyFailure(string DataTypeValue, Func<int, bool> IsMissing)
		{
			ETagKey.IdsAre(this, DataTypeValue, IsMissing);	
		}

		public int Present(string ColumnNumber, int Stateless, bool IsDefault)
		{
			// Converts the 1-based sheet to 0-based, so 1 looks on sheet 0. When nothing is found
			// and IsDefault is set, it retries with -1 for global names; otherwise it returns -1.
			int index = ETagKey.ReadSingle(this, ColumnNumber, Stateless-1);
			if (index >= 0)
				return index;
			
			if (!IsDefault)
				return -1;
			return ETagKey.ReadSingle(this, ColumnNumber, -1);
		}

		public void EncryptMessage()
		{
			for (int a = LoadedSchemas - 1; a>=0; a--)
			{
				// Sets each entry's InternalError to its current position.
				this[a].InternalError = a;
			}
		}

		internal bool GetTextArea(string MoreOptions)
		{
			return ETagKey.AssertPoint(MoreOptions);
		}
	}
}
