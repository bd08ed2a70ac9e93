/*
 * Fills in and builds the records of a sheet's drawing. It writes text and text properties into a
 * shape's container, forwards option changes to the options record chosen by an index and a name,
 * removes objects, runs per-item calls over the CompileTasks list, and builds new containers from
 * scratch or as a copy of another drawing. WrapResult nests a shape record, the options, one
 * placement record and optional client data inside a shape container, then adds that container to
 * a parent. ReadInternal and PostProcess call Substitute9 when StackBefore or CompileTasks is
 * null, so the base containers exist before a new container is made. All of these share RefType's
 * collections, which ClearLists resets.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using FlexCel.Core;
using T2 = FlexCel.XlsAdapter.TableConstants;

namespace FlexCel.XlsAdapter
{
    internal partial class TDrawing
    {
        /// <summary>
        /// Returns ret unchanged unless cap has runs, its run count differs from captionRuns, and
        /// its first run starts at character 0; only then is the result rebuilt from cap with
        /// capAlign. For example, a cap with 3 runs, captionRuns 2 and a first run at 0 is rebuilt,
        /// while the same cap with captionRuns 3 keeps ret.
        /// </summary>
        private TDrawingRichString Parenthesized(ExcelFile xls, TDrawingRichString ret, TRichString cap, int captionRuns, TDrawingAlignment capAlign)
        {
            if (cap == null || ret == null) return ret;
            if (cap.RTFRunCount == captionRuns || cap.RTFRunCount == 0) return ret;
            if (cap.RTFRun(0).FirstChar != 0) return ret;

            return TDrawingRichString.FromRichString(cap, xls, capAlign);
        }

        /// <summary>
        /// Scans the container's children in order and stops at the first TClientTextBox holding
        /// TTextObjectData. Only TClientData children placed before that box can change text,
        /// because the method returns at the box. If no such box exists, a new one is appended to a
        /// shape container.
        /// </summary>
        internal void GetPrecision(TContainerRecord stack, ref TRichString text, IFlexCelFontList fonts, TObjectTextProperties textProps, bool anchorsAreIndependent)
        {
            if (stack == null) return;
                        
            for (int i = 0; i < stack.CompilerMagic.DumpHandlers; i++)
            {
                // text is passed by ref, so a run added here for a control's caption reaches the
                // caller too.
                text = AddEnumMembers(text, fonts, stack.CompilerMagic[i] as TClientData);

                TShapeOptionsRecord go = stack.CompilerMagic[i] as TShapeOptionsRecord;
                if (go != null)
                {
                    // This runs for each options record met before the scan returns, so one after
                    // the text box is not reached.
                    go.CsvLayoutTest(null);
                }

                TClientTextBox nm = stack.CompilerMagic[i] as TClientTextBox;
                if (nm != null)
                {
                    TTextObjectData ins = nm.Thisadjust as TTextObjectData;
                    if (ins != null)
                    {
                        // With null text the existing box is not written. Instead, the root
                        // options get ShouldBeSelect for lTxid and gtextFStrikethrough, the box's
                        // index goes to SetIsEnabled, and text properties are ignored.
                        if (text == null)
                        {
                            TShapeOptionsRecord go2 = stack.GetListRoot<TShapeOptionsRecord>();
                            if (go2 != null)
                                go2.ShouldBeSelect(TShapeOption.lTxid, TShapeOption.gtextFStrikethrough);

                            stack.CompilerMagic.SetIsEnabled(i);

                            return;
                        }

                        // The text goes into the existing data object, then the properties are
                        // copied onto the same box.
                        ins.IsBaseOf(text, fonts);
                        ToUInt32(textProps, nm, anchorsAreIndependent);
                        return;
                    }
                }
            }

            // With no existing text record, one is created only when there is text or text
            // properties to store, and only when the container is an TShapeContainer.
            if (text == null && textProps == null) return;

            // Other container types get no text record even when text is given.
            TShapeContainer ifBranch = stack as TShapeContainer;
            if (ifBranch == null) return;

            // The new box gets a fresh text object filled before CountRead. Properties are applied
            // before the box is appended to the container's children.
            TClientTextBox result = new TClientTextBox(DataReader.Globals, RefType, ifBranch);

            TTextObjectData textModel = new TTextObjectData();
            textModel.IsBaseOf(text, fonts);
            result.CountRead(textModel, true);

            ToUInt32(textProps, result, anchorsAreIndependent);
            ifBranch.CompilerMagic.UnDeleteFolder(result);
        }

        /// <summary>
        /// For option buttons, check boxes and group boxes only, makes sure the text has a run
        /// starting at character 0. Otherwise the original text object comes back as is.
        /// </summary>
        private static TRichString AddEnumMembers(TRichString text, IFlexCelFontList fonts, TClientData udtText)
        {
            if (text != null && udtText != null)
            {
                TObjRecordData ddv = udtText.Thisadjust as TObjRecordData;

                if (ddv != null && (
                    ddv.Object == TObjectType.OptionButton ||
                    ddv.Object == TObjectType.CheckBox ||
                    ddv.Object == TObjectType.GroupBox))
                {

                    // The runs are copied into a new list, so the insertion below does not change
                    // the list text returned.
                    List<TRTFRun> runs = new List<TRTFRun>(text.ExistsById());

                    // For example, "Yes" with one run starting at character 2 gets a new run at 0
                    // in front, giving two runs. Empty run lists also get the one run.
                    if (runs.Count == 0 || runs[0].FirstChar != 0)
                    {
                        TRTFRun newRun = new TRTFRun();
                        newRun.FirstChar = 0;
                        TFlxFont font = new TFlxFont();
                        font.Name = "Tahoma";
                        font.Size20 = 160;

                        // AddFont yields the index stored in the run, so the font is registered in
                        // fonts before the new rich string uses it.
                        newRun.FontIndex = fonts.AddFont(font);
                        runs.Insert(0, newRun);

                        text = new TRichString(text.Value, runs, fonts);
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Copies the lock flag, both alignments and the rotation from textProps. A null textProps
        /// leaves the box as it was.
        /// </summary>
        private static void ToUInt32(TObjectTextProperties textProps, TClientTextBox result, bool anchorsAreIndependent)
        {
            if (textProps != null)
            {            
					result.LockedText = textProps.LockText;
                    result.HAlignment = textProps.HAlignment;
                    result.VAlignment = textProps.VAlignment;
                    result.TextRotation = textProps.TextRotation;
					}
				}

        /// <summary>
        /// When PerformLeft returns no options record for the index and name, the call does nothing
        /// and reports nothing.
        /// </summary>
        internal void ToClrType(int negativeBit, string selected, TShapeOption kHs, long v)
        {
            TShapeOptionsRecord control = PerformLeft(negativeBit, selected);
            if (control != null) control.NoCycle(kHs, v);
        }

        /// <summary>
        /// Builds a mask with bit deleteReportAfter in the low half and bit 16+deleteReportAfter in
        /// the high half. With deleteReportAfter in 0..15 the two bits stay in separate halves. For
        /// deleteReportAfter 3, true sends 0x00080008 once. False first sends the complement of
        /// 0x00000008, that is 0xFFFFFFF7 with the flags (true, false), then 0x00080000 with
        /// (false, true).
        /// </summary>
        internal void SetElement(int index, string raw, TShapeOption seta, int deleteReportAfter, bool value)
        {
            TShapeOptionsRecord control = PerformLeft(index, raw);
            if (control != null)
            {
                uint mask = 0;
                mask |= (uint)(1 << deleteReportAfter);

                if (value)
                {
                    mask |= (uint)(1 << (16 + deleteReportAfter));
                    control.WaitForTimer(seta, mask, false, true);
                }
                else
                {
                    mask = ~mask;
                    control.WaitForTimer(seta, mask, true, false);

                    mask = (uint)(1 << (16 + deleteReportAfter));//For reset just the property.
                    control.WaitForTimer(seta, mask, false, true);
                }
            }
		}

        /// <summary>
        /// Same lookup as ToClrType; a missing options record makes this a no-op.
        /// </summary>
        internal void Unprotect(int idx, string name, TShapeOption spt, string value)
        {
            TShapeOptionsRecord control = PerformLeft(idx, name);
            if (control != null) control.GetDecimal(spt, value);
        }

        /// <summary>
        /// Same lookup; the hyperlink object is handed on to DispatchAction as given.
        /// </summary>
        internal void IntersectWith(int index, string byObjectID, TShapeOption option, TDrawingHyperlink hl)
        {
            TShapeOptionsRecord control = PerformLeft(index, byObjectID);
            if (control != null) control.DispatchAction(option, hl);
        }

        /// <summary>
        /// A null Payment means no drawing has been built or read, so nothing runs. Otherwise each
        /// CompileTasks entry whose EnumDiffNumber is false gets EvaluateList, from the last entry
        /// to the first.
        /// </summary>
        internal void GetStreamAsync(TSheet plr)
        {
            if (RefType.Payment == null) return;

            for (int i = RefType.CompileTasks.Count - 1; i >= 0; i--)
            {
                MvxFullBinding he = RefType.CompileTasks[i];
                if (!he.EnumDiffNumber())
                {
                    he.EvaluateList(plr);
                }
            }
        }

        /// <summary>
        /// Same walk and filter as GetStreamAsync, calling ArrayConstant instead.
        /// </summary>
        internal void AddAllTypesOf(TSheet xpt)
        {
            if (RefType.Payment == null) return;

            for (int i = RefType.CompileTasks.Count - 1; i >= 0; i--)
            {
                MvxFullBinding he = RefType.CompileTasks[i];
                if (!he.EnumDiffNumber())
                {
                    he.ArrayConstant(xpt);
                }
            }
        }

        /// <summary>
        /// Unlike the two methods above, a missing Payment is an error here, not a silent return.
        /// An object that is not found, or has no child list, gives null.
        /// </summary>
        internal TChartSheet MatchNumber(int variable, string name)
        {
            if (RefType.Payment == null)
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

            TContainerRecord loopStack = TDrawingObjectPath.FindMembers(RefType, variable, name);
            if (loopStack == null) return null;

            if (loopStack.CompilerMagic == null) return null;
            // The loop searches from the last child down and returns the data of the first TClientData
            // it finds; it returns null when the object has none.
            for (int i = loopStack.CompilerMagic.DumpHandlers - 1; i >= 0; i--)
            {
                TClientData s = loopStack.CompilerMagic[i] as TClientData;
                // The client data's RenderChildren result is returned as the chart sheet.
                if (s != null) return s.Thisadjust.RenderChildren();
            }
            return null;
        }

        /// <summary>
        /// Throws when no drawing exists. The record obtained through AddAttachment(cp) and
        /// SanityTest on CompileTasks goes to GetParent on the Payment group's child list.
        /// </summary>
        internal void RemoveTopLevel(int cp)
        {
            if (RefType.Payment == null)
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
            RefType.Payment.CompilerMagic.GetParent(RefType.CompileTasks.AddAttachment(cp).SanityTest());
        }

        /// <summary>
        /// Both lookup failures raise ErrObjectNotFound with the name c. The object is handed to
        /// GetParent of its own parent's child list.
        /// </summary>
        internal void IsValidName(int line, string c)
        {
            if (RefType.Payment == null)
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

            TContainerRecord loopStack = TDrawingObjectPath.FindMembers(RefType, line, c);
            if (loopStack == null) XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, c);

            TContainerRecord toThrow = loopStack.ParentStack;
            if (toThrow == null) XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, c);

            toThrow.CompilerMagic.GetParent(loopStack);
        }

        /// <summary>
        /// Resets all per-sheet collections of the drawing, before its records are made or read.
        /// </summary>
        private void ClearLists()
        {
            RefType.ImportLess = 0;
            RefType.ListParent = null;
            // Payment null is the empty-drawing marker that the null checks in this class test.
            RefType.Payment = null;
            RefType.FirstQpcValue = null;
            RefType.CompileTasks = new UlongParser();
            RefType.RandomLock = new NewInitialize();
            RefType.IsHole = new EventA();
            RefType.CharsUsed = new LogReader();
            RefType.IsEnumerated = new TOptionButtonGroups();
            RefType.FixedText = new VNodeFSM();
        }

        /// <summary>
        /// This empty drawing takes a copy of every record of source (a drawing of this workbook or of the
        /// one the copy context reads), made in this drawing's group: the copy gets its own drawing id and
        /// object numbers, and each source record keeps its copy for the current copy of the context (see
        /// <see cref="TDrawingRecord.RehabService"/>), so the notes can find the boxes of their copies. A
        /// source drawing without records leaves this one empty.
        /// </summary>
        internal void TakeDrawing(TDrawing source, TCopyContext context)
        {
            if (source.StackBefore == null) return;
            // The workbook's drawing group gets its parts first, as when an object is added.
            DataReader.TestForEach();
            // ClearLists runs before the records are copied, so the copy fills fresh collections.
            // It also leaves FirstQpcValue null unless the copy sets it again.
            ClearLists();
            StackBefore = (TContainerRecord)TDrawingRecord.CallInGuard(source.StackBefore, 0, 0, RefType, fe71b7fd28cca494c8dbbce05f57cabbc, context);
            // The copied FirstQpcValue gets LineLeft with the copy context before IsHole.OpenBlock
            // runs, and DoActivated runs after it.
            if (RefType.FirstQpcValue != null) RefType.FirstQpcValue.LineLeft(0, 0, context);
            RefType.IsHole.OpenBlock();
            if (RefType.FirstQpcValue != null) RefType.FirstQpcValue.DoActivated();
        }

        /// <summary>
        /// Builds an empty drawing container from scratch: all per-sheet collections are reset,
        /// then the records are nested in a fixed order, first a root record with a time record,
        /// then a Payment group, then a first TShapeContainer holding a TDrawingDataRecord and a first shape
        /// record. One TDrawingRecordHeader header is reused, so every field must be set again before
        /// each record is built.
        /// </summary>
        private void Substitute9()
        {
            ClearLists();
            TDrawingRecordHeader timePassed = new TDrawingRecordHeader();
            timePassed.LongNumbers = 15;
            timePassed.StackToken = 61442;
            timePassed.MgflCache = 0;

            // The root has no parent; its children are appended next.
            StackBefore = new TContainerRecord(timePassed, DataReader.Globals, RefType, null);
            DataReader.PreventInput1();

            int elapsedYears;
            long elapsedDays;
            // SetNewTime gives the two values passed to the ClientMap child.
            DataReader.Globals.LazyCollection.SetNewTime(out elapsedYears, out elapsedDays);
            
            ClientMap X = new ClientMap(0, elapsedYears, elapsedDays, DataReader.Globals, RefType, StackBefore);
            StackBefore.CompilerMagic.UnDeleteFolder(X);
            timePassed.LongNumbers = 15;
            timePassed.StackToken = 61443;
            timePassed.MgflCache = 0;

            RefType.Payment = new PreludeScript(timePassed, DataReader.Globals, RefType, StackBefore);
            StackBefore.CompilerMagic.UnDeleteFolder(RefType.Payment);
            timePassed.StackToken = 61444;
            timePassed.LongNumbers = 15;
            timePassed.MgflCache = 0;

            TShapeContainer tis = new TShapeContainer(timePassed, DataReader.Globals, RefType, RefType.Payment);
            // MgflCache is 0 for this header, so ExtensionsOnly starts at 0; the checked cast
            // throws rather than wraps on overflow.
            tis.ExtensionsOnly = checked((int)timePassed.MgflCache);
            RefType.Payment.CompilerMagic.UnDeleteFolder(tis);

            timePassed.StackToken = 61449;
            // The data record is the one header here with LongNumbers 1 and MgflCache 16, so its
            // ExtensionsOnly becomes 16.
            timePassed.LongNumbers = 1;
            timePassed.MgflCache = 16;

            TDrawingDataRecord comb = new TDrawingDataRecord(timePassed, DataReader.Globals, RefType, RefType.Payment);
            comb.ExtensionsOnly = checked((int)timePassed.MgflCache);
            comb.InitSocket();
            tis.CompilerMagic.UnDeleteFolder(comb);

            // The first argument 2 equals what WrapResult computes for shape type 0, (0 << 4) + 2.
            EventLogTarget bt = new EventLogTarget(2, RefType.ListParent.AddRelease(), DataReader.Globals, RefType, tis, true, false, true, false, false, false);
            tis.CompilerMagic.UnDeleteFolder(bt);
        }

        /// <summary>
        /// Delegates to WrapResult with no grandparent or parent container, so the shape goes under
        /// Payment. It has no header/footer anchor, a default point and size, scale 0 and both
        /// flags false.
        /// </summary>
        internal TClientData ResolveSubs(TShapeContainer stacktop, TShapeType meta, TClientAnchor sh, TSheet once, TShapeOptionsRecord xaCurve, TObjRecordData px)
        {
            return WrapResult(null, null, stacktop, meta, sh, null, once, xaCurve, px, default(TDrawingPoint), default(TUISize), false, 0, false);
        }

        /// <summary>
        /// Builds the shape container's children in a fixed order: shape record, options, one
        /// placement record, then optional client data. main is added to its parent last, so it
        /// enters the tree complete. The return value is the new client data, or null when data is
        /// null.
        /// </summary>
        internal TClientData WrapResult(TContainerRecord eq, TContainerRecord stringToParse, TShapeContainer main, TShapeType shapeType, TClientAnchor anchor, THeaderOrFooterAnchor text, TSheet args, TShapeOptionsRecord control, TObjRecordData data, TDrawingPoint point, TUISize size, bool u, double scale, bool idependsClientAnchor)
        {
            // The first argument packs the shape type above four low bits: a shape type of 75
            // gives (75 << 4) + 2 = 1202. One flag is true only when eq is given and differs from
            // StackBefore.ReadRandomJson(); another is true for any nonzero shape type.
            EventLogTarget m = new EventLogTarget(((int)shapeType << 4) + 2, RefType.ListParent.AddRelease(), DataReader.Globals, RefType, main, u, eq != null && eq != StackBefore.ReadRandomJson(), false, shapeType != 0, true, idependsClientAnchor);

            main.CompilerMagic.UnDeleteFolder(m);
            main.CompilerMagic.UnDeleteFolder(control);

            if (text != null)
            {
                TDrawingRecordHeader b = new TDrawingRecordHeader();
                b.StackToken = 61456;
                b.LongNumbers = 0;
                // A header/footer anchor wins over a client anchor. The anchor is cloned before
                // being stored, and the header size is the clone's Length.
                THeaderOrFooterAnchor headerFooterAnchor = (THeaderOrFooterAnchor)text.Clone();
                b.MgflCache = (int)headerFooterAnchor.Length;
                DumpingHandler addText = new DumpingHandler(headerFooterAnchor, b, DataReader.Globals, RefType, main);
                main.CompilerMagic.UnDeleteFolder(addText);
            }
            else if (anchor != null)
            {
                TDrawingRecordHeader b = new TDrawingRecordHeader();
                b.StackToken = 61456;
                b.LongNumbers = 0;
                b.MgflCache = TClientAnchor.CommonCoords;

                TClientAnchor cl = (TClientAnchor)anchor.Clone();
                // The flag passed is true unless data describes a comment object.
                ProxyBehavior a = ProxyBehavior.ConfigureProxy(cl, b, DataReader.Globals, RefType, main, args, (data == null) || data.Object != TObjectType.Comment, cl.ChartCoords);
                main.CompilerMagic.UnDeleteFolder(a);
            }
            else
            {
                // With neither anchor, a record built from point, size and scale is used. The
                // checked casts of height and width throw on overflow.
                TableConstants t = T2.InitObj1(DataReader.Globals, RefType, main, point, checked((long)size.Height), checked((long)size.Width), scale);
                main.CompilerMagic.UnDeleteFolder(t);
            }

            TClientData dec = null;
            if (data != null)
            {
                dec = new TClientData(DataReader.Globals, RefType, main);
                dec.CountRead(data, true);
                main.CompilerMagic.UnDeleteFolder(dec);
            }
            // The options record is registered in FixedText after the children are added.
            RefType.FixedText.HashStream(control);

            // A null parent means the top-level Payment group.
            if (stringToParse == null) stringToParse = RefType.Payment;
            stringToParse.CompilerMagic.UnDeleteFolder(main);
            return dec;
        }

        /// <summary>
        /// Builds the base containers first if needed. The returned shape container uses the same
        /// header values as in Substitute9 but is not passed to UnDeleteFolder here.
        /// </summary>
        private TShapeContainer ReadInternal(TContainerRecord mem)
        {
            DataReader.TestForEach();
            if (StackBefore == null || RefType.CompileTasks == null)
            {
                Substitute9();
            }

            TDrawingRecordHeader timePassed = new TDrawingRecordHeader();            
            timePassed.StackToken = 61444;
            timePassed.LongNumbers = 15;
            timePassed.MgflCache = 0;

            if (mem == null) mem = RefType.Payment;
            return new TShapeContainer(timePassed, DataReader.Globals, RefType, mem) { ExtensionsOnly = checked((int)timePassed.MgflCache) };
        }

        /// <summary>
        /// Same as ReadInternal, but returns a group container with the header token used for
        /// Payment in Substitute9.
        /// </summary>
        private PreludeScript PostProcess(TContainerRecord mem)
        {
            DataReader.TestForEach();
            if (StackBefore == null || RefType.CompileTasks == null)
            {
                Substitute9();
            }
            TDrawingRecordHeader timePassed = new TDrawingRecordHeader();
            timePassed.StackToken = 61443;
            timePassed.LongNumbers = 15;
            timePassed.MgflCache = 0;

            if (mem == null) mem = RefType.Payment;
            return new PreludeScript(timePassed, DataReader.Globals, RefType, mem) { ExtensionsOnly = checked((int)timePassed.MgflCache) };
        }

        /// <summary>
        /// Forwards every argument to AddDocument, inserting null before orientation.
        /// </summary>
        internal void FindFile(ExcelFile xls, byte[] img, TXlsImgType type, TBaseImageProperties bp, bool disableRescale, string path, TSheet once, int RId, TContainerRecord eq, bool addToPictureList, TJpegOrientation orientation, TSVGBlip svgInfo)
        {
            AddDocument(xls, img, type, bp, disableRescale, path, once, RId, eq, addToPictureList, null, orientation, svgInfo);
        }
    }
}
