/*
 * Writes a package into a zip. FieldDirection owns a TZippyWriter opened on the target stream.
 * WindowsToIana records a part's content type and opens its zip entry, returning a DummyLogger
 * that carries the entry stream. InitializeAll records relationships per source part and registers
 * the content type of that part's relationships part. Relationships and content types are only
 * written when Magnitude runs (Dispose calls it), so every part and relationship must be added
 * before the package is closed.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Core
{
 /// <summary>
 /// Holds the stream of a single part being written to a package.
 /// </summary>
 internal class DummyLogger
 {
    private readonly Stream PartStream;
    private readonly string PartContentType;
    private readonly string PartName;

    public DummyLogger(string partName, string contentType, TZippyWriter zip)
    {
      // The zip entry is opened as soon as the object is built; its name is the part name passed
      // through MapReduce.TestExclude.
      PartStream = zip.Add(MapReduce.TestExclude(partName));
      PartName = partName;
      PartContentType = contentType;
    }

    public string BreakBefore
    {
      get { return PartContentType; }
    }

    public string ValueProvider
    {
      get { return PartName; }
    }

    public Stream EmitExit()
    {
      return PartStream;
    }
 }

 /// <summary>
 /// Represents the full container of a package being written.
 /// </summary>
 internal class FieldDirection : IDisposable
 {
    private readonly TZippyWriter Zip;
    private readonly Enable ContentTypes;
    /// <summary>
    /// Keyed by the source part name; each value holds the relationships that will go into that
    /// part's relationships part.
    /// </summary>
    private readonly Dictionary<string, CommentBug> PartRelationships;

    #region Constructors
    /// <summary>
    /// Creates an empty package.
    /// </summary>
    /// <param name="folder">Stream where this package will be saved.</param>
    public FieldDirection(Stream folder)
    {
      Zip = new TZippyWriter();
      Zip.CreateZip(folder, false);
      ContentTypes = new Enable();
      PartRelationships = new Dictionary<string, CommentBug>();
    }
    #endregion

    #region Private Methods
    private void WriteContentTypes()
    {
      Stream s = Zip.Add("[Content_Types].xml");
      ContentTypes.EnsureContains(s);
    }

    private void WriteAllRelationships()
    {
      foreach (string partName in PartRelationships.Keys)
      {
        WriteRelsPart(partName, PartRelationships[partName]);
      }
    }

    private void WriteRelsPart(string partName, CommentBug relationships)
    {
      if (relationships.Count == 0) return;
      // The entry name comes from MapReduce.GetIndent(partName), which is the same name
      // InitializeAll registers with the relationships content type.
      SaveRelationships(Zip.Add(MapReduce.GetIndent(partName)), relationships);
    }

    private static void SaveRelationships(Stream stream, CommentBug relationships)
    {
      XmlWriterSettings writerSettings = new XmlWriterSettings();
      writerSettings.Encoding = new UTF8Encoding(false);

      using (XmlWriter writer = XmlWriter.Create(stream, writerSettings))
      {
        writer.WriteStartDocument(true);
        writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");
        foreach (LeafVFTPath rel in relationships)
        {
          writer.WriteStartElement("Relationship");
          writer.WriteAttributeString("Id", rel.VimBufferRaw);
          writer.WriteAttributeString("Type", rel.CmapEntrySize);
          writer.WriteAttributeString("Target", rel.FnDo2);
          // TargetMode is written only for external targets; any other mode leaves the attribute
          // out.
          if (rel.Synchronizer == Person.BlockIdPrefix) writer.WriteAttributeString("TargetMode", "External");
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
        writer.WriteEndDocument();
      }
    }
    #endregion

    #region Add Methods
    public DummyLogger WindowsToIana(string partName, string contentType)
    {
      ContentTypes.BuildRoute(partName, contentType);
      // The content type is recorded before the entry is opened, and the caller writes the part
      // data through the returned object's stream.
      return new DummyLogger(partName, contentType, Zip);
    }

    public void InitializeAll(string partName, string partPath, Person targetMode, string relationType, string id)
    {
      // The list for a source part is created the first time that part gains a relationship.
      if (!PartRelationships.ContainsKey(partName))
        PartRelationships.Add(partName, new CommentBug());

      LeafVFTPath relationship = new LeafVFTPath();
      relationship.VimBufferRaw = id;
      relationship.FnDo2 = partPath;
      relationship.CmapEntrySize = relationType;
      relationship.Synchronizer = targetMode;
      PartRelationships[partName].Add(relationship);
      // This runs for each relationship, so a part with three relationships adds three identical
      // pairs to the content-type list.
      ContentTypes.BuildRoute(MapReduce.GetIndent(partName), "application/vnd.openxmlformats-package.relationships+xml");
    }
    #endregion

    #region Closing
    /// <summary>
    /// Closes this package, writing the relationships and content types.
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.Magnitude();
      }
    }

    /// <summary>
    /// Closes this package, writing the relationships and content types.
    /// </summary>
    public void Magnitude()
    {
      // The relationships parts and the content-types part are written as zip entries before the
      // zip is disposed. Disposing first would leave no writer to add them to.
      this.WriteAllRelationships();
      WriteContentTypes();
      if (Zip != null) Zip.Dispose();
    }
    #endregion
 }
}
