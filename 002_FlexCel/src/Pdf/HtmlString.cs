/*
 * Writes PDF objects for pages, the document information dictionary and annotations, and builds
 * font objects, choosing between standard, embedded and replacement fonts. Each writer opens an
 * indirect object, writes a dictionary of name and value pairs through the shared writer helpers,
 * then closes the dictionary and the object; those open and close calls must stay in pairs.
 * Annotations are gathered in a PingProcessor, which asks each one for an object number when the
 * page's Annots array is written, and writes them later through OnReset. The font factory settles
 * embedding, checks font licenses and may retry with a replacement font.
 */
using System;
using FlexCel.Core;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.Text;


namespace FlexCel.Pdf
{
	#region Static Classes

	#region End HtmlString
	static class PropertySpec
	{

		/// <summary>
		/// Writes a page object whose Contents and Parent entries refer to object numbers that the
		/// caller has already reserved.
		/// </summary>
		internal static void TestSkip(MethodExpr StrictMode, int DownloadedPath, Handlers ExternAlias, EmbedLevel StrokeColor, Notify OtherGuid, int CurrentObject, int RealmUrl, ref int JobFactory)
		{
			SeatQuantity.GenericUri(OtherGuid, StrictMode, ExternAlias.IsCount);
			ScopeFixture.WriteChars(StrictMode);

			ScopeFixture.SetProperty(StrictMode, TPdfToken.TypeName, TPdfToken.PageName);
			ScopeFixture.NotNullCheck(StrictMode, TPdfToken.ParentName, SeatQuantity.GuessHintType(DownloadedPath));
			ScopeFixture.NotNullCheck(StrictMode, TPdfToken.ContentsName, SeatQuantity.GuessHintType(ExternAlias.PositionStack.InitException));
			// The page size is converted from hundredths of an inch to PDF points by multiplying
			// by 72/100, so a width of 850 becomes 612.
			ScopeFixture.NotNullCheck(StrictMode, TPdfToken.MediaBoxName, PdbLine.CloseInternal(TPdfToken.OpenArray) + "0 0 " + Attendee.ParseAsset(ExternAlias.PositionStack.CodeTypeMask.Width * 72/100.0) + " " + Attendee.ParseAsset(ExternAlias.PositionStack.CodeTypeMask.Height * 72/100.0) + PdbLine.CloseInternal(TPdfToken.CloseArray));

			// The Annots entry is written only when there are annotations or the other source
			// reports entries for this page.
			if (ExternAlias.Factorys.Decrypt(StrokeColor, CurrentObject, RealmUrl)) 
				ScopeFixture.NotNullCheck(StrictMode, TPdfToken.AnnotsName, ExternAlias.Factorys.NextInternal(StrictMode, OtherGuid, StrokeColor, CurrentObject, RealmUrl));

			ExternAlias.Decimal128.ConvertType(StrictMode, OtherGuid, ref JobFactory);
			
			// A negative value means the page has no structure parents entry.
			if (ExternAlias.Customization >= 0)
				ScopeFixture.EnableShutdown(StrictMode, TPdfToken.StructParentsName, ExternAlias.Customization);
		
			ScopeFixture.WrapMessage(StrictMode);
			SeatQuantity.AddReader(StrictMode);
		}


	}
	#endregion

	#region Start SsaVariable
	class SsaVariable : ScopeFixture
	{
		internal int TpType;
		
