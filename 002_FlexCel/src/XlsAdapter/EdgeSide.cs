/*
 * Tracks which option buttons belong to which group box. Each group box becomes a container in
 * GenericExecute. Entry 0 is a container with no group box, for buttons that fit in no box.
 * Buttons wait in two pending lists until StoreNonce places them, by comparing each button's
 * anchored rectangle with each box. The members of a container are chained in a ring through
 * ListItemText, and FManaged maps each placed button's id to its container. OnShutdown and
 * RepairDatabase rely on this to set check states from the linked cell.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Groups option buttons with the group boxes that contain them.
	/// </summary>
	internal class EdgeSide
	{		
		/// <summary>
		/// The key is the button's DequeueCount id.
		/// </summary>
		private readonly Dictionary<int, UsageProcessor> FManaged = new Dictionary<int, UsageProcessor>();

		private readonly List<UsageProcessor> GenericExecute = new List<UsageProcessor>();
		
		/// <summary>
		/// Pending buttons added with Millis false. IndexerOnly tries to keep their chains before
		/// any forced placement.
		/// </summary>
		private readonly List<IssueMarker> JsonTemplate = new List<IssueMarker>();

		/// <summary>
		/// Pending buttons added with Millis true, plus buttons freed when their group box is
		/// removed. They are placed only in the forced pass.
		/// </summary>
		private readonly List<IssueMarker> SliceSize = new List<IssueMarker>();

		public EdgeSide()
		{
			GenericExecute.Add(new UsageProcessor(null)); //Top container
		}

		internal void EndDelete(IssueMarker SpriteImage)
		{			
			var br = SpriteImage.ImportNothing as Breakpoint;
			if (br == null) return;

			switch(br.FieldsToSend)
			{
				case TObjectType.OptionButton:
					for (int i = JsonTemplate.Count - 1; i >= 0; i--)
					{
                        if (ReferenceEquals(JsonTemplate[i], SpriteImage))
						{
							JsonTemplate.RemoveAt(i);
							return;
						}
					}

					for (int i = SliceSize.Count - 1; i >= 0; i--)
					{
                        if (ReferenceEquals(SliceSize[i], SpriteImage))
						{
							SliceSize.RemoveAt(i);
							return;
						}
					}

                    UsageProcessor container;
				    // The id is dropped from the map before the container's list is searched.
				    if (FManaged.TryGetValue(SpriteImage.DequeueCount, out container))
					{
                        FManaged.Remove(SpriteImage.DequeueCount);
						for (int i = container.IoPending.Count - 1; i >= 0; i--)
						{
                            if (ReferenceEquals(container.IoPending[i], SpriteImage))
							{
								container.IoPending.RemoveAt(i);
								return;
							}
						}
					}
					return;

				case TObjectType.GroupBox:
					// The loop stops at 1, so the top container, which has no group box, is never
					// removed.
					for (int i = GenericExecute.Count - 1; i >= 1; i--)
					{
                        if (ReferenceEquals(GenericExecute[i].PluginName, SpriteImage))
						{
							// The box's buttons become unplaced again and go to SliceSize, to be
							// regrouped on the next StoreNonce.
							for (int k = 0; k < GenericExecute[i].IoPending.Count; k++)
							{								
								FManaged.Remove(GenericExecute[i].IoPending[k].DequeueCount);
								SliceSize.Add(GenericExecute[i].IoPending[k]);
							}

							GenericExecute.RemoveAt(i);
							return;
						}
					}
					return;
			}
		}

		internal void AddSpace(IssueMarker TotalBytesSent, bool Millis)
		{
            var br = TotalBytesSent.ImportNothing as Breakpoint;
			// Only option buttons and group boxes are tracked; the switch ignores every other
			// object type.
			switch(br.FieldsToSend)
			{			
				case TObjectType.OptionButton:
                    (Millis? SliceSize :  JsonTemplate).Add(TotalBytesSent);
					break;

				case TObjectType.GroupBox:
                    var container = new UsageProcessor(TotalBytesSent);
					GenericExecute.Add(container);
					break;
			}
		}

        internal void StoreNonce(IRowColSize ReservedSeats)
		{
			// The chain-keeping pass runs first. Whatever is left in both pending lists is then
			// forced into a group, and the lists are emptied.
			IndexerOnly(ReservedSeats);
			SetModuleProps(JsonTemplate, ReservedSeats);
            SetModuleProps(SliceSize, ReservedSeats);
		}

        private void SetModuleProps(List<IssueMarker> TokenNotFound, IRowColSize AsByteArray)
		{
            for (var i = 0; i < TokenNotFound.Count; i++)
			{			
                var o = TokenNotFound[i];
				GetBytesLE(o, true, AsByteArray);
			}

            TokenNotFound.Clear();
		}

        private void IndexerOnly(IRowColSize RecoveryResult)
		{
			var processed = new Dictionary<int, IssueMarker>();

			for (var i = JsonTemplate.Count - 1; i >= 0; i--)
			{
                var o = JsonTemplate[i];

				// Buttons not marked as the first of a group are kept by id, so the chain pass can
				// find them. Dictionary.Add throws if two of them share an id.
				if (!o.GitRepoRoot)
				{
					processed.Add(o.DequeueCount, o);
					continue;
				}

				// A group's first button only goes into a group box that is still empty; if none
				// fits, the button stays pending.
				if (!GetBytesLE(o, false, RecoveryResult))
					continue;

				JsonTemplate.RemoveAt(i);
			}

			for (var i = 0; i < GenericExecute.Count; i++)
			{
				// Only containers holding exactly one button are extended. The walk follows
				// ListItemText from that button through the kept buttons and stops at id 0 or at
				// an id that was not kept.
				if (GenericExecute[i].IoPending.Count != 1) continue;

				var o = GenericExecute[i].IoPending[0];
				while (true)
				{
					var nextId = o.ListItemText;
                    if (nextId == 0  || !processed.TryGetValue(nextId, out o)) break;
										
					processed.Remove(nextId);
					JsonTemplate.Remove(o);
					GenericExecute[i].IoPending.Add(o);
                    FManaged[nextId] = GenericExecute[i];
				}
			}
		}

		private bool GetBytesLE(IssueMarker ParentNode, bool Variables, IRowColSize CallConcierge)
		{
			// Rectangles come from the anchor of the parent shape's RedFixture child.
			var parentRect = OcticonImage.CopyMetaData(ParentNode.PreviousTool.WriteAclRoles<RedFixture>(), CallConcierge);

			//Start at 1 as group 0 is the top one
			for (var i = 1; i < GenericExecute.Count; i++)
			{
				var groupRect = OcticonImage.CopyMetaData(GenericExecute[i].PluginName.PreviousTool.WriteAclRoles<RedFixture>(), CallConcierge);
				
				// Without forcing, groups that already have members are skipped, and in every case
				// the box must contain the button's rectangle. The first matching box in list
				// order wins.
				if (!Variables && GenericExecute[i].IoPending.Count != 0 || !groupRect.Contains(parentRect)) continue;
				
				this.GetCurrentKey(ParentNode, i);

				return true;
			}

			// The top container takes the button when placement is forced or when the container is
			// still empty.
			if (Variables || GenericExecute[0].IoPending.Count == 0)
			{
				this.GetCurrentKey(ParentNode, 0);

				return true;
			}

			return false;
		}

		private void GetCurrentKey(IssueMarker HttpsRequired, int SampleSize)
		{
            // A button is marked as first only when its container was empty.
            HttpsRequired.GitRepoRoot = GenericExecute[SampleSize].IoPending.Count == 0;

			if (GenericExecute[SampleSize].IoPending.Count > 0)
			{
				GenericExecute[SampleSize].IoPending[GenericExecute[SampleSize].IoPending.Count - 1].ListItemText = HttpsRequired.DequeueCount;
				((Breakpoint)(HttpsRequired.ImportNothing)).GetLineRange(ResponseIds.CorEval, GenericExecute[SampleSize].IoPending[0].ImportNothing as Breakpoint);
			}
            GenericExecute[SampleSize].IoPending.Add(HttpsRequired);
			HttpsRequired.ListItemText = GenericExecute[SampleSize].IoPending[0].DequeueCount;
            FManaged[HttpsRequired.DequeueCount] = GenericExecute[SampleSize];
		}

        internal bool TestMapUInt64(PatternHelper GotDefault, out List<IssueMarker> Param2, IRowColSize UnitPrice)
		{			
			Param2 = null;
			if (GotDefault == null) return false;
			
			// The first IssueMarker child of the shape supplies the button id.
			IssueMarker hasObjId = ((Column)GotDefault).WriteAclRoles<IssueMarker>();
            if (hasObjId == null) return false;
			StoreNonce(UnitPrice);

			UsageProcessor container;
			if (!FManaged.TryGetValue(hasObjId.DequeueCount, out container)) return false;
			Param2 = container.IoPending;
			return true;
		}

        internal void OnShutdown(ExcelFile HasWidget, int GenericList)
		{
			StoreNonce(HasWidget);

			for (var i = 0; i < GenericExecute.Count; i++)
			{
				if (GenericExecute[i].IoPending.Count <= 0) continue;
				var hasListIcon = GenericExecute[i].IoPending[0].ImportNothing as Breakpoint;
                if (hasListIcon == null) continue;
				var hasValue = hasListIcon.CreateHandle(HasWidget);
                if (hasValue != null)
					PutSetting(HasWidget, GenericList, i, hasValue);
			}
		}
        private void PutSetting(ExcelFile ClientApp, int AllAfter, int IsAbsolute, TCellAddress Stylizer)
		{
			// When the address names no sheet, the sheet index defaults to GenericList + 1.
			var sheetIndex = AllAfter + 1;
			if (!string.IsNullOrEmpty(Stylizer.Sheet))
				sheetIndex = ClientApp.GetSheetIndex(Stylizer.Sheet, false);

			if (sheetIndex > 0)
			{
				var formatIndex = 1;

				var val = ClientApp.GetCellValue(sheetIndex, Stylizer.Row, Stylizer.Col, ref formatIndex);
                // An empty cell or #N/A clears every button in the group. Other errors, and values
                // that Client3.Semicolon cannot convert, leave the states unchanged.
                if (val == null)
				{
					ForEvent(IsAbsolute, 0);
					return;
				}

				if (val is TFlxFormulaErrorValue)
				{
					if ((TFlxFormulaErrorValue)val == TFlxFormulaErrorValue.ErrNA)
					{
						ForEvent(IsAbsolute, 0);
						return;
					}
				}
				else
				{
                    if (Client3.Semicolon(val, out var z, ClientApp.OptionsDates1904))
					{
						// The value must lie strictly between 0 and 2147483647, or all buttons are
						// cleared. For example, 2.7 becomes 2 and checks the second button.
						if (z <= 0 || z >= 2147483647.0)
						{
							ForEvent(IsAbsolute, 0);
							return;
						}
                        var itemIndex = (int)z;
						ForEvent(IsAbsolute, itemIndex);
						return;
					}
				}
			}
		}

        private void ForEvent(int NodeValue, int AXFormats)
		{			
			// Positions are one-based, so 0 leaves every button unchecked.
			for (var i = 0; i < GenericExecute[NodeValue].IoPending.Count; i++)
			{
				((Breakpoint)(GenericExecute[NodeValue].IoPending[i].ImportNothing)).GetField(i + 1 == AXFormats? TCheckboxState.Checked : TCheckboxState.Unchecked);					
			}
		}

        internal void RepairDatabase(ExcelFile IsSharedKey, IssueMarker RecentData, TCellAddress LineTotal, BookSearchItem Siblings, bool FloatValue)
		{
			// When FloatValue is true, the grouping is not refreshed first.
			if (!FloatValue) StoreNonce(IsSharedKey);

			// A button outside every group updates its own cell; a grouped button acts through the
			// first member of its group.
			if (!FManaged.TryGetValue(RecentData.DequeueCount, out var container))
			{
				((Breakpoint)(RecentData.ImportNothing)).GetFieldType(IsSharedKey, LineTotal, Siblings);
				return;
			}

			((Breakpoint)(container.IoPending[0].ImportNothing)).GetFieldType(IsSharedKey, LineTotal, Siblings);
		}
	}
}
