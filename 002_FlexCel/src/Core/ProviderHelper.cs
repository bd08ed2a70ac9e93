/*
 * Names six int-backed values numbered 0 to 5, with SaveFinished first and DockBarBottom last.
 */
namespace FlexCel.Core
{
    internal enum ProviderHelper : int
    {
        SaveFinished,
        DisposedValue,
        UnknownFailure,
        SumFlushSize,
        SystemCore,
        DockBarBottom
    }
}
