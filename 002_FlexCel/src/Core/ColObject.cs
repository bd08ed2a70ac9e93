/*
 * Reads pairs of a data range and a sort direction from formula arguments and wraps each range in
 * an ArrayContainer. It then turns entry j of every container into one BasicBehavior that carries
 * the per-column sort orders. CreateArgNames expects aData and aSortOrder in the shape
 * DeleteFolder builds them. DraftOrder pairs a container with an index, so two entries of the same
 * container compare and hash by their values, with strings matched ignoring case. HelloJob holds
 * an index and copies that entry's values into a row or column of a result array.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class APersistentSet : SyncAction
	{
		internal APersistentSet(int aN, TParsedTokenKind aC, TFunctionAndCache aGetFile): base(aN, aC, aGetFile)
		{
		}

    /// <summary>
    /// Accepts two or three arguments for a single column, or more arguments made of whole pairs
    /// after the first. The loop counts lc down by two and fills columns from the highest index
    /// down to 0, so one argument is always left unread here. Example: with ArgCount 5 there are
    /// two columns; lc 5 fills column 1, lc 3 fills column 0, and lc 1 ends the loop.
    /// </summary>
    protected override object DeleteFolder(TParsedTokenList aFormulaConverter, TFormulaCellContext aAddress, TEvalState aFormulaPrinter, TEvaluationId aArguments, out bool aReplaceOnly, out TSortOrder[] aSortOrder, out int[] aKeys, out ArrayContainer[] aData)
    {
        aKeys = null;
        aSortOrder = null;
        aReplaceOnly = false;
        aData = null;
        int lc = ArgCount;
        // Above three arguments, an odd (lc - 1) means the arguments after the first do not form
        // whole pairs; for example, 4 gives ErrNA.
        if (lc > 3 && (lc - 1) % 2 != 0) return TFlxFormulaErrorValue.ErrNA;
        int colCount = lc < 3 ? 1 : (lc - 1) / 2;
        aSortOrder = new TSortOrder[colCount];
        aData = new ArrayContainer[colCount];

        int LastReplaceOnly = -1;
        int LastAddOnly = -1;
        for (; lc > 1; lc -= 2)
        {
            // Example: lc 7 maps to column 2 and lc 3 maps to column 0. lc 2 also maps to column 0
            // but reads no direction, so that sort order keeps the enum default.
            int Aggregate_column = lc > 2 ? (lc - 3) / 2 : 0;
            if (lc > 2)
            {
                object QuitFlag3 = aFormulaConverter.EvaluateNext(aAddress, aFormulaPrinter, aArguments);
                if (QuitFlag3 is TFlxFormulaErrorValue)
                {
                    return QuitFlag3;
                }

                int so;
                // An omitted direction counts as 1.
                if (!(QuitFlag3 is TMissingArg))
                {
                    TFlxFormulaErrorValue errorValue;
                    if (!TParsedToken.SpecTestSub(QuitFlag3, out so, out errorValue))
                        return errorValue;
                }
                else so = 1;

                // Only -1 and 1 are accepted, and Cancel2 turns the accepted number into a
                // TSortOrder.
                if (so != -1 && so != 1)
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }

                aSortOrder[Aggregate_column] = Cancel2(so);
            }

            object[,] ListMembers;

            TCellRef Local_Oldtype;
            TCellRef Local_NewType;
            TFlxFormulaErrorValue errCell = TParsedToken.GetStackValue(aFormulaConverter, aAddress, aFormulaPrinter, aArguments,
                out Local_Oldtype, out Local_NewType, out ListMembers, TFlxFormulaErrorValue.ErrRef, true, true, false);
            // GetStackValue returns 255 here to mean no error; any other value is returned as the
            // formula result.
            if (errCell != (TFlxFormulaErrorValue)255) return errCell;

            int CraReplaceOnly;
            int CraAddOnly;
            object ret;
            // IsInReplace2 reports the two flags for the range, or fails and supplies the value to
            // return.
            if (!TParsedToken.IsInReplace2(Local_Oldtype, Local_NewType, ListMembers, out CraReplaceOnly, out CraAddOnly, out ret)) return ret;
            // This is overwritten on every pass, so the value left in aReplaceOnly comes from
            // column 0, the last column processed.
            aReplaceOnly = CraReplaceOnly == 1;

            if (LastAddOnly == -1)
            {
                // A range that reports neither flag as 1 makes the call return ErrValue.
                if (CraAddOnly != 1 && CraReplaceOnly != 1)
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }
            else if (CraAddOnly != LastAddOnly && CraReplaceOnly != LastReplaceOnly)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            aData[Aggregate_column] = new ArrayContainer(aAddress, aFormulaPrinter, aArguments, ListMembers, Local_Oldtype, Local_NewType, aReplaceOnly);
        }
        return null;
    }

    /// <summary>
    /// Builds one BasicBehavior per slot of aBData. Entry j gathers value (j, 0) from every column
    /// container in column order, and all entries share the same aSortOrder array. Every container
    /// must report exactly aBData.Length for AskTaskIndex(0), or the result is ErrValue.
    /// </summary>
    protected override object CreateArgNames(TFormulaCellContext aAddress, TEvalState aFormulaPrinter, TEvaluationId aArguments, TCellRef aOldType, bool aAutoViewMode, BasicBehavior[] aBData, TCellRef aNewType, int[] aKeys, TSortOrder[] aSortOrder, object[,] aLookUp, ArrayContainer[] aData)
    {
       for (int j = 0; j < aBData.Length; j++)
       {
           object[] Lookup = new object[aData.Length];
           for (int i = 0; i < aData.Length; i++)
           {
               if (aData[i].AskTaskIndex(0) != aBData.Length)
                   return TFlxFormulaErrorValue.ErrValue;

               Lookup[i] = aData[i].WriteName(j, 0);
           }
           aBData[j] = new BasicBehavior(j, Lookup, aSortOrder, null, aAddress.Workbook.OptionsDates1904);
       }
        return null;
    }
    }

    /// <summary>
    /// Key made of a container reference and an index into it. Two keys are equal only when they
    /// share the same container instance and either share the index or hold matching values at
    /// every position.
    /// </summary>
    internal sealed class DraftOrder
    {
        public readonly ArrayContainer AddFlag;
        public int AudioGreeting;

        public DraftOrder(ArrayContainer aMainKeys, int aIndex)
        {
            AddFlag = aMainKeys;
            AudioGreeting = aIndex;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            DraftOrder aNewKey = obj as DraftOrder;
            if (aNewKey == null) return false;

            if (!ReferenceEquals(this.AddFlag, aNewKey.AddFlag)) return false;
            if (aNewKey.AudioGreeting == this.AudioGreeting) return true;

            // Compares the AskTaskIndex(1) values of both indices with WriteAsXml; the first
            // mismatch returns false.
            for (int i = 0; i < AddFlag.AskTaskIndex(1); i++)
            {
                object o1 = AddFlag.WriteName(AudioGreeting, i);
                object o2 = aNewKey.AddFlag.WriteName(aNewKey.AudioGreeting, i);

                if (!WriteAsXml(o1, o2)) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int aHash = 0;
            // Combines the hash of each value at AudioGreeting with its position i through
            // HashCombiner.
            for (int i = 0; i < AddFlag.AskTaskIndex(1); i++)
            {
                object o1 = AddFlag.WriteName(AudioGreeting, i);
                int aCrc = GetSubSystem(o1);
                aHash = HashCombiner.ConvertToULong(aHash, aCrc, i);
            }
            return aHash;
        }

        private int GetSubSystem(object obj)
        {
            // A null value hashes to 0.
            if (obj == null) return 0;
            // Strings are hashed ignoring case under the current culture, in line with the string
            // comparison in WriteAsXml.
            if (obj is string) return StringComparer.CurrentCultureIgnoreCase.GetHashCode((string)obj);
            return obj.GetHashCode();
        }

        /// <summary>
        /// Errors match only the same error kind, null matches only null, doubles match by value,
        /// strings match ignoring case, and bools match by value; none of them matches a value of
        /// another type. A first value of any other type matches any second value that is not null
        /// or an error.
        /// </summary>
        internal static bool WriteAsXml(object o1, object o2)
        {
            if (o1 is TFlxFormulaErrorValue)
            {
                if (!(o2 is TFlxFormulaErrorValue)) return false;

                if ((TFlxFormulaErrorValue)o1 != (TFlxFormulaErrorValue)o2) return false;
                return true;
            }
            else if (o2 is TFlxFormulaErrorValue) return false;

            if (o1 == null) return o2 == null;
            if (o2 == null) return false;

            if (o1 is double)
            {
                if (!(o2 is double)) return false;
                if ((double)o1 != (double)o2) return false;
                return true;
            }

            if (o1 is string)
            {
                if (!(o2 is string)) return false;

                if (string.Compare((string)o1, (string)o2, StringComparison.CurrentCultureIgnoreCase) != 0) return false;
                return true;
            }

            if (o1 is bool)
            {
                if (!(o2 is bool)) return false;
                if ((bool)o1 != (bool)o2) return false;
                return true;
            }

            return true;
        }
    }

    /// <summary>
    /// Holds an entry index and a flag; GetMetaData copies that entry's values into one line of a
    /// result array.
    /// </summary>
    internal sealed class HelloJob
    {
        public readonly int Array1;
        public bool StartXPos;

        public HelloJob(int aRow, bool aWasExactGetter_Setter)
        {
            Array1 = aRow;
            StartXPos = aWasExactGetter_Setter;
        }

        /// <summary>
        /// When aData.CraPortTextBox is true, the values go down column order, one per row of
        /// aCell; otherwise they go across row order, one per column. The size of aCell sets how
        /// many values are copied: a 3 by 5 aCell takes 3 values in the first case and 5 in the
        /// second.
        /// </summary>
        public void GetMetaData(object[,] aCell, ArrayContainer aData, int order)
        {
            if (aData.CraPortTextBox)
            {
                for (int i = 0; i < aCell.GetLength(0); i++)
                    aCell[i, order] = aData.WriteName(Array1, i);
            }
            else
            {
                for (int i = 0; i < aCell.GetLength(1); i++)
                    aCell[order, i] = aData.WriteName(Array1, i);
            }
        }
    }
}
