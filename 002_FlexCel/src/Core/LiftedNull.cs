namespace FlexCel.Core
{
    /// <summary>
    /// Returns the area index held by the resolved reference.
    /// </summary>
    internal sealed class LiftedNull: BinderTarget
    {
        internal LiftedNull(int IsFullTrust, Hresult UpdateMD5, SchemaHelper Arbiters): base(IsFullTrust, UpdateMD5, Arbiters)
        {
        }

        internal override object PrimitiveType(TimerData ImageAlign, Product AllNodes, GetQuery WhileToken, SettingsModule InsertionTime, CV_SourceFile ShowTitleBar)
        {
            PartialFilter target;
            object[,] iotaRef = null;
            TFlxFormulaErrorValue err = ConvCast.CSharpName(ImageAlign, AllNodes, InsertionTime, ShowTitleBar, out target, out iotaRef, false);
            if (err != (TFlxFormulaErrorValue)255) return err;

            // A missing target, or an index of zero, is reported as #NULL!.
            if (target == null || target.AdjustLocation == 0) return TFlxFormulaErrorValue.ErrNull;

            return target.AdjustLocation;
        }
    }
}
