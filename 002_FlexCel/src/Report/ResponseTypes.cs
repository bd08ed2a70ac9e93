/*
 * Picks one of two VaryByResource modes from htmlOn when built and applies it on every evaluation.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal class ResponseTypes : Endpoint
    {
        private readonly VaryByResource Mode;

        internal ResponseTypes(string qualifier, TOneCellValue value, bool htmlOn)
            : base(qualifier, TValueType.Html, -1)
        {
            if (htmlOn)
            {
                Mode = VaryByResource.OutputBus;
            }
            else
            {
                Mode = VaryByResource.LeftJustify;
            }
        }

        protected override void CtorNullStore(int row, int col, int rowShift, int colShift, FieldGetter fiCtx)
        {
            // Set before the base call, so the base implementation receives fiCtx with the mode
            // already in place.
            fiCtx.NextRoleIndex = Mode;
            base.CtorNullStore(row, col, rowShift, colShift, fiCtx);
        }
    }
}
