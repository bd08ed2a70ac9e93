/*
 * Turns a chart text record into the text options and data label that the chart reader uses.
 * GetFactory decodes alignment, background, colour, rotation and position from the buffer and from
 * MyArray and MockQnAMaker child records. ForAll adds the font. Test1744 adds label flags from the
 * options at offset 24, then lets the child records in FormatRead override or extend them. The
 * position kind, the low four bits of the value at 28, is shared by GetVimCatalog and GetFactory.
 */
using System;

using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal class RootDialog : TChartDataRecord
    {

        //Byte array:
        //Halignment
        //Valignment
        //BackgroudMode
        //TextColor
        //PosX
        //PosY
        //Rotation
        #region Public methods
        internal RootDialog(int dataSourceAssetId, byte[] state, TContinueRecord type) : base(dataSourceAssetId, state, type)
		{
		}

        /// <summary>
        /// hideIfChartIsNull and relPosition start as false and null, and change only when a
        /// MockQnAMaker child accepts the position. position is always set: from MyArray if that
        /// child exists, otherwise from the values at offsets 8 and 12.
        /// </summary>
        internal TChartTextOptions GetFactory(out bool hideIfChartIsNull, out TXlsChartLabelPosition position, out TChartRelativeRectangle? relPosition)
        {
            hideIfChartIsNull = false;
            relPosition = null;
            TChartTextOptions ret = new TChartTextOptions();

            // Byte 0 values of 2, 3 and 4 give center, right and justify; any other value,
            // including 0 and 1, gives left. Byte 1 follows the same pattern with center, bottom,
            // justify and top.
            switch (RecordData[0])
            {
                case 2:
                    ret.HAlign = THFlxAlignment.center;
                    break;
                case 3:
                    ret.HAlign = THFlxAlignment.right;
                    break;
                case 4:
                    ret.HAlign = THFlxAlignment.justify;
                    break;
                default:
                    ret.HAlign = THFlxAlignment.left;
                    break;
            }
            switch (RecordData[1])
            {
                case 2:
                    ret.VAlign = TVFlxAlignment.center;
                    break;
                case 3:
                    ret.VAlign = TVFlxAlignment.bottom;
                    break;
                case 4:
                    ret.VAlign = TVFlxAlignment.justify;
                    break;
                default:
                    ret.VAlign = TVFlxAlignment.top;
                    break;
            }

            ret.BackgroundMode = (TBackgroundMode)RecordData[2];
            // The colour at 4 is ignored when the flags at 24 make the text colour automatic (bit 0).
            ret.TextColor = (GenericEnum(24) & 1) != 0 ? null : new ChartFillOptions(TChartRecord.PushEach((int)TryPeekAnyOf(4)), 1);


            // A MyArray child takes precedence over this record's own coordinates.
            MyArray myArray = NamedRegister1<MyArray>();
            if (myArray != null)
            {
                position = myArray.OnTimerElapsed();
            }
            else
            {
                // Without a MyArray child, the point comes from the values at 8 and 12, each
                // clamped by ProcessChar. For example, -20 becomes 0 and 4500 becomes 4000.
                position = new TXlsChartLabelPosition(true, new TPoint(ProcessChar((int)TryPeekAnyOf(8)), ProcessChar((int)TryPeekAnyOf(12))));
            }
            MockQnAMaker myPos = NamedRegister1<MockQnAMaker>();
            
            // A position kind of 10 is passed to GetFakeUsers as 1; any other kind is passed as 0.
            bool mobile = (PositionKind == 10);

            // The point must already be set here, because its X and Y go to GetFakeUsers. When the
            // point is accepted, Test2x1x2 chooses between hiding and taking TestBookmark as the
            // relative position.
            if (myPos != null && myPos.GetFakeUsers(position.Point.X, position.Point.Y, mobile ? 1: 0))
            {
                if (myPos.Test2x1x2())
                {
                    hideIfChartIsNull = true;
                }
                else relPosition = myPos.TestBookmark();
            }


            // Rotation is the raw byte 30, so it ranges from 0 to 255 with no conversion.
            ret.Rotation = RecordData[30];
            
            return ret;         
        }

        /// <summary>
        /// Keeps a coordinate within 0 to 4000: values below the range become 0 and values above
        /// become 4000.
        /// </summary>
        private static int ProcessChar(int val)
        {
            if (val < 0) return 0;
            if (val > 4000) return 4000;
            return val;
        }
        #endregion


        #region Used for comparison
        /// <summary>
        /// Discards the hide flag and positions that GetFactory outputs. A child record with
        /// OriginalAsset 4134 sets the font, and if several match, the last one in FormatRead wins.
        /// </summary>
        internal TChartTextOptions ForAll(ExcelFile xls, double scaleFactor)
        {
            bool hideIfNull;
            TXlsChartLabelPosition pos;
            TChartRelativeRectangle? rr;
            TChartTextOptions factory = GetFactory(out hideIfNull, out pos, out rr);
            // Without child records, the options are returned with no font assigned here.
            if (FormatRead == null) return factory;

            for (int i = 0; i < FormatRead.Count; i++)
            {
                TChartDataRecord fr = FormatRead[i] as TChartDataRecord;
                if (fr != null && fr.OriginalAsset == 4134)
                {
                    TChartFontIndexRecord fnt = fr as TChartFontIndexRecord;
                    factory.Font = fnt.Support(xls, scaleFactor);
                }
            }

            return factory;
        }

        /// <summary>
        /// Replaces any existing LabelOptions with a new object before setting flags from the value
        /// at 24. For example, opts = 20 sets bits 4 and 16, giving ShowValues true and DataType
        /// SeriesInfo, with the other flags false.
        /// </summary>
        private void GetVimCatalog(TDataLabel label)
        {
            label.LabelOptions = new TDataLabelOptions();
            TDataLabelOptions labelOptions = label.LabelOptions;
            int opts = GenericEnum(24);

            labelOptions.AutoColor = (opts & 1) != 0;
            labelOptions.ShowLegendKey = (opts & 2) != 0;
            if ((opts & 16) != 0) labelOptions.DataType = TLabelDataValue.SeriesInfo;
            else labelOptions.DataType = TLabelDataValue.Manual;


            labelOptions.ShowValues = (opts & 4) != 0;
            // Either bit 2048 or bit 16384 turns categories on.
            labelOptions.ShowCategories = (opts & 16384) != 0 || (opts & 2048) != 0;
            labelOptions.ShowPercents = (opts & 4096) != 0;
            labelOptions.ShowBubbles = (opts & 8192) != 0;
            labelOptions.Deleted = (opts & 64) != 0;
            // Uses the same low four bits of the value at 28 that GetFactory compares with 10.
            labelOptions.Position = (TDataLabelPosition)(Nr & 15);
        }

        private int Nr {
            get {
                return GenericEnum(28);
            }
        }

        /// <summary>
        /// Holds the low four bits of the value at 28, so it ranges from 0 to 15.
        /// </summary>
        private int PositionKind {
            get {
                return Nr & 15;
            }
        }

        /// <summary>
        /// Builds the label in a fixed order: text options and position, then flags, then the hide
        /// override, then child records, then rich text. Child records can overwrite what the flags
        /// set, and later records in FormatRead overwrite earlier ones of the same kind.
        /// </summary>
        internal TDataLabel Test1744(ExcelFile xls, TCellList type, int dataPointToUse, bool getLabelCells, bool getLabelValues, double scaleFactor, FermionTerm formulaFixer, bool keepFormulaReferencesAbsolute)
        {
            TDataLabel ret = new TDataLabel();
            bool hideIfNull;
            TXlsChartLabelPosition pos;
            TChartRelativeRectangle? rr;

            ret.TextOptions = GetFactory(out hideIfNull, out pos, out rr);
            ret.PositionXls = pos;
            ret.PositionZeroBased = rr;

            GetVimCatalog(ret);

            // Must follow GetVimCatalog, which sets Position from the value at 28 and would
            // otherwise undo this override.
            if (hideIfNull) ret.LabelOptions.Position = TDataLabelPosition.Automatic;

                if (FormatRead == null) return ret;
                TRTFRun[] rt = null;
                for (int i = 0; i < FormatRead.Count; i++)
                {
                    TChartRecord fr = FormatRead[i] as TChartRecord;
                    if (fr != null)
                    {
                        switch ((TBiffRecordId)fr.OriginalAsset)
                        {
                            case TBiffRecordId.MotionDataType:
                                TChartFontIndexRecord fnt = fr as TChartFontIndexRecord;
                                ret.TextOptions.Font = fnt.Support(xls, scaleFactor);
                                break;

                            case TBiffRecordId.Base64LineSize:
                                AllQualifier frame = fr as AllQualifier;
                                ret.Frame = frame.SetMemberValue(xls, false);
                                break;

                            case TBiffRecordId.RightParen:
                                CompileLess cells = fr as CompileLess;

                                ret.LinkedTo = (TLinkOption)cells.LinkKind;
                                ret.SeriesIndex = cells.SeriesIndex;
                                ret.DataPointIndex = cells.OffsetFromStart;

                                break;

                            // These flags replace the ones decoded from offset 24.
                            // ShowCategoryName goes to ShowSeriesName, and ShowPoint goes to
                            // ShowCategories.
                            case TBiffRecordId.HTBOTTOMLEFT:
                                BulkInserter brite = fr as BulkInserter;
                                ret.LabelOptions.ShowValues = brite.ShowValues;
                                ret.LabelOptions.ShowSeriesName = brite.ShowCategoryName;
                                ret.LabelOptions.ShowCategories = brite.ShowPoint;
                                ret.LabelOptions.ShowPercents = brite.ShowPercent;
                                ret.LabelOptions.ShowBubbles = brite.ShowBubbles;
                                ret.LabelOptions.Separator = brite.Separator;
                                break;

                            case TBiffRecordId.FindStore:
                                TChartLinkRecord cell = fr as TChartLinkRecord;
                                // Only a link record whose SpanStack is 0 supplies the label
                                // definition and values. Values are fetched only for manual
                                // labels, and the error output is dropped.
                                if (cell != null && cell.SpanStack == 0)
                                {
                                    if (getLabelCells) ret.LabelDefinition = cell.GroupContains(type, formulaFixer);
                                    if (getLabelValues && ret.LabelOptions.DataType == TLabelDataValue.Manual)
                                    {
                                        string[] err;
                                        ret.LabelValues = cell.TestAllNulls(cell.KeyboardMap, xls, dataPointToUse, StateUnfocused, false, out err, keepFormulaReferencesAbsolute);
                                    }
                                }

                                // The number format is taken whenever bit 0 of EmptyVersion is
                                // set, whatever SpanStack is.
                                if ((cell.EmptyVersion & 1) != 0) ret.NumberFormat = type.StoreProxy.Formats.CreateComment(cell.Buckets);
                                break;

                            // The runs are only stored here and applied after the loop, so the
                            // order of this record and the link record in FormatRead does not
                            // matter.
                            case TBiffRecordId.NoProxy:
                                rt = ((SomeEndpoint)fr).GetReturnType();
                                break;
                        }
                    }
                }

                // Each string value is wrapped in a TRichString with the same runs. Values that
                // are not strings stay as they are, and nothing happens when the label is not
                // manual.
                if (rt != null && rt.Length > 0 && ret.LabelValues != null && ret.LabelOptions.DataType == TLabelDataValue.Manual)
                {
                    for (int i = 0; i < ret.LabelValues.Length; i++)
                    {
                        string o = ret.LabelValues[i] as string;
                        if (o != null) ret.LabelValues[i] = new TRichString(o, rt, xls);
                    }
                }
                return ret;
        
        }

        /// <summary>
        /// Returns the SeriesIndex of the CompileLess child, or -1 when there is none.
        /// </summary>
        internal int GetFragment()
        {
            CompileLess cells = NamedRegister1<CompileLess>();
            if (cells == null) return -1;
            return cells.SeriesIndex;
        }
        #endregion
    }
}
