/*
 * Collects the resources a PDF document uses (fonts, images, hatch and image patterns, gradients
 * and graphic states) and writes them out. Drawing code registers each resource through
 * SaveModule, UnloadSymbols, EscapesSpaces, Filtered, GivenAssetPath or NodeAt. Each of these
 * returns the stored entry when an equal one already exists, and reports the result to the
 * optional listener set by ShouldEqual. KeyFrameBlock writes the named resource dictionaries, and
 * GetAvatar then writes the resource objects. The font part of GetAvatar walks fonts.SessionType,
 * which GetRunLength rebuilds and sorts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ColorBgra
	{
		/// <summary>
		/// Fonts keyed by the string from OnQueryCursor, so fonts with the same name, italic, bold
		/// and flag share one entry whatever their size.
		/// </summary>
		private HtmlHelpers fonts = new HtmlHelpers();
		/// <summary>
		/// Passed to every new font resource in SaveModule.
		/// </summary>
		private PpidGeneration idGeneration = new PpidGeneration();
		/// <summary>
		/// These lists stay sorted, because new entries go in at the complement of the BinarySearch
		/// result; this keeps later searches valid.
		/// </summary>
		private List<MvxParser> images = new List<MvxParser>();
		private List<GraphVizGraph> hatchPatterns = new List<GraphVizGraph>();
		private List<ParentClass> imagePatterns = new List<ParentClass>();
		private List<V2Loader> gradients = new List<V2Loader>();
		/// <summary>
		/// Given to every gradient built in GivenAssetPath; its entries are written in GetAvatar
		/// using writerOption.
		/// </summary>
		private List<LocalSym> gradientParts = new List<LocalSym>();
		private List<FooRegistry> graphicStates = new List<FooRegistry>();
		/// <summary>
		/// Receives the color-space id from LoadViewModel and is passed to
		/// GraphVizGraph.IsReachable in GetAvatar.
		/// </summary>
		internal int SwitchPart;
		private CalendarEvent fontEvents = null;
		private bool writerOption;
		/// <summary>
		/// Null when no fallback string was given; "A;B" gives index 0 for A and index 1 for B.
		/// </summary>
		private string[] fallbackFontNames;
		private CommandLine listener;
		internal ColorBgra(string fallbackFonts, bool option, CalendarEvent fontEventHandler)
		{
			writerOption = option;
			fontEvents = fontEventHandler;
			if (fallbackFonts != null)
			{
				fallbackFontNames = fallbackFonts.Split(new char[1] { ';' });
			}
		}
		public CodeWScope ToPhysicalPath(int fontIndex, TUIFontStyle style, bool flag) 
		{
			// Returns null when there are no fallbacks or the index is past the end, e.g. index 2
			// with two names.
			if (fallbackFontNames == null || fallbackFontNames.Length <= fontIndex)
			{
				return null;
			}
			// The size of 10 does not affect reuse, because the font key holds only the flag,
			// italic, bold and name; the UI font is disposed once the resource exists.
			using (TUIFont Font = TUIFont.Create(fallbackFontNames[fontIndex], 10.0, style))
			{
				return SaveModule(TFontMapping.DontReplaceFonts, Font, true, TFontEmbed.Embed, TFontSubset.Subset, flag, TPdfType.Standard, EnumClass.OnOrderUpdated());
			}
		}

		internal void KeyFrameBlock(ValueMapping writer, MetroImage document, bool pos)
		{
			// When pos is true, every section is wrapped in one more outer dictionary.
			if (pos) SetValueReport.Display(writer);
			GetRunLength(writer, document, fonts);
			GetBoolValue(writer, document, images);
			// SwitchPart is passed by ref so that a color-space id written here is kept for
			// GetAvatar.
			LoadViewModel(writer, document, hatchPatterns, imagePatterns, gradients, ref SwitchPart);
			EnableShutdown(writer, document, graphicStates);
			if (pos) SetValueReport.FromEvent(writer);
		}

		internal static void GetRunLength(ValueMapping writer, MetroImage document, HtmlHelpers fontList)
		{
			// With no fonts, nothing is written, not even the section name.
			if (fontList.Count <= 0) return;
			DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.FontName));
			SetValueReport.Display(writer);
			// The key list is rebuilt from the dictionary and sorted, so fonts are written in key
			// order; GetAvatar walks the same list.
			fontList.AnotherAction();
			foreach (string Key in fontList.Keys)
				fontList.SessionType.Add(Key);

			fontList.SessionType.Sort();
			foreach (string k in fontList.SessionType)
			{
				CodeWScope font = fontList[k];
				// Only fonts whose Lengths is true get an entry.
				if (font.Lengths)
					font.MultipleDots(writer, document); // Write all the objects.
			}

			SetValueReport.FromEvent(writer);
		}

		internal static void GetBoolValue(ValueMapping writer, MetroImage document, List<MvxParser> imageList)
		{
			int count = imageList.Count;
			if (count <= 0) return;
			DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.XObjectName));
			SetValueReport.Display(writer);

			for (int i = 0; i < count; i++)
				imageList[i].AddParameter(writer, document);
			SetValueReport.FromEvent(writer);


		}

		internal static void LoadViewModel(ValueMapping writer, MetroImage document, List<GraphVizGraph> hatchList, List<ParentClass> imagePatternList, List<V2Loader> gradientList, ref int colorSpaceId)
		{
			int hatchCount = hatchList.Count;
			int imagePatternCount = imagePatternList.Count;
			int gradientCount = gradientList.Count;
			// The pattern section is written only when at least one hatch, image pattern or
			// gradient exists, and always in that order.
			if (hatchCount + gradientCount + imagePatternCount <= 0) return;
			DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.PatternName));
			SetValueReport.Display(writer);

			for (int i = 0; i < hatchCount; i++)
				hatchList[i].CreateMethod(writer, document);

			for (int i = 0; i < imagePatternCount; i++)
				imagePatternList[i].CreateMethod(writer, document);

			for (int i = 0; i < gradientCount; i++)
				gradientList[i].CreateMethod(writer, document);

			SetValueReport.FromEvent(writer);

			// The color-space section exists only when there are hatches; the id returned by
			// TryGetVal replaces colorSpaceId.
			if (hatchCount <= 0) return;
			DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.ColorSpaceName));
			SetValueReport.Display(writer);
			colorSpaceId = GraphVizGraph.TryGetVal(writer, document, colorSpaceId);
			SetValueReport.FromEvent(writer);


		}

		internal static void EnableShutdown(ValueMapping writer, MetroImage document, List<FooRegistry> stateList)
		{
			int count = stateList.Count;
			if (count <= 0) return;
			DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.ExtGStateName));
			SetValueReport.Display(writer);


			for (int i = 0; i < count; i++)
				stateList[i].ResolveIndexer(writer, document);

			SetValueReport.FromEvent(writer);



		}

		internal void GetAvatar(ValueMapping writer, MetroImage document)
		{
			int count;
			// Font objects are written between writer.AssertSet and writer.GetBindings, in the
			// sorted order that GetRunLength left in SessionType.
			if (fonts.Count > 0)
			{
				writer.AssertSet(document);
				foreach (string k in fonts.SessionType)
				{
					CodeWScope font = fonts[k];
					if (font.Lengths)
						font.HandleAsync(writer, document); // Write all the objects.
				}
				writer.GetBindings(document);
			}

			count = images.Count;
			for (int i = 0; i < count; i++)
				images[i].AssertRunning(writer, document);


			count = hatchPatterns.Count;
			for (int i = 0; i < count; i++)
				hatchPatterns[i].TestEq2(writer, document);

			// Here count is still the hatch count, so the shared object for SwitchPart is written
			// once and only when there are hatches.
			if (count > 0) GraphVizGraph.IsReachable(writer, document, SwitchPart);

			count = imagePatterns.Count;
			for (int i = 0; i < count; i++)
				imagePatterns[i].DoAsPostAsync(writer, document);

			count = gradients.Count;
			for (int i = 0; i < count; i++)
				gradients[i].GetTestBitmap(writer, document);


			count = gradientParts.Count;
			for (int i = 0; i < count; i++)
				gradientParts[i].PrepareEmit(writer, document, writerOption);


			count = graphicStates.Count;
			for (int i = 0; i < count; i++)
				graphicStates[i].GetOptions(writer, document);
		}

		internal CodeWScope TestInnerEnums(ValueMapping writer, TFontMapping mapping, TUIFont font, bool flag, TFontEmbed embed, TFontSubset subset, bool option, TPdfType pdfType, EnumClass fontData, ref string result)
		{
			CodeWScope fontResource = SaveModule(mapping, font, flag, embed, subset, option, pdfType, fontData);
			// Registers or reuses the font, then lets it act on result for the font's point size.
			fontResource.PreventInput1(writer, font.SizeInPoints, ref result);
			return fontResource;
		}

		internal static string OnClear(TUIFont font, bool flag)
		{
			return OnQueryCursor(font.Name, font.Italic, font.Bold, flag);
		}

		internal static string OnQueryCursor(string fontName, bool italic, bool bold, bool flag)
		{
			// The key is three digits (flag, italic, bold) followed by the name: flag true, not
			// italic, bold and "Arial" give "101Arial".
			string flagString = flag ? "1" : "0";
			string italicString = italic ? "1" : "0";
			string boldString = bold ? "1" : "0";
			return flagString + italicString + boldString + fontName;
		}

		/// <summary>
		/// When the key already exists, the stored resource is returned and the mapping, embed,
		/// subset and type arguments of this call are ignored; a new resource gets fonts.Count as
		/// its index. The listener hears about both new and reused fonts.
		/// </summary>
		internal CodeWScope SaveModule(TFontMapping mapping, TUIFont font, bool flag, TFontEmbed embed, TFontSubset subset, bool option, TPdfType pdfType, EnumClass fontData)
		{
			string key = OnClear(font, flag);
			CodeWScope fontResource;

			if (!fonts.TryGetValue(key, out fontResource))
			{
				fontResource = CodeWScope.CreateConstant(mapping, font, flag, fonts.Count, embed, subset, writerOption, option, pdfType, fontEvents, idGeneration, this, fontData);
				fonts.Add(key, fontResource);
			}
			if (listener != null) listener.OpenStreamCore(key, fontResource);

			return fontResource;
		}

		internal void AsOperator(ValueMapping writer, TUIImage image, Stream imageData, long imageKey, bool flag, TUIRectangle bounds)
		{
			// writer.LocalFileName goes in as the option flag of the image resource.
			UnloadSymbols(image, imageData, imageKey, flag, writer.LocalFileName, bounds).ArrayByte(writer);
		}

		internal MvxParser UnloadSymbols(TUIImage image, Stream imageData, long imageKey, bool flag, bool option, TUIRectangle bounds)
		{
			// The candidate gets images.Count as its index; if an equal image is found, the
			// candidate is dropped and the existing entry is used. The null comparer means
			// MvxParser's default ordering decides what counts as equal.
			MvxParser imageResource = new MvxParser(image, images.Count, imageData, imageKey, flag, option, bounds);
			int index = images.BinarySearch(0, images.Count, imageResource, null);
			if (index < 0) images.Insert(~index, imageResource);
			else imageResource = images[index];
			if (listener != null) listener.PageDown(imageResource);
			return imageResource;
		}

		internal void EscapesSpaces(ValueMapping writer, TUIHatchStyle hatchStyle, TUIColor color)
		{
			GraphVizGraph pattern = new GraphVizGraph(hatchPatterns.Count, hatchStyle);
			int index = hatchPatterns.BinarySearch(0, hatchPatterns.Count, pattern, null);
			if (index < 0) hatchPatterns.Insert(~index, pattern);
			else pattern = hatchPatterns[index];
			if (listener != null) listener.TryMoveNext(pattern);
			// Registers or reuses the hatch pattern, then writes its use with the given color.
			pattern.Dictionary1(writer, color);
		}

		internal void Filtered(ValueMapping writer, TUIImage image, double[] matrix)
		{
			ParentClass pattern = new ParentClass(imagePatterns.Count, image, matrix, writer.LocalFileName);
			int index = imagePatterns.BinarySearch(0, imagePatterns.Count, pattern, null);
			if (index < 0) imagePatterns.Insert(~index, pattern);
			else pattern = imagePatterns[index];
			if (listener != null) listener.Parses(pattern);
			pattern.TryJoin(writer);
		}

		internal void SameMag(ValueMapping writer, MvxCoordinates coordinates, TUIColorBlend ImportBlend, TUIRectangle AnimationRectangle, TPointF center, TUIRectangle HalfRectangle, string key)
		{
			// Gradients drawn this way always pass false as the flag.
			GivenAssetPath(coordinates, ImportBlend, AnimationRectangle, center, HalfRectangle, key, false).GatherComments(writer);

		}

			internal V2Loader GivenAssetPath(MvxCoordinates coordinates, TUIColorBlend ImportBlend, TUIRectangle AnimationRectangle, TPointF center, TUIRectangle HalfRectangle, string key, bool flag)
			{
				V2Loader gradient = new V2Loader(gradients.Count, coordinates, flag, ImportBlend, AnimationRectangle, center, HalfRectangle, key, gradientParts, listener);
				int index = gradients.BinarySearch(0, gradients.Count, gradient, null);
				if (index < 0) gradients.Insert(~index, gradient);
				else gradient = gradients[index];
				if (listener != null) listener.SyncUp(gradient);
				return gradient;
			}

			internal void WhatNext(ValueMapping writer, int value, TPdfToken token, StubNode node, string key)
			{
				// Nothing is registered or written when writer.LocalFileName is false.
				if (!writer.LocalFileName) return;
				NodeAt(value, token, node, key).ToHttpUrl(writer);
			}

			internal FooRegistry NodeAt(int value, TPdfToken token, StubNode node, string key)
			{
				FooRegistry state = new FooRegistry(graphicStates.Count, value, token, node, key);
				int index = graphicStates.BinarySearch(0, graphicStates.Count, state, null);
				if (index < 0) graphicStates.Insert(~index, state);
				else state = graphicStates[index];
				if (listener != null) listener.UnboundType(state);
				return state;
			}

			internal void ShouldEqual(CommandLine aListener)
			{
				listener = aListener;
			}

			internal void EndWritePages(CodeWScope fontResource)
			{
				// Rebuilds the key from the resource's own name and style with the flag set to
				// true, so the listener gets the same key SaveModule would produce.
				string key = OnQueryCursor(fontResource.AddingSnapshot, fontResource.ErrorContext, fontResource.Annotations, true);
				if (listener != null) listener.OpenStreamCore(key, fontResource);
			}
	}
}
