/*
 * Reads a chart line record and turns it into line options. The constructor first makes a flag bit
 * and a stored value agree. The properties then decode color, style and weight, and ProcessError
 * and TestReset combine them into a TShapeLine for a chart line or a series line. PosMap calls
 * ProcessError for record 4103.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;



internal class DerivedPerson : AccountStrings
{
    /// <summary>
    /// Keeps bit 8 of byte 8 and the value 0x4d at offset 10 in agreement. If the bit is set, the
    /// value is written. If the bit is clear but the value is already 0x4d, the bit gets set.
    /// </summary>
    internal DerivedPerson(int N, byte[] Data, OptionValue Options):base(N, Data, Options)
    {
        if ((ConsumerId[8] & 8) != 0)
        {
            VerifyFormat(10, 0x4d);
        }
        else
        {
            if (RenderZoomIn(10) == 0x4d) ConsumerId[8] = (byte)(ConsumerId[8] | 8);
        }
            

    }

    /// <summary>
    /// The color is read with SetTextLength and turned into a drawing color through
    /// CompileHogan.Create2DArray when the line is built.
    /// </summary>
    internal int CorObjectValue
    {
        get{return (int)SetTextLength(0);}
    }

    internal TChartLineStyle Frames
    {
        get{return (TChartLineStyle)RenderZoomIn(4);}
    }

    internal int StickyVisible
    {
        get{return RenderZoomIn(6);}
    }

    /// <summary>
    /// Maps the stored weight to a line width. For example, Medium gives 25400, and any weight
    /// outside the four named cases falls back to the Narrow width of 12700.
    /// </summary>
    internal int PaidDate
    {
        get
        {
            switch ((TChartLineWeight)StickyVisible)
            {
                case TChartLineWeight.Hair: return 3175;
                case TChartLineWeight.Narrow: return 12700;
                case TChartLineWeight.Medium: return 25400;
                case TChartLineWeight.Wide: return 38100;
            }
            return 12700;
        }

    }

    internal int Stylizer
    {
        get{return RenderZoomIn(8);}
    }

    internal int Counter2
    {
        get{return RenderZoomIn(10);}
    }

	/// <summary>
	/// The line is visible unless Frames is None. Color, width and dash pattern come from
	/// CorObjectValue, PaidDate and GetDashing, and every other TLineStyle argument is left null.
	/// </summary>
	internal ChartLineOptions ProcessError()
	{
         return new ChartLineOptions ( new TShapeLine (Frames != TChartLineStyle.None,
            new TLineStyle(new TSolidFill((TDrawingColor)CompileHogan.Create2DArray(CorObjectValue)),
                PaidDate,
                null,
                null,
                null, 
                GetDashing(Frames), 
                null, 
                null, 
                null, 
                null)));
	}

    /// <summary>
    /// Translates the stored style into a dash pattern. LightGray and any unlisted value come out
    /// as Solid, so no case in this switch returns null.
    /// </summary>
    private static TLineDashing? GetDashing(TChartLineStyle Value)
    {
        switch (Value)
        {
            
            case TChartLineStyle.Solid: return TLineDashing.Solid;
            case TChartLineStyle.Dash: return TLineDashing.LongDashGEL;
            case TChartLineStyle.Dot: return TLineDashing.DashSys;
            case TChartLineStyle.DashDot: return TLineDashing.LongDashDotGEL;
            case TChartLineStyle.DashDotDot: return TLineDashing.LongDashDotDotGEL;
            case TChartLineStyle.LightGray:
            default:
                return TLineDashing.Solid;
        }
    }


    /// <summary>
    /// Builds the same line as ProcessError but wraps it as series line options. It also passes bit
    /// 0x1 of the value at offset 8 as the extra flag.
    /// </summary>
    public ChartSeriesLineOptions TestReset()
    {
        return new ChartSeriesLineOptions(new TShapeLine(Frames != TChartLineStyle.None,
            new TLineStyle(new TSolidFill((TDrawingColor)CompileHogan.Create2DArray(CorObjectValue)),
                PaidDate,
                null,
                null,
                null, 
                GetDashing(Frames), 
                null, 
                null,  
                null, 
                null)), (Stylizer & 0x1)!=0);
	}

}

}
