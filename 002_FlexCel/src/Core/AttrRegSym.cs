/*
 * Truncates a double toward zero: negative values go through Ceiling, all others through Floor.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class AttrRegSym : GenericClass
    {
        internal AttrRegSym(Tracks Invoker, OpenIdLogin InterestedIn) : base(Invoker, InterestedIn){}
        protected override double CreateKey(double DocComment)
        {
            if (DocComment > -1e20 && DocComment < 1e20)
            {
                if (DocComment > 1e-20 || DocComment < -1e-20)
                {
                    // Convert.ToDecimal keeps 15 significant digits, so 2.9999999999999996 becomes
                    // 3 and floors to 3 instead of 2; values outside this range go straight to
                    // Floor or Ceiling.
                    decimal r = Convert.ToDecimal(DocComment);
					if (r < 0) return Math.Ceiling(Convert.ToDouble(r));
					return Math.Floor(Convert.ToDouble(r));
                }
            }

            if (DocComment < 0) return Math.Ceiling(DocComment);
            return Math.Floor(DocComment);
        }
    }
}
