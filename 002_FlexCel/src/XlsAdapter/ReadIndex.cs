/*
 * Groups fields used together, and ObjectsToParse creates its InvalidFilter2 on first read.
 */
namespace FlexCel.XlsAdapter
{
    internal struct ReadIndex
    {
        internal SyntaxError VboxInputSpin;
        internal int Metadata;
        InvalidFilter2 LocalConstant;
        internal ThreadScope TheTarget;

        public ThunkSym32 LicenseFile;
        public int EmptyVersion;

        public bool TaskOfT;

        internal InvalidFilter2 ObjectsToParse
        {
            get
            {
                // ReadIndex is a struct, so the new object is stored only in the copy this getter
                // runs on.
                if (LocalConstant == null) LocalConstant = new InvalidFilter2();
                return LocalConstant;
            }

        }
        internal LoadStopped OutputEncoding;
    }
}
