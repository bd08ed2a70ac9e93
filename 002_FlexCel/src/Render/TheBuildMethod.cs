/*
 * Pairs a GoogleConsumer reference with an integer; the constructor sets both fields and nothing
 * else.
 */
namespace FlexCel.Render
{
    internal class TheBuildMethod
    {
        internal GoogleConsumer CallVirt;
        internal int InitException;
        internal TheBuildMethod(GoogleConsumer obj, int col)
        {
            CallVirt = obj;
            InitException = col;
            
        }
    }
}
