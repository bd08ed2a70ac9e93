using System;
#if (WINFORMS)
using System.Windows.Forms;
#endif
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
   internal class LineManager : IUserDefinedFunctionAggregator
   {
      private double FL;
      private double Fn;
      private double Ff;
      private double Fc = 0;
      private double Cn = 0;

      public LineManager(double l, double n, double f)
      {
         FL = l; Fn = n; Ff = f;
      }

      public bool Process(double s0, out TFlxFormulaErrorValue ErrorValue)
      {
         ErrorValue = TFlxFormulaErrorValue.ErrNA;
         double ci = s0 * Math.Pow(FL, Fn + Cn * Ff);
         if (double.IsNaN(ci)) ci = 0;
         Fc += ci;
         Cn++;
         return true;        
      }

      public object AliasToken
      {
         get
         {
            if (Cn == 0) return TFlxFormulaErrorValue.ErrNA;
            return Fc;
         }
      }
   }
}
