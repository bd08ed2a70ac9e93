/*
 * Indexes printable shapes by position over a cell range that is split into blocks of RowBlockSize
 * by ColBlockSize cells. Complete1 must run first: it stores each qualifying shape in every block
 * its anchor touches. Benefits then collects the shapes from the blocks covering a query range. It
 * keeps only those whose anchor really overlaps the range and returns them without duplicates,
 * ordered by PropertyCustom.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ScopeFixture
	{
		private readonly int RowBlockSize;
		private readonly int ColBlockSize;
		private readonly int FirstRow;
		private readonly int FirstCol;
		private readonly AppBase[,] Scenario;
		/// <summary>
		/// A single comparer shared by all instances, used by Benefits to keep its results ordered
		/// by object index.
		/// </summary>
		private static readonly NetworkSender Logs = new NetworkSender();

		internal ScopeFixture(int aRowBlockSize, int aColBlockSize, TXlsCellRange FormatSettings)
		{
			this.RowBlockSize = Math.Max(aRowBlockSize, 1);
			this.ColBlockSize = Math.Max(aColBlockSize, 1);
			// The dimensions use the clamped block sizes, so a size of 0 acts as 1.
			this.Scenario = new AppBase[(FormatSettings.RowCount - 1) / RowBlockSize + 1, (FormatSettings.ColCount - 1) / ColBlockSize + 1];
			this.FirstRow = FormatSettings.Top;
			this.FirstCol = FormatSettings.Left;
		}

		internal void Complete1(ExcelFile PrageAdd)
		{
			// Shapes that are not printed, invisible or without an anchor are skipped. Comments
			// are also skipped unless PrintComments is AsDisplayed. PropertyCustom is set to the
			// object index i so that Benefits can sort by it.
			for (int i = PrageAdd.ObjectCount; i >= 1; i--)
			{
				TShapeProperties sp = PrageAdd.GetObjectProperties(i, true);
				if (!sp.Print || !sp.Visible) continue;
				if (sp.ObjectType == TObjectType.Comment && PrageAdd.PrintComments != TPrintComments.AsDisplayed) continue;

				TClientAnchor Anchor = sp.NestedAnchor;
				if (Anchor == null) continue;				

				// Example: with FirstRow 1 and RowBlockSize 10, an anchor at Row1 25 falls in
				// block (25 - 1) / 10 = 2. Indices below 0 or past the last block are clamped, so
				// anchors partly outside the range still land in the edge blocks.
				int ObjectRow1 = (Anchor.Row1 - FirstRow) / RowBlockSize;
				if (ObjectRow1 < 0) ObjectRow1 = 0;
				int ObjectRow2 = (Anchor.Row2 - FirstRow) / RowBlockSize;
				if (ObjectRow2 >= Scenario.GetLength(0)) ObjectRow2 = Scenario.GetLength(0) - 1;

				int ObjectCol1 = (Anchor.Col1 - FirstCol) / ColBlockSize;
				if (ObjectCol1 < 0) ObjectCol1 = 0;
				int ObjectCol2 = (Anchor.Col2 - FirstCol) / ColBlockSize;
				if (ObjectCol2 >= Scenario.GetLength(1)) ObjectCol2 = Scenario.GetLength(1) - 1;

				for (int i1 = ObjectRow1; i1 <= ObjectRow2; i1++)
				{
					for (int j = ObjectCol1; j <= ObjectCol2; j++)
					{
						// A shape that spans several blocks is added to each of them, which is why
						// Benefits has to remove duplicates.
						sp.PropertyCustom = i;
						if (Scenario[i1, j] == null) Scenario[i1, j] = new AppBase();
						Scenario[i1, j].QnATests(sp);
					}
				}
			}
		}

		/// <summary>
		/// The arguments are the first row, first column, last row and last column of the range
		/// being queried. Block bounds are computed and clamped in the same way as in Complete1.
		/// </summary>
		internal AppBase Benefits(int BaseRow, int PrintOptions, int RoadSignIsDisplayed, int ItemMessage)
		{

			int Row1 = (BaseRow - FirstRow) / RowBlockSize;
			if (Row1 < 0) Row1 = 0;
			int Row2 = (RoadSignIsDisplayed - FirstRow) / RowBlockSize;
			if (Row2 >= Scenario.GetLength(0)) Row2 = Scenario.GetLength(0) - 1;

			int Col1 = (PrintOptions - FirstCol) / ColBlockSize;
			if (Col1 < 0) Col1 = 0;
			int Col2 = (ItemMessage - FirstCol) / ColBlockSize;
			if (Col2 >= Scenario.GetLength(1)) Col2 = Scenario.GetLength(1) - 1;

			AppBase Ret = new AppBase();

			for (int i = Row1; i <= Row2; i++)
			{
				for (int j = Col1; j <= Col2; j++)
				{
					if (Scenario[i, j] != null)
					{
						for (int k = Scenario[i, j].StartsWithAny - 1; k >= 0; k--)
						{
							TShapeProperties obj = Scenario[i, j][k];
							TClientAnchor Anchor = obj.NestedAnchor;
							// Blocks are coarse, so this exact anchor test drops shapes that share
							// a block with the range but do not intersect it.
							if (Anchor.Row1 <= RoadSignIsDisplayed && Anchor.Row2 >= BaseRow && Anchor.Col1 <= ItemMessage && Anchor.Col2 >= PrintOptions)
							{
								// A negative result is decoded with ~ into the insertion index,
								// and the shape is inserted there. A non-negative result means the
								// shape was already added from another block.
								int Position = Ret.LoadPostData(obj, Logs);
								if (Position < 0) { Position = ~Position; Ret.SwitchMode2(Position, obj); }
							}
						}
					}
				}
			}
			return Ret;
		}
	}
}
