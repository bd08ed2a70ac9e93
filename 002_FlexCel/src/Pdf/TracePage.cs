/*
 * Gathers the resources one PDF page uses (fonts, images, hatch patterns, shadings, function
 * shadings and graphics states) and writes both the page's resource dictionary and the resource
 * objects themselves. Each adding method builds a candidate and looks it up by BinarySearch in a
 * sorted list. It then inserts the candidate or reuses the equal entry, so a resource used many
 * times is stored once. When a dictionary was set through TestAbs, every lookup is also reported
 * to it. WriteLine emits the name entries and SerializeValue the objects, both reading the same
 * lists.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	///  Defines the serialization that will be generated for a PDF page. 
	/// </summary>
	internal class TracePage
	{
		#region Private procedures

		/// <summary>
		/// Keyed by the text DeleteAsync builds, so there is one entry per name, style and symbolic
		/// flag.
		/// </summary>
		private UsageProcessor FPdfFonts = new UsageProcessor();
		private CaseStatement FPdfFormsXObject = new CaseStatement();
		private List<LeafReal128> FPdfImageList = new List<LeafReal128>();
		private List<DiffieHellman> FPdfPatternImages = new List<DiffieHellman>();
		private List<AssignSeat> FPdfShadingImages = new List<AssignSeat>();
		private List<SomeEnum> FPdfFunctionImages = new List<SomeEnum>();
		private List<FrameData> FAnnotations = new List<FrameData>();
		private List<NotReallyAView> FPdfExtGStates = new List<NotReallyAView>();
		/// <summary>
		/// TestBitmap writes this through its ref argument, and SerializeValue passes the value
		/// last stored to SetKeyColumn.
		/// </summary>
		internal int FShadingColorIndex;
		private OneEndpoint FLogProvider;
		private bool FEmbedDocFonts;
		private string[] FVisioLayerSections;
		private IndexOptions FPdfResources;

		#endregion

		#region Internal Methods
		internal TracePage(string fontList, bool embedDocFonts, OneEndpoint logProvider)
		{
			FEmbedDocFonts = embedDocFonts;
			FLogProvider = logProvider;
			// With no list, ToVBNetString always returns null.
			if (fontList != null)
				FVisioLayerSections = fontList.Split(new char[] { ';' });
		}

		public ModuleReader ToVBNetString(int fontListIndex, TUIFontStyle fontStyle, bool threaded)
		{
			// No list or an index past its end yields null instead of throwing. The font is made
			// at size 10 and disposed once AtomHat3 returns.
			if (FVisioLayerSections == null ||  FVisioLayerSections.Length <= fontListIndex) return null;
			using (TUIFont fontAux = TUIFont.Create(FVisioLayerSections[fontListIndex], 10, fontStyle))
				return AtomHat3(TFontMapping.DontReplaceFonts, fontAux, true, TFontEmbed.Embed, TFontSubset.Subset, threaded, TPdfType.Standard, AddressOne.InContext());
		}

		

		internal void WriteLine(OwinConstants helper, BinderWrapper globalScale, bool writeResources)
		{
			// With writeResources false, the entries are written without this method opening and
			// closing its own dictionary.
			if (writeResources) AnyActionMatch.GetLocalCount(helper);

            // Each helper writes nothing when its list is empty, so a missing resource kind leaves
            // no empty subdictionary.
            GetShowCmd(helper, globalScale, FPdfFonts);

            GetSessions(helper, globalScale, FPdfImageList);

            TestBitmap(helper, globalScale, FPdfPatternImages, FPdfShadingImages, FPdfFunctionImages, ref FShadingColorIndex);

            GetBaseImage(helper, globalScale, FPdfExtGStates);

			if (writeResources) AnyActionMatch.EndObject(helper);
		}

		internal static void GetShowCmd(OwinConstants processor, BinderWrapper globalScale, UsageProcessor pdfFonts)
		{
			int cnt = pdfFonts.Count;
			if (cnt <= 0) return;

			ConcreteObject.KeySet(processor, TPdfTokens.GetString(TPdfToken.FontName));
			AnyActionMatch.GetLocalCount(processor);

			pdfFonts.TraceData();

			// GetNameButton receives every key and is then sorted, so fonts appear in key order;
			// SerializeValue later walks this same list. Only fonts whose ValueField is true are
			// written.
			foreach (string s in pdfFonts.Keys)
				pdfFonts.GetNameButton.Add(s);

			pdfFonts.GetNameButton.Sort();

			foreach (string s in pdfFonts.GetNameButton)
			{
				ModuleReader font = pdfFonts[s];
				if (font.ValueField) font.JobPaused(processor, globalScale);
			}
			AnyActionMatch.EndObject(processor);
		}

		internal static void GetSessions(OwinConstants processor, BinderWrapper globalScale, List<LeafReal128> images)
		{
			int cnt = images.Count;
			if (cnt <= 0) return;

			ConcreteObject.KeySet(processor, TPdfTokens.GetString(TPdfToken.XObjectName));
			AnyActionMatch.GetLocalCount(processor);

			for (int i = 0; i < cnt; i++)
			{
				images[i].ReOpenDb(processor, globalScale);
			}

			AnyActionMatch.EndObject(processor);
		}


		internal static void TestBitmap(OwinConstants processor, BinderWrapper globalScale, List<DiffieHellman> patternImages, List<AssignSeat> shadingImages, List<SomeEnum> functionImages, ref int fcIndex)
		{
            int patCnt = patternImages.Count;
			int shaCnt = shadingImages.Count;
			int funCnt = functionImages.Count;
            // Patterns, shadings and function shadings share one Pattern dictionary, which is
            // written only if at least one of the three lists is non-empty.
            if (patCnt + funCnt + shaCnt <= 0) return;

            ConcreteObject.KeySet(processor, TPdfTokens.GetString(TPdfToken.PatternName));
            AnyActionMatch.GetLocalCount(processor);

			for (int i = 0; i < patCnt; i++)
				patternImages[i].IsValidUrl(processor, globalScale);

			for (int i = 0; i < shaCnt; i++)
				shadingImages[i].IsValidUrl(processor, globalScale);

			for (int i = 0; i < funCnt; i++)
				functionImages[i].IsValidUrl(processor, globalScale);

			AnyActionMatch.EndObject(processor);

			// The ColorSpace entry is added only when hatch patterns exist. The index returned by
			// IsFalse goes back to the caller through fcIndex.
			if (patCnt <= 0) return;

			ConcreteObject.KeySet(processor, TPdfTokens.GetString(TPdfToken.ColorSpaceName));
			AnyActionMatch.GetLocalCount(processor);
			fcIndex = DiffieHellman.IsFalse(processor, globalScale, fcIndex);
			AnyActionMatch.EndObject(processor);
		}


		internal static void GetBaseImage(OwinConstants processor, BinderWrapper globalScale, List<NotReallyAView> pdfExtGStates)
		{
			int cnt = pdfExtGStates.Count;
			if (cnt <= 0) return;

			ConcreteObject.KeySet(processor, TPdfTokens.GetString(TPdfToken.ExtGStateName));
			AnyActionMatch.GetLocalCount(processor);
			for (int i = 0; i < cnt; i++)
			{
				pdfExtGStates[i].CreateDelegate(processor, globalScale);
			}
			AnyActionMatch.EndObject(processor);
		}

		internal void SerializeValue(OwinConstants pdf, BinderWrapper cancel)
		{
			// Fonts are written between SetForeground and ReadSemantics, and only when at least
			// one font exists.
			if (FPdfFonts.Count > 0)
			{
				pdf.SetForeground(cancel);
				foreach (string s in FPdfFonts.GetNameButton)
				{
					ModuleReader f = FPdfFonts[s];
					if (f.ValueField) f.RotateImageCW(pdf, cancel);
				}
				pdf.ReadSemantics(cancel);
			}
			int cnt = FPdfImageList.Count;
			for (int i = 0; i < cnt; i++)
			{
				FPdfImageList[i].UpdateRotation(pdf, cancel);
            }

            cnt = FPdfPatternImages.Count;
			for (int i = 0; i < cnt; i++)
			{
				FPdfPatternImages[i].IsCompatible(pdf, cancel);
			}

			// cnt still holds the pattern count here, so the shared pattern color space object is
			// written only when hatch patterns exist, using the index TestBitmap stored.
			if (cnt > 0)
			{
				DiffieHellman.SetKeyColumn(pdf, cancel, FShadingColorIndex);
			}

			cnt = FPdfShadingImages.Count;
			for (int i = 0; i < cnt; i++)
				FPdfShadingImages[i].LookupIndexers(pdf, cancel);

			cnt = FPdfFunctionImages.Count;
			for (int i = 0; i < cnt; i++)
				FPdfFunctionImages[i].ToGuid(pdf, cancel);

			cnt = FAnnotations.Count;
			for (int i = 0; i < cnt; i++)
				FAnnotations[i].FindFieldNode(pdf, cancel, FEmbedDocFonts);

			cnt = FPdfExtGStates.Count;
			for (int i = 0; i < cnt; i++)
				FPdfExtGStates[i].CountDocs(pdf, cancel);
		}

		/// <summary>
		/// Finds or creates the font, then calls IntSpecGroups with the file name and GuidToString
		/// with the point size, which may update tag.
		/// </summary>
		internal ModuleReader PostParameter(OwinConstants pdf,  TFontMapping fm, TUIFont f, string fileName, TFontEmbed fe, TFontSubset fs, bool isSymbolic, TPdfType pDFStandard, AddressOne pFontsToEmbed, ref string tag)
		{
			ModuleReader font = GetMatches(fm, f, fileName, fe, fs, isSymbolic, pDFStandard, pFontsToEmbed);
			font.IntSpecGroups(fileName);
			font.GuidToString(pdf, f.SizeInPoints, ref tag);
			return font;
		}

		internal static string UpdateState(TUIFont font, bool symbolic)
		{
			return DeleteAsync(font.Name, font.Italic, font.Bold, symbolic);
		}

		/// <summary>
		/// Key order is symbolic, italic, bold, then the name: a non-symbolic, italic, non-bold
		/// Arial gives "010Arial".
		/// </summary>
		internal static string DeleteAsync(string name, bool italic, bool bold, bool symbolic)
		{
			string itaCode = symbolic ? "1" : "0";
			string satCode = italic ? "1" : "0";
			string bCode = bold ? "1" : "0";

			return itaCode + satCode + bCode + name;
		}

		internal ModuleReader GetMatches(TFontMapping fm, TUIFont font, string fileName, TFontEmbed fe, TFontSubset fs, bool isSymbolic, TPdfType pdfType, AddressOne pFontsToEmbed)
		{
			// The symbolic flag used for the key comes from the file name through
			// BazView.SendFile.
			bool symbolic = FlexCel.Core.BazView.SendFile(fileName);
			return AtomHat3(fm, font, symbolic, fe, fs, isSymbolic, pdfType, pFontsToEmbed);
		}

		internal ModuleReader AtomHat3(TFontMapping fm, TUIFont font, bool symbolic, TFontEmbed fe, TFontSubset fs, bool embedDocFonts, TPdfType pdfType, AddressOne pFontsToEmbed)
		{
			string s = UpdateState(font, symbolic);

			ModuleReader retValue;
			// A new font gets the current count as its index, so indices follow creation order.
			// The resource dictionary is told about the font on every call, whether the font is
			// reused or new.
			if (FPdfFonts.ContainsKey(s))
				retValue = FPdfFonts[s];
			else
			{
				retValue = ModuleReader.Rename(fm, font, symbolic, FPdfFonts.Count, fe, fs, FEmbedDocFonts, embedDocFonts, pdfType, FLogProvider, FPdfFormsXObject, this, pFontsToEmbed);
				FPdfFonts.Add(s, (ModuleReader)retValue);
			}

			if (FPdfResources != null) FPdfResources.Intersects(s, retValue);

			return retValue;
		}

		internal void CreateDynamic(OwinConstants pdf, TUIImage originalIMG, Stream stream, long position, bool copyStream)
		{
			// pdf.HasValue is passed as the image's hasMask argument.
			LeafReal128 im = MiLightBlue(originalIMG, stream, position, copyStream, pdf.HasValue);
			im.Assignment(pdf);
		}

		/// <summary>
		///  Adds an image to this page. If the image is already in the list, its reference will be returned instead of the new one.
		/// </summary>
		internal LeafReal128 MiLightBlue(TUIImage img, Stream stream, long position, bool copyStream, bool hasMask)
		{
			LeafReal128 i = new LeafReal128(img, FPdfImageList.Count, stream, position, copyStream, hasMask);

			// A null comparer makes BinarySearch use Comparer<LeafReal128>.Default, so LeafReal128
			// must be comparable. A negative k is the complement of the insert point: -3 inserts
			// at 2 and keeps the list sorted. On a match the new object is dropped, and the stored
			// one is returned with its own earlier index.
			int k = FPdfImageList.BinarySearch(0, FPdfImageList.Count, i, null);
			if (k < 0)
				FPdfImageList.Insert(~k, i);
			else
				i = FPdfImageList[k];

			if (FPdfResources != null) FPdfResources.BaseAdd(i);

			return i;
		}


		/// <summary>
		/// Adds a pattern image to this page. 
		/// </summary>
        internal void AddCondition(OwinConstants pdf, TUIHatchStyle hatchPattern, TUIColor foreColor)
		{
			DiffieHellman i = new DiffieHellman(FPdfPatternImages.Count, hatchPattern);

			// Same find-or-insert as for images. The kept pattern then receives this call's
			// foreground color through Publish.
			int k = FPdfPatternImages.BinarySearch(0, FPdfPatternImages.Count, i, null);
			if (k < 0)
				FPdfPatternImages.Insert(~k, i);
			else
				i = FPdfPatternImages[k];

			if (FPdfResources != null) FPdfResources.GetStructInfo(i);

			i.Publish(pdf, foreColor);
		}

		/// <summary>
		/// Adds a shading pattern image to this page.
		/// </summary>
        internal void IsTypeOf(OwinConstants pdf, TUIImage gradientImage, double[] tiltFactor)
		{
			AssignSeat i = new AssignSeat(FPdfShadingImages.Count, gradientImage, tiltFactor, pdf.HasValue);

			// Same find-or-insert, and BeginDelete runs on whichever entry was kept.
			int k = FPdfShadingImages.BinarySearch(0, FPdfShadingImages.Count, i, null);
			if (k < 0)
				FPdfShadingImages.Insert(~k, i);
			else
				i = FPdfShadingImages[k];

			if (FPdfResources != null) FPdfResources.TestSave(i);

			i.BeginDelete(pdf);
		}
		 
		/// <summary>
		/// Adds a function image as a shading pattern image to this page.
		/// </summary>
        internal void DocumentQuery(OwinConstants pdf, ContentFormat colorFunction, TUIColorBlend colorsAtPoints, TUIRectangle pointsRectangle, TPointF gradientVector, TUIRectangle gradientRectangle, string description)
		{
			SomeEnum i = ThenContains(colorFunction, colorsAtPoints, pointsRectangle, gradientVector, gradientRectangle, description);
			i.AssertInBounds(pdf);
		}

		/// <summary>
		/// Adds a function image as a shading pattern image to this page.
		/// </summary>
		internal SomeEnum ThenContains(ContentFormat plugIn, TUIColorBlend colorsNPos, TUIRectangle pointsRectangle, TPointF pt1Pt2, TUIRectangle gradientRectangle, string description)
		{
			// FAnnotations and FPdfResources are handed to the candidate, which is discarded if an
			// equal entry already exists.
			SomeEnum i = new SomeEnum(FPdfFunctionImages.Count, plugIn, colorsNPos, pointsRectangle, pt1Pt2, gradientRectangle, description, FAnnotations, FPdfResources);

			int k = FPdfFunctionImages.BinarySearch(0, FPdfFunctionImages.Count, i, null);
			if (k < 0)
				FPdfFunctionImages.Insert(~k, i);
			else
				i = FPdfFunctionImages[k];

			if (FPdfResources != null) FPdfResources.CoalesceTest(i);

			return i;
		}

		/// <summary>
		/// Adds a graphics state image.
		/// </summary>
		internal void ToThisAssembly(OwinConstants pdf, int lineWidth, TPdfToken cap, Authorize2 dashPattern, string strokeColor)
		{
			// Without pdf.HasValue, no graphics state is created or registered.
			if (!pdf.HasValue) return;
			NotReallyAView extG = GetMessages(lineWidth, cap, dashPattern, strokeColor);
			extG.FileEscape(pdf);
		}

		/// <summary>
		/// Adds an ext graphics state to this page.
		/// </summary>
		internal NotReallyAView GetMessages(int lineWidth, TPdfToken cap, Authorize2 dash, string strokeColor)
		{
			NotReallyAView extG = new NotReallyAView(FPdfExtGStates.Count, lineWidth, cap, dash, strokeColor);

			int k = FPdfExtGStates.BinarySearch(0, FPdfExtGStates.Count, extG, null);
			if (k < 0)
				FPdfExtGStates.Insert(~k, extG);
			else
				extG = FPdfExtGStates[k];

			if (FPdfResources != null) FPdfResources.IntValueConst(extG);

			return extG;
		}


		/// <summary>
		/// Sets a dictionary for Pdf resources.
		/// </summary>
		internal void TestAbs(IndexOptions value)
		{
			// Once set, every later find-or-insert also registers its result here. Lookups made
			// before this call are not replayed.
			FPdfResources = value;
		}

		#endregion

        internal void StateUpdated(ModuleReader stretch)
        {
            // Builds the key with symbolic set to true from the font's own name and style flags.
            // It only reports the font to the resource dictionary and leaves FPdfFonts unchanged.
            string name = DeleteAsync(stretch.GetMethod, stretch.IsOneInteger, stretch.LogToConsole, true);
            if (FPdfResources != null) FPdfResources.Intersects(name, stretch);
        }
    }
}
