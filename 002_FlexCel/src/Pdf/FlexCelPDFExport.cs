/*
 * Collects the pages of a PDF being written and writes the page tree and each page object.
 * Heartbeat keeps an ordered list of ControllerBase entries, one per page, and a shared
 * ScriptCsArgs resource set that every page registers with. Annotations and structure ids are
 * always attached to the most recently added page, so callers must add a page with MapFrom before
 * adding anything to it. EndCreate writes the parent object, then each page through
 * ExitProcessor.WriteLongFixed, then that page's attached items, and finally the shared resources.
 */
using System;
using System.IO;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Private Classes

	/// <summary>
	/// Pairs a page's contents object id (DeftypeSym) with its paper dimensions (Rmeove);
	/// ExitProcessor reads both to write Contents and MediaBox.
	/// </summary>
	class Inflector
	{
		internal int DeftypeSym;
		internal TPaperDimensions Rmeove;

		internal Inflector(int CurrentVersion, TPaperDimensions CharacterSet)
		{
			DeftypeSym = CurrentVersion;
			Rmeove = CharacterSet;
		}
	}

	/// <summary>
	/// Per-page record: the page's object id, its contents and size, the items attached to it and
	/// its own BulkInserter, which is registered with the shared resources when the page is added.
	/// </summary>
	class ControllerBase
	{
		readonly int ObjectId;
		internal Inflector SourceStep;
		internal Grandchild IsAttached;
		internal BulkInserter TypeIconCache;

		/// <summary>
		/// -1 means no structure id has been given yet; GetSystemDir assigns one and WriteLongFixed
		/// writes StructParents only when it is 0 or more.
		/// </summary>
		internal int VIRTUAL = -1;
		/// <summary>
		/// Stays -1 until GetRawStats stores a value for the last page.
		/// </summary>
		internal int LastFlushed = -1;

		internal ControllerBase(int CreditCard, Inflector CornerRadius, Grandchild PixelGrid)
		{
			ObjectId = CreditCard;
			SourceStep = CornerRadius;
			IsAttached = PixelGrid;
			TypeIconCache = new BulkInserter();
		}

		internal int TaskIndexes { get { return ObjectId; } }
	}
	#endregion

	class Heartbeat : DateAuto
	{
		readonly List<ControllerBase> PageList;
		/// <summary>
		/// Object id of the parent object that EndCreate writes; each page writes it under
		/// ParentName.
		/// </summary>
		internal int SecondNameEnum;

		readonly ScriptCsArgs Resources;

		/// <summary>
		/// Next structure id to hand out; GetSystemDir increments it once for each page that
		/// receives an id.
		/// </summary>
		internal int YRepeat;

		internal Heartbeat(int Recover, GroupsSample ValuePlusTwo, bool EventId, ViewRenderer GetMethod)
		{
			PageList = new List<ControllerBase>();
			Resources = new ScriptCsArgs(ValuePlusTwo, EventId, GetMethod);
			SecondNameEnum = Recover;
		}


		/// <summary>
		/// Appends a page to the end of the list, so the order of calls fixes the page order in
		/// Kids and the 1-based numbers UseNLog accepts.
		/// </summary>
		internal void MapFrom(int ItemChanging, int BytesReceived, TPaperDimensions KindName)
		{
			ControllerBase B = new ControllerBase(ItemChanging, new Inflector(BytesReceived, KindName), new Grandchild());

			PageList.Add(B);
			Resources.IsSimpleEvent(B.TypeIconCache);
		}

		/// <summary>
		/// Returns true when the page number is invalid, that is outside 1..Count; with 3 pages, 0
		/// and 4 give true and 1 to 3 give false.
		/// </summary>
		internal bool GetTimeBefore(int DetailTable)
		{
			return (DetailTable > PageList.Count || DetailTable < 1);
		}

		/// <summary>
		/// Maps a 1-based page number to that page's object id, for example page 2 reads
		/// PageList[1]; invalid numbers raise ErrInvalidPageNumber.
		/// </summary>
		internal int UseNLog(int ProjectItems)
		{
			if (GetTimeBefore(ProjectItems))
				PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, ProjectItems, PageList.Count);

			return PageList[ProjectItems - 1].TaskIndexes;
		}

		/// <summary>
		/// Unlike UseNLog, this indexer is 0-based.
		/// </summary>
		internal ControllerBase this[int TheTextBox]
		{
			get { return PageList[TheTextBox]; }
		}


		internal void EndCreate(AsyncAction ModifierType, Return AlphaOnly, SomethingA HasUsers)
		{
			FadeInFunction.Unprocessed(AlphaOnly, ModifierType, SecondNameEnum);
			DateAuto.GetUserState(ModifierType);
			DateAuto.WriteIntPtr(ModifierType, TPdfToken.TypeName, TPdfToken.PagesName);

			// Kids is written before Count and Resources, and the page objects are written only
			// after this object is closed.
			WriteKids(ModifierType, AlphaOnly);
			DateAuto.Detect(ModifierType, TPdfToken.CountName, PageList.Count);
			Detail.Test3x1(ModifierType, TPdfTokens.GetString(TPdfToken.ResourcesName));
			Resources.FromBytes(ModifierType, AlphaOnly, true);
			DateAuto.NestedGenerics(ModifierType);
			FadeInFunction.PutAsString(ModifierType);

			int PageCount = PageList.Count;
			for (int k = 0; k < PageCount; k++)
			{
				ControllerBase CurrentPg = PageList[k];

				// AutoPk is passed by ref so each page continues from the value the previous page
				// left in it.
				ExitProcessor.WriteLongFixed(ModifierType, SecondNameEnum,
					CurrentPg, HasUsers, AlphaOnly, k, PageCount, ref Resources.AutoPk);

				CurrentPg.IsAttached.ReverseString(ModifierType, AlphaOnly, this);
			}

			Resources.LoadFunctions(ModifierType, AlphaOnly);
		}

		/// <summary>
		/// Writes the Kids array as one reference per page, in insertion order.
		/// </summary>
		void WriteKids(AsyncAction Virtual, Return ReplicaSetName)
		{
			Detail.Test3x1(Virtual, TPdfTokens.GetString(TPdfToken.KidsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));

			for (int i = 0; i < PageList.Count; i++)
			{
				FadeInFunction.InvalidateAll(Virtual, PageList[i].TaskIndexes);
			}

			Detail.Test3x1(Virtual, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		internal SymbolProvider SetSparse(
			AsyncAction ColorInLow, TFontMapping Conferences, TUIFont ShowMinimized, bool Caching, TFontEmbed TextForeground, TFontSubset AcceptWildcard, bool ParentNode, TPdfType DailyToken, Method ResourceId, ref ModelBind OrderId
			, bool CommitCalled
			, out double AdditionalInfo)
		{
			return Resources.MarkAsReadTest(
				ColorInLow, Conferences, ShowMinimized, Caching, TextForeground, AcceptWildcard, ParentNode,
				DailyToken, ResourceId, ref OrderId,
				CommitCalled,
				out AdditionalInfo);
		}

		internal SymbolProvider GetRuntimeMain(TFontMapping EncodedMacKey, TUIFont ScheduledItems, bool UpdateUrl, TFontEmbed CityType, TFontSubset Temperature, bool Deletetrigger, TPdfType OpenTime, Method SourcePath)
		{
			return Resources.BuildModule(EncodedMacKey, ScheduledItems, UpdateUrl, CityType, Temperature, Deletetrigger, OpenTime, SourcePath);
		}

		internal void EnumSamples(AsyncAction LinePosition, TUIImage MsDateUtc, Stream RefundAmount, long DivisibleBy, bool MetadataName, TUIRectangle ExtentHeight)
		{
			Resources.SetWhereClause(LinePosition, MsDateUtc, RefundAmount, DivisibleBy, MetadataName, ExtentHeight);
		}

		internal void LoadDialogRoot(AsyncAction ExceptionText, TUIHatchBrush Bodychassis)
		{
			Resources.BuildMap(ExceptionText, Bodychassis.HatchStyle, Bodychassis.ForegroundColor);
		}

		internal void BasicQuerying(AsyncAction Notifications, TUITextureBrush IsAtSafePoint, double[] BlogDate)
		{
			Resources.ShowVars(Notifications, IsAtSafePoint.Image, BlogDate);
		}

		internal void IsUpperCase(AsyncAction FilterString, TUILinearGradientBrush Phones, TUIRectangle ActiveDocument, TUIRectangle Permissions, string ImExplicit)
		{
			TUIColorBlend Combine = Phones.InterpolationColors;
			WriteGradientAlpha(FilterString, ActiveDocument, Permissions, ImExplicit, Combine);
			Resources.RemoveFolding(FilterString, PutUserData.Negation, Combine, ActiveDocument, ActiveDocument.Location, Permissions, ImExplicit);
		}

		/// <summary>
		/// Adds an alpha setting before a gradient fill when the blend has stops and
		/// IsOpen.OAuthVersion is set. Stops that all have alpha 255 need nothing. A shared alpha
		/// such as 128 is written directly with an empty AllocStatus. Stops whose alpha differs,
		/// such as 255 then 0, get a gray copy of the gradient instead, with alpha 255 passed
		/// along.
		/// </summary>
		void WriteGradientAlpha(AsyncAction IsOpen, TUIRectangle IsLiteral, TUIRectangle Rollovers, string MovementType, TUIColorBlend Combine)
		{
			int ColorCount = Combine.Count;
			if (ColorCount > 0 && IsOpen.OAuthVersion)
			{
				int GradientAlpha = Combine[0].Color.A;
				bool AlphaAvailable = GradientAlpha != 255;

				for (int i = 1; i < ColorCount; i++)
				{
					if (Combine[i].Color.A != GradientAlpha)
					{
						// -1 cannot clash with a real alpha, which is always in 0..255.
						GradientAlpha = -1; //Means alpha varies along the gradient.
						AlphaAvailable = true;
						break;
					}
				}

				if (AlphaAvailable)
				{
					int Alpha;
					AllocStatus SpriteImage;
					if (GradientAlpha == -1)
					{
						Alpha = 255;

						TUIColorBlend G = new TUIColorBlend(Combine.Count);

						for (int j = 0; j < Combine.Count; j++)
						{
							// Each stop becomes a gray whose three channels equal that stop's
							// alpha, so alpha 0 gives black and alpha 255 gives white, at the same
							// position.
							G[j] = new TUIGradientStop(Combine[j].Position, TUIColor.FromArgb(Combine[j].Color.A, Combine[j].Color.A, Combine[j].Color.A));
						}

						SpriteImage = Resources.TestUnsetArray(PutUserData.Negation, G, IsLiteral, IsLiteral.Location, Rollovers, MovementType, false).Test2x1x1();
					}
					else
					{
						Alpha = GradientAlpha;
						SpriteImage = new AllocStatus(null, null);
					}

					ReadX64Image(IsOpen, Alpha, TPdfToken.CommandSetAlphaBrush, SpriteImage, HmacAlgorithms.PushNS(IsLiteral, true));

				}
			}
		}


		internal void AddAfterStop(AsyncAction AnythingElse, TUIPathGradientBrush IsExecuting, TUIRectangle TheInt1, TUIRectangle ExitKind, TPointF ModifierToken, string CurrentHealth)
		{
			TUIColorBlend Combine = IsExecuting.InterpolationColors;
			WriteGradientAlpha(AnythingElse, TheInt1, ExitKind, CurrentHealth, Combine);
			Resources.RemoveFolding(AnythingElse, PutUserData.LineNode, Combine, TheInt1, ModifierToken, ExitKind, CurrentHealth);
		}

		internal void ReadX64Image(AsyncAction NewAction, int SecondOne, TPdfToken Clauses, AllocStatus SpriteImage, string Checkin)
		{
			Resources.ConvertAlias(NewAction, SecondOne, Clauses, SpriteImage, Checkin);
		}

		/// <summary>
		/// Attaches an item to the last page added; it does nothing when there are no pages yet,
		/// and the same holds for the next two methods.
		/// </summary>
		internal void PrepareEmit(double IsBsonDocument, double IsZero, double SupportsMeta, double SpaRoom14, string ContentFormat)
		{
			if (PageList.Count <= 0) return;
			PageList[PageList.Count - 1].IsAttached.MakePost(new DestDto(IsBsonDocument, IsZero, SupportsMeta, SpaRoom14, ContentFormat));
		}

		internal void OnScopeChanged(double Minute, double AutoShowDelay, double IsInValidState, double FontWeight, int PadCharacter, double LastError, double IsFromFile)
		{
			if (PageList.Count <= 0) return;
			PageList[PageList.Count - 1].IsAttached.MakePost(new Wrapper3(Minute, AutoShowDelay, IsInValidState, FontWeight, PadCharacter, LastError, IsFromFile));
		}

		internal void MatchLastAndBr(double TextEditor, double Verbose, double MinCount, double YadisLocation, string DefaultCursor, TPdfCommentProperties NeedTime)
		{
			if (PageList.Count <= 0) return;
			PageList[PageList.Count - 1].IsAttached.MakePost(new XorBlendOp(TextEditor, Verbose, MinCount, YadisLocation, DefaultCursor, NeedTime));
		}

		internal ControllerBase FixupElement(TPdfSignature BaseURI)
		{
			// The returned index is used as a 0-based index into the page list.
			int Index = SomethingA.IsRelativePath(BaseURI, PageList.Count);
			return PageList[Index];

		}

		/// <summary>
		/// Gives the last page a structure id only once: a later call for the same page keeps its
		/// first id. Needs at least one page.
		/// </summary>
		internal void GetSystemDir()
		{
			if (PageList[PageList.Count - 1].VIRTUAL >= 0) return;
			PageList[PageList.Count - 1].VIRTUAL = YRepeat;
			YRepeat++;
		}

		public int Metadata { get { return PageList.Count; } }

		/// <summary>
		/// Stores the value on the last page only, so it must be called while that page is still
		/// the latest; needs at least one page.
		/// </summary>
		internal void GetRawStats(int Variadic)
		{
			PageList[PageList.Count - 1].LastFlushed = Variadic;
		}
	}

	
	static class ExitProcessor
	{
		/// <summary>
		/// Writes one page object: type, parent reference, contents reference and MediaBox, then
		/// Annots when attached items exist, the page's own entries, and StructParents when an id
		/// was assigned.
		/// </summary>
		internal static void WriteLongFixed(AsyncAction SharedSet, int Fragment, ControllerBase IsWrapper, SomethingA IsInt64, Return Int32Value, int StatusLine, int ColorOutHigh, ref int HasNext)
		{
			FadeInFunction.Unprocessed(Int32Value, SharedSet, IsWrapper.TaskIndexes);
			DateAuto.GetUserState(SharedSet);

			DateAuto.WriteIntPtr(SharedSet, TPdfToken.TypeName, TPdfToken.PageName);
			DateAuto.Current(SharedSet, TPdfToken.ParentName, FadeInFunction.CommitChanges(Fragment));
			DateAuto.Current(SharedSet, TPdfToken.ContentsName, FadeInFunction.CommitChanges(IsWrapper.SourceStep.DeftypeSym));
			// Width and height are scaled by 72/100; for example a width of 850 gives 850 * 72 /
			// 100 = 612.
			DateAuto.Current(SharedSet, TPdfToken.MediaBoxName, TPdfTokens.GetString(TPdfToken.OpenArray) + "0 0 " + HmacAlgorithms.GetRank(IsWrapper.SourceStep.Rmeove.Width * 72d / 100d) +
				" " + HmacAlgorithms.GetRank(IsWrapper.SourceStep.Rmeove.Height * 72d / 100d) + TPdfTokens.GetString(TPdfToken.CloseArray));

			if (IsWrapper.IsAttached.TestSymbol(IsInt64, StatusLine, ColorOutHigh))
			{
				// Annotations are referenced only when TestSymbol reports something to write for
				// this page, given its index and the total page count.
				DateAuto.Current(SharedSet, TPdfToken.AnnotsName, IsWrapper.IsAttached.MultiFileWrite(SharedSet, Int32Value, IsInt64, StatusLine, ColorOutHigh));
			}

			IsWrapper.TypeIconCache.MaxAggregate(SharedSet, Int32Value, ref HasNext);

			if (IsWrapper.VIRTUAL >= 0)
			{
				DateAuto.Detect(SharedSet, TPdfToken.StructParentsName, IsWrapper.VIRTUAL);
			}

			DateAuto.NestedGenerics(SharedSet);
			FadeInFunction.PutAsString(SharedSet);
		}
	}
}
