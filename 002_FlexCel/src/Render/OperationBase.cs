using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing.Drawing2D;


#if (FRAMEWORK40 || PORTABLE)
using Tvec = System.Double;
#else
using Tvec = System.Single;
#endif

namespace FlexCel.Render
{
	#region Helpers
	static class OperationBase
	{
		static private bool GetInputQueue(TUIRectangle TotalSize, TUIRectangle Fragment, out TUIRectangle InnerRule)
		{
			InnerRule = TUIRectangle.FromLTRB(
			(Tvec)Math.Max((Tvec)TotalSize.Left, (Tvec)Fragment.Left),
			(Tvec)Math.Max((Tvec)TotalSize.Top, (Tvec)Fragment.Top),
			(Tvec)Math.Min((Tvec)TotalSize.Right, (Tvec)Fragment.Right),
			(Tvec)Math.Min((Tvec)TotalSize.Bottom, (Tvec)Fragment.Bottom));

			return InnerRule.Left < InnerRule.Right - 0.001 && InnerRule.Top < InnerRule.Bottom - 0.001;
		}

		static private TUIColor InYear(ExcelFile Chosen, TExcelColor Unchecked)
		{
			return Unchecked.ToColor(Chosen, Colors.Black);
		}

        #region Cut
        internal static TRichString PerformCut(TRichString EndColumn, bool WriterSettings, TFlxReadingOrder Amount, EmittedLinkTo ShouldShow)
        {
            if (WriterSettings && EndColumn != null && EndColumn.Length >= 2)
            {
                string Temp = ShouldShow.GetIndexOf(EndColumn.Value);
                if (!string.Equals(EndColumn.Value, Temp, StringComparison.Ordinal)) return new TRichString(Temp);
            }
            return EndColumn;
        }
        #endregion

		#region ReadingOrder
		internal static Purchase BaseDirTest(Purchase IsReturnValue, bool BytesSent, ExcelFile ReceivedEvents, TUIFont PreviousUrl, TUITextDecoration IsEndElement,
			TUIColor ModelResult, double Int32Null)
		{
			if (BytesSent && IsReturnValue != null && IsReturnValue.ModeKindImpl != null && IsReturnValue.EmptyTemplate >= 2)
			{
				sbyte ReadingOrder = -1;
				switch (IsReturnValue.Exception2())
				{
					case TFlxReadingOrder.Context: ReadingOrder = -1;
						break;
					case TFlxReadingOrder.LeftToRight: ReadingOrder = 0;
						break;
					case TFlxReadingOrder.RightToLeft: ReadingOrder = 1;
						break;

					default:
						break;
				}

				TRenderEngine convNames = new TRenderEngine(IsReturnValue.ModeKindImpl.Value, ReadingOrder);
				int[] start = new int[] { IsReturnValue.EmptyTemplate };
				int[] newIndexes = convNames.UpdateJobData(start);

				bool sameOrder = true;
				for (int i = 0; i < newIndexes.Length; i++) if (newIndexes[i] != i) { sameOrder = false; break; }
				if (sameOrder) return IsReturnValue;

				char[] chars = new char[newIndexes.Length];

				List<TRTFRun> runs = new List<TRTFRun>();
				int LastFont = -1;

				int origFontCount = IsReturnValue.ModeKindImpl.RTFRunCount;

				for (int i = 0; i < chars.Length; i++)
				{
					chars[i] = IsReturnValue.ModeKindImpl[newIndexes[i]];
					int CurrentFont = IsReturnValue.ModeKindImpl.GetFontForChar(newIndexes[i]);
					if (CurrentFont == -1 && i > 0) //first char in the run should always use a font, so we make sure it does.
					{
						int newFont = AddAndClause(ReceivedEvents, PreviousUrl, ModelResult, IsEndElement, Int32Null);
						if (LastFont != newFont)
						{
							if (newFont >= 0)
							{
								runs.Add(new TRTFRun(i, newFont));
							}
							LastFont = newFont;
						}
					}
					if (CurrentFont >= 0 && CurrentFont < origFontCount)
					{
						int newFont = IsReturnValue.ModeKindImpl.RTFRun(CurrentFont).FontIndex;
						if (LastFont != newFont)
						{
							if (newFont >= 0)
							{
								runs.Add(new TRTFRun(i, newFont));
							}
							LastFont = newFont;
						}
					}
				}
				return new Purchase(new TRichString(new string(chars), runs, ReceivedEvents), IsReturnValue.Execute);
			}
			return IsReturnValue;
		}

