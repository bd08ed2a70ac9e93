/*
 * Writes the worksheet-level XML of an xlsx package: sheet properties, the used-range dimension,
 * sheet views with their panes and selections, and small helper elements for formulas, XML column
 * mappings and table style info. WriteWorksheet drives the whole sequence, calling each part
 * writer in a fixed order and skipping many parts for dialog and chart sheets. Each element is
 * opened with fWriter.Test1747 and closed with BothWays, with its attributes written in between
 * and child elements after them, as WriteSheetPrContent shows with tabColor. The writers share
 * fWriter, fXls and Globals, and WriteWorksheet threads the ref counters from its caller through
 * its calls.
 */
using FlexCel.Core;
using FlexCel.Render;
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal partial class TXlsxWriter
	{
		/// <summary>
		/// Writes one formula element named by Crd, marked with the array flag, and puts the
		/// formula text in it; the text comes from TFormulaToText.DrawImageTop, with er as the
		/// shared formula source.
		/// </summary>
		private void WriteFormula(string Crd, NanoContainer? node, ISharedFormulaSource er)
		{
			// A null node or one holding AtomValues writes nothing at all, not even an empty
			// element.
			if (node == null) return;
			if (node.AtomValues) return;

            fWriter.Test1747(Crd);

            fWriter.RemoveByName("array", node.IsArray, false);
            string aRef = TFormulaToText.DrawImageTop(node.Formula, 0, 0, er, Globals, true, true, false, false, true, FermionTerm.EntryPoint);
            fWriter.MockIBots(aRef);

            fWriter.BothWays();
		}

        /// <summary>
        /// Writes an xmlColumnPr element from the mapping's id, XPath, denormalized flag and data
        /// type, then its extensions, all before the element is closed.
        /// </summary>
        private void SerializedPairsKubeSyncing(ArraySeq axp2)
        {
            fWriter.Test1747("xmlColumnPr");

            fWriter.FormatList("mapId", axp2.MapId, 0);
            fWriter.LoadBindings("xpath", axp2.XPath);
            fWriter.RemoveByName("denormalized", axp2.Denormalized, false);
            fWriter.LoadBindings("xmlDataType", axp2.XmlDataType);
            fWriter.TestCNoId(axp2.Extensions);


            fWriter.BothWays();
        }

        /// <summary>
        /// Maps a totals function to its attribute text, for example CountNums gives "countNums";
        /// None and any unlisted value give an empty string.
        /// </summary>
        private string TotalsFunctionToString(TTableTotalsFunction dsu1)
        {
            switch (dsu1)
            {
                case TTableTotalsFunction.None: return string.Empty;
                case TTableTotalsFunction.Sum: return "sum";
                case TTableTotalsFunction.Min: return "min";
                case TTableTotalsFunction.Max: return "max";
                case TTableTotalsFunction.Average: return "average";
                case TTableTotalsFunction.Count: return "count";
                case TTableTotalsFunction.CountNums: return "countNums";
                case TTableTotalsFunction.StdDev: return "stdDev";
                case TTableTotalsFunction.Var: return "var";
                case TTableTotalsFunction.Custom: return "custom";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Writes a tableStyleInfo element with the style name and the four show flags for first
        /// column, last column, row stripes and column stripes.
        /// </summary>
        private void OptFlexCelMutatingCurrency(TTableStyleOptions Prs0)
        {
            fWriter.Test1747("tableStyleInfo");

            fWriter.LoadBindings("name", Prs0.Name);

            fWriter.ClassStart("showFirstColumn", Prs0.ShowFirstColumn);
            fWriter.ClassStart("showLastColumn", Prs0.ShowLastColumn);
            fWriter.ClassStart("showRowStripes", Prs0.ShowRowStripes);
            fWriter.ClassStart("showColumnStripes", Prs0.ShowColumnStripes);

            fWriter.BothWays();
        }

        /// <summary>
        /// Maps the source type to its attribute text; only Xml and QueryTable have one, and every
        /// other value gives an empty string.
        /// </summary>
        private string SourceTypeToString(ToDoUtterances ddqq)
        {
            switch (ddqq)
            {
                case ToDoUtterances.Xml: return "xml";
                case ToDoUtterances.QueryTable: return "queryTable";
                default: return string.Empty;
            }
        }

		/// <summary>
		/// The calls follow the element order of the worksheet XML, so moving one moves its element
		/// in the output. Dialog and chart sheets skip the dimension, columns, sheet data, filters,
		/// merged cells and more, and chart sheets also skip the sheet format.
		/// </summary>
		private void WriteWorksheet(TSheet bus, int RequestSmoothing, CommentAuthorList req, List<TypeRankPair> typeRanks, bool[] processSStrProperty, ref int ExperimentalGridFeature, ref TXlsxPartCounters predicates)
		{
			TSheetType sheetType = bus.WriteOnce;
			IdSheetPr(bus);
			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart) DoesNotInheritFromSpec(bus);
			WebSpec(bus);
			if (sheetType != TSheetType.Chart) WriteSheetFormat(bus);
			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart)
			{
				WriteColumns(bus);
				WriteSheetData(bus, processSStrProperty);
                WriteSheetCalcProperties(bus);
			}

			WriteSheetProtection(bus);
			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart)
			{
				WriteProtectedRanges(bus);
				WriteScenarios(bus);
				WriteAutoFilter(bus, RequestSmoothing);
				WriteSortState(bus);
				WriteDataConsolidate(bus);
			}

			WriteCustomSheetViews(bus);
			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart)
			{
				WriteMergedCells(bus);
				WritePhoneticProperties(bus);
				WriteConditionalFormats(bus, bus.ResetContent, false);
				WriteDataValidations(bus, false);
				WriteHyperlinks(bus);
			}

			WritePrintOptions(bus);
			// Margins are written here with the long attribute names; GetPromoCodes writes the
			// same margins with one-letter names.
			m7d2afd8f5a0645f5873f7558ad496274(bus.RouteTries, "left", "top", "right", "bottom");
			y04dbd5236c5a4a31827514caa925def3(bus.WriteOnce == TSheetType.Chart, bus.RouteTries, RequestSmoothing);
			y66f3b5ee0cec4914b37e8d257c91a713(bus.RouteTries);

			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart)
			{
				rac452b375f4e40d08b8a8fca01eb7363(bus);
				e4f7dbc10739c49a3905b4d21009cbb38(bus);
				mae83421bcd5d49ebb0bd807d41f989b6(bus);
				o5035066f316d49edb20d2cedf142aef1(bus);
                e3b3a7f8f37e047d4b72dce2c3b7c76a7(bus);
				mec6a034389a34bcaaffa12b3f4d09244(bus);
			}
			h47fac361384a4d619f5c9a396fae2dc6(bus, (req.RequestType > 0), RequestSmoothing);
			q7b027689b6bf40a3b9e6e909008d3619(bus);
			// These two calls are made only outside strict Open XML, and each takes
			// ExperimentalGridFeature by ref, so they can change the counter the caller sees
			// afterwards.
			if (!fXls.StrictOpenXml)
			{
				if (req.RequestType > 0 || bus.NonceLock.LocaleCulture)
				{
					b3ac25924f13345c5aaff7be49485b5f7(ref ExperimentalGridFeature);
				}
				if (bus.EventUpdated != null && bus.EventUpdated.CurrentStates > 0)
				{
					mb40bb19394fb4915b11b27a50bcc5fec(ref ExperimentalGridFeature);
				}
			}
			if (sheetType != TSheetType.Dialog && bus.BadPipe != null)
			{
				e4e71d0cc42d24da1b8ec88c54258fa44(bus);
			}
			// The limit is copied into a local and passed by ref to both calls, so the second call
			// sees whatever the first one left in it.
			int maxResultsToVisit = predicates.MaxResultsToVisit;
			pfca997dea91643358cdce739b03cb0c9(bus, typeRanks, ref maxResultsToVisit);
			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart)
			{
				he1403bd1daef4af58f353ae6f17a6e43(bus, typeRanks, ref maxResultsToVisit);
				pebd4b3c90ca443668e545a7f301bfcda(bus);
				j8704c3ab916b44098bf363778710b8da(bus, predicates.ArraySerializationWorkers);
			}
			dd5266c6f4b3d407a801e04e19be292d3(bus, predicates);
		}

		/// <summary>
		/// This writes the same print settings as a worksheet, but with short margin attribute
		/// names and in a different order. The header and footer are written first here, while the
		/// worksheet writes them after page setup.
		/// </summary>
		public void GetPromoCodes(bool IsFastPrint, TSheetPageSetup FpRngDataDownloadSync, int FermionTerm)
		{
			y66f3b5ee0cec4914b37e8d257c91a713(FpRngDataDownloadSync);
			m7d2afd8f5a0645f5873f7558ad496274(FpRngDataDownloadSync, "l", "t", "r", "b");
			y04dbd5236c5a4a31827514caa925def3(IsFastPrint, FpRngDataDownloadSync, FermionTerm);
		}

		/// <summary>
		/// Wraps the sheet property content in a sheetPr element.
		/// </summary>
		private void IdSheetPr(TSheet lsn)
		{
			fWriter.Test1747("sheetPr");
			WriteSheetPrContent(lsn);
			fWriter.BothWays();
		}

		private void WriteSheetPrContent(TSheet fre2f)
		{
            if (fre2f.DefaultUser.ReplyIndex != null)
            {
                // Row and column are stored zero-based and written one-based: SystemFilename 0 and
                // AlphaUpper 2 become row 1, column 3, which gives "C1".
                fWriter.LoadBindings("syncRef", new TCellAddress(fre2f.DefaultUser.ReplyIndex.SystemFilename + 1, fre2f.DefaultUser.ReplyIndex.AlphaUpper + 1).CellRef);
            }

            fWriter.RemoveByName("syncHorizontal", fre2f.DefaultUser.MachineKeyImpl.Unidentified, false);
            fWriter.RemoveByName("syncVertical", fre2f.DefaultUser.MachineKeyImpl.StringInequal, false);
            fWriter.RemoveByName("transitionEntry", fre2f.DefaultUser.MachineKeyImpl.FailedCount, false);
            fWriter.RemoveByName("transitionEvaluation", fre2f.DefaultUser.MachineKeyImpl.MouseHovering, false);

            if (fre2f.XmlOpenTag != null)
            {
                // published is written as the inverse of IsDependency.
                fWriter.RemoveByName("published", !fre2f.XmlOpenTag.IsDependency, true);
                fWriter.RemoveByName("enableFormatConditionsCalculation", fre2f.XmlOpenTag.Figures, true);
            }

			// codeName is left out when it is empty or when the sheet is a dialog.
			if (!String.IsNullOrEmpty(fre2f.CodeName) && fre2f.WriteOnce != TSheetType.Dialog)
            {
				fWriter.LoadBindings("codeName", fre2f.CodeName);
            }

            fWriter.RemoveByName("filterMode", fre2f.Cres3.LastTop, false);

			// tabColor is a child element, so it comes after every sheetPr attribute, and it is
			// written only when the tab color is not automatic.
			if (fre2f.XmlOpenTag != null && !fre2f.XmlOpenTag.UsingVariable.IsAutomatic)
			{
				fWriter.Test1747("tabColor");
				TXlsxColorElement.PrependNode(fXls, fWriter, fre2f.XmlOpenTag.UsingVariable, fConvertIndexedColorsToRgb);

				fWriter.BothWays();
			}

			// outlinePr and pageSetUpPr are always written, even when all their flags are off.
			fWriter.Test1747("outlinePr");
			fWriter.RemoveByName("applyStyles", fre2f.DefaultUser.MachineKeyImpl.TestDupEmail, false);
			fWriter.RemoveByName("summaryBelow", fre2f.DefaultUser.MachineKeyImpl.GlowEffect, true);
			fWriter.RemoveByName("summaryRight", fre2f.DefaultUser.MachineKeyImpl.CurBufPages, true);
			fWriter.RemoveByName("showOutlineSymbols", fre2f.DefaultUser.MachineKeyImpl.TestScopes, true);
			fWriter.BothWays();

			fWriter.Test1747("pageSetUpPr");
			fWriter.RemoveByName("autoPageBreaks", fre2f.DefaultUser.MachineKeyImpl.NoEmailContent, true);
			fWriter.RemoveByName("fitToPage", fre2f.DefaultUser.MachineKeyImpl.MAKEREF, false);
			fWriter.BothWays();
		}

		/// <summary>
		/// Writes the dimension element from the sheet's used range, converting the zero-based
		/// bounds to cell references.
		/// </summary>
		private void DoesNotInheritFromSpec(TSheet phg18252)
		{
			fWriter.Test1747("dimension");
			TXlsCellRange rng = phg18252.FindContact.RunGateCount(phg18252);
			// A negative bottom row is raised to 0, so that case writes a reference starting at
			// row 1 instead of row 0.
			if (rng.Bottom < 0) rng.Bottom = 0;
			TCellAddress start = new TCellAddress(rng.Top + 1, rng.Left + 1);
			TCellAddress end = new TCellAddress(rng.Bottom + 1, rng.Right + 1);

			// A reversed or single-cell range is written as one reference: Top 0, Left 0, Bottom
			// -1, Right 0 becomes A1 to A1 after the clamp and is written as "A1". Top 0, Left 0,
			// Bottom 9, Right 3 goes to the else branch and is written as A1 and D10 joined by the
			// formula range separator.
			if (end.Row < start.Row || end.Col < start.Col || start.CellRef == end.CellRef)
			{
				fWriter.LoadBindings("ref", start.CellRef);
			}
			else
			{
				fWriter.LoadBindings("ref", start.CellRef + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + end.CellRef);
			}

			fWriter.BothWays();
		}
		/// <summary>
		/// Writes one sheetView for each entry in IntentProperty, and each view's index becomes its
		/// workbookViewId.
		/// </summary>
		private void WebSpec(TSheet jjld)
		{
			fWriter.Test1747("sheetViews");
			for (int i = 0; i < jjld.IntentProperty.Length; i++)
			{
				WriteSheetView(jjld.WriteOnce == TSheetType.Chart, jjld.IntentProperty[i], i);
			}
			fWriter.BothWays();
		}

		private void WriteSheetView(bool OriginXml2, TSheetWindowView ssd1, int cws)
		{
			fWriter.Test1747("sheetView");
			// windowProtection is true only when Atypes exists and its TimezoneOffset flag is set.
			fWriter.RemoveByName("windowProtection", Globals.RequestedBuckets.Atypes != null && Globals.RequestedBuckets.Atypes.TimezoneOffset, false);
			TSheetOptions options = ssd1.NicknameRow.Options;
			fWriter.RemoveByName("showFormulas", ssd1.NicknameRow.ShowFormulas, false);
			fWriter.RemoveByName("showGridLines", ssd1.NicknameRow.ShowGridLines, true);
			fWriter.RemoveByName("showRowColHeaders", (options & TSheetOptions.ShowRowAndColumnHeaders) != 0, true);
			fWriter.RemoveByName("showZeros", (options & TSheetOptions.ZeroValues) != 0, true);
			fWriter.RemoveByName("rightToLeft", (options & TSheetOptions.RightToLeft) != 0, false);
			fWriter.RemoveByName("tabSelected", ssd1.NicknameRow.TabSelected, false);
            // Inclock can be null; the ruler, white space, page layout view and page layout zoom
            // attributes are then left out.
            if (ssd1.Inclock != null)
            {
                fWriter.RemoveByName("showRuler", ssd1.Inclock.ShowRuler, true);
            }
			fWriter.RemoveByName("showOutlineSymbols", (options & TSheetOptions.OutlineSymbols) != 0, true);
			fWriter.RemoveByName("defaultGridColor", (options & TSheetOptions.AutomaticGridLineColors) != 0, true);
			if (ssd1.Inclock != null)
            {
                fWriter.RemoveByName("showWhiteSpace", ssd1.Inclock.ShowWhiteSpace, true);
            }

			// Page break preview wins over page layout view; when neither applies, no view
			// attribute is written.
			if ((options & TSheetOptions.PageBreakView) != 0)
			{
				fWriter.LoadBindings("view", "pageBreakPreview");
			}
            else if (ssd1.Inclock != null && ssd1.Inclock.PageLayoutView)
            {
                fWriter.LoadBindings("view", "pageLayout");
            }

			// Chart sheets write no topLeftCell, and only chart sheets write zoomToFit.
			if (!OriginXml2)
			{
				fWriter.CheckBadFlags("topLeftCell", new TCellAddress(ssd1.NicknameRow.ReadDeferred + 1, ssd1.NicknameRow.InvalidMillis + 1));
			}

			// The view's color is resolved against the default foreground before being written as
			// colorId.
			fWriter.FormatList("colorId", ssd1.NicknameRow.IsNotDynamic(fXls).AsSucceeded(fXls, TAutomaticColor.DefaultForeground), 64);
            if (ssd1.Alias != null)
            {
                fWriter.FormatList("zoomScale", ssd1.Alias.Zoom, 100);
            }

			fWriter.FormatList("zoomScaleNormal", ssd1.NicknameRow.Compact, 0);

            if (ssd1.Inclock != null)
            {
                fWriter.FormatList("zoomScalePageLayoutView", ssd1.Inclock.Zoom, 0);
            }

			fWriter.FormatList("zoomScaleSheetLayoutView", ssd1.NicknameRow.HttpUserAgent, 0);
			if (OriginXml2) fWriter.RemoveByName("zoomToFit", ssd1.ZoomToFit, false);

			fWriter.WhatIWantToDo("workbookViewId", cws);

			WritePane(ssd1.NicknameRow, ssd1.StatIndex);
			// Checks the four pane positions 0 to 3 in turn and writes a selection only for those
			// where BeforeRender returns true.
			for (int panePos = 0; panePos < 4; panePos++)
			{
				if (ssd1.OriginalColor.BeforeRender((TPanePosition)panePos, ssd1))
				{
					WriteSelection(ssd1.OriginalColor, (TPanePosition)panePos, ssd1.StatIndex);
				}
			}

            // Stored XML is written after the pane and selections, as the last content of the
            // view.
            WriteStoredXml(ssd1);

            fWriter.BothWays();
		}

        /// <summary>
        /// Writes nothing when there is no pane data. activePane is left out when it is the
        /// top-left pane, and state is left out when it is "split". For example, a frozen window
        /// whose lower-right pane is active gives activePane "bottomRight" and state "frozen".
        /// </summary>
        private void WritePane(TWindow2Record vvw8, AdalConfig advw)
        {
            if (advw == null) return;
            fWriter.Test1747("pane");
            fWriter.FormatList("xSplit", advw.DisplayOrder, 0);
            fWriter.FormatList("ySplit", advw.FlushLocker, 0);
            fWriter.CheckBadFlags("topLeftCell", new TCellAddress(advw.DeleteToDo + 1, advw.MongoDefault + 1));

            string activePane = GetPaneName((TPanePosition)advw.ContentBox);
            if (activePane != "topLeft")
            {
                fWriter.LoadBindings("activePane", activePane);
            }

            string state = GetPaneState(vvw8);
            if (state != "split")
            {
                fWriter.LoadBindings("state", state);
            }

            fWriter.BothWays();
        }

        private string GetPaneState(TWindow2Record g)
        {
            // Frozen is tested first, so a window with both Frozen and FrozenSplit set is written
            // as "frozen".
            if (g.Frozen) return "frozen";
            if (g.FrozenSplit) return "frozenSplit";
            return "split"; 
        }

        /// <summary>
        /// Any position not listed here maps to "topLeft".
        /// </summary>
        private string GetPaneName(TPanePosition hfv2)
        {
            switch (hfv2)
            {
                case TPanePosition.LowerRight: return "bottomRight";
                case TPanePosition.UpperRight: return "topRight";
                case TPanePosition.LowerLeft: return "bottomLeft";
                default: return "topLeft";
            }
        }
    }
}
