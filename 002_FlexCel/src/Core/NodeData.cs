using System;
using System.Runtime;

namespace FlexCel.Core;

/// <summary>
/// Counts sheets: every callback returns its index argument plus one, turning a zero-based sheet
/// index into a one-based count.
/// </summary>
internal class NodeData : ATransientSet
{
    internal NodeData(int NumberOne, CompileContext AnswerTimeout, FixedBufferPtr Filter1): base(NumberOne, AnswerTimeout, Filter1) {}




	private static object DoMaxima(ExcelFile FileOpened, int CurrentLine, int InScript, int LineLength, int Pass, NancyContext Vars, WithSym32 HideBucket, int Token)
	{
		return Token + 1;
	}

	private static object RemoveChild(object[,] Ret, int IntLit)
	{
		return IntLit + 1;
	}

	private static object MoveFocus(ExcelFile Vars, int Version, int B, int IdentifierBeingAdded, int Ascii, NancyContext Port, WithSym32 STR16, int Field)
	{
		return Field + 1;
	}

	private static object FindLoops(object[,] Ret, int IntLit)
	{
		return IntLit + 1;
	}

	internal override object WriteSingle(SuspensionHost Author, DataFormat FileIdsScheduledForReturn, EnumClass Ex1, NancyContext Extended, WithSym32 IdentifierToken)
	{
		return ResourceAsset.AddEntryMethod(ModifierMask, Author, FileIdsScheduledForReturn, Extended, IdentifierToken, true, new Func<ExcelFile, int, int, int, int, NancyContext, WithSym32, int, object>(MoveFocus), new Func<ExcelFile, int, int, int, int, NancyContext, WithSym32, int, object>(DoMaxima), new Func<object[,], int, object>(FindLoops), new Func<object[,], int, object>(RemoveChild));
	}
}
