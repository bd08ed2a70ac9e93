/*
 * Marker attribute without data for methods, properties and constructors, with an explicit empty
 * constructor.
 */
using System;

namespace FlexCel.Core
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    sealed class PanoramaTile : Attribute
    {
        public PanoramaTile()        
        {
        }
    }
}