		private static int AddAndClause(ExcelFile EndpointFilter, TUIFont SpecialChars, TUIColor IsConnected, TUITextDecoration IsConstant, double Surrounding)
		{
			TFlxFont font = ExcelFont.CreateFont(SpecialChars, IsConnected, IsConstant, Surrounding);
			return EndpointFilter.AddFont(font);
		} 
		#endregion

		internal static void NoReturnValue(ref TUIRectangle Conferences, double[] NumberToLimit, double[] AllNames, double IsUnix, double UrlPathSegment)
		{
			Conferences.Offset((Tvec)IsUnix, (Tvec)UrlPathSegment);
			for (int i = 0; i < NumberToLimit.Length; i++)
			{
				NumberToLimit[i] += IsUnix;
				AllNames[i] += UrlPathSegment;
			}
		}

		static private double DeferredQuery(ref TUIRectangle LeftExpression, double DBProvider, double UsingToken, double OutlineWidth)
		{
			if (UsingToken == 0)
				return LeftExpression.Right - LeftExpression.Left - 2 * DBProvider;

			double Sin = Math.Sin(UsingToken * Math.PI / 180);
			double Cos = Math.Cos(UsingToken * Math.PI / 180);

			return (LeftExpression.Height - 2 * DBProvider - OutlineWidth * Cos) / Math.Abs(Sin);
		}

		#region Separators
		internal static void AddSeparators(SimpleProperty Normal, ReduceProduct ToolLayer, double Stateless, 
			TUIRectangle IsDefType, double IsVector, bool CodeValue2, double Finders, bool IsWildcard, Purchase Drawable, TUIFont JoinVariable,
			TAdaptativeFormats Reverse, out TUISize LoadPalette, out StreamResponse SecondsRunning, out InstallCommand MyAddress)
		{
			LoadPalette = new TUISize(0, 0);
			SecondsRunning = new StreamResponse();
			MyAddress = new InstallCommand();

			double MaxParamHeight;
			if (CodeValue2 || IsWildcard)
			{
				double Adjust;
				double MaxFontHeight = ExecutionState.MergeLiterals(Normal, ToolLayer, Stateless, JoinVariable, Purchase.LeaseIdMissing, out Adjust).Height;
				MaxParamHeight = DeferredQuery(ref IsDefType, IsVector, Finders, MaxFontHeight);

				ExecutionState.UpdateOne(Normal, ToolLayer, Stateless, Drawable, JoinVariable, MaxParamHeight, SecondsRunning, out LoadPalette, IsWildcard, MyAddress, Reverse);
			}
			else
			{
				SecondsRunning.Add(new UsingStatement(Drawable, false, 0, 0, Reverse));
				double Adjust = 0;
				LoadPalette = ExecutionState.MergeLiterals(Normal, ToolLayer, Stateless, JoinVariable, Drawable, out Adjust);
				SecondsRunning[0].PermToken = LoadPalette.Width;
				SecondsRunning[0].SourceBinding = LoadPalette.Height;
				MaxParamHeight = DeferredQuery(ref IsDefType, IsVector, Finders, LoadPalette.Height);
				MyAddress.Add(Adjust);
			}

			if (Reverse != null && Reverse.WildcardPos >= 0)
			{
				MaxParamHeight -= 2 * IsVector;
				if (!IsWildcard)
				{
					TryInvoke(Normal, ToolLayer, Stateless, JoinVariable, MaxParamHeight, SecondsRunning, ref LoadPalette);
				}
			}

		}

		private static void TryInvoke(SimpleProperty EncodedValue, ReduceProduct PropertyA, double MacKey, TUIFont Condition, double ReadMode, StreamResponse RawImage, ref TUISize Quoting)
		{
			UsingStatement SeparatorToSpread = null;
			foreach (UsingStatement cell in RawImage)
			{
				if (cell.HideBySig == null || cell.HideBySig.ModeKindImpl.RTFRunCount > 0) return;
				if (cell.Checksum != null && cell.Checksum.WildcardPos >= 0)
				{
					SeparatorToSpread = cell;
					break;
				}
			}
			if (SeparatorToSpread == null) return;
			SetTop(EncodedValue, PropertyA, MacKey, Condition, ReadMode, ref Quoting, SeparatorToSpread);
		}

