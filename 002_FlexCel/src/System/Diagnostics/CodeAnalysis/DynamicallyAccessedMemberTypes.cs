/*
 * Flag set naming kinds of type members (constructors, methods, fields, nested types, properties,
 * events, interfaces) that are OR-ed together to say which members of a type are reached
 * dynamically.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace System.Diagnostics.CodeAnalysis
{
    [Flags]
    public enum DynamicallyAccessedMemberTypes
    {
        None = 0,
        PublicParameterlessConstructor = 0x0001,
        /// <summary>
        /// 0x0003 already contains the 0x0001 bit, so this value is 3 and always includes
        /// PublicParameterlessConstructor.
        /// </summary>
        PublicConstructors = 0x0003|PublicParameterlessConstructor,
        NonPublicConstructors = 0x0004,
        PublicMethods = 0x0008,
        NonPublicMethods = 0x0010,
        PublicFields = 0x0020,
        NonPublicFields = 0x0040,
        PublicNestedTypes = 0x0080,
        NonPublicNestedTypes = 0x0100,

        PublicProperties = 0x0200,
        NonPublicProperties = 0x0400,

        PublicEvents = 0x0800,
        NonPublicEvents = 0x1000,

        Interfaces = 0x2000,
        /// <summary>
        /// ~0 sets every bit, giving -1, so All covers each kind above and any bit not named here.
        /// </summary>
        All = ~None
    }
}
