/*
 * Registers cell formats for HTML export and hands out style ids. Formats are stored first per
 * font-size multiplier, then per format under the LazyLogger comparer, so formats that differ only
 * in properties HTML ignores share one entry. Each entry's id comes from its generated CSS text:
 * the first new text gets the next number, and a repeated text reuses the number of its first
 * occurrence. The other members are once-only trackers for icon sets, style names, custom styles
 * and visible columns, plus views that list what was collected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 162 // unreachable code
#pragma warning disable 219
#pragma warning disable 219 // unused variables
#pragma warning disable 414 // unused private members
#pragma warning disable 168 // declared but unused variables
namespace FlexCel.Render{
/// <summary>
/// Stores all the XFs indexed by it's ids.
/// </summary>
internal class MockRealm
{
/// <summary>
    /// Adds a new XFId to the collection.
    /// </summary>
    public void AddOrReplace(ExcelFile xls, IHtmlFontEvent hef, TFlxFormat format, TUIColor textColor, double hashCode)
    {
        // Never replaces anything: a format already present under the same multiplier returns at
        // once. The font family is resolved once per TFlxFont. Names containing a space are
        // quoted, so Times New Roman becomes 'Times New Roman', and hef may change the result. The
        // format is cloned before the event, so changes to the font do not reach the caller's
        // format. When the family is already cached, the original format is used unchanged.
        Dictionary<TFlxFormat, XFixupData> d;
        if (!mXfs.TryGetValue(hashCode, out d))
        {
            d = new Dictionary<TFlxFormat, XFixupData>(new LazyLogger());
            mXfs.Add(hashCode, d);
        }
        else
        {
            if (d.ContainsKey(format)) return; //Once the id is there, this should never change.
        }

        string fontFamily;
        TFlxFormat newFormat = format;
        if (!mAddedFontMapping.TryGetValue(format.Font, out fontFamily))
        {
            string fName = format.Font.Name;
            string lit = fName;
            if (fName != null && fName.IndexOf(' ') >= 0) lit = "'" + fName + "'";
            newFormat = (TFlxFormat)format.Clone();
            HtmlFontEventArgs hfe = new HtmlFontEventArgs(xls, newFormat.Font, lit);
            if (hef != null)
                hef.DoHtmlFont(hfe);

            fontFamily = hfe.FontFamily;
            mAddedFontMapping.Add(format.Font, fontFamily);
        }

        // The count of distinct CSS texts is the candidate id, so ids run 0, 1, 2 without gaps.
        // Example: format A produces new text and gets 0, B produces new text and gets 1, and C
        // with the same text as A takes 0 and adds nothing.
        var newVal = new XFixupData(xls, newFormat, mAddedFormatNames.Count, fontFamily, textColor, hashCode);
        int id;
        if (mAddedFormatNames.TryGetValue(newVal.OnStopped, out id))
        {
            newVal.TimeStamp = id;
        }
        else
        {
            mAddedFormatNames.Add(newVal.OnStopped, newVal.TimeStamp);
        }

        d.Add(format, newVal);
    }

    /// <summary>
    /// Throws KeyNotFoundException when the multiplier or the format was never added; WithDialect
    /// is the non-throwing form.
    /// </summary>
    public XFixupData this[TFlxFormat format, double id]
    {
        get
        {
            return mXfs[id][format];
        }
    }

    internal bool WithDialect(TFlxFormat format, double p, out XFixupData result)
    {
        Dictionary<TFlxFormat, XFixupData> optionsToEnumerate;
        if (!mXfs.TryGetValue(p, out optionsToEnumerate))
        {
            result = default(XFixupData);
            return false;
        }

        return optionsToEnumerate.TryGetValue(format, out result);
    }

    /// <summary>
    /// Number of distinct CSS texts, which is also the id the next new text will get.
    /// </summary>
    internal int BaseAddress
    {
        get
        {
            return mAddedFormatNames.Count;
        }
    }
        #region Variables
        /// <summary>
        /// The outer key is the multiplier passed on to XFixupData as the font-size factor, so the
        /// same format at two scales gets two entries.
        /// </summary>
        private readonly Dictionary<double, Dictionary<TFlxFormat, XFixupData>> mXfs = new Dictionary<double, Dictionary<TFlxFormat, XFixupData>>();
        
        
        private readonly Dictionary<TFlxFont, string> mAddedFontMapping = new Dictionary<TFlxFont, string>();
    /// <summary>
    /// Maps each CSS text to the id of the first format that produced it.
    /// </summary>
    private readonly Dictionary<string, int> mAddedFormatNames = new Dictionary<string, int>();
    private readonly Dictionary<TConditionalFormatCustomIconDef, bool> mIconSets = new Dictionary<TConditionalFormatCustomIconDef, bool>();
    /// <summary>
    /// Bit iCol-1 is set once column iCol has been reported by ParseJSON; it starts empty and grows
    /// on demand.
    /// </summary>
    private readonly BitArray mColumns = new BitArray(0);
    private readonly Dictionary<string, string> mSheets = new Dictionary<string, string>();
    private readonly HashSet<string> mCustomStyles = new HashSet<string>();
        
        #endregion
        

        #region Public Methods

        /// <summary>
        /// Safely starts using an IconSet so it is not exported twice.
        /// </summary>
        public bool SafeStart(TConditionalFormatCustomIconDef iconSet)
        {
            // True only the first time this icon set is seen, which tells the caller to export it.
            if (mIconSets.ContainsKey(iconSet)) return false;
            mIconSets[iconSet] = true;
            return true;
        }

        /// <returns>Returns true if the stylename has to be exported.</returns>
        public bool EnsureContains(string name)
        {
            // Same once-only rule for style names, kept so Cancelled can list them sorted.
            if (mSheets.ContainsKey(name)) return false;
            mSheets[name] = name;
            return true;
        }

        /// <returns>Returns true if the stylename has to be exported.</returns>
        public bool AnyVerb(string name)
        {
            // Same once-only rule for custom style names, listed sorted by SkipPhrases.
            if (mCustomStyles.Contains(name)) return false;
            mCustomStyles.Add(name);
            return true;

        }

        /// <summary>
        /// Calls action (if not null) with every column that needs an export. (with current rendering parameters)
        /// </summary>
        public void ParseJSON(ExcelFile xls, int minColumn, int maxColumn, Action<int> action)
        {
            // Grows the bits to cover maxColumn; minColumn must be at least 1, since bit iCol-1 is
            // used. Each column with positive width is reported once across all calls: after 1..5,
            // a later call with 3..8 only reports 6..8. Zero-width columns are not marked, so a
            // later call can still report them if their width has become positive.
            if (mColumns.Length < maxColumn) mColumns.Length = maxColumn;
            for (int iCol = minColumn; iCol <= maxColumn; iCol++)
            {
                if (xls.GetColWidth(iCol, true) > 0 && !mColumns[iCol - 1])
                {
                    mColumns.Set((iCol - 1), true);
                    if (action != null)
                        action(iCol);
                }
            }
        }
        #endregion

        #region Inquiry
        /// <summary>
        /// Live view of the CSS texts; Dictionary key order is not guaranteed to follow the ids.
        /// </summary>
        public IEnumerable<string> ReturnLabel
        {
            get { return mAddedFormatNames.Keys; }
        }

        public IEnumerable<TConditionalFormatCustomIconDef> IsPublished
        {
            get { return mIconSets.Keys; }
        }

        public IEnumerable<string> Cancelled
        {
            get
            {
                // Returns a sorted copy, so later additions do not change it.
                string[] ret = mSheets.Keys.ToArray();
                Array.Sort(ret);
                return ret;
            }
        }

        public IEnumerable<string> SkipPhrases
        {
            get
            {
                string[] ret = mCustomStyles.ToArray();
                Array.Sort(ret);
                return ret;
            }
        }

        public BitArray SomeList
        {
            get { return mColumns; }
        }

        /// <summary>
        /// Looks up the id of a CSS text that was added before; throws if it never was.
        /// </summary>
        internal int GetImageBytes(string stylename)
        {
            return mAddedFormatNames[stylename];
        }

        #endregion
    }
}//end of namespace
