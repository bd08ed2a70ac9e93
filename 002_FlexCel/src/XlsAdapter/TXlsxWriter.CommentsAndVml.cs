using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;
#if !(CLR1 || CLR11 || FW20)
using System.Linq;
#endif

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxWriter
    {
        #region Private Methods
        private void p79ac3fc6d0344e4fb481e88cfb77aaaf()
        {
            fWriter.Test1747("TitlesOfParts");
            fWriter.CachedValues("vector", "vt", false);
            fWriter.LoadBindings("baseType", "lpstr");

            fWriter.WhatIWantToDo("size", fXls.SheetCountVisible);
            for (int br = 1; br <= fXls.SheetCount; br++)
            {
                if (fXls.GetSheetVisible(br) == TXlsSheetVisible.Visible)
                {
                    fWriter.CachedValues("lpstr", "vt", false);
                    fWriter.MapIdMember(fXls.GetSheetName(br), false);
                    fWriter.BothWays();
                }
            }

            fWriter.BothWays();
            fWriter.BothWays();
        }

        private string fb8d4e327e8f446518106c5b8669d4ef3()
        {
            int nFlags = 0;
            if (fXls.Protection.HasWorkbookPassword)
                nFlags |= 1;
            if (fXls.Protection.RecommendReadOnly)
                nFlags |= 2;
            if (fXls.Protection.HasSharedWorkbookPassword)
                nFlags |= 8;
            return nFlags.ToString();
        }

        private void u233ec159b2314120b7fbbebf312a4a2b(TSheet sheetData, int commentIndex, ComponentDTO relationships, CommentAuthorList authors)
        {
            string sPart = "/xl/comments" + commentIndex.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".xml";
            fWriter.ExistsAsync(sPart, "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml");

            fWriter.Keypad2(relationships.KnownTypeTable, fNamespaces.StartElement);
            fWriter.UnboundType("comments", false);

            a79198c8164ee4752bb7184b4ab29b403(sheetData, authors);

            fWriter.GetLocals();
        }

        private void a79198c8164ee4752bb7184b4ab29b403(TSheet sheetData, CommentAuthorList authors)
        {
            b77cf680d78934b60a97537993d0da0fc(authors);
            wb5b40716d7d64d1e8e841249fdd42e3e(sheetData, authors);
            t7fd538abeb994155b84f715109d977d2(sheetData.PARAMS);
        }

        private void b77cf680d78934b60a97537993d0da0fc(CommentAuthorList authors)
        {
            fWriter.FindNextTool("authors", false);

            p441eb4190476459b95b8ea1f679e79f5(authors);

            fWriter.BothWays();
        }

        private void p441eb4190476459b95b8ea1f679e79f5(CommentAuthorList authors)
        {
            foreach (string sAuthor in authors.TestBsonInt64())
            {
                fWriter.RemoveFor("author", sAuthor);
            }
        }

        private void wb5b40716d7d64d1e8e841249fdd42e3e(TSheet sheetData, CommentAuthorList authors)
        {
            fWriter.FindNextTool("commentList", false);

            for (int i = 0; i < sheetData.PARAMS.oc35139c6e941408bae3911419038ee0c; i++)
            {
                HttpSend rowComments = sheetData.PARAMS.RepeatSimple(i);
                for (int j = 0; j < rowComments.Count; j++)
                {
                    TCellEntry FcCom = rowComments[j];
                    rfa1e998c24f944648dbdadd9619422e8(authors, i, FcCom);
                }
            }

            fWriter.BothWays();
        }

        private void rfa1e998c24f944648dbdadd9619422e8(CommentAuthorList authors, int row, TCellEntry comment)
        {
            PopOperation note = comment.AsPopOperation;

            fWriter.Test1747("comment");

            fWriter.CheckBadFlags("ref", new TCellAddress(checked(row + 1), checked(comment.DstCol + 1)));
            fWriter.WhatIWantToDo("authorId", authors.WidenFrom(note.ComputeSHA256()));

            if (fNamespaces.ReferenceRef)
            {
                fWriter.WhatIWantToDo("shapeId", checked((int)note.AssertUnmap().GetMaxOf()));
            }

            g791fa928edb04a8e8cc9bda4d367c36b(note);
            f0534be8ef8394e9cbac54dc4135ed409(note);

            fWriter.BothWays();
        }

        private void g791fa928edb04a8e8cc9bda4d367c36b(PopOperation note)
        {
            fWriter.FindNextTool("text", false);

            fWriter.DefineParam(note.KillNode(), fXls, fConvertIndexedColorsToRgb);

            fWriter.BothWays();
        }

        private void f0534be8ef8394e9cbac54dc4135ed409(PopOperation note)
        {
            fWriter.Test1747("commentPr");

            fWriter.BothWays();
        }

        private void t7fd538abeb994155b84f715109d977d2(TimedLock notes)
        {
            fWriter.TestCNoId(notes.SETTING);
        }

        private void eb32ae3b08772461186a97fc218e812ce(bool isHeaderFooter, TSheet sheetData, ref int vmlIndex, ComponentDTO relationships)
        {
            string sPart = r4db61cfd32b3456a969b692f43d72ec5(vmlIndex);
            vmlIndex++;

            fWriter.ExistsAsync(sPart, "application/vnd.openxmlformats-officedocument.vmlDrawing");

            fWriter.Keypad2(relationships.KnownTypeTable, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing");

            fWriter.AsDirectInsert("xml", null, null);
            fWriter.CreateProperty("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
            fWriter.CreateProperty("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
            fWriter.CreateProperty("xmlns", "x", null, "urn:schemas-microsoft-com:office:excel");

            fWriter.CachedValues("shapelayout", "o", false);
            fWriter.CreateProperty("v", "ext", null, "edit");
            fWriter.CachedValues("idmap", "o", false);
            fWriter.CreateProperty("v", "ext", "urn:schemas-microsoft-com:vml", "edit");

            TDrawing shapes = isHeaderFooter ? sheetData.EventUpdated : sheetData.NonceLock;
            fWriter.LoadBindings("data", o254cf60e98414591a2d07f207d0599f4(shapes));

            fWriter.BothWays();

            fWriter.BothWays();

            if (isHeaderFooter)
            {
                ta3ed278f0f7d4d938513562959458ec2(sheetData);
            }
            else
            {
                xd1765f90572a43618bce8d395d484d11(sheetData);
            }
            fWriter.GetLocals();
        }

        private static string r4db61cfd32b3456a969b692f43d72ec5(int vmlIndex)
        {
            return "/xl/drawings/vmlDrawing" + vmlIndex.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".vml";
        }

        private string o254cf60e98414591a2d07f207d0599f4(TDrawing shapes)
        {
            int[] anObjects2 = shapes.WhenStarted();
            if (anObjects2.Length == 1) return anObjects2[0].ToString(CultureInfo.InvariantCulture);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < anObjects2.Length; i++)
            {
                if (i != 0) sb.Append(',');
                sb.Append(anObjects2[i].ToString(CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        private void xd1765f90572a43618bce8d395d484d11(TSheet sheetData)
        {
            string sSubDist = fWriter.Distribution;
            fWriter.Distribution = "v";
            try
            {
                k59ac01071c8d4fccbac357abae777979(sheetData);
                s66b368661f08444898a0306a120783df(sheetData);
            }
            finally
            {
                fWriter.Distribution = sSubDist;
            }
        }

        private void ta3ed278f0f7d4d938513562959458ec2(TSheet sheetData)
        {
            string sSubDist = fWriter.Distribution;
            fWriter.Distribution = "v";
            try
            {
                dbd27cd948d8340a9aa33e3d0ccda2fab(sheetData);
                ubaf8e8ae472d4956b1cebbdd4555e157(sheetData);
            }
            finally
            {
                fWriter.Distribution = sSubDist;
            }
        }

        private void k59ac01071c8d4fccbac357abae777979(TSheet sheetData)
        {
            for (int i = 0; i < sheetData.PARAMS.oc35139c6e941408bae3911419038ee0c; i++)
            {
                HttpSend rowComments = sheetData.PARAMS.RepeatSimple(i);
                for (int j = 0; j < rowComments.Count; j++)
                {
                    TCellEntry FcCom = rowComments[j];
                    d5f6fe1aa13d745c68f92f52931885c57(i, FcCom, sheetData);
                }
            }
        }

        private void d5f6fe1aa13d745c68f92f52931885c57(int nRow, TCellEntry comment, TSheet sheetData)
        {
            PopOperation note = comment.AsPopOperation;
            TShapeOptionsRecord GcSt = note.AssertUnmap();

            if (GcSt == null) return;
            TShapeOptionList shapeOptionList = GcSt.TestQuartz640();

            sd4f6b6198ece4b5bb6b658f357b266d9(nRow, comment.DstCol, TObjectType.Comment, sheetData, GcSt, note.EnumTypeRefs(nRow, comment.DstCol, sheetData), note.CreateLabel(), note.GetDimensions(), shapeOptionList, true);
        }

        private void s66b368661f08444898a0306a120783df(TSheet sheetData)
        {
            for (int i = 0; i < sheetData.NonceLock.z1a3203751b0e4209ab5c2426a3502de9; i++)
            {
                TClientData obj = sheetData.NonceLock.TagSelector(i);
                if (obj != null)
                    g5c4d93fd692546c6921fde3d65397734(sheetData, obj);
            }
        }

        private void g5c4d93fd692546c6921fde3d65397734(TSheet sheetData, TClientData obj)
        {
            TObjRecordData objData = obj.Thisadjust as TObjRecordData;
            if (objData == null) return;

            if (objData.of6dbfdf7e5f641c98426b87a702f2939 == 0)
            {
                TContainerRecord group = obj.d563a5293f58145e9bd3f9a41d0d93c5b.d563a5293f58145e9bd3f9a41d0d93c5b;
                for (int i = 1; i < group.CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
                {
                    TContainerRecord child = group.CommandCaches[i] as TContainerRecord;
                    if (child is PreludeScript) child = child.CommandCaches[0] as TContainerRecord;
                    TClientData childObj = child.GetListRoot<TClientData>();
                    g5c4d93fd692546c6921fde3d65397734(sheetData, childObj);
                }
            }

            if (!sheetData.NonceLock.UnsafeError(objData)) return;
            TShapeOptionsRecord shape = obj.d563a5293f58145e9bd3f9a41d0d93c5b.GetListRoot<TShapeOptionsRecord>();
            FlexCel.Core.TClientAnchor anchor;
            if (shape == null)
            {
                ProxyBehavior anchorRecord = obj.d563a5293f58145e9bd3f9a41d0d93c5b.GetListRoot<ProxyBehavior>();
                if (anchorRecord == null)
                    anchor = new FlexCel.Core.TClientAnchor();
                else
                    anchor = anchorRecord.WriteBlob();
            }
            else
                anchor = TDrawing.WithHeaders(shape, fXls);

            TShapeOptionList shapeOptionList = (shape == null) ? new TShapeOptionList() : shape.TestQuartz640();

            sd4f6b6198ece4b5bb6b658f357b266d9(-1, -1, objData.of6dbfdf7e5f641c98426b87a702f2939, sheetData, shape, anchor, obj, obj.d563a5293f58145e9bd3f9a41d0d93c5b.GetListRoot<TClientTextBox>(), shapeOptionList, true);
        }

        private void dbd27cd948d8340a9aa33e3d0ccda2fab(TSheet sheetData)
        {
            fWriter.FindNextTool("shapetype", false);

            fWriter.LoadBindings("id", "\0t75");
            fWriter.LoadBindings("coordsize", "21600,21600");
            fWriter.CreateProperty("o", "spt", null, "75");
            fWriter.CreateProperty("o", "preferrelative", null, "t");
            fWriter.LoadBindings("path", "m@4@5l@4@11@9@11@9@5xe");
            fWriter.LoadBindings("filled", "f");
            fWriter.LoadBindings("stroked", "f");

            fWriter.FindNextTool("stroke", false);
            fWriter.LoadBindings("joinstyle", "miter");
            fWriter.BothWays();

            fWriter.FindNextTool("formulas", false);

            hdedceec7b8c747beb2a4f86d49018907("if lineDrawn pixelLineWidth 0");
            hdedceec7b8c747beb2a4f86d49018907("sum @0 1 0");
            hdedceec7b8c747beb2a4f86d49018907("sum 0 0 @1");
            hdedceec7b8c747beb2a4f86d49018907("prod @2 1 2");
            hdedceec7b8c747beb2a4f86d49018907("prod @3 21600 pixelWidth");
            hdedceec7b8c747beb2a4f86d49018907("prod @3 21600 pixelHeight");
            hdedceec7b8c747beb2a4f86d49018907("sum @0 0 1");
            hdedceec7b8c747beb2a4f86d49018907("prod @6 1 2");
            hdedceec7b8c747beb2a4f86d49018907("prod @7 21600 pixelWidth");
            hdedceec7b8c747beb2a4f86d49018907("sum @8 21600 0");
            hdedceec7b8c747beb2a4f86d49018907("prod @7 21600 pixelHeight");
            hdedceec7b8c747beb2a4f86d49018907("sum @10 21600 0");
            fWriter.BothWays();

            fWriter.FindNextTool("path", false);
            fWriter.CreateProperty("o", "extrusionok", null, "f");

            fWriter.LoadBindings("gradientshapeok", "t");
            fWriter.CreateProperty("o", "connecttype", null, "rect");
            fWriter.BothWays();

            fWriter.CachedValues("lock", "o", false);
            fWriter.CreateProperty("v", "ext", null, "edit");
            fWriter.LoadBindings("aspectratio", "t");
            fWriter.BothWays();

            fWriter.BothWays();
        }

        private void hdedceec7b8c747beb2a4f86d49018907(string equation)
        {
            fWriter.FindNextTool("f", false);
            fWriter.LoadBindings("eqn", equation);
            fWriter.BothWays();
        }

        private void ubaf8e8ae472d4956b1cebbdd4555e157(TSheet sheetData)
        {
            for (int i = 0; i < sheetData.EventUpdated.j8fda0775edc94a2f8ba1fedaaec908b8; i++)
            {
                TShapeOptionsRecord shape = sheetData.EventUpdated.WithGeolocator(i);
                if (shape == null) continue;

                TXlsImgType ei = shape.FromUInt32(TShapeOption.pib);
                int blipIndex = shape.GetValue2(TShapeOption.pib);

                if (fWorkbook.Globals.e002edfd72e3d4789b6c204c8369496e9.o25e30188b1bf4bb58e6893d9d46e4f2d != null)
                    blipIndex = checked(blipIndex + fWorkbook.Globals.e002edfd72e3d4789b6c204c8369496e9.o25e30188b1bf4bb58e6893d9d46e4f2d.rbe082e2e74f8485a939a1a3749d33754);

                string sImgExt = TDrawingMLWriter.VisitImport(ei);
                DrawingWriter.IsHostInList(fWriter, sImgExt, blipIndex, null, false);

                x835207ab75864bddafcec7d92499ea11(shape, i, blipIndex, sImgExt);
            }
        }

        private void x835207ab75864bddafcec7d92499ea11(TShapeOptionsRecord shape, int index, int blipIndex, string imgExt)
        {
            fWriter.Test1747("shape");

            fWriter.LoadBindings("id", shape.r652fea2b3be94807ae4baba3a5836421);
            fWriter.CreateProperty("o", "spid", null, "\0s" + shape.GetMaxOf().ToString(System.Globalization.CultureInfo.InvariantCulture));
            fWriter.LoadBindings("type", "#\0t75");

            FlexCel.Core.THeaderOrFooterAnchor anchor = shape.CheckComImport();
            fWriter.LoadBindings("style", "position:absolute;margin-left:0;margin-top:0;width:" + Convert.ToString(anchor.Width * 72d / 96d, System.Globalization.CultureInfo.InvariantCulture) + "pt;height:" + Convert.ToString(anchor.Height * 72d / 96d, System.Globalization.CultureInfo.InvariantCulture) + "pt;z-index:" + Convert.ToString(checked(index + 1), System.Globalization.CultureInfo.InvariantCulture));

            if (!shape.q8d43551dc244495eac7fa7651238b805) fWriter.CreateProperty("o", "preferrelative", null, "f");

            z02b7b2732c934354a1d33492fc4ec958(shape, blipIndex, imgExt);

            fWriter.CachedValues("lock", "o", false);
            fWriter.CreateProperty("v", "ext", null, "edit");
            fWriter.LoadBindings("rotation", "t");
            if (!shape.x732ad0b19d6f426bab4a93c12125d3b2) fWriter.LoadBindings("aspectratio", "f");

            fWriter.BothWays();

            fWriter.BothWays();
        }

        private void z02b7b2732c934354a1d33492fc4ec958(TShapeOptionsRecord shape, int blipIndex, string imgExt)
        {
            fWriter.Test1747("imagedata");

            df1ca3bafb48946f392c04c1fde88d1cd(shape, blipIndex, imgExt);

            fWriter.BothWays();
        }

        private void df1ca3bafb48946f392c04c1fde88d1cd(TShapeOptionsRecord shape, int blipIndex, string imgExt)
        {
            if (blipIndex <= 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
            string sTrg = TDrawingMLWriter.LoadDefault(fWriter, imgExt, blipIndex);

            fWriter.CreateProperty("o", "relid", null, fWriter.TransformBlock(fWriter.q53a53fe1faab494c9548fd41dde614f5, sTrg, false));
            fWriter.CreateProperty("o", "title", null, shape.s8eb91b240b594de79cabad80ad4b770b);

            TCropArea cropArea = shape.mc183d7f5c59f4a6f814a01526a882abd;
            n547a47cdefc3448e9c2a719f29fbe120("croptop", cropArea.CropFromTop, 0);
            n547a47cdefc3448e9c2a719f29fbe120("cropbottom", cropArea.CropFromBottom, 0);
            n547a47cdefc3448e9c2a719f29fbe120("cropleft", cropArea.CropFromLeft, 0);
            n547a47cdefc3448e9c2a719f29fbe120("cropright", cropArea.CropFromRight, 0);
            n547a47cdefc3448e9c2a719f29fbe120("blacklevel", shape.c8311f4f4c579416292a183f8b46e0e8d, 0);
            n547a47cdefc3448e9c2a719f29fbe120("gain", shape.x65e3b932a0124625914a6301aa53633b, 65536);
            n547a47cdefc3448e9c2a719f29fbe120("gamma", shape.x96c32a3be3e245b68d2ecb5b002006d8, 0);

            if (shape.m9648686f562f4c5fbd0714839d00749c != -1)
            {
                string sColor = FlexCel.Core.THtmlColors.GetColor(TUIColor.ToMont((int)shape.m9648686f562f4c5fbd0714839d00749c));
                fWriter.LoadBindings("chromakey", sColor);
            }
            if (shape.ba3fd28e99a2b4a8896ac61d23453e294) fWriter.LoadBindings("grayscale", "t");
            if (shape.ad3a90ccc44e94aac87357061c0ad5ae1) fWriter.LoadBindings("bilevel", "t");
        }

        private void n547a47cdefc3448e9c2a719f29fbe120(string name, int value, int defaultValue)
        {
            if (value == defaultValue) return;

            fWriter.LoadBindings(name, value.ToString(CultureInfo.InvariantCulture) + "f");
        }
        #endregion
    }
}
