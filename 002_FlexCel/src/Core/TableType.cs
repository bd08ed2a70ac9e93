/*
 * Evaluates functions that test the cells of one range against a criterion and fold the values
 * that pass, taken from those cells or from the same offsets in a second range, into a
 * TValueAndCount. Evaluate reads the optional value range, the criterion and the tested range;
 * when either range comes back as an array of references it repeats the work per cell over their
 * smallest shared shape. EmitPredefined validates the ranges and expands an array criterion,
 * VeryMagic2 builds the SpecBaseBase test and runs StopRunner over stored cells, and subclasses
 * finish through TestAsBoolean and FetchPage.
 */
using FlexCel.Core;
#nullable disable

namespace FlexCel.Core
{
	internal abstract class TableType: ArrayChunk
	{
		internal TableType(int Assemblies, TParsedTokenKind CharValue, TFunctionAndCache IncludeFiles):
			base(Assemblies, CharValue, IncludeFiles)
		{
		}
		/// <summary>
		/// Gets the number of cells StopRunner visited and the full area size, rows times columns,
		/// e.g. rows 2 to 5 and columns 1 to 3 give 12.
		/// </summary>
		protected abstract void TestAsBoolean(long JobStore, long TypeCharacter, ref TValueAndCount CurrentState, SpecBaseBase MoreBlarg);

