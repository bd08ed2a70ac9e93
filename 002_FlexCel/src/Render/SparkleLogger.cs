/*
 * Pairs a PatternMatcher with an integer, both set by the constructor.
 */
using FlexCel.Core;
namespace FlexCel.Render
{
	internal class SparkleLogger
	{
		internal PatternMatcher CommitId;
		internal int Variant10;
		internal SparkleLogger(PatternMatcher Browser, int CurrentSchemas)
		{
			CommitId = Browser; 
			Variant10 = CurrentSchemas;
		}
	}
}
