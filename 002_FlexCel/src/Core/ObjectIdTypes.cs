/*
 * Marker attribute with no data, allowed on methods and classes.
 */
using System;

namespace FlexCel.Core
{
    [AttributeUsage(AttributeTargets.Method |AttributeTargets.Class)]
    sealed class ObjectIdTypes:Attribute
    {
    }
}
