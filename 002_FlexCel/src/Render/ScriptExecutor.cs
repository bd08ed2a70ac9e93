/*
 * A typed list of SharpenEffect items with no members of its own.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class ScriptExecutor : List<SharpenEffect>
    {

    }
}
