/*
 * Reads data at fixed offsets past Latest from the base storage: a 19-bit number at Latest + 2 and
 * a TextResponse filled from Latest + 12.
 */
namespace FlexCel.XlsAdapter
{
    internal class PutUserData: OAuthToken
    {
        private readonly int Latest;

        internal PutUserData(int EndExpression, byte[] AgeSpecified, int CallbackUri, DebuggerObject CanTransform): base(EndExpression, AgeSpecified, CanTransform)
        {
            Latest = CallbackUri;
        }

        /// <summary>
        /// Drops the lowest bit and keeps the next 19.
        /// </summary>
        internal int Friends => (GetThisValue(checked(Latest + 2)) >> 1) & 0x7FFFF;

        internal TextResponse ParseElements()
        {
            TextResponse Ret = new TextResponse(513, true, true, false, true);
            Ret.ToBigInteger(this, checked(Latest + 12));
            return Ret;
        }
    }
}
