/*
 * Reads three arguments in turn as shift, base and p. Any error value is returned unchanged, and
 * ErrValue is returned when an argument does not parse as a number. Shift must be positive and p
 * must lie strictly between 0 and 1, otherwise the result is ErrNum. The result is
 * BlobProperties.OpenBrace(p) scaled by shift and offset by base.
 */
namespace FlexCel.Core
{
	internal sealed class TypeExpr: BlobProperties
	{
		internal TypeExpr(SourceMethod InpcProperty, LabelMarker NonceStrength): base(3, InpcProperty, NonceStrength)
		{
		}

		internal override object ToInt16(GeneralItemDto NestedStruct, AssemblyList IsAtSafePoint, ConferenceInfo SelectionEnd, CecilLoader LastIndexSize, DestObject IsEndOfStream)
		{
			// The three FallbackInvoke calls are read in sequence, so their order fixes which
			// argument is shift, base and p.
			object objShift = NestedStruct.FallbackInvoke(IsAtSafePoint, LastIndexSize, IsEndOfStream);
			if (objShift is TFlxFormulaErrorValue) return objShift;
			double shift;
			if (!ReadAllResult.ParseQuery(objShift, out shift, IsAtSafePoint.OffProperty)) return TFlxFormulaErrorValue.ErrValue;
			if (shift <= 0) return TFlxFormulaErrorValue.ErrNum;

			object objBase = NestedStruct.FallbackInvoke(IsAtSafePoint, LastIndexSize, IsEndOfStream);
			if (objBase is TFlxFormulaErrorValue) return objBase;
			double sbase;
			if (!ReadAllResult.ParseQuery(objBase, out sbase, IsAtSafePoint.OffProperty)) return TFlxFormulaErrorValue.ErrValue;

			object objP = NestedStruct.FallbackInvoke(IsAtSafePoint, LastIndexSize, IsEndOfStream);
			if (objP is TFlxFormulaErrorValue) return objP;
			double p;
			if (!ReadAllResult.ParseQuery(objP, out p, IsAtSafePoint.OffProperty)) return TFlxFormulaErrorValue.ErrValue;
			if (p <= 0 || p >= 1) return TFlxFormulaErrorValue.ErrNum;

			return BlobProperties.OpenBrace(p) * shift + sbase;
		}
	}
}
