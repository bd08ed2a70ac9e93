/*
 * Aggregator that XORs boolean values: OnFailed walks a cell range, GenericMethod combines two
 * values and MakeParameter folds an array. OnFailed and MakeParameter return ErrValue when no
 * boolean was found.
 */
using FlexCel.Core;

namespace FlexCel.Core;

internal class SimpleVaryBy : TRangeAggregator
{
	internal static readonly SimpleVaryBy Server = new SimpleVaryBy();

	private SimpleVaryBy()
	{
	}

	internal override object OnFailed(TFormulaCellContext NewProxy, string SubClassMaps, int WMajority, int AttendeeCount, int IsFrozen, int IsCovariant, int ExecuteId, int IsVerbatim, TEvalState NameFullPath, TEvaluationId ArgCount)
	{
		bool Operation = false;
		bool ret = false;
		TRangeAggregator.TypeIsUnique(ref WMajority, ref AttendeeCount, ref IsFrozen, ref IsCovariant, ref ExecuteId, ref IsVerbatim);
		if (WMajority == AttendeeCount && IsFrozen == ExecuteId && IsCovariant == IsVerbatim)
		{
			// When all three start and end pairs match after normalisation, the range is one cell,
			// which is read directly with index -1 instead of looping.
			return TRangeAggregator.VisitListInit(NewProxy.Workbook.Adjust(WMajority, IsFrozen, IsCovariant, -1, NameFullPath, ArgCount), NewProxy.Dates1904);
		}
		for (int r = WMajority; r <= AttendeeCount; r++)
		{
			int rowCount = NewProxy.Workbook.GetRowCount(r);
			for (int c = IsFrozen; c <= ExecuteId; c++)
			{
				// Columns beyond the count reported for row r are not read.
				if (c > rowCount)
				{
					break;
				}
				if (NameFullPath.Description && NewProxy.Workbook.GetRowHidden(r, c))
				{
					continue;
				}
				// Walks indexes downward from ColToIndex; entries past IsVerbatim or equal to zero
				// are skipped, and the loop stops at the first entry below IsCovariant.
				for (int rightIx = NewProxy.Workbook.ColToIndex(r, c, IsVerbatim); rightIx > 0; rightIx--)
				{
					int colRight = NewProxy.Workbook.ColFromIndex(r, c, rightIx);
					if (colRight > IsVerbatim || colRight == 0)
					{
						continue;
					}
					if (colRight < IsCovariant)
					{
						break;
					}
					object obParam = TRangeAggregator.VisitListInit(NewProxy.Workbook.Adjust(r, c, colRight, rightIx, NameFullPath, ArgCount), NewProxy.Dates1904);
					if (obParam is TFlxFormulaErrorValue)
					{
						// An error ends the whole aggregation unless Indexer is set, in which case
						// that value is skipped.
						if (!NameFullPath.Indexer)
						{
							return obParam;
						}
						continue;
					}
					if (NameFullPath.StateDef)
					{
						return TFlxFormulaErrorValue.ErrNA;
					}
					bool _boolean7;
					if (TParsedToken.GetOperation(obParam, out _boolean7))
					{
						// XOR over the values: TRUE, FALSE, TRUE flips twice and gives false.
						ret ^= _boolean7;
						Operation = true;
					}
				}
			}
		}
		if (Operation)
		{
			return ret;
		}
		return TFlxFormulaErrorValue.ErrValue;
	}

	internal override object GenericMethod(object Stylesheet, object SpaRoom15, bool PersonType)
	{
		if (Stylesheet is TFlxFormulaErrorValue)
		{
			return Stylesheet;
		}
		if (SpaRoom15 is TFlxFormulaErrorValue)
		{
			return SpaRoom15;
		}
		bool _boolean = false;
		if (Stylesheet == null)
		{
			// Errors win first, with Stylesheet checked before SpaRoom15; after that a null side
			// counts as absent, and the other value is returned as is without conversion.
			return SpaRoom15;
		}
		if (!TParsedToken.GetOperation(Stylesheet, out _boolean))
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		bool op2 = false;
		if (SpaRoom15 == null)
		{
			return Stylesheet;
		}
		if (!TParsedToken.GetOperation(SpaRoom15, out op2))
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		return _boolean ^ op2;
	}

	/// <summary>
	/// Each true bool flips the result and non-bool entries are ignored. The result is a bool only
	/// if at least one bool was seen; otherwise it is #VALUE!.
	/// </summary>
	internal override object MakeParameter(object[,] LastException)
	{
		bool _boolean = false;
		bool ret = false;
		for (int i = 0; i < LastException.GetLength(0); i++)
		{
			for (int j = 0; j < LastException.GetLength(1); j++)
			{
				bool _obj = LastException[i, j] is bool;
				if (!_obj)
				{
					continue;
				}
				// Unlike OnFailed and GenericMethod, values are not converted with GetOperation;
				// only entries that are actually bool count.
				if ((bool)LastException[i, j])
				{
					ret = !ret;
				}
				_boolean = true;
			}
		}
		if (_boolean)
		{
			return ret;
		}
		return TFlxFormulaErrorValue.ErrValue;
	}
}
