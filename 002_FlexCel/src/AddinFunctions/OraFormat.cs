#if (WINFORMS)
using System.Windows.Forms;
#endif
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
   internal class OraFormat : EnumValues, IUserDefinedFunctionAggregator
   {

      protected override double Important(double IsSorted, double AlphaOnly)
      {
         return CalculateTotal(IsSorted, AlphaOnly);
      }

      internal static double CalculateTotal(double RealObject, double MoveLayerDown)
      {
         while (RealObject != 0 && MoveLayerDown != 0)
         {
            if (RealObject > MoveLayerDown) RealObject %= MoveLayerDown;
            else MoveLayerDown %= RealObject;
         }
         if (RealObject == 0) return MoveLayerDown;

         return RealObject;
      }
   }
}
