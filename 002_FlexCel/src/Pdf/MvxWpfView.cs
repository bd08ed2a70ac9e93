/*
 * Names thirteen int-backed values numbered from 0 (GraphClient) to 12 (NotEnoughQuota); moving or
 * inserting a member renumbers every member after it.
 */
namespace FlexCel.Pdf
{
    internal enum MvxWpfView : int
    {
        GraphClient,
        BlockBlobValue,
        GroupPopup,
        AttributeRole,
        Binding,
        ReadEncoding,
        ButtonCancel,
        DbPathDescr,
        ReadByte,
        ActualMailSent,
        DoWhile,
        VarianceMask,
        NotEnoughQuota
    }
}
