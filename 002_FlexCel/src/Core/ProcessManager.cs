/*
 * Selects whole slices of a range or array by 1-based index, with negative indices counted from
 * the far end. Selectors.Evaluate reads the index arguments, then the source, and asks its
 * subclass for the result array. It then fills one output slot per index through DestroyIcon for
 * references or ToGdkPoint for arrays, stopping at the first error. Generator picks along the
 * second dimension and copies each chosen slice into the next second-dimension slot of the output.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal abstract class Selectors : TFunctionToken
	{
		#region Abstract Methods
		/// <summary>
		/// WriteCompleted sizes the result from the source's two lengths and the index count.
		/// DestroyIcon and ToGdkPoint copy one selected slice into output slot i and return
		/// ValueRef on success.
		/// </summary>
		protected abstract object[,] WriteCompleted(int Flags, int RowCount, int ArrayLength);
		protected abstract TFlxFormulaErrorValue DestroyIcon(int i, int Column, object[,] Res, TFormulaCellContext Prev, TEvaluationId Range, TEvalState Count, TCellRef Ref, TCellRef Ref2);
		protected abstract TFlxFormulaErrorValue ToGdkPoint(int k, int Original, object[,] Old, object[,] VerifySettings);
		#endregion

		#region Overriden Methods
		internal Selectors(int PInvokeRequirementsType, TParsedTokenKind ReadStringSection, TFunctionAndCache GUIIds): base(PInvokeRequirementsType, ReadStringSection, GUIIds){}

		internal override object Evaluate(TParsedTokenList TheCache, TFormulaCellContext Ref2, TRangeAggregator RemoveFirst, TEvalState Constants, TEvaluationId SignRequest)
		{
			List<int> sizes = new List<int>(ArgCount);

			// Each of the ArgCount - 1 arguments read before the source is an index. An error
			// stops evaluation, and a single-row or single-column array adds all its elements. Any
			// other value must convert through SpecTestSub.
			for (int i = 0; i < ArgCount - 1; i++)
			{
				object o = TheCache.EvaluateNext(Ref2, Constants, SignRequest);
				if (o is TFlxFormulaErrorValue) return o;
				
				object[,] oArr = o as object[,];
				if (oArr != null) //this is to accept horizontal and vertical ranges.
				{
					if (oArr.GetLength(0) != 1 && oArr.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrValue;
					// Array elements are added walking backwards from the last one.
					for (int y = oArr.GetLength(0) - 1; y >= 0; y--)
						for (int x = oArr.GetLength(1) - 1; x >= 0; x--)
						{
							TFlxFormulaErrorValue myErr; int idx;
							if (!TParsedToken.SpecTestSub(oArr[y, x], out idx, out myErr)) return myErr;
							sizes.Add(idx);
						}
				}
				else
				{
					TFlxFormulaErrorValue myErr; int idx;
					if (!TParsedToken.SpecTestSub(o, out idx, out myErr)) return myErr;
					sizes.Add(idx);
				}
			}

			object[,] despl;
			TCellRef cStart;
			TCellRef p;
			int ret;
			TFlxFormulaErrorValue result = TParsedToken.GetStackValue(TheCache, Ref2, Constants, SignRequest, out cStart, out p, out despl, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (result != TFlxFormulaErrorValue.ValueRef) return result;

			int description; object oRowCount;
			if (!TParsedToken.IsInReplace2(cStart, p, despl, out ret, out description, out oRowCount)) return oRowCount;

			// Without any index the call gives ErrValue; this is checked only after the source has
			// been read.
			if (sizes.Count <= 0) return TFlxFormulaErrorValue.ErrValue;
			
			object[,] arr = WriteCompleted(ret, description, sizes.Count);
			// A non-null cStart means the source is a reference read cell by cell; otherwise its
			// values are already in despl. In both loops sizes[Count-1] fills output slot 0 and
			// sizes[0] fills the last slot.
			if (cStart != null)
			{
				for (int k = sizes.Count - 1; k >= 0; k--)
				{
					TFlxFormulaErrorValue myErr = DestroyIcon(sizes.Count - k - 1, sizes[k], arr, Ref2, SignRequest, Constants, cStart, p);
					if (myErr != TFlxFormulaErrorValue.ValueRef) return myErr;
				}
			}
			else //This is if the first arg was a vector. 
			{
				for (int k = sizes.Count - 1; k >= 0; k--)
				{
					TFlxFormulaErrorValue myErr = ToGdkPoint(sizes.Count - k - 1, sizes[k], arr, despl);
					if (myErr != TFlxFormulaErrorValue.ValueRef) return myErr;
				}
			}

			return arr;
		}
		#endregion
	}

	internal sealed class Generator : Selectors
	{
		#region Constructors
		internal Generator(int FractionSZ, TParsedTokenKind SPBase, TFunctionAndCache DisplayAlgorithm): base(FractionSZ, SPBase, DisplayAlgorithm){}
		#endregion
	
		#region Abstract Methods Overloads
		protected override object[,] WriteCompleted(int MaxCompletionMessages, int Fn, int IsMergeResult)
		{
			// The first dimension is sized by the source's first length and the second by the
			// index count; Fn is not used.
			return new object[MaxCompletionMessages, IsMergeResult];
		}

		protected override TFlxFormulaErrorValue DestroyIcon(int StyleJustification, int IncomingTCProtocol, object[,] SchemaApi, TFormulaCellContext IsValidOrgName, TEvaluationId CheckoutCount, TEvalState ClearState, TCellRef OnlyDisplayIfValueIs, TCellRef MinProtocolToEncrypt)
		{
			// Valid indices run from 1 to the Scrollable span and from -1 to minus that span.
			// Example: Scrollable 2 to 6 (span 5): 2 selects 3, -1 selects 6, and 0 or 6 give
			// ErrValue.
			if (IncomingTCProtocol == 0 || Math.Abs(IncomingTCProtocol) > checked(MinProtocolToEncrypt.Scrollable - OnlyDisplayIfValueIs.Scrollable + 1)) return TFlxFormulaErrorValue.ErrValue;

			int Column = IncomingTCProtocol > 0? checked(OnlyDisplayIfValueIs.Scrollable + IncomingTCProtocol - 1) : checked(MinProtocolToEncrypt.Scrollable + IncomingTCProtocol + 1);

			for (int j = 0; j < checked(MinProtocolToEncrypt.GetterRole - OnlyDisplayIfValueIs.GetterRole + 1); j++)
				SchemaApi[j, StyleJustification] = OnlyDisplayIfValueIs.Defaulto.Adjust(OnlyDisplayIfValueIs.FireMethod, checked(OnlyDisplayIfValueIs.GetterRole + j), Column, -1, ClearState, CheckoutCount);

			return TFlxFormulaErrorValue.ValueRef;
		}

		protected override TFlxFormulaErrorValue ToGdkPoint(int CatalogType, int FromIndicator, object[,] MCancel, object[,] Max)
		{
			// The same rule applies to an array's second dimension: with 4 slots, 1 selects 0 and
			// -1 selects 3.
			if (FromIndicator == 0 || Math.Abs(FromIndicator) > Max.GetLength(1)) return TFlxFormulaErrorValue.ErrValue;

			int Column = FromIndicator > 0? checked(FromIndicator - 1) : checked(Max.GetLength(1) + FromIndicator);

			for (int j = 0; j < Max.GetLength(0); j++)
				MCancel[j, CatalogType] = Max[j, Column];
			return TFlxFormulaErrorValue.ValueRef;
		}
		#endregion
	}
}
