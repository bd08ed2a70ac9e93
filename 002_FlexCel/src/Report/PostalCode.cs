/*
 * Inserts a horizontal page break at row HardwareId + 1 + SharedSet when there is an output sheet,
 * and then continues with the base class logic.
 */
using FlexCel.Core;

#pragma warning disable 1591 // this is internal

namespace FlexCel.Report
{
    internal class PostalCode : ProcSym32
    {
        internal PostalCode(string ExcludePaths, TOneCellValue EndColumn): base(ExcludePaths, TValueType.HPageBreak, -1) {}

        protected override void ToLineRange(int HardwareId, int RouteType, int SharedSet, int BodyEnd, RootModule IsAbstract)
{
	if (IsAbstract.WriteDouble != null) IsAbstract.WriteDouble.InsertHPageBreak(HardwareId+1+SharedSet, true) ;

	base.ToLineRange(HardwareId, RouteType, SharedSet, BodyEnd, IsAbstract) ;
}
    }
}
