/*
 * Two ushort fields plus a VectorExpr array: RemoveNode allocates the array with null slots, and
 * Authenticated stores one element at an index.
 */
namespace FlexCel.Pdf
{
    internal class ObjectId
    {
        internal ushort AcceptRanges;
        internal ushort Schema;
        internal VectorExpr[] IsDateTime;

        public void RemoveNode(int RouteParam)
        {
            // Calling this again drops every earlier entry.
            IsDateTime = new VectorExpr[RouteParam];
        }

        public void Authenticated(int AllEvents, VectorExpr IsEmbeded)
        {
            IsDateTime[AllEvents] = IsEmbeded;
        }
    }
}
