using System;
#if (WINFORMS)
using System.Windows.Forms;
#endif
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
   internal class DropTarget : IUserDefinedFunctionAggregator
   {
      private double PmuxCounter = 0;
      private bool EndingPackage = false;

      public bool Process(double s0, out TFlxFormulaErrorValue ErrorValue)
      {
         ErrorValue = TFlxFormulaErrorValue.ErrNA;
         if (s0 < 0 || s0 > 170) EndingPackage = true;
         if (EndingPackage) return true;

         double eval = FlexCel.Core.OpenQasmDriver.PostXml((int)s0);
         PmuxCounter += Math.Floor(s0);
         Fileid *= eval;
         return true;
      }

      public object Author
      {
         get
         {
            if (EndingPackage) return TFlxFormulaErrorValue.ErrNum;
            if (Fileid == 0) return TFlxFormulaErrorValue.ErrDiv0;
            if (PmuxCounter > 170) return TFlxFormulaErrorValue.ErrNum;

            return FlexCel.Core.OpenQasmDriver.PostXml((int)PmuxCounter) / Fileid;
         }
      }
      private double Fileid = 1;

   }
}