		internal override object Evaluate(TParsedTokenList WriteLog, TFormulaCellContext AssetLinks, TRangeAggregator ResponseTo, TEvalState IsImportant, TEvaluationId SentimentScore)
		{
			ParserService AfMethods = null;
			object[,] Results;
			object[,] BfMethods = null;
			// BusEvents is restored in the finally block on every exit, early error returns
			// included.
			bool Save = IsImportant.BusEvents;
			IsImportant.BusEvents = true; //Important to do this before allocating the tokens by calling GenBoxReturn
			try
			{

				// Only a third argument gives a separate value range; otherwise AfMethods stays
				// null and EmitPredefined falls back to the tested range.
				if (FArgCount > 2)
				{
					TFlxFormulaErrorValue err = GenBoxReturn(WriteLog, AssetLinks, IsImportant, ref SentimentScore, ref AfMethods, out BfMethods);
					if (err != NotAnError) return err;
				}

				// If the criterion is an error, the position is rewound and Retrieve decides
				// whether to go on with that error as the criterion or return #N/A.
				int SaveRpnOrg = WriteLog.AssignTest();
				object b = WriteLog.EvaluateNext(AssetLinks, IsImportant, SentimentScore);

				if (b is TFlxFormulaErrorValue)
				{
					WriteLog.FillProperties(SaveRpnOrg);
					if (!WriteLog.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
				}

				ParserService T = null;

				TFlxFormulaErrorValue err2 = TParsedToken.DecompileNodes(WriteLog, AssetLinks, IsImportant, SentimentScore, out T, out Results, AssetLinks.CurrentSearch);
				if (err2 != NotAnError) return err2;

				// An array of references in either range means one result per cell, shaped by the
				// smaller size in each direction of the arrays present, e.g. 3x2 and 2x4 give 2x2.
				if (Results != null || BfMethods != null)
				{
					int MaxI = 0;
					int MaxJ = 0;
					if (Results != null)
					{
						MaxI = Results.GetLength(0);
						MaxJ = Results.GetLength(1);
					}
					if (BfMethods != null)
					{
						if (Results == null || BfMethods.GetLength(0) < MaxI) MaxI = BfMethods.GetLength(0);
						if (Results == null || BfMethods.GetLength(1) < MaxJ) MaxJ = BfMethods.GetLength(1);
					}
						
					object[,] re = new object[MaxI, MaxJ];
					object [,] woi = b as object[,];
					for (int i = 0; i < MaxI; ++i)
					{
						for (int j = 0; j < MaxJ; ++j)
						{
							bool bb;
							// An error cell in either array is copied into re and ends that
							// position; otherwise each array yields its reference, or the scalar
							// range when that array is null.
							ParserService evenBfMethods = ArrayChunk.DeleteJobs(Results, T, re, i, j, out bb);
							if (!bb)
							{
								ParserService oddBfMethods = ArrayChunk.DeleteJobs(BfMethods, AfMethods, re, i, j, out bb);
								if (!bb)
								{
									object nn = b;

									if (woi != null)
									{
										if (woi.GetLength(0) == 1 && woi.GetLength(1) == 1)
											nn = woi[0, 0];
										else
										{
											int xx = i;
											int yy = j;
											// A one-row result paired with a one-column criterion,
											// or the reverse, is read transposed, so for a 1x3
											// result cell (0,2) takes woi[2,0]; positions past the
											// criterion array get false.
											if ((MaxI == 1 && woi.GetLength(1) == 1) ||
												(MaxJ == 1 && woi.GetLength(0) == 1))
											{
												xx = j;
												yy = i;
											}


											if (xx < woi.GetLength(0) && yy < woi.GetLength(1))
												nn = woi[xx, yy];
											else
												nn = false;
										}
									}
									re[i,j] = EmitPredefined(AssetLinks, IsImportant, SentimentScore, oddBfMethods, ref nn, evenBfMethods);
								}
							}
						}
					}
					return TParsedToken.SetFullName(re);
				}
				else return EmitPredefined(AssetLinks, IsImportant, SentimentScore, AfMethods, ref b, T);
			}
			finally
			{
				IsImportant.BusEvents = Save;
			}
		}

		private object EmitPredefined(TFormulaCellContext DequeueCount, TEvalState WriteState, TEvaluationId Picture, ParserService SqlFilter, ref object Patterns, ParserService InvalidXri) 
		{ 

			// Either range failing IsStaticResult or PaddingLeft gives #VALUE!; with no separate
			// value range the tested range serves as both.
			if (InvalidXri.IsStaticResult() || InvalidXri.PaddingLeft != 1) return TFlxFormulaErrorValue.ErrValue;
			ParserService ArraySpace1 = SqlFilter == null? InvalidXri: SqlFilter;
			if (ArraySpace1.IsStaticResult() || ArraySpace1.PaddingLeft != 1) return TFlxFormulaErrorValue.ErrValue;

			object[,] ArraySpace;
			object[,] RearrangeRules;
			// An array criterion gives one result per element; Patterns is passed by reference, so
			// the caller's variable ends up holding the last converted element.
			if (TParsedToken.RegisterSkills(Patterns, out ArraySpace, out RearrangeRules))
			{
				for (int i = 0; i < ArraySpace.GetLength(0); ++i)
				{
					for (int j = 0; j < ArraySpace.GetLength(1); ++j)
					{
						Patterns = TParsedToken.ReadFile(RearrangeRules[i,j], DequeueCount.Dates1904);
						// Only the top-left cell of the value range is passed: its extent follows
						// the tested range, whose corners come from InvalidXri[0][0] and
						// InvalidXri[0][1].
						ArraySpace[i,j] = VeryMagic2(InvalidXri[0][0].Defaulto, InvalidXri[0][0].FireMethod, InvalidXri[0][0].GetterRole, InvalidXri[0][0].Scrollable, InvalidXri[0][1].GetterRole, InvalidXri[0][1].Scrollable, 
							ArraySpace1[0][0].Defaulto, ArraySpace1[0][0].FireMethod, ArraySpace1[0][0].GetterRole, ArraySpace1[0][0].Scrollable, Patterns, WriteState, Picture);
					}
				}
				return TParsedToken.SetFullName(ArraySpace);
			}
			else
			{
				Patterns = TParsedToken.ReadFile(Patterns, DequeueCount.Dates1904);
				return VeryMagic2(InvalidXri[0][0].Defaulto, InvalidXri[0][0].FireMethod, InvalidXri[0][0].GetterRole, InvalidXri[0][0].Scrollable, InvalidXri[0][1].GetterRole, InvalidXri[0][1].Scrollable, 
					ArraySpace1[0][0].Defaulto, ArraySpace1[0][0].FireMethod, ArraySpace1[0][0].GetterRole, ArraySpace1[0][0].Scrollable, Patterns, WriteState, Picture);
			}

		}
		internal object VeryMagic2(ExcelFile SelectNone, int OffsetTable, int CurrentTokens, int PrimalityTest, int HasElements, int RichStatus, ExcelFile BreakToken, int AddToDo, int LoginLinkText, int EncodedValue, object ReferencedType,
			TEvalState Chosen, TEvaluationId LastChild)
		{

			int i = 0;
			// The bounds are passed by reference, so SendRunnerPage may change them before they
			// are used below.
			TParsedToken.SendRunnerPage(ref i, ref i, ref CurrentTokens, ref PrimalityTest, ref HasElements, ref RichStatus);

			TValueAndCount State = new TValueAndCount(0, 0);
			SpecBaseBase MoreBlarg = SpecBaseBase.Replay(ReferencedType, -1, true, SelectNone.OptionsDates1904);

			// Mayeq is false only when the value range has the same file, OffsetTable and top-left
			// cell as the tested range, so values can be read from the tested cells themselves.
			bool Mayeq = SelectNone != BreakToken || OffsetTable !=  AddToDo || CurrentTokens != LoginLinkText || PrimalityTest != EncodedValue;

			long Count = 0;
			// StopRunner never reads rows past this count.
			int TotalRows = SelectNone.GetRowCount(OffsetTable);

			StopRunner(SelectNone, OffsetTable, CurrentTokens, PrimalityTest, HasElements, RichStatus, BreakToken, AddToDo,  LoginLinkText, EncodedValue, Chosen, LastChild, ref State, Mayeq, ref Count, TotalRows, MoreBlarg);

			// The area size is computed as long so that a large range cannot overflow int.
			TestAsBoolean(Count,  ((long)HasElements - CurrentTokens + 1) * (RichStatus - PrimalityTest + 1), ref State, MoreBlarg);

			return FetchPage (State);
		}

		/// <summary>
		/// Walks rows CompletedTask to CallLocation and, in each row, the stored cells from the
		/// last column down to AddComments, counting each in MaxForwards. A cell that passes
		/// IndentBlocks feeds ClearRules with the value at the same offset in UnixEpoch when
		/// Website is set, or its own value otherwise. A read that sets UnderlyingType.StateDef
		/// ends the walk at once, leaving Passwd and MaxForwards partial.
		/// </summary>
		protected void StopRunner(ExcelFile CurrentIndex, int SpaSwedish, int CompletedTask, int AddComments, int CallLocation, int CaseLabels, ExcelFile UnixEpoch, int Catalog, int PrivateWrite, int ValueToCompare, TEvalState UnderlyingType, TEvaluationId TypeMaps, 
			ref TValueAndCount Passwd, bool Website, ref long MaxForwards, int MatchCaseText, SpecBaseBase IndentBlocks)
		{
			// When an empty cell passes the test and values come from another range, values beside
			// empty tested cells must be collected separately, since the walk over stored cells
			// never sees them.
			bool NoEmptyInB = Website && IndentBlocks.RemoveDocument(null);
			for (int i = CompletedTask; i <= CallLocation; ++i)
			{
				if (i > MatchCaseText) break;
				// Starting from the index ColToIndex gives for the last column, the index counts
				// down, so columns come right to left; 0 and columns past CaseLabels are skipped
				// and the loop stops below AddComments.
				for (int cspan = CurrentIndex.ColToIndex(SpaSwedish, i, CaseLabels); cspan > 0; --cspan)
				{
					int col2 = CurrentIndex.ColFromIndex(SpaSwedish, i, cspan);
					if (col2 > CaseLabels || col2 == 0) continue;
					if (col2 < AddComments) break;
					MaxForwards++;
					object o = TParsedToken.ReadFile(CurrentIndex.Adjust(SpaSwedish, i, col2, cspan, UnderlyingType, TypeMaps), CurrentIndex.OptionsDates1904);
					if (UnderlyingType.StateDef) return;

					if (Website)
					{
						if (!IndentBlocks.RemoveDocument(o)) continue;
						TCellType NewType;
						TFlxFormulaErrorValue NewValue;
						double vv = (double) UnixEpoch.UpdateQuery(Catalog, PrivateWrite + i - CompletedTask, ValueToCompare + col2 - AddComments, -1, UnderlyingType, TypeMaps, out NewType, out NewValue);
						if (UnderlyingType.StateDef) return;
						if (NewValue != (TFlxFormulaErrorValue)255 && !Passwd.InsideGrip) { Passwd.InsideGrip = true; Passwd.Custom = NewValue; } // The first error among the values taken.
						ClearRules(vv, NewType == TCellType.Number, ref Passwd);
					}
					else
					{
						if (!IndentBlocks.RemoveDocument(o)) continue;
						TCellType NewType;
						TFlxFormulaErrorValue NewValue;
						double vv = TExcelTypes.ListBlobsImpl(o, out NewType, out NewValue);
						if (UnderlyingType.StateDef) return;
						if (NewValue != (TFlxFormulaErrorValue)255 && !Passwd.InsideGrip) { Passwd.InsideGrip = true; Passwd.Custom = NewValue; } // The first error among the values taken.
						ClearRules(vv, NewType == TCellType.Number, ref Passwd);
					}
				}
				if (NoEmptyInB)
				{
					// Last tested column mapped into the value range: AddComments 2, CaseLabels 5
					// and ValueToCompare 10 give 13.
					int ColB = ValueToCompare + CaseLabels - AddComments;
					for (int cspan = UnixEpoch.ColToIndex(Catalog, PrivateWrite + i - CompletedTask, ColB); cspan > 0; --cspan)
					{
						int col2 = UnixEpoch.ColFromIndex(Catalog, PrivateWrite + i - CompletedTask, cspan);
						if (col2 > ColB || col2 == 0) continue;
						if (col2 < ValueToCompare) break;
						int col2inA = CurrentIndex.ColToIndex(SpaSwedish, i, AddComments + col2 - ValueToCompare);
						int col2A = CurrentIndex.ColFromIndex(SpaSwedish, i, col2inA);
						// A stored tested cell in this column was handled above, so only cells
						// whose tested counterpart is empty are counted here.
						if (col2A == AddComments + col2 - ValueToCompare) continue;
						MaxForwards++;
						TCellType NewType;
						TFlxFormulaErrorValue NewValue;
						double vv = (double) UnixEpoch.UpdateQuery(Catalog, PrivateWrite + i - CompletedTask, col2, cspan, UnderlyingType, TypeMaps, out NewType, out NewValue);
						if (UnderlyingType.StateDef) return;
						if (NewValue != (TFlxFormulaErrorValue)255 && !Passwd.InsideGrip) { Passwd.InsideGrip = true; Passwd.Custom = NewValue; } // The first error among the values taken.
						ClearRules(vv, NewType == TCellType.Number, ref Passwd);
					}
				}
			}
		}
	}

