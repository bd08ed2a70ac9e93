/*
 * Reaches internal reader, writer and zip types through reflection helpers. T loads a type by full
 * name, Call invokes a method of any visibility and unwraps the invocation exception, and F reads
 * a private field. StockTheme pulls one theme document out of the embedded zip resource, and
 * ReadThemeDocument parses those bytes into a fresh theme. The tests compare parsed schemes with
 * known values, write a theme into a package stream and read it back, and compare fill XML with
 * exact strings.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// The theme part: the stock themes of EmptyThemes.zip read into a theme with its colour and font schemes, and a
	/// theme written as the package of an xls THEME record and read back from it, and the DrawingML fills and colours
	/// the same writer gives shapes and charts. The reader and writer are internal, so they are called by name.
	/// </summary>
	public class ThemeTests
	{
		/// <summary>
		/// Combines public and non-public, instance and static, so one flag set finds any member
		/// the tests name by string.
		/// </summary>
		private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		private static readonly Assembly Flx = typeof(TTheme).Assembly;

		private static Type T(string name)
		{
			// Passing true makes a missing type throw at once instead of returning null.
			return Flx.GetType(name, true);
		}

		private static object Call(Type t, string method, object target, params object[] args)
		{
			try
			{
				return t.GetMethod(method, Any).Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				// Rethrowing the inner exception lets ThrowsAny checks see the exception the
				// called method raised rather than the reflection wrapper.
				throw ex.InnerException;
			}
		}

		private static object F(object o, string name)
		{
			// The field is looked up on the object's runtime type, so it works on whatever
			// concrete type the property returned.
			return o.GetType().GetField(name, Any).GetValue(o);
		}

		private static byte[] StockTheme(string name)
		{
			// The constructor is reached with non-public binding and takes a single true argument.
			object zip = Activator.CreateInstance(T("FlexCel.Core.TZippyReader"), Any, null, new object[] { true }, null);
			// Open is given the resource stream before GetFile fetches an entry by name.
			Call(zip.GetType(), "Open", zip, Flx.GetManifestResourceStream("FlexCel.XlsAdapter.EmptyThemes.zip"), true);
			using (Stream s = (Stream)Call(zip.GetType(), "GetFile", zip, name))
			using (MemoryStream ms = new MemoryStream())
			{
				// The entry is copied into memory, so the returned bytes stay usable after the zip
				// and entry streams are disposed.
				s.CopyTo(ms);
				((IDisposable)zip).Dispose();
				return ms.ToArray();
			}
		}

		private static TTheme ReadThemeDocument(byte[] xml)
		{
			TTheme theme = new TTheme();
			// OperatorIs is a static method that returns the reader over the bytes; the reader is
			// disposed once ReadTheme has filled theme.
			using (IDisposable reader = (IDisposable)Call(T("FlexCel.XlsAdapter.TOpenXmlReader"), "OperatorIs", null, new MemoryStream(xml), false))
			{
				Call(T("FlexCel.XlsAdapter.TDrawingMLReader"), "ReadTheme", null, reader, theme);
			}
			return theme;
		}

		[Theory]
		[InlineData("theme2010.xml", 0x1F497D, 0x4F81BD, 0x800080, "Cambria", "Calibri")]
		[InlineData("theme2019.xml", 0x44546A, 0x4472C4, 0x954F72, "Calibri Light", "Calibri")]
		public void StockThemesGiveTheirColorsAndFonts(string file, int dark2, int accent1, int followed, string major, string minor)
		{
			// In both files the first foreground and background must be the system window-text and
			// window colours. The other colours and the major and minor Latin typefaces come from
			// the inline data.
			TTheme theme = ReadThemeDocument(StockTheme(file));
			TThemeColorScheme colors = theme.Elements.ColorScheme;
			Assert.Equal("Office Theme", theme.Name);
			Assert.Equal(TDrawingColor.FromSystem(TSystemColor.WindowText), colors[TThemeColor.Foreground1]);
			Assert.Equal(TDrawingColor.FromSystem(TSystemColor.Window), colors[TThemeColor.Background1]);
			Assert.Equal(dark2, colors[TThemeColor.Foreground2].RGB);
			Assert.Equal(accent1, colors[TThemeColor.Accent1].RGB);
			Assert.Equal(followed, colors[TThemeColor.FollowedHyperLink].RGB);
			Assert.Equal(major, theme.Elements.FontScheme.MajorFont.Latin.Typeface);
			Assert.Equal(minor, theme.Elements.FontScheme.MinorFont.Latin.Typeface);
			Assert.Equal("", theme.Elements.FontScheme.MinorFont.EastAsian.Typeface);
			// The format scheme is read from a private field as XML text, and only its opening
			// element is checked.
			Assert.StartsWith("<a:fmtScheme", (string)F(theme.Elements, "FormatSchemeXml"));
		}

		[Fact]
		public void AThemeWrittenAsAThemePackageReadsBack()
		{
			TTheme theme = ReadThemeDocument(StockTheme("theme2019.xml"));
			theme.Name = "Mine";
			// The name, one accent colour and the major Latin font are changed so the round trip
			// can tell written values from defaults.
			theme.Elements.ColorScheme[TThemeColor.Accent3] = TDrawingColor.FromRgb(0x123456);
			theme.Elements.FontScheme.MajorFont.Latin = new TThemeTextFont("Arial", "020B0604020202020204", TPitchFamily.VARIABLE_PITCH__SWISS_FONT_FAMILY, TFontCharSet.ANSI);
			string formatScheme = (string)F(theme.Elements, "FormatSchemeXml");

			// The namespace object returned here is passed to the writer constructor and to both
			// write calls.
			object names = Call(T("FlexCel.XlsAdapter.TXlsxNamespaces"), "ThenOutputIs", null, false);
			MemoryStream package = new MemoryStream();
			using (IDisposable writer = (IDisposable)Activator.CreateInstance(T("FlexCel.XlsAdapter.TOpenXmlWriter"), package, true, false, names))
			{
				Type np = T("FlexCel.XlsAdapter.TDrawingMLWriter");
				// WriteThemeManager and then WriteTheme are called on the same writer, so both
				// land in the one package stream.
				Call(np, "WriteThemeManager", null, writer, names);
				Call(np, "WriteTheme", null, writer, names, theme, null, true);
			}

			TTheme read = new TTheme();
			package.Position = 0;
			bool transitional = false;
			// The reader's constructor is non-public and takes these eight values, the last being
			// the transitional flag.
			object[] args = { package, false, null, string.Empty, TExcelFileErrorActions.All, false, true, transitional };
			using (IDisposable reader = (IDisposable)Activator.CreateInstance(T("FlexCel.XlsAdapter.TOpenXmlReader"), Any, null, args, null))
			{
				// WriteKeyword is called on the reader before ReadTheme, in the order this round
				// trip uses.
				Call(reader.GetType(), "WriteKeyword", reader);
				Call(T("FlexCel.XlsAdapter.TDrawingMLReader"), "ReadTheme", null, reader, read);
			}

			// Besides the changed values, an untouched colour, the script fonts, the format-scheme
			// XML and the extra XML must all come back equal to what was written.
			Assert.Equal("Mine", read.Name);
			Assert.Equal(0x123456, read.Elements.ColorScheme[TThemeColor.Accent3].RGB);
			Assert.Equal(TDrawingColor.FromSystem(TSystemColor.Window), read.Elements.ColorScheme[TThemeColor.Light1]);
			Assert.Equal(theme.Elements.FontScheme.MajorFont.Latin, read.Elements.FontScheme.MajorFont.Latin);
			Assert.Equal(F(theme.Elements.FontScheme.MinorFont, "ScriptFonts"), F(read.Elements.FontScheme.MinorFont, "ScriptFonts"));
			Assert.Equal(formatScheme, F(read.Elements, "FormatSchemeXml"));
			Assert.Equal(F(theme, "ExtraXml"), F(read, "ExtraXml"));
		}

		[Fact]
		public void ThemeColorsOutsideTheSchemeAreRefused()
		{
			TThemeColorScheme colors = new TTheme().Elements.ColorScheme;
			// A new theme starts with a default colour scheme whose first accent is already set.
			Assert.Equal(0x4F81BD, colors[TThemeColor.Accent1].RGB);
			// TThemeColor.None has no slot in the scheme, so the indexer throws a FlexCelException
			// instead of returning a colour.
			Assert.ThrowsAny<FlexCelException>(() => colors[TThemeColor.None]);
		}

		[Fact]
		public void FillsAreWrittenAsDrawingMLWithTheirColorTransforms()
		{
			// The 0.75 luminance modulation is written as 75000 and the stop positions 0 and 1 as
			// 0 and 100000, so fractions are scaled by 100000. The 90 degree angle becomes
			// 5400000, which is 60000 per degree.
			TFillStyle solid = new TSolidFill(TDrawingColor.FromTheme(TThemeColor.Accent2, new[] { new TColorTransform(TColorTransformType.LumMod, 0.75) }));
			TFillStyle gradient = new TGradientFill(null, true, TFlipMode.None,
				new[] { new TDrawingGradientStop(0, TDrawingColor.FromRgb(0xFF0000)), new TDrawingGradientStop(1, TDrawingColor.FromSystem(TSystemColor.Window)) },
				new TDrawingLinearGradient(90, false));
			Assert.Equal("<a:spPr xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><a:solidFill><a:schemeClr val=\"accent2\"><a:lumMod val=\"75000\" /></a:schemeClr></a:solidFill></a:spPr>",
				WriteFill(solid, true));
			Assert.Equal("<a:spPr xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><a:gradFill rotWithShape=\"1\"><a:gsLst><a:gs pos=\"0\"><a:srgbClr val=\"FF0000\" /></a:gs>"
				+ "<a:gs pos=\"100000\"><a:sysClr val=\"window\" lastClr=\"FFFFFF\" /></a:gs></a:gsLst><a:lin ang=\"5400000\" scaled=\"0\" /></a:gradFill></a:spPr>",
				WriteFill(gradient, true));
			// With hasFill false the same solid fill is written as noFill, so the flag wins over
			// the fill passed in.
			Assert.Equal("<a:spPr xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><a:noFill /></a:spPr>", WriteFill(solid, false));
		}

		private static string WriteFill(TFillStyle fill, bool hasFill)
		{
			object names = Call(T("FlexCel.XlsAdapter.TXlsxNamespaces"), "ThenOutputIs", null, false);
			MemoryStream ms = new MemoryStream();
			// The writer is created without a stream, and CompileModule is handed ms with a UTF-8
			// encoding that writes no byte-order mark, so the bytes decode to text that starts at
			// the tag.
			using (IDisposable writer = (IDisposable)Activator.CreateInstance(T("FlexCel.XlsAdapter.TOpenXmlWriter"), null, true, false, names))
			{
				Call(writer.GetType(), "CompileModule", writer, ms, new UTF8Encoding(false));
				// Distribution is set to "a", and AsDirectInsert receives spPr, that prefix and
				// the DrawingML namespace, matching the a:spPr element with xmlns:a in the
				// expected text.
				writer.GetType().GetField("Distribution", Any).SetValue(writer, "a");
				Call(writer.GetType(), "AsDirectInsert", writer, "spPr", "a", "http://schemas.openxmlformats.org/drawingml/2006/main");
				Call(T("FlexCel.XlsAdapter.TDrawingMLWriter"), "WriteFill", null, writer, fill, hasFill, null);
				// GetLocals is the last call on the writer, and ms is only read after the using
				// block has disposed it.
				Call(writer.GetType(), "GetLocals", writer);
			}
			return Encoding.UTF8.GetString(ms.ToArray());
		}
	}
}
