/*
 * Wraps a long value with a level byte. The two-argument constructor sets IsInitialized to true;
 * the one-argument constructor leaves it false with the level at 0.
 */
namespace FlexCel.Pdf
{
    internal struct BusyManager
    {
        public readonly long SemErr;
        public readonly byte TraceLevel;
        public bool IsInitialized;

        public BusyManager(long aValue)
        {
            SemErr = aValue;
            TraceLevel = 0;
            IsInitialized = false;
        }

        public BusyManager(long aValue, byte aLevel)
        {
            SemErr = aValue;
            TraceLevel = aLevel;
            IsInitialized = true;
        }
    }
}
