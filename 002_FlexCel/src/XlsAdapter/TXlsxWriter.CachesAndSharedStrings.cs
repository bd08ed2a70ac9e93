/*
 * Writes the workbook-level pieces of an xlsx save that are not sheet data: the calcPr element,
 * pivot, slicer and timeline cache references in the workbook extension list, the slicer and
 * timeline cache parts, the custom UI, custom XML and custom data parts, and the shared strings
 * table. Most methods read settings and lists from Globals and emit them through fWriter, closing
 * each element they open with a later BothWays call so that nesting stays balanced. Slicer and
 * timeline part names are built from one 1-based index by both the reference writers and the part
 * writers, so each pair must stay in step. pivotCacheCount is passed by reference through the
 * extension-list writers, so cache definition numbers keep rising across the x14, x15 and timeline
 * pools.
 */
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter;

/// <summary>
/// Saves a *.xlsx file using the Open XML format.
/// </summary>
internal partial class TXlsxWriter
{
    /// <summary>
    /// Writes calcPr. Ensure runs first so calcId comes before the other attributes. Options equal
    /// to their usual value are left out: calcMode is written only for Manual and
    /// AutomaticExceptTables, iterateCount only when it is not 100, and iterateDelta only when it
    /// is not 0.001.
    /// </summary>
    private void DoEnsure()
    {
        fWriter.Test1747("calcPr");

        Ensure();

        switch (Globals.ForceJson.DevOpsScope)
        {
            case TSheetCalcMode.Manual:
                fWriter.LoadBindings("calcMode", "manual");
                break;
            case TSheetCalcMode.AutomaticExceptTables:
                fWriter.LoadBindings("calcMode", "autoNoTable");
                break;
        }

        // Automatic writes fullCalcOnLoad only when the workbook reports that it needs
        // recalculation, AlwaysRecalc writes it every time, and NeverRecalc writes nothing.
        switch (Globals.u83efda8cc9e64aa4af4332f214003056)
        {
            case TFullRecalcOnLoadMode.Automatic:
                if (fXls.FileNeedsRecalc)
                    fWriter.RemoveByName("fullCalcOnLoad", true, false);
                break;
            case TFullRecalcOnLoadMode.AlwaysRecalc:
                fWriter.RemoveByName("fullCalcOnLoad", true, false);
                break;
            case TFullRecalcOnLoadMode.NeverRecalc:
                break;
        }

        // refMode is written only when GuidField is false.
        if (!Globals.ForceJson.GuidField)
            fWriter.LoadBindings("refMode", "R1C1");
        fWriter.RemoveByName("iterate", Globals.ForceJson.HtmlFeedCodec, false);
        if (Globals.ForceJson.Aspect11 != 100)
            fWriter.WhatIWantToDo("iterateCount", Globals.ForceJson.Aspect11);
        if (Globals.ForceJson.DataFormat != 0.001)
            fWriter.FindKey("iterateDelta", Globals.ForceJson.DataFormat);
        fWriter.RemoveByName("fullPrecision", !Globals.ColumnStrProp1, true);
        fWriter.RemoveByName("calcOnSave", Globals.ForceJson.GetByOid, true);
        // concurrentCalc is true for any nonzero thread setting, negative values included.
        // concurrentManualCount below is written only when the setting is positive.
        fWriter.RemoveByName("concurrentCalc", Globals.f2e6316aa3435403199b52938e4757888 != 0, true);
        if (Globals.f2e6316aa3435403199b52938e4757888 > 0)
            fWriter.WhatIWantToDo("concurrentManualCount", Globals.f2e6316aa3435403199b52938e4757888);
        fWriter.RemoveByName("forceFullCalc", Globals.if695ad4b01334fc1afb839f8a3712975, false);
        fWriter.BothWays();
    }

