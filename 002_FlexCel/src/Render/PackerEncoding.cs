/*
 * Builds CSS declaration text for cell formats and gives identical text one shared index. DoFlush
 * takes a format and a scale factor and resolves the font family once per font, letting an
 * optional font event change it. It then builds the CSS through LuisEntities.AsNotFound and stores
 * the entry under that scale and format. The indexer and ConvertToULong read entries back, while
 * DialogState, EventDate and AddHeader expose the distinct CSS texts and their indexes.
 */
namespace FlexCel.Render
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Globalization;
	using FlexCel.Core;

	internal class PackerEncoding
	{
		/// <summary>
		/// Per scale factor, a map from format to entry. The maps use SampleSignaler, so formats
		/// that differ only in fields the CSS ignores share one entry.
		/// </summary>
		private readonly Dictionary<double, Dictionary<FlexCel.Core.TFlxFormat, LuisEntities>> Cancelled;
		/// <summary>
		/// Resolved font family per font, so the font event fires once per font key.
		/// </summary>
		private readonly Dictionary<FlexCel.Core.TFlxFont, string> ClickPoint;
		/// <summary>
		/// Each distinct CSS text with the index it first got. The count is the next index to hand
		/// out.
		/// </summary>
		private readonly Dictionary<string, int> JsonEncoded;

		internal PackerEncoding()
		{
			Cancelled = new Dictionary<double, Dictionary<TFlxFormat, LuisEntities>>();
			ClickPoint = new Dictionary<TFlxFont, string>();
			JsonEncoded = new Dictionary<string, int>();
		}

		public void DoFlush(FlexCel.Core.ExcelFile FullSystemPath, FlexCel.Core.IHtmlFontEvent ResetEmailSent, FlexCel.Core.TFlxFormat Priority, FlexCel.Core.TUIColor SessionType, double ReflectionName)
		{
			Dictionary<TFlxFormat, LuisEntities> dic;
			// Each scale factor gets its own map, so the same format at two scales yields two
			// entries.
			if (!Cancelled.TryGetValue(ReflectionName, out dic))
			{
				dic = new Dictionary<TFlxFormat, LuisEntities>(new SampleSignaler());
				Cancelled.Add(ReflectionName, dic);
			}

			// A format already stored at this scale, or one equal to it under SampleSignaler, is
			// skipped, and the first entry stays.
			if (dic.ContainsKey(Priority)) return;

			string fontName;
			TFlxFormat f = Priority;

			if (!ClickPoint.TryGetValue(Priority.Font, out fontName))
			{
				string FontName = Priority.Font.Name;

				string CSSName = FontName;
				// A family name containing a space is quoted for CSS, so Times New Roman becomes
				// 'Times New Roman'. A null name passes through unchanged.
				if (FontName != null && FontName.IndexOf(' ') >= 0) CSSName = "'" + FontName + "'";

				// Only on a font cache miss is the format cloned and the event raised. The CSS
				// below is then built from the clone, and from the caller's format on a cache hit.
				f = (TFlxFormat)Priority.Clone();
				HtmlFontEventArgs fe = new HtmlFontEventArgs(FullSystemPath, f.Font, CSSName);
				if (ResetEmailSent != null) ResetEmailSent.DoHtmlFont(fe);
				fontName = fe.FontFamily;

				ClickPoint.Add(Priority.Font, fontName);
			}

			// The candidate index is the count of distinct texts so far. A repeated text takes its
			// older index instead, so with three texts stored a new text gets 3 and a repeat of
			// the first text gets 0.
			LuisEntities e = new LuisEntities(FullSystemPath, f, JsonEncoded.Count, fontName, SessionType, ReflectionName);
			if (JsonEncoded.TryGetValue(e.FavoriteSites, out int TempIndex))
			{
				e.EnumNames = TempIndex;
			}
			else
			{
				JsonEncoded.Add(e.FavoriteSites, e.EnumNames);
			}

			dic.Add(Priority, e);
		}


		/// <summary>
		/// Throws KeyNotFoundException when DoFlush never added that scale or format.
		/// ConvertToULong is the non-throwing form.
		/// </summary>
		public LuisEntities this[TFlxFormat HasYield, double Weather]
		{
			get
			{
				return Cancelled[Weather][HasYield];
			}
		}

		internal bool ConvertToULong(TFlxFormat AddressLine, double InputItems, out LuisEntities KILOMETERS)
		{
			// With no map for the scale, the result is false and a default entry.
			if (!Cancelled.TryGetValue(InputItems, out Dictionary<TFlxFormat, LuisEntities> Dic))
			{
				KILOMETERS = default(LuisEntities);
				return false;
			}

			return Dic.TryGetValue(AddressLine, out KILOMETERS);
		}

		/// <summary>
		/// Number of distinct CSS texts, one more than the highest index handed out.
		/// </summary>
		internal int DialogState
		{
			get
			{
				return JsonEncoded.Count;
			}
		}

		/// <summary>
		/// Dictionary key order is not guaranteed to follow the indexes, so use AddHeader to get
		/// each text's index.
		/// </summary>
		public IEnumerable<string> EventDate
		{
			get
			{
				return JsonEncoded.Keys;
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for any text that DoFlush did not produce.
		/// </summary>
		internal int AddHeader(string Transition)
		{
			return JsonEncoded[Transition];
		}
	}

	/// <summary>
	/// Compares only the format fields that feed the CSS: the visible fill color, the font color,
	/// size, style and name, both alignments and wrapping.
	/// </summary>
	internal class SampleSignaler : IEqualityComparer<TFlxFormat>
	{
		public bool Equals(TFlxFormat AuthorizeLabel, TFlxFormat EmptySubject)
		{
			if ((object)AuthorizeLabel == (object)EmptySubject) return true;
			if (AuthorizeLabel == null) return false;
			if (EmptySubject == null) return false;

			// A solid fill compares its foreground color, and any other pattern compares its
			// background color. A None fill never equals a patterned one, because AsNotFound
			// handles None on its own.
			if (AuthorizeLabel.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				if (EmptySubject.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
				if (AuthorizeLabel.FillPattern.FgColor != EmptySubject.FillPattern.FgColor) return false;
			}
			else
			{
				if (EmptySubject.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
				if ((AuthorizeLabel.FillPattern.Pattern == TFlxPatternStyle.None) != (EmptySubject.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
				if (AuthorizeLabel.FillPattern.BgColor != EmptySubject.FillPattern.BgColor) return false;
			}
			if (AuthorizeLabel.Font.Color != EmptySubject.Font.Color) return false;
			if (AuthorizeLabel.Font.Size20 != EmptySubject.Font.Size20) return false;
			if (AuthorizeLabel.Font.Style != EmptySubject.Font.Style) return false;
			if (AuthorizeLabel.Font.Name != EmptySubject.Font.Name) return false;

			if (AuthorizeLabel.HAlignment != EmptySubject.HAlignment) return false;
			if (AuthorizeLabel.VAlignment != EmptySubject.VAlignment) return false;
			if (AuthorizeLabel.WillWrap != EmptySubject.WillWrap) return false;

			return true;
		}

		/// <summary>
		/// Hashes the fields that Equals compares, choosing the fill color by the same solid-or-not
		/// rule, so formats that compare equal hash equally.
		/// </summary>
		public int GetHashCode(TFlxFormat FavIcon)
		{
			return QSimCNOT.GetMappers(new object[]
			{
				(FavIcon.FillPattern.Pattern == TFlxPatternStyle.Solid ? FavIcon.FillPattern.FgColor : FavIcon.FillPattern.BgColor),
				FavIcon.Font.Color,
				FavIcon.Font.Size20,
				(int)FavIcon.Font.Style,
				FavIcon.Font.Name,
				(int)FavIcon.HAlignment,
				(int)FavIcon.VAlignment,
				FavIcon.WillWrap
			});
		}
	}

	#region Struct
	/// <summary>
	/// One CSS entry, holding its class index and its text. Entries order by ordinal comparison of
	/// the text.
	/// </summary>
	internal struct LuisEntities : IComparable
	{
		internal int EnumNames;
		internal string FavoriteSites;

		public LuisEntities(ExcelFile NegativeOne, TFlxFormat BTreeLocations, int CounterName, string LogDate, TUIColor SessionMode, double IsOverridable)
		{
			EnumNames = CounterName;
			// ShowRoot is false here, so text-align is always written. A closing brace and
			// Environment.NewLine follow the declarations.
			FavoriteSites = AsNotFound(NegativeOne, BTreeLocations, LogDate, SessionMode, IsOverridable, false) + " }" + Environment.NewLine;
		}

		public LuisEntities(int SelectionEnd, string SpaWaxing)
		{
			EnumNames = SelectionEnd;
			FavoriteSites = SpaWaxing;
		}

		/// <summary>
		/// Writes one declaration per line in a fixed order: background, color, font-size,
		/// font-weight, font-style, font-family, text-align, vertical-align, white-space.
		/// </summary>
		internal static String AsNotFound(FlexCel.Core.ExcelFile RetrieveRowKey, TFlxFormat LastCheckpoint, string IsRunningDebug, TUIColor Routes, double RangeStart, bool ShowRoot)
		{
			StringBuilder st = new StringBuilder();

			//in standards mode, background should always be inherited, because dom uses a different scheme to draw things.
			if (LastCheckpoint.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				ClearItems(RetrieveRowKey, LastCheckpoint.FillPattern.FgColor, st, Routes);
			}
			else if (LastCheckpoint.FillPattern.Pattern == TFlxPatternStyle.None)
			{
				// With no fill, a background is written only when a non-empty default color is
				// given, by resolving Automatic against that color.
				if(!Routes.IsEmpty) ClearItems(RetrieveRowKey, TExcelColor.Automatic, st, Routes);
			}
			else
			{
				// Other patterns use their background color.
				ClearItems(RetrieveRowKey, LastCheckpoint.FillPattern.BgColor, st, Routes);
			}


			//in standards mode, we should always use pt instead of px, but as we are using absolutes, pt is better.
			AddLine(st, "  color:" + NotInQualifier.BackquotesWork(RetrieveRowKey, LastCheckpoint.Font.Color, Colors.Black) + ";");
			// Size20 is in twentieths of a point, is scaled by RangeStart and is printed with up
			// to two decimals in the invariant culture. For example, 220 at scale 1.5 gives 16.5.
			st.Append("  font-size:");
			st.Append((LastCheckpoint.Font.Size20 / 20.0 * RangeStart).ToString("0.##", CultureInfo.InvariantCulture));
			AddLine(st, "pt;");

			string fw = (LastCheckpoint.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
			AddLine(st, "  font-weight:" + fw + ";");

			string fi = (LastCheckpoint.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
			AddLine(st, "  font-style:" + fi + ";");

			AddLine(st, "  font-family:" + IsRunningDebug + ";");

			// Unlisted alignments, including general, fall back to left.
			string ta = "left";
			switch (LastCheckpoint.HAlignment)
			{
				case THFlxAlignment.left:
					ta = "left";
					break;

				case THFlxAlignment.center_across_selection:
				case THFlxAlignment.center:
					ta = "center";
					break;

				case THFlxAlignment.right:
					ta = "right";
					break;

				case THFlxAlignment.fill:
				case THFlxAlignment.justify:
				case THFlxAlignment.distributed:
					ta = "justify";
					break;
			}

			// With ShowRoot set and general alignment, text-align is omitted.
			if (!ShowRoot || LastCheckpoint.HAlignment != THFlxAlignment.general)
			{
				AddLine(st, "  text-align:" + ta + ";");
			}


			//Here we MUST use middle, and not center, because of CSS standards.
			string va = "top";
			// Unlisted vertical alignments fall back to top.
			switch (LastCheckpoint.VAlignment)
			{
				case TVFlxAlignment.top:
					va = "top";
					break;
				case TVFlxAlignment.center:
					va = "middle";
					break;
				case TVFlxAlignment.bottom:
					va = "bottom";
					break;
			}
			AddLine(st, "  vertical-align:" + va + ";");

			string ww = LastCheckpoint.WillWrap ? "normal" : "nowrap";
			AddLine(st, "  white-space:" + ww + ";");
			return st.ToString();
		}

		private static void ClearItems(FlexCel.Core.ExcelFile Arbiters, TExcelColor ScanAndOrder, StringBuilder IsSentinel, TUIColor SpriteImage)
		{
            // The palette comes from casting the workbook, so the ExcelFile passed in must
            // implement IFlexCelPalette.
            TUIColor c = ScanAndOrder.ToColor((IFlexCelPalette)Arbiters, SpriteImage);

			// A color that resolves to empty writes nothing.
			if (c.IsEmpty) return;
			AddLine(IsSentinel, "  background-color:" + THtmlColors.GetColor(c) + ";");

		}
			

		private static void AddLine(StringBuilder IListProperty, string UserMapper)
		{
			IListProperty.Append(UserMapper);
			// Lines always end in CR LF on every platform, while the constructor's closing brace
			// uses Environment.NewLine.
			IListProperty.Append("\r\n");
			
		}

		public int CompareTo(object IsInMemberBody)
		{
			// This entry sorts before any object that is not a LuisEntities.
			if (!FlxUtils.IsValType(IsInMemberBody, out LuisEntities FormatInProgress)) return -1;
			return string.Compare(FavoriteSites, FormatInProgress.FavoriteSites, StringComparison.Ordinal);
		}
	}
	#endregion
}
