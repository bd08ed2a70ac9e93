using System;
#if !(MONOTOUCH || COREBUILD)
#endif

namespace FlexCel.XlsAdapter
{
    class Supplier
    {
        internal Int32 AvailWorkers;
        internal UInt32 UsingAliases;
        internal ReliefEffect TexCoords;

        internal Supplier()
        {
            AvailWorkers = -1;
            UsingAliases = 0;
            TexCoords = new ReliefEffect();
        }
    }
}
