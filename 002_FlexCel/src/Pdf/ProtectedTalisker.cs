/*
 * Builds the PDF page tree and writes it out. XshdRegexType keeps the pages in the order they are
 * added and one shared ParamModel of resources, and it forwards font, image, brush and gradient
 * work to that ParamModel. BuildMetadata writes the Pages object with its Kids, Count and
 * Resources entries, then one page object per page through UriUtil.GetNavigator, then the
 * resources' own objects. PlugInExample gets one object id the first time it is needed and uses it
 * to write a DocMDP dictionary. BooleanPattern formats numbers, rectangles, arrays and bytes as
 * invariant-culture PDF text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
	internal class XshdRegexType: MongoGridFS
	{
		/// <summary>
		/// Pages are kept in the order they were added; a 1-based page number N refers to pages[N -
		/// 1].
		/// </summary>
		private readonly List<Restrictions> pages = new List<Restrictions>();

		internal int RequestType;
		private ParamModel resources;

		internal int TypeLayout;

		/// <summary>
		/// pagesId is the object id of the Pages node: BuildMetadata writes it as that object's
		/// header, and each page uses it as its Parent reference.
		/// </summary>
		internal XshdRegexType(int pagesId, string text, bool flag, QueueMonitor monitor)
		{
			resources = new ParamModel(text, flag, monitor);
			RequestType = pagesId;
		}

		/// <summary>
		/// The new page's Notebooks object is passed to the shared resources as soon as the page is
		/// created.
		/// </summary>
		internal void FindAndRemove(int pageId, int contentsId, TPaperDimensions paperSize)
		{
			Restrictions page = new Restrictions(pageId, new Flags64(contentsId, paperSize), new ImportFixture());
			pages.Add(page);
			resources.DoDecompile(page.Notebooks);
		}

		/// <summary>
		/// Returns true when the number is out of range; with 3 pages, 0 and 4 are invalid and 1 to
		/// 3 are valid.
		/// </summary>
		internal bool FilterMaxStack(int pageNumber)
		{
			return (pageNumber < 1 || pageNumber > pages.Count);
		}
        
		/// <summary>
		/// Maps a 1-based page number to that page's object id; for example, page 2 reads
		/// pages[1].OnFailure.
		/// </summary>
		internal int ReplaceNumber(int pageNumber)
		{
			if (FilterMaxStack(pageNumber))
				PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, pageNumber, pages.Count);
			return pages[pageNumber - 1].OnFailure;
		}

		internal Restrictions this[int index] //Start at 0
		{
			get	{return pages[index];}
		}

		/// <summary>
		/// Order of output: the Pages object, then every page object, then the trailing resources.
		/// resources.TheProperties is passed by reference to each page in turn, so the counter
		/// keeps its value from one page to the next.
		/// </summary>
		internal void BuildMetadata(SetReader writer, CookieInfo xref, RevisionClass signing)
		{
			ObjChain3.ReadXmlIdent(xref, writer, RequestType);
			DestroyCore(writer);
			PopLocalMinima(writer, TPdfToken.TypeName, TPdfToken.PagesName);
			NotifyClosed(writer, xref);
			SetOnlyIndexer(writer, TPdfToken.CountName, pages.Count);
			// Only the Resources key is written here; resources.UpdateInfo writes its value right
			// after it.
			GetPadding(writer, SampleSignaler.MatchLastAndBr(TPdfToken.ResourcesName));
			this.resources.UpdateInfo(writer, xref, true);
			IsProcedure(writer);
			ObjChain3.CreateRule(writer);

			int count = pages.Count;
			for (int i = 0; i < count; i++)
			{
				Restrictions page = pages[i];
				// The page's zero-based index and the total count go to the page writer, which
				// uses them to decide on annotations.
				UriUtil.GetNavigator(writer, RequestType, page, signing, xref, i, count, ref resources.TheProperties);
				page.TypeElement.ParseTestCase(writer, xref, this);
			}
			resources.ClearSelection(writer, xref);
		}

		/// <summary>
		/// Writes the Kids array as one object reference per page, in list order, so it matches the
		/// Count entry.
		/// </summary>
		private void NotifyClosed(SetReader writer, CookieInfo xref)
		{
			GetPadding(writer, SampleSignaler.MatchLastAndBr(TPdfToken.KidsName) + " " + SampleSignaler.MatchLastAndBr(TPdfToken.OpenArray));
			for (int i = 0; i < pages.Count; i++)
			{
				ObjChain3.VisitAccessor(writer, (pages[i].OnFailure));
			}
			GetPadding(writer, SampleSignaler.MatchLastAndBr(TPdfToken.CloseArray));
		}

		/// <summary>
		/// Passes the font request to the shared resources, which may set resourceName.
		/// </summary>
		internal TcpDispatcher FinishFetcher(SetReader writer, TFontMapping fontMapping, TUIFont font, string text, TFontEmbed embed, TFontSubset subset, bool flag, TPdfType pdfType, UnfocusData data, ref string resourceName)
		{
			return resources.RoundUp(writer, fontMapping, font, text, embed, subset, flag, pdfType, data, ref resourceName);
		}

		internal TcpDispatcher GetData(TFontMapping fontMapping, TUIFont font, string text, TFontEmbed embed, TFontSubset subset, bool flag, TPdfType pdfType, UnfocusData data)
		{
			return resources.WriteByte(fontMapping, font, text, embed, subset, flag, pdfType, data);
		}

		internal void ModelDirective(SetReader writer, TUIImage image, Stream imageStream, long id, bool flag)
		{
			resources.CanExecuteRedo(writer, image, imageStream, id, flag);
		}

		internal void VisitGetItem(SetReader writer, TUIHatchBrush brush)
		{
			resources.Disable(writer, brush.HatchStyle, brush.ForegroundColor);
		}

		internal void OnBeginClose(SetReader writer, TUITextureBrush brush, double[] values)
		{
			resources.ExecuteCopy(writer, brush.Image, values);
		}

		/// <summary>
		/// Only the first and last stops are checked for transparency. When either is not opaque
		/// and writer.Replacement is set, a two-stop gray blend whose gray level equals each end
		/// stop's alpha is built; for example, alpha 128 to 255 gives gray 128 to 255. It is
		/// written as an alpha brush bounded by rect, before the color gradient itself.
		/// </summary>
		internal void FirstCall(SetReader writer, TUILinearGradientBrush brush, TUIRectangle rect, TUIRectangle extraRect, string name)
		{
			TUIColorBlend cb = brush.InterpolationColors;
			int last = cb.Count - 1;
			if (cb[0].Color.A != 255 || cb[last].Color.A != 255)
			{
				if (writer.Replacement) 
				{
					TUIColorBlend cb2 = new TUIColorBlend(2);
					cb2[0] = new TUIGradientStop(0, TUIColor.FromArgb(cb[0].Color.A, cb[0].Color.A, cb[0].Color.A));
					cb2[1] = new TUIGradientStop(1.0f, TUIColor.FromArgb(cb[last].Color.A, cb[last].Color.A, cb[last].Color.A));
					ShortParser alphaFunction = this.resources.ModifyBy(ContinueOrigin.QuoteName, cb2, rect, rect.Location, extraRect, name);
					GetTileBounds(writer, 255, TPdfToken.CommandSetAlphaBrush, alphaFunction.ExecuteQuery(), BooleanPattern.AsByteArray(rect, true));
				}
			}

			this.resources.EnterMode(writer, ContinueOrigin.QuoteName, cb, rect, rect.Location, extraRect, name);
		}

		/// <summary>
		/// Same handling as the linear gradient, but it uses the IsThis origin and takes the given
		/// center point instead of rect.Location.
		/// </summary>
		internal void IsOSSuspended(SetReader writer, TUIPathGradientBrush brush, TUIRectangle rect, TUIRectangle extraRect, TPointF center, string name)
		{
			TUIColorBlend cb = brush.InterpolationColors;
			int last = cb.Count - 1;
			if (cb[0].Color.A != 255 || cb[last].Color.A != 255)
			{
				if (writer.Replacement) 
				{
					TUIColorBlend cb2 = new TUIColorBlend(2);
					cb2[0] = new TUIGradientStop(0, TUIColor.FromArgb(cb[0].Color.A, cb[0].Color.A, cb[0].Color.A));
					cb2[1] = new TUIGradientStop(1.0f, TUIColor.FromArgb(cb[last].Color.A, cb[last].Color.A, cb[last].Color.A));
					ShortParser alphaFunction = this.resources.ModifyBy(ContinueOrigin.IsThis, cb2, rect, center, extraRect, name);
					GetTileBounds(writer, 255, TPdfToken.CommandSetAlphaBrush, alphaFunction.ExecuteQuery(), BooleanPattern.AsByteArray(rect, true));
				}
			}

			this.resources.EnterMode(writer, ContinueOrigin.IsThis, cb, rect, center, extraRect, name);
		}

		internal void GetTileBounds(SetReader writer, int alpha, TPdfToken command, CFormatString function, string bbox)
		{
			this.resources.ReadUInt16(writer, alpha, command, function, bbox);
		}

		/// <summary>
		/// Annotations always go to the most recently added page; they are dropped without error
		/// when no page exists yet.
		/// </summary>
		internal void Disassemble(double x1, double y1, double x2, double y2, string text)
		{
			if (pages.Count == 0) 
				return;

			pages[pages.Count - 1].TypeElement.StringEscaping(new MessageOpcode(x1, y1, x2, y2, text));
		}

		internal void Serializer(double x1, double y1, double x2, double y2, int intValue, double value1, double value2)
		{
			if (pages.Count == 0) 
				return;

			pages[pages.Count - 1].TypeElement.StringEscaping(new FileTarget(x1, y1, x2, y2, intValue, value1, value2));
		}

		internal void GetIssues(double x1, double y1, double x2, double y2, string text, TPdfCommentProperties properties)
		{
			if (pages.Count == 0) 
				return;

			pages[pages.Count - 1].TypeElement.StringEscaping(new DualConverter(x1, y1, x2, y2, text, properties));
		}

		/// <summary>
		/// RevisionClass.IListRemove picks a zero-based page index from the signature and the page
		/// count.
		/// </summary>
		internal Restrictions MyClassCleanup(TPdfSignature signature)
		{
			int Page = RevisionClass.IListRemove(signature, pages.Count);
			return pages[Page];
		}

		/// <summary>
		/// Gives the last page the next StructParents number, but only once: a value of zero or
		/// more means one was already given. For example, with TypeLayout at 0 the page gets 0 and
		/// the counter moves to 1. At least one page must exist.
		/// </summary>
		internal void EmitAttribute()
		{
			if (pages[pages.Count - 1].CalendarCache >= 0)
				return;

			pages[pages.Count - 1].CalendarCache = TypeLayout;
			TypeLayout++;
		}

		public int InMemory
		{
			get
			{
				return pages.Count;
			}
		}

		/// <summary>
		/// Sets OPERATOR on the last page added, so a page must already exist.
		/// </summary>
		internal void GetFileNameFor(int value)
		{
			pages[pages.Count - 1].OPERATOR = value;
		}
	}

	static internal class UriUtil
	{
		/// <summary>
		/// Writes one page object under the page's own id, with Type, Parent, Contents and
		/// MediaBox. Annots are added only when VisitNew allows them, and StructParents only when
		/// the page was given a value.
		/// </summary>
		internal static void GetNavigator(SetReader writer, int parentId, Restrictions page, RevisionClass signing, CookieInfo xref, int pageIndex, int pageCount, ref int resourceCounter)
		{
			ObjChain3.ReadXmlIdent(xref, writer, page.OnFailure);
			MongoGridFS.DestroyCore(writer);
			MongoGridFS.PopLocalMinima(writer, TPdfToken.TypeName, TPdfToken.PageName);
			MongoGridFS.GetRegex(writer, TPdfToken.ParentName,  ObjChain3.DeliverEvent(parentId));
			MongoGridFS.GetRegex(writer, TPdfToken.ContentsName, ObjChain3.DeliverEvent(page.Sources.ShowHelpEnv));
			// Paper dimensions are multiplied by 72/100 to get PDF points, so 100 units equal 72
			// points; a width of 850 gives 612.
			MongoGridFS.GetRegex(writer, TPdfToken.MediaBoxName, SampleSignaler.MatchLastAndBr(TPdfToken.OpenArray) + "0 0 " + BooleanPattern.StatusCode((page.Sources.Hierarchy.Width * 72.0)/100) + " " + BooleanPattern.StatusCode((page.Sources.Hierarchy.Height *72.0)/100) + SampleSignaler.MatchLastAndBr(TPdfToken.CloseArray));

			if (page.TypeElement.VisitNew(signing, pageIndex, pageCount))
				MongoGridFS.GetRegex(writer, TPdfToken.AnnotsName, page.TypeElement.GetCount(writer, xref, signing, pageIndex, pageCount));

			// The page's resources are written through the shared counter, which is passed by
			// reference.
			page.Notebooks.SetIdMember(writer, xref, ref resourceCounter);

			if (page.CalendarCache >= 0)
				MongoGridFS.SetOnlyIndexer(writer, TPdfToken.StructParentsName, page.CalendarCache);

			MongoGridFS.IsProcedure(writer);
			ObjChain3.CreateRule(writer);
		}
	}

	internal class PlugInExample : MongoGridFS
	{
		/// <summary>
		/// -1 means no object id has been given yet.
		/// </summary>
		private int objectId = -1;

		/// <summary>
		/// Writes nothing when docMdpId is negative. Otherwise it writes a dictionary, under the id
		/// from GetColors, that refers to the DocMDP object.
		/// </summary>
		internal void CreateFrom(SetReader writer, CookieInfo xref, int docMdpId)
		{
			if (GetColors(writer, xref, docMdpId) < 0)
				return;

			if (docMdpId < 0)
				return;
            
			ObjChain3.ReadXmlIdent(xref, writer, objectId);
			DestroyCore(writer);
			GetRegex(writer, TPdfToken.DocMDPName, ObjChain3.DeliverEvent(docMdpId));
			IsProcedure(writer);
			ObjChain3.CreateRule(writer);
		}

		/// <summary>
		/// The id comes from xref.Polygon on the first call only and is reused after that; a
		/// negative docMdpId returns -1 and takes no id.
		/// </summary>
		internal int GetColors (SetReader writer, CookieInfo xref, int docMdpId)
		{
			if (docMdpId < 0)
				return -1;

			if (objectId < 0)
				objectId = xref.Polygon();

			return objectId;
		}
	}

	static internal class BooleanPattern
	{
		/// <summary>
		/// Clamps to ±4,000,000 and prints at most four decimals with a '.' separator; for example,
		/// 1.23456 gives "1.2346", 2.0 gives "2" and 5e6 gives "4000000".
		/// </summary>
		public static string StatusCode(double value)
		{
			if (value > 4000000)
				value = 4000000;

			if (value < -4000000)
				value = -4000000;

			return value.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Same format as StatusCode, but with no clamping.
		/// </summary>
		public static string GetRawStats(double value)
		{
			return value.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string IsAccessible(long value)
		{
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string RouteInputsAre(TUIColor color)
		{
			// Scales each channel to 0 to 1; R 255, G 128, B 0 gives "1 0.502 0".
			return StatusCode(color.R/255.0) + " " + StatusCode(color.G/255.0) + " " + StatusCode(color.B/255.0);
		}

		/// <summary>
		/// Writes left, top, right and bottom; ConvertCase writes width and height in place of
		/// right and bottom.
		/// </summary>
		public static string AsByteArray(TUIRectangle rect, bool addBrackets)
		{
			StringBuilder ret = new StringBuilder();
			if (addBrackets)
				ret.Append(SampleSignaler.MatchLastAndBr(TPdfToken.OpenArray));

			ret.Append(StatusCode(rect.Left));
			ret.Append(" ");
			ret.Append(StatusCode(rect.Top));
			ret.Append(" ");
			ret.Append(StatusCode(rect.Right));
			ret.Append(" ");
			ret.Append(StatusCode(rect.Bottom));
			
			if (addBrackets)
				ret.Append(SampleSignaler.MatchLastAndBr(TPdfToken.CloseArray));

			return ret.ToString();
        
		}

		public static string ConvertCase(TUIRectangle rect, bool addBrackets)
		{
			StringBuilder ret = new StringBuilder();
			if (addBrackets)
				ret.Append(SampleSignaler.MatchLastAndBr(TPdfToken.OpenArray));

			ret.Append(StatusCode(rect.Left));
			ret.Append(" ");
			ret.Append(StatusCode(rect.Top));
			ret.Append(" ");
			ret.Append(StatusCode(rect.Width));
			ret.Append(" ");
			ret.Append(StatusCode(rect.Height));
			
			if (addBrackets)
				ret.Append(SampleSignaler.MatchLastAndBr(TPdfToken.CloseArray));

			return ret.ToString();
        
		}

		/// <summary>
		/// Values are separated by spaces with no trailing space; an empty array gives just the
		/// brackets, or an empty string.
		/// </summary>
		public static string ClearPageImpl(double[] values, bool addBrackets)
		{
			StringBuilder ret = new StringBuilder();
			if (addBrackets)
				ret.Append(SampleSignaler.MatchLastAndBr(TPdfToken.OpenArray));

			for (int i = 0; i < values.Length; i++)
			{
				ret.Append(StatusCode(values[i]));
				if (i < values.Length - 1)
					ret.Append(" ");
			}

			if (addBrackets)
				ret.Append(SampleSignaler.MatchLastAndBr(TPdfToken.CloseArray));

			return ret.ToString();
		}

		public static string Completed(int[] values, bool addBrackets)
		{
			StringBuilder ret = new StringBuilder();
			if (addBrackets)
				ret.Append(SampleSignaler.MatchLastAndBr(TPdfToken.OpenArray));

			for (int i = 0; i < values.Length; i++)
			{
				ret.Append(IsAccessible(values[i]));
				if (i < values.Length- 1)
					ret.Append(" ");
			}

			if (addBrackets)
				ret.Append(SampleSignaler.MatchLastAndBr(TPdfToken.CloseArray));

			return ret.ToString();
		}

		/// <summary>
		/// Writes two uppercase hex digits per byte, so {0x0A, 0xFF} with brackets gives
		/// "&lt;0AFF&gt;"; the capacity covers two characters per byte plus the brackets.
		/// </summary>
		public static string PostMetadata(byte[] data, bool addBrackets)
		{
			StringBuilder ret = new StringBuilder(data.Length * 2 + 4);
			if (addBrackets)
				ret.Append("<");

			for (int i = 0; i < data.Length; i++)
			{
				ret.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X2}", data[i]);
			}
			if (addBrackets)
				ret.Append(">");

			return ret.ToString();
        
		}
	}

}
