using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes a PDF file: its pages, and the lines, shapes, text, images, links and comments on them.
	/// </summary>
	/// <remarks>
	/// Coordinates are in points (1/72 inch), with the origin at the top left of the page and y growing down.
	/// Call <see cref="BeginDoc"/>, then <see cref="NewPage"/> before each page, draw, and end with <see cref="EndDoc"/>.
	/// Text uses the fonts by name (they are not embedded) with the widths measured from the fonts of the system,
	/// so the viewer places each character where it was measured.
	/// </remarks>
	public partial class PdfWriter
	{
		#region Private types
		private sealed class TFontResource
		{
			internal string ResName;
			internal int ObjId;
			// Fonts of the text that WinAnsi can't hold (PdfWriter.UnicodeFonts.cs): glyphs by CID, their widths and characters.
			internal TTrueTypeReader Glyphs;
			internal TGlyphSubset Cids;
			internal byte[] Data;
			internal int CidFontId, FontFileId, ToUnicodeId, DescriptorId;
			internal string BaseFont;
			internal readonly SortedDictionary<int, double> Widths = new SortedDictionary<int, double>();
			internal readonly TToUnicodeMap ToUnicode = new TToUnicodeMap();
			internal readonly HashSet<int> Missing = new HashSet<int>();
		}

		private sealed class TPageData
		{
			internal MemoryStream Data;
			internal PdfStream Content;
			internal readonly SortedDictionary<string, int> Fonts = new SortedDictionary<string, int>(StringComparer.Ordinal);
			internal readonly List<TPdfImage> Images = new List<TPdfImage>();
			internal readonly SortedDictionary<string, int> ExtGStates = new SortedDictionary<string, int>(StringComparer.Ordinal);
			internal readonly List<int> Annots = new List<int>();
			internal double Width;
			internal double Height;
		}

		/// <summary>
		/// Writes the structure tree of a tagged file for the <see cref="IPdfTagActions"/> of the writer.
		/// </summary>
		private sealed class TTagger : IPdfPageTagger, IPdfTeardownTagger, IPdfRoleTag
		{
			private readonly PdfWriter Writer;
			internal readonly List<int> RootKids = new List<int>();
			internal readonly SortedDictionary<string, string> Roles = new SortedDictionary<string, string>(StringComparer.Ordinal);
			internal readonly List<SortedDictionary<int, int>> ParentTree = new List<SortedDictionary<int, int>>();
			internal int RootId;

			internal TTagger(PdfWriter aWriter)
			{
				Writer = aWriter;
				RootId = aWriter.NextObj();
			}

			public int GetObjectIds(int count)
			{
				int first = Writer.NextObj();
				for (int i = 1; i < count; i++) Writer.NextObj();
				return first;
			}

			public void AddStructTag(int objectId, int parentId, IEnumerable<int> kids, string typeName, string altName)
			{
				if (parentId <= 0) RootKids.Add(objectId);
				StringBuilder k = new StringBuilder();
				if (kids != null)
				{
					foreach (int kid in kids) k.Append(ObjectWriter.GetReference(kid)).Append(' ');
				}
				WriteElement(objectId, parentId, typeName, altName, k.Length == 0 ? null : PdfName.Map(TPdfToken.OpenArray) + k.ToString() + PdfName.Map(TPdfToken.CloseArray), false);
			}

			public void AddContentTag(int objectId, int parentId, int mcId, string typeName, string altName)
			{
				// The parent tree maps each marked content of the page back to its element.
				Writer.PageParentTree()[mcId] = objectId;
				WriteElement(objectId, parentId, typeName, altName, mcId.ToString(CultureInfo.InvariantCulture), true);
			}

			public void AddRole(string originalName, string standardName)
			{
				Roles[originalName] = standardName;
			}

			private void WriteElement(int objectId, int parentId, string typeName, string altName, string kids, bool inPage)
			{
				PdfStream o = Writer.FOut;
				ObjectWriter.BeginObj(Writer, o, objectId);
				PdfDict.WriteStart(o);
				PdfDict.WriteTokenProp(o, TPdfToken.TypeName, TPdfToken.StructElemName);
				PdfDict.WriteProp(o, TPdfToken.SName, "/" + typeName);
				PdfDict.WriteProp(o, TPdfToken.PName, ObjectWriter.GetReference(parentId > 0 ? parentId : RootId));
				if (inPage) PdfDict.WriteProp(o, TPdfToken.PgName, ObjectWriter.GetReference(Writer.GetPageId(Writer.PageCount)));
				if (kids != null) PdfDict.WriteProp(o, TPdfToken.KName, kids);
				if (altName != null) PdfDict.WriteProp(o, TPdfToken.AltName, TextString(altName));
				PdfDict.WriteEnd(o);
				ObjectWriter.EndObj(o);
			}
		}
		#endregion

		#region Variables
		private const int FirstFontChar = 32;
		private const int LastFontChar = 255;
		private static readonly Encoding WinAnsi = Encoding.GetEncoding(1252, new EncoderReplacementFallback("?"), new DecoderReplacementFallback("?"));

		private PdfStream FOut;
		private readonly List<long> ObjOffsets = new List<long>();
		private readonly Dictionary<int, int> PageIds = new Dictionary<int, int>();
		private readonly Dictionary<int, double> PageHeights = new Dictionary<int, double>();
		private readonly Dictionary<string, TFontResource> Fonts = new Dictionary<string, TFontResource>(StringComparer.Ordinal);
		private readonly Dictionary<string, int> ExtGStates = new Dictionary<string, int>(StringComparer.Ordinal);
		private readonly List<TPdfImage> Images = new List<TPdfImage>();
		private readonly List<TPdfImage> WrittenImages = new List<TPdfImage>();
		private int PagesId;
		private int PageCount;
		private int ImageCount;
		private TPageData Page;
		private TTagger Tagger;

		private double[] Matrix;
		private readonly Stack<double[]> SavedMatrices = new Stack<double[]>();
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a writer with A4 pages.
		/// </summary>
		public PdfWriter()
		{
			PageSize = new TPaperDimensions(string.Empty, 827, 1169);
			FontEmbed = TFontEmbed.DontEmbed;
			FontSubset = TFontSubset.Subset;
			UnlicensedFontAction = TUnlicensedFontAction.Error;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Size of the pages, in hundredths of an inch. A change applies from the next <see cref="NewPage"/>.
		/// </summary>
		public TPaperDimensions PageSize { get; set; }

		/// <summary>
		/// Which fonts are embedded in the file. An embedded font is read from its TrueType file: the one that
		/// <see cref="GetFontData"/> gives, or the one in the font folder.
		/// </summary>
		public TFontEmbed FontEmbed { get; set; }

		/// <summary>
		/// Whether an embedded font holds only the glyphs of the characters it can show in the file (those of the
		/// WinAnsi encoding), or the whole font file. Symbol fonts are always embedded whole.
		/// </summary>
		public TFontSubset FontSubset { get; set; }

		/// <summary>
		/// What to do when a font that must be embedded has a license that doesn't allow it.
		/// </summary>
		public TUnlicensedFontAction UnlicensedFontAction { get; set; }

		/// <summary>
		/// When not null, the file is tagged: at the end of each page and of the document, these actions write the
		/// structure tree that the marked content of <see cref="TagContentBegin"/> belongs to. Set it before
		/// <see cref="BeginDoc"/>.
		/// </summary>
		public IPdfTagActions TagActions { get; set; }
		#endregion

		#region Events
		/// <summary>
		/// Asks for the bytes of a font file before the font folder is searched.
		/// </summary>
		public event GetFontDataEventHandler GetFontData;

		/// <summary>
		/// Asks for the folder where the font files are, before it is searched.
		/// </summary>
		public event GetFontFolderEventHandler GetFontFolder;

		/// <summary>
		/// Lets the caller change whether a font is embedded.
		/// </summary>
		public event FontEmbedEventHandler OnFontEmbed;
		#endregion

		#region Document
		/// <summary>
		/// Starts writing a PDF file to <paramref name="aStream"/>.
		/// </summary>
		public void BeginDoc(Stream aStream)
		{
			FOut = new PdfStream(aStream, Signature);
			Forms = new TAcroForm(Signature);
			Perms = new TPdfPerms();
			Info = new TPdfInfo();
			LastPage = false;
			ObjOffsets.Clear();
			PageIds.Clear();
			PageHeights.Clear();
			Fonts.Clear();
			ExtGStates.Clear();
			Images.Clear();
			WrittenImages.Clear();
			PageCount = 0;
			ImageCount = 0;
			Page = null;

			BoolConstant.GetInt16(FOut, PdfVersion);
			PagesId = NextObj();
			Tagger = TagActions == null ? null : new TTagger(this);
		}

		/// <summary>
		/// Ends the current page, if there is one, and starts a new one of size <see cref="PageSize"/>.
		/// </summary>
		public void NewPage()
		{
			CheckStarted();
			EndPage();

			PageCount++;
			Page = new TPageData();
			Page.Data = new MemoryStream();
			Page.Content = new PdfStream(Page.Data);
			Page.Width = PageSize.Width * 72.0 / 100.0;
			Page.Height = PageSize.Height * 72.0 / 100.0;
			PageHeights[PageCount] = Page.Height;

			Matrix = new double[] { 1, 0, 0, 1, 0, 0 };
			SavedMatrices.Clear();
			// The page is drawn with the origin at the top left and y growing down.
			WriteContent("1 0 0 -1 0 " + Num(Page.Height) + " cm");
		}

		/// <summary>
		/// Ends the file: writes the last page, the page tree, the catalog and the cross reference table.
		/// </summary>
		public void EndDoc()
		{
			CheckStarted();
			if (PageCount == 0) NewPage(); //a PDF file has at least one page.
			LastPage = true;
			EndPage();

			ObjectWriter.BeginObj(this, FOut, PagesId);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteTokenProp(FOut, TPdfToken.TypeName, TPdfToken.PagesName);
			StringBuilder kids = new StringBuilder(PdfName.Map(TPdfToken.OpenArray));
			for (int i = 1; i <= PageCount; i++)
			{
				if (i > 1) kids.Append(' ');
				kids.Append(ObjectWriter.GetReference(GetPageId(i)));
			}
			kids.Append(PdfName.Map(TPdfToken.CloseArray));
			PdfDict.WriteProp(FOut, TPdfToken.KidsName, kids.ToString());
			PdfDict.WriteIntProp(FOut, TPdfToken.CountName, PageCount);
			PdfDict.WriteEnd(FOut);
			ObjectWriter.EndObj(FOut);

			foreach (TFontResource font in Fonts.Values) if (font.Glyphs != null) WriteUnicodeFont(font);
			if (Tagger != null) WriteStructTree();

			WriteDocument();
		}

		/// <summary>
		/// Ends the tags of the document and writes the root of the structure tree, with the parent tree of the pages
		/// and the role map.
		/// </summary>
		private void WriteStructTree()
		{
			TagActions.TagsTeardown(Tagger);
			TagActions.DefineRoles(Tagger);

			StringBuilder kids = new StringBuilder(PdfName.Map(TPdfToken.OpenArray));
			foreach (int k in Tagger.RootKids) kids.Append(ObjectWriter.GetReference(k)).Append(' ');
			kids.Append(PdfName.Map(TPdfToken.CloseArray));

			StringBuilder nums = new StringBuilder(PdfName.Map(TPdfToken.StartDictionary) + PdfName.Map(TPdfToken.NumsName) + " " + PdfName.Map(TPdfToken.OpenArray));
			for (int page = 0; page < Tagger.ParentTree.Count; page++)
			{
				SortedDictionary<int, int> mcids = Tagger.ParentTree[page];
				nums.Append(page.ToString(CultureInfo.InvariantCulture)).Append(' ').Append(PdfName.Map(TPdfToken.OpenArray));
				int next = 0;
				foreach (KeyValuePair<int, int> m in mcids)
				{
					// The array is indexed by the marked content id; ids with no element are null.
					for (; next < m.Key; next++) nums.Append(PdfName.Map(TPdfToken.NullText)).Append(' ');
					nums.Append(ObjectWriter.GetReference(m.Value)).Append(' ');
					next = m.Key + 1;
				}
				nums.Append(PdfName.Map(TPdfToken.CloseArray)).Append(' ');
			}
			nums.Append(PdfName.Map(TPdfToken.CloseArray)).Append(PdfName.Map(TPdfToken.EndDictionary));

			ObjectWriter.BeginObj(this, FOut, Tagger.RootId);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteTokenProp(FOut, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
			PdfDict.WriteProp(FOut, TPdfToken.KName, kids.ToString());
			PdfDict.WriteProp(FOut, TPdfToken.ParentTreeName, nums.ToString());
			PdfDict.WriteIntProp(FOut, TPdfToken.ParentTreeNextKeyName, Tagger.ParentTree.Count);
			if (Tagger.Roles.Count > 0)
			{
				StringBuilder roles = new StringBuilder(PdfName.Map(TPdfToken.StartDictionary));
				foreach (KeyValuePair<string, string> r in Tagger.Roles) roles.Append('/').Append(r.Key).Append(" /").Append(r.Value).Append(' ');
				roles.Append(PdfName.Map(TPdfToken.EndDictionary));
				PdfDict.WriteProp(FOut, TPdfToken.RoleMapName, roles.ToString());
			}
			PdfDict.WriteEnd(FOut);
			ObjectWriter.EndObj(FOut);
		}

		/// <summary>
		/// The marked content ids of the current page with the elements they belong to.
		/// </summary>
		private SortedDictionary<int, int> PageParentTree()
		{
			while (Tagger.ParentTree.Count < PageCount) Tagger.ParentTree.Add(new SortedDictionary<int, int>());
			return Tagger.ParentTree[PageCount - 1];
		}

		private void CheckStarted()
		{
			if (FOut == null) PdfMessages.ThrowException(PdfErr.ErrInternal);
		}

		private void CheckPage()
		{
			if (Page == null) NewPage();
		}

		/// <summary>
		/// Writes the content, the annotations and the object of the current page.
		/// </summary>
		private void EndPage()
		{
			if (Page == null) return;
			if (Tagger != null)
			{
				PageParentTree();
				TagActions.TagsInPage(PageCount, Tagger);
			}

			int contentsId = NextObj();
			byte[] data = Deflate(Page.Data.ToArray());
			ObjectWriter.BeginObj(this, FOut, contentsId);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteIntProp(FOut, TPdfToken.LengthName, data.Length);
			PdfDict.WriteTokenProp(FOut, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
			PdfDict.WriteEnd(FOut);
			PdfStreamBlock.WriteStreamStart(FOut);
			FOut.Write(data);
			PdfStreamBlock.WriteStreamEnd(FOut);
			ObjectWriter.EndObj(FOut);

			int pageId = GetPageId(PageCount);
			ObjectWriter.BeginObj(this, FOut, pageId);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteTokenProp(FOut, TPdfToken.TypeName, TPdfToken.PageName);
			PdfDict.WriteProp(FOut, TPdfToken.ParentName, ObjectWriter.GetReference(PagesId));
			PdfDict.WriteProp(FOut, TPdfToken.MediaBoxName, PdfNumber.GetArray(new double[] { 0, 0, Page.Width, Page.Height }, true));
			WriteResources();
			PdfDict.WriteProp(FOut, TPdfToken.ContentsName, ObjectWriter.GetReference(contentsId));
			if (Tagger != null)
			{
				PdfDict.WriteIntProp(FOut, TPdfToken.StructParentsName, PageCount - 1);
				PdfDict.WriteProp(FOut, TPdfToken.TabsName, "/S");
			}
			// The signature field is on its page; until the last page is known, only a page it names can hold it.
			int pageIndex = PageCount - 1;
			int pagesKnown = LastPage ? PageCount : int.MaxValue;
			string formAnnots = Forms.ReconnectTo(pageIndex, pagesKnown) ? Forms.GetPageFields(FOut, this, pageIndex, pagesKnown) : string.Empty;
			if (Page.Annots.Count > 0 || formAnnots.Length > 0)
			{
				StringBuilder annots = new StringBuilder(PdfName.Map(TPdfToken.OpenArray));
				foreach (int a in Page.Annots) annots.Append(ObjectWriter.GetReference(a)).Append(' ');
				annots.Append(formAnnots);
				annots.Append(PdfName.Map(TPdfToken.CloseArray));
				PdfDict.WriteProp(FOut, TPdfToken.AnnotsName, annots.ToString());
			}
			PdfDict.WriteEnd(FOut);
			ObjectWriter.EndObj(FOut);

			foreach (TPdfImage img in Page.Images)
			{
				if (WrittenImages.Contains(img)) continue;
				img.Write(FOut, this);
				WrittenImages.Add(img);
			}

			Page = null;
		}

		private void WriteResources()
		{
			StringBuilder sb = new StringBuilder(PdfName.Map(TPdfToken.ResourcesName) + " " + PdfName.Map(TPdfToken.StartDictionary));
			AppendResourceDict(sb, TPdfToken.FontName, Page.Fonts);
			AppendResourceDict(sb, TPdfToken.ExtGStateName, Page.ExtGStates);
			PdfText.Write(FOut, sb.ToString());
			if (Page.Images.Count > 0)
			{
				PdfText.Write(FOut, PdfName.Map(TPdfToken.XObjectName) + " " + PdfName.Map(TPdfToken.StartDictionary));
				// Each image writes its own name and reference, and takes its object ids the first time.
				foreach (TPdfImage img in Page.Images) img.WriteReference(FOut, this);
				PdfText.Write(FOut, PdfName.Map(TPdfToken.EndDictionary));
			}
			PdfText.WriteLine(FOut, PdfName.Map(TPdfToken.EndDictionary));
		}

		private static void AppendResourceDict(StringBuilder sb, TPdfToken key, SortedDictionary<string, int> items)
		{
			if (items.Count == 0) return;
			sb.Append(PdfName.Map(key)).Append(' ').Append(PdfName.Map(TPdfToken.StartDictionary));
			foreach (KeyValuePair<string, int> item in items)
			{
				sb.Append(item.Key).Append(' ').Append(ObjectWriter.GetReference(item.Value)).Append(' ');
			}
			sb.Append(PdfName.Map(TPdfToken.EndDictionary));
		}

		private void WriteXRef(int catalogId, int infoId, Guid fileId)
		{
			long xrefPos = FOut.Position;
			PdfText.WriteLine(FOut, PdfName.Map(TPdfToken.XRef));
			PdfText.WriteLine(FOut, "0 " + (ObjOffsets.Count + 1).ToString(CultureInfo.InvariantCulture));
			PdfText.WriteLine(FOut, "0000000000 65535 f ");
			foreach (long offset in ObjOffsets)
			{
				// An id that was reserved but never written, such as a link to a page that was not made, is free.
				if (offset < 0) PdfText.WriteLine(FOut, "0000000000 00001 f ");
				else PdfText.WriteLine(FOut, offset.ToString("0000000000", CultureInfo.InvariantCulture) + " 00000 n ");
			}

			string id = "<" + fileId.ToString("N") + ">";
			PdfText.WriteLine(FOut, PdfName.Map(TPdfToken.Trailer));
			PdfDict.WriteStart(FOut);
			PdfDict.WriteIntProp(FOut, TPdfToken.SizeName, ObjOffsets.Count + 1);
			PdfDict.WriteProp(FOut, TPdfToken.RootName, ObjectWriter.GetReference(catalogId));
			if (infoId >= 0) PdfDict.WriteProp(FOut, TPdfToken.InfoName, ObjectWriter.GetReference(infoId));
			PdfDict.WriteProp(FOut, TPdfToken.IDName, PdfName.Map(TPdfToken.OpenArray) + id + " " + id + PdfName.Map(TPdfToken.CloseArray));
			PdfDict.WriteEnd(FOut);
			PdfText.WriteLine(FOut, PdfName.Map(TPdfToken.StartXRef));
			PdfText.WriteLine(FOut, xrefPos.ToString(CultureInfo.InvariantCulture));
			PdfText.WriteLine(FOut, PdfName.Map(TPdfToken.Eof));
		}
		#endregion

		#region Objects
		/// <summary>
		/// Reserves the id of a new object of the file.
		/// </summary>
		internal int NextObj()
		{
			ObjOffsets.Add(-1);
			return ObjOffsets.Count;
		}

		/// <summary>
		/// Records where the object <paramref name="objId"/> starts in the file.
		/// </summary>
		internal void SetObjOffset(int objId, long offset)
		{
			ObjOffsets[objId - 1] = offset;
		}

		private int GetPageId(int page)
		{
			int id;
			if (!PageIds.TryGetValue(page, out id))
			{
				id = NextObj();
				PageIds.Add(page, id);
			}
			return id;
		}
		#endregion

		#region Graphics state
		/// <summary>
		/// Saves the transform, the clipping and the colors, to go back to them with <see cref="RestoreState"/>.
		/// </summary>
		public void SaveState()
		{
			CheckPage();
			SavedMatrices.Push((double[])Matrix.Clone());
			WriteContent("q");
		}

		/// <summary>
		/// Goes back to the state of the last <see cref="SaveState"/>.
		/// </summary>
		public void RestoreState()
		{
			CheckPage();
			if (SavedMatrices.Count == 0) return;
			Matrix = SavedMatrices.Pop();
			WriteContent("Q");
		}

		/// <summary>
		/// Turns later drawing <paramref name="angle"/> degrees counterclockwise around (<paramref name="x"/>, <paramref name="y"/>),
		/// as the canvases of the renderer turn (a cell's text rotated 90 degrees reads upwards).
		/// </summary>
		public void Rotate(double x, double y, double angle)
		{
			double rad = -angle * Math.PI / 180.0;
			double cos = Math.Cos(rad);
			double sin = Math.Sin(rad);
			// Translate to the center, rotate and translate back, as one matrix.
			Concat(new double[] { cos, sin, -sin, cos, x - cos * x + sin * y, y - sin * x - cos * y });
		}

		/// <summary>
		/// Scales later drawing by <paramref name="sx"/> horizontally and <paramref name="sy"/> vertically.
		/// </summary>
		public void ScaleBy(double sx, double sy)
		{
			Concat(new double[] { sx, 0, 0, sy, 0, 0 });
		}

		/// <summary>
		/// Scales later drawing by <paramref name="sx"/> horizontally and <paramref name="sy"/> vertically around
		/// (<paramref name="x"/>, <paramref name="y"/>), which stays where it is.
		/// </summary>
		public void ScaleBy(double x, double y, double sx, double sy)
		{
			Concat(new double[] { sx, 0, 0, sy, x - sx * x, y - sy * y });
		}

		/// <summary>
		/// Where a point lands in the page with the current transform.
		/// </summary>
		public TPointF Transform(TPointF p)
		{
			CheckPage();
			return new TPointF(Matrix[0] * p.X + Matrix[2] * p.Y + Matrix[4], Matrix[1] * p.X + Matrix[3] * p.Y + Matrix[5]);
		}

		/// <summary>
		/// The current transform, as [m11, m12, m21, m22, dx, dy].
		/// </summary>
		public double[] GetMatrix()
		{
			CheckPage();
			return (double[])Matrix.Clone();
		}

		private void Concat(double[] m)
		{
			CheckPage();
			double[] c = Matrix;
			Matrix = new double[]
			{
				m[0] * c[0] + m[1] * c[2], m[0] * c[1] + m[1] * c[3],
				m[2] * c[0] + m[3] * c[2], m[2] * c[1] + m[3] * c[3],
				m[4] * c[0] + m[5] * c[2] + c[4], m[4] * c[1] + m[5] * c[3] + c[5]
			};
			WriteContent(PdfNumber.GetArray(m, false) + " cm");
		}
		#endregion

		#region Lines and shapes
		/// <summary>
		/// Draws a line from (x1, y1) to (x2, y2).
		/// </summary>
		public void DrawLine(TUIPen pen, double x1, double y1, double x2, double y2)
		{
			if (pen == null) return;
			DrawLines(pen, new TPointF[] { new TPointF(x1, y1), new TPointF(x2, y2) });
		}

		/// <summary>
		/// Draws lines that join the points, one after the other.
		/// </summary>
		public void DrawLines(TUIPen pen, TPointF[] points)
		{
			if (pen == null || points == null || points.Length < 2) return;
			CheckPage();
			StringBuilder sb = new StringBuilder();
			AppendPolyline(sb, points, false);
			Paint(sb.ToString(), pen, null, false);
		}

		/// <summary>
		/// Draws the outline of a rectangle.
		/// </summary>
		public void DrawRectangle(TUIPen pen, double x, double y, double width, double height)
		{
			DrawAndFillRectangle(pen, null, x, y, width, height);
		}

		/// <summary>
		/// Fills a rectangle.
		/// </summary>
		public void FillRectangle(TUIBrush brush, double x, double y, double width, double height)
		{
			DrawAndFillRectangle(null, brush, x, y, width, height);
		}

		/// <summary>
		/// Fills a rectangle with <paramref name="brush"/> and draws its outline with <paramref name="pen"/>. Either can be null.
		/// </summary>
		public void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
		{
			if (pen == null && brush == null) return;
			CheckPage();
			Paint(RectPath(x, y, width, height), pen, brush, false);
		}

		/// <summary>
		/// Fills a polygon with <paramref name="brush"/> and draws its outline with <paramref name="pen"/>. Either can be null.
		/// </summary>
		public void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points)
		{
			if ((pen == null && brush == null) || points == null || points.Length < 2) return;
			CheckPage();
			StringBuilder sb = new StringBuilder();
			AppendPolyline(sb, points, true);
			Paint(sb.ToString(), pen, brush, true);
		}

		/// <summary>
		/// Fills and outlines a shape made of cubic Bézier curves: the first point, then three points for each curve.
		/// </summary>
		public void DrawAndFillBeziers(TUIPen pen, TUIBrush brush, TPointF[] points)
		{
			if ((pen == null && brush == null) || points == null || points.Length < 4) return;
			CheckPage();
			StringBuilder sb = new StringBuilder();
			AppendBeziers(sb, points, brush != null);
			Paint(sb.ToString(), pen, brush, brush != null);
		}

		/// <summary>
		/// Fills and outlines a shape made of several Bézier paths. A path is closed when its entry of
		/// <paramref name="closeCurve"/> is true; with no <paramref name="closeCurve"/>, the paths are closed when filled.
		/// </summary>
		public void DrawAndFillMultiBeziers(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closeCurve = null)
		{
			if ((pen == null && brush == null) || points == null) return;
			CheckPage();
			string path = MultiPath(points, null, brush != null && closeCurve == null, closeCurve);
			if (path.Length == 0) return;
			Paint(path, pen, brush, false);
		}

		private static string RectPath(double x, double y, double width, double height)
		{
			return Num(x) + " " + Num(y) + " " + Num(width) + " " + Num(height) + " " + PdfName.Map(TPdfToken.CommandRectangle);
		}

		private static void AppendPolyline(StringBuilder sb, TPointF[] points, bool close)
		{
			sb.Append(Num(points[0].X)).Append(' ').Append(Num(points[0].Y)).Append(" m ");
			for (int i = 1; i < points.Length; i++)
			{
				sb.Append(Num(points[i].X)).Append(' ').Append(Num(points[i].Y)).Append(" l ");
			}
			if (close) sb.Append("h ");
		}

		private static void AppendBeziers(StringBuilder sb, TPointF[] points, bool close)
		{
			sb.Append(Num(points[0].X)).Append(' ').Append(Num(points[0].Y)).Append(" m ");
			for (int i = 1; i + 2 < points.Length; i += 3)
			{
				for (int k = 0; k < 3; k++) sb.Append(Num(points[i + k].X)).Append(' ').Append(Num(points[i + k].Y)).Append(' ');
				sb.Append("c ");
			}
			if (close) sb.Append("h ");
		}

		private static string MultiPath(TPointF[][] points, bool[] isBezier, bool close, bool[] closeCurve = null)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < points.Length; i++)
			{
				TPointF[] p = points[i];
				if (p == null || p.Length < 2) continue;
				// With no flags, every part is a Bézier path.
				if (isBezier == null || (i < isBezier.Length && isBezier[i])) AppendBeziers(sb, p, close || (closeCurve != null && i < closeCurve.Length && closeCurve[i]));
				else AppendPolyline(sb, p, close);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Paints a path: fills it with the brush, if any, and strokes it with the pen, if any.
		/// </summary>
		private void Paint(string path, TUIPen pen, TUIBrush brush, bool closed)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("q ");
			double fillAlpha = 1, strokeAlpha = 1;
			if (brush != null)
			{
				TUIColor fill = BrushColor(brush);
				sb.Append(ColorOp(fill, false)).Append(' ');
				fillAlpha = fill.A / 255.0;
			}
			if (pen != null)
			{
				sb.Append(PenOps(pen)).Append(' ');
				strokeAlpha = pen.Color.A / 255.0;
			}
			AppendAlpha(sb, fillAlpha, strokeAlpha);

			sb.Append(path).Append(' ');
			if (brush != null && pen != null) sb.Append(closed ? "b*" : "B*");
			else if (brush != null) sb.Append("f*");
			else sb.Append(closed ? "s" : "S");
			sb.Append(" Q");
			WriteContent(sb.ToString());
		}

		private string PenOps(TUIPen pen)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(ColorOp(pen.Color, true));
			double w = pen.Width;
			sb.Append(' ').Append(Num(w)).Append(" w");
			sb.Append(' ').Append((int)pen.LineCap).Append(" J");
			sb.Append(' ').Append((int)pen.LineJoin).Append(" j");

			double[] dash = DashCalculator.GetDashStyle(pen.DashStyle, w, pen.LineCap, false);
			if (dash != null)
			{
				sb.Append(' ').Append(PdfNumber.GetArray(dash, true)).Append(" 0 d");
			}
			return sb.ToString();
		}

		/// <summary>
		/// The color that a brush paints with. Brushes of several colors paint with the average of their colors.
		/// </summary>
		private static TUIColor BrushColor(TUIBrush brush)
		{
			TUISolidBrush solid = brush as TUISolidBrush;
			if (solid != null) return solid.Color;

			TUIHatchBrush hatch = brush as TUIHatchBrush;
			if (hatch != null) return Average(new TUIColor[] { hatch.ForegroundColor, hatch.BackgroundColor });

			TUIColorBlend blend = null;
			TUILinearGradientBrush linear = brush as TUILinearGradientBrush;
			if (linear != null) blend = linear.InterpolationColors;
			TUIPathGradientBrush pathGradient = brush as TUIPathGradientBrush;
			if (pathGradient != null)
			{
				blend = pathGradient.InterpolationColors;
				if (blend == null || blend.Count == 0) return Average(new TUIColor[] { pathGradient.CenterColor, pathGradient.SurroundColor });
			}

			if (blend != null && blend.Count > 0)
			{
				TUIColor[] colors = new TUIColor[blend.Count];
				for (int i = 0; i < colors.Length; i++) colors[i] = blend[i].Color;
				return Average(colors);
			}

			PdfMessages.ThrowException(PdfErr.ErrInternal); //a brush of a kind that has no color.
			return TUIColor.Empty;
		}

		private static TUIColor Average(TUIColor[] colors)
		{
			int a = 0, r = 0, g = 0, b = 0;
			foreach (TUIColor c in colors)
			{
				a += c.A; r += c.R; g += c.G; b += c.B;
			}
			int n = colors.Length;
			return TUIColor.FromArgb(a / n, r / n, g / n, b / n);
		}

		private static string ColorOp(TUIColor color, bool stroke)
		{
			return Num(color.R / 255.0) + " " + Num(color.G / 255.0) + " " + Num(color.B / 255.0) + (stroke ? " RG" : " rg");
		}

		/// <summary>
		/// Sets the transparency of the fill and the stroke through a graphics state of the page, when they are not opaque.
		/// </summary>
		private void AppendAlpha(StringBuilder sb, double fillAlpha, double strokeAlpha)
		{
			if (fillAlpha >= 1 && strokeAlpha >= 1) return;
			string key = Num(fillAlpha) + " " + Num(strokeAlpha);
			int objId;
			if (!ExtGStates.TryGetValue(key, out objId))
			{
				objId = NextObj();
				ExtGStates.Add(key, objId);
				ObjectWriter.BeginObj(this, FOut, objId);
				PdfDict.WriteStart(FOut);
				PdfDict.WriteTokenProp(FOut, TPdfToken.TypeName, TPdfToken.ExtGStateName);
				PdfDict.WriteProp(FOut, TPdfToken.CommandSetAlphaBrush, Num(fillAlpha));
				PdfDict.WriteProp(FOut, TPdfToken.CAName, Num(strokeAlpha));
				PdfDict.WriteEnd(FOut);
				ObjectWriter.EndObj(FOut);
			}
			string resName = PdfName.Map(TPdfToken.GStatePrefix) + objId.ToString(CultureInfo.InvariantCulture);
			Page.ExtGStates[resName] = objId;
			sb.Append(resName).Append(' ').Append(PdfName.Map(TPdfToken.Commandgs)).Append(' ');
		}
		#endregion

		#region Clipping
		/// <summary>
		/// Limits later drawing to the inside of a rectangle, or to its outside when <paramref name="exclude"/> is true.
		/// </summary>
		public void ClipRectangle(double x, double y, double width, double height, bool exclude)
		{
			CheckPage();
			Clip(RectPath(x, y, width, height), exclude);
		}

		/// <summary>
		/// Limits later drawing to the inside of a rectangle.
		/// </summary>
		public void IntersectClipRegion(TUIRectangle rect)
		{
			ClipRectangle(rect.Left, rect.Top, rect.Width, rect.Height, false);
		}

		/// <summary>
		/// Limits later drawing to the inside of a polygon, or to its outside when <paramref name="exclude"/> is true.
		/// </summary>
		public void ClipPolygon(TPointF[] points, bool exclude)
		{
			if (points == null || points.Length < 2) return;
			CheckPage();
			StringBuilder sb = new StringBuilder();
			AppendPolyline(sb, points, true);
			Clip(sb.ToString(), exclude);
		}

		/// <summary>
		/// Limits later drawing to the inside of a Bézier path, or to its outside when <paramref name="exclude"/> is true.
		/// </summary>
		public void ClipBeziers(TPointF[] points, bool exclude)
		{
			if (points == null || points.Length < 4) return;
			CheckPage();
			StringBuilder sb = new StringBuilder();
			AppendBeziers(sb, points, true);
			Clip(sb.ToString(), exclude);
		}

		/// <summary>
		/// Limits later drawing to the inside of a shape of several parts (see <see cref="DrawAndFillMultiBeziers"/>),
		/// or to its outside when <paramref name="exclude"/> is true.
		/// </summary>
		public void ClipMultiBeziers(bool exclude, TPointF[][] points, bool[] isBezier = null)
		{
			if (points == null) return;
			CheckPage();
			string path = MultiPath(points, isBezier, true);
			if (path.Length == 0) return;
			Clip(path, exclude);
		}

		private void Clip(string path, bool exclude)
		{
			if (exclude)
			{
				// With the even-odd rule, a rectangle far larger than the page around the path leaves only its outside.
				const double Far = 100000;
				path = RectPath(-Far, -Far, 2 * Far, 2 * Far) + " " + path;
			}
			WriteContent(path + " W* n");
		}
		#endregion

		#region Text
		/// <summary>
		/// Draws text with its baseline at <paramref name="y"/>, filled with <paramref name="brush"/>.
		/// </summary>
		public void DrawString(string text, TUIFont font, TUIBrush brush, double x, double y)
		{
			DrawString(text, font, null, brush, x, y);
		}

		/// <summary>
		/// Draws text with its baseline at <paramref name="y"/>, filled with <paramref name="brush"/> and outlined with
		/// <paramref name="pen"/>. Either can be null.
		/// </summary>
		public void DrawString(string text, TUIFont font, TUIPen pen, TUIBrush brush, double x, double y)
		{
			DrawString(text, font, new TUITextDecoration(), pen, brush, x, y);
		}

		/// <summary>
		/// Draws text with its baseline at <paramref name="y"/>, underlined or struck out as <paramref name="decoration"/>
		/// or the font's style says.
		/// </summary>
		public void DrawString(string text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, double x, double y)
		{
			DrawString(text, font, decoration, null, brush, x, y);
		}

		/// <summary>
		/// Draws text as <see cref="DrawString(string, TUIFont, TUITextDecoration, TUIBrush, double, double)"/> does,
		/// outlined with <paramref name="pen"/>.
		/// </summary>
		public void DrawString(string text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, double x, double y)
		{
			if (string.IsNullOrEmpty(text) || font == null || (pen == null && brush == null)) return;
			CheckPage();
			TFontResource res = WinAnsi.GetString(WinAnsi.GetBytes(text)) == text ? null : GetUnicodeFont(font);
			if (res == null) res = GetFont(font);
			Page.Fonts[res.ResName] = res.ObjId;

			StringBuilder sb = new StringBuilder();
			sb.Append("q ");
			double fillAlpha = 1, strokeAlpha = 1;
			int mode = 0;
			if (brush != null)
			{
				TUIColor fill = BrushColor(brush);
				sb.Append(ColorOp(fill, false)).Append(' ');
				fillAlpha = fill.A / 255.0;
			}
			if (pen != null)
			{
				sb.Append(PenOps(pen)).Append(' ');
				strokeAlpha = pen.Color.A / 255.0;
				mode = brush != null ? 2 : 1;
			}
			AppendAlpha(sb, fillAlpha, strokeAlpha);

			// The text matrix flips y back, so the glyphs are upright in the page.
			sb.Append("BT ").Append(res.ResName).Append(' ').Append(Num(font.SizeInPoints)).Append(' ').Append(PdfName.Map(TPdfToken.CommandFont)).Append(' ');
			sb.Append(mode).Append(' ').Append(PdfName.Map(TPdfToken.CommandTextRendering)).Append(' ');
			sb.Append("1 0 0 -1 ").Append(Num(x)).Append(' ').Append(Num(y)).Append(' ').Append(PdfName.Map(TPdfToken.CommandTextMatrix)).Append(' ');
			WriteContent(sb.ToString());
			if (res.Glyphs != null) WriteContent(GlyphString(res, text)); else WriteContent(LiteralString(WinAnsi.GetBytes(text)));
			WriteContent(" " + PdfName.Map(TPdfToken.CommandTextWrite) + " " + PdfName.Map(TPdfToken.CommandEndText) + " Q");

			bool underline = font.Underline || decoration.Underline != TUIUnderline.None;
			bool strikeout = font.Strikeout || decoration.Strikeout != TUIStrikeout.None;
			if (underline || strikeout)
			{
				double width = MeasureString(text, font).Width;
				double thickness = font.SizeInPoints / 14.0;
				TUIColor lineColor = brush != null ? BrushColor(brush) : pen.Color;
				using (TUIPen linePen = TUIPen.Create(lineColor, thickness))
				{
					if (underline)
					{
						double uy = y + font.FontDescent() / 2.0;
						DrawLine(linePen, x, uy, x + width, uy);
						// A double underline adds a second line below, one line width apart.
						if (decoration.Underline == TUIUnderline.Double) DrawLine(linePen, x, uy + 2 * thickness, x + width, uy + 2 * thickness);
					}
					if (strikeout)
					{
						double sy = y - font.SizeInPoints / 4.0;
						DrawLine(linePen, x, sy, x + width, sy);
					}
				}
			}
		}

		/// <summary>
		/// Size of text drawn with a font, in points.
		/// </summary>
		public TUISize MeasureString(string text, TUIFont font)
		{
			// Measured as the font's Widths are (see GetFont), one character at a time: at the font's own size each
			// glyph is rounded to whole pixels, and a whole string is kerned, where the text drawn is not.
			using (TUIFont em = TUIFont.Create(font.Name, 750, font.Style & (TUIFontStyle.Bold | TUIFontStyle.Italic)))
			{
				double width = 0;
				foreach (char c in text ?? string.Empty) width += Math.Round(em.GetWidth(c.ToString(), 96));
				return new TUISize(width * font.SizeInPoints / 1000.0, font.GetHeight(72));
			}
		}

		/// <summary>
		/// Distance from the baseline to the bottom of the lowest glyphs of a font, in points.
		/// </summary>
		public double FontDescent(TUIFont font)
		{
			return font.FontDescent();
		}

		/// <summary>
		/// Extra space between the lines of a font, in points.
		/// </summary>
		public double FontLinespacing(TUIFont font)
		{
			return font.FontLinespacing();
		}

		/// <summary>
		/// Returns the font resource for a font, writing its objects the first time that the font is used.
		/// </summary>
		private TFontResource GetFont(TUIFont font)
		{
			string key = font.Name + "\0" + (int)(font.Style & (TUIFontStyle.Bold | TUIFontStyle.Italic));
			TFontResource res;
			if (Fonts.TryGetValue(key, out res)) return res;

			res = new TFontResource();
			res.ObjId = NextObj();
			res.ResName = PdfName.Map(TPdfToken.FontPrefix) + res.ObjId.ToString(CultureInfo.InvariantCulture);
			Fonts.Add(key, res);

			string baseFont = font.Name.Replace(" ", string.Empty);
			if (font.Bold && font.Italic) baseFont += PdfName.Map(TPdfToken.BoldItalic);
			else if (font.Bold) baseFont += PdfName.Map(TPdfToken.Bold);
			else if (font.Italic) baseFont += PdfName.Map(TPdfToken.Italic);

			// Widths in thousandths of the font size, measured with the font of the system on a font whose em is
			// 1000 pixels at 96 dpi: no glyph is rounded to whole pixels, and 96 dpi is the resolution that GDI+
			// measures at even where (as in libgdiplus) it leaves out the resolution of the canvas.
			double size = font.SizeInPoints;
			double[] widths = new double[LastFontChar - FirstFontChar + 1];
			byte[] one = new byte[1];
			using (TUIFont em = TUIFont.Create(font.Name, 750, font.Style & (TUIFontStyle.Bold | TUIFontStyle.Italic)))
			{
				for (int c = FirstFontChar; c <= LastFontChar; c++)
				{
					one[0] = (byte)c;
					widths[c - FirstFontChar] = Math.Round(em.GetWidth(WinAnsi.GetString(one), 96));
				}
			}

			double descent = font.FontDescent() * 1000.0 / size;
			double ascent = (font.GetHeight(72) - font.FontDescent() - font.FontLinespacing()) * 1000.0 / size;
			// The font lists of the tokens hold upper case names with no spaces, between semicolons.
			string listName = ";" + font.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";
			bool symbolic = PdfName.Map(TPdfToken.StSymbolFonts).IndexOf(listName, StringComparison.Ordinal) >= 0;
			TPdfFontFlags flags = symbolic ? TPdfFontFlags.Symbolic : TPdfFontFlags.Nonsymbolic;
			if (font.Italic) flags |= TPdfFontFlags.Italic;
			if (font.Bold) flags |= TPdfFontFlags.ForceBold;
			if (PdfName.Map(TPdfToken.StSerifFonts).IndexOf(listName, StringComparison.Ordinal) >= 0) flags |= TPdfFontFlags.Serif;
			if (PdfName.Map(TPdfToken.StFixedFonts).IndexOf(listName, StringComparison.Ordinal) >= 0) flags |= TPdfFontFlags.FixedPitch;

			double maxWidth = 0;
			foreach (double w in widths) maxWidth = Math.Max(maxWidth, w);

			TrueTypeFontFile fontFile = GetEmbeddedFontFile(font, symbolic);
			if (fontFile != null && FontSubset == TFontSubset.Subset && !symbolic) baseFont = SubsetTag(res.ObjId) + baseFont;

			int descriptorId = NextObj();
			ObjectWriter.BeginObj(this, FOut, res.ObjId);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteTokenProp(FOut, TPdfToken.TypeName, TPdfToken.FontName);
			PdfDict.WriteTokenProp(FOut, TPdfToken.SubtypeName, TPdfToken.TrueTypeName);
			PdfDict.WriteProp(FOut, TPdfToken.BaseFontName, "/" + baseFont);
			PdfDict.WriteIntProp(FOut, TPdfToken.FirstCharName, FirstFontChar);
			PdfDict.WriteIntProp(FOut, TPdfToken.LastCharName, LastFontChar);
			PdfDict.WriteProp(FOut, TPdfToken.WidthsName, PdfNumber.GetArray(widths, true));
			if (!symbolic) PdfDict.WriteTokenProp(FOut, TPdfToken.EncodingName, TPdfToken.WinAnsiEncodingName);
			PdfDict.WriteProp(FOut, TPdfToken.FontDescriptorName, ObjectWriter.GetReference(descriptorId));
			PdfDict.WriteEnd(FOut);
			ObjectWriter.EndObj(FOut);

			ObjectWriter.BeginObj(this, FOut, descriptorId);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteTokenProp(FOut, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
			PdfDict.WriteProp(FOut, TPdfToken.FontNameName, "/" + baseFont);
			PdfDict.WriteIntProp(FOut, TPdfToken.FlagsName, (int)flags);
			PdfDict.WriteProp(FOut, TPdfToken.FontBBoxName, PdfNumber.GetArray(new double[] { 0, Math.Round(-descent), Math.Round(maxWidth), Math.Round(ascent) }, true));
			PdfDict.WriteIntProp(FOut, TPdfToken.ItalicAngleName, font.Italic ? -12 : 0);
			PdfDict.WriteIntProp(FOut, TPdfToken.FontAscentName, (long)Math.Round(ascent));
			PdfDict.WriteIntProp(FOut, TPdfToken.FontDescentName, (long)Math.Round(-descent));
			PdfDict.WriteIntProp(FOut, TPdfToken.CapHeightName, (long)Math.Round(ascent));
			PdfDict.WriteIntProp(FOut, TPdfToken.StemVName, font.Bold ? 120 : 80);
			int fontFileId = fontFile != null ? NextObj() : -1;
			if (fontFile != null) PdfDict.WriteProp(FOut, TPdfToken.FontFile2Name, ObjectWriter.GetReference(fontFileId));
			PdfDict.WriteEnd(FOut);
			ObjectWriter.EndObj(FOut);

			if (fontFile != null)
			{
				byte[] fontData = fontFile.Data;
				if (FontSubset == TFontSubset.Subset && !symbolic) SubsetFontData(ref fontData, font.Name);
				byte[] data = Deflate(fontData);
				ObjectWriter.BeginObj(this, FOut, fontFileId);
				PdfDict.WriteStart(FOut);
				PdfDict.WriteIntProp(FOut, TPdfToken.LengthName, data.Length);
				PdfDict.WriteIntProp(FOut, TPdfToken.Length1Name, fontData.Length);
				PdfDict.WriteTokenProp(FOut, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
				PdfDict.WriteEnd(FOut);
				PdfStreamBlock.WriteStreamStart(FOut);
				FOut.Write(data);
				PdfStreamBlock.WriteStreamEnd(FOut);
				ObjectWriter.EndObj(FOut);
			}
			return res;
		}

		/// <summary>
		/// Replaces a font file with one that holds only the glyphs of the characters of the WinAnsi encoding, when
		/// the TrueType reader of the PDF engine is in the build (PdfWriter.UnicodeFonts.cs).
		/// </summary>
		partial void SubsetFontData(ref byte[] data, string fontName);

		/// <summary>
		/// Returns the font file to embed for a font, or null when the font is not embedded. A font that is
		/// <paramref name="required"/> (the Type0 fonts of PdfWriter.UnicodeFonts.cs) is embedded whatever <see cref="FontEmbed"/> says.
		/// </summary>
		private TrueTypeFontFile GetEmbeddedFontFile(TUIFont font, bool symbolic, bool required = false)
		{
			bool embed = required || FontEmbed == TFontEmbed.Embed || (FontEmbed == TFontEmbed.OnlySymbolFonts && symbolic);
			if (OnFontEmbed != null)
			{
				FontEmbedEventArgs e = new FontEmbedEventArgs(font, embed);
				OnFontEmbed(this, e);
				embed = e.Embed;
			}
			if (!embed) return null;

			byte[] data = FindFontData(font);
			if (data == null && required) return null; // a required font that can't be had leaves the WinAnsi font.
			if (data == null) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, font.Name);
			TrueTypeFontFile result = new TrueTypeFontFile(data);
			// A FontFile2 holds TrueType outlines; fonts with CFF outlines are not supported.
			if (!result.HasTrueTypeOutlines && required) return null;
			if (!result.HasTrueTypeOutlines) PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, font.Name);

			if (!result.CanEmbed)
			{
				switch (UnlicensedFontAction)
				{
					case TUnlicensedFontAction.Replace:
						return null;
					case TUnlicensedFontAction.Ignore:
						break;
					default:
						FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, font.Name);
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the bytes of the font file of a font: the ones of <see cref="GetFontData"/>, the ones the font was
		/// made from, or the file of the font folder with its family and style. Null when there is none.
		/// </summary>
		private byte[] FindFontData(TUIFont font)
		{
			if (GetFontData != null)
			{
				GetFontDataEventArgs e = new GetFontDataEventArgs(font);
				GetFontData(this, e);
				if (e.Applied && e.FontData != null) return e.FontData;
			}

			byte[] own = font.GetBytes();
			if (own != null) return own;

			string folder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) folder = PdfName.Map(TPdfToken.LinuxFontFolder);
			if (GetFontFolder != null)
			{
				GetFontFolderEventArgs e = new GetFontFolderEventArgs(font, folder);
				GetFontFolder(this, e);
				if (e.Applied) folder = e.FontPath;
			}
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return null;

			string path = FontFolderIndex.Find(folder, font.Name, font.Bold, font.Italic);
			return path == null ? null : File.ReadAllBytes(path);
		}
		#endregion

		#region Images
		/// <summary>
		/// Draws an image stretched to <paramref name="rect"/>. An image equal to one drawn before is written only once.
		/// </summary>
		/// <param name="image">The image.</param>
		/// <param name="rect">Where the image goes in the page.</param>
		/// <param name="imageData">The file of the image, when it is at hand: a png or jpeg file is copied into the PDF
		/// file without decoding it. Null to save the image again.</param>
		/// <param name="transparentColor">A color (as 0x00BBGGRR) that is drawn as transparent, or -1 for none.</param>
		/// <param name="useDCT">True to write the image as jpeg.</param>
		public void DrawImage(TUIImage image, TUIRectangle rect, Stream imageData, long transparentColor, bool useDCT)
		{
			CheckPage();
			if (imageData != null) imageData.Position = 0;
			TUIRectangle fullImage = image == null ? TUIRectangle.Empty : new TUIRectangle(0, 0, image.Width, image.Height);
			TPdfImage img = new TPdfImage(image, ImageCount, imageData, transparentColor, useDCT, true, fullImage);
			TPdfImage existing = Images.Find(x => x.CompareTo(img) == 0);
			if (existing != null) img = existing;
			else
			{
				Images.Add(img);
				ImageCount++;
			}
			if (!Page.Images.Contains(img)) Page.Images.Add(img);

			// The unit square of the image goes to the rectangle, with the first row of the image at the top.
			WriteContent("q " + Num(rect.Width) + " 0 0 " + Num(-rect.Height) + " " + Num(rect.Left) + " " + Num(rect.Top + rect.Height) + " cm");
			img.CompleteNonRaw(Page.Content);
			WriteContent("Q");
		}
		#endregion

		#region Links and comments
		/// <summary>
		/// Makes the area a link to <paramref name="url"/>.
		/// </summary>
		public void Hyperlink(double x, double y, double width, double height, string url)
		{
			CheckPage();
			Uri uri = new Uri(url, UriKind.RelativeOrAbsolute); //a malformed url throws a FormatException here.
			// A URI is 7-bit ASCII in PDF: other characters go as their UTF-8 bytes, percent-encoded.
			StringBuilder ascii = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(uri.OriginalString)) if (b < 128) ascii.Append((char)b); else ascii.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
			string action = string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.LinkData), TextString(ascii.ToString()));
			WriteAnnot(PdfName.Map(TPdfToken.LinkName), x, y, width, height, PdfName.Map(TPdfToken.BorderName) + " " + PdfName.Map(TPdfToken.Border0) + " " + action);
		}

		/// <summary>
		/// Makes the area a link to the point (<paramref name="destX"/>, <paramref name="destY"/>) of the page
		/// <paramref name="page"/> (starting at 1) of this file.
		/// </summary>
		public void Hyperlink(double x, double y, double width, double height, int page, double destX, double destY)
		{
			CheckPage();
			// The destination is in the coordinates of its page; a page not made yet takes the size of the next pages.
			double pageHeight;
			if (!PageHeights.TryGetValue(page, out pageHeight)) pageHeight = PageSize.Height * 72.0 / 100.0;
			string dest = PdfName.Map(TPdfToken.OpenArray) + ObjectWriter.GetReference(GetPageId(page)) + " " + PdfName.Map(TPdfToken.XYZName)
				+ " " + Num(destX) + " " + Num(pageHeight - destY) + " null" + PdfName.Map(TPdfToken.CloseArray);
			WriteAnnot(PdfName.Map(TPdfToken.LinkName), x, y, width, height, PdfName.Map(TPdfToken.BorderName) + " " + PdfName.Map(TPdfToken.Border0) + " " + PdfName.Map(TPdfToken.DestName) + " " + dest);
		}

		/// <summary>
		/// Adds a comment (a PDF annotation) with the text <paramref name="comment"/> over the area.
		/// </summary>
		public void Comment(double x, double y, double width, double height, string comment, TPdfCommentProperties properties)
		{
			CheckPage();
			StringBuilder sb = new StringBuilder();
			sb.Append(PdfName.Map(TPdfToken.ContentsName)).Append(' ').Append(TextString(comment));
			sb.Append(' ').Append(PdfName.Map(TPdfToken.NameName)).Append(" /").Append(properties.Icon.ToString());
			if (!properties.LineColor.IsEmpty) sb.Append(' ').Append(PdfName.Map(TPdfToken.CName)).Append(' ').Append(RgbArray(properties.LineColor));
			if (!properties.BackgroundColor.IsEmpty) sb.Append(" /IC ").Append(RgbArray(properties.BackgroundColor));
			// An opacity of 1 leaves the comment opaque; 0 (the sheet comments of the canvas) leaves only its hover area.
			if (properties.Opacity >= 0 && properties.Opacity < 1) sb.Append(' ').Append(PdfName.Map(TPdfToken.CAName)).Append(' ').Append(Num(properties.Opacity));
			WriteAnnot("/" + properties.CommentType.ToString(), x, y, width, height, sb.ToString());
		}

		private void WriteAnnot(string subtype, double x, double y, double width, double height, string entries)
		{
			// The rectangle of an annotation is in the coordinates of the page, so it goes through the transform.
			TPointF[] corners = { Transform(new TPointF(x, y)), Transform(new TPointF(x + width, y)), Transform(new TPointF(x, y + height)), Transform(new TPointF(x + width, y + height)) };
			double left = double.MaxValue, top = double.MaxValue, right = double.MinValue, bottom = double.MinValue;
			foreach (TPointF p in corners)
			{
				left = Math.Min(left, p.X); right = Math.Max(right, p.X);
				top = Math.Min(top, p.Y); bottom = Math.Max(bottom, p.Y);
			}

			int objId = NextObj();
			Page.Annots.Add(objId);
			ObjectWriter.BeginObj(this, FOut, objId);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteTokenProp(FOut, TPdfToken.TypeName, TPdfToken.AnnotName);
			PdfText.WriteLine(FOut, PdfName.Map(TPdfToken.SubtypeName) + subtype);
			PdfDict.WriteProp(FOut, TPdfToken.RectName, PdfNumber.GetArray(new double[] { left, Page.Height - bottom, right, Page.Height - top }, true));
			PdfDict.WriteProp(FOut, TPdfToken.PName, ObjectWriter.GetReference(GetPageId(PageCount)));
			PdfText.WriteLine(FOut, entries);
			PdfDict.WriteEnd(FOut);
			ObjectWriter.EndObj(FOut);
		}

		private static string RgbArray(TUIColor color)
		{
			return PdfNumber.GetArray(new double[] { color.R / 255.0, color.G / 255.0, color.B / 255.0 }, true);
		}
		#endregion

		#region Tags
		/// <summary>
		/// Starts a marked content sequence of the type <paramref name="tag"/> (such as "P" or "Artifact").
		/// </summary>
		/// <param name="tag">Structure type of the content.</param>
		/// <param name="mcId">Marked content id that links the content to the structure tree, or a negative number for none.</param>
		/// <param name="properties">Other entries of the property list (PDF text), or null.</param>
		public void TagContentBegin(string tag, int mcId, string properties = null)
		{
			CheckPage();
			StringBuilder sb = new StringBuilder();
			sb.Append('/').Append(tag).Append(' ').Append(PdfName.Map(TPdfToken.StartDictionary));
			if (mcId >= 0) sb.Append(PdfName.Map(TPdfToken.MCIDName)).Append(' ').Append(mcId.ToString(CultureInfo.InvariantCulture));
			if (properties != null) sb.Append(properties);
			sb.Append(PdfName.Map(TPdfToken.EndDictionary)).Append(' ').Append(PdfName.Map(TPdfToken.CommandBDC));
			WriteContent(sb.ToString());
		}

		/// <summary>
		/// Ends the marked content sequence of the last <see cref="TagContentBegin"/>.
		/// </summary>
		public void TagContentEnd()
		{
			CheckPage();
			WriteContent(PdfName.Map(TPdfToken.CommandEMC));
		}
		#endregion

		#region Utilities
		private void WriteContent(string s)
		{
			PdfText.WriteLine(Page.Content, s);
		}

		private void WriteContent(byte[] b)
		{
			Page.Content.Write(b);
		}

		private static string Num(double d)
		{
			return PdfNumber.GetNumber(d);
		}

		/// <summary>
		/// A PDF literal string with the bytes, escaping the ones that the syntax needs.
		/// </summary>
		internal static byte[] LiteralString(byte[] bytes)
		{
			using (MemoryStream ms = new MemoryStream(bytes.Length + 2))
			{
				byte open = (byte)PdfName.Map(TPdfToken.OpenString)[0];
				byte close = (byte)PdfName.Map(TPdfToken.CloseString)[0];
				byte escape = (byte)PdfName.Map(TPdfToken.EscapeString)[0];
				ms.WriteByte(open);
				foreach (byte b in bytes)
				{
					if (b == 10 || b == 13)
					{
						ms.WriteByte(escape);
						ms.WriteByte(b == 10 ? (byte)'n' : (byte)'r');
						continue;
					}
					if (b == open || b == close || b == escape) ms.WriteByte(escape);
					ms.WriteByte(b);
				}
				ms.WriteByte(close);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// A PDF text string: a literal string when the text is ASCII, and UTF-16 in hexadecimal when it is not.
		/// </summary>
		internal static string TextString(string s)
		{
			bool ascii = true;
			foreach (char c in s)
			{
				if (c > 126) { ascii = false; break; }
			}
			if (ascii)
			{
				byte[] lit = LiteralString(Encoding.ASCII.GetBytes(s));
				return Encoding.ASCII.GetString(lit);
			}

			StringBuilder sb = new StringBuilder("<FEFF");
			foreach (char c in s) sb.Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
			sb.Append('>');
			return sb.ToString();
		}

		/// <summary>
		/// Compresses data as a zlib stream, which is what the FlateDecode filter reads.
		/// </summary>
		private static byte[] Deflate(byte[] data)
		{
			using (MemoryStream result = new MemoryStream())
			{
				result.WriteByte(0x78);
				result.WriteByte(0x9C);
				using (DeflateStream deflater = new DeflateStream(result, CompressionMode.Compress, true))
				{
					deflater.Write(data, 0, data.Length);
				}
				uint s1 = 1, s2 = 0;
				foreach (byte b in data)
				{
					s1 = (s1 + b) % 65521;
					s2 = (s2 + s1) % 65521;
				}
				result.WriteByte((byte)(s2 >> 8));
				result.WriteByte((byte)s2);
				result.WriteByte((byte)(s1 >> 8));
				result.WriteByte((byte)s1);
				return result.ToArray();
			}
		}
		#endregion
	}
}