		internal static void SetTop(SimpleProperty ContainerType, ReduceProduct Params, double WriteState, TUIFont ServiceBus,
			double IsPInvokeImpl, ref TUISize CommitPosition, UsingStatement CtorParams)
		{
			if (CtorParams == null || CtorParams.Checksum == null) return;
			int SeparatorPos = CtorParams.Checksum.WildcardPos;
			if (SeparatorPos < 0) return;


			string RealContent = CtorParams.HideBySig.ToString();

			string SeparatorToInsert = string.Empty + RealContent[SeparatorPos];
			if (NancyViewData.LogOnAsync(RealContent, SeparatorPos) && SeparatorPos + 1 < RealContent.Length)
				SeparatorToInsert = SeparatorToInsert + RealContent[SeparatorPos + 1];

			string OriginalRealContent = RealContent;
			RealContent = RealContent.Remove(SeparatorPos, SeparatorToInsert.Length);
			string LastCorrect = RealContent;

			double Adjust;
			double Width = CtorParams.PermToken;
            Purchase aX;
#region HighPrecision
            double TotalWidth;
            for (int i = 0; i <= 1000; i++)
			{
                aX = new Purchase(new TRichString(RealContent), CtorParams.HideBySig.Execute);
                TotalWidth = ExecutionState.MergeLiterals(ContainerType, Params, WriteState, ServiceBus, aX, out Adjust).Width;
				if (TotalWidth < IsPInvokeImpl)
				{
					LastCorrect = RealContent;
					Width = TotalWidth;
					RealContent = RealContent.Insert(SeparatorPos, SeparatorToInsert);
				}
				else break;
			}
			#endregion
			CtorParams.HideBySig = new Purchase(new TRichString(LastCorrect), CtorParams.HideBySig.Execute);
			if (OriginalRealContent.Length > LastCorrect.Length) CtorParams.Checksum.UnclosedTest(SeparatorPos, OriginalRealContent.Length - LastCorrect.Length);
			if (OriginalRealContent.Length < LastCorrect.Length) CtorParams.Checksum.EqualKey(SeparatorPos, LastCorrect.Length - OriginalRealContent.Length);
			CtorParams.PermToken = Width;

			if (CommitPosition.Width < Width) CommitPosition.Width = Width;
		}
		#endregion

		#region Calculate Origin
		internal static TUIRectangle ReadEntryPoint(out double[] FindBy, out double[] CryptoKey, Purchase DisplayText, ArrayBuilder RenderThreads,
			ref TabGlyphRun Branch, double BirthdayDT, double CurrentSchemas, TUIRectangle TypeUnderTest,
			double MediaBlocks, TUISize Jobgroup, bool HeaderText, bool HeadRevision, double AsGuid, double ExternToken,
			StreamResponse HttpBadGateway, double PhysicalPath, TVFlxAlignment IncludeMdc, bool JumpOrigins)
		{
			double FontHeight = IncludeMdc == TVFlxAlignment.distributed || IncludeMdc == TVFlxAlignment.justify ? 1 : PhysicalPath;

			FindBy = new double[HttpBadGateway.Count];
			CryptoKey = new double[HttpBadGateway.Count];

			if (CurrentSchemas == 0)
			{
				return Different(FindBy, CryptoKey, RenderThreads, ref Branch, BirthdayDT,
					ref TypeUnderTest, MediaBlocks, ref Jobgroup, HeaderText, HeadRevision, DisplayText.Databases, HttpBadGateway, FontHeight);
			}

			return EnterStopping(FindBy, CryptoKey, RenderThreads, Branch, CurrentSchemas, ref TypeUnderTest,
				MediaBlocks, HeaderText, AsGuid, ExternToken, HttpBadGateway, FontHeight, JumpOrigins);
		}

