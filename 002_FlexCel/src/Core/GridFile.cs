namespace FlexCel.Core
{
    internal sealed class GridFile: MatchMode
    {
        internal GridFile(ProxyDetector UpdateObject, JsonFormatter ExternalHttpIp): base(UpdateObject, ExternalHttpIp)
        {
        }

        /// <summary>
        /// Returns the magnitude; NaN stays NaN, and no error value is ever produced here.
        /// </summary>
        protected override object SwitchMode3(double ValuePlusOne, bool ReservedSeats)
        {
            return System.Math.Abs(ValuePlusOne);
        }
    }
}
