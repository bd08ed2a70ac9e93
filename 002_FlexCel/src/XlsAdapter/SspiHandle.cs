using System;
using System.Text;
using FlexCel.Core;
using FlexCel.Xls;
#if FRAMEWORK40
using System.Linq;
#endif

namespace FlexCel.XlsAdapter
{
	internal static class SspiHandle
	{
	#region Fml --> String
		internal static string CtorBlank(NulloBehavior IsBase, int IsPInvokeImpl, int IsInValidState, AFnImpl IsTrue, UrlRegistry ChildObject)
		{
			SparkleInvite SI = null;
			if (IsTrue != null)
				SI = IsTrue.IsInternal;
			
			return MatchTags(IsBase, IsPInvokeImpl, IsInValidState, IsTrue, SI, -1, false, ChildObject);
		}

		internal static string MatchTags(NulloBehavior IsThreadSafe, int NickNames, int IsNonVariant, AFnImpl TypeToValidate, SparkleInvite Decimal1, int ByExpressions, bool BodyExpression, UrlRegistry DBProvider)
		{
			return LogFormat(IsThreadSafe, NickNames, IsNonVariant, TypeToValidate, Decimal1, ByExpressions, BodyExpression, false, DBProvider);
		}

		internal static string LogFormat(NulloBehavior Amount, int BookPrice, int Object1, AFnImpl NumberToLimit, SparkleInvite ExpiresColumn, int IsNull, bool TextMarkers, bool RBraceToken, UrlRegistry MessagesSent)
		{
			string Result = TokenString(TFormulaToken.fmStartFormula);
			SquaresBrush TFB = new SquaresBrush();

			bool jsMethod = false;
			if (NumberToLimit != null && !TextMarkers)
				jsMethod = MessagesSent.SkipDbVerify;

			Amount.ToSlaveOk();
			while(!Amount.GetAssociation())
			{
				MetaDataImport TF = Amount.FirstCall();
				WriterNode TT = TF.TextLines;
					
				TestValues(TF, jsMethod, BookPrice, Object1, TT, Amount, NumberToLimit, ExpiresColumn, TFB, ref Result, IsNull, TextMarkers, MessagesSent);
			}

			if (TextMarkers || RBraceToken) Result = string.Empty;
			if (TFB.IpAddress == 0) return string.Empty;
			else return Result + TFB.Test3436();
		}

		private static string TokenString(TFormulaToken TextLength)
		{
			return TFormulaMessages.TokenString(TextLength);
		}

