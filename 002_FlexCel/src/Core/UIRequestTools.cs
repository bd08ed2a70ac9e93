/*
 * WordBoundary1 evaluates a number of arguments into one running UnaryMutator total. The other
 * three helpers walk two arrays pairwise to produce a cross-deviation sum, the paired means, or
 * the squared-deviation sums. Pairs are matched from the last cell backwards in row-major order. A
 * pair is used only when both cells are numbers, so text or empty cells drop out of both sides
 * together.
 */
namespace FlexCel.Core
{
    internal abstract class UIRequestTools : TFunctionToken
    {
        internal UIRequestTools(int Jobtype, TParsedTokenKind ListItemValue, TFunctionAndCache OptionOne): 
            base(Jobtype, ListItemValue, OptionOne)
        {
        }

        /// <summary>
        /// Evaluates FormatVersion arguments in turn into a total that starts at (0, 0). An error
        /// value stops at once with LoopEntryPoint true and CommonStates holding the error. Nested
        /// UnaryMutator results merge their Value and Count. Other values go through ReadFile, with
        /// booleans turned into 1 or 0. Numbers are added through TestSaturation, and anything else
        /// stops with #VALUE!.
        /// </summary>
        internal static UnaryMutator WordBoundary1(int FormatVersion, TParsedTokenList Counter1, TFormulaCellContext HttpSession, TRangeAggregator MouseSelection, TEvalState CommitPosition, TEvaluationId ColonToken, bool Options)
        {
            UnaryMutator tempObj = new UnaryMutator(0, 0);

            for (int i = 0; i < FormatVersion; i++)
            {
                object retVal = Counter1.EvaluateNextWith(HttpSession, MouseSelection, CommitPosition, ColonToken);
                if (retVal is TFlxFormulaErrorValue) //puede ser TFlxError o UnaryMutator.
                {
                    tempObj.LoopEntryPoint = true;
                    tempObj.CommonStates =  (TFlxFormulaErrorValue)retVal;
                    return tempObj;
                }
                object[,] valArray = retVal as object[,];
                if (valArray != null)
                {
                    retVal = MouseSelection.Test1747Case2(valArray); //Probably never happen, as the indirect function only returns strings and empties.
                }

                UnaryMutator Child = retVal as UnaryMutator;

                if (Child != null)
                {
                    tempObj.Value += Child.Value;
                    tempObj.Count += Child.Count;
                }
                else
                {
                    retVal = TParsedToken.ReadFile(retVal, HttpSession.Dates1904);
                    if (retVal is bool)
                    {
                        if ((bool)retVal) retVal = 1d;
                        else retVal = 0d;
                    }

                    if (retVal is double)
                    {
                        MouseSelection.TestSaturation(tempObj, (double)retVal);
                    }
                    else
                    {
                        tempObj.LoopEntryPoint = true;
                        tempObj.CommonStates = TFlxFormulaErrorValue.ErrValue;
                        return tempObj;
                    }
                }
            }
            return tempObj;
        }

        /// <summary>
        /// Returns Σ (x − OpenCount)(y − ILStart) over paired numeric cells, taking x from
        /// CurrentSchemas and y from IsLaunchingNew. The four int arguments name which dimension of
        /// each array is compared, and a mismatch gives #N/A. For example, x = {1,2,3} with
        /// OpenCount 2 and y = {2,4,6} with ILStart 4 give 1·2 + 0 + (−1)(−2) = 4.
        /// </summary>
        internal static object  CompleteTypes(object[,] CurrentSchemas, object[,] IsLaunchingNew, double OpenCount, double ILStart, int StoreColor, int ViewModelType, int IsOverride, int AppliesTo)
        {
            if (CurrentSchemas.GetLength(StoreColor) != IsLaunchingNew.GetLength(ViewModelType) || CurrentSchemas.GetLength(IsOverride) != IsLaunchingNew.GetLength(AppliesTo)) return TFlxFormulaErrorValue.ErrNA;

            double Ex2y2 = 0;
            int lastColS1 = IsLaunchingNew.GetLength(1) - 1;
            int lastColS2 = CurrentSchemas.GetLength(IsOverride) - 1;

            int lastRowS1 = IsLaunchingNew.GetLength(0) - 1;
            int lastRowS2 = CurrentSchemas.GetLength(StoreColor) - 1;
            
