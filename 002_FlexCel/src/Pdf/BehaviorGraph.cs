/*
 * Collects the fonts, images, hatch patterns, image patterns, shadings, shading functions and
 * graphics states that page content uses, and removes duplicates as each is registered: fonts by a
 * string key in Fonts, the rest by keeping each list sorted and binary-searching it. TestSave then
 * writes the name entries of the resource dictionary, and QueueWorkItem writes the objects
 * themselves, each kind in a fixed order. TestSave has to run before QueueWorkItem, because only
 * TryReadPrev fills Fonts.BasePath, which QueueWorkItem walks to write fonts. Once PreserveTag has
 * set a tracker, every registration, new or repeated, is reported to it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A list of fonts and other resources to emit in a file.
	/// </summary>
	internal class BehaviorGraph
	{
		/// <summary>
		/// Keyed by the string IsNumericType builds, so a font entry is reused only when name,
		/// bold, italic and fallback flag all match.
		/// </summary>
		private readonly Conical Fonts = new Conical();
		private readonly ScopeEncoder SharedFontData = new ScopeEncoder();
		private readonly List<Shoppers> Images = new List<Shoppers>();
		private readonly List<KeySeq> Patterns = new List<KeySeq>();
		private readonly List<BindingInit> ImagePatterns = new List<BindingInit>();
		private readonly List<BindingMixins> Shadings = new List<BindingMixins>();
		private readonly List<TextTool> ShadingFunctions = new List<TextTool>();
		private readonly List<CryptoConvert> GStates = new List<CryptoConvert>();

		/// <summary>
		/// Colour space id that FileHandler stores after writing the hatch pattern colour space;
		/// QueueWorkItem later passes it to KeySeq.DoDecode.
		/// </summary>
		internal int SingleNodeWeb;

		#region private
		private readonly GETAttribute TextSerializer;
		private readonly bool EmbedNames;
		/// <summary>
		/// Each fallback array stays null when its setting is null; otherwise empty entries are
		/// dropped, so "A;;B" gives two names.
		/// </summary>
		private readonly string[] FallbackFonts;
		private readonly string[] BoldFallbackFonts;
		private readonly string[] ItalicFallbackFonts;
		private readonly string[] BoldItalicFallbackFonts;

		/// <summary>
		/// Null until PreserveTag sets it; every registration method checks it and skips reporting
		/// while it is null.
		/// </summary>
		private ErrorStatus ResourceTracker;
		#endregion

		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="settings">The settings to use when emitting or reading fonts to/from pdf.</param>
		/// <param name="embedFuncVarName">True if the names of functions in fonts should be written embedded in the file, false otherwise.</param>
		/// <param name="stringSerializer">Used to convert text to pdf bytes.</param>
		internal BehaviorGraph(BuiltinTypes settings, bool embedFuncVarName, GETAttribute stringSerializer)
		{
			EmbedNames = embedFuncVarName;
			TextSerializer = stringSerializer;

			if (settings.Checkbox != null)
			{
				FallbackFonts = settings.Checkbox.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
			}
			if (settings.FdSpecialName != null)
			{
				BoldFallbackFonts = settings.FdSpecialName.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
			}
			if (settings.OldPosition != null)
			{
				ItalicFallbackFonts = settings.OldPosition.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
			}
			if (settings.MainAssembly != null)
			{
				BoldItalicFallbackFonts = settings.MainAssembly.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
			}
		}


		/// <summary>
		/// Treats the bold-italic, bold, italic and plain fallback lists, in that order, as one
		/// long list and picks entry defaultFontSize from it, skipping lists that don't match the
		/// style. Example: style Bold, two bold fallbacks, three plain ones, index 3: the bold list
		/// is too short, so the index drops to 1, italic is skipped, and the second plain name is
		/// used. An index past every matching list leaves lst null, and the method returns null.
		/// </summary>
		public DialogTrace WarnTest(int defaultFontSize, TUIFontStyle fontStyle, bool extrapolateFontName)
		{
			bool fakeBold = (fontStyle & TUIFontStyle.Bold) != 0;
			bool fakeItalic = (fontStyle & TUIFontStyle.Italic) != 0;

			string[] lst = null;
			int defaultFontNameCID = defaultFontSize;

			if (fakeBold && fakeItalic)
			{
				FindFallbackList(ref lst, ref defaultFontNameCID, BoldItalicFallbackFonts);
			}

			if (fakeBold)
			{
				FindFallbackList(ref lst, ref defaultFontNameCID, BoldFallbackFonts);
			}

			if (fakeItalic)
			{
				FindFallbackList(ref lst, ref defaultFontNameCID, ItalicFallbackFonts);
			}

			FindFallbackList(ref lst, ref defaultFontNameCID, FallbackFonts);

			return ErrorMessage3(defaultFontNameCID, fontStyle, extrapolateFontName, lst);
		}

		/// <summary>
		/// The first list long enough to hold the index wins, and later calls do nothing once lst
		/// is set; a null or empty list uses up none of the index.
		/// </summary>
		private void FindFallbackList(ref string[] lst, ref int defaultFontNameCID, string[] replacements)
		{
			if (lst != null) return;
			if (replacements == null || replacements.Length == 0) return;
			if (defaultFontNameCID < replacements.Length)
			{
				lst = replacements;
			}
			else defaultFontNameCID -= replacements.Length;
		}

		/// <summary>
		/// Finds a font in a list of font names.
		/// </summary>
		/// <param name="defaultFontNameCID">Index of the font in the list.</param>
		/// <param name="fontStyle">Style of the font.</param>
		/// <param name="extrapolateFontName"></param>
		/// <param name="fontMapping">List of font names.</param>
		/// <returns></returns>
		public DialogTrace ErrorMessage3(int defaultFontNameCID, TUIFontStyle fontStyle, bool extrapolateFontName, string[] fontMapping)
		{
			// A null list also gives null.
			if (fontMapping == null || fontMapping.Length <= defaultFontNameCID) return null;
			// The name is registered at size 10 with the given style; size is not part of the font
			// key, so it doesn't split entries.
			using (TUIFont AFont = TUIFont.Create(fontMapping[defaultFontNameCID], 10, fontStyle))
			{
				// Registered as a fallback, embedded and subset, so its key starts with "1".
				return IsBaseProperty(TFontMapping.DontReplaceFonts, AFont, true,
									TFontEmbed.Embed, TFontSubset.Subset, extrapolateFontName, 
									TPdfType.Standard, Comparison.NamedArgs());
			}
		}

		/// <summary>
		/// Emits the resource dictionaries.
		/// </summary>
		/// <param name="dataStream">Stream to write to.</param>
		/// <param name="xRef">Cross reference table.</param>
		/// <param name="emitDictionary">True to enclose the resources in a dictionary.</param>
		internal void TestSave(CronTrigger dataStream, DropModel xRef, bool emitDictionary)
		{
			// The two Topics calls wrap the entries in their own dictionary only when
			// emitDictionary is set; otherwise the entries are written bare.
			if (emitDictionary) Topics.LoadResource(dataStream);

			// Fonts, XObjects, patterns and then graphics states; each method writes nothing, not
			// even its name token, when its list is empty.
			TryReadPrev(dataStream, xRef, Fonts);
			GetIdMemberMap(dataStream, xRef, Images);
			FileHandler(dataStream, xRef, Patterns, ImagePatterns, Shadings, ref SingleNodeWeb);
			EmitAttribute(dataStream, xRef, GStates);

			if (emitDictionary) Topics.GetLogger(dataStream);
		}

		internal static void TryReadPrev(CronTrigger dataStream, DropModel xRef, Conical fonts)
		{
			if (fonts.Count <= 0) return; //No fonts.
			
			HttpResponse.ParseTens(dataStream, TPdfTokens.GetString(TPdfToken.FontName));

			Topics.LoadResource(dataStream);

			fonts.BeginAsync();
			// Keys are copied into BasePath and sorted, so the written order doesn't depend on
			// dictionary enumeration; QueueWorkItem reuses this list to write the font objects.
			foreach (string key in fonts.Keys)
			{
				fonts.BasePath.Add(key);
			}

			fonts.BasePath.Sort();
			foreach (string key in fonts.BasePath)
			{
				DialogTrace font = fonts[key];
				// Fonts whose SubFactories is false get no entry here and no object in
				// QueueWorkItem.
				if (font.SubFactories) font.AnyCpuModule(dataStream, xRef);
			}

			Topics.GetLogger(dataStream);
		}

		internal static void GetIdMemberMap(CronTrigger dataStream, DropModel xRef, List<Shoppers> images)
		{
			int count = images.Count;
			if (count <= 0) return; //No xobjects

			HttpResponse.ParseTens(dataStream, TPdfTokens.GetString(TPdfToken.XObjectName));

			Topics.LoadResource(dataStream);

			for (int i = 0; i < count; i++)
			{
				images[i].OnFrameEnter(dataStream, xRef);
			}

			Topics.GetLogger(dataStream);
		}

		internal static void FileHandler(CronTrigger dataStream, DropModel xRef, List<KeySeq> patterns, List<BindingInit> imagePatterns, List<BindingMixins> shadings, ref int colorSpaceId)
		{
			int patternCount = patterns.Count;
			int imagePatternCount = imagePatterns.Count;
			int shadingCount = shadings.Count;

			// Hatch patterns, image patterns and shadings share one pattern dictionary, written
			// when any of the three lists is non-empty.
			if ((patternCount + shadingCount + imagePatternCount) <= 0) return;

			HttpResponse.ParseTens(dataStream, TPdfTokens.GetString(TPdfToken.PatternName));

			Topics.LoadResource(dataStream);

			for (int i = 0; i < patternCount; i++)
			{
				patterns[i].HandleCommand(dataStream, xRef);
			}

			for (int i = 0; i < imagePatternCount; i++)
			{
				imagePatterns[i].HandleCommand(dataStream, xRef);
			}

			for (int i = 0; i < shadingCount; i++)
			{
				shadings[i].HandleCommand(dataStream, xRef);
			}

			Topics.GetLogger(dataStream);

			// The colour space entry is needed only for hatch patterns; image patterns or shadings
			// alone don't write it.
			if (patternCount <= 0) return;

			HttpResponse.ParseTens(dataStream, TPdfTokens.GetString(TPdfToken.ColorSpaceName));

			Topics.LoadResource(dataStream);

			// The returned id goes back through the ref argument, which TestSave points at
			// SingleNodeWeb.
			colorSpaceId = KeySeq.BitAnd(dataStream, xRef, colorSpaceId);

			Topics.GetLogger(dataStream);
		}

		internal static void EmitAttribute(CronTrigger dataStream, DropModel xRef, List<CryptoConvert> gStates)
		{
			int count = gStates.Count;
			if (count <= 0) return;

			HttpResponse.ParseTens(dataStream, TPdfTokens.GetString(TPdfToken.ExtGStateName));

			Topics.LoadResource(dataStream);

			for (int i = 0; i < count; i++)
			{
				gStates[i].GetRanges(dataStream, xRef);
			}

			Topics.GetLogger(dataStream);
		}

		internal void QueueWorkItem(CronTrigger dataStream, DropModel xRef)
		{
			// Font objects come from BasePath, so fonts added after the last TestSave are not
			// written here.
			if (Fonts.Count > 0)
			{
				dataStream.PrintTokenList(xRef);
				foreach (string key in Fonts.BasePath)
				{
					DialogTrace font = Fonts[key];
					if (font.SubFactories) font.HttpsRequest(dataStream, xRef);
				}
				dataStream.StatusMessage1(xRef);
			}

			int count = Images.Count;
			for (int i = 0; i < count; i++)
			{
				Images[i].AddImage(dataStream, xRef);
			}

			count = Patterns.Count;
			for (int i = 0; i < count; i++)
			{
				Patterns[i].FilteredFilter(dataStream, xRef);
			}
			// Mirrors FileHandler: the shared colour space object is written only when hatch
			// patterns exist, using the id FileHandler stored.
			if (count > 0) KeySeq.DoDecode(dataStream, xRef, SingleNodeWeb);

			count = ImagePatterns.Count;
			for (int i = 0; i < count; i++)
			{
				ImagePatterns[i].FormatInit(dataStream, xRef);
			}

			count = Shadings.Count;
			for (int i = 0; i < count; i++)
			{
				Shadings[i].WithParentKey(dataStream, xRef);
			}

			count = ShadingFunctions.Count;
			for (int i = 0; i < count; i++)
			{
				ShadingFunctions[i].TestDistinctS(dataStream, xRef, EmbedNames);
			}

			count = GStates.Count;
			for (int i = 0; i < count; i++)
			{
				GStates[i].AddSnapshot(dataStream, xRef);
			}
		}

		internal DialogTrace OnCompleted(CronTrigger dataStream, TFontMapping fontMapping, TUIFont font, bool isFallback,
									 TFontEmbed embedded, TFontSubset skipSubset, bool extrapolateFontName,
									 TPdfType fontType, Comparison advMode, ref SampleWcf2 lastFont, bool measureText, out double fontSize)
		{
			// Looks up or creates the font, then UploadFields writes to dataStream at the font's
			// point size, updating lastFont and returning the size through fontSize.
			DialogTrace fde = IsBaseProperty(fontMapping, font, isFallback, embedded, skipSubset, extrapolateFontName, fontType, advMode);
			fde.UploadFields(dataStream, font.SizeInPoints, ref lastFont, measureText, out fontSize);
			return fde;
		}

		internal static string ReOpenDb(TUIFont AFont, bool isFallback)
		{
			return IsNumericType(AFont.Name, AFont.Italic, AFont.Bold, isFallback);
		}

		/// <summary>
		/// The key is three flag characters (fallback, italic, bold) followed by the name: a bold,
		/// non-italic fallback "Arial" gives "101Arial".
		/// </summary>
		internal static string IsNumericType(string fontName, bool fakeItalic, bool fakeBold, bool isFallback)
		{
			string emb = isFallback ? "1" : "0";
			string ital = fakeItalic ? "1" : "0";
			string b = fakeBold ? "1" : "0";
			return emb + ital + b + fontName;
		}

		internal DialogTrace IsBaseProperty(TFontMapping fontMapping, TUIFont fontName, bool isFallback, TFontEmbed embedded, 
									TFontSubset skipSubset, bool extrapolateFontName, TPdfType fontType, Comparison advMode)
		{
			// Embedding, subsetting, font type and mapping are not in the key, so the first
			// request for a key decides them, and later requests get that same entry.
			string key = ReOpenDb(fontName, isFallback);

			DialogTrace aux;
			if (!Fonts.TryGetValue(key, out aux))
			{
				// Fonts.Count at creation becomes the font's number, so numbers are unique and
				// follow creation order.
				aux = DialogTrace.GenProtoLight(fontMapping, fontName, isFallback, Fonts.Count, 
										embedded, skipSubset, EmbedNames, extrapolateFontName, fontType, TextSerializer, SharedFontData, this, advMode);				
				Fonts.Add(key, aux);
			}
			// Reported on every call, hits included.
			if (ResourceTracker != null) ResourceTracker.RemoveJob(key, aux);

			return aux;
		}

		internal void TestBlue(CronTrigger dataStream, TUIImage image, System.IO.Stream imageStream, long imageKey, bool isMask, TUIRectangle imageRect)
		{
			// dataStream.TotalAmount is passed to the image as a flag; the image then writes its
			// reference into the stream, whether it was new or reused.
			Shoppers img = ToJsonString(image, imageStream, imageKey, isMask, dataStream.TotalAmount, imageRect);
			img.ToByteArray(dataStream);
		}

		internal Shoppers ToJsonString(TUIImage sourceImage, System.IO.Stream imageStream, long imageKey, bool isMask, bool streamFlag, TUIRectangle imageRect)
		{
			// The new image takes Images.Count as its number before the search; if an equal image
			// is already listed, that image and its number are used and the new one is dropped.
			Shoppers image = new Shoppers(sourceImage, Images.Count, imageStream, imageKey, isMask, streamFlag, imageRect);

			// Images stays sorted by its element comparer: a miss returns the complement of the
			// insertion point (for example -3 means position 2), so inserting there keeps the
			// order, and list position can differ from image number.
			int imageIndex = Images.BinarySearch(0, Images.Count, image, null);
			if (imageIndex < 0)
			{ 
				Images.Insert(~imageIndex, image);
			}
			else
			{
				image = Images[imageIndex];
			}
			if (ResourceTracker != null) ResourceTracker.ExecuteSync(image);

			return image;
		}

		internal void GetForeignKeys(CronTrigger dataStream, TUIHatchStyle hatchStyle, TUIColor color)
		{
			// Same find-or-insert as ToJsonString; the colour is not part of the pattern, so
			// hatches that differ only in colour share one entry.
			KeySeq pattern = new KeySeq(Patterns.Count, hatchStyle);

			int patternIndex = Patterns.BinarySearch(0, Patterns.Count, pattern, null);
			if (patternIndex < 0)
			{
				Patterns.Insert(~patternIndex, pattern);
			}
			else
			{
				pattern = Patterns[patternIndex];
			}
			if (ResourceTracker != null) ResourceTracker.AskToLogin(pattern);

			pattern.TryFindColumn(dataStream, color);
		}

		internal void IntToBool(CronTrigger dataStream, TUIImage image, double[] matrix)
		{
			BindingInit array = new BindingInit(ImagePatterns.Count, image, matrix, dataStream.TotalAmount);

			int parrayIndex = ImagePatterns.BinarySearch(0, ImagePatterns.Count, array, null);
			if (parrayIndex < 0)
			{
				ImagePatterns.Insert(~parrayIndex, array);
			}
			else
			{
				array = ImagePatterns[parrayIndex];
			}
			if (ResourceTracker != null) ResourceTracker.AssertMany(array);

			array.SerializeArray(dataStream);
		}

		internal void MapCreator(CronTrigger dataStream, HttpEncoder shadingType, TUIColorBlend blend, TUIRectangle bounds, TPointF center, TUIRectangle clipRect, string name)
		{
			// Shadings requested here never extend; only BindToHeaders callers can set extend.
			BindingMixins shdColor = BindToHeaders(shadingType, blend, bounds, center, clipRect, name, false);
			shdColor.TestFileExists(dataStream);
		}

		internal BindingMixins BindToHeaders(HttpEncoder shadingType, TUIColorBlend blend, TUIRectangle bounds, TPointF center, TUIRectangle clipRect, string name, bool extend)
		{
			// Each new shading receives the shared ShadingFunctions list, which QueueWorkItem
			// writes after the shadings, and the tracker current at that moment.
			BindingMixins shdColor = new BindingMixins(Shadings.Count, shadingType, extend, blend, bounds, center, clipRect, name, ShadingFunctions, ResourceTracker);

			int shdColorIndex = Shadings.BinarySearch(0, Shadings.Count, shdColor, null);
			if (shdColorIndex < 0)
			{ 
				Shadings.Insert(~shdColorIndex, shdColor);
			}
			else
			{
				shdColor = Shadings[shdColorIndex];
			}
			if (ResourceTracker != null) ResourceTracker.CreateManifest(shdColor);

			return shdColor;
		}

		internal void InContext(CronTrigger dataStream, int id, TPdfToken token, DebugTarget value, string name)
		{
			// When dataStream.TotalAmount is false, nothing is registered or written, so the state
			// never reaches GStates.
			if (!dataStream.TotalAmount) return;
			SetIsAssigned(id, token, value, name).DisplayModal(dataStream);
		}

		internal CryptoConvert SetIsAssigned(int id, TPdfToken token, DebugTarget value, string name)
		{
			// Same find-or-insert as ToJsonString; an equal state already listed is returned
			// instead of the new one.
			CryptoConvert ca = new CryptoConvert(GStates.Count, id, token, value, name);

			int caIndex = GStates.BinarySearch(0, GStates.Count, ca, null);
			if (caIndex < 0)
			{ 
				GStates.Insert(~caIndex, ca);
			}
			else
			{
				ca = GStates[caIndex];
			}
			if (ResourceTracker != null) ResourceTracker.MessageEvent(ca);

			return ca;
		}

		internal void PreserveTag(ErrorStatus tracker)
		{
			// Registrations made before this call are never reported; passing null turns reporting
			// off.
			ResourceTracker = tracker;
		}

		internal void Create2DArray(DialogTrace font)
		{
			// Rebuilds the font's key with the fallback flag set and reports the font under it;
			// without a tracker this does nothing.
			string key = IsNumericType(font.DBDatabase, font.CellEditor, font.OpenImpl, true);
			if (ResourceTracker != null) ResourceTracker.RemoveJob(key, font);
		}
	}
}
