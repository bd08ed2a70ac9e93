using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Raises the number to the power.
    /// </summary>
    internal sealed class Output3 : PersonalInfo
    {
        internal Output3(TracedNode ItemsSource, AuthorityFake IsDirty) : base(2, ItemsSource, IsDirty) { }
        protected override object BinaryFold(double[] HttpGone, bool CurrentPolicy)
        {
            // Arguments are reversed, so index 1 is the base and index 0 the exponent.
            return Math.Pow(HttpGone[1], HttpGone[0]);
        }
    }
}
