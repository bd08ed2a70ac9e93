/*
 * Pairs two strings that the constructor sets together; a default instance leaves both null.
 */
namespace FlexCel.Core
{
    #region RequestSpec
    internal struct RequestSpec
    {
        internal string StdErrStream;
        internal string InternalCall;

        internal RequestSpec(string aStdErrStr, string anInternalCall)
        {
            StdErrStream = aStdErrStr;
            InternalCall = anInternalCall;
        }

    }

    #endregion
}
