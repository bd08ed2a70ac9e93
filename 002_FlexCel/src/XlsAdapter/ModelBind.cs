/*
 * Writes several parts of a SpreadsheetML package: shared-string entries, pivot cache definitions,
 * the styles part and each worksheet part with the files that hang off it. Every part follows the
 * same sequence: register its content type with HasOverrides, add a relationship with ClearBundles
 * or MoveViewLeft, open the root, write the children, then close with PrepareCommand. Inside a
 * part, each TestQueryNin or OpenScope call is paired with a Diagnostics call, so any new element
 * must keep those calls balanced. Counters such as the sheet number and the NilExpr fields are
 * passed by ref so that numbered part names stay unique across all sheets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal partial class ModelBind
    {
		#region Writing to file

		/// <summary>
		/// Uses the array when one is given and falls back to the enumerator otherwise, then writes
		/// the closing content once after all entries.
		/// </summary>
		private void OneTimeCommand(IEnumerator<LabelSym32> RealObject, LabelSym32[] Tagline)
		{
			if (Tagline != null)
			{
				foreach (LabelSym32 Theme in Tagline)
				{
					SendIdle(Theme);
				}
			}
			else
			{
				// Reset runs first, so an enumerator that was already walked still yields every
				// entry, but it must support Reset.
				RealObject.Reset();
				while (RealObject.MoveNext()) SendIdle(RealObject.Current);
			}
			// Called on both branches, after the last entry has been written.
			GetCurrentKey();
		}

		private void SendIdle(LabelSym32 HasRows)
		{
			// Any string longer than 32767 characters throws ErrStringTooLong, carrying the text
			// and the limit, before any markup is written for it.
			if (HasRows.VisitorPlugins.AssemblyNameID.Length < 0 || HasRows.VisitorPlugins.AssemblyNameID.Length > 32767)
				XlsMessages.ThrowException(XlsErr.ErrStringTooLong, HasRows.VisitorPlugins.AssemblyNameID, 32767);

			// Each entry goes in its own "si" element and the rich-text body is written between
			// the open and close calls.
			IsConverting.TestQueryNin("si");
            SensorData.BuildBsonTrie(Structure, IsConverting, Structure, HasRows.VisitorPlugins, SettingsStream);
			IsConverting.Diagnostics();
		}

		private void GetCurrentKey()
		{
			IsConverting.ScrollIntoView(ToolItem.Addresses.MethodDecl);
		}

		/// <summary>
		/// Emits the pivot cache definitions in a fixed order: the HasStackTrace items without
		/// TypeArgument first, then the Loadsize and CommandOffset lists when they exist, and the
		/// HasStackTrace items with TypeArgument last. Changing this order changes the order of the
		/// parts and relationships that are written.
		/// </summary>
		private void RemoveBuffer1()
		{
			foreach (GameObject Item in ToolItem.HasStackTrace.SeatInfoId) if (!Item.TypeArgument) UpdateRegistry(Item);
			if (ToolItem.Loadsize != null)
			{
				foreach (GameObject Item in ToolItem.Loadsize.SeatInfoId) UpdateRegistry(Item);
			}
			if (ToolItem.CommandOffset != null)
			{
				foreach (GameObject Item in ToolItem.CommandOffset.SeatInfoId) UpdateRegistry(Item);
			}
			foreach (GameObject Item in ToolItem.HasStackTrace.SeatInfoId) if (Item.TypeArgument) UpdateRegistry(Item);
		}

        /// <summary>
        /// Each cache gets a content-type override for its own REFVALUE path and a relationship
        /// before the item writes its own "pivotCacheDefinition" body.
        /// </summary>
        private void UpdateRegistry(GameObject CopiedFiles)
        {
            IsConverting.HasOverrides(CopiedFiles.REFVALUE, "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml");
            IsConverting.ClearBundles(MockPipelines.Param.ToString(), UserIdProperty.FHotPatch);
            CopiedFiles.GetEnumNameMap(IsConverting, "pivotCacheDefinition", true);
        }

        /// <summary>
        /// Writes the whole styles part: content type, relationship, the "styleSheet" root, every
        /// child section, and then the call that closes the part.
        /// </summary>
        private void MiLightGreen()
        {
            IsConverting.HasOverrides(MockPipelines.NoOptimization.ToString(), "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml");
            IsConverting.ClearBundles(MockPipelines.Param.ToString(), UserIdProperty.FileNames);
            IsConverting.CloseAsync("styleSheet");
            ShowPolicy();
            IsConverting.PrepareCommand();
        }

        /// <summary>
        /// The call order follows the child sequence of the SpreadsheetML styleSheet element:
        /// numFmts, fonts, fills, borders, cellStyleXfs, cellXfs, cellStyles, dxfs, tableStyles and
        /// colors. Reordering these calls produces out-of-sequence markup.
        /// </summary>
        private void ShowPolicy()
        {
            CompareTypeIs();
            UpdateSeats();
            IsDefaultValue();
            PutAsString();
            MonitorService();
            GetRandomBit();
            TestGrayscale();
            ApplyFilters();
            HandleOrderBy();
            OnProcessExit();
            ComputeFuture();
        }

        /// <summary>
        /// Writes numFmts only when the MethodInfos flag is false.
        /// </summary>
        private void CompareTypeIs()
        {
            if (!ToolItem.Initializers.MethodInfos)
            {
                IsConverting.OpenScope("numFmts");
                // The table can have null slots, so the count only includes filled ones. With
                // slots [fmt, null, fmt], TheCookie is 3, the count is 2, and only two numFmt
                // elements follow.
                int MyOutlineStatus = 0;
                for (int i = 0; i < ToolItem.Initializers.TheCookie; i++) if (ToolItem.Initializers[i] != null) MyOutlineStatus++;
                IsConverting.ClassStart("count", MyOutlineStatus);
                for (int i = 0; i < ToolItem.Initializers.TheCookie; i++)
                {
                    DataBuffer ProgramName = ToolItem.Initializers[i];
                    if (ProgramName != null) ClearRules(ProgramName);
                }
                IsConverting.Diagnostics();
            }
        }

        /// <summary>
        /// Writes one numFmt, with DefaultTag as its id and LockHandler as the format code. Both
        /// the numFmts section and each dxf use it.
        /// </summary>
        private void ClearRules(DataBuffer CastTypeToken)
        {
            IsConverting.TestQueryNin("numFmt");
            IsConverting.ClassStart("numFmtId", CastTypeToken.DefaultTag);
            IsConverting.CreatePush("formatCode", CastTypeToken.LockHandler, false);
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// The whole fonts section is skipped when there are no fonts. Cell fonts pass null where
        /// the dxf writer passes its own FlagSealed value.
        /// </summary>
        private void UpdateSeats()
        {
            if (ToolItem.ExplicitThis.Changing != 0)
            {
                IsConverting.OpenScope("fonts");
                IsConverting.ClassStart("count", ToolItem.ExplicitThis.Changing);
                for (int i = 0; i < ToolItem.ExplicitThis.Changing; i++)
                {
                    IsConverting.TestQueryNin("font");
                    // The font from PostOrder is written, not the stored entry itself.
                    HomogenizeEx.AppendToMember(Structure, IsConverting, ToolItem.ExplicitThis[i].PostOrder(), true, null, SettingsStream);
                    IsConverting.Diagnostics();
                }
                IsConverting.Diagnostics();
            }
        }

        /// <summary>
        /// Skipped when there are no fills. For each fill, the third argument is false and the
        /// apply options are a new TCondFmtApplyFill(true). The dxf writer passes true and its own
        /// SearchService instead.
        /// </summary>
        private void IsDefaultValue()
        {
            if (ToolItem.ResponseFlag.UncheckedToken != 0)
            {
                IsConverting.OpenScope("fills");
                IsConverting.ClassStart("count", ToolItem.ResponseFlag.UncheckedToken);
                for (int i = 0; i < ToolItem.ResponseFlag.UncheckedToken; i++)
                {
                    TFlxFillPattern Fill = ToolItem.ResponseFlag[i];
                    IsConverting.TestQueryNin("fill");

                    ToolManager.ProcessDefault(Structure, IsConverting, Fill, false, new TCondFmtApplyFill(true), SettingsStream);

                    IsConverting.Diagnostics();
                }
                IsConverting.Diagnostics();
            }
        }

        /// <summary>
        /// Skipped when there are no borders. Cell borders pass a new TFlxApplyBorders, a null
        /// value and false, where dxfs pass their own objects and true.
        /// </summary>
        private void PutAsString()
        {
            if (ToolItem.ArrayProperty.DrawChart != 0)
            {
                IsConverting.OpenScope("borders");
                IsConverting.ClassStart("count", ToolItem.ArrayProperty.DrawChart);

                for (int i = 0; i < ToolItem.ArrayProperty.DrawChart; i++)
                {
                    TFlxBorders WebSiteName = ToolItem.ArrayProperty[i];
                    IsConverting.TestQueryNin("border");

                    SubSubDest.GetStatusAsync(Structure, IsConverting, WebSiteName, new TFlxApplyBorders(), null, false, SettingsStream, UserIdProperty.InlineI);

                    IsConverting.Diagnostics();
                }
                IsConverting.Diagnostics();
            }
        }

        /// <summary>
        /// Writes the style-level xf table. The true flag makes AssignRenderer leave out xfId and
        /// keep the Linked flags as they are.
        /// </summary>
        private void MonitorService()
        {
            if (ToolItem.SubProperty1.Changing != 0)
            {
                IsConverting.OpenScope("cellStyleXfs");
                AddDetails(ToolItem.SubProperty1, true);
                IsConverting.Diagnostics();
            }
        }

        /// <summary>
        /// Writes the cell-level xf table. The false flag makes AssignRenderer write xfId and
        /// negate the Linked flags.
        /// </summary>
        private void GetRandomBit()
        {
            if (ToolItem.HasConstraints.Changing != 0)
            {
                IsConverting.OpenScope("cellXfs");
                AddDetails(ToolItem.HasConstraints, false);
                IsConverting.Diagnostics();
            }
        }

        /// <summary>
        /// Writes the count attribute and then one xf element per entry, in index order.
        /// </summary>
        private void AddDetails(TheConstructor WMajority, bool ActiveElements)
        {
            IsConverting.ClassStart("count", WMajority.Changing);
            for (int i = 0; i < WMajority.Changing; i++)
            {
                AssignRenderer(WMajority[i], ActiveElements);
            }
        }

        /// <summary>
        /// Writes one xf. Default BlobProperties and MyEnum2 values are passed, so alignment and
        /// protection are written only when their values differ from the defaults tested in
        /// BindText and TestNotNull.
        /// </summary>
        private void AssignRenderer(EnumSpec Website, bool RBraceToken)
        {
            IsConverting.TestQueryNin("xf");
            SetParamProps(Website, RBraceToken, RBraceToken);

            BindText(Website.CommitByte, default(BlobProperties));
            TestNotNull(Website.TfPos3, default(MyEnum2));

            // Written after alignment and protection, as the last content of the xf.
            IsConverting.ScrollIntoView(Website.GlobalMembers);

            IsConverting.Diagnostics();
        }

        /// <summary>
        /// The same flag goes to both boolean parameters. ImageSource controls whether xfId is
        /// written and IsWildcard controls how the apply flags are computed.
        /// </summary>
        private void SetParamProps(EnumSpec ErrorPrinter, bool ImageSource, bool IsWildcard)
        {
            OnLoad("applyNumberFormat", ErrorPrinter.IntroSent.LinkedNumericFormat, IsWildcard);
            OnLoad("applyFont", ErrorPrinter.IntroSent.LinkedFont, IsWildcard);
            OnLoad("applyFill", ErrorPrinter.IntroSent.LinkedFill, IsWildcard);
            OnLoad("applyBorder", ErrorPrinter.IntroSent.LinkedBorder, IsWildcard);
            OnLoad("applyAlignment", ErrorPrinter.IntroSent.LinkedAlignment, IsWildcard);
            OnLoad("applyProtection", ErrorPrinter.IntroSent.LinkedProtection, IsWildcard);

            // The font index is remapped by SetSetting before it is written. The other ids are
            // written unchanged.
            IsConverting.ClassStart("fontId", SetSetting(ErrorPrinter.PendingInvite));
            IsConverting.ClassStart("numFmtId", ErrorPrinter.Statuses);
            IsConverting.ClassStart("fillId", ErrorPrinter.ContentPreview);
            IsConverting.ClassStart("borderId", ErrorPrinter.ListItemText);
            // Only cell xfs (flag false) get an xfId.
            if (!ImageSource) IsConverting.ClassStart("xfId", ErrorPrinter.IsEmptyChanged);
            IsConverting.PeekReturnsVal("quotePrefix", ErrorPrinter.AsBsonSymbol, false);
            IsConverting.PeekReturnsVal("pivotButton", ErrorPrinter.BufferedEvents, false);
        }

        /// <summary>
        /// With IfToken false the Linked value is negated. For example, in cellXfs LinkedFont=false
        /// gives applyFont=true. In both modes IfToken is also passed as the third argument.
        /// </summary>
        private void OnLoad(string ExpirationTime, bool RelativePath, bool IfToken)
        {
            if (!IfToken) RelativePath = !RelativePath;
            IsConverting.PeekReturnsVal(ExpirationTime, RelativePath, IfToken);
        }

        private int SetSetting(int TokenIssuer)
        {
            //Fonts go in a nice order, dxfs and xfs are messed up, so we need to convert the 4' position into 3'.
            if (TokenIssuer >= 4) TokenIssuer--;

            // Example: with 6 fonts, index 4 becomes 3 and is kept, index 7 becomes 6 and falls
            // back to 0, and index 2 stays 2.
            if (TokenIssuer >= ToolItem.ExplicitThis.Changing) return 0; //0 or 1, it does not matter.

            return TokenIssuer;

        }

        /// <summary>
        /// Writes an alignment element. Each attribute is written when its TryToken flag is set or
        /// when the value is not the default. Cell xfs pass all-false flags, so only non-default
        /// values appear, while dxfs can force attributes with default values.
        /// </summary>
        private void BindText(TCodeNameRecord WebSiteName, BlobProperties TryToken)
        {
            // Returns before opening the element when every checked value is the default and no
            // checked flag is set, so no empty alignment element is written.
            if (!TryToken.DataSorted && WebSiteName.CachedReads == THFlxAlignment.general && !TryToken.FirstUpper && WebSiteName.UpdateAddress == TVFlxAlignment.bottom && !TryToken.NodeStatus && WebSiteName.HttpVerbMask == 0 && !TryToken.StandAloneSig && !WebSiteName.OriginalStream && !TryToken.NoGrip && WebSiteName.FileKey == 0 && !TryToken.ChunkFile && !WebSiteName.TpType && !TryToken.CommandBusMock && !WebSiteName.Label1 && !TryToken.Unexpected && WebSiteName.RootNamespace == 0)
                return; //No alignment options different to default.

            IsConverting.OpenScope("alignment");
            // With the flag set, even a general alignment is written, and it falls through to the
            // default case.
            if (TryToken.DataSorted || WebSiteName.CachedReads != THFlxAlignment.general)
            {
                switch (WebSiteName.CachedReads)
                {
                    case THFlxAlignment.left:
                        IsConverting.CopyTo("horizontal", "left");
                        break;
                    case THFlxAlignment.center:
                        IsConverting.CopyTo("horizontal", "center");
                        break;
                    case THFlxAlignment.right:
                        IsConverting.CopyTo("horizontal", "right");
                        break;
                    case THFlxAlignment.fill:
                        IsConverting.CopyTo("horizontal", "fill");
                        break;
                    case THFlxAlignment.justify:
                        IsConverting.CopyTo("horizontal", "justify");
                        break;
                    case THFlxAlignment.center_across_selection:
                        // The enum name center_across_selection maps to the schema value
                        // "centerContinuous". All the other names match their schema values.
                        IsConverting.CopyTo("horizontal", "centerContinuous");
                        break;
                    case THFlxAlignment.distributed:
                        IsConverting.CopyTo("horizontal", "distributed");
                        break;
                    default://general
                        IsConverting.CopyTo("horizontal", "general");
                        break;
                }
            }

            if (TryToken.FirstUpper || WebSiteName.UpdateAddress != TVFlxAlignment.bottom)
            {
                switch (WebSiteName.UpdateAddress)
                {
                    case TVFlxAlignment.top:
                        IsConverting.CopyTo("vertical", "top");
                        break;
                    case TVFlxAlignment.center:
                        IsConverting.CopyTo("vertical", "center");
                        break;
                    case TVFlxAlignment.justify:
                        IsConverting.CopyTo("vertical", "justify");
                        break;
                    case TVFlxAlignment.distributed:
                        IsConverting.CopyTo("vertical", "distributed");
                        break;
                    default://bottom
                        IsConverting.CopyTo("vertical", "bottom");
                        break;
                }
            }

            if (TryToken.NodeStatus || WebSiteName.HttpVerbMask != 0) IsConverting.ClassStart("textRotation", WebSiteName.HttpVerbMask);
            // The three boolean attributes go through PromptForAuth with false and their own
            // TryToken flag, instead of an explicit if like the numeric attributes.
            IsConverting.PromptForAuth("wrapText", WebSiteName.OriginalStream, false, TryToken.StandAloneSig);
            if (TryToken.NoGrip || WebSiteName.FileKey != 0) IsConverting.ClassStart("indent", WebSiteName.FileKey);
            // relativeIndent is not included in the early-return test above, so it can only be
            // written once another value or flag has already caused the element to be opened.
            if (TryToken.FindAlongRoute || WebSiteName.BadFormat != 0) IsConverting.ClassStart("relativeIndent", WebSiteName.BadFormat);
            IsConverting.PromptForAuth("justifyLastLine", WebSiteName.TpType, false, TryToken.ChunkFile);
            IsConverting.PromptForAuth("shrinkToFit", WebSiteName.Label1, false, TryToken.CommandBusMock);
            if (TryToken.Unexpected || WebSiteName.RootNamespace != 0) IsConverting.ClassStart("readingOrder", WebSiteName.RootNamespace);

            IsConverting.Diagnostics();
        }

        /// <summary>
        /// The defaults here are hidden=false and locked=true. Signum holds per-attribute flags
        /// that force an attribute to be written even when it has the default value.
        /// </summary>
        private void TestNotNull(MyEnum2 FormName, MyEnum2 Signum)
        {
            // Returns with no protection element when no flag is set, hidden is false and locked
            // is true.
            if (!Signum.AuthRequest && !Signum.Child && !FormName.AuthRequest && FormName.Child) return; //default values.
            IsConverting.OpenScope("protection");

            if (Signum.AuthRequest || FormName.AuthRequest) IsConverting.ScanAssemblyOf("hidden", FormName.AuthRequest);
            // locked is written when it is false, because true is the default.
            if (Signum.Child || !FormName.Child) IsConverting.ScanAssemblyOf("locked", FormName.Child);

            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Unlike fonts, fills and borders, cellStyles is always written, even when the count is
        /// zero.
        /// </summary>
        private void TestGrayscale()
        {
            IsConverting.OpenScope("cellStyles");
            IsConverting.ClassStart("count", ToolItem.Scheduler.Changing);
            for (int i = 0; i < ToolItem.Scheduler.Changing; i++)
            {
                GetNeutralKey(ToolItem.Scheduler[i]);
            }
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Writes one cellStyle. Its name and xfId are always written, and builtinId is written
        /// only when AreEquivalent returns true.
        /// </summary>
        private void GetNeutralKey(UsingNamespace WriteState)
        {
            IsConverting.TestQueryNin("cellStyle");
            IsConverting.CopyTo("name", WriteState.Name);
            IsConverting.ClassStart("xfId", WriteState.Starting);
            if (WriteState.AreEquivalent()) IsConverting.ClassStart("builtinId", WriteState.SWithMeta);
            // iLevel is written only for values from 0 to 254. A value of 255 or any negative
            // value leaves it out.
            if (WriteState.Frequency >= 0 && WriteState.Frequency != 255) IsConverting.ClassStart("iLevel", WriteState.Frequency);
            IsConverting.PeekReturnsVal("hidden", WriteState.IdentifierPart, false);
            IsConverting.PeekReturnsVal("customBuiltin", WriteState.GENERICINST, false);

            IsConverting.ScrollIntoView(WriteState.SigLock);
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// dxfs is always written, even when the count is zero.
        /// </summary>
        private void ApplyFilters()
        {
            IsConverting.OpenScope("dxfs");
            IsConverting.ClassStart("count", ToolItem.ThreeSection.Changing);
            for (int i = 0; i < ToolItem.ThreeSection.Changing; i++)
            {
                TearDown(ToolItem.ThreeSection[i]);
            }
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Writes one dxf with its children in schema order: font, numFmt, fill, alignment, border,
        /// protection, then the trailing NullHandle content. Each child is optional.
        /// </summary>
        private void TearDown(OsFlavor MINUTE)
        {
            IsConverting.TestQueryNin("dxf");
            // Example is saved, cleared to an empty string while the dxf body is written, and
            // restored in the finally block, so an exception cannot leave it cleared.
            string EventLog = IsConverting.Example;
            try
            {
                IsConverting.Example = "";
                if (MINUTE.Scoped != null)
                {
                    IsConverting.TestQueryNin("font");
                    HomogenizeEx.AppendToMember(Structure, IsConverting, MINUTE.Scoped, true, MINUTE.FlagSealed, SettingsStream);
                    IsConverting.Diagnostics();
                }
                if (MINUTE.IsReadMode != null) ClearRules(MINUTE.IsReadMode);

                if (MINUTE.IsEnum())
                {
                    IsConverting.TestQueryNin("fill");

                    // Unlike cell fills, the second argument is true and the dxf's own
                    // SearchService supplies the apply options.
                    ToolManager.ProcessDefault(Structure, IsConverting, MINUTE.CatchUpError, true, MINUTE.SearchService, SettingsStream);

                    IsConverting.Diagnostics();
                }

                BindText(MINUTE.EQUALS, MINUTE.EdgeBehavior);

                // A border is written only when both the border value and its apply object exist.
                if (MINUTE.IndexLocals != null && MINUTE.Grocery != null)
                {
                    IsConverting.TestQueryNin("border");
                    SubSubDest.GetStatusAsync(Structure, IsConverting, MINUTE.IndexLocals, MINUTE.Grocery, MINUTE.WriteAs, true, SettingsStream, UserIdProperty.InlineI);
                    IsConverting.Diagnostics();
                }

                // The dxf's own flags are passed as Signum, so protection attributes can be forced
                // even when they hold default values.
                TestNotNull(MINUTE.NotAnAddress, MINUTE.AddBraces);

                IsConverting.ScrollIntoView(MINUTE.NullHandle);
            }
            finally
            {
                IsConverting.Example = EventLog;
            }
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Writes tableStyles when at least one table style exists or a default table or pivot
        /// style name is set, so the section can carry only default names and a count of zero.
        /// </summary>
        private void HandleOrderBy()
        {
            if (ToolItem.LockOwners.BestCandidate != 0 || !string.IsNullOrEmpty(ToolItem.LockOwners.ItemField) || !string.IsNullOrEmpty(ToolItem.LockOwners.TheRouteValues))
            {
                IsConverting.OpenScope("tableStyles");
                IsConverting.ClassStart("count", ToolItem.LockOwners.BestCandidate);
                IsConverting.CopyTo("defaultTableStyle", ToolItem.LockOwners.ItemField);
                IsConverting.CopyTo("defaultPivotStyle", ToolItem.LockOwners.TheRouteValues);
                for (int i = 0; i < ToolItem.LockOwners.BestCandidate; i++)
                {
                    GetScopeUri(ToolItem.LockOwners[i]);
                }
                IsConverting.Diagnostics();
            }
        }

        /// <summary>
        /// The loop goes through every TTableStyleType index from 0 to GetXrdElements()-1, but only
        /// when CounterHelp is positive. Element types with no entry return null and are skipped in
        /// IsSimpleEvent.
        /// </summary>
        private void GetScopeUri(GenericWriter Cronexpression)
        {
            IsConverting.OpenScope("tableStyle");
            IsConverting.CopyTo("name", Cronexpression.OutputSave);
            // pivot and table pass true as the third argument, unlike the false used for most
            // boolean attributes here.
            IsConverting.PeekReturnsVal("pivot", Cronexpression.IdlePool, true);
            IsConverting.PeekReturnsVal("table", Cronexpression.SliceSize, true);
            IsConverting.ClassStart("count", Cronexpression.CounterHelp);
            if (Cronexpression.CounterHelp > 0)
            {
                for (int i = 0; i < Cronexpression.GetXrdElements(); i++)
                {
                    IsSimpleEvent(Cronexpression.SeekRandomly((TTableStyleType)i));
                }
            }
            IsConverting.Diagnostics();
        }

        private void IsSimpleEvent(PlacedSurface CityType)
        {
            // A null element means this style does not define that table area, so nothing is
            // written.
            if (CityType == null) return;

            IsConverting.OpenScope("tableStyleElement");
            IsConverting.CopyTo("type", Given1(CityType.CountdownEvent));
            // size is written with 1 as its third argument.
            IsConverting.GetMembers("size", CityType.EventAction, 1);
            IsConverting.ClassStart("dxfId", CityType.FileIsDirty);
            IsConverting.Diagnostics();

        }

        /// <summary>
        /// Maps each table-style element type to its schema string.
        /// </summary>
        private string Given1(FlexCel.Core.TTableStyleType SkillIds)
        {
            switch (SkillIds)
            {
                case FlexCel.Core.TTableStyleType.WholeTable: return "wholeTable";
                case FlexCel.Core.TTableStyleType.HeaderRow: return "headerRow";
                case FlexCel.Core.TTableStyleType.TotalRow: return "totalRow";
                case FlexCel.Core.TTableStyleType.FirstColumn: return "firstColumn";
                case FlexCel.Core.TTableStyleType.LastColumn: return "lastColumn";
                case FlexCel.Core.TTableStyleType.FirstRowStripe: return "firstRowStripe";
                case FlexCel.Core.TTableStyleType.SecondRowStripe: return "secondRowStripe";
                case FlexCel.Core.TTableStyleType.FirstColumnStripe: return "firstColumnStripe";
                case FlexCel.Core.TTableStyleType.SecondColumnStripe: return "secondColumnStripe";
                case FlexCel.Core.TTableStyleType.FirstHeaderCell: return "firstHeaderCell";
                case FlexCel.Core.TTableStyleType.LastHeaderCell: return "lastHeaderCell";
                case FlexCel.Core.TTableStyleType.FirstTotalCell: return "firstTotalCell";
                case FlexCel.Core.TTableStyleType.LastTotalCell: return "lastTotalCell";
                case FlexCel.Core.TTableStyleType.FirstSubtotalColumn: return "firstSubtotalColumn";
                case FlexCel.Core.TTableStyleType.SecondSubtotalColumn: return "secondSubtotalColumn";
                case FlexCel.Core.TTableStyleType.ThirdSubtotalColumn: return "thirdSubtotalColumn";
                case FlexCel.Core.TTableStyleType.FirstSubtotalRow: return "firstSubtotalRow";
                case FlexCel.Core.TTableStyleType.SecondSubtotalRow: return "secondSubtotalRow";
                case FlexCel.Core.TTableStyleType.ThirdSubtotalRow: return "thirdSubtotalRow";
                case FlexCel.Core.TTableStyleType.BlankRow: return "blankRow";
                case FlexCel.Core.TTableStyleType.FirstColumnSubheading: return "firstColumnSubheading";
                case FlexCel.Core.TTableStyleType.SecondColumnSubheading: return "secondColumnSubheading";
                case FlexCel.Core.TTableStyleType.ThirdColumnSubheading: return "thirdColumnSubheading";
                case FlexCel.Core.TTableStyleType.FirstRowSubheading: return "firstRowSubheading";
                case FlexCel.Core.TTableStyleType.SecondRowSubheading: return "secondRowSubheading";
                case FlexCel.Core.TTableStyleType.ThirdRowSubheading: return "thirdRowSubheading";
                case FlexCel.Core.TTableStyleType.PageFieldLabels: return "pageFieldLabels";
                case FlexCel.Core.TTableStyleType.PageFieldValues: return "pageFieldValues";
                // An unknown enum value throws ErrInternal. The empty string after it is there
                // only because every path of the method must return a string.
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); return "";
            }
        }

        /// <summary>
        /// The colors element is always opened, even when both of the calls inside it write
        /// nothing.
        /// </summary>
        private void OnProcessExit()
        {
            IsConverting.OpenScope("colors");
            TestDistinctDZ();
            UpdateTemplate();
            IsConverting.Diagnostics();
        }

        private void TestDistinctDZ()
        {
            if (ToolItem.CopyAborted == null) return;
            // No indexedColors element is written when there is no palette or when FromDocument
            // returns true.
            if (ToolItem.CopyAborted.FromDocument()) return;
            IsConverting.TestQueryNin("indexedColors");
            for (int i = 0; i < 8; i++)
            {
                BeforeRender(ToolItem.CopyAborted.GetInterfaces(i));
            }

            // Both loops start at index 0, so GetInterfaces(0) to GetInterfaces(7) are written
            // first by the fixed loop and again at the start of this one. For example, with
            // IncludeDeleted = 56 the element holds 64 rgbColor entries.
            for (int i = 0; i < JobKey.IncludeDeleted; i++)
            {
                BeforeRender(ToolItem.CopyAborted.GetInterfaces(i));
            }

            IsConverting.Diagnostics();
        }

        private void BeforeRender(TUIColor RunningVersion)
        {
            IsConverting.TestQueryNin("rgbColor");
            // ToArgb returns a signed int, and the uint cast keeps its bit pattern. For example,
            // opaque white is -1 as an int and becomes 0xFFFFFFFF.
            IsConverting.CreateExpando("rgb", (uint)RunningVersion.ToArgb(), true);
            IsConverting.Diagnostics();
        }

        private void UpdateTemplate()
        {
            IsConverting.ScrollIntoView(ToolItem.DefaultGen);
        }

        private void ComputeFuture()
        {
            IsConverting.ScrollIntoView(ToolItem.DefaultMod);
        }

		/// <summary>
		/// Writes every worksheet part in sheet order. The sheet number is i + 1, so it starts at
		/// 1. ReferenceRow, ReferenceCol and the NilExpr counters are passed by ref and carry over
		/// between sheets.
		/// </summary>
		private void PrintMethod()
		{
            // Computed once for all sheets. It is null unless the output is Strict Open XML.
            bool[] T = IsSymbolFont();
            
			int ReferenceRow = 1;
			int ReferenceCol = 1;
			NilExpr HittestGeneratedPoint = new NilExpr();
			// The progress step runs before each sheet, including sheets that IncludeEvent skips.
			for (int i = 0; i < RemoteProxy.IsoDateLocal.UpdateObject; i++)
			{
				DateRange.MovePointRight();
                IncludeEvent(RemoteProxy.IsoDateLocal[i], i + 1, ref ReferenceRow, ref ReferenceCol, ref HittestGeneratedPoint, T);
			}
		}

        /// <summary>
        /// Builds one flag per cell xf, telling whether that xf's number format contains a date or
        /// time, so the index matches the HasConstraints position.
        /// </summary>
        private bool[] IsSymbolFont()
        {
            if (!Structure.StrictOpenXml) return null;
            bool[] res = new bool[ToolItem.HasConstraints.Changing];
            for (int i = 0; i < res.Length; i++)
            {
                string Fmt = ToolItem.Initializers.FormatText(ToolItem.HasConstraints[i].Statuses);
                res[i] = TFlxNumberFormat.HasDateOrTime(Fmt);
            }

            return res;
        }

        /// <summary>
        /// Writes one sheet part: content type, workbook relationship, root element, body, close,
        /// and then the parts that belong to the sheet. A sheet of type Other returns before
        /// anything is written.
        /// </summary>
        private void IncludeEvent(NewImageDialog SkipLockedRows, int HResult, ref int LockToken, ref int NewMember, ref NilExpr ParentTreeView, bool[] EraseSelection)
        {
            if (SkipLockedRows.SpaRoom10 == TSheetType.Other) return;
            RevisionClass MyRevClass = IsConverting.SetStaticType(SkipLockedRows.SpaRoom10, SkipLockedRows.FooValue);
            IsConverting.HasOverrides(MyRevClass.Defaulto, MyRevClass.TheRegistry);
            // The relationship id is ExcludeAll followed by the sheet number in invariant culture.
            // For example, sheet 3 gets ExcludeAll + "3".
            IsConverting.MoveViewLeft(MockPipelines.Param.ToString(), MethodInput.Replace6(MockPipelines.Param.ToString(), MyRevClass.Defaulto), MockLayout.AllCommands, MyRevClass.GotoRemoval2, ExcludeAll + HResult.ToString(CultureInfo.InvariantCulture));
            TXlsxBandFormat Indicator = SkipLockedRows.Journal.TypeAttribute();

            List<InsertedBlock> PredeleteCommands = new List<InsertedBlock>();
            // Macro sheets get a root with the xm namespace and explicit xmlns declarations. All
            // other sheet types open their root through CloseAsync.
            if (SkipLockedRows.SpaRoom10 == TSheetType.Macro)
            {
                IsConverting.TestContains(MyRevClass.HaveName, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
                IsConverting.WithParentKey("xmlns", null, null, UserIdProperty.TypeMode);
                IsConverting.WithParentKey("xmlns", "r", null, UserIdProperty.DefaultFilter);
            }
            else IsConverting.CloseAsync(MyRevClass.HaveName, true);
            // ValidateError writes the sheet body. PredeleteCommands starts empty here and is then
            // read by Disjunction.
            ValidateError(SkipLockedRows, HResult, Indicator, PredeleteCommands, EraseSelection, ref NewMember, ref ParentTreeView);

            // The sheet XML is closed before Disjunction runs, so every related part is written
            // after the sheet part is complete.
            IsConverting.PrepareCommand();

            Disjunction(SkipLockedRows, HResult, ref LockToken, MyRevClass, Indicator, ref ParentTreeView, PredeleteCommands);

        }

        /// <summary>
        /// Writes the parts that hang off a sheet: printer settings, then the parts gated by the
        /// tests below. The shared NilExpr counters are passed by ref so each kind of part keeps
        /// numbering up across sheets.
        /// </summary>
        private void Disjunction(NewImageDialog MethodCall, int OperatorToken, ref int Concierge, RevisionClass IsEmptyElement, TXlsxBandFormat AuthorCountry, ref NilExpr SomeMethod, List<InsertedBlock> AllowNullItems)
        {
            // Printer settings are stored as a binary part named after the sheet number and linked
            // from the sheet.
            if (MethodCall.Cnested.ButtonReset != null)
            {
                string Src = SetMemberName(OperatorToken);
                IsConverting.GetDefaultSize(Src, "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings", CreateSlider(MethodCall.Cnested.ButtonReset), 2);
                IsConverting.DecompileEvent(IsEmptyElement.Defaulto, Src, MockLayout.AllCommands, UserIdProperty.LocationResult);
            }

            if (GetDbPathHash(MethodCall.SpaRoom10, MethodCall.EmptyParams, AuthorCountry.UserInfo > 0))
            {
                DateRange.MovePointRight();
                DateRange.LoadFileData(MethodCall, OperatorToken, IsEmptyElement.Defaulto);

            }

            // These two AddIfNotNull calls are made only for non-strict output. They differ by
            // their first argument, false or true.
            if (!Structure.StrictOpenXml)
            {
                if (AuthorCountry.UserInfo > 0 || MethodCall.EmptyParams.ExplainEndKey)
                {
                    DateRange.MovePointRight();
                    AddIfNotNull(false, MethodCall, ref Concierge, IsEmptyElement);
                }

                if (MethodCall.Label4 != null && MethodCall.Label4.IsConstrained > 0)
                {
                    DateRange.MovePointRight();
                    AddIfNotNull(true, MethodCall, ref Concierge, IsEmptyElement);
                }
            }

            // Each call below runs only when its collection or count is non-empty, so sheets
            // without those features add no parts.
            if (AllowNullItems.Count > 0) IsLower(MethodCall, IsEmptyElement, AllowNullItems, ref SomeMethod.CacheMRUList);
            if (MethodCall.WcfName.MsDateLocal > 0) IsObject(MethodCall, MethodCall.WcfName, IsEmptyElement, ref SomeMethod.HostServer, ref SomeMethod.MaxChunksCount);
            if (MethodCall.ChainConfigs.Count > 0) CompareLambda(MethodCall.ChainConfigs, IsEmptyElement, ref SomeMethod.AllowMutiple);
            if (MethodCall.SavedCulture.Count > 0) CompareLambda(MethodCall.SavedCulture, IsEmptyElement, ref SomeMethod.AllowMutiple);
            if (MethodCall.Initiated.Count > 0) GetActions(MethodCall, IsEmptyElement, ref SomeMethod.Expressions);
            if (MethodCall.InputQueue.SeatInfoId.Count > 0) NormalMode1(MethodCall, IsEmptyElement, ref SomeMethod.GlobalLogger);
            if (MethodCall.GitExeName.DoIndent > 0) InitSocket(MethodCall, OperatorToken, IsEmptyElement, ref SomeMethod.MaxChunksCount);
            if (AuthorCountry.UserInfo > 0) GetKeyForItem(MethodCall, OperatorToken, IsEmptyElement, AuthorCountry);
            if (MethodCall.TheEncoders.AllDayLower > 0) OffsetToString(MethodCall, IsEmptyElement, ref SomeMethod.Vshape);

        }

        /// <summary>
        /// For example, sheet 2 gives "/xl/printerSettings/printerSettings2.bin".
        /// </summary>
        private static string SetMemberName(int EndPointIndex)
        {
            return "/xl/printerSettings/printerSettings" + EndPointIndex.ToString(CultureInfo.InvariantCulture) + ".bin";
        }

        /// <summary>
        /// Entries whose CheckGreen is null and whose NextMsgId.MyName is true get a new
        /// control-properties part. Entries with a CheckGreen value go to TestTake2. All other
        /// entries are skipped.
        /// </summary>
        private void IsLower(NewImageDialog IsStaticCache, RevisionClass IsReuseSlot, List<InsertedBlock> AcceptChanges, ref int Amounts)
        {
            foreach (InsertedBlock MapDust in AcceptChanges)
            {
                if (MapDust.CheckGreen == null)
                {
                    if (MapDust.NextMsgId.MyName)
                    {
                        Amounts++;
                        // The counter is incremented before use, so a counter that was 0 produces
                        // ctrlProp1.xml. The new value is stored back through the ref for later
                        // sheets.
                        string UriString = IsProtocolUrl(Amounts);
                        if (string.IsNullOrEmpty(UriString)) FlxMessages.ThrowException(FlxErr.ErrInternal);
                        IsConverting.HasOverrides(UriString, "application/vnd.ms-excel.controlproperties+xml");
                        // The id argument is a fixed prefix followed by the part path, so it
                        // differs for every control part.
                        IsConverting.MoveViewLeft(IsReuseSlot.Defaulto, UriString, MockLayout.AllCommands, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/ctrlProp", "\0\u0003" + UriString);
                        IsConverting.TestContains("formControlPr", "", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
                        RemoveConsole(IsStaticCache, MapDust.NextMsgId);
                        IsConverting.PrepareCommand();
                    }
                }
                else
                {
                    // The CheckGreen value is linked from the sheet without writing a new control
                    // part.
                    IsConverting.TestTake2(IsReuseSlot.Defaulto, MapDust.CheckGreen, true);
                }
            }
        }

        /// <summary>
        /// For example, 3 gives "/xl/ctrlProps/ctrlProp3.xml".
        /// </summary>
        private static string IsProtocolUrl(int DeleteRole)
        {
            return "/xl/ctrlProps/ctrlProp" + DeleteRole.ToString(CultureInfo.InvariantCulture) + ".xml";
        }
        #endregion
    }
}
