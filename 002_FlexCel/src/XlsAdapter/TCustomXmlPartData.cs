/*
 * TCustomXmlPartData stores a custom XML part's bytes and path together with its item-properties
 * entries. Its new-part constructor encodes the text and builds a datastoreItem properties XML
 * holding an item ID and the schema URIs. DeleteEmail goes the other way: it decodes the bytes and
 * reads the first properties entry back into an item ID and schema list, then builds a
 * TCustomXmlPart. TCustomXmlPartList keeps these parts in order, and HighestIndex finds the
 * largest number used in "itemN" and "itemPropsN" file names.
 */
using System.Collections;
using FlexCel.Core;
using System.Collections.Generic;
using FlexCel.XlsAdapter;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Xml;

namespace FlexCel.XlsAdapter {
/// <summary>
/// One custom XML part. DeleteEmail reads only Properties[0] of its properties list.
/// </summary>
internal class TCustomXmlPartData
{
    /// <summary>
    /// Encoded text of the part. GetMaximaPair decodes it from the offset that CodeValueDto.Rename
    /// returns.
    /// </summary>
    internal byte[] XmlData;
    /// <summary>
    /// Null for parts built in memory; HighestIndex ignores null paths.
    /// </summary>
    internal string PartPath;
    internal List<TCustomXmlItemProps> Properties;

    #region Members used under their hash names
    // Each stands for the field named in its body.
    internal List<TCustomXmlItemProps> dbd3bab55f8534be890090e00cd26e515 { get { return Properties; } }
    internal byte[] ac32d90fe319f49edab875042d6c17179 { get { return XmlData; } }
    internal string y26681680a2fe4382a4f1aade383e6638 { get { return PartPath; } }
    #endregion

    // Constructor for a CustomPart but without initialization of the CustomProperty part.
    internal TCustomXmlPartData(string path, byte[] data)
    {
        PartPath = path;
        XmlData = data;
        Properties = new List<TCustomXmlItemProps>();
    }

    //Constructor for a new one.
    public TCustomXmlPartData(Guid itemId, string partStr, string[] schemaUris, TXlsxNamespaces bai)
    {
        XmlData = AppendArgument(partStr);
        PartPath = null;
        Properties = new List<TCustomXmlItemProps>();
        TCustomXmlItemProps p = new TCustomXmlItemProps(null, ForwardEmail(itemId, schemaUris, bai));
        Properties.Add(p);
    }

    /// <summary>
    /// Builds the properties XML as a string. OmitXmlDeclaration makes WriteStartDocument emit no
    /// XML declaration.
    /// </summary>
    private string ForwardEmail(Guid itemId, string[] schemaUris, TXlsxNamespaces bai) 
    {
        StringBuilder sb = new StringBuilder();
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = new UTF8Encoding(false);
        settings.OmitXmlDeclaration = true;

        using (XmlWriter xw = XmlWriter.Create(sb, settings))
        {
            xw.WriteStartDocument(false);
            xw.WriteStartElement("ds", "datastoreItem", bai.Queryable);
            // The "B" format puts braces around the hyphenated GUID.
            xw.WriteAttributeString("ds", "itemID", bai.Queryable, itemId.ToString("B"));
            xw.WriteStartElement("ds", "schemaRefs", bai.Queryable);
            // A null array still produces an empty schemaRefs element, which FirstReadMore
            // consumes through IsEmptyElement.
            if (schemaUris != null)
            {
                for (int i = 0; i < schemaUris.Length; i++)
                {
                    xw.WriteStartElement("ds", "schemaRef", bai.Queryable);
                    xw.WriteAttributeString("ds", "uri", bai.Queryable, schemaUris[i]);
                    xw.WriteEndElement();
                }
            }

            // Closes schemaRefs and then datastoreItem.
            xw.WriteEndElement();
            xw.WriteEndElement();
            xw.WriteEndDocument();
        }
        return sb.ToString();
    }

    /// <summary>
    /// Decodes XmlData with the encoding CodeValueDto.Rename picks, given UTF-8 without BOM. Bytes
    /// before the returned offset are left out of the string.
    /// </summary>
    internal string GetMaximaPair() 
    {
        int offset;
        Encoding unicode = CodeValueDto.Rename(XmlData, new UTF8Encoding(false), out offset);
        return unicode.GetString(XmlData, offset, XmlData.Length - offset);
    }

    /// <summary>
    /// TestDateOnly takes str by ref and may change it before it is encoded with the returned
    /// encoding.
    /// </summary>
    private static byte[] AppendArgument(string str) 
    {
        Encoding unicode = CodeValueDto.TestDateOnly(ref str, new UTF8Encoding(false));
        return unicode.GetBytes(str);
    }

    internal TCustomXmlPart DeleteEmail()
    {
        Guid itemId;
        string[] schemaUris;
        GetDefaultSize(out itemId, out schemaUris);
        return new TCustomXmlPart(itemId, GetMaximaPair(), schemaUris);
    }

