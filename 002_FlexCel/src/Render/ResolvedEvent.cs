/*
 * Builds and caches the CSS rules for cell formats, and records which icons, names, keys and
 * columns have already been met. OnCollapsing must run for a format and zoom before the indexer or
 * InitLookup can find that pair. Formats are grouped per zoom with the Magazine comparer, and
 * RuleIndexes gives identical rule text a single index wherever it comes from. GetFromTo,
 * GetMapping and OnLoaded return true only the first time a value is passed, so a caller can act
 * on each item once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render;

internal class ResolvedEvent
{
    /// <summary>
    /// Bit col-1 is set once column col has been reported visible; MustBeRethrown grows it on
    /// demand.
    /// </summary>
    private readonly BitArray VisibleColumns = new(0);

    /// <summary>
    /// One format-to-rule map per zoom, since the font size written into a rule scales with zoom.
    /// </summary>
    private readonly Dictionary<double, Dictionary<TFlxFormat, TCssRule>> ToolsByZoom;
    /// <summary>
    /// Caches the family chosen for each font, so the font event runs once per distinct font.
    /// </summary>
    private readonly Dictionary<TFlxFont, string> FontFamilies;
    /// <summary>
    /// Maps each distinct rule text to its index; Count is the index the next new text receives.
    /// </summary>
    private readonly Dictionary<string, int> RuleIndexes;
    private readonly Dictionary<TConditionalFormatCustomIconDef, bool> UsedIcons;
    private readonly Dictionary<string, string> UsedNames;
    private readonly HashSet<string> UsedKeys;

    internal ResolvedEvent()
    {
        ToolsByZoom = new Dictionary<double, Dictionary<TFlxFormat, TCssRule>>();
        FontFamilies = new Dictionary<TFlxFont, string>();
        RuleIndexes = new Dictionary<string, int>();
        UsedIcons = new Dictionary<TConditionalFormatCustomIconDef, bool>();
        UsedNames = new Dictionary<string, string>();
        UsedKeys = [];
    }
    public void OnCollapsing(ExcelFile xls, IHtmlFontEvent htmlFontEvent, TFlxFormat f, TUIColor autoColor, double zoomPercentage)
    {
        if (!ToolsByZoom.TryGetValue(zoomPercentage, out var fmtTools))
        {
            fmtTools = new Dictionary<TFlxFormat, TCssRule>(new Magazine());
            ToolsByZoom.Add(zoomPercentage, fmtTools);
        }


        if (fmtTools.ContainsKey(f))
        {
            return;
        }

        // The format is cloned only when the event will run, so a handler can change f2.Font
        // without touching the caller's format; when the family is cached, f2 is simply f.
        TFlxFormat f2 = f;
        if (!FontFamilies.TryGetValue(f.Font, out string fam))
        {
            string defFam = f.Font.Name;
            f2 = (TFlxFormat)f.Clone();
            HtmlFontEventArgs ha = new(xls, f2.Font, defFam);
            if (htmlFontEvent != null) htmlFontEvent.DoHtmlFont(ha);

            fam = ha.FontFamily;
            FontFamilies.Add(f.Font, fam);
        }

        // The rule is first given RuleIndexes.Count. If the same text already exists it takes that
        // index instead: for example, formats differing only in vertical alignment top versus
        // justify are separate keys for Magazine, yet both write vertical-align:top and so share
        // one index.
        TCssRule frt = new(xls, f2, RuleIndexes.Count, fam, autoColor, zoomPercentage);

        if (RuleIndexes.TryGetValue(frt.Rule, out var ix))
        {
            frt.Index = ix;
        }
        else
        {
            RuleIndexes.Add(frt.Rule, frt.Index);
        }


        fmtTools.Add(f, frt);
    }

    /// <summary>
    /// Dictionary indexing throws KeyNotFoundException when the zoom or the format was never passed
    /// to OnCollapsing.
    /// </summary>
    public TCssRule this[TFlxFormat format, double zoomPercentage]
    {
        get
        {
            return ToolsByZoom[zoomPercentage][format];
        }
    }

    /// <summary>
    /// Non-throwing form of the indexer, returning false when either the zoom or the format is
    /// unknown.
    /// </summary>
    internal bool InitLookup(TFlxFormat format, double zoomPercentage, out TCssRule tools)
    {

        if (!ToolsByZoom.TryGetValue(zoomPercentage, out var fmtDic))
        {
            tools = default;
            return false;
        }

        return fmtDic.TryGetValue(format, out tools);
    }

    internal int a58923216f48a43c4a4c48b7906cde0a8 => RuleIndexes.Count;

    public bool GetFromTo(TConditionalFormatCustomIconDef icon)
    {
        if (UsedIcons.ContainsKey(icon)) return false;

        UsedIcons[icon] = true;
        return true;
    }

    public bool GetMapping(string name)
    {
        if (UsedNames.ContainsKey(name)) return false;

        UsedNames[name] = name;
        return true;
    }

    public bool OnLoaded(string key)
    {
        if (UsedKeys.Contains(key)) return false;
        UsedKeys.Add(key); //HashSet.Add returns false if it is already in HashSet!!!
        return true;
    }

    public void MustBeRethrown(ExcelFile xls, int firstCol, int lastCol, Action<int> onVisibleColumn)
    {
        // firstCol must be at least 1, since column col maps to bit col-1. For example, with
        // firstCol 3, lastCol 5 and column 4 at width 0, the callback fires for 3 and 5, and a
        // repeat call over those columns fires for none of them.
        if (VisibleColumns.Length < lastCol)
            VisibleColumns.Length = lastCol;

        for (int col = firstCol; col <= lastCol; col++)
        {
            if ((xls.GetColWidth(col, true) > 0) && (!VisibleColumns[col - 1]))
            {
                VisibleColumns.Set(col - 1, true);
                onVisibleColumn?.Invoke(col);
            }
        }
    }

    public IEnumerable<string> fbe8aa10844c84e4f84372c425bd301ab => RuleIndexes.Keys;

    public IEnumerable<TConditionalFormatCustomIconDef> od7e20b7bdaad403db4d6d31ea0a9e8a0 => UsedIcons.Keys;

    public IEnumerable<string> r84e8935313b74966b33d8f9043cfff4c
    {
        get
        {
            // Sorted copy, so the result does not depend on insertion order.
            string[] s = UsedNames.Keys.ToArray();
            Array.Sort(s);
            return s;
        }
    }

    public IEnumerable<string> s42be91b62ae44cd7b14cefe7a1dc242c
    {
        get
        {
            string[] s = UsedKeys.ToArray();
            Array.Sort(s);
            return s;
        }
    }

    /// <summary>
    /// Returns the field itself, so callers see bits set by later calls.
    /// </summary>
    public BitArray sb8a73e59e4a541d3a288cc00a77e1557 => VisibleColumns;

    /// <summary>
    /// Throws if the rule text was never registered by OnCollapsing.
    /// </summary>
    internal int ArrayInt(string rule)
    {
        return RuleIndexes[rule];
    }
}