		internal void CountFrom(MethodExpr OptionalValue, Notify Primitive, TPdfProperties OptionType, DateTime TheInt1)
		{
			// Reserves the object number for the information dictionary before writing it, and
			// keeps it in TpType.
			TpType = Primitive.TestCount();
			SeatQuantity.GenericUri(Primitive, OptionalValue, TpType);
			ScopeFixture.WriteChars(OptionalValue);

			// Each text entry is written only when it is non-empty, followed by the same separator
			// call as the others.
			if (OptionType.Title != null && OptionType.Title.Length > 0)
			{
				ScopeFixture.Deregister(OptionalValue, TPdfToken.TitleName, OptionType.Title);
				QueueMessage.TestAsGuid(OptionalValue, String.Empty);
			}
			if (OptionType.Author != null && OptionType.Author.Length > 0)
			{
				ScopeFixture.Deregister(OptionalValue, TPdfToken.AuthorName, OptionType.Author);
				QueueMessage.TestAsGuid(OptionalValue, String.Empty);
			}
			if (OptionType.Subject != null && OptionType.Subject.Length > 0)
			{
				ScopeFixture.Deregister(OptionalValue, TPdfToken.SubjectName, OptionType.Subject);
				QueueMessage.TestAsGuid(OptionalValue, String.Empty);
			}
			if (OptionType.Keywords != null && OptionType.Keywords.Length > 0)
			{
				ScopeFixture.Deregister(OptionalValue, TPdfToken.KeywordsName, OptionType.Keywords);
				QueueMessage.TestAsGuid(OptionalValue, String.Empty);
			}
			if (OptionType.Creator != null && OptionType.Creator.Length > 0)
			{
				ScopeFixture.Deregister(OptionalValue, TPdfToken.CreatorName, OptionType.Creator);
				QueueMessage.TestAsGuid(OptionalValue, String.Empty);
			}
			// The producer string is the producer token followed by the version of the assembly
			// returned by JobWrapper.UnpackTask.
			string ProducerString = Open16();
			if (ProducerString != null && ProducerString.Length > 0)
			{
				ScopeFixture.Deregister(OptionalValue, TPdfToken.ProducerName, ProducerString);
				QueueMessage.TestAsGuid(OptionalValue, String.Empty);
			}

			
			ScopeFixture.NotNullCheck(OptionalValue, TPdfToken.CreationDateName, QueryMessage.ReadCString(TheInt1));

			ScopeFixture.WrapMessage(OptionalValue);
			SeatQuantity.AddReader(OptionalValue);
		}

		public static string Open16()
		{
			string ProducerString = PdbLine.CloseInternal(TPdfToken.Producer);
			ProducerString += JobWrapper.UnpackTask().GetName().Version.ToString();
			return ProducerString;
		}


	}
	#endregion

	#region End BookSearchItem
	/// <summary>
	/// Base class for an annotation whose four doubles define its rectangle; subclasses write the
	/// body in OnReset.
	/// </summary>
	abstract class BookSearchItem : ScopeFixture
	{
		internal double WcfAge, ContextMock2, ConfigsDescr, InitOnly;
		internal int SchemaName;
		internal int EButton;

		/// <summary>
		/// Writes the annotation body; PingProcessor.BindInt calls this for every collected
		/// annotation.
		/// </summary>
		internal abstract void OnReset(MethodExpr StatusBarText, Notify FooDependency, MixinsFixture DecimalValue);

		protected BookSearchItem(double QueueId, double WriterList, double PauseRequested, double TextEffects)
		{
			WcfAge = QueueId;
			ContextMock2 = WriterList;
			ConfigsDescr = PauseRequested;
			InitOnly = TextEffects;

		}

		/// <summary>
		/// Reserves the annotation's object number when the page's Annots array is built, and keeps
		/// it in EButton so that IsDims can open the object with the same number.
		/// </summary>
		internal virtual int RequestGC(Notify CounterName)
		{
			EButton = CounterName.TestCount();
			return EButton;
		}

