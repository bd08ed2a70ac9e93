/*
 * Maps Sprite keys to TObjectProperties and carries a separate int-keyed table of CompileTask
 * values.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class TextNode : Dictionary<Sprite, TObjectProperties>
    {
        public Dictionary<int, CompileTask> StateHandler = new Dictionary<int, CompileTask>();

        public TextNode()
        {
        }
    }
}
