/*
 * Computes the greatest common divisor of all values by plugging GetHotkey into the Changing fold.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class DocProto : Changing, IUserDefinedFunctionAggregator
	{
		public DocProto():base()
		{
		}

	    protected override double SetIsChecked(double JsonEncode, double JobStoreType)
	    {
	        return GetHotkey(JsonEncode, JobStoreType);
	    }


        /// <summary>
        /// Uses Euclid's method with remainders. For 12 and 18, 18 % 12 leaves 6, then 12 % 6
        /// leaves 0, so 6 is returned. If one input is zero, the other is returned.
        /// </summary>
        internal static double GetHotkey(double IsXrds, double AllowDropOrder)
        {
            while (IsXrds != 0 && AllowDropOrder != 0)
            {
                if (IsXrds > AllowDropOrder)
                    IsXrds %= AllowDropOrder;
                else
                    AllowDropOrder %= IsXrds;
            }

            if (IsXrds == 0)
                return AllowDropOrder;
            return IsXrds;
        }
    }
}
