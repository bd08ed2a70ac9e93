using FlexCel.Core;

#if (MONOTOUCH || ANDROID)
#else
#endif

namespace FlexCel.Pdf
{
    internal class BlobHeapBuffer : StubNode, IPdfTeardownTagger, IPdfTagger
    {

        public BlobHeapBuffer(LazyInit ExecutingJobs, CustomProfile1 CallLocation, AddWriter DefaultTag)
            : base(ExecutingJobs, CallLocation, DefaultTag)
        {
        }

    }
}
