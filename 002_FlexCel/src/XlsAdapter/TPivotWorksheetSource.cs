using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The worksheetSource of a pivot cache source (<see cref="TPivotCacheSource"/>): the source range, or the defined
	/// name that holds it, and the sheet of the range when it is on another sheet.
	/// </summary>
	internal class TPivotWorksheetSource
	{
		#region Fields
		/// <summary>
		/// The source range, 0-based; null when the source is given by name.
		/// </summary>
		private TXlsCellRange SourceRange;

		/// <summary>
		/// The defined name that holds the source range, or null.
		/// </summary>
		private string SourceName;

		/// <summary>
		/// The sheet of the source range, or null.
		/// </summary>
		private string SourceSheet;
		#endregion

		#region Constructor
		public TPivotWorksheetSource()
		{
		}
		#endregion

		#region Read and write
		/// <summary>
		/// Reads the attributes of the worksheetSource element and leaves the reader past it.
		/// </summary>
		internal void AddSource(TOpenXmlReader reader)
		{
			SourceRange = reader.VerifyErrorUri("ref", false);
			SourceName = reader.GetAttribute("name");
			SourceSheet = reader.GetAttribute("sheet");
			reader.AsJEnumerable();
		}

		/// <summary>
		/// Writes the worksheetSource element.
		/// </summary>
		internal void GetResultData(TOpenXmlWriter writer)
		{
			writer.Test1747("worksheetSource");
			writer.NotifyPaused("ref", SourceRange, false);
			writer.LoadBindings("name", SourceName);
			writer.LoadBindings("sheet", SourceSheet);
			writer.BothWays();
		}
		#endregion

		#region Range changes
		/// <summary>
		/// Moves the source range for cells inserted in the sheet being edited, when that sheet is the sheet of the
		/// source (compared without regard to case).
		/// </summary>
		internal void IsSpacing(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (SourceRange == null) return;
			if (!StringComparer.OrdinalIgnoreCase.Equals(workflow.Conditional.MakeSelection(workflow.GotoRemoval), SourceSheet)) return;

			// The last argument is 0 here, while the pivot table location passes 1.
			HttpWorkItems.PopulateStream(SourceRange, range, rowCount, colCount, 0);
		}

		/// <summary>
		/// Moves or shrinks the source range for cells deleted in the sheet of the source.
		/// </summary>
		internal void GetBitArray(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (SourceRange == null) return;
			if (!StringComparer.OrdinalIgnoreCase.Equals(workflow.Conditional.MakeSelection(workflow.GotoRemoval), SourceSheet)) return;

			HttpWorkItems.MergeOrigins(SourceRange, range, rowCount, colCount);
		}

		/// <summary>
		/// Follows the rename of the defined name the source uses (compared without regard to case).
		/// </summary>
		internal void VisitParameter(string oldName, string newName)
		{
			if (!StringComparer.OrdinalIgnoreCase.Equals(oldName, SourceName)) return;
			SourceName = newName;
		}

		/// <summary>
		/// Marks the workbook-level defined name the source uses as used, with the names its formula uses in turn,
		/// so it is kept when the names are saved. A name that can't be found is ignored.
		/// </summary>
		internal void TestQueryAll(int pageIndex, int visiblePageCount, TNameUsageMap usedNames)
		{
			if (SourceName == null) return;

			int nameIndex = usedNames.GenericsOnly.CouldBeJson(-1, SourceName);
			if (nameIndex < 0) return;

			if (usedNames.CommandGet) return;
			// A name already marked is skipped, so names that refer to each other stop here.
			if (usedNames.ParseBooleanOr(nameIndex)) return;
			usedNames.AddPoint(nameIndex);
			usedNames.GenericsOnly[nameIndex].BuildResult(usedNames);
		}
		#endregion
	}
}
