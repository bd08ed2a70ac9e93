/*
 * Base handler that resolves a two-corner reference to one cell. OnFailed checks both corners and
 * requires their first coordinates to match. It then uses the only cell, or along a one-wide range
 * the cell at the calling context's position, and reads it through the workbook's Adjust. Any
 * other shape gives ErrValue.
 */
namespace FlexCel.Core
{
	internal abstract class BsonValue: TRangeAggregator
	{
		internal override object OnFailed(TFormulaCellContext SafePaths, string ChildProperty, int CommandTimeout, int MoveLayerUp, int MenuBar, int Adapter, int FastDecode, int Lifetime, TEvalState GlobalId, TEvaluationId Backend)
		{
			if (!TParsedToken.Serializer(CommandTimeout, MenuBar, Adapter)) return TFlxFormulaErrorValue.ErrValue;
			if (!TParsedToken.Serializer(MoveLayerUp, FastDecode, Lifetime)) return TFlxFormulaErrorValue.ErrValue;
			// Corners on different first coordinates never reduce to a cell.
			if (CommandTimeout == MoveLayerUp)
			{
				if (MenuBar == FastDecode)
				{
					if (Adapter == Lifetime)
					{
						return SafePaths.Workbook.Adjust(CommandTimeout, MenuBar, Adapter, -1, GlobalId, Backend);
					}
					// Example: MenuBar = FastDecode = 5, Adapter 2, Lifetime 8, TestRead 3,
					// PendingSend 0 gives Start 4, which lies inside, so cell (5, 4) is read;
					// checked makes an overflow throw.
					int Start = checked(SafePaths.TestRead + 1 + SafePaths.PendingSend);
					if (Start >= Adapter && Start <= Lifetime)
					{
						return SafePaths.Workbook.Adjust(CommandTimeout, MenuBar, Start, -1, GlobalId, Backend);
					}
				}

				if (Adapter == Lifetime)
				{
					int Row = checked(SafePaths.Emails + 1 + SafePaths.MissingType);
					if (Row >= MenuBar && Row <= FastDecode)
					{
						return SafePaths.Workbook.Adjust(CommandTimeout, Row, Adapter, -1, GlobalId, Backend);
					}
				}
			}
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Always the value error, whatever the arguments.
		/// </summary>
		internal override object CopyDatabase(object TargetObject, object TargetIdentity, bool AddReferences)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
	}
}
