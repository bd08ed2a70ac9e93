using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class TDrawing
    {
        #region Records in the file
        /// <summary>
        /// The id of the record that holds a sheet's drawing records (MSODRAWING).
        /// </summary>
        private const int SheetDrawingRecordId = 0x00EC;

        /// <summary>
        /// The id of the record that holds the drawing records of the header and footer images
        /// (HFPicture); its data starts after a 14-byte header.
        /// </summary>
        private const int HeaderDrawingRecordId = 0x0866;

        /// <summary>
        /// The id of the record that continues a sheet's drawing record past its size limit.
        /// </summary>
        private const int ContinueRecordId = 0x003C;

        /// <summary>
        /// The workbook of this drawing, which sizes the object and text records kept after the
        /// client data records. Not owned by this drawing.
        /// </summary>
        [Borrower]
        internal ExcelFile Workbook;

        /// <summary>
        /// True for the drawing of the header and footer images, which is kept in HFPicture
        /// records with a header of their own.
        /// </summary>
        private bool IsHeaderDrawing
        {
            get { return DataReader != null && DataReader.ContainsUsersInfo; }
        }

        /// <summary>
        /// The bytes that the drawing's record starts with before the drawing records: none for a
        /// sheet drawing, and for the header drawing the HFPicture header with the record id and
        /// the flag that tells a drawing from a drawing group (bit 0, set).
        /// </summary>
        private byte[] RecordHeader()
        {
            if (!IsHeaderDrawing) return new byte[0];
            byte[] result = new byte[14];
            result[0] = (byte)(HeaderDrawingRecordId & 0xFF);
            result[1] = (byte)(HeaderDrawingRecordId >> 8);
            result[12] = 1;
            return result;
        }

        /// <summary>
        /// Reads a drawing record of the sheet (or of its header and footer images) that the sheet
        /// loader found. The first record starts the drawing with its outer container; each next
        /// one (the records after an object's data) goes on filling the records not yet complete.
        /// A record after the drawing is complete makes the file invalid.
        /// </summary>
        internal void CreateDataDto(TRecordLoader loader, TWorkbookGlobals globals, MemberProps record, bool isChart)
        {
            Workbook = globals.Xls;
            TXlsRecord data = record;
            int pos = record.OriginalAsset == HeaderDrawingRecordId ? 14 : 0;

            if (StackBefore == null)
            {
                ClearLists();
                TDrawingRecordHeader header = new TDrawingRecordHeader();
                TContinuedRecordData.ReadAll(ref data, ref pos, header.Buffer);
                StackBefore = new TContainerRecord(header, DataReader.Globals, RefType, null);
            }
            else if (StackBefore.AddMatcher())
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }

            NullTarget.GetVarNames(Workbook, StackBefore, ref data, ref pos, IsHeaderDrawing, isChart, loader, DataReader.Globals, RefType);

            // An object's client data (or text box) read here waits for the record that follows this drawing record in
            // the file: the object record (OBJ) or the text record (TXO).
            TAwaitedObjectRecord awaited = TAwaitedObjectRecord.SlotToken;
            while (StackBefore.InsertAll(ref awaited))
            {
                TBaseRecord objectRecord = loader.RunCRAWorker();
                if (objectRecord == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                TObjectData target = awaited == TAwaitedObjectRecord.NoDuration ? (TObjectData)new TTextObjectData() : new TObjRecordData();
                target.UseSetting(loader, globals, objectRecord);
                StackBefore.CountRead(target, true);
            }
        }

        /// <summary>
        /// Writes the drawing: its records in drawing records (continued when one gets full), with
        /// the data of each object in its own record after the client data record. A drawing with
        /// no records writes nothing.
        /// </summary>
        internal void GetAllValues(IXlsStreamWriter writer, TSaveData data)
        {
            if (StackBefore == null) return;
            ExcelFile xls = data.EndXPos.Xls;
            byte[] recordHeader = RecordHeader();
            DummyTool tool = new DummyTool(writer.yb6f990049d2e49088d77bc784cedeed5, recordHeader);

            int position = 0;
            int size = recordHeader.Length;
            int recordId = IsHeaderDrawing ? HeaderDrawingRecordId : SheetDrawingRecordId;
            StackBefore.RunImmortal(xls, ref position, ref size, ref recordId, tool, IsHeaderDrawing ? HeaderDrawingRecordId : ContinueRecordId, recordHeader.Length);
            tool.OpenAssembly(0, position);

            StackBefore.TestAddGet(writer, data, tool);
        }

        /// <summary>
        /// The number of bytes GetAllValues writes: the same layout, only measured.
        /// </summary>
        internal long IsNullableInt()
        {
            if (StackBefore == null) return 0;
            int headerLength = RecordHeader().Length;
            int position = 0;
            int size = headerLength;
            int recordId = IsHeaderDrawing ? HeaderDrawingRecordId : SheetDrawingRecordId;
            StackBefore.RunImmortal(Workbook, ref position, ref size, ref recordId, null, IsHeaderDrawing ? HeaderDrawingRecordId : ContinueRecordId, headerLength);
            return size;
        }
        #endregion

        #region Pictures of older files
        /// <summary>
        /// Adds a picture that the sheet loader read from the picture record of an older file,
        /// placed at anchor on the sheet; see AddDocument, which it is added with, on the workbook
        /// of this drawing.
        /// </summary>
        internal void AddIssue(TClientAnchor anchor, byte[] data, TXlsImgType imageType, TBaseImageProperties properties, bool isHeaderFooter, string shapeName, TSheet sheet, int firstRow, TContainerRecord parent, bool addToPictureList, ResponseTypes chartType, TJpegOrientation orientation, TSVGBlip svgData)
        {
            TImageProperties imageProperties = properties as TImageProperties;
            if (imageProperties != null && anchor != null) imageProperties.Anchor = anchor;
            AddDocument(Workbook, data, imageType, properties, isHeaderFooter, shapeName, sheet, firstRow, parent, addToPictureList, chartType, orientation, svgData);
        }
        #endregion
    }
}
