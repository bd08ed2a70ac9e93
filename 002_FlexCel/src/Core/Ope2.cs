/*
 * Evaluates a two-operand reference operator and turns the result into a value through the
 * supplied range aggregator. ReadResolution reads both operands as range lists and hands them to
 * the abstract InvokeGcm. Entity3 implements InvokeGcm by folding every corner pair of both
 * operands into one rectangle that spans them all, or null when they disagree on FireMethod or
 * Qubitization. Evaluate accepts a single corner pair or a SimpleObjectC of pairs, and returns
 * ErrRef for any pair not bound to the current workbook.
 */
using System;

using System.Security.Cryptography.X509Certificates;

namespace FlexCel.Core
{
    internal abstract class Midpoint : Input1
    {
        #region Constructors
        internal Midpoint() : base(2)
        {

        }
        #endregion

        internal override object Evaluate(TParsedTokenList DateEntered,  TFormulaCellContext ParentId, TRangeAggregator KeyVals, TEvalState XrdsAutoAnswer, TEvaluationId RequestId)
		{


			object Ret = ReadResolution(DateEntered, ParentId, XrdsAutoAnswer, RequestId);

			if (Ret is TFlxFormulaErrorValue) return Ret;
			TCellRef[] array = Ret as TCellRef[];
			if (array != null)
			{
			    // Both corners must sit on the same object, and that object must match
			    // ParentId.Workbook. Otherwise ErrRef is returned.
			    if ((object)ParentId.Workbook != (object)array[0].Defaulto || (object)array[0].Defaulto != (object)array[1].Defaulto)
			    {
			        return TFlxFormulaErrorValue.ErrRef;
			    }
			    // A single pair passes its FireMethod as both the first and the last value,
			    // followed by the first and second corners' GetterRole and Scrollable.
			    return KeyVals.AddCookie(ParentId, array[0].FireMethod, array[0].FireMethod, array[0].GetterRole, array[0].Scrollable, array[1].GetterRole, array[1].Scrollable, XrdsAutoAnswer, RequestId); 
			}
			// Pairs are aggregated one at a time and merged into the running result with IsBranch.
			// An error is only checked at the start of the next pass, so an error from the last
			// pair is returned as the result.
			SimpleObjectC carray =Ret as SimpleObjectC;
			if (carray != null)
			{
			    object result = null;

			    for(int i = 0; i < carray.Subtract; i++)
				{
					if (result is TFlxFormulaErrorValue) return result;
					array = carray[i];
					if ((object)ParentId.Workbook != (object)array[0].Defaulto || (object)array[0].Defaulto != (object)array[1].Defaulto)
					{
					    return TFlxFormulaErrorValue.ErrRef;
					}
					result = KeyVals.IsBranch(result, KeyVals.AddCookie(ParentId, array[0].FireMethod, array[1].FireMethod, array[0].GetterRole, array[0].Scrollable, array[1].GetterRole, array[1].Scrollable, XrdsAutoAnswer, RequestId), ParentId.Dates1904);
				}
			    return result;
			}
			return TFlxFormulaErrorValue.ErrRef;
		}

		/// <summary>
		/// OnKeyUp is called twice with the same arguments, filling o1 and then o2. Any result
		/// other than BsonTypeInvalidBsonType, which means success here, is returned at once.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList A, TFormulaCellContext B, TEvalState C, TEvaluationId D)
		{
			SimpleObjectC o1 = null;
			object[,] values = null;

			TFlxFormulaErrorValue f = TParsedToken.OnKeyUp(A, B, C, D, out o1, out values, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (f != TFlxFormulaErrorValue.BsonTypeInvalidBsonType) return f;
			SimpleObjectC o2 = null;
			f = TParsedToken.OnKeyUp(A, B, C, D, out o2, out values, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (f != TFlxFormulaErrorValue.BsonTypeInvalidBsonType) return f;

			return InvokeGcm(o1, o2);
		}

        protected abstract object InvokeGcm(SimpleObjectC DefaultLocator, SimpleObjectC EndExpression);
    }

    internal class Entity3: Midpoint
	{
		#region Constructors
		private Entity3() {}
		#endregion
		internal override TParsedTokenKind TokenKind
		{
			get{return TParsedTokenKind.ScriptName;}
		}

		/// <summary>
		/// Starts from the first pair of the first operand and widens it with every later pair of
		/// both operands. Once ReadText returns null, every later call also returns null.
		/// </summary>
		protected override object InvokeGcm(SimpleObjectC EndCharacters, SimpleObjectC Classification)
		{
			TCellRef[] km = EndCharacters[0];
			for (int i = 1; i < EndCharacters.Subtract; i++)
			{
			    km = ReadText(km, EndCharacters[i]);
			}

			for (int i = 0; i < Classification.Subtract; i++)
			{
			    km = ReadText(km, Classification[i]);
			}
			return km;
		}

		/// <summary>
		/// Merges two corner pairs into the smallest rectangle holding both. Example: GetterRole
		/// 1..2 and Scrollable 1..2, merged with GetterRole 5..5 and Scrollable 3..3, gives 1..5
		/// and 1..3.
		/// </summary>
		protected static TCellRef[] ReadText(TCellRef[] CopyMerged, TCellRef[] RequestedBy)
		{
			if (CopyMerged == null || RequestedBy == null) return null;
			
			if (CopyMerged[0].FireMethod != CopyMerged[1].FireMethod) return null;
			if (RequestedBy[0].FireMethod != CopyMerged[1].FireMethod) return null;
			if (CopyMerged[0].FireMethod != RequestedBy[0].FireMethod) return null;
			
			if (CopyMerged[0].Qubitization != CopyMerged[1].Qubitization) return null;
			if (RequestedBy[0].Qubitization != CopyMerged[1].Qubitization) return null;
			if (CopyMerged[0].Qubitization != RequestedBy[0].Qubitization) return null;				
						
			TCellRef[] Ret = new TCellRef[]{
												 new TCellRef(CopyMerged[0].Defaulto, CopyMerged[0].Qubitization, CopyMerged[0].FireMethod, 
												 Math.Min(Math.Min(CopyMerged[0].GetterRole, CopyMerged[1].GetterRole), Math.Min(RequestedBy[0].GetterRole, RequestedBy[1].GetterRole)),
												 Math.Min(Math.Min(CopyMerged[0].Scrollable, CopyMerged[1].Scrollable), Math.Min(RequestedBy[0].Scrollable, RequestedBy[1].Scrollable))),
												 
												 new TCellRef(CopyMerged[0].Defaulto, CopyMerged[0].Qubitization, CopyMerged[0].FireMethod, 
												 Math.Max(Math.Max(CopyMerged[0].GetterRole, CopyMerged[1].GetterRole), Math.Max(RequestedBy[0].GetterRole, RequestedBy[1].GetterRole)),
												 Math.Max(Math.Max(CopyMerged[0].Scrollable, CopyMerged[1].Scrollable), Math.Max(RequestedBy[0].Scrollable, RequestedBy[1].Scrollable))),
											 };
			if (Ret[0].Scrollable > Ret[1].Scrollable || Ret[0].GetterRole > Ret[1].GetterRole) return null;

			return Ret;						
			
		}

		/// <summary>
		/// Shared instance; the private constructor keeps other instances from being created.
		/// </summary>
		internal static readonly Entity3 Resolve = new Entity3();
	}
}
