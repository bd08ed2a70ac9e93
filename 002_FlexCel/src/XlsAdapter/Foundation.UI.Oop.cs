namespace FlexCel.XlsAdapter
{
    internal partial class TDrawing
    {
    }
}
