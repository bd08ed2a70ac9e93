/*
 * Named values 0 through 5 plus 1000 and 1001, declared out of numeric order.
 */
namespace FlexCel.Report
{
    internal enum DMDSLBase
    {
        Int32Null = 1000,
        TheParent = 2,
        ProvRsaFull = 4,
        NextMsgId = 3,
        TokenCookieKey = 5,
        ContextMock = 0,
        NewVisualLines = 1,
        DtoParent = 1001,
    }
}