    /// <summary>
    /// Writes calcId. The listed versions fall through to default and share one path.
    /// SameAsInputFile writes only a nonzero stored id, AlwaysRecalc 0 (below every Excel's, as the xls writer's
    /// RECALCID). Never and DontSet write nothing.
    /// </summary>
    private void Ensure()
    {
        switch (fXls.RecalcVersion)
        {
            case TRecalcVersion.Excel2007:
            case TRecalcVersion.Excel2010:
            case TRecalcVersion.Excel2013:
            default:
                fWriter.CreateForm("calcId", TRecalcIdRecord.GetCalcId(fXls.RecalcVersion));
                break;
            case TRecalcVersion.SameAsInputFile:
                // The property pattern checks both that ClearOne is non-null and that its stored
                // id is nonzero before that id is used.
                if (Globals.ClearOne is { ra4226802431f4b708d9b9c5cf19ff54f: not 0 })
                    fWriter.CreateForm("calcId", Globals.ClearOne.ra4226802431f4b708d9b9c5cf19ff54f);
                break;
            case TRecalcVersion.AlwaysRecalc:
                fWriter.CreateForm("calcId", 0);
                break;
            case TRecalcVersion.Never:
            case TRecalcVersion.DontSet:
                break;
        }
    }

    private void ReadTypeSpec()
    {
    }

    private void ShouldExecute()
    {
    }

    /// <summary>
    /// Writes one pivotCaches element with the given namespace prefix around the non-timeline
    /// caches of the pool. A null pool writes nothing at all, so no empty element is left behind.
    /// </summary>
    private void GetRange(ObjectPool pivotCaches, ref int cacheCount, string prefix)
    {
        if (pivotCaches == null) return;

        fWriter.CachedValues("pivotCaches", prefix, true);
        HandleFactory(pivotCaches, ref cacheCount, false);
        fWriter.BothWays();
    }

    /// <summary>
    /// Writes one pivotCache entry for each pool item that matches the forTimelines filter. Each
    /// item is checked against a different flag, and an item with both flags set would be written
    /// by both kinds of call.
    /// </summary>
    private void HandleFactory(ObjectPool pool, ref int cacheCount, bool forTimelines)
    {
        foreach (var xf in pool.tf6eb837301054af29111e7e53b4782a6)
        {
            if (forTimelines && !xf.nb257cf95cd994238bbb703f8f8b6e73d)
                continue;
            if (!forTimelines && !xf.wb355a0beafde4dacb69714dc3728951b)
                continue;

            fWriter.Test1747("pivotCache");
            fWriter.CreateForm("cacheId", xf.u9bb82105f0894ff6a6188f5c96fb3a58);

            // The counter is raised before the name is built, so the numbering continues after the
            // earlier caches. For example, a count of 2 becomes 3, which gives
            // pivotCacheDefinition3.xml. The path is stored on the item, and the id attribute is
            // then built from it.
            cacheCount++;
            xf.b67919495d3934236a83b8c84eab016c1 = "/xl/pivotCache/pivotCacheDefinition" + cacheCount.ToString(CultureInfo.InvariantCulture) + ".xml";
            string itemName = xf.b67919495d3934236a83b8c84eab016c1;

            fWriter.ToHttpUrl("id", fNamespaces.ObjectDef, fWriter.TransformBlock(TXlsxNamespaces.Group.ToString(), itemName, false));
            fWriter.BothWays();
        }
    }

    private void DrawShape()
    {
    }

    private void NoOp1()
    {
    }

    private void NoOp2()
    {
    }

    private void NoOp3()
    {
    }

    private void NoOp4()
    {
    }

