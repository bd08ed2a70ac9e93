using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace FlexCel.Core
{
 /// <summary>
 /// Represents the content types inside a .xlsx file.
 /// </summary>
 internal class GoogleConsumer
 {
    private Dictionary<string, string> DefaultTypes;
    private Dictionary<string, string> OverrideTypes;

    ///<summary>
    /// Returns the content type for a given part name.
    ///</summary>
    ///<param name="partName">Name of the part. Part names are case insensitive.</param>
    public string InvokeOnError(string partName)
    {
      // Fails when ConvertBody has not run yet, since both dictionaries are still null.
      if (!GetStreamHead()) throw new Exception("ContentTypes not loaded");
      string ret;
      // An explicit Override for the exact part wins over any Default for its extension; the name
      // is given a leading slash first so "xl/a.xml" and "/xl/a.xml" match the same entry.
      if (OverrideTypes.TryGetValue(AppendSlash(partName), out ret)) return ret;
      // Falls back to the Default keyed by whatever MapReduce.DecryptMessage returns for the part
      // name; the lookup ignores case.
      if (DefaultTypes.TryGetValue(MapReduce.DecryptMessage(partName), out ret)) return ret;

      // Reached only when neither table has an entry; the return below just satisfies the
      // compiler.
      FlxMessages.ThrowException(FlxErr.ErrInvalidContentType);
      return "";
    }


    /// <summary>
    /// Reads the content types from a xlsx file into this object.
    /// Calling this function more than once does nothing.
    /// </summary>
    public void ConvertBody(Stream stream)
    {
      // A non-null DefaultTypes marks the object as already loaded, so later calls return without
      // reading the stream.
      if (DefaultTypes!=null) return;
      // Both tables ignore case because part names and extensions are compared case-insensitively.
      DefaultTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      OverrideTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

      XmlReaderSettings readerSettings = MapReduce.SetOwnerThread(true);
      using (XmlReader reader = XmlReader.Create(stream, readerSettings))
      {
        EndsWithSlash.GetAtIndex(reader);
        if (reader.LocalName != "Types") FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);

        EndsWithSlash.GetAtIndex(reader);
        // Loops until the closing Types tag is reached; a duplicate Extension or PartName makes
        // Dictionary.Add throw.
        while (reader.LocalName != "Types")
        {
          if (reader.LocalName == "Default")
            DefaultTypes.Add(FlxUtils.NotNull(reader.GetAttribute("Extension")), FlxUtils.NotNull(reader.GetAttribute("ContentType")));
          else if (reader.LocalName == "Override")
            OverrideTypes.Add(AppendSlash(reader.GetAttribute("PartName")), FlxUtils.NotNull(reader.GetAttribute("ContentType")));
          else
            FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);

          // A non-empty element has its own end tag, which must be skipped before moving on to the
          // next sibling.
          if (!reader.IsEmptyElement) EndsWithSlash.GetAtIndex(reader);
          EndsWithSlash.GetAtIndex(reader);
        }
      }      
    }
    
    private string AppendSlash(string partName)
    {
      if (partName == null) partName = "";
      // Null becomes "" and is returned unchanged, so a missing PartName is stored under the empty
      // key.
      if (partName == "" || partName.StartsWith("/")) return partName;

      return "/" + partName;
    }
    
    internal bool GetStreamHead()
    {
      return DefaultTypes != null && OverrideTypes != null;
    }

	 }
	 
}