    /// <summary>
    /// Starts from a fresh random GUID and null schemas, so a missing properties entry or missing
    /// itemID keeps those defaults.
    /// </summary>
    private void GetDefaultSize(out Guid itemId, out string[] schemaUris)
    {
        itemId = Guid.NewGuid();
        schemaUris = null;
        if (Properties.Count == 0) return;
        string t = Properties[0].Xml;

        List<string> schemas = new List<string>();
        using (StringReader sr = new StringReader(t))
        {
            using (XmlReader r = TOpenXmlReader.TryExecute(sr))
            {
                TOpenXmlReader.LogReplyError(r);
                // This early return leaves schemaUris null rather than an empty array, because the
                // assignment at the end is skipped.
                if (r.LocalName != "datastoreItem") return; //there won't be
                // The itemID is looked up in the strict namespace first, then in the transitional
                // one. A malformed value makes new Guid throw FormatException.
                string guidStr1 = r.GetAttribute("itemID", "http://purl.oclc.org/ooxml/officeDocument/customXml");
                if (guidStr1 == null)
                    guidStr1 = r.GetAttribute("itemID", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");
                if (guidStr1 != null)
                    itemId = new Guid(guidStr1);

                TOpenXmlReader.LogReplyError(r);
                // Each branch consumes a whole element, which moves the reader forward until EOF.
                // Only schemaRefs is inspected.
                while (!r.EOF)
                {
                    if (r.LocalName == "schemaRefs")
                    {
                        FirstReadMore(r, schemas);
                    }
                    else
                    {
                        r.ReadOuterXml();
                    }
                }
            }
        }

        schemaUris = schemas.ToArray();
    }

    /// <summary>
    /// Expects the reader on a schemaRefs start tag. The loop stops when it meets the matching end
    /// tag, and the final Read moves past it. For example, schemaRef uri values "a" and "" add only
    /// "a".
    /// </summary>
    private void FirstReadMore(XmlReader r, List<string> schemas)
    {
        if (r.IsEmptyElement) {r.ReadOuterXml(); return;}
        r.Read();

        while (!r.EOF)
        {
            if (r.LocalName == "schemaRefs")break;
            if (r.LocalName == "schemaRef")
            {
                string schemaRef = r.GetAttribute("uri", "http://purl.oclc.org/ooxml/officeDocument/customXml");
                if (schemaRef == null)
                    schemaRef = r.GetAttribute("uri", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");
                if (!String.IsNullOrEmpty(schemaRef))
                    schemas.Add(schemaRef);
                r.ReadOuterXml();
            }
            else
            {
                r.ReadOuterXml();
            }
        }
        r.Read();
    }
}

/// <summary>
/// Ordered list of custom XML parts. IsNotHidden adds a part and returns the same instance.
/// </summary>
internal class TCustomXmlPartList : IEnumerable<TCustomXmlPartData>
{
    private readonly List<TCustomXmlPartData> parts;

    public TCustomXmlPartList()
    {
        parts = new List<TCustomXmlPartData>();
    }

    public void ResumeTrigger()
    {
        parts.Clear();
    }

    public TCustomXmlPartData IsNotHidden(TCustomXmlPartData part)
    {
        parts.Add(part);
        return part;
    }

    public int Count { get { return parts.Count; } }
	
	public TCustomXmlPartData this[int index]
	{
		get { return parts[index]; }
	}

    public IEnumerator<TCustomXmlPartData> GetEnumerator()
    {
        return parts.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return parts.GetEnumerator();
    }

    /// <summary>
    /// Removes the part at the index. An index outside the list throws ArgumentOutOfRangeException.
    /// </summary>
    internal void UpdateTestPlan(int index)
    {
        parts.RemoveAt(index);
    }

    /// <summary>
    /// Example: item3.xml with itemProps5.xml gives 5. With no parts, or no numeric names, it gives
    /// 0.
    /// </summary>
    public int HighestIndex
    {
        get
        {
            int high = 0;
            for (int i = 0; i < parts.Count; i++)
            {
				if (parts[i].PartPath != null)
				{
					string partName = Path.GetFileNameWithoutExtension(parts[i].PartPath);
					high = LineDown2("item", high, partName);
				}
                for (int j = 0; j < parts[i].Properties.Count; j++)
                {
                    if (parts[i].Properties[j].PartPath != null)
                    {
                        string partName = Path.GetFileNameWithoutExtension(parts[i].Properties[j].PartPath);
                        high = LineDown2("itemProps", high, partName);
                    }
                }
            }
            return high;
        }
    }

    /// <summary>The base the writer numbers unnamed parts from (HighestIndex): the next free item number is this plus one.</summary>
    internal int f9f3e3722f57b414687b44910c272c92d { get { return HighestIndex; } }

    /// <summary>
    /// Returns the larger of high and the number after the prefix, compared case-insensitively. For
    /// prefix "item", the name "itemProps5" leaves "Props5", which fails to parse, so high is
    /// unchanged.
    /// </summary>
    private static int LineDown2(string prefix, int high, string s)
    {
        int itemPropIndex;
        if (s.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && int.TryParse(s.Substring(prefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out itemPropIndex) && itemPropIndex > high)
        {
            high = itemPropIndex;
        }

        return high;
    }
}
}
