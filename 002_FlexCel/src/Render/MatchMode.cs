/*
 * Builds a PDF structure tree for a workbook: one Workbook tag whose children are per-sheet tags.
 * Before a sheet's first page, the caller sets the sheet type and count with MatchThis and may
 * queue parameters with SetDisplayName or FromMemtable. It calls SetPrelight before the sheet's
 * last page, so that TagsInPage closes the sheet. TagsTeardown closes any sheet still open and
 * writes the Workbook tag.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
	class MatchMode: IPdfTagActions
	{
		int GroupName = -1;
		BindingInit Aliases;
		RpcType Processors;
		int Snapshots;
		bool Reserved1;
		readonly bool DeleteTask;
		TSheetType HeadersIndex;

		readonly List<int> FixedBoolArray = new List<int>();
		public MatchMode(bool IsMetaData)
		{
			DeleteTask = IsMetaData;
		}
	
		#region IPdfTagActions Members

		public void TagsInPage(int RunCount, IPdfPageTagger Param1)
		{
			if (GroupName <= 0) GroupName = Param1.GetObjectIds(1);

			if (Processors == null)
			{
				int textEdits = Param1.GetObjectIds(1);
				// Ceiling division with a floor of one: for Snapshots = 10 and a divisor of 4,
				// this gives 9 / 4 + 1 = 3.
				int totalRows = (Snapshots - 1)/ConstantFold.CheckCounts(DeleteTask) + 1;
				if (totalRows < 1) totalRows = 1;
				// Chart sheets get no ids for these rows, and -1 marks their absence.
				int noDfsWork = HeadersIndex == TSheetType.Chart ? -1:Param1.GetObjectIds(totalRows);
				int scopeId = Param1.GetObjectIds(Snapshots);

				Processors = new RpcType(textEdits, noDfsWork, totalRows, scopeId, Snapshots, DeleteTask, HeadersIndex);                
			}

			// Queued parameters are applied to the current sheet's tag on the next page and then
			// dropped.
			if (Aliases != null)
			{
				Aliases.CreateTemplate(Processors, Param1);
				Aliases = null;
			}

			if (Reserved1)
			{
				Processors.InvocableRule2(GroupName, Param1);
				// The finished sheet's id becomes a child of the Workbook tag; clearing Processors
				// makes the next page start a new sheet.
				FixedBoolArray.Add(Processors.StressTest);
				Processors = null;
				Reserved1 = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger BusyToolTip)
		{
			// No page was ever tagged, so there is nothing to write.
			if (GroupName < 0) return;

			if (Processors != null)
			{
				Processors.InvocableRule2(GroupName, BusyToolTip);
				FixedBoolArray.Add(Processors.StressTest);
			}

			BusyToolTip.AddStructTag(GroupName, -1, FixedBoolArray, "Workbook", null);

		}

		public void DefineRoles(IPdfRoleTag PresetValues)
		{
			PresetValues.AddRole("Chart", "Figure");
			PresetValues.AddRole("Chartsheet", "Sect");
			PresetValues.AddRole("Diagram", "Figure");
			PresetValues.AddRole("Dialogsheet", "Sect");
			PresetValues.AddRole("Macrosheet", "Sect");
			PresetValues.AddRole("TextBox", "Art");
			PresetValues.AddRole("Workbook", "Document");
			PresetValues.AddRole("Worksheet", "Sect");
		}
		#endregion

		internal void SetPrelight()
		{
			Reserved1 = true;
		}

		internal void MatchThis(TSheetType CartSuppliers, int ValueIUser)
		{
			Snapshots = ValueIUser;
			HeadersIndex = CartSuppliers;	
		}

		internal void SetDisplayName(int IsInDesignTool, string Morning, ConstSpec TestUtterances)
		{
			Substitute14();
			Aliases.AddParam(IsInDesignTool, Morning, TestUtterances);
		}

		private void Substitute14()
		{
			if (Aliases == null) Aliases = new BindingInit();
		}

		internal void FromMemtable(int ImplClassName, int CrossStreet, int ContainerPort)
		{
			Substitute14();
			Aliases.IsOverridden(ImplClassName, CrossStreet, ContainerPort);
		}
	}
}
