/*
 * Rounds a number to a multiple through LeafReal32.PullComments, taking one to three numeric
 * arguments whose positions in the array decide their roles.
 */
namespace FlexCel.Core
{
    internal sealed class IsNotPartial : ThreadIDHelper
    {
        internal IsNotPartial(int LocalInfo, TParsedTokenKind IndexBounds, TFunctionAndCache Delete)
            : base(LocalInfo, IndexBounds, Delete)
        {
        }

        /// <summary>
        /// With three values, index 2 is the number, index 1 the step, and a nonzero index 0 forces
        /// rounding toward zero; with two, index 1 is the number and index 0 the step; with one,
        /// the step is 1. A zero step or number returns 0, which also keeps PullComments from
        /// dividing by zero. Example: {-2.5} gives -3.
        /// </summary>
        protected override object Ignored(double[] Algorithm, bool FormValues)
        {
            double sig;
            double multiple = 1;
            bool roundDown = false;
            if (Algorithm.Length > 2)
            {
                sig = Algorithm[2];
                multiple = Algorithm[1];
                roundDown = Algorithm[0] != 0.0;
            }
            else if (Algorithm.Length > 1)
            {
                sig = Algorithm[1];
                multiple = Algorithm[0];
            }
            else
            {
                sig = Algorithm[0];
            }

            if (multiple == 0) return 0;
            if (sig == 0) return 0;
            return LeafReal32.PullComments(multiple, sig, roundDown);
        }
    }
}
