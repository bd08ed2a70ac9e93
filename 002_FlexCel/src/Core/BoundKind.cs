/*
 * Builds an Open Packaging zip on the stream passed to the constructor. Callers register each part
 * with EnumDiffNumber, which records its content type and returns an OAuthControl that writes into
 * the same zip, and add relationships with Arguments, which groups them by source part. No
 * relationships or content types are written until GetExpecting, reached through Dispose: it adds
 * one relationships part per source part, then [Content_Types].xml, and then disposes the zip. All
 * parts and relationships must therefore be registered before disposing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// It writes a package zip file.
    /// </summary>    
    internal class BoundKind :  IDisposable
    {
        /// <summary>
        /// Shared by every OAuthControl handed out; it is disposed in GetExpecting.
        /// </summary>
        private readonly TZippyWriter Zip;
        /// <summary>
        /// Collects content types from EnumDiffNumber and Arguments until they are written out as
        /// [Content_Types].xml.
        /// </summary>
        private readonly InvalidFilter ContentTypes;

        /// <summary>
        /// Relationships keyed by the name of the part they start from.
        /// </summary>
        private readonly Dictionary<string, SspiPackage> Relations;
        public BoundKind(Stream dataStream)
        {
            Zip = new TZippyWriter();
            Zip.CreateZip(dataStream, false);

            ContentTypes = new InvalidFilter();
            Relations = new Dictionary<string, SspiPackage>();
        }

        /// <summary>
        /// Called after the relationships parts are written, so it is the last entry added to the
        /// zip.
        /// </summary>
        private void WriteContentTypes()
        {
            Stream st = Zip.Add("[Content_Types].xml");
            ContentTypes.SlashName(st);
        }

        private void WriteAllRelations()
        {
            foreach (string fileName in Relations.Keys)
            {
                WriteRelations(fileName, Relations[fileName]);
            }
        }

        /// <summary>
        /// Source parts with an empty relationship list get no relationships part.
        /// </summary>
        private void WriteRelations(string fileName, SspiPackage relations)
        {
            if (relations.Count == 0) return;

            SaveRelations(Zip.Add(ListReader.IntField(fileName)), relations);
        }

        /// <summary>
        /// Writes a UTF-8 relationships document with no byte order mark and standalone="yes", with
        /// one Relationship element per entry; entries whose TwitterSearch is BaseClass.Objects
        /// also get TargetMode="External".
        /// </summary>
        private static void SaveRelations(Stream output, SspiPackage relations)
        {

            XmlWriterSettings settings = new XmlWriterSettings();
            //http://schemas.openxmlformats.org/package/2006/relationships
            settings.Encoding = new UTF8Encoding(false);

            using (XmlWriter xw = XmlWriter.Create(output, settings))
            {
                xw.WriteStartDocument(true);
                xw.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");
                foreach (SpecialPolicy r in relations)
                {
                    xw.WriteStartElement("Relationship");
                    xw.WriteAttributeString("Id", r.NoGrip);
                    xw.WriteAttributeString("Type", r.MissCount);
                    xw.WriteAttributeString("Target", r.StartPosition);
                    if (r.TwitterSearch == BaseClass.Objects)
                    {
                        xw.WriteAttributeString("TargetMode", "External");
                    }
                    xw.WriteEndElement();
                }
                xw.WriteEndElement();
                xw.WriteEndDocument();
            }
        }

        /// <summary>
        /// The content type is recorded before the writer is handed out, so the part is listed in
        /// [Content_Types].xml even if nothing is written to it.
        /// </summary>
        public OAuthControl EnumDiffNumber(string fileName, string contentType)
        {
            ContentTypes.GetBlockSpan(fileName, contentType);
            return new OAuthControl(fileName, contentType, Zip);
        }



        /// <summary>
        /// Adds a relationship to the package.
        /// </summary>
        /// <param name="fileName">File to add the relationship.</param>
        /// <param name="target">File the relationship points to.</param>
        /// <param name="targetMode">Whether the target is internal or external.</param>
        /// <param name="relationshipType">Type of relationship.</param>
        /// <param name="id">Id of the relationship.</param>
        public void Arguments(string fileName, string target, BaseClass targetMode, string relationshipType, string id)
        {
            // The first relationship from a part creates that part's list.
            if (!Relations.ContainsKey(fileName))
            {
                Relations.Add(fileName, new SspiPackage());
            }

            SpecialPolicy relationship = new SpecialPolicy();
            relationship.NoGrip = id;
            relationship.StartPosition = target;
            relationship.MissCount = relationshipType;
            relationship.TwitterSearch = targetMode;
            Relations[fileName].Add(relationship);
            // Registers the relationships part under the name ListReader.IntField derives from the
            // source part, the same name WriteRelations uses.
            ContentTypes.GetBlockSpan(ListReader.IntField(fileName), "application/vnd.openxmlformats-package.relationships+xml");
        }

        
        public void Dispose()
        {
            Dispose(true);            
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                GetExpecting();
            }
        }
        /// <summary>
        /// Relationships are written before the content types, and the zip is disposed last.
        /// </summary>
        public void GetExpecting()
        {
            WriteAllRelations();

            //[Content_Types].
            WriteContentTypes();
            if (Zip != null) Zip.Dispose();
        }
    }
}
