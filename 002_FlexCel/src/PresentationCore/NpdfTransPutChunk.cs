using System;
using System.Collections.Generic;
using FlexCel.Core;

#if (WPF || WINDOWS_UWP)
using FlexCel.PresentationCore;

namespace FlexCel.PresentationCore
#else
using System.Drawing;

namespace FlexCel.Pdf
#endif
{
	#region Private Classes
	internal class IconLoader
	{
		internal int JustADecimal
		{
			get{return SsaForm;}
		}

		internal SecretStore AsyncOneWay;
		internal ServiceSuspend OrigSeq;
		internal int CmdLineArgsVar = -1;
		internal UniquePolicy KeptRecords;
		internal int GettingContent = -1;

		private readonly int SsaForm;
		internal IconLoader(int SomeCoolValues, SecretStore IsFinal, ServiceSuspend Opener)
		{
			SsaForm = SomeCoolValues;
			AsyncOneWay = IsFinal;
			OrigSeq = Opener;
			KeptRecords = new UniquePolicy();
		}
	}

	internal class SecretStore
	{
		internal int PocoChild;
		internal TPaperDimensions MinLine;

		internal SecretStore(int RegisterText, TPaperDimensions Neighborhood)
		{
			PocoChild = RegisterText;
			MinLine = Neighborhood;
		}
	}

	#endregion

	internal class TimerType:BrowserFixture
	{
		private readonly List<IconLoader> CellRenderer;
		internal int MapRaw;
		internal int PlatformTags;
		private readonly MethodRefSig Invisible;

		internal TimerType(int ParentProperty, IndexOption IsThis, bool IsDisabled, ServerThread NavigateUri)
		{
			CellRenderer = new List<IconLoader>();
			Invisible = new MethodRefSig(IsThis, IsDisabled, NavigateUri);
			MapRaw = ParentProperty;
		}


		internal void AddSnapshot(int Steppers, int IsBinary, TPaperDimensions TempDirectory)
		{
			IconLoader s = new IconLoader(Steppers, new SecretStore(IsBinary, TempDirectory), new ServiceSuspend());
					
			CellRenderer.Add(s);
			Invisible.OrDefault(s.KeptRecords);
		}

		internal bool WhenPaused(int ThreeSection)
		{
			return ThreeSection < 1 || ThreeSection > CellRenderer.Count;
		}


		internal int GetField(int HistorySize)
		{
			if (WhenPaused(HistorySize)) 
				PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, HistorySize, CellRenderer.Count);

			return CellRenderer[HistorySize - 1].JustADecimal;
		}

		internal IconLoader this[int CompareToValue]
		{
			get
			{
				return CellRenderer[CompareToValue];
			}
		}

		internal void GetCastType(RefundStatus TildeToken, TokenRegistry ValueProvider, CV_Line BatchSize)
		{
		
			ListItemData.ParseTo(ValueProvider, TildeToken, MapRaw);
			ResumeTriggers(TildeToken);
			DeleteCore(TildeToken, TPdfToken.TypeName, TPdfToken.PagesName);
			MatchValue(TildeToken, ValueProvider);

			ClearBit(TildeToken, TPdfToken.CountName, CellRenderer.Count);

			MisfireJob.AddJobListener(TildeToken, TPdfTokens.GetString(TPdfToken.ResourcesName));

			Invisible.WpfDoEvents(TildeToken, ValueProvider, true);

			ApplyDefaults(TildeToken);

			ListItemData.GetNextBatch(TildeToken);
			int Count = CellRenderer.Count;

			for (int i = 0; i < Count; i++)
			{
				
				IconLoader p = CellRenderer[i];
				
					TagReader.GetRole(TildeToken, MapRaw, p, BatchSize, ValueProvider, i, Count, ref Invisible.BackendError);

					
				p.OrigSeq.IntValueConst(TildeToken, ValueProvider, this);

			}
	
			Invisible.PutIfAbsent(TildeToken, ValueProvider);

		}

		private void MatchValue(RefundStatus OriginalString, TokenRegistry CausedBy)
		{

			MisfireJob.AddJobListener(OriginalString, TPdfTokens.GetString(TPdfToken.KidsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
			int Count = CellRenderer.Count;
			for (int i = 0; i < Count; i++)
			{
				ListItemData.Require(OriginalString, CellRenderer[i].JustADecimal);
			}
			MisfireJob.AddJobListener(OriginalString, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		internal DockingManager JTokenToString(RefundStatus TestDataFile, TFontMapping TotalBytes, TUIFont ClientPassword, bool PostRequest, TFontEmbed RememberMe, TFontSubset PingWindow, bool Immortal, TPdfType ObjectType, LeafVFTPath TestUtterances, ref TargetWithISet ListItemText, bool Transparent, out double Window)
		{
			return Invisible.TestCopy(TestDataFile, TotalBytes, ClientPassword, PostRequest, RememberMe, PingWindow, Immortal, ObjectType, TestUtterances, ref ListItemText, Transparent, out Window);
		}


		internal DockingManager GetDirective(TFontMapping ProcessId, TUIFont RewriteHtml, bool Notnull, TFontEmbed DatabaseReset, TFontSubset UpdateObject, bool StopOnEof, TPdfType IsChildContext, LeafVFTPath Elements)
		{
			return Invisible.TestEnumName(ProcessId, RewriteHtml, Notnull, DatabaseReset, UpdateObject, StopOnEof, IsChildContext, Elements);
		}

		internal void OverrideMethod(RefundStatus DailyToken, TUIImage AllowsAmount, System.IO.Stream SelectionBrush, long DepartureTime, bool TopBlock, TUIRectangle LayoutName)
		{
			Invisible.GetSpaces(DailyToken, AllowsAmount, SelectionBrush, DepartureTime, TopBlock, LayoutName);
		}

		internal void GetChain(RefundStatus Partition, TUIHatchBrush ConsumedData)
		{
			Invisible.TestElemMatch(Partition, ConsumedData.HatchStyle, ConsumedData.ForegroundColor);
		}


		internal void ArrayConstant(RefundStatus VersionMajor, TUITextureBrush IsPartialPart, Double[] FillShape)
		{
			Invisible.CreateLines(VersionMajor, IsPartialPart.Image, FillShape);
		}

		internal void GetActionName(RefundStatus IdeTokenCache, TUILinearGradientBrush SearchTerm, TUIRectangle DocumentHeight, TUIRectangle IsLcid, string DataSize)
		{
			TUIColorBlend ic = SearchTerm.InterpolationColors;
			NotOperator(IdeTokenCache, DocumentHeight, IsLcid, DataSize, ic);

			Invisible.DeleteFiles(IdeTokenCache, ModuleKind.HalfBlock, ic, DocumentHeight, DocumentHeight.Location, IsLcid, DataSize);
		}

		private void NotOperator(RefundStatus DefaultValue, TUIRectangle DefaultCharset, TUIRectangle IndexFilePath, string RequiredArity, TUIColorBlend CurrentEntries)
		{
			int Count = CurrentEntries.Count;
			
			if (Count > 0 && DefaultValue.MetaObject)
			{
				Int32 alpha = CurrentEntries[0].Color.A;
				Boolean drawMask = alpha != 255;

				for (int i = 1; i < Count; i++)
				{
					if (CurrentEntries[i].Color.A != alpha)
					{
						alpha = -1;
						drawMask = true;
						break;
					}
				}

				if (drawMask)
				{
					int opacity;
					BigDecimalOps angles;

					if (alpha == -1)
					{
						opacity = 255;
						TUIColorBlend newColors = new TUIColorBlend(CurrentEntries.Count);
						for (int i = 0; i < CurrentEntries.Count; i++)
							newColors[i] = new TUIGradientStop(CurrentEntries[i].Position, TUIColor.FromArgb(CurrentEntries[i].Color.A, CurrentEntries[i].Color.A, CurrentEntries[i].Color.A));

						angles = Invisible.BoxedArguments(ModuleKind.HalfBlock, newColors, DefaultCharset, DefaultCharset.Location, IndexFilePath, RequiredArity, false).GetPoints6();
					}
					else
					{
						opacity = alpha;
						angles = new BigDecimalOps(null, null);
					}

					IsSassOrScss(DefaultValue, opacity, TPdfToken.CommandSetAlphaBrush, angles, SourceMethod.IsSimpleWord(DefaultCharset, true));
				}
			}
		}

		internal void RaiseEvents(RefundStatus ToolLayer, TUIPathGradientBrush Abbreviated, TUIRectangle Values3, TUIRectangle CrossStreet, TPointF Schemas, string Accuracy)
		{
			TUIColorBlend ic = Abbreviated.InterpolationColors;
			NotOperator(ToolLayer, Values3, CrossStreet, Accuracy, ic);

			Invisible.DeleteFiles(ToolLayer, ModuleKind.InSingleQuote, ic, Values3, Schemas, CrossStreet, Accuracy);
		}


		internal void IsSassOrScss(RefundStatus DBPassword, int PortType, TPdfToken CompleteCalled, BigDecimalOps MaxPoolSize, string Member4)
		{
			Invisible.IndexOfKey(DBPassword, PortType, CompleteCalled, MaxPoolSize, Member4);
		}

		internal void WriteInt64(Double CartIdReprompt, Double ByExpressions, Double AllStreams, Double LastLineNumber, string QuitMenuItem)
		{
			if (CellRenderer.Count > 0)
				CellRenderer[CellRenderer.Count - 1].OrigSeq.EndpointForNew(new CsvQuotingMode(CartIdReprompt, ByExpressions, AllStreams, LastLineNumber, QuitMenuItem));
		}

		internal void IsKnownPath(Double ServicePoint, Double CopyState, Double Breakpoints, Double SpaRoom11, int LBraceToken, Double Participant, Double CaretBlinkTime)
		{
			if (CellRenderer.Count > 0)
				CellRenderer[CellRenderer.Count - 1].OrigSeq.EndpointForNew(new _Default(ServicePoint, CopyState, Breakpoints, SpaRoom11, LBraceToken, Participant, CaretBlinkTime));
		}

		internal void OnBeginClose(Double ValueInt, Double JobStoreClass, Double DebugMessages, Double Referrer, string OAuthChannel, TPdfCommentProperties RoleName)
		{
			if (CellRenderer.Count > 0)
				CellRenderer[CellRenderer.Count - 1].OrigSeq.EndpointForNew(new MsSqlDialect(ValueInt, JobStoreClass, DebugMessages, Referrer, OAuthChannel, RoleName));
		}

		internal IconLoader MinLength(TPdfSignature CallConcierge)
		{
			int PageIx = CV_Line.MarkFoldStart(CallConcierge, CellRenderer.Count);
			return CellRenderer[PageIx];
		}

		internal void DoBigTest()
		{
			if (CellRenderer[CellRenderer.Count - 1].CmdLineArgsVar >= 0) return;
			CellRenderer[CellRenderer.Count - 1].CmdLineArgsVar = PlatformTags;
			PlatformTags++;

		}

		public int TheInt1 => CellRenderer.Count;

		internal void GetDataForSpan(int ReadRole)
		{
			CellRenderer[CellRenderer.Count - 1].GettingContent = ReadRole;
		}

	}
}
