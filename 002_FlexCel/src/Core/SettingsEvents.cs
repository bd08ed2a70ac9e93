/*
 * A plain list of rich-text runs with no members of its own.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class SettingsEvents : List<TRTFRun>
    {

    }
}
