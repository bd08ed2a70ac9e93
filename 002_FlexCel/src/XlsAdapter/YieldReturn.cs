/*
 * Groups option buttons into group boxes. ExternAlias holds the groups, and entry 0 is a boxless
 * group that is never removed. PQQPTermType holds buttons waiting for placement, and Provable
 * holds buttons freed from a removed box. STATIC maps a button's DefaultFlags to its group.
 * GetTypedList places the waiting buttons: ReadCache first follows Passwd links, then
 * OptionalQuery places each remaining button in the first box whose anchor contains it, or else in
 * group 0. SetSetting checks the button chosen by each group's linked cell.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class YieldReturn
	{
		readonly Dictionary<int, SourceItem> STATIC;
		readonly List<SourceItem> ExternAlias;
		readonly List<ServiceImage> PQQPTermType;
		readonly List<ServiceImage> Provable;

		public YieldReturn()
		{
			STATIC = new Dictionary<int, SourceItem>();
			ExternAlias = new List<SourceItem>();
			// Loops that start at index 1 skip this boxless group.
			ExternAlias.Add(new SourceItem(null));//Boxless.
			PQQPTermType = new List<ServiceImage>();
			Provable = new List<ServiceImage>();
		}

		internal void MultipleMixins( ServiceImage RequestCodec)
		{
			CaptureStream BoundaryPhase = RequestCodec.ParentGroup as CaptureStream;
			if (BoundaryPhase == null) return;
			SourceItem BestMatch;
			switch (BoundaryPhase.DirectlyToMe)
			{
				case TObjectType.OptionButton:
					// A pending or freed button is only taken out of that list; it has no group
					// entry yet.
					for (int j = PQQPTermType.Count - 1; j >= 0; j--)
					{
						if (PQQPTermType[j] == RequestCodec)
						{
							PQQPTermType.RemoveAt(j);
							return;
						}
					}
					for (int j = Provable.Count - 1; j >= 0; j--)
					{
						if (Provable[j] == RequestCodec)
						{
							Provable.RemoveAt(j);
							return;
						}
					}
					// For a grouped button, the map entry is dropped along with the button's place
					// in its group.
					if (STATIC.TryGetValue(RequestCodec.DefaultFlags, out BestMatch))
					{
						STATIC.Remove(RequestCodec.DefaultFlags);
						for (int j = BestMatch.Google.Count - 1; j >= 0; j--)
						{
							if (BestMatch.Google[j] == RequestCodec)
							{
								BestMatch.Google.RemoveAt(j);
								return;
							}
						}
					}
					break;

				// Removing a box frees its buttons. Their map entries go and they move to
				// Provable, so the next placement may put them in any box.
				case TObjectType.GroupBox:
					for (int i = ExternAlias.Count - 1; i >= 1; i--) //group Boxless is never removed no matter what.
					{
						if (ExternAlias[i].IMUsed == RequestCodec)
						{
							for (int j = 0; j < ExternAlias[i].Google.Count; j++)
							{
								STATIC.Remove(ExternAlias[i].Google[j].DefaultFlags);
								Provable.Add(ExternAlias[i].Google[j]);

							}
							ExternAlias.RemoveAt(i);
							return;
						}
					}
					break;
			}
		}

		internal void TestComparing(ServiceImage PublicKey, bool IncludeNdc)
		{
			SourceItem NewSourceItem;
			// A direct cast, so ParentGroup must be a CaptureStream here, unlike in
			// MultipleMixins.
			switch (((CaptureStream)PublicKey.ParentGroup).DirectlyToMe)
			{
				case TObjectType.OptionButton:
					(IncludeNdc ? Provable : PQQPTermType).Add(PublicKey);
					break;

				case TObjectType.GroupBox:
					NewSourceItem = new SourceItem(PublicKey);
					ExternAlias.Add(NewSourceItem);
					break;
			}
		}

		internal void GetTypedList(IRowColSize Groups)
		{
			// Link following runs before placement by position, so linked buttons join their group
			// through the link first.
			ReadCache(Groups);
			EnumMemberRefs(PQQPTermType, Groups);
			EnumMemberRefs(Provable, Groups);
		}

		private void EnumMemberRefs( List<ServiceImage> StreetName, IRowColSize XmlEncode)
		{
			for (int i = 0; i < StreetName.Count; i++)
			{
				ServiceImage AddedOption = StreetName[i];
				// With DivisibleBy true every button gets placed, at least in group 0, so the list
				// can be cleared afterwards.
				OptionalQuery(AddedOption, true, XmlEncode);
			}

			StreetName.Clear();
		}

		private void ReadCache(IRowColSize DatabaseReset)
		{
			Dictionary<int, ServiceImage> FollowLinkPlus = new Dictionary<int, ServiceImage>();
			//Check those radio Buttons.
			for (int i = PQQPTermType.Count - 1; i >= 0; i--)
			{
				ServiceImage RB = PQQPTermType[i];
				// Only buttons flagged as group starters are placed in this pass, and only into
				// empty groups. The others are keyed by DefaultFlags for link following;
				// Dictionary.Add throws on a duplicate key.
				if (RB.Dimensions)
				{
					if (OptionalQuery(RB, false, DatabaseReset))
					{
						PQQPTermType.RemoveAt(i);
					}
				}
				else FollowLinkPlus.Add(RB.DefaultFlags, RB); //if radio button is part of a group and has a link to another group, do not put it in the group where the click is. 
				//rather wait for the link.
			}

			for (int i = 0; i < ExternAlias.Count; i++)
			{
				// Starting from a group's single button, each Passwd link pulls the matching
				// pending button into the group. For example, button 10 with Passwd 11, and
				// pending button 11 with Passwd 12, adds 11 and then 12.
				if (ExternAlias[i].Google.Count == 1)
				{
					ServiceImage RB = ExternAlias[i].Google[0];
					while (true)
					{
						int Link = RB.Passwd;
						if (Link == 0 || !FollowLinkPlus.TryGetValue(Link, out RB)) break;
						FollowLinkPlus.Remove(Link);
						PQQPTermType.Remove(RB);
						ExternAlias[i].Google.Add(RB);
						STATIC[Link] = ExternAlias[i];
					}
				}

			}

		}

		private bool OptionalQuery( ServiceImage Basename, bool DivisibleBy, IRowColSize SizeOnDisk)
		{

			TClientAnchor Ancla = CommandBuilder.SetFloatMode( Basename.NotNullTwo.PerformEnd<MockSocket>(), SizeOnDisk);
			for (int i = 1; i < ExternAlias.Count; i++)
			{
				TClientAnchor GroupAncla = CommandBuilder.SetFloatMode(ExternAlias[i].IMUsed.NotNullTwo.PerformEnd<MockSocket>(), SizeOnDisk);
				// With DivisibleBy false, only empty groups can take the button; the first box in
				// list order whose anchor contains it wins.
				if (DivisibleBy || ExternAlias[i].Google.Count == 0)
				{
					if (GroupAncla.Contains(Ancla))
					{
						GetRegister(Basename, i);
						return true;
					}
				}
			}

			if (DivisibleBy || ExternAlias[0].Google.Count == 0)
			{
				GetRegister(Basename, 0);
				return true;
			}

			return false;
		}

		private void GetRegister( ServiceImage FloatGlobalId, int Journal)
		{
			// Dimensions ends up true only for the first button of a group.
			FloatGlobalId.Dimensions = ExternAlias[Journal].Google.Count == 0;
			if (ExternAlias[Journal].Google.Count > 0)
			{
				// The previous last button now links to the new one, and the new button's
				// ParentGroup is tied by FindWord5 to the first button's.
				ExternAlias[Journal].Google[ExternAlias[Journal].Google.Count - 1].Passwd = FloatGlobalId.DefaultFlags;
				((CaptureStream)FloatGlobalId.ParentGroup).FindWord5(CustomNonce.NoneBlobType, (CaptureStream)ExternAlias[Journal].Google[0].ParentGroup);
			}
			ExternAlias[Journal].Google.Add(FloatGlobalId);
			// The last button links back to the first, closing the ring. Group [5] plus 8 gives
			// 5→8, 8→5; adding 9 then gives 8→9, 9→5.
			FloatGlobalId.Passwd = ExternAlias[Journal].Google[0].DefaultFlags;
			STATIC[FloatGlobalId.DefaultFlags] = ExternAlias[Journal];
		}

		internal bool TestAndNull(SeqReadResult ImageSize, out List<ServiceImage> OptionalInput, IRowColSize CurrentTool)
		{
			OptionalInput = null;
			if (ImageSize == null) return false;

			ServiceImage ReferenceRgb = ((ServiceRemoved)ImageSize).PerformEnd<ServiceImage>();
			if (ReferenceRgb == null) return false;
			GetTypedList(CurrentTool);

			SourceItem DtaSeriesData;
			if (!STATIC.TryGetValue(ReferenceRgb.DefaultFlags, out DtaSeriesData)) return false;
			// Hands out the group's own list, not a copy.
			OptionalInput = DtaSeriesData.Google;
			return true;
		}

		internal void SetSetting(ExcelFile ErrorReporting, int FieldSelection)
		{
			GetTypedList(ErrorReporting);
			for (int i = 0; i < ExternAlias.Count; i++) //reset all other boxes.
			{
				if (ExternAlias[i].Google.Count > 0)
				{
					if (ExternAlias[i].Google[0].ParentGroup is CaptureStream RB)
					{
						TCellAddress TimeSheet = RB.OnChanging(ErrorReporting);
						if (TimeSheet != null) ResetBatch(ErrorReporting, FieldSelection, i, TimeSheet);
					}
				}
			}
		}

		private void ResetBatch(ExcelFile OpenWindows, int Notnull, int RootNamespaces, TCellAddress SubString)
		{
			// An address without a sheet uses FieldSelection + 1; a sheet index that is not
			// positive skips the group.
			int SheetIndex = Notnull + 1;
			if (!string.IsNullOrEmpty(SubString.Sheet)) SheetIndex = OpenWindows.GetSheetIndex(SubString.Sheet, false);
			if (SheetIndex > 0)
			{
				int XF = 1;
				object v = OpenWindows.GetCellValue(SheetIndex, SubString.Row, SubString.Col, ref XF);
				// An empty cell unchecks all buttons, because button numbers start at 1 and never
				// match 0.
				if (v == null)
				{
					Decompress(RootNamespaces, 0);
					return;
				}
				if (FlxUtils.IsValType(v, out TFlxFormulaErrorValue Err))
				{
					// Only #N/A unchecks the buttons; other errors, and values that are neither
					// numbers nor errors, leave them unchanged.
					if (Err == TFlxFormulaErrorValue.ErrNA)
					{
						Decompress(RootNamespaces, 0);
						return;
					}
				}
				else if (FlexCel.Core.TParsedToken.Assignment(v, out double DoubleValue, OpenWindows.OptionsDates1904))
				{
					// Numbers that are not positive, or not below int.MaxValue, uncheck
					// everything. Other numbers are truncated, so 2.7 checks the second button.
					if (DoubleValue <= 0 || DoubleValue >= int.MaxValue)
					{
						Decompress(RootNamespaces, 0);
						return;
					}
					int Value = (int)DoubleValue;
					Decompress(RootNamespaces, Value);
				}
			}
		}

		private void Decompress(int StartsLine, int LastContact)
		{
			for (int i = 0; i < ExternAlias[StartsLine].Google.Count; i++)
			{
				if (ExternAlias[StartsLine].Google[i].ParentGroup is CaptureStream Rb) Rb.NameConflict3(i + 1 == LastContact ? TCheckboxState.Checked : TCheckboxState.Unchecked);
			}
		}

		internal void OnStepComplete(ExcelFile LoadPalette, ServiceImage Variadic, TCellAddress AssetsDir, CommandScript ThreadPoolType, bool Fulltrack)
		{
			// When Fulltrack is true, pending buttons are not placed first.
			if (!Fulltrack) GetTypedList(LoadPalette);
			// An ungrouped button handles TestUnion itself; for a grouped button, the call goes to
			// the first button of its group.
			if (!STATIC.TryGetValue(Variadic.DefaultFlags, out SourceItem FirstRadioButton))
			{
				if (Variadic.ParentGroup is CaptureStream Rb) Rb.TestUnion(LoadPalette, AssetsDir, ThreadPoolType);
				return;
			}
			if (FirstRadioButton.Google[0].ParentGroup is CaptureStream RB) RB.TestUnion(LoadPalette, AssetsDir, ThreadPoolType);
		}
	}

}
