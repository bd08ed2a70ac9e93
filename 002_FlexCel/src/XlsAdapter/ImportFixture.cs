/*
 * Pairs an optional FakeInputNode with a JsonProperty that always exists. ShowNodes builds a new
 * instance from both parts using the given GacInterop. AddAcceptType forwards to both parts.
 * ConvertField adds their counts.
 */
namespace FlexCel.XlsAdapter
{
    internal class ImportFixture
    {
        internal FakeInputNode CacheName;
        internal JsonProperty OnPrepared;

        public ImportFixture()
        {
            OnPrepared = new JsonProperty();
        }

        internal ImportFixture ShowNodes(GacInterop EditMode)
        {
            ImportFixture Result = new ImportFixture();

            Result.CacheName = (FakeInputNode)SortTypeFlag.TimerElapsed(CacheName, EditMode);
            Result.OnPrepared.WriteToSync(OnPrepared, EditMode);

            return Result;
        }

        internal void AddAcceptType(LeafCmplx128 FillColor, JoinConfig PurgingStorage)
        {
            if (CacheName != null) CacheName.ReloadLoaded(FillColor, PurgingStorage, 0);
            OnPrepared.CheckFloat(FillColor, PurgingStorage, 0);
        }

        internal int ConvertField()
        {
            // A null CacheName counts as 0, so only FetchResponse remains.
            return (CacheName == null ? 0 : CacheName.DrawBorder()) + (int)OnPrepared.FetchResponse;
        }

        internal void CastTest()
        {
        }

    }
}
