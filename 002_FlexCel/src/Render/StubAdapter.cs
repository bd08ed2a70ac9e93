/*
 * Builds a tagged-PDF structure tree for a workbook through the IPdfTagActions callbacks.
 * RemoveFragment sets the current sheet's type and count before its pages are tagged. Each
 * TagsInPage call lazily reserves ids for the root and the current sheet's GrantTypes element,
 * then flushes content batched by ReadResources and CheckCount into it. After DoesFileExist is
 * called, the next page closes the element and records its id. TagsTeardown closes any open
 * element and writes the root "Workbook" tag over the collected ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal class StubAdapter: IPdfTagActions
	{
		private DiskIo Batch = null;
		private GrantTypes StateDef = null;
		private int StdOutWriter = 0;
		private bool OAuthPanel = false;
		private readonly bool SupportedFlags = false;
		private TSheetType BehaviorIds;
		private int Dialogs = -1;
		private readonly List<int> NonSmoke = new List<int>();

		public StubAdapter(bool GroupType)
		{
			SupportedFlags = GroupType;
		}

		public void TagsInPage(int OffsetWidth, IPdfPageTagger CaretOffset)
		{
			// The root id is reserved only once, on the first page; the value -1 means none yet.
			if (Dialogs <= 0) Dialogs = CaretOffset.GetObjectIds(1);
			if (StateDef == null)
			{
				int GetResourcesLine = CaretOffset.GetObjectIds(1);
				// Ceiling division with a floor of 1: if StdOutWriter is 10 and the divisor is 4,
				// (9/4)+1 gives 3; a count of 0 gives 0+1, so 1.
				int SlashDirections = Math.Max(1, (StdOutWriter - 1)/ TypeParameters.Test2x0x0(SupportedFlags) + 1);
				// Chart sheets reserve no ids here and pass -1.
				int InstanceDenyFlag = BehaviorIds == TSheetType.Chart ? -1 : CaretOffset.GetObjectIds(SlashDirections);
				int Startof = CaretOffset.GetObjectIds(StdOutWriter);
				StateDef = new GrantTypes(GetResourcesLine, InstanceDenyFlag, SlashDirections, Startof, StdOutWriter, SupportedFlags, BehaviorIds);
			}

			if (Batch != null)
			{
				Batch.IsNull(StateDef, CaretOffset);
				// Dropping the batch makes the next ReadResources or CheckCount call start a new
				// one.
				Batch = null;
			}

			if (OAuthPanel)
			{
				StateDef.FindIdMember(Dialogs, CaretOffset);
				NonSmoke.Add(StateDef.MessageQueue);
				// Clearing the element makes the next page reserve ids for a new one.
				StateDef =  null;
				OAuthPanel = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger LocationEvent)
		{
			// If no page was ever tagged, there is no root id and nothing is written.
			if (Dialogs < 0) return;

			// This is the last element, not yet closed by a DoesFileExist flag.
			if (StateDef != null)
			{
				StateDef.FindIdMember(Dialogs, LocationEvent);
				NonSmoke.Add(StateDef.MessageQueue);
			}
			LocationEvent.AddStructTag(Dialogs, -1, NonSmoke, "Workbook", null);
		}

		public void DefineRoles(IPdfRoleTag TopLeftPoint)
		{
			TopLeftPoint.AddRole("Chart", "Figure");
			TopLeftPoint.AddRole("Chartsheet", "Sect");
			TopLeftPoint.AddRole("Diagram", "Figure");
			TopLeftPoint.AddRole("Dialogsheet", "Sect");
			TopLeftPoint.AddRole("Macrosheet", "Sect");
			TopLeftPoint.AddRole("TextBox", "Art");
			TopLeftPoint.AddRole("Workbook", "Document");
			TopLeftPoint.AddRole("Worksheet", "Sect");
		}

		internal void DoesFileExist()
		{
			OAuthPanel = true;
		}

		internal void RemoveFragment(TSheetType StartingFrom, int Language)
		{
			StdOutWriter = Language;
			BehaviorIds = StartingFrom;
		}

		internal void ReadResources(int InitialValue, string HomePath, TTokenCache IsPreserveSig)
		{
			Described();
			Batch.EnumDiffNumber(InitialValue, HomePath, IsPreserveSig);
		}

		private void Described()
		{
			if (Batch == null) Batch = new DiskIo();
		}

		internal void CheckCount(int TextBuffer, int Requires, int BookPrice)
		{
			Described();
			Batch.AppendCookie(TextBuffer, Requires, BookPrice);
		}
	}
}
