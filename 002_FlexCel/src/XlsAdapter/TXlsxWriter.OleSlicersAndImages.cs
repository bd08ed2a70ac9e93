/*
 * Writes the worksheet XML for OLE objects and form controls: their properties, anchors and
 * picture references. It also writes table part references and the sheet extension list with extra
 * conditional formats, data validations, slicers and timelines, plus the workbook's image parts
 * and external link parts. Several helpers switch fWriter.Distribution to another prefix inside
 * try/finally, so the earlier prefix comes back even if writing throws. Slicer and timeline
 * reference writers and part writers each add one to their counter before building a path, so a
 * reference and its part get the same path only when both start from the same counter value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxWriter
    {
        /// <summary>
        /// Writes the opening of an oleObject or control element. OLE objects get progId, an
        /// optional dvAspect, link, oleUpdate and autoLoad; controls get only a name. Both then get
        /// shapeId and, when the condition below holds, an id that carries the relation id.
        /// </summary>
        private void q03576bc2e04544a08388d0649deac022(TShapeOptionsRecord shape, bool isOleObject, string relationId)
        {
            TObjRecordData objectData = shape.ToRegex();
            if (isOleObject)
            {
                fWriter.Test1747("oleObject");

                fWriter.LoadBindings("progId", objectData.HostHeader);

                // dvAspect is written only when this flag is set; otherwise the attribute is left
                // out.
                if (shape.jc0954cd59cf341e3ad0d33c1b16de88c)
                    fWriter.LoadBindings("dvAspect", "DVASPECT_ICON");

                fWriter.LoadBindings("link", objectData.UserIdProperty);
                fWriter.LoadBindings("oleUpdate", objectData.Chain);
                fWriter.RemoveByName("autoLoad", shape.r323180a7c5b34b0f87f3bb7b7e9c3453, false);
            }
            else
            {
                fWriter.Test1747("control");

                fWriter.LoadBindings("name", shape.r652fea2b3be94807ae4baba3a5836421);
            }

            fWriter.CreateForm("shapeId", shape.GetMaxOf());
            // Uses the non-short-circuit '|', so all operands are always evaluated; the "id"
            // attribute is written when one holds: a form control points at the ctrlProp part
            // WriteControls adds. The relation id is appended after a fixed two-character prefix, unchanged.
            if (objectData.SetBit() != null | objectData.fc8be3cff96a145a590c017445e3888b2 | (!isOleObject && shape.h11db943a301d46049602e45d99d4da60))
                fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, "\0\u0003" + relationId);
        }

        /// <summary>
        /// Writes the objectPr or controlPr element. It holds the flag attributes, macro, alt text,
        /// an optional linked cell and list fill range, an optional picture reference and the
        /// anchor, and the method closes the element itself. Without an object record it writes
        /// nothing at all.
        /// </summary>
        private void b1a617720d958424f935a156d5a5c5bc4(TShapeOptionsRecord shape, TSheet sheet, bool isOleObject)
        {
            TObjRecordData objectData = shape.ToRegex();

            if (objectData == null)
                return;

            if (isOleObject)
                fWriter.Test1747("objectPr");
            else
                fWriter.Test1747("controlPr");

            fWriter.RemoveByName("locked", objectData.z6b16e86f88a3438da5456ee7936af629, true);
            fWriter.RemoveByName("defaultSize", objectData.p28e02a9b3ee1459ca6316273e0054afc, true);
            fWriter.RemoveByName("print", objectData.fa325322f668e4ac591a4dd1d4abcf377, true);
            fWriter.RemoveByName("disabled", objectData.ud93f0be750194dcea826289061144a9a, false);
            fWriter.RemoveByName("autoFill", objectData.p5f3d42d47b5a45938070e8ad4870606f, true);
            fWriter.RemoveByName("autoLine", objectData.l60d0d001a00c457580b9e7787b0284ee, true);
            fWriter.RemoveByName("autoPict", objectData.qbbf44abc3e1c48608fc9eac8d17687b3, true);

            // The macro text and the two range strings are built through sheet.FindContact, so
            // they depend on the sheet passed in.
            fWriter.LoadBindings("macro", objectData.ChangeType(sheet.FindContact));
            fWriter.LoadBindings("altText", shape.v976d863f77ec4000ade56656b3a69408);

            // dde is written for OLE objects only; controls never get it.
            if (isOleObject)
                fWriter.RemoveByName("dde", shape.c35a7fe2bba85485cb99dc88acdaa1cdc, false);

            // linkedCell and listFillRange are written together, or neither is written.
            if (objectData.c97799bc5ebe0439fb0944c1600442139)
            {
                fWriter.LoadBindings("linkedCell", objectData.TestRemoveAt(sheet.FindContact));
                fWriter.LoadBindings("listFillRange", objectData.FreeCachedData(sheet.FindContact));
            }

            // The picture reference is written only when GetStringValue holds and the pib value is
            // zero or more; a negative pib skips it.
            if (shape.GetStringValue() && shape.GetValue2(TShapeOption.pib) >= 0)
            {
                // The name and path are built with the same VisitImport, Deactivate and RunRedo
                // steps that p5762fd063245472ea78954710d1257d7 uses when it stores image parts.
                string imageExtension = TDrawingMLWriter.VisitImport(shape.FromUInt32(TShapeOption.pib));

                string imageName = TDrawingMLWriter.Deactivate(imageExtension, shape.GetValue2(TShapeOption.pib));

                string plugin = TXlsxNamespaces.Group.ToString();

                string imagePath = TDrawingMLWriter.RunRedo(plugin, imageName, "");

                fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, imagePath);
                // GetSpanSafe is then called with the same path that went into the id attribute.
                fWriter.GetSpanSafe(imagePath, Person.UriRouter, fNamespaces.RedirectUri);
            }


            // If the anchor is null, no anchor element is written.
            TClientAnchor anchor = TDrawing.WithHeaders(shape, fXls).Inc();
            if (anchor != null)
                lc0a62532f3894e25bdda2e1b4e98fec1(sheet, anchor);

            fWriter.BothWays();
        }

        /// <summary>
        /// Writes the anchor element. Flags come from the anchor type, then from and to markers are
        /// written under the xdr prefix with pixel offsets.
        /// </summary>
        private void lc0a62532f3894e25bdda2e1b4e98fec1(TSheet sheet, TClientAnchor anchor)
        {
            fWriter.Test1747("anchor");
            // MoveAndResize writes both flags, MoveAndDontResize writes only moveWithCells, and
            // DontMoveAndDontResize or any other value writes neither.
            switch (anchor.AnchorType)
            {
                case TFlxAnchorType.MoveAndResize:
                    fWriter.ClassStart("moveWithCells", true);
                    fWriter.ClassStart("sizeWithCells", true);
                    break;
                case TFlxAnchorType.MoveAndDontResize:
                    fWriter.ClassStart("moveWithCells", true);
                    break;
                case TFlxAnchorType.DontMoveAndDontResize:
                    break;
            }

            fWriter.CreateProperty("xmlns", "xdr", null, fNamespaces.HeightTree);

            // The prefix is saved and restored in finally, so a throw while writing the markers
            // does not leave xdr in place for later output.
            string s = fWriter.Distribution;
            fWriter.Distribution = "xdr";
            try
            {
                // Pixel offsets depend on fXls height and width corrections, screen scaling and
                // the sheet's row and column sizes. Each marker takes row, column, then the dy and
                // dx offsets after conversion through TestQRTZNET152.
                IRowColSize sizes = new ExtensionBase(fXls.HeightCorrection, fXls.WidthCorrection, fXls.ScreenScaling, sheet); 
                DrawingWriter.TestMySql65("from", "", anchor.Row1, anchor.Col1, TDrawingCoordinate.TestQRTZNET152(anchor.Dy1Pix(sizes)),
                    TDrawingCoordinate.TestQRTZNET152(anchor.Dx1Pix(sizes)));

                DrawingWriter.TestMySql65("to", "", anchor.Row2, anchor.Col2,
                    TDrawingCoordinate.TestQRTZNET152(anchor.Dy2Pix(sizes)), TDrawingCoordinate.TestQRTZNET152(anchor.Dx2Pix(sizes)));
            }
            finally
            {
                fWriter.Distribution = s;
            }


            fWriter.BothWays();
        }

        /// <summary>
        /// Writes a webPublishItems element with no content.
        /// </summary>
        private void pebd4b3c90ca443668e545a7f301bfcda(TSheet sheet)
        {
            fWriter.Test1747("webPublishItems");
            fWriter.BothWays();
        }

        /// <summary>
        /// Writes one tablePart reference per table on the sheet, numbered from firstTableIndex +
        /// 1. For example, firstTableIndex 4 with two tables gives paths for indices 5 and 6. With
        /// no tables nothing is written, not even the outer element.
        /// </summary>
        private void j8704c3ab916b44098bf363778710b8da(TSheet sheet, int firstTableIndex)
        {
            if (sheet.InvalidRequest.v7f59a32aae4446cd9b1ba96dfa25bac2 == 0)
                return;

            fWriter.Test1747("tableParts");
            fWriter.WhatIWantToDo("count", sheet.InvalidRequest.v7f59a32aae4446cd9b1ba96dfa25bac2);

            for (int i = 0; i < sheet.InvalidRequest.v7f59a32aae4446cd9b1ba96dfa25bac2; i++)
            {
                // checked makes an overflowing index throw OverflowException instead of wrapping
                // to a negative number.
                string tablePath = j6af098d8e67f4f168d6bf98ce86f3e47(checked(firstTableIndex + i + 1));
                fWriter.Test1747("tablePart");
                fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, tablePath);
                fWriter.BothWays();
            }

            fWriter.BothWays();
        }

        /// <summary>
        /// Writes extLst only when at least one kind of extension content exists. The order is:
        /// conditional formats, data validations, entries from the first EncodeDecode call, x14
        /// slicers, x15 slicers, entries from the second EncodeDecode call, then timelines.
        /// TestCNoId with sheet.Fontsize runs whether or not extLst was written.
        /// </summary>
        private void dd5266c6f4b3d407a801e04e19be292d3(TSheet sheet, TXlsxPartCounters counters)
        {
            bool hasExtDataValidations = sheet.NoTitle.ConfigureJoin();
            bool hasExtConditionalFormats = sheet.ResetContent.EvalHsl();

            if ((sheet.le62f88aba6a74b27b3542ab3672bb40e != null && sheet.le62f88aba6a74b27b3542ab3672bb40e.ib98cb857b4a14d809816e9a8ad575ee7 > 0) || hasExtConditionalFormats || hasExtDataValidations || sheet.d6d10ea9b03604cda975ed62e5834922b.Count > 0 ||
                sheet.z83990a1715d1491fbdb1fea988b77e1c.Count > 0 || sheet.qb43d4b32581d4c049af3d75133686458.Count > 0)
            {
                fWriter.Test1747("extLst");
                if (hasExtConditionalFormats)
                    h33462733d8874027b76916c050ced271(sheet);

                if (hasExtDataValidations)
                    q8b0e51e15f924cebabe23d1cce689178(sheet);


                // EncodeDecode is called on the same collection before and after the slicer lists:
                // first with this uri as the second argument, later with it inside the array third
                // argument.
                fWriter.EncodeDecode(sheet.le62f88aba6a74b27b3542ab3672bb40e, "{05C60535-1F16-4FD2-B633-F4F36F0B64E0}", null);

                // The slicer counter is a local copy shared by ref across both lists, so the
                // second list continues the numbering. For example, counter 3 with two x14 slicers
                // gives 4 and 5, and one x15 slicer then gets 6. counters itself is not changed
                // here.
                int slicerIndex = counters.if5bc49418340401e94a2a54193bc9035;
                d5b4aa3a2aeff422cad17e81cce548790(sheet.d6d10ea9b03604cda975ed62e5834922b, ref slicerIndex, "{A8765BA9-456A-4dab-B4F3-ACF838C121DE}");
                d5b4aa3a2aeff422cad17e81cce548790(sheet.qb43d4b32581d4c049af3d75133686458, ref slicerIndex, "{3A4CF648-6AED-40f4-86FF-DC5316D8AED3}", true);

                fWriter.EncodeDecode(sheet.le62f88aba6a74b27b3542ab3672bb40e, null, new string[] { "{05C60535-1F16-4FD2-B633-F4F36F0B64E0}" });

                // Timelines are numbered from their own counter, separate from the slicer
                // numbering.
                bf75040881eb3421fb59d6ebda44df545(sheet, counters.ac3a66210b3904407a312991e7f9bdc65);

                fWriter.BothWays();
            }

            fWriter.TestCNoId(sheet.Fontsize);
        }


        /// <summary>
        /// Writes an ext element with the x14 namespace holding the extended data validations. The
        /// prefix is switched to x14 only for the WriteDataValidations call.
        /// </summary>
        private void q8b0e51e15f924cebabe23d1cce689178(TSheet sheet)
        {
            fWriter.FindNextTool("ext");
            fWriter.CreateProperty("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
            fWriter.LoadBindings("uri", "{CCE6A557-97BC-4b89-ADB6-D9C93CAAB3DF}");

            string s = fWriter.Distribution;
            try
            {
                fWriter.Distribution = "x14";

                WriteDataValidations(sheet, true);
            }
            finally
            {
                fWriter.Distribution = s;
            }

            fWriter.BothWays();
        }

        /// <summary>
        /// Writes an ext element with the x14 namespace holding extended conditional formats. They
        /// are wrapped in conditionalFormattings while the x14 prefix is active.
        /// </summary>
        private void h33462733d8874027b76916c050ced271(TSheet sheet)
        {
            fWriter.FindNextTool("ext");
            fWriter.CreateProperty("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
            fWriter.LoadBindings("uri", "{78C0D931-6437-407d-A8EE-F0AAD7539E65}");

            string s = fWriter.Distribution;
            try
            {
                fWriter.Distribution = "x14";

                fWriter.Test1747("conditionalFormattings");
                WriteConditionalFormats(sheet, sheet.ResetContent, true);

                fWriter.BothWays();

            }
            finally
            {
                fWriter.Distribution = s;
            }

            fWriter.BothWays();
        }

        /// <summary>
        /// Writes one ext element with a slicerList for a list of slicers. An empty list writes
        /// nothing and leaves slicerIndex unchanged.
        /// </summary>
        private void d5b4aa3a2aeff422cad17e81cce548790(List<string> slicers, ref int slicerIndex, string extUri, bool useX15 = false)
        {
            if (slicers.Count == 0)
                return;

            fWriter.FindNextTool("ext");

            // The ext element declares x15 or x14 depending on useX15, but the slicerList below
            // always goes through Bootstrap with the x14 prefix and namespace.
            if (useX15)
                fWriter.CreateProperty("xmlns", "x15", null, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
            else
                fWriter.CreateProperty("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");

            fWriter.LoadBindings("uri", extUri);



            string s = fWriter.Distribution;
            try
            {
                // For x14 the prefix switches before Bootstrap. For x15 it stays as it was for
                // Bootstrap and switches to x14 afterwards, so the slicer children use x14 either
                // way.
                if (!useX15)
                    fWriter.Distribution = "x14";

                fWriter.Bootstrap("slicerList", "x14", false, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");

                if (useX15)
                    fWriter.Distribution = "x14";


                for (int i = 0; i < slicers.Count; i++)
                    fed4e2e60ac7f4c17ba33eae626e66fc9(slicers, i, ref slicerIndex);


                fWriter.BothWays();
            }
            finally
            {
                fWriter.Distribution = s;
            }

            fWriter.BothWays();
        }

        /// <summary>
        /// Writes one slicer reference. The counter goes up before the path is built, so the first
        /// slicer after a counter of 0 points at slicer1.
        /// </summary>
        private void fed4e2e60ac7f4c17ba33eae626e66fc9(List<string> slicers, int position, ref int slicerIndex)
        {
            slicerIndex = checked(slicerIndex + 1);

            string slicerPath = b23b51d71e15d4e1c93313f888b07d045(slicerIndex);
            fWriter.Test1747("slicer");
            fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, slicerPath);
            fWriter.BothWays();
        }

        /// <summary>
        /// Writes one slicer part per string. Each gets the slicer content type, a relation from
        /// part.KnownTypeTable and the string as its content. Its pre-increment numbering matches
        /// fed4e2e60ac7f4c17ba33eae626e66fc9 when both start from the same value.
        /// </summary>
        private void l3ecc20250e2e4f27b2c78aadc04e5fdc(List<string> slicers, ComponentDTO part, ref int slicerIndex)
        {
            for (int i = 0; i < slicers.Count; i++)
            {
                slicerIndex = checked(slicerIndex + 1);
                string slicerPath = b23b51d71e15d4e1c93313f888b07d045(slicerIndex);

                fWriter.ExistsAsync(slicerPath, "application/vnd.ms-excel.slicer+xml");
                fWriter.Keypad2(part.KnownTypeTable, "http://schemas.microsoft.com/office/2007/relationships/slicer");
                fWriter.ParseString(slicers[i]);
            }
        }

        /// <summary>
        /// For example, index 7 gives /xl/slicers/slicer7.xml; the invariant culture keeps the
        /// number's formatting the same in every current culture.
        /// </summary>
        private static String b23b51d71e15d4e1c93313f888b07d045(int index)
        {
            return ("/xl/slicers/slicer" + index.ToString(CultureInfo.InvariantCulture) + ".xml");
        }

        /// <summary>
        /// Writes the timelineRefs ext under the x15 prefix, one reference per timeline numbered
        /// from firstTimelineIndex + 1. If the sheet has no timelines, nothing is written.
        /// </summary>
        private void bf75040881eb3421fb59d6ebda44df545(TSheet sheet, int firstTimelineIndex)
        {
            if (sheet.z83990a1715d1491fbdb1fea988b77e1c.Count == 0)
                return;

            fWriter.FindNextTool("ext");
            fWriter.CreateProperty("xmlns", "x15", null, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
            fWriter.LoadBindings("uri", "{7E03D99C-DC04-49d9-9315-930204A7B6E9}");

            string s = fWriter.Distribution;
            try
            {
                fWriter.Distribution = "x15";

                fWriter.Test1747("timelineRefs");
                for (int i = 0; i < sheet.z83990a1715d1491fbdb1fea988b77e1c.Count; i++)
                    j6510d9cbe5df4d8f96c1c6281cec47d8(checked(firstTimelineIndex + i + 1));

                fWriter.BothWays();
            }
            finally
            {
                fWriter.Distribution = s;
            }

            fWriter.BothWays();
        }


        private void j6510d9cbe5df4d8f96c1c6281cec47d8(int timelineIndex)
        {
            fWriter.Test1747("timelineRef");

            string timelinePath = oc5eae65e61bd4dea93045695d09fa94b(timelineIndex);
            fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, timelinePath);
            fWriter.BothWays();
        }

        /// <summary>
        /// Writes one timeline part per timeline, with the timeline content type and relation. The
        /// counter goes up before each path, matching the numbering used for the references.
        /// </summary>
        private void ga17b6c466e954023806ac6da14e953b9(TSheet sheet, ComponentDTO part, ref int timelineIndex)
        {
            for (int i = 0; i < sheet.z83990a1715d1491fbdb1fea988b77e1c.Count; i++)
            {
                timelineIndex = checked(timelineIndex + 1);

                string timelinePath = oc5eae65e61bd4dea93045695d09fa94b(timelineIndex);

                fWriter.ExistsAsync(timelinePath, "application/vnd.ms-excel.timeline+xml");
                fWriter.Keypad2(part.KnownTypeTable, "http://schemas.microsoft.com/office/2011/relationships/timeline");
                fWriter.ParseString(sheet.z83990a1715d1491fbdb1fea988b77e1c[i].z94c2e64f74ee4fd297c814c5f5ddbb28);
            }
        }

        /// <summary>
        /// For example, index 2 gives /xl/timelines/timeline2.xml.
        /// </summary>
        private static String oc5eae65e61bd4dea93045695d09fa94b(int index)
        {
            return ("/xl/timelines/timeline" + index.ToString(CultureInfo.InvariantCulture) + ".xml");
        }

        /// <summary>
        /// Writes the image parts of two picture stores into one numbering. The second store is
        /// offset by the entry count returned for the first store. If the first store is null, that
        /// count is 0 and the second store starts unshifted.
        /// </summary>
        private void IsAccessible()
        {
            int imageCount = z665688982f284705a1a8dec77ac6413d(0, Globals.e002edfd72e3d4789b6c204c8369496e9.o25e30188b1bf4bb58e6893d9d46e4f2d);
            z665688982f284705a1a8dec77ac6413d(imageCount, Globals.q6ba975caa1df478ca17e46c9b618f2ac.o25e30188b1bf4bb58e6893d9d46e4f2d);
        }

        /// <summary>
        /// Returns the full entry count, skipped entries included, so the next offset moves past
        /// the whole store. For example, a first store with 3 entries shifts a second-store entry
        /// with ProjectionRole 1 to index 4.
        /// </summary>
        private int z665688982f284705a1a8dec77ac6413d(int offset, TPictureStoreRecord images)
        {
            if (images == null)
                return 0;

            for (int i = 0; i < images.rbe082e2e74f8485a939a1a3749d33754; i = checked(i + 1))
            {
                TBseRecord image = (TBseRecord)images.CommandCaches[i];
                // Entries whose value here is zero or less get no image part.
                if (image.b5e55844437ed41309da149ab7d8dcba1 <= 0L)
                    continue;
                p5762fd063245472ea78954710d1257d7(checked(offset + image.ProjectionRole), image);
            }

            return images.rbe082e2e74f8485a939a1a3749d33754;
        }

        /// <summary>
        /// Writes one image part. RemoveHandlers is called first with a null stream to decide
        /// whether the picture must be stored as PNG. That choice picks the extension, and then
        /// either RemoveHandlers again with the part stream or MatchEvaluator writes the bytes.
        /// </summary>
        private void p5762fd063245472ea78954710d1257d7(int imageIndex, TBseRecord image)
        {
            string extension = "";
            bool convertToPng = false;
            TXlsImgType imageType = TXlsImgType.Unknown;
            if (fXls.RemoveHandlers(ref imageType, null, image.ForKeywordRole))
            {
                convertToPng = true;
                extension = TDrawingMLWriter.VisitImport(TXlsImgType.Png);
            }
            else
            {
                extension = TDrawingMLWriter.VisitImport(image.AssertNotNull());
            }

            string imageName = TDrawingMLWriter.Deactivate(extension, imageIndex);

            string plugin = TXlsxNamespaces.Group.ToString();

            string imagePath = TDrawingMLWriter.RunRedo(plugin, imageName, "");

            System.IO.Stream imageStream = fWriter.ReadByName(imagePath, extension);
            // imageType is reset so the value set by the first RemoveHandlers call does not carry
            // into the writing call.
            imageType = TXlsImgType.Unknown;
            if (convertToPng)
                fXls.RemoveHandlers(ref imageType, imageStream, image.ForKeywordRole);
            else
                image.MatchEvaluator(imageStream, out imageType);
        }

        private void CreateGeometry()
        {
            DrawingWriter.SkipAssembly(this);
        }

        private void TestRawValues()
        {
            DrawingWriter.AddWhitespace();
        }

        /// <summary>
        /// Visits the external references in list order and passes each one's position, which later
        /// sets its part number.
        /// </summary>
        private void GetViewEngine()
        {
            for (int i = 0; i < Globals.ExternalReferences.b146693ab6d9644aaa12687b0eec000e9.h3afd4e0c73584368a0ef42f3ce351f21; i = checked(i + 1))
            {
                q154f8b3b92e349988ccd584cc05ba3c8(i, Globals.ExternalReferences.b146693ab6d9644aaa12687b0eec000e9[i]);
            }
        }

        /// <summary>
        /// Writes an external link part only when t7e9e3084d2cb4915b64a53cb6ff06130 holds. The
        /// number is the list position plus one, so skipped references leave gaps: position 2
        /// always maps to externalLink3.
        /// </summary>
        private void q154f8b3b92e349988ccd584cc05ba3c8(int index, TSupBookRecord link)
        {
            if (!t7e9e3084d2cb4915b64a53cb6ff06130(link))
                return;

            string linkPath = TOpenXmlWriter.TestOfTypeC("/xl/externalLinks/externalLink", checked(index + 1));

            fWriter.ExistsAsync(linkPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml");
            fWriter.Keypad2(TXlsxNamespaces.Group.ToString(), fNamespaces.Internal);
            fWriter.UnboundType("externalLink", false);

            ua2f2e94a05c64945a2772fe7848f2aec(link);

            // TestCNoId and GetLocals run after the link body, in that order.
            fWriter.TestCNoId(link.y51f8eed89b8841e198020ae55dc93129);
            fWriter.GetLocals();
        }

        private static bool t7e9e3084d2cb4915b64a53cb6ff06130(TSupBookRecord link)
        {
            return link.DeleteObject();
        }

        /// <summary>
        /// A non-null target string sends the link through WriteLink; otherwise WriteExternalBook
        /// writes it.
        /// </summary>
        private void ua2f2e94a05c64945a2772fe7848f2aec(TSupBookRecord link)
        {
            string linkTarget = link.a03c19fd662fc483eb6e30e0ea7ae9c8f;
            if (linkTarget != null)
            {
                WriteLink(linkTarget, link);
                return;
            }
            WriteExternalBook(link);
        }
    }
}
