/*
 * Evaluates two-operand numeric formula tokens. Birthdate reads one or two operands, converts
 * scalars to doubles and applies the abstract EnsureCapacity; when either operand is an array,
 * both go to EndBlock, which applies EnsureCapacity cell by cell and passes error values through.
 * Three singleton TArithmeticToken subclasses define EnsureCapacity as addition, multiplication
 * and a division with a zero-divisor guard. Conversions use TParsedToken.Whitespace with the
 * workbook's Dates1904 setting, and an operand that will not convert gives ErrValue.
 */
using System;

namespace FlexCel.Core
{
	internal abstract class Birthdate: PosConverter
	{
		protected Birthdate(int UseXmlEncoding): base(UseXmlEncoding)
		{
		}

		#region Abstract Members
			/// <summary>
			/// Receives the first and second operands in the order Evaluate read them and returns
			/// either a number or an error value.
			/// </summary>
			protected abstract object EnsureCapacity(double SqlDbType, double BirthYear);
		#endregion

		private object EndBlock(object[,] SomeOtherValue, object[,] FacebookName, bool Exclude)
		{
			int DynamicImplementationValue1Lin = SomeOtherValue.GetLength(0);
			int DynamicImplementationValue2Lin = FacebookName.GetLength(0);
			int DynamicImplementationValue1Col = SomeOtherValue.GetLength(1);
			int DynamicImplementationValue2Col = FacebookName.GetLength(1);


			// When ToggleBookmark accepts the pair, results overwrite the first array in place and
			// that array is returned; both arrays are indexed by the first one's bounds.
			if (TParsedToken.ToggleBookmark(SomeOtherValue, FacebookName))
			{
				for (int i = 0; i < DynamicImplementationValue1Lin; i++) 
				{
					for (int j = 0; j < DynamicImplementationValue1Col; j++) 
					{
						// Per cell, an error in the second operand wins, then a second operand
						// that cannot convert gives ErrValue, and only after that is an error in
						// the first operand kept.
						if (FacebookName[i, j] is TFlxFormulaErrorValue)
						{
							SomeOtherValue[i, j] = FacebookName[i, j];
							continue;
						}

						double Val2;
						if (!TParsedToken.Whitespace(FacebookName[i, j], out Val2, Exclude))
						{
							SomeOtherValue[i, j] = TFlxFormulaErrorValue.ErrValue;
							continue;
						}

						if (SomeOtherValue[i, j] is TFlxFormulaErrorValue)
						{
							continue;
						}
                        
						double Val1;
						if (!TParsedToken.Whitespace(SomeOtherValue[i, j], out Val1, Exclude))
						{
							SomeOtherValue[i, j] = TFlxFormulaErrorValue.ErrValue;
							continue;
						}

						SomeOtherValue[i, j] = EnsureCapacity(Val1, Val2);
					}
				}
				return SomeOtherValue;
			}

			// Otherwise the result takes the larger size in each dimension, and a dimension of
			// length 1 is repeated across it: a 1x3 with a 2x3 yields 2x3, reusing row 0 of the
			// first.
			int MaxLin = Math.Max(DynamicImplementationValue1Lin, DynamicImplementationValue2Lin);
			int MaxCol = Math.Max(DynamicImplementationValue1Col, DynamicImplementationValue2Col);
			object[,] ret = new object[MaxLin, MaxCol];

