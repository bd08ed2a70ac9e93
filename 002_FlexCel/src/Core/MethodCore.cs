/*
 * Bundles a two-dimensional CommandB grid with a render-side ActionEndpoint.
 */
namespace FlexCel.Core
{
    internal struct MethodCore
    {
        public CommandB[,] VerticalOffset;
        public FlexCel.Render.ActionEndpoint AttributeName;
    }
}
