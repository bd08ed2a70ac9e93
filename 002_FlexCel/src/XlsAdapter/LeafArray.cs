/*
 * An immutable set of four flags, each fixed by the constructor.
 */
namespace FlexCel.XlsAdapter
{
    internal struct LeafArray
    {
        public readonly bool StateError;
        public readonly bool OldBinary;
        public readonly bool RetryWith;
        public readonly bool CorEval;

        public LeafArray(bool stateError, bool oldBinary, bool retryWith, bool corEval)
        {
            StateError = stateError;
            OldBinary = oldBinary;
            RetryWith = retryWith;
            CorEval = corEval;
        }
    }
}
