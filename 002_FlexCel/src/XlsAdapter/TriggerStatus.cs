/*
 * Decodes a chart text record into text options, a position and label settings. GetAllLayouts
 * reads alignment, color, position and layout from the buffer and from optional child atoms found
 * with SetLength. CombineFilters and SaveTextAs start from that result and then walk the child
 * records, which add a font, a frame, link data, show flags, label values and a number format.
 * SaveTextAs applies rich-text runs to the label values after the walk, so the order of the run
 * record and the value record among the children does not matter.
 */
namespace FlexCel.XlsAdapter
{
using System;
using System.Drawing;
using FlexCel.Core;
using FlexCel.Render;


using FlexCel.Pdf;

#pragma warning disable  1591


internal class TriggerStatus : AccountStrings
{
    internal TriggerStatus(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    /// <summary>
    /// Byte 0 selects horizontal alignment and byte 1 vertical alignment: 2 is center, 3 is right
    /// or bottom, 4 is justify, and any other value falls back to left or top. The background mode
    /// is the raw byte 2.
    /// </summary>
    internal TChartTextOptions GetAllLayouts(out bool AutoColor, out TXlsChartLabelPosition Pos, out TChartRelativeRectangle? Layout)
    {
        
        AutoColor = false;
        Layout = null;
        TChartTextOptions Ret = new TChartTextOptions();
        switch (ConsumerId[0])
        {
            case 0x02:
                Ret.HAlign = THFlxAlignment.center;
                break;
            case 0x03:
                Ret.HAlign = THFlxAlignment.right;
                break;
            case 0x04:
                Ret.HAlign = THFlxAlignment.justify;
                break;
            default:
                Ret.HAlign = THFlxAlignment.left;
                break;
        }

        switch (ConsumerId[1])
        {
            case 0x02:
                Ret.VAlign = TVFlxAlignment.center;
                break;
            case 0x03:
                Ret.VAlign = TVFlxAlignment.bottom;
                break;
            case 0x04:
                Ret.VAlign = TVFlxAlignment.justify;
                break;
            default:
                Ret.VAlign = TVFlxAlignment.top;
                break;
        }

        Ret.BackgroundMode = (TBackgroundMode)ConsumerId[2];
        Ret.TextColor = new ChartFillOptions(CompileHogan.Create2DArray((int)SetTextLength(4)), 1);

        // A position atom found among the children takes priority. Otherwise the position comes
        // from the values at offsets 8 and 12, each clamped by Limit.
        var posAtom = SetLength<TXFExtPropertyType>();
        if (posAtom != null)
        {
            Pos = posAtom.AtomNonOctal();
        }
        else
        {
            Pos = new TXlsChartLabelPosition(true, new TPoint(Limit((int)SetTextLength(8)), Limit((int)SetTextLength(12))));
        }

        var layoutAtom = SetLength<InNamespaceFn>();
        // Manual mode is 1 only when the low nibble of the value at offset 28 is 0x0a.
        int manualMode = ObjectType == 0X0a ? 1 : 0;
        if (layoutAtom != null)
        {
            // The layout atom is used only if OnLayerRemoved accepts the position and mode. If it
            // does, either the AutoColor flag is set or an explicit Layout is returned, never
            // both. If it does not, Layout stays null.
            if (layoutAtom.OnLayerRemoved(Pos.Point.X, Pos.Point.Y, manualMode))
            {
                if (layoutAtom.WriteReadWrite()) AutoColor = true;
                else Layout = layoutAtom.InitProperties();
            }
        }

        // Rotation is the raw byte 30, read separately from the value at offset 28 that supplies
        // the position bits.
        Ret.Rotation = (int)ConsumerId[30];
        return Ret;
    }

    /// <summary>
    /// Clamps a coordinate to the range 0 to 4000. For example, -50 becomes 0, 5000 becomes 4000,
    /// and 1200 stays 1200.
    /// </summary>
    static int Limit(int I)
    {
        if (I < 0) return 0;
        if (I > 4000) return 4000;
        return I;

    }

    
    
    /// <summary>
    /// Position and layout are computed but discarded here. Only the text options, plus a font from
    /// the last OldBinary child, are returned.
    /// </summary>
    internal TChartTextOptions CombineFilters(ExcelFile Xls, double FontScale)
    {
        bool AutoColor; TXlsChartLabelPosition Pos; TChartRelativeRectangle? Layout;
        TChartTextOptions Ret = GetAllLayouts(out AutoColor, out Pos, out Layout);

        if (IsEverAssigned == null) return Ret;
        for (int Index = 0; Index < IsEverAssigned.Changing; Index++)
        {
            AccountStrings xAry = IsEverAssigned[Index] as AccountStrings;
            if (xAry != null) 
            {
                if (xAry.MaxDepth == (int)MedianData.OldBinary)
                {
                    UpdateCommand fAry = xAry as UpdateCommand;
                    // The child is cast to UpdateCommand by its record number. If several font
                    // children exist, the last one wins.
                    Ret.Font = fAry.AddChunk(Xls, FontScale);
                }
            }
        }

        return Ret;
    }

    /// <summary>
    /// Decodes the label flags from the value at offset 24. For example, 0x1004 gives ShowValues
    /// and ShowPercents with the Manual data type, and either bit 0x4000 or 0x0800 turns on
    /// ShowCategories. The position is the low nibble of the value at offset 28.
    /// </summary>
    private void ReadLabelOptions(TDataLabel Label)
    {
        Label.LabelOptions = new TDataLabelOptions();
        var lo = Label.LabelOptions;
        int optAtom = RenderZoomIn(24);

        lo.AutoColor = (optAtom & 0x1) != 0;
        lo.ShowLegendKey = (optAtom & 0x2) != 0;
        if ((optAtom & 0x0010) != 0) lo.DataType = TLabelDataValue.SeriesInfo;
        else lo.DataType = TLabelDataValue.Manual;
        lo.ShowValues = (optAtom & 0x4) != 0;
        lo.ShowCategories = (optAtom & 0x4000) != 0 || (optAtom & 0x0800) != 0;
        lo.ShowPercents = (optAtom & 0x1000) != 0;
        lo.ShowBubbles = (optAtom & 0x2000) != 0;
        lo.Deleted = (optAtom & 0x40) != 0;
        lo.Position = (TDataLabelPosition)(DataPos & 0x0F);
    }

    private int DataPos { get { return RenderZoomIn(28); } }

    private int ObjectType { get { return DataPos & 0xF; } }
    



    internal TDataLabel SaveTextAs(ExcelFile Xls, MasterWithList Globals, int SheetIndex, bool GetDefinition, bool GetValues, double FontScale, ProductsModule Context, bool ExtraOption)
    {
        TDataLabel Ret = new TDataLabel();
        bool AutoColor; TXlsChartLabelPosition Pos; TChartRelativeRectangle? Layout;
        // PositionZeroBased gets Layout, which is null unless a layout atom was found and
        // accepted.
        Ret.TextOptions = GetAllLayouts(out AutoColor, out Pos, out Layout);
        Ret.PositionXls = Pos;
        Ret.PositionZeroBased = Layout;
        ReadLabelOptions(Ret);

        // Overrides the position ReadLabelOptions just decoded whenever the layout atom asked for
        // it.
        if (AutoColor) Ret.LabelOptions.Position = TDataLabelPosition.Automatic;

        if (IsEverAssigned == null) return Ret;
        FlexCel.Core.TRTFRun[] dl = null;
        for (int Index = 0; Index < IsEverAssigned.Changing; Index++)
        {
            CompileHogan fAry = IsEverAssigned[Index] as CompileHogan;
            if (fAry != null)
            {
                switch ((MedianData)fAry.MaxDepth)
                {
                    case MedianData.OldBinary:
                    {
                        UpdateCommand fm = fAry as UpdateCommand;
                        Ret.TextOptions.Font = fm.AddChunk(Xls, FontScale);
                        break;
                    }

                    case MedianData.OrderBys:
                    {
                        PosMap df = fAry as PosMap;
                        Ret.Frame = df.ParseResult(Xls, false);
                        break;
                    }

                    case MedianData.Configurators:
                    {
                        ResolveContext bg = fAry as ResolveContext;
                        Ret.LinkedTo = (TLinkOption)bg.SequenceNumber;
                        Ret.SeriesIndex = bg.ImportFromFile;
                        Ret.DataPointIndex = bg.ServiceType;
                        break;
                    }

                    // The show flags and separator from this child replace the ones decoded from
                    // offset 24, but DataType keeps its earlier value.
                    case MedianData.SetValue:
                    {
                        XmlExtensions dg = fAry as XmlExtensions;
                        Ret.LabelOptions.ShowValues = dg.SpaMassage;
                        Ret.LabelOptions.ShowSeriesName = dg.Answers;
                        Ret.LabelOptions.ShowCategories = dg.DecimalValue;
                        Ret.LabelOptions.ShowPercents = dg.CurrentValue;
                        Ret.LabelOptions.ShowBubbles = dg.ShowLines;
                        Ret.LabelOptions.Separator = dg.FriendlyName;
                        break;
                    }

                    // Definition and values are read only when KeepUsername is 0. Values are read
                    // only for Manual labels. The number format is applied whenever bit 0x1 of
                    // LastAccessed is set, independent of that test.
                    case MedianData.NetStream:
                    {
                        CompatMixins dg = fAry as CompatMixins;
                        if (dg != null && dg.KeepUsername == 0)
                        {
                            if (GetDefinition) Ret.LabelDefinition = dg.HandleSee(Globals, Context);
                            if (GetValues&& Ret.LabelOptions.DataType == TLabelDataValue.Manual)
                            {
                                string[] DataSource;
                                Ret.LabelValues = dg.KeyDown1(dg.RpElement, Xls, SheetIndex, DefaultX, false, out DataSource, ExtraOption);

                            }
                        }
                        if ((dg.LastAccessed & 0x1) != 0) Ret.NumberFormat = Globals.ScanInterval.Initializers.FormatText(dg.OutOfMemory);
                        break;
                    }

                    // Only the runs are kept during the walk. They are applied after all children
                    // are read, once the values are known.
                    case MedianData.RestartService:
                    {
                        dl = ((FakeUser)fAry).BeginExists();
                        break;
                    }
                }
            }
        }
        
        // Wraps each string value in a TRichString with the collected runs. Values that are not
        // strings are left unchanged.
        if (dl != null && dl.Length != 0 && Ret.LabelValues != null && Ret.LabelOptions.DataType == TLabelDataValue.Manual)
        {
            for (int Index=0; Index < Ret.LabelValues.Length; Index++)
            {
                string S = Ret.LabelValues[Index] as string;
                if (S != null) Ret.LabelValues[Index] = new FlexCel.Core.TRichString(S, dl, Xls);
            }
        }
        return Ret;
    }

    /// <summary>
    /// Returns -1 when no ResolveContext child exists. Otherwise it returns the same ImportFromFile
    /// value that SaveTextAs stores as SeriesIndex.
    /// </summary>
    internal int AddFieldRVA()
    {
        ResolveContext data = SetLength<ResolveContext>();
        if (data == null) return -1;
        return data.ImportFromFile;
    }




}
}
