/*
 * Pairs a FixedStatement with an integer offset; both are set by the constructor and stay writable
 * internal fields.
 */
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class EventC
	{
		internal FixedStatement approximation;
		internal int offset;
		
		internal EventC(FixedStatement approximation, int offFs)
		{
			this.approximation = approximation;
			this.offset = offFs;
		}
	}
}
