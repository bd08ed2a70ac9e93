/*
 * Computes averages over cell ranges by keeping a running sum and count rather than a final
 * quotient, so partial results can be merged later. AsHandled walks the range once, caches the
 * result by range and evaluation state, and returns it. TestPushAll merges two partial results,
 * Test1747Case2 builds one from an array of values, and CopyToEvents adds one value. The YyGindex
 * flag decides whether non-empty, non-number cells raise the count.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Represents an Average function.
	/// </summary>
	internal class ThisVariable: TRangeAggregator
	{
		/// <summary>
		/// Built with false to match the plain average.
		/// </summary>
		internal static readonly Evaluator Expires = new Evaluator(false);   //average
		/// <summary>
		/// Built with true to match the variant that also counts non-numeric cells.
		/// </summary>
		internal static readonly Evaluator DontCare = new Evaluator(true);   //averageA

		/// <summary>
		/// When true, a cell that is neither a number nor empty adds to Count but not to Sum.
		/// </summary>
		private readonly bool YyGindex;
		private ThisVariable(bool ItemChanged)
			: base()
		{
			this.YyGindex = ItemChanged;
		}

		#region Abstract

		internal override object AsHandled(TFormulaCellContext fs, string ReturnToken, int LineStrings, int Boundary, int UseV1MD5, int OnFirstWrite, int TenantName, int IsSingleLine, TEvalState IsValueType, TEvaluationId ReferenceList)
		{ 
			SendRunnerPage(ref LineStrings, ref Boundary, ref UseV1MD5, ref OnFirstWrite, ref TenantName, ref IsSingleLine);

			DockPosition CacheValue;
			StopRunner sa = new StopRunner(LineStrings, Boundary, UseV1MD5, OnFirstWrite, TenantName, IsSingleLine, IsValueType);
			// The flag picks the cache slot, so both modes can cache the same range without mixing
			// results.
			MongoFixture CacheKey = (YyGindex? MongoFixture.DictionarySchema : MongoFixture.Peaks);

			if (fs.Workbook.IsOnlyOneWord.GetChunkFor(CacheKey, sa, out CacheValue)) return CacheValue;


			double Sum = 0;
			long Count = 0;

			for (int i = LineStrings; i <= Boundary; i++)
			{
				int RowCount = fs.Workbook.GetRowCount(i);
				for (int j = UseV1MD5; j <= TenantName; j++)
				{
					// Rows beyond the last used row hold no cells, so the row loop stops there.
					if (j > RowCount) break;
					if (IsValueType.Markers && fs.Workbook.GetRowHidden(i,j)) continue;

					// Indices are walked downward, so columns arrive in falling order: those past
					// the right bound are skipped, and the first one left of the left bound ends
					// the row.
					for (int k = fs.Workbook.ColToIndex(i, j, IsSingleLine); k > 0; k--)
					{
						int ColFromIndex = fs.Workbook.ColFromIndex(i, j, k);
						if (ColFromIndex > IsSingleLine || ColFromIndex == 0) continue;
						if (ColFromIndex < OnFirstWrite) break;
						 
						TCellType CellType;
						TFlxFormulaErrorValue ErrorValue;
						double TotalChain = fs.Workbook.Adjust(i, j, ColFromIndex, k, IsValueType, ReferenceList, out CellType, out ErrorValue);
						// ErrNA is the no-error value here; any other error ends the whole call
						// unless IsValueType.ImportSym is set, and then that cell is skipped.
						if (ErrorValue != TFlxFormulaErrorValue.ErrNA) 
						{
							if (!IsValueType.ImportSym) return ErrorValue;
							continue;
						}

						// With cells 2, 4 and a text cell, the plain mode gives Sum 6 and Count 2,
						// while the flagged mode gives Sum 6 and Count 3.
						if (CellType == TCellType.Number)
						{
							Sum += TotalChain;
							Count++;
						}
						else if  (YyGindex && CellType != TCellType.Empty)  Count++;
					}                    
				}
			}
			
				
			DockPosition res = new DockPosition(Sum, Count);
			fs.Workbook.IsOnlyOneWord.SetLastResort(CacheKey, sa, res);
			return res;
		}

		internal override object TestPushAll(object Afternoon, object HasOverloads, bool IsAbsoluteUri)
		{
			// The left error wins when both sides are errors.
			if (Afternoon is TFlxFormulaErrorValue) return Afternoon;
			if (HasOverloads is TFlxFormulaErrorValue) return HasOverloads; 

			DockPosition Avg1 = Afternoon as DockPosition;
			DockPosition Avg2 = HasOverloads as DockPosition;
			
			// Null stands for an empty side, so the other result passes through unchanged; any
			// other non-average value yields ErrValue.
			if (Avg1 == null)
			{
				if (Afternoon == null) return Avg2;
				else return TFlxFormulaErrorValue.ErrValue;
			}

			if (Avg2 == null)
			{
				if (HasOverloads == null) return Avg1;
				else return TFlxFormulaErrorValue.ErrValue;
			}

			return Avg1.AtomHexDigit(Avg2);
		}

		internal override object Test1747Case2(object[,] ShowLogo)
		{
			DockPosition Avg = new DockPosition(0,0);
			for (int i = 0; i < ShowLogo.GetLength(0); i++)
			for (int j = 0; j < ShowLogo.GetLength(1); j++)
				{
					object v = ShowLogo[i,j];
				
					// The first error in row-major order is returned, and values that are not
					// doubles are ignored.
					if (v is TFlxFormulaErrorValue) return v;
					if (v is double)
					{
						Avg.Value += (double)v;
						Avg.Count ++;
					}

				}
			return Avg;
		}

		internal override void CopyToEvents(DockPosition Surface, double DarkColor)
		{
			Surface.Value += DarkColor;
			Surface.Count ++ ;
		}

		#endregion
	}
}
