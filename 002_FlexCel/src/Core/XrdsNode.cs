/*
 * A list of TagCache items that adds nothing to List behavior.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class XrdsNode : List<TagCache>
    {
        public XrdsNode()
        {}

    }

}
