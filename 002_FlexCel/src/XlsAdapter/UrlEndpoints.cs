/*
 * Holds one ThrowingAction and one Projections, each created with the object in a readonly field.
 */
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class UrlEndpoints
	{
		internal readonly ThrowingAction HandleCount = new ThrowingAction();
		internal readonly Projections FinalSprites = new Projections();
	}
}
