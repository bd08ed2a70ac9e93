/*
 * Builds HTML style objects once per format and scale so they can be fetched later. WriteMeta
 * resolves a font family once per font, quoting names that contain a space and letting the
 * optional onHtmlFont callback change the result. It then files a new MethodGetter under the scale
 * and format. A style whose QuoteChar text matches an earlier style reuses that style's id. The
 * indexer throws for pairs WriteMeta never saw, while SetPrimaryKeys returns false instead.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;





namespace FlexCel.Render
{
	internal class PersonTwo
	{
		private Dictionary<double, Dictionary<TFlxFormat, MethodGetter>> stylesByScale = new Dictionary<double, Dictionary<TFlxFormat, MethodGetter>>();

		private Dictionary<TFlxFont, string> fontFamilies = new Dictionary<TFlxFont, string>();
		private Dictionary<string, int> styleIds = new Dictionary<string, int>(); //Number of each style wrapper

		internal PersonTwo()
		{
        }

		public void WriteMeta(ExcelFile xls, IHtmlFontEvent onHtmlFont, TFlxFormat fmt, TUIColor color, double scale)
		{
			Dictionary<TFlxFormat, MethodGetter> dic;
			if (!stylesByScale.TryGetValue(scale, out dic))
			{
				// Format keys are compared through TFileSaver.
				dic = new Dictionary<TFlxFormat, MethodGetter>(new TFileSaver());
				stylesByScale.Add(scale, dic);
			}
			if (dic.ContainsKey(fmt)) return;

			string fontFamily;

			TFlxFormat actualFormat = fmt;
			if (!fontFamilies.TryGetValue(fmt.Font, out fontFamily))
			{
                //Perf: Do this only once per font, not once per format.
                string fontName = fmt.Font.Name;
                string quotedName = fontName;
				if (fontName != null && fontName.IndexOf(' ') >= 0) //support fonts with two names like "Arial bold"
				{
					quotedName = "'" + fontName + "'";
				}

				// The callback receives a clone, so any font changes it makes leave the caller's
				// format untouched.
				actualFormat = (TFlxFormat)fmt.Clone();
				HtmlFontEventArgs e = new HtmlFontEventArgs(xls, actualFormat.Font, quotedName);
                if (onHtmlFont != null) onHtmlFont.DoHtmlFont(e);
				fontFamily = e.FontFamily;
				fontFamilies.Add(fmt.Font, fontFamily);
			}

			// The candidate id is the current count of distinct styles. With two already stored, a
			// new style gets 2 unless its text matches one of them.
			MethodGetter style = new MethodGetter(xls, actualFormat, styleIds.Count, fontFamily, color, scale);

			int cachedStyle;
	
			if (styleIds.TryGetValue(style.QuoteChar, out cachedStyle))
			{
				style.DefaultAccept = cachedStyle;
			}
			else
			{
				styleIds.Add(style.QuoteChar, style.DefaultAccept);
			}

			dic.Add(fmt, style);
		}


		public MethodGetter this[TFlxFormat fmt, double scale]
		{
			get {return stylesByScale[scale][fmt]; }
		}

		internal bool SetPrimaryKeys(TFlxFormat fmt, double scale, out MethodGetter style)
		{
			Dictionary<TFlxFormat, MethodGetter> dic;
			if (!stylesByScale.TryGetValue(scale, out dic)) 
			{
				style = default(MethodGetter);
				return false;
			}
			return dic.TryGetValue(fmt, out style);
		}

		internal int IsAnsiClass { get { return styleIds.Count; } }
		public IEnumerable<string> LabelIndent{get { return styleIds.Keys;}}

		internal int GetETag(string styleName)
		{
			return styleIds[styleName];
		}
	}
}
