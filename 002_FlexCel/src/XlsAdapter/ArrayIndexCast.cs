/*
 * Holds one workbook custom XML part as raw bytes plus a list of property entries, and converts
 * between that stored form and a TCustomXmlPart. The public constructor encodes the XML text and
 * builds one datastoreItem property entry with CreateItemEx. TaggedWarning goes the other way: it
 * parses the first entry with GetItemIdAndXml to get the item id and schema URIs, and decodes the
 * bytes with Detect. The internal constructor keeps the bytes and part path as given, with an
 * empty entry list.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Xml;
using System.Text;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A custom xml part for a workbook.
	/// </summary>
	internal class ArrayIndexCast
	{
		/// <summary>
		/// Raw bytes of the part's XML; GetFile produces them and Detect decodes them back to text.
		/// </summary>
		internal byte[] HeaderNames;
		/// <summary>
		/// Part path, null for parts built from a Guid; LabelStatement.LetKeyword reads its file
		/// name to find the highest itemN index.
		/// </summary>
		internal string FConstant;
		/// <summary>
		/// Property entries. Only the first is parsed by GetItemIdAndXml, and
		/// LabelStatement.LetKeyword scans each entry's Refanytype for itemPropsN names.
		/// </summary>
		internal List<ObjectData> Endfinally;


		internal ArrayIndexCast(string nameSpace, byte[] data)
		{
			this.FConstant = nameSpace;
			this.HeaderNames = data;
			Endfinally = new List<ObjectData>();
		}

		/// <summary>
		/// Creates a new CustomXmlPart
		/// </summary>
		/// <param name="itemId">The guid to use for this part.</param>
		/// <param name="underlyingXml">An XML string with the data for this part.</param>
		/// <param name="schemaRefs">The array of schemaRefs used on this XML. Note that if you parse the XML and add all schemaRefs
		/// the order they will be serialized may be different, so in most cases you should use this constructor
		/// to pass an array of the schemaRefs.</param>
		public ArrayIndexCast(System.Guid itemId, string underlyingXml,  String[] schemaRefs, DMDSLBase defs)
		{
			HeaderNames = GetFile(underlyingXml);
			FConstant = null;
			Endfinally = new List<ObjectData>();
			ObjectData hxp = new ObjectData(null, CreateItemEx(itemId, schemaRefs, defs));
			Endfinally.Add(hxp);
		}


		/// <summary>
		/// Serializes a datastoreItem element with prefix ds in the defs.IsShadowing namespace, the
		/// id in braced "B" form and one schemaRef per uri. A null array still yields an empty
		/// schemaRefs element.
		/// </summary>
		private string CreateItemEx(System.Guid itemId, String[] schemaRefs, DMDSLBase defs)
		{
			StringBuilder sb = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new System.Text.UTF8Encoding(false);
			settings.OmitXmlDeclaration = true;
			using (XmlWriter writer = XmlWriter.Create(sb, settings))
			{
				writer.WriteStartDocument(false);
				writer.WriteStartElement("ds", "datastoreItem", defs.IsShadowing);

				writer.WriteAttributeString("ds", "itemID", defs.IsShadowing, itemId.ToString("B"));
				writer.WriteStartElement("ds", "schemaRefs", defs.IsShadowing);
				if (schemaRefs != null)
				{
					for (int i = 0; i < schemaRefs.Length; i++)
					{
						writer.WriteStartElement("ds", "schemaRef", defs.IsShadowing);
						writer.WriteAttributeString("ds", "uri", defs.IsShadowing, schemaRefs[i]);
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			return sb.ToString();
		}

		internal string Detect()
		{
			int count;
			// OnClicked returns the encoding and, through count, how many leading bytes to skip;
			// only the bytes after that offset are decoded.
			return UShortConstant.OnClicked(HeaderNames, new System.Text.UTF8Encoding(false), out count).GetString(HeaderNames, count, HeaderNames.Length - count);
		}

		private static byte[] GetFile(string xml)
		{
			// JobUnscheduled may rewrite xml through ref, so the returned encoding is applied to
			// the updated string.
			return UShortConstant.JobUnscheduled(ref xml, new System.Text.UTF8Encoding(false)).GetBytes(xml);
		}

		internal TCustomXmlPart TaggedWarning()
		{
			Guid itemId;
			string[] schemaRefs;
			// This parse runs first, and the new TCustomXmlPart is built from the id and schema
			// list it yields.
			GetItemIdAndXml(out itemId, out schemaRefs);
			return new TCustomXmlPart(itemId, Detect(), schemaRefs);
		}

		private void GetItemIdAndXml(out System.Guid itemId, out string[] schemaRefs)
		{
			// These are the results when there are no entries or the root is not datastoreItem: a
			// fresh random id and null schemaRefs.
			itemId = Guid.NewGuid();
			schemaRefs = null;
			if (Endfinally.Count == 0)
				return;

			string itemEx = Endfinally[0].EventCreated;
			List<string> schemaRefList = new List<string>();
			using (StringReader sr = new StringReader(itemEx))
			using (XmlReader reader = TXlsxValueAxis.FlushAll(sr))
			{
				reader.Read();
				if (reader.LocalName != "datastoreItem") return; //invalid.
				// The purl namespace is tried first, then the 2006 one. new Guid throws
				// FormatException when the attribute is not a valid GUID.
				string s = reader.GetAttribute("itemID", "http://purl.oclc.org/ooxml/officeDocument/customXml");
				if (s == null)
					s = reader.GetAttribute("itemID", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");

				if (s != null) itemId = new System.Guid(s);
				reader.Read();
				while (!reader.EOF)
				{
					if (reader.LocalName == "schemaRefs") ReadSchemaRefs(reader, schemaRefList);
					else reader.ReadOuterXml();
				}
			}
			// This line is only reached once the root was accepted, so schemaRefs is non-null here
			// even when it is empty.
			schemaRefs = schemaRefList.ToArray();
		}

		/// <summary>
		/// Expects the reader on the schemaRefs start tag. It collects each non-empty uri attribute
		/// in document order, skips other children whole, and ends past the closing schemaRefs tag;
		/// an empty element is consumed and adds nothing.
		/// </summary>
		private void ReadSchemaRefs(XmlReader reader, List<string> schemaRefs)
		{
			if (reader.IsEmptyElement)
			{
				reader.ReadOuterXml();
				return;
			}
			reader.Read();
			while (!reader.EOF && reader.LocalName != "schemaRefs")
			{
				if (reader.LocalName == "schemaRef")
				{
					string s = reader.GetAttribute("uri", "http://purl.oclc.org/ooxml/officeDocument/customXml");
					if (s == null)
						s = reader.GetAttribute("uri", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");
					if (!string.IsNullOrEmpty(s))
						schemaRefs.Add(s);
					reader.ReadOuterXml();
				}
				else
					reader.ReadOuterXml();
			}
			reader.Read();
		}
	}
}
