/*
 * Builds a cell reference string from two position numbers, a mode, a style flag and a sheet name.
 * Evaluate passes defaults and one partition kind per argument to DeployElevated, whose converted
 * values reach SetPinvokeMap. SetPinvokeMap casts them in that order for Divide, which validates
 * them and formats the reference.
 */
namespace FlexCel.Core;

internal sealed class Client : TFunctionToken
{
	internal Client(int World, TParsedTokenKind Throttlers, TFunctionAndCache CodeManage): 
		base(World, Throttlers, CodeManage) {}


	internal override object Evaluate(TParsedTokenList Data, TFormulaCellContext ClientName, TRangeAggregator ServedResource, TEvalState ViewOnly, TEvaluationId ServerName)
	{
		// Defaults by position: both positions 0, mode 1, flag true and an empty sheet name.
		var ExpectedArgs = new object[] {0, 0, 1, true, string.Empty};

		return DeployElevated(Data, ClientName, ViewOnly, ServerName, 
			FArgCount, ref ExpectedArgs, new PartitionKind[]{PartitionKind.RemoveFirst, PartitionKind.RemoveFirst, PartitionKind.RemoveFirst, PartitionKind.StateExecuting, PartitionKind.HttpPortJson}, false);
	}

	protected override object SetPinvokeMap(TFormulaCellContext Empty, object[] Info)
	{
		return Client.Divide(Empty, (int)Info[0], (int)Info[1], (int)Info[2], (bool)Info[3], (string)Info[4]);
	}

	private static object Divide(TFormulaCellContext DefaultProgram, int TargetPositionInFile, int RowOrigin, int Recordorder, bool HasRelativeRowAndColumnHeights, string IsPropertyDirty)
	{
		if (FlxConsts.TabControl1 == TExcelVersion.v97_2003)
		{
			if (Recordorder <= 0 || Recordorder > 8) return TFlxFormulaErrorValue.ErrValue; 
		}
		else
		{
			if (Recordorder <= 0 || Recordorder > 4) return TFlxFormulaErrorValue.ErrValue; 
		}

		// Folds modes 5 to 8 onto 1 to 4, so mode 6 gives (5 % 4) + 1 = 2.
		Recordorder = (Recordorder - 1) % 4 + 1;
		if (RowOrigin <= 0 || RowOrigin > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrValue; 
		if (TargetPositionInFile <= 0 || TargetPositionInFile > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrValue;

		// Modes 1 and 2 set the first bool, and modes 1 and 3 set the second, so mode 4 sets
		// neither.
		var CellAddress = new TCellAddress(IsPropertyDirty, TargetPositionInFile, RowOrigin, Recordorder <= 2, (Recordorder & 1) != 0);

		if (HasRelativeRowAndColumnHeights)
		{
			return CellAddress.CellRef;
		}

		return CellAddress.CellRefR1C1(-1, -1);
	}
}
