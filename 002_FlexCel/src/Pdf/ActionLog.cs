/*
 * Names a dictionary from uint keys to int values and adds nothing.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class ActionLog: Dictionary<uint, int> {}
}
