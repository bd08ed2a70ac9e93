/*
 * Internal enumeration of three members, AppendLink, MovableRange and AutoSend, numbered 0 to 2.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
    internal enum MasterInfo
    {
	AppendLink, MovableRange, AutoSend
    }
}
