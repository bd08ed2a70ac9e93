/*
 * Holds a custom XML part as UTF-8 bytes, together with a list of PanTool items whose first entry
 * carries the part's datastore properties document. The Guid constructor goes from data to part:
 * it encodes the content and builds that properties document from the ID and schema URIs.
 * ValidateLogOn goes the other way: it decodes Content and parses the ID and schema list back out
 * of the first item into a TCustomXmlPart.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using FlexCel.Core;
using System.Text;

namespace FlexCel.XlsAdapter
{
	internal class PerfUtils
	{
		internal byte[] Content;
		internal string UserElectronicToken;
		internal List<PanTool> Items;

		/// <summary>
		/// Stores the bytes as given and starts with no items.
		/// </summary>
		internal PerfUtils(string userElectronicToken, byte[] content)
		{
			UserElectronicToken = userElectronicToken;
			this.Content = content;
			Items = new List<PanTool>();
		}


		public PerfUtils(Guid customXmlId, string content, string[] schemas, ObjectWriter archive)
		{
			this.Content = GetNextHi(content);
			this.UserElectronicToken = null;
			Items = new List<PanTool>();
			PanTool ci = new PanTool(null, BuildSchema(customXmlId, schemas, archive));
			Items.Add(ci);
		}


		/// <summary>
		/// Output shape: a ds:datastoreItem element with itemID in braced "B" form, holding
		/// ds:schemaRefs with one ds:schemaRef per URI; the namespace comes from zip.InsertLock.
		/// Null schemas give an empty schemaRefs element.
		/// </summary>
		private string BuildSchema(Guid guid, string[] schemas, ObjectWriter zip)
		{
			StringBuilder result = new StringBuilder();
			XmlWriterSettings xsSettings = new XmlWriterSettings();
			xsSettings.Encoding = new UTF8Encoding(false);
			xsSettings.OmitXmlDeclaration = true;
			using (XmlWriter xw = XmlWriter.Create(result, xsSettings))
			{
				xw.WriteStartDocument(false);

				xw.WriteStartElement("ds", "datastoreItem", zip.InsertLock);
				xw.WriteAttributeString("ds", "itemID", zip.InsertLock, guid.ToString("B"));

				xw.WriteStartElement("ds", "schemaRefs", zip.InsertLock);

				if (schemas != null)
				{
					for (int i = 0; i < schemas.Length; i++)
					{
						xw.WriteStartElement("ds", "schemaRef", zip.InsertLock);
						xw.WriteAttributeString("ds", "uri", zip.InsertLock, schemas[i]);
						xw.WriteEndElement();
					}
				}
				xw.WriteEndElement();

				xw.WriteEndElement();

				xw.WriteEndDocument();
			}

			return result.ToString();
		}

		internal string ReadSingle()
		{
			int preambleSize;
			// The preamble size reported with the encoding is skipped, so a byte order mark never
			// becomes part of the returned text.
			return DeviceHelpers.TestMinUtc(Content, new UTF8Encoding(false), out preambleSize).GetString(Content, preambleSize, Content.Length - preambleSize);
		}

		private static byte[] GetNextHi(string s)
		{
			return DeviceHelpers.PutBuffer(ref s, new UTF8Encoding(false)).GetBytes(s);
		}

		internal TCustomXmlPart ValidateLogOn()
		{
			Guid guid;
			string[] schemas;
			GetRuleSet(out guid, out schemas);
			return new TCustomXmlPart(guid, ReadSingle(), schemas);
		}

		private void GetRuleSet(out Guid id, out string[] schemaNs)
		{
			// A fresh random Guid and null schemas are the results when there are no items, when
			// the root is not datastoreItem, or when itemID is missing.
			id = Guid.NewGuid();
			schemaNs = null;
			if (Items.Count == 0) return;
			string schema = Items[0].StopOnEof;

			List<string> l = new List<string>();
			using (StringReader sr = new StringReader(schema))
			using (XmlReader xr = global::FlexCel.XlsAdapter.Content.FindOrderPage(sr))
			{
				xr.Read();
				if (xr.LocalName != "datastoreItem") return;
				// The strict namespace is tried first, then the transitional one.
				string itemID = xr.GetAttribute("itemID", "http://purl.oclc.org/ooxml/officeDocument/customXml");
				if (itemID == null) itemID = xr.GetAttribute("itemID", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");
				if (itemID != null) 
				{ 
					// An itemID that is not a valid Guid string makes the Guid constructor throw a
					// FormatException.
					id = new Guid(itemID);
				}
				xr.Read();
				// ValidateCurrent consumes a whole schemaRefs element; any other node is skipped
				// with ReadOuterXml, so each pass moves the reader forward.
				while (!xr.EOF)
				{
					if (xr.LocalName == "schemaRefs")
					{
						ValidateCurrent(xr, l);
					}
					else
					{
						xr.ReadOuterXml();
					}
				}
			}
			schemaNs = l.ToArray();
		}

		private void ValidateCurrent(XmlReader xr, List<string> l)
		{
			// An empty schemaRefs has no end tag, so it is skipped whole rather than entered.
			if (xr.IsEmptyElement)
			{
				xr.ReadOuterXml();
				return;
			}

			xr.Read();
			while (!xr.EOF && xr.LocalName != "schemaRefs")
			{
				if (xr.LocalName == "schemaRef")
				{

					string s = xr.GetAttribute("uri", "http://purl.oclc.org/ooxml/officeDocument/customXml");
					if (s == null) s = xr.GetAttribute("uri", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");
					// A schemaRef with a missing or empty uri is ignored.
					if (!string.IsNullOrEmpty(s))
					{
						l.Add(s);
					}
					xr.ReadOuterXml();
				}
				else
				{
					xr.ReadOuterXml();
				}
			}
			// Steps past the closing schemaRefs tag.
			xr.Read();
		}
	}
}
