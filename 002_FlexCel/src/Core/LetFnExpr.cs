using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class LetFnExpr : StringSegment
    {
        internal LetFnExpr(int DigitsValue, Connection LoggingRules, TheConstructor GotoToken)
            : base(DigitsValue, LoggingRules, GotoToken)
        {
        }

        internal override object HasView(BookSearchItem PaddingBottom, CaseLabel Readers, AfterMapAction ForToken, CompileTask IsDebugging, ToDoCommonUtil IsEndTag)
        {
			// With no argument, the result is the sheet count of the whole workbook.
			if (Endfilter < 1)
			{
				return Readers.SourceFile.SheetCount;
			}
			
			// The position is saved so the argument can be re-evaluated as a value if it is not a
			// reference.
			int pos1 = PaddingBottom.Forward2();
			object o = PaddingBottom.GetBase(Readers, IsDebugging, IsEndTag);
            if (o is TFlxFormulaErrorValue)
            {
                if ((TFlxFormulaErrorValue)o != TFlxFormulaErrorValue.ErrNA) return o;
                PaddingBottom.AssignTest(pos1);
                o = PaddingBottom.OpenWrite(Readers, IsDebugging, IsEndTag);
                // A text argument that is not a valid reference gives #VALUE!, and other values
                // give #N/A.
                if (o is TRichString || o is string) return TFlxFormulaErrorValue.ErrValue;
                return TFlxFormulaErrorValue.ErrNA;
            }

            ConversionType rf = o as ConversionType;
            if (rf != null)
            {
                return 1;
            }

            ConversionType[] ra = o as ConversionType[];
            if (ra != null && ra.Length == 2 && ra[0].BaseClassMap == ra[1].BaseClassMap)
            {
                // A 3D range spans both end sheets. For example, sheets 2 to 4 give 3.
                return Math.Abs(ra[0].LicenseLines - ra[1].LicenseLines) + 1;
            }

            return TFlxFormulaErrorValue.ErrName;
        }
    }
}