		/// <summary>
		/// Opens the annotation object and writes its common entries, then leaves the dictionary
		/// open for the subclass to add more before it calls StartUndoGroup.
		/// </summary>
		protected void IsDims(MethodExpr Locale, Notify IsGroupJoin)
		{
			SeatQuantity.GenericUri(IsGroupJoin, Locale, EButton);
			ScopeFixture.WriteChars(Locale);
			
			ScopeFixture.SetProperty(Locale, TPdfToken.TypeName, TPdfToken.AnnotName);
			ScopeFixture.NotNullCheck(Locale, TPdfToken.RectName, Attendee.AtMinute(new TUIRectangle(WcfAge, ContextMock2, ConfigsDescr, InitOnly), true));
			
			DateTime CreationDate = QueryMessage.GuessAstType();
			ScopeFixture.NotNullCheck(Locale, TPdfToken.MName, QueryMessage.ReadCString(CreationDate));
			
			// Flag value 4 is the PDF Print annotation flag, so the annotation is printed with the
			// page.
			ScopeFixture.EnableShutdown(Locale, TPdfToken.FName, 4);
			
			ScopeFixture.SetProperty(Locale, TPdfToken.BorderName, TPdfToken.Border0);

			StoreResult(Locale, IsGroupJoin);
		}

		/// <summary>
		/// Reserves a second object number for the normal appearance stream and writes the AP
		/// subdictionary that refers to it.
		/// </summary>
		private void StoreResult(MethodExpr InvalidUri, Notify CurrentEntries)
		{
			SchemaName = CurrentEntries.TestCount();
			QueueMessage.DivMod(InvalidUri, PdbLine.CloseInternal(TPdfToken.APName));
			ScopeFixture.WriteChars(InvalidUri);
			ScopeFixture.NotNullCheck(InvalidUri, TPdfToken.NName, SeatQuantity.GuessHintType(SchemaName));
			ScopeFixture.WrapMessage(InvalidUri);
		}

		/// <summary>
		/// Closes the annotation object, then writes the appearance form XObject under the number
		/// that StoreResult reserved, so the two must be called in that order.
		/// </summary>
		protected void StartUndoGroup(MethodExpr Localization, Notify IsNestedPublic)
		{
			ScopeFixture.WrapMessage(Localization);
			SeatQuantity.AddReader(Localization);
			VariadicArgs2(Localization, IsNestedPublic);
		}

		private void VariadicArgs2(MethodExpr RetrieveRowKey, Notify NewProxy)
		{
			SeatQuantity.GenericUri(NewProxy, RetrieveRowKey, SchemaName);
			ScopeFixture.WriteChars(RetrieveRowKey);
			
			// Length is written as 0, and the form's bounding box starts at the origin and uses
			// the third and fourth rectangle values.
			ScopeFixture.EnableShutdown(RetrieveRowKey, TPdfToken.LengthName, 0);
			
			ScopeFixture.SetProperty(RetrieveRowKey, TPdfToken.TypeName, TPdfToken.XObjectName);
			ScopeFixture.SetProperty(RetrieveRowKey, TPdfToken.SubtypeName, TPdfToken.FormName);
			ScopeFixture.NotNullCheck(RetrieveRowKey, TPdfToken.BBoxName, Attendee.GetFileContent(new TUIRectangle(0, 0, ConfigsDescr, InitOnly), true));

			ScopeFixture.WrapMessage(RetrieveRowKey);

			MvxRequestedBy.AddLocations(RetrieveRowKey);

			MvxRequestedBy.RemoveAll(RetrieveRowKey);

			SeatQuantity.AddReader(RetrieveRowKey);
		}


	}
	#endregion
	#region BeginEnd
	/// <summary>
	/// Collects the annotations of one page so they can be referenced from the page and written
	/// afterwards.
	/// </summary>
	class PingProcessor
	{
		List<BookSearchItem> Service;

		internal PingProcessor()
		{
			Service = new List<BookSearchItem>();
		}

		int ErrorOutput {get {return Service.Count;}}


		internal bool Decrypt(EmbedLevel BestFriend, int PostField, int HasEvents)
		{
			if (ErrorOutput > 0)
				return true;
			return BestFriend.TestFindModulo(PostField, HasEvents);	
		}