			for (int i = 0; i < MaxLin; i++)
			{
				int DynamicImplementationValue1RowPos = DynamicImplementationValue1Lin > 1 ? i : 0;
				int DynamicImplementationValue2RowPos = DynamicImplementationValue2Lin > 1 ? i : 0;

				for (int j = 0; j < MaxCol; j++)
				{
					int DynamicImplementationValue1ColPos = DynamicImplementationValue1Col > 1 ? j : 0;
					int DynamicImplementationValue2ColPos = DynamicImplementationValue2Col > 1 ? j : 0;

					// A dimension longer than 1 but shorter than the result runs out of cells, and
					// those positions become ErrNA: a 2x3 with a 3x1 yields 3x3 whose third row is
					// all ErrNA.
					if (DynamicImplementationValue1RowPos >= DynamicImplementationValue1Lin || DynamicImplementationValue1ColPos >= DynamicImplementationValue1Col ||
                        DynamicImplementationValue2RowPos >= DynamicImplementationValue2Lin || DynamicImplementationValue2ColPos >= DynamicImplementationValue2Col)
					{
						ret[i, j] = TFlxFormulaErrorValue.ErrNA;
						continue;
					}

					if (FacebookName[DynamicImplementationValue2RowPos, DynamicImplementationValue2ColPos] is TFlxFormulaErrorValue)
					{
						ret[i, j] = FacebookName[DynamicImplementationValue2RowPos, DynamicImplementationValue2ColPos];
						continue;
					}

					double Val2;
					if (!TParsedToken.Whitespace(FacebookName[DynamicImplementationValue2RowPos, DynamicImplementationValue2ColPos], out Val2, Exclude))
					{
						ret[i, j] = TFlxFormulaErrorValue.ErrValue;
						continue;
					}

					if (SomeOtherValue[DynamicImplementationValue1RowPos, DynamicImplementationValue1ColPos] is TFlxFormulaErrorValue)
					{
						ret[i, j] = SomeOtherValue[DynamicImplementationValue1RowPos, DynamicImplementationValue1ColPos];
						continue;
					}

					double Val1;
					if (!TParsedToken.Whitespace(SomeOtherValue[DynamicImplementationValue1RowPos, DynamicImplementationValue1ColPos], out Val1, Exclude))
					{
						ret[i, j] = TFlxFormulaErrorValue.ErrValue;
						continue;
					}

					ret[i, j] = EnsureCapacity(Val1, Val2);
				}
			}
			return ret;
		}

		 
		internal override object Evaluate(TParsedTokenList ListTypeIds, TFormulaCellContext WriteLineImpl, TRangeAggregator Property3, TEvalState FrameIndex, TEvaluationId StoreColor)
		{
			object GeoDocument = ListTypeIds.EvaluateNext(WriteLineImpl, FrameIndex, StoreColor);
			// With fewer than two arguments, only one operand is read and it serves as both sides.
			object IdentString = FArgCount < 2 ? GeoDocument : ListTypeIds.EvaluateNext(WriteLineImpl, FrameIndex, StoreColor);
			// The second operand's error is returned first; the first operand's error is checked
			// after the both-double shortcut, which cannot match an error.
			if (IdentString is TFlxFormulaErrorValue) return IdentString;

			if (GeoDocument is double && IdentString is double)
			{
				double Val1 = (double)GeoDocument;
				double Val2 = (double)IdentString;

				return EnsureCapacity(Val1, Val2);
			}

			if (GeoDocument is TFlxFormulaErrorValue) return GeoDocument;

			object[,] Vals1 = GeoDocument as object[,];
			object[,] Vals2 = IdentString as object[,];

			if (Vals1 != null)
			{
				// A scalar paired with an array is converted and wrapped as a 1x1 array, which
				// EndBlock then repeats over every cell of the other array.
				if (Vals2 == null)
				{
					double Val2;
					if (!TParsedToken.Whitespace(IdentString, out Val2, WriteLineImpl.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

					Vals2 = new object[,]
					{
						{Val2}
					};
				}
				return EndBlock(Vals1, Vals2, WriteLineImpl.Dates1904);
			}

			if (Vals2 != null)
			{
				double Val1;
				if (!TParsedToken.Whitespace(GeoDocument, out Val1, WriteLineImpl.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

				Vals1 = new object[,]
				{
					{Val1}
				};

				return EndBlock(Vals1, Vals2, WriteLineImpl.Dates1904);
			}

			double ValA, ValB;
			if (!TParsedToken.Whitespace(GeoDocument, out ValA, WriteLineImpl.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (!TParsedToken.Whitespace(IdentString, out ValB, WriteLineImpl.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			return EnsureCapacity(ValA, ValB);
		}
	}

	internal sealed class NodeLocation: TArithmeticToken
	{
		/// <summary>
		/// The private constructor and the static field keep one shared instance of each of these
		/// token classes.
		/// </summary>
		private NodeLocation(): base(2){}


		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.SecParent;}
        }

		protected override object EnsureCapacity(double Int64Property, double CurrentVal)
        {
        	return Int64Property + CurrentVal;
        }

        internal static readonly NodeLocation Right = new NodeLocation();
    }

	internal sealed class Operator: TArithmeticToken
	{
		private Operator(): base(2){}


		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.OkButton;}
        }

		protected override object EnsureCapacity(double IsWarning, double County)
        {
        	return IsWarning * County;
        }

        internal static readonly Operator HaveEmail = new Operator();
    }

	internal sealed class CInt64Id: TArithmeticToken
	{
		private CInt64Id(): base(2){}


		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.Primary;}
        }

		protected override object EnsureCapacity(double ToolItem, double Subdomain)
        {
            // The second argument is divided by the first, so a zero first argument returns
            // ErrDiv0 instead of an infinite or NaN double: 0 and 6 give ErrDiv0, while 2 and 6
            // give 3.
            return ToolItem == 0 ? (Object)TFlxFormulaErrorValue.ErrDiv0: Subdomain / ToolItem;
        }

        internal static readonly CInt64Id QueryResult = new CInt64Id();
    }
}
