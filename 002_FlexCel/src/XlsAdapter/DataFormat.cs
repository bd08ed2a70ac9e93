/*
 * Holds ten related values that are passed around together; the parameterless constructor leaves
 * every field at its default, and the other constructor sets all ten at once.
 */
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class DataFormat
    {
        internal int Upgrade;
        internal MyEndpoint OriginalStart;
        internal InventoryItem LogicAnd;
        internal GenericItem Button2;
        internal OAuthPrincipal SyncingDown;
        internal LeafReal32 Thoroughfare;
        internal AMapEntry CurrentFrame;
        internal TileEffect NoStream;
        internal WCount TypeDefinition;
        internal FileCheckpoint ThunkFields;

        internal DataFormat()
        {
        }
        internal DataFormat(int CatchToken, MyEndpoint UserMapper, InventoryItem NumberUpdated, GenericItem HeaderFontSize, OAuthPrincipal OnFailure, LeafReal32 VisibilityMask, AMapEntry Assistant, TileEffect StartingFrom, FileCheckpoint AdditionalKeys, WCount Workspace)
        {
            Upgrade = CatchToken;
            OriginalStart = UserMapper;
            LogicAnd = NumberUpdated;
            Button2 = HeaderFontSize;
            SyncingDown = OnFailure;
            Thoroughfare = VisibilityMask;
            CurrentFrame = Assistant;
            NoStream = StartingFrom;
            // The parameter order differs from the field order: the ninth argument fills
            // ThunkFields and the last one fills TypeDefinition.
            TypeDefinition = Workspace;
            ThunkFields = AdditionalKeys;
        }
    }
}
