/*
 * Returns the k-th smallest or k-th largest number from a range or an array, with k fixed at
 * construction. A k-slot array, maxValues, keeps the best values seen so far in order, and its
 * last slot is the k-th one; AddCssAsset and NotAsync insert each new number. Finding fewer than k
 * numbers yields ErrNum. TestPushAll does not aggregate: it flattens both operands into one column
 * array. Every entry point sets ShopContent to true.
 */
using System;
using static System.Math;
using static FlexCel.Core.TFlxFormulaErrorValue;
using static FlexCel.Core.TTokenClass;
using static FlexCel.Core.TFlxBuiltInFormulas;

namespace FlexCel.Core
{
	internal class EvalState : TRangeAggregator
	{
		/// <summary>
		/// The k of k-th. Zero or a negative value makes both evaluation paths return ErrNum.
		/// </summary>
		private readonly int MBoxAttachments;
		/// <summary>
		/// When true, SearchMulti compares with "less than", so the array keeps the k largest
		/// values in descending order. When false, it keeps the k smallest in ascending order.
		/// </summary>
		private readonly bool OriginalColor;
		/// <summary>
		/// Set to true by each evaluation method; nothing here resets it.
		/// </summary>
		internal bool ShopContent;
		internal EvalState(int Components, bool AdjustContent)
		{
			MBoxAttachments = Components;
			OriginalColor = AdjustContent;
			ShopContent = false;
		}

		internal override object AsHandled(TFormulaCellContext Multiline, string DefaultAccents, int JobType, int BinaryData, int CredentialData, int ExitKind, int ListenPort, int ToolbarOrder, TEvalState TagSets, TEvaluationId Descriptor)
		{
			ShopContent = true;
			if (MBoxAttachments <= 0) return ErrNum;

			double[] maxValues = new double[MBoxAttachments];
			int n = 0;
			SendRunnerPage(ref JobType, ref BinaryData, ref CredentialData, ref ExitKind, ref ListenPort, ref ToolbarOrder);

			for (int sheetIndex = JobType; sheetIndex <= BinaryData; sheetIndex++)
			{
				int lSelMax1 = Multiline.Workbook.GetRowCount(sheetIndex);
				for (int row = CredentialData; row <= ListenPort; row++)
				{
					if (row > lSelMax1) break; //Do not exit loop, as this might be an array.
					if (TagSets.Markers && Multiline.Workbook.GetRowHidden(sheetIndex, row)) continue;
					for (int iCell = Multiline.Workbook.ColToIndex(sheetIndex, row, ToolbarOrder); iCell > 0; iCell--)
					{
						int col = Multiline.Workbook.ColFromIndex(sheetIndex, row, iCell);
						if (col <= ToolbarOrder && col != 0)
						{
							if (col < ExitKind) break;
							TCellType cellType;
							TFlxFormulaErrorValue err;
							double value1 = Multiline.Workbook.Adjust(sheetIndex, row, col, iCell, TagSets, Descriptor, out cellType, out err);
							if (err != NoError)
							{
								if (TagSets.ImportSym) continue;
								return err;
							}
							if (cellType == TCellType.Number)
								AddCssAsset(maxValues, ref n, value1);
						}
					}
				}
			}

			// Fewer numbers than k leave slots unused, so there is no k-th value.
			if (n != maxValues.Length) return ErrNum;
			return maxValues[maxValues.Length - 1];
		}

		/// <summary>
		/// While the array has room, a value that ranks after the current last entry is appended
		/// and any other value is inserted in order. Once the array is full, NotAsync either
		/// inserts the value, dropping the last entry, or discards it. Example with k=2 and
		/// OriginalColor true: 5, 3, 7 gives [5], then [5,3], then [7,5], returning 5.
		/// </summary>
		private void AddCssAsset(double[] RequiredText, ref int WhitelistHosts, double YesterdayLower)
		{
			if (WhitelistHosts < RequiredText.Length)
			{
				if (WhitelistHosts == 0 || SearchMulti(YesterdayLower, RequiredText[WhitelistHosts - 1]))
				{
					RequiredText[WhitelistHosts] = YesterdayLower;
				}
				else
				{
					NotAsync(RequiredText, WhitelistHosts, YesterdayLower);
				}

				WhitelistHosts++;
			}
			else NotAsync(RequiredText, WhitelistHosts, YesterdayLower);
		}

		/// <summary>
		/// Moves entries down one slot, starting at CommandName-1, while they rank after the new
		/// value, then writes the value into the gap. Writes past the end of the array are skipped,
		/// which is how a full array drops its last entry. An equal value stops the shift, so
		/// duplicates stay after their equals.
		/// </summary>
		private void NotAsync(double[] RealmUrl, int CommandName, double LoggingRules)
		{
			int i = CommandName - 1;
			for (; i >= 0; i--)
			{
				if (!SearchMulti(RealmUrl[i], LoggingRules)) break;
				if (i + 1 < RealmUrl.Length) RealmUrl[i + 1] = RealmUrl[i];
			}
			if (i + 1 < RealmUrl.Length) RealmUrl[i + 1] = LoggingRules;
		}

		/// <summary>
		/// True when Invoker belongs after CartSuppliers in the kept order.
		/// </summary>
		internal bool SearchMulti(double Invoker, double CartSuppliers)
		{
			if (OriginalColor) return Invoker < CartSuppliers;
			return Invoker > CartSuppliers;
		}

		internal override object TestPushAll(object Poweroutput, object LogUsername, bool JoinVariable)
		{
			ShopContent = true;
			int sz = 0;
			GenerateClass(Poweroutput, ref sz);
			GenerateClass(LogUsername, ref sz);

			// GenerateClass counts the size first so the column array can be filled in a second
			// pass. An array operand adds rows times columns entries; any other operand, null
			// included, adds one.
			object[,] a = new object[sz, 1];
			int n = 0;
			WriteInt(Poweroutput, a, ref n);
			WriteInt(LogUsername, a, ref n);

			return a;
		}

		private void WriteInt(object HttpGone, object[,] BackContent, ref int TypeUnderTest)
		{
			object[,] val = HttpGone as object[,];
			if (val != null)
			{
				for (int row = 0; row < val.GetLength(0); row++)
					for (int col = 0; col < val.GetLength(1); col++)
					{
						// Array elements are copied row by row into the single column.
						BackContent[TypeUnderTest, 0] = val[row, col];
						TypeUnderTest++;
					}
			}
			else
			{
				BackContent[TypeUnderTest, 0] = HttpGone;
				TypeUnderTest++;
			}
		}

		private static void GenerateClass(object Int32Property, ref int HasVariables)
		{
			object[,] val = Int32Property as object[,];
			if (val != null) HasVariables = HasVariables + val.GetLength(0) * val.GetLength(1);
			else HasVariables = HasVariables + 1;
		}

		internal override object Test1747Case2(object[,] IsDecrement)
		{
			ShopContent = true;
			if (MBoxAttachments <= 0) return ErrNum;

			double[] maxValues = new double[MBoxAttachments];
			int n = 0;

			for (int row = 0; row < IsDecrement.GetLength(0); row++)
				for (int col = 0; col < IsDecrement.GetLength(1); col++)
				{
					object val = IsDecrement[row, col];
					// Only doubles count here; error entries and other values are skipped rather
					// than returned.
					if (val is double)
					{
						double val2 = (double)val;
						AddCssAsset(maxValues, ref n, val2);
					}
				}

			if (n != maxValues.Length) return ErrNum;
			return maxValues[maxValues.Length - 1];
		}
	}
}
