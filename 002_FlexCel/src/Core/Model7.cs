/*
 * Parses up to three optional formula arguments into a replace flag, sort directions and 1-based
 * key positions, then builds one BasicBehavior per entry of either a cell range or an in-memory
 * array. DeleteFolder reads the flag, then the directions, then the keys, each only when ArgCount
 * is large enough to include it, and it leaves aData null. CreateArgNames uses the keys and sort
 * orders and, depending on aAutoViewMode, reads each key along one direction of the source or the
 * other. In all four loaders, a key outside 1 to the source's size in that direction makes them
 * return false, which becomes ErrValue.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class Model7: SyncAction
	{
		internal Model7(int aN, TParsedTokenKind aC, TFunctionAndCache aGetFile): base(aN, aC, aGetFile)
		{
		}

		protected override  object DeleteFolder(TParsedTokenList aFormulaConverter, TFormulaCellContext aAddress, TEvalState aFormulaPrinter, TEvaluationId aArguments, out bool aReplaceOnly, out TSortOrder[] aSortOrder, out int[] aKeys, out ArrayContainer[] aData)
		{
			aKeys = null;
			aData = null;
			aSortOrder = null;
			aReplaceOnly = false;
			// The flag is read only with more than three arguments; otherwise aReplaceOnly stays
			// false.
			if (ArgCount > 3)
			{
				object altFont = aFormulaConverter.EvaluateNext(aAddress, aFormulaPrinter, aArguments);
				if (altFont is TFlxFormulaErrorValue)
				{
					return altFont;
				}

				// An empty argument (TMissingArg) keeps the default of false instead of being
				// converted.
				if (altFont != null && !(altFont is TMissingArg))
				{
					// A value that UpdateSeats cannot turn into the bool gives ErrValue.
					if (!TParsedToken.UpdateSeats(altFont, out aReplaceOnly))
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			// Default of one sort order holding the enum's default value, used when no direction
			// argument is given.
			TSortOrder[] NewSortOrder = new TSortOrder[1];
			if (ArgCount > 2)
			{
				object datasetB = aFormulaConverter.EvaluateNext(aAddress, aFormulaPrinter, aArguments);
				if (datasetB is TFlxFormulaErrorValue)
				{
					return datasetB;
				}

				// The first delegate replaces the array with one of length N. The second checks
				// that element j is -1 or 1, stores its TSortOrder, and returns false for any
				// other number. A result other than 255 is an error to return.
				TFlxFormulaErrorValue error = GenerateKind(datasetB, delegate(int N) {NewSortOrder = new TSortOrder[N];}, delegate(int j, int so) {if (so != -1 && so != 1) return false; NewSortOrder[j] = Cancel2(so); return true;});
				if (error != (TFlxFormulaErrorValue)255)
                    return error;
			}
			aSortOrder = NewSortOrder;

			// The default key list picks position 1 only.
			int[] NewKeys = { 1 };
            if (ArgCount > 1)
            {
                object drawer = aFormulaConverter.EvaluateNext(aAddress, aFormulaPrinter, aArguments);
                if (drawer is TFlxFormulaErrorValue)
                {
                    return drawer;
                }

                // Each key must be positive; the loaders check the upper bound later against the
                // size of the source.
                TFlxFormulaErrorValue error = GenerateKind(drawer, delegate(int N) { NewKeys = new int[N]; }, delegate(int j, int point) { if (point <= 0) return false; NewKeys[j] = point; return true; });
                if (error != (TFlxFormulaErrorValue)255)
                    return error;
            }

			aKeys = NewKeys;

            // A single direction is copied to every key; for example, keys {2, 4} with one
            // direction give two equal sort orders.
            if (aSortOrder.Length == 1 & aKeys.Length > 1)
            {
                TSortOrder s = aSortOrder[0];
                aSortOrder = new TSortOrder[aKeys.Length];
                for (int i = 0; i < aSortOrder.Length; i++)
                    aSortOrder[i] = s;
            }

            // Otherwise the counts must match; for example, two keys with three directions return
            // ErrValue.
            if (aSortOrder.Length != aKeys.Length)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
			return null;
		}

		/// <summary>
		/// A range (aOldType not null) takes precedence over an array; with neither present the
		/// result is ErrNA.
		/// </summary>
		protected override  object CreateArgNames(TFormulaCellContext aAddress, TEvalState aFormulaPrinter, TEvaluationId aArguments, TCellRef aOldType, bool aAutoViewMode, BasicBehavior[] aBData, TCellRef aNewType, int[] aKeys, TSortOrder[] aSortOrder, object[,] aLookUp, ArrayContainer[] aData)
		{
			if (aOldType != null)
			{
                if (aAutoViewMode)
                {
                    if (!LoadColumnKeysFromRange(aAddress, aFormulaPrinter, aArguments, aBData, aOldType, aNewType, aKeys, aSortOrder))
	                    return TFlxFormulaErrorValue.ErrValue;
                }
				else if (!LoadRowKeysFromRange(aAddress, aFormulaPrinter, aArguments, aBData, aOldType, aNewType, aKeys, aSortOrder))
					return TFlxFormulaErrorValue.ErrValue;
			}
			else if (aLookUp != null)
			{
				if (aAutoViewMode)
				{
					if (!LoadColumnKeysFromArray(aBData, aLookUp, aKeys, aSortOrder, aAddress.Workbook.OptionsDates1904))
						return TFlxFormulaErrorValue.ErrValue;
				}
				else if (!LoadRowKeysFromArray(aBData, aLookUp, aKeys, aSortOrder, aAddress.Workbook.OptionsDates1904))
					return TFlxFormulaErrorValue.ErrValue;
			}
			else
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			return null;
		}

		/// <summary>
		/// For each GetterRole value from aNewValue to aNewType, reads the cell whose Scrollable is
		/// aNewValue.Scrollable + key - 1 and stores it at slot i minus the start. Example:
		/// Scrollable 3 to 6 allows keys 1 to 4, and key 2 reads Scrollable 4. aDest needs one slot
		/// per GetterRole value; a bad key returns false with earlier slots already filled.
		/// </summary>
		private static bool LoadRowKeysFromRange(TFormulaCellContext aAddress, TEvalState aFormulaPrinter, TEvaluationId aArguments, BasicBehavior[] aDest, TCellRef aNewValue, TCellRef aNewType, int[] aKeys, TSortOrder[] aSortOrder)
		{
			for (int i = aNewValue.GetterRole; i <= aNewType.GetterRole; i++)
			{
				object[] Lookup = new object[aKeys.Length];
				for (int j = 0; j < aKeys.Length; j++)
				{
					if (aKeys[j] <= 0 || aKeys[j] > aNewType.Scrollable - aNewValue.Scrollable + 1) return false;
					Lookup[j] = aNewValue.Defaulto.Adjust(aNewValue.FireMethod, i, aNewValue.Scrollable + aKeys[j] - 1, -1, aFormulaPrinter, aArguments);
				}

                aDest[i - aNewValue.GetterRole] = new BasicBehavior(i - aNewValue.GetterRole, Lookup, aSortOrder, null, aAddress.Workbook.OptionsDates1904);
			}
			return true;
		}

		/// <summary>
		/// Works like LoadRowKeysFromRange with GetterRole and Scrollable swapped: one entry per
		/// Scrollable value, with keys offset along GetterRole.
		/// </summary>
		private static bool LoadColumnKeysFromRange(TFormulaCellContext aAddress, TEvalState aFormulaPrinter, TEvaluationId aArguments, BasicBehavior[] aDest, TCellRef aNewValue, TCellRef aNewType, int[] aKeys, TSortOrder[] aSortOrder)
		{
			for (int j = aNewValue.Scrollable; j <= aNewType.Scrollable; j++)
			{
				object[] Lookup = new object[aKeys.Length];
				for (int i = 0; i < aKeys.Length; i++)
				{
					if (aKeys[i] <= 0 || aKeys[i] > aNewType.GetterRole - aNewValue.GetterRole + 1) return false;
					Lookup[i] = aNewValue.Defaulto.Adjust(aNewValue.FireMethod, aNewValue.GetterRole + aKeys[i] - 1, j, -1, aFormulaPrinter, aArguments);
				}

				aDest[j - aNewValue.Scrollable] = new BasicBehavior(j - aNewValue.Scrollable, Lookup, aSortOrder, null, aAddress.Workbook.OptionsDates1904);
			}
			return true;
		}

		/// <summary>
		/// Builds one entry per index of the first dimension, where key k reads index k - 1 of the
		/// second. Example: a 3 by 4 array with keys {2, 4} gives entry j the values at [j, 1] and
		/// [j, 3].
		/// </summary>
		private static bool LoadRowKeysFromArray(BasicBehavior[] aDest, object[,] aNewValue, int[] aKeys, TSortOrder[] aSortOrder, bool Dates1904 )
		{
			for (int j = 0; j < aNewValue.GetLength(0); j++)
			{
				object[] Lookup = new object[aKeys.Length];
				for (int i = 0; i < aKeys.Length; i++)
				{
					if (aKeys[i] <= 0 || aKeys[i] > aNewValue.GetLength(1)) return false;
					Lookup[i] = aNewValue[j, aKeys[i] - 1];
				}
                aDest[j] = new BasicBehavior(j, Lookup, aSortOrder, null, Dates1904);
			}
			return true;
		}

		/// <summary>
		/// Transposed form: one entry per index of the second dimension, where key k reads index k
		/// - 1 of the first.
		/// </summary>
		private static bool LoadColumnKeysFromArray(BasicBehavior[] aDest, object[,] aNewValue, int[] aKeys, TSortOrder[] aSortOrder, bool Dates1904)
		{
			for (int j = 0; j < aNewValue.GetLength(1); j++)
			{
				object[] Lookup = new object[aKeys.Length];
				for (int i = 0; i < aKeys.Length; i++)
				{
					if (aKeys[i] <= 0 || aKeys[i] > aNewValue.GetLength(0)) return false;
					Lookup[i] = aNewValue[aKeys[i] - 1, j];
				}

                aDest[j] = new BasicBehavior(j, Lookup, aSortOrder, null, Dates1904);
			}
			return true;
		}

    }
}
