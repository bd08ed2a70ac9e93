/*
 * Holds one package part that was read, namely its stream, content type, name and a PTable of its
 * relationships, and answers lookups over those relationships. GetAtIndex moves an XmlReader to
 * the next element or end tag and is shared by the content-types and relationships parsers.
 * ExtractDockBar fills a PTable from a relationships XML stream, adding each Relationship under
 * its Id. The query methods look one up by id, return them all sorted, or filter them by type.
 * Disposing the object also disposes its stream.
 */
namespace FlexCel.Core
{
    using System;
    using System.IO;
    using System.Xml;

    internal class EndsWithSlash : IDisposable
    {
        private readonly string PartContentType;
        private readonly string PartName;
        private readonly Stream DataStream;
        private readonly PTable UniqueRelationships;

        public EndsWithSlash(Stream stream, string contentType, string partName, PTable uniqueRelationships)
        {
            DataStream = stream;
            PartContentType = contentType;
            PartName = partName;
            UniqueRelationships = uniqueRelationships;
        }

        /// <summary>
        /// Skips every node that is not an element or an end tag, such as whitespace, text and
        /// comments. It returns false once the reader runs out of input.
        /// </summary>
        internal static bool GetAtIndex(XmlReader reader)
        {
            bool result = reader.Read();
            while ((result && reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement))
            {
                result = reader.Read();
            }

            return result;
        }

        internal static void ExtractDockBar(Stream stream, PTable relationships)
        {
            XmlReaderSettings readerSettings = MapReduce.SetOwnerThread(true);
            using (XmlReader reader = XmlReader.Create(stream, readerSettings))
            {
                // MoveToContent skips the declaration and any leading whitespace, so the check
                // below sees the root element.
                reader.MoveToContent();

                if (reader.LocalName != "Relationships")
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);
                }

                // A self-closing <Relationships/> root has no children, and the table is left
                // unchanged.
                if (reader.IsEmptyElement) return;

                GetAtIndex(reader);
                while (reader.LocalName != "Relationships")
                {
                    if (reader.LocalName != "Relationship") FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);

                    string id = reader.GetAttribute("Id");
                    string target = reader.GetAttribute("Target");
                    string type = reader.GetAttribute("Type", "");

                    // A Relationship that lacks any of Id, Target or Type is skipped without an
                    // error.
                    if (id != null && target != null && type != null)
                    {
                        LeafVFTPath relationship = new LeafVFTPath();
                        relationship.VimBufferRaw = id;
                        relationship.FnDo2 = target;
                        relationship.CmapEntrySize = type;
                        // Only the exact value "External" marks a target as external. A missing
                        // attribute or any other value gives Person.UriRouter.
                        if (reader.GetAttribute("TargetMode") == "External") relationship.Synchronizer = Person.BlockIdPrefix;
                        else relationship.Synchronizer = Person.UriRouter;

                        relationships.Add(relationship.VimBufferRaw, relationship);
                    }

                    GetAtIndex(reader);
                    // Reaching the closing root tag ends the loop.
                    if (reader.LocalName == "Relationships") break;
                    if (!reader.IsEmptyElement)
                    {
                        // An end tag reached here is stepped past with a single Read before the
                        // next check.
                        if (reader.NodeType == XmlNodeType.EndElement) reader.Read();
                    }
                }
            }
        }

        public LeafVFTPath ElementMatch(string id)
        {
            return this.UniqueRelationships[id];
        }

        public bool WriteStringTo(string id, out LeafVFTPath found)
        {
            return UniqueRelationships.TryGetValue(id, out found);
        }

        public LeafVFTPath[] EndOpenWrite()
        {
            LeafVFTPath[] ret = new LeafVFTPath[UniqueRelationships.Count];
            this.UniqueRelationships.Values.CopyTo(ret, 0);
            // The copied values are ordered by the LazyBsonArray comparer, not by the table's own
            // order.
            Array.Sort(ret, new LazyBsonArray());
            return ret;
        }

        public LeafVFTPath[] TestCount(string relationshipType)
        {
            return CheckFloat(relationshipType, this.UniqueRelationships);
        }

        public static LeafVFTPath[] CheckFloat(string relationshipType, PTable uniqueRelationships)
        {
            {
                int ret = 0;
                foreach (LeafVFTPath path in uniqueRelationships.Values)
                {
                    // The first pass only counts matches so the result array can be sized exactly.
                    // Targets equal to the literal "NULL" are excluded, compared ordinally and so
                    // case-sensitively. For example, three relationships of the requested type,
                    // one of them targeting "NULL", give an array of length 2.
                    if (path.CmapEntrySize == relationshipType && !string.Equals(path.FnDo2, "NULL", StringComparison.Ordinal)) ret++;
                }

                LeafVFTPath[] retFound = new LeafVFTPath[ret];
                ret = 0;
                foreach (LeafVFTPath path in uniqueRelationships.Values)
                {
                    // The second pass must use the same test as the first, or the fill would not
                    // match the counted size.
                    if (path.CmapEntrySize == relationshipType && !string.Equals(path.FnDo2, "NULL", StringComparison.Ordinal))
                    {
                        retFound[ret] = path;
                        ret++;
                    }
                }

                return retFound;
            }
        }

        public Stream MarkTaskTest()
        {
            return DataStream;
        }

        public string Statements
        {
            get { return PartName; }
        }

        public string IsFatalEnabled
        {
            get { return PartContentType; }
        }

        public void Dispose()
        {
            // The part's stream is owned by this object and is disposed here if present.
            if (DataStream != null) DataStream.Dispose();
        }
    }
}
