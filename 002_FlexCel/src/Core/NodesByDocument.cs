using System.Collections.Generic;
using FlexCel.Render;
using System.Runtime;

namespace FlexCel.Core
{
    /// <summary>
    /// Represents a list of nodes to refresh indexed by the document the node is on.
    /// </summary>
    internal class NodesByDocument : Dictionary<string, JobRunShell>
    {
    }
}