		static private TUIRectangle Different(double[] StateReason, double[] IndexSize, ArrayBuilder HasClrType, ref TabGlyphRun MovementType, double SymbolStream,
			ref TUIRectangle Pathname, double RouteUrl, ref TUISize RetentionDays,
			bool CountyName, bool IsBsonDateTime, bool IsInUpdate, StreamResponse NoCallback, double AsNullableGuid)
		{
			double Top = 0;
			double Left = 0;
			double FullSplitterHeight = IndexSize.Length < 1 ? RetentionDays.Height : NoCallback[IndexSize.Length - 1].SourceBinding + ((RetentionDays.Height) - NoCallback[IndexSize.Length - 1].SourceBinding)*AsNullableGuid;

			for (int l = 0; l < StateReason.Length; l++)
			{
				switch (HasClrType)
				{
					case ArrayBuilder.CausedBy: IndexSize[l] = Top + Pathname.Top + RouteUrl + NoCallback[l].SourceBinding;
						break;
					case ArrayBuilder.LayoutDvorak: IndexSize[l] = Top + (Pathname.Top + Pathname.Bottom - FullSplitterHeight) / 2 + NoCallback[l].SourceBinding;
						break;
					default: IndexSize[l] = Top + Pathname.Bottom - RouteUrl - FullSplitterHeight + NoCallback[l].SourceBinding;
						break;
				}
				Top += NoCallback[l].SourceBinding * AsNullableGuid;

				var sl = MovementType;
				if (CountyName)
				{
					if (IsInUpdate)
						sl = MovementType = TabGlyphRun.SEButton;

					if (IsBsonDateTime)
						sl = MovementType = TabGlyphRun.Metadata;
				}

				switch (sl)
				{
					case TabGlyphRun.Metadata: StateReason[l] = (Pathname.Left + Pathname.Right - NoCallback[l].PermToken) / 2;
						break;
					case TabGlyphRun.SEButton: StateReason[l] = Pathname.Right - RouteUrl - NoCallback[l].PermToken - SymbolStream;
						break;
					default: StateReason[l] =  Pathname.Left + RouteUrl + 0.72 + SymbolStream;
						break;
				}

				if (l == 0 || Left > StateReason[l]) Left = StateReason[l];
			}

			return new TUIRectangle(Left, IndexSize.Length < 1 ? Pathname.Top + RouteUrl : IndexSize[0] - NoCallback[0].SourceBinding, (Tvec)RetentionDays.Width, (Tvec)FullSplitterHeight);
		}

