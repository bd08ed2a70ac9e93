using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    //************************************************************
    /// <summary>
    /// A chart: a chart sheet of the workbook, or the chart that an embedded chart object holds
    /// (<see cref="IsEmbedded"/>). Its chart records are kept in <see cref="TSheet.TokenMissing"/>,
    /// and the images and shapes placed on the chart in <see cref="TSheet.NonceLock"/>.
    /// </summary>
    internal class TChartSheet: TSheet
    //************************************************************
    {
        /// <summary>
        /// The id of the record that ends the records of a sheet.
        /// </summary>
        private const int EndOfSheetRecordId = 0x000A;

        /// <summary>
        /// The id of the window record (WINDOW2) of a sheet.
        /// </summary>
        private const int WindowRecordId = 0x023E;

        /// <summary>
        /// The ids of the INDEX and DIMENSIONS records, which other writers (NPOI) put before the window record of a
        /// sheet with no chart records: DIMENSIONS, like WINDOW2, never comes before a chart; INDEX comes first in each
        /// substream NPOI writes.
        /// </summary>
        private const int IndexRecordId = 0x020B, DimensionsRecordId = 0x0200;

        /// <summary>
        /// True for the chart of an embedded chart object, false for a chart sheet. Copies keep
        /// the value of the chart they copy.
        /// </summary>
        internal readonly bool IsEmbedded;

        private TPaletteRecord FImproved;
        private BecomeShutdown FUsedTypes;
        private InnerDest FLoopWhile;
        private HostMetaProxy FMonitoringBus;
        private JoinClause FPrefixElement;
        private MyObject FCaret;

        /// <summary>
        /// The value of the chart's units record (the signed 16-bit number at its start), as the
        /// sheet loader read it.
        /// </summary>
        internal int ReadDuration;

        #region Constructors
        /// <summary>
        /// An empty chart, whose records are read or handed over by the caller.
        /// </summary>
        internal TChartSheet(TWorkbookGlobals parent, bool isEmbedded, bool background, bool formula, Guid localUri)
            : base(parent, background, formula, localUri, false)
        {
            IsEmbedded = isEmbedded;
        }

        /// <summary>
        /// A chart made in memory from the chart records given: it gets the records it needs at
        /// once (<see cref="TSheet.MatchFor"/>), so it can be written without being read.
        /// </summary>
        internal TChartSheet(TWorkbookGlobals parent, bool isEmbedded, TChartRecords chart, Guid localUri)
            : this(parent, isEmbedded, false, false, localUri)
        {
            TokenMissing = chart;
            MatchFor();
        }

        protected override TSheet OnMouseClick(TWorkbookGlobals parent, bool background, bool formula, Guid localUri)
        {
            return new TChartSheet(parent, IsEmbedded, background, formula, localUri);
        }

        internal override TSheetType SubPath
        {
            get
            {
                return TSheetType.Chart;
            }
        }
        #endregion

        #region Read and write
        /// <summary>
        /// Reads the records that follow the begin record: the chart's record tree first (the
        /// records before the chart and the chart up to its closing record), then the records after
        /// the chart, which are kept at the end of the tree in file order. The end record is made
        /// again by MatchFor.
        /// </summary>
        internal override void ShowErrorBox(TRecordLoader loader, TBofRecord source)
        {
            // A chart saved with no records of its own (one that exists only in the xlsx model) has only its window
            // records (see WritesViews, and INDEX and DIMENSIONS before them when another writer saved it) before the
            // end record: the tree reader is not run, as it would look for the chart's closing record past the end of
            // the substream; those records are kept as read. The BIFF5 loader
            // (MongoQuery) reads no chart records (it hands null for each): its chart's records are skipped, as its
            // embedded charts are (TargetRuntime.DisposeAll), and the chart sheet is kept without its chart.
            // NPOI puts INDEX first also before the records of a chart: it is kept, and the record after it tells.
            OptionsRoute options = new OptionsRoute();
            if (loader.Digest.RecordId == IndexRecordId && !(loader is MongoQuery)) KeepRecord(loader.FromResultType(options));
            int first = loader.Digest.RecordId;
            if (first != EndOfSheetRecordId && first != WindowRecordId && first != DimensionsRecordId && !(loader is MongoQuery)) TokenMissing.TestFalseTrue(loader, null);

            while (loader.Digest.RecordId != EndOfSheetRecordId)
            {
                KeepRecord(loader.FromResultType(options));
            }
            loader.FromResultType(options);

            MatchFor();

            // The begin record read is kept, so the chart is written back with it.
            apiType = source;
        }

        /// <summary>
        /// Writes the begin record, the chart's records and the end record, the parts ApplyTo
        /// counts.
        /// </summary>
        internal override void Setting(IXlsStreamWriter recordAndFormatting, TSaveData backChainType)
        {
            if (apiType == null || secPathSegment == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

            apiType.SaveToStream(recordAndFormatting, backChainType, 0);
            TokenMissing.TestProjection(recordAndFormatting, backChainType);
            if (WritesViews) foreach (TSheetWindowView view in IntentProperty) view.SaveToStream(recordAndFormatting, backChainType, false);
            secPathSegment.SaveToStream(recordAndFormatting, backChainType, 0);
        }

        /// <summary>
        /// A chart is always written whole: the sheet index and the range are not used.
        /// </summary>
        internal override void ObjectEvents(IXlsStreamWriter recordAndFormatting, TSaveData backChainType, int itemPointID, TXlsCellRange convertGuid)
        {
            Setting(recordAndFormatting, backChainType);
        }

        /// <summary>
        /// The simple file format that this writes holds no charts, so a chart adds nothing to it.
        /// </summary>
        internal override void SaveToPxl(TPxlStream lease, TPxlSaveData count)
        {
        }

        internal override long ApplyTo(TEncryptionData recordAndFormatting, bool preserveFile)
        {
            if (apiType == null || secPathSegment == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

            long views = 0;
            if (WritesViews) foreach (TSheetWindowView view in IntentProperty) views += view.TotalStreamSize(false);
            return apiType.TotalStreamSize() + TokenMissing.BehaviorToEnd() + views + secPathSegment.TotalStreamSize();
        }

        /// <summary>
        /// A chart sheet whose chart holds no records of its own (one made in memory) has no window records in its
        /// tree, so its views are written after the chart: every sheet substream of a file needs its window record.
        /// A chart read from a file keeps its window records in the tree, in file order.
        /// </summary>
        private bool WritesViews => !IsEmbedded && TokenMissing.SetupExpression.Count == 0 && IntentProperty != null;

        internal override long SetupContent(int hostKey, TXlsCellRange convertGuid, TEncryptionData recordAndFormatting, bool preserveFile)
        {
            return ApplyTo(recordAndFormatting, preserveFile);
        }
        #endregion

        #region Chart sheet records
        /// <summary>
        /// Keeps a record that the sheet loader hands to the chart with its records, after those
        /// read so far, so the chart is written back with it in file order.
        /// </summary>
        private void KeepRecord(TBaseRecord record)
        {
            if (record != null) TokenMissing.SetupExpression.Teardown(record);
        }

        /// <summary>
        /// The palette record of the chart sheet; setting it keeps it with the chart's records.
        /// </summary>
        internal TPaletteRecord Improved
        {
            get { return FImproved; }
            set { FImproved = value; KeepRecord(value); }
        }

        /// <summary>
        /// The chart colors record of the chart sheet; setting it keeps it with the chart's records.
        /// </summary>
        internal BecomeShutdown UsedTypes
        {
            get { return FUsedTypes; }
            set { FUsedTypes = value; KeepRecord(value); }
        }

        /// <summary>
        /// A future record (id 0x850) of the chart sheet; setting it keeps it with the chart's records.
        /// </summary>
        internal InnerDest LoopWhile
        {
            get { return FLoopWhile; }
            set { FLoopWhile = value; KeepRecord(value); }
        }

        /// <summary>
        /// A future record (id 0x858) of the chart sheet; setting it keeps it with the chart's records.
        /// </summary>
        internal HostMetaProxy MonitoringBus
        {
            get { return FMonitoringBus; }
            set { FMonitoringBus = value; KeepRecord(value); }
        }

        /// <summary>
        /// A future record (id 0x859) of the chart sheet; setting it keeps it with the chart's records.
        /// </summary>
        internal JoinClause PrefixElement
        {
            get { return FPrefixElement; }
            set { FPrefixElement = value; KeepRecord(value); }
        }

        /// <summary>
        /// A record (id 0x1048) of the chart sheet; setting it keeps it with the chart's records.
        /// </summary>
        internal MyObject Caret
        {
            get { return FCaret; }
            set { FCaret = value; KeepRecord(value); }
        }

        /// <summary>
        /// The list that the chart's future format records (ids 0x89D and 0x89E) are added to: the
        /// chart's own record list, so they are written back in file order.
        /// </summary>
        internal NewFolding InlineKeyword
        {
            get { return TokenMissing.SetupExpression; }
        }

        /// <summary>
        /// The list that the chart's series index records (id 0x1065), with the cached cells that
        /// follow each, are added to: the chart's own record list, so they are written back in file order.
        /// </summary>
        internal NewFolding DeadLetter
        {
            get { return TokenMissing.SetupExpression; }
        }
        #endregion

        #region Images and shapes on the chart
        /// <summary>
        /// Adds an image to the chart's drawing; see <see cref="TDrawing.FindFile"/>.
        /// </summary>
        internal void PopLast(ExcelFile xls, byte[] data, TXlsImgType imageType, TBaseImageProperties imageProperties, bool isHeaderFooter, string shapeName, int sheetIndex, TContainerRecord parent, bool addToPictureList, TJpegOrientation orientation, TSVGBlip svgData)
        {
            NonceLock.FindFile(xls, data, imageType, imageProperties, isHeaderFooter, shapeName, this, sheetIndex, parent, addToPictureList, orientation, svgData);
        }

        /// <summary>
        /// Removes an image from the chart's drawing, by image index, or by object index and path
        /// when usesObjectIndex is set.
        /// </summary>
        internal void OnPromptAsync(int imageIndex, bool usesObjectIndex, string objectPath)
        {
            NonceLock.AddPropertyKey(imageIndex, usesObjectIndex, objectPath);
        }

        /// <summary>
        /// Adds a shape to the chart's drawing, with the hyperlink, text, overflow, print and lock
        /// settings of shapeProperties.
        /// </summary>
        internal void HasView(ExcelFile xls, int sheetIndex, TShapeProperties shapeProperties, TContainerRecord parent)
        {
            // Both checks run first, so nothing is added when the input is incomplete.
            if (shapeProperties == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties");
            if (shapeProperties.ShapeOptions == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties.ShapeOptions");

            TObjectProperties properties = new TObjectProperties(shapeProperties.Anchor.Dec(), shapeProperties.ShapeName);
            properties.LpszClass = shapeProperties;
            properties.SourceStep = shapeProperties.ShapeOptions.AsHyperLink(xls, TShapeOption.pihlShape, null);
            properties.TextBody.Text = shapeProperties.Text;
            properties.YRepeat = shapeProperties.TextHorizontalOverflow;
            properties.SpinOrbitals = shapeProperties.TextVerticalOverflow;
            properties.Print = shapeProperties.Print;
            properties.Lock = shapeProperties.IsLocked;

            NonceLock.LoadNameStream(xls, this, sheetIndex, properties, parent, false, null);
        }

        /// <summary>
        /// Removes a top-level object (0-based index) from the chart's drawing.
        /// </summary>
        internal void DeleteObject(int objectIndex)
        {
            NonceLock.RemoveTopLevel(objectIndex);
        }

        /// <summary>
        /// Removes the object found by index and path from the group that holds it.
        /// </summary>
        internal void DeleteObject(int objectIndex, string objectPath)
        {
            NonceLock.IsValidName(objectIndex, objectPath);
        }
        #endregion
    }
}
