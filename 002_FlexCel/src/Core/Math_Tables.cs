/*
 * Numeric formula helpers: truncation toward zero, rounding away from zero with an optional extra
 * step, base-10 logarithm, binomial coefficients, powers and Roman numeral parsing. Each class
 * overrides one hook of its base and returns a number or a TFlxFormulaErrorValue.
 * SystemManager.ArrayFields is shared, since COMBINA calls it with shifted arguments.
 */
using System;

namespace FlexCel.Core
{
    #region Base Classes
    internal sealed class ByLengthHasher: OtherMap
    {
        internal ByLengthHasher(TParsedTokenKind ReflectionName, TFunctionAndCache BirthDateRaw): base(ReflectionName, BirthDateRaw){}

        /// <summary>
        /// Truncates toward zero. Inside ±1E20 and outside ±1E-20 the value first passes through
        /// decimal, which Convert.ToDecimal rounds to 15 significant digits, so 2.9999999999999996
        /// becomes 3 before Floor; other values, 0 included, are truncated directly.
        /// </summary>
        protected override double Route6(double Param1)
        {
            if (Param1 > -1E20 && Param1 < 1E20 && (Param1 > 1E-20 || Param1 < -1E-20))
            {
                decimal d = Convert.ToDecimal(Param1);
                if (d < 0)
                    return  Math.Ceiling(Convert.ToDouble(d));
                else
                    return Math.Floor(Convert.ToDouble(d));
            }
            if (Param1 < 0)
                return Math.Ceiling(Param1);
            else
                return Math.Floor(Param1);
        }
    }

    /// <summary>
    /// Rounds away from zero, and the subclass's AddRepository decides whether to move one more
    /// step outward.
    /// </summary>
    internal abstract class MyWrapper: ActionLog
    {
        protected abstract bool AddRepository(double TestValue);

        internal MyWrapper(TParsedTokenKind MasterTable, TFunctionAndCache Origin): base(MasterTable, Origin){}

        protected override object Modify(double IsOnlyOneWord, bool MetaWriteRole)
        {
            double t = 0;
            // 2.3 becomes 3 and -2.3 becomes -3, and if AddRepository(3) is true the result is 4.
            // Zero stays zero, and if AddRepository(0) is true it becomes 1, since only negatives
            // are decremented.
            if (IsOnlyOneWord > 0) t = Math.Ceiling(IsOnlyOneWord); else t = Math.Floor(IsOnlyOneWord);

            if (AddRepository(t))
            {
                if (t < 0) t--; else t++;
            }
            return t;
        }
    }
    #endregion

    #region LOG10
    internal sealed class EmailSkill: ActionLog //LOG10
    {
        internal EmailSkill(TParsedTokenKind IsUnrealized, TFunctionAndCache IsBinary): base(IsUnrealized, IsBinary){}

        protected override object Modify(double Levels, bool ControlPoints)
        {
            // Zero is rejected too, since Math.Log10 would return negative infinity for it.
            if (Levels <= 0)
                return TFlxFormulaErrorValue.ErrNum;
            else
                return Math.Log10(Levels);
        }
    }
    #endregion

    #region Combin
    internal sealed class SystemManager: MemberExpr //COMBIN
    {
        internal SystemManager(TParsedTokenKind TenantId, TFunctionAndCache MessageVersion): base(TenantId, MessageVersion){}

        protected override object TestNestedNor(long Classification, long InStandbyMode)
        {
            if (Classification < InStandbyMode) return TFlxFormulaErrorValue.ErrNum;
            return ArrayFields(Classification, InStandbyMode);
        }

