using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class Changing: TFunctionToken
	{
		private const TFlxFormulaErrorValue ErrUnknownState = (TFlxFormulaErrorValue)255;

		internal Changing(int IOQueue,  TParsedTokenKind WaitForDebugger, TFunctionAndCache MaxHttpConnectionsPerServer):base(IOQueue, WaitForDebugger, MaxHttpConnectionsPerServer){}

		#region Methods
		internal override object Evaluate(TParsedTokenList XmlString2, TFormulaCellContext AllowOd, TRangeAggregator GlobalData, TEvalState TimeToRun, TEvaluationId InnerPort)
		{
			DocumentLine range1;
			object[,] Inner994 = null;
			TFlxFormulaErrorValue ErrVal = TParsedToken.DecompileNodes(XmlString2, AllowOd, TimeToRun, InnerPort, out range1, out Inner994, false);
			// Any value other than the 255 sentinel is an error from the resolver and is returned
			// unchanged.
			if (ErrVal != ErrUnknownState) return ErrVal;

			if (range1 == null || range1.AssetFilenames == 0)
				return TFlxFormulaErrorValue.ErrNull;
			else
				return range1.AssetFilenames;
		}
		#endregion
	}
	#endregion
}
