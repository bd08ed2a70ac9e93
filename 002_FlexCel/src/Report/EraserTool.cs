/*
 * Base element for report processing with virtual hooks that GenContext calls on each replacement.
 * ParseAtt passes its token to the inherited ApplyInputType, and the other four hooks do nothing
 * unless a subclass overrides them.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class EraserTool: LeafPointer
    {
        internal EraserTool(FuncLogManager sourceDoc) : base(sourceDoc)
        {
        }

        internal virtual void ParseAtt(TConstantToken setAtt)
        {
            ApplyInputType(setAtt);
        }

        internal virtual void EnumerateKeys(TXlsCellRange R, int topLevel, int lastRow, ServiceControl parentControl)
        {
        }

        internal virtual void WriteNull(TXlsCellRange R, int topLevel, int lastRow, ServiceControl parentControl)
        {
        }

        internal virtual void TrimStart(string lastPart, string lastCol)
        {
        }

        internal virtual void ReadLocals(int topLevel, int lastRow, JobKey statuses)
        {
        }
    }
}
