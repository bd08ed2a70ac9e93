/*
 * Collects chart frame options from the child records of a record. It walks them in order and lets
 * each recognized record set line, fill or rounded-corner settings. Records seen later overwrite
 * what earlier ones set.
 */
namespace FlexCel.XlsAdapter
{
using System;

using FlexCel.Core;
using FlexCel.Render;

using FlxMessages = FlexCel.Core.FlxMessages;

internal class PosMap : AccountStrings
{
    internal PosMap(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}
    /// <summary>
    /// Uses this record's own children, IsEverAssigned, as the list to scan. LineVisible only
    /// matters when a record 2212 has no line style.
    /// </summary>
    internal TChartFrameOptions ParseResult(ExcelFile Xls, bool LineVisible)
    {
        return StatusMessage4(Xls, IsEverAssigned, LineVisible);
    }

    internal int CreateRoot()
    {
        return RenderZoomIn(2);
    }

    /// <summary>
    /// Starts from empty line and fill options with XlsxMode off. Returns that unchanged when
    /// Records is null or holds no recognized record.
    /// </summary>
    internal static TChartFrameOptions StatusMessage4(ExcelFile Xls, ReplayNetwork Records, bool LineVisible)
    {
        TChartFrameOptions Ret = new TChartFrameOptions(null, null, false);
        if (Records == null) return Ret;
        int Index = -1;
        // The index is advanced by hand, not by a for loop, because record 4198 passes it by ref
        // to AppendMethod, which can move it past the records it consumes.
        while (Index + 1 < Records.Changing)
        {
            Index++;
            var Record = Records[Index]  as AccountStrings;
            if (Record != null)
            {
                switch (Record.MaxDepth)
                {
                    case 4103:
                    {
                        DerivedPerson LineRecord = Record as DerivedPerson;
                        {
                            Ret.LineOptions = LineRecord.ProcessError();
                            break;
                        }
                    }

                    // Record 2212 gives both line and fill. A missing line style still yields a
                    // line, with LineVisible and no style. A missing fill clears FillOptions,
                    // while a TBlipFill leaves the previous FillOptions as they were. XlsxMode is
                    // set even when the record is not a TextSegment.
                    case 2212:
                    {
                        TextSegment ShapeRecord = Record as TextSegment;
                        {
                            if (ShapeRecord != null)
                            {
                                var lineStyle = ShapeRecord.Process1(Xls);
                                if (lineStyle != null)
                                {
                                    // A line whose fill is TNoFill is stored as hidden but still
                                    // keeps its style.
                                    Ret.LineOptions = new ChartLineOptions(new TShapeLine(!(lineStyle.Fill is TNoFill), lineStyle));
                                }
                                else
                                {
                                    Ret.LineOptions = new ChartLineOptions(new TShapeLine(LineVisible, (TLineStyle)null));
                                }

                                var fillStyle =ShapeRecord.TestUnderscore(Xls);
                                if (fillStyle != null)
                                {
                                    if (!(fillStyle is TBlipFill)) Ret.FillOptions = new ChartFillOptions(new TShapeFill(!(fillStyle is TNoFill), fillStyle));
                                }
                                else
                                {
                                    Ret.FillOptions = null;
                                }
                            }
                            Ret.XlsxMode = true;
                            break;
                        }
                    }

                    // Record 4106 sets the fill from the color and the second value via
                    // ChartFillOptions, and sets RoundedCorners from the flag bit.
                    case 4106:
                    {
                        AttachCommand AreaRecord = Record  as AttachCommand;
                        {
                            Ret.FillOptions = new ChartFillOptions(CompileHogan.Create2DArray(AreaRecord.WatermarkColor), AreaRecord.ResultPaths);
                            Ret.RoundedCorners = AreaRecord.TopBlock;
                            break;
                        }
                    }

                    case 4198:
                    {
                        InternalLogger FrameRecord = Record as InternalLogger;
                        if (FrameRecord != null)
                        {
                            // AppendMethod works from the current index and may advance it. The
                            // result is resolved against Xls to a fill that replaces any earlier
                            // FillOptions.
                            var swatch = FrameRecord.AppendMethod(Records, ref Index, null).ReadEndArray(Xls, true, true);
                            Ret.FillOptions = new ChartFillOptions(swatch);
                        }
                        break;
                    }
                }
            }
        }
        return Ret;

    }

}

}
