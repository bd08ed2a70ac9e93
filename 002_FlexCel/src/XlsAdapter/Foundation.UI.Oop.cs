namespace FlexCel.XlsAdapter
{
    internal partial class ManProcSymMips
    {
    }
}
