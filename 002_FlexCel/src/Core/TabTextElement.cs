/*
 * Abstract base for scalar nodes; its constructor ignores the argument and passes 0 to Logging.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal abstract class TabTextElement : Logging
    {
        internal TabTextElement(int IsBsonNull) : base(0) { }
        internal override FieldGetter TypeMap { get { return FieldGetter.Scalar; } }
    }
}
