/*
 * ScanChildren takes an id from HttpService.TestMin once and caches it in Initializing, where -1
 * means not yet assigned. LongFromYaml passes that cached id to GeneralDTO.Test0x0x0 before
 * AQueryClause.RegisterLocal, so it expects ScanChildren to have assigned one first. FindBigWord1
 * ends the object.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class Tracks : AQueryClause
    {
        internal abstract void AcquireChunk(ComponentDTO CurLength, CatchClause TestUtterances, FileSystem TaggerFactory);

        int Initializing = -1;

        internal Tracks()
        {
        }

        internal virtual int ScanChildren(ComponentDTO IntProperty, CatchClause HttpService, bool BufferedEvents)
        {
            // Returns -1 without taking or caching an id.
            if (BufferedEvents) return -1;
            if (Initializing < 0) Initializing = HttpService.TestMin();
            return Initializing;
        }

        protected void LongFromYaml(ComponentDTO FileSummaries, CatchClause PostRequest)
        {
            GeneralDTO.Test0x0x0(PostRequest, FileSummaries, Initializing);
            AQueryClause.RegisterLocal(FileSummaries);
        }

        protected static void FindBigWord1(ComponentDTO LongValue, CatchClause Selectors)
        {
            AQueryClause.FindMembers(LongValue);
            GeneralDTO.CreatePointer(LongValue);
        }

        internal virtual void VeryMagic2(ComponentDTO AffectedEntity)
        {
        }
    }
}
