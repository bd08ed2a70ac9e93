/*
 * Keeps the ordered list of pages of a PDF being written and the object id of the page tree, and
 * hands font, image, brush and shading requests to one shared EmittedEvent. GetPinvokeMap appends
 * pages. CreateNewType, ThenIdIs, UpdateFiles, NoSemiColon1 and PopulateObject act on the most
 * recently added page, so they must be called after the page they belong to. WriteInternal writes
 * the page tree dictionary with its Kids references and Count, and lets the shared settings fill
 * the resources. It then writes each page and finally the settings' remaining output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class IndexEntry : PathIsAbsolute
	{
		/// <summary>
		/// Pages in document order; position i holds page number i + 1.
		/// </summary>
		private List<HmacSha> _pages;
		internal int XmlOpenTag; //Object id of the page tree.
		/// <summary>
		/// Next value handed out by NoSemiColon1; it grows by one for each page that receives a
		/// value.
		/// </summary>
		internal int Skydrive;
		/// <summary>
		/// Shared by every page: GetPinvokeMap registers each new page with it, and the font, image
		/// and brush methods below delegate to it.
		/// </summary>
		private EmittedEvent _settings;
		
		internal IndexEntry(int catalogReference, string name, bool option, NameValue fontEvents)
		{
            _pages = new List<HmacSha>();
            _settings = new EmittedEvent(name, option, fontEvents);
			XmlOpenTag = catalogReference;
		}

		internal void GetPinvokeMap(int id, int pageSetting, TPaperDimensions paperDimensions)
		{
			HmacSha page = new HmacSha(id, new BuilderBase(pageSetting, paperDimensions), new OutputTarget());
			_pages.Add(page);
		    // The new page is registered with the shared settings, through its ItemChanging, as
		    // soon as it is added.
		    _settings.TestHexInfo(page.ItemChanging);
		}

        /// <summary>
        /// True when pageNumber is outside the 1-based range 1..Count. With 3 pages, 0 and 4 are
        /// invalid and 1 to 3 are valid.
        /// </summary>
        internal bool ReadAsXml(int pageNumber)
		{
			return pageNumber < 1 || pageNumber > _pages.Count;
		}

	    /// <summary>
	    /// Maps a 1-based page number to the value that the Kids array and link destinations
	    /// reference. An out-of-range number throws ErrInvalidPageNumber with the number and the
	    /// page count.
	    /// </summary>
	    internal int FixWhitespace(int pageNumber)
		{
			if (ReadAsXml(pageNumber))
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, new Object[] {pageNumber, _pages.Count});
			}
			return _pages[pageNumber - 1].TooltipText;
		}

		/// <summary>
		/// Zero-based, unlike FixWhitespace, and without a range check.
		/// </summary>
		internal HmacSha this[int pageIdx]
		{
			get
			{
				return _pages[pageIdx];
			}
		}

		/// <summary>
		/// Writes the dictionary under XmlOpenTag with Type Pages, the Kids array, Count and a
		/// Resources entry filled by the shared settings. Each page is then written with its index
		/// and the total page count, and the settings' OrderUpdated flag is passed by ref through
		/// every page.
		/// </summary>
		internal void WriteInternal(Factory writer, NewLineType fontBuilder, PluginFixture forceWideChars)
		{
		    ViewRenderer.GetValueAsLong(fontBuilder, writer, XmlOpenTag);
			PathIsAbsolute.AddProfile(writer);
			PathIsAbsolute.ElementSizeOf(writer, TPdfToken.TypeName, TPdfToken.PagesName);
			PageList(writer, fontBuilder);

			PathIsAbsolute.TestQueryNin(writer, TPdfToken.CountName, _pages.Count);
			SimpleNode.QueryWithJoin(writer, ParameterUtils.GenLocal(TPdfToken.ResourcesName));
			_settings.GetJsonPadding(writer, fontBuilder, true);
			PathIsAbsolute.AsInt32Test(writer);
		    ViewRenderer.DoCompare(writer);
			int n = _pages.Count;
			for (int i = 0; i < n; i++)
			{
				HmacSha v = _pages[i];
				FragmentEffect.TestJoin(writer, XmlOpenTag, v, forceWideChars, fontBuilder, i, n, ref _settings.OrderUpdated);
				// Each page's HashHandle receives this IndexEntry, the type that ProxyBase link
				// annotations use to resolve their target page.
				v.HashHandle.OnReceiving(writer, fontBuilder, this);
			}

			_settings.Randomize(writer, fontBuilder);
		}


		private void PageList(Factory writer, NewLineType dependentList)
		{
			// Kids holds one reference per page in list order, and that order is the page order of
			// the document.
			SimpleNode.QueryWithJoin(writer, ParameterUtils.GenLocal(TPdfToken.KidsName) + " " + ParameterUtils.GenLocal(TPdfToken.OpenArray));

			int nPages = _pages.Count;
			for (int i = 0; i < nPages; i++)
			{
				ViewRenderer.GetReadLock(writer, _pages[i].TooltipText);
			}

			SimpleNode.QueryWithJoin(writer, ParameterUtils.GenLocal(TPdfToken.CloseArray));
		}

        internal TValueRecord Negate(Factory writer, TFontMapping fontMapping, TUIFont font, string text, TFontEmbed fontEmbed, TFontSubset fontSubset, bool option, TPdfType pdfType, Type1Point3 type1, ref string result)
		{
			return _settings.Start2(writer, fontMapping, font, text, fontEmbed, fontSubset, option, pdfType, type1, ref result);
		}

		internal TValueRecord InsertItem(TFontMapping fontMapping, TUIFont font, string text, TFontEmbed fontEmbed, TFontSubset fontSubset, bool option, TPdfType pdfType, Type1Point3 type1)
		{
			return _settings.OnNavigatedTo(fontMapping, font, text, fontEmbed, fontSubset, option, pdfType, type1);
		}

		internal void TerminatePacks(Factory writer, TUIImage image, Stream imageStream, long position, bool option)
		{
			_settings.AssignTypes(writer, image, imageStream, position, option);
		}

		internal void TrimRight(Factory writer, TUIHatchBrush brush)
		{
			_settings.Test2x1x2(writer, brush.HatchStyle, brush.ForegroundColor);
		}

		internal void SetUri(Factory writer, TUITextureBrush brush, double[] matrix)
		{
			_settings.TryProcess(writer, brush.Image, matrix);
		}

		internal void CreatePipeline(Factory writer, TUILinearGradientBrush brush, TUIRectangle rect, TUIRectangle clipRect, string key)
		{
			TUIColorBlend colorBlend = brush.InterpolationColors;

			// n is the last stop, so the blend needs at least one stop. Only the first and last
			// alphas are tested, so transparency in the middle stops alone does not produce a
			// mask.
			int n = colorBlend.Count - 1;
			if (colorBlend[0].Color.A != 255 || colorBlend[n].Color.A != 255)
			{
			    // The mask is a two-stop gray gradient whose gray level at each end equals that
			    // end's alpha: alphas 128 and 255 give gray 128 at the start and white at the end.
			    // It is only built when writer.ViewModel is set; otherwise only the color gradient
			    // is written.
			    if (writer.ViewModel)
			    {
			        TUIColorBlend opacity = new TUIColorBlend(2);
			        opacity[0] = new TUIGradientStop(0, TUIColor.FromArgb(colorBlend[0].Color.A, colorBlend[0].Color.A, colorBlend[0].Color.A));
			        opacity[1] = new TUIGradientStop(1, TUIColor.FromArgb(colorBlend[n].Color.A, colorBlend[n].Color.A, colorBlend[n].Color.A));

			        Printf opacityGradientResult = _settings.OnRemoved(ChainsawTarget.IndentSize, opacity, rect, rect.Location, clipRect, key);
                    Attach(writer, 255, TPdfToken.CommandSetAlphaBrush, opacityGradientResult.CsvHeaderTest(), HostSettings.Property(rect, true));
			    }
			}

            // The color shading is written in every case, after any mask.
            _settings.ResetLine(writer, ChainsawTarget.IndentSize, colorBlend, rect, rect.Location, clipRect, key);
		}

        internal void PrepareCommand(Factory writer, TUIPathGradientBrush brush, TUIRectangle rect, TUIRectangle clipRect, TPointF center, string key)
		{
			TUIColorBlend colorBlend = brush.InterpolationColors;

			int n = colorBlend.Count - 1;
			// Same transparency rule as the linear case, with the mask centered on the center passed in.
			if (colorBlend[0].Color.A != 255 || colorBlend[n].Color.A != 255)
			{
			    if (writer.ViewModel)
			    {
			        TUIColorBlend opacity = new TUIColorBlend(2);
			        opacity[0] = new TUIGradientStop(0, TUIColor.FromArgb(colorBlend[0].Color.A, colorBlend[0].Color.A, colorBlend[0].Color.A));
			        opacity[1] = new TUIGradientStop(1, TUIColor.FromArgb(colorBlend[n].Color.A, colorBlend[n].Color.A, colorBlend[n].Color.A));

			        Printf opacityGradientResult = _settings.OnRemoved(ChainsawTarget.LiteralDouble, opacity, rect, center, clipRect, key);
                    Attach(writer, 255, TPdfToken.CommandSetAlphaBrush, opacityGradientResult.CsvHeaderTest(), HostSettings.Property(rect, true));
			    }
			}

			// The color shading uses the center passed in, as the mask above does.
			_settings.ResetLine(writer, ChainsawTarget.LiteralDouble, colorBlend, rect, center, clipRect, key);
		}

		internal void Attach(Factory writer, int shadingResource, TPdfToken shadingType, CompilerAssign shading, string friendlyName)
		{
			_settings.InvokePartial(writer, shadingResource, shadingType, shading, friendlyName);
		}

		/// <summary>
		/// Adds to the last page; with no pages yet, the call is silently dropped.
		/// </summary>
		internal void CreateNewType(double x, double y, double width, double height, string formName)
		{
			if (_pages.Count <= 0)
			{
				return;
			}
			_pages[_pages.Count - 1].HashHandle.FindView(new ConstantExpr(x, y, width, height, formName));
		}

		/// <summary>
		/// rotateAngle is passed to ProxyBase as the target page number that the link checks and
		/// points to; x1..y2 are passed to its base. With no pages, nothing is added.
		/// </summary>
		internal void ThenIdIs(double x1, double y1, double x2, double y2, int rotateAngle, double width, double height)
		{
			if (_pages.Count <= 0)
			{
				return;
			}
			_pages[_pages.Count - 1].HashHandle.FindView(new ProxyBase(x1, y1, x2, y2, rotateAngle, width, height));
		}

		/// <summary>
		/// Same rule as CreateNewType: goes to the last page, or nowhere if there are no pages.
		/// </summary>
		internal void UpdateFiles(double x, double y, double width, double height, string text, TPdfCommentProperties flags)
		{
			if (_pages.Count <= 0)
			{
				return;
			}
			_pages[_pages.Count - 1].HashHandle.FindView(new ParentSource(x, y, width, height, text, flags));
		}

		internal HmacSha NormalizeCase(TPdfSignature signature)
		{
			// The page index comes from PluginFixture.TestOutReplace, given the page count, and is
			// used without a further check.
			int n = PluginFixture.TestOutReplace(signature, _pages.Count);
			return _pages[n];
		}

		/// <summary>
		/// Gives the last page a value from the Skydrive counter only if its Presenter is still
		/// negative. With Skydrive 2 and Presenter -1, Presenter becomes 2 and Skydrive becomes 3;
		/// a repeat call does nothing. Requires at least one page.
		/// </summary>
		internal void NoSemiColon1()
		{
			if (_pages[_pages.Count - 1].Presenter >= 0)
			{
				return;
			}
			_pages[_pages.Count - 1].Presenter = Skydrive;
			Skydrive++;
		}

		public int AddComments { get { return _pages.Count; } }


		/// <summary>
		/// Sets FoldManager on the most recent page; requires at least one page.
		/// </summary>
		internal void PopulateObject(int value)
		{
			_pages[_pages.Count - 1].FoldManager = value;
		}
	}
}