		static private TUIRectangle EnterStopping(double[] FloatProperty, double[] HasInput, ArrayBuilder Inches, TabGlyphRun IsSslRequired, double Nickname,
			ref TUIRectangle NonSerialized, double LockStatistics, bool UseXmlEncoding, double CheckSum,
			double AmountChanged, StreamResponse OnlyInB, double ClientState, bool DBUserName)
		{

			TabGlyphRun al = IsSslRequired;
			if (UseXmlEncoding)
			{
				if (Nickname == 90) al = TabGlyphRun.SEButton;
				else if (Nickname > 0) al = TabGlyphRun.FileIsDirty;
				else if (Nickname != -90) al = TabGlyphRun.SEButton;
				else al = TabGlyphRun.FileIsDirty;
				if (DBUserName)
				{
					if (al == TabGlyphRun.SEButton) al = TabGlyphRun.FileIsDirty;
					else if (al == TabGlyphRun.FileIsDirty) al = TabGlyphRun.SEButton;
				}
			}

			double Left = 0;
			double Top = 0;
			double BottomTop = 0;
			double RightLeft = 0;

			for (int i = 0; i < OnlyInB.Count; i++)
			{
				double CurrentTopPadding = OnlyInB[i].SourceBinding * AmountChanged;
				double CurrentBottomPadding = Math.Abs(OnlyInB[i].PermToken * CheckSum) + CurrentTopPadding;

				switch (Inches)
				{
					case ArrayBuilder.CausedBy: HasInput[i] = NonSerialized.Top + LockStatistics + CurrentBottomPadding;
						break;
					case ArrayBuilder.LayoutDvorak: HasInput[i] = (NonSerialized.Top + NonSerialized.Bottom + CurrentBottomPadding) /2;
						break;
					default: HasInput[i] = NonSerialized.Bottom - LockStatistics;
						break;
				}
				if (Nickname < 0) HasInput[i] -= CurrentBottomPadding;

				double CurrentWidth = OnlyInB[i].PermToken * AmountChanged;
				double PreviousCharSpacing = OnlyInB[i].SourceBinding * CheckSum;

				if (i > 0)
				{
					int prevIdx = Nickname > 0 ? i : i - 1;
					double Slope = OnlyInB[prevIdx].SourceBinding/CheckSum;

					Top += Slope;
				}

				FloatProperty[i] = Top;

				if (i > 0)
				{			
					FloatProperty[i] += (HasInput[0] - HasInput[i]) * AmountChanged / CheckSum;
				}

				switch (al)
				{
					case TabGlyphRun.Metadata:
						double TestLeft = FloatProperty[i] - Math.Abs(PreviousCharSpacing);
						if (TestLeft < RightLeft || i == 0)
						{
							RightLeft = TestLeft;
						}

						double TestRight = FloatProperty[i] + CurrentWidth;
						if (TestRight > BottomTop || i == 0)
							BottomTop = TestRight;

						if (i == OnlyInB.Count - 1)
						{
							//Recalculate left and right position
							if (Nickname > 0)
							{
								double pbL = OnlyInB[0].SourceBinding * CheckSum;
								Left = (NonSerialized.Left + NonSerialized.Right - (BottomTop - RightLeft)) / 2 + pbL;
							}
							else
							{
								double pbR = OnlyInB[0].PermToken * AmountChanged;
								Left = (NonSerialized.Left + NonSerialized.Right + (BottomTop - RightLeft)) / 2 - pbR;
							}
						}

						break;
					case TabGlyphRun.SEButton:
						double TestR = FloatProperty[i] + CurrentWidth;
						if (TestR > BottomTop || i == 0)
						{
							BottomTop = TestR;
							Left = NonSerialized.Right - LockStatistics - TestR;
						}
						break;
					default:
						double TestL = FloatProperty[i] - Math.Abs(PreviousCharSpacing);
						if (TestL < RightLeft || i == 0)
						{
							RightLeft = TestL;
							Left = NonSerialized.Left + LockStatistics - TestL;
						}
						break;
				}
			}

			double ResLeft = 0;
			double ResTop = 0;
			double ResRight = 0;
			double ResBottom = 0;

			//Here everything is in the same coordinate system, variables are in the order left, top, right, bottom
			//Where we calculated all coordinates relative to (0,0).
			for (int i = 0; i < OnlyInB.Count; i++)
			{
				FloatProperty[i] += Left;

				double CurrentWidth = OnlyInB[i].PermToken * AmountChanged;
				double CurrentPrevCharSpacing = OnlyInB[i].SourceBinding * CheckSum;
				double CurrentNextCharSpacing = OnlyInB[i].SourceBinding * AmountChanged;
				double CurrentBottomPadding = OnlyInB[i].PermToken * CheckSum;

				//calculate text area that includes borders.
				if (i == 0)
				{
					#region position if loop 0
					ParseCode(FloatProperty[i], HasInput[i],
						Nickname, CurrentWidth, CurrentPrevCharSpacing, CurrentNextCharSpacing, CurrentBottomPadding,
						out ResLeft, out ResTop, out ResRight, out ResBottom);
					#endregion
				}
				else
				{
					#region Position if loops > 0
					double SubLeft;
					double SubRight;
					double SubTop;
					double SubBottom;

					ParseCode(FloatProperty[i], HasInput[i],
						Nickname, CurrentWidth, CurrentPrevCharSpacing, CurrentNextCharSpacing, CurrentBottomPadding,
						out SubLeft, out SubTop, out SubRight, out SubBottom);

					ResLeft = Math.Min(ResLeft, SubLeft);
					ResRight = Math.Max(ResRight, SubRight);

					ResTop = Math.Min(ResTop, SubTop);
					ResBottom = Math.Max(ResBottom, SubBottom);
					#endregion
				}

				//Here everything is back in the original coordinate system.
				if (Nickname < 0)
				{
					HasInput[i] += CurrentNextCharSpacing; //This can seriously confuse when debugging this as we have local copy of the original array
					FloatProperty[i] += CurrentPrevCharSpacing;
				}
			}

			return TUIRectangle.FromLTRB(ResLeft, ResTop, ResRight, ResBottom);
		}

		private static void ParseCode(double GeneratedCss, double InPath, double AllowedMethods, double HasSet, double Slider, double PersistIfNull, double IsInProgress,
			out double CurrentIndex, out double IsEventBus, out double Translator, out double ExecuteId)
		{
			#region CalculateCoords;
			//Coordinates here are relative to left and top, not right and bottom.
			CurrentIndex = GeneratedCss - Math.Abs(Slider);
			Translator = GeneratedCss + HasSet;

			if (AllowedMethods > 0)
			{
				IsEventBus = InPath - IsInProgress - PersistIfNull;
				ExecuteId = InPath;
			}
			else
			{
				IsEventBus = InPath;
				ExecuteId = InPath - IsInProgress + PersistIfNull;
			} 
			#endregion
		}
		#endregion

