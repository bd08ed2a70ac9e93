/*
 * Applies a computed cell format to a cell range while a report is written. TemplateFor reads the
 * range corners, then evaluates an expression and argument values at the item's position. It asks
 * the format source for the format that matches the result and sets that format on the range.
 * Items can be cloned shallowly into collectors, given new positions with AggregatePaths, or
 * applied directly through ProcessRequest.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TypeArguments: Customer
	{
		#region Variables
		private MixFixture LineTree;
		private TOneCellValue EmptySelection;
		private TOneCellValue[] Lpart;
		#endregion

		#region Constructors
		internal TypeArguments(MixFixture TextContent, TOneCellValue Surname, TOneCellValue ChildSpaces, TOneCellValue[] ByteValue, int ThirdOne, int IsEventBus)
			: base(Surname, CommonSteps.FHasSetJmp, ThirdOne, IsEventBus)
		{
			LineTree = TextContent;
			EmptySelection = ChildSpaces;
			Lpart = ByteValue;
		}
		#endregion

		internal override void TemplateFor(ExcelFile ValueIndexes, MongoMaxKey ProductName, CorpubPublish TypeLoadHelper)
		{
			int FirstRow, FirstCol;
			int LastRow, LastCol;
			SetSaveContext(ProductName, out FirstRow, out FirstCol, out LastRow, out LastCol);

			// Corners may arrive in either order, so min and max normalise them into a range
			// running top-left to bottom-right; for example, rows 8 and 3 become 3 to 8.
			int ActualFirstRow = Math.Min(FirstRow, LastRow);
			int ActualFirstCol = Math.Min(FirstCol, LastCol);
			int ActualLastRow = Math.Max(FirstRow, LastRow);
			int ActualLastCol = Math.Max(FirstCol, LastCol);

			IndexedNode info = new IndexedNode() {AllUpper = ValueIndexes};
			EmptySelection.ToProper(Mscorlib - 1, MdReuseSlot - 1, 0, 0, info);
			TXlsCellRange PreviousRange = new TXlsCellRange(ActualFirstRow, ActualFirstCol, ActualLastRow, ActualLastCol);
			object[] ValueArgs = MixFixture.TestCanLimit(ValueIndexes, Mscorlib - 1, MdReuseSlot - 1, 0, 0, Lpart);

			HostLogger fr = LineTree.TestName(Anchor.LoadLayout(info.HTTOPRIGHT), ValueIndexes, PreviousRange, ValueArgs);
			// Without apply flags, the whole format is applied by its workbook index. With flags,
			// the format object is applied through those flags and the Excluded setting. Nothing
			// is set when the format has neither form.
			if (fr.OriginalValue == null)
			{
				if(fr.Filter2())
					ValueIndexes.SetCellFormat(ActualFirstRow, ActualFirstCol, ActualLastRow, ActualLastCol, fr.RemoveStart(ValueIndexes));
			}
			else
			{
				if (fr.Filter2())
					ValueIndexes.SetCellFormat(ActualFirstRow, ActualFirstCol, ActualLastRow, ActualLastCol, fr.EmitTryBody(ValueIndexes), fr.OriginalValue, fr.Excluded);
			}
			return;
		}

		internal TypeArguments ExtensionTest1()
		{
			// Shallow copy: the clone shares the expression value and argument array with this
			// item, and only the fields set later by AggregatePaths tell them apart.
			return (TypeArguments)MemberwiseClone();
		}

		/// <summary>
		/// Writes the first number into two inherited fields and the second number into two others.
		/// </summary>
		internal void AggregatePaths(int RawDocuments, int NumberOfFiles)
		{
			QueryOridinal = RawDocuments;
			NormalCaret = RawDocuments;
			OpcodeBase = NumberOfFiles;
			Filesystem = NumberOfFiles;
		}

		internal void ProcessRequest(ExcelFile ElseToken, int LogToConsole, int RenderResult)
		{
			TemplateFor(ElseToken, new MongoMaxKey(LogToConsole, RenderResult, 0, 0, 0, 0), null);
		}

		/// <summary>
		/// Disposes the owned expression and every non-null argument, then clears both references
		/// so a repeated call skips them.
		/// </summary>
		protected override void Dispose(bool TokenResponse)
		{
			if (TokenResponse)
			{
				if (EmptySelection != null)
					EmptySelection.Dispose();
				EmptySelection = null;
				if (Lpart != null)
				{
					for (int i = 0; i < Lpart.Length; i++)
					{
						if (Lpart[i] != null)
							Lpart[i].Dispose();
					}
					Lpart = null;
				}
			}
			base.Dispose(TokenResponse);
		}
    }
}
