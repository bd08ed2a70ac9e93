/*
 * Writes a PDF page tree and two other dictionaries. GetMoreMessage collects pages as TextNode
 * objects through CreateCustom and forwards brush, image and font requests to one shared
 * TcpAuthRequest. MockMethod then writes the Pages dictionary, each page through
 * UriElement.ToggleBookmark, each page's Chunk1 content, and finally what the shared request
 * object holds. DebuggerTarget writes the document information dictionary, and CustomDateTime
 * writes a dictionary with one DocMDP entry. Every writer places its entries after AddKeyword and
 * TryGetByFirst and before RollbackTo and UndoLast, passing its object number to AddKeyword.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

#pragma warning disable 660,661

#endregion

namespace FlexCel.Pdf
{
	#region GetMoreMessage

	/// <summary>
	/// Holds information about pages of a PDF file.
	/// </summary>
	internal class GetMoreMessage : HttpBootstrap
	{
		/// <summary>
		/// Pages in the order they were added; the Kids array and 1-based page numbers follow this
		/// order.
		/// </summary>
		private readonly List<TextNode> AclDelete;

		/// <summary>
		/// Number of this Pages node, passed to AddKeyword and written as the Parent of every page.
		/// </summary>
		internal int JsonData;
        /// <summary>
        /// Shared by all pages: each page's MotionTimer is registered here, and all brush, image
        /// and font requests are forwarded here.
        /// </summary>
        private readonly TcpAuthRequest LoadFrom;
		/// <summary>
		/// Next number GetPassword hands out; each page receives at most one.
		/// </summary>
		internal int IsShadowing;

	    internal GetMoreMessage(int LogUsername, TrackedSegment RoomType, bool DefaultWidth, ModuleRefTable ConversationId)
			: base()
		{
			AclDelete = new List<TextNode>();
            LoadFrom = new TcpAuthRequest(RoomType, DefaultWidth, ConversationId);

			JsonData = LogUsername;
		}

	    /// <summary>
	    /// Appends a page, which becomes the target of every later call that acts on the last page,
	    /// and registers its MotionTimer with LoadFrom.
	    /// </summary>
	    internal void CreateCustom(int IsNative, int JsonSerializer, TPaperDimensions Expressions)
		{
            TextNode Page = new TextNode(IsNative, new DerivedType(JsonSerializer, Expressions), new Emitter());
			AclDelete.Add(Page);

			LoadFrom.GetRegex(Page.MotionTimer);
		}

		/// <summary>
		/// True when the 1-based number is outside 1..Count; with no pages, every number is
		/// invalid.
		/// </summary>
		internal bool TestInt32(int Comments)
		{
			return (Comments < 1 || Comments > AclDelete.Count);
		}

		/// <summary>
		/// Returns the MailSourceType of a 1-based page, so 3 reads index 2. An out-of-range number
		/// goes to ThrowException along with the page count.
		/// </summary>
		internal int AddDefines(int BlobType)
		{
			if (TestInt32(BlobType)) PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, BlobType, AclDelete.Count);
			return AclDelete[BlobType - 1].MailSourceType;
		}

		/// <summary>
		/// Takes a 0-based index, unlike AddDefines, and does no range check of its own.
		/// </summary>
		internal TextNode this[int DialogName]
		{
			get
			{
				return AclDelete[DialogName];
			}
		}

		/// <summary>
		/// Writes this node's dictionary with Type Pages, the Kids array, Count and Resources, and
		/// closes it. It then writes each page object followed by that page's Chunk1 content, and
		/// ends with RunBottles on the shared LoadFrom.
		/// </summary>
		internal void MockMethod(MD5Wrapper OnlyFor, NilExpr NoAttendees, MessageSender MatchLength)
		{
            ConstantFold.AddKeyword(NoAttendees, OnlyFor, JsonData);
			HttpBootstrap.TryGetByFirst(OnlyFor);

			HttpBootstrap.GetStream(OnlyFor, TPdfToken.TypeName, TPdfToken.PagesName);

			SetUserAgent(OnlyFor, NoAttendees);
			HttpBootstrap.ReadInternal(OnlyFor, TPdfToken.CountName, AclDelete.Count);
			MdbReader.ToTimeSpan(OnlyFor, TPdfTokens.GetString(TPdfToken.ResourcesName));

			LoadFrom.EnumEventProps(OnlyFor, NoAttendees, true);

			HttpBootstrap.RollbackTo(OnlyFor);
			ConstantFold.UndoLast(OnlyFor);

			// The count i is read once. ManagedMask of LoadFrom is passed by ref, so every page
			// updates the same counter in turn.
			for (int i = AclDelete.Count, j = 0; j < i; ++j)
			{
				TextNode page = AclDelete[j];
                UriElement.ToggleBookmark(OnlyFor, JsonData, page, MatchLength, NoAttendees, j, i, ref LoadFrom.ManagedMask);
				page.Chunk1.ReadAllForward(OnlyFor, NoAttendees, this);
			}

            LoadFrom.RunBottles(OnlyFor, NoAttendees);
		}

		/// <summary>
		/// Writes Kids as an array holding, through ETagHeader, each page's MailSourceType in list
		/// order; with no pages, the array is empty.
		/// </summary>
		private void SetUserAgent(MD5Wrapper VirtualPaths, NilExpr HasUsers)
		{
            MdbReader.ToTimeSpan(VirtualPaths, TPdfTokens.GetString(TPdfToken.KidsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));

			for (int i = 0; i < AclDelete.Count; i++)
			{
				ConstantFold.ETagHeader(VirtualPaths, AclDelete[i].MailSourceType);
			}

			MdbReader.ToTimeSpan(VirtualPaths, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		/// <summary>
		/// This and the next three methods only forward their arguments to LoadFrom.
		/// </summary>
		internal IdMap0 EnterFaulted(MD5Wrapper Language, TFontMapping FlushCount, TUIFont ShortcutKey, bool MethodInfos, TFontEmbed GreaterThan, TFontSubset IsInValidState, bool HasGet,
			  TPdfType RemoteUsername, TailWriter ColonToken, ref BindingContext Requires, bool IsEndElement, out double ImplicitAuth)
		{
            return LoadFrom.VisitPredicate(Language, FlushCount, ShortcutKey, MethodInfos, GreaterThan, IsInValidState, HasGet, RemoteUsername, ColonToken, ref Requires, IsEndElement, out ImplicitAuth);
		}

		internal IdMap0 WriteAclRoles(TFontMapping Viewport, TUIFont RankCode, bool IsCancel, TFontEmbed SimpleValue, TFontSubset LastRecord,
			bool CanSplit, TPdfType IsStruct, TailWriter IsSslRequired)
		{
			return LoadFrom.TestUndefined(Viewport, RankCode, IsCancel, SimpleValue, LastRecord, CanSplit, IsStruct, IsSslRequired);
		}

		internal void UpsertMany(MD5Wrapper ResourceId, TUIImage PrimalityTest, Stream ListTypeIds, long FavoriteSiteId, bool ScopeCompleted, TUIRectangle InQueryString)
		{
            LoadFrom.VerifyBsonType(ResourceId, PrimalityTest, ListTypeIds, FavoriteSiteId, ScopeCompleted, InQueryString);
		}

		/// <summary>
		/// Only the hatch style and foreground color are passed on.
		/// </summary>
		internal void TestIPv4(MD5Wrapper DataSubtypeId, TUIHatchBrush Humidity)
		{
            LoadFrom.MakeUrl(DataSubtypeId, Humidity.HatchStyle, Humidity.ForegroundColor);
		}

		internal void VoidTest(MD5Wrapper RelSeqPos, TUITextureBrush IsRetargetable, double[] Values5)
		{
            LoadFrom.PaserBoolean(RelSeqPos, IsRetargetable.Image, Values5);
		}

		/// <summary>
		/// Linear gradient: any alpha mask is written by BindToObject before the color gradient,
		/// which starts at CaretBrush.Location.
		/// </summary>
		internal void TestEditGreen(MD5Wrapper CurrentManager, TUILinearGradientBrush Bindings, TUIRectangle CaretBrush, TUIRectangle CANCELLED, string IsRejected)
		{
            TUIColorBlend InterpolationColors = Bindings.InterpolationColors;
            BindToObject(CurrentManager, CaretBrush, CANCELLED, IsRejected, InterpolationColors);
            LoadFrom.ForKey(CurrentManager, Preferences.ResolveLinkTos, InterpolationColors, CaretBrush, CaretBrush.Location, CANCELLED, IsRejected);
		}

        /// <summary>
        /// Writes a soft mask for stops that are not fully opaque, only when there is at least one
        /// stop and Column1.Unsafe is set. If every stop has alpha 255, nothing is written. If all
        /// stops share one alpha, say 128, that value is used with an empty RegistryImport. If
        /// alphas differ, say 255 and 0, a second gradient whose stop colors repeat each alpha
        /// three times is built through DecodeRot13, and the value becomes 255. Either way,
        /// VisitBinding writes it with CommandSetAlphaBrush.
        /// </summary>
        private void BindToObject(MD5Wrapper Column1, TUIRectangle InfoLink, TUIRectangle MaxJsonLength, string InputType, TUIColorBlend RegisterText)
		{
		    int i = RegisterText.Count;
		    if (i > 0 && Column1.Unsafe)
		    {
		        int transparencyInGradient = RegisterText[0].Color.A;
		        bool hasAlpha = transparencyInGradient != 255;
		        for (int j = 1; j < i; j++)
		        {
		            if (RegisterText[j].Color.A != transparencyInGradient)
		            {
		                // -1 marks differing alphas; the loop stops at the first mismatch.
		                transparencyInGradient = -1;
		                hasAlpha = true;
		                break;
		            }
		        }

		        if (hasAlpha)
				{
					int softMaskReplaceColors;
				    RegistryImport replaceColors;
					if (transparencyInGradient == -1)
					{
						softMaskReplaceColors = 255;
						TUIColorBlend alphaColorBlend = new TUIColorBlend(RegisterText.Count);
						for (int j = 0; j < RegisterText.Count; j++)
						{
						    alphaColorBlend[j] = new TUIGradientStop(RegisterText[j].Position, TUIColor.FromArgb(RegisterText[j].Color.A, RegisterText[j].Color.A, RegisterText[j].Color.A));
						}
						replaceColors = LoadFrom.DecodeRot13(Preferences.ResolveLinkTos, alphaColorBlend, InfoLink, InfoLink.Location,MaxJsonLength, InputType, false).BoxArg();
					}
					else
					{
						softMaskReplaceColors = transparencyInGradient;
						replaceColors = new RegistryImport(null, null);
					}
					VisitBinding(Column1, softMaskReplaceColors, TPdfToken.CommandSetAlphaBrush, replaceColors,
					AddWriter.Projected(InfoLink, true));
				}
			}
		}

		/// <summary>
		/// Path gradient: the same mask step, then the color gradient from LevelOrdinal with the
		/// EnumeratorCtor preference.
		/// </summary>
		internal void ReduceBigInt(MD5Wrapper NotifyChange, TUIPathGradientBrush Postfixes, TUIRectangle DateType, TUIRectangle ABoolean, TPointF LevelOrdinal, String Expando)
		{
		    TUIColorBlend InterpolationColors = Postfixes.InterpolationColors;
		    BindToObject(NotifyChange, DateType, ABoolean, Expando, InterpolationColors);
		    LoadFrom.ForKey(NotifyChange, Preferences.EnumeratorCtor, InterpolationColors, DateType, LevelOrdinal, ABoolean, Expando);
		}

		internal void VisitBinding(MD5Wrapper DelaySign, int IsReturnValue, TPdfToken SensorType, RegistryImport MediaBlocks, string HasImage)
		{
			LoadFrom.SetBreakpoint(DelaySign, IsReturnValue, SensorType, MediaBlocks, HasImage);
		}

		/// <summary>
		/// Attaches the item to the most recent page; calls made before the first CreateCustom are
		/// ignored. The next two methods follow the same rule.
		/// </summary>
		internal void ProcessRequest(double StorageSize, double BadExtension, double SecondId, double Clustered, String ParentTreeView)
		{
			if (AclDelete.Count <= 0) return;
			AclDelete[AclDelete.Count - 1].Chunk1.MatchLdloca(new DebuggerPopup(StorageSize, BadExtension, SecondId, Clustered, ParentTreeView));
		}

		internal void AsWithEndCount(double Confirmed, double Compress, double SelectItem, double Instagram, int ObjectName, double ReplyEmails, double RouteUrl)
		{
			if (AclDelete.Count <= 0) return;
			AclDelete[AclDelete.Count - 1].Chunk1.MatchLdloca(new MongoUtils(Confirmed, Compress, SelectItem, Instagram, ObjectName, ReplyEmails, RouteUrl));
		}

		internal void IsSymbolFont(double NotMapped2, double KeyToken, double CurrentStepIn, double CommitCalled, String IsElevated, TPdfCommentProperties Counter4)
		{
			if (AclDelete.Count <= 0) return;
			AclDelete[AclDelete.Count - 1].Chunk1.MatchLdloca(new Inserter(NotMapped2, KeyToken, CurrentStepIn, CommitCalled, IsElevated, Counter4));
		}

		/// <summary>
		/// Uses the 0-based index MessageSender.EnableTimer picks for this signature among Count
		/// pages.
		/// </summary>
		internal TextNode SetRequisition(TPdfSignature UseConfigLocal)
		{
			int i = MessageSender.EnableTimer(UseConfigLocal, AclDelete.Count);
			return AclDelete[i];
		}

		/// <summary>
		/// Gives the last page the next number once; a page whose FileSystem is already 0 or more
		/// keeps it. At least one page must exist, or the List indexer throws.
		/// </summary>
		internal void GetPassword()
		{
			if (AclDelete[AclDelete.Count - 1].FileSystem >= 0) return;
			AclDelete[AclDelete.Count - 1].FileSystem = IsShadowing;
			IsShadowing++;
		}

		public int IterationCount
		{
			get
			{
				return AclDelete.Count;
			}
		}

		/// <summary>
		/// Sets FailOperation on the last page, so at least one page must exist.
		/// </summary>
		internal void StartNow(int LastExtent)
		{
			AclDelete[AclDelete.Count - 1].FailOperation = LastExtent;
		}
	}

	#endregion

	internal static class UriElement
	{
		/// <summary>
		/// Writes one page dictionary under the page's MailSourceType. It holds Type Page, Parent
		/// pointing to IndentEnumBody, Contents pointing to ColumnSplitter.CbProlog, and a MediaBox
		/// from 0 0 to the scaled size. Annots is written only when VisitRuleSet allows it, and
		/// StructParents only when GetPassword gave the page a number.
		/// </summary>
		internal static void ToggleBookmark(MD5Wrapper UniqueColumns, int IndentEnumBody, TextNode TimeFormatHour, MessageSender CastType, NilExpr Lowercase, int FileID, int UnknownSender, ref int UtcIssued)
		{
            ConstantFold.AddKeyword(Lowercase, UniqueColumns, TimeFormatHour.MailSourceType);
			HttpBootstrap.TryGetByFirst(UniqueColumns);

			HttpBootstrap.GetStream(UniqueColumns, TPdfToken.TypeName, TPdfToken.PageName);
			HttpBootstrap.AsInLastLine(UniqueColumns, TPdfToken.ParentName, ConstantFold.WithSerializer(IndentEnumBody));
			HttpBootstrap.AsInLastLine(UniqueColumns, TPdfToken.ContentsName, ConstantFold.WithSerializer(TimeFormatHour.ColumnSplitter.CbProlog));
			// Width and height are scaled by 72/100, so 850 becomes 612 and 1100 becomes 792.
			HttpBootstrap.AsInLastLine(UniqueColumns, TPdfToken.MediaBoxName,
                TPdfTokens.GetString(TPdfToken.OpenArray) + "0 0 " +
				AddWriter.AtomHat1(TimeFormatHour.ColumnSplitter.TwoFactorSms.Width * 72.0 / 100.0) + " " +
				AddWriter.AtomHat1(TimeFormatHour.ColumnSplitter.TwoFactorSms.Height * 72.0 / 100.0) + TPdfTokens.GetString(TPdfToken.CloseArray));

            if (TimeFormatHour.Chunk1.VisitRuleSet(CastType, FileID, UnknownSender)) HttpBootstrap.AsInLastLine(UniqueColumns, TPdfToken.AnnotsName, TimeFormatHour.Chunk1.SetFields(UniqueColumns, Lowercase, CastType, FileID, UnknownSender));

			// UtcIssued is the counter shared across all pages by MockMethod.
			TimeFormatHour.MotionTimer.SplitLines(UniqueColumns, Lowercase, ref UtcIssued);

			if (TimeFormatHour.FileSystem >= 0) HttpBootstrap.ReadInternal(UniqueColumns, TPdfToken.StructParentsName, TimeFormatHour.FileSystem);

			HttpBootstrap.RollbackTo(UniqueColumns);
			ConstantFold.UndoLast(UniqueColumns);
		}
	}


	internal class DebuggerTarget : HttpBootstrap
	{
	    internal int CharBuffer;
		/// <summary>
		/// Writes the document information dictionary under the number ToHtmlString returns, which
		/// is kept in CharBuffer. Title, Author, Subject, Keywords, Creator and Producer are each
		/// written only when non-null and non-empty, followed by an empty ToTimeSpan write.
		/// CreationDate is always written last.
		/// </summary>
		internal void TestFeeze(MD5Wrapper IndexBounds, NilExpr LogOutput, TPdfProperties FirstSegment, DateTime SerializedType)
		{
			CharBuffer = LogOutput.ToHtmlString();
            ConstantFold.AddKeyword(LogOutput, IndexBounds, CharBuffer);

			HttpBootstrap.TryGetByFirst(IndexBounds);

			if (FirstSegment.Title != null && FirstSegment.Title.Length > 0)
			{
				HttpBootstrap.ExistsImpl(IndexBounds, TPdfToken.TitleName, FirstSegment.Title);
				MdbReader.ToTimeSpan(IndexBounds, "");
			}

			if (FirstSegment.Author != null && FirstSegment.Author.Length > 0)
			{
				HttpBootstrap.ExistsImpl(IndexBounds, TPdfToken.AuthorName, FirstSegment.Author);
				MdbReader.ToTimeSpan(IndexBounds, "");
			}

			if (FirstSegment.Subject != null && FirstSegment.Subject.Length > 0)
			{
				HttpBootstrap.ExistsImpl(IndexBounds, TPdfToken.SubjectName, FirstSegment.Subject);
				MdbReader.ToTimeSpan(IndexBounds, "");
			}

			if (FirstSegment.Keywords != null && FirstSegment.Keywords.Length > 0)
			{
				HttpBootstrap.ExistsImpl(IndexBounds, TPdfToken.KeywordsName, FirstSegment.Keywords);
				MdbReader.ToTimeSpan(IndexBounds, "");
			}

			if (FirstSegment.Creator != null && FirstSegment.Creator.Length > 0)
			{
				HttpBootstrap.ExistsImpl(IndexBounds, TPdfToken.CreatorName, FirstSegment.Creator);
				MdbReader.ToTimeSpan(IndexBounds, "");
			}

		    string producer = AccessibleRule();

			if (producer != null && producer.Length > 0)
			{
                HttpBootstrap.ExistsImpl(IndexBounds, TPdfToken.ProducerName, producer);
				MdbReader.ToTimeSpan(IndexBounds, "");
			}

            HttpBootstrap.AsInLastLine(IndexBounds, TPdfToken.CreationDateName, BaseAuto.TestIndexer(SerializedType));

			HttpBootstrap.RollbackTo(IndexBounds);
			ConstantFold.UndoLast(IndexBounds);
		}

		public static string AccessibleRule()
		{
            string result = TPdfTokens.GetString(TPdfToken.Producer);
            result += BindingProxy.HandleWhere().GetName().Version.ToString();
			return result;
		}
	}

	internal class CustomDateTime : HttpBootstrap
    {
        /// <summary>
        /// Writes a dictionary with one DocMDP entry pointing to OnCommitted, under the number
        /// TestEmptyArray allocates; a negative OnCommitted writes nothing.
        /// </summary>
        internal void Diagnostics(MD5Wrapper Output, NilExpr PaddingBottom, int OnCommitted)
        {
            if (TestEmptyArray(Output, PaddingBottom, OnCommitted) < 0) return;
            if (OnCommitted < 0) return;


            ConstantFold.AddKeyword(PaddingBottom, Output, Parsers);

            HttpBootstrap.TryGetByFirst(Output);

            HttpBootstrap.AsInLastLine(Output, TPdfToken.DocMDPName, ConstantFold.WithSerializer(OnCommitted));

            HttpBootstrap.RollbackTo(Output);
            ConstantFold.UndoLast(Output);
        }

        /// <summary>
        /// Number of the DocMDP dictionary, -1 until TestEmptyArray first allocates it.
        /// </summary>
        private int Parsers = -1;
        /// <summary>
        /// Returns the dictionary number, allocating it with ToHtmlString on the first call with a
        /// nonnegative Prepend and reusing it afterwards. This way a number fetched earlier matches
        /// what Diagnostics writes. A negative Prepend returns -1 without allocating.
        /// </summary>
        internal int TestEmptyArray(MD5Wrapper AcceptWildcard, NilExpr Fields, int Prepend)
        {
            if (Prepend < 0) return -1;
            if (Parsers < 0) Parsers = Fields.ToHtmlString();
            return Parsers;
        }
	}
}
