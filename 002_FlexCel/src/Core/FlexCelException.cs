using System;
#if (COMPACTFRAMEWORK)
using FlexCel.CFCompatibility;
#else
using System.Diagnostics;
#endif

namespace FlexCel.Core
{
	internal sealed class HomeInput : EditActions
	{
		internal HomeInput(TParsedTokenKind Following, TFunctionAndCache ErrorPrinter)
			: base(4, Following, ErrorPrinter)
		{
		}
		[DebuggerStepThrough]
		internal static double LogExtension(double DebuggerCore)
		{
			double[] Coefficient1 = new double[] {0.00016011952247675185, 0.0011913514700658638,
			0.010421379756176158, 0.04763678004571372, 0.20744822764843598, 0.4942148268014971, 1.0};
			double[] Coefficient2 = new double[] {-0.000023158187332412014, 0.0005396055804933034,
			-0.004456419138517973, 0.011813978522206043, 0.035823639860549865, -0.23459179571824335,
			0.0714304917030273, 1.0};

			double AbsValue = Math.Abs(DebuggerCore);
			if (AbsValue > 33)
			{
				if (DebuggerCore < 0)
				{
					double TestInt = Math.Floor(AbsValue); //from -x with X not integer, we can use excel formulas, but if X is an integer, we have to differentiate between -0 and 0.
					if (TestInt == AbsValue)
						return double.NaN;

					double D2Test = AbsValue - TestInt;
					if (D2Test > 0.5)
					{
						TestInt++;
						D2Test = AbsValue - TestInt;
					}
					D2Test = AbsValue * Math.Sin(Math.PI * D2Test);

					if (D2Test == 0)
						return double.PositiveInfinity;

					D2Test = Math.Abs(D2Test);
					D2Test = Math.PI / (D2Test * IntComplex(AbsValue));
					return Math.Floor(AbsValue) % 2 == 0 ? -D2Test : D2Test;
				}
				return IntComplex(DebuggerCore);
			}

			double Result = 1;

			while (DebuggerCore >= 3)
			{
				DebuggerCore--;
				Result *= DebuggerCore;
			}

			while (DebuggerCore < 0)
			{
				if (DebuggerCore == 0)
					return double.PositiveInfinity;

				if (DebuggerCore > -0.000000001)
					return Result / ((1 + 0.5772156649015329 * DebuggerCore) * DebuggerCore);

				Result /= DebuggerCore;
				DebuggerCore += 1;
			}

			while (DebuggerCore < 2)
			{
				if (DebuggerCore == 0)
					return double.PositiveInfinity;

				if (DebuggerCore < 0.000000001)
					return Result / ((1 + 0.5772156649015329 * DebuggerCore) * DebuggerCore);

				Result /= DebuggerCore;
				DebuggerCore += 1;
			}

			if (DebuggerCore == 2 || DebuggerCore == 3)
				return Result;

			DebuggerCore -= 2;
			double Num = TestNor(Coefficient1, DebuggerCore);
			AbsValue = TestNor(Coefficient2, DebuggerCore);

			return Result * Num / AbsValue;
		}

		[DebuggerStepThrough]
		private static double IntComplex(double DefaultLayout)
		{
			double[] TestEntities = new double[] {0.0007873113957930937, -0.00022954996161337813,
			-0.0026813261780578124, 0.0034722222160545866, 0.08333333333334822};

			double KeepCrLf = 1 / DefaultLayout;
			KeepCrLf = 1 + KeepCrLf * TestNor(TestEntities, KeepCrLf);

			double Base64 = Math.Exp(DefaultLayout);


			if (DefaultLayout > 143.01608)
			{
				double ParseOr = Math.Pow(DefaultLayout, 0.5 * DefaultLayout - 0.25);
				Base64 = ParseOr * (ParseOr / Base64);
			}
			else
			{
				Base64 = Math.Pow(DefaultLayout, DefaultLayout - 0.5) / Base64;
			}

			Base64 = 2.5066282746310007 * Base64 * KeepCrLf;
			return Base64;
		}

