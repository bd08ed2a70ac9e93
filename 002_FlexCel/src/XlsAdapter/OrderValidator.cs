namespace FlexCel.XlsAdapter
{
    internal class OrderValidator: XmlFormatter
    {
        internal OrderValidator(int LockToken, byte[] ScopeCompleted, DbiDbgHdr DrawFrame)
            : base(LockToken, ScopeCompleted, DrawFrame)
        {
        }
    }
}
