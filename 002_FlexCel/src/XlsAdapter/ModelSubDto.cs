using System;
#if !(MONOTOUCH || COREBUILD)
#endif

#if FULLYMANAGED
using FlexCel.Core;
#else
using FlexCel.Core;
#endif
namespace FlexCel.XlsAdapter
{
    internal sealed class ModelSubDto : IDisposable
    {
        readonly MongoIndex KeyServiceName;
        internal ModelSubDto(MongoIndex SortDirection)
        {
            SortDirection.IsNullOrBlank();
            KeyServiceName = SortDirection;
        }

        public void Dispose()
        {
            if (KeyServiceName != null)
                KeyServiceName.EvenPow();
            GC.SuppressFinalize(this);
        }

    }
}
