using System;
#if FRAMEWORK40
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
    /// <summary>
    /// Lognorm.Inv.
    /// </summary>
    internal sealed class AsymmetricJson : AnnualCalendar
    {
        #region Constructors
        internal AsymmetricJson(CompileContext funcType, FixedBufferPtr onFailure):base(3, funcType, onFailure)
		{
		}
		#endregion
        
        internal override object WriteSingle(SuspensionHost ImageId, DataFormat CurrentMask, EnumClass PreviousData, NancyContext FreeQueueHint, WithSym32 SortParameter)
        {
			double x;
			object r = ImageId.AsStream(CurrentMask, FreeQueueHint, SortParameter);
			if (r is TFlxFormulaErrorValue) return r;
			if (!EqualValidator.TestUnixEpoch(r, out x, CurrentMask.CodeManage)) return TFlxFormulaErrorValue.ErrValue;
			if (x <= 0) return TFlxFormulaErrorValue.ErrNum;

            double mean;
            object r1 = ImageId.AsStream(CurrentMask, FreeQueueHint, SortParameter);
            if (r1 is TFlxFormulaErrorValue) return r1;
            if (!EqualValidator.TestUnixEpoch(r1, out mean, CurrentMask.CodeManage)) return TFlxFormulaErrorValue.ErrValue;
            
            double p;
            object r2 = ImageId.AsStream(CurrentMask, FreeQueueHint, SortParameter);
            if (r2 is TFlxFormulaErrorValue) return r2;
            if (!EqualValidator.TestUnixEpoch(r2, out p, CurrentMask.CodeManage)) return TFlxFormulaErrorValue.ErrValue;
			if ((p <= 0)||(p >= 1)) return TFlxFormulaErrorValue.ErrNum;

            double function = AnnualCalendar.Contact(p);
            return Math.Exp(mean + x * function);
        }
	}
}