		#region Nested Generics
		static private void NestedGenerics(ExcelFile SymReader, SimpleProperty HeaderTemplate, ReduceProduct PropertyMap, double ModelBinders, bool UriFormatText,
			TUIFont CanEvaluate, TUITextDecoration MetaData, TUIColor OriginalString, double Shortened, double Component2, 
			TUIRectangle BlobStorage, double IsZeroInteger, Purchase InsertColumns, double Options, double BaseReader,
			bool TenantType, TAdaptativeFormats IsMapReduce)
		{
			List<TRichString> strs = new List<TRichString>();
			Purchase Original = BaseDirTest(InsertColumns, UriFormatText, SymReader, CanEvaluate, MetaData, OriginalString, 1 / ModelBinders);

			string OriginalText = Original.ModeKindImpl.Value;

			int start = 0;
			for (int i = 0; (i=OriginalText.IndexOf(' ',start)) >= 0; start = i + 1)
			{
				strs.Add(Original.ModeKindImpl.Substring(start, i-start + 1));
			}
			if (start < OriginalText.Length) strs.Add(Original.ModeKindImpl.Substring(start));

			double Adjust;
			double oSpaceWidth = Options;
			double Space = 0;
			if (strs.Count-1 > 0) Space = (BlobStorage.Width - 2 - 2 * IsZeroInteger - oSpaceWidth) / (strs.Count-1);
			double Left = BlobStorage.Left + 1 + IsZeroInteger;
			if (strs.Count == 1 && TenantType) Left = (BlobStorage.Left + BlobStorage.Right - 2 - 2 * IsZeroInteger - oSpaceWidth) / 2;


			for (int i = 0; i < strs.Count; i++)
			{
                Purchase p = new Purchase(strs[i], Original.Execute);
				CreateMenu(SymReader, HeaderTemplate, PropertyMap, ModelBinders, CanEvaluate, MetaData, OriginalString, Left, 
					Options, Shortened, Component2, p,
					0, BaseReader, IsMapReduce, 1);

				double Width = ExecutionState.MergeLiterals(HeaderTemplate, PropertyMap, ModelBinders, CanEvaluate, p, out Adjust).Width;
				Left += HeaderTemplate.EqualityEnum(Width, Original.Exception2());
				if (Space > 0) Left += Space;
			}
		}
		#endregion

		#region CreateMenu
		internal static void CreateMenu(ExcelFile IsWarnEnabled, SimpleProperty ByKeyword, ReduceProduct Runner, double HasCreatorMaps, TUIFont ContinueKind, TUITextDecoration FireInstanceId,
            TUIColor TabIndex, double SecondId, double Uppercase, double ValueIndex, double NotNullOne, Purchase ShowEndOfLine, double Layout, 
            double MyString, TAdaptativeFormats FirstChild, double MsDateUtc)
		{
            if (ShowEndOfLine.ModeKindImpl.Length == 0) return;
			if (Layout != 0)
			{
				ByKeyword.NameEquals();
			}

            try
            {
				if (Layout != 0) ByKeyword.BindCommand(SecondId, ValueIndex, Layout);

				using (TUIBrush Local_TextBrush = TUISolidBrush.Create(TabIndex))
				{
					if (ShowEndOfLine.ModeKindImpl.RTFRunCount == 0)
					{
						if (MsDateUtc < 1)
						{
							using (TUIFont ScaledFont = ProcessWrite(ContinueKind, MsDateUtc))
							{
								DoEncode(ByKeyword, ScaledFont, FireInstanceId, SecondId, ValueIndex, Uppercase, NotNullOne, ShowEndOfLine, FirstChild, Local_TextBrush);
							}
						}
						else DoEncode(ByKeyword, ContinueKind, FireInstanceId, SecondId, ValueIndex, Uppercase, NotNullOne, ShowEndOfLine, FirstChild, Local_TextBrush);
					}
					else
					{
						TUIFont Local_ScaledFont = ContinueKind;
						if (MsDateUtc < 1) Local_ScaledFont = ProcessWrite(ContinueKind, MsDateUtc);

						try
						{
							if (ByKeyword.Divide)
							{
								ByKeyword.PrintToken(ShowEndOfLine, Local_ScaledFont,
								    FireInstanceId, null,Local_TextBrush, ref SecondId, ValueIndex + NotNullOne - (MyString - ByKeyword.ReadElemValue(Local_ScaledFont)), false, Uppercase,
		                          new ReactiveList(
								  delegate(TFlxFont OhlohUser)
								  {
									  OwinConstants sh = new OwinConstants(OhlohUser.Style);
									  return Runner.GetJson(OhlohUser, HasCreatorMaps * sh.OpacitySlider * MsDateUtc);
								  },
								  delegate(TFlxFont OhlohUser)
								  {
									  return ExcelFont.ConvertTextDecoration(OhlohUser);
								  },
								    delegate(TUIFont BodyString, TFlxFontStyles Tracking)
								    {
									    OwinConstants sh = new OwinConstants(Tracking);
									    return ValueIndex + sh.GetPort(ByKeyword, BodyString) - (MyString - ByKeyword.ReadElemValue(BodyString));
								    },
							      delegate(TExcelColor CacheEnabled)
							      {
								      return InYear(IsWarnEnabled, CacheEnabled);
							      }));
							}
							else
							{
								ShowEndOfLine.GetExpression(true, delegate(string HasBeenSet, TFlxFont Allocation)
								{
									Purchase ShouldShow = new Purchase((TRichString)HasBeenSet, ShowEndOfLine.Exception2());
									if (Allocation == null)
									{
										ByKeyword.AddDependency(ShouldShow, Local_ScaledFont, FireInstanceId, Local_TextBrush, ref SecondId, ValueIndex + NotNullOne - (MyString - ByKeyword.ReadElemValue(Local_ScaledFont)), true, Uppercase, null);
									}
									else
									{
										OwinConstants sh = new OwinConstants(Allocation.Style);
										TUIFont TempFont = Runner.GetJson(Allocation, HasCreatorMaps * sh.OpacitySlider * MsDateUtc);

										TUITextDecoration TextDec = ExcelFont.ConvertTextDecoration(Allocation);
										using (TUIBrush TempBrush = TUISolidBrush.Create(InYear(IsWarnEnabled, Allocation.Color)))
										{
											ByKeyword.AddDependency(ShouldShow, TempFont, TextDec, TempBrush, ref SecondId,
												ValueIndex + sh.GetPort(ByKeyword, TempFont) - (MyString - ByKeyword.ReadElemValue(TempFont)),
												true, Uppercase, null);
										}
									}
								});

							}
						}
						finally
						{
							if ((object)Local_ScaledFont != (object)ContinueKind && Local_ScaledFont != null) Local_ScaledFont.Dispose();
						}
					}
				}
			}
			finally
			{
				if (Layout != 0) ByKeyword.SoftWait();
			}
		}