        /// <summary>
        /// Computes n choose k as a running product of doubles; after step i the value equals
        /// C(smallest + i, i).
        /// </summary>
        internal static double ArrayFields(long CanRedo, long TypeMaps)
        {
            if (CanRedo == TypeMaps || TypeMaps == 0) return 1;

            long smallest;
            long bigger;
            // smallest receives max(k, n - k) and bigger receives min(k, n - k), which keeps the
            // loop short. For n = 5 and k = 2, smallest = 3 and bigger = 2, ret starts at 4, and i
            // = 2 gives 4 * 5 / 2 = 10.
            if (TypeMaps < CanRedo - TypeMaps)
            {
                smallest = CanRedo - TypeMaps;
                bigger = TypeMaps;
            }
            else
            {
                smallest = TypeMaps;
                bigger = CanRedo - TypeMaps;
            }

            double ret = smallest + 1;
            for (long i = 2; i <= bigger; i++)
            {
                ret = ret * (double)(smallest + i) / i;

                // Once the product has overflowed, later steps cannot bring it back, so it is
                // returned at once.
                if (double.IsInfinity(ret) || double.IsNaN(ret))
                    return ret;
            }

            return ret;
        }
    }
    #endregion

    #region CombinA
    internal sealed class DomainImplA: MemberExpr //COMBINA
    {
        internal DomainImplA(TParsedTokenKind Street, TFunctionAndCache PublicAccess): base(Street, PublicAccess){}

        protected override object TestNestedNor(long ReaderType, long LockToken)
        {
            // COMBINA(n, k) is C(n + k - 1, n - 1), so n = 3, k = 2 gives ArrayFields(4, 2) = 6.
            // For n = 0 and k = 0 both arguments are -1, and the equality check returns 1.
            if (ReaderType == 0 && LockToken > 0) return TFlxFormulaErrorValue.ErrNum;
            return SystemManager.ArrayFields(ReaderType + LockToken - 1, ReaderType - 1);
        }
    }
    #endregion

    #region POWER
    internal sealed class Procedure: MemberExpr //POWER
    {
        internal Procedure(TParsedTokenKind IsExpanded, TFunctionAndCache DateTimeN): base(IsExpanded, DateTimeN){}

        protected override object TestNestedNor(long AcceptUrl, long RecreateState)
        {
            // Both longs widen to double, so a negative exponent gives a fraction: 2 and -1 give
            // 0.5.
            return Math.Pow(AcceptUrl, RecreateState);
        }
    }
    #endregion

    #region Custom
    internal sealed class JobBuilder: ModuleWriter //ARAB
    {
        internal JobBuilder(TParsedTokenKind IsCancelled, TFunctionAndCache Values): base(IsCancelled, Values){}

        protected override object NthFrom(string ShowToDoList, bool EndpointOrder)
        {
            // Empty or whitespace-only text counts as 0, while a lone minus sign is ErrNum.
            if (string.IsNullOrEmpty(ShowToDoList)) return 0;
            string Text = ShowToDoList.Trim();
            if (string.IsNullOrEmpty(Text)) return 0;

            bool neg = false;
            int i = 0;
            if (Text.StartsWith("-"))
            {
                neg = true;
                i++;
                if (Text.Length < 2) return TFlxFormulaErrorValue.ErrNum;
            }

            double ret = 0;
            // -1 marks that no symbol has been read yet, since every symbol value is positive.
            double pre = -1;

            for (; i < Text.Length; i++)
            {
                double v = 0;
                switch (Text[i])
                {
                    case 'I':
                    case 'i':
                        v = 1;
                        break;
                    case 'V':
                    case 'v':
                        v = 5;
                        break;
                    case 'X':
                    case 'x':
                        v = 10;
                        break;
                    case 'L':
                    case 'l':
                        v = 50;
                        break;
                    case 'C':
                    case 'c':
                        v = 100;
                        break;
                    case 'D':
                    case 'd':
                        v = 500;
                        break;
                    case 'M':
                    case 'm':
                        v = 1000;
                        break;
                    default:
                        return TFlxFormulaErrorValue.ErrValue;
                }
                if (pre != -1)
                {
                    if (pre < v)
                        ret -= pre;
                    else
                        ret += pre;
                }
                pre = v;
            }
            if (pre != -1) ret += pre;

            return neg ? -ret : ret;
        }
    }
    #endregion
}
