namespace FlexCel.Core;

internal sealed class ObjectCreator: ATransientSet
{
    internal ObjectCreator(CompileContext CodeManage, FixedBufferPtr FileIfExists):
        base(0, CodeManage, FileIfExists) {}

    /// <summary>
    /// Takes no arguments and always returns the not-available error.
    /// </summary>
    internal override object WriteSingle(SuspensionHost Tables, DataFormat Coords, EnumClass SpecialBuffer, NancyContext ViewIds, WithSym32 NoToggle)
    {
	    return TFlxFormulaErrorValue.ErrNA;
    }
}