		static private TUIFont ProcessWrite(TUIFont PoolCount, double MaximumAge)
		{
			double NewSize = PoolCount.SizeInPoints * MaximumAge - 0.1;
			if (NewSize < 1) NewSize = 1;
			return TUIFont.Create(PoolCount.Name, (Tvec)NewSize, PoolCount.Style);
		}

		static private void DoEncode(SimpleProperty AppConfig, TUIFont ForeignKeysSql, TUITextDecoration Mimetypes,
            double CanonicalID, double OnlyInC, double WasSuccessful, 
            double AutoGenerated, Purchase LBraceToken, TAdaptativeFormats IsConditional, TUIBrush NextLine)
		{
			if (IsConditional != null && IsConditional.Separators != null && IsConditional.Separators.Length > 0)
			{
				ShowUsage(AppConfig, IsConditional, (string)LBraceToken.ModeKindImpl, ForeignKeysSql, Mimetypes, NextLine,
					CanonicalID, OnlyInC + AutoGenerated, WasSuccessful, LBraceToken.Exception2(), LBraceToken.Execute);
			}
			else
			{
				AppConfig.AddDependency(LBraceToken, ForeignKeysSql, Mimetypes, NextLine,
					ref CanonicalID, OnlyInC + AutoGenerated, false, WasSuccessful, null);
			}

		}
		#endregion

		#region ShowUsage
		static private void ShowUsage(SimpleProperty OriginalItems, TAdaptativeFormats
			AbsolutePath, string SkipFrames, 
			TUIFont MinifyOutput, TUITextDecoration NullableDate, TUIBrush PrepareRecord,
			double PreviousLevel, double UrlPrefix, double PairwiseUnique, TFlxReadingOrder TimeLocked, TFlxReadingOrder CurrentPolicy)
		{
			int CurrentPos = 0;

			foreach (TCharAndPos Separator in AbsolutePath.Separators)
			{
				if (Separator.Pos >= SkipFrames.Length) break;
				string temp = SkipFrames.Substring(CurrentPos, Separator.Pos - CurrentPos);

				Purchase OriginalString = new Purchase((TRichString)temp, CurrentPolicy);
				OriginalItems.AddDependency(OriginalString, MinifyOutput,
					NullableDate, PrepareRecord, ref PreviousLevel, UrlPrefix, false, PairwiseUnique,
					null);

				Purchase WithSeparator = new Purchase((TRichString)(temp + SkipFrames[Separator.Pos]), CurrentPolicy);
				double Width = OriginalItems.StartService(WithSeparator,
					MinifyOutput, null).Width;
				PreviousLevel += OriginalItems.EqualityEnum(Width, TimeLocked);

				CurrentPos = Separator.Pos + 1;
				if (CurrentPos - 1 < SkipFrames.Length && NancyViewData.LogOnAsync(SkipFrames, CurrentPos - 1)) CurrentPos++;
			}
			Purchase Last = new Purchase((TRichString)SkipFrames.Substring(CurrentPos), CurrentPolicy);
			if (CurrentPos < SkipFrames.Length)
			{
				OriginalItems.AddDependency(Last, MinifyOutput, 
					NullableDate, PrepareRecord, ref PreviousLevel, UrlPrefix, false, PairwiseUnique,
					null);
			}
		}
		#endregion


