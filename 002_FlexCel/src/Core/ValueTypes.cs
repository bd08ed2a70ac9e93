/*
 * Pairs a string W with an object V, both set through the constructor.
 */
namespace FlexCel.Core
{
    internal struct ValueTypes
    {
        public string W;
        public object V;
        public ValueTypes(string w, object v)
        {
            W = w;
            V = v;
        }
    }
}
