/*
 * Keeps the k largest or k smallest numbers of a range in a small sorted buffer, so the k-th value
 * can be picked. OnFailed scans cells and returns the kept values as a one-column array, and
 * CopyDatabase concatenates such partial results into one column. Test1747Case2 runs the same
 * selection over an array and returns the k-th value itself. BindGetIndex, SelectMedia and
 * TestDistinctDZ keep the buffer in order.
 */
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.Core
{
	/// <summary>
	/// This tool is used to calculate the low or high values of a range.
	/// </summary>
	internal class LeafDimCon: TRangeAggregator
	{
		/// <summary>
		/// k, the number of values kept; zero or below makes OnFailed and Test1747Case2 return
		/// ErrNum.
		/// </summary>
		private readonly int SafeArray;
		/// <summary>
		/// Selects the ranking: true keeps the largest values in descending order, false keeps the
		/// smallest in ascending order.
		/// </summary>
		private readonly bool DispatchType;
		/// <summary>
		/// Starts false and is set to true by each of the three evaluation methods.
		/// </summary>
		internal bool ASSIGN;

		internal LeafDimCon(int AdjustSubject, bool Operators)
		{
			SafeArray = AdjustSubject;
			DispatchType = Operators;
			ASSIGN = false;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		internal override object OnFailed(TFormulaCellContext NoWildcardUri, string VimHost, int HoldItemPrompt, int FidOrder, int DefaultOffset, int Points, int Dropped, int DbType, TEvalState HasFields, TEvaluationId ColumnName)
		{
			ASSIGN = true;
			if (SafeArray <= 0) return TFlxFormulaErrorValue.ErrNum;
			// Buffer of up to k values, best first; UseNewestFirst counts the filled slots.
			double[] RelativeWeigth = new double[SafeArray];

			int UseNewestFirst = 0;
			GetWikiById(ref HoldItemPrompt, ref FidOrder, ref DefaultOffset, ref Points, ref Dropped, ref DbType);
			for (int Graph = HoldItemPrompt; Graph <= FidOrder; Graph++)
			{
				int UploadImg = NoWildcardUri.Workbook.GetRowCount(Graph);
				for (int Modules = DefaultOffset; Modules <= Dropped; Modules++)
				{
					if (Modules > UploadImg) break;
					if (HasFields.Markers && NoWildcardUri.Workbook.GetRowHidden(Graph, Modules)) continue; //If it's hidden, we won't compute it.
					int RssAggregator = NoWildcardUri.Workbook.ColToIndex(Graph, Modules, DbType);
					if (RssAggregator == 0) continue;
					for (int Controllers = RssAggregator; Controllers > 0; Controllers--)
					{
						int UpgradeColumns = NoWildcardUri.Workbook.ColFromIndex(Graph, Modules, Controllers);
						if (UpgradeColumns > DbType) continue;
						if (UpgradeColumns == 0) continue;
						if (UpgradeColumns < Points) break;
						TCellType MoveCoordinates;
						TFlxFormulaErrorValue HtmlSave;
						double Sewers = NoWildcardUri.Workbook.UpdateQuery(Graph, Modules, UpgradeColumns, Controllers, HasFields, ColumnName, out MoveCoordinates, out HtmlSave);

						// Errors other than the 255 no-error marker are skipped under
						// CurrentMembers and returned otherwise. Only numeric cells enter the
						// buffer; logical and text cells are not converted here.
						if (HtmlSave != (TFlxFormulaErrorValue)255)
						{
							if (!HasFields.CurrentMembers) return HtmlSave;
							continue;
						}

						if (MoveCoordinates != TCellType.Number) continue;

						BindGetIndex(RelativeWeigth, ref UseNewestFirst, Sewers);
					} //f Controllers
				}//for Modules
			}//For Graph

			// The best k values of the range (fewer if it holds fewer numbers) go on as a column: the k-th is picked
			// by the array path, over all areas of a union at once.
			object[,] Kept = new object[UseNewestFirst, 1];
			for (int i = 0; i < UseNewestFirst; i++) Kept[i, 0] = RelativeWeigth[i];
			return Kept;
		}


		/// <summary>
		/// While the buffer is not full, a value that ranks after the current last one is appended
		/// and any other value is inserted in order. Once the buffer is full, SelectMedia inserts
		/// the value and drops the last one, or discards the value when it ranks no better than the
		/// last.
		/// </summary>
		private void BindGetIndex(double[] SomeField1, ref int ArgExpr, double Conference)
		{
			if (ArgExpr < SomeField1.Length)
			{
				if (ArgExpr == 0 || TestDistinctDZ(Conference, SomeField1[ArgExpr - 1])) SomeField1[ArgExpr] = Conference;
				else SelectMedia(SomeField1, ArgExpr, Conference);
				ArgExpr++;
				return;
			}

			SelectMedia(SomeField1, ArgExpr, Conference);
		}

		/// <summary>
		/// Shifts the entries that rank below the new value one slot right, dropping the slot past
		/// the end, then writes the value after the first entry that ranks at least as well.
		/// Example, keeping the largest with k 2: 5 gives [5], 9 gives [9,5], and 7 drops 5 to give
		/// [9,7].
		/// </summary>
		private void SelectMedia(double[] ArgumentNames, int LogFile, double AsBsonMaxKey)
		{
			int Itr2;
			for (Itr2 = LogFile - 1; Itr2 >= 0; Itr2--)
			{
				if (!TestDistinctDZ(ArgumentNames[Itr2], AsBsonMaxKey))
					break;
				if (Itr2 + 1 < ArgumentNames.Length) ArgumentNames[Itr2 + 1] = ArgumentNames[Itr2];
			}

			if (Itr2 + 1 < ArgumentNames.Length) ArgumentNames[Itr2 + 1] = AsBsonMaxKey;
		}

		/// <summary>
		/// True when the first value ranks after the second: when it is smaller while keeping the
		/// largest, or larger while keeping the smallest.
		/// </summary>
		internal bool TestDistinctDZ(double CustomKeys, double InstructFile)
		{
			if (DispatchType)
				return CustomKeys < InstructFile;
			return CustomKeys > InstructFile;
		}

		internal override object CopyDatabase(object Mapped, object Object1, bool Myself)
		{
			ASSIGN = true;
			int MaxChars = 0;
			// Both sides are counted first so the result column can be sized exactly. Example: a
			// 2x2 array and one scalar make a 5-row column.
			StartAttaching(Mapped, ref MaxChars);
			StartAttaching(Object1, ref MaxChars);

			object[,] Where = new object[MaxChars,1];
			int Key = 0;
			ExcludeMethods(Mapped, Where, ref Key);
			ExcludeMethods(Object1, Where, ref Key);
			return Where;
		}

		/// <summary>
		/// Copies an array row by row into the result column; any other value, null or error
		/// included, takes a single row.
		/// </summary>
		private void ExcludeMethods(object IsAcquired, object[,] ImagePath, ref int Privacy)
		{
			object[,] ShowValue = IsAcquired as object[,];
			if (ShowValue != null)
			{
				for (int NoCase = 0; NoCase < ShowValue.GetLength(0); NoCase++)
				{
					for (int Sets = 0; Sets < ShowValue.GetLength(1); Sets++)
					{
						ImagePath[Privacy, 0] = ShowValue[NoCase, Sets];
						Privacy++;
					}
				}
				return;
			}

			ImagePath[Privacy, 0] = IsAcquired;
			Privacy++;
		}

		private static void StartAttaching(object Runner, ref int FullUrl)
		{
			object[,] ShowValue = Runner as object[,];
			if (ShowValue != null)
			{
				FullUrl += ShowValue.GetLength(0) * ShowValue.GetLength(1);
				return;
			}
			FullUrl += 1;
			return;
		}

		internal override object Test1747Case2(object[,] IsFire)
		{
			ASSIGN = true;
			if (SafeArray <= 0) return TFlxFormulaErrorValue.ErrNum;
			double[] RelativeWeigth = new double[SafeArray];

			int UseNewestFirst = 0;
			for (int NoCase = 0; NoCase < IsFire.GetLength(0); NoCase++)
			{
				for (int Sets = 0; Sets < IsFire.GetLength(1); Sets++)
				{
					object Secure = IsFire[NoCase, Sets];
					if (!(Secure is double)) continue;
					double A = (double)Secure;
					BindGetIndex(RelativeWeigth, ref UseNewestFirst, A);
				}
			}

			// Fewer than k numbers means there is no k-th value. Otherwise the last kept slot
			// holds the k-th value, 7 in the example above.
			if (UseNewestFirst != RelativeWeigth.Length) return TFlxFormulaErrorValue.ErrNum;
			return RelativeWeigth[RelativeWeigth.Length - 1];
		}
	}
}
