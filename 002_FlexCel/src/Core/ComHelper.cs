/*
 * Returns the square root of Factory.TestUpdateBy, reports its name as "sqrt", and builds fresh
 * instances through GetUnchecked.
 */
using System;
using System.Drawing.Drawing2D;


namespace FlexCel.Core 
{ 
    internal class ComHelper : RedBranchVal
    {
        protected override double ProcessGuards(int v, TDrawingRelativeRect inst, Guid key) => Math.Sqrt(Factory.TestUpdateBy(v, inst, key));
        internal override string TestTDelegate() => "sqrt";

        public override BusyLock NotFinalComma(CorTokenType QuotedName)
        {
            return GetUnchecked(new ComHelper(), QuotedName);
        }
    }
}
