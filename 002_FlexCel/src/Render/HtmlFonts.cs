/*
 * Builds CSS rule text for cell formats and caches it, so that identical styles share one numeric
 * id. RemoveEnd is the entry point. For each scale value and format, it resolves the font-family
 * once per font, quoting names that contain spaces and letting an optional event change the name.
 * It then renders the rule through CastValid and reuses the id of any earlier identical rule text.
 * The indexer, SetBreakpoint and FakeMessages read the cache back, so a format must be added
 * before the indexer looks it up.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Drawing;
using System.Globalization;

namespace FlexCel.Render
{
	sealed class CFlagSym
	{
		Dictionary<double, Dictionary<TFlxFormat, CInt64Id>> StateDisabled = new Dictionary<double, Dictionary<TFlxFormat, CInt64Id>>();
		Dictionary<TFlxFont, string> Typename = new Dictionary<TFlxFont, string>();
		/// <summary>
		/// Maps rule text to its id; its count is the next id handed out, so ids run from zero
		/// without gaps.
		/// </summary>
		Dictionary<string, int> Photos = new Dictionary<string, int>();

		public void RemoveEnd(ExcelFile xls, IHtmlFontEvent fontEvent, TFlxFormat fmt, TUIColor resultF, double extraId)
		{
			Dictionary<TFlxFormat, CInt64Id> subdict;
			if (!StateDisabled.TryGetValue(extraId, out subdict))
			{
				subdict = new Dictionary<TFlxFormat, CInt64Id>(new MemberList());
				StateDisabled.Add(extraId, subdict);
			}

			if (subdict.ContainsKey(fmt)) return; //already in the dictionary.

			string fontName;
			TFlxFormat f = fmt;
			if (!Typename.TryGetValue(fmt.Font, out fontName))
			{
				string s = fmt.Font.Name;
				string s2 = s;
				if (s != null && s.IndexOf(' ') >= 0) s2 = "'"+s+"'";

				// f is the clone handed to the event; when the font name comes from the cache, f
				// stays the original format.
				f = (TFlxFormat)fmt.Clone(); //we need to reuse this format somewhere else.
				HtmlFontEventArgs e = new HtmlFontEventArgs(xls, f.Font, s2);
				if (fontEvent != null) fontEvent.DoHtmlFont(e);
				fontName = e.FontFamily;

				Typename.Add(fmt.Font, fontName);
			}
			
			CInt64Id s3 = new CInt64Id(xls, f, Photos.Count, fontName, resultF, extraId);
			int val;
			// Two formats producing the same rule text get the same id and share a single entry in
			// Photos.
			if (Photos.TryGetValue(s3.Mappings, out val))
				s3.SendQueue = val;
			else
				Photos.Add(s3.Mappings, s3.SendQueue);

			subdict.Add(fmt, s3);
		}

		public CInt64Id this[TFlxFormat RequestId, double Verifier]
		{
			// Both lookups use the dictionary indexer, so a scale or format not added through
			// RemoveEnd throws KeyNotFoundException.
			get { return StateDisabled[Verifier][RequestId]; }
		}

		internal bool SetBreakpoint(TFlxFormat readState, double isFixedSize, out CInt64Id urlPath)
		{
			Dictionary<TFlxFormat, CInt64Id> subDict;
			if (!StateDisabled.TryGetValue(isFixedSize, out subDict)) {urlPath = default(CInt64Id); return false;}

			return subDict.TryGetValue(readState, out urlPath);
		}

		internal int SubString
		{
			get {return Photos.Count;}
		}

		public IEnumerable<string> SuggestedState
		{
			get {return Photos.Keys;}
		}


		internal int FakeMessages(string MessagesSent)
		{
			return Photos[MessagesSent];
		}
	}

	struct CInt64Id : IComparable
	{
		internal int SendQueue;
		internal string Mappings;

		public CInt64Id(ExcelFile xls, TFlxFormat fmt, int classDepth, string fontName, TUIColor defBackColor, double scalingFontForPdf)
		{
			SendQueue = classDepth;
			// The rule text ends with " }" and a line break; no opening brace is written here.
			Mappings = CastValid(xls, fmt, fontName, defBackColor, scalingFontForPdf, false) + " }" + Environment.NewLine;
		}

		public CInt64Id(int id, string cssCode)
		{
			SendQueue = id;
			Mappings = cssCode;
		}

		internal static string CastValid(ExcelFile xls, TFlxFormat fmt, string fontName, TUIColor defBackColor, double pixelsPerPoint, bool basicStyleExport)
		{
			StringBuilder sb = new StringBuilder();

			// Solid fills use the foreground color and other patterns the background color. With
			// no fill, a background is written only when a default back color is given.
			if (fmt.FillPattern.Pattern == TFlxPatternStyle.Solid)
				AddFillColor(xls, fmt.FillPattern.FgColor, sb, defBackColor);
			else if (fmt.FillPattern.Pattern == TFlxPatternStyle.None)
			{
				if (!defBackColor.IsEmpty)
					AddFillColor(xls, TExcelColor.Automatic, sb, defBackColor);
			}
			else
				AddFillColor(xls, fmt.FillPattern.BgColor, sb, defBackColor);

			AddValue(sb, "  color:" + SetChannel.GetRuleSet(xls, fmt.Font.Color, Colors.Black) + ";");

			sb.Append("  font-size:");
			// Size20 / 20 gives points. For example, 220 gives 11, which a pixelsPerPoint of 1.33
			// scales to 14.63, written as "14.6".
			sb.Append((fmt.Font.Size20 / 20.0 * pixelsPerPoint).ToString("0.#", CultureInfo.InvariantCulture));
			AddValue(sb, "pt;");
			string bold = (fmt.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
			AddValue(sb, "  font-weight:" + bold + ";");
			string italic = (fmt.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
			AddValue(sb, "  font-style:" + italic + ";");

			AddValue(sb, "  font-family:" + fontName + ";");

			string hAl = "left";
			switch (fmt.HAlignment)
			{
				case THFlxAlignment.left: hAl = "left"; break;
				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection: hAl = "center"; break;
				case THFlxAlignment.right: hAl = "right"; break;
				case THFlxAlignment.fill:
				case THFlxAlignment.justify:
				case THFlxAlignment.distributed: hAl = "justify"; break; 
				case THFlxAlignment.general:
					break;
			}

			// General alignment falls back to left, but in basic export no text-align is written
			// for it.
			if (!basicStyleExport || fmt.HAlignment != THFlxAlignment.general) 
				AddValue(sb, "  text-align:" + hAl + ";");

			string vAl = "top";
			switch (fmt.VAlignment)
			{
				case TVFlxAlignment.top: vAl = "top"; break;
				case TVFlxAlignment.center: vAl = "middle"; break;
				case TVFlxAlignment.bottom: vAl = "bottom"; break;
				case TVFlxAlignment.justify:
					break;
				case TVFlxAlignment.distributed:
					break;
			}
			// Justify and distributed vertical alignments keep the top default.
			AddValue(sb, "  vertical-align:" + vAl + ";");

			string wrap = fmt.WillWrap ? "normal" : "nowrap";

			AddValue(sb, "  white-space:" + wrap + ";");

			return sb.ToString();
		}

		private static void AddFillColor(ExcelFile SetCards, TExcelColor color, StringBuilder Temp, TUIColor Custom)
		{
			TUIColor c = color.ToColor(SetCards, Custom);
			if (c.IsEmpty) return;
			AddValue(Temp, "  background-color:" + THtmlColors.GetColor(c) + ";");
		}

		/// <summary>
		/// Every declaration line ends with CR LF regardless of platform.
		/// </summary>
		private static void AddValue(StringBuilder sb, string value)
		{
			sb.Append(value);
			sb.Append("\r\n");
		}

		public int CompareTo(object var)
		{
			if (!(var is CInt64Id)) return -1;
			CInt64Id t = (CInt64Id)var;
			// Ordinal comparison of the rule text, so the ordering does not depend on culture.
			return string.Compare(Mappings, t.Mappings, StringComparison.Ordinal);
		}
	}
}
