using System;
using System.Xml.Schema;

namespace FlexCel.Core
{
    internal static class XmlCodec
    {
        /// <summary>
        /// Continued-fraction approximation of |value| as numerator/denominator, giving the closest
        /// convergent whose denominator does not exceed the limit. For example, 0.75 with a limit
        /// of 100 gives 3/4. The sign is applied to the numerator.
        /// </summary>
        public static void AtomDollar2(double UnexpectedType, double ExitKind, out double TypeSystem, out double CssClass)
        {
            double a = Math.Abs(UnexpectedType);
            double d = 1d;
            TypeSystem = 1d;
            CssClass = 0d;

            double DxPrev = 0, hp = 1;

            while (true)
            {
                double dx = a % d;
                double x = Math.Floor(a / d);

                double h = CssClass * x + hp;

                // Stops before the denominator would go past the limit, so the previous convergent
                // is kept.
                if (h > ExitKind) break;

                double k = TypeSystem * x + DxPrev;

                DxPrev = TypeSystem;
                hp = CssClass;
                TypeSystem = k;
                CssClass = h;

                // An exact remainder of zero means the fraction is exact and the expansion has
                // ended.
                if (dx == 0) break;

                a = d;
                d = dx;
            }

            if (UnexpectedType < 0) TypeSystem = -TypeSystem;
        }
       
        /// <summary>
        /// When the flag is set, the integer part is split off and only the fraction is
        /// approximated. A negative sign then goes on the whole part unless that is 0; otherwise it
        /// goes on the numerator.
        /// </summary>
        internal static void SchemaChanged(double Numeric, double PartitionKey, bool Rulers, out double StartsLine, out double Formats, out double Verified)
        {
            double a = Math.Abs(Numeric);
            if (Rulers)
            {
                Verified = Math.Floor(a);
                a = a - Verified;
            }
            else Verified = 0;
            AtomDollar2(a, PartitionKey, out StartsLine, out Formats);

            if (Numeric < 0)
            {
                if (Rulers && Verified != 0) Verified = -Verified;
                else StartsLine = -StartsLine;
            }
        }
    }
}
