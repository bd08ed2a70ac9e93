/*
 * Keeps one custom XML part as bytes plus a list of property entries, and converts between that
 * and a TCustomXmlPart. The public constructor encodes the text and builds a datastoreItem
 * properties document holding the part's GUID and schema URIs. GetThisValue goes the other way: it
 * decodes the bytes with CreateHash and parses the first entry back into an id and a URI array
 * through NewDate and ComputeCtor.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
using ExcelInternal;
using ExcelInternal.Constants;

	internal class AggregateType
	{
		internal byte[] Int32Null;
		internal string Level4;
		/// <summary>
		/// Only index 0 is ever read; when the list is empty NewDate returns a fresh GUID and no
		/// schema URIs.
		/// </summary>
		internal List<DockDelegate> TypeUsageCount;

		internal AggregateType(string RequestOptions, byte[] IsCharSetAuto)
		{
			Level4 = RequestOptions;
			Int32Null = IsCharSetAuto;
			TypeUsageCount = new List<DockDelegate>();
		}

		public AggregateType(Guid ActiveText, string IsZeroInteger, string[] EventParsing, MiscExtensions SpanColor)
		{
			Int32Null = CreateTextMap(IsZeroInteger);	

			Level4 = null;	
			TypeUsageCount = new List<DockDelegate>();
			DockDelegate pa = new DockDelegate(null, ModeKindTest(ActiveText, EventParsing, SpanColor));
			TypeUsageCount.Add(pa);
		}	


		/// <summary>
		/// Builds XML such as &lt;ds:datastoreItem
		/// ds:itemID="{guid}"&gt;&lt;ds:schemaRefs&gt;&lt;ds:schemaRef
		/// ds:uri="..."/&gt;&lt;/ds:schemaRefs&gt;&lt;/ds:datastoreItem&gt;, where format "B" puts
		/// the GUID in braces; a null URI array gives an empty schemaRefs element.
		/// </summary>
		string ModeKindTest(Guid StartYear, string[] Greeting, MiscExtensions AsBsonValue)
		{
			StringBuilder sb = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new UTF8Encoding(false);
			// With the declaration omitted, WriteStartDocument emits nothing, so the string starts
			// at the root element.
			settings.OmitXmlDeclaration = true;
			using (XmlWriter w = XmlWriter.Create(sb, settings))
			{
				w.WriteStartDocument(false);

				w.WriteStartElement("ds", "datastoreItem", AsBsonValue.COMMITTING);

				w.WriteAttributeString("ds", "itemID", AsBsonValue.COMMITTING, StartYear.ToString("B"));

				w.WriteStartElement("ds", "schemaRefs", AsBsonValue.COMMITTING);
				if (Greeting != null)
				{
					for (int i = 0; i < Greeting.Length; i++)
					{
						w.WriteStartElement("ds", "schemaRef", AsBsonValue.COMMITTING);
						w.WriteAttributeString("ds", "uri", AsBsonValue.COMMITTING, Greeting[i]);
						w.WriteEndElement();
					}
				}
				w.WriteEndElement(); //schemaRefs

				w.WriteEndElement(); //datastoreItem
				w.WriteEndDocument();
			}
			return sb.ToString();
		}


		internal string CreateHash()
		{
			return ProcessOutput.PutExpires(Int32Null, Encoding.UTF8).GetString(Int32Null, 0, Int32Null.Length);
		}

		private static byte[] CreateTextMap(string ClassName)
		{
			return ProcessOutput.ShouldSwitch(ref ClassName, Encoding.UTF8).GetBytes(ClassName);
		}

		internal TCustomXmlPart GetThisValue()
		{
			Guid id;
			string[] schemaRefs;
			NewDate(out id, out schemaRefs);

			return new TCustomXmlPart(id, CreateHash(), schemaRefs);
		}


		/// <summary>
		/// Starts from a new random GUID and null URIs, and keeps them if the list is empty or the
		/// root is not datastoreItem.
		/// </summary>
		private void NewDate(out Guid KnownKeys, out string[] WatermarkColor)
		{
			KnownKeys = Guid.NewGuid();
			WatermarkColor = null;

			if (TypeUsageCount.Count == 0) return;
			string data = TypeUsageCount[0].ObjectList;
			List<string> uris = new List<string>();

			using (StringReader sr = new StringReader(data))
			using (XmlReader xr = SsaVariable.FindBundle(sr))
			{
				xr.Read();
				if (xr.LocalName != "datastoreItem") return;
				string val = xr.GetAttribute("itemID", "http://purl.oclc.org/ooxml/officeDocument/customXml");
				// The strict namespace is tried first, then the transitional one.
				if (val == null) val = xr.GetAttribute("itemID", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");
				if (val != null) 
					KnownKeys = new Guid(val);

				xr.Read();

				// Elements other than schemaRefs are skipped whole with ReadOuterXml, which also
				// advances the reader.
				while (!xr.EOF)
				{
					if (xr.LocalName =="schemaRefs") 
						ComputeCtor(xr, uris);
					else
						xr.ReadOuterXml();
				}
			}

			WatermarkColor = uris.ToArray();
		}


		/// <summary>
		/// Collects non-empty uri attributes of schemaRef children up to the closing schemaRefs
		/// tag, then steps past that tag; an empty &lt;schemaRefs/&gt; is consumed in one call and
		/// adds nothing.
		/// </summary>
		private void ComputeCtor(XmlReader UncheckedToken, List<string> SomeBoolean)
		{
			if (UncheckedToken.IsEmptyElement)
			{
				UncheckedToken.ReadOuterXml();
				return;
			} 

			UncheckedToken.Read();
			while (!UncheckedToken.EOF && UncheckedToken.LocalName != "schemaRefs")
			{
				if (UncheckedToken.LocalName == "schemaRef")
				{
					string val = UncheckedToken.GetAttribute("uri", "http://purl.oclc.org/ooxml/officeDocument/customXml");
					if (val == null) val = UncheckedToken.GetAttribute("uri", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");

					if (!string.IsNullOrEmpty(val)) SomeBoolean.Add(val);
					UncheckedToken.ReadOuterXml();
				}
				else
					UncheckedToken.ReadOuterXml();
			}
			UncheckedToken.Read();
		}
	}
}
