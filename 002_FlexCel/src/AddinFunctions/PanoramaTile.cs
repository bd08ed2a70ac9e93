#if (WINFORMS)
using System.Windows.Forms;
#endif
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
   internal class PanoramaTile : EnumValues, IUserDefinedFunctionAggregator
   {

      protected override double Important(double ConventionPack, double PauseRequested)
      {
         double m = OraFormat.CalculateTotal(ConventionPack, PauseRequested);
         if (m == 0) return 0;
         return ConventionPack * PauseRequested / m;
      }
   }
}
