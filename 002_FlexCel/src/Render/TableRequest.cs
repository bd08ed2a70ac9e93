/*
 * Twelve named values with default numbering, so they run from 0 through 11.
 */
namespace FlexCel.Render
{
    internal enum TableRequest
    {
        RawContent,
        VariableRole,
        RecursionDepth,
        CorModule,
        UpdateBuilder,
        UnaryPlus,
        KnownTypes,
        Extern,
        DaysOfMonth,
        Secret,
        Committed2,
        ShowHelpJson,
    }
}
