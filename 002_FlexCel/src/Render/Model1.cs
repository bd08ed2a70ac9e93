/*
 * Pairs a string with an int, both set once by the constructor.
 */
using FlexCel.Core;


namespace FlexCel.Render
{
    class Model1
    {
        internal string RcMonitor;
        internal int Eventbox;

        internal Model1(string OperationState, int InnerRule)
        {
            this.RcMonitor = OperationState;
            this.Eventbox = InnerRule;
        }
    }
}
