/*
 * Keeps an indexed list of TXlsxBandFormat entries and a CommandHelper index (MapDefined) that
 * finds them by name plus ForceEnv value, and keeps that index in step when entries are added,
 * replaced or have ForceEnv changed. Named ranges enter through AreNotEqual, HandleDrop,
 * PassThruList, TagType and EmitCleanup, which validate names, check the index before adding and
 * signal built-in names on a Channel. IsAccessibleAs, DeleteFold2 and ResourceExists ask a
 * TPaneSelectionList obtained from a SubBar whether each entry stays; kept entries are reset or
 * made editable, the rest go through GetCommitPoint and Uninstall, and the list is then handed
 * back to the SubBar.
 */
using System;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal class Candidate: NLogApiMerger<TXlsxBandFormat>, FlexCel.Core.RequestFixture
	{
		[FlexCel.Core.WhenAnyMixin]
        internal readonly Channel RemoteAddress;
		/// <summary>
		/// Lookup by name and ForceEnv over this list: MinusEq gives a position or a negative
		/// value, MatchSingle an entry or null; SaveContext is called on it after an entry's
		/// ForceEnv changes.
		/// </summary>
		readonly CommandHelper MapDefined = new CommandHelper();

		public Candidate(Channel ModifierToken):base()
		{
			RemoteAddress = ModifierToken;
		}

		/// <summary>
		/// Calls MakeResult only when the BuiltIn bit is set in the flags; other bits are ignored.
		/// </summary>
		static void ResizeItem (int HttpSource, Channel MemberProvider)
		{
			if ((HttpSource & (int)FlexCel.Core.TXlsNamedRangeFlags.BuiltIn) !=0) MemberProvider.MakeResult();
		}

		#region ICandidateName<TVal> Members
		/// <summary>
		/// The flag is true for the last slot or beyond; e.g. with 5 entries, positions 4 and up
		/// give true.
		/// </summary>
		internal override void IdentityTest1(TXlsxBandFormat AppContainer, int BlobName)
		{
            MapDefined.TestHashed(AppContainer, BlobName >= Asserted - 1);
		}

		/// <summary>
		/// Like IdentityTest1, but the flag is true only for exactly the last slot.
		/// </summary>
		internal override void NameEquals(TXlsxBandFormat MessageOrdinal, int CurrentEntries)
		{
			MapDefined.TestMaxValue(MessageOrdinal, CurrentEntries == Asserted - 1);
		}
		#endregion 

		#region Methods

		/// <summary>
		/// Passes the same arguments to DoSend on every entry, skipping null slots.
		/// </summary>
		internal void IsAccessible(FlexCel.Core.TXlsCellRange QueryOperators, int AllSchedulers, int IsInt32, JsonPosition InnerException)
		{
			for (int i = 0; i < Asserted; i++)
			{
				TXlsxBandFormat n = this[i];
				if (n != null) n.DoSend(QueryOperators, AllSchedulers, IsInt32, InnerException);
			}
		}

		internal void GetEndToken(FlexCel.Core.TXlsCellRange Renderers, int PointerRank, int OneTimeMode, JsonPosition TypeMaps)
		{

			for (int i = 0; i < Asserted; i++)
			{
				TXlsxBandFormat n = this[i];
                if (n != null) n.Test2x1x0(Renderers, PointerRank, OneTimeMode, TypeMaps);
			}
		}

		/// <summary>
		/// First adjusts every own entry through ReadToEnd, then adds IsFatalEnabled copies of each
		/// source entry that passes Matching, with RemoveOn set to TimeoutDefault, TimeoutDefault+1
		/// and so on; a negative HomePath copies nothing.
		/// </summary>
		internal void EmitCleanup(int HomePath, int TimeoutDefault, int IsFatalEnabled, JsonPosition IsInValidState, bool CodeSize)
		{
			// The source count is read once, before anything is appended.
			int entries = IsInValidState.SqlServer.Asserted;
			for (int i = Asserted - 1; i >= 0; i--)
			{
				ReadToEnd(this[i], TimeoutDefault, IsFatalEnabled);
			}

			for (int c = 0; c < entries; c++)
			{
				if (HomePath >= 0 && Matching(HomePath, IsInValidState, c))
				{
					// Unless CodeSize is true, the internal Filter_DataBase name is not copied.
					if (!CodeSize && IsInValidState.SqlServer[c].NativeColor ==
                        FlexCel.Core.TXlsNamedRange.GetInternalName(FlexCel.Core.InternalNameRange.Filter_DataBase)) continue;

					for (int j = 0; j < IsFatalEnabled; j++)
					{
						IsInValidState.RemoveOn = TimeoutDefault + j;
                        // RemoveOn must be set before this call, which builds the copy from the
                        // source entry and IsInValidState.
                        TXlsxBandFormat n = (FileFormat.GetTheType(IsInValidState.SqlServer[c], IsInValidState) as TXlsxBandFormat).MatchAny(IsInValidState);
						// Appended only if no entry of that name exists at RemoveOn; e.g.
						// TimeoutDefault 3 with IsFatalEnabled 2 checks 3, then 4.
						if (!TestIncLong(IsInValidState.RemoveOn, n.NativeColor)) SetSingle(n);
						// Runs for each copy whether or not it was appended.
						ResizeItem(IsInValidState.SqlServer[c].NextRowKey, RemoteAddress);
					}
				}
			}
		}

        /// <summary>
        /// Re-registers the entry in the index only when GetQueryAsync actually changed its
        /// ForceEnv.
        /// </summary>
        void ReadToEnd(TXlsxBandFormat ExecutingQuery, int Secondaries, int SafeMode)
		{
			int oldIndex = ExecutingQuery.ForceEnv;
			ExecutingQuery.GetQueryAsync(Secondaries, SafeMode);

			if (oldIndex != ExecutingQuery.ForceEnv)
			{
				MapDefined.SaveContext(ExecutingQuery);
			}
		}

		/// <summary>
		/// Entries with Descrption set never match; otherwise a match needs ForceEnv equal to
		/// Recoverable, or ForceEnv -1 with CreateProvider on the workbook (null when Picture is
		/// null) equal to AsyncMoveNext and no entry of that name at CsDemo1.
		/// </summary>
		bool Matching(int Recoverable, JsonPosition HasVariables, int DoToken)
		{
            FlexCel.Core.ExcelFile xls = null;
			if (HasVariables.Picture != null) xls = HasVariables.Picture.IsNLogPresent;
			if (HasVariables.SqlServer[DoToken].Descrption) return false;
			return (
				HasVariables.SqlServer[DoToken].ForceEnv == Recoverable
				||
				(
				HasVariables.SqlServer[DoToken].ForceEnv == -1 &&
				HasVariables.SqlServer[DoToken].CreateProvider(xls) == HasVariables.AsyncMoveNext &&
                !TestIncLong(HasVariables.CsDemo1, HasVariables.SqlServer[DoToken].NativeColor)
				)
				);
		}

        bool TestIncLong(int EnableSsl, string IsTraceEnabled)
        {
            return MapDefined.MatchSingle(IsTraceEnabled, EnableSsl) != null;
        }

		internal TXlsxBandFormat OnSyntaxError(int DefaultLabel, string RetryText)
		{
			return MapDefined.MatchSingle(RetryText, DefaultLabel);
		}

		internal int ConsiderMethod(int VersionFile, string AbsolutePath)
		{
			return MapDefined.MinusEq(this, AbsolutePath, VersionFile);
		}

		void FSharpDocument(int BooleanValue)
		{
			this[BooleanValue] = this[BooleanValue].EnsureEditable();
		}

        /// <summary>
        /// Returns true for every index, so callers' "|| !ThisIsHome" tests depend only on the
        /// other operand.
        /// </summary>
        internal static bool ThisIsHome(int LastIndexSize)
        {
            return true;
        }
		
        /// <summary>
        /// Handles TypeExpression ForceEnv values starting at NormalMode; e.g. NormalMode 2 and
        /// TypeExpression 3 covers 2, 3 and 4. Entries outside the block are shifted through
        /// ReadToEnd with -TypeExpression.
        /// </summary>
        internal void IsAccessibleAs(int NormalMode, int TypeExpression, SubBar OutputCount)
		{
            TPaneSelectionList sheetsLeftToDelete = OutputCount.CreateBlobs(NormalMode, TypeExpression);
			for (int i = Asserted - 1; i >= 0; i--)
			{
				if (this[i].ForceEnv >= NormalMode && this[i].ForceEnv < NormalMode + TypeExpression)
				{
					if (sheetsLeftToDelete.OpenNextPage(i) || !ThisIsHome(i))
					{
						// SaveContext is skipped when ForceEnv is already -1, as the index key
						// does not change.
						if (this[i].ForceEnv != -1)
						{
							this[i].ForceEnv = -1;
							MapDefined.SaveContext(this[i]);
						}
					}
					else
					{
						GetCommitPoint(i);
						sheetsLeftToDelete.Uninstall(i);
					}
				}
				else //make sure that sheets will never point to the wrong index.
				{
					ReadToEnd(this[i], NormalMode, -TypeExpression);
				}
			}
			
			// The list goes back to the SubBar only when ConcreteType is set.
			if (sheetsLeftToDelete.ConcreteType) OutputCount.VolatileField(NormalMode, TypeExpression, sheetsLeftToDelete);
		}

        /// <summary>
        /// Calls BindWhere on each entry whose ForceEnv falls outside [IsPInvokeImpl, IsPInvokeImpl
        /// + HttpEndPoint).
        /// </summary>
        internal void XmlEncodeTest1(int IsPInvokeImpl, int HttpEndPoint, TPaneSelectionList DifferentProp)
		{
			for (int i = Asserted - 1; i >= 0; i--)
			{
				if (this[i].ForceEnv < IsPInvokeImpl || this[i].ForceEnv >= IsPInvokeImpl + HttpEndPoint) 
					this[i].BindWhere(DifferentProp);
			}
		}

        /// <summary>
        /// Replaces the entry with the same name and NameSheetIndex, returning its position, or
        /// appends a new one. A replacement skips both the invalid-name report and ResizeItem; a
        /// new invalid name is reported unless Proc is set.
        /// </summary>
        internal int AreNotEqual(FlexCel.Core.TXlsNamedRange MediaBlocks, FlexCel.Core.ExcelFile AsString, Channel PauseRequested)
		{
			bool CentralNotation;
            bool Exchanged = FlexCel.Core.TXlsNamedRange.IsValidRangeName(MediaBlocks.Name, out CentralNotation);
			// The BuiltIn bit is written into the caller's TXlsNamedRange before the entry is
			// built from it.
			if (CentralNotation)
			{
                MediaBlocks.OptionFlags |= (int)FlexCel.Core.TXlsNamedRangeFlags.BuiltIn;
			}

            int RelativePath = MapDefined.MinusEq(this, MediaBlocks.Name, MediaBlocks.NameSheetIndex);
            if (RelativePath >= 0)
            {
                this[RelativePath] = new TXlsxBandFormat(MediaBlocks, AsString, PauseRequested);
                return RelativePath;
            }
            
            if (!Exchanged && !MediaBlocks.Proc)
                Shortie.GetSearchPath(XlsErr.ErrInvalidNameForARange, System.Convert.ToString(MediaBlocks.Name, CultureInfo.CurrentCulture));

            SetSingle(new TXlsxBandFormat(MediaBlocks, AsString, PauseRequested));
            
            ResizeItem(MediaBlocks.OptionFlags, PauseRequested);
			
			return this.Asserted - 1;
		}

        /// <summary>
        /// When an entry with this name and ForceEnv exists, returns false with its position and
        /// adds nothing; otherwise appends and returns true with the new last position.
        /// </summary>
        internal bool PassThruList(TXlsxBandFormat AverageColor, out int NumberOfErrors)
		{
			int RelativePath = MapDefined.MinusEq(this, AverageColor.NativeColor, AverageColor.ForceEnv);
			if (RelativePath >= 0)
			{
				NumberOfErrors = RelativePath;
				return false;
			}
			SetSingle(AverageColor);
			NumberOfErrors = Asserted - 1;
			return true;
		}

        /// <summary>
        /// Replaces the entry at Mapped3; e.g. with 3 entries, position 3 is reported with bounds 0
        /// to 2.
        /// </summary>
        internal void HandleDrop(int Mapped3, FlexCel.Core.TXlsNamedRange RequiredArity, FlexCel.Core.ExcelFile UserMapper, Channel IsDebugging)
		{
			bool CentralNotation;
            if (!FlexCel.Core.TXlsNamedRange.IsValidRangeName(RequiredArity.Name, out CentralNotation)) Shortie.GetSearchPath(XlsErr.ErrInvalidNameForARange, System.Convert.ToString(RequiredArity.Name, CultureInfo.CurrentCulture));
            if (Mapped3 < 0 || Mapped3 >= Asserted) Shortie.GetSearchPath(XlsErr.ErrXlsIndexOutBounds, Mapped3, "Index", 0, Asserted - 1);

			if (CentralNotation)
			{
                RequiredArity.OptionFlags |= (int)FlexCel.Core.TXlsNamedRangeFlags.BuiltIn;
			}
            this[Mapped3] = new TXlsxBandFormat(RequiredArity, UserMapper, IsDebugging);

            ResizeItem(RequiredArity.OptionFlags, IsDebugging);
		}

		internal void DeleteFold2(int IsReusable, SubBar LBracketToken)
		{
			if (IsReusable < 0 || IsReusable >= Asserted) Shortie.GetSearchPath(XlsErr.ErrXlsIndexOutBounds, IsReusable, "Index", 0, Asserted - 1);

            TPaneSelectionList Boolean3 = LBracketToken.CreateBlobs(-1, 0);
			// A position that OpenNextPage keeps is only made editable; otherwise the entry goes
			// through GetCommitPoint and Uninstall and the list is handed back.
			if (Boolean3.OpenNextPage(IsReusable) || !ThisIsHome(IsReusable)) FSharpDocument(IsReusable);
			else
			{
				GetCommitPoint(IsReusable);
				Boolean3.Uninstall(IsReusable);
				LBracketToken.VolatileField(-1, 0, Boolean3);
			}
		}

        internal void ResourceExists(SubBar IsSslRequired)
		{
            TPaneSelectionList StatusCell = IsSslRequired.CreateBlobs(-1, 0);
			// Walks the selection list's IsChildContext positions from the end, not Asserted.
			for (int i = StatusCell.IsChildContext - 1; i >= 0; i--)
			{
				if (!StatusCell.OpenNextPage(i) && !this[i].TokenGenerator && ThisIsHome(i))
				{
					GetCommitPoint(i);
					StatusCell.Uninstall(i);
				}
			}
			if (StatusCell.ConcreteType) IsSslRequired.VolatileField(-1, 0, StatusCell);
		}

		/// <summary>
		/// Matches only entries with Descrption set, comparing names ordinally and ignoring case;
		/// if none matches, appends one from GetFromCache.
		/// </summary>
		internal int TagType(string IsNoMangle, bool EndPoint)
		{
            for (int i = 0; i < Asserted; i++)
            {
                TXlsxBandFormat n = this[i];
                if (n.Descrption && string.Equals(n.NativeColor, IsNoMangle, StringComparison.OrdinalIgnoreCase)) return i;
            }

            SetSingle(TXlsxBandFormat.GetFromCache(IsNoMangle, EndPoint));
			return Asserted - 1;
		}

		/// <summary>
		/// Gives InferredTypes to the lowest-positioned hit under VbDemo1 that has no BlobEndpoint;
		/// e.g. hits at 4, 1, 3 with 1 already set pick 3. Does nothing for null, an empty list or
		/// no free hit.
		/// </summary>
		internal void IsModule(MonoSymbolFile AccessCode)
		{
			if (AccessCode == null || Asserted == 0) return;
			int mindx = -1;
            ToStatement(AccessCode.VbDemo1, delegate(int i)
			{
				if (this[i].BlobEndpoint == null && (mindx == -1 || mindx > i)) mindx = i;
				return false;
			});

			if (mindx >= 0) this[mindx].BlobEndpoint = AccessCode.InferredTypes;
		}


		public void ToStatement(string SomeDate, Func<int, bool> ReadRole)
		{
            MapDefined.LayoutWidgets(this, SomeDate, ReadRole);
		}

		/// <summary>
		/// Tries FullLength - 1, then -1 when OnKeyword is true; e.g. FullLength 1 tries 0, then
		/// -1.
		/// </summary>
		public int PrecededBy(string AccountKey, int FullLength, bool OnKeyword)
		{
			int i = MapDefined.MinusEq(this, AccountKey, FullLength - 1);
			if (i >= 0) return i;
			return OnKeyword ? MapDefined.MinusEq(this, AccountKey, -1) : -1;
		}

		/// <summary>
		/// Writes each entry's current list position into its Utf8Encoder.
		/// </summary>
		public void SafeGetTypes()
		{
			for (int i = Asserted - 1; i >= 0; i--)
			{
				this[i].Utf8Encoder = i;
			}
		}
		#endregion
	}
}
