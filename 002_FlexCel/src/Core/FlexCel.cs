/*
 * Defines spreadsheet formula functions as small evaluator classes. The three TUnaryNumberFunction
 * subclasses override MinusKey1 to turn one double into a result. The two PropertyNode subclasses
 * get counts and sums from the inherited AsSource and compute regression-style values from them.
 * Bad input is reported by returning TFlxFormulaErrorValue codes rather than by throwing.
 */
using FlexCel.Core;
using System;
namespace FlexCel.Core
{
	internal sealed class DestType : TUnaryNumberFunction
	{
		internal DestType(TParsedTokenKind A_0, TFunctionAndCache A_1)
			: base(A_0, A_1)
		{
		}

		/// <summary>
		/// Passes the number straight to Article.OnDragOver, and the flag A_1 is not used.
		/// </summary>
		protected override object MinusKey1(double A_0, bool A_1)
		{
			return Article.OnDragOver(A_0);
		}
	}
	internal sealed class StringBuffer : TUnaryNumberFunction
	{
		internal StringBuffer(TParsedTokenKind A_0, TFunctionAndCache A_1)
			: base(A_0, A_1)
		{
		}

		/// <summary>
		/// Only values strictly between 0 and 1 reach Article.WriteReadWrite. For example, 0, 1 and
		/// 1.5 all give #NUM, while 0.5 is passed on. A_1 is not used.
		/// </summary>
		protected override object MinusKey1(double A_0, bool A_1)
		{
			double num = A_0;
			if (num <= 0.0 || num >= 1.0)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
			return Article.WriteReadWrite(num);
		}
	}
	internal sealed class InvalidLogger : PropertyNode
	{
		internal InvalidLogger(TParsedTokenKind A_0, TFunctionAndCache A_1)
			: base(A_0, A_1)
		{
		}

		/// <summary>
		/// A non-null result from AsSource, such as an error, is returned unchanged. The method
		/// then needs Sxx to be non-zero and Number to be above 2, or it returns #DIV/0!; for
		/// example, Number = 2 gives #DIV/0!.
		/// </summary>
		internal override object Evaluate(TParsedTokenList A_0, TFormulaCellContext A_1, TRangeAggregator A_2, TEvalState A_3, TEvaluationId A_4)
		{
			double Number;
			double Syy;
			double Sxx;
			double Sxy;
			double B;
			double A;
			object obj = AsSource(A_0, A_1, A_3, A_4, out Number, out Syy, out Sxx, out Sxy, out B, out A);
			if (obj != null)
			{
				return obj;
			}
			if (Sxx == 0.0)
			{
				return TFlxFormulaErrorValue.ErrDiv0;
			}
			if (Number <= 2.0)
			{
				return TFlxFormulaErrorValue.ErrDiv0;
			}
			// Standard error is sqrt((Syy - Sxy*Sxy/Sxx) / (n - 2)). If the quotient overflows to
			// infinity or NaN, it is returned as #NUM below.
			double num = 1.0 / (Number - 2.0) * (Syy - Sxy * Sxy / Sxx);
			if (double.IsInfinity(num) || double.IsNaN(num))
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
			// A negative quotient gives #NUM, so Math.Sqrt never receives a negative value.
			if (num < 0.0)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
			return Math.Sqrt(num);
		}
	}
	internal sealed class CalendarSkill : PropertyNode
	{
		internal CalendarSkill(TParsedTokenKind A_0, TFunctionAndCache A_1)
			: base(A_0, A_1)
		{
		}

		/// <summary>
		/// Uses the same AsSource values and returns B - A*(Sxy/Sxx). For example, Sxy=6, Sxx=3,
		/// B=10 and A=2 give 10 - 2*2 = 6. When Sxx is 0 it returns #DIV/0!.
		/// </summary>
		internal override object Evaluate(TParsedTokenList A_0, TFormulaCellContext A_1, TRangeAggregator A_2, TEvalState A_3, TEvaluationId A_4)
		{
			double Number;
			double Syy;
			double Sxx;
			double Sxy;
			double B;
			double A;
			object obj = AsSource(A_0, A_1, A_3, A_4, out Number, out Syy, out Sxx, out Sxy, out B, out A);
			if (obj != null)
			{
				return obj;
			}
			if (Sxx == 0.0)
			{
				return TFlxFormulaErrorValue.ErrDiv0;
			}
			double num = Sxy / Sxx;
			if (double.IsInfinity(num) || double.IsNaN(num))
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
			return B - A * num;
		}
	}
	internal sealed class MimeTypes : TUnaryNumberFunction
	{
		internal MimeTypes(TParsedTokenKind A_0, TFunctionAndCache A_1)
			: base(A_0, A_1)
		{
		}

		protected override object MinusKey1(double A_0, bool A_1)
		{
			// Math.Tanh stays finite for large A_0, tending to 1 or -1. For A_0 = 0 it gives 0.
			return Math.Tanh(A_0);
		}
	}
}
