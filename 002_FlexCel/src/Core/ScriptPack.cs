/*
 * Base for lookups that find a value in a cell range or array and return a value chosen by an
 * index. Evaluate reads the optional match flag, the index, the range or array and the lookup
 * value in that order. It then calls one of four abstract methods, chosen by whether the source is
 * cells or an array and by the match flag. The static helpers supply the equality test used by the
 * searches and keep the closest non-exact candidate, whose index is carried in a ref int that
 * callers start at -1.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core 
{
	#region Lookup
	[Alias("Object", "TFormulaValue")]
    internal abstract class ScriptPack: TFunctionToken
	{
        /// <summary>
        /// No-error sentinel, compared against the error outputs of GetStackValue and IsSame here
        /// and in subclasses.
        /// </summary>
        protected const TFlxFormulaErrorValue NoErrorValue = (TFlxFormulaErrorValue)255;

		#region Abstract
        protected abstract object ReflectCoord(ExcelFile IsNonVariant, int CtorParams, int PurgingStore, int SlaveOk, int DefaultMessage, int IsEmptyTag, object Values4, int HasFixedSize, TEvalState IsExpanded, TEvaluationId CreatedForm);
        protected abstract object GetAll(object[,] Database, object DataType, int DebugMessages, bool SetOnly);

        protected abstract object TestIsEm(ExcelFile RedirectTo, int TheGuid1, int IsFreeOfCharge, int ExpectedType, int ByExpressions, int EmailAddress, object Command1, int OldState, TEvalState UseHttpPath, TEvaluationId Fingerprint);
        protected abstract object WriteEndObject(object[,] ControlPoints, object StreamId, int WriteEncoding, bool ShadowSize);
		#endregion

		#region Constructors
        internal ScriptPack(int Occupied, TParsedTokenKind CurrentResult, TFunctionAndCache Street2)
			: base(Occupied, CurrentResult, Street2)
		{
		}
        #endregion

        #region Shared
        /// <summary>
        /// Two nulls match, and null matches nothing else. Two strings compare ordinal ignoring
        /// case, or through OutputCache.OnDeleted with current-culture ignore-case when WhenEmpty
        /// is set; any other pair uses DnsSafeHost.Equals.
        /// </summary>
        internal static bool IsReferenced(object DnsSafeHost, object WrappedProxy, bool WhenEmpty)
        {
            if (DnsSafeHost == null) return (WrappedProxy == null);

            string ReturnedString = DnsSafeHost as string;
            if (ReturnedString != null) 
            {
                string  MemberType = WrappedProxy as string;
                if (MemberType != null)
                {
                    if (WhenEmpty) return OutputCache.OnDeleted(MemberType, ReturnedString, StringComparison.CurrentCultureIgnoreCase, true);
                    return string.Equals(MemberType, ReturnedString, StringComparison.OrdinalIgnoreCase);
                }
            }

            return DnsSafeHost.Equals(WrappedProxy);
		}
		#endregion

		#region Utils
		/// <summary>
		/// Only ExactOrSmaller and ExactOrLarger keep a fallback candidate; every other mode
		/// returns EndPointIndex unchanged and leaves HasBody as it was.
		/// </summary>
		protected static object ScheduleTimer(TLookupMatchMode ParamTypes, object EndPointIndex, object RetryText, object ExpirationDate, ref int HasBody, int IsStruct)
        {
			switch(ParamTypes)
			{
				case TLookupMatchMode.ExactOrSmaller:
					EndPointIndex = MakeActivity(RetryText, ExpirationDate, EndPointIndex, 1, ref HasBody, IsStruct);
				break;
				
				case TLookupMatchMode.ExactOrLarger:
					EndPointIndex = MakeActivity(RetryText, ExpirationDate, EndPointIndex, -1, ref HasBody, IsStruct);
				break;
					
				default:
					break;

			}
			return EndPointIndex;
		}

		/// <summary>
		/// Keeps the best non-exact candidate so far. With direction 1 a value qualifies when
		/// IsSame(value, lookup) is negative, and it replaces the kept one only when IsSame(value,
		/// kept) is positive; direction -1 flips both signs. Disallow takes the index NancyEngine
		/// whenever the kept value changes.
		/// </summary>
		private static object MakeActivity(object Lightness, object NestedDocument, object Deleted, int RootNamespace, ref int Disallow, int NancyEngine)
		{
			TFlxFormulaErrorValue Val = TFlxFormulaErrorValue.ErrNA;

			// A null value is not compared, so Val stays ErrNA and the block below never takes it.
			int StructCompare = Lightness ==  null ? 0 :  TParsedToken.IsSame(Lightness, NestedDocument, out Val);
			// Except here: in direction -1 a null cell becomes the fallback index when no index
			// was stored yet, while the kept value stays unchanged.
			if (Lightness ==  null && RootNamespace == -1 && Disallow == -1) Disallow = NancyEngine;			

			if (Val == NoErrorValue && StructCompare * RootNamespace < 0)
			{
				if (Deleted == null)
				{
					Deleted = Lightness;
					Disallow = NancyEngine;
				}
				else
				{
                    TFlxFormulaErrorValue LocalValue = TFlxFormulaErrorValue.ErrNA;
					int CompareResult = Lightness == null ? 0 : TParsedToken.IsSame(Lightness, Deleted, out LocalValue);
					if (LocalValue == NoErrorValue && CompareResult * RootNamespace > 0) //if it does not compare, same as never found.
					{
						Deleted = Lightness;
						Disallow = NancyEngine;
					}
				}
			}
			return Deleted;
        }

        internal override object Evaluate(TParsedTokenList CancelDelegate, TFormulaCellContext AsByteArray, TRangeAggregator WarningAssert, TEvalState PrivateSetter, TEvaluationId Balance)
		{
			// The match flag defaults to true when only three arguments are given.
			bool MatchRange = true;
            if (FArgCount > 3)
            {
                object Ele6 = CancelDelegate.EvaluateNext(AsByteArray, PrivateSetter, Balance);
                if (Ele6 is TFlxFormulaErrorValue) return Ele6;
                if (!TParsedToken.UpdateSeats(Ele6, out MatchRange)) return TFlxFormulaErrorValue.ErrValue;
            }

            object ElementValue = CancelDelegate.EvaluateNext(AsByteArray, PrivateSetter, Balance);
            if (ElementValue is TFlxFormulaErrorValue) return ElementValue;

            TFlxFormulaErrorValue Err;
            int TotalTime;
            if (!TParsedToken.SpecTestSub(ElementValue, out TotalTime, out Err)) return Err;
            // Indexes below 1 end evaluation here.
            if (TotalTime < 1) return Err;

            TCellRef TopLeft = null;
			TCellRef BottomRight = null;
            object[,] args2 = null;
			
            // Yields either two cell corners or, for an array argument, args2; the corners must
            // share file and sheet, else ErrRef.
            Err = TParsedToken.GetStackValue(CancelDelegate, AsByteArray, PrivateSetter, Balance, out TopLeft, out BottomRight, out args2, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (Err != NoErrorValue) return Err;

			if (TopLeft != null)
			{
				if (TopLeft.Defaulto != BottomRight.Defaulto || TopLeft.FireMethod != BottomRight.FireMethod) return TFlxFormulaErrorValue.ErrRef;
			}

			TParsedToken.TestVerbose(ref TopLeft, ref BottomRight);

            object o = CancelDelegate.EvaluateNext(AsByteArray, PrivateSetter, Balance);
            if (o is TFlxFormulaErrorValue) return o;

			// With the flag false, a null or missing lookup value gives ErrNA before any search;
			// with it true the value is passed on.
			if (args2 != null) 
			{
                if (MatchRange) return WriteEndObject(args2, o, TotalTime, AsByteArray.Dates1904);
                if (o == null ||  o is TMissingArg) return TFlxFormulaErrorValue.ErrNA;
                return GetAll(args2, o, TotalTime, AsByteArray.Dates1904);
            }

            // The range is passed as file, sheet, top row, left column, bottom row and right
            // column.
            if (MatchRange) return TestIsEm(TopLeft.Defaulto, TopLeft.FireMethod, TopLeft.GetterRole, TopLeft.Scrollable, BottomRight.GetterRole, BottomRight.Scrollable, o, TotalTime, PrivateSetter, Balance);
            if (o == null ||  o is TMissingArg) return TFlxFormulaErrorValue.ErrNA;

            return ReflectCoord(TopLeft.Defaulto, TopLeft.FireMethod, TopLeft.GetterRole, TopLeft.Scrollable, BottomRight.GetterRole, BottomRight.Scrollable, o, TotalTime, PrivateSetter, Balance);
        }
        #endregion
    }
	#endregion
}
