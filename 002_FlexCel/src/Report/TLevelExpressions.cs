/*
 * Pairs a level number with its expression dictionary; both fields stay writable after
 * construction.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TLevelExpressions
	{
		internal int Level;
		internal TExpressionDictionary Expressions;

		internal TLevelExpressions(int level, TExpressionDictionary expressions)
		{
			Level = level;
			Expressions = expressions;
		}
	}
}
