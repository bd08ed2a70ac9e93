/*
 * Builds and caches CSS class text for cell formats, separately for each scale factor. ConvertTo
 * resolves each font's family name once, through an optional IHtmlFontEvent, and builds the class
 * text with SettingsObject.InvokePartial. Identical texts get the same ordinal. The indexer and
 * AddWorkspace read cached entries, while FullNames, NameKey and PartialReset expose the distinct
 * class texts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class StuffView
	{
		Dictionary<double, Dictionary<TFlxFormat, SettingsObject>> ItemsAdded;	//First level for scale factor
		Dictionary<TFlxFont, string> OrderID;	//font to name
		/// <summary>
		/// Formats that produce the same CSS text share one ordinal here.
		/// </summary>
		Dictionary<string, int> CtIntersection; //name to ordinal

		internal StuffView()
		{
            ItemsAdded = new Dictionary<double, Dictionary<TFlxFormat, SettingsObject>>();
            OrderID = new Dictionary<TFlxFont, string>();
            CtIntersection = new Dictionary<string, int>();
        }

        public void ConvertTo(ExcelFile Attendance, IHtmlFontEvent SignReturnTo,
            TFlxFormat TcpPort, TUIColor AttemptedValue, double IsTypeBuilder)
		{
			if (!ItemsAdded.TryGetValue(IsTypeBuilder, out Dictionary<TFlxFormat, SettingsObject> codes))
			{
				// Formats in this inner dictionary are matched with RegisterModel as the comparer.
				codes = new Dictionary<TFlxFormat, SettingsObject>(new RegisterModel());
				ItemsAdded.Add(IsTypeBuilder, codes);
			}
			// Each format is registered once per scale factor; later calls return at once.
			if (codes.ContainsKey(TcpPort)) return;

			TFlxFormat cf2 = TcpPort;
			if (!OrderID.TryGetValue(TcpPort.Font, out string fontName))
			{
				string f = TcpPort.Font.Name;
				string f2 = f;
				// A family name containing a space is quoted, so My Font becomes 'My Font'.
				if (f != null && f.IndexOf(' ') >= 0)
					f2 = "'" + f + "'";

				// The event receives a clone, so changes it makes to the font do not reach the
				// caller's format. When the font's name is already cached, no clone is made and
				// the original format is used.
				cf2 = (TFlxFormat)TcpPort.Clone();
				HtmlFontEventArgs args = new HtmlFontEventArgs(Attendance, cf2.Font, f2);
				if (SignReturnTo != null)
				{
					SignReturnTo.DoHtmlFont(args);
				}
				// Whatever FontFamily holds after the event is cached for this font, so later
				// formats with the same font skip the event.
				fontName = args.FontFamily;

				OrderID.Add(TcpPort.Font, fontName);
			}


			// The new entry's ordinal is the current number of distinct classes. Example: two
			// distinct texts get 0 and 1; a third format with the first text gets 0, and the next
			// distinct text gets 2.
			SettingsObject cad2 = new SettingsObject(
                Attendance, cf2, CtIntersection.Count, fontName, AttemptedValue, IsTypeBuilder);

			int classIdx;
			if (CtIntersection.TryGetValue(cad2.Uimanager, out classIdx))
			{
				cad2.Accents = classIdx;
			}
			else
			{
				CtIntersection.Add(cad2.Uimanager, cad2.Accents);
			}
			codes.Add(TcpPort, cad2);
		}

		/// <summary>
		/// Throws KeyNotFoundException if ConvertTo never registered this scale factor or format;
		/// AddWorkspace is the lookup that does not throw.
		/// </summary>
		public SettingsObject this[TFlxFormat ReqStream, double RuleSet] { get { return ItemsAdded[RuleSet][ReqStream]; } }

		internal bool AddWorkspace(TFlxFormat PipelineHooks, double StepExpression, out SettingsObject GuidId)
		{
			if (!ItemsAdded.TryGetValue(StepExpression, out Dictionary<TFlxFormat, SettingsObject> codes))
			{
				GuidId = default(SettingsObject);
				return false;
			}

			return (codes.TryGetValue(PipelineHooks, out GuidId));
			
		}

		internal int NameKey { get { return CtIntersection.Count; } }

		public IEnumerable<string> FullNames{get{ return CtIntersection.Keys; } }

		/// <summary>
		/// Returns the ordinal for a class text, and throws if the text is unknown.
		/// </summary>
		internal int PartialReset(string OptionName)
		{
			return CtIntersection[OptionName];
		}
	}

	/// <summary>
	/// One cached class: its ordinal and its CSS declaration text.
	/// </summary>
	internal struct SettingsObject : IComparable
	{
		internal int Accents;
		internal string Uimanager;

		public SettingsObject(ExcelFile GroupKeyword, TFlxFormat CodeMappings, int RefireCount,
            string DetailColumn, TUIColor LogFactory, double ReplaceMode)
		{
			Accents = RefireCount;
			Uimanager = InvokePartial(GroupKeyword, CodeMappings, DetailColumn, LogFactory, ReplaceMode);
		}


        /// <summary>
        /// Builds CSS declarations, one per line ending in CRLF, and closes with a brace that has
        /// no opening brace here. For the background, a solid fill uses the foreground color, no
        /// fill uses the automatic color only when Thumbnail is not empty, and any other pattern
        /// uses the background color.
        /// </summary>
        internal static string InvokePartial(ExcelFile BirthYear, TFlxFormat ForeignKeys,
            string RestCMD, TUIColor Thumbnail, double GotoToken)
		{
			StringBuilder Det = new StringBuilder();
			
			//round the font size, so small changes do not create new classes

			if (ForeignKeys.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				ReadHeader(BirthYear, ForeignKeys.FillPattern.FgColor, Det, Thumbnail);
			}
			else if (ForeignKeys.FillPattern.Pattern == TFlxPatternStyle.None)
			{
				if (!Thumbnail.IsEmpty)
				{
					ReadHeader(BirthYear, TExcelColor.Automatic, Det, Thumbnail);
				}
			}
			else
			{
				ReadHeader(BirthYear, ForeignKeys.FillPattern.BgColor, Det, Thumbnail);
			}


			GetJobNames(Det, "  color:" + HttpSendPart.TDivIEx(BirthYear, ForeignKeys.Font.Color, Colors.Black) + ";");

			// Size20 is in twentieths of a point; it is scaled and written with at most one
			// decimal in invariant culture, so the separator is always a dot. Example: Size20 220
			// at scale 1.5 gives 11 × 1.5, written as 16.5pt.
			Det.Append("  font-size:"); Det.Append((((double)ForeignKeys.Font.Size20) / 20.0 * GotoToken).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture));
			GetJobNames(Det, "pt;");

			string fw = ((ForeignKeys.Font.Style & TFlxFontStyles.Bold) == 0) ? "normal" : "bold";
			GetJobNames(Det, "  font-weight:" + fw + ";");

			string fs = ((ForeignKeys.Font.Style & TFlxFontStyles.Italic) == 0) ? "normal" : "italic";
			GetJobNames(Det, "  font-style:" + fs + ";");

			GetJobNames(Det, "  font-family:" + RestCMD + ";");
			string align;
			// Fill, justify and distributed all map to justify, center across selection maps to
			// center, and any other value maps to left.
			switch (ForeignKeys.HAlignment)
			{
				case THFlxAlignment.left: align = "left"; break;
				case THFlxAlignment.center: 
				case THFlxAlignment.center_across_selection: align = "center"; break;
				case THFlxAlignment.right: align = "right"; break;
				case THFlxAlignment.fill: 
				case THFlxAlignment.justify: 
				case THFlxAlignment.distributed: align = "justify"; break;
				default: align = "left"; break;
			}
			GetJobNames(Det, "  text-align:" + align + ";");

			string valign;
			switch (ForeignKeys.VAlignment)
			{
				case TVFlxAlignment.top: valign = "top"; break;
				case TVFlxAlignment.center: valign = "middle"; break;
				case TVFlxAlignment.bottom: valign = "bottom"; break;
				//justify and distributed not supported.
				default: valign = "top"; break;
			}
			GetJobNames(Det, "  vertical-align:" + valign + ";");

			string ww = ForeignKeys.WillWrap ? "normal" : "nowrap";
			GetJobNames(Det, "  white-space:" + ww + ";");

			GetJobNames(Det, " }");


			return Det.ToString();
		}

        private static void ReadHeader(ExcelFile EscapedValue, 
            TExcelColor PositionTagger, StringBuilder StickyVisible, TUIColor LockTime)
		{
			TUIColor c = PositionTagger.ToColor(EscapedValue, LockTime);

			// A color that resolves to empty adds no declaration.
			if (c.IsEmpty) return;
			GetJobNames(StickyVisible, "  background-color:" + THtmlColors.GetColor(c) + ";");
		}

		private static void GetJobNames(StringBuilder Imports, string CurrentProcess)
		{
			Imports.Append(CurrentProcess);
			Imports.Append("\r\n");
		}

		#region IComparable Members

		/// <summary>
		/// Orders by class text using ordinal comparison; an argument that is not a SettingsObject,
		/// null included, returns -1.
		/// </summary>
		public int CompareTo(object FriendlyName)
		{
			if (!(FriendlyName is SettingsObject))
				return -1;

			SettingsObject cad2 = (SettingsObject)FriendlyName;

			return string.Compare(Uimanager, cad2.Uimanager, StringComparison.Ordinal);
		}

		#endregion
	}
}
