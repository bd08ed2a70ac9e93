/*
 * Holds an XML string after removing markup-compatibility AlternateContent blocks, keeping only
 * the inner XML of each Fallback child. The constructor runs the input through WhileTrue.
 * WhileTrue walks an XmlReader and copies every other node to a fragment-level XmlWriter through
 * ReadTask, one node per call. WriteJsonDates and ApplyWith are virtual defaults for derived
 * types.
 */
using System.Globalization;
using FlexCel.Core;
using System.Xml;
using System.IO;


namespace FlexCel.XlsAdapter
{
	internal class DbResult: TypeExpression
	{
		internal string Parrot;

		internal DbResult(string StepExpression)
		{
			Parrot = WhileTrue(StepExpression);
		}

		/// <summary>
		/// Copies the current node and then advances the reader by one. An empty element is closed
		/// at once, because no EndElement node follows it.
		/// </summary>
		private static void ReadTask(XmlReader MappedType, XmlWriter StateReason) 
		{
			switch (MappedType.NodeType) 
			{
				case XmlNodeType.Element:
					StateReason.WriteStartElement(MappedType.Prefix, MappedType.LocalName, MappedType.NamespaceURI);
					StateReason.WriteAttributes(MappedType, true);
					if (MappedType.IsEmptyElement) StateReason.WriteEndElement();
					break;
				case XmlNodeType.Text:
					StateReason.WriteString(MappedType.Value);
					break;
				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace:
					StateReason.WriteWhitespace(MappedType.Value);
					break;
				case XmlNodeType.CDATA:
					StateReason.WriteCData(MappedType.Value);
					break;
				case XmlNodeType.EntityReference:
					StateReason.WriteEntityRef(MappedType.Name);
					break;
				case XmlNodeType.ProcessingInstruction:
				case XmlNodeType.XmlDeclaration:
					StateReason.WriteProcessingInstruction(MappedType.Name, MappedType.Value);
					break;
				case XmlNodeType.DocumentType:
					StateReason.WriteDocType(MappedType.Name, MappedType.GetAttribute("PUBLIC"), MappedType.GetAttribute("SYSTEM"), MappedType.Value);
					break;
				case XmlNodeType.Comment:
					StateReason.WriteComment(MappedType.Value);
					break;
				case XmlNodeType.EndElement:
					StateReason.WriteFullEndElement();
					break;
			}
			// This advance is what moves the caller's loop forward. Node types not listed are
			// consumed without being written.
			MappedType.Read();
		}

		private string WhileTrue(string Declaration)
		{
			// Null and empty input are returned unchanged, without parsing.
			if (string.IsNullOrEmpty(Declaration)) return Declaration;
			using (StringReader SR = new StringReader(Declaration))
			{
				using (XmlReader XR = XmlReader.Create(SR))
				{
					using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
					{
						XmlWriterSettings settings = new XmlWriterSettings();
						settings.OmitXmlDeclaration = true;
						// Fragment level lets the output hold several top-level nodes, or only
						// text.
						settings.ConformanceLevel = ConformanceLevel.Fragment;

						using (XmlWriter xw = XmlWriter.Create(sw, settings))
						{
							// An input with no readable node yields an empty string.
							if (!XR.Read()) return string.Empty;
							while(!XR.EOF)
							{
								if (XR.NodeType == XmlNodeType.Element && XR.LocalName == "AlternateContent" && XR.NamespaceURI == "http://schemas.openxmlformats.org/markup-compatibility/2006")
								{
									if (XR.IsEmptyElement)
									{
										// An empty AlternateContent has nothing to keep, so it is
										// only skipped.
										XR.Read();
										continue;
									}
									if (!XR.Read()) break;
									// Each child is consumed whole by ReadInnerXml, and only
									// Fallback content reaches the output. For example,
									// <AlternateContent><Choice>a</Choice><Fallback>b</Fallback></AlternateContent>
									// becomes b.
									while (XR.NodeType != XmlNodeType.EndElement || !(XR.LocalName == "AlternateContent" && XR.NamespaceURI == "http://schemas.openxmlformats.org/markup-compatibility/2006"))
									{
										if (XR.NodeType == XmlNodeType.Element && XR.LocalName == "Fallback" && XR.NamespaceURI == "http://schemas.openxmlformats.org/markup-compatibility/2006")
										{
											xw.WriteRaw(XR.ReadInnerXml());
										}
										else XR.ReadInnerXml();
									}
									// Moves past the closing AlternateContent tag before the outer
									// loop continues.
									if (!XR.Read()) break;
								}
								else ReadTask(XR, xw);
                            }
						}
						return sw.ToString();
					}
				}
			}
		}

		internal virtual GenericArg WriteJsonDates()
		{
			return new GenericArg();
		}
		internal virtual string ApplyWith()
		{
			return null;
		}
	}
}
