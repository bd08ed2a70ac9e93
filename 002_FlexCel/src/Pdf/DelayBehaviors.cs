/*
 * Holds a public uint and a ushort array, which GetThisValue stores by reference.
 */
namespace FlexCel.Pdf
{
    internal class DelayBehaviors
    {
        public uint DatabaseStatus;

        private ushort[] NoDataMarker;

		internal void GetThisValue(ushort[] SemicolonToken)
		{
			NoDataMarker = SemicolonToken;
		}
    }
}