		/// <summary>
		/// Builds the Annots array text from the reserved references of every annotation and any
		/// extra entries from EnumProperty, separated by spaces; it returns an empty string when
		/// there are none.
		/// </summary>
		internal string NextInternal(MethodExpr MasterName, Notify UsingToken, EmbedLevel EnumProperty, int Finder, int NumberToTake)
		{
			StringBuilder DebuggerAttribute = new StringBuilder();
			int SQLLiteral = ErrorOutput;
			for (int Ctx = 0; Ctx < SQLLiteral; Ctx++)
			{
				int RowKey = Service[Ctx].RequestGC(UsingToken);
				if (Ctx > 0)
					DebuggerAttribute.Append(" ");
				DebuggerAttribute.Append(SeatQuantity.GuessHintType(RowKey));
			}

			string CrossThreadAccess = EnumProperty.LessThanTest(MasterName, UsingToken, Finder, NumberToTake);
			if (CrossThreadAccess.Length > 0) 
			{
				DebuggerAttribute.Append(" ");
				DebuggerAttribute.Append(CrossThreadAccess);
			}
			if (DebuggerAttribute.Length == 0) 
				return String.Empty;

			return PdbLine.CloseInternal(TPdfToken.OpenArray) + DebuggerAttribute.ToString() + PdbLine.CloseInternal(TPdfToken.CloseArray);
		}

		/// <summary>
		/// Writes every collected annotation in the order it was added.
		/// </summary>
		internal void BindInt(MethodExpr Disallow, Notify ClientCorrId, MixinsFixture NotOrdered)
		{
			int TotalRemain = ErrorOutput;
			for (int HasIndex = 0; HasIndex < TotalRemain; HasIndex++)
				Service[HasIndex].OnReset(Disallow, ClientCorrId, NotOrdered);
		}

		internal void AddChild(BookSearchItem IsNullable)
		{
			Service.Add(IsNullable);
		}


	}

	/// <summary>
	/// Immutable record of an attachment: two strings, a date, the attachment kind and the delegate
	/// that supplies its data.
	/// </summary>
	struct TypeOfField
	{
		public readonly string HandlerOnly;
		public readonly string MinPageSize;
		public readonly DateTime LoadFrom;
		public readonly TPdfAttachmentKind FallbackValue;
		public readonly TPdfAttachmentDataProviderDelegate AspectCheckbox;

		public TypeOfField(string DayEntryHTML, string DateOfBirth, DateTime Mapped3, TPdfAttachmentKind TestClient, TPdfAttachmentDataProviderDelegate Assistant)
		{
			AspectCheckbox = Assistant;
			HandlerOnly = DayEntryHTML;
			MinPageSize = DateOfBirth;
			LoadFrom = Mapped3;
			FallbackValue = TestClient;
		}
	}
	#endregion
	#region Open28

	/// <summary>
	/// Says what to do when a font's license forbids embedding, and holds an optional replacement
	/// font name.
	/// </summary>
	struct LeafOct
	{
		public TUnlicensedFontAction PendingCalls;
		public string YOrigin;

		/// <summary>
		/// Returns the replacement font name, or "Arial" when none is set.
		/// </summary>
		internal string OutputType()
		{
			if (!string.IsNullOrEmpty(YOrigin))
				return YOrigin;

			return "Arial";
		}

		/// <summary>
		/// Default settings: any unlicensed font is an error and no replacement name is set.
		/// </summary>
		internal static LeafOct AfterSelf()
		{
			return new LeafOct
			{
				PendingCalls = TUnlicensedFontAction.Error,
				YOrigin = null,
			};
		}
	}

	#endregion
	#region OKButton

	#region Start Product
	/// <summary>
	/// Loads font file bytes by font name and style, reusing one shared lookup object.
	/// </summary>
	static class Product
	{
		static BaseThis MaxStage = new BaseThis();
		static object Framer = new Object();

