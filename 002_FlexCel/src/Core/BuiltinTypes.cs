/*
 * Creates ConsoleTarget instances. CopyFile accepts only the exact, case-sensitive name "MD5" and
 * throws NotSupportedException for anything else, while OptionalAmount creates one without any
 * check.
 */
using System;

namespace FlexCel.Core
{
    internal static class BuiltinTypes
    {
        internal static ConsoleTarget CopyFile(string path)
        {
            if (path  == "MD5")
            {
                return new ConsoleTarget();
            }
            throw new NotSupportedException();
        }

        internal static ConsoleTarget OptionalAmount()
        {
            return new ConsoleTarget();
        }
    }
}
