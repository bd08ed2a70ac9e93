/*
 * Keeps the page tree: one RoundFunction per page with its object number, content reference, paper
 * size, annotation list and structure index. OneRowTable collects the pages in order and sends
 * resource and brush work to a shared LATextReader. DeleteAll writes the Pages node, the shared
 * resources, then every page through ShellExecutor.GetDbPathHash and its annotations, and finally
 * any remaining resource objects. Methods that add annotations or set structure indices always act
 * on the last page added, so they only make sense after IsWrappedBy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
	/// <summary>
	/// WriteOnly is the page's own object number, exposed as IsPartial. Converted and FullName use
	/// -1 to mean "not assigned".
	/// </summary>
	class RoundFunction
	{
		internal MetadataTable Automatic;
		
		internal CommonTypes HZZTerms;
		
		internal PpidGeneration TotalLength;
		internal int Converted = -1; //struct parent int self
		internal int FullName = -1; //struct parent index
		private readonly int WriteOnly;

		internal RoundFunction(int UserMapper, MetadataTable ImportPaths, CommonTypes IsMacro)
		{
			WriteOnly = UserMapper;
			Automatic = ImportPaths;
			HZZTerms = IsMacro;
			TotalLength = new PpidGeneration();
		}

		internal int IsPartial { get { return WriteOnly; } }
	}

	/// <summary>
	/// FilterType is the object number of the page contents, and Users is the paper size that
	/// becomes the MediaBox.
	/// </summary>
	class MetadataTable
	{
		internal int FilterType;
		internal TPaperDimensions Users;
		
		internal MetadataTable(int EditMode, TPaperDimensions DelegateType)
		{
			FilterType = EditMode;
			Users = DelegateType;
		}
	}

	class OneRowTable : TypeDefTable
	{
		/// <summary>
		/// Pages in the order they were added. Their position gives the page number, which is
		/// 1-based in SetGroups and 0-based in the indexer.
		/// </summary>
		private readonly List<RoundFunction> AppId;
		internal int MaxAge;
		private readonly LATextReader Defaults;
		/// <summary>
		/// The next structure-parent index to hand out. ColumnName16 advances it.
		/// </summary>
		internal int Generic;

		internal OneRowTable(int CanSet, SpinOrbital CheckSum, bool ImageUrl, HtmlResponse OPIdentifier)
		{
			AppId = new List<RoundFunction>();
			Defaults = new LATextReader(CheckSum, ImageUrl, OPIdentifier);
			MaxAge = CanSet;
		}

		/// <summary>
		/// Registers the new page's TotalLength with the shared resource writer so it is tracked
		/// together with the other pages.
		/// </summary>
		internal void IsWrappedBy(int OfType, int IsProtected, TPaperDimensions BeginLine)
		{
			RoundFunction NewPage = new RoundFunction(OfType, new MetadataTable(IsProtected, BeginLine), new CommonTypes());
			AppId.Add(NewPage);

			Defaults.IsAlive(NewPage.TotalLength);
		}

		/// <summary>
		/// True for page numbers outside 1..Count. With 3 pages, 0 and 4 are rejected and 1 to 3
		/// are accepted.
		/// </summary>
		internal bool WriteBson(int StartYear)
		{
			return StartYear < 1 || StartYear > AppId.Count;
		}

		internal int SetGroups(int HasBeenSeeked)
		{
			if (WriteBson(HasBeenSeeked))
				PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, HasBeenSeeked, AppId.Count);
			return AppId[HasBeenSeeked - 1].IsPartial;
		}

		internal RoundFunction this[int ResourceId]
		{
			get { return AppId[ResourceId]; }
		}

		/// <summary>
		/// The Pages node is written under MaxAge, and every page is written with MaxAge as its
		/// parent. Defaults.DurableField is passed by reference through all the page writes, so
		/// each page sees the value left by the one before.
		/// </summary>
		internal void DeleteAll(BaseSource UnderlyingName, AnyActionMatch PropertyMaps, Launchpad StopOnEof)
		{
			//Header
			TagController.UploadTextFile(PropertyMaps, UnderlyingName, MaxAge);

			RunAsPrompt(UnderlyingName);
			ToNative(UnderlyingName, TPdfToken.TypeName, TPdfToken.PagesName);
			GetLineIndent(UnderlyingName, PropertyMaps);
			GetLeaseId(UnderlyingName, TPdfToken.CountName, AppId.Count);

			//Resources
			BoxedDateTime.SetProcedures(UnderlyingName, TPdfTokens.GetString(TPdfToken.ResourcesName));
			Defaults.UpdateMany(UnderlyingName, PropertyMaps, true);
			IsNegative(UnderlyingName);

			TagController.IsInvocable(UnderlyingName);

			int PageCount = AppId.Count;

			//Pages
			for (int i = 0; i < PageCount; i++)
			{
				RoundFunction CurrentPage = AppId[i];
				ShellExecutor.GetDbPathHash(UnderlyingName, MaxAge, CurrentPage, StopOnEof, PropertyMaps, i, PageCount, ref Defaults.DurableField);
				CurrentPage.HZZTerms.GetHandle(UnderlyingName, PropertyMaps, this);
			}

			Defaults.TestMethodName(UnderlyingName, PropertyMaps);
		}

		/// <summary>
		/// Lists each page's object number in insertion order, which decides the document's page
		/// order.
		/// </summary>
		private void GetLineIndent(BaseSource IsoDateUtc, AnyActionMatch ToPath)
		{
			BoxedDateTime.SetProcedures(IsoDateUtc, TPdfTokens.GetString(TPdfToken.KidsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < AppId.Count; i++)
			{
				TagController.AsReadCommand(IsoDateUtc, AppId[i].IsPartial);
			}
			BoxedDateTime.SetProcedures(IsoDateUtc, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		/// <summary>
		/// Font and image handling is passed straight to the shared LATextReader. These wrappers
		/// add no logic of their own.
		/// </summary>
		internal IndexedColumn GetArrayRank(BaseSource RBracketToken, TFontMapping Subscriptions, TUIFont ScfEnergy, bool BooleanValue, TFontEmbed FavoriteSiteId, TFontSubset FooDependency, bool CursorPosition, TPdfType JobType, AttrManyRegSym NoSkipPrompt, ref MongoMinKey IsSparse, bool Decimal1, out double IsCount)
		{
			return Defaults.GetElementType(RBracketToken, Subscriptions, ScfEnergy, BooleanValue, FavoriteSiteId, FooDependency, CursorPosition, JobType, NoSkipPrompt, ref IsSparse, Decimal1, out IsCount);
		}

		internal IndexedColumn ProcessMessage(TFontMapping GitRepoRoot, TUIFont NewLineChars, bool Manager, TFontEmbed SelectAny, TFontSubset ShowRoot, bool IsObsolete, TPdfType DispatchIntent, AttrManyRegSym DummyParameter)
		{
			return Defaults.SetSnapshot(GitRepoRoot, NewLineChars, Manager, SelectAny, ShowRoot, IsObsolete, DispatchIntent, DummyParameter);
		}

		internal void SkipAssembly(BaseSource UseRegex, TUIImage LocalName, Stream CorModule2, long TextContent, bool CustomKeys, TUIRectangle SomeCoolValue)
		{
			Defaults.OnDispose(UseRegex, LocalName, CorModule2, TextContent, CustomKeys, SomeCoolValue);
		}

		internal void FlushAll(BaseSource ParentControls, TUIHatchBrush ItemsSource)
		{
			Defaults.SignOutAll(ParentControls, ItemsSource.HatchStyle, ItemsSource.ForegroundColor);
		}

		internal void LogEvent(BaseSource FirstRun, TUITextureBrush FilteredItems, double[] NullPointer)
		{
			Defaults.LoadLayout(FirstRun, FilteredItems.Image, NullPointer);
		}

		/// <summary>
		/// LookupClassMap runs first so that any alpha brush is written before the colour gradient.
		/// The gradient starts at the rectangle's Location.
		/// </summary>
		internal void ActiveFormTest(BaseSource MinVersion, TUILinearGradientBrush RunningSince, TUIRectangle LineHeight, TUIRectangle ManagedType, string Profile)
		{
			TUIColorBlend ColorBlend = RunningSince.InterpolationColors;
			LookupClassMap(MinVersion, LineHeight, ManagedType, Profile, ColorBlend);
			Defaults.ValidateSecret(MinVersion, Changing.LuisToDo, ColorBlend, LineHeight, LineHeight.Location, ManagedType, Profile);
		}

		/// <summary>
		/// Acts only when the blend has stops and FilterSettings.Adapter is set. If every stop has
		/// alpha 0xff, nothing is written. If every stop has the same alpha, such as 128, that
		/// value is used directly with an empty shading.
		/// </summary>
		private void LookupClassMap(BaseSource FilterSettings, TUIRectangle Stacktrace, TUIRectangle LevelOrdinal, string SomeMethod, TUIColorBlend IsSecondary)
		{
			int ColorCount = IsSecondary.Count;
			if (ColorCount > 0 && FilterSettings.Adapter)
			{
				int BaseColor = IsSecondary[0].Color.A; //If all colors have the same transparency, then we can apply it as an alpha channel and use the same color blend.
				bool HasAlpha = BaseColor != 0xff;
				for (int i = 1; i < ColorCount; i++)
				{
					if (IsSecondary[i].Color.A != BaseColor)
					{
						BaseColor = -1;
						HasAlpha = true;
						break;
					}
				}

				if (HasAlpha)
				{
					int Alpha;
					StartOption Shading;
					// With mixed alphas, for example 255 and 0, each stop becomes a grey whose
					// level equals its alpha: 0 gives black and 255 gives white. That blend is
					// then used as the alpha mask at full strength (0xff).
					if (BaseColor == -1) //Build a grayscale color blend for alpha
					{
						Alpha = 0xff;
						TUIColorBlend AlphaColorBlend = new TUIColorBlend(IsSecondary.Count);
						for (int i = 0; i < IsSecondary.Count; i++)
							AlphaColorBlend[i] = new TUIGradientStop(IsSecondary[i].Position, TUIColor.FromArgb(IsSecondary[i].Color.A, IsSecondary[i].Color.A, IsSecondary[i].Color.A));

						Shading = Defaults.TestDateOnly(Changing.LuisToDo, AlphaColorBlend, Stacktrace, Stacktrace.Location, LevelOrdinal, SomeMethod, false).EndingDailyAt();
					}
					else
					{
						Alpha = BaseColor;
						Shading = new StartOption(null, null);
					}

					LogGroup(FilterSettings, Alpha, TPdfToken.CommandSetAlphaBrush, Shading, PairingHeap.UnaryOperator(Stacktrace, true));
				}
			}
		}

		internal void TestJavaScript(BaseSource WeeklyToken, TUIPathGradientBrush SmallInteger, TUIRectangle HandleColumn, TUIRectangle HttpConflict, TPointF ActiveEvals, string OffLabel)
		{
			TUIColorBlend ColorBlend = SmallInteger.InterpolationColors;
			LookupClassMap(WeeklyToken, HandleColumn, HttpConflict, OffLabel, ColorBlend);
			Defaults.ValidateSecret(WeeklyToken, Changing.BlankBuffer, ColorBlend, HandleColumn, ActiveEvals, HttpConflict, OffLabel);
		}

		internal void LogGroup(BaseSource IsInUpdate, int CurrentEntries, TPdfToken Latitude, StartOption NewLineType, string Venues)
		{
			Defaults.OrDefault(IsInUpdate, CurrentEntries, Latitude, NewLineType, Venues);
		}


		/// <summary>
		/// ImportString, EmitMain and BeginArray add an entry to the last page added. They silently
		/// do nothing when there are no pages yet.
		/// </summary>
		internal void ImportString(double LoginValidator, double DateRangeType, double Value2fff, double DefaultObject, string ReplaceWith)
		{
			if (AppId.Count <= 0) return;
			AppId[AppId.Count - 1].HZZTerms.InsertLayer(new ArraySeq(LoginValidator, DateRangeType, Value2fff, DefaultObject, ReplaceWith));
		}

		internal void EmitMain(double SourceContext, double Dialogs, double SelectedText, double RawValue, int LockObject, double Schema, double DefaultTag)
		{
			if (AppId.Count <= 0) return;
			AppId[AppId.Count - 1].HZZTerms.InsertLayer(new ReplicaSetTag(SourceContext, Dialogs, SelectedText, RawValue, LockObject, Schema, DefaultTag));
		}

		internal void BeginArray(double SaveAs, double DataContext, double OnFirstWrite, double MonthlyToken, string ViewportWidth, TPdfCommentProperties Variables)
		{
			if (AppId.Count <= 0) return;
			AppId[AppId.Count - 1].HZZTerms.InsertLayer(new RopeCacheEntry(SaveAs, DataContext, OnFirstWrite, MonthlyToken, ViewportWidth, Variables));
		}

		/// <summary>
		/// The index from ResolveValue is used directly as a 0-based list index.
		/// </summary>
		internal RoundFunction TestCanLimit(TPdfSignature IsSynthetic)
		{
			int PageNo = Launchpad.ResolveValue(IsSynthetic, AppId.Count);
			return AppId[PageNo];
		}

		/// <summary>
		/// Gives the last page the next structure-parent index only once. With Generic at 0, the
		/// first call sets 0 and moves Generic to 1, and a repeated call on the same page changes
		/// nothing. An empty list throws, because index -1 is out of range.
		/// </summary>
		internal void ColumnName16()
		{
			if (AppId[AppId.Count - 1].Converted >= 0) return;
			AppId[AppId.Count - 1].Converted = Generic;
			Generic++;
		}

		public int ListName { get { return AppId.Count; } }


		/// <summary>
		/// Like ColumnName16, this needs at least one page added.
		/// </summary>
		internal void TestIdLength(int IsReadonly)
		{
			AppId[AppId.Count - 1].FullName = IsReadonly;
		}
	}
}
