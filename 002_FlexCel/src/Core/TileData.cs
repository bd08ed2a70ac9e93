/*
 * Computes the sum of numbers over cell ranges and arrays. AsHandled walks the range once,
 * skipping hidden rows when asked and stopping at the row count, and caches the total by range and
 * evaluation state. TestPushAll adds two partial results, and Test1747Case2 sums a two-dimensional
 * array of values.
 */
using System;


namespace FlexCel.Core
{
	/// <summary>
	/// Represents a Sum function.
	/// </summary>
	internal class TileData: TRangeAggregator
	{
		/// <summary>
		/// A single shared instance; the class holds no fields.
		/// </summary>
		internal static readonly TileData Gen1ItemsCount = new TileData();

		#region Abstract

		internal override object AsHandled(TFormulaCellContext fs, string ReturnToken, int LineStrings, int Boundary, int UseV1MD5, int OnFirstWrite, int TenantName, int IsSingleLine, TEvalState IsValueType, TEvaluationId ReferenceList)
		{
			SendRunnerPage(ref LineStrings, ref Boundary, ref UseV1MD5, ref OnFirstWrite, ref TenantName, ref IsSingleLine);

			double CacheValue;
			StopRunner sa = new StopRunner(LineStrings, Boundary, UseV1MD5, OnFirstWrite, TenantName, IsSingleLine, IsValueType);
			// A cached total for the same range and state is returned without rescanning.
			if (fs.Workbook.IsOnlyOneWord.IsSize(MvxGeoLocation.AssetElement, sa, out CacheValue)) return CacheValue;

			CacheValue = 0;

			for (int i = LineStrings; i <= Boundary; i++)
			{
				int RowCount = fs.Workbook.GetRowCount(i);
				// The upper row bound is clamped to the row count, so rows with no data are never
				// visited.
				for (int j = UseV1MD5; j <= Math.Min(TenantName, RowCount); j++)
				{
					if (IsValueType.Markers && fs.Workbook.GetRowHidden(i,j)) continue;

					// Columns come in falling order, so a column left of OnFirstWrite ends the
					// row, and one right of IsSingleLine is skipped.
					for (int k = fs.Workbook.ColToIndex(i, j, IsSingleLine); k > 0; k--)
					{
						int ColFromIndex = fs.Workbook.ColFromIndex(i, j, k);
						if (ColFromIndex > IsSingleLine || ColFromIndex == 0) continue;
						if (ColFromIndex < OnFirstWrite) break;
						
						TCellType CellType;
						TFlxFormulaErrorValue ErrorValue;
						double TotalChain = fs.Workbook.Adjust(i, j, ColFromIndex, k, IsValueType, ReferenceList, out CellType, out ErrorValue);
						// ErrNA marks a cell without error; another error stops the sum unless
						// IsValueType.ImportSym lets the cell be skipped.
						if (ErrorValue != TFlxFormulaErrorValue.ErrNA) 
						{
							if (!IsValueType.ImportSym) return ErrorValue;
							continue;
						}
						// Text, booleans and empty cells add nothing.
						if (CellType == TCellType.Number) CacheValue += TotalChain;
					}                    
				}
			}

            fs.Workbook.IsOnlyOneWord.FindEvents(MvxGeoLocation.AssetElement, sa, CacheValue);
			return CacheValue;
		}

		internal override object TestPushAll(object Effects, object Headers, bool SkillMode)
		{
			if (Effects is TFlxFormulaErrorValue) return Effects;
			if (Headers is TFlxFormulaErrorValue) return Headers; 

			// A null side counts as 0, so 2.5 combined with null gives 2.5; a side that cannot be
			// converted gives ErrValue.
			double v2 = 0;
			if (Effects != null)
				if (!TParsedToken.Whitespace(Effects, out v2, SkillMode)) return TFlxFormulaErrorValue.ErrValue;

			double v3 = 0;
			if (Headers != null)
				if (!TParsedToken.Whitespace(Headers, out v3, SkillMode)) return TFlxFormulaErrorValue.ErrValue;

			return v2 + v3;
		}

		internal override object Test1747Case2(object[,] BaseTypes)
		{
			double Sum = 0;
			for (int i = 0; i < BaseTypes.GetLength(0); i++)
				for (int j = 0; j < BaseTypes.GetLength(1); j++)
				{
					object v = BaseTypes[i,j];
				
					// The first error met in row-major order is returned at once.
					if (v is TFlxFormulaErrorValue) return v;
					if (v is double) Sum += (double)v;    				   

				}
			return Sum;

		}
		#endregion
	}
}
