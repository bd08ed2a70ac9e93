/*
 * Rewrites an XML fragment, replacing each markup-compatibility AlternateContent element with the
 * raw inner XML of its Fallback children and copying all other nodes unchanged. The constructor
 * runs this once and keeps the text in TheDescription. TryPutRecord drives the reader and either
 * unwraps a node or hands it to GetFirstBatch, which copies it and advances.
 */
using FlexCel.Core;
using System.Globalization;
using System.IO;
using System.Xml;

namespace FlexCel.XlsAdapter
{
	internal class LeafReal80 : FlexCel.Core.ObservedChange
	{
		internal string TheDescription;

		internal LeafReal80(string NewStartTime)
		{
			TheDescription = this.TryPutRecord(NewStartTime);
		}

		/// <summary>
		/// For a non-empty start element only the start tag is written; its end tag is copied later
		/// as a separate node.
		/// </summary>
		private static void GetFirstBatch(XmlReader BTreeMatches, XmlWriter WasProcessed)
		{
			XmlNodeType nodeType = BTreeMatches.NodeType;
			switch (nodeType)
			{
				case XmlNodeType.Element:
					{
						WasProcessed.WriteStartElement(BTreeMatches.Prefix, BTreeMatches.LocalName, BTreeMatches.NamespaceURI);
						WasProcessed.WriteAttributes(BTreeMatches, true);
						if (BTreeMatches.IsEmptyElement)
						{
							WasProcessed.WriteEndElement();
						}
						break;
					}
				case XmlNodeType.Text:
				{
					WasProcessed.WriteString(BTreeMatches.Value);
					break;
				}
				case XmlNodeType.CDATA:
				{
					WasProcessed.WriteCData(BTreeMatches.Value);
					break;
				}
				case XmlNodeType.EntityReference:
				{
					WasProcessed.WriteEntityRef(BTreeMatches.Name);
					break;
				}
				case XmlNodeType.ProcessingInstruction:
				case XmlNodeType.XmlDeclaration:
				{
					WasProcessed.WriteProcessingInstruction(BTreeMatches.Name, BTreeMatches.Value);
					break;
				}
				case XmlNodeType.DocumentType:
				{
					WasProcessed.WriteDocType(BTreeMatches.Name, BTreeMatches.GetAttribute("PUBLIC"), BTreeMatches.GetAttribute("SYSTEM"), BTreeMatches.Value);
					break;
				}
				case XmlNodeType.Comment:
				{
					WasProcessed.WriteComment(BTreeMatches.Value);
					break;
				}
				// Node types not listed, other than whitespace, write nothing, though the reader
				// still advances.
				default:
				{
					if (nodeType == XmlNodeType.Whitespace || nodeType == XmlNodeType.SignificantWhitespace)
					{
						WasProcessed.WriteWhitespace(BTreeMatches.Value);
						break;
					}
					else
					{
						break;
					}
				}
				case XmlNodeType.EndElement:
				{
					WasProcessed.WriteFullEndElement();
					break;
				}
			}
			BTreeMatches.Read();
		}

		private string TryPutRecord(string PhysicalPaths)
		{
			// Null or empty input comes back as is; input with no readable node gives an empty
			// string.
			if (string.IsNullOrEmpty(PhysicalPaths))
			{
				return PhysicalPaths;
			}
			string ConnectionIdentifier;
			using (StringReader stringReader = new StringReader(PhysicalPaths))
			{
				using (XmlReader xmlReader = PortableServer.TestPullQuery(stringReader))
				{
					using (StringWriter stringWriters = new StringWriter(CultureInfo.InvariantCulture))
					{
						// Fragment conformance without a declaration lets the output hold several
						// top-level nodes.
						XmlWriterSettings xmlWriterSetting = new XmlWriterSettings()
						{
							OmitXmlDeclaration = true,
							ConformanceLevel = ConformanceLevel.Fragment,
							CloseOutput = false
						};
						StringWriter stringWriter = stringWriters;
						using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSetting))
						{
							if (!xmlReader.Read())
							{
								return "";
							}
							do
							{
								if (xmlReader.NodeType != XmlNodeType.Element || !(xmlReader.LocalName == "AlternateContent") || !(xmlReader.NamespaceURI == "http://schemas.openxmlformats.org/markup-compatibility/2006"))
								{
									LeafReal80.GetFirstBatch(xmlReader, xmlWriter);
								}
								else
								{
									// An empty AlternateContent is dropped; continue still runs
									// the EOF test of the do loop.
									if (xmlReader.IsEmptyElement)
									{
										xmlReader.Read();
										continue;
									}
									if (!xmlReader.Read())
									{
										break;
									}
									// Each ReadInnerXml call moves past the child it is on, so the
									// loop advances; Fallback markup is written raw and every
									// other child is discarded.
									while (xmlReader.NodeType != XmlNodeType.EndElement || !(xmlReader.LocalName == "AlternateContent") || !(xmlReader.NamespaceURI == "http://schemas.openxmlformats.org/markup-compatibility/2006"))
									{
										if (xmlReader.NodeType != XmlNodeType.Element || !(xmlReader.LocalName == "Fallback") || !(xmlReader.NamespaceURI == "http://schemas.openxmlformats.org/markup-compatibility/2006"))
										{
											xmlReader.ReadInnerXml();
										}
										else
										{
											xmlWriter.WriteRaw(xmlReader.ReadInnerXml());
										}
									}
									// Steps past the closing AlternateContent tag.
									if (!xmlReader.Read())
									{
										break;
									}
								}
							}
							while (!xmlReader.EOF);
						}
						// Read after the XmlWriter is disposed, since disposing it flushes
						// buffered output into the StringWriter.
						ConnectionIdentifier = stringWriter.ToString();
					}
				}
			}
			return ConnectionIdentifier;
		}

		/// <summary>
		/// Base versions return default and null; derived classes may override them.
		/// </summary>
		internal virtual FooValidator ProcessChar()
		{
			return default(FooValidator);
		}

		internal virtual string BehaviorFor()
		{
			return null;
		}
	}
}
