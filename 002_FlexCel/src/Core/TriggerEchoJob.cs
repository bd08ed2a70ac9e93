/*
 * Computes a discounted sum. The first argument is a rate r, and each number found in the other
 * arguments is divided by a rising power of 1 + r. Evaluate reads the value arguments through
 * PushMode and then the rate. HashAssemblies hands each argument to TestHashed, which goes through
 * StartedOn for cell ranges, down to NotModified, which updates the running sum, divisor and
 * count. Any error found stops the walk and is returned.
 */
using System;
using System.Linq;

namespace FlexCel.Core
{
	internal sealed class TriggerEchoJob : TFinancialFunction
	{
        internal TriggerEchoJob(int Permanant, TParsedTokenKind ToolItem, TFunctionAndCache ListenPort): base(Permanant, ToolItem, ListenPort)
		{}

        internal override object Evaluate(TParsedTokenList ResizePalette, TFormulaCellContext CurrentVal, TRangeAggregator SpaPackage2, TEvalState CurrentHealth, TEvaluationId DaysOfWeek)
        {
			// args and safeForm hold every argument except the rate. They are filled from the last
			// slot down, and the rate is evaluated after them.
			object[] args = new object[FArgCount - 1];
			bool[] safeForm = new bool[FArgCount - 1];
			
			for (int i = FArgCount - 1; i > 0; i--)
			{
			    args[i - 1] = PushMode(ResizePalette, CurrentVal, CurrentHealth, DaysOfWeek, out safeForm[i - 1]);
				if (args[i - 1] is TFlxFormulaErrorValue) return args[i - 1];
			}
			double retVal;
			object MyFirstArg = ResizePalette.EvaluateNext(CurrentVal, CurrentHealth, DaysOfWeek);
			if (MyFirstArg is TFlxFormulaErrorValue) return MyFirstArg;
			// A rate that cannot become a number gives #VALUE!.
			if(!TParsedToken.Whitespace(MyFirstArg, out retVal, CurrentVal.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			long count;
			return HashAssemblies(CurrentVal.Workbook, retVal, args, safeForm, CurrentHealth, DaysOfWeek, LeafArgList.RetReg, out count);
		}

        internal static object PushMode(TParsedTokenList IsWildcard, TFormulaCellContext DigitsValue, TEvalState SpaDeepTissue, TEvaluationId SecondaryColor, out bool ServiceTypes)
		{
			ServiceTypes = false;
			CsvColumn arr = null;
			object[,] arr2d = null;
			// EchoValue fills arr2d or arr. A 2D array is returned unchanged, and a CsvColumn
			// whose IsStaticResult is true becomes #VALUE!.
			TFlxFormulaErrorValue v = TParsedToken.EchoValue(IsWildcard, DigitsValue, SpaDeepTissue, SecondaryColor, out arr, out arr2d, TFlxFormulaErrorValue.ErrValue, true, true, true, out ServiceTypes, DigitsValue.Dates1904);
            if (v != (TFlxFormulaErrorValue)255) return v;
			if (arr2d != null) return arr2d;
            if (arr.IsStaticResult()) return TFlxFormulaErrorValue.ErrValue;
			return arr;
		}

        internal static object HashAssemblies(ExcelFile LockToken, double PolicyUrl, object[] InputBindings, bool[] LazyLoading, TEvalState OriginalString, TEvaluationId OriginalAssets, LeafArgList MarkMap, out long ChildNodes)
        {
            ChildNodes = 0;
            // With r = -1 the first divisor, 1 + r, would be 0.
            if (PolicyUrl == -1) return TFlxFormulaErrorValue.ErrDiv0;

            double sum = 0;
            // exp is the divisor for the next counted value. With r = 0.1 and values 100 and 110,
            // the sum is 100 / 1.1 + 110 / 1.21 ≈ 181.82.
            double exp = 1 + PolicyUrl;
            for (int i = 0; i < InputBindings.Length; i++)
            {
                object ret = TestHashed(LockToken, InputBindings[i], LazyLoading[i], PolicyUrl, ref sum, ref exp, ref ChildNodes, OriginalString, OriginalAssets, MarkMap);
                if (ret != null) return ret;
            }
            // If no number was counted, the result is 0 when any safeForm flag is false and
            // #VALUE! otherwise; a call with no value arguments gets #VALUE!.
            if (ChildNodes <= 0)
            {
                return TestFileDoes(LazyLoading) ? (object)0 : TFlxFormulaErrorValue.ErrValue;
            }
            return sum;
        }

        private static bool TestFileDoes(bool[] AllFoldings)
        {
            for (int i = 0; i < AllFoldings.Length; i++)
            {
                if (!AllFoldings[i]) return true;
            }
            return false;
        }

        /// <summary>
        /// Handles one argument shaped as a 2D array, a CsvColumn of ranges or a scalar. It returns
        /// null to go on, and anything else is the result.
        /// </summary>
        private static object TestHashed(ExcelFile Branch, object IfMatch, bool Orders, double IsUsed, ref double Services, ref double Pixels, ref long ReadBufferFull, TEvalState IsUnicodeClass, TEvaluationId AddinManager, LeafArgList WriteCallCount)
        {
            object[,] arr2d = IfMatch as object[,];
            if (arr2d != null)
            {
                for (int j = 0; j < arr2d.GetLength(0); j++)
                {
                    for (int k = 0; k < arr2d.GetLength(1); k++)
                    {
                        // An error ends the call and a double is counted. A string gives #VALUE!
                        // only when Orders is set, and other cells are skipped.
                        if (arr2d[j, k] is TFlxFormulaErrorValue) return arr2d[j, k];
                        if (arr2d[j, k] is double) NotModified((double)arr2d[j, k], IsUsed, ref Services, ref Pixels, ref ReadBufferFull, WriteCallCount);
                        if (Orders && arr2d[j,k] is string) return TFlxFormulaErrorValue.ErrValue;
                    }
                }
            }
            else
            {
                CsvColumn arr = IfMatch as CsvColumn;
                if (arr != null)
                {
                    // Ranges are walked from the highest index down. Each counted value raises the
                    // divisor, so this order decides which value gets which power.
                    for (int i = arr.ReadPreference - 1; i >= 0; i--)
                    {
                        object ret = StartedOn(Branch, arr[i], IsUsed, ref Services, ref Pixels, ref ReadBufferFull, IsUnicodeClass, AddinManager, WriteCallCount);
                        if (ret != null) return ret;
                    }
                }
                else
                {
                    double retVal;
                    // A scalar that does not convert to a number is skipped without error.
                    if (TParsedToken.Whitespace(IfMatch, out retVal, Branch.OptionsDates1904))
                        NotModified(retVal, IsUsed, ref Services, ref Pixels, ref ReadBufferFull, WriteCallCount);
                }
            }
            return null;
        }

        private static object StartedOn(ExcelFile MimeType, TCellRef[] DefaultRadius2, double IsGetter, ref double IsMultiline, ref double LockOnInsert, ref long SlaveOk, TEvalState MoreData, TEvaluationId SomeList, LeafArgList CheckSum)
        {
            // A range is one or two corner references. Any other count gives #VALUE! and a null
            // corner gives #N/A. Corners on different Defaulto objects or with different
            // FireMethod values give #REF!.
            if (DefaultRadius2.Length < 1 || DefaultRadius2.Length > 2) return TFlxFormulaErrorValue.ErrValue;
            TCellRef arr1 = DefaultRadius2[0];
            TCellRef arr2 = arr1;
            if (DefaultRadius2.Length > 1) arr2 = DefaultRadius2[1];

            if (arr1 == null || arr2 == null) return TFlxFormulaErrorValue.ErrNA;


            if (!object.ReferenceEquals(arr1.Defaulto, arr2.Defaulto) || arr1.FireMethod != arr2.FireMethod)
                return TFlxFormulaErrorValue.ErrRef;

            // Corners may come in either order: (5, 3) and (2, 1) give rows 2 to 5 and columns 1
            // to 3, so twelve cells are read row by row.
            int startRow = Math.Min(arr1.GetterRole, arr2.GetterRole);
            int startCol = Math.Min(arr1.Scrollable, arr2.Scrollable);
            int endRow = Math.Max(arr1.GetterRole, arr2.GetterRole);
            int endCol = Math.Max(arr1.Scrollable, arr2.Scrollable);

            for (int i = startRow; i <= endRow; i++)
            {
                for (int j = startCol; j <= endCol; j++)
                {
                    object ret = TParsedToken.ReadFile(arr1.Defaulto.Adjust(
                        arr1.FireMethod,i,j,-1, MoreData, SomeList), MimeType.OptionsDates1904);
                    if (ret is TFlxFormulaErrorValue) return ret;
                    if (ret is double) NotModified((double)ret, IsGetter, ref IsMultiline, ref LockOnInsert, ref SlaveOk, CheckSum);
                }
            }
            return null;
        }

        private static void NotModified(double MoveTimeSpan, double TcpSecEndPoint, ref double ToolbarOrder, ref double FirstChild, ref long HttpMethods, LeafArgList InvalidUri)
        {
            // The mode decides which values are added: RetReg adds all, HasCancelled adds only
            // values >= 0, and 0 adds only values <= 0. The divisor grows and the count rises for
            // every value, whether added or not.
            if (InvalidUri == LeafArgList.RetReg || ((InvalidUri == LeafArgList.HasCancelled) && MoveTimeSpan >= 0) ||
                ((InvalidUri == 0) && MoveTimeSpan <= 0))
                ToolbarOrder += MoveTimeSpan / FirstChild;

            FirstChild *= (1 + TcpSecEndPoint);

            HttpMethods++;
        }
	}
}
