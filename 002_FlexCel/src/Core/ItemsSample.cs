using System;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    /// <summary>
    /// With no argument returns the workbook's sheet count. With an argument returns 1 for a single
    /// reference, or the number of sheets spanned by a 3D range.
    /// </summary>
    internal sealed class ItemsSample : BooksService
    {
        internal ItemsSample(int Quoting, MouseLLHook UnsavedValue, ThreadScope ProcessName) : base(Quoting, UnsavedValue, ProcessName) { }

        internal override object ConsoleOutTest(BsonTypeMapper Briefcase, SimpleList ActiveEvals, TypeConverter NamespaceName, 
            ModelDto3 HeaderView, Migration Guilty)
        {
            if (FakeControl < 1) return ActiveEvals.HttpPortJson.SheetCount;

            // The error handling mode is saved so it can be restored before the argument is
            // evaluated again as a plain value.
            int errorkind = Briefcase.ParseOptions();

            object dest = Briefcase.GetSources(ActiveEvals, HeaderView, Guilty);
            if (dest is TFlxFormulaErrorValue)
            {
                if ((TFlxFormulaErrorValue)dest != TFlxFormulaErrorValue.ErrNA) return dest;
                Briefcase.WithOptions(errorkind);
                dest = Briefcase.OnKeyInputEnd(ActiveEvals, HeaderView, Guilty);
                
                // When the argument is not a reference, text gives #VALUE! and anything else gives
                // #N/A.
                if (dest is TRichString || dest is string) return TFlxFormulaErrorValue.ErrValue;
                return TFlxFormulaErrorValue.ErrNA;
            }

            ConversionType TheRef = dest as ConversionType;
            if (TheRef != null) return 1;

            ConversionType[] TheRef2 = dest as ConversionType[];
            if (TheRef2 != null)
            {
                if (TheRef2.Length != 2 || TheRef2[0].OneNote != TheRef2[1].OneNote) return TFlxFormulaErrorValue.ErrName;
                // For example a range from sheet 2 to sheet 5 gives 4; the order of the two sheets
                // does not matter.
                return Math.Abs(TheRef2[0].Verbatim - TheRef2[1].Verbatim) + 1;
            }
            return TFlxFormulaErrorValue.ErrName;
        }
    }
}
