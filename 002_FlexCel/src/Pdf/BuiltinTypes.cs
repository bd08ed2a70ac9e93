/*
 * Holds four string fields in a value type; each one is null in a default instance.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct BuiltinTypes
    {
        public string Checkbox;
        public string FdSpecialName;
        public string OldPosition;
        public string MainAssembly;
    }
}
