/*
 * Declares a pair of unsigned values and four collection types that add nothing beyond their base
 * Dictionary or List; only ListItem sets an initial capacity.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    /// <summary>
    /// A struct, so values read from LinearRetry are copies; changing a field needs the entry to be
    /// stored again.
    /// </summary>
    struct PricedOrder
    {
        internal uint BuildAccess;
        internal uint AgentVar;

        internal PricedOrder(uint UserQuestion, uint MarkerType)
        {
            this.BuildAccess = UserQuestion;
            this.AgentVar = MarkerType;
        }
    }

    internal sealed class LinearRetry: Dictionary<string, PricedOrder>
    {
        public LinearRetry():base()
        {
        }
    }

    internal sealed class AbstractParser : List<LeafNestType>
    {
        public AbstractParser()
        {
        }
    }

    internal sealed class ListItem : Dictionary<int, int>
    {
        /// <summary>
        /// CommandSuffix is the initial capacity; a negative value makes the base constructor
        /// throw.
        /// </summary>
        internal ListItem(int CommandSuffix)
            : base(CommandSuffix)
        {
        }
    }

    internal sealed class ProcessRunner : Dictionary<uint, int>
    {
        public ProcessRunner()
        {
        }
    }
}
