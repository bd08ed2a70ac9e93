/*
 * Writes PDF font, form, shading-pattern and string data into a PDF output stream. StringPadder
 * records the lowest and highest single-byte codes and the glyphs a font uses. EndProperty then
 * reserves object ids, and IsBaseMethod writes a TrueType font dictionary with FirstChar, LastChar
 * and Widths built from those records. DockItemStatus writes the AcroForm dictionary for an
 * optional signature and picks the page it lands on, and PaymentItem gives subclasses one object
 * id that is reserved on first request. MediaType turns a colour blend into an axial or radial
 * gradient pattern whose functions are shared through a sorted list, and PanoramaGroup escapes
 * literal strings and names and splits text into runs by font.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Font writer that tracks the range of single-byte codes written with it and, for embedded
	/// subset fonts, a bitmap of used glyphs.
	/// </summary>
	internal class StringPadder : OptionValue
	{
		/// <summary>
		/// Set from the constructor's embed flag; together with SubsetFont it decides whether
		/// glyphs are tracked and whether file and CID-set ids are reserved.
		/// </summary>
		private bool EmbedFont;
		private bool SubsetFont;
		/// <summary>
		/// Lowest code used so far, or -1 while no code has been recorded.
		/// </summary>
		protected int VariableB;
		/// <summary>
		/// Highest code used so far; it starts at 0, so LastChar is never below 0.
		/// </summary>
		protected int History;
		private int FontDescriptorId;
		private int FontFileId;
		private int CidSetId;
		/// <summary>
		/// Bitmap of used glyphs, eight per byte with the most significant bit first, so glyph 0 is
		/// mask 128 of byte 0.
		/// </summary>
		private List<byte> UsedGlyphs = new List<byte>();

		public StringPadder(TUIFont font, int fontId, bool embed, TFontSubset subset, bool firstFlag, bool secondFlag, LocationRegion region, TUIFontStyle style, ManProcSym fontData)
			: base(font, fontId, firstFlag, secondFlag, region, style, fontData)
		{
			EmbedFont = embed;
			SubsetFont = subset == TFontSubset.Subset;
			VariableB = -1;
			History = 0;
			// Marks glyph 0 as used from the start, so it is kept in every subset.
			UsedGlyphs.Add(128);
		}

		private static string WinAnsiEncoding()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		private static string TrueTypeSubtype()
		{
			return TPdfTokens.GetString(TPdfToken.TrueTypeName);
		}

		/// <summary>
		/// Writes one rounded width for each code from the first used code up to the highest,
		/// matching the FirstChar and LastChar entries that IsBaseMethod writes.
		/// </summary>
		private void WriteWidths(ServiceHandle stream)
		{
			BrowserContext.GetFolderValue(stream, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
			// While no code has been used, VariableB is -1 and the array starts at 0, the same
			// clamp IsBaseMethod applies to FirstChar.
			int first = VariableB;
			if (first < 0)
			{
				first = 0;
			}
			// Inclusive bound: with codes 65 to 67 used, the loop writes three widths.
			for (int i = first; i <= History; i++)
			{
				int charCode = SparkleConfig.InternList((byte)i);
				BrowserContext.GetFolderValue(stream, Migrator.PushTail(Math.Round(UrlResolver.SimpleTest(UrlResolver.IgnoreOutput(charCode, false)))));
			}
			BrowserContext.GetFolderValue(stream, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		internal override byte[] WriteSection(string text)
		{
			return SparkleConfig.GetFieldSetter(text);
		}

		/// <summary>
		/// Measures text in this font, but each character that ParsePageRange sends to another font
		/// is measured by that font on its own and added separately.
		/// </summary>
		public override double AddResumePoint(string text)
		{
			double fallbackWidth = 0;
			int[] glyphs = new int[text.Length];
			bool[] fromFallback = new bool[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				InstallOption fallback = ParsePageRange(text[i], 0);
				if (fallback != this && fallback != null)
				{
					fallbackWidth += fallback.AddResumePoint(new string(text[i], 1));
					// Flagged characters keep glyph 0 and are marked so that MiDarkBlue can leave
					// them out of the main width.
					fromFallback[i] = true;
					glyphs[i] = 0;
				}
				else
				{
					glyphs[i] = UrlResolver.IgnoreOutput(text[i], true);
				}
			}
			return fallbackWidth + UrlResolver.MiDarkBlue(glyphs, fromFallback);
		}

		/// <summary>
		/// Maps each character to a glyph without the fallback handling used for measuring and lets
		/// UrlResolver build the result from the text and glyphs.
		/// </summary>
		public override TrustLevel[] HIWORD(string text)
		{
			int[] glyphs = new int[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				glyphs[i] = UrlResolver.IgnoreOutput(text[i], false);
			}
			return UrlResolver.RunItemFunc(text, glyphs);
		}

		/// <summary>
		/// Reserves the font descriptor id once, plus the font-file and CID-set ids only when the
		/// font is both embedded and subset; this must run before IsBaseMethod, which writes
		/// references to these ids.
		/// </summary>
		public override void EndProperty(ServiceHandle stream, CodeValueDto xref)
		{
			base.EndProperty(stream, xref);
			if (FontDescriptorId <= 0)
			{
				FontDescriptorId = xref.DefineConstant();
				if (SubsetFont && EmbedFont)
				{
					FontFileId = xref.DefineConstant();
					CidSetId = xref.DefineConstant();
				}
			}
		}

		/// <summary>
		/// Writes the font dictionary as an indirect object and then hands the reserved ids to
		/// Primary for the objects that follow it.
		/// </summary>
		public override void IsBaseMethod(ServiceHandle stream, CodeValueDto xref)
		{
			SubSource.SumOfQueries(xref, stream, MinFlushDelay);
			Input1Checker.TryGetMember(stream);
			Input1Checker.InsertBefore(stream, TPdfToken.TypeName, TPdfToken.FontName);
			Input1Checker.IsValidLambda(stream, TPdfToken.SubtypeName, TrueTypeSubtype());
			Input1Checker.IsValidLambda(stream, TPdfToken.BaseFontName, TestPoint3D(EmbedFont, SubsetFont));
			// The WinAnsi Encoding entry is written only when UrlResolver.OnClosed() returns
			// false.
			if (!UrlResolver.OnClosed())
			{
				Input1Checker.IsValidLambda(stream, TPdfToken.EncodingName, WinAnsiEncoding());
			}
			long firstChar = VariableB;
			if (firstChar < 0)
			{
				firstChar = 0;
			}
			Input1Checker.IsValidLambda(stream, TPdfToken.FirstCharName, Migrator.CreateProvider(firstChar));
			Input1Checker.IsValidLambda(stream, TPdfToken.LastCharName, Migrator.CreateProvider(History));
			Input1Checker.IsValidLambda(stream, TPdfToken.FontDescriptorName, SubSource.LogsForBottle(FontDescriptorId));
			WriteWidths(stream);
			Input1Checker.HasRules(stream);
			SubSource.TestReplace(stream);
			stream.ConvertToList(xref);
			Primary(stream, FontDescriptorId, FontFileId, CidSetId, xref, EmbedFont, SubsetFont);
		}

		/// <summary>
		/// Returns the glyph bitmap after padding it with zero bytes so that it reaches at least
		/// byte TryGetKeyInput()/8; for example 20 gives index 2, so the array has at least 3
		/// bytes.
		/// </summary>
		public override byte[] TryDeleteTopic()
		{
			int lastByte = JobFired.TryGetKeyInput() / 8;
			for (int i = UsedGlyphs.Count; i <= lastByte; i++)
			{
				UsedGlyphs.Add(0);
			}
			return UsedGlyphs.ToArray();
		}

		/// <summary>
		/// Returns whether this font has the character; if not, fallback fonts are asked in turn,
		/// each call raising level by one, and true is returned as soon as one of them has it.
		/// </summary>
		public override bool IsOSSuspended(int charCode, int level)
		{
			bool found = UrlResolver.TestNestedNor(charCode);
			if (!found)
			{
				InstallOption fallback = BundleUrl(level);
				if (fallback != null && fallback.IsOSSuspended(charCode, level + 1))
				{
					return true;
				}
			}
			// The code is recorded when this font has the character, or at level 0 when neither
			// this font nor any fallback has it, so the top-level font always accounts for a
			// character it writes.
			if (found || level == 0)
			{
				byte code = SparkleConfig.TestCleanup(charCode);
				// A negative VariableB means nothing has been recorded yet, so the first code
				// becomes the lower bound.
				if (VariableB < 0 || code < VariableB)
				{
					VariableB = code;
				}
				if (code > History)
				{
					History = code;
				}
				if (EmbedFont && SubsetFont)
				{
					int glyph = JobFired.ReadDateTime(charCode);
					MarkGlyphUsed(glyph);
				}
			}
			return found;
		}

		/// <summary>
		/// Sets the bit for a glyph, growing the bitmap with zero bytes as needed; glyph 10 falls
		/// in byte 1 at bit 2, so the mask is 1 &lt;&lt; 5 = 32.
		/// </summary>
		private void MarkGlyphUsed(int glyph)
		{
			int index = glyph / 8;
			for (int i = UsedGlyphs.Count; i <= index; i++)
			{
				UsedGlyphs.Add(0);
			}
			int bit = glyph % 8;
			UsedGlyphs[index] |= (byte)(1 << (7 - bit));
		}

		/// <summary>
		/// Records every character of the text at level 0, which updates the code range and glyph
		/// bitmap before the font is written.
		/// </summary>
		public override void BitAnd(string text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				int charCode = text[i];
				IsOSSuspended(charCode, 0);
			}
		}
	}

	/// <summary>
	/// Writes the AcroForm dictionary that holds the signature field, if a signature was given.
	/// </summary>
	internal class DockItemStatus : Input1Checker
	{
		private int AcroFormId;
		private int SigFlags;
		private StubBehavior Fields;
		private TPdfSignature Signature;

		public DockItemStatus(TPdfSignature signature)
		{
			AcroFormId = -1;
			SigFlags = 0;
			Fields = new StubBehavior();
			Signature = signature;
			if (Signature != null)
			{
				Fields.BuildKey(new ExplainPlan(Signature));
				// With a signature, its field is added and SigFlags is set to 3, which sets both
				// low bits of the PDF SigFlags entry.
				SigFlags = 3;
			}
		}

		/// <summary>
		/// Returns -1 when there are no fields; otherwise it reserves the AcroForm object id on the
		/// first call and returns that same id afterwards.
		/// </summary>
		internal int GetStatus(CodeValueDto xref)
		{
			if (Fields.CatchBlocks <= 0)
			{
				return -1;
			}
			if (AcroFormId < 0)
			{
				AcroFormId = xref.DefineConstant();
			}
			return AcroFormId;
		}

		internal void Geographic(ServiceHandle stream, CodeValueDto xref, SubClassMap map)
		{
			if (Fields.CatchBlocks <= 0)
			{
				return;
			}
			// Makes sure the id exists before the object header that uses it is written.
			GetStatus(xref);
			SubSource.SumOfQueries(xref, stream, AcroFormId);
			Input1Checker.TryGetMember(stream);
			Input1Checker.IsValidLambda(stream, TPdfToken.FieldsName, Fields.GetRedirect(stream, xref, false));
			Input1Checker.FromDocument(stream, TPdfToken.SigFlagsName, SigFlags);
			Input1Checker.HasRules(stream);
			SubSource.TestReplace(stream);
			Fields.JValueAddition(stream, xref, map);
		}

		/// <summary>
		/// Picks a zero-based page for the signature: a visible signature's one-based Page is
		/// converted, and anything else or any out-of-range value goes to the last page. With 5
		/// pages, Page 3 gives 2, while Page 0 or 9 gives 4.
		/// </summary>
		internal static int AssignTest(TPdfSignature signature, int pageCount)
		{
			int page = 0;
			TPdfVisibleSignature visibleSignature = signature as TPdfVisibleSignature;
			if (visibleSignature != null)
			{
				page = visibleSignature.Page - 1;
			}
			if (page < 0 || page >= pageCount)
			{
				page = pageCount - 1;
			}
			return page;
		}

		/// <summary>
		/// Returns the signature field reference only on the signature's page and an empty string
		/// on every other page.
		/// </summary>
		internal string OfEventType(ServiceHandle stream, CodeValueDto xref, int page, int pageCount)
		{
			if (AssignTest(Signature, pageCount) != page)
			{
				return string.Empty;
			}
			return Fields.GetRedirect(stream, xref, true);
		}

		/// <summary>
		/// Only the signature's page can report true; there the result comes from the fields.
		/// </summary>
		internal bool RootDirectory(int page, int pageCount)
		{
			int signaturePage = AssignTest(Signature, pageCount);
			if (signaturePage != page)
			{
				return false;
			}
			return Fields.VolatileRead();
		}

		internal int DummyEvent(ServiceHandle stream, CodeValueDto xref)
		{
			return Fields.ComputeNames(stream, xref);
		}

		internal void WriteCss(ServiceHandle stream)
		{
			Fields.GetClassMap(stream);
		}
	}

	/// <summary>
	/// Base for objects written as a single dictionary object whose id is reserved lazily.
	/// </summary>
	internal abstract class PaymentItem : Input1Checker
	{
		internal abstract void Rewrite(ServiceHandle stream, CodeValueDto xref, SubClassMap map);

		private int ObjectId = -1;

		internal PaymentItem()
		{
		}

		/// <summary>
		/// Reserves the id on the first call that is not skipped and returns it on later calls; a
		/// skipped call returns -1 and reserves nothing.
		/// </summary>
		internal virtual int SetBoundary(ServiceHandle stream, CodeValueDto xref, bool skip)
		{
			if (skip)
			{
				return -1;
			}
			if (ObjectId < 0)
			{
				ObjectId = xref.DefineConstant();
			}
			return ObjectId;
		}

		/// <summary>
		/// Opens the object with ObjectId, so SetBoundary must already have been called; otherwise
		/// the id is still -1.
		/// </summary>
		protected void GetLines3(ServiceHandle stream, CodeValueDto xref)
		{
			SubSource.SumOfQueries(xref, stream, ObjectId);
			Input1Checker.TryGetMember(stream);
		}

		/// <summary>
		/// Closes the dictionary and the object opened by GetLines3.
		/// </summary>
		protected static void DependencyFor(ServiceHandle stream, CodeValueDto xref)
		{
			Input1Checker.HasRules(stream);
			SubSource.TestReplace(stream);
		}

		internal virtual void CachedVarName(ServiceHandle stream)
		{
		}
	}

	/// <summary>
	/// Holds three font-related event handlers, all null until they are assigned.
	/// </summary>
	internal class NoWritersMatch
	{
		internal GetFontDataEventHandler Request;
		internal GetFontFolderEventHandler DefSym;
		internal FontEmbedEventHandler RelocCrc;

		internal NoWritersMatch()
		{
			Request = null;
			DefSym = null;
			RelocCrc = null;
		}
	}

	/// <summary>
	/// Gradient fill written as a shading pattern; instances can be ordered so that equal gradients
	/// compare as 0.
	/// </summary>
	internal class MediaType : BreakStatement, IComparable
	{
		private NewLineType GradientType;
		private WordList Function;
		private TUIRectangle BoundsRect;
		private TUIRectangle CoordsRect;
		private TPointF CenterPoint;
		private string PatternMatrix;

		public MediaType(int id, NewLineType gradientType, TUIColorBlend blend, TUIRectangle bounds, TPointF center, TUIRectangle coords, string matrix, List<WordList> functions, RopeNode functionList)
			: base(id, TPdfToken.GradientPrefix)
		{
			GradientType = gradientType;
			Function = GetFunction(blend, functions, functionList);
			CenterPoint = center;
			BoundsRect = bounds;
			CoordsRect = coords;
			PatternMatrix = matrix;
		}

		/// <summary>
		/// Builds the colour function for the blend and reuses an equal one already in the sorted
		/// functions list, so identical functions are shared.
		/// </summary>
		private WordList GetFunction(TUIColorBlend blend, List<WordList> functions, RopeNode functionList)
		{
			WordList function = CreateFunction(blend, functions);
			// A null comparer makes BinarySearch use the default comparison of the elements, and
			// inserting at ~index keeps the list sorted for later searches.
			int index = functions.BinarySearch(0, functions.Count, function, null);
			if (index < 0)
			{
				functions.Insert(~index, function);
			}
			else
			{
				function = functions[index];
			}
			if (functionList != null)
			{
				functionList.GetPoint(function);
			}
			return function;
		}

		private WordList CreateFunction(TUIColorBlend blend, List<WordList> functions)
		{
			// A single stop gives a function whose two end colours are the same, so the whole
			// shading has one colour.
			if (blend.Count == 1)
			{
				return new WackyPerson(new double[] { 0, 1 }, null, GetColorComponents(blend, 0), GetColorComponents(blend, 0), 1);
			}
			// With two stops, C0 is stop 1 and C1 is stop 0, so the function runs from the last
			// stop back to the first, like the other cases below.
			if (blend.Count == 2)
			{
				return new WackyPerson(new double[] { 0, 1 }, null, GetColorComponents(blend, 1), GetColorComponents(blend, 0), 1);
			}
			// Evenly spaced stops become one function built from sampled colours: 8-bit samples,
			// one per stop, and three 0-to-1 decode ranges.
			if (IsEquallySpaced(blend))
			{
				return new AlphaFunction(new double[] { 0, 1 }, new double[] { 0, 1, 0, 1, 0, 1 }, GetSampledColors(blend), 8, new int[] { blend.Count });
			}
			// Unevenly spaced stops become a stitching function made of one two-colour function
			// per gap, split at bounds taken from the stop positions.
			return new MarkerBookmark(new double[] { 0, 1 }, null, CreateSubFunctions(blend, functions), GetBounds(blend), GetEncode(blend));
		}

		/// <summary>
		/// Makes one two-colour function per gap, each deduplicated in the shared list, and stores
		/// them in reverse order: with 3 stops, result[1] runs from stop 1 to stop 0 and result[0]
		/// from stop 2 to stop 1.
		/// </summary>
		private static WordList[] CreateSubFunctions(TUIColorBlend blend, List<WordList> functions)
		{
			int count = blend.Count - 1;
			WordList[] result = new WordList[count];
			for (int i = 1; i <= count; i++)
			{
				WordList function = new WackyPerson(new double[] { 0, 1 }, null, GetColorComponents(blend, i), GetColorComponents(blend, i - 1), 1);
				int index = functions.BinarySearch(0, functions.Count, function, null);
				if (index < 0)
				{
					functions.Insert(~index, function);
				}
				else
				{
					function = functions[index];
				}
				result[count - i] = function;
			}
			return result;
		}

		/// <summary>
		/// Inner split points, mirrored as 1 - position so they rise as the functions run backward;
		/// for positions 0, 0.2, 0.5 and 1 the result is [0.5, 0.8].
		/// </summary>
		private static double[] GetBounds(TUIColorBlend blend)
		{
			double[] result = new double[blend.Count - 2];
			for (int i = blend.Count - 2; i > 0; i--)
			{
				result[result.Length - i] = 1 - blend[i].Position;
			}
			return result;
		}

		/// <summary>
		/// Encodes every sub-function over 0 to 1, so the array is 0 1 repeated once per gap.
		/// </summary>
		private double[] GetEncode(TUIColorBlend blend)
		{
			int count = blend.Count - 1;
			double[] result = new double[2 * count];
			for (int i = 1; i < result.Length; i += 2)
			{
				result[i] = 1;
			}
			return result;
		}

		/// <summary>
		/// Steps between neighbouring stops must match the first step within NearlyEqual's
		/// tolerance; blends of two stops or fewer always count as even.
		/// </summary>
		private static bool IsEquallySpaced(TUIColorBlend blend)
		{
			int count = blend.Count;
			if (count <= 2)
			{
				return true;
			}
			double step = blend[1].Position - blend[0].Position;
			for (int i = 2; i < count; i++)
			{
				double currentStep = blend[i].Position - blend[i - 1].Position;
				if (!NearlyEqual(step, currentStep))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Packs R, G and B bytes for each stop, starting from the last stop, so the samples follow
		/// the same reversed direction as the other functions.
		/// </summary>
		private static byte[] GetSampledColors(TUIColorBlend blend)
		{
			int count = blend.Count;
			byte[] result = new byte[count * 3];
			int pos = 0;
			for (int i = 0; i < count; i++)
			{
				TUIColor color = blend[count - i - 1].Color;
				result[pos] = color.R;
				pos++;
				result[pos] = color.G;
				pos++;
				result[pos] = color.B;
				pos++;
			}
			return result;
		}

		/// <summary>
		/// Scales 0 to 255 colour bytes to the 0 to 1 range that PDF functions use; 255 becomes 1.0
		/// and 128 about 0.502.
		/// </summary>
		private static double[] GetColorComponents(TUIColorBlend blend, int index)
		{
			TUIColor color = blend[index].Color;
			return new double[] { color.R / 255.0, color.G / 255.0, color.B / 255.0 };
		}

		/// <summary>
		/// Stop positions whose difference is under 0.0005 count as equal.
		/// </summary>
		private static bool NearlyEqual(double a, double b)
		{
			return Math.Abs(a - b) < 0.0005;
		}

		/// <summary>
		/// Axial coordinates come straight from CoordsRect as the start and end points.
		/// </summary>
		private string GetLinearCoords()
		{
			StringBuilder result = new StringBuilder();
			result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			result.Append(Migrator.PushTail(CoordsRect.Left));
			result.Append(" ");
			result.Append(Migrator.PushTail(CoordsRect.Top));
			result.Append(" ");
			result.Append(Migrator.PushTail(CoordsRect.Right));
			result.Append(" ");
			result.Append(Migrator.PushTail(CoordsRect.Bottom));
			result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return result.ToString();
		}

		/// <summary>
		/// Both radial circles share the centre; the inner one has radius 0 and the outer one
		/// reaches the bounds corner farthest from the centre.
		/// </summary>
		private string GetRadialCoords()
		{
			StringBuilder result = new StringBuilder();
			double centerX = CenterPoint.X;
			double centerY = CenterPoint.Y;
			TPointF farCorner = BoundsRect.Location;
			// On each axis the farther edge wins and a tie keeps the left or top edge. For centre
			// (10,10) and bounds X 0 to 40, Y 0 to 20, the corner is (40,0) and the radius is
			// sqrt(900+100), about 31.62.
			if (Math.Abs(CenterPoint.X - BoundsRect.X) < Math.Abs(CenterPoint.X - BoundsRect.Right))
			{
				farCorner.X = BoundsRect.Right;
			}
			if (Math.Abs(CenterPoint.Y - BoundsRect.Y) < Math.Abs(CenterPoint.Y - BoundsRect.Bottom))
			{
				farCorner.Y = BoundsRect.Bottom;
			}
			double radius = Math.Sqrt(Math.Pow(farCorner.X - CenterPoint.X, 2) + Math.Pow(farCorner.Y - CenterPoint.Y, 2));
			result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			result.Append(Migrator.PushTail(centerX));
			result.Append(" ");
			result.Append(Migrator.PushTail(centerY));
			result.Append(" ");
			result.Append(Migrator.PushTail(0.0));
			result.Append(" ");
			result.Append(Migrator.PushTail(centerX));
			result.Append(" ");
			result.Append(Migrator.PushTail(centerY));
			result.Append(" ");
			result.Append(Migrator.PushTail(radius));
			result.Append(" ");
			result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return result.ToString();
		}

		/// <summary>
		/// Writes the inline shading dictionary: type 2 for the default gradient type and type 3
		/// otherwise, extended past both ends.
		/// </summary>
		private void WriteShading(ServiceHandle stream, CodeValueDto xref)
		{
			BrowserContext.GetFolderValue(stream, TPdfTokens.GetString(TPdfToken.ShadingName));
			Input1Checker.TryGetMember(stream);
			if (GradientType == default(NewLineType))
			{
				Input1Checker.IsValidLambda(stream, TPdfToken.ShadingTypeName, "2");
			}
			else
			{
				Input1Checker.IsValidLambda(stream, TPdfToken.ShadingTypeName, "3");
			}
			Input1Checker.InsertBefore(stream, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
			Input1Checker.IsValidLambda(stream, TPdfToken.ExtendName, TPdfTokens.GetString(TPdfToken.OpenArray) + "true true" + TPdfTokens.GetString(TPdfToken.CloseArray));
			if (GradientType == default(NewLineType))
			{
				Input1Checker.IsValidLambda(stream, TPdfToken.CoordsName, GetLinearCoords());
			}
			else
			{
				Input1Checker.IsValidLambda(stream, TPdfToken.CoordsName, GetRadialCoords());
			}
			// The function is written through xref before its id is read for the Function
			// reference.
			Function.WriteInt64(xref);
			Input1Checker.IsValidLambda(stream, TPdfToken.FunctionName, SubSource.LogsForBottle(Function.MyInputHandler));
			Input1Checker.HasRules(stream);
		}

		/// <summary>
		/// Writes the pattern object under HeartbeatInfo, which GetPatternResource must have
		/// reserved beforehand.
		/// </summary>
		public void FindTypeMember(ServiceHandle stream, CodeValueDto xref)
		{
			SubSource.SumOfQueries(xref, stream, HeartbeatInfo);
			Input1Checker.TryGetMember(stream);
			Input1Checker.InsertBefore(stream, TPdfToken.TypeName, TPdfToken.PatternName);
			Input1Checker.IsValidLambda(stream, TPdfToken.PatternTypeName, "2");
			Input1Checker.IsValidLambda(stream, TPdfToken.MatrixName, PatternMatrix);
			WriteShading(stream, xref);
			Input1Checker.HasRules(stream);
			SubSource.TestReplace(stream);
		}

		/// <summary>
		/// Writes only the operators that select this pattern as the fill colour, without drawing
		/// anything.
		/// </summary>
		public void IntersectEdges(ServiceHandle stream)
		{
			BrowserContext.GetFolderValue(stream, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.GradientPrefix) + Property1.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		/// <summary>
		/// Builds content that selects the pattern and fills BoundsRect, together with a callback
		/// that supplies the resource entry when it is needed.
		/// </summary>
		internal BindResult ParseInt()
		{
			StringBuilder result = new StringBuilder();
			result.Append(TPdfTokens.GetString(TPdfToken.PatternName));
			result.Append(" ");
			result.Append(TPdfTokens.GetString(TPdfToken.Commandcs));
			result.Append(" ");
			result.Append(TPdfTokens.GetString(TPdfToken.GradientPrefix));
			result.Append(Convert.ToString(Property1, CultureInfo.InvariantCulture));
			result.Append(" ");
			result.Append(TPdfTokens.GetString(TPdfToken.Commandscn));
			result.Append(" ");
			result.Append(Migrator.TestEditAlpha(BoundsRect, false));
			result.Append(" ");
			result.Append(TPdfTokens.GetString(TPdfToken.CommandRectangle));
			result.Append(" ");
			result.Append(TPdfTokens.GetString(TPdfToken.CommandFillPath));
			return new BindResult(result.ToString(), new Func<ServiceHandle, CodeValueDto, string>(GetPatternResource));
		}

		/// <summary>
		/// Reserves the pattern object id on first use, so the object exists only for patterns that
		/// are actually referenced, and returns the Pattern resource entry that points to it.
		/// </summary>
		private string GetPatternResource(ServiceHandle stream, CodeValueDto xref)
		{
			if (HeartbeatInfo <= 0)
			{
				HeartbeatInfo = xref.DefineConstant();
			}
			return TPdfTokens.GetString(TPdfToken.PatternName) + TPdfTokens.GetString(TPdfToken.StartDictionary) + TPdfTokens.GetString(TPdfToken.GradientPrefix) + Convert.ToString(Property1, CultureInfo.InvariantCulture) + " " + SubSource.LogsForBottle(HeartbeatInfo) + TPdfTokens.GetString(TPdfToken.EndDictionary);
		}

		/// <summary>
		/// Any object that is not a MediaType sorts as -1; otherwise keys are compared in order:
		/// type, bounds, coords, centre (only for the PortCount type), function and then the matrix
		/// string.
		/// </summary>
		public int CompareTo(object obj)
		{
			MediaType other = obj as MediaType;
			if (other == null)
			{
				return -1;
			}
			int result = GradientType.CompareTo(other.GradientType);
			if (result != 0)
			{
				return result;
			}
			result = CompareRectangles(BoundsRect, other.BoundsRect);
			if (result != 0)
			{
				return result;
			}
			result = CompareRectangles(CoordsRect, other.CoordsRect);
			if (result != 0)
			{
				return result;
			}
			if (GradientType == NewLineType.PortCount)
			{
				result = CenterPoint.X.CompareTo(other.CenterPoint.X);
				if (result != 0)
				{
					return result;
				}
				result = CenterPoint.Y.CompareTo(other.CenterPoint.Y);
				if (result != 0)
				{
					return result;
				}
			}
			result = Function.CompareTo(other.Function);
			if (result != 0)
			{
				return result;
			}
			result = string.Compare(PatternMatrix, other.PatternMatrix, StringComparison.Ordinal);
			if (result != 0)
			{
				return result;
			}
			return 0;
		}

		private static int CompareRectangles(TUIRectangle first, TUIRectangle second)
		{
			int result = first.Left.CompareTo(second.Left);
			if (result != 0)
			{
				return result;
			}
			result = first.Top.CompareTo(second.Top);
			if (result != 0)
			{
				return result;
			}
			result = first.Right.CompareTo(second.Right);
			if (result != 0)
			{
				return result;
			}
			result = first.Bottom.CompareTo(second.Bottom);
			if (result != 0)
			{
				return result;
			}
			return 0;
		}
	}

	/// <summary>
	/// Function holding two colour arrays and an exponent, written as the C0, C1 and N entries.
	/// </summary>
	internal class WackyPerson : WordList
	{
		private double[] C0;
		private double[] C1;
		private double Exponent;

		internal WackyPerson(double[] domain, double[] range, double[] c0, double[] c1, double exponent)
			: base(2, domain, range)
		{
			C0 = c0;
			C1 = c1;
			Exponent = exponent;
		}

		/// <summary>
		/// Extra fields are compared only when the base comparison finds both sides equal.
		/// </summary>
		public override int CompareTo(object obj)
		{
			int result = base.CompareTo(obj);
			if (result != 0)
			{
				return result;
			}
			WackyPerson other = obj as WackyPerson;
			result = TypeOfMember.ClearWith(C0, other.C0);
			if (result != 0)
			{
				return result;
			}
			result = TypeOfMember.ClearWith(C1, other.C1);
			if (result != 0)
			{
				return result;
			}
			result = Exponent.CompareTo(other.Exponent);
			return result;
		}

		/// <summary>
		/// Hash built from the same values CompareTo uses, so equal functions hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return PolygonData.SetUpProvider(new int[] { IpLeft, WordList.IdForCall(Prepare), WordList.IdForCall(LastPrimitive), WordList.IdForCall(C0), WordList.IdForCall(C1), Exponent.GetHashCode() });
		}

		protected override void FlushTest(ServiceHandle stream, CodeValueDto xref, bool flag)
		{
			Input1Checker.IsValidLambda(stream, TPdfToken.C0Name, Migrator.TestEqOperator(C0, true));
			Input1Checker.IsValidLambda(stream, TPdfToken.C1Name, Migrator.TestEqOperator(C1, true));
			Input1Checker.IsValidLambda(stream, TPdfToken.NName, Migrator.WriteGuidHeap(Exponent));
		}
	}

	/// <summary>
	/// Escapes bytes for PDF literal strings and names and writes text split into runs by font.
	/// </summary>
	internal static class PanoramaGroup
	{
		public static byte[] ClearBundles(byte[] data)
		{
			return AddImage(data, false);
		}

		/// <summary>
		/// Escapes a byte array for a PDF literal string, with the string delimiters added only
		/// when addDelimiters is true.
		/// </summary>
		public static byte[] AddImage(byte[] data, bool addDelimiters)
		{
			// The starting capacity allows for about 20% growth from escapes; the stream grows
			// beyond it if needed.
			using (MemoryStream result = new MemoryStream((int)(data.Length * 1.2)))
			{
				byte openString = (byte)TPdfTokens.GetString(TPdfToken.OpenString)[0];
				byte closeString = (byte)TPdfTokens.GetString(TPdfToken.CloseString)[0];
				byte escape = (byte)TPdfTokens.GetString(TPdfToken.EscapeString)[0];
				if (addDelimiters)
				{
					result.WriteByte(openString);
				}
				for (int i = 0; i < data.Length; i++)
				{
					byte b = data[i];
					// Line feed, form feed, carriage return and tab become backslash-letter
					// escapes, and the delimiter and escape bytes get an escape byte written
					// before them.
					switch (b)
					{
						case 10:
							result.WriteByte(escape);
							result.WriteByte((byte)'n');
							break;
						case 12:
							result.WriteByte(escape);
							result.WriteByte((byte)'f');
							break;
						case 13:
							result.WriteByte(escape);
							result.WriteByte((byte)'r');
							break;
						case 9:
							result.WriteByte(escape);
							result.WriteByte((byte)'t');
							break;
						default:
							if (b == openString || b == closeString || b == escape)
							{
								result.WriteByte(escape);
							}
							result.WriteByte(b);
							break;
					}
				}
				if (addDelimiters)
				{
					result.WriteByte(closeString);
				}
				return result.ToArray();
			}
		}

		/// <summary>
		/// Writes one string operand in the given font followed by the suffix; empty runs write
		/// nothing.
		/// </summary>
		private static void WriteStringRun(ServiceHandle stream, string text, InstallOption font, string suffix)
		{
			if (text == null || text.Length == 0)
			{
				return;
			}
			BrowserContext.ReplaceWith(stream, TPdfTokens.GetString(TPdfToken.OpenString));
			BrowserContext.SetChecksum(stream, text, font);
			BrowserContext.ReplaceWith(stream, TPdfTokens.GetString(TPdfToken.CloseString));
			BrowserContext.GetFolderValue(stream, suffix);
		}

		/// <summary>
		/// Walks the text and starts a new run whenever the font for a character changes, switching
		/// fonts through fontPrefix, CreateViews and fontSuffix.
		/// </summary>
		public static void PreLoad(ServiceHandle stream, string text, double fontSize, InstallOption font, ref string lastFontState, string textSuffix, string fontSuffix, string fontPrefix, BlobHeapBuffer reportedFallbacks)
		{
			InstallOption currentFont = font;
			int start = 0;
			int length = text.Length;
			// The loop runs one past the end; there charFont stays null, which differs from
			// currentFont and forces the last run to be written.
			for (int i = 0; i <= length; i++)
			{
				InstallOption charFont = null;
				if (i < length)
				{
					// When NotNullCheck is true, the character stays in the current font instead
					// of being looked up again.
					if (SparkleConfig.NotNullCheck(text, i))
					{
						charFont = currentFont;
					}
					else
					{
						charFont = font.ParsePageRange(SparkleConfig.CanAdd(text, i), 0);
					}
					if (charFont == null)
					{
						charFont = font;
					}
				}
				// A change at i = 0 writes an empty run, which WriteStringRun skips.
				if (charFont != currentFont)
				{
					WriteStringRun(stream, text.Substring(start, i - start), currentFont, textSuffix);
					start = i;
					if (charFont != null)
					{
						BrowserContext.ReplaceWith(stream, fontPrefix);
						charFont.CreateViews(stream, fontSize, ref lastFontState);
						// Each pair of main font and fallback is reported at most once, and only
						// when FlexCelTrace.UseV1MD5 is set; reportedFallbacks remembers the pairs
						// already reported.
						if (FlexCelTrace.UseV1MD5 && charFont != font && !reportedFallbacks.ContainsKey(font.VirtualPaths + ";" + charFont.VirtualPaths))
						{
							reportedFallbacks.Add(font.VirtualPaths + ";" + charFont.VirtualPaths, string.Empty);
							FlexCelTrace.IsExtension(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, new object[] { font.VirtualPaths, charFont.VirtualPaths }), font.VirtualPaths, charFont.VirtualPaths));
						}
						BrowserContext.ReplaceWith(stream, fontSuffix);
						currentFont = charFont;
					}
				}
			}
		}

		/// <summary>
		/// Escapes a string for use as a PDF name: plain printable characters are kept, other
		/// characters up to 255 become # and two hex digits, and higher characters are dropped.
		/// </summary>
		internal static string MaskChanged(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}
			StringBuilder result = new StringBuilder(name.Length);
			for (int i = 0; i < name.Length; i++)
			{
				// Printable ASCII passes unless it is a delimiter, %, or #; a space (32) falls
				// outside the range and becomes #20.
				if (name[i] >= '!' && name[i] <= '~' && name[i] != '/' && name[i] != '(' && name[i] != ')' && name[i] != '<' && name[i] != '>' && name[i] != '[' && name[i] != ']' && name[i] != '{' && name[i] != '}' && name[i] != '/' && name[i] != '%' && name[i] != '#')
				{
					result.Append(name[i]);
				}
				else if (name[i] <= 255)
				{
					int code = name[i];
					result.Append("#" + code.ToString("X2"));
				}
			}
			return result.ToString();
		}
	}
}