	/// <summary>
	/// Width is an array, so copies of this struct share its entries, but VideoGreeting is assigned
	/// per copy, so ShowQuery and TestArgb only affect the instance they are called on. A default
	/// instance has a null Width.
	/// </summary>
	internal struct ObservedChange
	{
        public GsaslProperty[] Width;
        public ListItemData VideoGreeting;

        public ObservedChange(int SelectedThread)
            : this()
        {
            Width = new GsaslProperty[SelectedThread];
            VideoGreeting = new ListItemData(TFlxFormulaErrorValue.ErrNA);
        }

        public int CorEval2
        {
            get
            {
                return Width.Length;
            }
        }

        #region Member Methods

        /// <summary>
        /// Stores the SpecBaseBase grid that Test3655 later checks for entry LoggingRules.
        /// </summary>
        internal void FindOne(int LoggingRules, SpecBaseBase[,] MimeType)
        {
            Width[LoggingRules].NullableRoleId = MimeType;
        }

        #endregion		
		
        internal GsaslProperty this[int RecoveryResult]
        {
            get
            {
                return Width[RecoveryResult];
            }
        }

        #region Member Methods
        /// <summary>
        /// VideoGreeting starts as an ErrNA value and is replaced from the given SkillResponses
        /// only while its CaretRectangle is null.
        /// </summary>
        void ShowQuery(SkillResponses Int16Property)
        {
            if (VideoGreeting.CaretRectangle == null)
                VideoGreeting = Int16Property.AddForwarder();
        }  


        /// <summary>
        /// Records ChannelType on the entry and sets VideoGreeting from it if it is still unset.
        /// </summary>
        internal void TestArgb(int HasLoadError, SkillResponses ChannelType)
        {
            ShowQuery(ChannelType);
			Width[HasLoadError].Flyweight = ChannelType;  
        }
        #endregion		
	}
}
