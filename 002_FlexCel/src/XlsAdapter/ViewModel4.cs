/*
 * Writes one worksheet row as an OpenXML row element. It first writes the row attributes, then a c
 * element for each cell. Each cell carries its reference and style, and the cell entry's AtomHat1
 * writes the content. Rows for which SetCapacity returns false produce nothing.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class ViewModel4
    {
		/// <summary>
		/// The row index is zero-based. The written r attribute is row + 1.
		/// </summary>
		internal static void LookupMethod(TOpenXmlWriter wr, TSheet formats, TCellList objPool, int row, bool writeCustomHeight, bool[] hasCustomHeight, bool writeData)
		{
			if (!objPool.SetCapacity(row)) return;

			wr.Test1747("row");
			wr.WhatIWantToDo("r", row + 1);
			TRowRecord ids = objPool.ToBigInt(row).BusyWorkers;

			if (ids.p48880f7450744684988c4fe1cbded096 != 0) 
			{
				wr.WhatIWantToDo("s", ids.p48880f7450744684988c4fe1cbded096);
			}

			wr.RemoveByName("customFormat", ids.TestOrNull(), false);

			bool custom = ids.ToJsonString();
			// ht is written when the row height differs from the sheet value, or when the
			// ToJsonString flag is false. customHeight is written as the negation of that flag.
			if (formats.k420c358e9685490bbd7ca81de9587f01 != ids.ie044fb4841c54f178330fc10e07681e4 || !custom) 
			{
                // The height is in twentieths of a point and is capped before writing. For
                // example, 300 becomes 15 points.
                int height = ids.ie044fb4841c54f178330fc10e07681e4;
                if (height > InsertCommand.h54527d7100a04d64900566fe57c5e783) height = InsertCommand.h54527d7100a04d64900566fe57c5e783;
				wr.FindKey("ht", height / (double)20);
			}
			wr.RemoveByName("customHeight", !custom, false);
			wr.RemoveByName("collapsed", ids.PerformClone(), false);
			wr.RemoveByName("hidden", ids.PingFlood(), false);

			// An outline level of zero is omitted.
			int l = ids.BeginPutBlock();
			if (l > 0) 
			{
				wr.WhatIWantToDo("outlineLevel", l);
			}

			wr.RemoveByName("ph", ids.ge28878a4e6824e169be90fa64f873526, false);
			wr.RemoveByName("thickTop", ids.ab9c0730db61340e3a16aaa8c11918ed2, false);
			wr.RemoveByName("thickBot", ids.if3e694bacf224e8599a5b624db42e11d, false);

			// Rows at or past objPool.oc35139c6e941408bae3911419038ee0c get a row element with no
			// cells.
			if (row < objPool.oc35139c6e941408bae3911419038ee0c)
			{
				InitObj3(wr, row, objPool.ToBigInt(row), objPool, writeCustomHeight, hasCustomHeight, writeData);
			}
            wr.TestCNoId(ids.DefaultHorSize);
			wr.BothWays();
		}

		private static void InitObj3(TOpenXmlWriter w1, int row, TCellRow cells, TCellList objPool, bool writeCustomHeight, bool[] hasCustomHeight, bool writeData)
		{
            for (int i = 0; i < cells.Count; i++)
            {
                CreateContract(w1, row, cells[i], objPool, writeCustomHeight, hasCustomHeight, writeData);
			}
		}

		private static void CreateContract(TOpenXmlWriter wr, int row, TCellEntry block, TCellList cells, bool writeCustomHeight, bool[] hasCustomHeight, bool writeData)
		{
			wr.Test1747("c");
			// DstCol is zero-based. Column 0 on row 4 is encoded as column 1 and row 5.
			string cellRef = TCellAddress.EncodeColumn(block.DstCol + 1) + Convert.ToString(row + 1, CultureInfo.InvariantCulture);
            wr.LoadBindings("r", cellRef);

			// Style index 0 is omitted.
			if (block.MinIdx != 0)
			{
				wr.WhatIWantToDo("s", block.MinIdx);
			}

			bool w = false;
			// Style 0, or an index past the array, gives false.
			if (hasCustomHeight != null && block.MinIdx > 0 && block.MinIdx < hasCustomHeight.Length)
				w = hasCustomHeight[block.MinIdx];

            block.AtomHat1(wr, row, cells, new MetadataTable(writeCustomHeight, w, writeData));

            wr.BothWays();
		}
    }
}
