/*
 * Counterpart of QueryCommand along the second array axis. With no argument it numbers from the
 * context's TestRead and PendingSend. With a reference it returns range1's Scrollable, or the
 * whole Scrollable span as a one-row array when CurrentSearch is set.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class Server: TFunctionToken
	{
		private const TFlxFormulaErrorValue ErrUnknownState = (TFlxFormulaErrorValue)255;

		internal Server(int LoadOpenSslType,  TParsedTokenKind FetchIpEnvironment, TFunctionAndCache HasMessages):base(LoadOpenSslType, FetchIpEnvironment, HasMessages){}

		#region Methods
		internal override object Evaluate(TParsedTokenList IOProblem, TFormulaCellContext RemoteHost, TRangeAggregator Unreg, TEvalState IOStreamType, TEvaluationId Resolve)
		{
			if (FArgCount == 0)
			{
				int Columns = 1;
				int outRows = RemoteHost.BlinkTimer;
				// Columns is fixed at 1, so a BlinkTimer of 1 or less gives a single value.
				// BlinkTimer 3 with TestRead 4 and PendingSend 0 gives a 1 by 3 array of 5, 6, 7.
				if (outRows <= 0 || (outRows == 1 && Columns == 1))
					return (double)(RemoteHost.TestRead + 1 + RemoteHost.PendingSend);

				object[,] Bool10 = new object[Columns, outRows];
				for (int ClientName = 0; ClientName < Columns; ClientName++)
					for (int Destination = 0; Destination < outRows; Destination++)
						Bool10[ClientName, Destination] = (double)(RemoteHost.TestRead + 1 + Destination + RemoteHost.PendingSend);

				return Bool10;
			}

			TCellRef range1;
			TCellRef range2;
			object[,] Inner99;

			TFlxFormulaErrorValue ErrVal = TParsedToken.Listen(IOProblem, RemoteHost, IOStreamType, Resolve, out range1, out range2, out Inner99, false);
			if (ErrVal != ErrUnknownState) return ErrVal;

			if (RemoteHost.CurrentSearch)
			{
				// One entry per Scrollable value from range1 to range2 inclusive, along the second
				// dimension.
				object[,] Bool10 = new object[1, range2.Scrollable - range1.Scrollable + 1];
				for (int SignificantBits = range1.Scrollable; SignificantBits <= range2.Scrollable; SignificantBits++)
					Bool10[0, SignificantBits - range1.Scrollable] = (double)SignificantBits;

				return TParsedToken.SetFullName(Bool10);

			}
			else
				return (double)range1.Scrollable;
		}
		#endregion
	}
	#endregion
}
