/*
 * Deletes a template range from the output and shrinks the band Xf to match; GetDeleteRange turns
 * FavIcon into the area and mode, and TemplateFor deletes on one sheet or a span of sheets.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class RegistryImport:Customer
	{
		internal RegistryImport(TOneCellValue Value, CommonSteps Column, int FullChunks, int MaxData):
			base(Value, Column, FullChunks, MaxData)
		{
		}

		internal override void TemplateFor(ExcelFile Xls, MongoMaxKey adapter, CorpubPublish Xf)
		{
            int Top2, Left, Bottom, Right;
			SetSaveContext(adapter, out Top2, out Left, out Bottom, out Right);

			TFlxInsertMode InsertMode;
			TXlsCellRange range;
            GetDeleteRange(Top2, Left, Bottom, Right, out InsertMode, out range);

			if (range == null) return;

			// A non-positive RequestId or Coeff means only the active sheet; otherwise sheets
			// RequestId through Coeff are changed.
			if (RequestId <= 0 || Coeff <= 0)
			{
				Xls.DeleteRange(range, InsertMode);
			}
			else
			{
				Xls.DeleteRange(RequestId, Coeff, range, InsertMode);
			}
			// Xf only follows the deletion when the active sheet was among those changed.
			if (RequestId <= 0 || Coeff <= 0 || (RequestId <= Xls.ActiveSheet && Coeff >= Xls.ActiveSheet))
			{
				if (Xf != null) 
				{
					if (FavIcon == TFlxInsertMode.ShiftRangeDown || FavIcon == TFlxInsertMode.ShiftRowDown)
					{
						// Deleting rows 5 to 7 gives RowCount 3, so FindLoadInNext gets -3 and
						// AsymmetricKey drops by 3.
						Xf.FindLoadInNext(0 - range.RowCount, FilterChain + adapter.ArgumentNames,FilterChain + adapter.ArgumentNames + range.ColCount - 1, adapter.ArgumentNames);
						Xf.AsymmetricKey += 0 - range.RowCount;
					}
					else if (FavIcon == TFlxInsertMode.ShiftColRight || FavIcon == TFlxInsertMode.ShiftRangeRight)
					{
						Xf.CacheMidpoints(0 - range.ColCount, MergeLayerDown + adapter.DumpResponse2, MergeLayerDown + adapter.DumpResponse2 + range.RowCount - 1, adapter.DumpResponse2);
						Xf.ColorRange += 0 - range.ColCount;
					}

				}
			}
		}

        private void GetDeleteRange(int Top2, int Left, int Bottom, int Right, out TFlxInsertMode InsertMode, out TXlsCellRange range)
        {
            InsertMode = FavIcon;
            range = null;

            // Whole-row and whole-column modes widen the area to every column or row and switch to
            // the matching range mode; any other mode leaves range null, so nothing is deleted.
            switch (FavIcon)
			{
				case TFlxInsertMode.ShiftRowDown:
					InsertMode = TFlxInsertMode.ShiftRangeDown;
					range = new TXlsCellRange(Top2, 1, Bottom, FlxConsts.Max_Columns + 1);
				    break;
				case TFlxInsertMode.ShiftColRight:
					InsertMode = TFlxInsertMode.ShiftRangeRight;
					range = new TXlsCellRange(1, Left, FlxConsts.Max_Rows + 1, Right);
				    break;
				case TFlxInsertMode.ShiftRangeDown:
				case TFlxInsertMode.ShiftRangeRight:
					range = new TXlsCellRange(Top2, Left, Bottom, Right);
				    break;
			}
        }
	}
}
