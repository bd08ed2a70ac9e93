/*
 * Collects records in an ordered list. Each AddTarget call wraps a hyperlink, a loop range, three
 * result cells and an integer into a GenericContext, and callers read them back by position
 * through Count and the indexer. Disposing the list disposes every entry once, and each entry
 * disposes its three result cells but not its hyperlink or range.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class GenericContext: IDisposable
	{
		private readonly THyperLink SendingSpeed;
		private readonly TXlsCellRange Reply;
		internal readonly TOneCellValue Bottom;
		internal readonly TOneCellValue GetActiveRoute;
		internal readonly TOneCellValue LeaseIdMissing;
		internal readonly int LineBottom;

		/// <summary>
		/// Set by the first Dispose, so later calls do nothing and the cells are not disposed
		/// twice.
		/// </summary>
		private bool ReadImmediate;

		internal GenericContext(THyperLink resultToCell, TXlsCellRange loopCell, TOneCellValue extraResultsCell, TOneCellValue formulasResultsCell, TOneCellValue extraFormulasResultsCell, int lastResult)
		{
			this.SendingSpeed = resultToCell;
			Reply = loopCell;
			this.Bottom = extraResultsCell;
			this.GetActiveRoute = formulasResultsCell;
			this.LeaseIdMissing = extraFormulasResultsCell;
			this.LineBottom = lastResult;
		}

		/// <summary>
		/// Returns a copy, so callers can change it without touching the stored hyperlink; returns
		/// null when none was given.
		/// </summary>
		internal THyperLink SingleProperty()
		{
			if (SendingSpeed == null) return null;
			return (THyperLink)this.SendingSpeed.Clone();
		}

		/// <summary>
		/// Adds the range's own corner to the arguments: Top 5, Left 3, row 2 and col 1 pass
		/// Offset(7, 4).
		/// </summary>
		internal TXlsCellRange ConvertToAst(int row, int col)
		{
			return Reply.Offset(Reply.Top + row, Reply.Left + col);
		}


		#region IDisposable Members

		protected virtual void Dispose(bool disposing)
		{
			if (!ReadImmediate)
			{
				// Only the three result cells are disposed; the hyperlink and the loop range are
				// left as they are.
				if (disposing)
				{
					if (this.Bottom != null) this.Bottom.Dispose();
					if (this.GetActiveRoute != null) this.GetActiveRoute.Dispose();
					if (this.LeaseIdMissing != null) this.LeaseIdMissing.Dispose();
				}
				ReadImmediate = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
	}

	internal class DifferentItem: IDisposable
	{
		private readonly List<GenericContext> Insertion = new List<GenericContext>();
		/// <summary>
		/// A once-only guard, as in GenericContext.
		/// </summary>
		private bool RxNull;

		internal void AddTarget(THyperLink resultToCell, TXlsCellRange loopCell, TOneCellValue extraResultsCell, TOneCellValue formulasResultsCell, TOneCellValue extraFormulasResultsCell, int lastResult)
		{
			Insertion.Add(new GenericContext(resultToCell, loopCell, extraResultsCell, formulasResultsCell, extraFormulasResultsCell, lastResult));
		}

		internal int Count
		{
			get
			{
				return Insertion.Count;
			}
		}

		internal GenericContext this[int index]
		{
			get
			{
				return Insertion[index];
			}
		}

		#region IDisposable Members
		protected virtual void Dispose(bool disposing)
		{
			if (!RxNull)
			{
				if (disposing)
				{
					for (int i = 0; i < Insertion.Count; i++)
						if (Insertion[i] != null) Insertion[i].Dispose();
				}
				RxNull = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
		#endregion

	}
}
