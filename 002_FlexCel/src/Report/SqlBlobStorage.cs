/*
 * Evaluates a stored Traced expression. TestUnion passes the four position arguments, plus
 * PossibleTypes and AllFactories from the result, and stores the value together with NicknameRow.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
internal class SqlBlobStorage: ChromeNode
{
	private Traced Predecessors;

	internal SqlBlobStorage(string IsLocked, TOneCellValue Producers, Traced PersistIfNull):
		base (IsLocked, TValueType.Evaluate, -1)
	{
		Predecessors = PersistIfNull;
	}

	protected override void TestUnion(int OptionName, int Scheme, int SkipLockedRows, int Creates, FloatConstant TypExpression)
	{
		TypExpression.TypeRole = Predecessors.TestAssignment(OptionName, Scheme, SkipLockedRows, Creates, TypExpression.PossibleTypes, TypExpression.AllFactories);
		TypExpression.BusyWorkers = NicknameRow;
	}
}
}