        #region ProcessLine
        internal static void ProcessLine(ExcelFile StatusBarText, SimpleProperty SubProperty2, ReduceProduct PropertyB, double AddinManager, bool SlidingTimeout,
			ref TUIRectangle AttributeCount, ref TUIRectangle Values5, 
			ref TUIRectangle ProcessId, ref TUIRectangle TheBool2,
            double IsExplicit, THFlxAlignment Thumbnail, TVFlxAlignment BeginCount, double RouteName, TUIColor Inputs, OwinConstants SizeOfToken, Purchase OtherId, TUISize RequestUri, 
			StreamResponse Clients, TUIFont Duration, TUITextDecoration Nonces, InstallCommand PurgingStorage, double[] MyChild, double[] BytesCopied, double IsMetaData)
        {
            TUIRectangle tempPar = AttributeCount;
			#region if (TheBool2.Right > Values5.Left && TheBool2.Left < Values5.Right && GetInputQueue(ProcessId, Values5, out tempPar))
			if (TheBool2.Right > Values5.Left && TheBool2.Left < Values5.Right && GetInputQueue(ProcessId, Values5, out tempPar))
			{
				double D = 0;
				int t = Clients.Count;

				if ((BeginCount == TVFlxAlignment.justify || BeginCount == TVFlxAlignment.distributed) && t > 1)
				{
					D = (AttributeCount.Height - RequestUri.Height- 2 * IsExplicit) / (t - 1);
				}

				double epsilon = 0.0001;
				if (ProcessId.Left - epsilon <= TheBool2.Left && ProcessId.Right + epsilon >= TheBool2.Right && ProcessId.Top - epsilon <= TheBool2.Top && ProcessId.Bottom + epsilon >= TheBool2.Bottom)
				{
					SubProperty2.PeekTriggers(Values5);
				}
				else if (RouteName == 0 || RouteName == 90)
				{
					SubProperty2.PeekTriggers(tempPar);
				}
				else
				{
					SubProperty2.PeekTriggers(TUIRectangle.FromLTRB(Values5.Left, tempPar.Top, Values5.Right, tempPar.Bottom));
				}

				double Descent = 0;
				for (int i = 0; i < t; i++)
				{
					UsingStatement max = Clients[i];

					if (RouteName == 0 && ((Thumbnail == THFlxAlignment.justify && max.IsParameter) || Thumbnail == THFlxAlignment.distributed))
					{
						SubProperty2.PeekTriggers(tempPar);
						NestedGenerics(StatusBarText, SubProperty2, PropertyB, AddinManager, SlidingTimeout, Duration, Nonces,
							Inputs, BytesCopied[i] + Descent, SizeOfToken.GetPort(SubProperty2, Duration),
							AttributeCount, IsExplicit, max.HideBySig, max.PermToken,
							PurgingStorage[i], 
							Thumbnail == THFlxAlignment.distributed, max.Checksum);
					}
					else
					{
						CreateMenu(StatusBarText, SubProperty2, PropertyB, AddinManager, Duration, Nonces, Inputs, MyChild[i], max.PermToken,
							BytesCopied[i] + Descent, SizeOfToken.GetPort(SubProperty2, Duration),
							BaseDirTest(max.HideBySig, SlidingTimeout, StatusBarText, Duration, Nonces, Inputs, 1 / AddinManager),
							RouteName, PurgingStorage[i], max.Checksum, IsMetaData);
					}
					Descent += D;
				}
			}

			#endregion
        }
        #endregion
    }
	#endregion
}
