/*
 * Builds a tree of drawing records from a byte stream whose records may continue across several
 * parts. GetVarNames reads record headers, picks a record class from each header's version and
 * RecordId, and adds the new record as a child of the given container. Containers are filled by
 * calling GetVarNames again on them, and all other records get their body bytes from PixelAlign.
 * The stream and the read position are passed by ref, so every nested call advances the same
 * position. When a child reports AddMatcher true, it is given the workbook and its size plus 8 is
 * added to the parent's ExtensionsOnly.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal static class NullTarget
    {
        /// <summary>
        /// Returns true only when the low four bits are all set: 0x000F and 0x001F give true,
        /// 0x0002 gives false; GetVarNames uses this to choose between the container and the
        /// non-container record types.
        /// </summary>
        internal static bool ReadGenericArg(int version)
        {
            return (version & 0xF) == 0xF;
        }

        internal static void GetVarNames(ExcelFile workbook, TContainerRecord parent,
            ref TXlsRecord dataStream, ref int streamPos, bool useDumpingHandler,
            bool proxyOption, TRecordLoader tableIndex, TDrawingGroupCache context,
            TDrawingContext settings)
        {
            // endPos counts the data of the record and all its continuations, so a start position
            // already beyond it is rejected as invalid input.
            int endPos = dataStream.TotalDataSize();
            TDrawingRecordHeader header = new TDrawingRecordHeader();
            if (streamPos > endPos)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }

            // Runs while the parent reports AddMatcher false and bytes remain; each pass either
            // starts a new child or keeps feeding an unfinished last child.
            while (!parent.AddMatcher() && streamPos < endPos)
            {
                // With no NextContinue set and the position at the end of RecordData, there are no
                // more bytes to read, so the walk ends without an error.
                if (dataStream.NextContinue == null && streamPos == dataStream.RecordData.Length)
                {
                    return;
                }

                // A new header is read only if there is no child yet or the last child is
                // complete; otherwise this pass goes on reading into the existing last child.
                if (parent.Children.Count == 0 || parent.LastChild.AddMatcher())
                {
                    // Fills the whole header buffer, moving dataStream and streamPos forward
                    // across continuations as needed.
                    TContinuedRecordData.ReadData(ref dataStream, ref streamPos, header.Buffer, 0, header.Buffer.Length, tableIndex);
                    if (ReadGenericArg(header.Version))
                    {
                        TDrawingRecordType recordId = (TDrawingRecordType)header.RecordId;
                        switch (recordId)
                        {
                            case TDrawingRecordType.ReduceFunc:
                                parent.Children.UnDeleteFolder(new TPictureStoreRecord(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.StateExpandUp:
                                parent.Children.UnDeleteFolder(new PreludeScript(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.Century:
                                parent.Children.UnDeleteFolder(new TShapeContainer(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.TheFormatter:
                                parent.Children.UnDeleteFolder(new TypeTreeNode(header, context, settings, parent));
                                break;

                            // Any container id not matched above becomes a plain TContainerRecord,
                            // so unknown containers are still walked.
                            default:
                                parent.Children.UnDeleteFolder(new TContainerRecord(header, context, settings, parent));
                                break;
                        }
                    }
                    else
                    {
                        TDrawingRecordType recordId = (TDrawingRecordType)header.RecordId;
                        switch (recordId)
                        {
                            case TDrawingRecordType.DelegateTypes:
                                parent.Children.UnDeleteFolder(new TClientData(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.StartY:
                                parent.Children.UnDeleteFolder(new TClientTextBox(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.TextMiddle:
                                // With useDumpingHandler set, a DumpingHandler is added instead,
                                // and the break inside the braces skips creating the
                                // ProxyBehavior.
                                if (useDumpingHandler) { parent.Children.UnDeleteFolder(new DumpingHandler(header, context, settings, parent)); break; }
                                ProxyBehavior proxy = new ProxyBehavior(header, context, settings, parent, proxyOption);
                                parent.Children.UnDeleteFolder(proxy);
                                break;

                            case TDrawingRecordType.FirstUpper:
                                parent.Children.UnDeleteFolder(new TableConstants(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.MyType:
                                parent.Children.UnDeleteFolder(new TBseRecord(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.IsInType:
                                parent.Children.UnDeleteFolder(new ClientMap(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.UrlRegex:
                                parent.Children.UnDeleteFolder(new PropertyMethod(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.OPTIONS:
                                parent.Children.UnDeleteFolder(new EventLogTarget(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.UrlElement:
                                parent.Children.UnDeleteFolder(new RouteFixture(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.SteerVeryClear:
                                TShapeOptionsRecord origin = new TShapeOptionsRecord(header, context, settings, parent);
                                parent.Children.UnDeleteFolder(origin);
                                // DoRound runs only after the record has been added, so at that
                                // point it is already the parent's last child.
                                origin.DoRound();
                                break;

                            // The new record is handed the immediately preceding sibling only when
                            // that sibling is a TShapeOptionsRecord; otherwise it gets null.
                            case TDrawingRecordType.AddHandler:
                                TShapeOptionsRecord previous = null;
                                // The last child is looked up before the new record is added, so
                                // it is the immediately preceding sibling.
                                if (parent.Children.Count > 0) { previous = parent.Children[parent.Children.Count - 1] as TShapeOptionsRecord; }
                                parent.Children.UnDeleteFolder(new TExtraShapeOptionsRecord(header, context, settings, parent, previous));
                                break;

                            case TDrawingRecordType.After:
                                parent.Children.UnDeleteFolder(new CaptureNode(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.DirectCall:
                                parent.Children.UnDeleteFolder(new AlphaFixture(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.CurrentModule:
                                parent.Children.UnDeleteFolder(new FakeFileSystem(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.CursorZoomOut:
                                parent.Children.UnDeleteFolder(new TypeConverter(header, context, settings, parent));
                                break;

                            case TDrawingRecordType.ModeRaw:
                                parent.Children.UnDeleteFolder(new DynamicSchema(header, context, settings, parent));
                                break;

                            // Any other non-container id becomes a generic TDrawingDataRecord.
                            default:
                                parent.Children.UnDeleteFolder(new TDrawingDataRecord(header, context, settings, parent));
                                break;
                        }
                    }
                }

                // A last child whose RemoveEnd is true is cast to TContainerRecord and read
                // recursively at the same position; any other child reads its body through
                // PixelAlign into the buffer returned by ImportSpan.
                if (parent.LastChild.RemoveEnd())
                {
                    GetVarNames(workbook, (TContainerRecord)parent.LastChild, ref dataStream,
                        ref streamPos, useDumpingHandler, proxyOption, tableIndex, context, settings);
                }
                else
                {
                    PixelAlign(parent.LastChild, parent.LastChild.ImportSpan(),
                        ref dataStream, ref streamPos, useDumpingHandler, proxyOption, tableIndex);
                }

                // The child is finalized only once it reports complete; a child whose OsFlavor is
                // 100 adds 108 to the parent's ExtensionsOnly.
                if (parent.LastChild.AddMatcher())
                {
                    parent.LastChild.CastAndInvoke(workbook);
                    parent.ExtensionsOnly += (parent.LastChild.OsFlavor + 8);
                }
            }
        }

        /// <summary>
        /// Reads the next chunk of a record's body, limited both by what the record still lacks
        /// (OsFlavor minus ExtensionsOnly) and by what the stream still holds, then passes the
        /// buffer to VerifyMembers and moves ExtensionsOnly forward, so the same record can be
        /// filled over several calls.
        /// </summary>
        internal static void PixelAlign(TDrawingRecord record, byte[] data,
            ref TXlsRecord dataStream, ref int streamPos, bool useDumpingHandler, bool proxyOption, TRecordLoader tableIndex)
        {
            // A zero OsFlavor means there is no body, so the method returns before the check that
            // bytes remain in the stream.
            if (record.OsFlavor == 0) { return; }
            // If the stream is already used up while the record still needs bytes, loading fails
            // with ErrLoadingEscher.
            int count = dataStream.TotalDataSize() - streamPos;
            if (count <= 0)
            {
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
            }

            // For example, with OsFlavor 100, ExtensionsOnly 40 and 200 bytes left, count drops to
            // 60; with only 30 bytes left, count stays 30 and ExtensionsOnly ends at 70.
            if (record.OsFlavor - record.ExtensionsOnly < count)
            {
                count = record.OsFlavor - record.ExtensionsOnly;
            }

            if (record.ExtensionsOnly + count > record.OsFlavor)
            {
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
            }

            // When ImportSpan supplies no buffer, one of count bytes is allocated and filled from
            // index 0: such records read each part at its offset less ExtensionsOnly.
            int dataPos = record.ExtensionsOnly;
            if (data == null) { data = new byte[count]; dataPos = 0; }
            // Copies count bytes into data starting at dataPos; a buffer from ImportSpan is filled
            // at the record's current offset, so its earlier chunks are kept.
            TContinuedRecordData.ReadData(ref dataStream, ref streamPos, data, dataPos, count, tableIndex);
            // VerifyMembers is called before ExtensionsOnly is advanced, so during that call it
            // still holds the offset where this chunk starts.
            record.VerifyMembers(data);
            record.ExtensionsOnly += count;
        }
    }
}
