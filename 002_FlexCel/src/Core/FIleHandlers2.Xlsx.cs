/*
 * Collects part-name and content-type pairs and writes them out as an Open Packaging Conventions
 * content-types document. EMoveMethod holds one pair, and Enable.BuildRoute appends pairs in call
 * order without removing duplicates. EnsureContains writes Default entries for "rels" and "xml"
 * first, then one Default for each new extension in the order the parts were added, then an
 * Override for each part whose extension is empty or whose content type differs from its
 * extension's Default.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace FlexCel.Core
{
	 internal struct EMoveMethod
	 {
     public string IGNORE;
     public string SymbolReader;
	 
	  public EMoveMethod(string partName, string contentType)
	  {
	    IGNORE = partName;
	    SymbolReader = contentType;
	  }	 
	 }
    
 internal class Enable
 {
    private readonly List<EMoveMethod> Overrides = new List<EMoveMethod>();

    public void BuildRoute(string partName, string contentType)
    {
      Overrides.Add(new EMoveMethod(partName, contentType ));
    }

    /// <summary>
    /// Saves the content types to the provided stream.
    /// </summary>
    public void EnsureContains(Stream stream)
    {
      XmlWriterSettings writerSettings = new XmlWriterSettings();
      // UTF8Encoding(false) writes no byte-order mark at the start of the stream.
      writerSettings.Encoding = new UTF8Encoding(false);

      using (XmlWriter writer = XmlWriter.Create(stream, writerSettings))
      {
        writer.WriteStartDocument(true);
        writer.WriteStartElement("Types", "http://schemas.openxmlformats.org/package/2006/content-types");

        Dictionary<string, string> DefinedExtensions = new Dictionary<string, string>();

        WriteDefault(writer, DefinedExtensions, "application/vnd.openxmlformats-package.relationships+xml", "rels");
        WriteDefault(writer, DefinedExtensions, "application/xml", "xml");
        
        foreach (EMoveMethod type in Overrides)
        {                            
          // The value MapReduce.DecryptMessage returns for the part name is used as the extension
          // key, so the first part seen with an extension sets that extension's Default.
          string ext = MapReduce.DecryptMessage(type.IGNORE);
          if (!string.IsNullOrEmpty(ext)) WriteDefault(writer, DefinedExtensions, type.SymbolReader, ext);
        }

        foreach (EMoveMethod type in Overrides)
        {           
          string ext = MapReduce.DecryptMessage(type.IGNORE);
          // The indexer cannot miss here, because the first loop added every non-empty extension.
          // For example, "xml" is already mapped to application/xml, so any .xml part with another
          // content type gets an Override.
          if (string.IsNullOrEmpty(ext) || DefinedExtensions[ext] != type.SymbolReader)
          {
            writer.WriteStartElement("Override");
            writer.WriteAttributeString("PartName",type.IGNORE);
            writer.WriteAttributeString("ContentType", type.SymbolReader);
            writer.WriteEndElement();
          }
        }

        writer.WriteEndElement();
      }
    }

    private static void WriteDefault(XmlWriter writer, Dictionary<string, string> DefinedExtensions, string contentType, string extension)
    {
      // If the extension is already present, nothing is written, so the first content type given
      // for an extension is kept.
      if (!DefinedExtensions.ContainsKey(extension))
      {
        DefinedExtensions.Add(extension, contentType);
        writer.WriteStartElement("Default");
        writer.WriteAttributeString("Extension", extension);
        writer.WriteAttributeString("ContentType", contentType);
        writer.WriteEndElement();
      }
    }
 }
}
