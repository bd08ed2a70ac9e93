/*
 * A formula-type cell value that sets the result's NugetFile flag before running the base
 * evaluation; the constructor does not store its IReturn argument.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class FancyReader: IntegralSet
    {
        internal FancyReader(string Branch, TOneCellValue IReturn)
            : base(Branch, TValueType.Formula, -1)
        {
        }
        protected override void HttpGetAsync(int Acc3, int RowCount, int PopCurrentPosition, int GetPos8, GoogleConsumer Registers)
        {
            Registers.NugetFile = true;
            base.HttpGetAsync(Acc3, RowCount, PopCurrentPosition, GetPos8, Registers);
        }
    }
}
