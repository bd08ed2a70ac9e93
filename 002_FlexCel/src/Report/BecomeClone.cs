/*
 * Holds settings defaulting to Broker ColorBurn, Dbtype 1, AuthOffset true and ProtectedField
 * OnLastCell; InternalTcp stays zero.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class BecomeClone
	{
        internal PdbScope Broker;
		internal double Dbtype;
		internal int InternalTcp;
		internal bool AuthOffset;
		internal TAutofitMerged ProtectedField;

		internal BecomeClone()
		{
            Broker = PdbScope.ColorBurn;
			Dbtype = 1;
			AuthOffset = true;
            ProtectedField = TAutofitMerged.OnLastCell;
		}
	}

}
