/*
 * Writes the legacy ClientData block for form controls and notes, the pivot table parts of a
 * sheet, and its single-cell XML map part, all through the shared fWriter. CloneStateMachine
 * writes each optional child element of ClientData only when its flag or value calls for it. It
 * uses the small mapping helpers for selection types and text alignment. WritePivotTables and
 * WriteSingleXmlCells take a counter by ref and increment it before naming each new part, so part
 * numbers keep rising across calls.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxWriter
    {
        #region Private stuff
        /// <summary>
        /// Writes one legacy ClientData element for a form control or note. Nothing is written when
        /// symbolType is null, when its Thisadjust is not a TObjRecordData, or when objType has no
        /// ObjectType mapping.
        /// </summary>
        private void CloneStateMachine(int row, int column, FlexCel.Core.TObjectType objType, FlexCel.Core.TClientAnchor anchor, TClientData symbolType, TClientTextBox params13, TSheet lines)
        {
            // The current Distribution is saved so the finally block restores it on every exit,
            // including the early returns. The ClientData children are written with "x".
            string distribution = fWriter.Distribution;
            fWriter.Distribution = "x";

            try
            {
                if (symbolType == null) return;

                TObjRecordData commonButtonProps = symbolType.Thisadjust as TObjRecordData;
                if (commonButtonProps == null) return;

                string objectTypeName;
                switch (objType)
                {
                    case FlexCel.Core.TObjectType.DialogBox:
                        objectTypeName = "Dialog";
                        break;
                    case FlexCel.Core.TObjectType.Comment:
                        objectTypeName = "Note";
                        break;
                    case FlexCel.Core.TObjectType.CheckBox:
                        objectTypeName = "Checkbox";
                        break;
                    case FlexCel.Core.TObjectType.OptionButton:
                        objectTypeName = "Radio";
                        break;
                    case FlexCel.Core.TObjectType.ComboBox:
                        objectTypeName = "Drop";
                        break;
                    case FlexCel.Core.TObjectType.Button:
                        objectTypeName = "Button";
                        break;
                    case FlexCel.Core.TObjectType.ListBox:
                        objectTypeName = "List";
                        break;
                    case FlexCel.Core.TObjectType.GroupBox:
                        objectTypeName = "GBox";
                        break;
                    case FlexCel.Core.TObjectType.Label:
                        objectTypeName = "Label";
                        break;
                    case FlexCel.Core.TObjectType.EditBox:
                        objectTypeName = "Edit";
                        break;
                    case FlexCel.Core.TObjectType.Spinner:
                        objectTypeName = "Spin";
                        break;
                    case FlexCel.Core.TObjectType.ScrollBar:
                        objectTypeName = "Scroll";
                        break;
                    case FlexCel.Core.TObjectType.Picture:
                        objectTypeName = "Pict";
                        break;
                    // Any other object type returns here, before the element is opened.
                    default: 
                        return;
                }
                // ClientData is opened only after a type name is found, so an unmapped type leaves
                // no element to close. The closing BothWays call at the end matches it.
                fWriter.FindNextTool("ClientData", false);
                fWriter.LoadBindings("ObjectType", objectTypeName);
                // displayScaling combines the workbook's height and width corrections, its screen
                // scaling and this sheet, and turns anchor offsets into pixels.
                FlexCel.Core.IRowColSize displayScaling = new ExtensionBase(fXls.HeightCorrection, fXls.WidthCorrection, fXls.ScreenScaling, lines);
                if (anchor != null)
                {
                    // For MoveAndDontResize only SizeWithCells is written, for MoveAndResize
                    // neither element is written, and for any other anchor type both are written.
                    if (anchor.AnchorType != FlexCel.Core.TFlxAnchorType.MoveAndDontResize && anchor.AnchorType != FlexCel.Core.TFlxAnchorType.MoveAndResize) fWriter.RemoveFor("MoveWithCells", string.Empty);
                    if (anchor.AnchorType != FlexCel.Core.TFlxAnchorType.MoveAndResize) fWriter.RemoveFor("SizeWithCells", string.Empty);
                    // With ChartCoords the stored offsets are written unchanged, in the order
                    // col1, dx1, row1, dy1, col2, dx2, row2, dy2, using invariant culture.
                    if (anchor.ChartCoords) fWriter.RemoveFor("Anchor", Convert.ToString(anchor.Col1, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(anchor.Dx1, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(anchor.Row1, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(anchor.Dy1, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(anchor.Col2, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(anchor.Dx2, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(anchor.Row2, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(anchor.Dy2, System.Globalization.CultureInfo.InvariantCulture));
                    else
                    {
                        // Notes keep their pixel offsets unscaled, while other objects multiply
                        // them by ScreenScaling/100. For example, ScreenScaling 125 turns 10
                        // pixels into 12.5, which Math.Round (rounding half to even) writes as 12.
                        double factor = objType == FlexCel.Core.TObjectType.Comment? 1: fXls.ScreenScaling / 100.0;
                        // Pixel offsets come from the copy returned by Inc(), but the column and
                        // row numbers written beside them come from anchor itself.
                        FlexCel.Core.TClientAnchor spannedAnchor = anchor.Inc();
                        fWriter.RemoveFor("Anchor", Convert.ToString(anchor.Col1, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(Math.Round(spannedAnchor.Dx1Pix(displayScaling) * factor), System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(anchor.Row1, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(Math.Round(spannedAnchor.Dy1Pix(displayScaling) * factor), System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(anchor.Col2, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(Math.Round(spannedAnchor.Dx2Pix(displayScaling) * factor), System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(anchor.Row2, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(Math.Round(spannedAnchor.Dy2Pix(displayScaling) * factor), System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                // Locked, PrintObject, AutoFill and AutoLine are written with "False" only when
                // their flag is false. DefaultSize and Disabled are written as empty elements only
                // when their flag is true.
                if (!commonButtonProps.z6b16e86f88a3438da5456ee7936af629) fWriter.RemoveFor("Locked", "False");
                if (commonButtonProps.p28e02a9b3ee1459ca6316273e0054afc) fWriter.RemoveFor("DefaultSize", string.Empty);

                if (!commonButtonProps.fa325322f668e4ac591a4dd1d4abcf377) fWriter.RemoveFor("PrintObject", "False");

                if (commonButtonProps.ud93f0be750194dcea826289061144a9a) fWriter.RemoveFor("Disabled", string.Empty);

                if (!commonButtonProps.p5f3d42d47b5a45938070e8ad4870606f) fWriter.RemoveFor("AutoFill", "False");

                if (!commonButtonProps.l60d0d001a00c457580b9e7787b0284ee) fWriter.RemoveFor("AutoLine", "False");

                // Checked is written only for check boxes and option buttons, as the unsigned
                // value returned by GenProto.
                if (objType == FlexCel.Core.TObjectType.CheckBox || objType == FlexCel.Core.TObjectType.OptionButton) fWriter.ReadAttribute("Checked", (uint)commonButtonProps.GenProto());

                // Formulas are rendered through lines.FindContact. A null result means there is no
                // link, and no element is written.
                string fmlaContact = commonButtonProps.TestRemoveAt(lines.FindContact);
                if (fmlaContact != null) fWriter.RemoveFor("FmlaLink", fmlaContact);

                if (params13 != null)
                {
                    // FmlaLink is skipped only on null, but FmlaTxbx is also skipped when the
                    // result is an empty string.
                    string fmlaTxcb = params13.NormalCurve(Globals, lines.FindContact);
                    if (!string.IsNullOrEmpty(fmlaTxcb)) fWriter.RemoveFor("FmlaTxbx", fmlaTxcb);
                }

                // This branch needs a non-null anchor, because anchor.Inc() is called without the
                // earlier null check. Val, Min, Max, Inc, Page and Dx are always written here, and
                // Horiz only for horizontal controls.
                if (commonButtonProps.SiteName())
                {
                    double increment = anchor.Inc().WriteTo(displayScaling);
                    int val = commonButtonProps.TestPushAll(true, increment);
                    FlexCel.Core.TSpinProperties sp = commonButtonProps.UpdateCurrent();

                    fWriter.OpenQueryScope("Val", val);
                    fWriter.OpenQueryScope("Min", sp.Min);
                    fWriter.OpenQueryScope("Max", sp.Max);
                    fWriter.OpenQueryScope("Inc", sp.Incr);
                    fWriter.OpenQueryScope("Page", sp.Page);
                    if (sp.IsHorizontal) fWriter.RemoveFor("Horiz", "");
                    fWriter.OpenQueryScope("Dx", sp.Dx);
                }

                string fmlaRange = commonButtonProps.FreeCachedData(lines.FindContact);
                if (fmlaRange != null) fWriter.RemoveFor("FmlaRange", fmlaRange);

                // A non-null result from NullCheck carries list settings. Sel is always written,
                // DropLines only when positive, SelType only when the type is not Single, and
                // MultiSel only when it is not empty.
                FlexCel.Core.LeafPad listSel = commonButtonProps.NullCheck();
                if (listSel != null)
                {
                    fWriter.OpenQueryScope("Sel", commonButtonProps.SwitchChunk());
                    if (listSel.zae2c32864ec34f40844f0c1e90b6a15a > 0) fWriter.OpenQueryScope("DropLines", listSel.zae2c32864ec34f40844f0c1e90b6a15a);

                    // Single is filtered out before this call, so GetOffsets only receives Multi
                    // or Extend here.
                    if (listSel.b493932bc42f8420b995e94fed225291b != FlexCel.Core.TListBoxSelectionType.Single) fWriter.RemoveFor("SelType", GetOffsets(listSel.b493932bc42f8420b995e94fed225291b));
                    
                    string multiSel = ua639ef783b1e48c686ac3ea2d859af1a(commonButtonProps.EditWikiPage());
                    if (!string.IsNullOrEmpty(multiSel)) fWriter.RemoveFor("MultiSel", multiSel);
                }

                string txbxTemp = commonButtonProps.ChangeType(lines.FindContact);
                if (txbxTemp != null) fWriter.RemoveFor("FmlaMacro", txbxTemp);
                // When AssertHelper() is false, list and combo boxes get NoThreeD2 and every other
                // type gets NoThreeD.
                if (!commonButtonProps.AssertHelper())
                {
                    if (objType == FlexCel.Core.TObjectType.ListBox || objType == FlexCel.Core.TObjectType.ComboBox)
                        fWriter.RemoveFor("NoThreeD2", null);
                    else
                        fWriter.RemoveFor("NoThreeD", null);
                }

                // CF is written when either of the two flags is set. AutoPict also needs a third
                // flag, MapOCX depends on the first flag alone, and DDE needs the second flag plus
                // another.
                if (commonButtonProps.c97799bc5ebe0439fb0944c1600442139 || commonButtonProps.x7b70e25e7c0c47e7bc4113c2cbcc5a7e)
                    fWriter.RemoveFor("CF", "Pict");

                if (commonButtonProps.c97799bc5ebe0439fb0944c1600442139 || commonButtonProps.x7b70e25e7c0c47e7bc4113c2cbcc5a7e)
                    if (commonButtonProps.qbbf44abc3e1c48608fc9eac8d17687b3) fWriter.RemoveFor("AutoPict", null);
                if (commonButtonProps.c97799bc5ebe0439fb0944c1600442139) fWriter.RemoveFor("MapOCX", null);
                if (commonButtonProps.x7b70e25e7c0c47e7bc4113c2cbcc5a7e && commonButtonProps.oeed7ec996ca4400d9a43889788cd6e66) fWriter.RemoveFor("DDE", null);
                // FirstButton is written only for the option button that starts its group.
                if (objType == TObjectType.OptionButton && commonButtonProps.AtomDigits()) fWriter.RemoveFor("FirstButton", null);
                if (commonButtonProps.ha74ae766e2bf4917b369fa644a939ce5) fWriter.RemoveFor("Camera", null);
                // The alignment helpers write nothing for values that have no case, so only the
                // alignments listed there produce TextHAlign or TextVAlign.
                if (params13 != null)
                {
                    var horzAlign = params13.yf54135ad6b714dab97c48ab5911e06c8;
                    var vertAlign = params13.j964be1f3d19540fd8685972acd5f2d2d;
                    HorizontalAlignment(horzAlign);
                    VerticalAlignment(vertAlign);
                    if (!params13.y3ae8d1edf8a2436d9b1673b43dca0439) fWriter.RemoveFor("LockText", "False");
                }

                // A negative row or column omits its element, so the uint cast never receives a
                // negative number.
                if (row >= 0) fWriter.ReadAttribute("Row", (uint)row);
                if (column >= 0) fWriter.ReadAttribute("Column", (uint)column);
                fWriter.BothWays();
            }
            finally
            {
                fWriter.Distribution = distribution;
            }
        }

        /// <summary>
        /// Multi and Extend get their own names, and Single or any other value maps to "Single".
        /// </summary>
        private string GetOffsets(FlexCel.Core.TListBoxSelectionType selectionType)
        {
            switch (selectionType)
            {
                case FlexCel.Core.TListBoxSelectionType.Multi:
					return "Multi";
                case FlexCel.Core.TListBoxSelectionType.Extend:
					return "Extend";
                default:
                    return "Single";
            }
        }

        /// <summary>
        /// Uses the same mapping as GetOffsets, but returns lower-case names.
        /// </summary>
        private string GetSelectionTypeLowerCase(FlexCel.Core.TListBoxSelectionType selectionType)
        {
            switch (selectionType)
            {
                case FlexCel.Core.TListBoxSelectionType.Multi:
					return "multi";
                case FlexCel.Core.TListBoxSelectionType.Extend:
					return "extend";
                default:
					return "single";
            }
        }

        /// <summary>
        /// Any value other than center, bottom, justify or distributed writes no TextVAlign
        /// element.
        /// </summary>
        private void VerticalAlignment(FlexCel.Core.TVFlxAlignment vAlign)
        {
            switch (vAlign)
            {
                case FlexCel.Core.TVFlxAlignment.center:
                    fWriter.RemoveFor("TextVAlign", "Center");
                    return;
                case FlexCel.Core.TVFlxAlignment.bottom:
                    fWriter.RemoveFor("TextVAlign", "Bottom");
                    return;
                case FlexCel.Core.TVFlxAlignment.justify:
                    fWriter.RemoveFor("TextVAlign", "Justify");
                    return;
                case FlexCel.Core.TVFlxAlignment.distributed:
					fWriter.RemoveFor("TextVAlign", "Distributed");
                    return;
            }
        }

        /// <summary>
        /// Any value other than center, right, justify or distributed writes no TextHAlign element.
        /// </summary>
        private void HorizontalAlignment(FlexCel.Core.THFlxAlignment hAlign)
        {
            switch (hAlign)
            {
                case FlexCel.Core.THFlxAlignment.center:
                    fWriter.RemoveFor("TextHAlign", "Center");
                    return;
                case FlexCel.Core.THFlxAlignment.right:
                    fWriter.RemoveFor("TextHAlign", "Right");
                    return;
                case FlexCel.Core.THFlxAlignment.justify:
                    fWriter.RemoveFor("TextHAlign", "Justify");
                    return;
                case FlexCel.Core.THFlxAlignment.distributed:
                    fWriter.RemoveFor("TextHAlign", "Distributed");
                    return;
            }
        }

        /// <summary>
        /// Pivot tables with a null value in that field are skipped and do not use a number. The
        /// counter is incremented before the name is built, so it must hold the last number already
        /// used.
        /// </summary>
        private void WritePivotTables(TSheet linesarg, ComponentDTO RbacRole, ref int pivotTableNameCount)
        {
            for (int i = 0; i < linesarg.IgnoreFinal.tf6eb837301054af29111e7e53b4782a6.Count; i++)
            {
                TXlsxPivotTable contact = linesarg.IgnoreFinal.tf6eb837301054af29111e7e53b4782a6[i];
                if (contact.k9516f4f2d8474cc3b43b372fe8f9f8dc != null)
                {
                    pivotTableNameCount++;
                    // For example, a counter that reaches 3 here gives
                    // "/xl/pivotTables/pivotTable3.xml".
                    string fileName = "/xl/pivotTables/pivotTable" + pivotTableNameCount.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".xml";
                    // The name returned by TrackTraceEx, not the one built above, is the one
                    // registered with the pivot table content type.
                    fileName = fWriter.TrackTraceEx(fileName);
                    fWriter.ExistsAsync(fileName, "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml");
                    fWriter.Keypad2(RbacRole.KnownTypeTable, fNamespaces.UriTemplate);

                    fWriter.GetSpanSafe(contact.k9516f4f2d8474cc3b43b372fe8f9f8dc.b67919495d3934236a83b8c84eab016c1, FlexCel.Core.Person.UriRouter, fNamespaces.LoopEntryPoint);

                    contact.GetDriveRoots(fWriter, "pivotTableDefinition", false);
                }
            }
        }

        /// <summary>
        /// The counter is incremented on every call, so a counter starting at 0 produces
        /// tableSingleCells1.xml first.
        /// </summary>
        private void WriteSingleXmlCells(TSheet linesarg, ComponentDTO part, ref int singleXmlCellName)
        {
            singleXmlCellName++;

            string xmlMapFile = "/xl/tables/tableSingleCells" + singleXmlCellName.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".xml";

            fWriter.ExistsAsync(xmlMapFile, "application/vnd.openxmlformats-officedocument.spreadsheetml.tableSingleCells+xml");
            fWriter.Keypad2(part.KnownTypeTable, fNamespaces.NewPageBlob);
            FlxSingleCellTable(linesarg.vd50b16e54ca54c298aef6d2b9a1534f9);
        }

        /// <summary>
        /// Opens singleXmlCells and copies the table's stored attributes when it has any. Each cell
        /// is then written with its attributes and stored XML strings, closed by BothWays, and the
        /// root is closed by GetLocals. Unlike the table attribute list, the per-cell collections
        /// are iterated without a null check, so they must be non-null.
        /// </summary>
        private void FlxSingleCellTable(Model1 singleCellTable)
        {
            fWriter.UnboundType("singleXmlCells", false);

            if (singleCellTable.fa0dab7f84d2c4486b24af8a46bdf9db4 != null)
            {
                foreach (TXlsxAttribute at in singleCellTable.fa0dab7f84d2c4486b24af8a46bdf9db4)
                {
                    fWriter.CreateProperty(at.NetModule, at.Child1, at.LineFeed, at.Declined);
                }
            }

            foreach (TSingleXmlCell cell in singleCellTable.rc67b15f267874bc185c28c86b390ddef)
            {
                fWriter.Test1747(cell.c60a3dd0e3fea4529ad7964dc87cea23d);

                foreach (TXlsxAttribute at in cell.l25deef726f794cfc8242be7469682dc1)
                {
                    switch (at.Child1)
                    {
                        case "r":
                            // For "r", the stored attribute text is replaced by CellRef from the
                            // cell's address object.
                            fWriter.CreateProperty(at.NetModule, at.Child1, at.LineFeed, cell.ee0cba58a6055402bbea91d0d0867a254.CellRef);
                            break;
                        case "id":
                            // For "id", the value comes from a field stored on the cell, not from
                            // the attribute's saved text.
                            fWriter.WhatIWantToDo(at.Child1, cell.p0006428aa4ef4432929c09e89ae7fa13);
                            break;
                        default:
                            fWriter.CreateProperty(at.NetModule, at.Child1, at.LineFeed, at.Declined);
                            break;
                    }
                }

                // Each stored string is passed to ParseString in order, after the attributes and
                // before the cell element is closed.
                foreach (string el in cell.v3d90fad530c34ba48debad32d20b6101)
                {
                    fWriter.ParseString(el);
                }
                fWriter.BothWays();
            }
            fWriter.GetLocals();
        }
        #endregion
    }
}
