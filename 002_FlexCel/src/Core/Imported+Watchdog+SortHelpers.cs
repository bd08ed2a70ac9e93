namespace FlexCel.Core
{
	using System;
	using System.IO;
	using System.Text;
	using System.Drawing;
	using System.Globalization;
#if (WPF || CORE_AVALONIA)
	using PresentationCore = System.Windows;
#else
	using PresentationCore = System.Drawing;
#endif

#region Toxicokinetics

	internal sealed class GetEventPrompt: TFunctionToken
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal GetEventPrompt(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(1, aHelper, aWrapper)	{}

		internal override object Evaluate(TParsedTokenList aStack, TFormulaCellContext aContext, TRangeAggregator aCell, TEvalState aState, TEvaluationId aMode)
		{
			TCellRef refTopLeft;
			TCellRef refBotRight;
			object[,] Values;

			TFlxFormulaErrorValue iErrValue = TParsedToken.Error1599(aStack, aContext, aState, aMode, out refTopLeft, out refBotRight, out Values, true);
			if (iErrValue != NoError)
				return iErrValue;

			if (refTopLeft != null && refBotRight != null)
			{
				if (refTopLeft.Defaulto != refBotRight.Defaulto || refTopLeft.FireMethod != refBotRight.FireMethod)
					return TFlxFormulaErrorValue.ErrRef;

				return Math.Abs(refBotRight.GetterRole - refTopLeft.GetterRole) + 1;
			}

			if (Values != null)
				return Values.GetLength(0);

			return TFlxFormulaErrorValue.ErrRef;
		}
	}


	internal sealed class AssocFn: TFunctionToken
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal AssocFn(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(1, aHelper, aWrapper)	{}


		internal override object Evaluate(TParsedTokenList aStack, TFormulaCellContext aContext, TRangeAggregator aCell, TEvalState aState, TEvaluationId aMode)
		{
			TCellRef refTopLeft;
			TCellRef refBotRight;
			object[,] Values;
			
			TFlxFormulaErrorValue iErrValue = TParsedToken.Error1599(aStack, aContext, aState, aMode, out refTopLeft, out refBotRight, out Values, true);
			if (iErrValue != NoError)
				return iErrValue;
			
			if (refTopLeft != null && refBotRight != null)
			{
				if (refTopLeft.Defaulto != refBotRight.Defaulto || refTopLeft.FireMethod != refBotRight.FireMethod)
					return TFlxFormulaErrorValue.ErrRef;

				return Math.Abs(refBotRight.Scrollable - refTopLeft.Scrollable) + 1;
			}

			if (Values != null)
				return Values.GetLength(1);
			
			return TFlxFormulaErrorValue.ErrRef;
		}
	}
 

	internal sealed class HttpBeginSend: TFunctionToken
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal HttpBeginSend(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(1, aHelper, aWrapper)	{}


		internal override object Evaluate(TParsedTokenList aStack, TFormulaCellContext aContext, TRangeAggregator aCell, TEvalState aState, TEvaluationId aMode)
		{
			TCellRef refTopLeft;
			TCellRef refBotRight;
			object[,] Values;
			
			TFlxFormulaErrorValue iErrValue = TParsedToken.SetFontFamily(aStack, aContext, aState, aMode, out refTopLeft, out refBotRight, out Values, TFlxFormulaErrorValue.ErrValue, true);
			if (iErrValue != NoError)
				return iErrValue;
			
			if (refTopLeft != null && refBotRight != null)
			{
				if (refTopLeft.Defaulto != refBotRight.Defaulto || refTopLeft.FireMethod != refBotRight.FireMethod)
					return TFlxFormulaErrorValue.ErrRef;

				if (!aContext.T1CommitPos)
					return TFlxFormulaErrorValue.ErrValue;

				object[,] ret = new object[refBotRight.Scrollable - refTopLeft.Scrollable + 1, refBotRight.GetterRole - refTopLeft.GetterRole + 1];
				for (int c = refTopLeft.GetterRole; c <= refBotRight.GetterRole; c++)
				{
					for (int r = refTopLeft.Scrollable; r <= refBotRight.Scrollable; r++)
					{
						ret[r- refTopLeft.Scrollable,c- refTopLeft.GetterRole] = refTopLeft.Defaulto.Adjust(refTopLeft.FireMethod, c, r, -1, aState, aMode);
						if (aState.StateDef)
							return TFlxFormulaErrorValue.ErrNA;
					}
				}

				return TParsedToken.SetFullName(ret);
			}

			if (Values != null)
			{
				object[,] aRet = new object[Values.GetLength(1), Values.GetLength(0)];
				for (int r = 0; r < Values.GetLength(0); r++)
				{
					for (int c = 0; c < Values.GetLength(1); c++)
					{
						aRet[c,r] = Values[r,c];
					}
				}
				
				return TParsedToken.SetFullName(aRet);
			}
			
			return TFlxFormulaErrorValue.ErrRef;
		}
	}
 

	internal sealed class BsonInt32: ArrayComparer
	{

		internal BsonInt32(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(2, aHelper, aWrapper)	{}


		protected override object BinaryFold(double[] aArgs, bool aFlag)
		{
			if (aArgs[0] == 0)
				return TFlxFormulaErrorValue.ErrDiv0;
			double Res = aArgs[1] % aArgs[0];
			if (Res != 0 && (Res < 0) != (aArgs[0] < 0))
				Res += aArgs[0];
			return Res;
		}
	}
 

	internal abstract class FooBase: ArrayComparer
	{

		internal FooBase(int aArgCount, TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aArgCount, aHelper, aWrapper)	{}


		protected override void OnInlineBranch(ref double[] aArgs)
		{
			if (aArgs == null)
				return;

			if (aArgs.Length > 1)
				aArgs[aArgs.Length - 2] = 1;
		}
	}
 

	internal sealed class MainResponses: FooBase
	{

		internal MainResponses(int aArgCount, TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aArgCount, aHelper, aWrapper)	{}


		protected override object BinaryFold(double[] aArgs, bool aFlag)
		{
			double Num;

			double Den = 1;
			bool isNeg = false;
			if (aArgs.Length > 2)
			{
				Num = aArgs[2];
				Den = aArgs[1];
				isNeg = aArgs[0] != 0;
			}
			else if (aArgs.Length > 1)
			{
				Num = aArgs[1];
				Den = aArgs[0];
			}
			else 
			{
				Num = aArgs[0];
			}

			if (Den == 0)
				return 0;

			if (Num == 0)
				return 0;

			return MINMAXINFO.GetTokenString(Den, Num, isNeg);
		} 
 
	}
 

	internal sealed class OrderUpdated: ArrayComparer
	{

		internal OrderUpdated(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(2, aHelper, aWrapper)	{}


		protected override object BinaryFold(double[] aArgs, bool aFlag)
		{
			double Significance = aArgs[0];
			double Value = aArgs[1];
			if (Value > 0 && Significance < 0)
				return TFlxFormulaErrorValue.ErrNum;

			if (Significance == 0)
				return 0;

			return AddToSet(Significance, Value, Significance <= 0);
		}

		public static double AddToSet(double aSignificance, double aValue, bool aForceFloor)
		{
			bool RoundDown = aForceFloor || aValue > 0;
			double SignificanceAbs = Math.Abs(aSignificance);

			if (aValue > -1e20 && aValue < 1e20 && (aValue > 1e-20 || aValue < -1e-20))
			{
				decimal DecValue = Convert.ToDecimal(aValue);
				decimal DecSignificance = Convert.ToDecimal(SignificanceAbs);
				return Convert.ToDouble((RoundDown ? Math.Floor(Math.Abs(DecValue) / DecSignificance) :
					Math.Ceiling(Math.Abs(DecValue) / DecSignificance)) * DecSignificance * Math.Sign(DecValue));
			}

			return (RoundDown ? Math.Floor(Math.Abs(aValue) / SignificanceAbs) :
				Math.Ceiling(Math.Abs(aValue) / SignificanceAbs)) * SignificanceAbs * Math.Sign(aValue);
		}

	}
  
 

	internal sealed class AwaitStatement: FooBase
	{

		internal AwaitStatement(int aArgCount, TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aArgCount, aHelper, aWrapper)	{}


		protected override object BinaryFold(double[] aArgs, bool aFlag)
		{
			double Num;
			double Den = 1;
			if (aArgs.Length > 1)
			{
				Num = aArgs[1];
				Den = aArgs[0];
			}
			else 
			{
				Num = aArgs[0];
			}

			if (Den == 0)
				return 0;

			if (Num == 0)
				return 0;

			return OrderUpdated.AddToSet(Den, Num, false);
		} 
  
	}
   

	internal sealed class HttpMultipart: FooBase
	{

		internal HttpMultipart(int aArgCount, TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aArgCount, aHelper, aWrapper)	{}


		protected override object BinaryFold(double[] aArgs, bool aFlag)
		{
			double Num;
			double Den = 1;
			bool isNeg = false;
			if (aArgs.Length > 2)
			{
				Num = aArgs[2];
				Den = aArgs[1];
				isNeg = aArgs[0] != 0;
			}
			else if (aArgs.Length > 1)
			{
				Num = aArgs[1];
				Den = aArgs[0];
			}
			else 
			{
				Num = aArgs[0];
			}

			if (Den == 0)
				return 0;

			if (Num == 0)
				return 0;

			return OrderUpdated.AddToSet(Den, Num, isNeg);
		} 
  
	}
  
 

	internal abstract class IntParser: ArrayComparer
	{
		internal IntParser(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(2, aHelper, aWrapper)	{}

		protected abstract double DecompileAsync(double aValue);


		protected override object BinaryFold(double[] aArgs, bool aFlag)
		{
			int aPlace;
			TFlxFormulaErrorValue iErrValue;
			if (!TParsedToken.SpecTestSub(aArgs[0], out aPlace, out iErrValue))
				return iErrValue;

			double Res = aArgs[1];
			double InitRes = Res;
			double ResLast = 1;

			if (aPlace >= 0)
			{
				double rnd = DecompileAsync(InitRes);
				for (int i = 0; i < aPlace; i++)
				{
					if (rnd == InitRes)
						return Res;
					InitRes *= 10;
					ResLast /= 10;
					rnd = DecompileAsync(InitRes);
				}

				return rnd * ResLast;
			}
			else
			{
				for (int i = 0; i > aPlace; i--)
				{
					InitRes /= 10;
					ResLast *= 10;
				}

				return DecompileAsync(InitRes) * ResLast;
			}
		}
	}
 

	internal sealed class IteratorStorey: IntParser
	{

		internal IteratorStorey(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}


		protected override double DecompileAsync(double aValue)
		{
			if (aValue > -1e20 && aValue < 1e20 && (aValue > 1e-20 || aValue < -1e-20))
			{
				decimal Num = Convert.ToDecimal(aValue);
				if (Num > 0)
					return Math.Ceiling(Convert.ToDouble(Num));
				else
					return Math.Floor(Convert.ToDouble(Num));
			}
			else
			{
				if (aValue > 0)
					return Math.Ceiling(Convert.ToDouble(aValue));
				else
					return Math.Floor(Convert.ToDouble(aValue));
			}
		}
	}
 

	internal sealed class AttrRegRel: IntParser
	{

		internal AttrRegRel(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}


		protected override double DecompileAsync(double aValue)
		{
			if (aValue > -1e20 && aValue < 1e20 && (aValue > 1e-20 || aValue < -1e-20))
			{
				decimal Num = Convert.ToDecimal(aValue);
				if (Num < 0)
					return Math.Ceiling(Convert.ToDouble(Num));
				else
					return Math.Floor(Convert.ToDouble(Num));
			}
			else
			{
				if (aValue < 0)
					return Math.Ceiling(aValue);
				else
					return Math.Floor(aValue);
			}
		}
	}

	internal sealed class GuyWithService: TEvalState
	{ 
		internal GuyWithService(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}

		protected override bool SendPackage(double aValue)
		{
			return Convert.ToDecimal(aValue) % 2m != decimal.Zero;
		}

	}

	internal sealed class TenantType: TEvalState
	{ 
		internal TenantType(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}

		protected override bool SendPackage(double aValue)
		{
			return Convert.ToDecimal(aValue) % 2m == decimal.Zero;
		}

	}

	internal sealed class TwoExtension: TUnaryNumberFunction
	{

		internal TwoExtension(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}

		protected override object MinusKey1(double aValue, bool aFlag)
		{
			return Math.Exp(aValue);
		}
	}

	internal sealed class InternalType : TUnaryNumberFunction
	{

		internal InternalType(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}

		protected override object MinusKey1(double aValue, bool aFlag)
		{
			return Math.Floor(aValue);
		}
	}

	internal sealed class UpdateSettings : TUnaryNumberFunction
	{

		internal UpdateSettings(TParsedTokenKind aHelper, TFunctionAndCache aWrapper) : base(aHelper, aWrapper)	{}

		protected override object MinusKey1(double aValue, bool aFlag)
		{
			if (aValue <= 0)
				return TFlxFormulaErrorValue.ErrNum;

			return Math.Log(aValue);
		}
	}
 
	internal class HttpMessage: TFunctionToken
	{

		internal HttpMessage(int aArgCount, TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aArgCount, aHelper, aWrapper)	{}


		internal override object Evaluate(TParsedTokenList aStack, TFormulaCellContext aContext, TRangeAggregator aCell, TEvalState aState, TEvaluationId aMode)
		{
			double Arg1 = 10;

			if (FArgCount > 1)   //Having a separate thing for this may look akward in Excel, but it is much faster when evaluating the function.
			{
				object ArgObj1 = aStack.EvaluateNext(aContext, aState, aMode);
				if (ArgObj1 is TFlxFormulaErrorValue)
					return ArgObj1;

				if (!TParsedToken.Whitespace(ArgObj1, out Arg1, aContext.Dates1904)) 
					return TFlxFormulaErrorValue.ErrValue;
			}

			object ArgObj = aStack.EvaluateNext(aContext, aState, aMode);
			if (ArgObj is TFlxFormulaErrorValue)
				return ArgObj;

			double Arg;
			if (!TParsedToken.Whitespace(ArgObj, out Arg, aContext.Dates1904)) 
				return TFlxFormulaErrorValue.ErrValue;

			if (Arg <= 0 || Arg1 <= 0)
				return TFlxFormulaErrorValue.ErrNum;
			if (Arg1 == 1)
				return TFlxFormulaErrorValue.ErrDiv0;

			return Math.Log(Arg) / Math.Log(Arg1);
		}
	}

	internal sealed class ReaderBase : TUnaryNumberFunction
	{
		internal ReaderBase(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}

		protected override object MinusKey1(double aValue, bool aFlag)
		{
			if (aValue <= 0)
				return TFlxFormulaErrorValue.ErrNum;

			return Math.Log10(aValue);
		}
	}

	internal sealed class BaseCalendar: ArrayComparer
	{

		internal BaseCalendar(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(2, aHelper, aWrapper)	{}


		protected override object BinaryFold(double[] aArgs, bool aFlag)
		{
			/*Power operator*/
			return Math.Pow(aArgs[1], aArgs[0]);
		}
	}

	internal sealed class MessageChunk : TFunctionToken
	{

		internal MessageChunk(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(0, aHelper, aWrapper)	{}


		internal override object Evaluate(TParsedTokenList aStack, TFormulaCellContext aContext, TRangeAggregator aCell, TEvalState aState, TEvaluationId aMode)
		{
			return Math.PI;
		}

	}

	internal sealed class UriElement : TFunctionToken
	{
		#region Fields (1) 

		internal readonly  Random RandomGen = new  Random();

		#endregion Fields 

		#region Constructors (1) 

		internal UriElement(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(0, aHelper, aWrapper)	{}

		#endregion Constructors 

		#region Methods (1) 
		
		internal override object Evaluate(TParsedTokenList aStack, TFormulaCellContext aContext, TRangeAggregator aCell, TEvalState aState, TEvaluationId aMode)
		{
			return RandomGen.NextDouble();
		}

		#endregion Methods 
	}

	internal sealed class PersonRaw: TUnaryNumberFunction
	{

		internal PersonRaw(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}


		protected override object MinusKey1(double aValue, bool aFlag)
		{
			return (double)Math.Sign(aValue);
		}
	} 
 

	internal sealed class DetailDto: TUnaryNumberFunction
	{

		internal DetailDto(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}


		protected override object MinusKey1(double aValue, bool aFlag)
		{
			if (aValue < 0)
				return TFlxFormulaErrorValue.ErrNum;

			return Math.Sqrt(aValue);
		}
	}

	internal sealed class HashSetList: TFunctionToken
	{
		internal HashSetList(int aArgCount, TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aArgCount, aHelper, aWrapper)	{}


		internal override object Evaluate(TParsedTokenList aStack, TFormulaCellContext aContext, TRangeAggregator aCell, TEvalState aState, TEvaluationId aMode)
		{
			double Arg1 = 0;

			if (FArgCount > 1)   //Having a separate thing for this may look akward in Excel, but it is much faster when evaluating the function.
			{
				object ArgObj1 = aStack.EvaluateNext(aContext, aState, aMode);
				if (ArgObj1 is TFlxFormulaErrorValue)
					return ArgObj1;

				if (!TParsedToken.Whitespace(ArgObj1, out Arg1, aContext.Dates1904)) 
					return TFlxFormulaErrorValue.ErrValue;
			}

			object ArgObj = aStack.EvaluateNext(aContext, aState, aMode);
			if (ArgObj is TFlxFormulaErrorValue)
				return ArgObj;

			double Arg;
			if (!TParsedToken.Whitespace(ArgObj, out Arg, aContext.Dates1904)) 
				return TFlxFormulaErrorValue.ErrValue;

			decimal divisor = TParsedToken.FindOperator(Arg1);
			if (divisor == 0)
				return Math.Floor(Math.Abs(Arg)) * Math.Sign(Arg);
			else
				return (double) (Math.Floor((decimal)Math.Abs(Arg) * divisor) / divisor) * Math.Sign(Arg);
		}
	}

	internal abstract class ChainImported : ArrayComparer
	{
		protected ChainImported(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(2, aHelper, aWrapper)	{}


		protected abstract object WhatNext(long aNumber, long aChosen);


		protected override object BinaryFold(double[] aArgs, bool aFlag)
		{
			int Number;
			TFlxFormulaErrorValue iErrValue;
			if (!TParsedToken.SpecTestSub(aArgs[0], out Number, out iErrValue))
				return iErrValue;

			int Size;
			if (!TParsedToken.SpecTestSub(aArgs[1], out Size, out iErrValue))
				return iErrValue;

			if (Number < 0 || Size < 0)
				return TFlxFormulaErrorValue.ErrNum;

			return WhatNext(Size, Number);
		}
	}
 

	internal sealed class Endpoint: ChainImported
	{

		internal Endpoint(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}


		protected override object WhatNext(long aNumber, long aChosen)
		{
			if (aNumber < aChosen)
				return TFlxFormulaErrorValue.ErrNum;

			return EvenHourDate(aNumber, aChosen);
		}
    
    internal static double EvenHourDate(long aNumber, long aChosen)
    {
      if (aNumber == aChosen || aChosen == 0)
        return 1;

      long Num;
      long Den;
      if (aChosen < aNumber - aChosen)
      {
        Num = aNumber - aChosen;
        Den = aChosen;
      }
      else
      {
        Num = aChosen;
        Den = aNumber - aChosen;
      }

      double Res = Num + 1;

      for (long i = 2; i <= Den; i++)
      {
        Res *= Num + i;
        Res /= i;
        if (double.IsNaN(Res) || double.IsInfinity(Res))
          return Res;
      }

      return Res;
    }

	}

	internal sealed class CV_prmode: ChainImported
	{

		internal CV_prmode(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}


		protected override object WhatNext(long aNumber, long aChosen)
		{
			if (aNumber < aChosen)
				return TFlxFormulaErrorValue.ErrNum;

			return Endpoint.EvenHourDate(aNumber, aChosen) * ManualEncoding.PEDump((int)aChosen);
		}
	}

	/* Calculates
  
  n+k-1!/k!(n-1)!

  */


	internal sealed class FixtureData: ChainImported
	{

		internal FixtureData(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}


		protected override object WhatNext(long aNumber, long aChosen)
		{
			if (aNumber == 0 && aChosen > 0)
				return TFlxFormulaErrorValue.ErrNum;

			return Endpoint.EvenHourDate(aNumber + aChosen - 1, aNumber - 1);
		}
	}

	internal sealed class ActionCall: ChainImported
	{

		internal ActionCall(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}


		protected override object WhatNext(long aNumber, long aChosen)
		{
			/*Power operator*/
			return Math.Pow(aNumber, aChosen);
		}
	}

	internal sealed class CopyDataStruct : TUnaryNumberFunction
	{
		#region Constructors (1) 

		internal CopyDataStruct(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}

		#endregion Constructors 

		#region Methods (3) 

		protected override object MinusKey1(double aValue, bool aFlag)
		{
			return Int128Mul(aValue);
		}

		#endregion Methods (3)

		#region NestedTypes (1)

		#region Atkins

		static void GetReference(string aDigits, StringBuilder aResult)
		{
			if (aDigits == "0")
			{
				aResult.Append(ZeroWord);
				return;
			}
			for (int i = 0; i < aDigits.Length; i++)
			{
				int digit = aDigits[i] - '0';
				if (digit != 0)
				{
					if (i == aDigits.Length - 1 && digit == 1 && aDigits.Length > 1)
						aResult.Append(OneSuffixWord);
					else if (i == aDigits.Length - 2 && digit <= 2)
					{
						if (digit == 2)
							aResult.Append(TwentyWord);
					}
					else
						aResult.Append(DigitWords[digit]);
					aResult.Append(PositionWords[aDigits.Length - i - 1]);
				}
			}
		}
		private static void PopMode(string aDigits, StringBuilder aResult)
		{
			if (aDigits.Length == 0)
				return;

			int complete = (aDigits.Length - 1) % 6 + 1;
			int start = 0;

			for (;;)
			{
				GetReference(aDigits.Substring(start, complete), aResult);
				start += complete;
				if (start >= aDigits.Length)
					break;
				complete = 6;
				aResult.Append(PositionWords[6]);
			}
		}

		static readonly string[] DigitWords = { "", "หนึ่ง", "สอง", "สาม", "สี่", "ห้า", "หก", "เจ็ด", "แปด", "เก้า" };
		static readonly string[] PositionWords = { "", "สิบ", "ร้อย", "พัน", "หมื่น", "แสน", "ล้าน" };
		const string BahtWord = "บาท";
		const string SatangWord = "สตางค์";
		const string MinusWord = "ลบ";
		const string ExactWord = "ถ้วน";
		const string ZeroWord = "ศูนย์";
		const string OneSuffixWord = "เอ็ด";
		const string TwentyWord = "ยี่";
		public static object Int128Mul(double aValue)
		{
			var result = new StringBuilder();
			if (aValue < 0)
				result.Append(MinusWord);
			string a = Math.Abs(aValue).ToString("0.00", CultureInfo.InvariantCulture);
			int i = a.IndexOf('.');
			string baht = a.Substring(0, i);
			foreach (char c in baht)
				if (!char.IsDigit(c))
					return TFlxFormulaErrorValue.ErrNum;
			string satang = a.Substring(i + 1);
			foreach (char c in satang)
				if (!char.IsDigit(c))
					return TFlxFormulaErrorValue.ErrNum;
			if (baht != "0" || satang == "00")
			{
				PopMode(baht, result);
				if (result.Length > 0)
					result.Append(BahtWord);
			}
			if (satang == "00")
				result.Append(ExactWord);
			else
			{
				if (satang.StartsWith("0"))
					satang = satang.Substring(1);
				PopMode(satang, result);
				result.Append(SatangWord);
			}
			return result.ToString();
		}
		#endregion Atkins

		#endregion NestedTypes (1)
	}

	internal sealed class UrlFixture: WCount
	{
		internal UrlFixture(TParsedTokenKind aHelper, TFunctionAndCache aWrapper): base(aHelper, aWrapper)	{}

		protected override object ParseScript(string aText, bool aFlag)
		{
			//Can't ToLower / ToUpper as we don't have a convert function to be sure it will work with special Turkish chars.
			if (string.IsNullOrEmpty(aText))
				return 0;

			string aValue = aText.Trim();
			if (string.IsNullOrEmpty(aValue))
				return 0;

			bool isNeg = false; int start = 0;
			if (aValue.StartsWith("-"))
			{
				isNeg = true;
				start++;
				if (aValue.Length < 2)
					return TFlxFormulaErrorValue.ErrNum;
			}

			double res = 0;
			double prev = -1;
			
			for (int i = start; i < aValue.Length; i++)
			{
				double c;
				switch(aValue[i])
				{
					case 'I':
					case 'i':
						c = 1;
						break;
					case 'V':
					case 'v':
						c = 5;
						break;
					case 'X':
					case 'x':
						c = 10;
						break;
					case 'L':
					case 'l':
						c = 50;
						break;
					case 'C':
					case 'c':
						c = 100;
						break;
					case 'D':
					case 'd':
						c = 500;
						break;
					case 'M':
					case 'm':
						c = 1000;
						break;
					default:
						return TFlxFormulaErrorValue.ErrValue;
				}

				if (prev != -1)
				{
					if (prev < c)
						res -= prev;
					else
						res += prev;
				}
				prev = c;
			}
			if (prev != -1)
				res += prev;

			return isNeg? -res: res;
		}


	}
	#endregion Toxicokinetics

}
//end of File
