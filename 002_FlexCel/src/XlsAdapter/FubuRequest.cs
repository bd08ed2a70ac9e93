/*
 * ConnegMessage subclass whose only constructor passes its string straight to the base
 * constructor.
 */
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    internal class FubuRequest : ConnegMessage
    {
	internal FubuRequest(string ActionMethod) : base(ActionMethod) {}
    }
}
