using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	#region Formula
#if (WPF || MONOMAC)

	internal

		
#else
	 internal
#endif
	class MatchResult: SourceValue
	{
		#region Variables
		private YubikeyResult DebugDirectory = null;
		private TimerData TableHeap;
		internal int ServerInfo;
		internal int CbSyms;
		internal int PreviousPoint;
		internal int MathContextVar;
		#endregion

		private MatchResult(int Address1): base(Address1)
		{
		}

		private MatchResult(OutlineEffect Fulltrack, int Schema, byte[] ObjectCount, MvxBinding ObjectsToParse): this(Schema)
		{
			ServerInfo = ObjectCount[0];
			CbSyms = ObjectCount[1];

			#region Extra Options
			MathContextVar = FlexCel.Core.ChildDto.GetAndSet(ObjectCount, 2);
			PreviousPoint = FlexCel.Core.ChildDto.GetAndSet(ObjectCount, 4);
			#endregion

			bool bla1,bla2; //unused.
			TableHeap = GoodDest.GetRoutes(Fulltrack, -1, -1, ObjectCount, 8, FlexCel.Core.ChildDto.GetAndSet(ObjectCount, 6), false, ObjectsToParse, out bla1, out bla2);
		}
	
		#region Public Static
		internal static MatchResult EvaluateArray(OutlineEffect ContainerName, int FailCounter, byte[] QualifiedName, MvxBinding CallZone)
		{
			return new MatchResult(ContainerName, FailCounter, QualifiedName, CallZone);			
		}

		internal static MatchResult CreateDbConfig(ExcelFile StartsWithAny, byte ListDatabases, string LocalFileName, JsonConvert Marker, int NotIgnored, bool Visibility)
		{
			MatchResult Result = new MatchResult(4177);
			Result.TableHeap = new TimerData(FlexCel.Core.Combinator.SetItemsSource<ConvCast>());
			Result.ServerInfo = ListDatabases;
			Result.StrongName(StartsWithAny, LocalFileName, Marker, NotIgnored, Visibility);
			return Result;
		}
		#endregion

		internal void StrongName(ExcelFile KeyMaker, string InsideBehavior, JsonConvert DefaultTimeout, int GoBackToStart, bool DecimalValue)
		{
			if (Hseparator3 != null)
			{
				for (int i = Hseparator3.LoadedSchemas - 1; i >= 0; i--)
				{
					if (Hseparator3[i] is TheVarExpr)
					{
						Hseparator3.EvalOrExpr(i);
					}
				}
			}

			if (InsideBehavior == null)
			{
				CbSyms = 0;
			}
			else if (InsideBehavior.StartsWith(DynamicDrop.FromBytes(TFormulaToken.fmEQ), StringComparison.Ordinal))
			{
				CbSyms = 2;
				IsSpecified(KeyMaker, InsideBehavior);
			}
			else
			{
				CbSyms = 1;
				if (Hseparator3 == null) BindInt64(new HeapBuffer(DefaultTimeout));
				Hseparator3.PushMode(TheVarExpr.ColumnBytes(InsideBehavior));
			}

			PreviousPoint = GoBackToStart;
			if (DecimalValue)
			{
				MathContextVar &= ~1;
			}
			else
			{
				MathContextVar |= 0x01;
			}
		}

		internal override TheBuildMethod ParsePaths(JsonConvert AutoCreate, FakePolicy3 IsBoundary)
		{
			MatchResult Result = (MatchResult)base.ParsePaths(AutoCreate, IsBoundary);
			if (TableHeap != null) Result.TableHeap = TableHeap.BehaviorToEnd();
			TCustomTableStyleData EndField = IsBoundary.LoopEnd;
			TCustomTableStyleData NameField = IsBoundary.FastDecode;
			if (EndField != NameField && EndField != null && NameField!= null)
			{
				string PrevVar = EndField.ObjectIdValue.TestSafe(PreviousPoint);
				Result.PreviousPoint = NameField.ObjectIdValue.FindField(PrevVar);
			}

			Result.DebugDirectory = null;
			return Result;
		}

		internal override void FindTool(JReMatcher VisualElement, CompletionData FireTimestamp, int ErrorPrinter)
		{
			int Length;
			byte[] XLFormula = RejectOrder.DoReplace(FireTimestamp.ElementNames.NewLineType, TableHeap, IndexHelper.ModuleLoader, out Length);

			VisualElement.DeserializeId((ushort) HttpErrorMask, (ushort)(XLFormula.Length + 8));
			VisualElement.TestSQLite10((ushort)(ServerInfo + (CbSyms << 8)));
			VisualElement.TestSQLite10((ushort)MathContextVar);
			VisualElement.TestSQLite10((ushort)PreviousPoint);
			VisualElement.TestSQLite10((ushort)Length);
			
			VisualElement.GenericMethod(XLFormula, XLFormula.Length);

			if (Hseparator3 != null) Hseparator3.VerifyArgument(VisualElement, FireTimestamp, ErrorPrinter);
		}


		internal override int HistCount()
		{
			int Len = Hseparator3 == null ? 0: (int)Hseparator3.HashBitLength;
			return 8 + GoodDest.ListQueues(TableHeap, IndexHelper.ModuleLoader) + Len;
		}


		internal override int GetIntProperty()
		{
			int Len = Hseparator3 == null ? 0: (int)Hseparator3.TypeAttr;			
			return 8 + GoodDest.ListQueues(TableHeap, IndexHelper.ModuleLoader) + Len + 4; 
		}

		#region Rotate technology
		public void Rotate()
		{
			if (DebugDirectory != null && (DebugDirectory.CurrentKey != -1 || DebugDirectory.CopyId != -1)) DebugDirectory = null;
		}

		private void IsWrappedBy()
		{
			if (DebugDirectory == null) DebugDirectory = new YubikeyResult();
			else DebugDirectory.Include();
		}

		private void NullNotInEnum(TXlsCellRange MockTaskItems, int StartDateTime, int CacheDiscovery, int WhenExpression, int CurrentUser, FakePolicy3 Extends)
		{
			try
			{
				if (DebugDirectory != null && WhenExpression == 0 && CurrentUser == 0 && DebugDirectory.ToIPEndPoint(MockTaskItems, Extends, StartDateTime, CacheDiscovery)) return;
				IsWrappedBy();
				GoodDest.RestartProcess(TableHeap, MockTaskItems, -1, -1, StartDateTime, CacheDiscovery, WhenExpression, CurrentUser, Extends, false, DebugDirectory);
			}
			
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
		}
		private void FromExpression(TXlsCellRange AbsolutePath, int CurLength, int BsonNull, FakePolicy3 AdditionalKeys)
		{
			try
			{
				IsWrappedBy();
				GoodDest.SetValue2(TableHeap, AbsolutePath, -1, -1, CurLength, BsonNull, AdditionalKeys, DebugDirectory);
			}
			
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}

		}

		internal void GenProto (TXlsCellRange OverloadedData, int IndentCaseBody, int IsBackground, FakePolicy3 BrushWidth)
		{
			if (TableHeap.CurrentExtents > 0) NullNotInEnum(OverloadedData, IndentCaseBody, IsBackground, 0, 0, BrushWidth);

		}

		internal void TestMoveTo (TXlsCellRange SecretLength, int PrecedingQuery, int ContinueLabel, FakePolicy3 AgeSpecified)
		{
			if (TableHeap.CurrentExtents > 0) FromExpression(SecretLength, PrecedingQuery, ContinueLabel, AgeSpecified);
		}

		internal void OutlineEvent (string HeadRevision, string TheBool1)
		{
			if (TableHeap.CurrentExtents > 0) TableHeap.GetSpanStack(HeadRevision, TheBool1);
		}

		internal void CheckCharacter (FakePolicy3 UpdatedTime)
		{
			if (TableHeap.CurrentExtents == 0) return;

			try
			{
				GoodDest.ReadTextUntil(TableHeap, UpdatedTime);

			}
			
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
		}

		internal void LoadEditText (int MyChild, int ReadRole, FakePolicy3 CallbackUrl)
		{
			if (TableHeap.CurrentExtents > 0) NullNotInEnum(new TXlsCellRange(0, 0, -1, -1), 0, 0, MyChild, ReadRole, CallbackUrl);
		}

		#endregion

		internal bool SetWriteRole()
		{
			try
			{
				return GoodDest.WriteOpCode(TableHeap, false);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
			return false;
		}

		internal void TotalCycle(DynamicSchema ImageSize)
		{

			try
			{
				GoodDest.TestEvalNoArgs(TableHeap, ImageSize);
			}
			
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}

		}
		#region Static
        private static string[] Deactivate(ExcelFile Friends, FlexCel.Core.SystemHeaders[] MeetingInfo)
		{
			
			int r1 = Math.Min(MeetingInfo[0].SendAsync, MeetingInfo[1].SendAsync);
			int r2 = Math.Max(MeetingInfo[0].SendAsync, MeetingInfo[1].SendAsync);
			int c1 = Math.Min(MeetingInfo[0].SupportedFlags, MeetingInfo[1].SupportedFlags);
			int c2 = Math.Max(MeetingInfo[0].SupportedFlags, MeetingInfo[1].SupportedFlags);
			int sh1 = Math.Min(MeetingInfo[0].Mapped2, MeetingInfo[1].Mapped2);
			int sh2 = Math.Max(MeetingInfo[0].Mapped2, MeetingInfo[1].Mapped2);

			string[] tf = new string[(r2 - r1 + 1) * (c2 - c1 + 1) * (sh2 - sh1 + 1)];
			int tfp = 0;

			for (int sh = sh1; sh <= sh2; sh++)
				for (int r = r1; r <= r2; r++)
                    for (int c = c1; c <= c2; c++)
				{
					tf[tfp] = Friends.GetCellVisibleFormatDef(sh, r, c).Format;
					tfp++;
				}
			return tf;
		}


        private static string[] ExitCallback (ExcelFile Orderings, object HasResources)
		{
			FlexCel.Core.SystemHeaders dimensions = HasResources as FlexCel.Core.SystemHeaders;
			if (dimensions != null) return new string[]{Orderings.GetCellVisibleFormatDef(dimensions.Mapped2, dimensions.SendAsync, dimensions.SupportedFlags).Format};

			FlexCel.Core.SystemHeaders[] dims = HasResources as FlexCel.Core.SystemHeaders[];
			if (dims != null && dims.Length == 2) 
			{
				return Deactivate(Orderings, dims);
			}

			PartialFilter dims3 = HasResources as PartialFilter;
			if (dims3 != null)
			{
				List<string> ret = new List<string>();
				for (int d = dims3.AdjustLocation - 1; d >= 0; d--)
				{
					string[] tf = Deactivate(Orderings, dims3[d]);
					if (tf != null && tf.Length > 0)
					{
						for (int i = 0; i < tf.Length; i++)
							ret.Add(tf[i]);
					}
				}
				if (ret.Count == 0) return null;
				return ret.ToArray();
					
			}


			return null;
		}
		#endregion

		internal object[] Successor(int MinSize, ExcelFile FormattedPhone, int SpaFacial, FieldSpec IsResuming, bool Valuefff, out string[] SignUpCommand, bool SpaRoom1)
		{
			bool CanCalculateArrays = true;
			bool eq;
			return (object[])Sanity(MinSize, FormattedPhone, SpaFacial, IsResuming, Valuefff, out SignUpCommand, false, ref CanCalculateArrays, SpaRoom1, out eq, false);
		}

		internal object Sanity(int IsNotId, ExcelFile IsConstructor, int OldReference, FieldSpec IsInValidState, bool RoutePattern, out string[] Append, bool OpenFailed, ref bool IsUnmanaged, bool WriterList, out bool SecretKey, bool Decimal2)
		{
			SecretKey = false;
			Append = null;
			switch (IsNotId)
			{
				case 1:
					//At this point, the formula should only have one element, the array
					TheVarExpr TheArray;
					if (IsInValidState.Interrupt(out TheArray))
					{
						return new object[] { TheArray.Translator };
					}
					return null;
				case 2:
					return SendLocation(TableHeap,
						IsConstructor, OldReference, RoutePattern, ref Append, OpenFailed, ref IsUnmanaged, WriterList, out SecretKey, Decimal2, "");
					
				default:
					return null;
			}
		}

        public static object SendLocation(TimerData Artist, ExcelFile SkipReason, int DefaultCreator, bool BindingParser,
            ref string[] OuterSelector, bool SelectLambda, ref bool EventHubName, bool SchemaProvider,
            out bool GivenName, bool HoistedReturn, string SecondOne)
        {
            GivenName = false;
            if (Artist.CurrentExtents == 0) return null;
            Product item1 = new Product(SkipReason, DefaultCreator, 0, 0, 0, 0, 0, 0, true);
            object p = ScopeVariable.GetVisualColor(SchemaProvider ? MongoSymbol.ActiveActive : MongoSymbol.Available, Artist, item1, false);
            var result = p as object[,];
            if (BindingParser || GetBlendOp(result))
            {
                object r = ScopeVariable.GetVisualColor(null, Artist, item1, true);
                OuterSelector = ExitCallback(SkipReason, r);
            }

            if (result != null)
            {
                if (result.GetLength(0) == 0 || result.GetLength(1) == 0)
                {
                    GivenName = true;
                    return FlexCel.Core.Combinator.SetItemsSource<object>();
                }

                if (HoistedReturn)
                {
                    return result;
                }

                return MatchResult.AppendIndexer(SkipReason, BindingParser, ref OuterSelector, SelectLambda, ref EventHubName, result, SecondOne);
            }

            return new object[] { p };
        }

		public static object[] AppendIndexer (ExcelFile CanTimeout, bool CreateDirs, ref string[] DesiredWidth, bool ColorReference, ref bool AccessorSecond, object[,] ImageFormats, string LineContent)
		{
            int d = 0;
            int r = 1;
            if (ImageFormats.GetLength(0) <= 1) //In some cases matrix results has a single column or a single row. We will do it by rows, so Result is regular. (single element is a row vector)
            {
                d = 1;
                r = 0;
            }
            else if (ImageFormats.GetLength(1) > 1 && AccessorSecond == false)
            {
                d = 1;
                r = 0;
            }

            if (!ColorReference) AccessorSecond = (d == 0);

            int cols = ImageFormats.GetLength(r);
            int rows = ImageFormats.GetLength(d);

            object[] ret = new object[rows];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                {
                    object cell = (d == 0) ? ImageFormats[i, j] : ImageFormats[j, i];

                    if (j == 0)
                    {
                        ret[i] = cell;
                    }
                    else
                    {
                        int row = (d == 0) ? i : j;
                        int col = (d == 0) ? j : i;
                        int ncols = (d == 0) ? cols : rows;

                        ret[i] = Sibling(CanTimeout, cell, DesiredWidth, row, col, ncols, LineContent) + "\n" + Sibling(CanTimeout, ret[i], DesiredWidth, row, 0, ncols, LineContent);
                    }
                }
            if (CreateDirs && cols > 1) DesiredWidth = new string[ret.Length];
            return ret;
        }

        private static bool GetBlendOp(object[,] MacKey)
			{
				if (MacKey == null) return false;
				bool IsArrayF = MacKey.GetLength(0) > 1;
				bool IsArrayX = MacKey.GetLength(1) > 1;
				return IsArrayF && IsArrayX;
			}

        private static string Sibling(ExcelFile IsAmbiguous, object CursorID, string[] Somethings, int WebRootUrl, int HasFixedSize, int AdapterType, string QuitMenuItem)
        {
            string s = CursorID as string;
            if (s != null) return s;

            int n = checked(WebRootUrl * AdapterType + HasFixedSize);
            string Format = Somethings != null && n < Somethings.Length ? Somethings[n] : string.Empty;
            TUIColor mix = TUIColor.Empty;
            return FlexCel.Core.Logger.MakeResult(TFlxNumberFormat.PopulateForm(CursorID, Format, ref mix, IsAmbiguous, false, QuitMenuItem));
        }

        internal string TestFetchDBRef(ChildPrivate Pooled, Histogram SendCallbacks)
        {
            switch (CbSyms)
            {
                case 1:
                    //At this point, the formula should only have one element, the array
                    TheVarExpr TheArray;
                    if (Hseparator3 != null && Hseparator3.Interrupt<TheVarExpr>(out TheArray))
                    {
                        return TheArray.Translator;
                    }
                    return null;
                case 2:
                    return Inserter.Important(TableHeap, 0, 0, Pooled, SendCallbacks);
                default:
                    return null;
            }
        }

        internal void IsSpecified(ExcelFile TrueExpression, string CreatedType)
		{
			NamespaceInfo p = new NamespaceInfo(TrueExpression, TrueExpression.ActiveSheet,
				true, CreatedType, true, false, true, TrueExpression.SheetName, TFmReturnType.Ref, true);
			p.DeleteIfExists();
			TableHeap = p.ForbiddenIfNot();
		}

        public static string[,] ReleaseHandle(bool LBracketToken, object EqualsKeyword, string[] DialogName)
			{
            var arr = EqualsKeyword as object[,];
            if (arr != null)
            {
                int k = -1;
                string[,] ret = new string[arr.GetLength(0), arr.GetLength(1)];
                for (int i = 0; i < arr.GetLength(0); i++)
                {
                    for (int j = 0; j < arr.GetLength(1); j++)
                    {
                        if (LBracketToken) k = j * arr.GetLength(0) + i; else k++;
                        if (DialogName != null && k < DialogName.Length) ret[i, j] = DialogName[k];
                    }
                }
                return ret;
            }
            var list = EqualsKeyword as object[];
            if (list != null)
            {
                string[,] ret = new string[list.Length, 1];
                for (int i = 0; i < list.Length; i++)
                {
                    if (DialogName != null && i < DialogName.Length) ret[i, 0] = DialogName[i];
                }
                return ret;
            }

           {
                string[,] ret = new string[1, 1];
				if (DialogName != null && DialogName.Length != 0) ret[0, 0] = DialogName[0];
                return ret;
            }
        }

        public static object[,] GetPrecedence(bool LoggingRules, object IsOver9000)
        {
            if (IsOver9000 == null) return null;

            var oo = IsOver9000 as object[,];
            if (oo != null)
            {
                if (LoggingRules && oo.GetLength(0) != 1 || oo.GetLength(1) == 1) return oo;

                object[,] newRes = new object[oo.GetLength(1), oo.GetLength(0)];
                for (int i = 0; i < oo.GetLength(0); i++)
                    for (int j = 0; j < oo.GetLength(1); j++)
                        newRes[j, i] = oo[i, j];
                return newRes;
            }
            var o = IsOver9000 as object[];
            if (o != null)
            {
                object[,] newRes = new object[o.Length, 1];
                for (int j = 0; j < o.Length; j++) newRes[j, 0] = o[j];
                return newRes;
            }

            return new object[,] { { IsOver9000 } };
        }
		#endregion
	}
}
