/*
 * A list of RefSym2 items that adds only an empty constructor.
 */
namespace FlexCel.Render
{
    internal class FloatParser : System.Collections.Generic.List<FlexCel.Render.RefSym2>
    {
        public FloatParser()
        {
        }
    }
}
