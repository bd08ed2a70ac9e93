using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FlexCel.Core
{
    /// <summary>Represents a string with a particular font attached to it, that may contain fields, or be
    /// composed of several paragraphs.<br/></summary>
    /// <remarks>
    /// <para>In the spanish version of MS Office a DrawingRichString is what is known as a "Link literal"<br/></para>
    /// </remarks>
	[ToStruct]
    public sealed class TDrawingRichString: IComparable
    {
        /// <summary>
        /// Paragraphs are copied in on construction and never changed afterwards, so every edit
        /// method builds a new instance. This is what lets Value be cached.
        /// </summary>
        private readonly TDrawingTextParagraph[] FParagraphs;

        /// <summary>
        /// Cache for Value. It is filled on first read and is valid for the life of the instance
        /// because FParagraphs never changes.
        /// </summary>
        private string FValue;

        /// <summary>Creates a new instance of the TDrawingRichString class</summary>
        public TDrawingRichString(): this((TDrawingTextParagraph[])null)
        {
        }

        /// <summary>Creates a new instance of the TDrawingRichString class</summary>
        public TDrawingRichString (string s): this(new[]{new TDrawingTextParagraph(s, TDrawingParagraphProperties.Empty, TDrawingTextProperties.Empty)})
        {

        }

        /// <summary>Creates a new instance of the TDrawingRichString class</summary>
        public TDrawingRichString(string s, TDrawingAlignment hAlign): this(new[] { new TDrawingTextParagraph(s, TDrawingParagraphProperties.FromAlign(hAlign), TDrawingTextProperties.Empty) })
        {
        }
        /// <summary>Creates a new instance of the TDrawingRichString class</summary>
        public TDrawingRichString(TDrawingTextParagraph[] aParagraphs)
        {
            // A null array gives an instance with no paragraphs. Value is then null and Length is
            // 0.
            if (aParagraphs == null)
            {
                FParagraphs = ValidateResult.GetStringIndex<TDrawingTextParagraph>();
            }
            else
            {
                // The array is copied so that later changes to the caller's array cannot alter
                // this string or leave FValue stale.
                FParagraphs = new TDrawingTextParagraph[aParagraphs.Length];
                System.Array.Copy(aParagraphs, FParagraphs, aParagraphs.Length);
            }
        }
	
        /// <summary>The whole string without Formatting and Links.</summary>
        public string Value 
        {
			get
            {
                // A cached null is never stored, so a string with no paragraphs recomputes, and
                // returns null, on every read.
                if (FValue != null)
                {
                    return FValue;
                }
                // No paragraphs gives null, not an empty string. A single empty paragraph gives
                // "".
                if (FParagraphs.Length == 0)
                {
                    return null;
                }

                StringBuilder sb = new StringBuilder();
                bool isFirst = true;
                foreach(TDrawingTextParagraph par in FParagraphs)
                {
                    // Paragraphs are joined with a single '\n'. Every index used by Substring,
                    // Trim and FromRichString counts that separator as one character.
                    if (!isFirst) sb.Append('\n');
                    isFirst = false;
                    sb.Append(par.Text);
                }

                FValue = sb.ToString();
                return FValue;
			}
            
        }

        /// <summary>Retrieves the n paragraph of this text.</summary>
        /// <param name="index">The index of the paragraph you want to obtain. 0 based.</param>
        /// <returns>The <see cref="TDrawingTextParagraph"/> with that index.</returns>
        public TDrawingTextParagraph Paragraph(int index)
        {
            return FParagraphs[index];
        }


        /// <summary>The Number of <see cref="TDrawingTextParagraph"/> of this text</summary>
        public int ParagraphCount
        {
            get
            {
                return FParagraphs.Length;
            }
        }

        /// <summary>The length of this string</summary>
		public int Length
		{
			get
			{
				// Length is 0 both for a null Value and for an empty one.
				if (Value == null) return 0;
				return Value.Length;
			}
		}
		
		/// <summary>True if this string is empty. Chaecking this property is faster than testing if length = 0.</summary>
		public bool IsEmpty
		{
			get
			{
				return Length == 0;
			}
		}

        /// <summary>Retrieves a part of this string.</summary>
        /// <param name="index">Index of the string you want to obtain</param>
        /// <param name="count">Number of caracters to extract</param>
        public TDrawingRichString Substring(int index, int count)
        {
            // Index must point at an existing character, so Substring on an empty string always
            // throws, even with count 0.
            if (index < 0 || index >= Length) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "index", index, 0, Length - 1);
            if (count < 0 || index + count > Length) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "count", count, 0, Length - index);
            var res = new List<TDrawingTextParagraph>();
            // pAcum is the position where the current paragraph's text starts in Value. It begins
            // at -1 and gets +1 per paragraph to step over the '\n' separator. For example, with
            // paragraphs "ab" and "cd", "ab" covers 0..1, the separator is 2, and "cd" starts at
            // 3.
            int pAcum = -1;
            foreach (var p in FParagraphs)
            {
                pAcum++;
                // Empty paragraphs only advance pAcum past their separator. They are never copied
                // into the result.
                if (!string.IsNullOrEmpty(p.Text))
                {
                    int endPar = pAcum + p.Text.Length;
                    // The paragraph ends at or before the cut start, so it is skipped. endPar is
                    // one past its last character, which is also where its trailing separator
                    // sits.
                    if (endPar <= index)
                    {
                        pAcum = endPar;
                        continue;
                    }
                    int startCut = index;
                    int endCut = index + count;
                    bool includeAll = true;
                    // The cut started in an earlier paragraph, so this one starts at its own
                    // beginning. If the cut also runs to its end, the whole paragraph is kept with
                    // its runs intact.
                    if (startCut < pAcum) //Component starts before text begining.
                    {
                        startCut = pAcum;
                    }
                    else includeAll = false;

                    // The cut reaches the end of this paragraph, so it is clamped there. The
                    // separator itself is never copied as text, because paragraph boundaries carry
                    // it.
                    if (endCut >= endPar) //Component finishes after the string ends.
                    {
                        endCut = endPar;
                    }
                    else includeAll = false;

                    if (includeAll)
                    {
                        res.Add(p);
                    }
                    else
                    {
                        // Offsets are converted to be relative to this paragraph. For example,
                        // with index 1, count 3 on "ab\ncd", the first paragraph gives
                        // Substring(1,1) = "b" and the second gives Substring(0,1) = "c", for a
                        // result "b\nc".
                        res.Add(p.Substring(startCut - pAcum, endCut - startCut));
                    }

                    pAcum = endPar;
                    // Stops once the cut end is reached, so later paragraphs, including empty
                    // ones, are not visited.
                    if (pAcum >= index + count) break;
                }
            }

            return new TDrawingRichString(res.ToArray());
        }

        /// <summary>Retrieves a part of this string.</summary>
        /// <param name="index">Index of the string you want to obtain</param>
        public TDrawingRichString Substring(int index)
        {
            // Takes everything from index to the end. The same index checks apply.
            return Substring(index, Length - index);
        }

        /// <summary>Concatenates 2 InlineString's</summary>
        /// <returns>A DrawingRichString that can be assigned to a Cell.</returns>
        public static TDrawingRichString operator +(TDrawingRichString s1, TDrawingRichString s2)
        {
            // An operand that is null or has no paragraphs is returned as it is, not copied, so
            // the result may be the same instance as one argument.
            if (s1 == null || s1.Value == null) return s2;
            if (s2 == null || s2.Value == null) return s1;
            // Paragraphs are appended, not merged. The last paragraph of s1 and the first of s2
            // stay separate, so the result's Value has a '\n' between the two texts.
            TDrawingTextParagraph[] concat = new TDrawingTextParagraph[s1.ParagraphCount + s2.ParagraphCount];
            for (int i = 0; i < s1.ParagraphCount; i++)
            {
                concat[i] = s1.Paragraph(i);
            }
            for (int i = 0; i < s2.ParagraphCount; i++)
            {
                concat[i + s1.ParagraphCount] = s2.Paragraph(i);
            }
            return new TDrawingRichString(concat);
        }

        /// <summary>Concatenates 2 DrawingRichString's</summary>
        /// <returns>A DrawingRichString that can be assigned to a Cell.</returns>
        public TDrawingRichString Add(TDrawingRichString s1)
        {
            return this + s1;
        }


        /// <summary>Removes whitespace from the beginning and end of the DrawingRichString.</summary>
        /// <returns>A new drawing string with whitespace removed.</returns>
        public TDrawingRichString Trim()
        {
            // No paragraphs gives an empty instance rather than null.
            if (Value == null)
            {
                return new TDrawingRichString();
            }

            int s;
            // Only the space character is trimmed. Tabs, '\n' and other whitespace stay.
            for (s = 0; s < Value.Length && Value[s] == ' '; s++);

            int e;
            for (e = Value.Length - 1; e >= 0 && Value[e] == ' '; e--);

            // An all-space string makes s pass e, and then an empty instance is returned.
            return s <= e ? Substring(s, e - s + 1) : new TDrawingRichString();
        }

        /// <summary>Removes whitespace from the end of the DrawingRichString.</summary>
        /// <returns>A new drawing string with whitespace at the end removed.</returns>
        public TDrawingRichString RightTrim()
        {
            if (Value == null)
            {
                return new TDrawingRichString();
            }

            int s = 0;
            int e;
            // Only trailing spaces are removed. If everything is spaces, e ends at -1 and the
            // result is empty.
            for (e = Value.Length - 1; e >= 0 && Value[e] == ' '; e--);

            return s <= e ? Substring(s, e - s + 1) : new TDrawingRichString();
        }


        /// <summary>Converts this string to a string that contains no Links or Fonts.</summary>
        /// <returns>The value of the string</returns>
        public override string ToString()
        {
            // Unlike Value and the string conversion, this never returns null.
            if (Value == null) return string.Empty;
            return Value;
        }

        /// <summary>Returns true if the drawing Richstring contains fields</summary>
        public bool HasFields()
        {
            foreach (var p in FParagraphs)
            {
                for (int i = 0; i < p.TextRunCount; i++)
                {
                    TDrawingTextRun tr = p.TextRun(i);
                    if (tr.IsFieldName) return true;
                }
            }
            return false;
        }

        /// <summary>Simplifies the drawing richstring into a rich string.</summary>
        /// <param name="xls">The excel file to add formats to</param>
        /// <param name="ShapeThemeFont">The font reference given by the shape (tx/bg ref)</param>
        /// <returns>A <see cref="TRichString"/></returns>
        public TRichString ToRichString(ExcelFile xls, TShapeFont ShapeThemeFont)
        {
            return ToRichString(xls, ShapeThemeFont, null);
        }

        /// <summary>Simplifies the drawing richstring into a rich string.</summary>
        /// <param name="xls">The excel file to add formats to</param>
        /// <param name="ShapeThemeFont">The font reference given by the shape (tx/bg ref)</param>
        /// <param name="DefaultFont">This is the last default. If a paragraph,shape or theme don't define a value, this is the reference that will be used.</param>
        /// <returns>A <see cref="TRichString"/></returns>
        public TRichString ToRichString(ExcelFile xls, TShapeFont ShapeThemeFont, TFlxFont DefaultFont)
        {
            return ToRichString(xls, ShapeThemeFont, DefaultFont, null);
        }

        /// <summary>
        /// FieldReplacer, if given, supplies the text shown for field runs in place of their stored
        /// text.
        /// </summary>
        public TRichString ToRichString(ExcelFile xls, TShapeFont ShapeThemeFont, TFlxFont DefaultFont, Func<string, TRichString> FieldReplacer)
        {
            return ToRichString(xls, ShapeThemeFont, DefaultFont, FieldReplacer, false);
        }

        /// <summary>
        /// UppercaseIfAllCaps is not read here. Uppercasing depends only on the run and paragraph
        /// capitalization settings.
        /// </summary>
        public TRichString ToRichString(ExcelFile xls, TShapeFont ShapeThemeFont, TFlxFont DefaultFont, Func<string, TRichString> FieldReplacer, bool UppercaseIfAllCaps)
        {
            var runs = new List<TRTFRun>();

            // The text is built the same way as Value, with '\n' between paragraphs, so run
            // positions line up with that layout.
            StringBuilder sb = new StringBuilder();
            bool isFirst = true;

            foreach (var par in FParagraphs)
            {
                if (!isFirst) sb.Append('\n');
                isFirst = false;

                for (int j = 0; j < par.TextRunCount; j++)
                {
                    TDrawingTextRun tr = par.TextRun(j);
                    // A run with no properties and no shape theme font emits no font change. It
                    // keeps the previous run's font, or the cell default if it is the first.
                    if (ShapeThemeFont != null || !tr.TextProperties.IsEmpty)
                    {
                        // The run starts at the current text length, which is where this text
                        // run's characters will be appended.
                        AddRunIfNeeded(runs, CreateRun(sb.Length, par.Properties.DefaultTextRunProperties, tr.TextProperties, xls, ShapeThemeFont, DefaultFont));
                    }
                    if (FieldReplacer != null && tr.IsFieldName)
                    {
                        TRichString rs = FieldReplacer(tr.FieldName);
                        if (IsAllCaps(tr, par))
                        {
                            // A null replacement adds nothing in the all-caps branch. In the other
                            // branch the string conversion of rs is appended.
                            if (rs != null) sb.Append(rs.ToString().ToUpper());
                        }
                        else sb.Append((string)rs);
                    }
                    else
                    {
                        if (IsAllCaps(tr, par))
                        {
                            if (tr.Text != null) sb.Append(tr.Text.ToUpper());
                        }
                        else sb.Append(tr.Text);
                    }
                }

                // Only paragraphs with no text get a run from the end-paragraph properties. That
                // run sits at the position of the next '\n', so an empty line keeps its own font.
                if (!par.EndParagraphProperties.IsEmpty && string.IsNullOrEmpty(par.Text))
                {
                    AddRunIfNeeded(runs, CreateRun(sb.Length, par.Properties.DefaultTextRunProperties, par.EndParagraphProperties, xls, ShapeThemeFont, DefaultFont)); //This is an empty last textrun, we don't need to add it, but we need to add the handle good to other paragraphs that need it.
                }
            }

            // Runs are in ascending FirstChar order, because they are added while the text grows.
            return new TRichString(sb.ToString(), runs, xls);
        }

        /// <summary>
        /// A capitalization set on the run wins over the paragraph default, even when the run
        /// setting is None or Small. Only All gives uppercase.
        /// </summary>
        private static bool IsAllCaps(TDrawingTextRun tr, TDrawingTextParagraph par)
        {
            if (tr.TextProperties.Attributes.Capitalization != null)
            {
                switch (tr.TextProperties.Attributes.Capitalization)
                {
                    case TDrawingTextCapitalization.None:
                        return false;
                    case TDrawingTextCapitalization.Small:
                        return false;
                    case TDrawingTextCapitalization.All:
                        return true;
                }
            }

            // This is reached only when the run leaves capitalization unset.
            if (par.Properties.DefaultTextRunProperties.Attributes.Capitalization == TDrawingTextCapitalization.All)
                return true;
            
            return false;
        }

        /// <summary>Don't add an unneeded run.</summary>
        private void AddRunIfNeeded(List<TRTFRun> runs, TRTFRun newRun)
        {
            // Consecutive runs with the same font index collapse into one, so a change of
            // properties that maps to the same cell font adds no run.
            if (runs.Count == 0 || runs[runs.Count - 1].FontIndex != newRun.FontIndex)
                runs.Add(newRun);
        }

        /// <summary>Retrieve the first run of this Drawing rich string given a font object.</summary>
        public TRTFRun FirstRun(ExcelFile xls, TShapeFont ShapeThemeFont, TFlxChartFont DefFont)
        {
            // Run properties win over paragraph defaults because GetFont applies them last.
            var FontRef0 = TDrawingTextProperties.Empty;
            var ParaRef0 = TDrawingTextProperties.Empty;
            if (FParagraphs.Length > 0)
            {
                ParaRef0 = FParagraphs[0].Properties.DefaultTextRunProperties;
                if (FParagraphs[0].TextRunCount > 0)
                {
                    FontRef0 = FParagraphs[0].TextRun(0).TextProperties;
                }
            }
            if (FontRef0.IsEmpty && ParaRef0.IsEmpty) //no font on paragraph or first text run
            {
                // (-1, -1) means "no explicit font"; callers get it when neither the first
                // paragraph nor its first run sets any property.
                return new TRTFRun(-1, -1);
            }
            return CreateRun(0, ParaRef0, FontRef0, xls, ShapeThemeFont, DefFont == null ? null : DefFont.Font);
        }

        private TRTFRun CreateRun(int start, TDrawingTextProperties TextRun0Props, TDrawingTextProperties FontRef0, ExcelFile xls, TShapeFont ShapeThemeFont, TFlxFont DefFont)
        {
            TRTFRun res = new TRTFRun();
            res.FirstChar = start;
            TFlxFont fnt = GetFont(TextRun0Props, FontRef0, xls, ShapeThemeFont, DefFont);
            // AddFont registers the font in xls and returns its index. Calling it for every run
            // relies on equal fonts mapping to the same index for AddRunIfNeeded to merge them.
            res.FontIndex = xls.AddFont(fnt);
            return res;
        }

        private static TFlxFont GetFont(TDrawingTextProperties TextRun0Props, TDrawingTextProperties FontRef0, ExcelFile xls, TShapeFont ShapeThemeFont, TFlxFont DefFont)
        {
            // Without a file there is no theme or default font. A fixed font is returned, with
            // Size20 160, which is 8 points.
            if (xls == null) return new TFlxFont("Tahoma", 160, Colors.Black, TFlxFontStyles.None, TFlxUnderline.None, 0, 0, TFontScheme.None);
            TFlxFont res;
            // DefFont is cloned because the steps below change the result in place and must not
            // alter the caller's font.
            if (DefFont != null)
                res = (TFlxFont)DefFont.Clone();
            else
                res = xls.GetDefaultFont;

            // Order of precedence, from lowest to highest: the default font, the shape's theme
            // font and colour, the paragraph defaults, then the run properties. Each layer only
            // overrides what it sets.
            if (ShapeThemeFont != null)
            {
                var fs = xls.GetThemeNoClone().Elements.FontScheme;
                TThemeFont f = null;

                switch (ShapeThemeFont.ThemeScheme)
                {
                    // TFontScheme.None leaves the name and colour from the default font.
                    case TFontScheme.None:
                        f = null;
                        break;
                    case TFontScheme.Minor:
                        f = fs.MinorFont;
                        break;
                    case TFontScheme.Major:
                        f = fs.MajorFont;
                        break;
                }

                if (f != null)
                {
                    res.Name = f.Latin.TypefaceName(xls);
                    res.Color = ShapeThemeFont.ThemeColor.ToColor(xls);
                }
            }

            if (!TextRun0Props.IsEmpty) GetFontProps(TextRun0Props, xls, ref res);
            if (!FontRef0.IsEmpty) GetFontProps(FontRef0, xls, ref res);

            return res;
        }

        private static void GetFontProps(TDrawingTextProperties Options, ExcelFile xls, ref TFlxFont newFont)
        {
            TDrawingTextAttributes attr = Options.Attributes;
            if (attr.Size != null)
            {
                // Drawing sizes are in hundredths of a point and Size20 is in twentieths. For
                // example, 1100 × 0.2 = 220, which is 11 pt. A zero or negative size is ignored.
                if (attr.Size.Value > 0)
                    newFont.Size20 = (int)Math.Round(attr.Size.Value * 0.2);
            }

            if (attr.Bold != null)
            {
                if (attr.Bold.Value) newFont.Style = newFont.Style | (TFlxFontStyles.Bold);
                else newFont.Style = newFont.Style & (~TFlxFontStyles.Bold);
            }

            if (attr.Italic != null)
            {
                if (attr.Italic.Value) newFont.Style = newFont.Style | (TFlxFontStyles.Italic);
                else newFont.Style = newFont.Style & (~TFlxFontStyles.Italic);
            }

            if (attr.Strike != null)
            {
                // Cell fonts have only single strike, so double strike also becomes StrikeOut.
                switch (attr.Strike)
                {
                    case TDrawingTextStrike.NoStrike:
                        newFont.Style = newFont.Style & (~TFlxFontStyles.StrikeOut);
                        break;
                    case TDrawingTextStrike.SingleStrike:
                    case TDrawingTextStrike.DoubleStrike:
                        newFont.Style = newFont.Style | (TFlxFontStyles.StrikeOut);
                        break;
                }
            }

            if (attr.Underline != null)
            {
                switch (attr.Underline)
                {
                    case TDrawingUnderlineStyle.None:
                        newFont.Underline = TFlxUnderline.None;
                        break;
                    case TDrawingUnderlineStyle.Single:
                        newFont.Underline = TFlxUnderline.Single;
                        break;
                    case TDrawingUnderlineStyle.Double:
                        newFont.Underline = TFlxUnderline.Double;
                        break;
                    // Drawing underline styles with no cell equivalent, such as wavy or dotted
                    // ones, become single.
                    default:
                        newFont.Underline = TFlxUnderline.Single;
                        break;
                }
            }

            if (attr.Baseline != null)
            {
                // Small offsets within ±0.05 count as no shift. Setting subscript does not clear
                // superscript or the other way round, so a flag inherited from an earlier layer
                // stays.
                if (attr.Baseline.Value < -0.05) newFont.Style = newFont.Style | (TFlxFontStyles.Subscript);
                else if (attr.Baseline.Value > 0.05) newFont.Style = newFont.Style | (TFlxFontStyles.Superscript);
                else
                {
                    newFont.Style = newFont.Style & ~TFlxFontStyles.Superscript;
                    newFont.Style = newFont.Style & ~TFlxFontStyles.Subscript;
                }
            }

            ApplyTextFont(xls, Options.Symbol, newFont);
            ApplyTextFont(xls, Options.ComplexScript, newFont);
            ApplyTextFont(xls, Options.EastAsian, newFont);
            // Each call overwrites name, scheme, family and charset. The last font present wins,
            // so Latin takes priority.
            ApplyTextFont(xls, Options.Latin, newFont); //latin must go last, so it overrides the eastasian... settings if needed.

            // Only a solid fill sets the colour. Other fills keep the colour from earlier layers.
            if (Options.Fill is TSolidFill fl)
                newFont.Color = fl.Color.ToExcelColor(xls);
        }

        private static void ApplyTextFont(ExcelFile xls, TThemeTextFont? textFont, TFlxFont newFont)
        {
            // An unset font slot leaves newFont unchanged.
            if (textFont == null) return;
            newFont.Name = textFont.Value.TypefaceName(xls);
            newFont.Scheme = textFont.Value.Scheme;
            newFont.Family = FamilyFromPitch(textFont.Value.Pitch);
            newFont.CharSet = CharSetToByte(textFont.Value.CharSet);
        }

        /// <summary>Creates a TDrawingRichString from a given TRichString.</summary>
        /// <param name="aValue">The rich string to transform.</param>
        /// <param name="xls">The excel file that has the font scheme for the string.</param>
        /// <param name="origString">The original drawing string. Should be the one on the given cell</param>
        /// <param name="HAlign">The alignment on the cell.</param>
        /// <returns>A new instance of TDrawingRichString</returns>
        public static TDrawingRichString FromRichString(TRichString aValue, ExcelFile xls, TDrawingRichString origString, TDrawingAlignment HAlign)
        {
            return FromRichString(aValue, xls, origString, HAlign, true);
        }

        /// <summary>Returns a DrawingRichString from a rich string.</summary>
        /// <param name="aValue">Rich string used as source.</param>
        /// <param name="xls">The ExcelFile where the rich string is.</param>
        /// <param name="origString">If not null, the drawingRichstring will be built using some data from this string.</param>
        /// <param name="HAlign">Horizontal alignment.</param>
        /// <param name="splitIntoParagraphs">Set this to false to keep all rich text into a single paragraph.</param>
        /// <returns>A </returns>
        public static TDrawingRichString FromRichString(TRichString aValue, ExcelFile xls, TDrawingRichString origString, TDrawingAlignment HAlign, bool splitIntoParagraphs)
        {
            // A null rich string, or one with a null value, gives null, not an empty drawing
            // string.
            if (aValue == null || aValue.Value == null) return null;

            // With splitting off, any '\n' stays inside a single paragraph's text.
            string[] parLines = (splitIntoParagraphs) ? aValue.Value.Split('\n') : new[]{aValue.Value};
            var pars = new TDrawingTextParagraph[parLines.Length];

            var defParaProps = TDrawingParagraphProperties.FromAlign(HAlign);
            var defEndParaProps = TDrawingTextProperties.Empty;
            var defTextRunProps = TDrawingTextProperties.Empty;
            // With no original string, the run template has no text and no field, so GetTextRun
            // produces plain runs.
            var orgTextRun = new TDrawingTextRun(null, TDrawingTextProperties.Empty);
            // Only the first paragraph and first run of the original supply defaults. Its
            // properties, and any field, are reused for all new paragraphs.
            if (origString != null && origString.ParagraphCount > 0)
            {
                defParaProps = origString.Paragraph(0).Properties;
                defEndParaProps = origString.Paragraph(0).EndParagraphProperties;
                if (origString.Paragraph(0).TextRunCount > 0)
                {
                    orgTextRun = origString.Paragraph(0).TextRun(0);
                    defTextRunProps = origString.Paragraph(0).TextRun(0).TextProperties;
                }
                else if (!origString.Paragraph(0).EndParagraphProperties.IsEmpty)
                {
                    //we can  have empty end properties in an empty cell
                    defTextRunProps = origString.Paragraph(0).EndParagraphProperties;
                }
            }

            int start = 0;
            // rtfr starts at 1 so the decrement at the top of the loop gives 0 for the first
            // paragraph. For later paragraphs it steps back one run, because the run that ended
            // the previous paragraph may continue into this one.
            int rtfr = 1;
            // The runs always begin at 0 and reach Length, so every run has a following run that
            // ends it.
            var rtfRuns = GetCompleteRuns(aValue);

            for (int i = 0; i < pars.Length; i++)
            {
                rtfr--;
                if (rtfr < 0) rtfr = 0;
                // Each paragraph starts from the original end-paragraph properties. GetTextRuns
                // may replace them with the font at the paragraph end.
                var endParProperties = defEndParaProps;

                var textRuns = GetTextRuns(aValue, defTextRunProps, orgTextRun, ref rtfr, start, parLines[i], rtfRuns, xls, ref endParProperties);

                // +1 skips the '\n' that Split removed. It keeps start aligned with character
                // positions in aValue.Value.
                start += parLines[i].Length + 1;
                pars[i] = new TDrawingTextParagraph(textRuns, defParaProps, endParProperties);
            }

            return new TDrawingRichString(pars);
        }

        /// <summary>Returns a DrawingRichString from a rich string.</summary>
        public static TDrawingRichString FromRichString(TRichString aValue, ExcelFile xls, TDrawingAlignment HAlign)
        {
            return FromRichString(aValue, xls, null, HAlign);
        }

        /// <summary>Replaces the text of this TDrawingString with the richString, trying to maintain any additional paragraph properties, fields, etc.</summary>
        /// <param name="rs">The rich string to replace the text with.</param>
        /// <param name="xls">The excel file where the rich string lives.</param>
        /// <returns></returns>
        public TDrawingRichString ReplaceText(TRichString rs, ExcelFile xls)
        {
            // The original string supplies paragraph and run defaults and any field on its first
            // run. Left alignment applies only when the original has no paragraphs.
            return FromRichString(rs, xls, this, TDrawingAlignment.Left);
        }

        /// <summary>Checks RTF and adds missing runs</summary>
        private static SettingsEvents GetCompleteRuns(TRichString aValue)
        {
            SettingsEvents runs = new SettingsEvents();
            for (int i = 0; i < aValue.RTFRunCount; i++)
            {
                runs.Add(aValue.RTFRun(i));
            }

            // A run at 0 with FontIndex -1 is added when the text starts with the default font. -1
            // later means "use the default properties".
            if (runs.Count == 0 || runs[0].FirstChar != 0) //We always need the first font
            {
                var r = new TRTFRun();
                r.FirstChar = 0;
                r.FontIndex = -1;
                runs.Insert(0, r);
            }

            // A closing marker at Length is added, so the last real run has an end. If a run
            // already starts at Length, it serves as that marker.
            if(runs[runs.Count - 1].FirstChar < aValue.Length)
            {
                var r = new TRTFRun();
                r.FirstChar = aValue.Length;
                r.FontIndex = -1;
                runs.Add(r);
            }
            return runs;
        }

        private static TDrawingTextRun[] GetTextRuns(TRichString aValue, TDrawingTextProperties defTextProps, TDrawingTextRun textRunOrg, ref int rtfr, int start, string textSt, SettingsEvents rtfRuns, ExcelFile xls, ref TDrawingTextProperties endParaProps)
        {
            var cf = new List<TDrawingTextRun>();

            // Each step covers text from rtfRuns[rtfr] up to the next run's FirstChar. The last
            // run has no successor and is handled after the loop.
            while (rtfr < rtfRuns.Count - 1)
            {
                TRTFRun actRun = rtfRuns[rtfr];
                TRTFRun nextRun = rtfRuns[rtfr + 1];

                // The run starts at or past the end of this paragraph, so no more text belongs to
                // it. A run starting exactly at the end sets only the end-paragraph properties,
                // because cf is null in that call.
                if (actRun.FirstChar >= start + textSt.Length) //0000001111  leftOvers->111 -> OutOfText -> finished === 
                {
                    if (actRun.FirstChar == start + textSt.Length)
                        ProcessOneTextRun(aValue, defTextProps, textRunOrg, ref rtfr, start, textSt, xls, null, ref actRun, ref nextRun, ref endParaProps);
                    
                    return cf.ToArray();
                }
                
                // Runs inside the text record into a throwaway value. Only a run at the paragraph
                // end may set the real end-paragraph properties.
                TDrawingTextProperties lendPar = TDrawingTextProperties.Empty;
                ProcessOneTextRun(aValue, defTextProps, textRunOrg, ref rtfr, start, textSt, xls, cf, ref actRun, ref nextRun, ref lendPar);
            }

            //OutOfText -> finished.
            TRTFRun lastRtfRun = rtfRuns[rtfr];
            // The same pair is passed as current and next, so the range is empty. With cf non-null
            // and empty text, an empty run is added that carries the properties.
            if (lastRtfRun.FirstChar == start + textSt.Length)
                ProcessOneTextRun(aValue, defTextProps, textRunOrg, ref rtfr, start, textSt, xls, cf, ref lastRtfRun, ref lastRtfRun, ref endParaProps);

            return cf.ToArray();
        }

        private static void ProcessOneTextRun(TRichString aValue, TDrawingTextProperties defTextProps, TDrawingTextRun textRunOrg, ref int rtfr, int start, string textSt,
            ExcelFile xls, List<TDrawingTextRun> cf, ref TRTFRun actRun, ref TRTFRun nextRun, ref TDrawingTextProperties endParaProps)
        {
            // The run ends before this paragraph starts, so it belongs to an earlier line and is
            // skipped.
            if (nextRun.FirstChar < start)    //000000 1111   -> runs ignored
            {
                rtfr++;
                return;
            }

            int idxStart = actRun.FirstChar - start;
            if (idxStart < 0) idxStart = 0;

            // The range ends one before the next run's start and is clamped to the paragraph text.
            // For example, with start 3, text "cd" and the next run at 10, idxEnd is 1.
            int idxEnd = nextRun.FirstChar - start - 1;
            if (idxEnd >= textSt.Length) idxEnd = textSt.Length - 1;

            // Empty ranges are skipped. There is an exception for an empty paragraph, where one
            // empty run is still kept so the line has a font. With cf null, only a range that
            // would start past the end by more than one is skipped.
            if ((idxEnd < idxStart && cf != null && textSt.Length > 0) ||
                (idxEnd + 1 < idxStart && cf == null))   //0000000 111 -> last paragraph, last text run has already been added in run 0       //000000 1111  actIsLastTextrun & lenstring == 0 -> Next run will consume all.
            {
                rtfr++;
                return;
            }
            TDrawingTextProperties textStProps;
            if (actRun.FontIndex >= 0)
            {
                TFlxFont fnt;
                // Indexes below MaxFontIndex refer to fonts stored in the rich string itself.
                // Others are looked up in the file, and a new default font is used when there is
                // no file.
                if (actRun.FontIndex < aValue.MaxFontIndex)
                    fnt = aValue.GetFont(actRun.FontIndex);
                else if (xls != null)
                    fnt = xls.GetFont(actRun.FontIndex);
                else
                    fnt = new TFlxFont();

                textStProps = GetTextProperties(fnt, defTextProps, xls);
            }
            else textStProps = defTextProps;

            if (cf == null) //this is the last run
            {
                // In this mode nothing is added. Only the end-paragraph properties are taken from
                // the run's font.
                endParaProps = textStProps; //even if it has been modified.
            }
            else
            {
                // An empty run placed earlier, as a placeholder for an empty paragraph or at a
                // boundary, is replaced instead of leaving an empty run before the text.
                if (cf.Count > 0 && string.IsNullOrEmpty(cf[cf.Count - 1].Text))
                {
                    //This happens usually at end of paragraphs.
                    cf[cf.Count - 1] = GetTextRun(false, textRunOrg, textSt.Substring(idxStart, idxEnd - idxStart + 1), textStProps);
                }
                else
                {
                    // Only the first run of the paragraph may become a field, copied from the
                    // original run's field.
                    cf.Add(GetTextRun(cf.Count == 0, textRunOrg, textSt.Substring(idxStart, idxEnd - idxStart + 1), textStProps));
                }
                endParaProps = textStProps;
            }

            rtfr++;
        }


        private static TDrawingTextRun GetTextRun(bool isFirst, TDrawingTextRun origText, string runText, TDrawingTextProperties props)
        {
            // A field is recreated only when the template has both an id and a name. The new text
            // replaces the field's shown text.
            if (!isFirst || string.IsNullOrEmpty(origText.FieldId) || string.IsNullOrEmpty(origText.FieldName))
                return new TDrawingTextRun(runText, props);

            return TDrawingTextRun.CreateField(origText.FieldName, origText.FieldId, runText, props);
        }

        /// <summary>Don't use this. Internal only</summary>
        public static TDrawingTextProperties GetTextProperties(
                TFlxFont NewFont,
                TDrawingTextProperties TextRun0Props,
                ExcelFile xls)

        {
            // This reverses the conversion in GetFontProps. For example, Size20 220 × 5 = 1100
            // hundredths, which is 11 pt.
            int Size = NewFont.Size20 * 5;
            bool Bold = ((NewFont.Style & TFlxFontStyles.Bold) != 0);
            bool Italic = ((NewFont.Style & TFlxFontStyles.Italic) != 0);
            bool StrikeOut = ((NewFont.Style & TFlxFontStyles.StrikeOut) != 0);
            double Baseline = 0.0;

            // Superscript is checked last, so if both flags are set, superscript wins.
            if ((NewFont.Style & TFlxFontStyles.Subscript) != 0) Baseline = -0.25;
            if ((NewFont.Style & TFlxFontStyles.Superscript) != 0) Baseline = 0.3;

            TDrawingTextStrike Strike = StrikeOut ? TDrawingTextStrike.SingleStrike : TDrawingTextStrike.NoStrike;

            TDrawingUnderlineStyle Underline = TDrawingUnderlineStyle.None;
            switch (NewFont.Underline)
            {
                case TFlxUnderline.Single:
                // Accounting underlines have no drawing equivalent and map to the plain styles.
                case TFlxUnderline.SingleAccounting:
                    Underline = TDrawingUnderlineStyle.Single;
                    break;
                case TFlxUnderline.Double:
                case TFlxUnderline.DoubleAccounting:
                    Underline = TDrawingUnderlineStyle.Double;
                    break;
                default:
                    Underline = TDrawingUnderlineStyle.None;
                    break;
            }

            // Theme fonts are written as "+mn-lt" or "+mj-lt" references so the drawing keeps
            // following the theme instead of a fixed name.
            TThemeTextFont Latin = new TThemeTextFont(GetSchemeFontName(NewFont), null, GetPitchFamily(NewFont), GetCharSet(NewFont));
            TSolidFill Fill = new TSolidFill(TDrawingColor.FromColor(NewFont.Color, xls));
            // Attributes that cell fonts cannot express, such as capitalization, kerning and
            // spacing, come from the empty set. Any such values from the template are dropped.
            TDrawingTextAttributes Attr0 = TDrawingTextAttributes.Empty;
            TDrawingTextAttributes Attr = new TDrawingTextAttributes(Attr0.Kumimoji,
               Attr0.Lang,
               Attr0.AltLang,
               Size,
               Bold,
               Italic,
               Underline,
               Strike,
               Attr0.Kern,
               Attr0.Capitalization,
               Attr0.Spacing,
               Attr0.NormalizeH,
               Baseline,
               Attr0.NoProof,
               Attr0.Dirty,
               Attr0.Err,
               Attr0.SmartTagClean,
               Attr0.SmartTagId,
               Attr0.BookmarkLinkTarget);

            // Only fill, Latin font and attributes come from the cell font. Line, effects, other
            // scripts and hyperlinks are kept from the template properties.
            return new TDrawingTextProperties(Fill, TextRun0Props.Line, TextRun0Props.Effects, TextRun0Props.Highlight, TextRun0Props.Underline, Latin, TextRun0Props.EastAsian, TextRun0Props.ComplexScript, TextRun0Props.Symbol, TextRun0Props.HyperlinkClick, TextRun0Props.HyperlinkMouseOver, TextRun0Props.RightToLeft, Attr);
        }

        private static string GetSchemeFontName(TFlxFont fnt)
        {
            switch (fnt.Scheme)
            {
                case TFontScheme.Minor:
                    return "+mn-lt";
                case TFontScheme.Major:
                    return "+mj-lt";
                default:
                    return fnt.Name;
            }
        }

        private static TFontCharSet GetCharSet(TFlxFont fnt)
        {
            return (TFontCharSet)fnt.CharSet;
        }

        private static byte CharSetToByte(TFontCharSet charSet)
        {
            return (byte)charSet;
        }

        /// <summary>
        /// Each pitch variant maps to the same family number: 0 for unknown, then 1 to 5 for roman,
        /// swiss, modern, script and decorative.
        /// </summary>
        private static byte FamilyFromPitch(TPitchFamily pitch)
        {
            switch (pitch)
            {
                case TPitchFamily.DEFAULT_PITCH__UNKNOWN_FONT_FAMILY:
                case TPitchFamily.FIXED_PITCH__UNKNOWN_FONT_FAMILY:
                case TPitchFamily.VARIABLE_PITCH__UNKNOWN_FONT_FAMILY:
                    return 0;
                case TPitchFamily.DEFAULT_PITCH__ROMAN_FONT_FAMILY:
                case TPitchFamily.FIXED_PITCH__ROMAN_FONT_FAMILY:
                case TPitchFamily.VARIABLE_PITCH__ROMAN_FONT_FAMILY:
                    return 1;
                case TPitchFamily.DEFAULT_PITCH__SWISS_FONT_FAMILY:
                case TPitchFamily.FIXED_PITCH__SWISS_FONT_FAMILY:
                case TPitchFamily.VARIABLE_PITCH__SWISS_FONT_FAMILY:
                    return 2;
                case TPitchFamily.DEFAULT_PITCH__MODERN_FONT_FAMILY:
                case TPitchFamily.FIXED_PITCH__MODERN_FONT_FAMILY:
                case TPitchFamily.VARIABLE_PITCH__MODERN_FONT_FAMILY:
                    return 3;
                case TPitchFamily.DEFAULT_PITCH__SCRIPT_FONT_FAMILY:
                case TPitchFamily.FIXED_PITCH__SCRIPT_FONT_FAMILY:
                case TPitchFamily.VARIABLE_PITCH__SCRIPT_FONT_FAMILY:
                    return 4;
                case TPitchFamily.DEFAULT_PITCH__DECORATIVE_FONT_FAMILY:
                case TPitchFamily.FIXED_PITCH__DECORATIVE_FONT_FAMILY:
                case TPitchFamily.VARIABLE_PITCH__DECORATIVE_FONT_FAMILY:
                    return 5;
                default:
                    return 0;
            }
        }

        private static TPitchFamily GetPitchFamily(TFlxFont fnt)
        {
            // The reverse mapping always uses the default-pitch variant, so pitch is not kept
            // across a round trip.
            switch (fnt.Family)
            {
                case 1:
                    return TPitchFamily.DEFAULT_PITCH__ROMAN_FONT_FAMILY;
                case 2:
                    return TPitchFamily.DEFAULT_PITCH__SWISS_FONT_FAMILY;
                case 3:
                    return TPitchFamily.DEFAULT_PITCH__MODERN_FONT_FAMILY;
                case 4:
                    return TPitchFamily.DEFAULT_PITCH__SCRIPT_FONT_FAMILY;
                case 5:
                    return TPitchFamily.DEFAULT_PITCH__DECORATIVE_FONT_FAMILY;
                default:
                    return TPitchFamily.DEFAULT_PITCH__UNKNOWN_FONT_FAMILY;
            }
        }

        #region Operators

        /// <summary>Converts a string to a TDrawingRichString</summary>
        /// <param name="s">The string to convert</param>
        /// <returns></returns>
        public static implicit operator TDrawingRichString (string s)
        {
            return new TDrawingRichString(s);
        }

        /// <summary>Converts a TDrawingRichString to a string.</summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public static implicit operator string(TDrawingRichString r)
        {
            // A null instance converts to null, and so does one with no paragraphs.
            if (r != null)
                return r.Value;

            return null;
        }

        #endregion

        #region IComparable Members

        /// <summary>See System.ICompare</summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            TDrawingRichString s = obj as TDrawingRichString;
            // Any non-instance, including null, compares as greater than this, so null sorts last.
            // The operators below follow the same order.
            if (s == null) return -1;

            // Paragraph count is compared first. A string with fewer paragraphs sorts before one
            // with more, whatever the text.
            int v = FParagraphs.Length.CompareTo(s.FParagraphs.Length);

            if (v != 0) return v;
            for (int i = 0; i < FParagraphs.Length; i++)
            {
                v = FParagraphs[i].CompareTo(s.FParagraphs[i]);
                if (v != 0) return v;
            }

            return 0;
        }

        /// <summary>See System.Object</summary>
        public override int GetHashCode()
        {
            // The paragraphs are hashed by content, so strings that compare equal give the same hash code.
            return HashCombiner.ValidateFloat(Array.ConvertAll(FParagraphs, p => (object)p));
        }

        /// <summary>See System.Object</summary>
        public override bool Equals(object obj)
        {
            // Equality is defined by CompareTo, which compares paragraph by paragraph and ignores
            // the cached FValue.
            return this.CompareTo(obj) == 0;
        }

        /// <summary>See System</summary>
        public static bool operator ==(TDrawingRichString o1, TDrawingRichString o2)
        {
            // Two nulls are equal. A null and a non-null are never equal.
            if (o1 is null)
                return o2 is null;

            return o1.CompareTo(o2) == 0;
        }

        /// <summary>See System</summary>
        public static bool operator !=(TDrawingRichString o1, TDrawingRichString o2)
        {
            return !(o1 == o2);
        }

        /// <summary>See System</summary>
        public static bool operator <(TDrawingRichString o1, TDrawingRichString o2)
        {
            // Null is never less than anything, matching CompareTo, which places null last.
            if (o1 is null) return false;

            return o1.CompareTo(o2) < 0;
        }

        /// <summary>See System</summary>
        public static bool operator >(TDrawingRichString o1, TDrawingRichString o2)
        {
            // Null is greater than any non-null instance.
            if (o1 is null) return o2 is not null;

            return o1.CompareTo(o2) > 0;
        }

        #endregion

        internal bool FindPath()
        {
            for (int i = 0; i < FParagraphs.Length; i++)
            {
                if (!string.IsNullOrEmpty(FParagraphs[i].UnknownXml)) return true;
            }

            return false;
        }

        /// <summary>
        /// Cell alignments with no drawing equivalent become Left. Fill maps to Distributed, and
        /// center-across-selection maps to Center.
        /// </summary>
        public static TDrawingAlignment DrawingHAlignFromAlign(THFlxAlignment hAlign)
        {
            switch (hAlign)
            {
                case THFlxAlignment.general:
                    return TDrawingAlignment.Left;
                case THFlxAlignment.left:
                    return TDrawingAlignment.Left;
                case THFlxAlignment.center:
                    return TDrawingAlignment.Center;
                case THFlxAlignment.right:
                    return TDrawingAlignment.Right;
                case THFlxAlignment.fill:
                    return TDrawingAlignment.Distributed;
                case THFlxAlignment.justify:
                    return TDrawingAlignment.Justified;
                case THFlxAlignment.center_across_selection:
                    return TDrawingAlignment.Center;
                case THFlxAlignment.distributed:
                    return TDrawingAlignment.Distributed;
                default:
                    return TDrawingAlignment.Left;
            }
        }

        /// <summary>Replaces a given paragraph within this <see cref="TDrawingRichString"/> and returns a new <see cref="TDrawingRichString"/> with 
        /// the text replaced.</summary>
        /// <param name="paragraphIndex">The index of the paragraph to replace</param>
        /// <param name="drawingTextParagraph">The new paragraph to put inside this <see cref="TDrawingRichString"/></param>
        /// <returns></returns>
        public TDrawingRichString ReplaceParagraph(int paragraphIndex, TDrawingTextParagraph drawingTextParagraph)
        {
            // An index outside the range replaces nothing and returns a copy with the same
            // paragraphs.
            var p = new TDrawingTextParagraph[FParagraphs.Length];
            for (int i = 0; i < p.Length; i++)
            {
                if (i == paragraphIndex) p[i] = drawingTextParagraph;
                else p[i] = FParagraphs[i];
            }
            return new TDrawingRichString(p);
        }

        /// <summary>Creates a copy of this <see cref="TDrawingRichString"/> with different field ids. Needed when creating fields for 
        /// a <see cref="TDrawingShape"/></summary>
        public TDrawingRichString WithNewFieldIds()
        {
            // Every paragraph is rebuilt, so fields copied from another shape do not share ids
            // with the source.
            var p = new TDrawingTextParagraph[FParagraphs.Length];
            for (int i = 0; i < p.Length; i++)
            {
                p[i] = FParagraphs[i].WithNewFieldIds();
            }

            return new TDrawingRichString(p);
        }
    }
}
