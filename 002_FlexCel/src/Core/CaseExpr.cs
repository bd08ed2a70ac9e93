/*
 * Computes a value at a fractional position d (0 to 1) within the list that GetSortMode returns
 * for argument 1, interpolating linearly between neighbouring entries. SetTags passes the two
 * flags fixed at construction to Blacken. Blacken resolves the arguments, then evaluates once or
 * cell by cell over an array of fractions. TestFindOneAs does the arithmetic: one flag reads d as
 * a code 0 to 4 mapped to quarters, and the other selects the exclusive position formula.
 */
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
	internal sealed class CaseExpr: SizeOf
	{
        /// <summary>
        /// When set, d is read as an integer code 0 to 4 rather than a fraction.
        /// </summary>
        internal bool Counts;
        internal bool RxObject;

        internal CaseExpr(CacheResolver DocTitle, FakeModule ReplayMode, bool tr_tr, bool ResourceMapping)
            : base(2, DocTitle, ReplayMode)
		{
            Counts = tr_tr;
            RxObject = ResourceMapping;
		}

        internal override object SetTags(SelectMany CfgName, SymbolWriter EndPoint, DepObjFixture ModulePath, SpecificReader ClientPath, MimeTypeList Profile)
		{
            return Blacken(Counts, RxObject, CfgName, EndPoint, ClientPath, Profile);
		}

        internal static object Blacken(bool ProviderName, bool SpanStart, SelectMany ParentSettings, SymbolWriter MinifierType, SpecificReader ForeColor, MimeTypeList DotChar)
        {
            double d = 0.0;
            object[,] arr;

            // A non-null result from OnConnected ends evaluation. Otherwise d holds the fraction,
            // and arr is set when fractions come as an array.
            object retVal = SomeFormatter.OnConnected(ParentSettings, MinifierType, ForeColor, DotChar, ref d, out arr);
            if (retVal != null)
                return retVal;

            //Taken here because resolution order should be errors, parameter range, value error
            object o1 = PrivateSetter.GetSortMode(ParentSettings, MinifierType, ForeColor, DotChar, 1);
            if (o1 is TFlxFormulaErrorValue) return o1;

            Indexed r1 = o1 as Indexed;
            if (r1 == null) return TFlxFormulaErrorValue.ErrNA;
            //End

            if (arr != null)
            {
                object[,] retArr = new object[arr.GetLength(0), arr.GetLength(1)];
                for (int i = 0; i < retArr.GetLength(0); i++)
                    for (int j = 0; j < retArr.GetLength(1); j++)
                    {
                        // Cells where ToGraph returns false get no TestFindOneAs call. Otherwise d
                        // receives that cell's fraction.
                        if (!SomeFormatter.ToGraph(ref retArr, ref arr, i, j, out d, MinifierType.Analysis)) continue;
                        retArr[i, j] = TestFindOneAs(ProviderName, SpanStart, r1, d);
                    }
                return SomeFormatter.GetJsonText(retArr);
            }
            return TestFindOneAs(ProviderName, SpanStart, r1, d);
        }

        private static object TestFindOneAs(bool typej, bool fo, Indexed r1, double d)
        {
            if (typej)
            {

                int i;
                TFlxFormulaErrorValue err;
                if (!SomeFormatter.AssertDynamic(d, out i, out err)) return TFlxFormulaErrorValue.ErrNum; //should not happen.
                switch (i)
                {
                    case 0:
                        d = 0.0;
                        break;

                    case 1:
                        d = 0.25;
                        break;

                    case 2:
                        d = 0.5;
                        break;

                    case 3:
                        d = 0.75;
                        break;

                    case 4:
                        d = 1.0;
                        break;

                    default:
                        return TFlxFormulaErrorValue.ErrNum; //should not happen.
                }
            }


            double pos;

            if (d < 0.0 || d > 1.0)
                return TFlxFormulaErrorValue.ErrNum;

            if (fo)
            {
                if (d == 0.0 || d == 1.0)
                    return TFlxFormulaErrorValue.ErrNum;
            }

            if (fo)
            {
                // With n as r1.ComboBox, exclusive mode needs d between 1/(n+1) and n/(n+1). For n
                // = 3 that is 0.25 to 0.75, which keeps pos between 0 and n-1.
                if (d < 1.0 / (r1.ComboBox + 1)) return TFlxFormulaErrorValue.ErrNum;
                if (d > 1.0 * r1.ComboBox / (r1.ComboBox + 1)) return TFlxFormulaErrorValue.ErrNum;

                pos = (r1.ComboBox + 1) * d - 1;
            }
            else
            {
                // Inclusive example: n = 5 and d = 0.3 give pos = 1.2, so the result is r1[1] +
                // 0.2 * (r1[2] - r1[1]).
                pos = (r1.ComboBox - 1) * d;
            }

            int ipos = (int)pos;
            // At the last index there is no ipos + 1 to read, so that entry is returned directly.
            // This happens for d = 1 inclusive or d = n/(n+1) exclusive.
            if (ipos == r1.ComboBox - 1)
                return r1[ipos];

            return r1[ipos] + (pos - ipos) * (r1[ipos + 1] - r1[ipos]);
        }
	}
}
