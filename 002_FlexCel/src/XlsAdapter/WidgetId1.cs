/*
 * Keeps a grid as a list of per-row lists, indexed by row, where each entry's ObjectCount gives
 * its column. It implements row bookkeeping on that grid: appending, inserting and removing rows,
 * and summing per-row values over the whole grid or a range. On top of that it implements
 * copy/insert, delete, clear and move for cell ranges. Subclasses supply GetBlogDate to create new
 * row lists and may override the hooks RouteWhatever, DecryptMessage and RegisterVar. Inserts and
 * deletes call RegisterVar, then compact cells outside a partial column band through DefineSection
 * or GetNeutralKey. VisualStates is a separate comparer that matches strings case-insensitively.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class WidgetId1
	{

		/// <summary>
		/// One entry per row, in row order. Gaps are filled with empty lists from GetBlogDate(0),
		/// and rows at or past Advanced count as absent.
		/// </summary>
		protected List<CustomDateTime> AutoHideDelay;
		/// <summary>
		/// Creates a new row list. The argument is a size hint: 0 for an empty row, or the Count or
		/// Capacity of a row being copied.
		/// </summary>
		protected abstract CustomDateTime GetBlogDate(int InlineElement);

		internal WidgetId1()
		{
			AutoHideDelay = new List<CustomDateTime>();
		}

		internal void LoadIcon(CustomDateTime ValueToCompare)
		{
			AutoHideDelay.Add(ValueToCompare);
		}

		/// <summary>
		/// The row is inserted before the limit is checked, so when ErrTooManyRows is thrown the
		/// extra row is already in the list.
		/// </summary>
		internal void LookupType(int ReverseOrder, CustomDateTime SortDirection)
		{
			AutoHideDelay.Insert(ReverseOrder, SortDirection);
			if (Advanced > FlxConsts.Max_Rows + 1) XlsMessages.ThrowException(XlsErr.ErrTooManyRows, Advanced, FlxConsts.Max_Rows + 1);
		}

		internal CustomDateTime this[int MinifyOutput]
		{
			get { return AutoHideDelay[MinifyOutput]; }
		}

		/// <summary>
		/// Calls CreateBundles on every entry of the row, from last to first with its index, before
		/// the row itself leaves the list.
		/// </summary>
		internal void TestSaveC(int IsRetargetable)
		{
			CustomDateTime List = this[IsRetargetable];
			for (int Obj = List.Count - 1; Obj >= 0; Obj--)
			{
				List.CreateBundles(List[Obj], Obj);
			}
			AutoHideDelay.RemoveAt(IsRetargetable);
		}

		internal int Advanced
		{
			get { return AutoHideDelay.Count; }
		}

		/// <summary>
		/// Returns the entry count of the row before Truncated; for example, 3 gives the Count of
		/// row 2. Zero or negative input gives 0.
		/// </summary>
		internal int TestSQLite10(int Truncated)
		{
			if (Truncated <= 0) return 0;
			return AutoHideDelay[Truncated - 1].Count;
		}

		/// <summary>
		/// Calls ExecuteAfter on each row before the list is emptied.
		/// </summary>
		public virtual void Intercept()
		{
			for (int i = Advanced, n = 0; n < i; n++) this[n].ExecuteAfter();
			AutoHideDelay.Clear();
		}

		/// <summary>
		/// Pads with empty rows so DivisibleBy lands at index DownloadPath. With 3 rows and
		/// DownloadPath 5, rows 3 and 4 are added empty and DivisibleBy becomes row 5. If the grid
		/// already reaches past DownloadPath, DivisibleBy is simply appended.
		/// </summary>
		internal void ClearHandlers(CustomDateTime DivisibleBy, int DownloadPath)
		{
			for (int j = Advanced; j < DownloadPath; j++) AutoHideDelay.Add(GetBlogDate(0));
			AutoHideDelay.Add(DivisibleBy);
		}

		/// <summary>
		/// Appends a copy of every row of ItemBox. Copying from the same list is refused because
		/// ItemBox.Advanced would grow with each added row and the loop would never end.
		/// </summary>
		internal void BeginRemoval(WidgetId1 ItemBox, CreateBug Myself)
		{
			if (object.ReferenceEquals(ItemBox.AutoHideDelay, AutoHideDelay)) XlsMessages.ThrowException(XlsErr.ErrInternal);
			for (int i = 0; i < ItemBox.Advanced; i++)
			{
				CustomDateTime Sheet = GetBlogDate(ItemBox[i].Capacity);
				Sheet.BeginOpenWrite(ItemBox[i], Myself);
				AutoHideDelay.Add(Sheet);
			}
		}

		/// <summary>
		/// A null range sends every stored row through OffsetToString; otherwise each row gets
		/// ImportField with the range. Both pass the row's index.
		/// </summary>
		internal virtual void AppendTo(MessageOpcode DeviceInfo, AMapEntry FakeContainer, TXlsCellRange Assistant)
		{
			if (Assistant == null)
				PostAsForm(DeviceInfo, FakeContainer);
			else 
				AbortCopyAsync(DeviceInfo, FakeContainer, Assistant);
		}

		private void PostAsForm(MessageOpcode IsNLogPresent, AMapEntry Values2)
		{
			for (int i = Advanced, n = 0; n < i; n++) this[n].OffsetToString(IsNLogPresent, Values2, n);
		}

		private void AbortCopyAsync(MessageOpcode CommandMode, AMapEntry PrivateSetter, TXlsCellRange UrlData)
		{
			for (int i = Advanced, n = 0; n < i; n++) this[n].ImportField(CommandMode, PrivateSetter, n, UrlData);
		}

		/// <summary>
		/// Same dispatch as AppendTo: a null range sums the whole grid, otherwise only the range's
		/// rows.
		/// </summary>
		internal long UriToNameTest(TXlsCellRange NewReference)
		{
			if (NewReference == null) return UpdateCurrent();
			return BuildMap(NewReference);
		}

		/// <summary>
		/// The checked block raises OverflowException instead of letting the long sum wrap.
		/// </summary>
		internal virtual long UpdateCurrent()
		{
			long Result = 0;
			for (int Rows = Advanced, Row = 0; Row < Rows; Row++)
			{
				checked { Result += this[Row].TokenStoreData; }
			}
			return Result;
		}


		/// <summary>
		/// Every row from Top through Bottom is read through the indexer, so the range has to lie
		/// within the stored rows.
		/// </summary>
		internal virtual long BuildMap(TXlsCellRange InputProperty)
		{
			long Result = 0;
			for (int Row = InputProperty.Top; Row <= InputProperty.Bottom; Row++)
			{
				checked { Result += this[Row].TestIPv6(InputProperty); }
			}
			return Result;
		}

		internal long PushFront()
		{
			
			long Result = 0;
			for (int i = Advanced, n = 0; n < i; n++)
			{
				checked { Result += this[n].CorObjectValue; }
			}
			return Result;
		}



		/// <summary>
		/// Pulls entries whose column lies in [AppliesTo, ValueDouble] up by AnyElement rows,
		/// starting at row RankCode + AnyElement. For example, RankCode 5 and AnyElement 2 move row
		/// 7 into row 5 and row 8 into row 6. Columns are walked from the end so removals do not
		/// shift entries still to visit.
		/// </summary>
		private void GetNeutralKey(int RankCode, int AppliesTo, int ValueDouble, int AnyElement)
		{
			for (int Rows = Advanced, Row = RankCode + AnyElement; Row < Rows; Row++)
			{
				CustomDateTime Cells = this[Row];
				for (int Col = Cells.Count - 1; Col >= 0; Col--)
				{
					LongPair XF = Cells[Col];
					if (XF.ObjectCount >= AppliesTo && XF.ObjectCount <= ValueDouble)
					{
						int Index;
						// When the target row has no entry at this column, the source entry is
						// removed and inserted at the index NotifyWatches returned. Otherwise the
						// source entry is dropped with FixRootDest.
						if (!this[Row - AnyElement].NotifyWatches(XF.ObjectCount, out Index))
						{
							Cells.WriteBson(Col);
							this[Row - AnyElement].VisitFieldSig(Index, XF);
						}
						else
						{
							Cells.FixRootDest(Col);
						}
					}
				}
			}
		}

		/// <summary>
		/// The mirror of GetNeutralKey, used after whole rows were inserted for a partial column
		/// band. Entries outside [XriResolver, RequestOptions] move back up by HttpPort rows. A
		/// band covering every column leaves nothing outside it, so the method returns at once.
		/// </summary>
		private void DefineSection(int LongValue, int XriResolver, int RequestOptions, int HttpPort)
		{
			if (XriResolver <= 0 && RequestOptions >= FlxConsts.Max_Columns) return;

			for (int Rows = Advanced, Row = LongValue + HttpPort; Row < Rows; Row++)
			{
				CustomDateTime RowList = this[Row];
				CustomDateTime NewRowList = this[Row - HttpPort];
				
				NewRowList.HeaderKeyPress(RowList);
				for (int Col = RowList.Count - 1; Col >= 0; Col--)
				{
					LongPair RowXF = RowList[Col];
					if (RowXF.ObjectCount < XriResolver || RowXF.ObjectCount > RequestOptions)
					{
						int Index;
						if (!NewRowList.NotifyWatches(RowXF.ObjectCount, out Index))
						{
							RowList.WriteBson(Col);
							NewRowList.VisitFieldSig(Index, RowXF);
						}
						else
						{
							RowList.FixRootDest(Col);
						}
					}
				}
			}
			
			while (Advanced > 0 && !this[Advanced - 1].ReadEntry()) TestSaveC(Advanced - 1);
		}


		/// <summary>
		/// Copies Decimal2 IfMatchETag times downward from row TargetProperty, and Schedules times
		/// rightward from column QueryCompleted. RegisterVar runs first, before any cell moves.
		/// </summary>
		internal virtual void TestLogicalNot(TXlsCellRange Decimal2, TFlxInsertMode SerializedType, int TargetProperty, int QueryCompleted, int IfMatchETag, int Schedules, TRangeCopyMode ConditionType, CreateBug ZoomCollection)
		{
			TXlsCellRange ListVersion = Decimal2.GetCallee(TargetProperty, QueryCompleted, SerializedType);

			RegisterVar(ListVersion, IfMatchETag, Schedules, ZoomCollection);

			if (IfMatchETag > 0)
			{
				int NewRow = TargetProperty;
				// fin is the offset added to source rows. When the source lies at or below the
				// destination, each inserted row pushes the source down by one.
				int fin = 0;
				bool AllColumns = Decimal2.Left <= 0 && Decimal2.Right >= FlxConsts.Max_Columns;

				for (int ss = 1; ss <= IfMatchETag; ss++)
				{
					for (int Row = Decimal2.Top; Row <= Decimal2.Bottom; Row++)
					{
						// Past the last stored row there is nothing to read or shift. NewRow skips
						// the remaining rows of this copy, and fin follows only when the source
						// sits below the destination.
						if (Row + fin >= Advanced && NewRow >= Advanced) 
						{
							int endAdded = Decimal2.Bottom - Row + 1;
							NewRow += endAdded;
							if (Decimal2.Top < TargetProperty) break;
							fin += endAdded;
							break;
						}

						CustomDateTime Cells = GetBlogDate(TestTimestamp(Row + fin));
						if (Row + fin < Advanced && ConditionType != TRangeCopyMode.None)
						{
							CustomDateTime FromCells = this[Row + fin];
							Cells.GetOrAddShared(FromCells, ZoomCollection, AllColumns);
							for (int Col = 0; Col < FromCells.Count; Col++)
							{
								// The OnlyFormulas modes skip entries whose ImportAction is false.
								if (ConditionType == TRangeCopyMode.OnlyFormulas || ConditionType == TRangeCopyMode.OnlyFormulasAndNoObjects) if (!FromCells[Col].ImportAction) continue;
								if (FromCells[Col].ObjectCount >= Decimal2.Left	&& FromCells[Col].ObjectCount <= Decimal2.Right)
								{
									int ColDif = QueryCompleted - Decimal2.Left; 
									LongPair Fill;
									int NewCol;
									if (ConditionType == TRangeCopyMode.Formats && FromCells[Col].InitCount)
									{
										LongPair fc = FromCells[Col];
										Fill = LongPair.RemoveItemAt(fc.ObjectCount + ColDif, fc.AnotherThing);
										NewCol = fc.ObjectCount;
									}
									else
									{
										Fill = FromCells[Col].RangeChanged(ZoomCollection, FromCells[Col].ObjectCount + ColDif);
										NewCol = FromCells[Col].ObjectCount;
									}

									int superAdded = 0;
									// When the source lies at or below the destination and the
									// column falls inside ListVersion, the row offset also counts
									// every inserted row (IfMatchETag * RowCount).
									if (Decimal2.Top >= TargetProperty && ListVersion.HasCol(NewCol))
									{
										superAdded = IfMatchETag * Decimal2.RowCount;
									}
									Fill.AsCombination(Decimal2, Row + fin, NewRow - (Row + superAdded), ColDif, ZoomCollection);
									Cells.UnloadSymbols(Fill);
								}
							}
						}

						// A row is inserted at NewRow if it has content or falls inside the grid.
						// Rows beyond the end need no insert when empty, and padding keeps
						// LookupType's index valid.
						if (Cells.ReadEntry() || NewRow < Advanced)
						{
							for (int j = Advanced; j < NewRow; j++) LoadIcon(GetBlogDate(0));
							LookupType(NewRow, Cells);
						}
						Cells = null;
						NewRow++;

						if (Decimal2.Top >= TargetProperty)
						{
							fin++; 
						}
					}
				}
				// Whole-width copies need no column compaction. Otherwise cells outside the copied
				// band are pulled back up over the inserted rows.
				if (IfMatchETag != 0 && !AllColumns) DefineSection(TargetProperty, QueryCompleted, QueryCompleted + Decimal2.ColCount - 1, IfMatchETag * Decimal2.RowCount);
			}

			if (Schedules > 0)
			{
				int fe = 0;
				int newCol = QueryCompleted;
				// A source at or right of the destination column is read Schedules * ColCount
				// columns further right.
				if (Decimal2.Left >= QueryCompleted) fe = Schedules * Decimal2.ColCount;						
				int lastRow = Math.Min(Advanced, Decimal2.Bottom + 1);

				// newCol advances once per source column across all copies. For example, Left 2,
				// Right 3, QueryCompleted 5 and Schedules 2 write columns 5, 6, 7 and 8.
				for (int i = 1; i <= Schedules; i++)
				{
					for (int Col = Decimal2.Left; Col <= Decimal2.Right; Col++)
					{
						for (int Row = Decimal2.Top; Row < lastRow; Row++)
						{
							int Index = 0;
							if (ConditionType != TRangeCopyMode.None && this[Row].NotifyWatches(Col + fe, out Index))
							{
								if (ConditionType == TRangeCopyMode.OnlyFormulas || ConditionType == TRangeCopyMode.OnlyFormulasAndNoObjects) if (!this[Row][Index].ImportAction) continue;
								int fillCol = newCol - (Col + fe);
								LongPair Fill;
								if (ConditionType == TRangeCopyMode.Formats && this[Row][Index].InitCount)
								{
									LongPair ri = this[Row][Index];
									Fill = LongPair.RemoveItemAt(ri.ObjectCount + fillCol, ri.AnotherThing);
								}
								else
								{
									Fill = this[Row][Index].RangeChanged(ZoomCollection, this[Row][Index].ObjectCount + fillCol);
								}
								Fill.AsCombination(Decimal2, Row, TargetProperty - Decimal2.Top, fillCol, ZoomCollection);

								// Missing destination rows are appended empty up to the target row
								// before it is indexed.
								if (Row + TargetProperty - Decimal2.Top >= Advanced)
								{
									for (int j = Advanced; j <= Row + TargetProperty - Decimal2.Top; j++) AutoHideDelay.Add(GetBlogDate(0));
								}
								int newInd;
								this[Row + TargetProperty - Decimal2.Top].NotifyWatches(Fill.ObjectCount, out newInd);
								this[Row + TargetProperty - Decimal2.Top].VisitFieldSig(newInd, Fill);
							}
						}
						newCol++;
					}
				}
			}
		}

		/// <summary>
		/// Size hint for a new row: the Count of a stored row, or 0 outside the grid.
		/// </summary>
		private int TestTimestamp(int MojePrezime)
		{
			if (MojePrezime < 0 || MojePrezime >= Advanced) return 0; 
			return this[MojePrezime].Count;
		}


		/// <summary>
		/// Deletes SecondItem row-multiples and SubProp column-multiples of VerifiedEmail.
		/// RegisterVar gets the negated counts after the cells are cleared.
		/// </summary>
		internal virtual void MinimiseClick(TXlsCellRange VerifiedEmail, int SecondItem, int SubProp, CreateBug LogOnProvider)
		{
			if (SecondItem > 0)
			{
				// For example, Top 4, RowCount 2 and SecondItem 3 give EndRow 10, so rows 4 to 9
				// go, clipped to the stored rows.
				int EndRow = VerifiedEmail.Top + SecondItem * VerifiedEmail.RowCount;
				if (EndRow > Advanced) EndRow = Advanced;

				// Whole-width deletes remove entire rows bottom-up, after the RouteWhatever hook.
				// Narrower ones only clear the band's entries; GetNeutralKey later pulls up the
				// cells below.
				if (VerifiedEmail.Left <= 0 && VerifiedEmail.Right >= FlxConsts.Max_Columns)
				{
					if (EndRow - VerifiedEmail.Top > 0)	RouteWhatever(VerifiedEmail.Top, EndRow - VerifiedEmail.Top);

					for (int i = EndRow - 1; i >= VerifiedEmail.Top; i--)
					{
						this[i].ExecuteAfter();
						TestSaveC(i);
					}
				}
				else
				{
					for (int i = EndRow - 1; i >= VerifiedEmail.Top; i--)
					{
						for (int j = this[i].Count - 1; j >= 0; j--)
						{
							if (!VerifiedEmail.HasCol(this[i][j].ObjectCount)) continue;
							this[i].FixRootDest(j);
						}
					}
				}
			}

			if (SubProp > 0)
			{
				for (int Row = VerifiedEmail.Top; Row <= VerifiedEmail.Bottom; Row++)
				{
					if (Row >= Advanced) break;
					CustomDateTime RowList = this[Row];
	
					int ind;
					RowList.NotifyWatches(VerifiedEmail.Left, out ind);

					// Starting at the index NotifyWatches gives for Left, in-band entries are
					// removed in place without advancing j. The entry at that index may be skipped
					// once, and the loop stops at the next out-of-band entry.
					for (int j = ind; j < RowList.Count;) 
					{
						if (VerifiedEmail.HasCol(RowList[j].ObjectCount))
						{
							RowList.FixRootDest(j);
							continue;
						}
						if (j > ind) break;
						j++;
					}
				}
			}
			RegisterVar(VerifiedEmail, -SecondItem, -SubProp, LogOnProvider);
			if (SecondItem > 0)
			{
				if (VerifiedEmail.Left > 0 || VerifiedEmail.Right < FlxConsts.Max_Columns) GetNeutralKey(VerifiedEmail.Top, VerifiedEmail.Left, VerifiedEmail.Right, SecondItem * VerifiedEmail.RowCount);
			}
		}

		/// <summary>
		/// Hook called with the first row and the number of rows, before full-width rows are
		/// removed.
		/// </summary>
		internal virtual void RouteWhatever(int ClientName, int CallbackPath)
		{
		}


		/// <summary>
		/// Removes every entry inside the range, bottom row first and right to left so removals
		/// keep unvisited indices valid.
		/// </summary>
		internal void ShowErrorBox(TXlsCellRange OrderVersion)
		{
			int FsRow = OrderVersion.Bottom + 1;
			if (FsRow > Advanced) FsRow = Advanced;

			for (int Row = FsRow - 1; Row >= OrderVersion.Top; Row--)
			{
				for (int Col = this[Row].Count - 1; Col >= 0; Col--)
				{
					if (!OrderVersion.HasCol(this[Row][Col].ObjectCount)) continue;
					this[Row].FixRootDest(Col);
				}
			}
		}

		internal void ExceptionTest1(TXlsCellRange XrdsUrl)
		{
			int FsRow = XrdsUrl.Bottom + 1;
			if (FsRow > Advanced) FsRow = Advanced;

			for (int Row = FsRow - 1; Row >= XrdsUrl.Top; Row--)
			{
				for (int Col = this[Row].Count - 1; Col >= 0; Col--)
				{
					if (!XrdsUrl.HasCol(this[Row][Col].ObjectCount)) continue;
					CustomDateTime List = this[Row];
					LongPair Fm = List[Col];

					// Entries whose MaxTimeToLive is false are replaced in place by a new LongPair
					// built from the same column and AnotherThing.
					if (!Fm.MaxTimeToLive) List[Col] = LongPair.RemoveItemAt(Fm.ObjectCount, Fm.AnotherThing);
				}
			}
		}

		/// <summary>
		/// Moves CurLength so its top-left lands at row SensorDataType and column IsSparse. Moving
		/// down walks rows from the bottom so no source row is overwritten before it moves.
		/// </summary>
		internal virtual void ParseThousands(TXlsCellRange CurLength, int SensorDataType, int IsSparse, CreateBug KnownKeys, bool ThreadPoolSize)
		{
			bool isPositive = SensorDataType > CurLength.Top;
			int newRow = isPositive ? CurLength.Bottom: CurLength.Top;
			int step = isPositive ? -1 : 1;
			int srcDif = SensorDataType - CurLength.Top;

			TXlsCellRange DstRange = CurLength.Offset(SensorDataType, IsSparse);

			// A whole-width move with no column shift swaps whole row lists. The old destination
			// list gets CompareBinding, and the vacated source row gets a new empty list.
			if (CurLength.Left <= 0 && CurLength.Right >= FlxConsts.Max_Columns && IsSparse == 0)
			{
				for (int i = CurLength.Bottom; i >= CurLength.Top; i--)
				{
					CustomDateTime TargetList = null;
					if (newRow < Advanced && newRow >= 0) TargetList = this[newRow];
					if (newRow + srcDif < Advanced && newRow + srcDif >= 0) 
					{
						this[newRow + srcDif].CompareBinding();
						if (TargetList == null)
						{
							AutoHideDelay[newRow + srcDif] = GetBlogDate(0);
						}
						else
						{
							AutoHideDelay[newRow + srcDif] = TargetList;
						}
					}
					else if (TargetList != null)
					{
						ClearHandlers(TargetList, newRow + srcDif);
					}

					if (TargetList != null)
					{						
						AutoHideDelay[newRow] = GetBlogDate(0);
						if (!ThreadPoolSize)
						{
							for (int j = 0; j < TargetList.Count; j++)
							{
								ModuleReader Val = TargetList[j].ChangeSets;
								if (Val != null) Val.AcquireLease(CurLength, SensorDataType, SensorDataType - i, 0, KnownKeys); 
							}
						}
					}
					newRow += step;
				}
			}
			else
			{
				for (int i = CurLength.Bottom; i >= CurLength.Top; i--)
				{
					CustomDateTime TargetList = null;
					if (newRow < Advanced && newRow >= 0) TargetList = this[newRow];
					CustomDateTime TargetList2 = null;
					if (newRow + srcDif < Advanced && newRow + srcDif >= 0) 
					{
						TargetList2 = this[newRow + srcDif];
					}						
					else if (TargetList != null)
					{
						TargetList2 = GetBlogDate(0);
						ClearHandlers(TargetList2, newRow + srcDif);
					}

					if (TargetList2 != null)
					{
						for (int j = TargetList2.Count - 1; j >= 0; j--)
						{
							if (!DstRange.HasCol(TargetList2[j].ObjectCount)) continue;
							// Destination entries inside DstRange are cleared. Entries that also
							// lie in the source range are kept, since they move out themselves.
							if (CurLength.HasCol(TargetList2[j].ObjectCount) && CurLength.HasRow(newRow + srcDif)) continue;
							TargetList2.FixRootDest(j);
						}

						if (TargetList != null)
						{
							LongPair[] copiedCells = new LongPair[TargetList.Count];
							int CopiedCount = 0;
							for (int j = TargetList.Count - 1; j >= 0; j--)
							{
								if (!CurLength.HasCol(TargetList[j].ObjectCount)) continue;
								// Source entries in the band are copied with the column shift
								// IsSparse - Left, removed from the source row, then placed in the
								// destination. An existing entry at that column is passed to
								// Describe and then overwritten.
								copiedCells[CopiedCount] = TargetList[j].BeginRead(IsSparse - CurLength.Left);
								CopiedCount++;
								TargetList.WriteBson(j);
							}
							for (int k = 0; k < CopiedCount; k++)
							{
								int ind;
								if (TargetList2.NotifyWatches(copiedCells[k].ObjectCount, out ind))
								{
									TargetList2[ind].Describe();
									TargetList2[ind] = copiedCells[k];
								}
								else
								{
									TargetList2.VisitFieldSig(ind, copiedCells[k]);
								}
							}
						}

						if (!ThreadPoolSize)
						{
							for (int j = 0; j < TargetList2.Count; j++)
							{
								ModuleReader Val = TargetList2[j].ChangeSets;
								if (Val != null) Val.AcquireLease(CurLength, SensorDataType, SensorDataType - i, 0, KnownKeys); 
							}
						}
					}
					newRow += step;
				}
			}

			// With ThreadPoolSize set, the per-entry AcquireLease calls are skipped and
			// DecryptMessage is called once for the whole move.
			if (ThreadPoolSize) DecryptMessage(CurLength, SensorDataType, IsSparse, KnownKeys); 

		}


		internal virtual void DecryptMessage(TXlsCellRange CurrentValue, int Insertions, int HasArglist, CreateBug CanSet)
		{
		}

		internal virtual void RegisterVar(TXlsCellRange TranslationKey, int Cronexpression, int XamlSource, CreateBug IsForwardRef)
		{ 
			// Does nothing unless BoolObjN is non-negative and equals OffsetComparer. Then, for a
			// non-zero column shift, it calls PrepareJsonp on each stored row of the range.
			if (IsForwardRef.BoolObjN < 0 || IsForwardRef.OffsetComparer != IsForwardRef.BoolObjN) return;
			
			if (XamlSource != 0)
			{
				for (int Rows = Math.Min(Advanced - 1, TranslationKey.Bottom), Row = TranslationKey.Top; Row <= Rows; Row++)
				{
					this[Row].PrepareJsonp(Row, TranslationKey, XamlSource, IsForwardRef);
				}
			}
		}
	}



	/// <summary>
	/// Strings match ordinal case-insensitively, and a string never equals a non-string. Everything
	/// else, including null, goes to the default comparer.
	/// </summary>
	internal class VisualStates : EqualityComparer<object>
	{
		public override bool Equals(object RawValue, object Counter9)
		{
			if (RawValue is string) 
			{
				if (!(Counter9 is string)) return false;
				return string.Equals((string)RawValue, (string)Counter9, StringComparison.OrdinalIgnoreCase);
			}
			return EqualityComparer<object>.Default.Equals(RawValue, Counter9);
		}
		public override int GetHashCode(object NameSuffix)
		{
			// Strings hash case-insensitively, so strings equal under Equals fall in the same
			// bucket.
			if (NameSuffix is string) return System.StringComparer.OrdinalIgnoreCase.GetHashCode(NameSuffix);
			return EqualityComparer<object>.Default.GetHashCode(NameSuffix);
		}
	}
}
