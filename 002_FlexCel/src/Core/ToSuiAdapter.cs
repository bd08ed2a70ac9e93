using System.Data;
using System;

namespace FlexCel.Core
{
    internal sealed class FluentAdapter: SlowStream
    {
        internal FluentAdapter(TParsedTokenKind agNutrient, TFunctionAndCache DistrictId)
            :
            base(agNutrient, DistrictId)
        {
        }

        /// <summary>
        /// Hands the text to UrlNewTarget.GetBooksByISBN to turn it into a date, then returns that
        /// date's serial number with the time of day dropped, so text that parses to noon on serial
        /// 45000 gives 45000.5, floored to 45000.
        /// </summary>
        protected override object OnPrepared(string URLStr, bool truncAsText)
        {
            DateTime date;
            // Text that cannot be parsed gives the #VALUE! error value instead of a number.
            if (!UrlNewTarget.GetBooksByISBN(URLStr, truncAsText, out date)) return TFlxFormulaErrorValue.ErrValue;
            return Math.Floor(FlxDateTime.ToOADate(date, truncAsText));
        }
    }

    internal sealed class DtoChildObject : TUnaryNumberFunction
    {
        internal DtoChildObject(TParsedTokenKind fQData, TFunctionAndCache SaleIndicator)
            :
            base(fQData, SaleIndicator)
        {
        }

        /// <summary>
        /// The days value is a serial date number, and is1904 picks the 1904 date system over the
        /// 1900 one, so the same serial can map to a different calendar date.
        /// </summary>
        protected override object MinusKey1(double days, bool is1904)
        {
            // Only the day of the month, 1 to 31, is returned as a double, so month, year and time
            // of day do not affect the result.
            return (double)FlxDateTime.FromOADate(days, is1904).Day;
        }
    }

    internal sealed class ClassType : TUnaryNumberFunction
    {
        internal ClassType(TParsedTokenKind DLLHeaders, TFunctionAndCache PlowDate)
            :
            base(DLLHeaders, PlowDate)
        {
        }

        protected override object MinusKey1(double days, bool is1904)
        {
            // Only the seconds field of the time of day, 0 to 59, is returned, so the whole-day
            // part of the serial does not change the result.
            return (double)FlxDateTime.FromOADate(days, is1904).Second;
        }
    }

    internal sealed class NullableMapper: Contact
    {

        internal NullableMapper(TParsedTokenKind SupplierCode, TFunctionAndCache attorneyName)
            :
            base(SupplierCode, attorneyName)
        {
        }

        /// <summary>
        /// Maps each error value to its fixed numeric code, from 1 for #NULL! up to 14 for #CALC!.
        /// </summary>
        protected override object BreakLeaseImpl(object errObj)
        {
            // Input that is not an error value skips the switch and falls to the #N/A result at
            // the end.
            if (errObj is TFlxFormulaErrorValue)
                switch ((TFlxFormulaErrorValue)errObj)
                {
                    case TFlxFormulaErrorValue.ErrNull:
                        return 1d;

                    case TFlxFormulaErrorValue.ErrDiv0:
                        return 2d;

                    case TFlxFormulaErrorValue.ErrValue:
                        return 3d;

                    case TFlxFormulaErrorValue.ErrRef:
                        return 4d;

                    case TFlxFormulaErrorValue.ErrName:
                        return 5d;

                    case TFlxFormulaErrorValue.ErrNum:
                        return 6d;

                    case TFlxFormulaErrorValue.ErrNA:
                        return 7d;

                    case TFlxFormulaErrorValue.ErrGettingData:
                        return 8d;

                    // The codes do not follow the order of the cases: #CALC! is 14, #SPILL! is 9
                    // and #FIELD! is 13.
                    case TFlxFormulaErrorValue.ErrCalc:
                        return 14d;

                    case TFlxFormulaErrorValue.ErrSpill:
                        return 9d;

                    case TFlxFormulaErrorValue.ErrField:
                        return 13d;
                }
            // Reached both for input that is not an error and for any error value that no case
            // above lists.
            return TFlxFormulaErrorValue.ErrNA;
        }
    }


    /// <summary>
    /// Boolean ISERR(value)
    /// </summary>
    internal sealed class DataBag: Contact
    {
        internal DataBag(TParsedTokenKind PatientId, TFunctionAndCache nameId)
            :
            base(PatientId, nameId)
        {
        }

        protected override object BreakLeaseImpl(object paramObj)
        {
            // Every error value counts except #N/A, so #N/A gives false here while ISERROR gives
            // true for it.
            return paramObj is TFlxFormulaErrorValue && !Equals(paramObj, TFlxFormulaErrorValue.ErrNA);
        }
    }

    /// <summary>
    /// Boolean ISERROR(value)
    /// </summary>
    internal sealed class Migration : Contact
    {

        internal Migration(TParsedTokenKind tStart, TFunctionAndCache NameOther)
            :
            base(tStart, NameOther)
        {
        }

        protected override object BreakLeaseImpl(object paramObj)
        {
            return paramObj is TFlxFormulaErrorValue;
        }
    }

    /// <summary>
    /// Boolean ISNONTEXT(value)
    /// </summary>
    internal sealed class RefSym : Contact
    {
        internal RefSym(TParsedTokenKind DataTypeString, TFunctionAndCache GetSlope)
            :
            base(DataTypeString, GetSlope)
        {
        }

        protected override object BreakLeaseImpl(object paramObj)
        {
            // The test applies to what TParsedToken.ReadFile returns for the argument, so numbers,
            // booleans and error values all count as non-text.
            return !(TParsedToken.ReadFile(paramObj, false) is string);
        }
    }

    /// <summary>
    /// Boolean ISTEXT(value)
    /// </summary>
    internal sealed class LeaseState : Contact
    {

        internal LeaseState(TParsedTokenKind SubtypeInfo, TFunctionAndCache ByteArray)
            :
            base(SubtypeInfo, ByteArray)
        {
        }

        protected override object BreakLeaseImpl(object paramObj)
        {
            // This is the exact negation of ISNONTEXT: both check the same ReadFile result for
            // being a string.
            return TParsedToken.ReadFile(paramObj, false) is string;
        }
    }



}
