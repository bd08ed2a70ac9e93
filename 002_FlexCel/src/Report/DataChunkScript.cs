/*
 * DockingManager evaluates a definition against a cell rectangle taken from offsets and, when the
 * result says so, sets a cell format over that rectangle. SparkleUI stores shallow copies of such
 * objects and later gives each copy added since the previous call a fixed target position. A copy
 * is made with EmitMoveNext before it is stored, so setting the position of a stored copy leaves
 * the original's int position fields unchanged. EnsureIndexes applies a stored copy with only a
 * row and column offset.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using FlexCel.Core;

namespace FlexCel.Report
{
	internal class DockingManager: IdMap4
	{
		private ETagRequest HtmlAttributes;
		private TOneCellValue CurrentList;
		private TOneCellValue[] SmartPolicy;

		internal DockingManager(ETagRequest Definition, TOneCellValue RangeValue, TOneCellValue FormatName, TOneCellValue[] Parameters, int Row, int Col)
			: base(RangeValue, RealInput.CbAssemblyInfo, Row, Col)
		{
			HtmlAttributes = Definition;
			CurrentList = FormatName;
			SmartPolicy = Parameters;
		}

		internal override void AddDocument(ExcelFile Workbook, SecondChrome Offsets, PreludeScript Tracker)
		{
			int Left, Top, Right, Bottom;
			SeatGrid(Offsets, out Left, out Top, out Right, out Bottom);

			// SeatGrid may return the corners in either order, so min and max put them in
			// ascending order: Left 7 and Right 3 give Left2 3 and Right2 7.
			int Left2 = Math.Min(Left, Right);
			int Top2 = Math.Min(Top, Bottom);
			int Right2 = Math.Max(Left, Right);
			int Bottom2 = Math.Max(Top, Bottom);

			Emitter Emitter = new Emitter();
			Emitter.FileReader = Workbook;
			CurrentList.TestBitmap(ImageHelper - 1, AutoPk - 1, 0, 0, Emitter); //sets the active sheet
			TXlsCellRange SourceRange = new TXlsCellRange(Left2, Top2, Right2, Bottom2);

			// Parameters are evaluated at the same source position minus one into the array that
			// FindImpl receives.
			object[] Row0Array = ETagRequest.IsDuplicate(Workbook, ImageHelper - 1, AutoPk - 1, 0, 0, SmartPolicy);

			// FindImpl takes the name produced by the TestBitmap call above, so that call must run
			// first.
			CV_CFL_DATA Lasso = HtmlAttributes.FindImpl(PartitionKind.FileHandler(Emitter.CopyAborted), Workbook, SourceRange, Row0Array);

			// With no DwMajor only the Optionals format is applied; otherwise the PerformUp format
			// is applied with DwMajor and CommandDelete. Nothing changes unless FindInContext
			// returns true.
			if (Lasso.DwMajor == null)
			{
				if (Lasso.FindInContext())
					Workbook.SetCellFormat(Left2, Top2, Right2, Bottom2, Lasso.Optionals(Workbook));
			}
			else
			{
				if (Lasso.FindInContext())
					Workbook.SetCellFormat(Left2, Top2, Right2, Bottom2, Lasso.PerformUp(Workbook), Lasso.DwMajor, Lasso.CommandDelete);
			}
		}

		/// <summary>
		/// MemberwiseClone is shallow: the clone shares CurrentList and the SmartPolicy array, so
		/// disposing either instance disposes values the other still references.
		/// </summary>
		internal DockingManager EmitMoveNext()
		{
			return (DockingManager) this.MemberwiseClone();
		}

		/// <summary>
		/// Gives this copy a fixed target cell; SparkleUI.CreateImpl calls it.
		/// </summary>
		internal void IsDefaultValue(int Row, int Col)
		{
			NoLock = Row;
			ViewEngineHost = Row;
			Milestone = Col;
			InstanceEvents = Col;
		}

		/// <summary>
		/// The other four offsets are zero and no tracker is passed; AddDocument in this class does
		/// not read the tracker.
		/// </summary>
		internal void EnsureIndexes(ExcelFile Workbook, int RowOffset, int ColOffset)
		{
			AddDocument(Workbook, new SecondChrome(RowOffset, ColOffset, 0, 0, 0, 0), null);
		}

		/// <summary>
		/// Disposes the format value and each non-null parameter, then clears both references so a
		/// second call disposes nothing here.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				if (CurrentList != null) CurrentList.Dispose();
				CurrentList = null;

				if (SmartPolicy != null)
				{
					for (int A = 0; A < SmartPolicy.Length; A++)
					{
						if (SmartPolicy[A] != null) SmartPolicy[A].Dispose();
					}
					SmartPolicy = null;
				}
			}
			base.Dispose(Disposing);
		}
	}


	internal class SparkleUI: IEnumerable<DockingManager>
	{
		private readonly List<DockingManager> IsAspxSource;
		/// <summary>
		/// Index of the first stored copy whose position CreateImpl has not yet set.
		/// </summary>
		private int Italic;

		internal SparkleUI()
		{
			IsAspxSource = new List<DockingManager>();
			Italic = 0;
		}

		internal void UpdateByMask(DockingManager Command)
		{
			IsAspxSource.Add(Command.EmitMoveNext());
		}

		/// <summary>
		/// Only copies added since the previous call are positioned: with three copies and Italic
		/// 0, CreateImpl(10, 2) sets all three and Italic becomes 3. Two copies added later get the
		/// next call's position, and the first three keep theirs.
		/// </summary>
		internal void CreateImpl(int Row, int Col)
		{
			int C = IsAspxSource.Count;

			for (int A = Italic; A < C; A++)
			{
				IsAspxSource[A].IsDefaultValue(Row, Col);
			}
			Italic = C;
		}

		#region IEnumerable<DockingManager> Members

		public IEnumerator GetEnumerator()
		{
			return  IsAspxSource.GetEnumerator();
		}

		IEnumerator<DockingManager> IEnumerable<DockingManager>.GetEnumerator()
		{
			return IsAspxSource.GetEnumerator();
		}

		#endregion
	}
} //namespace
