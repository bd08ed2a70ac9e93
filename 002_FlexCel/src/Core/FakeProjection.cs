/*
 * Evaluates a rate-of-return function: it finds the rate r at which the discounted sum of a series
 * of values is zero. Evaluate reads an optional guess (0.1 when absent), an optional list of dates
 * and a list of values. EndFile builds each list from either an array or cell ranges. CommitAsync
 * then runs a secant search with Intercept as the function. Without dates the values are treated
 * as evenly spaced periods; with dates each is discounted by its date difference over 365.
 */
using System;
using System.Collections.Generic;

using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
    //These functions have been taken from ooo calc source code, and translated to c#. 
    /// <summary>
    /// This class is not part of the public API. It can change or be removed without notice.
    /// </summary>
    internal sealed class FakeProjection: TFinancialFunction
    {
        /// <summary>
        /// A larger argument count than this means a guess was supplied; values above 1 also make
        /// Evaluate expect a date list.
        /// </summary>
        private readonly int NamePrompt; //0 =1 argument, 1= 1 or 2 arguments, 2 = 2 arguments, 3 = 2 or 3 arguments
        internal FakeProjection(int IsAssembly, TParsedTokenKind DefaultRadius2, TFunctionAndCache FriendlyName, int HasClrType)
            : base(IsAssembly, DefaultRadius2, FriendlyName)
        {
            NamePrompt = HasClrType;
        }

        internal override object Evaluate(TParsedTokenList ExpiresIn, TFormulaCellContext NamedProperty, TRangeAggregator RangeValidator, TEvalState AboutMe, TEvaluationId AnyChar)
        {
            double f1 = 0.1; // guess
            double[] CPortant;
            double[] UnicodeRange;

            // The guess is read first with EvaluateNext, before either list, and only when the
            // argument count is larger than NamePrompt.
            if (FArgCount > NamePrompt) {

                object dRate = ExpiresIn.EvaluateNext(NamedProperty, AboutMe, AnyChar);
                if (dRate is TFlxFormulaErrorValue) return dRate;
                if (!TParsedToken.Whitespace(dRate, out f1, NamedProperty.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }
            // A rate at or below -1 would make 1 + r zero or negative, and the discounting divides
            // by powers of 1 + r.
            if (f1 <= -1.0) return TFlxFormulaErrorValue.ErrValue; //Xirr should always return error here.

            CPortant = null;
            // Modes 2 and 3 read a date list, which must hold at least two numbers.
            if (NamePrompt > 1)
            {
                object olRate = EndFile(ExpiresIn, NamedProperty, out CPortant, AboutMe, AnyChar);
                if (olRate != null) return olRate;
                if ((CPortant == null) || (CPortant.Length < 2)) return TFlxFormulaErrorValue.ErrNum;
            }

            object dErr = EndFile(ExpiresIn, NamedProperty, out UnicodeRange, AboutMe, AnyChar);
            if (dErr != null) return dErr;
            if ((UnicodeRange == null) || (UnicodeRange.Length < 2)) return TFlxFormulaErrorValue.ErrNum;
            // Dates may outnumber values but not the reverse, since Intercept reads a date at
            // every value index.
            if ((CPortant != null) && (CPortant.Length < UnicodeRange.Length)) return TFlxFormulaErrorValue.ErrNum;

            return CommitAsync(f1, CPortant, UnicodeRange);
        }

        /// <summary>
        /// Turns one argument into a flat array of doubles. ConvertValue yields either an array
        /// (BucketType) or reference areas (Justification). Arrays are flattened by IsUsingLine and
        /// areas are read cell by cell by HasAggregates. Returns null on success, or the error
        /// value with IntoIdentifier left null.
        /// </summary>
        private static object EndFile(TParsedTokenList PackageName, TFormulaCellContext AllValues, out double[] IntoIdentifier, TEvalState UsedNamespaces, TEvaluationId RetentionDays)
        {
            IntoIdentifier = null;
            WithClause Justification = null;
            object[,] BucketType = null;

            bool VersionKey;

            TFlxFormulaErrorValue ret = TParsedToken.ConvertValue(PackageName, AllValues, UsedNamespaces, RetentionDays, out Justification, out BucketType, TFlxFormulaErrorValue.ErrValue, true, true, true, out VersionKey, AllValues.Dates1904);
            // Any result other than (TFlxFormulaErrorValue)255 is passed straight back as the
            // failure.
            if (ret != (TFlxFormulaErrorValue)255) return ret;
            if (VersionKey)
            {
                if (BucketType.GetLength(0) == 1 && BucketType.GetLength(1) == 1)
                {
                    if (BucketType[0, 0] is string) return TFlxFormulaErrorValue.ErrValue; //For ods we have to return error and not try to convert.
                }
            }

            if (BucketType != null)
            {
                double[] Result;
                object resultResult = IsUsingLine(BucketType, out Result);
                if (resultResult != null) return resultResult;

                IntoIdentifier = Result;
                return null;
            }

            // When GetNestedTypes reports true for the areas, the argument is rejected with
            // #VALUE! instead of being read.
            if (Justification.GetNestedTypes()) return TFlxFormulaErrorValue.ErrValue;

            double[] DocumentList;
            object resultDocument = HasAggregates(AllValues.Workbook, Justification, out DocumentList, UsedNamespaces, RetentionDays);
            if (resultDocument != null) return resultDocument;

            IntoIdentifier = DocumentList;
            return null;
        }

        /// <summary>
        /// Secant method on Intercept. It converges when the NPV magnitude is below 1E-9 of the
        /// largest absolute value and the step is under 1E-07. For values {-100, 110} the largest
        /// is 110, so the NPV tolerance is 1.1E-07. Two points are kept with the newest always in
        /// VisibilityDateCentury, and #NUM! is returned after 150 steps without convergence.
        /// </summary>
        internal static object CommitAsync(double Picture, double[] TargetProperty, double[] NewEventStatus)
        {
            double maxMaxLoc = SingleModule(NewEventStatus);

            if (NewEventStatus.Length <= 1) return TFlxFormulaErrorValue.ErrNum;

            double threshold = maxMaxLoc * 1E-09;
            double resultValue = Picture;
            double resultYValue = Intercept(TargetProperty, NewEventStatus, resultValue);

            double VisibilityDateCentury;
            // The second starting point lies 1E-05 above the guess when the NPV there is positive
            // and below it otherwise; it must stay above -1.
            if ((resultYValue > 0.0))
            {
                VisibilityDateCentury = resultValue + 1.0E-05;
            }
            else
            {
                VisibilityDateCentury = resultValue - 1.0E-05;
            }

            if (VisibilityDateCentury <= -1.0) return TFlxFormulaErrorValue.ErrNum;
            double HiddenButtons = Intercept(TargetProperty, NewEventStatus, VisibilityDateCentury);

            for (int i = 0; i < 150; i++) {
                // Equal NPVs at both points would make the secant step divide by zero, so the
                // older point is nudged 1E-05 away from the newer one. If the NPV is still the
                // same, the result is #DIV/0!.
                if (HiddenButtons == resultYValue) {
                    if (VisibilityDateCentury > resultValue)
                    {
                        resultValue -= 1.0E-05;
                    }
                    else
                    {
                        resultValue += 1.0E-05;
                    }
                    resultYValue = Intercept(TargetProperty, NewEventStatus, resultValue);
                    if (HiddenButtons == resultYValue) return TFlxFormulaErrorValue.ErrDiv0;
                }

                // The secant line through both points crosses zero at the new rate; a result at or
                // below -1 is replaced by the midpoint between the newer point and -1.
                resultValue = VisibilityDateCentury - (VisibilityDateCentury - resultValue) * HiddenButtons / (HiddenButtons - resultYValue);
                if (resultValue <= -1.0) resultValue = (VisibilityDateCentury - 1.0) * 0.5;
                resultYValue = Intercept(TargetProperty, NewEventStatus, resultValue);

                double d4 = Math.Abs(VisibilityDateCentury - resultValue);
                if (Math.Abs(resultYValue) < threshold && d4 < 1.0E-07) return resultValue;

                // The two swaps make the freshly computed point the newest and the previous newest
                // the older one.
                double d5 = resultYValue; resultYValue = HiddenButtons; HiddenButtons = d5;
                double d6 = resultValue; resultValue = VisibilityDateCentury; VisibilityDateCentury = d6;
            }
            return TFlxFormulaErrorValue.ErrNum;
        }


        private static double SingleModule(double[] IsByteArray) {
            double maxMaxLoc = 0;
            for (int i = 0; i < IsByteArray.Length; i++) { if (Math.Abs(IsByteArray[i]) > maxMaxLoc) maxMaxLoc = Math.Abs(IsByteArray[i]); }
            return maxMaxLoc;
        }

        /// <summary>
        /// Net present value at rate EndLocation. Leading zero values are skipped so the first
        /// nonzero value is undiscounted. Without dates this is a Horner evaluation from the last
        /// value back: for {-100, 110} it gives 110/(1 + r) - 100, which is zero at r = 0.1. With
        /// dates each value is divided by 1 + r raised to its date difference from the first
        /// nonzero value's date, over 365.
        /// </summary>
        private static double Intercept(double[] MaxLocal, double[] ScfEnergy, double EndLocation)
        {
            int firstIdx = 0; while (firstIdx < ScfEnergy.Length && ScfEnergy[firstIdx] == 0.0) firstIdx++;

            double Res = 0.0;
            double d2 = 1.0 + EndLocation;
            for (int i = ScfEnergy.Length - 1; i >= firstIdx; i--)
            {
                if (MaxLocal == null)
                {
                    Res /= d2;
                    Res += ScfEnergy[i];
                }
                else
                {
                    Res += ScfEnergy[i] / Math.Pow(d2, (MaxLocal[i] - MaxLocal[firstIdx]) / 365);
                }
            }
            return Res;
        }

        /// <summary>
        /// Flattens the array row by row, first index outer. Only doubles are kept and other
        /// entries are skipped, but the first error value found is returned instead of a result.
        /// </summary>
        private static object IsUsingLine(object[,] Website, out double[] IsComplex)
        {
            IsComplex = null;

            List<double> Result = new List<double>();
            for (int i = 0; i < Website.GetLength(0); i++)
            {
                for (int j = 0; j < Website.GetLength(1); j++)
                {
                    if (Website[i, j] is TFlxFormulaErrorValue) return Website[i, j];

                    if (Website[i, j] is double) Result.Add((double)Website[i, j]);
                }
            }

            IsComplex = Result.ToArray();
            return null;
        }


        /// <summary>
        /// Reads every reference area into one collector and stops at the first error;
        /// UnloadAssembly then gives the collected numbers as the array.
        /// </summary>
        private static object HasAggregates(ExcelFile IsDesktopWin32, WithClause RouteUrl, out double[] RequestResults, TEvalState ReturnToUrl, TEvaluationId SubClassMaps)
        {
            RequestResults = null;
            TextMarkerType Result = new TextMarkerType();

            for (int i = RouteUrl.IsArbiterOnly - 1; i >= 0; i--) //Reverse like excel does.
            {
                object retErr = InsertAddEnd(IsDesktopWin32, RouteUrl[i], Result, ReturnToUrl, SubClassMaps);
                if (retErr != null) return retErr;
            }

            RequestResults = Result.UnloadAssembly();
            return null;
        }

        private static object InsertAddEnd(ExcelFile IsSharedKey, TCellRef[] ParentProperty, TextMarkerType NSDiag, TEvalState ResourceId, TEvaluationId ExitKind)
        {
            // An area has one or two corners; a single corner is used as both ends, giving a
            // one-cell area.
            if ((ParentProperty.Length < 1) || (ParentProperty.Length > 2)) return TFlxFormulaErrorValue.ErrValue;

            TCellRef addr1 = ParentProperty[0];
            TCellRef addr2 = addr1;
            if (ParentProperty.Length > 1) addr2 = ParentProperty[1];
            if ((addr1 == null) || (addr2 == null)) return TFlxFormulaErrorValue.ErrNA;
            // Both corners must share Defaulto and FireMethod, otherwise the result is #REF!.
            if ((addr1.Defaulto != addr2.Defaulto) || (addr1.FireMethod != addr2.FireMethod)) return TFlxFormulaErrorValue.ErrRef;

            // Taking min and max makes reversed corners read the same cells as ordered ones.
            int IndexEntry = Math.Min(addr1.GetterRole, addr2.GetterRole);
            int KeyEntry = Math.Min(addr1.Scrollable, addr2.Scrollable);
            int Beta = Math.Max(addr1.GetterRole, addr2.GetterRole);
            int Theta = Math.Max(addr1.Scrollable, addr2.Scrollable);

            for (int i = IndexEntry; i <= Beta; i++) {
                for (int j = KeyEntry; j <= Theta; j++) {
                    // Each cell is read through Adjust and ReadFile; an error stops the whole
                    // read, and only doubles are added to the collector.
                    object Area = TParsedToken.ReadFile(addr1.Defaulto.Adjust(addr1.FireMethod, i, j, -1, ResourceId, ExitKind), IsSharedKey.OptionsDates1904);
                    if (Area is TFlxFormulaErrorValue) return Area;
                    if (Area is double) NSDiag.ToTextRun((double)Area);
                }
            }

            return null;
        }
    }
}
