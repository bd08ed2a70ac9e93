/*
 * Holds a LeafModifier together with an int. The constructor sets both, and they are then read as
 * fields.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    class ContainsASrc
    {
        internal LeafModifier LoadFileSymbol;
        internal int JsonTemplate;

        internal ContainsASrc(LeafModifier TheString1, int LastException)
        {
            this.LoadFileSymbol = TheString1;
            this.JsonTemplate = LastException;
        }
    }
}
