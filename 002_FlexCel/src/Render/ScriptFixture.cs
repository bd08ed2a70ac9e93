/*
 * Groups two TFlxBorderStyle values into one small value-type struct.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct ScriptFixture
    {
        public TFlxBorderStyle NotEditing;
        public TFlxBorderStyle ConfigsDescr;
    }
}
