/*
 * Hands its argument count, token list, evaluation state and four callbacks to
 * ResourceAsset.AddEntryMethod, which does the evaluation. Two callbacks take a workbook with
 * position values, and two take an array with an index.
 */
using System;
using System.Runtime;

namespace FlexCel.Core;

internal class NodeData : TFunctionToken
{
    internal NodeData(int NumberOne, TParsedTokenKind AnswerTimeout, TFunctionAndCache Filter1): base(NumberOne, AnswerTimeout, Filter1) {}




	/// <summary>
	/// Each callback ignores all but its last int and returns that int plus one, so 0 becomes 1.
	/// </summary>
	private static object DoMaxima(ExcelFile FileOpened, int CurrentLine, int InScript, int LineLength, int Pass, TEvalState Vars, TEvaluationId HideBucket, int Token)
	{
		return Token + 1;
	}

	private static object RemoveChild(object[,] Ret, int IntLit)
	{
		return IntLit + 1;
	}

	private static object MoveFocus(ExcelFile Vars, int Version, int B, int IdentifierBeingAdded, int Ascii, TEvalState Port, TEvaluationId STR16, int Field)
	{
		return Field + 1;
	}

	private static object FindLoops(object[,] Ret, int IntLit)
	{
		return IntLit + 1;
	}

	internal override object Evaluate(TParsedTokenList Author, TFormulaCellContext FileIdsScheduledForReturn, TRangeAggregator Ex1, TEvalState Extended, TEvaluationId IdentifierToken)
	{
		// Within each delegate pair, MoveFocus and FindLoops are passed before DoMaxima and
		// RemoveChild.
		return ResourceAsset.AddEntryMethod(FArgCount, Author, FileIdsScheduledForReturn, Extended, IdentifierToken, true, new Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object>(MoveFocus), new Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object>(DoMaxima), new Func<object[,], int, object>(FindLoops), new Func<object[,], int, object>(RemoveChild));
	}
}