		public static byte[] ArrayDecimal(TUIFont RenderThreads, string Amount)
		{
			string MessageId = null;
			// Only the lookup on the shared static object is locked; reading the file bytes
			// happens outside the lock, and an unknown font yields null.
			lock (Framer)
			{
				MessageId = MaxStage.AcceptTypedRef(Amount, RenderThreads.Name, RenderThreads.Style);
			}
			if (MessageId != null)
				return OpenBrace(MessageId);
			
			return null;

		}

		public static byte[] OpenBrace(string Secondaries)
		{
			return PatternMatcher.IsFixed(Secondaries);
		}

	}
	#endregion
	#region TUIFont
	/// <summary>
	/// Base class for a PDF font resource; it holds the font name, style, resource number and
	/// lazily reserved object number, plus a flag that marks it as used.
	/// </summary>
	abstract class MimeType
	{
		protected int BadOtp;
		protected string Oldest2;
		protected TUIFontStyle ResolveButton;
		protected bool FieldMapped;
		protected int BrokenBrowsers;
		protected MimeType IEnumerableOfT;
		protected MethodTreeNode StatementRole;
		internal bool Verbatim;

		protected MimeType(TUIFont HasFile, int StockCount, bool ObjectName, MethodTreeNode GlobalSettings)
		{
			Oldest2 = HasFile.Name;
			FieldMapped = ObjectName;
			// Underline is removed from the style because it does not select a different font
			// face, which leaves only bold and italic.
			ResolveButton = HasFile.Style & ~TUIFontStyle.Underline;
			StatementRole = GlobalSettings;
			BadOtp = StockCount;
			Verbatim = false;
		}

		internal abstract byte[] EmitLoad(string FlipVertical);
		public abstract MimeType GetJsonWrite(int PointerAddress, int ImExplicit);
		public abstract double OnEndRequest(string Expando);
		public abstract Associations[] ReadTypeSpec(string Suspended);
		public abstract double OnExposeEvent();
		public abstract double IsAllUpperCase();
		public abstract double TestFetchDBRef();
		public abstract double ChangeTheme();
		public abstract void RemoveLeft(MethodExpr CanDragDrop, Notify RunTicks);
		public abstract void FromString(string Positions);
		public abstract bool TryReadAt(int RBracketToken, int PreRequest);

		public string DbType
		{
			get {return Oldest2;}
		}

		public bool NullableEnum
		{
			get {return (ResolveButton & TUIFontStyle.Italic) != TUIFontStyle.Regular;}
		}

		public bool OutputFiles
		{
			get {return (ResolveButton & TUIFontStyle.Bold) != TUIFontStyle.Regular;}
		}

		/// <summary>
		/// Writes this font's resource entry, the font prefix plus its resource number, and
		/// reserves the object number the first time it is needed.
		/// </summary>
		public virtual void NonJsonPartial(MethodExpr Latitude, Notify OpenTime)
		{
			QueueMessage.DivMod(Latitude, PdbLine.CloseInternal(TPdfToken.FontPrefix) + BadOtp.ToString(CultureInfo.InvariantCulture) + " ");
			if (BrokenBrowsers <= 0)
				BrokenBrowsers = OpenTime.TestCount();
			SeatQuantity.SimpleLinq(Latitude, BrokenBrowsers);
		}

		/// <summary>
		/// Writes the font selection operator with the given size, but skips it when it equals the
		/// last command kept in RegistrantName; for example, a second call with the same size
		/// writes nothing.
		/// </summary>
		public void BaseDirTest(MethodExpr RegisterText, double ClientPassword, ref string RegistrantName)
		{
			Verbatim = true;
			string FontCommand = PdbLine.CloseInternal(TPdfToken.FontPrefix) + BadOtp.ToString(CultureInfo.InvariantCulture) + " " + Attendee.ParseAsset(ClientPassword) + " " + PdbLine.CloseInternal(TPdfToken.CommandFont);
			if (RegistrantName == FontCommand)
				return;
			RegistrantName = FontCommand;
			QueueMessage.TestAsGuid(RegisterText, FontCommand);
		}

