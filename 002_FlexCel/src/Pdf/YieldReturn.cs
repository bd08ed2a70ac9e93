/*
 * Keeps the document's pages as a list of FileSystem records and writes them out with the Pages
 * dictionary. WriteToBuffer appends a page, and the calls that add items or numbering act on the
 * most recently added one. HttpContext writes the Pages dictionary with Kids and Count, then each
 * page through ManualEncoding and its own AsyncHelpers, then shared resources. Fonts, images and
 * brushes are delegated to the RuntimeOS in NoInlining. For gradients, TestVersion123 first adds
 * an alpha brush when the stops are translucent.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;


namespace FlexCel.Pdf
{
	/// <summary>
	/// One page record. Created returns the id given at construction, while CompileTasks and
	/// Inherited stay -1 until TryHandle or HasPrimDecls set them.
	/// </summary>
	internal class FileSystem
	{
		private readonly int DownloadUrl;
		internal int CompileTasks;
		internal int Inherited;

		internal ProdTypeB FirstChild;
		internal AsyncHelpers TheHttpMethod;
		internal Nested LogFilePath;

		internal FileSystem(int HasShopVerb, ProdTypeB NotEqual, AsyncHelpers IsToken)
		{
			DownloadUrl = HasShopVerb;
			FirstChild = NotEqual;
			TheHttpMethod = IsToken;
			LogFilePath = new Nested();
			Inherited = -1;
			CompileTasks = -1;
		}

		internal int Created
		{
			get { return DownloadUrl;}
		}
	}

	/// <summary>
	/// Holds the int and page dimensions passed to WriteToBuffer for that page.
	/// </summary>
	internal class ProdTypeB
	{
		internal int Cstyle;
		internal TPaperDimensions BrokenBrowsers;

		internal ProdTypeB(int Postcode, TPaperDimensions UnitPrice)
		{
			Cstyle = Postcode;
			BrokenBrowsers = UnitPrice;
		}
	}

	internal class YieldReturn:AQueryClause
	{
		/// <summary>
		/// Pages in insertion order; position i holds page number i + 1.
		/// </summary>
		private readonly List<FileSystem> HasRet;
		private readonly RuntimeOS NoInlining;
		internal int Rewriter;
		/// <summary>
		/// Counter for TryHandle: each page gets at most one number, 0, 1, 2 and so on, in the
		/// order TryHandle first reaches it.
		/// </summary>
		internal int WidthPattern = 0;

		/// <summary>
		/// FolderSize becomes Rewriter, the id given to Test0x0x0 for the Pages dictionary and
		/// passed to each page in HttpContext.
		/// </summary>
		internal YieldReturn(int FolderSize, DraftOrderItem AuthorCountry, bool DataType, ThingOne PrefixString)
		{
			HasRet = new List<FileSystem>();
			NoInlining = new RuntimeOS(AuthorCountry, DataType, PrefixString);
			Rewriter = FolderSize;
		}

		internal void WriteToBuffer(int ExprClassName, int FooBar, TPaperDimensions NSDiag)
		{
			FileSystem page = new FileSystem(ExprClassName, new ProdTypeB(FooBar, NSDiag), new AsyncHelpers());
			HasRet.Add(page);
			// The new page's Nested is handed to NoInlining as soon as the page is added.
			NoInlining.FakeMessage(page.LogFilePath);
		}

		internal bool ExceptionGuard(int FireTimestamp)
		{
			// True when the 1-based number is outside 1..Count. With 3 pages, 0 and 4 are rejected
			// and 1 to 3 are accepted.
			return FireTimestamp < 1 || FireTimestamp > HasRet.Count;
		}

		internal int VersionHeader(int FlipVertical)
		{
			if (ExceptionGuard(FlipVertical)) PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, FlipVertical, HasRet.Count);
			// Page numbers are 1-based, so number n reads element n - 1. The indexer below takes a
			// 0-based index instead.
			return HasRet[FlipVertical - 1].Created;
		}

		internal FileSystem this[int LastError]
		{
			get { return HasRet[LastError]; }
		}

		/// <summary>
		/// Writes and closes the Pages dictionary, with Kids, Count and Resources, before emitting
		/// any page, so every page id is already listed when its page follows. NoInlining.Display
		/// is passed by ref, so its value carries from one page to the next. AddResources runs only
		/// after the last page.
		/// </summary>
		internal void HttpContext(ComponentDTO FormattingMode, CatchClause Frontbrakes, LoggingFeature LastChangeDate)
		{
			GeneralDTO.Test0x0x0(Frontbrakes, FormattingMode, Rewriter);
			AQueryClause.RegisterLocal(FormattingMode);
			AQueryClause.IsComAttribute(FormattingMode, TPdfToken.TypeName, TPdfToken.PagesName);

			BeforeSelf(FormattingMode, Frontbrakes);

			AQueryClause.TryGetIndex(FormattingMode, TPdfToken.CountName, HasRet.Count);
			SeatsReserved.DeleteFold2(FormattingMode, TGsubTable.IsVisible(TPdfToken.ResourcesName));
			NoInlining.CreateProfile(FormattingMode, Frontbrakes, true);
			AQueryClause.FindMembers(FormattingMode);
			GeneralDTO.CreatePointer(FormattingMode);

			int CountBox = HasRet.Count;
			for (int i = 0; i < CountBox; i++)
			{
				FileSystem page = HasRet[i];

				ManualEncoding.AllHeaderKeys(FormattingMode, Rewriter, page, LastChangeDate, Frontbrakes, i, CountBox, ref NoInlining.Display);

				page.TheHttpMethod.ToDocument(FormattingMode, Frontbrakes, this);
			}
			NoInlining.AddResources(FormattingMode, Frontbrakes);
		}

		private void BeforeSelf(ComponentDTO IsImportant, CatchClause BlargMinus2)
		{
			// Kids lists each page's Created id between raw array brackets, in list order.
			SeatsReserved.DeleteFold2(IsImportant, TGsubTable.IsVisible(TPdfToken.KidsName) + " " + TGsubTable.IsVisible(TPdfToken.OpenArray));

			for (int i = 0; i < HasRet.Count; i++)
			{
				GeneralDTO.GetJobNames(IsImportant, HasRet[i].Created);
			}
			SeatsReserved.DeleteFold2(IsImportant, TGsubTable.IsVisible(TPdfToken.CloseArray));
		}

		internal ContentTypes AddFunction(ComponentDTO LookupIndex, TFontMapping CompileUnits, TUIFont TestContext, bool GuidId, TFontEmbed WeeklyToken, TFontSubset Paused, bool TextLength, TPdfType IsCount, Constructor Patterns, ref RegExNode IndexSize, bool AdditionalInfo, out double SchedulerName)
		{
			return NoInlining.AtomNonDigits(LookupIndex, CompileUnits, TestContext, GuidId, WeeklyToken, Paused, TextLength, IsCount, Patterns, ref IndexSize, AdditionalInfo, out SchedulerName);
		}

		internal ContentTypes AddOrOverwrite(TFontMapping Precedence, TUIFont Signum, bool IntoVariable, TFontEmbed FavoriteCheese, TFontSubset Standalone, bool RunningSince, TPdfType TheInt2, Constructor JoinConditions)
		{
			 return NoInlining.OnLaunched(Precedence, Signum, IntoVariable, FavoriteCheese, Standalone, RunningSince, TheInt2,JoinConditions);
		}

		internal void NewLines1(ComponentDTO WhenEmpty, TUIImage AppVirtualPath, Stream TryEnd, long RotationY, bool DateTime2, TUIRectangle EmailValidator)
		{
			NoInlining.AsWriteAll(WhenEmpty, AppVirtualPath, TryEnd, RotationY, DateTime2, EmailValidator);
		}

		internal void SizeRequest(ComponentDTO Traits, TUIHatchBrush PromptText)
		{
			NoInlining.OpenMethod(Traits, PromptText.HatchStyle, PromptText.ForegroundColor);
		}

		internal void ComputeStart(ComponentDTO DummyParameter, TUITextureBrush CreationTime, double[] HasSymbols)
		{ 
			NoInlining.LogReplyError(DummyParameter, CreationTime.Image, HasSymbols);
		}

		internal void ShouldBeEmpty(ComponentDTO RefNum, TUILinearGradientBrush InterfaceName, TUIRectangle OptionalInt, TUIRectangle BeforeRequest, string TableEndpoint)
		{
			// The alpha part is set up before the colour gradient. Linear gradients pass
			// TestTimeZone and the rectangle's own Location, while SendHelpPage passes ServerLock
			// and a given point.
			TUIColorBlend blend = InterfaceName.InterpolationColors;
			TestVersion123(RefNum, OptionalInt, BeforeRequest, TableEndpoint, blend);
			NoInlining.GetDisplayName(RefNum, CopyDataStruct.TestTimeZone, blend, OptionalInt, OptionalInt.Location, BeforeRequest, TableEndpoint);
		}

		/// <summary>
		/// Adds an alpha brush only when RemoteUrl is set and the blend has stops. If every stop
		/// shares one alpha, such as 128, that value is used with an empty NulloBehavior; an alpha
		/// of 255 on all stops writes nothing. Stops with differing alphas instead get alpha 255
		/// and a grey blend built from each stop's alpha, so alpha 64 becomes colour (64, 64, 64).
		/// </summary>
		private void TestVersion123(ComponentDTO ItemsInflight, TUIRectangle QuotedName, TUIRectangle InsertBanner, string LessThan, TUIColorBlend Engine)
		{
			int GlobalUrl = Engine.Count;
			if (GlobalUrl > 0)
			{
				if (ItemsInflight.RemoteUrl)
				{
					int count = Engine[0].Color.A;
					bool alphaReplace = count != 255;
					for (int i = 1; i < GlobalUrl; i++)
					{
						if (Engine[i].Color.A != count)
						{
							// A value of -1 marks mixed alphas; the loop stops at the first stop
							// that differs from stop 0.
							count = -1;
							alphaReplace = true;
							break;
						}
					}

					if (alphaReplace)
					{
						int alpha;
						NulloBehavior alphaGS;
						if (count == -1)
						{
							alpha = 255;
							TUIColorBlend alphaBlend = new TUIColorBlend(Engine.Count);
							for (int i = 0; i < Engine.Count; i++)
							{
								alphaBlend[i] = new TUIGradientStop(Engine[i].Position, TUIColor.FromArgb(Engine[i].Color.A, Engine[i].Color.A, Engine[i].Color.A));
							}
							alphaGS = NoInlining.GetInsideThing(CopyDataStruct.TestTimeZone, alphaBlend, QuotedName, QuotedName.Location, InsertBanner, LessThan, false).IsInMemory();
						}
						else
						{
							alpha = count;
							alphaGS = new NulloBehavior(null, null);
						}
						RenameFile(ItemsInflight, alpha, TPdfToken.CommandSetAlphaBrush, alphaGS, JsonSchemaNode.SetIsUsed(QuotedName, true));
					}
				}
			}
		}

		internal void SendHelpPage(ComponentDTO GoBackToStart, TUIPathGradientBrush TomorrowLower, TUIRectangle Forwarders, TUIRectangle Descendents, TPointF IsEmail, string MaxLevel)
		{
			TUIColorBlend blend = TomorrowLower.InterpolationColors;
			TestVersion123(GoBackToStart, Forwarders, Descendents, MaxLevel, blend);
			NoInlining.GetDisplayName(GoBackToStart, CopyDataStruct.ServerLock, blend, Forwarders, IsEmail, Descendents, MaxLevel);
		}

		internal void RenameFile(ComponentDTO AdjustTime, int AutoShowDelay, TPdfToken StreamsToSend, NulloBehavior Favorited, string CryptoKeyStore)
		{
			NoInlining.GetTypeInfo(AdjustTime, AutoShowDelay, StreamsToSend, Favorited,CryptoKeyStore);
		}

		internal void IsAddEvent(double EndColumn, double PipelineHooks, double FieldDirection, double BaseStream, string OtherGuid)
		{
			// Each of these three methods attaches a new item to the last page's AsyncHelpers and
			// does nothing when no page exists yet.
			if (HasRet.Count <= 0) return;
			HasRet[HasRet.Count - 1].TheHttpMethod.GetByOffset(new TLayoutTable(EndColumn, PipelineHooks, FieldDirection, BaseStream, OtherGuid));
		}

		internal void UpdateMetadata(double DateTimeField, double TrackingLink, double PrimaryKeySql, double RelativePath, int OfType, double ShowIcon, double NullObject)
		{
			if (HasRet.Count <= 0) return;
			HasRet[HasRet.Count - 1].TheHttpMethod.GetByOffset(new SparkleGitBin(DateTimeField, TrackingLink, PrimaryKeySql, RelativePath, OfType, ShowIcon, NullObject));
		}

		internal void IntersectEdges(double SchemaSet, double IsListening, double Weights, double Comparison, string ShowLines, TPdfCommentProperties AccessToken)
		{
			if (HasRet.Count <= 0) return;
			HasRet[HasRet.Count - 1].TheHttpMethod.GetByOffset(new  EquatableModel (SchemaSet, IsListening, Weights, Comparison, ShowLines,AccessToken));
		}

		internal FileSystem MoveArea(TPdfSignature ShadowSize)
		{
			// The value from ToByteArray is used directly as a 0-based index into the page list.
			int BlocksLayer = LoggingFeature.ToByteArray(ShadowSize, HasRet.Count);
			return HasRet[BlocksLayer];
		}
		internal void TryHandle()
		{
			// Needs at least one page. A page that already has a number keeps it, and WidthPattern
			// is not advanced.
			if (HasRet[HasRet.Count - 1].CompileTasks >= 0) return;
			HasRet[HasRet.Count - 1].CompileTasks = WidthPattern++;
		}
		public int SiteUrl { get { return HasRet.Count; } }

		internal void HasPrimDecls(int CollectionName)
		{
			HasRet[HasRet.Count - 1].Inherited = CollectionName;
		}
	}
}
