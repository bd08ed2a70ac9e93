/*
 * Internal enumeration of three members, Parents, ResetContent and ChildValidator, numbered 0 to
 * 2.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
   internal enum BlobType
    {
	Parents, ResetContent, ChildValidator,
    }
}
