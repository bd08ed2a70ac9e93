using System;
#if (WPF)
using System.Windows;
using System.Windows.Interop;
#else
using System.Drawing.Imaging;
#endif
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
   internal struct SassServices
   {
      internal int Day;
      internal int Month;
      internal int Year;

      internal SassServices(int aYear, int aMonth, int aDay)
      {
         Year = aYear;
         Month = aMonth;
         Day = aDay;
      }

      internal SassServices(DateTime d)
      {
         Year = d.Year;
         Month = d.Month;
         Day = d.Day;
      }

      public static implicit operator DateTime(SassServices ymd)
      {
         return new DateTime(ymd.Year, ymd.Month, ymd.Day);
      }

      public static implicit operator SassServices(DateTime d)
      {
         return new SassServices(d.Year, d.Month, d.Day);
      }

      public double GetMvid(SassServices BaseDate)
      {
         return ((Year - BaseDate.Year) * 360.0 + (Month - BaseDate.Month) * 30.0 + (Day - BaseDate.Day));
      }

   }
}
