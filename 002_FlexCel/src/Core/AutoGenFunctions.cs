/*
 * Implements spreadsheet worksheet functions as formula token classes, each computing one
 * function's result. Classes derived from TUnaryNumberFunction override MinusKey1, which receives
 * one number and returns a number or a TFlxFormulaErrorValue. Those derived from BoolConstant
 * override ParseScript and get one string instead. Three classes derive from TFunctionToken and
 * read several arguments themselves in Evaluate: substring extraction, text replacement and text
 * repetition. Errors are returned as values in place of a result, never thrown by these overrides.
 */
using System;
using System.Text;

namespace FlexCel.Core
{
	#region Func1

	#region Trigonometry

	internal sealed class IfExpr : TUnaryNumberFunction
	{
		internal IfExpr(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		protected override object MinusKey1(double x, bool Flag)
		{
			return Math.Sin(x);
		}
	}

	internal sealed class SeatType : TUnaryNumberFunction
	{
		internal SeatType(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		protected override object MinusKey1(double x, bool Flag)
		{
			return Math.Cos(x);
		}
	}

	internal sealed class Css3Fixture : TUnaryNumberFunction
	{
		internal Css3Fixture(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		protected override object MinusKey1(double x, bool Flag)
		{
			return Math.Tan(x);
		}
	}

	#endregion

	#region Cot, Acot, Asinh

	internal sealed class MimeTypeList : TUnaryNumberFunction
	{
		internal MimeTypeList(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Cotangent as 1/tan(x); a zero tangent gives #DIV/0! and an infinite or NaN tangent gives
		/// #NUM!.
		/// </summary>
		protected override object MinusKey1(double x, bool Flag)
		{
			double R = Math.Tan(x);
			if (R == 0) return TFlxFormulaErrorValue.ErrDiv0;
			if (Double.IsInfinity(R) || Double.IsNaN(R)) return TFlxFormulaErrorValue.ErrNum;
			return 1/R;
		}
	}

	internal sealed class Collection : TUnaryNumberFunction
	{
		internal Collection(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Arccotangent computed as PI/2 - atan(x), so x = 1 gives PI/4 and x = 0 gives PI/2.
		/// </summary>
		protected override object MinusKey1(double x, bool Flag)
		{
			double R = Math.Atan(x);

			if (Double.IsInfinity(R) || Double.IsNaN(R)) return TFlxFormulaErrorValue.ErrNum;

			return Math.PI/2 - R;
		}
	}

	internal sealed class DoExpression : TUnaryNumberFunction
	{
		internal DoExpression(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Inverse hyperbolic sine through ln(x + sqrt(1 + x^2)), so x = 0 gives ln(1) = 0.
		/// </summary>
		protected override object MinusKey1(double x, bool Flag)
		{
			return Math.Log(x + Math.Sqrt(1 + x * x));
		}
	}

	#endregion

	#region Atanh, Coth, Acoth

	internal sealed class EventStatus : TUnaryNumberFunction
	{
		internal EventStatus(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		protected override object MinusKey1(double x, bool Flag)
		{
			// x = 1 would give positive infinity and x > 1 NaN, so |x| >= 1 gives #NUM!.
			if (Math.Abs(x) >= 1) return TFlxFormulaErrorValue.ErrNum;
			return (Math.Log(1 + x) - Math.Log(1 - x)) / 2;
		}
	}

	internal sealed class DateBuilder : TUnaryNumberFunction
	{
		internal DateBuilder(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Hyperbolic cotangent as (e^x + e^-x) / (e^x - e^-x); at x = 0 the denominator is zero
		/// and #DIV/0! is returned.
		/// </summary>
		protected override object MinusKey1(double x, bool Flag)
		{
			double R1 = Math.Exp(x);
			double R2 = Math.Exp(-x);

			double R3 = R1 - R2;
			double R4 = R1 + R2;

			if (R3 == 0) return TFlxFormulaErrorValue.ErrDiv0;

			return R4 / R3;
		}
	}

	internal sealed class Future : TUnaryNumberFunction
	{
		internal Future(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Inverse hyperbolic cotangent, defined only for |x| &gt; 1; for example x = 3 gives
		/// ln(4/2)/2, about 0.3466.
		/// </summary>
		protected override object MinusKey1(double x, bool Flag)
		{
			if (Math.Abs(x) <= 1) return TFlxFormulaErrorValue.ErrNum;

			return Math.Log((1 + x) / (x - 1)) / 2;
		}
	}
	#endregion

	#region Sec, Sech, Csc, Csch

