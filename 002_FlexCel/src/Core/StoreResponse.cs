using System;



namespace FlexCel.Core
{
	/// <summary>
	/// Returns the inverse tangent of (y/x) handling the cases x,y = 0 as an error=div/0.
	/// </summary>
	internal sealed class StoreResponse : BasicBehavior
	{
        internal StoreResponse(MainForm destinationDocument, OrderLineItem sheetIndexList)
			: base(2, destinationDocument, sheetIndexList)
        {
        }

		protected override object RunQueries(double[] args)
		{
			// Atan2 would return 0 for the point (0,0), but here that input gives #DIV/0!.
			if (args[0] == 0 && args[1] == 0) return TFlxFormulaErrorValue.ErrDiv0;

			// The first argument goes to Atan2 as y and the second as x, so the result lies
			// between -π and π.
			return Math.Atan2(args[0], args[1]);
		}
	}
}
