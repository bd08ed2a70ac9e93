/*
 * Supports worksheet functions. One helper reads an optional day-count basis argument. A date
 * triple counts days on a calendar of 360-day years. An aggregator base class folds a stream of
 * numbers into one result, and two subclasses turn that result into a greatest common divisor and
 * a least common multiple. The aggregator is fed by repeated Process calls and read once through
 * ChildObject; any negative or oversized input spoils the whole result.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using FlexCel.XlsAdapter;

namespace FlexCel.AddinFunctions
{
    #region NodeData

    internal static class TopicSender
    {

        /// <summary>
        /// Reads the argument at position Transient as a day-count basis and returns null on
        /// success, or else the error value to hand back to the formula. A missing argument counts
        /// as 0, and a present one is floored: 2.7 becomes basis 2, while -1 or 5 give ErrNum.
        /// </summary>
        internal static object IsJsonType(ExcelFile CurrentRuleSet, object[] ILStart, int Transient, out TDayCountBasis Values4)
        {

            // The out parameter must be set before any early return; on success it is overwritten
            // below.
            Values4 = TDayCountBasis.UsPsa30_360;
            double DateType = 0;
            if (ILStart.Length > Transient)
            {
                TFlxFormulaErrorValue RowNumber;
                // A non-numeric argument returns the conversion error from TryGetDouble unchanged.
                if (!TUserDefinedFunction.TryGetDouble(CurrentRuleSet, ILStart[Transient], out DateType, out RowNumber)) return RowNumber;

                DateType = Math.Floor(DateType);
            }

            if (DateType < 0 || DateType > 4) return TFlxFormulaErrorValue.ErrNum;
            Values4 = (TDayCountBasis)(int)DateType;
            return null;
        }
    }

    #endregion

  
    internal struct MemberIcon
    {
        internal int Fixtures;
        internal int BinderTypeName;
        internal int ReparsePoint;

        internal MemberIcon(int VarianceToken, int AutoHideSize, int RetryToolTip)
        {
            this.Fixtures = VarianceToken;
            this.BinderTypeName = AutoHideSize;
            this.ReparsePoint = RetryToolTip;
        }

        internal MemberIcon(DateTime DbTransaction)
        {
            this.Fixtures = DbTransaction.Year;
            this.BinderTypeName = DbTransaction.Month;
            this.ReparsePoint = DbTransaction.Day;
        }

        /// <summary>
        /// Both conversions drop the time of day, and the DateTime constructor throws if the stored
        /// triple is not a real date.
        /// </summary>
        public static implicit operator DateTime(MemberIcon OtherValue)
        {
            return new DateTime(OtherValue.Fixtures, OtherValue.BinderTypeName, OtherValue.ReparsePoint);
        }


        public static implicit operator MemberIcon(DateTime DbTransaction)
        {
            return new MemberIcon(DbTransaction.Year, DbTransaction.Month, DbTransaction.Day);
        }

        /// <summary>
        /// Counts days on a calendar of twelve 30-day months, taken straight from the field
        /// differences with no end-of-month adjustment. For example, (2020,3,31) minus (2020,1,15)
        /// gives 0*360 + 2*30 + 16 = 76. The result is negative when the argument is the later
        /// date.
        /// </summary>
        public double GetNLogIcon(MemberIcon AuthorCountry)
        {
            return (this.Fixtures - AuthorCountry.Fixtures) * 360 + (this.BinderTypeName - AuthorCountry.BinderTypeName) * 30 + (this.ReparsePoint - AuthorCountry.ReparsePoint);
        }
    }

    /// <summary>
    /// MoveAllBack is the running result and Prior records that at least one value was seen.
    /// Lookups latches once any input falls outside 0..2^53 and is never cleared here.
    /// </summary>
    internal abstract class EqualValidator: IUserDefinedFunctionAggregator
    {
        private double MoveAllBack;
        private bool Prior;
        private bool Lookups;

        #region IUserDefinedFunctionAggregator Members

        protected abstract double BuildGraph(double Entries, double ExternalUrl);

        public bool Process(double SecondsRunning, out TFlxFormulaErrorValue Append)
        {
            Append = TFlxFormulaErrorValue.ErrNA;
            // Values below zero or above 2^53 set the latch; 2^53 is where doubles stop
            // representing every integer exactly.
            if (SecondsRunning < 0) Lookups = true;
            if (SecondsRunning < 0 || SecondsRunning > Math.Pow(2, 53)) Lookups = true;

            // Once the latch is set, later values are accepted but ignored.
            if (Lookups) return true;

            // Inputs are floored before use, so 12.9 and 18 fold as 12 and 18.
            if (Prior)
            {
                MoveAllBack = BuildGraph(MoveAllBack, Math.Floor(SecondsRunning));
            }
            else
            {
                MoveAllBack = Math.Floor(SecondsRunning);
                Prior = true;
            }

            return true;

        }

        public object ChildObject
        {
            get
            {
                // Reports ErrNum when no value was processed or any value was out of range.
                if (Lookups || !Prior) return TFlxFormulaErrorValue.ErrNum;
                return MoveAllBack;
            }
        }

        #endregion
    }

    internal class NodeData : EqualValidator, IUserDefinedFunctionAggregator
    {
        protected override double BuildGraph(double IsComplex, double ExtentCount)
        {
            return NodeData.ConvertCatch(IsComplex, ExtentCount);
        }

        /// <summary>
        /// Euclid's algorithm by remainders. For 12 and 18, 18 %= 12 leaves 6, then 12 %= 6 leaves
        /// 0, and 6 is returned. If either input is 0 the other is returned, so gcd(0, 7) is 7 and
        /// gcd(0, 0) is 0.
        /// </summary>
        internal static double ConvertCatch(double BaseURI, double SuperProp)
        {
            while (BaseURI != 0 && SuperProp != 0)
            {
                if (BaseURI > SuperProp)
                {
                    BaseURI %= SuperProp;
                }
                else
                {
                    SuperProp %= BaseURI;
                }
            }

            if (BaseURI == 0) return SuperProp;
            return BaseURI;
        }
    }

    internal class StateFlags : EqualValidator, IUserDefinedFunctionAggregator
    {
        /// <summary>
        /// Least common multiple as a*b/gcd; for example, 4 and 6 give 24/2 = 12. The gcd is 0 only
        /// when both inputs are 0, and then 0 is returned instead of dividing by zero.
        /// </summary>
        protected override double BuildGraph(double LastRecord, double SpecialVersion)
        {
            double gcd = NodeData.ConvertCatch(LastRecord, SpecialVersion);
            if (gcd == 0) return 0;

            return LastRecord * SpecialVersion / gcd;
        }
    }
}
