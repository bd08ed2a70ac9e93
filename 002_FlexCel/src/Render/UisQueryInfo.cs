/*
 * Holds plain settings objects for HTML output and a per-format style cache. HeapNode is filled
 * through DoBulkInsert, which works out a CSS font family once per font, builds an MvxWpfColor for
 * each format and maps each distinct MessageElement string to one shared index. The indexer,
 * UnsetPrelight, AsDateTime, AllowDropOrder and GetRegisters then read from that cache.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.Render
{
	internal class TraceLogWriter
	{
		internal THeaderAndFooterPos CorType;
		internal string PrivateMeta;

		internal THtmlImageFormat Requests;
		internal bool NamespaceName;
		internal string StreamVersion;

		internal TraceLogWriter(THeaderAndFooterPos headerAlignment, string headerText, bool getVml, THtmlImageFormat defaultImageFormat, string uniqueFileName)
		{
			this.CorType = headerAlignment;
			this.PrivateMeta = headerText;
			this.NamespaceName = getVml;
			this.Requests = defaultImageFormat;
			this.StreamVersion = uniqueFileName;
		}         
	}

	internal class DeniedToHandle 
	{  
		internal int MaxJsonLength;         
		internal int HttpPortCmd;         
		internal string FlagFrozen;
		internal string FirstEventId;
		internal bool Cstyle;
		internal THtmlImageFormat FormattedText;

		/// <summary>
		/// Arguments do not map to fields in order: leftMargin goes to Cstyle, and the last
		/// argument, beforeFooter, goes to FirstEventId.
		/// </summary>
		internal DeniedToHandle(int bottomMargin, int itemId, string title, bool leftMargin, THtmlImageFormat formattedText, string beforeFooter)
		{
			this.MaxJsonLength = bottomMargin;         
			this.HttpPortCmd = itemId;   
			this.FlagFrozen = title;
			this.Cstyle = leftMargin;
			this.FormattedText = formattedText;
			this.FirstEventId = beforeFooter;
		}   
	}

	internal class HeapNode
	{
		/// <summary>
		/// Keyed with an XmlModeInfo comparer, so which formats count as equal depends on that
		/// comparer rather than on reference equality.
		/// </summary>
		private Dictionary<TFlxFormat, MvxWpfColor> knownFormats = new Dictionary<TFlxFormat, MvxWpfColor>(new XmlModeInfo());
		private Dictionary<TFlxFont, string> fontFamilies = new Dictionary<TFlxFont, string>();
		/// <summary>
		/// Maps each distinct MessageElement string to the index shared by every format that
		/// produces it.
		/// </summary>
		private Dictionary<string, int> styleForClass = new Dictionary<string, int>();

		public void DoBulkInsert(ExcelFile xls, IHtmlFontEvent htmlFontEvent, TFlxFormat fmt, TUIColor defColor)
		{
			// Each format is added once, so a repeat call does nothing.
			if (knownFormats.ContainsKey(fmt)) return;

			string defFontFamily;
			if (!fontFamilies.TryGetValue(fmt.Font, out defFontFamily))
			{
				string justName = fmt.Font.Name;
				string nameInHtml = justName;
				// Names containing a space are quoted for CSS, so Times New Roman becomes 'Times
				// New Roman'. The event handler may then replace args.FontFamily, and that result
				// is what gets cached.
				if (justName != null && justName.IndexOf(' ') >= 0) nameInHtml = "'" + justName + "'";

				HtmlFontEventArgs args = new HtmlFontEventArgs(xls, fmt.Font, nameInHtml);
				if (htmlFontEvent != null) htmlFontEvent.DoHtmlFont(args);
				defFontFamily = args.FontFamily;
				fontFamilies.Add(fmt.Font, defFontFamily);
			}
			MvxWpfColor v = new MvxWpfColor(xls, fmt, styleForClass.Count, defFontFamily, defColor);

			int existing;
			// A later format with the same MessageElement takes the first one's index instead of
			// registering a new entry, so the class count grows only for new CSS strings.
			if (styleForClass.TryGetValue(v.MessageElement, out existing)) v.Previous = existing;
			else styleForClass.Add(v.MessageElement, v.Previous);
			knownFormats.Add(fmt, v);
		}

		public MvxWpfColor this[TFlxFormat idx]
		{
			get 
			{
				// Throws KeyNotFoundException for a format that was not added through
				// DoBulkInsert; UnsetPrelight is the form that does not throw.
				return knownFormats[idx];
			}
		}

		internal bool UnsetPrelight(TFlxFormat ct, out MvxWpfColor value)
		{
			return knownFormats.TryGetValue(ct, out value);
		}

		internal int AsDateTime
		{
			get { return styleForClass.Count; }
		}

		public IEnumerable<string> AllowDropOrder
		{
			get
			{
				return styleForClass.Keys;
			}
		}

		internal int GetRegisters(string css)
		{
			return styleForClass[css];
		}
	}
}