    /// <summary>
    /// The extLst element is written only when at least one of the four conditions holds. Inside
    /// it, the blocks run in a fixed order: x14 pivot caches, x14 slicer caches, x15 pivot caches,
    /// timeline pivot caches, timeline cache refs and x15 slicer caches, each placed between the
    /// TestCNoId calls shown.
    /// </summary>
    private void WriteExtensionList(ref int pivotCacheCount)
    {
        fWriter.TestCNoId(Globals.Fontsize);

        if (Globals.SetParamProps() || Globals.n329acf205cfc49afb4e44f654c795b53.Count > 0 || Globals.u4b6e45ccf5064b86ba55177cece5749c.Count > 0
            || Globals.y7e9469b80b8f4b0f80e939f29f7ef44a.Count > 0)
        {
            fWriter.Test1747("extLst");

            if (Globals.qa91d6309c437406f9bf54413e501761b != null)
                WritePivotCachesExt(Globals.qa91d6309c437406f9bf54413e501761b, ref pivotCacheCount, "x14", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main", "{876F7934-8845-4945-9796-88D515C7AA90}");
            WriteSlicerCaches(false);
            fWriter.TestCNoId(Globals.d51fe3b0ccc48497880653a692842ad49);
            WritePivotCachesExt(Globals.zbcb994c1ffa44f10ad74b08927c80d1b, ref pivotCacheCount, "x15", "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main", "{841E416B-1EF1-43b6-AB56-02D37102CBD5}");
            fWriter.TestCNoId(Globals.t4ba84b9fc7364711bf2413c02c931f1c);
            WriteTimelinePivotCaches(ref pivotCacheCount);

            WriteTimelineCacheRefs();

            WriteSlicerCaches(true);
            fWriter.TestCNoId(Globals.x6771d7e0c8a54a03933978928e64799b);

            fWriter.BothWays();
        }
    }

    /// <summary>
    /// Returns without writing when the pool is null or its p8aafbf061e74476db1e59441889b325b count
    /// is zero, so an ext element is never left empty. Otherwise it writes one ext element that
    /// declares prefix as nsUri and tags it with extUri, with the pivotCaches block inside.
    /// </summary>
    private void WritePivotCachesExt(ObjectPool pivotCaches, ref int pivotCacheCount, string prefix, string nsUri, string extUri)
    {
        if (pivotCaches == null || pivotCaches.p8aafbf061e74476db1e59441889b325b == 0)
            return;

        fWriter.FindNextTool("ext", false);
        fWriter.CreateProperty("xmlns", prefix, null, nsUri);
        fWriter.LoadBindings("uri", extUri);

        GetRange(pivotCaches, ref pivotCacheCount, prefix);
        fWriter.BothWays();

        pivotCacheCount += pivotCaches.p8aafbf061e74476db1e59441889b325b;
    }

    /// <summary>
    /// Chooses the x14 list or the x15 list, together with the namespace and ext uri that go with
    /// it. Nothing is written when the chosen list is empty.
    /// </summary>
    private void WriteSlicerCaches(bool isX15)
    {
        List<string> caches = isX15 ? Globals.u4b6e45ccf5064b86ba55177cece5749c : Globals.n329acf205cfc49afb4e44f654c795b53;
        string cacheNs = isX15 ? "x15" : "x14";
        string cacheNsUri = isX15 ? "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main" : "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
        string cacheGuid = isX15 ? "{46BE6895-7355-4a93-B00E-2C351335B9C9}" : "{BBE1A952-AA13-448e-AADC-164F8A28A991}";

        if (caches.Count == 0)
            return;

        fWriter.FindNextTool("ext", false);
        fWriter.CreateProperty("xmlns", cacheNs, null, cacheNsUri);
        fWriter.LoadBindings("uri", cacheGuid);


        // Distribution is set to x14 for both lists and put back in the finally block, so an
        // exception while writing still restores the earlier value for the writes that follow.
        var prevDist = fWriter.Distribution;
        try
        {
            fWriter.Distribution = "x14";

            // In the x15 case, the slicerCaches element also declares the x14 namespace, which
            // matches the Distribution value set above for the entries inside it.
            if (isX15)
            {
                fWriter.CachedValues("slicerCaches", "x15", false);
                fWriter.CreateProperty("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
            }
            else
                fWriter.Test1747("slicerCaches");
            for (int i = 0; i < caches.Count; i++)
            {
                WriteSlicerCache(i, isX15);
            }
            fWriter.BothWays();
        }
        finally
        {
            fWriter.Distribution = prevDist;
        }
        fWriter.BothWays();
    }

    /// <summary>
    /// Writes the reference to one slicer cache. The rId comes from SlicerCachePath, which
    /// ToXmlString also uses to name the part, so the reference and the part resolve to the same
    /// path.
    /// </summary>
    private void WriteSlicerCache(int index, bool isX15)
    {
        fWriter.Test1747("slicerCache");
        string rId = SlicerCachePath(isX15, index);
        fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, rId);
        fWriter.BothWays();
    }

    /// <summary>
    /// Writes one part for each slicer cache in the chosen list. Each part gets its content type
    /// and a slicerCache relationship, and the list's string is passed on as the part content.
    /// </summary>
    private void ToXmlString(bool isX15)
    {
        var caches = isX15 ? Globals.u4b6e45ccf5064b86ba55177cece5749c : Globals.n329acf205cfc49afb4e44f654c795b53;

        for (int i = 0; i < caches.Count; i++)
        {
            string id = SlicerCachePath(isX15, i);
            fWriter.ExistsAsync(id, "application/vnd.ms-excel.slicerCache+xml");
            fWriter.Keypad2(TXlsxNamespaces.Group.ToString(), "http://schemas.microsoft.com/office/2007/relationships/slicerCache");
            fWriter.ParseString(caches[i]);
        }
    }

    /// <summary>
    /// x15 numbering continues after the x14 list, so the two lists never share a file name. For
    /// example, with 3 x14 caches, x15 index 0 gives slicerCache4.xml, while x14 index 0 gives
    /// slicerCache1.xml.
    /// </summary>
    private string SlicerCachePath(bool isX15, int index)
    {
        int added = isX15 ? Globals.n329acf205cfc49afb4e44f654c795b53.Count : 0;
        return "/xl/slicerCaches/slicerCache" + (index + 1 + added).ToString(CultureInfo.InvariantCulture) + ".xml";
    }

    /// <summary>
    /// The check uses the count of the timeline cache list, but the entries themselves come from
    /// the t3e1d0843a56e484faed8273c45e68680 pool, filtered for timelines. The two BothWays calls
    /// at the end close the element opened by Bootstrap and then the ext element.
    /// </summary>
    private void WriteTimelinePivotCaches(ref int pivotCacheCount)
    {
        if (Globals.y7e9469b80b8f4b0f80e939f29f7ef44a.Count == 0)
            return;

        fWriter.FindNextTool("ext", false);
        fWriter.CreateProperty("xmlns", "x15", null, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
        fWriter.LoadBindings("uri", "{A2CB5862-8E78-49c6-8D9D-AF26E26ADB89}");
        fWriter.Bootstrap("timelineCachePivotCaches", "x15", true, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");

        var dps = Globals.t3e1d0843a56e484faed8273c45e68680;
        HandleFactory(dps, ref pivotCacheCount, true);

        fWriter.BothWays();
        fWriter.BothWays();

    }

    /// <summary>
    /// Writes an ext element holding one timelineCacheRef for each timeline cache. Distribution is
    /// switched to x15 while this runs and is restored in the finally block.
    /// </summary>
    private void WriteTimelineCacheRefs()
    {
        if (Globals.y7e9469b80b8f4b0f80e939f29f7ef44a.Count == 0)
            return;

        fWriter.FindNextTool("ext", false);
        fWriter.CreateProperty("xmlns", "x15", null, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
        fWriter.LoadBindings("uri", "{D0CA8CA8-9F24-4464-BF8E-62219DCF47F9}");

        var prevDist = fWriter.Distribution;
        try
        {
            fWriter.Distribution = "x15";

            fWriter.Test1747("timelineCacheRefs");
            for (int i = 0; i < Globals.y7e9469b80b8f4b0f80e939f29f7ef44a.Count; i++)
            {
                WriteTimelineCacheRef(i);
            }
            fWriter.BothWays();
        }
        finally
        {
            fWriter.Distribution = prevDist;
        }
        fWriter.BothWays();
    }

    private void WriteTimelineCacheRef(int index)
    {
        fWriter.Test1747("timelineCacheRef");
        string rId = TimelineCachePath(index);
        fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, rId);
        fWriter.BothWays();
    }

    /// <summary>
    /// Writes the timeline cache parts. Each part is named by TimelineCachePath with the same index
    /// that WriteTimelineCacheRef uses, so every reference points to a part that exists.
    /// </summary>
    private void IsDelimiter()
    {
        for (int i = 0; i < Globals.y7e9469b80b8f4b0f80e939f29f7ef44a.Count; i++)
        {
            string id = TimelineCachePath(i);
            fWriter.ExistsAsync(id, "application/vnd.ms-excel.timelineCache+xml");
            fWriter.Keypad2(TXlsxNamespaces.Group.ToString(), "http://schemas.microsoft.com/office/2011/relationships/timelineCache");
            fWriter.ParseString(Globals.y7e9469b80b8f4b0f80e939f29f7ef44a[i]);
        }
    }

    /// <summary>
    /// The index is 1-based with no offset, so index 0 gives timelineCache1.xml.
    /// </summary>
    private static string TimelineCachePath(int index)
    {
        return "/xl/timelineCaches/timelineCache" + (index + 1).ToString(CultureInfo.InvariantCulture) + ".xml";
    }

    /// <summary>
    /// Writes the stored bytes as /userCustomization/customUI.xml, together with its relationship,
    /// only when those bytes are non-null.
    /// </summary>
    private void EndChange()
    {
        if (Globals.c09558d192e1841598bcb232a28e4ac38 == null)
            return;

        fWriter.FindFnFor("", "/userCustomization/customUI.xml", Person.UriRouter, "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization");
        var stream = fWriter.ReadByName("/userCustomization/customUI.xml", "application/xml");
        stream.Write(Globals.c09558d192e1841598bcb232a28e4ac38, 0, Globals.c09558d192e1841598bcb232a28e4ac38.Length);
    }

    /// <summary>
    /// Passes each entry of a non-null array to PushWrapped. A null array writes nothing.
    /// </summary>
    private void GoForward()
    {
        if (Globals.EventJson == null) return;
        for (int i = 0; i < Globals.EventJson.Length; i++)
            fWriter.PushWrapped("", Globals.EventJson[i], true);
    }

    /// <summary>
    /// Works like GoForward, but passes TXlsxNamespaces.Group as the first argument instead of an
    /// empty string.
    /// </summary>
    private void GetMaxSize()
    {
        if (Globals.u7c9f35d280dd48aa947f2b4015c4423f == null) return;
        for (int i = 0; i < Globals.u7c9f35d280dd48aa947f2b4015c4423f.Length; i++)
            fWriter.PushWrapped(TXlsxNamespaces.Group.ToString(), Globals.u7c9f35d280dd48aa947f2b4015c4423f[i], true);
    }

    private void ScaleScalar()
    {
        if (Globals.i48ac716df117406fa83cb26914cf1def == null) return;
        for (int i = 0; i < Globals.i48ac716df117406fa83cb26914cf1def.Length; i++)
            fWriter.PushWrapped("", Globals.i48ac716df117406fa83cb26914cf1def[i], true);
    }

    /// <summary>
    /// Writes each custom XML part. An item without a stored name gets a generated name, numbered
    /// from CustomXmlParts.f9f3e3722f57b414687b44910c272c92d plus 1, while an item with a name uses
    /// no number. For example, with a base of 2, the first two unnamed items become item3.xml and
    /// item4.xml.
    /// </summary>
    private void SetStaticType()
    {
        int gotData = -1;

        // next starts at -1 and is set to the same base as gotData at the first unnamed item.
        // Properties without a name that come before that point therefore count up from -1, so the
        // first becomes itemProps0.xml.
        int next = gotData;
        foreach (var xi in Globals.CustomXmlParts)
        {
            if (xi.y26681680a2fe4382a4f1aade383e6638 == null)
            {
                if (gotData < 0)
                {
                    gotData = Globals.CustomXmlParts.f9f3e3722f57b414687b44910c272c92d;
                    next = gotData;
                }

                gotData++;
            }

            string itemName = xi.y26681680a2fe4382a4f1aade383e6638 ?? ("/customXml/item" + gotData.ToString(CultureInfo.InvariantCulture) + ".xml");

            var stream = fWriter.ReadByName(itemName, "application/xml");
            fWriter.Keypad2(TXlsxNamespaces.Group.ToString(), fNamespaces.NormalPosition);
            stream.Write(xi.ac32d90fe319f49edab875042d6c17179, 0, xi.ac32d90fe319f49edab875042d6c17179.Length);

            // next is passed by reference, so properties numbers keep rising across all items
            // instead of starting again for each part.
            WriteCustomXmlProps(itemName, ref next, xi);
        }
    }

    /// <summary>
    /// propIndex is raised only for property parts without a name, and it is raised before the name
    /// is built. For example, with a base of 2, the first such part is itemProps3.xml. The
    /// relationship is attached with itemName as its first argument, where other calls pass
    /// TXlsxNamespaces.Group.
    /// </summary>
    private void WriteCustomXmlProps(string itemName, ref int propIndex, TCustomXmlPartData item)
    {
        foreach (var xm in item.dbd3bab55f8534be890090e00cd26e515)
        {
            if (xm.f9bc6aba66a30482e8869446b15c8d9e9 == null)
                propIndex++;

            string itemProp = xm.f9bc6aba66a30482e8869446b15c8d9e9 ?? ("/customXml/itemProps" + propIndex.ToString(CultureInfo.InvariantCulture) + ".xml");

            fWriter.ExistsAsync(itemProp, "application/vnd.openxmlformats-officedocument.customXmlProperties+xml");
            fWriter.Keypad2(itemName, fNamespaces.OldAuthors);
            fWriter.ParseString(xm.n4ebe17c1196a47818b8d07c1b11a6d9a);
        }
    }

    /// <summary>
    /// Writes each custom data properties part under its own stored name, with no generated
    /// numbering, followed by the entries that belong to it.
    /// </summary>
    private void SelectOverload()
    {
        foreach (var xi in Globals.WriteFloat)
        {
            var stream = fWriter.ReadByName(xi.y26681680a2fe4382a4f1aade383e6638, "application/vnd.ms-excel.customDataProperties+xml");
            fWriter.Keypad2(TXlsxNamespaces.Group.ToString(), "http://schemas.microsoft.com/office/2007/relationships/customDataProps");
            stream.Write(xi.ac32d90fe319f49edab875042d6c17179, 0, xi.ac32d90fe319f49edab875042d6c17179.Length);
            WriteCustomDataProps(xi);
        }
    }

    /// <summary>
    /// For each entry, GetSpanSafe registers a customData relationship under the entry's stored
    /// name, and AddRow then receives that name and two of the entry's fields.
    /// </summary>
    private void WriteCustomDataProps(TCustomXmlPartData item)
    {
        foreach (var xm in item.dbd3bab55f8534be890090e00cd26e515)
        {
            fWriter.GetSpanSafe(xm.f9bc6aba66a30482e8869446b15c8d9e9, Person.UriRouter, "http://schemas.microsoft.com/office/2007/relationships/customData");
            fWriter.AddRow(xm.f9bc6aba66a30482e8869446b15c8d9e9, xm.sca9268951a774d7c801d645126653eba, xm.m59ee0198e0064a95b8c7531faf66f5ff);
        }
    }

    /// <summary>
    /// Writes nothing when the unique string count is zero, so no shared strings part is created.
    /// count comes from GetSpan, while uniqueCount comes from the table's own unique total.
    /// </summary>
    internal void ProcessQueue()
    {
        if (Globals.SharedStrings.s42c4b15053324256b9aa4eb0b731f6c1 == 0) return;
        fWriter.ExistsAsync(TXlsxNamespaces.AllowMutiple.ToString(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml");
        fWriter.Keypad2(TXlsxNamespaces.Group.ToString(), fNamespaces.Watch);

        bool reverse = false;
        Globals.SharedStrings.GetSpan(reverse, out var count, out var e, out var array);
        fWriter.UnboundType("sst", false);
        fWriter.CreateForm("count", count);
        fWriter.WhatIWantToDo("uniqueCount", Globals.SharedStrings.s42c4b15053324256b9aa4eb0b731f6c1);

        WriteSharedStrings(e, array);

        fWriter.GetLocals();
    }

    /// <summary>
    /// The array is used when GetSpan supplies one. Otherwise the enumerator is reset and walked
    /// from its start, so strings it has already moved past are not skipped. Put runs once after
    /// every string has been written.
    /// </summary>
    private void WriteSharedStrings(IEnumerator<TSharedString> enumerator, TSharedString[] strings)
    {
        if (strings != null)
        {
            foreach (var rs in strings)
            {
                PostCombo(rs);
            }
        }
        else
        {
            enumerator.Reset();
            while (enumerator.MoveNext())
                PostCombo(enumerator.Current);
        }
        Put();
    }
}
#nullable restore
