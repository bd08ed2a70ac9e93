using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class MongoDBRef:TypeRankPair
	{
		internal MongoDBRef(SortHelpers SecondZoneÜbertragungsÄÜ, ArrayWrapper CustomerÆøå):base(SecondZoneÜbertragungsÄÜ, CustomerÆøå) 
		{}
		
		/// <summary>
		/// Converts degrees to radians: 180 gives pi.
		/// </summary>
		protected override object GetMethodSpec(double Noun, bool Document)
		{
			return Noun * Math.PI / 180;
		}
	}
}
