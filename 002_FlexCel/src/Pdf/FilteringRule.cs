/*
 * Collects the document's pages and writes the PDF page tree from them. TraceTest appends a page,
 * the annotation methods attach to the most recently added page, and brush and image calls pass
 * through to one shared LeafIndex. FindField writes the Pages node under PullRequest, then each
 * page object with its annotations, then calls IsDBNull; every page's AggregateId must be set by
 * then, because the Kids array is built from it. ReleaseHandle and InAnyState take 1-based page
 * numbers, while the indexer reads the list by zero-based position.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class FilteringRule : BadJob2
	{
		#region Variables
		private readonly List<HashSet> Symwriter; //don't allow external modification.
		/// <summary>
		/// Object number of the Pages node; FindField writes it and passes it to each page as its
		/// parent.
		/// </summary>
		internal int PullRequest;
		private readonly LeafIndex VarName;
		/// <summary>
		/// Next structure-parent number, handed out by AllRequired one page at a time.
		/// </summary>
		internal int IndexHint;
		#endregion

		#region Constructors
		internal FilteringRule(int KeepTemp, TextMarker SqlServer, bool YadisLocation, ScriptState IsNLogPresent)
		{
			Symwriter = new List<HashSet>();
			VarName = new LeafIndex(SqlServer, YadisLocation, IsNLogPresent);
			PullRequest = KeepTemp;
		}
		
		#endregion

		#region Public Methods

		internal void TraceTest(int EmailPrompt, int StateMachine, TPaperDimensions Ethnicity)
		{
			// Each page gets its own annotation list, and its ErrorList is registered with the
			// shared LeafIndex.
			HashSet Symnt = new HashSet(EmailPrompt,  new FakeInput(StateMachine, Ethnicity), new BindingType());
			Symwriter.Add(Symnt);
			VarName.FlushAsync(Symnt.ErrorList);
		}

		internal bool ReleaseHandle(int TestName)
		{
			// True for numbers outside 1..Count; with 3 pages, 0 and 4 are rejected and 3 is
			// accepted, which InAnyState then reads as Symwriter[2].
			return TestName < 1 || TestName > Symwriter.Count;
		}

		internal int InAnyState(int CaseSensitive)
		{
			if (ReleaseHandle(CaseSensitive)) PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, CaseSensitive, Symwriter.Count);
			return Symwriter[CaseSensitive - 1].AggregateId;
		}

		internal HashSet this[int DateTimeValue]
		{
			get
			{
				return Symwriter[DateTimeValue];
			}
		}

		public int IsDocumentType
		{
			get
			{
				return Symwriter.Count;
			}
		}


		internal void FindField(ResolveFlags IntValues, SetChannel RequestBody, HtmlOptions EndRegexType)
		{
			#region Common Properties
			BytesFormatter.AddNullType(RequestBody, IntValues, PullRequest);
			BadJob2.IsNextToMargin(IntValues);

			BadJob2.MatchArguments(IntValues, TPdfToken.TypeName, TPdfToken.PagesName);
			SetVersion(IntValues, RequestBody);
			BadJob2.CultureService(IntValues, TPdfToken.CountName, Symwriter.Count);

			LocationRegion.PushBack(IntValues, ObjectPool.TryRemoveRule(TPdfToken.ResourcesName));
			// The Resources entry is written on the Pages node from the shared LeafIndex;
			// OnKeyDown writes no Resources key for the pages themselves.
			VarName.IsManaged(IntValues, RequestBody, true);

			BadJob2.OnReconnecting(IntValues);
			BytesFormatter.MatchString(IntValues);
			#endregion

			// i holds the page count and j the position; both go to OnKeyDown for the annotation
			// checks, and each page's annotations are written straight after its page object.
			for (int i = Symwriter.Count, j = 0; j < i; j++ )
			{
				HashSet Symnt = Symwriter[j];
				LoggingLevel.OnKeyDown(IntValues, PullRequest, Symnt, EndRegexType, RequestBody, j, i, ref VarName.Prepare1);
				Symnt.StartLineKey.Sample(IntValues, RequestBody, this);
			}

			VarName.IsDBNull(IntValues, RequestBody);
		}

		private void SetVersion(ResolveFlags PrivateBinPath, SetChannel StreamId)
		{
			// The Kids array lists each page's AggregateId in list order, so Kids order is page
			// order.
			LocationRegion.PushBack(PrivateBinPath, ObjectPool.TryRemoveRule(TPdfToken.KidsName) + " " + ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
		
			for (int i = 0; i < Symwriter.Count; i++)
			{
				BytesFormatter.Test3655Case2(PrivateBinPath, Symwriter[i].AggregateId); //Extra space to leave the possibility of compress annotations with streams.
			}
			LocationRegion.PushBack(PrivateBinPath, ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
		}

		/// <summary>
		/// This method and the ones below it, up to CollapseText, pass straight through to the
		/// shared LeafIndex, some after unpacking a brush first.
		/// </summary>
		internal QueryOptions ProcessNext(ResolveFlags NullableDate, TFontMapping ImportFromFile, TUIFont LogFactory, bool ConventionPack, TFontEmbed Squirrel, TFontSubset SensorId, bool SnapshotTime, TPdfType GivenName, VenueResponse Formats, ref ConfigGraph PostField, bool Uptime, out double Statement)
		{
			return VarName.GetProcess(NullableDate, ImportFromFile, LogFactory, ConventionPack, Squirrel, SensorId, SnapshotTime, GivenName, Formats, ref PostField, Uptime, out Statement);
		}

		internal QueryOptions HasOwner(TFontMapping IsFinal, TUIFont Wanted, bool HasSymbols, TFontEmbed Bundle, TFontSubset OnFirstWrite, bool IsProbingOnly, TPdfType InitialType, VenueResponse Quality)
		{
			return VarName.GetLines5(IsFinal, Wanted, HasSymbols, Bundle, OnFirstWrite, IsProbingOnly, InitialType, Quality);
		}

		internal void PreCompute(ResolveFlags BoolPrimitive, TUIImage RawValue, System.IO.Stream LastModified, long ProxyUri, bool Members, TUIRectangle ArrayItemCount)
		{
			VarName.RespondNull(BoolPrimitive, RawValue, LastModified, ProxyUri, Members, ArrayItemCount);
		}

		internal void BuildKey(ResolveFlags Bounds, TUIHatchBrush CodeMappings)
		{
			// Only the hatch style and the foreground color reach LeafIndex.
			VarName.GetNativeCode(Bounds, CodeMappings.HatchStyle, CodeMappings.ForegroundColor);
		}

		internal void IsMacro(ResolveFlags BestPhoto, TUITextureBrush ViewportWidth, double[] ModelBinders)
		{
			VarName.GetRuntimeMain(BestPhoto, ViewportWidth.Image, ModelBinders);
		}

		internal void ProcessEvent(ResolveFlags LastCheckpoint, TUILinearGradientBrush IsShuttingDown, TUIRectangle StartKey, TUIRectangle AddDevices, string StateReason)
		{
			// Transparency is handled first in GetPacks. The gradient is then registered with
			// FieldFinder.Token and StartKey.Location as its point argument, where HandlerSetsFor
			// passes FieldFinder.FRAMEDATA and its own Filepath point.
			TUIColorBlend DumbName = IsShuttingDown.InterpolationColors;

			GetPacks(LastCheckpoint, StartKey, AddDevices, StateReason, DumbName);

			VarName.TryGetIndex(LastCheckpoint, FieldFinder.Token, DumbName, StartKey, StartKey.Location, AddDevices, StateReason);
		}

		/// <summary>
		/// Sets the alpha for a gradient fill, but only when the stop list is not empty and
		/// EnergyOffset is on. If every stop has alpha 255, nothing is written. If all stops share
		/// one alpha below 255, that value is set with no mask, so stops at 128,128 give Alpha 128.
		/// If the alphas differ, Alpha is 255 and a second gradient is built at the same positions,
		/// whose stops are gray with every channel equal to the old alpha: stops at 255 and 0
		/// become gray levels 255 and 0, and this result is passed as ColorPath.
		/// </summary>
		private void GetPacks(ResolveFlags DisposingField, TUIRectangle ErrorImagePath, TUIRectangle FaultedMessage, string EventType, TUIColorBlend DumbName)
		{
			int Posit = DumbName.Count;
			if (Posit > 0 && DisposingField.EnergyOffset)
			{
				int SourceOnlyColor = DumbName[0].Color.A;
				bool Found = SourceOnlyColor != 255;
				for (int i = 1; i < Posit; i++)
				{
					if (DumbName[i].Color.A != SourceOnlyColor)
					{
						// -1 marks mixed alphas for the branch below.
						SourceOnlyColor = -1;
						Found = true;
						break;
					}
				}
			
				if (Found)
				{
					int Alpha;
					VenuesResponse ColorPath;

					if (SourceOnlyColor == -1)
					{
						Alpha = 255;
						TUIColorBlend TargetS = new TUIColorBlend(DumbName.Count);
						for (int i = 0; i < DumbName.Count; i++)
						{
							TargetS[i] = new TUIGradientStop(DumbName[i].Position, TUIColor.FromArgb(DumbName[i].Color.A, DumbName[i].Color.A, DumbName[i].Color.A));
						}
						ColorPath = VarName.ToAbsoluteUrl(FieldFinder.Token, TargetS, ErrorImagePath, ErrorImagePath.Location, FaultedMessage, EventType, false).BracesInQuotes();
					}
					else
					{
						Alpha = SourceOnlyColor;
						ColorPath = new VenuesResponse(null, null); 
					}

					CollapseText(DisposingField, Alpha, TPdfToken.CommandSetAlphaBrush, ColorPath, OperationType.SingleModule(ErrorImagePath, true));
				}
			}
		}

		internal void HandlerSetsFor(ResolveFlags IsSprite, TUIPathGradientBrush IsSynchronized, TUIRectangle ScopeVariables, TUIRectangle NotNullOne, TPointF Filepath, string EpochNumber)
		{
			TUIColorBlend DumbName = IsSynchronized.InterpolationColors;
			GetPacks(IsSprite, ScopeVariables, NotNullOne, EpochNumber, DumbName);
			VarName.TryGetIndex(IsSprite, FieldFinder.FRAMEDATA, DumbName, ScopeVariables, Filepath, NotNullOne, EpochNumber);
		}

		internal void CollapseText(ResolveFlags Int64Null, int BottomFrames, TPdfToken ArchiveEvery, VenuesResponse Discount, string ShowIcon)
		{
			VarName.SimplifyMacros(Int64Null, BottomFrames, ArchiveEvery, Discount, ShowIcon);
		}

		internal void MovePointRight(double ModuleType, double NoSpellCheck, double ViewDispatcher, double WaitQueueSize, string LookupIndex)
		{
			// Annotations go to the last page added, and calls made before any TraceTest are
			// dropped without notice; FormatDocument and ShortAndInt follow the same rule.
			if (Symwriter.Count <= 0)
				return;

			Symwriter[Symwriter.Count - 1].StartLineKey.PointIsVertex(new MethodInput(ModuleType, NoSpellCheck, ViewDispatcher, WaitQueueSize, LookupIndex));
		}

		internal void FormatDocument(double Employee, double FormattedPhone, double IsRunning, double MapValue, int HasOverloads, double Content, double MemberMapping)
		{
			if (Symwriter.Count <= 0)
				return;

			Symwriter[Symwriter.Count - 1].StartLineKey.PointIsVertex(new FubuRuntime(Employee, FormattedPhone, IsRunning, MapValue, HasOverloads, Content, MemberMapping));
		}

		internal void ShortAndInt(double LeftExpression, double CurrentVal, double LBraceToken, double AbsoluteUrl, string CorType, TPdfCommentProperties ThreeSection)
		{
			if (Symwriter.Count <= 0)
				return;

			Symwriter[Symwriter.Count - 1].StartLineKey.PointIsVertex(new FieldAccessor(LeftExpression, CurrentVal, LBraceToken, AbsoluteUrl, CorType, ThreeSection));
		}

		internal HashSet InstallService(TPdfSignature WatermarkColor)
		{
			// ProcessMessage derives a list position from the signature and the page count, and
			// that position indexes the list with no further check.
			int Indx = HtmlOptions.ProcessMessage(WatermarkColor, Symwriter.Count);
			return Symwriter[Indx];
		}

		/// <summary>
		/// Gives the last page a structure-parent number only once. With IndexHint 0, the first
		/// call sets Components to 0 and IndexHint to 1, and later calls for that page change
		/// nothing. Like PassesSource, it needs at least one page, because an empty list makes the
		/// index -1 and the list throws.
		/// </summary>
		internal void AllRequired()
		{
			if (Symwriter[Symwriter.Count - 1].Components >= 0) return; //Scope already as parent.

			Symwriter[Symwriter.Count - 1].Components = IndexHint;
			IndexHint ++;
		}

		internal void PassesSource(int ServiceClient)
		{
			Symwriter[Symwriter.Count - 1].ReadOnlyField = ServiceClient;
		}

		#endregion
	}
}
