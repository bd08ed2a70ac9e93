/*
 * Picks a single cell from a range argument; CloseBlock gives either two corner references or an
 * array. A one-cell range yields that cell. A range one wide in one direction yields the cell at
 * the caller's position plus one along the other direction, if it lies inside the range. Any other
 * shape gives #VALUE!. Evaluate returns the cell's value or an array's top-left element, while
 * ReadResolution returns a TCellRef and gives #REF! for arrays.
 */
using FlexCel.Core;

using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
	/// <summary>
	/// This class is not part of the public API. It can change or be removed without notice.
	/// </summary>
	internal class TypeOf: TFunctionToken
	{
        internal TypeOf(int RequiredList, TParsedTokenKind SpecialVersion, TFunctionAndCache Filename)
            : base(RequiredList, SpecialVersion, Filename)
		{
		}


        internal override object Evaluate(TParsedTokenList IgnoreFailures, TFormulaCellContext StreamsToSend, TRangeAggregator LineTotal, TEvalState Inches, TEvaluationId StatusValue)
		{
			TCellRef Address1 = null;
			TCellRef Address2 = null;
            object[,] Values = null;

			TFlxFormulaErrorValue ret = TParsedToken.CloseBlock(IgnoreFailures, StreamsToSend, Inches, StatusValue, out Address1, out Address2, out Values, TFlxFormulaErrorValue.ErrValue, true);
			// Any result other than (TFlxFormulaErrorValue)255 is returned as the error.
			if (ret != (TFlxFormulaErrorValue)255) return ret;

			if (Address1 != null)
			{
				// Corners on different Defaulto or FireMethod give #REF!.
				if ((Address1.Defaulto != Address2.Defaulto) || (Address1.FireMethod != Address2.FireMethod)) return TFlxFormulaErrorValue.ErrRef;
				if (Address1.Scrollable == Address2.Scrollable)
				{
					if (Address1.GetterRole == Address2.GetterRole) 
						return Address1.Defaulto.Adjust(Address1.FireMethod, Address1.GetterRole, Address1.Scrollable, -1, Inches, StatusValue); //A1:A1 => A1

					// Both corners share Scrollable, so the cell is chosen along GetterRole at
					// ReadDouble + 1. For a range from 4 to 9, ReadDouble 6 gives 7 and that cell
					// is read; ReadDouble 10 gives 11 and #VALUE!.
					int Last1 = StreamsToSend.ReadDouble + 1;
					if (Last1 < Address1.GetterRole || Last1 > Address2.GetterRole) 
                        return TFlxFormulaErrorValue.ErrValue;
					return Address1.Defaulto.Adjust(Address1.FireMethod, Last1, Address1.Scrollable, -1, Inches, StatusValue);
				}
				// Both corners share GetterRole, so the same choice is made along Scrollable using
				// VimBuffer + 1.
				if (Address1.GetterRole == Address2.GetterRole)
				{
					int Last2 = StreamsToSend.VimBuffer + 1;
					if (Last2 < Address1.Scrollable || Last2 > Address2.Scrollable) 
						return TFlxFormulaErrorValue.ErrValue;
					return Address1.Defaulto.Adjust(Address1.FireMethod, Address1.GetterRole, Last2, -1, Inches, StatusValue);
				}
                // Neither coordinate matches, so the range is two-dimensional.
                return TFlxFormulaErrorValue.ErrValue;
			}
            else if (Values != null && Values.GetLength(0) > 0 && Values.GetLength(1) > 0)
            {
                // An array gives its top-left element; an empty array falls through to #REF!.
                return Values[0, 0];
            }
			return TFlxFormulaErrorValue.ErrRef;
		}

        /// <summary>
        /// Mirrors Evaluate but yields a reference instead of a value. It sets PipeLocal on the
        /// state in the one-cell case and in the shared GetterRole case.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList GetName, TFormulaCellContext OptionValues, TEvalState TagSets, TEvaluationId GroupKeyword)
		{
			TCellRef Address1 = null;
			TCellRef Address2 = null;
            object[,] Values = null;
			TFlxFormulaErrorValue ret = TParsedToken.CloseBlock(GetName, OptionValues, TagSets, GroupKeyword, out Address1, out  Address2, out Values, TFlxFormulaErrorValue.ErrValue, true);
			if (ret != (TFlxFormulaErrorValue)255) return ret;
			if (Address1 != null)
			{
				if ((Address1.Defaulto != Address2.Defaulto) || (Address1.FireMethod != Address2.FireMethod)) return TFlxFormulaErrorValue.ErrRef;
				if (Address1.Scrollable == Address2.Scrollable)
				{
					if (Address1.GetterRole == Address2.GetterRole) {TagSets.PipeLocal = true; return Address1;}  
					int Last1 = OptionValues.ReadDouble + 1;
					if (Last1 < Address1.GetterRole || Last1 > Address2.GetterRole) return TFlxFormulaErrorValue.ErrValue;
					return new TCellRef(Address1.Defaulto, Address1.FireMethod, Last1, Address1.Scrollable);
				}
				if (Address1.GetterRole == Address2.GetterRole)
				{
					int Last2 = OptionValues.VimBuffer + 1;
					if (Last2 < Address1.Scrollable || Last2 > Address2.Scrollable) return TFlxFormulaErrorValue.ErrValue;
					{TagSets.PipeLocal = true; return new TCellRef(Address1.Defaulto, Address1.FireMethod, Address1.GetterRole, Last2);}
				}
				return TFlxFormulaErrorValue.ErrValue;

			}
			// Arrays, like a missing address, give #REF! here.
			return TFlxFormulaErrorValue.ErrRef;

		}

	}

}