		internal static double Route7(double FeatureArgs, double HasChildNodes)
		{
			if (HasChildNodes <= 0 || FeatureArgs <= 0)
				return 0;

			if (HasChildNodes > 1 && HasChildNodes > FeatureArgs)
				return 1 - TestAndNoArgs(FeatureArgs, HasChildNodes);

			double Params4 = FeatureArgs * Math.Log(HasChildNodes) - HasChildNodes - EnumTypeDefs(FeatureArgs);
			Params4 = Math.Exp(Params4);

			double TypeParameterCount = FeatureArgs;

			double Return = 1;
			double ScriptTagAsHtml = 1;

			double UniqueContraint = RunTestMethod(); //We iterate until the terms are below this precision.

			do
			{
				TypeParameterCount++;
				Return *= HasChildNodes / TypeParameterCount;
				ScriptTagAsHtml += Return;
			}
			while (Return / ScriptTagAsHtml > UniqueContraint);

			return ScriptTagAsHtml * Params4 / FeatureArgs;
		}

		public static double TestAndNoArgs(double SeatName, double CopyMerged)
		{
			if (CopyMerged <= 0 || SeatName <= 0)
				return 1;

			if (CopyMerged < 1 || CopyMerged < SeatName)
				return 1 - Route7(SeatName, CopyMerged);

			double Params4 = SeatName * Math.Log(CopyMerged) - CopyMerged - EnumTypeDefs(SeatName);
			Params4 = Math.Exp(Params4);


			//Continued fraction evaluation.


			double Y = 1 - SeatName;
			double Bz = CopyMerged + Y + 1;

			double J = 0;
			double LastAn = 1;
			double Cn = CopyMerged;
			double MyCn = CopyMerged + 1;
			double Dn = Bz * CopyMerged;
			double DAnterior = MyCn / Dn;

			double UniqueContraint = RunTestMethod();

			double Anterior;
			do
			{
				J++;
				Y++;
				Bz += 2;

				double Yj = Y * J;
				double Aj = MyCn * Bz - LastAn * Yj;
				double NewD = Dn * Bz - Cn * Yj;

				double DNext;
				if (NewD != 0)
				{
					DNext = Aj / NewD;
					Anterior = Math.Abs((DAnterior - DNext) / DNext);

					DAnterior = DNext;
				}
				else
					Anterior = 1;

				LastAn = MyCn;
				MyCn = Aj;
				Cn = Dn;
				Dn = NewD;

				//check for possible overflow
				if (Math.Abs(Aj) > 4503599627370496.0)
				{
					LastAn *= 1 / 4503599627370496.0;
					MyCn *= 1 / 4503599627370496.0;
					Cn *= 1 / 4503599627370496.0;
					Dn *= 1 / 4503599627370496.0;
				}
			} while (Anterior > UniqueContraint);

			return DAnterior * Params4;
		}



		public static double EnumTypeDefs(double GrocerySynonym)
		{
			//Implements the log gamma function.

			double[] Coefficients = {
  			0.0008116141674705085, 
			-0.0005950619042843014,
			0.0007936503404577169,
			-0.002777777777300997,
			0.08333333333333319}; //1/12

			double[] Cs = { -1378.2515256912086,
			-38801.631513463784,
			-331612.9927388712,
			-1162370.974927623,
			-1721737.0082083966,
			-853555.6642457654};


			double[] Dns = { -351.81570143652345,
			-17064.210665188115,
			-220528.59055385445,
			-1139334.4436798252,
			-2532523.0717758294,
			-2018891.4143353277
			};

			if (GrocerySynonym < -34)
			{
				double Config = -GrocerySynonym;
				double TestExt = EnumTypeDefs(Config);

				double EndLine = Math.Floor(Config);
				if (EndLine == Config)
					return double.PositiveInfinity;

				double DesiredNumber = Config - EndLine;
				if (DesiredNumber > 0.5)
				{
					EndLine++;
					DesiredNumber = EndLine - Config;
				}

				DesiredNumber = Config * Math.Sin(Math.PI * DesiredNumber);

				if (DesiredNumber == 0)
					return double.PositiveInfinity;

				DesiredNumber = Math.Log(Math.PI) - Math.Log(DesiredNumber) - TestExt;
				return DesiredNumber;
			}


			if (GrocerySynonym < 13)
			{
				double UntilPos = 1;
				while (GrocerySynonym >= 3)
				{
					GrocerySynonym--;
					UntilPos *= GrocerySynonym;
				}

				while (GrocerySynonym < 2)
				{
					UntilPos /= GrocerySynonym;
					if (double.IsInfinity(UntilPos))
						return UntilPos;
					GrocerySynonym += 1;
				}

				if (UntilPos < 0)
					UntilPos = -UntilPos;

				if (GrocerySynonym == 2)
					return Math.Log(UntilPos);

				GrocerySynonym = GrocerySynonym - 2;
				double TestInt = GrocerySynonym * TestNor(Cs, GrocerySynonym) / ReturnBuffer(Dns, GrocerySynonym);
				return Math.Log(UntilPos) + TestInt;
			}

			double My4TH = (GrocerySynonym - 0.5) * Math.Log(GrocerySynonym) - GrocerySynonym + Math.Log(Math.Sqrt(2 * Math.PI));
			if (GrocerySynonym > 100000000)
				return My4TH;

			double D2Test = 1 / (GrocerySynonym * GrocerySynonym);
			if (GrocerySynonym >= 1000)
				My4TH += ((0.0007936507936507937 * D2Test - 0.002777777777777778) * D2Test + 0.08333333333333333) / GrocerySynonym;
			else
				My4TH += TestNor(Coefficients, D2Test) / GrocerySynonym;

			return My4TH;
		}

