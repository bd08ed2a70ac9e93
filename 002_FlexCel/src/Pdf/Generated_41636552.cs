/*
 * Builds the page-level parts of a PDF writer: a page tree that owns page entries and one shared
 * resource set, per-page annotation lists (URL links, in-document links, comments), a signature
 * object carrying a DocMDP reference, and a TrueType simple-font writer that tracks used codes and
 * glyphs. Annotations and page markers attach to the last page added with Exclude. PortInUse
 * writes the pages dictionary, each page, its annotation bodies, then the resources. Annotation
 * ids are reserved in Retrieve before CloneTo writes them; the font reserves ids in JobPaused
 * before RotateImageCW writes them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf {

	internal class SnippetElement : AnyActionMatch {
		/// <summary>
		/// Page entries in insertion order; position i holds page number i+1.
		/// </summary>
		private List<XmlBamlNode> Pages;
		/// <summary>
		/// Object id of the pages tree itself, taken from treeId and written as the object opened
		/// at the start of PortInUse.
		/// </summary>
		internal int NotMapped1;
		/// <summary>
		/// Resources shared by every page; fonts, images, brushes and shadings requested through
		/// the delegating methods below go here and are written once after all pages.
		/// </summary>
		private TracePage Resources;
		/// <summary>
		/// Next sequence number handed out by PeekMessages.
		/// </summary>
		internal int Field100;

		internal SnippetElement (int treeId, string fontName, bool option, OneEndpoint settings)
		{
			Pages = new List<XmlBamlNode> ();
			Resources = new TracePage (fontName, option, settings);
			NotMapped1 = treeId;
		}

		/// <summary>
		/// Appends a page with its own contents object and an empty annotation list, and registers
		/// the page's value with the shared resources. The annotation methods below target this
		/// page until another is added.
		/// </summary>
		internal void Exclude (int pageId, int contentsId, TPaperDimensions paperDimensions)
		{
			XmlBamlNode page = new XmlBamlNode (pageId, new XrdElement (contentsId, paperDimensions), new MainClass ());
			Pages.Add (page);
			Resources.TestAbs (page.LeaveImport);
		}

		/// <summary>
		/// True when a 1-based page number lies outside 1..Count; with 3 pages, 0 and 4 are invalid
		/// and 1 to 3 are valid.
		/// </summary>
		internal bool ConvertEnum (int pageNumber)
		{
			return pageNumber < 1 || pageNumber > Pages.Count;
		}

		/// <summary>
		/// Maps a 1-based page number to the page's object id; out-of-range numbers raise
		/// ErrInvalidPageNumber with the number and the page count.
		/// </summary>
		internal int RuleTypeFor (int pageNumber)
		{
			if (ConvertEnum (pageNumber)) {
				PdfMessages.ThrowException (PdfErr.ErrInvalidPageNumber, new object[] { pageNumber, Pages.Count });
			}
			return Pages [pageNumber - 1].IndentEnumBody;
		}

		/// <summary>
		/// Zero-based, unlike RuleTypeFor: index 0 is page 1.
		/// </summary>
		internal XmlBamlNode this [int index] {
			get {
				return Pages [index];
			}
		}

		/// <summary>
		/// Writes the pages tree object with Type Pages, Kids, Count and the shared Resources,
		/// closes it, then writes each page followed by that page's annotation bodies, and finally
		/// the resource objects.
		/// </summary>
		internal void PortInUse (OwinConstants writer, BinderWrapper xRef, EmittedLinkTo fields)
		{
			FooRegistry.ShowStats (xRef, writer, NotMapped1);
			AnyActionMatch.GetLocalCount (writer);
			AnyActionMatch.ScanChildren (writer, TPdfToken.TypeName, TPdfToken.PagesName);
			WriteKids (writer, xRef);
			AnyActionMatch.ClassNameTest (writer, TPdfToken.CountName, Pages.Count);
			ConcreteObject.KeySet (writer, SparkleDelay.ResizeImpl (TPdfToken.ResourcesName));
			Resources.WriteLine (writer, xRef, true);
			AnyActionMatch.EndObject (writer);
			FooRegistry.SkipsComments (writer);
			int count = Pages.Count;
			for (int i = 0; i < count; i++) {
				XmlBamlNode page = Pages [i];
				// Each page gets its zero-based index and the page count; IsEndOfStream is passed
				// by reference, so a change made while writing one page is seen by the next page
				// and by SerializeValue.
				ColorsFixture.MakePlural (writer, NotMapped1, page, fields, xRef, i, count, ref Resources.IsEndOfStream);
				page.OldTextLength.TestQuartz558 (writer, xRef, this);
			}
			Resources.SerializeValue (writer, xRef);
		}

		private void WriteKids (OwinConstants writer, BinderWrapper xRef)
		{
			// Kids lists each page's object id in insertion order, so the order of Exclude calls
			// is the page order in the output.
			ConcreteObject.KeySet (writer, SparkleDelay.ResizeImpl (TPdfToken.KidsName) + " " + SparkleDelay.ResizeImpl (TPdfToken.OpenArray));
			for (int i = 0; i < Pages.Count; i++) {
				FooRegistry.WriteBlock (writer, Pages [i].IndentEnumBody);
			}
			ConcreteObject.KeySet (writer, SparkleDelay.ResizeImpl (TPdfToken.CloseArray));
		}

		/// <summary>
		/// Font lookups go to the shared resources; this variant takes the writer and updates the
		/// last font name by reference, while GetContext does the lookup without a writer.
		/// </summary>
		internal ModuleReader CheckCount (OwinConstants writer, TFontMapping fontMapping, TUIFont font, string text, TFontEmbed fontEmbed, TFontSubset fontSubset, bool option, TPdfType pdfType, AddressOne unlicensedFont, ref string lastFontName)
		{
			return Resources.PostParameter (writer, fontMapping, font, text, fontEmbed, fontSubset, option, pdfType, unlicensedFont, ref lastFontName);
		}

		internal ModuleReader GetContext (TFontMapping fontMapping, TUIFont font, string text, TFontEmbed fontEmbed, TFontSubset fontSubset, bool option, TPdfType pdfType, AddressOne unlicensedFont)
		{
			return Resources.GetMatches (fontMapping, font, text, fontEmbed, fontSubset, option, pdfType, unlicensedFont);
		}

		internal void DeliverEvent (OwinConstants writer, TUIImage image, Stream imageStream, long imageSize, bool option)
		{
			Resources.CreateDynamic (writer, image, imageStream, imageSize, option);
		}

		internal void LoadComments (OwinConstants writer, TUIHatchBrush brush)
		{
			Resources.AddCondition (writer, brush.HatchStyle, brush.ForegroundColor);
		}

		internal void TestBlue (OwinConstants writer, TUITextureBrush brush, double[] matrix)
		{
			Resources.IsTypeOf (writer, brush.Image, matrix);
		}

		/// <summary>
		/// Linear gradient fill. When the first or last stop is not fully opaque and
		/// writer.HasValue is true, a grayscale shading is set as an alpha mask before the colour
		/// shading is emitted.
		/// </summary>
		internal void OfType (OwinConstants writer, TUILinearGradientBrush brush, TUIRectangle bounds, TUIRectangle rotatedBounds, string transform)
		{
			TUIColorBlend blend = brush.InterpolationColors;
			// Needs at least one stop; with a single stop, first and last are the same stop.
			int last = blend.Count - 1;
			if (blend [0].Color.A != 255 || blend [last].Color.A != 255) {
				if (writer.HasValue) {
					// The mask is a two-stop ramp whose gray level equals the end stops' alpha,
					// e.g. alphas 64 and 255 give gray 64 at 0.0 and gray 255 at 1.0; alpha of
					// inner stops does not enter the mask.
					TUIColorBlend alphaBlend = new TUIColorBlend (2);
					alphaBlend [0] = new TUIGradientStop (0.0, TUIColor.FromArgb (blend [0].Color.A, blend [0].Color.A, blend [0].Color.A));
					alphaBlend [1] = new TUIGradientStop (1.0, TUIColor.FromArgb (blend [last].Color.A, blend [last].Color.A, blend [last].Color.A));
					SomeEnum alphaShading = Resources.ThenContains (ContentFormat.BaseReader, alphaBlend, bounds, bounds.Location, rotatedBounds, transform);
					AddWithAlias (writer, 255, TPdfToken.CommandSetAlphaBrush, alphaShading.SetLineInfo (), CorMethodAttr.ExtractDockBar (bounds, true));
				}
			}
			// The colour shading uses the full blend and is emitted whether or not a mask was
			// written.
			Resources.DocumentQuery (writer, ContentFormat.BaseReader, blend, bounds, bounds.Location, rotatedBounds, transform);
		}

		/// <summary>
		/// Same as OfType, but for radial shading: the alpha mask and the colour shading are both
		/// centred on the given center.
		/// </summary>
		internal void GetExactType (OwinConstants writer, TUIPathGradientBrush brush, TUIRectangle bounds, TUIRectangle rotatedBounds, TPointF center, string transform)
		{
			TUIColorBlend blend = brush.InterpolationColors;
			int last = blend.Count - 1;
			if (blend [0].Color.A != 255 || blend [last].Color.A != 255) {
				if (writer.HasValue) {
					TUIColorBlend alphaBlend = new TUIColorBlend (2);
					alphaBlend [0] = new TUIGradientStop (0.0, TUIColor.FromArgb (blend [0].Color.A, blend [0].Color.A, blend [0].Color.A));
					alphaBlend [1] = new TUIGradientStop (1.0, TUIColor.FromArgb (blend [last].Color.A, blend [last].Color.A, blend [last].Color.A));
					SomeEnum alphaShading = Resources.ThenContains (ContentFormat.MinRadix, alphaBlend, bounds, center, rotatedBounds, transform);
					AddWithAlias (writer, 255, TPdfToken.CommandSetAlphaBrush, alphaShading.SetLineInfo (), CorMethodAttr.ExtractDockBar (bounds, true));
				}
			}
			Resources.DocumentQuery (writer, ContentFormat.MinRadix, blend, bounds, center, rotatedBounds, transform);
		}

		internal void AddWithAlias (OwinConstants writer, int alpha, TPdfToken command, Authorize2 shading, string boundingBox)
		{
			Resources.ToThisAssembly (writer, alpha, command, shading, boundingBox);
		}

		/// <summary>
		/// Adds a URL link annotation to the last page added; with no pages the call does nothing.
		/// </summary>
		internal void EncodeDecode (double x1, double y1, double x2, double y2, string url)
		{
			if (Pages.Count <= 0) {
				return;
			}
			Pages [Pages.Count - 1].OldTextLength.SetElementName (new ExceptionType (x1, y1, x2, y2, url));
		}

		/// <summary>
		/// Adds a link to another page and point in the document to the last page; ignored when
		/// there are no pages.
		/// </summary>
		internal void AddArguments (double x1, double y1, double x2, double y2, int targetPage, double targetX, double targetY)
		{
			if (Pages.Count <= 0) {
				return;
			}
			Pages [Pages.Count - 1].OldTextLength.SetElementName (new Topics (x1, y1, x2, y2, targetPage, targetX, targetY));
		}

		/// <summary>
		/// Adds a comment annotation to the last page; ignored when there are no pages.
		/// </summary>
		internal void IsNegative (double x1, double y1, double x2, double y2, string comment, TPdfCommentProperties properties)
		{
			if (Pages.Count <= 0) {
				return;
			}
			Pages [Pages.Count - 1].OldTextLength.SetElementName (new ClassMap (x1, y1, x2, y2, comment, properties));
		}

		/// <summary>
		/// The field data chooses the zero-based page index that holds the signature.
		/// </summary>
		internal XmlBamlNode GetNextRVA (TPdfSignature signature)
		{
			int pageIndex = EmittedLinkTo.GetRawStats (signature, Pages.Count);
			return Pages [pageIndex];
		}

		/// <summary>
		/// Numbers the last page at most once: a page whose OnlyChild is already non-negative keeps
		/// it, otherwise it gets Field100 and the counter advances. Needs at least one page, since
		/// Pages[Count - 1] is read unguarded.
		/// </summary>
		internal void PeekMessages ()
		{
			if (Pages [Pages.Count - 1].OnlyChild >= 0) {
				return;
			}
			Pages [Pages.Count - 1].OnlyChild = Field100;
			Field100++;
		}

		public int SeatInfoId {
			get {
				return Pages.Count;
			}
		}

		/// <summary>
		/// Like PeekMessages, needs at least one page.
		/// </summary>
		internal void NaturalPaging (int value)
		{
			Pages [Pages.Count - 1].ServerInfo = value;
		}
	}

	internal class GetAll : AnyActionMatch {
		/// <summary>
		/// -1 means no object id has been reserved yet.
		/// </summary>
		private int SignatureId = -1;

		/// <summary>
		/// Writes the object at SignatureId with a DocMDP entry referring to the permissions
		/// object; nothing is written for a negative permissionsId.
		/// </summary>
		internal void TriggerJob (OwinConstants writer, BinderWrapper xRef, int permissionsId)
		{
			if (DefineMethods (writer, xRef, permissionsId) < 0) {
				return;
			}
			if (permissionsId < 0) {
				return;
			}
			FooRegistry.ShowStats (xRef, writer, SignatureId);
			AnyActionMatch.GetLocalCount (writer);
			AnyActionMatch.CreateBaseName (writer, TPdfToken.DocMDPName, FooRegistry.BindCommand (permissionsId));
			AnyActionMatch.EndObject (writer);
			FooRegistry.SkipsComments (writer);
		}

		/// <summary>
		/// Returns -1 for a negative permissionsId; otherwise reserves SignatureId on the first
		/// call and returns that same id on every later call.
		/// </summary>
		internal int DefineMethods (OwinConstants writer, BinderWrapper xRef, int permissionsId)
		{
			if (permissionsId < 0) {
				return -1;
			}
			if (SignatureId < 0) {
				SignatureId = xRef.FileSearch ();
			}
			return SignatureId;
		}
	}

	/// <summary>
	/// URL link annotation: the annotation refers through A to a separate action object that
	/// carries the encoded URL.
	/// </summary>
	internal class ExceptionType : DataApi {
		private string EncodedUrl;
		private string Url;
		private int ActionId;

		internal ExceptionType (double x1, double y1, double x2, double y2, string url) : base (x1, y1, x2, y2)
		{
			// The URL is converted to bytes, transformed, turned back into a string and wrapped in
			// string delimiters; the raw URL is kept for Contents.
			byte[] urlBytes = TCoverageFormat1.AsyncStepOver (DummySource.PixelGrid.GetBytes (url));
			EncodedUrl = SparkleDelay.ResizeImpl (TPdfToken.OpenString) + DummySource.PixelGrid.GetString (urlBytes, 0, urlBytes.Length) + SparkleDelay.ResizeImpl (TPdfToken.CloseString);
			Url = url;
		}

		/// <summary>
		/// Besides the base annotation id, reserves one more id for the action object; ActionId
		/// stays 0 until this runs, so it must precede CloneTo.
		/// </summary>
		internal override int Retrieve (BinderWrapper xRef)
		{
			base.Retrieve (xRef);
			ActionId = xRef.FileSearch ();
			return PreJitDeny;
		}

		internal override void CloneTo (OwinConstants writer, BinderWrapper xRef, SnippetElement pages)
		{
			SetAccept (writer, xRef);
			AnyActionMatch.ScanChildren (writer, TPdfToken.SubtypeName, TPdfToken.LinkName);
			AnyActionMatch.CreateBaseName (writer, TPdfToken.AName, FooRegistry.BindCommand (ActionId));
			AnyActionMatch.RunItemFunc (writer, TPdfToken.ContentsName, Url);
			NameForType (writer, xRef);
			// The action is written after the annotation closes, as its own numbered object.
			WriteAction (writer, xRef);
		}

		private void WriteAction (OwinConstants writer, BinderWrapper xRef)
		{
			FooRegistry.ShowStats (xRef, writer, ActionId);
			AnyActionMatch.GetLocalCount (writer);
			// LinkData is a format string with EncodedUrl as its only argument; invariant culture
			// keeps the output independent of the machine locale.
			ConcreteObject.SplitScopes (writer, string.Format (CultureInfo.InvariantCulture, SparkleDelay.ResizeImpl (TPdfToken.LinkData), EncodedUrl));
			AnyActionMatch.EndObject (writer);
			FooRegistry.SkipsComments (writer);
		}
	}

	internal class ClassMap : DataApi {
		private string CommentText;
		private TPdfCommentProperties Properties;

		internal ClassMap (double x1, double y1, double x2, double y2, string comment, TPdfCommentProperties properties) : base (x1, y1, x2, y2)
		{
			CommentText = comment;
			Properties = properties;
		}

		/// <summary>
		/// No extra object is needed, so only the base id is reserved.
		/// </summary>
		internal override int Retrieve (BinderWrapper xRef)
		{
			base.Retrieve (xRef);
			return PreJitDeny;
		}

		internal override void CloneTo (OwinConstants writer, BinderWrapper xRef, SnippetElement pages)
		{
			SetAccept (writer, xRef);
			// Subtype and Name are the enum member names prefixed with "/" to form PDF names.
			AnyActionMatch.CreateBaseName (writer, TPdfToken.SubtypeName, "/" + Derived.RenderBody (typeof (TPdfCommentType), Properties.CommentType));
			AnyActionMatch.RunItemFunc (writer, TPdfToken.ContentsName, CommentText);
			AnyActionMatch.CreateBaseName (writer, TPdfToken.NameName, "/" + Derived.RenderBody (typeof (TPdfCommentIcon), Properties.Icon));
			// Opacity is written only under the same writer.HasValue condition that gates the
			// gradient alpha masks.
			if (writer.HasValue) {
				AnyActionMatch.CreateBaseName (writer, TPdfToken.CAName, CorMethodAttr.AutoComplete (Properties.Opacity));
			}
			NameForType (writer, xRef);
		}
	}

	internal class MainClass {
		private List<DataApi> Annotations;

		internal MainClass ()
		{
			Annotations = new List<DataApi> ();
		}

		private int Count {
			get {
				return Annotations.Count;
			}
		}

		/// <summary>
		/// True when the page has annotations of its own or the field data reports fields for this
		/// page.
		/// </summary>
		internal bool AwaitWithStack (EmittedLinkTo fields, int pageIndex, int pageId)
		{
			if (Count > 0) {
				return true;
			}
			return fields.ConvertNodes (pageIndex, pageId);
		}

		/// <summary>
		/// Builds the page's annotation array: reserves ids through each Retrieve, joins their
		/// references with single spaces, then appends the page's field references. Two annotations
		/// and one field give open-array, ref, space, ref, space, field refs, close-array; with
		/// nothing to list it returns an empty string.
		/// </summary>
		internal string Distance (OwinConstants writer, BinderWrapper xRef, EmittedLinkTo fields, int pageIndex, int pageId)
		{
			StringBuilder refs = new StringBuilder ();
			int count = Count;
			for (int i = 0; i < count; i++) {
				int id = Annotations [i].Retrieve (xRef);
				if (i > 0) {
					refs.Append (" ");
				}
				refs.Append (FooRegistry.BindCommand (id));
			}
			string fieldRefs = fields.DecrementTest (writer, xRef, pageIndex, pageId);
			if (fieldRefs.Length > 0) {
				refs.Append (" ");
				refs.Append (fieldRefs);
			}
			if (refs.Length == 0) {
				return string.Empty;
			}
			return SparkleDelay.ResizeImpl (TPdfToken.OpenArray) + refs.ToString () + SparkleDelay.ResizeImpl (TPdfToken.CloseArray);
		}

		/// <summary>
		/// Writes each annotation body; run it after Distance, since Retrieve there reserves the
		/// ids these bodies use.
		/// </summary>
		internal void TestQuartz558 (OwinConstants writer, BinderWrapper xRef, SnippetElement pages)
		{
			int count = Count;
			for (int i = 0; i < count; i++) {
				Annotations [i].CloneTo (writer, xRef, pages);
			}
		}

		internal void SetElementName (DataApi annotation)
		{
			Annotations.Add (annotation);
		}
	}

	internal struct AddressOne {
		public TUnlicensedFontAction AccountType;
		public string SkydriveUpdate;

		/// <summary>
		/// Returns the replacement font name, or "Arial" when it is null or empty.
		/// </summary>
		internal string GetArgArray ()
		{
			return string.IsNullOrEmpty (SkydriveUpdate) ? "Arial" : SkydriveUpdate;
		}

		/// <summary>
		/// Default settings: report an error, with no replacement name.
		/// </summary>
		internal static AddressOne InContext ()
		{
			return new AddressOne { AccountType = TUnlicensedFontAction.Error, SkydriveUpdate = null };
		}
	}

	/// <summary>
	/// TrueType simple font with WinAnsi encoding that tracks the range of one-byte codes used and,
	/// for embedded subsets, a bitmap of used glyphs.
	/// </summary>
	internal class StopReader : Invocation {
		private bool Embed;
		private bool IsSubset;
		/// <summary>
		/// Lowest code recorded so far; -1 before any character.
		/// </summary>
		protected int AddMethod;
		/// <summary>
		/// Highest code recorded so far; starts at 0.
		/// </summary>
		protected int LPTStr;
		/// <summary>
		/// This and the next two ids are reserved in JobPaused; FontFileId and CidSetId only for
		/// embedded subsets.
		/// </summary>
		private int DescriptorId;
		private int FontFileId;
		private int CidSetId;
		/// <summary>
		/// One bit per glyph, most significant bit first; the initial 128 sets bit 7 of byte 0, the
		/// bit MarkInCidSet uses for glyph 0.
		/// </summary>
		private List<byte> CidSet = new List<byte> ();

		public StopReader (TUIFont font, int fontId, bool embed, TFontSubset subset, bool firstOption, bool secondOption, FakeResolver resolver, TUIFontStyle style, TracePage resources) : base (font, fontId, firstOption, secondOption, resolver, style, resources)
		{
			Embed = embed;
			IsSubset = subset == TFontSubset.Subset;
			AddMethod = -1;
			LPTStr = 0;
			CidSet.Add (128);
		}

		private static string GetEncodingName ()
		{
			return SparkleDelay.ResizeImpl (TPdfToken.WinAnsiEncodingName);
		}

		private static string GetSubtypeName ()
		{
			return SparkleDelay.ResizeImpl (TPdfToken.TrueTypeName);
		}

		/// <summary>
		/// One width per code from the first used code (0 if none) through LPTStr; with AddMethod
		/// -1 and LPTStr 0 a single width for code 0 is written.
		/// </summary>
		private void WriteWidths (OwinConstants writer)
		{
			ConcreteObject.KeySet (writer, SparkleDelay.ResizeImpl (TPdfToken.WidthsName) + " " + SparkleDelay.ResizeImpl (TPdfToken.OpenArray));
			int first = AddMethod;
			if (first < 0) {
				first = 0;
			}
			for (int i = first; i <= LPTStr; i++) {
				// Each byte code is mapped back to its character, then to a glyph whose width is
				// rounded to a whole number.
				int ch = BazView.Teardown ((byte)i);
				ConcreteObject.KeySet (writer, CorMethodAttr.NoOtherStreams (Math.Round (Writer.StaleQueries (Writer.SimpleTest (ch, false)))));
			}
			ConcreteObject.KeySet (writer, SparkleDelay.ResizeImpl (TPdfToken.CloseArray));
		}

		internal override byte[] AppendChild (string text)
		{
			return BazView.EmitOperator (text);
		}

		/// <summary>
		/// Characters served by a different fallback font are measured by that font one at a time
		/// and flagged, with glyph slot 0; the rest are measured together by KeywordCompare. For
		/// "aβ" with β from a fallback: fallback width of "β" plus KeywordCompare([glyph(a), 0],
		/// [false, true]).
		/// </summary>
		public override double AnchorDeleted (string text)
		{
			double width = 0.0;
			int[] glyphs = new int [text.Length];
			bool[] fromFallback = new bool [text.Length];
			for (int i = 0; i < text.Length; i++) {
				ModuleReader fallback = CheckVersion (text [i], 0);
				if (fallback != this && fallback != null) {
					width += fallback.AnchorDeleted (new string (text [i], 1));
					fromFallback [i] = true;
					glyphs [i] = 0;
				} else {
					glyphs [i] = Writer.SimpleTest (text [i], true);
				}
			}
			return width + Writer.KeywordCompare (glyphs, fromFallback);
		}

		/// <summary>
		/// Uses this font's glyphs only; fallbacks are not consulted, unlike AnchorDeleted.
		/// </summary>
		public override TGlyphClass[] Autofac (string text)
		{
			int[] glyphs = new int [text.Length];
			for (int i = 0; i < text.Length; i++) {
				glyphs [i] = Writer.SimpleTest (text [i], false);
			}
			return Writer.Test0x0 (text, glyphs);
		}

		/// <summary>
		/// Reserves the descriptor id while it is still 0 or less and, for embedded subsets, the
		/// font file and CIDSet ids in that order; later calls keep the same ids.
		/// </summary>
		public override void JobPaused (OwinConstants writer, BinderWrapper xRef)
		{
			base.JobPaused (writer, xRef);
			if (DescriptorId <= 0) {
				DescriptorId = xRef.FileSearch ();
				if (IsSubset && Embed) {
					FontFileId = xRef.FileSearch ();
					CidSetId = xRef.FileSearch ();
				}
			}
		}

		/// <summary>
		/// Writes the font dictionary under NewNode and then, through Reorder, the descriptor and
		/// any embedded data; JobPaused must have run so DescriptorId names a reserved object.
		/// </summary>
		public override void RotateImageCW (OwinConstants writer, BinderWrapper xRef)
		{
			FooRegistry.ShowStats (xRef, writer, NewNode);
			AnyActionMatch.GetLocalCount (writer);
			AnyActionMatch.ScanChildren (writer, TPdfToken.TypeName, TPdfToken.FontName);
			AnyActionMatch.CreateBaseName (writer, TPdfToken.SubtypeName, GetSubtypeName ());
			AnyActionMatch.CreateBaseName (writer, TPdfToken.BaseFontName, QueueRebuild (Embed, IsSubset));
			if (!Writer.WriteToFile ()) {
				AnyActionMatch.CreateBaseName (writer, TPdfToken.EncodingName, GetEncodingName ());
			}
			// Clamped to 0 when no character was recorded, matching the range WriteWidths covers.
			long firstChar = AddMethod;
			if (firstChar < 0L) {
				firstChar = 0L;
			}
			AnyActionMatch.CreateBaseName (writer, TPdfToken.FirstCharName, CorMethodAttr.SanitizeValue (firstChar));
			AnyActionMatch.CreateBaseName (writer, TPdfToken.LastCharName, CorMethodAttr.SanitizeValue (LPTStr));
			AnyActionMatch.CreateBaseName (writer, TPdfToken.FontDescriptorName, FooRegistry.BindCommand (DescriptorId));
			WriteWidths (writer);
			AnyActionMatch.EndObject (writer);
			FooRegistry.SkipsComments (writer);
			writer.ReadSemantics (xRef);
			Reorder (writer, DescriptorId, FontFileId, CidSetId, xRef, Embed, IsSubset);
		}

		/// <summary>
		/// Pads the bitmap to Get2CDigit()/8 + 1 bytes, e.g. 20 gives bytes 0 to 2, and returns a
		/// copy; the padding stays in CidSet.
		/// </summary>
		public override byte[] SetNewModifier ()
		{
			int lastByte = ConferenceInfo.Get2CDigit () / 8;
			for (int i = CidSet.Count; i <= lastByte; i++) {
				CidSet.Add (0);
			}
			return CidSet.ToArray ();
		}

		/// <summary>
		/// If this font lacks the character, the fallback at this level is tried; when the fallback
		/// has it, this font records nothing and true is returned. At level 0 a character no font
		/// has is still recorded; deeper levels record only characters they contain.
		/// </summary>
		public override bool LogWithEventID (int ch, int fallbackLevel)
		{
			bool found = Writer.LoggerTest (ch);
			if (!found) {
				ModuleReader fallback = BalanceLeftDel (fallbackLevel);
				if (fallback != null && fallback.LogWithEventID (ch, fallbackLevel + 1)) {
					return true;
				}
			}
			if (found || fallbackLevel == 0) {
				byte code = BazView.AsWithEndCount (ch);
				// Widens the code range: codes 65 then 32 leave AddMethod 32 and LPTStr 65.
				if (AddMethod < 0 || code < AddMethod) {
					AddMethod = code;
				}
				if (code > LPTStr) {
					LPTStr = code;
				}
				if (Embed && IsSubset) {
					int glyph = ConferenceInfo.GetSerializer (ch);
					MarkInCidSet (glyph);
				}
			}
			return found;
		}

		/// <summary>
		/// Sets the glyph's bit, growing the list as needed; 1 &lt;&lt; 7 - bit parses as 1
		/// &lt;&lt; (7 - bit). Glyph 10 gives byte 1, bit 2, mask 32.
		/// </summary>
		private void MarkInCidSet (int glyph)
		{
			int index = glyph / 8;
			for (int i = CidSet.Count; i <= index; i++) {
				CidSet.Add (0);
			}
			int bit = glyph % 8;
			CidSet [index] |= (byte)(1 << 7 - bit);
		}

		/// <summary>
		/// Records each UTF-16 unit at level 0, so each enters the code range even when no font has
		/// it.
		/// </summary>
		public override void IntSpecGroups (string text)
		{
			for (int i = 0; i < text.Length; i++) {
				int ch = text [i];
				LogWithEventID (ch, 0);
			}
		}
	}
}