		/// <summary>
		/// Tells whether a font name, with its spaces removed, matches one of the standard font
		/// names, ignoring case; "Courier New" is compared as "CourierNew".
		/// </summary>
		private static bool GetCsrfToken(string ArrayLength)
		{
			ArrayLength = ArrayLength.Replace(" ", string.Empty);
			return string.Equals(ArrayLength, PdbLine.CloseInternal(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) ||
					string.Equals(ArrayLength, PdbLine.CloseInternal(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) ||
					string.Equals(ArrayLength, PdbLine.CloseInternal(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) ||
					string.Equals(ArrayLength, PdbLine.CloseInternal(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) ||
					string.Equals(ArrayLength, PdbLine.CloseInternal(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) ||
					string.Equals(ArrayLength, PdbLine.CloseInternal(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) ||
					string.Equals(ArrayLength, PdbLine.CloseInternal(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase) ||
					string.Equals(ArrayLength, PdbLine.CloseInternal(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);

		}

		/// <summary>
		/// A positive index is looked up again each time, while index 0 or below is looked up once,
		/// cached, and registered again on every call.
		/// </summary>
		protected MimeType ExampleWith(int CommandResult)
		{
			if (CommandResult > 0)
				return StatementRole != null ? StatementRole.TryDeleteIndex(CommandResult, ResolveButton, FieldMapped) : null;


			if (IEnumerableOfT == null && StatementRole != null)
				IEnumerableOfT = StatementRole.TryDeleteIndex(CommandResult, ResolveButton, FieldMapped);


			if (StatementRole != null)
				StatementRole.IndexerOnly(IEnumerableOfT);

			return IEnumerableOfT;
		}

		/// <summary>
		/// Names the style that had to be simulated, for the trace message.
		/// </summary>
		private static string CheckToken(TUIFontStyle JoinConditions)
		{
			if ((JoinConditions & TUIFontStyle.Bold) != TUIFontStyle.Regular) 
				return (JoinConditions & TUIFontStyle.Italic) != TUIFontStyle.Regular ? "BoldItalic" : "Bold";

			return (JoinConditions & TUIFontStyle.Italic) != TUIFontStyle.Regular ? "Italic" : "Regular";
		}

		/// <summary>
		/// Builds the font object for a font, in this order: forced standard fonts, symbolic fonts,
		/// then normal fonts whose embedding follows the settings.
		/// </summary>
		internal static MimeType ConsAddsAtEnd(TFontMapping Available, TUIFont OutlineWidth, bool HasRootClass, int IsNumeric, TFontEmbed AccessToken, TFontSubset HasThis, bool AccessorAdd, bool Applies, TPdfType JoinIdentifier, GivenCodeThen Durable, SelectorButton Entity, MethodTreeNode DataUri, LeafOct LastExtentSize)
		{
			TUIFont HasName = OutlineWidth;
			// Only applies when no PDF type is set and the font is not forced symbolic; then
			// either all fonts or just the standard-named ones become internal fonts.
			if (JoinIdentifier == TPdfType.Unset && !HasRootClass)
			{	
				if (Available == TFontMapping.ReplaceAllFonts || (Available == TFontMapping.ReplaceStandardFonts && GetCsrfToken(OutlineWidth.Name)))
				{
					// Force internal fonts, so only one font is loaded for all this fonts.  
					return new LinkedResource(HasName, IsNumeric, Applies, DataUri);
				}
			}
			
			TUIFontStyle HasValue;
			// Finds the font data, and through HasValue reports any bold or italic that must be
			// simulated because the file lacks it.
			ParentSource Filename = Entity.Redraw(HasName, Durable, HasThis == TFontSubset.Subset, Applies, JoinIdentifier, out HasValue);

			if (HasValue != TUIFontStyle.Regular && FlexCelTrace.Cached)
				FlexCelTrace.StoreDurably(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, HasName.Name, CheckToken(HasValue)), HasName.Name, HasValue));


			if (HasRootClass || Filename.Lexeme.Shorthand()) //symbolic fonts. Force TrueType conversion and embedding.
			{
				bool HasUtilityAmbientColor;
				LoadViewModel(Filename.Lexeme, HasName.Name, LastExtentSize.PendingCalls, out HasUtilityAmbientColor);
				// When the license check asks for a replacement, the whole build runs again with
				// the replacement font and default settings, which throw on an unlicensed font, so
				// it recurses at most one more time.
				if (HasUtilityAmbientColor)
					return ConsAddsAtEnd(Available, TUIFont.Create(LastExtentSize.OutputType(), HasName.SizeInPoints, HasName.Style), HasRootClass, IsNumeric, AccessToken, HasThis, AccessorAdd, Applies, JoinIdentifier, Durable, Entity, DataUri, LeafOct.AfterSelf());

				return new MongoDBRef(HasName, IsNumeric, HasThis, AccessorAdd, Applies, Filename, HasValue, DataUri);
			}

			// Embedding follows the embed mode or the font's own decision, and the event handler,
			// when present, may override it.
			bool HasDbType = AccessToken == TFontEmbed.Embed || Filename.Lexeme.TriggerPaused(AccessToken);

			if (Durable.AssertMotion())
			{
				FontEmbedEventArgs LoadOptions = new FontEmbedEventArgs(HasName, HasDbType);
				Durable.CreateAssembly(LoadOptions);
				HasDbType = LoadOptions.Embed;
			}

			// Setting a PDF type forces embedding, whatever the event decided.
			if (JoinIdentifier != TPdfType.Unset)
				HasDbType = true;

			bool HasAttributes = false;
			// The license is checked only for fonts that will be embedded.
			if (HasDbType)
					LoadViewModel(Filename.Lexeme, HasName.Name, LastExtentSize.PendingCalls, out HasAttributes);

			if (HasAttributes)
				return ConsAddsAtEnd(Available, TUIFont.Create(LastExtentSize.OutputType(), HasName.SizeInPoints, HasName.Style), HasRootClass, IsNumeric, AccessToken, HasThis, AccessorAdd, Applies, JoinIdentifier, Durable, Entity, DataUri, LeafOct.AfterSelf());

			return new Sentinel(HasName, IsNumeric, HasDbType, HasThis, AccessorAdd, Applies, Filename, HasValue, DataUri);
		}

		/// <summary>
		/// Applies the unlicensed-font action; Whitespace becomes true only in the Replace case,
		/// and when the font data's Ldelema flag is false nothing is checked.
		/// </summary>
		private static void LoadViewModel(MvxImageCache IsByReference, string Hierarchical, TUnlicensedFontAction WasSuccessful, out bool Whitespace)
		{
			Whitespace = false;
			if (!IsByReference.Ldelema)
				return;

			switch (WasSuccessful)
			{
				case TUnlicensedFontAction.Replace:
					Whitespace = true;
					if (FlexCelTrace.Cached)
						FlexCelTrace.StoreDurably(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, Hierarchical), Hierarchical));
					break;
				case TUnlicensedFontAction.Ignore:
					// Ignore continues with a trace message, unless MidpointsDepth is nonzero, in
					// which case it throws.
					if (IsByReference.MidpointsDepth != 0)
					{
						FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, Hierarchical);
						break;
					}
					if (FlexCelTrace.Cached)
						FlexCelTrace.StoreDurably(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, Hierarchical), Hierarchical));

					break;
				// Error, and any value not listed, stops with an exception.
				case TUnlicensedFontAction.Error:
				default:
					FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, Hierarchical);
					break;
			}
		}

	}
	#endregion
	#endregion
	#endregion
}
