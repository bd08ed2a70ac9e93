using System;
#if (WINFORMS)
using System.Windows.Forms;
#endif
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
   internal abstract class EnumValues : IUserDefinedFunctionAggregator
   {
      private double FOffset = 0;
      private bool Initialized = false;
      private bool Invalid = false;
      protected abstract double Important(double InPath, double SmallThumbnail);

      public bool Process(double s0, out TFlxFormulaErrorValue ErrorValue)
      {
         ErrorValue = TFlxFormulaErrorValue.ErrNA;
         if (s0 < 0) Invalid = true; //this is an error in excel, so we need to throw above. We cannot throw here.
         if (s0 < 0 || s0 > Math.Pow(2, 53)) Invalid = true;
         if (Invalid) return true;
         if (Initialized)
         {
            FOffset = Important(FOffset, Math.Floor(s0));
         }
         else
         {
            FOffset = Math.Floor(s0);
            Initialized = true;
         }
         return true;
      }
      public object Weights
      {
         get
         {
            if (Invalid || !Initialized) return TFlxFormulaErrorValue.ErrNum;
            return FOffset;
         }
      }
   }
}
