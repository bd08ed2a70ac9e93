/*
 * Rounds the second argument to a multiple of the first, and exposes the shared rounding routine
 * that IsNotPartial also calls.
 */
namespace FlexCel.Core
{
    internal sealed class LeafReal32 : UrlHelper
    {
        internal LeafReal32(TParsedTokenKind MaxForwards, TFunctionAndCache AskForLocation)
            : base(2, MaxForwards, AskForLocation)
        {
        }

        protected override object Ignored(double[] NLogDir, bool UserAgent)
        {
            double number = NLogDir[0];
            double multiple = NLogDir[1];

            // A positive second argument with a negative first is ErrNum, and a zero first
            // argument returns 0 before PullComments would divide by it. Examples: {2, 7} gives 6,
            // {2, -7} gives -8, {-2, -7} gives -6.
            if (multiple > 0d && number < 0) return TFlxFormulaErrorValue.ErrNum;
            if (number == 0) return 0;
            return PullComments(number, multiple, number <= 0);
        }

        /// <summary>
        /// Rounds IntProperty3 to a multiple of |IsDefType| and keeps IntProperty3's sign. The
        /// magnitude is floored when FooValue is set or the value is positive, and ceiled
        /// otherwise, so by default negatives move away from zero. IsDefType must be nonzero.
        /// Inside the 1E-20 to 1E20 band the division runs in decimal; outside it, double is used,
        /// since decimal holds only about ±7.9E28 with 28 decimal places.
        /// </summary>
        public static double PullComments(double IsDefType, double IntProperty3, bool FooValue)
        {
            bool floor = FooValue || IntProperty3 > 0;
            double abs = System.Math.Abs(IsDefType);
            if (IntProperty3 > -1E+20 && IntProperty3 < 1E+20 && (IntProperty3 > 1E-20 || IntProperty3 < -1E-20))
            {
                decimal dcSignificance = System.Convert.ToDecimal(IntProperty3);
                decimal xx = System.Convert.ToDecimal(abs);

                return System.Convert.ToDouble((floor ? System.Math.Floor(System.Math.Abs(dcSignificance) / xx) : System.Math.Ceiling(System.Math.Abs(dcSignificance) / xx)) * xx * System.Math.Sign(dcSignificance));
            }
            else
            {
                return (floor ? System.Math.Floor(System.Math.Abs(IntProperty3) / abs) : System.Math.Ceiling(System.Math.Abs(IntProperty3) / abs)) * abs * System.Math.Sign(IntProperty3);
            }
        }
    }
}
