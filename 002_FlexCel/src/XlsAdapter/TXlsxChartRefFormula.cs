using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The formula (f) of a reference in an xlsx chart: a series title, values, categories or a
	/// data label. The chart reader parses it into tokens; the reference updates below keep the
	/// tokens in step with the sheet as the chart formula record (TChartLinkRecord) does for xls charts.
	/// </summary>
	internal class TXlsxChartRefFormula
	{
		internal TParsedTokenList ie19c52f433bd4bb1a5cce6df5b68fbea;
		private TFormulaReferences CopyIdMismatch;

		/// <summary>
		/// A copy with its own tokens; the reference cache is not copied.
		/// </summary>
		internal TXlsxChartRefFormula SetArguments()
		{
			TXlsxChartRefFormula result = new TXlsxChartRefFormula();
			if (ie19c52f433bd4bb1a5cce6df5b68fbea != null) result.ie19c52f433bd4bb1a5cce6df5b68fbea = ie19c52f433bd4bb1a5cce6df5b68fbea.Reshow();
			return result;
		}

		private bool HasTokens()
		{
			return ie19c52f433bd4bb1a5cce6df5b68fbea != null && ie19c52f433bd4bb1a5cce6df5b68fbea.Count > 0;
		}

		private void WriteToTargets()
		{
			if (CopyIdMismatch == null) CopyIdMismatch = new TFormulaReferences();
			else CopyIdMismatch.TestPull();
		}

		private void Sanity(TXlsCellRange range, int rowCount, int colCount, int rowOffset, int colOffset, TCopyContext info)
		{
			try
			{
				if (CopyIdMismatch != null && rowOffset == 0 && colOffset == 0 && CopyIdMismatch.ClassInit(range, info, rowCount, colCount))
				{
					return;
				}

				WriteToTargets();
				PixelateEffect.AddAcceptType(ie19c52f433bd4bb1a5cce6df5b68fbea, range, -1, -1, rowCount, colCount, rowOffset, colOffset, info, false, CopyIdMismatch);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
		}

		/// <summary>
		/// Cells inserted: the references below or right of the range move.
		/// </summary>
		internal void NotQuery(TXlsCellRange range, int rowCount, int colCount, TCopyContext info)
		{
			if (HasTokens()) Sanity(range, rowCount, colCount, 0, 0, info);
		}

		/// <summary>
		/// Cells deleted: the references below or right of the range move back.
		/// </summary>
		internal void GetSpaces(TXlsCellRange range, int rowCount, int colCount, TCopyContext info)
		{
			if (!HasTokens()) return;
			try
			{
				WriteToTargets();
				PixelateEffect.ShiftLeftTest(ie19c52f433bd4bb1a5cce6df5b68fbea, range, -1, -1, rowCount, colCount, info, CopyIdMismatch);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
		}

		/// <summary>
		/// A sheet renamed: references to it take the new name.
		/// </summary>
		internal void EndOfLine1(string oldName, string newName)
		{
			if (HasTokens()) ie19c52f433bd4bb1a5cce6df5b68fbea.RemoveTail(oldName, newName);
		}

		/// <summary>
		/// Sheets inserted or deleted: the sheet indexes of the references follow.
		/// </summary>
		internal void TrySettingId(TCopyContext info)
		{
			if (!HasTokens()) return;
			try
			{
				PixelateEffect.SetBoundary(ie19c52f433bd4bb1a5cce6df5b68fbea, info);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
		}

		/// <summary>
		/// Drops the reference cache once it no longer describes the formula.
		/// </summary>
		internal void AddEntryMethod()
		{
			if (CopyIdMismatch != null && (CopyIdMismatch.ExitTime != -1 || CopyIdMismatch.FinallySym != -1))
			{
				CopyIdMismatch = null;
			}
		}

		/// <summary>
		/// The chart moved by rowOffset rows and colOffset columns: relative references move with it.
		/// </summary>
		internal void OnClosed(int rowOffset, int colOffset, TCopyContext info)
		{
			if (HasTokens()) Sanity(new TXlsCellRange(0, 0, -1, -1), 0, 0, rowOffset, colOffset, info);
		}

		/// <summary>
		/// True when a token of the formula is of a kind PixelateEffect.GetTranslation stops at, as the
		/// chart formula record (TChartLinkRecord.APITest) asks it.
		/// </summary>
		internal bool AddAwaiter()
		{
			if (ie19c52f433bd4bb1a5cce6df5b68fbea == null) return false;
			try
			{
				return PixelateEffect.GetTranslation(ie19c52f433bd4bb1a5cce6df5b68fbea, false);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
			return false;
		}
	}
}
