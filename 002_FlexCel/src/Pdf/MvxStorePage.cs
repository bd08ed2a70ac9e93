/*
 * Keeps per-page registries of fonts, image objects, patterns, gradients and graphics states,
 * reusing an existing entry whenever drawing code asks for an equal one. Fonts sit in a keyed
 * cache whose key is built from style flags and name, while the other kinds sit in sorted lists
 * searched with BinarySearch. MapIdProperty writes the named resource entries for a page, and
 * PreProcessLine then asks every collected object to write its own data. An optional registry set
 * through SetWithBuffer is told about each object handed out, whether it was newly created or
 * reused.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class MvxStorePage
	{

		#region Private members

		/// <summary>
		/// Font cache keyed by ToMessage strings. Its Count becomes the index of the next new font.
		/// Reserved3 holds the sorted key order, and PreProcessLine walks it, so it only sees keys
		/// copied there by an earlier WriteModuleTo call.
		/// </summary>
		private readonly VBLexerMemento Scavenged;

		private readonly BoundKind BinderTypeName;
		/// <summary>
		/// Each list below stays sorted by its element's default comparison. New elements are built
		/// with the list's current Count, so that number follows the order of first request, not
		/// the sorted position.
		/// </summary>
		private readonly List<TokenHelpers> RequireMaster;
		private readonly List<ScreenFunction> TYPEOF;
		private readonly List<UserPromptKind> WithoutSource;
		private readonly List<DestItem> FakeControl;
		private readonly List<MouseHover> Navigator;
		private readonly List<ClassCast> Anchors;
		/// <summary>
		/// Running value handed to ScreenFunction.KeyTypeName and updated by it through RouteAsync.
		/// PreProcessLine later passes it to CreateType.
		/// </summary>
		internal int Underlying;
		private readonly AsyncSemaphore Semicolon;
		/// <summary>
		/// Passed to every new font and to each MouseHover when it is written.
		/// </summary>
		private readonly bool NextRoleIndex;
		/// <summary>
		/// Semicolon-separated font name lists from the settings. Each stays null when its setting
		/// is null. WithView uses TestClass for every style, Level1 for bold, TimeoutOffset for
		/// italic and Timeoutable for bold italic.
		/// </summary>
		private readonly string[] TestClass;
		private readonly string[] Level1;
		private readonly string[] TimeoutOffset;
		private readonly string[] Timeoutable;

		private KayakRegistry Aspect34 = null;
		#endregion

		internal MvxStorePage(GuessFileType fontSettings, bool isEnabled, AsyncSemaphore semaphore)
		{
			Scavenged = new VBLexerMemento();
			BinderTypeName = new BoundKind();
			RequireMaster = new List<TokenHelpers>();
			TYPEOF = new List<ScreenFunction>();
			WithoutSource = new List<UserPromptKind>();
			FakeControl = new List<DestItem>();
			Navigator = new List<MouseHover>();
			Anchors = new List<ClassCast>();

			NextRoleIndex = isEnabled;
			Semicolon = semaphore;

			// RemoveEmptyEntries drops blanks, so "A;;B;" gives two names.
			if (fontSettings.WebBrowser1 != null) TestClass = fontSettings.WebBrowser1.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (fontSettings.SizeElement != null) Level1 = fontSettings.SizeElement.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (fontSettings.DragStarted != null) TimeoutOffset = fontSettings.DragStarted.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (fontSettings.TheValue != null) Timeoutable = fontSettings.TheValue.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Treats fontIndex as a position in the concatenation of the candidate lists, checked most
		/// specific first. Example: bold italic, Timeoutable has 2 names and Level1 has 3,
		/// fontIndex 3. The first list is skipped and index becomes 1, so Level1[1] is chosen.
		/// </summary>
		public HomeInput WithView(int fontIndex, TUIFontStyle style, bool option)
		{
			bool isBold = (style & TUIFontStyle.Bold) != 0;
			bool isItalic = (style & TUIFontStyle.Italic) != 0;

			string[] fontList = null;
			int index = fontIndex;

			if (isBold && isItalic) SwitchMode5(ref fontList, ref index, Timeoutable);
			if (isBold) SwitchMode5(ref fontList, ref index, Level1);
			if (isItalic) SwitchMode5(ref fontList, ref index, TimeoutOffset);
			SwitchMode5(ref fontList, ref index, TestClass);
			return XmlEncodeTest1(index, style, option, fontList);
		}

		private void SwitchMode5(ref string[] selected, ref int index, string[] candidates)
		{
			// Once a list is chosen, later calls leave both arguments unchanged. A null or empty
			// list consumes no index.
			if (selected != null) return;
			if (candidates == null || candidates.Length == 0) return;

			if (index >= candidates.Length)
			{
				index -= candidates.Length;
			}
			else
			{
				selected = candidates;
			}
		}

		public HomeInput XmlEncodeTest1(int index, TUIFontStyle style, bool option, string[] fontNames)
		{
			// Null when no list was selected because the index ran past every list.
			if (fontNames == null || fontNames.Length <= index) return null;

			// The key built from this font uses only its name, bold and italic, so the fixed size
			// of 10 does not change which cached font is found. The font is disposed on return.
			using (TUIFont font = TUIFont.Create(fontNames[index], 10, style))
			{
				return ForBlobTraffic(TFontMapping.DontReplaceFonts, font, true, TFontEmbed.Embed, TFontSubset.Subset, option, TPdfType.Standard, VenuesResponse.Reparse());
			}
		}

		#region Internal Methods

		/// <summary>
		/// Writes each resource category in a fixed order, and each helper skips itself when its
		/// list is empty. wrap adds one outer begin/end pair around all of them. Navigator is not
		/// written here.
		/// </summary>
		internal void MapIdProperty(SecondChrome writer, PopType data, bool wrap)
		{
			if (wrap) NLogApiMerger.GetTokenSecret(writer);
			WriteModuleTo(writer, data, Scavenged);
			DoDisable(writer, data, RequireMaster);
			RouteAsync(writer, data, TYPEOF, WithoutSource, FakeControl, ref Underlying);
			AddToSet(writer, data, Anchors);
			if (wrap) NLogApiMerger.AddFieldLayout(writer);
		}

		internal static void WriteModuleTo(SecondChrome writer, PopType data, VBLexerMemento fonts)
		{
			if (fonts.Count <= 0) return;

			HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.FontName));
			NLogApiMerger.GetTokenSecret(writer);
			fonts.EmitExposers();
			// Keys are copied into Reserved3 and sorted, so fonts come out in key order whatever
			// order they were added in.
			foreach (string key in fonts.Keys)
			{
				fonts.Reserved3.Add(key);
			}
			fonts.Reserved3.Sort();
			foreach (string name in fonts.Reserved3)
			{
				HomeInput font = fonts[name];
				// Only fonts whose Signed is true are written.
				if (font.Signed) font.MiLightPurple(writer, data);
			}
			NLogApiMerger.AddFieldLayout(writer);
		}

		internal static void DoDisable(SecondChrome writer, PopType data, List<TokenHelpers> images)
		{
			var count = images.Count;
			if (count <= 0) return;

			HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.XObjectName));
			NLogApiMerger.GetTokenSecret(writer);
			for (int i = 0; i < count; i++)
			{
				images[i].WriteRsrc(writer, data);
			}
			NLogApiMerger.AddFieldLayout(writer);
		}

		internal static void RouteAsync(SecondChrome writer, PopType data, List<ScreenFunction> patterns, List<UserPromptKind> imagePatterns, List<DestItem> gradients, ref int colorSpace)
		{
			var patternCount = patterns.Count;
			var imagePatternCount = imagePatterns.Count;
			var gradientCount = gradients.Count;
			// The pattern dictionary is skipped only when all three lists are empty.
			if (patternCount + gradientCount + imagePatternCount <= 0) return;

			HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.PatternName));
			NLogApiMerger.GetTokenSecret(writer);
			for (int i = 0; i < patternCount; i++)
			{
				patterns[i].DeleteIndex(writer, data);
			}

			for (int i = 0; i < imagePatternCount; i++)
			{
				imagePatterns[i].DeleteIndex(writer, data);
			}
			for (int i = 0; i < gradientCount; i++)
			{
				gradients[i].DeleteIndex(writer, data);
			}
			NLogApiMerger.AddFieldLayout(writer);

			// The color space entry needs hatch patterns. Image patterns or gradients alone do not
			// produce it.
			if (patternCount <= 0) return;

			HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.ColorSpaceName));
			NLogApiMerger.GetTokenSecret(writer);
			colorSpace = ScreenFunction.KeyTypeName(writer, data, colorSpace);
			NLogApiMerger.AddFieldLayout(writer);
		}

		internal static void AddToSet(SecondChrome writer, PopType data, List<ClassCast> states)
		{
			var count = states.Count;
			if (count <= 0) return;

			HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.ExtGStateName));
			NLogApiMerger.GetTokenSecret(writer);
			for (int i = 0; i < count; i++)
			{
				states[i].GetNestedType(writer, data);
			}
			NLogApiMerger.AddFieldLayout(writer);
		}

		/// <summary>
		/// Runs after the resource names are written. The font loop is bracketed by GetIdentifier
		/// and AddEnvelope, and CreateType follows the hatch patterns only if there was at least
		/// one.
		/// </summary>
		internal void PreProcessLine(SecondChrome writer, PopType data)
		{
			int count;

			if (Scavenged.Count > 0)
			{
				writer.GetIdentifier(data);
				foreach (string key in Scavenged.Reserved3)
				{
					HomeInput font = Scavenged[key];
					if (font.Signed) font.GetFieldSetter(writer, data);
				}
				writer.AddEnvelope(data);
			}

			count = RequireMaster.Count;
			for (int i = 0; i < count; i++)
			{
				RequireMaster[i].ReverseString(writer, data);
			}

			count = TYPEOF.Count;
			for (int i = 0; i < count; i++)
			{
				TYPEOF[i].TestNameUnique(writer, data);
			}
			if (count > 0) ScreenFunction.CreateType(writer, data, Underlying);

			count = WithoutSource.Count;
			for (int i = 0; i < count; i++)
			{
				WithoutSource[i].AddSegment(writer, data);
			}

			count = FakeControl.Count;
			for (int i = 0; i < count; i++)
			{
				FakeControl[i].AssertPoint(writer, data);
			}

			count = Navigator.Count;
			for (int i = 0; i < count; i++)
			{
				Navigator[i].TestMonOnly(writer, data, NextRoleIndex);
			}

			count = Anchors.Count;
			for (int i = 0; i < count; i++)
			{
				Anchors[i].PreProcess(writer, data);
			}
		}

		/// <summary>
		/// Gets or creates the font, then lets it process the font's size in points, updating state
		/// and giving back result.
		/// </summary>
		internal HomeInput AddFermionTerm(SecondChrome writer, TFontMapping mapping, TUIFont font, bool fontFlag, TFontEmbed embed, TFontSubset subset, bool option, TPdfType pdfType, VenuesResponse response, ref ThemeManager state, bool flag, out double result)
		{
			HomeInput pdfFont = ForBlobTraffic(mapping, font, fontFlag, embed, subset, option, pdfType, response);
			pdfFont.Reset1(writer, font.SizeInPoints, ref state, flag, out result);
			return pdfFont;
		}

		internal static string HandleAsync(TUIFont font, bool flag)
		{
			return ToMessage(font.Name, font.Italic, font.Bold, flag);
		}

		/// <summary>
		/// Builds the cache key from three digits followed by the name. Example: flag true, italic
		/// false, bold true and "Arial" give "101Arial".
		/// </summary>
		internal static string ToMessage(string name, bool italic, bool bold, bool flag)
		{
			string flagText = flag ? "1" : "0";
			string italicText = italic ? "1" : "0";
			string boldText = bold ? "1" : "0";
			return flagText + italicText + boldText + name;
		}

		internal HomeInput ForBlobTraffic(TFontMapping mapping, TUIFont font, bool fontFlag, TFontEmbed embed, TFontSubset subset, bool option, TPdfType pdfType, VenuesResponse response)
		{
			string key = HandleAsync(font, fontFlag);
			HomeInput pdfFont;
			if (!Scavenged.TryGetValue(key, out pdfFont))
			{
				// A new font takes the current cache count as its index, so the first font gets 0.
				pdfFont = HomeInput.RunXap(mapping, font, fontFlag, Scavenged.Count, embed, subset, NextRoleIndex, option, pdfType, Semicolon, BinderTypeName, this, response);
				Scavenged.Add(key, pdfFont);
			}
			// The registry is notified on a cache hit as well as on a miss.
			if (Aspect34 != null) Aspect34.OnScopeChanged(key, pdfFont);
			return pdfFont;
		}

		internal void Negations(SecondChrome writer, TUIImage image, System.IO.Stream stream, long position, bool flag, TUIRectangle rect)
		{
			TestNoId(image, stream, position, flag, writer.e6b3b823dc72f47d59406a4cd5e1c01eb, rect).LineUp1(writer);
		}

		internal TokenHelpers TestNoId(TUIImage image, System.IO.Stream stream, long position, bool flag, bool isEnabled, TUIRectangle rect)
		{
			TokenHelpers item = new TokenHelpers(image, RequireMaster.Count, stream, position, flag, isEnabled, rect);
			// With a null comparer BinarySearch uses the element's default comparison. A negative
			// result is the complement of the insertion point, so -3 means insert at 2, which
			// keeps the list sorted.
			int index = RequireMaster.BinarySearch(0, RequireMaster.Count, item, null);
			if (index < 0)
			{
				RequireMaster.Insert(~index, item);
			}
			else
			{
				// When an equal image already exists, the new item is discarded and the stored one
				// is returned with its original index.
				item = RequireMaster[index];
			}
			if (Aspect34 != null) Aspect34.DefineProperty(item);
			return item;
		}

		internal void TestMySql51(SecondChrome writer, TUIHatchStyle hatchStyle, TUIColor color)
		{
			ScreenFunction pattern = new ScreenFunction(TYPEOF.Count, hatchStyle);
			int index = TYPEOF.BinarySearch(0, TYPEOF.Count, pattern, null);
			if (index < 0)
			{
				TYPEOF.Insert(~index, pattern);
			}
			else
			{
				pattern = TYPEOF[index];
			}
			if (Aspect34 != null) Aspect34.ResumeFrom(pattern);
			// The color is applied after the lookup and is not given to the constructor.
			pattern.GetVisible(writer, color);
		}

		internal void SetTimeToLive(SecondChrome writer, TUIImage image, double[] matrix)
		{
			UserPromptKind pattern = new UserPromptKind(WithoutSource.Count, image, matrix, writer.e6b3b823dc72f47d59406a4cd5e1c01eb);
			int index = WithoutSource.BinarySearch(0, WithoutSource.Count, pattern, null);
			if (index < 0)
			{
				WithoutSource.Insert(~index, pattern);
			}
			else
			{
				pattern = WithoutSource[index];
			}
			if (Aspect34 != null) Aspect34.CreateOutput(pattern);
			pattern.HasMoreData(writer);
		}

		internal void GetOptionParts(SecondChrome writer, IntLiteral kind, TUIColorBlend blend, TUIRectangle rect, TPointF center, TUIRectangle bounds, string id)
		{
			GoToDefinition(kind, blend, rect, center, bounds, id, false).ToUInt32LE(writer);
		}

		internal DestItem GoToDefinition(IntLiteral kind, TUIColorBlend blend, TUIRectangle rect, TPointF center, TUIRectangle bounds, string id, bool flag)
		{
			// Besides the search values, the gradient also receives the Navigator list and the
			// current registry.
			DestItem gradient = new DestItem(FakeControl.Count, kind, flag, blend, rect, center, bounds, id, Navigator, Aspect34);
			int index = FakeControl.BinarySearch(0, FakeControl.Count, gradient, null);
			if (index < 0)
			{
				FakeControl.Insert(~index, gradient);
			}
			else
			{
				gradient = FakeControl[index];
			}
			if (Aspect34 != null) Aspect34.WriteRVA(gradient);
			return gradient;
		}

		internal void CreateResolved(SecondChrome writer, int value, TPdfToken token, QueryScript script, string name)
		{
			// When the writer flag is false, nothing is written and no state is added to Anchors.
			if (!writer.e6b3b823dc72f47d59406a4cd5e1c01eb) return;
			SetFinalize(value, token, script, name).RegisterArea(writer);
		}

		internal ClassCast SetFinalize(int value, TPdfToken token, QueryScript script, string name)
		{
			ClassCast state = new ClassCast(Anchors.Count, value, token, script, name);
			int index = Anchors.BinarySearch(0, Anchors.Count, state, null);
			if (index < 0)
			{
				Anchors.Insert(~index, state);
			}
			else
			{
				state = Anchors[index];
			}
			if (Aspect34 != null) Aspect34.TestRequired(state);
			return state;
		}

		/// <summary>
		/// Passing null turns off every notification sent by the lookup methods.
		/// </summary>
		internal void SetWithBuffer(KayakRegistry registry)
		{
			Aspect34 = registry;
		}

		internal void DeferPaging(HomeInput font)
		{
			// Rebuilds the key from the font's own fields with the flag set to true, and only
			// notifies the registry. The cache itself is left unchanged.
			string key = ToMessage(font.h126b3b45a4eb4c71aa738acd5a3644f6, font.x33e7e2f17c9d4995bf3c9d39bf57e1ef, font.a556304dd86294e68889bd926c637b581, true);
			if (Aspect34 != null) Aspect34.OnScopeChanged(key, font);
		}

		#endregion
	}
}
