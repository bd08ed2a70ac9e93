using System;


#if (FRAMEWORK30 || COMPACTFRAMEWORK || WPF || NETCOREAPP)
#endif
namespace FlexCel.Core
{
    internal sealed class ExpectedMail : Client1
    {
        private readonly ChangePassword Formula;
        private readonly DoubleOps Context;
        private readonly int Offset;

        internal ExpectedMail(ChangePassword aFormula, ExcelFile Xls, int SheetIndex, Nested Range, int aOffset)
        {
            Formula = aFormula;
            Context = new DoubleOps(Xls, SheetIndex, Range.UriBaseV2, Range.WriterField, Range.FileExtension, Range.RaiseEvent, 0, 0, false);
            Offset = aOffset + 1;
        }

        internal override bool Unindent(ExcelFile Xls, TEvalState Data, CodeTimer Timer, int Index1, int Index2)
        {
            Context.CodeWrite = Index2 - Offset;
            bool Result;
            if (!NotFound.TestUpdate(Formula.IsInline(Context, Data, Timer), out Result)) return false;
            return Result;
        }
    }
}
