using System;
#if (WINFORMS)
using System.Windows.Forms;
#endif
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
   internal static class SubDictionary
   {
      internal static object AddWarningOnly(ExcelFile xls, object[] args, int start, out TDayCountBasis dcb)
      {
         dcb = TDayCountBasis.UsPsa30_360;
         double db = 0;
         if (args.Length > start)
         {
            TFlxFormulaErrorValue ErrorValue;
            if (!TUserDefinedFunction.TryGetDouble(xls, args[start], out db, out ErrorValue)) return ErrorValue;
            db = Math.Floor(db);
         }

         if (db < 0 || db > 4) return TFlxFormulaErrorValue.ErrNum;
         dcb = (TDayCountBasis)(int)db;
         return null;
      }
   }
}