		private static void TestValues(MetaDataImport Palette, bool MatchCaseText, int QueueLimit, int ContextInfo, WriterNode IsHoisted, NulloBehavior SelectionBrush, AFnImpl WhitelistHosts, 
			SparkleInvite DebugModule, SquaresBrush PostField, ref string HasBody, int ArrayItemCount, bool Verifier, UrlRegistry ResponseType)
		{
			switch(IsHoisted)
			{
				case WriterNode.CommitSettings:
					TestLength8(Palette, QueueLimit, ContextInfo, WhitelistHosts, DebugModule, PostField, ArrayItemCount, Verifier, ResponseType);
					HasBody = string.Empty;
					break;
				case WriterNode.OutputEncoding:
					NewAlpha(MatchCaseText, Palette, WhitelistHosts, PostField);
					HasBody = string.Empty;
					break;
				case WriterNode.Initialized:
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmPlus) + RS);
					break;
				}
				case WriterNode.DynamicResult:
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmMinus) + RS);
					break;
				}
				case WriterNode.HexFloatUpper:
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmMul) + RS);
					break;
				}
				case WriterNode.Orders:
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmDiv) + RS);
					break;
				}
				case WriterNode.Descendants:
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmPower) + RS);
					break;
				}
				case WriterNode.WButton: 
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmAnd) + RS);
					break;
				}
				case WriterNode.Parameters: 
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmLT) + RS);
					break;
				}
				case WriterNode.LineNode: 
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmLE) + RS);
					break;
				}
				case WriterNode.Castclass: 
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmEQ) + RS);
					break;
				}
				case WriterNode.Manual: 
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmGE) + RS);
					break;
				}
				case WriterNode.Minutes: 
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmGT) + RS);
					break;
				}
				case WriterNode.TailableCursor: 
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmNE) + RS);
					break;
				}
				case WriterNode.ExitProcess: 
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmIntersect) + RS);
					break;
				}
				case WriterNode.Installers: 
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmUnion) + RS);
					break;
				}
				case WriterNode.Field100: 
				{
					string RS = PostField.Test3436();
					string RC = PostField.Test3436();
					PostField.IntOptional(RC + PostField.ReflectionEx + TokenString(TFormulaToken.fmRangeSep) + RS);
					break;
				}
				case WriterNode.Annotations:
				{
					string RS = PostField.Test3436();
					PostField.IntOptional(PostField.ReflectionEx + TokenString(TFormulaToken.fmPlus) + RS);
					break;
				}
				case WriterNode.Calls:
				{
					string RS = PostField.Test3436();
					PostField.IntOptional(PostField.ReflectionEx + TokenString(TFormulaToken.fmMinus) + RS);
					break;
				}
				case WriterNode.InOptions:
				{
					string RS = PostField.Test3436();
					PostField.IntOptional(RS + PostField.ReflectionEx + TokenString(TFormulaToken.fmPercent));
					break;
				}
				case WriterNode.YammerUserCode:
				{
					string RS = PostField.Test3436();
					PostField.IntOptional(PostField.Disposable + TokenString(TFormulaToken.fmOpenParen) + RS + PostField.Indentation + TokenString(TFormulaToken.fmCloseParen));
					break;
				}
				case WriterNode.GetAllUrl:
					PostField.IntOptional(PostField.ReflectionEx);
					break;
				case WriterNode.Sources:
				{
					PostField.IntOptional(PostField.ReflectionEx + TokenString(TFormulaToken.fmStr) + Close1(((BulkInserter)Palette).GetCharAt(), ArrayItemCount) + TokenString(TFormulaToken.fmStr));
					break;
				}
				case WriterNode.KeyName:
					GetGraphAsync(Palette, PostField);
					break;
				case WriterNode.Warmth:
				{
					PostField.IntOptional(PostField.ReflectionEx + WrongUsingTest(((SsaVariable)Palette).Substitute7()));
					break;
				}
				case WriterNode.PlWithMeta:
				{
					PostField.IntOptional(PostField.ReflectionEx + IsComImport(((UIRequest)Palette).GatherMethods()));
					break;
				}
				case WriterNode.Alignment4:
				{
					PostField.IntOptional(PostField.ReflectionEx + TFormulaMessages.FloatToString(((RunnerForm)Palette).FromTo()));
					break;
				}
				case WriterNode.Notebooks:
				{
					PostField.IntOptional(PostField.ReflectionEx + TFormulaMessages.FloatToString(((ImportsClause)Palette).MultipleDots()));
					break;
				}
				case WriterNode.Property1:
				{
					PostField.IntOptional(PostField.ReflectionEx + Publish(((Required)Palette).Warning, ArrayItemCount));
					break;
				}
				case WriterNode.Func:
				case WriterNode.OptionsRequest:
				{
					StringBuilder SB = new StringBuilder();

					Changing H = Palette as Changing;
					string FirstParam;
					int N;
					bool IncludesUnknown;
					string Name = PostField.ReflectionEx + ReadCache(H, out N, Verifier, out IncludesUnknown);	

					if (N > 0)
						SB.Append(PostField.Test3436());
					for (int i = 2; i <= N; i++)
					{
						FirstParam = PostField.Test3436();
						SB.Insert(0, FirstParam + TokenString(TFormulaToken.fmFunctionSep));
					}
					if (IncludesUnknown)
						Name += ThreadNameTest(DebugModule, PostField.Test3436());
					
					
					PostField.IntOptional(Name + TokenString(TFormulaToken.fmOpenParen) + PostField.Disposable + SB.ToString() + PostField.Indentation + TokenString(TFormulaToken.fmCloseParen));
					break;
				}
				case WriterNode.NotInheritable:
				{
					PostField.IntOptional(PostField.ReflectionEx + GetBytes(((DoNext)Palette).JumpList, -1, DebugModule, Verifier));
					break;
				}
				case WriterNode.IsHole:
				case WriterNode.SumName: 
				{
					PostField.IntOptional(PostField.ReflectionEx + EofReached(MatchCaseText, (IsValidValues)Palette, QueueLimit, ContextInfo));
					break;
				}
				case WriterNode.GuardFail:
				case WriterNode.SWithMeta: 
				{
					PostField.IntOptional(PostField.ReflectionEx + AssertInstance(MatchCaseText, (TileEffect)Palette, QueueLimit, ContextInfo));
					break;
				}
				case WriterNode.VimDataImpl:
				{
					PostField.IntOptional(PostField.ReflectionEx + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
					break;
				}
				case WriterNode.RequestCodec:
				{
					PostField.IntOptional(PostField.ReflectionEx + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
					break;
				}
				case WriterNode.MetaData:
				{
					PostField.IntOptional(PostField.ReflectionEx + InitResolver((Logging)Palette, DebugModule, Verifier));
					break;
				}
				case WriterNode.Location:
				{
					PostField.IntOptional(PostField.ReflectionEx + AddLocal(MatchCaseText, (MemberName)Palette, QueueLimit, ContextInfo, DebugModule, false, Verifier));
					break;
				}
				case WriterNode.Members:
				{
					PostField.IntOptional(PostField.ReflectionEx + SomeCoolValue(MatchCaseText, (TheGetMethod)Palette, QueueLimit, ContextInfo, DebugModule, false, Verifier));
					break;
				}
				case WriterNode.Uncountables:
				{
					PostField.IntOptional(PostField.ReflectionEx + AddLocal(MatchCaseText, (MemberName)Palette, -1,-1, DebugModule, true, Verifier));
					break;
				}
				case WriterNode.LoadedState:
				{
					PostField.IntOptional(PostField.ReflectionEx + SomeCoolValue(MatchCaseText, (TheGetMethod)Palette, QueueLimit, ContextInfo, DebugModule, true, Verifier));
					break;
				}
				case WriterNode.DefaultVerSize:
				case WriterNode.CreateIndexes:
				case WriterNode.TheService:
				case WriterNode.PrefixElement:
				case WriterNode.CntThreads:
				case WriterNode.Device:
				case WriterNode.DwSubBuild:
				case WriterNode.ThisCall:
					break;
				
				default:
					PartitionKind.ForMember(XlsErr.ErrBadToken, Palette);
					break;
			}
		}

		private static string ThreadNameTest(SparkleInvite Synthesized, string ChildPopup)
		{
			if (Synthesized == null) return ChildPopup;
			ClientBase CB = Synthesized.AccessToken.CheckNotNull(ChildPopup);
			if (CB != null) return CB.Truncator.Name;
			else return ChildPopup;
		}

		private static void NewAlpha(bool GlobalLock, MetaDataImport UpdateDelay, AFnImpl Assistant, SquaresBrush AsBsonValue)
		{
			if (Assistant == null || UpdateDelay is AspHelper)
			{
				AsBsonValue.IntOptional(" <Table> "); //Not Localizable
				return;
			}

			AsBsonValue.IntOptional(TokenString(TFormulaToken.fmOpenArray) + TokenString(TFormulaToken.fmStartFormula) + TokenString(TFormulaToken.fmTableText) + TokenString(TFormulaToken.fmOpenParen) +
				GetDockBar(GlobalLock, Assistant.PopPosition(((FooResolver)UpdateDelay).OneLineBlock, ((FooResolver)UpdateDelay).SubSteps)) + TokenString(TFormulaToken.fmCloseParen) + TokenString(TFormulaToken.fmCloseArray));
			
		}

		private static void TestLength8(MetaDataImport TimeMillis, int NumberUpdated, int BackContent, AFnImpl NoSpellCheck, SparkleInvite HasClrType, SquaresBrush TypeKeyword,
			int OrderDetails, bool BTreeLocations, UrlRegistry CorModule2)
		{
			if (NoSpellCheck == null)
			{
				TypeKeyword.IntOptional(" <Ref> "); //Not Localizable
				return;
			}
			string TableStart = "";
			string TableEnd = "";
			if (!BTreeLocations)
			{
				TableStart = TokenString(TFormulaToken.fmOpenArray);
				TableEnd = TokenString(TFormulaToken.fmCloseArray);
			}
			TypeKeyword.IntOptional(TableStart + MatchTags(NoSpellCheck.TryGetOneEntry(((RegExNode)TimeMillis).Constructors, ((RegExNode)TimeMillis).ContextEntries),
				NumberUpdated, BackContent, NoSpellCheck, HasClrType, OrderDetails, BTreeLocations, CorModule2) + TableEnd);
		}

		private static string Close1(string UserFlags, int Counter5)
		{
			string Result = UserFlags.Replace("\"", "\"\"");		 //Not Localizable
			if (Counter5 > 0 && UserFlags.Length > Counter5)
			{
				FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, Result, string.Empty);
			}
			return Result; 
		}

		private static string WrongUsingTest(TFlxFormulaErrorValue InputType)
		{
			return TFormulaMessages.ErrString(InputType);
		}

		private static string IsComImport(bool MessageVersion)
		{
			return MessageVersion ? TokenString(TFormulaToken.fmTrue) : TokenString(TFormulaToken.fmFalse);
		}

		private static string EndPeekMessage(object ZoomIn, int CountChanging)
		{
			if (ZoomIn is double) return TFormulaMessages.FloatToString((double)ZoomIn);
			else if (ZoomIn is string)
			{
				string Result = TokenString(TFormulaToken.fmStr) + Close1(ResponseStatus.IsAjaxRequest(ZoomIn), CountChanging) + TokenString(TFormulaToken.fmStr);
				return Result;
			}
			else if (ZoomIn is bool) return IsComImport((bool)ZoomIn);
			else if (ZoomIn is TFlxFormulaErrorValue) return WrongUsingTest((TFlxFormulaErrorValue)ZoomIn);

			PartitionKind.ForMember(XlsErr.ErrBadToken, ResponseStatus.IsAjaxRequest(ZoomIn));
			return string.Empty;
		}

		private static string Publish(object[,] StateStack, int IsVerbatim)
		{
			StringBuilder SB = new StringBuilder(TokenString(TFormulaToken.fmOpenArray));
			string cSep = TokenString(TFormulaToken.fmArrayColSep);
			string rSep = TokenString(TFormulaToken.fmArrayRowSep);
			string sep = string.Empty;

			for (int i = 0; i < StateStack.GetLength(0); i++)
			{
				for (int j = 0; j < StateStack.GetLength(1); j++)
				{
					SB.Append(sep + EndPeekMessage(StateStack[i,j], IsVerbatim));
					if (j == 0) sep = cSep;
				}
				sep = rSep;
			}
			SB.Append(TokenString(TFormulaToken.fmCloseArray));
			return SB.ToString();
		}


		private static string TryDestruct(bool PropertyName, int Suffix, int CommitId, int SearchMode, int ValueInt, bool AffectedEntity, bool Picture)
		{
			if (Suffix < 1 || CommitId < 1 || Suffix > FlxConsts.Max_Rows + 1 || CommitId > FlxConsts.Max_Columns + 1)
				return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

			if (PropertyName) return OneTime(Suffix, CommitId, SearchMode, ValueInt, AffectedEntity, Picture);
			string Result = "";
			if (Picture) Result = TokenString(TFormulaToken.fmAbsoluteRef);
			Result = Result + TCellAddress.EncodeColumn(CommitId);
			if (AffectedEntity) Result = Result + TokenString(TFormulaToken.fmAbsoluteRef);
			return Result + Suffix.ToString(System.Globalization.CultureInfo.CurrentCulture);
		}

		internal static string OneTime(int IsClass, int AppliesTo, int HasGetHashCode, int MidName, bool PackingJsFile, bool IsImport)
		{
			return TCellAddress.NormalizeLine(IsClass, AppliesTo, HasGetHashCode, MidName, PackingJsFile, IsImport);
		}

		private static string EofReached(bool AppInfo, IsValidValues Channels, int IsEmbeded, int IsBoundary)
		{
			return TryDestruct(AppInfo, Channels.AddAfterStart(IsEmbeded) + 1, Channels.FromCategory(IsBoundary) + 1, IsEmbeded, IsBoundary, Channels.Opacity, Channels.Amazon);
		}

		private static string GetFolderValue(bool CtorParams, int DisabledMode, int HasElements, int BaseDate, bool ProgressColour, bool DisposeCalled)
		{
			if (CtorParams) return TestValue(TFormulaToken.fmR1C1_R, DisabledMode, HasElements, BaseDate, ProgressColour, DisposeCalled);
			string Result = "";
			if (ProgressColour) Result = TokenString(TFormulaToken.fmAbsoluteRef);
			Result = Result + DisabledMode.ToString(System.Globalization.CultureInfo.CurrentCulture) + TokenString(TFormulaToken.fmRangeSep);
			if (DisposeCalled) Result = Result + TokenString(TFormulaToken.fmAbsoluteRef);
			return Result + HasElements.ToString(System.Globalization.CultureInfo.CurrentCulture);
		}

		private static string TestValue(TFormulaToken IsProcessed, int StickyVisible, int Streamable, int Priority, bool BsonArray, bool CustomErrors)
		{
			string Result = TokenString(IsProcessed);
			Result = Result + AsNotFound(StickyVisible, Priority, BsonArray);
			if (CustomErrors == BsonArray && Streamable == StickyVisible) return Result;
			else
			{
				Result = Result + TokenString(TFormulaToken.fmRangeSep);
				Result = Result + TokenString(IsProcessed);
				Result = Result + AsNotFound(Streamable, Priority, CustomErrors);
			}
			return Result;
		}

		private static string AsNotFound(int IsDistinct, int SiteBase, bool PaddingRight)
		{
			return TCellAddress.MakeArc(IsDistinct, SiteBase, PaddingRight);
		}

		private static string IsValueClass(bool Advanced, int County, int PropertyChain, int YieldToken, bool NoElement, bool IsBsonArray)
		{
			if (Advanced) return TestValue(TFormulaToken.fmR1C1_C, County, PropertyChain, YieldToken, NoElement, IsBsonArray);
			string Result = "";
			if (NoElement) Result = TokenString(TFormulaToken.fmAbsoluteRef);
			Result = Result + TCellAddress.EncodeColumn(County) + TokenString(TFormulaToken.fmRangeSep);
			if (IsBsonArray) Result = Result + TokenString(TFormulaToken.fmAbsoluteRef);
			return Result + TCellAddress.EncodeColumn(PropertyChain);
		}

		private static string AssertInstance(bool IsBsonDocument, TileEffect KeyToken, int CommitStamp, int ButtonToolTip)
		{
			int R1 = KeyToken.GetActions(CommitStamp) + 1;
			int R2 = KeyToken.ReplaceWhere(CommitStamp) + 1;
			int C1 = KeyToken.GetTop(ButtonToolTip) + 1;
			int C2 = KeyToken.GenericMethod(ButtonToolTip) + 1;

			if (C1 == 1 && C2 == FlxConsts.Max_Columns + 1)
				return GetFolderValue(IsBsonDocument, R1, R2, CommitStamp, KeyToken.RecoverField, KeyToken.CmdLineList);


			if (R1 == 1 && R2 == FlxConsts.Max_Rows + 1)
				return IsValueClass(IsBsonDocument, C1, C2, ButtonToolTip, KeyToken.VanityUriSsl, KeyToken.MyBase);


			return TryDestruct(IsBsonDocument, R1, C1, CommitStamp, ButtonToolTip, KeyToken.RecoverField, KeyToken.VanityUriSsl) + TokenString(TFormulaToken.fmRangeSep) + 
				TryDestruct(IsBsonDocument, R2, C2, CommitStamp, ButtonToolTip, KeyToken.CmdLineList, KeyToken.MyBase);
		}

		private static string GetBytes(int BindingParser, int ExampleText, SparkleInvite ContextFactory, bool FormKey)
		{
			if (ContextFactory == null) return " <Name> "; //Not Localizable
			return ContextFactory.ObjectType.AddConverter(ExampleText, BindingParser - 1, ContextFactory, FormKey);
		}

		private static string InitResolver(Logging CausedBy, SparkleInvite Virtual, bool PreviousChar)
		{
			if (Virtual == null) return " <Name> "; //Not Localizable

			int ChildType = CausedBy.Hash1;
			string Op = Virtual.ObjectType.NextStage(ChildType, CausedBy.JumpList - 1, Virtual);
			int DirtyData = Virtual.ObjectType.LoadVimRc1(ChildType);
			string Prefix = Virtual.ObjectType.EvenSecondDate(DirtyData, Op, Virtual, PreviousChar);

			return Prefix + GetBytes(CausedBy.JumpList, ChildType, Virtual, PreviousChar);
		}

		private static bool ExpandCapacity(SparkleInvite ListName, int Configurates)
		{
			int DLL_FileIndex;
			int DLL_FileOffset;
			bool IsDName;
			string FunctionName;

			ListName.ObjectType.QueryFormatter(Configurates, out DLL_FileIndex, out DLL_FileOffset, out IsDName, out FunctionName);
			return DLL_FileIndex == 0xffff && DLL_FileOffset == 0xffff;
		}


		private static string AddLocal(bool AtLineStart, MemberName TargetKeyword, int Conversion, int CamelCase, SparkleInvite OuterSelector, bool Customers, bool LastTag)
		{
			if (OuterSelector == null) return " <Ref> ";  //Not Localizable
			
			int ChildType = TargetKeyword.ColorBurn;
			if (ChildType == 0xffff) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
			if (LastTag && Customers && ExpandCapacity(OuterSelector, ChildType))
				return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

			int C1 = Customers ? -1 : TargetKeyword.AddAfterStart(Conversion) + 1;
			int C2 = Customers ? -1 : TargetKeyword.FromCategory(CamelCase) + 1;

			return ReadAux(ChildType, OuterSelector, LastTag) + TryDestruct(AtLineStart, C1, C2, Conversion, CamelCase, TargetKeyword.Opacity, TargetKeyword.Amazon);
		}		
		
		private static string SomeCoolValue(bool HasProperties, TheGetMethod IsInitOnly, int VimTextBuffer, int SomeDate, SparkleInvite IdCodeKey, bool FormsService, bool Slider)
		{
			if (IdCodeKey == null) return " <Ref> "; //Not Localizable
			
			int ChildType = IsInitOnly.VsixNamespace;
			if (ChildType == 0xffff) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
				
			int R1 = FormsService ? -1 : IsInitOnly.GetActions(VimTextBuffer) + 1;
			int R2 = FormsService ? -1 : IsInitOnly.ReplaceWhere(VimTextBuffer) + 1;
			int C1 = FormsService ? -1 : IsInitOnly.GetTop(SomeDate) + 1;
			int C2 = FormsService ? -1 : IsInitOnly.GenericMethod(SomeDate) + 1;

			if (C1 == 1 && C2 == FlxConsts.Max_Columns + 1)
				return ReadAux(ChildType, IdCodeKey, Slider) + GetFolderValue(HasProperties, R1, R2, VimTextBuffer, IsInitOnly.RecoverField, IsInitOnly.CmdLineList);

			if (R1 == 1 && R2 == FlxConsts.Max_Rows + 1)
				return ReadAux(ChildType, IdCodeKey, Slider) + IsValueClass(HasProperties, C1, C2, SomeDate, IsInitOnly.VanityUriSsl, IsInitOnly.MyBase);

			string C3 = FormsService ? string.Empty : TokenString(TFormulaToken.fmRangeSep) + TryDestruct(HasProperties, R2, C2, VimTextBuffer, SomeDate, IsInitOnly.CmdLineList, IsInitOnly.MyBase);
			
			return ReadAux(ChildType, IdCodeKey, Slider) + TryDestruct(HasProperties, R1, C1, VimTextBuffer, SomeDate, IsInitOnly.RecoverField, IsInitOnly.VanityUriSsl) + C3;
		}

		private static string ReadAux(int BufferSize, SparkleInvite FileFound, bool UnderlyingName)
		{
			if (BufferSize == 0xffff) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
			return FileFound.ObjectType.ConvertItems(BufferSize, FileFound, UnderlyingName);
		}

		private static string ReadCache(Changing StateMachine, out int IsUserDefined, bool Artists, out bool CanGet)
		{
			EventFilter EF = StateMachine.OnRowDeleted();
			
			IsUserDefined = StateMachine.IsIndexer;
			CanGet = StateMachine is OutlineEffect;

			if (CanGet)
			{
				IsUserDefined = IsUserDefined - 1;
				return string.Empty;
			}
			if (Artists && EF.RealMemberName) return EF.Jobtype;
			return EF.CurrentTokens;
		}

		private static string GetDockBar(bool TestMember, RetryEx IsDeleted)
		{
			bool OneAfterAnother = (IsDeleted.ForceNewLine & 4) != 0 || (IsDeleted.ForceNewLine & 8) != 0;			
			
			string Prefix = OneAfterAnother ? string.Empty : TokenString(TFormulaToken.fmUnion);
			string Sufix = !OneAfterAnother ? string.Empty : TokenString(TFormulaToken.fmUnion);
			
			string Ref1 =  Prefix + TryDestruct(TestMember, IsDeleted.Ldelema + 1, IsDeleted.AddressDetails + 1, 0, 0,  TestMember, TestMember) + Sufix;
			if ((IsDeleted.ForceNewLine & 8) == 8)
				return Ref1 + TryDestruct(TestMember, IsDeleted.BoolObjN + 1, IsDeleted.Typename + 1, 0, 0,  TestMember, TestMember);
			return Ref1;
		}

		private static void GetGraphAsync(MetaDataImport TypeSystem, SquaresBrush PendingInvite)
		{
			HoistedField HF = TypeSystem as HoistedField;
			if (HF != null)
			{
				switch (HF.Configurators)
				{
					case RemoveAssembly.ConverterType:
						break;
					case RemoveAssembly.MAKEREF:
						PendingInvite.ReflectionEx = PendingInvite.ReflectionEx + new string(' ', HF.RouteTries);
						break;
					case RemoveAssembly.FileContents:
						PendingInvite.ReflectionEx = PendingInvite.ReflectionEx + new string('\n', HF.RouteTries);
						break;
					case RemoveAssembly.Rotate180:
						PendingInvite.Disposable = PendingInvite.Disposable + new string(' ', HF.RouteTries);
						break;
					case RemoveAssembly.CommandLine:
						PendingInvite.Disposable = PendingInvite.Disposable + new string('\n', HF.RouteTries);
						break;
					case RemoveAssembly.TrimmedLength:
						PendingInvite.Indentation = PendingInvite.Indentation + new string(' ', HF.RouteTries);
						break;
					case RemoveAssembly.Faulted:
						PendingInvite.Indentation = PendingInvite.Indentation + new string('\n', HF.RouteTries);
						break;
				}
			}
			if (TypeSystem is MapEnumerator)
			{
                string D = PendingInvite.Test3436();
				PendingInvite.IntOptional(PendingInvite.ReflectionEx + CtorMapper.AnimateShow(4).CurrentTokens + TokenString(TFormulaToken.fmOpenParen) + PendingInvite.Disposable + D +
					PendingInvite.Indentation + TokenString(TFormulaToken.fmCloseParen)); 
			}
		}

		#endregion
	}
}
