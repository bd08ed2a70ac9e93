/*
 * Describes one element by its name and an ordered attribute array, compared by value so it can
 * sit inside the keys built from ClusterInfoDto. Names compare as strings, and attributes must
 * match one by one in order; different lengths fail at once.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct GoogleClient
	{
		public string Lifted;  //Element
		public TSVGFillAttribute[] PostRequest;  //Attributes

		public static bool operator != (GoogleClient ToolbarOrder, GoogleClient IsReadyForSend)
		{
			return !(ToolbarOrder == IsReadyForSend);
		}

		public static bool operator ==(GoogleClient ToolbarOrder, GoogleClient IsReadyForSend)
		{
			if (ToolbarOrder.Lifted != IsReadyForSend.Lifted) return false;
			if (ToolbarOrder.PostRequest.Length != IsReadyForSend.PostRequest.Length) return false;
			for (int i = 0; i < ToolbarOrder.PostRequest.Length; i++)
			{
				if (ToolbarOrder.PostRequest[i] != IsReadyForSend.PostRequest[i]) return false;
			}
			return true;
		}

		public override bool Equals(object ViewportWidth)
		{
			if (!(ViewportWidth is GoogleClient)) return false;
			return (GoogleClient)ViewportWidth == this;
		}

		public override int GetHashCode()
		{
			// Lifted must be non-null here, as its GetHashCode is called directly.
			return QSimCNOT.BitwiseOr(Lifted.GetHashCode(), QSimCNOT.GetMappers(new Object[] { PostRequest }));
		}
	}
}
