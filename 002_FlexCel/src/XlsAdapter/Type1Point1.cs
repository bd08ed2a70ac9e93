using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// One rangeSet of the consolidation of a pivot cache source (<see cref="RequestTrace"/>): a source range, or
	/// the defined name that holds it, the sheet of the range, and the page items (i1 to i4) it stands for.
	/// </summary>
	internal class Type1Point1
	{
		#region Fields
		/// <summary>
		/// Indexes of the page items of the range in the page fields 1 to 4; -1 when not given.
		/// </summary>
		private int Item1;
		private int Item2;
		private int Item3;
		private int Item4;

		/// <summary>
		/// The source range, 0-based; null when the range is given by name.
		/// </summary>
		private TXlsCellRange SourceRange;
		private string SourceName;
		private string SourceSheet;
		#endregion

		#region Constructor
		private Type1Point1()
		{
		}
		#endregion

		#region Read and write
		/// <summary>
		/// Reads a rangeSet element and leaves the reader past it.
		/// </summary>
		internal static Type1Point1 GetCookieData(TOpenXmlReader reader)
		{
			Type1Point1 result = new Type1Point1();
			result.Item1 = reader.Remember("i1", -1);
			result.Item2 = reader.Remember("i2", -1);
			result.Item3 = reader.Remember("i3", -1);
			result.Item4 = reader.Remember("i4", -1);
			result.SourceRange = reader.VerifyErrorUri("ref", false);
			result.SourceName = reader.GetAttribute("name");
			result.SourceSheet = reader.GetAttribute("sheet");
			reader.AsJEnumerable();
			return result;
		}

		/// <summary>
		/// Writes the rangeSet element.
		/// </summary>
		internal void TestIdentifier(TOpenXmlWriter writer)
		{
			writer.Test1747("rangeSet");
			writer.FormatList("i1", Item1, -1);
			writer.FormatList("i2", Item2, -1);
			writer.FormatList("i3", Item3, -1);
			writer.FormatList("i4", Item4, -1);
			writer.NotifyPaused("ref", SourceRange, false);
			writer.LoadBindings("name", SourceName);
			writer.LoadBindings("sheet", SourceSheet);
			writer.BothWays();
		}
		#endregion

		#region Range changes
		/// <summary>
		/// Moves the range for cells inserted in the sheet being edited, when that sheet is the sheet of the range
		/// (compared without regard to case).
		/// </summary>
		internal void CreateIsTrue(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (SourceRange == null) return;
			if (!StringComparer.OrdinalIgnoreCase.Equals(workflow.Conditional.MakeSelection(workflow.GotoRemoval), SourceSheet)) return;

			HttpWorkItems.PopulateStream(SourceRange, range, rowCount, colCount, 0);
		}

		/// <summary>
		/// Moves or shrinks the range for cells deleted in the sheet of the range.
		/// </summary>
		internal void BindAggregate(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (SourceRange == null) return;
			if (!StringComparer.OrdinalIgnoreCase.Equals(workflow.Conditional.MakeSelection(workflow.GotoRemoval), SourceSheet)) return;

			HttpWorkItems.MergeOrigins(SourceRange, range, rowCount, colCount);
		}

		/// <summary>
		/// Follows the rename of the defined name the range uses (compared without regard to case).
		/// </summary>
		internal void CreationImpl(string oldName, string newName)
		{
			if (!StringComparer.OrdinalIgnoreCase.Equals(oldName, SourceName)) return;
			SourceName = newName;
		}
		#endregion
	}
}
