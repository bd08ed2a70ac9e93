using System;
#if FRAMEWORK40
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
	/// <summary>
    /// Normdist.
	/// </summary>
    internal sealed class LeafOEM : AnnualCalendar
    {
        #region Constructors
        internal LeafOEM(CompileContext funcType, FixedBufferPtr onFailure):base(4, funcType, onFailure)
		{
		}
		#endregion
        
        internal override object WriteSingle(SuspensionHost CurrentDecorator, DataFormat PreviousVelocity, EnumClass RecentChosenPhases, NancyContext NonProxyDebugger, WithSym32 UserInterface)
        {
            bool cumulated;
            object r0 = CurrentDecorator.AsStream(PreviousVelocity, NonProxyDebugger, UserInterface);
            if (r0 is TFlxFormulaErrorValue) return r0;
            if (!EqualValidator.GetOperation(r0, out cumulated))  return TFlxFormulaErrorValue.ErrValue;

			double stdDev;
			object r1 = CurrentDecorator.AsStream(PreviousVelocity, NonProxyDebugger, UserInterface);
			if (r1 is TFlxFormulaErrorValue) return r1;
			if (!EqualValidator.TestUnixEpoch(r1, out stdDev, PreviousVelocity.CodeManage)) return TFlxFormulaErrorValue.ErrValue;
			if (stdDev <= 0) return TFlxFormulaErrorValue.ErrNum; //#NUM! if standard_dev <= 0
            
            double mean;
            object r2 = CurrentDecorator.AsStream(PreviousVelocity, NonProxyDebugger, UserInterface);
            if (r2 is TFlxFormulaErrorValue) return r2;
            if (!EqualValidator.TestUnixEpoch(r2, out mean, PreviousVelocity.CodeManage)) return TFlxFormulaErrorValue.ErrValue;
            
            double x;
            object r3 = CurrentDecorator.AsStream(PreviousVelocity, NonProxyDebugger, UserInterface);
            if (r3 is TFlxFormulaErrorValue) return r3;
            if (!EqualValidator.TestUnixEpoch(r3, out x, PreviousVelocity.CodeManage)) return TFlxFormulaErrorValue.ErrValue;
			
            //Norm.Dist = 1 / [(stdDev * SQRT(2 * PI())]
            // * exp(- r / (2 * stdDev^2)
            double ret = (x - mean)/stdDev;
            if (cumulated)
                return CompareType(ret);
            else
            {
                double r = ret * ret / 2;
                return 1 / Math.Sqrt(2*Math.PI) / stdDev * Math.Exp(-r);
            }
        }
   	}
}