	internal sealed class Magazine : TUnaryNumberFunction
	{
		internal Magazine(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Secant as 1/cos(x), with #DIV/0! when the cosine is exactly zero.
		/// </summary>
		protected override object MinusKey1(double x, bool Flag)
		{
			double R = Math.Cos(x);

			if (R == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 1/R;
		}
	}

	internal sealed class TwilioCallList : TUnaryNumberFunction
	{
		internal TwilioCallList(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Hyperbolic secant as 2 / (e^x + e^-x); x = 0 gives 2/2 = 1.
		/// </summary>
		protected override object MinusKey1(double x, bool Flag)
		{
			double R1 = Math.Exp(x);
			double R2 = Math.Exp(-x);
			double R3 = R1 + R2;

			if (R3 == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 2 / R3;
		}
	}

	internal sealed class PinvokeMap : TUnaryNumberFunction
	{
		internal PinvokeMap(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Cosecant as 1/sin(x); x = 0 gives #DIV/0!.
		/// </summary>
		protected override object MinusKey1(double x, bool Flag)
		{
			double R = Math.Sin(x);

			if (R == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 1/R;
		}
	}

	internal sealed class RoleTransfer : TUnaryNumberFunction
	{
		internal RoleTransfer(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Hyperbolic cosecant as 2 / (e^x - e^-x); x = 0 makes the difference zero and returns
		/// #DIV/0!.
		/// </summary>
		protected override object MinusKey1(double x, bool Flag)
		{
			double R1 = Math.Exp(x);
			double R2 = Math.Exp(-x);
			double R3 = R1 - R2;

			if (R3 == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 2 / R3;
		}
	}
	#endregion

	#endregion

	#region Func3

	#region Mid

	internal sealed class ProxyBehavior : TFunctionToken
	{
		public ProxyBehavior(TParsedTokenKind aData, TFunctionAndCache aOptions): base(3, aData, aOptions)
		{}

		/// <summary>
		/// Reads three arguments in order: two integers, then a text. A non-null result from any
		/// reading step is an early return, so a failing argument stops evaluation before the later
		/// ones are read.
		/// </summary>
		internal override object Evaluate(TParsedTokenList Eval, TFormulaCellContext Ctx, TRangeAggregator Info, TEvalState Stack, TEvaluationId Settings)
		{
			object[,] FromOp = null;
			object[,] CheckValue = null;
			object[,] CharsToSend = null;

			int FromCN = 0;
			object R = TParsedToken.Commands2(Eval, Ctx, Stack, Settings, ref FromCN, out FromOp);
			if (R != null) return R;

			int ToCN = 0;
			R = TParsedToken.Commands2(Eval, Ctx, Stack, Settings, ref ToCN, out CheckValue);
			if (R != null) return R;

			string ToInc = String.Empty;
			R = TParsedToken.EndClearPages(Eval, Ctx, Stack, Settings, ref ToInc, out CharsToSend);
			if (R != null) return R;

			// When any argument came back as an array, the result is an array too. Each cell is
			// computed from the matching elements of the three inputs, and cells whose three
			// values cannot all be read keep what OnDeleteLine placed there.
			if (FromOp != null || CharsToSend != null || CheckValue != null)
			{
				object[,] ValidKey;
				TParsedToken.OnDeleteLine(ref FromOp, ref CharsToSend, ref CheckValue, FromCN, ToInc, ToCN, out ValidKey);
				for (int i = 0; i < ValidKey.GetLength(0); i++)
					for (int j = 0; j < ValidKey.GetLength(1); j++)
						if (TParsedToken.EnumerateKeys(ref ValidKey, ref FromOp, i, j, out FromCN) && TParsedToken.EnumerateKeys(ref ValidKey, ref CheckValue, i, j, out ToCN) && TParsedToken.SerializeValue(ref ValidKey, ref CharsToSend, i, j, out ToInc))
							ValidKey[i, j] = Mid(ToInc, FromCN, ToCN);

				return TParsedToken.SetFullName(ValidKey);
			}

			// The first value read is used as the character count and the second as the start
			// position. The text is read last.
			return Mid(ToInc, FromCN, ToCN);
		}

		/// <summary>
		/// Takes a 1-based start position. For example, with Text "spreadsheet", StartPos 3 and
		/// CharCount 4, Substring(2, 4) returns "read". A start past the end returns an empty
		/// string, and a count running past the end is clipped to the remaining characters.
		/// </summary>
		private static object Mid(string Text, int CharCount, int StartPos)
		{
			if (StartPos < 1 || CharCount < 0) return TFlxFormulaErrorValue.ErrValue;
			if (StartPos - 1 >= Text.Length || StartPos - 1 < 0) return String.Empty;
			if (StartPos - 1 + CharCount > Text.Length) CharCount = Text.Length - (StartPos - 1);
			return Text.Substring(StartPos - 1, CharCount);
		}
	}
	#endregion
	#endregion

	#region Text

	#region Len

	internal sealed class BehaviorNode : BoolConstant
	{
		internal BehaviorNode(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Returns the character count as a double, so a surrogate pair counts as two.
		/// </summary>
		protected override object ParseScript(string s, bool Flag)
		{
			return (double)s.Length;
		}
	}
	#endregion

	#region Upper

	internal sealed class TFConsts : BoolConstant
	{
		internal TFConsts(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		protected override object ParseScript(string s, bool Flag)
		{
			// String.ToUpper() without arguments follows the current culture's casing rules.
			return s.ToUpper();
		}
	}
	#endregion

	#region Capitalize
	internal sealed class Keyword: BoolConstant
	{
		internal Keyword (TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Uppercases each character not preceded by a letter and lowercases the rest. For example,
		/// "hello-wORLD 2nd" becomes "Hello-World 2Nd", because a digit does not count as a letter.
		/// </summary>
		protected override object ParseScript(string s, bool Flag)
		{

			char[] Characters = s.ToCharArray();

			for (int i = 0; i < Characters.Length; i++)
			{
				if (i > 0 && Char.IsLetter(Characters[i - 1]))
					Characters[i] = Char.ToLower(Characters[i]);
				else
					Characters[i] = Char.ToUpper(Characters[i]);
			}

			return new string(Characters);
		}
	}
	#endregion
	#region Trim_All

	internal sealed class UintParser: BoolConstant
	{
		internal UintParser (TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Drops leading spaces and collapses each run of spaces to one, then removes a single
		/// trailing space. For example, "  a  b  " becomes "a b". Only the ' ' character is treated
		/// this way; tabs and other whitespace are kept.
		/// </summary>
		protected override object ParseScript(string s, bool Flag)
		{
			System.Text.StringBuilder R = new System.Text.StringBuilder(s.Length);
			bool FirstChar = true;
			for (int i = 0; i < s.Length; i++)
				if (s[i] != ' ' ||  !IsSkippableSpace(s, i, FirstChar))
				{
					FirstChar = false;
					R.FillProperties(s[i]);
				}

			if (R.Length > 0 && R[R.Length - 1] == ' ') R.Remove(R.Length - 1, 1);

			return R.ToString();
		}

		/// <summary>
		/// Checks the previous character of the input text, not of the output, so within a run only
		/// the first space is kept.
		/// </summary>
		private bool IsSkippableSpace(string Text, int Pos, bool FirstChar)
		{
			if (FirstChar) return true;
			return Text[Pos - 1] == ' ';
		}
	}
	#endregion

	#region Code

	internal sealed class JsonTextWriter : BoolConstant
	{
		internal JsonTextWriter(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		protected override object ParseScript(string s, bool Flag)
		{
			if (s == null || s.Length <= 0) return TFlxFormulaErrorValue.ErrValue;
			// Returns the first byte of the text's encoding under EncodingHelper.GetEncoding(0),
			// not the UTF-16 char value.
			return EncodingHelper.GetEncoding(0).GetBytes(s)[0];
		}
	}
	#endregion

	#region UniCode
	internal sealed class ScriptConsole: BoolConstant
	{
		internal ScriptConsole(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		protected override object ParseScript(string s, bool Flag)
		{
			if (s == null || s.Length <= 0) return TFlxFormulaErrorValue.ErrValue;
			// ConvertToUtf32 reads a surrogate pair at position 0 as one code point, so text
			// starting with an astral character yields a value above 0xFFFF.
			return Char.ConvertToUtf32(s, 0);
		}
	}
	#endregion

	#region Char
	internal sealed class OrderByClause : TUnaryNumberFunction
	{
		internal OrderByClause(TParsedTokenKind aData, TFunctionAndCache aOptions): base(aData, aOptions)	{}

		/// <summary>
		/// Converts a code point to a one-character string. The checks run in this order:
		/// non-positive or beyond 0x10FFFF gives #VALUE!; surrogates, private-use and
		/// non-characters give #N/A. A fractional x is truncated by the casts, so 65.7 gives "A".
		/// </summary>
		protected override object MinusKey1(double x, bool Flag)
		{
			if (x <= 0 || x > 0x10FFFF) return TFlxFormulaErrorValue.ErrValue;
			if (x >= 0xD800 && x <= 0xDFFF) return TFlxFormulaErrorValue.ErrNA;
			if (IsPrivateUse(x)) return TFlxFormulaErrorValue.ErrNA;
			if (IsNonCharacter((long)x)) return TFlxFormulaErrorValue.ErrNA;
			return Char.ConvertFromUtf32((int)x);
		}

		private bool IsNonCharacter(long CodePoint)
		{
			if (CodePoint >= 0xfdd0 && CodePoint <= 0xfdef) return true;
			// Masking the low 16 bits catches the last two code points of every plane; for
			// example, 0x1FFFE gives 0xFFFE here.
			if ((CodePoint & 0xFFFF) == 0xFFFE || (CodePoint & 0xFFFF) == 0xFFFF) return true;
			return false;
		}

		private bool IsPrivateUse(double CodePoint)
		{
			if (CodePoint >= 0xe000 && CodePoint <= 0xf8ff) return true;
			if (CodePoint >= 0xf0000 && CodePoint <= 0xffffd) return true;
			if (CodePoint >= 0x100000 && CodePoint <= 0x10fffd) return true;
				
			return false;

		}
	}
	#endregion

	#region Replace
	internal sealed class RestRequest : TFunctionToken
	{
		internal RestRequest(TParsedTokenKind aData, TFunctionAndCache aOptions): base(4, aData, aOptions)
		{}

		internal override object Evaluate(TParsedTokenList Eval, TFormulaCellContext Ctx, TRangeAggregator Info, TEvalState Stack, TEvaluationId Settings)
		{
			// Default values for the four arguments. SetPinvokeMap casts positions 0 and 3 to
			// string and positions 1 and 2 to int, so these defaults and the kinds in the array
			// below must keep that layout.
			Object[] Props = new object[4] {String.Empty, 0, 0, String.Empty};
			return DeployElevated(Eval, Ctx, Stack, Settings, FArgCount, ref Props, new GetFreshStats[] {GetFreshStats.HttpPortJson, GetFreshStats.Connections, GetFreshStats.Connections, GetFreshStats.HttpPortJson}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext Ctx, object[] Args)
		{
			string KeepUtf16, ToReplace;
			int StartNum, ReplaceNum;
			KeepUtf16 = (string)Args[0];
			StartNum = (int)Args[1];
			ReplaceNum = (int)Args[2];
			ToReplace = (string)Args[3];

			if (StartNum <= 0 || ReplaceNum < 0)
				return TFlxFormulaErrorValue.ErrValue;

			// StartNum is 1-based. For example, "abcdef" with StartNum 2, ReplaceNum 3 and "XY"
			// gives StartStr "a" and EndStr "ef", so the result is "aXYef". A start beyond the
			// text keeps the whole text and appends the replacement.
			string StartStr = StartNum - 1 < KeepUtf16.Length ? KeepUtf16.Substring(0, StartNum - 1) : KeepUtf16;
			string EndStr = StartNum - 1 + ReplaceNum < KeepUtf16.Length ? KeepUtf16.Substring(StartNum - 1 + ReplaceNum) : String.Empty;

			return StartStr + ToReplace + EndStr;
		}
	}
	#endregion

	#region rePEAT Text
	internal sealed class TagsSample : TFunctionToken
	{
		internal TagsSample(TParsedTokenKind aData, TFunctionAndCache aOptions): base(2, aData, aOptions)
		{}

		internal override object Evaluate(TParsedTokenList Eval, TFormulaCellContext Ctx, TRangeAggregator Info, TEvalState Stack, TEvaluationId Settings)
		{
			// The repeat count is read first and the text second, and each read can end evaluation
			// with its error.
			object R = Eval.EvaluateNext(Ctx, Stack, Settings);
			if (R is TFlxFormulaErrorValue) return R;

			int TimesNum;
			TFlxFormulaErrorValue Err;
			if (!TParsedToken.ApplyInputType(R, out TimesNum, out Err))
				return Err;
			if (TimesNum < 0)
				return TFlxFormulaErrorValue.ErrValue;

			object Text = Eval.EvaluateNext(Ctx, Stack, Settings);
			if (Text is TFlxFormulaErrorValue) return Text;

			string TextStr = ReactiveList.ValueToText(Text);
			// The long cast keeps the product from overflowing int before it is compared with the
			// 32767-character limit; for example, "ab" repeated 3 times gives 6 and "ababab".
			if ((long)TextStr.Length * TimesNum > 32767)
				return TFlxFormulaErrorValue.ErrValue;

			StringBuilder sb = new StringBuilder(TextStr.Length * TimesNum + 1);
			for (int i = 0; i < TimesNum; i++)
				sb.FillProperties(TextStr);

			return sb.ToString();
		}
	}
	#endregion

	#endregion
}
