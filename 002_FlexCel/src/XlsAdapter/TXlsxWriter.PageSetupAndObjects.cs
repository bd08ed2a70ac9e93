/*
 * Writes the page-setup and embedded-object parts of a worksheet's SpreadsheetML: margins, print
 * settings, header and footer text, row and column page breaks, drawing and legacy-drawing
 * relationship ids, a background picture, OLE objects and controls. Element writers pair
 * fWriter.Test1747, which takes the element name, with a later fWriter.BothWays. The object
 * methods share a recursive walk over the shapes in sheet.NonceLock that descends into groups, and
 * jb0e60eea8341475cbab894e00f70a59f classifies those shapes first so that the oleObjects and
 * controls sections are skipped when there is nothing to put in them. Relationship and control
 * counters are passed by ref, so the order of calls fixes the ids each part gets.
 */
using System.Collections.Generic;

using FlexCel.Core;
using FlexCel.Render;
using System;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxWriter
    {
        /// <summary>
        /// The tag names come from the caller, so the same code can write margins under different
        /// attribute names.
        /// </summary>
        private void m7d2afd8f5a0645f5873f7558ad496274(TSheetPageSetup setup, string leftTag, string topTag, string rightTag, string bottomTag)
        {
            if (setup == null)
            {
                return;
            }
            // The pageMargins element is skipped when none of the four margins is set; a margin not
            // set (negative, as an xls file without its margin record) is written as the default
            // that XlsFile.GetPrintMargins gives: 1.9 cm left and right, 2.5 cm top and bottom.
            if ((setup.ReplayFromByte >= 0 || setup.BindingModes >= 0 || setup.ApiPath >= 0 || setup.AdalCachePaths >= 0) && setup.PwdChar.b5a636e16f23f4a5f977e83ec6a65457b >= 0 && setup.PwdChar.dbc9df2c13809407a8a73def035ab5e06 >= 0)
            {
                // Besides one of the four margins, both the header and footer margins must be zero
                // or more, or the whole element is left out.
                fWriter.Test1747("pageMargins");
                // 1.9 / 2.54 turns centimetres into inches, about 0.748; 2.5 / 2.54 is about
                // 0.984.
                fWriter.FindKey(leftTag, setup.ReplayFromByte >= 0 ? setup.ReplayFromByte : 1.9 / 2.54);
                fWriter.FindKey(rightTag, setup.BindingModes >= 0 ? setup.BindingModes : 1.9 / 2.54);
                fWriter.FindKey(topTag, setup.ApiPath >= 0 ? setup.ApiPath : 2.5 / 2.54);
                fWriter.FindKey(bottomTag, setup.AdalCachePaths >= 0 ? setup.AdalCachePaths : 2.5 / 2.54);
                fWriter.FindKey("header", setup.PwdChar.b5a636e16f23f4a5f977e83ec6a65457b);
                fWriter.FindKey("footer", setup.PwdChar.dbc9df2c13809407a8a73def035ab5e06);
                fWriter.BothWays();
            }
        }
        /// <summary>
        /// Writes pageSetup and leaves out each numeric attribute equal to its schema default:
        /// paperSize 1, scale 100, fitToWidth and fitToHeight 1, both dpi values 600, copies 1.
        /// </summary>
        private void y04dbd5236c5a4a31827514caa925def3(bool isChart, TSheetPageSetup setup, int printerSettingsId)
        {
            if (setup == null)
            {
                return;
            }
            fWriter.Test1747("pageSetup");
            // When the flag is set, paper size, scale, orientation, dpi and copies are not written
            // at all and usePrinterDefaults is written as false.
            bool defaultPrinter = !setup.PwdChar.p44363e676f1c45b19bc9ec039fade432;
            if (defaultPrinter && setup.PwdChar.i617c117acc784cca9646fa79cdfb6cf3 != 1)
            {
                fWriter.WhatIWantToDo("paperSize", setup.PwdChar.i617c117acc784cca9646fa79cdfb6cf3);
            }
            if (defaultPrinter && setup.PwdChar.x3a09c09e6b3a42a29a1b725e8ff89a92 != 100)
            {
                fWriter.WhatIWantToDo("scale", setup.PwdChar.x3a09c09e6b3a42a29a1b725e8ff89a92);
            }
            if (setup.PwdChar.pc5742ba5b96349f1a20e894b524feee3.HasValue)
            {
                // Written only when the nullable has a value, as an unsigned number.
                fWriter.CreateForm("firstPageNumber", (UInt32)setup.PwdChar.pc5742ba5b96349f1a20e894b524feee3.Value);
            }
            // Unlike the printer values above, the fit counts are written whatever defaultPrinter
            // is.
            if (setup.PwdChar.e92d18f579ccb4f549cfefb98ed5b8708 != 1)
            {
                fWriter.WhatIWantToDo("fitToWidth", setup.PwdChar.e92d18f579ccb4f549cfefb98ed5b8708);
            }
            if (setup.PwdChar.s23129394da6c411888bce9a01e5e0265 != 1)
            {
                fWriter.WhatIWantToDo("fitToHeight", setup.PwdChar.s23129394da6c411888bce9a01e5e0265);
            }
            // The option bits are read below: 0 page order, 1 portrait, 3 black and white, 4
            // draft, 5 print comments, 6 no orientation, 7 use first page number, 9 comments at
            // end, and 10 to 11 the error mode.
            int printOptions = setup.PwdChar.OnCodeChanged(!isChart);
            if ((printOptions & (1 << 0)) != 0)
            {
                fWriter.LoadBindings("pageOrder", "overThenDown");
            }
            // The last argument to RemoveByName is the schema default of the attribute: true for
            // usePrinterDefaults, false for the other flags.
            fWriter.RemoveByName("usePrinterDefaults", defaultPrinter, true);
            fWriter.RemoveByName("blackAndWhite", (printOptions & (1 << 3)) != 0, false);
            fWriter.RemoveByName("draft", (printOptions & (1 << 4)) != 0, false);
            // With bit 6 (no orientation) set the orientation is left out, which reads back as "default".
            if (defaultPrinter && (printOptions & (1 << 6)) == 0)
            {
                // For example printOptions 2 gives portrait and printOptions 0 gives landscape,
                // both only when defaultPrinter is true.
                if ((printOptions & (1 << 1)) != 0)
                {
                    fWriter.LoadBindings("orientation", "portrait");
                }
                else
                {
                    fWriter.LoadBindings("orientation", "landscape");
                }
            }
            fWriter.RemoveByName("useFirstPageNumber", (printOptions & (1 << 7)) != 0, false);
            // Bit 9 only matters when bit 5 is set; without bit 5 no cellComments attribute is
            // written.
            if ((printOptions & (1 << 5)) != 0)
            {
                if ((printOptions & (1 << 9)) != 0)
                {
                    fWriter.LoadBindings("cellComments", "atEnd");
                }
                else
                {
                    fWriter.LoadBindings("cellComments", "asDisplayed");
                }
            }
            // A value of 0 writes nothing; for example printOptions 2048 gives (2048 >> 10) & 3 =
            // 2, so errors is "dash".
            switch ((printOptions >> 10) & 3)
            {
                case 1:
                    fWriter.LoadBindings("errors", "blank");
                    break;
                case 2:
                    fWriter.LoadBindings("errors", "dash");
                    break;
                case 3:
                    fWriter.LoadBindings("errors", "NA");
                    break;
            }
            if (defaultPrinter && setup.PwdChar.ne2fb312370e34473b75f052d3f507b1d != 600)
            {
                fWriter.WhatIWantToDo("horizontalDpi", setup.PwdChar.ne2fb312370e34473b75f052d3f507b1d);
            }
            if (defaultPrinter && setup.PwdChar.te8a1ec6cff7444e39dca3fe863a90148 != 600)
            {
                fWriter.WhatIWantToDo("verticalDpi", setup.PwdChar.te8a1ec6cff7444e39dca3fe863a90148);
            }
            if (defaultPrinter && setup.PwdChar.v6d26e3ca7d8d477d8048f5c8b762f54c != 1)
            {
                fWriter.WhatIWantToDo("copies", setup.PwdChar.v6d26e3ca7d8d477d8048f5c8b762f54c);
            }
            // The relationship id is built from printerSettingsId but written only when
            // setup.InXmlCloseTag is not null.
            if (setup.InXmlCloseTag != null)
            {
                fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, GetPrinterSettingsPartName(printerSettingsId));
            }
            fWriter.BothWays();
        }
        /// <summary>
        /// Attributes come first, then the odd, even and first header and footer elements, in the
        /// sequence order the schema requires.
        /// </summary>
        private void y66f3b5ee0cec4914b37e8d257c91a713(TSheetPageSetup setup)
        {
            if (setup == null)
            {
                return;
            }
            fWriter.Test1747("headerFooter");
            FlexCel.Core.THeaderAndFooter headerAndFooter = setup.OpenId20;
            fWriter.RemoveByName("differentOddEven", headerAndFooter.DiffEvenPages, false);
            fWriter.RemoveByName("differentFirst", headerAndFooter.DiffFirstPage, false);
            fWriter.RemoveByName("scaleWithDoc", headerAndFooter.ScaleWithDoc, true);
            fWriter.RemoveByName("alignWithMargins", headerAndFooter.AlignMargins, true);

            // Odd header and footer are written only when non-empty, while the even and first
            // pairs are written whenever their flag is set, even if their text is null or empty.
            if (headerAndFooter.DefaultHeader != null && headerAndFooter.DefaultHeader.Length > 0)
            {
                fWriter.RemoveFor("oddHeader", headerAndFooter.DefaultHeader);
            }
            if (headerAndFooter.DefaultFooter != null && headerAndFooter.DefaultFooter.Length > 0)
            {
                fWriter.RemoveFor("oddFooter", headerAndFooter.DefaultFooter);
            }

            if (headerAndFooter.DiffEvenPages)
            {
                fWriter.RemoveFor("evenHeader", headerAndFooter.EvenHeader);
                fWriter.RemoveFor("evenFooter", headerAndFooter.EvenFooter);
            }
            if (headerAndFooter.DiffFirstPage)
            {
                fWriter.RemoveFor("firstHeader", headerAndFooter.FirstHeader);
                fWriter.RemoveFor("firstFooter", headerAndFooter.FirstFooter);
            }
            fWriter.BothWays();
        }
        /// <summary>
        /// Row and column breaks share meca66f7e4a554aebb152b72df71c5505; only the list passed
        /// differs.
        /// </summary>
        private void rac452b375f4e40d08b8a8fca01eb7363(TSheet sheet)
        {
            fWriter.Test1747("rowBreaks");
            meca66f7e4a554aebb152b72df71c5505(sheet.DefaultUser.Dialog);
            fWriter.BothWays();
        }
        private void e4f7dbc10739c49a3905b4d21009cbb38(TSheet sheet)
        {
            fWriter.Test1747("colBreaks");
            meca66f7e4a554aebb152b72df71c5505(sheet.DefaultUser.UserGuid);
            fWriter.BothWays();
        }
        /// <summary>
        /// Writes the attributes and brk children of a rowBreaks or colBreaks element that the
        /// caller has already started and closes itself.
        /// </summary>
        private void meca66f7e4a554aebb152b72df71c5505(IPageBreakList breaks)
        {
            // When FindConverter returns true the writer throws if ErrorOnTooManyPageBreaks is
            // set; otherwise it only traces the problem and goes on to write every break.
            if (breaks.FindConverter())
            {
                if ((fXls.ErrorActions & TExcelFileErrorActions.ErrorOnTooManyPageBreaks) != 0)
                {
                    XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
                }
                if (FlexCelTrace.Enabled)
                    FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), fXls.ActiveFileName));
            }
            int numberOfBreaks = breaks.RotateImageCW();
            // With no breaks the element is written empty, with no count attributes.
            if (numberOfBreaks <= 0)
            {
                return;
            }
            // count and manualBreakCount are always equal here because every brk below is written
            // with man set to true.
            fWriter.WhatIWantToDo("count", numberOfBreaks);
            fWriter.WhatIWantToDo("manualBreakCount", numberOfBreaks);
            for (int i = 0; i < numberOfBreaks; i++)
            {
                PartialClass pageBreak = breaks.CommitChanges(i);
                fWriter.Test1747("brk");
                fWriter.RemoveByName("man", true, false);
                fWriter.WhatIWantToDo("id", pageBreak.mbe01b357482849b28b38bfbdb70f26a5);
                // min and max are written only when greater than zero, since zero is their schema
                // default.
                if (pageBreak.ffe1a9741495543d993b785723156a8ea > 0)
                    fWriter.WhatIWantToDo("min", pageBreak.ffe1a9741495543d993b785723156a8ea);
                if (pageBreak.t67ff3428f6a2468081064fea369f403d > 0)
                    fWriter.WhatIWantToDo("max", pageBreak.t67ff3428f6a2468081064fea369f403d);
                fWriter.BothWays();
            }
        }
        private void mae83421bcd5d49ebb0bd807d41f989b6(TSheet sheet)
        {
            fWriter.Test1747("customProperties");
            fWriter.BothWays();
        }
        private void o5035066f316d49edb20d2cedf142aef1(TSheet sheet)
        {
            fWriter.Test1747("cellWatches");
            fWriter.BothWays();
        }
        private void e3b3a7f8f37e047d4b72dce2c3b7c76a7(TSheet sheet)
        {
            fWriter.Test1747("ignoredErrors");
            fWriter.BothWays();
        }
        private void mec6a034389a34bcaaffa12b3f4d09244(TSheet sheet)
        {
            fWriter.Test1747("smartTags");
            fWriter.BothWays();
        }

        /// <summary>
        /// The element is always written, but its relationship id only when
        /// vfd93903b62184dae8d22c05e1b8a4d7c accepts the sheet's data and objects.
        /// </summary>
        private void h47fac361384a4d619f5c9a396fae2dc6(TSheet sheet, bool isChartSheet, int drawingId)
        {
            fWriter.Test1747("drawing");
            if (vfd93903b62184dae8d22c05e1b8a4d7c(sheet.ybd5d52be74d44e0a9df1657eb8501f85, sheet.NonceLock, isChartSheet))
            {
                fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, TDrawingMLWriter.HasWildcards(drawingId));
            }
            fWriter.BothWays();
        }

        private void q7b027689b6bf40a3b9e6e909008d3619(TSheet sheet)
        {
            fWriter.Test1747("drawingHF");
            fWriter.BothWays();
        }

        /// <summary>
        /// The id is taken before relationId is incremented: with relationId 3 this element uses 3
        /// and the caller's counter becomes 4, which the next legacy drawing call then uses.
        /// </summary>
        private void b3ac25924f13345c5aaff7be49485b5f7(ref int relationId)
        {
            fWriter.Test1747("legacyDrawing");
            string bookmarkName = r4db61cfd32b3456a969b692f43d72ec5(relationId);
            relationId++;
            fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, bookmarkName);
            fWriter.BothWays();
        }
        private void mb40bb19394fb4915b11b27a50bcc5fec(ref int relationId)
        {
            fWriter.Test1747("legacyDrawingHF");
            string bookmarkName = r4db61cfd32b3456a969b692f43d72ec5(relationId);
            relationId++;
            fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, bookmarkName);
            fWriter.BothWays();
        }
        /// <summary>
        /// Nothing is written when the format is Unknown or there are no bytes.
        /// </summary>
        private void e4e71d0cc42d24da1b8ec88c54258fa44(TSheet sheet)
        {
            TXlsImgType format;
            byte[] p = sheet.BadPipe.TypeListEquals(out format);
            if (format == TXlsImgType.Unknown)
            {
                return;
            }
            if (p == null)
            {
                return;
            }
            fWriter.Test1747("picture");
            DrawingWriter.SetItemSource(fWriter, TDrawingMLWriter.VisitImport(format), -1, p, true);
            fWriter.BothWays();
        }

        /// <summary>
        /// The third out flag, named hasOleObjects inside jb0e60eea8341475cbab894e00f70a59f,
        /// decides whether oleObjects is written; each top-level shape is then walked with
        /// oleObjects set to true.
        /// </summary>
        private void pfca997dea91643358cdce739b03cb0c9(TSheet sheet, List<TypeRankPair> writtenObjects, ref int controlId)
        {
            if (sheet.NonceLock == null)
            {
                return;
            }

            bool isCtrl, isOle, hasExcel;
            jb0e60eea8341475cbab894e00f70a59f(sheet, out isCtrl, out isOle, out hasExcel);
            if (!hasExcel)
            {
                return;
            }
            fWriter.Test1747("oleObjects");
            for (int i = 0; i < sheet.NonceLock.z1a3203751b0e4209ab5c2426a3502de9; i++)
            {
                var picture = sheet.NonceLock.Switches(i);
                s9ee19b581f1a4d86a932f00411f289dc(sheet, writtenObjects, picture, true, ref controlId);
            }

            fWriter.BothWays();
        }
        /// <summary>
        /// Writes controls when any shape counts as a control or an OLE control, walking every
        /// top-level shape with oleObjects set to false.
        /// </summary>
        private void he1403bd1daef4af58f353ae6f17a6e43(TSheet sheet, List<TypeRankPair> writtenObjects, ref int controlId)
        {
            if (sheet.NonceLock == null)
            {
                return;
            }

            bool isCtrl, isOle, hasExcel;
            jb0e60eea8341475cbab894e00f70a59f(sheet, out isCtrl, out isOle, out hasExcel);
            if (!isCtrl)
            {
                if (!isOle)
                {
                    return;
                }

                // With only OLE controls, the controls element is nested inside what LineDown1 and
                // ReadValue with v2010 start.
                fWriter.LineDown1();
                fWriter.ReadValue(TExcelFileFormat.v2010, false);
            }
            fWriter.Test1747("controls");
            for (int i = 0; i < sheet.NonceLock.z1a3203751b0e4209ab5c2426a3502de9; i++)
            {
                var picture = sheet.NonceLock.Switches(i);
                s9ee19b581f1a4d86a932f00411f289dc(sheet, writtenObjects, picture, false, ref controlId);
            }
            fWriter.BothWays();
            // These two extra BothWays calls pair with LineDown1 and ReadValue above, so both
            // blocks must keep the same condition.
            if (!isCtrl & isOle)
            {
                fWriter.BothWays();
                fWriter.BothWays();
            }
        }
        /// <summary>
        /// Writes one shape when it has data (GetMaxOf above zero) and its flag matches the mode,
        /// q015cdb81f1504fa7b50e52258f791505 for controls and kac04383590814a03849e21cbe834e56e for
        /// OLE objects, then recurses into group children.
        /// </summary>
        private void s9ee19b581f1a4d86a932f00411f289dc(TSheet sheet, List<TypeRankPair> writtenObjects, TShapeOptionsRecord shape, bool oleObjects, ref int controlId)
        {
            if (shape == null)
            {
                return;
            }

            if (shape.GetMaxOf() > 0)
            {
                if (shape.q015cdb81f1504fa7b50e52258f791505 && !oleObjects || shape.kac04383590814a03849e21cbe834e56e && oleObjects)
                {
                    d3054ac78faf942558b4e2027b5d1d385(shape, sheet, writtenObjects, oleObjects, ref controlId);
                }
            }

            if (shape.ToRegex().of6dbfdf7e5f641c98426b87a702f2939 == 0)
            {
                var group = shape.d563a5293f58145e9bd3f9a41d0d93c5b.d563a5293f58145e9bd3f9a41d0d93c5b;
                // Children start at index 1, so the entry at index 0 is not walked; a
                // PreludeScript child is replaced by its first inner container before its shape is
                // taken.
                for (int j = 1; j < group.CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; j++)
                {
                    var listCon = group.CommandCaches[j] as TContainerRecord;
                    if (listCon is PreludeScript)
                    {
                        listCon = listCon.CommandCaches[0] as TContainerRecord;
                    }

                    var child = listCon.GetListRoot<TShapeOptionsRecord>();

                    s9ee19b581f1a4d86a932f00411f289dc(sheet, writtenObjects, child, oleObjects, ref controlId);
                }
            }
        }

        /// <summary>
        /// Walks top-level shapes, recursing into groups, and stops once all three flags are true.
        /// </summary>
        private void jb0e60eea8341475cbab894e00f70a59f(TSheet sheet, out bool hasControls, out bool hasOleControls, out bool hasOleObjects)
        {
            hasControls = false;
            hasOleControls = false;
            hasOleObjects = false;
            for (int i = 0; i < sheet.NonceLock.z1a3203751b0e4209ab5c2426a3502de9; i++)
            {
                var picture = sheet.NonceLock.Switches(i);
                maaa01d65482a4666889c5ebc1c86c4af(ref hasControls, ref hasOleControls, ref hasOleObjects, picture);
                if (hasOleControls && hasControls && hasOleObjects)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Flags only ever go from false to true, so the results of earlier shapes and children
        /// carry through the ref parameters.
        /// </summary>
        private static void maaa01d65482a4666889c5ebc1c86c4af(ref bool hasControls, ref bool hasOleControls, ref bool hasOleObjects, TShapeOptionsRecord shape)
        {
            if (shape == null)
            {
                return;
            }

            TObjRecordData shapeOptions = shape.ToRegex();
            if (shapeOptions == null)
            {
                return;
            }
            if (shapeOptions.of6dbfdf7e5f641c98426b87a702f2939 == 0)
            {
                var group = shape.d563a5293f58145e9bd3f9a41d0d93c5b.d563a5293f58145e9bd3f9a41d0d93c5b;
                for (int j = 1; j < group.CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; j++)
                {
                    var listCon = group.CommandCaches[j] as TContainerRecord;
                    if (listCon is PreludeScript)
                    {
                        listCon = listCon.CommandCaches[0] as TContainerRecord;
                    }

                    var child = listCon.GetListRoot<TShapeOptionsRecord>();

                    maaa01d65482a4666889c5ebc1c86c4af(ref hasControls, ref hasOleControls, ref hasOleObjects, child);

                    // Inside a group the early exit checks all three flags, so later children are
                    // still walked until every kind has been found.
                    if (hasOleControls && hasControls && hasOleObjects)
                    {
                        return;
                    }
                }
            }

            // Group children are checked before this test, so a group whose own GetMaxOf is zero
            // still reports what its children hold.
            if (shape.GetMaxOf() <= 0)
                return;

            if (shapeOptions.c97799bc5ebe0439fb0944c1600442139)
            {
                hasControls = true;
            }

            // A shape marked as an OLE object returns here, so it never also sets hasOleControls.
            if (shapeOptions.x7b70e25e7c0c47e7bc4113c2cbcc5a7e)
            {
                hasOleObjects = true;
                return;
            }

            if (shapeOptions.fc8be3cff96a145a590c017445e3888b2)
            {
                hasOleControls = true;
            }
        }

        /// <summary>
        /// Writes one OLE object or control and records it in writtenObjects; shapes with none of
        /// the three flags set are skipped.
        /// </summary>
        private void d3054ac78faf942558b4e2027b5d1d385(TShapeOptionsRecord shape, TSheet sheet, List<TypeRankPair> writtenObjects, bool oleObjects, ref int controlId)
        {
            HttpCompleted objectData = shape.Errmsg();
            if (!shape.n4093ad5255854ebc9f06279c90b0b849 && !shape.kac04383590814a03849e21cbe834e56e && !shape.h11db943a301d46049602e45d99d4da60)
            {
                return;
            }
            fWriter.LineDown1();
            fWriter.ReadValue(TExcelFileFormat.v2010, false);
            string bookmarkName = null;
            // The part name comes from the object data when there is some; otherwise a shape with
            // the h11db943a301d46049602e45d99d4da60 flag gets a new control part name, and else
            // the name stays null.
            if (objectData != null)
            {
                bookmarkName = objectData.SeqRange2.FnDo2;
            }
            else if (shape.h11db943a301d46049602e45d99d4da60)
            {
                // Pre-increment: with controlId 0 the first control gets part number 1, and the
                // caller's counter stays in step across the oleObjects and controls passes.
                controlId++;
                bookmarkName = GetCtrlPropPartName(controlId);
            }

            q03576bc2e04544a08388d0649deac022(shape, oleObjects, bookmarkName);
            b1a617720d958424f935a156d5a5c5bc4(shape, sheet, oleObjects);
            // The pair is added even when objectData is null, so later writers see every object
            // written here.
            writtenObjects.Add(new TypeRankPair(objectData, shape));
            fWriter.BothWays();
            // For OLE objects, a second copy of the element is written under ReadValue with v2007,
            // using q03576bc2e04544a08388d0649deac022 only and without the
            // b1a617720d958424f935a156d5a5c5bc4 output.
            if (shape.n4093ad5255854ebc9f06279c90b0b849 || shape.kac04383590814a03849e21cbe834e56e)
            {
                fWriter.BothWays();
                fWriter.ReadValue(TExcelFileFormat.v2007, false);
                q03576bc2e04544a08388d0649deac022(shape, oleObjects, bookmarkName);
                fWriter.BothWays();
            }
            fWriter.BothWays();
            fWriter.BothWays();
        }
    }
}
