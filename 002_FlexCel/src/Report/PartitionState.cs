using System;
using System.Globalization;
using System.IO;
using System.Xml;

#if MONOTOUCH
#else
namespace FlexCel.Report
{
	internal class PartitionState:FeedPage
	{
		internal string LocalEnvVar;

		#region Lifecycle
		internal PartitionState(string LockwoodRentalQuery)
		{
			LocalEnvVar = GetMetadata(LockwoodRentalQuery);
		}


		#endregion

        #region Security check
        private static void GetEndRegion(XmlReader Gscookie, XmlWriter BatchPackFolder)
        {
            switch (Gscookie.NodeType)
            {
                case XmlNodeType.Element:
                    BatchPackFolder.WriteStartElement(Gscookie.Prefix, Gscookie.LocalName, Gscookie.NamespaceURI);
                    BatchPackFolder.WriteAttributes(Gscookie, true);
                    if (Gscookie.IsEmptyElement)
                    {
                        BatchPackFolder.WriteEndElement();
                    }

                    break;
                case XmlNodeType.Text:
                    BatchPackFolder.WriteString(Gscookie.Value);
                    break;

                case XmlNodeType.CDATA:
                    BatchPackFolder.WriteCData(Gscookie.Value);
                    break;

                case XmlNodeType.ProcessingInstruction:
                case XmlNodeType.XmlDeclaration:
                    BatchPackFolder.WriteProcessingInstruction(Gscookie.Name, Gscookie.Value);
                    break;
                case XmlNodeType.Comment:
                    BatchPackFolder.WriteComment(Gscookie.Value);
                    break;
                case XmlNodeType.EntityReference:
                    BatchPackFolder.WriteEntityRef(Gscookie.Name);
                    break;

                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    BatchPackFolder.WriteWhitespace(Gscookie.Value);
                    break;

                case XmlNodeType.DocumentType:
                    BatchPackFolder.WriteDocType(Gscookie.Name, Gscookie.GetAttribute("PUBLIC"), Gscookie.GetAttribute("SYSTEM"), Gscookie.Value);
                    break;

                case XmlNodeType.EndElement:
                    BatchPackFolder.WriteFullEndElement();
                    break;
            }
            Gscookie.Read();
        }

        private string GetMetadata(string EventTarget)
        {
            if (String.IsNullOrEmpty(EventTarget)) return EventTarget;
            using (StringReader stringReader = new StringReader(EventTarget))
            {
                using (XmlReader xr = XmlReader.Create(stringReader))
                {
                    using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
                    {
                        XmlWriterSettings xs = new XmlWriterSettings();
                        xs.OmitXmlDeclaration = true;
                        xs.ConformanceLevel = ConformanceLevel.Fragment;
                        using (XmlWriter xw = XmlWriter.Create(sw, xs))
                        {
                            if (!xr.Read()) return string.Empty;
                            while (!xr.EOF)
                            {
                                if (xr.NodeType == XmlNodeType.Element
                                    && xr.LocalName == "AlternateContent"
                                    && xr.NamespaceURI == "http://schemas.openxmlformats.org/markup-compatibility/2006")
                                {
                                    if (xr.IsEmptyElement)
                                    {
                                        xr.Read();
                                        continue;
                                    }
                                    if (!xr.Read()) break;
                                    while (!(xr.NodeType == XmlNodeType.EndElement
                                        && xr.LocalName == "AlternateContent"
                                        && xr.NamespaceURI == "http://schemas.openxmlformats.org/markup-compatibility/2006"))
                                    {
                                        if (xr.NodeType == XmlNodeType.Element
                                            && xr.LocalName == "Fallback"
                                            && xr.NamespaceURI == "http://schemas.openxmlformats.org/markup-compatibility/2006")
                                        {
                                            xw.WriteRaw(xr.ReadInnerXml());
                                        }
                                        else
                                        {
                                            xr.ReadInnerXml();
                                        }
                                    }
                                    if (!xr.Read()) break;
                                }
                                else GetEndRegion(xr, xw);
                            }
                        }
                        return sw.ToString();
                    }
                }
            }
        }

        #endregion
    }
}
#endif