		internal override object Evaluate(TParsedTokenList Evaluator, TFormulaCellContext EmitEnabled, TRangeAggregator Artist, TEvalState PackageVersion, TEvaluationId Command)
		{
			bool MyCumulative;
			object MemberCountIgnore = Evaluator.Reshow(EmitEnabled, PackageVersion, Command);
			if (MemberCountIgnore is TFlxFormulaErrorValue)
				return MemberCountIgnore;

			if (!NotFound.TestUpdate(MemberCountIgnore, out MyCumulative))
				return TFlxFormulaErrorValue.ErrValue;

			object LastProblemKey = Evaluator.Reshow(EmitEnabled, PackageVersion, Command);
			if (LastProblemKey is TFlxFormulaErrorValue)
				return LastProblemKey;

			double ClauseNode;
			if (!NotFound.LookupPrefix(LastProblemKey, out ClauseNode, EmitEnabled.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (ClauseNode <= 0)
				return TFlxFormulaErrorValue.ErrNum;

			object Key = Evaluator.Reshow(EmitEnabled, PackageVersion, Command);
			if (Key is TFlxFormulaErrorValue)
				return Key;

			double Base;

			if (!NotFound.LookupPrefix(Key, out Base, EmitEnabled.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (Base <= 0)
				return TFlxFormulaErrorValue.ErrNum;

			object SumIgnore = Evaluator.Reshow(EmitEnabled, PackageVersion, Command);
			if (SumIgnore is TFlxFormulaErrorValue)
				return SumIgnore;

			double BeginOutput;
			if (!NotFound.LookupPrefix(SumIgnore, out BeginOutput, EmitEnabled.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (BeginOutput < 0)
				return TFlxFormulaErrorValue.ErrNum;


			double Num2;
			if (MyCumulative)
			{
				Num2 = Route7(Base, BeginOutput / ClauseNode);

				if (double.IsInfinity(Num2) || double.IsNaN(Num2))
					return TFlxFormulaErrorValue.ErrNum;

				return Num2;
			}

			double Validation = Math.Pow(BeginOutput, Base - 1) * Math.Exp(-BeginOutput / ClauseNode) / Math.Pow(ClauseNode, Base) / LogExtension(Base);

			if (double.IsInfinity(Validation) || double.IsNaN(Validation))
				return TFlxFormulaErrorValue.ErrNum;

			return Validation;
		}
	}

	internal sealed class XshdRegexType : EditActions
	{
		internal XshdRegexType(TParsedTokenKind WasSuccessful, TFunctionAndCache StickyVisible)
			: base(3, WasSuccessful, StickyVisible)
		{
		}

		[DebuggerStepThrough]
		internal static double ThenOutputIs(double LogMessages, double KeyNonceStore, double Geolocation)
		{

			const double TOLERANCE = 1e-14;

			double MY2 = 0;
			double MY3 = 0;

			double MY4 = double.MaxValue;
			double MY5 = 1;

			double UNIQUE_CONSTRAINT = RunTestMethod();

			double Param3 = 1.0 / (9.0 * LogMessages);
			double Extra3 = 1 - Param3 - RoundtripCode(KeyNonceStore) * Math.Sqrt(Param3);
			double DebuginfoLocation = LogMessages * Extra3 * Extra3 * Extra3 * Geolocation;
			double Optional = HomeInput.EnumTypeDefs(LogMessages);

			double D2;

			for (int i = 0; i < 100; i++)
			{
				if (DebuginfoLocation <= MY2 || DebuginfoLocation >= MY4)
				{
					if (MY4 == double.MaxValue)
					{
						double DeltaX = 0.0625;
						double X2 = MY2 + 1;
						D2 = KeyNonceStore - 1;

						while (D2 < KeyNonceStore)
						{
							D2 = HomeInput.Route7(LogMessages, X2 / Geolocation);
							if (D2 < KeyNonceStore)
							{
								MY2 = X2;
								X2 = (1 + DeltaX) * X2;
								DeltaX += DeltaX;
							}
						}
						MY4 = X2;
					}
					DebuginfoLocation = (MY2 + MY4) / 2;
				}


				if (DebuginfoLocation == MY2 || DebuginfoLocation == MY4)
					return DebuginfoLocation;

				Extra3 = HomeInput.Route7(LogMessages, DebuginfoLocation / Geolocation);

				if (Math.Abs((Extra3 - KeyNonceStore) / KeyNonceStore) < TOLERANCE)
					return DebuginfoLocation;

				if (Extra3 < MY3 || Extra3 > MY5)
					return double.NaN; //let the caller handle NaN, or convert to _errNUM

				if (Extra3 < KeyNonceStore)
				{
					MY2 = DebuginfoLocation;
					MY3 = Extra3;
				}
				else
				{
					MY4 = DebuginfoLocation;
					MY5 = Extra3;
				}

				Param3 = (LogMessages - 1) * Math.Log(DebuginfoLocation / Geolocation) - DebuginfoLocation / Geolocation - Optional;
				if (Param3 > -709.78271289338399815)
				{
					Param3 = -Math.Exp(Param3);
					double DeltaX = (Extra3 - KeyNonceStore) / Param3 * Geolocation;

					if (Math.Abs(DeltaX / DebuginfoLocation) < UNIQUE_CONSTRAINT)
						return DebuginfoLocation;
					else
						DebuginfoLocation += DeltaX;
				}
				else
					DebuginfoLocation = (MY2 + MY4) / 2;

			}
			return double.NaN; //let the caller handle NaN, or convert to _errNUM
		}


		internal override object Evaluate(TParsedTokenList EndExpression, TFormulaCellContext BlargPlus3, TRangeAggregator CurrentRuleSet, TEvalState SensorDataType, TEvaluationId ToolToolBar)
		{
			double LastProperty;
			object MasterBlob = EndExpression.Reshow(BlargPlus3, SensorDataType, ToolToolBar);
			if (MasterBlob is TFlxFormulaErrorValue)
				return MasterBlob;

			if (!NotFound.LookupPrefix(MasterBlob, out LastProperty, BlargPlus3.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (LastProperty <= 0)
				return TFlxFormulaErrorValue.ErrNum;

			double DestroyTwo;
			object InputTypeCore = EndExpression.Reshow(BlargPlus3, SensorDataType, ToolToolBar);
			if (InputTypeCore is TFlxFormulaErrorValue)
				return InputTypeCore;

			if (!NotFound.LookupPrefix(InputTypeCore, out DestroyTwo, BlargPlus3.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (DestroyTwo <= 0)
				return TFlxFormulaErrorValue.ErrNum;


			double SensorTypes;
			object Duplicated = EndExpression.Reshow(BlargPlus3, SensorDataType, ToolToolBar);
			if (Duplicated is TFlxFormulaErrorValue)
				return Duplicated;

			if (!NotFound.LookupPrefix(Duplicated, out SensorTypes, BlargPlus3.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (SensorTypes < 0 || SensorTypes > 1)
				return TFlxFormulaErrorValue.ErrNum;


			double Num1 = ThenOutputIs(DestroyTwo, SensorTypes, LastProperty);
			if (double.IsInfinity(Num1) || double.IsNaN(Num1))
				return TFlxFormulaErrorValue.ErrNum;

			return Num1;
		}
	}

	internal sealed class FrameData : TUnaryNumberFunction
	{
		internal FrameData(TParsedTokenKind Config, TFunctionAndCache ServiceBus)
			: base(Config, ServiceBus)
		{
		}

		[DebuggerStepThrough]
		protected override object MinusKey1(double Metadata, bool UtcInstance)
		{
			if (Metadata <= 0)
				return TFlxFormulaErrorValue.ErrNum;

			return HomeInput.EnumTypeDefs(Metadata);
		}
	}

	internal sealed class MyBinaryReader : EditActions
	{
		internal MyBinaryReader(TParsedTokenKind Object2, TFunctionAndCache SomeOtherParam)
			: base(2, Object2, SomeOtherParam)
		{
		}

		internal override object Evaluate(TParsedTokenList NullString, TFormulaCellContext Browser, TRangeAggregator DecimalValue, TEvalState IsReference, TEvaluationId HttpCache)
		{
			long Assert;
			object Actual = NullString.Reshow(Browser, IsReference, HttpCache);
			if (Actual is TFlxFormulaErrorValue)
				return Actual;

			TFlxFormulaErrorValue Err;
			if (!NotFound.GetLastLine(Actual, 1, 10000000000, true, out Assert, out Err))
				return Err;

			double AbsMouse;
			object NoVis = NullString.Reshow(Browser, IsReference, HttpCache);
			if (NoVis is TFlxFormulaErrorValue)
				return NoVis;

			if (!NotFound.LookupPrefix(NoVis, out AbsMouse, Browser.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (AbsMouse < 0)
				return TFlxFormulaErrorValue.ErrNum;

			double Numeric = HomeInput.TestAndNoArgs(Assert / 2d, AbsMouse / 2);

			if (double.IsInfinity(Numeric) || double.IsNaN(Numeric))
				return TFlxFormulaErrorValue.ErrNum;

			return Numeric;
		}
	}

	internal sealed class OopsAdapter : EditActions
	{
		internal OopsAdapter(TParsedTokenKind IsComplete, TFunctionAndCache AddComments)
			: base(2, IsComplete, AddComments)
		{
		}

		internal override object Evaluate(TParsedTokenList MisfireTime, TFormulaCellContext HandlerDef, TRangeAggregator DataSize, TEvalState LoadedScripts, TEvaluationId IsArbiterOnly)
		{
			long Assert;
			object Actual = MisfireTime.Reshow(HandlerDef, LoadedScripts, IsArbiterOnly);
			if (Actual is TFlxFormulaErrorValue)
				return Actual;

			TFlxFormulaErrorValue Err;
			if (!NotFound.GetLastLine(Actual, 1, 10000000000, true, out Assert, out Err))
				return Err;

			double Mouse;
			object Tux = MisfireTime.Reshow(HandlerDef, LoadedScripts, IsArbiterOnly);
			if (Tux is TFlxFormulaErrorValue)
				return Tux;

			if (!NotFound.LookupPrefix(Tux, out Mouse, HandlerDef.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (Mouse <= 0 || Mouse > 1)
				return TFlxFormulaErrorValue.ErrNum;

			double Num = XshdRegexType.ThenOutputIs(Assert / 2d, 1 - Mouse, 2);

			if (double.IsInfinity(Num) || double.IsNaN(Num))
				return TFlxFormulaErrorValue.ErrNum;

			return Num;
		}
	}

	internal sealed class Instance1 : EnumExtensions
	{
		internal Instance1(int Decimal1, TParsedTokenKind ExtraParsers, TFunctionAndCache CartIdPrompt)
			: base(Decimal1, ExtraParsers, CartIdPrompt)
		{
		}

		internal override object Evaluate(TParsedTokenList Border, TFormulaCellContext HasEndTag, TRangeAggregator IListProperty, TEvalState ProductName, TEvaluationId LayoutProperty)
		{
			int Positive = Border.GetCredentials();

			CryptoKeyRow Count = AddLeaseAction(base.OldParameter, Border, HasEndTag, MongoClient.TrueExpr, ProductName, LayoutProperty, false);

			if (Count.RootFrame)
				return Count.OrderId;

			if (Count.WasIdle <= 3)
				return TFlxFormulaErrorValue.ErrDiv0;

			double Total = Count.SendSignal / Count.WasIdle;
			double ListPostponeException = Count.WasIdle;

			Border.WriteLabelList(Positive);

			CryptoKeyRow Count1 = AddLeaseAction(base.OldParameter, Border, HasEndTag, new KeyboardMap(Total, false), ProductName, LayoutProperty, false);

			if (Count1.RootFrame)
				return Count1.OrderId;

			if (Count1.WasIdle <= 1)
				return TFlxFormulaErrorValue.ErrDiv0;

			if (Count1.SendSignal == 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			double MyCumulative = Count1.SendSignal / (Count1.WasIdle - 1);

			Border.WriteLabelList(Positive);
			CryptoKeyRow Count2 = AddLeaseAction(base.OldParameter, Border, HasEndTag, new SizeQualifier(Total, false, 4), ProductName, LayoutProperty, false);

			if (Count2.RootFrame)
				return Count2.OrderId;

			return ListPostponeException * (ListPostponeException + 1) / (ListPostponeException - 1) / (ListPostponeException - 2) / (ListPostponeException - 3) * Count2.SendSignal / (MyCumulative * MyCumulative)
				- 3 * (ListPostponeException - 1) * (ListPostponeException - 1) / (ListPostponeException - 2) / (ListPostponeException - 3);
		}
	}

	internal sealed class SetMethod : EnumExtensions
	{
		internal SetMethod(int InQueryString, TParsedTokenKind PasswordFormat, TFunctionAndCache IsNonUserCode)
			: base(InQueryString, PasswordFormat, IsNonUserCode)
		{
		}

		internal override object Evaluate(TParsedTokenList ToolBar, TFormulaCellContext CatchClauses, TRangeAggregator NumberOne, TEvalState Streams, TEvaluationId TestProperty1)
		{
			int Positive = ToolBar.GetCredentials();

			CryptoKeyRow Count = AddLeaseAction(base.OldParameter, ToolBar, CatchClauses, MongoClient.TrueExpr, Streams, TestProperty1, false);

			if (Count.RootFrame)
				return Count.OrderId;

			if (Count.WasIdle <= 2)
				return TFlxFormulaErrorValue.ErrDiv0;

			double Total = Count.SendSignal / Count.WasIdle;
			double ListPostponeException = Count.WasIdle;

			ToolBar.WriteLabelList(Positive);

			CryptoKeyRow Count1 = AddLeaseAction(base.OldParameter, ToolBar, CatchClauses, new KeyboardMap(Total, false), Streams, TestProperty1, false);

			if (Count1.RootFrame)
				return Count1.OrderId;

			if (Count1.WasIdle <= 1)
				return TFlxFormulaErrorValue.ErrDiv0;

			if (Count1.SendSignal == 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			double Barcode128 = Math.Sqrt(Count1.SendSignal / (Count1.WasIdle - 1));
			ToolBar.WriteLabelList(Positive);
			CryptoKeyRow Count2 = AddLeaseAction(base.OldParameter, ToolBar, CatchClauses, new SizeQualifier(Total, false, 3), Streams, TestProperty1, false);
			if (Count2.RootFrame)
				return Count2.OrderId;

			return ListPostponeException / (ListPostponeException - 1) / (ListPostponeException - 2) * Count2.SendSignal / (Barcode128 * Barcode128 * Barcode128);
		}
	}

	internal sealed class Candidate : EditActions
	{
		internal Candidate(TParsedTokenKind CustomProperty, TFunctionAndCache Contexts)
			: base(3, CustomProperty, Contexts)
		{
		}

		internal override object Evaluate(TParsedTokenList TestContext, TFormulaCellContext KeyValue, TRangeAggregator RChevronToken, TEvalState ResponseType, TEvaluationId IsStaticCall)
		{
			int Annotation;
			object Geometry = TestContext.Reshow(KeyValue, ResponseType, IsStaticCall);
			if (Geometry is TFlxFormulaErrorValue)
				return Geometry;

			TFlxFormulaErrorValue Err;
			if (!NotFound.SetChildByRole(Geometry, out Annotation, out Err))
				return Err;

			if (Annotation < 1)
				return TFlxFormulaErrorValue.ErrNum;

			double Param;
			object Value = TestContext.Reshow(KeyValue, ResponseType, IsStaticCall);
			if (Value is TFlxFormulaErrorValue)
				return Value;

			if (!NotFound.RefreshHandler(Value, out Param, KeyValue.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (Param <= 0)
				return TFlxFormulaErrorValue.ErrNum;


			double Key;
			object TargetNamespace = TestContext.Reshow(KeyValue, ResponseType, IsStaticCall);
			if (TargetNamespace is TFlxFormulaErrorValue)
				return TargetNamespace;

			if (!NotFound.RefreshHandler(TargetNamespace, out Key, KeyValue.TableName))
				return TFlxFormulaErrorValue.ErrValue;

			if (Key <= 0 || Key >= 1)
				return TFlxFormulaErrorValue.ErrNum;

			Key = -RoundtripCode(Key / 2) * Param / Math.Sqrt(Annotation);

			return Key;
		}
	}

	internal sealed class SearchResult : EnumExtensions
	{
		internal SearchResult(int CorValue, TParsedTokenKind RowKey, TFunctionAndCache GivenName)
			: base(CorValue, RowKey, GivenName)
		{
		}

		internal override object Evaluate(TParsedTokenList CurrentHealth, TFormulaCellContext Pencil, TRangeAggregator String3, TEvalState TypeSystem, TEvaluationId ItemType)
		{

			int Positive = CurrentHealth.GetCredentials();

			CryptoKeyRow Count = AddLeaseAction(base.OldParameter, CurrentHealth, Pencil, MongoClient.TrueExpr, TypeSystem, ItemType, false);

			if (Count.RootFrame)
				return Count.OrderId;

			if (Count.WasIdle <= 0)
				return TFlxFormulaErrorValue.ErrNum;

			double Total = Count.SendSignal / Count.WasIdle;
			CurrentHealth.WriteLabelList(Positive);

			CryptoKeyRow Count1 = AddLeaseAction(base.OldParameter, CurrentHealth, Pencil, new QuartzThread(Total, false), TypeSystem, ItemType, false);

			if (Count1.RootFrame)
				return Count1.OrderId;

			if (Count1.WasIdle <= 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			return Count1.SendSignal / Count1.WasIdle;
		}
	}

	internal sealed class ReaderWorkItem : EnumExtensions
	{
		internal ReaderWorkItem(int ContainerType, TParsedTokenKind IsInProgress, TFunctionAndCache Coffeescript)
			: base(ContainerType, IsInProgress, Coffeescript)
		{
		}

		internal override object Evaluate(TParsedTokenList ReportedError, TFormulaCellContext BooleanValue, TRangeAggregator ClientId, TEvalState DbMetadata, TEvaluationId IsGuid)
		{
			int Positive = ReportedError.GetCredentials();
			CryptoKeyRow Count = AddLeaseAction(base.OldParameter, ReportedError, BooleanValue, MongoClient.TrueExpr, DbMetadata, IsGuid, false);

			if (Count.RootFrame)
				return Count.OrderId;

			if (Count.WasIdle <= 0)
				return TFlxFormulaErrorValue.ErrNum;

			double Total = Count.SendSignal / Count.WasIdle;

			ReportedError.WriteLabelList(Positive);
			CryptoKeyRow Count1 = AddLeaseAction(base.OldParameter, ReportedError, BooleanValue, new KeyboardMap(Total, false), DbMetadata, IsGuid, false);
			if (Count1.RootFrame)
				return Count1.OrderId;

			return Count1.SendSignal;
		}
	}

	internal abstract class CultureChange : ParentDto
	{
		protected CultureChange(TParsedTokenKind RunningVersion, TFunctionAndCache FindAppData)
			: base(2, RunningVersion, FindAppData, true)
		{
		}

		protected override double OnDismissed(double DaysExcluded)
		{
			return DaysExcluded;
		}

		protected override double GenerateSecret(double ReadingMode, double WindowCommands)
		{
			return WindowCommands;
		}

		[DebuggerStepThrough]
		internal object SetPinvokeMap(TParsedTokenList ExpectedUser, TFormulaCellContext LayoutName, TEvalState Downloadurl, TEvaluationId IsFire,
			out double AddAnnotations, out double GuidProperty, out double SkipPhrases, out double StartOffset, out double OpenIdChannel, out double ShowSpinner)
		{
			AddAnnotations = 0; GuidProperty = 0; SkipPhrases = 0; StartOffset = 0; OpenIdChannel = 0; ShowSpinner = 0;

			double[,] XData = null;
			double[,] YData = null;
			bool[,] Flagged = null;

			object Err = ConstantAnswer(ExpectedUser, LayoutName, Downloadurl, IsFire, ref Flagged, ref YData, ref XData, true);

			if (Err != null)
				return Err;

			int FirstDimension = YData.GetLength(0);
			int SecondDimension = YData.GetLength(1);

			AddAnnotations = 0;
			for (int k = 0; k < FirstDimension; k++)
				for (int j = 0; j < SecondDimension; j++)
					if (!Flagged[k, j])
					{
						ShowSpinner += XData[k, j];
						OpenIdChannel += YData[k, j];
						AddAnnotations++;
					}

			if (AddAnnotations == 0)
				return TFlxFormulaErrorValue.ErrValue;

			OpenIdChannel /= AddAnnotations;
			ShowSpinner /= AddAnnotations;

			for (int k = 0; k < FirstDimension; k++)
				for (int j = 0; j < SecondDimension; j++)
					if (!Flagged[k, j])
					{
						//This can be factored out to do the sums at the same time, but 
						//I wanted this code to be more easily readable and comparable to the original formulas.
						StartOffset += (XData[k, j] - ShowSpinner) * (YData[k, j] - OpenIdChannel);
						double D2 = YData[k, j] - OpenIdChannel;
						GuidProperty += D2 * D2;
						D2 = XData[k, j] - ShowSpinner;
						SkipPhrases += D2 * D2;
					}

			if (double.IsInfinity(StartOffset))
				return TFlxFormulaErrorValue.ErrDiv0;

			return null;
		}
	}

	internal sealed class ConsoleTable : CultureChange
	{
		internal ConsoleTable(TParsedTokenKind RecurringId, TFunctionAndCache CultureNames)
			: base(RecurringId, CultureNames)
		{

		}

		[DebuggerStepThrough]
		internal override object Evaluate(TParsedTokenList ImageSize, TFormulaCellContext ByStream, TRangeAggregator Closes, TEvalState CurrentPalette, TEvaluationId AccelGroup)
		{
			double Sequence;
			double Cmd;
			double Accel;
			double Mods;
			double Ok;
			double These;

			object Err = SetPinvokeMap(ImageSize, ByStream, CurrentPalette, AccelGroup, out Sequence, out Cmd, out Accel, out Mods, out Ok, out These);
			if (Err != null)
				return Err;

			if (Accel == 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			if (Sequence <= 2)
				return TFlxFormulaErrorValue.ErrDiv0;

			double Result = 1d / (Sequence - 2) * (Cmd - Mods * Mods / Accel);
			if (double.IsInfinity(Result) || double.IsNaN(Result))
				return TFlxFormulaErrorValue.ErrNum;

			if (Result < 0)
				return TFlxFormulaErrorValue.ErrNum;

			return Math.Sqrt(Result);
		}
	}

	internal sealed class Employee : CultureChange
	{
		internal Employee(TParsedTokenKind ComboBox, TFunctionAndCache ByNameLookup)
			: base(ComboBox, ByNameLookup)
		{

		}

		[DebuggerStepThrough]
		internal override object Evaluate(TParsedTokenList SelectAll, TFormulaCellContext NullPointer, TRangeAggregator Overwrite, TEvalState StoreColor, TEvaluationId SourceCount)
		{
			double Sequence;
			double Cmd;
			double Accel;
			double Mods;
			double Ok;
			double These;

			object Err = SetPinvokeMap(SelectAll, NullPointer, StoreColor, SourceCount, out Sequence, out Cmd, out Accel, out Mods, out Ok, out These);
			if (Err != null)
				return Err;

			if (Cmd == 0 || Accel == 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			double Result = Mods / Math.Sqrt(Cmd * Accel);
			if (double.IsInfinity(Result) || double.IsNaN(Result))
				return TFlxFormulaErrorValue.ErrNum;

			return Result;
		}
	}

	internal sealed class CoreTick : CultureChange
	{
		internal CoreTick(TParsedTokenKind Sender, TFunctionAndCache RightMost)
			: base(Sender, RightMost)
		{

		}

		[DebuggerStepThrough]
		internal override object Evaluate(TParsedTokenList CityType, TFormulaCellContext DataForSpan, TRangeAggregator ExtraParam, TEvalState IsDeleted, TEvaluationId BindingContext)
		{
			double Sequence;
			double Cmd;
			double Accel;
			double Mods;
			double Ok;
			double These;

			object Err = SetPinvokeMap(CityType, DataForSpan, IsDeleted, BindingContext, out Sequence, out Cmd, out Accel, out Mods, out Ok, out These);
			if (Err != null)
				return Err;

			if (Accel == 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			double Result = Mods / Accel;
			if (double.IsInfinity(Result) || double.IsNaN(Result))
				return TFlxFormulaErrorValue.ErrNum;

			return Result;
		}
	}

	internal sealed class MainClass : TUnaryNumberFunction
	{
		internal MainClass(TParsedTokenKind Frames, TFunctionAndCache Northing)
			: base(Frames, Northing)
		{
		}

		[DebuggerStepThrough]
		protected override object MinusKey1(double ErrorImagePath, bool BusyToolTip)
		{
			if (ErrorImagePath <= -1 || ErrorImagePath >= 1)
				return TFlxFormulaErrorValue.ErrNum;

			return Math.Log((1 + ErrorImagePath) / (1 - ErrorImagePath)) / 2;
		}
	}

	internal sealed class Association : TUnaryNumberFunction
	{
		internal Association(TParsedTokenKind IsUnicodeClass, TFunctionAndCache MaxRedirects)
			: base(IsUnicodeClass, MaxRedirects)
		{
		}

		[DebuggerStepThrough]
		protected override object MinusKey1(double MsDateLocal, bool TaskContentML)
		{
			double Instance = Math.Exp(2 * MsDateLocal);

			return double.IsPositiveInfinity(Instance) ? 1.0 : (Instance - 1) / (Instance + 1);
		}
	}
}
