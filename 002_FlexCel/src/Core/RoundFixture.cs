/*
 * Supplies one shared instance, Linsiz, of a two-argument operation whose ValueUser is
 * Sentinel.FieldRefName and whose result is the sum of its two numbers.
 */
namespace FlexCel.Core
{
    internal sealed class RoundFixture : Model5
    {
        internal static readonly RoundFixture Linsiz = new RoundFixture();
        private RoundFixture()
            : base(2)
        {
        }

        internal override Sentinel ValueUser
        {
            get
            {
                return Sentinel.FieldRefName;
            }
        }

        protected override object CreateKeyInput(double MatchLength, double LoadedTriggers)
        {
            return MatchLength + LoadedTriggers;
        }
    }
}
