/*
 * Bundles four values into one struct; the constructor copies each argument into its matching
 * field, and a default instance leaves every field zeroed.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal struct LeafSTMember
    {
         public TFormattingType NewSym;
         public TThemeColor LessThanRole;
         public double NormMultipler;
         public int LogicalNot;

         public LeafSTMember(TFormattingType aNewSym, TThemeColor aLessThanRole, double aNormMultipler, int aLogicalNot)
         {
             NewSym = aNewSym;
             LessThanRole = aLessThanRole;
             NormMultipler = aNormMultipler;
             LogicalNot = aLogicalNot;
         }
    }
}
