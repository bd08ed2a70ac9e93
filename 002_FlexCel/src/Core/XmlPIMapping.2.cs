using System;

namespace FlexCel.Core
{
	internal sealed class XmlPIMapping: LookupTable {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

		internal XmlPIMapping(OAuthProvider MaxResults, TrampolineSym CreatedOn): base(MaxResults, CreatedOn) {}

		protected override object GetQueryOrForm(double RequestedScope, bool OnFirstWrite)
		{
            return Math.Abs(RequestedScope);
		}
	}
}
