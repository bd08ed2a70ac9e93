/*
 * Reads workbook package content found through Open XML relationship type URIs: custom XML parts
 * with their item properties, custom UI, web extension task panes and the VBA project. IfPost
 * first resets the target list, then builds one TCustomXmlPartData for each customDataProps
 * result. For each of these it calls SmartParse, which fills that data's item list from the
 * customData results. ConsAddsAtEnd builds a TSheetPageSetup from the children of the current
 * element. The small classes at the end hold data: a record that writes nothing, a byte array with
 * a string and a path, and a font paired with an int.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

internal partial class TXlsxReader : InstanceProxy
{
    private void BeginCreate(TCustomXmlPartData order)
    {
        // A null result means there is nothing to read, and order is left unchanged.
        var parts = reader.TestAddressOf(queryClause.OldAuthors);
        if (parts == null)
        {
            return;
        }

        foreach (var package in parts)
        {
            // Each entry is read with ReadInto and then CreateFrom. The XmlAndJson result is
            // stored with the entry as a new item.
            reader.ReadInto(package, queryClause.EmailTypeUri);
            reader.CreateFrom();
            order.dbd3bab55f8534be890090e00cd26e515.Add(
                new TCustomXmlItemProps(package, reader.XmlAndJson()));
        }
    }

    internal void IfPost(TCustomXmlPartList album)
    {
        // ResumeTrigger runs on album before any lookup, even when no customDataProps entries are
        // found.
        album.ResumeTrigger();
        reader.AskToCancel(out bool p1, out bool p2);
        var exactMatches = reader.TestAddressOf("http://schemas.microsoft.com/office/2007/relationships/customDataProps");
        if (exactMatches == null)
        {
            return;
        }

        foreach (var package in exactMatches)
        {
            // The object returned by IsNotHidden receives the customData items, not the one passed
            // in. ReadInto is called with null before SmartParse runs.
            var package1 = reader.AsWrite(package, out var headerXml);
            var package2 = album.IsNotHidden(
                new TCustomXmlPartData(package, package1));
            reader.ReadInto(package, null);
            SmartParse(package2);
        }
    }

    private void SmartParse(TCustomXmlPartData order)
    {
        // Each customData entry becomes an item holding the entry, the AsWrite result and the name
        // from its out parameter.
        var exactMatches =
            reader.TestAddressOf("http://schemas.microsoft.com/office/2007/relationships/customData");
        if (exactMatches == null)
        {
            return;
        }

        foreach (var package in exactMatches)
        {
            var package1 = reader.AsWrite(package, out var name);
            order.dbd3bab55f8534be890090e00cd26e515.Add(
                new TCustomXmlItemProps(package, package1, name));
        }
    }

    internal void BodyAsXml(TWorkbookGlobals index)
    {
        // The index argument is not used. Until CreateFrom returns false, each step calls
        // OpenIdSelector and XmlAndJson and keeps neither result.
        reader.EditableRoot();
        while (reader.CreateFrom())
        {
            reader.OpenIdSelector();
            reader.XmlAndJson();
        }
    }

    internal void SetWriteRoles(TWorkbookGlobals index)
    {
        // The userCustomization type is passed with an empty first argument and two zeros, and the
        // result is stored on index.
        index.c09558d192e1841598bcb232a28e4ac38 =
            reader.OnSuspending(
                "", "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization", 0, 0);
    }

    internal void ParseFilters(TWorkbookGlobals index)
    {
        index.EventJson = reader.EndResize(
            "", "http://schemas.microsoft.com/office/2011/relationships/webextensiontaskpanes");
    }

    internal void StartOf(TWorkbookGlobals index)
    {
        index.u7c9f35d280dd48aa947f2b4015c4423f =
            reader.EndResize(
                reader.l22fcea3608df4cefa2260ed536c0c4eb, TXlsxNamespaces.AttrRe);
    }

    internal void Donate(TWorkbookGlobals index)
    {
        // The array combines the customDataProps, userCustomization, vbaProject and
        // webextensiontaskpanes types used elsewhere in this class with core properties and five
        // queryClause values.
        index.i48ac716df117406fa83cb26914cf1def = reader.WriteEndArray(
            "",
            new[]
            {
                queryClause.NextFireTime,
                "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties",
                queryClause.StdErr,
                queryClause.SwitchProxy,
                "http://schemas.microsoft.com/office/2007/relationships/customDataProps",
                "http://schemas.microsoft.com/office/2006/relationships/vbaProject",
                "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization",
                queryClause.ExistingUrls,
                queryClause.NormalPosition,
                "http://schemas.microsoft.com/office/2011/relationships/webextensiontaskpanes"
            });
    }

    internal void UpdateFiles()
    {
        var box = reader.EndResize(
            reader.l22fcea3608df4cefa2260ed536c0c4eb,
            "http://schemas.microsoft.com/office/2006/relationships/vbaProject");
        xls.PrintModifiers(box);
    }

    internal void Error1599()
    {
        // Nothing happens when DoNotWrap is null.
        if (DoNotWrap != null)
        {
            DoNotWrap.IsValidUri();
        }
    }

    internal override FlexCel.Core.ClientType OnToolRemoved()
    {
        return context;
    }

    internal override TSheetPageSetup ConsAddsAtEnd()
    {
        var result = new TSheetPageSetup();
        // For an empty element, CreateFrom is called once and the default TSheetPageSetup is
        // returned.
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return result;
        }

        // UpdateTab is tested against this token to end the loop. If CreateFrom then returns
        // false, the defaults are returned.
        string targetType = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return result;
        }

        while (!reader.UpdateTab(targetType))
        {
            switch (reader.OpenIdSelector())
            {
                case "headerFooter":
                    SerializeStack(result);
                    break;

                case "pageMargins":
                    // StubPipeline receives the four names l, t, r and b along with result.
                    StubPipeline(result, "l", "t", "r", "b");
                    break;

                case "pageSetup":
                    GetMagnitude(result);
                    break;

                default:
                    // Any child other than the three named cases goes to XmlAndJson and is not
                    // parsed.
                    reader.XmlAndJson();
                    break;
            }
        }

        return result;
    }

    internal override void GetValueText(FlexCel.Core.TObjectProperties properties)
    {
        // Passes null for the first two arguments and forwards properties to helper.
        helper.SetServiceName(null, null, properties);
    }

    internal override void OnCanceled(TSheet list, int index,
        string name, SparkleBackend backend)
    {
        // Forwards all four arguments unchanged to helper.
        helper.IsBetterMatch(list, index, name, backend);
    }
}

/// <summary>
/// A record that writes nothing and reports zero sizes and a zero record id. Copying uses
/// MemberwiseClone, which is shallow, so a copy shares any referenced objects.
/// </summary>
internal class EventReference : TBaseRecord
{
    protected override TBaseRecord DoCopy(TCopyContext workflow)
    {
        return (TBaseRecord)this.MemberwiseClone();
    }

    internal override void SaveToStream(IXlsStreamWriter alias, TSaveData applicable, int value)
    {
    }

    internal override int TotalStreamSize()
    {
        return 0;
    }

    internal override int TotalDataSize()
    {
        return 0;
    }

    internal override int RecordId
    {
        get
        {
            return 0;
        }
    }
}

internal class ArrayForeach
{
    internal byte[] Contents;

    internal string Hash;

    internal FlexCel.Core.LeafVFTPath Schema;

    /// <summary>
    /// Stores the arguments as given; the byte array reference is kept rather than copied.
    /// </summary>
    public ArrayForeach(byte[] input, string fullName, FlexCel.Core.LeafVFTPath originalEntry)
    {
        Contents = input;
        Hash = fullName;
        Schema = originalEntry;
    }
}

internal class SomeEnum
{
    internal global::FlexCel.Core.TFlxFont Banswernum;
    internal int I;
}
