using System;
using System.Collections.Generic;
#if (FRAMEWORK30 && !COMPACTFRAMEWORK)
using System.Linq;
#endif
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Holds the resources (fonts, images, patterns, gradients and graphic states) used by a page.
	/// </summary>
	internal class KeywordExpr
	{
		private readonly LeafShort Fonts;
		private readonly ErrorLogger FontData;
		private readonly List<SqlBlobStorage> Images;
		private readonly List<ComLogManager> HatchPatterns;
		private readonly List<BasicBehavior> ImagePatterns;
		private readonly List<XmlSerializer> Gradients;
		private readonly List<ChainSearch> Shadings;
		private readonly List<UintParser> GraphicStates;


		internal int DeltaBackoff;
		private readonly Wireup FontEvents;
		private readonly bool Compress;
		private string[] FallbackFonts;
		private AtomicInteger Tracker;


		internal KeywordExpr(string s, bool compress, Wireup fontInfoCallback)
		{
			Fonts = new LeafShort();
			FontData = new ErrorLogger();
			Images = new List<SqlBlobStorage>();
			HatchPatterns = new List<ComLogManager>();
			ImagePatterns = new List<BasicBehavior>();
			Gradients = new List<XmlSerializer>();
			Shadings = new List<ChainSearch>();
			GraphicStates = new List<UintParser>();

			Compress = compress;
			FontEvents = fontInfoCallback;
			if (s != null) FallbackFonts = s.Split(';');
		}

		/// <summary>
		/// Gets the fallback font at the given index.
		/// </summary>
		public ExitCommand ValidateUrl(int index, TUIFontStyle fs, bool scriptSupport)
		{
			if (FallbackFonts == null || FallbackFonts.Length <= index) return null;
			using (TUIFont font = TUIFont.Create(FallbackFonts[index], 10, fs))
			{
				ExitCommand result = OnFrameEnter(TFontMapping.DontReplaceFonts, font, true, TFontEmbed.Embed, TFontSubset.Subset, scriptSupport, TPdfType.Standard, PdbFile.TryGetVal());
				return result;
			}
		}

		internal void GetMinSize(LeafVFTPath stream, ChunkedCons fontCatalog, bool preFix)
		{
			if (preFix) PolicyServer.IsLower(stream);

			SetElementName(stream, fontCatalog, Fonts);
			VerifyBlobMD5(stream, fontCatalog, Images);
			GetStreamQueue(stream, fontCatalog, HatchPatterns, ImagePatterns, Gradients, ref DeltaBackoff);
			CanProcess1(stream, fontCatalog, GraphicStates);

			if (preFix) PolicyServer.SendAll(stream);
		}

		internal static void SetElementName(LeafVFTPath stream, ChunkedCons fontCatalog, LeafShort fonts)
		{
			int count = fonts.Count;
			if (count <= 0) return;
			ImportExpr.AnimateShow(stream, TPdfTokens.GetString(TPdfToken.FontName));
			PolicyServer.IsLower(stream);

			// fonts are written sorted by key.
			fonts.TestDeleteBy();
			foreach (string name in fonts.Keys)
			{
				fonts.HandledEof.Add(name);
			}
			fonts.HandledEof.Sort();

			foreach (string name in fonts.HandledEof)
			{
				ExitCommand font = fonts[name];
				if (font.OriginalChild) font.IndexExists(stream, fontCatalog);
			}

			PolicyServer.SendAll(stream);
		}

		internal static void VerifyBlobMD5(LeafVFTPath stream, ChunkedCons fontCatalog, List<SqlBlobStorage> images)
		{
			int count = images.Count;
			if (count <= 0) return;
			ImportExpr.AnimateShow(stream, TPdfTokens.GetString(TPdfToken.XObjectName));
			PolicyServer.IsLower(stream);
			for (int i = 0; i < count; i++)
			{
				images[i].ComputeHmac256(stream, fontCatalog);
			}
			PolicyServer.SendAll(stream);
		}

		internal static void GetStreamQueue(LeafVFTPath stream, ChunkedCons fontCatalog, List<ComLogManager> colors, List<BasicBehavior> links, List<XmlSerializer> names, ref int clipCount)
		{
			int count = colors.Count;
			int linkCount = links.Count;
			int count3 = names.Count;

			if (count + count3 + linkCount <= 0) return;

			ImportExpr.AnimateShow(stream, TPdfTokens.GetString(TPdfToken.PatternName));

			PolicyServer.IsLower(stream);
			// writes the colors.
			for (int i = 0; i < count; i++)
			{
				colors[i].TestMaxUtc(stream, fontCatalog);
			}

			for (int i = 0; i < linkCount; i++)
			{
				links[i].TestMaxUtc(stream, fontCatalog);
			}

			for (int i = 0; i < count3; i++)
			{
				names[i].TestMaxUtc(stream, fontCatalog);
			}

			PolicyServer.SendAll(stream);

			if (count > 0)
			{
				ImportExpr.AnimateShow(stream, TPdfTokens.GetString(TPdfToken.ColorSpaceName));

				PolicyServer.IsLower(stream);

				clipCount = ComLogManager.ExtractDockBar(stream, fontCatalog, clipCount);
				PolicyServer.SendAll(stream);
			}
		}

		internal static void CanProcess1(LeafVFTPath stream, ChunkedCons fontCatalog, List<UintParser> colors)
		{
			int count = colors.Count;
			if (count <= 0) return;

			ImportExpr.AnimateShow(stream, TPdfTokens.GetString(TPdfToken.ExtGStateName));

			PolicyServer.IsLower(stream);
			for (int i = 0; i < count; i++)
			{
				colors[i].IsGenericType(stream, fontCatalog);
			}
			PolicyServer.SendAll(stream);
		}

		internal void GetUsedFields(LeafVFTPath stream, ChunkedCons fontCatalog)
		{
			if (Fonts.Count > 0)
			{
				stream.GetSqlDbType(fontCatalog);
				foreach (string font in Fonts.HandledEof)
				{
					ExitCommand f = Fonts[font];
					if (f.OriginalChild) f.EndOfWord4(stream, fontCatalog);
				}
				stream.UnloadAssembly(fontCatalog);
			}

			int count = Images.Count;
			for (int i = 0; i < count; i++)
			{
				Images[i].SkipLast(stream, fontCatalog);
			}

			count = HatchPatterns.Count;
			for (int i = 0; i < count; i++)
			{
				HatchPatterns[i].GetHeaderBytes(stream, fontCatalog);
			}

			if (count > 0)
			{
				ComLogManager.TestDbMetadata(stream, fontCatalog, DeltaBackoff);
			}

			count = ImagePatterns.Count;
			for (int i = 0; i < count; i++)
			{
				ImagePatterns[i].RunProcess(stream, fontCatalog);
			}

			count = Gradients.Count;
			for (int i = 0; i < count; i++)
			{
				Gradients[i].PortInUse(stream, fontCatalog);
			}

			count = Shadings.Count;
			for (int i = 0; i < count; i++)
			{
				Shadings[i].Invert(stream, fontCatalog, Compress);
			}

			count = GraphicStates.Count;
			for (int i = 0; i < count; i++)
			{
				GraphicStates[i].StripQuote(stream, fontCatalog);
			}
		}

		internal ExitCommand ToSnakeCase(LeafVFTPath stream, TFontMapping toUnicode, TUIFont nativeFont, string restrictToCharacters, TFontEmbed embedFont, TFontSubset subsetFont, bool scriptSupport, TPdfType fontType, PdbFile config, ref string recognition)
		{
			ExitCommand f = GetAutoView(toUnicode, nativeFont, restrictToCharacters, embedFont, subsetFont, scriptSupport, fontType, config);
			f.UpdateCurrent(restrictToCharacters);

			f.OutputType(stream, nativeFont.SizeInPoints, ref recognition);
			return f;
		}

		/// <summary>
		/// Creates the font key from its properties.
		/// </summary>
		internal static string ArrayDecimal(TUIFont nativeFont, bool isType0)
		{
			string key = SendRunnerPage(nativeFont.Name, nativeFont.Italic, nativeFont.Bold, isType0);
			return key;
		}

		internal static string SendRunnerPage(string fontName, bool italic, bool bold, bool isType0)
		{

			string type0Flag = isType0 ? "1" : "0";
			string italicFlag = italic ? "1" : "0";
			string boldFlag = bold ? "1" : "0";
			string key = type0Flag + italicFlag + boldFlag + fontName;
			return key;
		}

		internal ExitCommand GetAutoView(TFontMapping toUnicode, TUIFont nativeFont, string restrictToCharacters, TFontEmbed embedFont, TFontSubset subsetFont, bool scriptSupport, TPdfType fontType, PdbFile config)
		{
			bool type0 = CacheManager.AssertJObject(restrictToCharacters);
			return OnFrameEnter(toUnicode, nativeFont, type0, embedFont, subsetFont, scriptSupport, fontType, config);
		}

		internal ExitCommand OnFrameEnter(TFontMapping toUnicode, TUIFont nativeFont, bool type0Font, TFontEmbed embedFont, TFontSubset subsetFont, bool scriptSupport, TPdfType fontType, PdbFile config)
		{
			string key = ArrayDecimal(nativeFont, type0Font);

			ExitCommand result;
			if (Fonts.ContainsKey(key))
			{
				result = Fonts[key];
			}
			else
			{
				result = ExitCommand.GetMeanColor(toUnicode, nativeFont, type0Font, Fonts.Count, embedFont, subsetFont, Compress, scriptSupport,
					fontType, FontEvents, FontData, this, config);
				Fonts.Add(key, result);
			}
			if (Tracker != null) Tracker.GetMemberList(key, result);
			return result;
		}


		internal void ExecuteCommand(LeafVFTPath stream, TUIImage image, Stream displayImage, long length, bool preserveData, TUIRectangle part)
		{

			SqlBlobStorage img = SelectProcess(image, displayImage, length, preserveData, stream.Handle, part);
			img.SetRangeIL(stream);
		}

		internal SqlBlobStorage SelectProcess(TUIImage image, Stream displayImage, long length, bool preserveData, bool handle, TUIRectangle targetBox)
		{
			SqlBlobStorage img = new SqlBlobStorage(image, Images.Count, displayImage, length, preserveData, handle, targetBox);
			int index = Images.BinarySearch(0, Images.Count, img, null);
			if (index < 0)
			{
				Images.Insert(~index, img);
			}
			else
			{
				img = Images[index];
			}
			if (Tracker != null) Tracker.IsValidToken(img);
			return img;
		}



		internal void EmitFieldSize(LeafVFTPath stream, TUIHatchStyle hatchStyle, TUIColor color)
		{
			ComLogManager pattern = new ComLogManager(HatchPatterns.Count, hatchStyle);
			int index = HatchPatterns.BinarySearch(0, HatchPatterns.Count, pattern, null);
			if (index < 0)
			{
				HatchPatterns.Insert(~index, pattern);
			}
			else
			{
				pattern = HatchPatterns[index];
			}
			if (Tracker != null) Tracker.BehaviorFor(pattern);
			pattern.TypeAttr(stream, color);
		}

		internal void RefType(LeafVFTPath stream, TUIImage image, double[] values)
		{

			BasicBehavior pattern = new BasicBehavior(ImagePatterns.Count, image, values, stream.Handle);
			int index = ImagePatterns.BinarySearch(0, ImagePatterns.Count, pattern, null);
			if (index < 0)
			{
				ImagePatterns.Insert(~index, pattern);
			}
			else
			{
				pattern = ImagePatterns[index];
			}
			if (Tracker != null) Tracker.GetPageRanges(pattern);
			pattern.Reorder(stream);
		}


		internal void GenTypedArg(LeafVFTPath stream, ArgReader parent, TUIColorBlend blend, TUIRectangle bounds, TPointF center, TUIRectangle targetBox, string xObjectExtra)
		{

			XmlSerializer gradient = SetAssigned(parent, blend, bounds, center, targetBox, xObjectExtra);
			gradient.Compound(stream);
		}

		internal XmlSerializer SetAssigned(ArgReader parent, TUIColorBlend blend, TUIRectangle bounds, TPointF center, TUIRectangle targetBox, string xObjectExtra)
		{
			XmlSerializer gradient = new XmlSerializer(Gradients.Count, parent, blend, bounds, center, targetBox, xObjectExtra, Shadings, this.Tracker);
			int index = Gradients.BinarySearch(0, Gradients.Count, gradient, null);
			if (index < 0)
			{
				Gradients.Insert(~index, gradient);
			}
			else
			{
				gradient = Gradients[index];
			}
			if (Tracker != null) Tracker.LoadNameStream(gradient);
			return gradient;
		}

		internal void ReadAsDateTime(AtomicInteger owner)
		{
			Tracker = owner;
		}

		internal void CallReadValue(ExitCommand f)
		{
			//This must result in the same key as OnFrameEnter, but we bypass the search because we already
			//have the font reference.
			string key = SendRunnerPage(f.Priority, f.CopiedFiles, f.CanEvaluate, true);
			if (Tracker != null) Tracker.GetMemberList(key, f);
		}

		internal void Substitute2(LeafVFTPath stream, int keyID, TPdfToken subst, ConstantTable code, string editProperty)
		{
			if (!stream.Handle) return;
			UintParser state = GetVariable(keyID, subst, code, editProperty);
			state.MakeUsingScope(stream);
		}


		internal UintParser GetVariable(int id, TPdfToken token, ConstantTable constant, string value)
		{
			UintParser state = new UintParser(GraphicStates.Count, id, token, constant, value);
			int index = GraphicStates.BinarySearch(0, GraphicStates.Count, state, null);
			if (index < 0)
			{
				GraphicStates.Insert(~index, state);
			}
			else
			{
				state = GraphicStates[index];
			}
			if (Tracker != null) Tracker.MixinImportant(state);
			return state;
		}

	}

}
