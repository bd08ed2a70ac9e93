/*
 * Orders cell values for sorting; the two shared instances cover the 1900 and 1904 date systems.
 * Both values are first converted with ConvertToAllowedObject. Nulls then come after everything,
 * so Compare(null, 5) returns 1. Formula errors come after other values and are ordered among
 * themselves by numeric code. All other values are compared by EqualValidator.TestDecode.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
    internal class ScriptHost : IComparer
    {
        private readonly bool Dates1904;

        internal ScriptHost(bool dates1904)
        {
            Dates1904 = dates1904;
        }

        public int Compare(object x, object y)
        {
            x = TExcelTypes.ConvertToAllowedObject(x, Dates1904);
            y = TExcelTypes.ConvertToAllowedObject(y, Dates1904);

            if (x == null)
            {
                if (y == null) return 0;
                return 1;
            }

            if (y == null)
                return -1;

            if (x is TFlxFormulaErrorValue)
            {
                if (y is TFlxFormulaErrorValue) return ((int)x).CompareTo((int)y);
                return 1;
            }

            if (y is TFlxFormulaErrorValue)
                return -1;

            TFlxFormulaErrorValue e;
            int r = EqualValidator.TestDecode(x, y, out e);
            // The TestDecode result is used only when it reports the 0xff code; any other code
            // makes the values compare equal.
            if (e == (TFlxFormulaErrorValue)0xff)
                return r;
            return 0;
        }


        internal static readonly ScriptHost Dates1900Comparer = new ScriptHost(false);
        internal static readonly ScriptHost Dates1904Comparer = new ScriptHost(true);
    }
}
