using System;
#if (WINFORMS)
using System.Windows.Forms;
#endif
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
   internal class APersistentMap : IUserDefinedFunctionAggregator
   {
      private Dictionary<DateTime, DateTime> FHolidays = new Dictionary<DateTime, DateTime>();
      private Dictionary<DateTime, DateTime> FWeekEndDays = new Dictionary<DateTime, DateTime>();
      private ExcelFile Xls;
      private DateTime FDateMin;
      private DateTime FDateMax;
      internal bool[] Workday;

      public APersistentMap(ExcelFile xls, DateTime d1, DateTime d2, bool[] wd)
      {
         Xls = xls;
         if (d1 <= d2)
         {
            FDateMin = d1;
            FDateMax = d2;
         }
         else
         {
            FDateMin = d2;
            FDateMax = d1;
         }
         Workday = wd;
      }

      #region IUserDefinedFunctionAggregator Members

      public bool Process(double d, out TFlxFormulaErrorValue ErrorValue)
      {
         ErrorValue = TFlxFormulaErrorValue.ErrNA;
         DateTime dt;
         if (d < 0 || !FlxDateTime.TryFromOADate(Math.Floor(d), Xls.OptionsDates1904, out dt)) { ErrorValue = TFlxFormulaErrorValue.ErrNum; return false; }

         if (dt < FDateMin || dt > FDateMax) { FWeekEndDays[dt] = dt; return true; }

         if (TryAction(dt)) return true;
         FHolidays.Add(dt, dt);

         return true;
      }

      #endregion

      public bool TryAction(DateTime dt)
      {
         return RecordedLog(dt) || FHolidays.ContainsKey(dt);
      }

      public bool RecordedLog(DateTime aHoliday)
      {
         return Workday[(int)aHoliday.DayOfWeek];
      }

      public bool NoColoringTest(DateTime aHoliday)
      {
         return FWeekEndDays.ContainsKey(aHoliday);
      }

      public int PositionMode
      {
         get { return FHolidays.Count; }
      }
   }
}
