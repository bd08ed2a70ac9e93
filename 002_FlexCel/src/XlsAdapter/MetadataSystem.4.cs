/*
 * Converts between the protection records in SnOmapFromSrc and a TSheetProtectionOptions value.
 * RaiseError reads three single-flag records and, when it exists, a fifteen-bit record that
 * overrides Objects and Scenarios. RaiseClosed creates any missing record and writes every option
 * back to the same bit index RaiseError reads it from, with bits 0 and 1 inverted in both
 * directions.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract partial class MetadataSystem
	{
		#region RD Access
        internal TSheetProtectionOptions RaiseError()
		{
			TSheetProtectionOptions ret = new TSheetProtectionOptions();
            QueryClause sp = this.SnOmapFromSrc;

			// A missing Contents record reads as false, while missing Objects or Scenarios records
			// read as true.
			ret.Contents = (sp.SomeLocalTime != null && sp.SomeLocalTime.Member1);
			ret.Objects = (sp.PRIME3 == null || sp.PRIME3.Member1);
			ret.Scenarios = (sp.ServerInstance == null || sp.ServerInstance.Member1);

			// Bits 0 and 1 are stored inverted, so a set bit 0 gives Objects false. Bits 2 to 14
			// map directly onto the options in the order below.
			if (sp.HasWarned != null)
			{
				ret.Objects = !sp.HasWarned.AddFieldRVA(0);
				ret.Scenarios = !sp.HasWarned.AddFieldRVA(1);
				ret.CellFormatting = sp.HasWarned.AddFieldRVA(2);
				ret.ColumnFormatting = sp.HasWarned.AddFieldRVA(3);
				ret.RowFormatting = sp.HasWarned.AddFieldRVA(4);
				ret.InsertColumns = sp.HasWarned.AddFieldRVA(5);
				ret.InsertRows = sp.HasWarned.AddFieldRVA(6);
				ret.InsertHyperlinks = sp.HasWarned.AddFieldRVA(7);
				ret.DeleteColumns = sp.HasWarned.AddFieldRVA(8);
				ret.DeleteRows = sp.HasWarned.AddFieldRVA(9);
				ret.SelectLockedCells = sp.HasWarned.AddFieldRVA(10);
				ret.SortCellRange = sp.HasWarned.AddFieldRVA(11);
				ret.EditAutoFilters = sp.HasWarned.AddFieldRVA(12);
				ret.EditPivotTables = sp.HasWarned.AddFieldRVA(13);
				ret.SelectUnlockedCells = sp.HasWarned.AddFieldRVA(14);
			}
			else
			{
				// Without the bit record only the two select options are forced on; the other
				// options keep whatever the parameterless TSheetProtectionOptions constructor set.
				ret.SelectLockedCells = true;
				ret.SelectUnlockedCells = true;
			}

			return ret;
		}

		internal void RaiseClosed(TSheetProtectionOptions IsInDesignTool)
		{
			QueryClause sp = this.SnOmapFromSrc;
			// A null argument is replaced by new TSheetProtectionOptions(false) before anything is
			// written.
			if (IsInDesignTool == null) IsInDesignTool = new TSheetProtectionOptions(false);

			if (sp.SomeLocalTime == null) sp.SomeLocalTime = new FindByTask();
			sp.SomeLocalTime.Member1 = IsInDesignTool.Contents;

			if (sp.ServerInstance == null) sp.ServerInstance = new Attendee();
            sp.ServerInstance.Member1 = IsInDesignTool.Scenarios;

			if (sp.PRIME3 == null) sp.PRIME3 = new HostName();
            sp.PRIME3.Member1 = IsInDesignTool.Objects;

			// HasWarned exists after every call, so later RaiseError calls take Objects and
			// Scenarios from bits 0 and 1 rather than from PRIME3 and ServerInstance.
			if (sp.HasWarned == null) sp.HasWarned = new ElementAuto();
			sp.HasWarned.GetBaseImage(0, !IsInDesignTool.Objects);
			sp.HasWarned.GetBaseImage(1, !IsInDesignTool.Scenarios);
			sp.HasWarned.GetBaseImage(2, IsInDesignTool.CellFormatting);
			sp.HasWarned.GetBaseImage(3, IsInDesignTool.ColumnFormatting);
			sp.HasWarned.GetBaseImage(4, IsInDesignTool.RowFormatting);
			sp.HasWarned.GetBaseImage(5, IsInDesignTool.InsertColumns);
			sp.HasWarned.GetBaseImage(6, IsInDesignTool.InsertRows);
			sp.HasWarned.GetBaseImage(7, IsInDesignTool.InsertHyperlinks);
			sp.HasWarned.GetBaseImage(8, IsInDesignTool.DeleteColumns);
			sp.HasWarned.GetBaseImage(9, IsInDesignTool.DeleteRows);
			sp.HasWarned.GetBaseImage(10, IsInDesignTool.SelectLockedCells);
			sp.HasWarned.GetBaseImage(11, IsInDesignTool.SortCellRange);
			sp.HasWarned.GetBaseImage(12, IsInDesignTool.EditAutoFilters);
			sp.HasWarned.GetBaseImage(13, IsInDesignTool.EditPivotTables);
			sp.HasWarned.GetBaseImage(14, IsInDesignTool.SelectUnlockedCells);
		}
		#endregion

	}
}
