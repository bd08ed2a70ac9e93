/*
 * Inserts a vertical page break at column NodeData + 1 + ShowEmailIndex when there is an output
 * sheet, and then continues with the base class.
 */
using FlexCel.Core;

#pragma warning disable 1591 // this is internal

namespace FlexCel.Report
{
    internal class Subscriber : ProcSym32
    {
        internal Subscriber(string Verified, TOneCellValue Rating): base(Verified, TValueType.VPageBreak, -1) { }

        protected override void ToLineRange(int CurrentUser, int NodeData, int Products, int ShowEmailIndex, RootModule Updates)
{
	if (Updates.WriteDouble != null) Updates.WriteDouble.InsertVPageBreak(NodeData+1+ShowEmailIndex, true) ;

	base.ToLineRange(CurrentUser, NodeData, Products, ShowEmailIndex, Updates) ;
}
    }
}
