/*
 * Converts degrees to radians by multiplying by pi and dividing by 180; for example, 180 gives pi.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class MongoDBRef:TUnaryNumberFunction
	{
		internal MongoDBRef(TParsedTokenKind SecondZoneÜbertragungsÄÜ, TFunctionAndCache CustomerÆøå):base(SecondZoneÜbertragungsÄÜ, CustomerÆøå) 
		{}
		
		protected override object MinusKey1(double Noun, bool Document)
		{
			return Noun * Math.PI / 180;
		}
	}
}
