/*
 * Area chart group whose copy, made by UpdateStates and returned by UseNancy, is filled entirely
 * by the base UnscalePoint.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class LabelSym32 : TXlsxAreaChartBase
{
    public LabelSym32 UpdateStates()
    {
        LabelSym32 result = new LabelSym32();
        UnscalePoint(result);
        return result;
    }
    public override TChartGroupBase UseNancy()
    {
        return UpdateStates();
    }
}