            // The loops run over CurrentSchemas from its last cell. Meanwhile lastRowS1 and
            // lastColS1 step IsLaunchingNew backwards on their own, wrapping to the last column at
            // each row start. So the k-th cell from the end of each array is paired even when the
            // shapes differ.
            for (int r2 = lastRowS2; r2 >= 0; r2--)
            {
                for (int c2 = lastColS2; c2 >= 0; c2--)
                {
                    object v2 = CurrentSchemas[r2, c2];
                    object v1 = IsLaunchingNew[lastRowS1, lastColS1];
                    

                    //Ignore non numbers in both x and y
                    if (v1 is double && v2 is double)
                        Ex2y2 += ((double)v2 - OpenCount) * ((double)v1 - ILStart); //x * y
   
                    lastColS1--;
                    if (lastColS1 < 0)
                    {
                        lastColS1 = IsLaunchingNew.GetLength(1) - 1;
                        lastRowS1--;
                   }

                }

            }


            return Ex2y2;
        }


         /// <summary>
         /// Counts the pairs where both cells are numbers, returning the count in NumMessages and
         /// each side's mean in IsMandatory and Reverse. The outputs are zeroed first, so they read
         /// 0 after the #N/A shape error, and no numeric pair gives #DIV/0!. For example, {1, "a",
         /// 5} with {2, 4, 8} pairs 5–8 and 1–2, giving count 2 and means 3 and 5.
         /// </summary>
         internal static object GetTotalBytes(object[,] PropInt, object[,] PrivateBinPath, out double NumMessages, out double IsMandatory, out double Reverse, int LowestSeqNo, int OriginalAssets, int DependencyType, int TargetKeyword)
        {
            NumMessages = 0;
            IsMandatory = 0;
            Reverse = 0;

            if (PropInt.GetLength(LowestSeqNo) != PrivateBinPath.GetLength(OriginalAssets) ||
                PropInt.GetLength(DependencyType) != PrivateBinPath.GetLength(TargetKeyword)) return TFlxFormulaErrorValue.ErrNA;

            int lastColS2 = PrivateBinPath.GetLength(1) - 1;
            int lastRowS2 = PrivateBinPath.GetLength(0) - 1;

            for (int r1 = PropInt.GetLength(LowestSeqNo) - 1; r1 >= 0; r1--)
            {
                for (int c1 = PropInt.GetLength(DependencyType) - 1; c1 >= 0; c1--)
                {
                    //Ignore non numbers in both x and y
                    if (PropInt[r1, c1] is double && PrivateBinPath[lastRowS2, lastColS2] is double)
                    {
                        IsMandatory += (double) PropInt[r1, c1];
                        Reverse += (double) PrivateBinPath[lastRowS2, lastColS2];
                        NumMessages += 1;
                    }
                    lastColS2--;
                    if (lastColS2 < 0)
                    {
                        lastColS2 = PrivateBinPath.GetLength(1) - 1;
                        lastRowS2--;
                    }

                }
            }

            if (NumMessages <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            IsMandatory /= NumMessages;
            Reverse /= NumMessages;

            return null;
        }

        /// <summary>
        /// Sums squared deviations on each side of the numeric pairs: from RawDocument into String1
        /// and from MinCount into Element. The shape check and pairing are the same as in
        /// GetTotalBytes, but this returns null even with no numeric pair, leaving both sums at 0.
        /// For example, {1,3} about 2 gives String1 = 1 + 1 = 2.
        /// </summary>
        internal static object DoParse(object[,] TestStreamName, object[,] ExitKind, double RawDocument, double MinCount, out double String1, out double Element, int HotelTypes, int Average, int Pencil, int IsInt32)
        {
            String1 = 0;
            Element = 0;

            if (TestStreamName.GetLength(HotelTypes) != ExitKind.GetLength(Average) ||
              TestStreamName.GetLength(Pencil) !=  ExitKind.GetLength(IsInt32)) return TFlxFormulaErrorValue.ErrNA;



            int lastColS2 = ExitKind.GetLength(1) - 1;
            int lastRowS2 = ExitKind.GetLength(0) - 1;

            for (int r1 = TestStreamName.GetLength(HotelTypes) - 1; r1 >= 0; r1--)
            {
                for (int c1 = TestStreamName.GetLength(Pencil) - 1; c1 >= 0; c1--)
                {
                    //Ignore non numbers in both x and y
                    if (TestStreamName[r1, c1] is double && ExitKind[lastRowS2, lastColS2] is double)
                    {
                        {
                            double di = (double)TestStreamName[r1, c1] - RawDocument;
                            String1 += di * di;
                            double dj = (double)ExitKind[lastRowS2, lastColS2] - MinCount;
                            Element += dj * dj;
                        }
                    }
                    lastColS2--;
                    if (lastColS2 < 0)
                    {
                        lastColS2 = ExitKind.GetLength(1) - 1;
                        lastRowS2--;
                    }
                }
            }

            return null;
        }


    }
}
