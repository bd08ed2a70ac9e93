/*
 * Pairs an operator spelling with the Expression factory that ParseBinary calls to join a left and
 * right operand.
 */
using System;
using System.Linq.Expressions;

namespace FlexCel.Report
{
	internal struct TFChunkManager
	{
		internal TFChunkManager(string AOperatorAsString, Func<Expression, Expression, Expression> AMakeExpression)
		{
			OperatorAsString = AOperatorAsString;
			MakeExpression = AMakeExpression;
		}

		internal string OperatorAsString;
		internal Func<Expression, Expression, Expression> MakeExpression;
	}
}
